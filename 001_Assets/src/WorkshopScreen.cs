/*
 * Shows the player's units in cardGrid and their stationary entities in towerGrid. The base
 * SelectCardScreen creates the cards, and SetupCard fills each one with data, a scroll hookup and
 * a lock state. Cards are built in OnCreate, destroyed in OnExit and rebuilt on the next OnEnter;
 * needsSetup tracks which of these last happened.
 */
using UnityEngine;

public class WorkshopScreen : SelectCardScreen<WorkshopCard, UnitCardData> {
	
	private EntityType[] unlockables;
	private EntityType[] defensives;
	public UIGrid towerGrid;
	/// <summary>
	/// Cleared after OnCreate builds the cards and set again after OnExit destroys them, so the
	/// first OnEnter does not build a second time.
	/// </summary>
	private bool needsSetup = true;
	
	protected override void SetupCards()
    {
		unlockables = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnits();
		defensives = PlayerDataManager.Instance.UpgradeProgress.GetPlayerStationaryEntities();
		
		// SetupCard tests the grid argument to choose its array: null reads unlockables, towerGrid
		// reads defensives.
		SetupCards(unlockables.Length, null);
		SetupCards(defensives.Length, towerGrid);
		cardGrid.onCustomSort += CardComparison;
		cardGrid.Reposition();
		towerGrid.onCustomSort += CardComparison;
		towerGrid.Reposition();
	}
	
	public override void OnCreate(object contextData)
    {
        SetupCards();
        needsSetup = false;
    }
	
	public override void OnEnter() {
		if(needsSetup) {
			SetupCards();
		}
	}
	
	public override object OnExit() {
        Transform cardGridTransform = cardGrid.transform;
        NGUITools.DestroyChildren(cardGridTransform);
        
		Transform towerGridTransform = towerGrid.transform;
        NGUITools.DestroyChildren(towerGridTransform);
		
        needsSetup = true;
        return null;
    }

	private int CardComparison(Transform a, Transform b) {
		WorkshopCard card1 = a.gameObject.GetComponent<WorkshopCard>();
		WorkshopCard card2 = b.gameObject.GetComponent<WorkshopCard>();

		if(card1 == null && card2 == null) {
			return -1;
		}

		// The arguments are swapped, so cards with unlockElements active sort first; ties go to
		// the lower cost.
		int lockSelectionComparison = card2.unlockElements.activeSelf.CompareTo(card1.unlockElements.activeSelf);
		if(lockSelectionComparison != 0) {
			return lockSelectionComparison;
		}

		return 	card1.CardData.cost.CompareTo(card2.CardData.cost);
	}
	
	protected override void SetupCard(WorkshopCard card, int cardIndex, UIGrid grid = null) {
		UnitCardData unitCardData = null;
		if(grid == null) {
			unitCardData = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnit(unlockables[cardIndex]);
		}
		else {
			unitCardData = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnit(defensives[cardIndex]);
		}
		card.AssignData(cardIndex, unitCardData);

		// Hook up drag scroll
		UIDragScrollView dragScrollView = card.gameObject.GetComponent<UIDragScrollView>();
		if(dragScrollView != null) {
			// Each card's drag is routed to the first UIScrollView found under this screen.
			UIScrollView scrollView = gameObject.GetComponentInChildren<UIScrollView>();
			if(scrollView != null) {
				dragScrollView.scrollView = scrollView;
			}
		}
		
		// lock
		bool locked = !PlayerDataManager.Instance.UpgradeProgress.IsEntityUnlocked(unitCardData.baseEntityType);
		card.SetLock(locked, true);
	}
}
