using UnityEngine;

// Keeps a UI object over a fixed point of the world: each frame the point seen by the game camera is taken to the UI camera.
public class UIStaticTarget : MonoBehaviour
{
	public Camera gameCamera;
	public Camera uiCamera;

	Vector3 worldPosition;
	bool positionSet = false;

	public void setPosition(Vector3 position)
	{
		worldPosition = position;
		positionSet = true;
		UpdatePosition();
	}

	void LateUpdate()
	{
		if (positionSet)
		{
			UpdatePosition();
		}
	}

	void UpdatePosition()
	{
		if (gameCamera == null)
		{
			gameCamera = Camera.main;
		}
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}

		Vector3 pos = gameCamera.WorldToViewportPoint(worldPosition);
		transform.position = uiCamera.ViewportToWorldPoint(pos);
		pos = transform.localPosition;
		pos.z = 0f;
		transform.localPosition = pos;
	}
}
