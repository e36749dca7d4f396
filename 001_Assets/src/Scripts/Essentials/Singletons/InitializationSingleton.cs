/// <summary>
/// Subscribes two handlers to GlobalLoader.globalSceneLoaded while enabled: OnGlobalSceneLoaded,
/// which runs the subclass's Initialize, and the overridable OnSceneLoaded hook. On destroy it
/// unsubscribes both before the base singleton teardown.
/// </summary>
public abstract class InitializationSingleton<T> : SingletonMonobehavior<T> where T : SingletonMonobehavior<T>
{
	protected virtual void OnEnable() 
	{
		GlobalLoader.globalSceneLoaded += OnGlobalSceneLoaded;
		GlobalLoader.globalSceneLoaded += OnSceneLoaded;
	}

    protected override void OnDestroy()
	{
        GlobalLoader.globalSceneLoaded -= OnGlobalSceneLoaded;
        GlobalLoader.globalSceneLoaded -= OnSceneLoaded;
        base.OnDestroy();
	}

	public void OnGlobalSceneLoaded() 
	{
		Initialize();
	}

    public virtual void OnSceneLoaded() 
    {
	}

	public abstract void Initialize();
}
