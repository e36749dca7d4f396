/*
 * Each frame, hides a small pool of callouts, asks the collision manager for colliders right of
 * the battle camera's right frustum plane, sorts them nearest to that plane first, and shows one
 * pooled callout for each of up to maxNumberOfCalloutsToDraw of them. Awake must run first: it
 * finds the camera, sizes the pool and reads the screen extents, then fills the pool. Each shown
 * callout is placed by the target's viewport height, rotated by an angle and given the target's
 * damage-type icon.
 */
using UnityEngine;

class OffScreenCalloutManager : MonoBehaviour
{

	public int maxNumberOfCalloutsToDraw = 2;

	public float maxCalloutScreenPercent = .8f;
	public float minCalloutScreenPercent = .2f;
	public BattleScreen battleScreen;
	
	public float calloutInitialAngle = 90f;
	float calloutAngleOffset = 18f;

	public float calloutScale = .5f;

	/// <summary>
	/// Buffer reused every frame; FindCollisionsRightOfPlane fills it and returns how many entries
	/// are valid.
	/// </summary>
	CircleCollision[] collisions = new CircleCollision[300];

	OffScreenCallout[] offScreenCallouts;
	Rect battleScreenSize;

	Camera battleCamera;

	UILabel damageText = new UILabel();


	public GameObject calloutPrefab;
	
	public void Awake()
	{
		{
			Camera camera = SingletonMonobehavior<BattleManager>.Instance.GetBattleCamera().gameObject.GetComponentInChildren<Camera>();
			battleCamera = camera;
			{
				// The pool size is fixed here, so changing maxNumberOfCalloutsToDraw after Awake
				// does not resize it.
				offScreenCallouts = new OffScreenCallout[maxNumberOfCalloutsToDraw];
				{
					if (battleScreen != null)
					{
						// Without a battleScreen the extents stay a zero Rect, so every callout is
						// placed at local y 0.
						battleScreenSize = BattleScreen.GetBattleScreenExtents(battleScreen);
					}
				}
			}
		}
		
		InstantiateCalloutPool();

	}

	private struct DistanceSorter
	{
		public float distance;
		public int index;
	}

	public void Update()
	{	
		// Hiding everything first makes callouts from the last frame vanish when fewer targets
		// remain.
		DisableAllCallouts();

		if (SingletonMonobehavior<CollisionManager>.Exists)
		{
			if (battleCamera == null)
				return;

			Plane rightPlane = GeometryUtility.CalculateFrustumPlanes(battleCamera)[1];
			
			int numCollisions = CollisionManager.FindCollisionsRightOfPlane(CollisionLayer.Default, rightPlane, collisions);

			if (numCollisions == 0) return;

			DistanceSorter[] distanceSorters = new DistanceSorter[numCollisions];
			
			for (int y = 0; y < numCollisions; y++)
			{
				// Unity's frustum plane normals point inward, so a point 3 units past the right
				// edge gives -3, negated to 3.
				distanceSorters[y].distance = -rightPlane.GetDistanceToPoint(collisions[y].transform.position);

				distanceSorters[y].index = y;
			}

			// Ascending order puts the targets closest to the screen edge first.
			System.Array.Sort(distanceSorters, SortCollisions);

			for (int i = 0; i < maxNumberOfCalloutsToDraw && i < distanceSorters.Length; i++)
			{
				DrawCalloutAtCollisionPosition(collisions[distanceSorters[i].index],offScreenCallouts[i]);
			}
		}
	}

	void InstantiateCalloutPool()
	{	
		for (int i = 0; i < offScreenCallouts.Length; i++)
		{
			GameObject go = (GameObject)Object.Instantiate(calloutPrefab,Vector3.zero,Quaternion.identity);
			go.transform.localEulerAngles = new Vector3(0,0,calloutInitialAngle);
			
			if (go == null)
			{
				Debug.LogError("No callout was attached to prefab.");
			}
			else
			{
				OffScreenCallout callout = go.GetComponent<OffScreenCallout>();

				if (callout == null)
				{
					Debug.LogError("Failed to find the callout object.");
					continue;
				}
				
				go.SetActive(false);
					
				offScreenCallouts[i] = callout;

				offScreenCallouts[i].transform.parent = transform;
			}
		}
	}

	public void DisableAllCallouts()
	{
		for (int i = 0; i < offScreenCallouts.Length ; ++i)
		{
			offScreenCallouts[i].gameObject.SetActive(false);	
		}
	}

	void DrawCalloutAtCollisionPosition(CircleCollision collision, OffScreenCallout callout)
	{
		Vector3 worldToViewport = battleCamera.WorldToViewportPoint(collision.transform.position);

		Vector3 rotationOffset = battleCamera.ViewportToWorldPoint(callout.transform.up);

		float angle = Vector3.Angle(rotationOffset,collision.transform.position);

		float heightOffset = 0;

		// A negative z means the point is behind the camera, so its viewport y is mirrored.
		if (worldToViewport.z >= 0)
		{
			heightOffset = worldToViewport.y;
		}
		else
		{
			heightOffset = -worldToViewport.y;
		}

		// With the defaults, 0.95 clamps to 0.8 and 0.1 to 0.2.
		if (heightOffset > maxCalloutScreenPercent)
		{
			heightOffset = maxCalloutScreenPercent;
		}

		if (heightOffset < minCalloutScreenPercent)
		{
			heightOffset = minCalloutScreenPercent;
		}

		PersistentDataManager persistentDataManager = SingletonMonobehavior<PersistentDataManager>.Instance;
		string iconString = persistentDataManager.GetDamageTypeIcon(collision.myEntity.damageType);
		callout.damageTypeSprite.spriteName = iconString;

		// Maps the offset from 0..1 to -height..height; with height 100, 0.5 gives 0 and 0.8 gives
		// 60.
		callout.transform.localPosition = new Vector3(0,heightOffset*2*battleScreenSize.height-battleScreenSize.height,0);

		callout.transform.localScale = new Vector3(calloutScale,calloutScale,calloutScale);
		callout.transform.localEulerAngles = new Vector3(0,0,(calloutInitialAngle+calloutAngleOffset-angle));
		callout.gameObject.layer = 10;
		callout.gameObject.SetActive(true);

	}

	static int SortCollisions(DistanceSorter compare1, DistanceSorter compare2)
	{
		return compare1.distance.CompareTo(compare2.distance);
	}
}
