using UnityEngine;

// Loads the scene that LevelManager is to load into, in the background; the loading screen shows the progress
// and lets the scene in when the bar is full. The loading scene's loader hands itself to LevelManager.
public class SceneLoader : MonoBehaviour
{
	AsyncOperation asyncLoader;

	void Awake()
	{
		SingletonMonobehavior<LevelManager>.Instance.localSceneLoader = this;
	}

	public AsyncOperation AsyncLoader
	{
		get { return asyncLoader; }
	}

	public void LoadScene()
	{
		asyncLoader = Application.LoadLevelAsync(SingletonMonobehavior<LevelManager>.Instance.SceneToLoadInto);
		asyncLoader.allowSceneActivation = false;
	}
}
