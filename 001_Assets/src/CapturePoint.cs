/*
 * Turns a spot on the battlefield into a point that teams capture by sending units into it, and
 * that sends units of selected teams onto side rails. Each frame, every unit of any team that
 * overlaps the capture circle is consumed and adds one to its team's progress, or takes one from
 * another team's progress. Reaching totalCaptureAmount gives that team control and removes it from
 * the marked list. Units of marked teams near set spots on adjacent rails are switched onto each
 * spot's offshot rail. Initialize must run before Update, since it builds the overlap parameters
 * and the capture layer mask.
 */
using UnityEngine;
using System.Collections.Generic;

public class CapturePoint : InitializationBehavior {
	public float totalCaptureAmount;
	
	public float captureRadius = 0.25f;
	
	protected int capturePointId;
	
	public AdjacentRailInfo[] railInfos;
	
	public Renderer captureRenderer;
	protected Transform trans;
	protected int captureLayerMask;
	protected float captureProgress;
	/// <summary>
	/// -1 means no team holds progress; only one team's progress exists at a time, and other teams
	/// must wear it down to zero first.
	/// </summary>
	protected int captureProgressTeamId = -1;
	protected int controllingTeamId = -1;
	protected OverlapRailParams overlapParams;
	/// <summary>
	/// Teams whose units TransferUpdate moves onto offshot rails; a team leaves this list when it
	/// fully captures the point.
	/// </summary>
	public List<int> markedMyTeamId = new List<int>(4);
	
	
	
	/// <summary>
	/// Fraction of capture from 0 to 1, since progress is clamped to totalCaptureAmount on capture;
	/// for example 5 of 10 gives 0.5.
	/// </summary>
	protected float CapturePercent{
		get{
			return captureProgress/totalCaptureAmount;
		}
	}
	
	
	protected virtual void Awake(){
		trans = transform;
	}
	
	public override void Initialize () {
		overlapParams = new OverlapRailParams();
		// Results go into the shared overlap array from BattleManager, the same array
		// CaptureUpdate fills.
		overlapParams.SetResultInfo(BattleManager.GetOverlapCircleArray(), int.MinValue, 0);
		if(SingletonMonobehavior<BattleManager>.Exists)
		{
			BattleManager battleMgr = SingletonMonobehavior<BattleManager>.Instance;
			for(int i=0; i<battleMgr.GetTeamCount(); i++)
			{
				TeamData teamData = battleMgr.GetTeamData(i);
				// ORs the unit layers of every team together, so the capture circle detects units
				// of all teams.
				captureLayerMask |= teamData.unitLayer.GetBit();
			}
		}
	}
	
	
	protected void UpdateCaptureColor()
	{
		if(captureRenderer != null && SingletonMonobehavior<BattleManager>.Exists)
		{
			Color captureColor = SingletonMonobehavior<BattleManager>.Instance.GetTeamColor(captureProgressTeamId);
			// Fades from white toward the progressing team's color; at 0.5 the color is halfway
			// between them.
			captureRenderer.material.color = Color.Lerp(Color.white, captureColor, CapturePercent);
		}
	}
	
	protected Color GetColor()
	{
		if(SingletonMonobehavior<BattleManager>.Exists)
		{
			Color captureColor = SingletonMonobehavior<BattleManager>.Instance.GetTeamColor(captureProgressTeamId);
			return Color.Lerp(Color.white, captureColor, CapturePercent);
		}
		return Color.white;
	}
	
	public void ToggleMarkByTeam(int teamId)
	{
		Utils.ToggleInList(markedMyTeamId, teamId);
	}
	protected void MarkByTeam(int teamId)
	{
		markedMyTeamId.AddUnique(teamId);
	}
	protected void UnmarkByTeam(int teamId)
	{
		markedMyTeamId.RemoveUnordered(teamId);
	}
	
	
	
	protected void TeamCaptureAttempt(int teamId, float captureAmount)
	{
		// Example: team 1 has progress 3 and a team 2 unit arrives, so progress drops to 2. Three
		// team 2 units bring it to 0, which clears ownership, and the next team 2 unit starts team
		// 2's own progress at 1.
		bool canAddProgress = captureProgressTeamId == -1 || captureProgressTeamId == teamId;
	
		if(canAddProgress)
		{
			captureProgressTeamId = teamId;
			captureProgress += captureAmount;
			if(captureProgress >= totalCaptureAmount)
			{
				captureProgress = totalCaptureAmount;
				FullyCapturedByTeam(teamId);
			}
		}
		else
		{
			captureProgress -= captureAmount;
			if(captureProgress <= 0f)
			{
				// Receives the team that wore the progress down, and the base version only clears
				// control.
				FullyUncapturedByTeam(teamId);
				captureProgressTeamId = -1;
			}
		}
		UpdateCaptureColor();
	}
	
