// Stand-in for NGUI's UIButtonColor: the state of a button (normal or disabled) and the object that
// shows it (tweenTarget, the button's own object unless set).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Disabled
	}

	public GameObject tweenTarget;

	State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }

	void Awake()
	{
		if (tweenTarget == null)
			tweenTarget = gameObject;
	}

	public void SetState(State state, bool instant)
	{
		mState = state;
	}
}
