/*
 * Pauses the battle and the game audio for as long as this pause screen lives. Start pauses the
 * battle, pauses five audio buses, wires the buttons and announces the pause, and OnDestroy undoes
 * the pausing, so the two bus lists must stay in step. Each button either pops the screen from the
 * StateMachineManager or broadcasts a command through the CommandController. The debug buttons are
 * wired only when Cheats.cheat is set.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Pause : UIScreen
{
	
	public UIButton exitButton;
	public UIButton restartButton;
	public UIButton leaveBattleButton;
	public SoundSliders soundSliders;

	public UIButton winButton;
	public UIButton loseButton;

	public UIButton addGoldButton;

	public UIButton saviorWaitResetButton;

	public UIButton removePlayerUnits;
	public UIButton removeAiUnits;

	/// <summary>
	/// Amount carried by the gold command that OnAddGoldButtonPressed sends; 1000 unless changed on
	/// the component.
	/// </summary>
	public int goldToAdd = 1000;
	public string leaveBattleScene = "Campaign";

	public float pauseMenuVolume;
	public float pauseMenuVolumeFadeTime;

	private bool mut = false;

	
	void Start()
	{		
		
		// The guard lets the screen open where no BattleManager exists; OnDestroy uses the same
		// guard to unpause.
		if (BattleManager.Exists)
			BattleManager.Instance.SetPaused(true);

		if (soundSliders != null) {
			soundSliders.InitializeSliders();
		}
		// Initialize onClicks
		EventDelegate.Set(exitButton.onClick, OnExitButtonPressed);
		EventDelegate.Set(restartButton.onClick, OnRestartButtonPressed);
		EventDelegate.Set(leaveBattleButton.onClick, OnLeaveBattleButtonPressed);

		// With the flag off, these six buttons get no handler here, so clicking them does nothing.
		if (Cheats.cheat)
		{
			EventDelegate.Set(winButton.onClick, OnWinButtonPressed);
			EventDelegate.Set(loseButton.onClick, OnLoseButtonPressed);
			EventDelegate.Set(addGoldButton.onClick, OnAddGoldButtonPressed);
			EventDelegate.Set(saviorWaitResetButton.onClick, OnResetSaviorWaitButtonPressed);
			EventDelegate.Set(removePlayerUnits.onClick, OnKillAllPlayerUnitsButtonPressed);
			EventDelegate.Set(removeAiUnits.onClick, OnKillEnemyUnitsButtonPressed);
		}

		if (SingletonMonobehavior<CommandController>.Exists) {
			SingletonMonobehavior<CommandController>.Instance.BroadcastCommand (new CommandPaused ());
		}
		// These bus names must match the ones unpaused in OnDestroy, or a bus stays silent after
		// the screen closes.
		MasterAudio.PauseBus ("Battle Sounds");
		MasterAudio.PauseBus ("Music");
		MasterAudio.PauseBus ("SFX");
		MasterAudio.PauseBus ("GUI");
		MasterAudio.PauseBus ("Charge Bar");
	}

	/// <summary>
	/// Reverses Start by unpausing the same five buses and then the battle.
	/// </summary>
	protected void OnDestroy()
	{
		MasterAudio.UnpauseBus ("Battle Sounds");
		MasterAudio.UnpauseBus ("Music");
		MasterAudio.UnpauseBus ("SFX");
		MasterAudio.UnpauseBus ("GUI");
		MasterAudio.UnpauseBus ("Charge Bar");

		if (BattleManager.Exists)
			BattleManager.Instance.SetPaused(false);
	}

	/// <summary>
	/// Saves the volume levels, which the sound sliders may have changed, and hands no result back
	/// to the state machine.
	/// </summary>
	public override object OnExit()
	{
		SingletonMonobehavior<VolumeControl>.Instance.Save();

		return null;
	}
	
	/// <summary>
	/// Resuming is not done here; the unpause steps are in OnDestroy.
	/// </summary>
	public void OnExitButtonPressed()
	{		
		// Pop the screen
		SingletonMonobehavior<StateMachineManager>.Instance.Pop();		
	}
	
	public void OnRestartButtonPressed()
	{
		BattleManager.Instance.ForceRestart();
	}
	
	public void OnLeaveBattleButtonPressed()
	{

		// Clean-up goes out before the pop, and the battle-end command with player index 0 after
		// it.
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new Command(CommandId.LevelCleanUp));

		SingletonMonobehavior<StateMachineManager>.Instance.Pop(true);
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand (new UserCommand (0, CommandId.BattleEnd));

		// Restores normal game speed (scale 1) once the battle is left.
		Time.timeScale = 1f;
	}
	
	
	public void OnWinButtonPressed()
	{
		// Intentionally return 1, because this is a victory!
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand (new UserCommand (1, CommandId.PlayerDefeated));

		// And Pop the pause screen
		SingletonMonobehavior<StateMachineManager>.Instance.Pop();
	}
	
	public void OnLoseButtonPressed()
	{

		// Index 0 marks a defeat, the reverse of the 1 sent by the win button.
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand (new UserCommand (0, CommandId.PlayerDefeated));

		// And Pop the pause screen
		SingletonMonobehavior<StateMachineManager>.Instance.Pop();
	}
	
	/// <summary>
	/// Broadcasts a gold change that carries goldToAdd.
	/// </summary>
	public void OnAddGoldButtonPressed()
	{
		// Notify BattleController
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandChangePlayerGold(0, goldToAdd, 0));
	}

	public void OnResetSaviorWaitButtonPressed()
	{
		// Notify BattleController
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandResetSaviorTimers());
	}
	
	
	/// <summary>
	/// Index 0 is the player side, matching the removePlayerUnits button.
	/// </summary>
	public void OnKillAllPlayerUnitsButtonPressed()
	{
		// Notify BattleController
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandKillAllUnits(0));
	}

	/// <summary>
	/// Index 1 is the AI side, matching the removeAiUnits button.
	/// </summary>
	public void OnKillEnemyUnitsButtonPressed()
	{
		// Notify BattleController
		SingletonMonobehavior<CommandController>.Instance.BroadcastCommand(new CommandKillAllUnits(1));
	}
}
