/*
 * Shows one of several damage-state objects at a time, as supplied by a subclass, plus a separate
 * destroy object. SetDamageState turns a health fraction into a state index and plays a damage or
 * heal effect. It then switches the active object at once or after the delay the effect returns. A
 * request past the last state while already there activates the destroy object instead.
 */
using UnityEngine;

public abstract class DamageStateControllerBase : MonoBehaviour {

	protected int currStateIndex = 0;
	protected int nextStateIndex = 0;
	protected int lastState = 0;

	protected abstract GameObject[] GetDamageStates();
	protected abstract GameObject GetDestroyState();

	[HideInInspector]
	public Transform trans = null;
	public Transform damageEffectParent = null;
	public GameObject damageEffectPrefab = null;

	public Transform healEffectParent = null;
	public GameObject healEffectPrefab = null;

	virtual protected void Awake() {
		trans = transform;
	}

	public virtual void Initialize() {
		// Only state 0 is shown at the start, and the destroy object is hidden.
		currStateIndex = 0;
		var states = GetDamageStates();
		lastState = states.Length - 1;
		for(int j = 0; j < states.Length; ++j) {
			OnSetState(j, j == currStateIndex);
		}
		var destroyState = GetDestroyState();
		if(destroyState) {
			destroyState.SetActive(false);
		}
	}

	public virtual void SetDestroyed() {
		var destroy = GetDestroyState();
		if(destroy) {
			destroy.SetActive(true);
		}
	}
	#region state
	/// <summary>
	/// The health fraction is flipped into a damage fraction and scaled by the state count. With 4
	/// states, health 0.6 gives floor(0.4 * 4) = 1, health 0.1 gives 3, and health 0 gives 4, one
	/// past the last index.
	/// </summary>
	public virtual void SetDamageState(float healthPercentage) {
		healthPercentage = 1f - healthPercentage;

		var damageStates = GetDamageStates();
		var state = Mathf.FloorToInt(healthPercentage * damageStates.Length);
		SetState(state);
	}

	protected int CurrentState {
		get { return currStateIndex; }
	}

	void SetState(int index, bool setActive) {
		var states = GetDamageStates();
		if(index >= 0 && index < states.Length) {
			OnSetState(index, setActive);
		}
	}

	protected virtual void OnSetState(int index, bool setActive) {
		var states = GetDamageStates();
		GameObject states_ = states[index];
		if(states_) {
			states_.SetActive(setActive);
		}
	}

	void SetState(int newState) {
		if(newState == currStateIndex) return;

		nextStateIndex = newState;
		// Clamped to the last state, while the choice between damage and heal below still compares
		// the unclamped value.
		if(nextStateIndex > lastState) {
			nextStateIndex = lastState;
		}

		//so if the new state i greater than the current state, we're damanges!
		var delay = newState > currStateIndex ? OnDamage() : OnHeal();

		// OnDamage and OnHeal return 0 here, so the switch is immediate; an override that returns
		// a delay postpones it.
		if(delay == 0)
			TransitionToNewState();
		else
			this.InvokeAsCoroutine(TransitionToNewState, delay);
	}

	void TransitionToNewState() {
		// Only a request landing on the last state while already there ends in destruction. With 4
		// states, health 0.1 moves to state 3, and health 0 then clamps 4 to 3 and shows the
		// destroy object.
		if(currStateIndex >= lastState && nextStateIndex >= lastState) {
			SetState(currStateIndex, false);
			SetDestroyed();
			return;
		}
		SetState(currStateIndex, false);

		currStateIndex = nextStateIndex;
		SetState(currStateIndex, true);
	}
	#endregion

	protected virtual float OnDamage() {
		var spawnTrans = trans;
		if(damageEffectParent) {
			spawnTrans = damageEffectParent;
		}
		ObjectPool.Spawn(damageEffectPrefab, spawnTrans.position, spawnTrans.rotation);
		return 0f;
	}
	protected virtual float OnHeal() {
		var spawnTrans = trans;
		if(healEffectParent) {
			spawnTrans = healEffectParent;
		}
		ObjectPool.Spawn(healEffectPrefab, spawnTrans.position, spawnTrans.rotation);
		return 0f;
	}
}
