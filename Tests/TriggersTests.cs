using UnityEngine;
using Xunit;

// The triggers that Level1's scene holds on its TriggerController fire on their commands, check their
// conditions and run their actions.
public class TriggersTests
{
	static GameObject Message()
	{
		// Null while the message is not in the scene, which is what the melee elf's spawn is
		// checked against.
		return GameObject.Find("TransparentBattleMessage1");
	}

	// The spawn trigger's condition (the spawned unit is an elf archer) is false for a melee elf, true for an archer, whose
	// message shows at the fight's screen's message place.
	[Fact]
	public void AUnitsSpawnShowsTheBattleMessageOnlyForAnElfArcher()
	{
		BattleFlowTests.Fight("Level1", 15, 0);
		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(1, EntityType.ElfMelee, 0, -1, false));
		EngineHost.Step(5);
		Assert.Null(Message());

		CommandController.Instance.BroadcastCommand(new CommandSpawnUnit(1, EntityType.ElfRanged, 0, -1, false));
		EngineHost.Step(5);
		Assert.Equal("Elf archers shoot from afar: meet them with pikemen.", Message().GetComponentInChildren<UILabel>().text);
		Assert.Equal("MessagePos", Message().transform.parent.name); // at the fight's screen's message place
	}
}
