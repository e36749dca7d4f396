/*
 * Lets the player pick the unit for one unit slot from a grid of cards, one card per unlockable
 * unit. Show enters this state with a Context naming the slot and the unit it holds now. OnCreate
 * builds and sorts the cards from that context. SetSelectedUnit writes a pick into the slot and
 * ignores locked units.
 */
using UnityEngine;

public class UnitSelectScreen : UIScreen {
	public UIGrid grid;
	public GameObject unitCardPrefab;
	
	protected Context context;
	/// <summary>
	/// Carries the slot being edited and the unit it holds now; OnCreate treats that unit's card
	/// differently from the rest.
	/// </summary>
	public class Context {
		public EntityType unit;
		public int slotIndex;
		
		public Context(int index, EntityType theUnit) {
			slotIndex = index;
			unit = theUnit;
		}
	}
	
	public static string StateName = "UnitSelectScreen";
	
	
	// Use this for initialization
	public override void OnCreate (object contextData) {
		
		// bool.CompareTo puts false before true. So unlocked cards come first, then the card whose
		// select button is hidden (the slot's current unit), then cheaper cards before dearer
		// ones.
		grid.onCustomSort += (a, b) => {
			UnitSelectCard card1 = a.gameObject.GetComponent<UnitSelectCard>();
			UnitSelectCard card2 = b.gameObject.GetComponent<UnitSelectCard>();
			
			if(card1 == null) {
				return -1;
			}
			else if(card2 == null) {
				return -1;
			}
			
			int lockComparison = card1.lockSprite.gameObject.activeSelf.CompareTo(card2.lockSprite.gameObject.activeSelf);
			
			if(lockComparison != 0) {
				return lockComparison;
			}
			
			int selectComparison = card1.selectButton.gameObject.activeSelf.CompareTo(card2.selectButton.gameObject.activeSelf);
			
			if(selectComparison != 0) {
				return selectComparison;
			}
			
			return 	card1.CardData.cost.CompareTo(card2.CardData.cost);
		};
		
		// context is only assigned here, and SetSelectedUnit reads its slotIndex, so this screen
		// has to be entered with a Context.
		if(contextData is Context) {
			Context theContext = (Context)contextData;
			
			this.context = theContext;
			EntityType[] unlockableUnits = PlayerDataManager.Instance.UpgradeProgress.UnlockableUnits;
			if(unlockableUnits != null) {
				Transform gridParent = grid.transform;
				for(int i = 0; i < unlockableUnits.Length; i++) {
					UnitCardData cardData = PlayerDataManager.Instance.UpgradeProgress.GetPlayerUnit(unlockableUnits[i]);
					GameObject obj = (GameObject)GameObject.Instantiate(unitCardPrefab);
					if(obj != null) {
						UnitSelectCard card = obj.GetComponent<UnitSelectCard>();
						
						if(card != null) {
							// The slot's current unit cannot be picked again: its select button is
							// hidden, and a separate button just pops back to the previous state.
							if(cardData.baseEntityType == context.unit) {
								if(card.fakebutton != null) {
									card.fakebutton.gameObject.SetActive(true);
									EventDelegate.Set(card.fakebutton.onClick, () => SingletonMonobehavior<StateMachineManager>.Instance.Pop());
								}
								card.selectButton.gameObject.SetActive(false);
							}
							if(!PlayerDataManager.Instance.UpgradeProgress.IsEntityUnlocked(cardData.baseEntityType)) {
								card.SetLocked();
							}
							
							Transform objTransform = obj.transform;
							objTransform.parent = gridParent;
							objTransform.localScale = Vector3.one;
							objTransform.rotation = Quaternion.identity;
							card.AssignCardData(cardData, this);
						}
					}
				}
				
				// Reposition applies the custom sort above to the newly parented cards.
				grid.Reposition();
			}
		}
	}
	
	public void SetSelectedUnit(EntityType type) {
		if(!PlayerDataManager.Instance.UpgradeProgress.IsEntityUnlocked(type)) {
			return;
		}
		PlayerDataManager.Instance.UpgradeProgress.SetChosenUnitSlot(type, context.slotIndex);
	}
	
	public static void Show(int index, EntityType unit) {
		StateMachineManager.Instance.EnterState(StateName, new Context(index, unit));
	}
}
