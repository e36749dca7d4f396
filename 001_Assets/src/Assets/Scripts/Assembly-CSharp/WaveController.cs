using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

//basically hold all the waves, states which wave we are starting at etc
[Serializable]
public class WaveController {
    public int numberOfWaves;
    public List<Wave> waves;
    private Wave currentWave;
    public Wave CurrentWave { get { return currentWave; } private set { currentWave = value; } }
    public int waveNumber;
    public int waveMult = 3; //if by some chance we have a wave which spawns and dies and respawns and dies, this will keep the wave going
    public bool moveToNextWave;
    public int tempTimerHack;

    public void Initialize() {
        Debug.Log("Initialize wave controller");
        waves = new List<Wave>();
        currentWave = null;
        waveNumber = 0;
        numberOfWaves = 0; //go one by one on starting waves tehn go from zero
    }
    public SpawnUnitCommand[] CurrentWaveUnits() {
        // Returns a fresh array, or null without a wave or unit list.
        if (currentWave != null) {
            if (currentWave.units != null)
                return currentWave.units.ToArray();
        }
        return null;
    }
    public void StartWaves() {
        Debug.Log("Starting waves. Number of waves " + waves.Count);
        foreach (Wave w in waves)
            w.StartWave();
        // NextWave clamps against this count, so it is set before units are drawn.
        numberOfWaves = waves.Count; //really the thing we need to do
        if (waves.Count > 0) {
            currentWave = waves[0];
            waveNumber = 0;
        }
    }
    public void Save(string fileName) {

        Debug.Log("Saving waves to " + waves.Count);

        string waveSerialization = null;

        foreach (Wave w in waves) {
            if (w.saveWave) //the wave is open and we need to serialize it, because it is the last wave we completed
                waveSerialization = waveSerialization + w.Save();
        }
        //Serialize 
        StreamWriter writer = new StreamWriter(fileName + "wave.txt");
        writer.WriteLine(waveSerialization);
        writer.Close();

    }

    void NextWave() {
        waveNumber += 1;

        // Past the end the last wave repeats, e.g. with 3 waves waveNumber stays at 2.
        if (waveNumber >= numberOfWaves)
            waveNumber = numberOfWaves - 1;

        currentWave = waves[waveNumber];

        CommandController.Instance.BroadcastCommand(new CommandWaveChanged());

        moveToNextWave = false;
    }

    public SpawnUnitCommand GetUnit() {
        // Runs at most once, as the body always returns.
        while (currentWave != null) {
            if (currentWave.loadWave) {
                currentWave.LoadWave();
                currentWave.loadWave = false; //only load once
            }
            SpawnUnitCommand currentUnit = currentWave.GetUnit();
            tempTimerHack += 1; 
            // After units.Count * waveMult calls the wave ends; 4 units with waveMult 3 end on the
            // 12th call.
            if (tempTimerHack == (currentWave.units.Count * waveMult)) {
                moveToNextWave = true; 
                tempTimerHack = 0;
            }
            if (moveToNextWave)
                NextWave();
            return currentUnit;
        }
        return null;
    }
}
