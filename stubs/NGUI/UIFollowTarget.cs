// Stand-in for UIFollowTarget of the HUD Text add-on of NGUI, with the members the game calls (setTransform, onChange).
using System;
using UnityEngine;

// Keeps a UI object over a 3D object: each frame the target's place seen by the game camera is taken to the UI camera.
// The UI object's children are shown only while the target is on screen; onChange is told when that changes (not of
// the hiding it starts with).
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
	public bool disableIfInvisible = true;
	public Action<bool> onChange;

	Transform mTrans;
	bool mIsVisible = false;

	void Awake()
	{
		mTrans = transform;
	}

	void Start()
	{
		if (target != null)
		{
			FindCameras();
			SetVisible(false);
		}
		else
		{
			Debug.LogError("Expected to have 'target' set to a valid transform", this);
			enabled = false;
		}
	}

	public void setTransform(Transform newTarget)
	{
		target = newTarget;
		if (target != null)
		{
			FindCameras();
			enabled = true;
		}
	}

	void FindCameras()
	{
		if (gameCamera == null)
		{
			gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		}
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
	}

	void SetVisible(bool val)
	{
		bool changed = mIsVisible != val;
		mIsVisible = val;
		for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
		{
			mTrans.GetChild(i).gameObject.SetActive(val);
		}
		if (changed && onChange != null)
		{
			onChange(val);
		}
	}

	void Update()
	{
		if (target == null)
		{
			return;
		}

		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		bool isVisible = (gameCamera.orthographic || pos.z > 0f) && (!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));
		if (mIsVisible != isVisible)
		{
			SetVisible(isVisible);
		}

		if (isVisible)
		{
			mTrans.position = uiCamera.ViewportToWorldPoint(pos);
			pos = mTrans.localPosition;
			pos.x = Mathf.FloorToInt(pos.x);
			pos.y = Mathf.FloorToInt(pos.y);
			pos.z = 0f;
			mTrans.localPosition = pos;
		}
	}
}
