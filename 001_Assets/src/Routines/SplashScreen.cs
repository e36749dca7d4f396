/*
 * Start loads a named scene right away. LoadSplash plays a full-screen movie with hidden controls,
 * waits a frame and its end, then loads that same scene.
 */
using System.Collections;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	private void Start()
	{
		Application.LoadLevel("sqnbjet");
	}

	private IEnumerator LoadSplash()
	{
		bool movieShown = Handheld.PlayFullScreenMovie("lsbshSplash360p.ogv", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
		yield return null;
		yield return new WaitForEndOfFrame();
		Application.LoadLevel("sqnbjet");
		yield return null;
	}
}
