/*
 * A tappable resource node that pays out random gold on each tap and steps down through levels.
 * Each level allows clicksPerState taps, read from the manager's stateResources. When a level's
 * taps are used up, the level drops; going below 0 broadcasts a finish command, unregisters the
 * clicker and recycles it to the pool. A floating HUD text created on enable shows each payout,
 * and on disable it is handed to DestroyAfterSeconds.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ResourceClicker : MonoBehaviour, InputManager.Clickable {

	public int clickerId { get; set; }
	public Vector3 position { get; set; }

	private int currentLevel;
	private int clicksRemaining;

	public GameObject hitEffect;
	public GameObject hudtextPrefab;

	private HUDText hudText;

	public void OnEnable() {
		if (hudText == null) {
			var go = Instantiate(hudtextPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			hudText = go.GetComponent<HUDText>();
		}
		
	}

	public void OnDisable() {

		if (hudText != null) {
			DestroyAfterSeconds destroyHudText = hudText.GetComponent<DestroyAfterSeconds>();
			if (destroyHudText != null) {
				destroyHudText.enabled = true;
			}
		}
		hudText = null;
	}

	/// <summary>
	/// Needs hudText from OnEnable, so it must run after the object has been enabled.
	/// </summary>
	public void Initialize(int initialLevel)
	{
		SetLevel(initialLevel);
		var uist = hudText.GetComponent<UIStaticTarget>();
		uist.setPosition(transform.position);
	}

	private void SetLevel(int level)
	{ 
		currentLevel = level;    

		clicksRemaining = SingletonMonobehavior<ResourceClickerManager>.Instance.stateResources[level].clicksPerState;
	}


	public void OnTouchDown(Vector2 touch) {
	}

	/// <summary>
	/// Example: at level 1 with three clicks per state, taps one to three pay out from level 1's
	/// entry. The third tap drops the clicker to level 0 with a fresh count, and once level 0's
	/// taps run out the level becomes -1 and the clicker removes itself.
	/// </summary>
	public void OnTouchUp(Vector2 touch) {
		var go = ObjectPool.Spawn(hitEffect);
		if (go != null) { 
			{
				var goInvincible = go;
				goInvincible.SetActive(true);
			}
			go.transform.position = position;
			go.transform.localEulerAngles = new Vector3(-90, 0, 0);
		}


		ChangeGold();
		MasterAudio.PlaySound3DAndForget(AudioConstants.clickerHit, transform);
		clicksRemaining--;
		if (clicksRemaining <= 0)
		{
			currentLevel--;

			if (currentLevel < 0)
			{
				Remove();
			}
			else {
				SetLevel(currentLevel);
			}
		}
	}

	private void ChangeGold()
	{ 
		ResourceClickerInfo resourceInfo = SingletonMonobehavior<ResourceClickerManager>.Instance.stateResources[currentLevel];
 		// Integer Random.Range excludes the maximum, so the defaults pay between 1 and 49.
 		int amount = Random.Range(resourceInfo.minGoldPerClick, resourceInfo.maxGoldPerClick);
		if (hudText != null) { 
			hudText.Add(amount, Color.magenta, 0.5f);
		}
		CommandChangePlayerGold playerGoldCommand = new CommandChangePlayerGold(0, amount, 0);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(playerGoldCommand);
	}

 
	public void Remove() {
        if (SingletonMonobehavior<CommandController>.Exists) {
            SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandResourceClickerFinished(clickerId));
        }
		SingletonMonobehavior<ResourceClickerManager>.Instance.RemoveClicker(this);
		ObjectPool.Recycle(gameObject);
	}
}
