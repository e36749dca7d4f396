/*
 * Runs the subclass's Initialize whenever GlobalLoader.globalSceneLoaded fires. It subscribes on
 * enable and unsubscribes only on destroy.
 */
using UnityEngine;

public abstract class InitializationBehavior : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        GlobalLoader.globalSceneLoaded += OnGlobalSceneLoaded;
    }

    protected virtual void OnDestroy()
    {
        GlobalLoader.globalSceneLoaded -= OnGlobalSceneLoaded;
    }

    public void OnGlobalSceneLoaded()
    {
        Initialize();
    }

    public abstract void Initialize();
}
