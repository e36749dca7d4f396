using UnityEngine;

/// <summary>
/// The speed its object is moving at, measured from its position each frame.
/// </summary>
public class VelocityAccumulator : MonoBehaviour
{
	public float Velocity;

	private Vector3 lastPosition;

	private void OnEnable()
	{
		lastPosition = transform.position;
	}

	private void Update()
	{
		if (Time.deltaTime > 0f)
		{
			Velocity = (transform.position - lastPosition).magnitude / Time.deltaTime;
		}
		lastPosition = transform.position;
	}
}
