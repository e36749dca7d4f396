/*
 * If no CommandController exists yet, Start loads the Global scene additively and waits for it
 * plus one frame before raising globalSceneLoaded. Otherwise the event fires right away.
 */
using System.Collections;
using UnityEngine;

public class GlobalLoader : MonoBehaviour
{
    public static string globalSceneName = "Global";
    public static System.Action globalSceneLoaded;

    private IEnumerator Start()
    {
        if (SingletonMonobehavior<CommandController>.Exists == false)
        {
            AsyncOperation appLoader = Application.LoadLevelAdditiveAsync(globalSceneName);
            yield return appLoader;
            yield return null;
        }

        GlobalSceneFinishedLoading();
    }

    private void GlobalSceneFinishedLoading()
    {
        if (globalSceneLoaded != null)
            globalSceneLoaded();
    }
}