	protected virtual void FullyCapturedByTeam(int teamId)
	{
		controllingTeamId = teamId;
		// A team that owns the point no longer has its units redirected.
		UnmarkByTeam(teamId);
	}
	
	protected virtual void FullyUncapturedByTeam(int teamId)
	{
		controllingTeamId = -1;
	}
	
	protected virtual void OnDrawGizmos()
	{
		if(railInfos != null)
		{
			for(int i=0; i<railInfos.Length; i++)
			{
				AdjacentRailInfo railInfo = railInfos[i];
				if(railInfo.adjancentRail != null)
				{
					Transform[] railPoints = railInfo.adjancentRail.EditorGetRailPoints();
					float[] distArray = UtilsMath.PathDistanceArray(railPoints);
					PathPointInfo railPathInfo = UtilsMath.PathInfoAtPercent(railPoints, distArray, railInfo.percentOnRail);
					
					// The two ends of the transfer zone lie half the width on either side of the
					// rail point, raised slightly above the ground.
					Vector3 adjacentPointOne = railPathInfo.closestPointOnPath - railPathInfo.pathDirection * (railInfo.adjancentWidth/2f);
					adjacentPointOne += Vector3.up * 0.1f;
					Vector3 adjacentPointTwo = railPathInfo.closestPointOnPath + railPathInfo.pathDirection * (railInfo.adjancentWidth/2f);
					adjacentPointTwo += Vector3.up * 0.1f;
					
					Gizmos.DrawLine(adjacentPointOne, this.transform.position);
					Gizmos.DrawLine(adjacentPointTwo, this.transform.position);
				}
			}
		}
		
		Utils.GizmosDrawCircleXz(transform.position, captureRadius, true);
	}
	
	protected virtual void Update () {
		TransferUpdate();
		CaptureUpdate();
	}
	
	protected virtual void TransferUpdate()
	{
		if(SingletonMonobehavior<BattleManager>.Exists && BattleManager.battleGoing && SingletonMonobehavior<RailManager>.Exists)
		{
			BattleManager battleMgr = SingletonMonobehavior<BattleManager>.Instance;
			RailManager railMgr = SingletonMonobehavior<RailManager>.Instance;
			
			for(int j=0; j<markedMyTeamId.Count; j++)
			{
				int teamId = markedMyTeamId[j];
				TeamData teamData = battleMgr.GetTeamData(teamId);
				bool teamIsGoingBackwards = teamData.pathBackwards;
				bool teamIsGoingForwards = !teamIsGoingBackwards;
			
				for(int i=0; i<railInfos.Length; i++)
				{
					AdjacentRailInfo railInfo = railInfos[i];
					
					if(railInfo.adjancentRail == null)
						continue;
					
					// The spot only acts on teams moving in a direction it is set for.
					bool causeTransfer = (railInfo.effectForwardMoving && teamIsGoingForwards) ||
										 (railInfo.effectBackwardMoving && teamIsGoingBackwards);
					
					if(causeTransfer)
					{
						overlapParams.layerMask = teamData.unitLayer.GetBit();
						// Checks a stretch of the rail centered on percentOnRail, reaching half
						// the width in each direction.
						overlapParams.SetArea(railInfo.percentOnRail, railInfo.adjancentWidth/2f);
						
						int count = railInfo.adjancentRail.OverlapRail(overlapParams);
						
						for(int k=0; k<count; k++)
						{
							EntityBase entity = overlapParams.results[k].myEntity;
							if(entity == null)
								continue;
							
							int railIdToSwitchTo = railInfo.offshotRail.RailId;
							railMgr.SwitchRails(entity, railIdToSwitchTo);
						}
					}
				}
			}
		}
	}
	
	protected virtual void CaptureUpdate()
	{
		if(SingletonMonobehavior<BattleManager>.Exists && BattleManager.battleGoing && SingletonMonobehavior<CollisionManager>.Exists)
		{
			CircleCollision[] circleColArray = BattleManager.GetOverlapCircleArray();
			
			Vector3 position = trans.position;
			
			int count = CollisionManager.OverlapCircle(position, captureRadius, circleColArray, captureLayerMask);
			for(int i=0; i<count; i++)
			{
				EntityBase entity = circleColArray[i].myEntity;
				if(entity == null)
					continue;
				
				TeamData teamData = entity.teamData;
				
				TeamCaptureAttempt(teamData.teamId, 1f);
				// Each unit that enters counts only once, because it is despawned and returned to
				// the pool in the same step.
				entity.Despawn(true);
				ObjectPool.Recycle(entity.gameObject);
			}
		}
	}
}
