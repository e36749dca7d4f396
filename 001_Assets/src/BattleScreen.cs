/*
 * Battle HUD screen: the pause button opens the pause popup, and a four-step fast-forward is
 * cycled through Unity's global Time.timeScale. Battle camera input is switched on when the screen
 * is entered and off when it is exited. The chosen level lives in ffLevel and is mirrored into a
 * grid of marker objects and into BattleManager.currentTimeScale. The BattleEnd command puts the
 * time scale back to 1.
 */
using UnityEngine;

public class BattleScreen : UIScreen 
{
	public UIEventListener pauseButton;
	public UIButton ffButton;
	public UIGrid ffGrid;
	public GameObject centerAnchor;
    public GameObject messagePos;
	public GameObject rightCenterAnchor;
	public GameObject topCenterAnchor;

	private int ffLevel = 0;
	private float currentFF;
	
	private void Start() 
	{
		BindListenerToDelegate(pauseButton, OnPause);
		// This registration is paired with the unregister in OnDestroy, so the controller does not
		// keep calling into a destroyed screen.
		SingletonMonobehavior<CommandController>.Instance.RegisterAction(CommandId.BattleEnd, OnBattleEnd);
		currentFF = 1.0f;
		// Level 0 shows only the first marker, matching a time scale of 1.
		setFastForward(0);

		EventDelegate.Add(ffButton.onClick, OnFFButtonPressed);
	}

    public override void OnEnter()
    {
        if (SingletonMonobehavior<BattleManager>.Exists)
            SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera().enableInput();

        base.OnEnter();
    }
	
	public override bool OnBackButtonPressed()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Titlescreen_Main",null);
		return true;
	}

	public void OnFFButtonPressed()
	{
		//if the timescale is 0, we don't allow anything like this to happen. This is inside a fast forward
		if (Time.timeScale == 0)
			return;

		// Cycles 0, 1, 2, 3 and back to 0; the shift below turns these into time scales 1, 2, 4
		// and 8, e.g. level 2 gives 1 << 2 = 4.
		ffLevel++;
		if (ffLevel > 3)
			ffLevel = 0;

		setFastForward(ffLevel);
		Time.timeScale = 1 << ffLevel;
		
		// BattleManager keeps its own copy of the chosen speed; this is skipped when no
		// BattleManager exists.
		if (SingletonMonobehavior<BattleManager>.Exists)
			SingletonMonobehavior<BattleManager>.Instance.currentTimeScale = Time.timeScale;
	}

	/// <summary>
	/// Grid children are markers in order, and child i is shown when i &lt;= level, so level 1
	/// shows children 0 and 1; Reposition then lays the grid out again.
	/// </summary>
	public void setFastForward(int level)
	{
		for(int i = 0; i < ffGrid.gameObject.transform.childCount; ++i)
		{
			GameObject ffMarker = ffGrid.gameObject.transform.GetChild(i).gameObject;
			bool on = level >= i;
			ffMarker.SetActive(on);
		}
		ffGrid.Reposition();
	}

	private void OnBattleEnd(Command command)
	{
		currentFF = 1.0f;
		Time.timeScale = currentFF;
	}

	protected void OnDestroy()
	{
		SingletonMonobehavior<CommandController>.Instance.UnregisterAction(CommandId.BattleEnd, OnBattleEnd);
	}

	public void OnPause(GameObject obj)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Popup_Pause");
	}

	public override object OnExit()
	{
		if(SingletonMonobehavior<BattleManager>.Exists)
		{
			CameraRailMovement cam = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();
			cam.disableInput();
		}

		if(SingletonMonobehavior<InputManager>.Exists)
			SingletonMonobehavior<InputManager>.Instance.clearDraggingFocus();
		
		return base.OnExit();
	}

	/// <summary>
	/// Width is the local x distance from centerAnchor to rightCenterAnchor, and height is the
	/// local y distance from centerAnchor to topCenterAnchor; x and y stay 0. A missing anchor logs
	/// an error and yields an all-zero Rect.
	/// </summary>
	public static Rect GetBattleScreenExtents( BattleScreen screen )
	{
		Rect r = new Rect();
		if (screen.topCenterAnchor == null || screen.rightCenterAnchor == null || screen.centerAnchor == null)
		{
			Debug.LogError("Top, CENTER or Right anchor for this screen not set.");
			return r;
		}
		r.width = screen.rightCenterAnchor.gameObject.transform.localPosition.x - screen.centerAnchor.gameObject.transform.localPosition.x;
		r.height = screen.topCenterAnchor.gameObject.transform.localPosition.y - screen.centerAnchor.gameObject.transform.localPosition.y;
		return r;
	}

}
