/*
 * On death, the object is scaled uniformly from its starting x scale to endingScale over deathTime
 * while it spins about y, and then it is destroyed.
 */
using System.Collections;
using UnityEngine;

public class DefaultSaviorTargetReticle : SaviorTargetReticle
{
	public float endingScale;
	public float rotations;
	private float startScale;

	private void Start()
	{
		startScale = transform.localScale.x;
	}

	protected override IEnumerator Dying()
	{
		Vector3 angles = transform.eulerAngles;
		// This is degrees per second, so rotations of 2 gives 180 and larger values spin slower.
		float rotatePerSec = 360.0f / rotations;
		float elapsedTime = 0;
		float t;
		float newScale;
		while (elapsedTime < deathTime)
		{
			t = (elapsedTime / deathTime);
			newScale = Mathf.Lerp(startScale, endingScale, t);
			transform.localScale = new Vector3(newScale, newScale, newScale);
			angles.y += rotatePerSec * Time.deltaTime;
			transform.eulerAngles = angles;
			yield return null;
			elapsedTime += Time.deltaTime;
		}
		DestroyObject(gameObject);
	}
}
