/*
 * Loading screen that starts the scene load once LevelManager exposes a scene loader. The progress
 * bar tracks real progress up to progressLoaded, then fills on a per-frame step. Scene activation
 * is released only after that fake fill overshoots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScreen : UIScreen
{
    public UISprite progressBar;
    public UITexture splashScreen;
    public SceneLoader sceneLoader;
    public float progressLoaded = 0.8f;
    private const float loadIncrement = 0.01f;
    public float timeToFakeLoad = 1.0f;
    public float barFill = 0.8f;
    private float fakeLoadIncrement;
    
    IEnumerator Start()
    {
        // Polls once per frame until the loader exists, then waits one more frame before loading.
        while (!SingletonMonobehavior<LevelManager>.Instance.localSceneLoader)
            yield return null;

        yield return null;

        sceneLoader = SingletonMonobehavior<LevelManager>.Instance.localSceneLoader;
        sceneLoader.LoadScene();

        progressBar.fillAmount = barFill;
    }

    public void Update()
    {
        if (sceneLoader != null)
        {
            AsyncOperation aO = sceneLoader.AsyncLoader;
            if (aO != null)
            {
                // Below 0.8 the bar shows raw progress. Above it, barFill grows by 0.01 each frame
                // and is clamped to 1 for display. Starting at 0.8, the bar is full after about 20
                // frames, and about 10 more reach 1.1, which resets all state machines and lets
                // the scene activate.
                if (aO.progress <= progressLoaded)
                    progressBar.fillAmount = aO.progress;
                else
                {
                    progressBar.fillAmount = Mathf.Clamp01(barFill);
                    barFill += loadIncrement;

                    if (barFill >= 1.1f)
                    {
                        SingletonMonobehavior<StateMachineManager>.Instance.ResetAllStateMachines();
                        aO.allowSceneActivation = true;
                    }
                }
            }
        }
    }
    public void OnDestroy()
    {
        // Releases the splash texture, then asks Unity to unload any assets no longer referenced.
        Texture tex = splashScreen.mainTexture;
        Resources.UnloadAsset(tex);
        sceneLoader = null;
        Resources.UnloadUnusedAssets();
    }
}
