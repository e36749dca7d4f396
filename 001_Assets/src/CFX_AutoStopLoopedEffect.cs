/*
 * Stops a particle system and its children effectDuration seconds after each enable. It also
 * disables any CFX_Demo_Translate on that object, so the effect stops both emitting and moving.
 */
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
    //Stops particle emission after a few seconds

	public float effectDuration = 2.5f;

	float timer;

	void OnEnable()
	{
		timer = effectDuration;
	}

	void Update()
	{
		const float timeEnd = 0;

		if (timer > timeEnd)
		{
			timer -= Time.deltaTime;
			if (timer <= timeEnd)
			{
				GetComponent<ParticleSystem>().Stop(true);

				var trans = gameObject.GetComponent<CFX_Demo_Translate>();
				if (trans != null) trans.enabled = false;
			}
		}
	}
}
