/*
 * Dialog that lists the unlockable free or premium saviors as cards for one slot. Show opens it
 * with a Context. OnCreate builds one card per savior, marks the currently slotted savior and any
 * locked ones, then sorts the grid. SetSelectedSavior writes the chosen savior into the slot
 * recorded in the Context.
 */
using UnityEngine;
using System;

public class SpellSelectScreen : UIScreen
{
	public class Context
	{
		public SaviorType savior;
		public SlotType costType;
		public int slotIndex;
		
		public Context(int index, SaviorType theSavior, SlotType type)
		{
			slotIndex = index;
			savior = theSavior;
			costType = type;
		}
	}

	public UIGrid grid;
	public GameObject saviorCardPrefab;
	
	/// <summary>
	/// This stays null unless OnCreate received a Context, and SetSelectedSavior depends on it.
	/// </summary>
	protected Context context;
	
	/// <summary>
	/// This is the state name that Show enters, so it must match the registered dialog state.
	/// </summary>
	public static string StateName = "Spell Select Dialog";
	
	public override void OnCreate (object contextData)
	{
		grid.onCustomSort += (UnityEngine.Transform i, UnityEngine.Transform j) => { 
			//get the two transforms converted to card components
			SpellCard a = ((Component)i).gameObject.GetComponent<SpellCard>(); 
			SpellCard b = ((Component)j).gameObject.GetComponent<SpellCard>(); 

			//confirm the casting didn't fail
			if (a == null || b == null) return -1;

			//order by lock state, then select button state, then cost
			
			int lockOrder = a.lockSprite.gameObject.activeSelf.CompareTo(b.lockSprite.gameObject.activeSelf);
			
			if (lockOrder != 0) return lockOrder;
			
			// The current savior's card has its select button hidden, so it sorts ahead of the
			// other unlocked cards.
			int selectOrder = (a.selectButton.gameObject.activeSelf).CompareTo(b.selectButton.gameObject.activeSelf);
			
			if (selectOrder != 0) return selectOrder;
			
			// sort by cost
			return a.Cost.CompareTo(b.Cost);
		};

		// If the context is missing or of another type, the grid is left empty.
		Context data = contextData as Context;

		if (data != null)
		{
			context = contextData as Context;

			SaviorType[] slots = null;

			// Only Premium picks the premium list; any other slot type uses the free list.
			if (context.costType == SlotType.Premium)
			{
				slots = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.UnlockablePremiumSaviors;
			}
			else
			{
				slots = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.UnlockableFreeSaviors;
			}

			if (slots != null)
			{
				Transform panelTransform = grid.transform;
				
				for (int i = 0; i < slots.Length; i++)
				{
					GameObject copy = Instantiate(saviorCardPrefab) as GameObject;
					
					if (copy == null) continue;
					
					SpellCardData spellData = SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.GetPlayerSavior(slots[i]);
					
					SpellCard sCard = copy.GetComponent<SpellCard>();
					
					if (sCard == null) continue;
					
					if (slots[i] == context.savior)
					{
						if (sCard.fakeButton != null) sCard.fakeButton.gameObject.SetActive(true);
						
						sCard.selectButton.gameObject.SetActive(false);
						
						EventDelegate.Set(sCard.fakeButton.onClick, () => StateMachineManager.Instance.Pop());
					}
					
					if (!SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.IsSaviorUnlocked(slots[i]))
					{
						sCard.SetLocked();
					}
					
					Transform t = copy.transform;
					
					// Reparenting keeps world-space values, so scale and rotation are reset to fit
					// the grid.
					t.parent = panelTransform;
					
					t.localScale = Vector3.one;
					
					t.rotation = Quaternion.identity;

					// The card receives both its data and this screen.
					sCard.AssignCardData(spellData, this);
				}

				// Reposition lays out the children using the onCustomSort comparer above.
				grid.Reposition();
			}
		}
	}

	public void SetSelectedSavior(SaviorType type)
	{
		// Locked saviors are ignored, so the slot keeps its previous savior.
		if (!SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.IsSaviorUnlocked(type)) { return; }
		
		if (context.costType == SlotType.Free)
		{
			SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SetFreeSaviorSlot(type, context.slotIndex);		
		}
		else
		{ 
			SingletonMonobehavior<PlayerDataManager>.Instance.UpgradeProgress.SetPremiumSaviorSlot(type, context.slotIndex);
		}
	}

	public static void Show(int index, SaviorType savior, SlotType type)
	{
		// The Context built here is what OnCreate reads as contextData.
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState(StateName, new Context(index, savior, type), false);
	}
}
