using UnityEngine;

public class TutorialStateAutoMoveBattleCamera : TutorialState
{
	[Range(0, 1)]
	public float cameraPercent;

	public bool waitTillMoveFinish = true;

	protected UIButton button;

	override public void OnEnterState()
	{
		base.OnEnterState();

		if(SingletonMonobehavior<BattleManager>.Exists)
		{
			//get my camera
			CameraRailMovement camera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera();

			//if camera not valid, then quit reporting
			if(camera == null)
			{
				Debug.LogError(name + " has an empty rail");
				MoveToNextState();
				return;
			}

			if(waitTillMoveFinish)
			{
				//get fullscreen button
				button = controller.GetFullscreenButton();
				button.gameObject.SetActive(true);

				//move
				camera.AutoMoveToPercent(cameraPercent, NextState);
			}
			else
			{
				//move, dont wait till finish
				camera.AutoMoveToPercent(cameraPercent);
				MoveToNextState();
			}
		}
		else
		{
			Debug.LogError(name + " has an empty rail");
			MoveToNextState();
		}
	}

	override public void OnExitState()
	{
		base.OnExitState();

		//if valid, turn off
		if(button)
			button.gameObject.SetActive(false);
	}

	void NextState()
	{
		//if valid let player turn off
		if(button)
			button.gameObject.SetActive(false);

		MoveToNextState();
	}
}
