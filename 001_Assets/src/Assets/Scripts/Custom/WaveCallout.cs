using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// This class deals with the visual side of Callouts that show what units are in a wave.
/// </summary>
class WaveCallout : MonoBehaviour
{
	#region members

	public UISprite unitTypeSprite;
	
	public UISprite progressBar;
	
	public UISprite backing;

	public bool active;

	public float currentTime;

	public float spawnTime;

	public float scaleFactor;
	
	private float _animDuration;

	#endregion


	public void DisableCallout()
	{
		// Clear states
		active = false;
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Run if this game object is removed from the hierarchy.
	/// Note: By the name this could be run if the gameobject or 
	/// any of its parents are inactivated making the gameobject
	/// inactive.
	/// </summary>
	public void OnDisable()
	{
		var gTween = gameObject.GetComponent<TweenScale>();
		if (gTween != null && gTween.enabled)
		{
			DisableCallout();
		}
	}

	/// <summary>
	/// Called after being pulled from Object Pool
	/// </summary>
	public void RespawnCallout()
	{
		// Reset the tweening elements
		foreach (var tween in gameObject.GetComponentsInChildren<UITweener>())
		{
			tween.ResetToBeginning();
			tween.enabled = false;
		}
		unitTypeSprite.gameObject.SetActive(false);
		progressBar.gameObject.SetActive(false);
		backing.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the tweens to make the callout fly to a location
	/// </summary>
	internal void FlyToLocation(Vector3 dest)
	{
		var scaleAnim = gameObject.GetComponent<TweenScale>();
		if (scaleAnim != null)
		{
			scaleAnim.enabled = true;
			scaleAnim.PlayForward();
			_animDuration = scaleAnim.duration;
		}

		var alphaAnim = gameObject.GetComponentInChildren<TweenAlpha>();
		if (alphaAnim != null)
		{
			alphaAnim.enabled = true;
			alphaAnim.PlayForward();
		}
		
		var posAnim = gameObject.GetComponent<TweenPosition>();
		if (posAnim != null)
		{
			posAnim.enabled = true;
			posAnim.PlayForward();
		}

		// Disable after animation
		UnityExtensions.InvokeAsCoroutine(this, DisableCallout, _animDuration);
	}

	/// <summary>
	/// Starts the timer before spawning unit
	/// </summary>
	public void StartFillBar(float time, float timePassed = 0)
	{
        progressBar.fillAmount = 1;

	    if (!gameObject.activeSelf)
	        return;

		StartCoroutine(Spawn(time, timePassed));
	}

	/// <summary>
	/// Countdown timer
	/// </summary>
	private IEnumerator Spawn(float time, float timePassed = 0)
	{
		var passed = timePassed;
		while (passed < time)
		{
			var percentage = passed / time;
			progressBar.fillAmount = Mathf.Lerp(1.0f, 0.0f, percentage);
			passed += Time.deltaTime;
			currentTime = passed;
			yield return null;
		}

		progressBar.fillAmount = 0;
	}

	/// <summary>
	/// Callout becomes visible after the WaveCalloutManager tells us we can load one.
	/// </summary>
	internal void MaxCalloutReached()
	{
		unitTypeSprite.gameObject.SetActive(true);
		progressBar.gameObject.SetActive(true);
		backing.gameObject.SetActive(true);
		active = true;
	}
}
