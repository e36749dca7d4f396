using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle's controls, played through the screen as the player touches it: in Level1's two-rail stage the unit bar's
// button spawns on the selected rail when tapped, a tap on a rail selects it, the button dragged onto a rail spawns
// there; a resource clicker gives gold at each tap until it runs out.
public class ControlsTests
{
	/// <summary>
	/// SaviorsTests also loads its battles through this, with Tutorial stage 0.
	/// </summary>
	public static BattleManager LoadStage(string scene, int level)
	{
		return BattleFlowTests.Fight(scene, level, 0);
	}

	// Where the player sees a point of the battlefield, or a button of the UI.
	public static Vector2 OnScreen(Vector3 world)
	{
		// Viewport coordinates run 0..1 and are scaled to pixels. For example, (0.5, 0.25) on an
		// 800x600 screen is (400, 150).
		Vector3 v = Camera.main.WorldToViewportPoint(world);
		return new Vector2(v.x * Screen.width, v.y * Screen.height);
	}

	public static Vector2 OnScreen(GameObject ui)
	{
		// NGUI draws a widget with the camera for its layer, not Camera.main.
		Vector3 v = NGUITools.FindCameraForLayer(ui.layer).WorldToViewportPoint(ui.transform.position);
		return new Vector2(v.x * Screen.width, v.y * Screen.height);
	}

	public static void Tap(Vector2 point)
	{
		// The press and the release come in separate frames, so the press is seen first. The five
		// frames after let the tap's effects run.
		EngineHost.Mouse(point, true);
		EngineHost.Step(1);
		EngineHost.Mouse(point, false);
		EngineHost.Step(5);
	}

	public static void Drag(Vector2 from, Vector2 to)
	{
		EngineHost.Mouse(from, true);
		EngineHost.Step(1);
		// The pointer moves ten times, by tenths of the way, one frame each, so the drag is seen
		// crossing. The last move is at 'to' itself.
		for (int i = 1; i <= 10; i++)
		{
			EngineHost.Mouse(Vector2.Lerp(from, to, i / 10f), true);
			EngineHost.Step(1);
		}
		EngineHost.Mouse(to, false);
		EngineHost.Step(5);
	}

	static string Rails(TeamData team)
	{
		// These are the rail ids of the team's units in the order of team.units, for example "0 1
		// 0".
		return string.Join(" ", team.units.Select(u => u.myEntity.railPosition.railId));
	}

	[Fact]
	public void UnitButtonTapAndDragAndRailTap()
	{
		TeamData humans = LoadStage("Level1", 15).GetTeamData(0);
		GameObject pikeman = GameObject.Find("UnitButton_HumanPikeman2");
		// These are points at the left end of the two rails, at z 0 and z 1.2.
		Vector3 rail0 = new Vector3(-2f, 0f, 0f), rail1 = new Vector3(-2f, 0f, 1.2f);
		int gold = humans.gold;

		Tap(OnScreen(pikeman));
		Assert.Equal("0", Rails(humans));
		Assert.Equal(gold - 50, humans.gold);

		// A tap three units right along rail1 selects that rail without spawning.
		Tap(OnScreen(rail1 + Vector3.right * 3f));
		Assert.Equal(1, RailManager.Instance.LastSpawnRailId);
		Tap(OnScreen(pikeman));
		Assert.Equal("0 1", Rails(humans));

		Drag(OnScreen(pikeman), OnScreen(rail0));
		Assert.Equal("0 1 0", Rails(humans));
		// Three pikemen at 50 gold each make 150.
		Assert.Equal(gold - 150, humans.gold);

		// A drag that ends on the bar, or a tap on the ground between the rails, does nothing.
		Drag(OnScreen(pikeman), OnScreen(pikeman) + new Vector2(40f, 0f));
		// z 0.6 is half way between the rails, so this tap hits neither.
		Tap(OnScreen(new Vector3(-2f, 0f, 0.6f)));
		Assert.Equal("0 1 0", Rails(humans));
		// The drag onto rail 0 left this at 0, so the tap between the rails selected nothing.
		Assert.Equal(0, RailManager.Instance.LastSpawnRailId);
	}

	[Fact]
	public void ResourceClickerGivesGoldUntilItRunsOut()
	{
		BattleManager battle = LoadStage("Level1", 15);
		TeamData humans = battle.GetTeamData(0);
		var finished = new List<int>();
		// This is registered before the clicker appears, so its finish is not missed.
		CommandController.Instance.RegisterAction(CommandId.ClickerFinished, c => finished.Add(((CommandResourceClickerFinished)c).clickerId));
		// This list is the manager's own and is read live. It fills as a clicker appears (up to
		// 1000 frames) and empties as the clicker runs out.
		List<ResourceClicker> clickers = ResourceClickerManager.Instance.GetClickersForTesting();
		for (int frame = 0; frame < 1000 && clickers.Count == 0; frame++)
			EngineHost.Step(1);
		ResourceClicker clicker = Assert.Single(clickers);

		int gold = humans.gold;
		// A tap one unit beside the clicker misses it and gives no gold.
		Tap(OnScreen(clicker.position + new Vector3(1f, 0f, 0f)));
		Assert.Equal(gold, humans.gold);
		int taps = 0;
		// The 20-tap bound makes a clicker that never runs out fail instead of hang. Each tap must
		// give 5..30 gold, and the clicker must run out within 1..8 taps.
		while (clicker.gameObject.activeSelf && taps < 20)
		{
			gold = humans.gold;
			Tap(OnScreen(clicker.position));
			Assert.InRange(humans.gold - gold, 5, 30);
			taps++;
		}
		Assert.InRange(taps, 1, 8);
		Assert.Empty(clickers);
		Assert.Equal(new[] { clicker.clickerId }, finished);
	}
}
