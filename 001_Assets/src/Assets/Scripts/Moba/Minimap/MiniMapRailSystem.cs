using UnityEngine;
using System.Collections.Generic;

public class MiniMapRailSystem : MonoBehaviour {
	// ------------ Object References ------------
	public GameObject miniMapRailPrefab;

	// ------------ Object References ------------
	[HideInInspector]
	public Transform trans;

	// ------------ Private Members ------------
	private List<int> visPointsPerRail;

	protected void Awake(){
		trans = this.transform;
	}

	public void SetSystem(EntityRailSystem newRailSystem, Bounds areaForSystem, Vector3 guiOffset) {
		int rNum;

		Vector3[] fullWorldPoints; //Default from rail manager, not positioned for the minimap.
		int visPoints; //Known by going through all the rails to count the visual points.


		rNum = newRailSystem.NumberOfRails;

		this.visPointsPerRail = new List<int>((rNum+1));

		//Assign point arrays out.
		fullWorldPoints = RailManager.Instance.GetRailPointArray();//Default rail manager is the world point, assign this first.

		//count up all the visual points in all the rails.
		visPoints = 0;
		visPointsPerRail.Add(visPoints);
		for (int i = 0; i < rNum; i++) {
			EntityRail rail = newRailSystem.GetRailByIndex(i);
			if (rail) {
				visPoints = rail.GetMiniMapPoints(fullWorldPoints, visPoints);
			}

			//Each rail adds the end of its point bounds.
			visPointsPerRail.Add(visPoints);
		}

		//Encapsulate all points for given rail system.
		Bounds systemBounds = Utils.BoundsEncapsulating(fullWorldPoints, visPoints);


		//Convert all the points to the minimap world space with a scale from the full world to the minimap.
		Vector3 scale;
		scale = new Vector3();
		scale.x = areaForSystem.size.x / systemBounds.size.x;
		scale.z = areaForSystem.size.y / systemBounds.size.z;

		for (int p = 0; p < visPoints; p++){
			Vector3 origPoint = fullWorldPoints[p];
			Vector3 center = origPoint - systemBounds.center;
			center.Scale(scale);
			origPoint = systemBounds.center + center;

			//Now the correct mini map x and y is converted for us to use right away.
			origPoint.y = origPoint.z;
			origPoint.z = 0;
			
			//Move this point to the minimapview area, now so we never have to watch this.
			origPoint += guiOffset;
			fullWorldPoints[p] = origPoint;
		}

		//Now that we have the bounds we can make rails and send which of the bounds the rail is responsible for.
		for (int i = 0; i < rNum; i++) {
			EntityRail rail = newRailSystem.GetRailByIndex(i);
			if (!rail) {
				continue;
			}
			GameObject railInstance = UnityEngine.Object.Instantiate<GameObject>(this.miniMapRailPrefab);
			if (!railInstance) {
				continue;
			}

			//Setup this prefab.
			MiniMapRail minRail = railInstance.GetComponent<MiniMapRail>();
			Transform railTrans = minRail.trans;
			railTrans.parent = this.trans;
			railTrans.localPosition = Vector3.zero;
			railTrans.localScale = Vector3.one;

			//Setup this rail data.
			Pair<int, int> visualPointBounds;
			visualPointBounds = new Pair<int, int>();
			visualPointBounds.left = this.visPointsPerRail[i];
			visualPointBounds.right = this.visPointsPerRail[i+1];

			minRail.SetRail(rail, fullWorldPoints, visualPointBounds);
		}
	}
}
