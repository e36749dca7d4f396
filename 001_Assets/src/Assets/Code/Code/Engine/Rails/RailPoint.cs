/*
 * Represents a point on a rail. Initialize records its ids and parent rail, projects its position
 * onto that rail and derives a visual percentage from the result. Direction queries are passed to
 * the parent rail along with this point's id.
 */
using System;
using UnityEngine;

public class RailPoint : MonoBehaviour {
	public int PointId { get; private set; }
	public float VisualPercent { get; private set; }

	public bool ignoreForVisualCreation = false;
	public bool ignoreForMiniMap = false;
	public bool dontSpawnResourcesToRight = false;

	[NonSerialized]
	public RailConversionPoints[] conversionPoints;

	protected int railId;
	protected EntityRail rail;
	public RailPositionData railPosition = new RailPositionData();


	public virtual void Initialize(int pointIdentifier, int railIdentifier, EntityRail parentRail) {
		PointId = pointIdentifier;
		railId = railIdentifier;
		rail = parentRail;
		// Fills railPosition in place, and VisualPercent is then derived from it. The rail field
		// stays null until this runs, so PathDirectionAtPoint must not be called before
		// Initialize.
		parentRail.PositionOnRail(transform.position, railPosition);

		VisualPercent = rail.ConvertToVisualPercent(railPosition.percentageOnRail);
    }

	public Vector3 PathDirectionAtPoint(bool backwards = false) {
		return rail.PathDirectionAtPoint(PointId, backwards);
	}
}
