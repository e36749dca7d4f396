using UnityEngine;

// Plays an AI player of the battle: while the battle runs and it is awake, it takes its actions one round at a
// time with a wait between the rounds. Units come from the scripted waves when there are any, else from its own
// decisions; towers and saviors always come from its decisions.
public class AiBrain : MonoBehaviour
{
	public int playerId;
	public bool isSleeping;
	public bool spawnUnits = true;
	
	public DifficultyType difficulty;
	public Personality personality;
	
	float waitBetweenActions;
	float timeUntilNextAction;
	
	AiSpawnUnitAction spawnUnitAction;
	AiSpawnTowerAction spawnTowerAction;
	AiSpawnSaviorAction spawnSaviorAction;
	
	WaveProcessor waveProcessor;
	WaveController waves;
	
	public void AssignPlayer(int playerId, DifficultyType difficulty, string brainType)
	{
		this.playerId = playerId;
		this.difficulty = difficulty;
		
		// Personality arrives through the out parameter, keyed by brainType.
		SingletonMonobehavior<BattleManager>.Instance.GetAiData<Personality>(brainType, out personality);
		
		waveProcessor = new WaveProcessor();
		waveProcessor.Initialize(this);
		waves = LoadWaves();
		
		spawnUnitAction = new AiSpawnUnitAction();
		spawnUnitAction.Initialize(this);
		
		spawnTowerAction = new AiSpawnTowerAction();
		spawnTowerAction.Initialize(this);
		
		spawnSaviorAction = new AiSpawnSaviorAction();
		spawnSaviorAction.Initialize(this);
		
		// The first round waits one full timeBetweenActions after assignment.
		timeUntilNextAction = personality.timeBetweenActions;
	}
	
	// The wait after the actions being taken, before the next ones.
	public void SetWaitBetweenActions(float wait)
	{
		waitBetweenActions = wait;
	}
	
	void Update()
	{
		// The timer stops while sleeping or between battles, so no backlog of rounds builds up.
		if(isSleeping || !BattleManager.battleGoing)
		{
			return;
		}
		
		timeUntilNextAction -= Time.deltaTime;
		
		if(timeUntilNextAction > 0)
		{
			return;
		}
		
		// Reset to the personality's wait before acting, so the wave processor can replace it for
		// this round.
		SetWaitBetweenActions(personality.timeBetweenActions);
		
		TakeActions();
		
		timeUntilNextAction = waitBetweenActions;
	}
	
	void TakeActions()
	{
		if(spawnUnits)
		{
			if(waves != null)
			{
				// Sets the wait until the wave's next unit.
				waveProcessor.Process(waves);
			}
			else
			{
				spawnUnitAction.Act();
			}
		}
		
		spawnTowerAction.Act();
		spawnSaviorAction.Act();
	}
	
	// The scripted waves: those set on the scene's override, else those of the level data (loaded into the override's
	// controller, where the HUD's wave callouts read them), else none.
	WaveController LoadWaves()
	{
		BattleManager battleManager = SingletonMonobehavior<BattleManager>.Instance;
		WaveController controller = battleManager.useOverrideWaves ? battleManager.GetWaveControllerFromOverride() : new WaveController();
		
		// Override waves that already hold entries are used as they are, without Initialize or
		// StartWaves.
		if(controller.waves != null && controller.waves.Count > 0)
		{
			return controller;
		}
		
		string wavesData = battleManager.GetWaves();
		
		if(string.IsNullOrEmpty(wavesData))
		{
			return null;
		}
		
		// Must run before waves are added below.
		controller.Initialize();
		
		// The waves are written one json after the other (WaveController.Save).
		int depth = 0;
		int waveStart = 0;
		bool inString = false;
		
		for(int i = 0; i < wavesData.Length; i++)
		{
			char c = wavesData[i];
			
			if(inString)
			{
				if(c == '\\')
				{
					// Skip the escaped character so \" does not end the string.
					i++;
				}
				else if(c == '"')
				{
					inString = false;
				}
				continue;
			}
			
			// Quotes only count inside an object; braces within strings are ignored, and text
			// between top-level objects is skipped.
			if(c == '"' && depth > 0)
			{
				inString = true;
			}
			else if(c == '{')
			{
				if(depth == 0)
				{
					waveStart = i;
				}
				depth++;
			}
			else if(c == '}' && depth > 0)
			{
				depth--;
				
				if(depth == 0)
				{
					Wave wave = new Wave();
					wave.Initialize();
					wave.Load(wavesData.Substring(waveStart, i - waveStart + 1));
					controller.waves.Add(wave);
				}
			}
		}
		
		// Data with no complete object yields no waves at all.
		if(controller.waves.Count == 0)
		{
			return null;
		}
		
		controller.StartWaves();
		
		return controller;
	}
}
