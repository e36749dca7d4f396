using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class LevelButton:MonoBehaviour
{
	public ParticleSystem fxUnlock;
	public float iconSwitchTime;
	public GameObject worldMapButton;
	public GameObject worldMapLock;
	public string levelTitle;
	public Transform[] starLocations;
	public GameObject starPrefabLocked;
	public GameObject starPrefabUnlocked;
	public GameObject highLightFX;

	public int levelNumber = -1;
	public int levelId = -1;

	[HideInInspector]
	public Transform trans;

	string mapName;
	GameObject worldMap;
	
	bool isLevelUnlocked = false;
	bool isSet = false;	

	void Awake ()
	{	trans = transform;
		fxUnlock.Stop();
		worldMap = GameObject.Find(Const.TAG_WORLDMAP);
	}

	void OnMouseUpAsButton ()
	{	//if the finger (or mouse) is not over a UI element...
		if (UICamera.isOverUI == false)
		{	LevelSelected();
		}
	}

	public void LevelSelected()
	{	if (isLevelUnlocked && isSet && StateMachineManager.Instance.IsAtTop())
		{	//Set current level so team full screen knows
			PlayerDataManager.Instance.LevelProgress.SetLastLevelPlayed(levelNumber, levelId);

			//Send message to load the selected level
			SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandRequestLevelData(mapName, levelNumber, levelId, levelTitle));
		}
	}

	public void AssignLevel(string levelNameToLoad, bool isLevelUnlocked, int levelID, int levelOrder, string title)
	{	this.mapName = levelNameToLoad;
		this.levelNumber = levelOrder;
		this.levelId = levelID;
		SetLock(isLevelUnlocked, true);
		isSet = true;
		levelTitle = title;

		AddStars();
	}

	void AddStars()
	{	
		if (SingletonMonobehavior<PlayerDataManager>.Exists && isLevelUnlocked)
		{
			//Get number of stars this level has
			int numStars = (int)SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.RemainingStars(levelNumber);

			//Add the outlines for the "locked" stars
			for (int i = 1; i <= starLocations.Length; i++)
			{	
				if (i > numStars)
				{	//Spawn the "locked"/"outline only" star
					ObjectPool.Spawn(starPrefabLocked, starLocations[i - 1]);
				}
				else
				{	//Spawn a "filled" star
					ObjectPool.Spawn(starPrefabUnlocked, starLocations[i - 1]);
				}
			}
		}
	}

	public void SetLock(bool unlocked, bool immediately = false)
	{	// Set lock state
		if (immediately)
		{	SetLockInternal(unlocked);
		}
		else
		{	StartCoroutine(SetLockCoroutine(unlocked));
		}
	}

	void SetLockInternal(bool unlocked)
	{	this.isLevelUnlocked = unlocked;
		worldMapButton.SetActive(isLevelUnlocked);
		worldMapLock.SetActive(!isLevelUnlocked);
	}

	private IEnumerator SetLockCoroutine(bool unlocked)
	{	fxUnlock.Play();

		yield return new WaitForSeconds(iconSwitchTime);

		MasterAudio.PlaySoundAndForget(Const.S_UnlockerSound, 1f);
		SetLockInternal(unlocked);
	}
}
