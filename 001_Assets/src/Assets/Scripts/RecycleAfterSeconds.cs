/*
 * Each time the object is enabled, restarts a timer that after seconds either returns it to
 * ObjectPool or destroys it.
 */
using UnityEngine;

public class RecycleAfterSeconds : MonoBehaviour
{
	public float seconds = 1;
	public Mode mode = Mode.Recycle;
	public enum Mode {Recycle, Delete}
	
	void OnEnable()
	{
		StopAllCoroutines();
		this.InvokeAsCoroutine(recycle, seconds);
	}
	
	void recycle()
	{
		if(mode==Mode.Delete) Destroy(gameObject);
		else ObjectPool.Recycle(gameObject);
	}
}
