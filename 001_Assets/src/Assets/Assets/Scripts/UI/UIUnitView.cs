/*
 * Shows a prefab's looping animation inside a UI widget: SetPrefab adds the prefab as a child,
 * disables its scripts, sizes it from the widget's width and height, and starts the named clip.
 * Update then swaps the baked mesh at most 30 times per second, and does nothing until SetPrefab
 * has run.
 */
using UnityEngine;

public class UIUnitView : UIWidget
{
	AnimationBaker animationBaker;
	float _animWait=0;
	
	public void SetPrefab( GameObject prefab, string animationName="Run", float scaleFactor=1f)
	{
		GameObject skin = NGUITools.AddChild(gameObject, prefab);
		
		{
			// Disabling every MonoBehaviour on the copy keeps it inert; AnimationBaker is
			// re-enabled just below.
			Component[] cmpnts = skin.GetComponents(typeof(Component));
			foreach (var c in cmpnts)
			{
				var behaviour = c as MonoBehaviour;
				if (behaviour != null) behaviour.enabled = false;
			}
		}
		
		SetLayer(skin, 10);
		animationBaker = skin.GetComponent<AnimationBaker>();
		animationBaker.enabled = true;
		var eh = skin.GetComponent<EntityHealth>();
		float offset = height*eh.healthBarOffset.y/2f;
		skin.transform.localPosition+= new Vector3(0,-offset,-width);
		skin.transform.localScale = new Vector3(width*2*scaleFactor,height*2*scaleFactor,height*2*scaleFactor);
		skin.transform.localRotation = Quaternion.Euler(new Vector3(0f,-150f,0));
		
		animationBaker.Play(animationName, WrapMode.Loop);
		// Stop all coroutines, so mobile building don't freeze.
		animationBaker.StopAllCoroutines();
		
		_animWait = 0f;
	}
	
	public void Update()
	{
		base.Update();
		
		if (animationBaker == null) return;
		
		// Unscaled time keeps the preview moving even when the game's time scale is zero.
		_animWait  += Time.unscaledDeltaTime;
		if (_animWait < 1.0f/30.0f) return;
		
		animationBaker.SwapMeshAnimate();
		
		_animWait = 0f;
	}

	void SetLayer(GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
			SetLayer(child.gameObject, layer);
	}
}
