/*
 * Shows unlockedObj only while unlocked, and on unlock plays its UIPlayTween forward if it has
 * one; Start applies startUnlocked.
 */
using UnityEngine;

public class UnlockElement:MonoBehaviour
{
	public bool IsUnlocked { get; private set; }
	public bool startUnlocked;
	public GameObject unlockedObj;

	protected virtual void Start()
	{	SetLockInternal(startUnlocked);
	}

	public void SetLock(bool unlocked, bool immediately = false)
	{	// Set lock state
		if (immediately)
		{	SetLockInternal(unlocked);
		}
		else
		{	ApplyLock(unlocked);
		}
	}

	void SetLockInternal(bool unlocked)
	{	IsUnlocked = unlocked;
		if (unlockedObj)
		{	unlockedObj.SetActive(IsUnlocked);
			UIPlayTween fx = unlockedObj.GetComponent<UIPlayTween>();
			if (unlocked && fx)
			{	fx.Play(forward:true);
			}
		}
	}

	/// <summary>
	/// Non-immediate path of SetLock; it applies the state at once, like the immediate one.
	/// </summary>
	void ApplyLock(bool unlocked)
	{	SetLockInternal(unlocked);
	}
}
