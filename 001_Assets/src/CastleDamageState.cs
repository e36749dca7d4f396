/*
 * Adds flags that hide when the damage state reaches removeFlagsIndex; they are updated only on
 * Initialize and on entering that index.
 */
using UnityEngine;

[System.Serializable]
public class CastleDamageState : DamageStateController {

	public int removeFlagsIndex;
	public GameObject[] flags;
	
	public override void Initialize ()
	{
		base.Initialize ();
		UpdateFlags();
	}
	
	public override void SetDamageState (float healthPercentage)
	{
		base.SetDamageState (healthPercentage);
		
		if(CurrentState == removeFlagsIndex)
		{
			UpdateFlags();
		}
	}
	
	void UpdateFlags()
	{
		for(int i=0; i<flags.Length; i++)
		{
			GameObject flag = flags[i];
			flag.SetActive(currStateIndex != removeFlagsIndex);
		}
	}
}
