/*
 * Drives a WaveController from inspector toggles each frame: it initializes the controller when it
 * has no waves, then saves or starts it once per toggle.
 */
using UnityEngine;

class WavesControllerOverride : MonoBehaviour {
    public WaveController wavesController = new WaveController();
    private string savePath = Res.LoadStr(44080);
    public bool StartWaves = true;
    public bool SaveWaves;

    public void Default() {
        wavesController.Initialize();
        StartWaves = true;
    }
    public virtual void Update() {
        if (wavesController.waves == null) {
            Default();
        }
        if (SaveWaves) {
            // Cleared before acting, so each toggle triggers exactly one call.
            SaveWaves = false;
            wavesController.Save(savePath);
        }
        if (StartWaves) {
            StartWaves = false;
            wavesController.StartWaves();
        }
    }
}
