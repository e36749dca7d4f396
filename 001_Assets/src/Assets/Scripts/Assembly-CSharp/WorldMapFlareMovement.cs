/*
 * Makes a flare drift around its starting position by pushing its rigidbody toward a random
 * target, which is re-rolled every second within range on each axis. After 5 to 9 seconds it may
 * clone itself at the start point, then freezes and destroys itself once its trail time has
 * passed.
 */
using UnityEngine;

public class WorldMapFlareMovement : MonoBehaviour
{
	public bool respawn = true;
	public float range = 5f;
	private Vector3 target;
	private Vector3 initPostion;
	private bool isRespawning;
	private void Start()
	{
		this.InvokeRepeatingAsCoroutine(ResetTarget, 0f, 1f);
		this.InvokeAsCoroutine(Respawn, Random.Range(5, 10));
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		initPostion = base.transform.position;
	}

	private void Update()
	{
		if (isRespawning)
		{
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			return;
		}
		// Adds a unit-length push toward the target every frame instead of setting velocity, so
		// motion accumulates between target changes.
		GetComponent<Rigidbody>().velocity += (target - base.transform.position).normalized;
	}

	private void ResetTarget()
	{
		target = initPostion + new Vector3(Random.Range(-range, range), Random.Range(-range, range), Random.Range(-range, range));
	}

	private void Respawn()
	{
		if (respawn)
		{
			GameObject gameObject = (GameObject)Object.Instantiate(base.gameObject, initPostion, Quaternion.identity);
			gameObject.transform.parent = base.transform.parent;
			gameObject.name = base.name;
		}
		isRespawning = true;
		this.InvokeAsCoroutine(Vanish, GetComponent<TrailRenderer>().time);
	}
	private void Vanish()
	{
		Destroy(gameObject);
	}
}
