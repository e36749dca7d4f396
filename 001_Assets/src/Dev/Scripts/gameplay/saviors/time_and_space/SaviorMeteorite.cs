/*
 * Drops a child mesh from a set height down to this object's origin at a fixed speed, then plays a
 * sound, hides the mesh, spawns an explosion and applies damage through the storm parent. Setup
 * must run before StartStrike because it supplies the parent and callback and resets the mesh's
 * visibility and height. When the particle systems finish, the callback runs and the object
 * returns to the pool.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;
public class SaviorMeteorite : MonoBehaviour
{
	public Transform meteoriteObjTrans;

	public float speed = 1f;

	public float meteoriteHeight;

	public GameObject meteoriteExplosion;

	protected SaviorMeteoriteStorm stormParent;

	protected Action<SaviorMeteorite> onFinished;

	public string explosionSound;

	public SaviorMeteorite()
	{
	}

	public void Setup(SaviorMeteoriteStorm newStormParent, Action<SaviorMeteorite> newOnFinished)
	{
		this.stormParent = newStormParent;
		this.onFinished = newOnFinished;
		// OnFinishMove hides this renderer, so a pooled meteorite being reused would stay
		// invisible without this.
		base.GetComponentInChildren<MeshRenderer>(true).enabled = true;
		this.SetMeteoritePos(this.meteoriteHeight);
	}

	public void StartStrike()
	{
		// Fall time is height over speed; height 10 and speed 2 give 5 seconds.
		float single = this.meteoriteHeight / this.speed;
		base.StartCoroutine(this.MoveMeteoriteIn(single));
	}

	protected IEnumerator MoveMeteoriteIn(float totalTime)
	{
		float elapsed = 0f;
		while (elapsed < totalTime)
		{
			float progress = elapsed / totalTime;
			float height = Mathf.Lerp(this.meteoriteHeight, 0f, progress);
			this.SetMeteoritePos(height);
			yield return null;
			// Time is added after the yield, so the first frame draws at full height and the mesh
			// may stop just above zero.
			elapsed = elapsed + Time.deltaTime;
		}
		this.OnFinishMove();
	}

	protected void OnFinishMove()
	{
		if (this.explosionSound != null)
		{
			string str = this.explosionSound;
			Transform transforms = null;
			bool flag = false;
			float single = 1f;
			float? nullable = null;
			float single1 = 0f;
			string str1 = null;
			MasterAudio.PlaySound3DAndForget(str, transforms, flag, single, nullable, single1, str1);
		}
		base.GetComponentInChildren<MeshRenderer>().enabled = false;
		this.SpawnExplosion();
		this.DealDamage();
		Utils.InvokeWhenParticleSystemsAreFinished(this, new Action(this.OnParticlesFinished), true);
	}

	protected void DealDamage()
	{
		// Damage is placed at the rail point nearest the meteorite and passed on as its fraction
		// along the path.
		PathPointInfo pathPointInfo = SingletonMonobehavior<RailManager>.Instance.ClosestPointInfoOnRail(this.stormParent.RailId, base.transform.position);
		this.stormParent.ApplyPowerAlongPath(pathPointInfo.percentageAlongPath);
	}

	protected void SpawnExplosion()
	{
		if (this.meteoriteExplosion)
		{
			GameObject gameObject = ObjectPool.Spawn(this.meteoriteExplosion);
			gameObject.transform.position = base.transform.position;
		}
	}

	protected void SetMeteoritePos(float distance)
	{
		this.meteoriteObjTrans.localPosition = UnityEngine.Vector3.up * distance;
	}

	private void OnParticlesFinished()
	{
		// The callback receives this meteorite before it is recycled.
		this.onFinished(this);
		ObjectPool.Recycle(base.gameObject);
	}
}
