using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Wave {
    public List<SpawnUnitCommand> units;
    public float waveDelay = 10;
    public string name;
    public bool saveWave = true; //determines if we are serializing
    public bool loadWave = false; //when we want to start serializing

    private int currentUnit;
    public void StartWave() {
        if (units.Count > 0)
            currentUnit = -1; //-1 so the first one is at 0
    }
    //set everything up
    public void Initialize() {
        units = new List<SpawnUnitCommand>();
        currentUnit = -1;
    }

    public void LoadWave() {
        for (int i = 0; i < units.Count; i++) {
        }
    }

    //next unit
    public SpawnUnitCommand GetUnit() {
        currentUnit++;
        if (name != null) {//if null your just makeing an empty wave so nothing is serialized
            if (saveWave) {
                //the issue here is: you do not want to launch a unit and serialize in the same loop
                Save();
                saveWave = false;
            }
        }
        SpawnUnitCommand unit = units[currentUnit];
        if (currentUnit == units.Count - 1) {
            unit.waitUntilSpawn = waveDelay;
            currentUnit = -1;
            CommandController.Instance.BroadcastCommand(new CommandWaveChanged());
        }
        return unit;
    }
    public void Load(string file) {
        file = file.Trim();
        Wave start = file.FromJson<Wave>();
        waveDelay = start.waveDelay;
        foreach (SpawnUnitCommand c in start.units) {
            SpawnUnitCommand newSpawn = new SpawnUnitCommand();
            newSpawn.Copy(c);
            units.Add(newSpawn);
        }
        name = start.name;
    }
    public string Save() {
        return this.ToJson();
    }
}
