/*
 * A junction chooses which of several paths to follow. pathIdsList and nextRailsList are parallel
 * lists, atPathId is an index into both, and NextRail and PathId read the same slot. Each change
 * moves that index and then asks the optional visual switch to face the new path.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityPathSwitch : MonoBehaviour
{
	private int directionId;
	private List<int> pathIdsList;
	private int atPathId;
	private List<EntityRail> nextRailsList;
	private EntityPathVisualSwitch vSwitch;

	public void SetVisualSwitch(EntityPathVisualSwitch changerSwitch)
	{
		vSwitch = changerSwitch;
	}

	public void Initialize(List<int> pathIdsList, List<EntityRail> nextRailsList, int dirId)
	{
		this.directionId = dirId;
		this.pathIdsList = pathIdsList;
		this.nextRailsList = nextRailsList;
		if (vSwitch)
			vSwitch.FaceNewPath();
	}

	public EntityRail NextRail
	{
		get
		{
			return nextRailsList[atPathId];
		}
	}

	public int DirectionId
	{
		get
		{
			return this.directionId;
		}
	}

	public int PathId
	{
		get
		{
			return pathIdsList[atPathId];
		}
	}

	public void ChangeToNextPath(int playerId)
	{
		if (CanPlayerChange(playerId))
			ChangeToNextPath();
	}

	public void ChangeToNextPath()
	{
		NewPathIndex();
		if (vSwitch)
			vSwitch.FaceNewPath();
	}

	public void ChangeToPath(int pathId)
	{
		int startIndex = -1;
		for (int i = 0; i < pathIdsList.Count; ++i)
		{
			if (pathIdsList[i] == pathId)
			{
				startIndex = i;
				break;
			}
		}

		ChangeToIndex(startIndex);
	}

	public void ChangeToNotPath(int pathId)
	{
		int startIndex = -1;
		for (int i = 0; i < pathIdsList.Count; ++i)
		{
			if (pathIdsList[i] != pathId)
			{
				startIndex = i;
				break;
			}
		}

		ChangeToIndex(startIndex);
	}

	private void ChangeToIndex(int startIndex)
	{
		if (startIndex != -1)
		{
			atPathId = startIndex;
			if (vSwitch)
				vSwitch.FaceNewPath();
		}
	}

	/// <summary>
	/// The index steps cyclically to the next entry whose rail is Active, and if none is active it
	/// stops back at the starting index after one full loop. For example, with three entries,
	/// starting at 0 and rail 1 inactive, it lands on 2. An empty list throws on the modulo.
	/// </summary>
	private void NewPathIndex()
	{
		int startIndex = atPathId;
		do
		{
			atPathId = (atPathId + 1) % pathIdsList.Count;
			if (NextRail.Active)
				break;
		} while (atPathId != startIndex);
	}

	/// <summary>
	/// The switch's direction id is compared against the player's team id.
	/// </summary>
	public bool CanPlayerChange(int playerId)
	{
		int teamId = DirectionId;
		TeamData teamData = BattleManager.Instance.GetPlayerTeamData(playerId);

		return teamId == teamData.teamId;
	}
};
