/*
 * Moves a cannon entity between state transforms and turns its firing on or off. It reparents only
 * when the state changes, and recomputes firing on every call. Out-of-range states hide the
 * cannon, and states at or above cannonsCantFireState block firing.
 */
using UnityEngine;

[SelectionBase]
public class CastleCannonController : MonoBehaviour {
	public Transform[] states;
	
	public int cannonsCantFireState = 2;
	
	int lastIndex = -1;
	
	EntityCastleCannon cannon;
	bool canAttackOverride = true;
	
	public void AssignCannon(EntityCastleCannon newCannon, int currState)
	{
		cannon = newCannon;
		UpdateCannon(currState);
	}
	public void AssignCanAttackOverride(bool canAttack, int currState)
	{
		canAttackOverride = canAttack;
		UpdateCannon(currState);
	}
	public void UpdateCannon(int currState)
	{
		if( cannon == null){
			return;
		}
		
		bool hasSwitchedStates = currState != lastIndex;
		if(hasSwitchedStates)
		{
			bool isValidState = currState >= 0 && currState < states.Length;
			// Any index outside states, such as -1, hides the cannon.
			cannon.gameObject.SetActive(isValidState);
			if(isValidState)
			{
				Transform currStateTransform = states[currState];
				
				Transform cannonTran = cannon.myEntity.transform;
				cannonTran.parent = currStateTransform;
				cannonTran.localPosition = Vector3.zero;
				
				// The entity is told its transform moved after reparenting.
				cannon.myEntity.TransformUpdated();
			}
			lastIndex = currState;
		}
		
		// With the default 2, states 0 and 1 allow firing.
		bool stateAllowsCannons = currState < cannonsCantFireState;
		bool canAttack = stateAllowsCannons && canAttackOverride;
		
		cannon.SetCanFire(canAttack);
	}

	
}
