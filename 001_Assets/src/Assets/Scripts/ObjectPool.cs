/*
 * Pools GameObject instances per prefab: objectRegistry maps each prefab to its inactive
 * instances, and spawnedObjects maps each active instance back to its prefab. Spawning takes the
 * last free instance and places it under the given parent (the pool by default), growing the list
 * by growBy when it is empty; Recycle returns an instance to its list or destroys objects the pool
 * did not spawn. On each level load every instance is destroyed, unused assets are released, and
 * the prefabs listed on a scene Pool are preallocated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : SingletonMonobehavior<ObjectPool>
{
	/// <summary>
	/// Layer 31 marks returned instances, so RecycleObject can recognise one that was already
	/// recycled and is no longer in spawnedObjects.
	/// </summary>
	public const int RecycleLayerFlag = 31;
	public int growBy = 3;
	
	Dictionary<GameObject, List<GameObject>> objectRegistry = new Dictionary<GameObject, List<GameObject>>();
	Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();
	
	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return Instance.SpawnObject(prefab, position, rotation);
	}
	
	public static GameObject Spawn(GameObject prefab, Vector3 position)
	{
		return Instance.SpawnObject(prefab, position, Quaternion.identity);
	}
	
	public static GameObject Spawn(GameObject prefab)
	{
		return Instance.SpawnObject(prefab, Vector3.zero, Quaternion.identity);
	}
	
	public static GameObject Spawn(GameObject prefab, Transform parent)
	{
		Transform tracer = prefab.transform;
		// The prefab's stored position and rotation become the instance's local placement under
		// parent.
		return Instance.SpawnObject(prefab, tracer.localPosition, tracer.rotation, parent);		
	}
	
	public static void Recycle(GameObject obj)
	{
		// Objects the pool neither tracks nor marked with the recycle layer are destroyed instead.
		if(obj == null || Instance.RecycleObject(obj)) return;
		Object.Destroy(obj);
	}
	
	public static void RegisterPrefab(GameObject prefab)
	{
		Instance.CreatePool(prefab);
	}

	void OnLevelWasLoaded()
	{
		RemoveAllInstance();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		LoadPrewarmedObjects();
	}

	void LoadPrewarmedObjects()
	{
		Pool pool = GameObject.FindObjectOfType<Pool>();
		
		// The body runs once, so only the first Pool found in the scene is preallocated.
		while(pool != null)
		{
			if(pool.prewarmedPrefabs != null)
			{
				for(int prefabIndex = 0; prefabIndex < pool.prewarmedPrefabs.Length; prefabIndex++)
					AllocateObject(pool.prewarmedPrefabs[prefabIndex]);
			}
			
			break;
		}
	}
	
	void RemoveAllInstance()
	{
		// remove all recycled instance
		foreach(KeyValuePair<GameObject, List<GameObject>> pair in objectRegistry)
		{
			foreach(GameObject obj in pair.Value)
			{
				DestroyImmediate(obj);
			}
		}
		
		// remove all active instance
		List<GameObject> keys = new List<GameObject>(spawnedObjects.Keys);
		// Keys are copied into a list before destroying, and both maps are cleared afterwards
		// because their entries now refer to destroyed objects.
		for(int i = keys.Count - 1; i >= 0 ; i--)
		{
			DestroyImmediate(keys[i]);
		}
		
		objectRegistry.Clear();
		spawnedObjects.Clear();
	}
	
	public void CreatePool(GameObject prefab)
	{
		if(!objectRegistry.ContainsKey(prefab))
		{
			CreatePool_(prefab);
		}
		// AllocateObject adds instances only when the list is empty, so registering a prefab twice
		// adds nothing more.
		AllocateObject(prefab);
	}
	
	List<GameObject> CreatePool_(GameObject prefab)
	{
		List<GameObject> objectList = new List<GameObject>();
		objectRegistry.Add(prefab, objectList);
		return objectList;
	}
	
	void ResetObjectState(GameObject obj)
	{
		Transform tracer = obj.transform;
		tracer.parent = transform;
		tracer.localPosition = Vector3.zero;
		tracer.rotation = Quaternion.identity;
		// Setting the world position after parenting leaves the instance at the world origin even
		// if the pool object has moved.
		tracer.position = Vector3.zero;
		tracer.localRotation = Quaternion.identity;
		tracer.localScale = Vector3.one;
	}
	
	void AllocateObject(GameObject prefab)
	{
		List<GameObject> gameObjectList;
		if(objectRegistry.TryGetValue(prefab, out gameObjectList))
		{
			// A pool that still holds free instances is left as is; growth happens only once it
			// runs dry.
			if(gameObjectList.Count > 0)
				return;
		} 
		else 
		{
			gameObjectList = CreatePool_(prefab);
		}

		// Each new instance is parented to the pool, reset and deactivated; with growBy at 3 an
		// empty pool gains three.
		for(int i = 0; i < growBy; i++)
		{
			GameObject newObject = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			Utils.RemoveCloneFromName(newObject);
			ResetObjectState(newObject);
			newObject.SetActive(false);
			
			gameObjectList.Add(newObject);
		}
	}
	
	public GameObject SpawnObject(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
	{
		if(prefab == null) return null;
		if(parent == null)	parent = transform;
		
		List<GameObject> recycledList = null;
		// An unknown prefab first gets a filled pool, then the call repeats and finds it.
		if(!objectRegistry.TryGetValue(prefab, out recycledList))
		{
			CreatePool(prefab);
			return SpawnObject(prefab, position, rotation, parent);
		}
		
		GameObject recycledObject = null;
		if(recycledList.Count > 0)
		{
			int lastIndex = recycledList.Count - 1;
			try
			{
				recycledObject = recycledList[lastIndex];
				recycledList.RemoveAt(lastIndex);
			}
			catch(System.ArgumentOutOfRangeException exception)
			{
				Debug.Log(exception.Message);
			}
			
			if(recycledObject != null)
			{
				// Position and rotation are local to parent, and the prefab's layer replaces the
				// recycle layer.
				recycledObject.transform.parent = (parent != null) ? parent : null;
				Transform tracer = recycledObject.transform;
				tracer.localPosition = position;
				tracer.localRotation = rotation;
				tracer.localScale = Vector3.one;
				recycledObject.layer = prefab.layer;

				spawnedObjects.Add(recycledObject, prefab);
				recycledObject.SetActive(true);
			}
			
			return recycledObject;
		}
		
		// An empty list is refilled with growBy instances and the spawn is retried.
		AllocateObject(prefab);
		return SpawnObject(prefab, position, rotation, parent);
	}
	
	public bool RecycleObject(GameObject gameObject)
	{
		if(gameObject == null) return false;
		
		GameObject prefab = null;
		if(spawnedObjects.TryGetValue(gameObject, out prefab))
		{
			gameObject.gameObject.SetActive(false);
			spawnedObjects.Remove(gameObject);
			ResetObjectState(gameObject);
			gameObject.layer = RecycleLayerFlag;
			
			List<GameObject> recycledList = null;
			if(objectRegistry.TryGetValue(prefab, out recycledList))
			{
				recycledList.Add(gameObject);
			}
			return true;
		}
		
		if(gameObject.layer == RecycleLayerFlag)
		{
			//Already recycled
			return true;
		}
		
		return false;
	}
}
