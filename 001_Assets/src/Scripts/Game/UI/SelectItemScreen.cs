/*
 * Receives a SelectItemContextData through OnCreate, and assigning it to itemContextData runs
 * ApplyContext. For the Savior menu type, ApplyContext sets the type label and gives each child
 * MenuElementButton a fixed title and description in child order. It then records those buttons in
 * itemButtonList and subscribes to their press events. When the child UICenterOnChild centers an
 * object, DisplayMenuElement starts a coroutine that refreshes the heading and description labels.
 * The slot helpers scan itemSlotList for filled slots with a given name, or count the empty slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SelectItemContextData {

	public enum MenuType {
		Savior, 
		Tower
	}
	public 	MenuType 	menuType;

	public List<MenuElement> selectableElements 	= new List<MenuElement>();
	public List<MenuElement> elementSlots 			= new List<MenuElement>();
}

[Serializable]
public class SelectedItemLabels{
	public	UILabel itemType;
	public	UILabel itemDescriptionHeading;
	public	UILabel itemDescription;
}

[Serializable]
public class SelectItemGrids{
	public  UIGrid theSelectableItemGrid;
	public 	UIGrid selectedItemsFromGrid;
}

public class SelectItemScreen : UIScreen{

	public List<MenuElementButton> itemButtonList 				= new List<MenuElementButton>();
	public List<MenuElementSlot> itemSlotList 					= new List<MenuElementSlot>();
	/// <summary>
	/// Assigning through this property, rather than the backing field, is what applies the context
	/// to the screen; OnCreate relies on that.
	/// </summary>
	public SelectItemContextData itemContextData 				{
		get{
			return _itemData;
		}
		set{
			_itemData = value;
			ApplyContext( _itemData );
		}
	}

	public SelectItemGrids itemGrids;
	public SelectedItemLabels itemLabels;

	private SelectItemContextData _itemData;

	private SelectItemContextData.MenuType menuType;

	private UICenterOnChild onCenter;

	public GameObject MenuElementButtonPrefab;

	private	MenuElementButton currentItem;

	private bool performingCentering = false;
	public UIPlayTween labelTweens;

	/// <summary>
	/// Takes the first UICenterOnChild among this object's children and registers
	/// DisplayMenuElement as its centering callback; OnDestroy removes the same method.
	/// </summary>
	protected void Awake(){
		onCenter = base.GetComponentInChildren<UICenterOnChild>();

		onCenter.onCenter += new UICenterOnChild.OnCenterCallback(this.DisplayMenuElement);

	}

	protected void OnDestroy(){
		if(onCenter != null)
			onCenter.onCenter -= new UICenterOnChild.OnCenterCallback(this.DisplayMenuElement);
	}

	public void DisplayMenuElement(GameObject objToDisplay)
	{
		// Unsubscribes the press handler from every listed button before the flag check, so after
		// any centering event, presses no longer reach OnMenuElementButtonPressed.
		RemoveCallbacksToMenus();

		// ProcessDisplayRequest sets and clears this flag before its only yield, and
		// StartCoroutine runs that part at once, so the flag is false again when this call
		// returns.
		if( performingCentering == true )
			return;

		StartCoroutine(ProcessDisplayRequest( objToDisplay ) );
	}
	/*
	 * Grab the item that is currently in the center
	 * and show its name and description
	 */
	public IEnumerator ProcessDisplayRequest(GameObject objToDisplay)
	{
		var go = objToDisplay;

		performingCentering = true;
		var item = go.GetComponent<MenuElementButton>();

		// Comparison is by reference, so re-centering the same button leaves the labels and tweens
		// alone; resetOnPlay makes the tweens restart from their beginning.
		if (item != currentItem) {
			labelTweens.resetOnPlay = true;
			labelTweens.Play (true);
			itemLabels.itemDescription.text 			= item.ElementDescription;
			itemLabels.itemDescriptionHeading.text 		= item.ElementName;
			currentItem = item;
		}
		performingCentering = false;

		yield return null;
	}

	public void ApplyContext( SelectItemContextData context ){

		switch( context.menuType ){
		case SelectItemContextData.MenuType.Savior:
			itemLabels.itemType.text = "SAVIOR ITEMS";
			ApplySaviorStuff();
			break;

		case SelectItemContextData.MenuType.Tower:
			break;
		}

	}

	private void ApplySaviorStuff()
	{
		var buttons = base.GetComponentsInChildren<MenuElementButton>();

		// Paired with theDescriptions by index: the third button found gets BARRIER and "take less
		// damage".
		var theTitles = new string[] {
			"CLEAVE", "BYPASS", "BARRIER", "BACKDOOR"
		};

		var theDescriptions = new string[] {
			"Allows the savior to damage all targets in front.", 
			"Allows the savior to move around lanes.", 
			"Allows the savior to take less damage.", 
			"Allows the savior to deploy around enemies."
		};

		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].ElementName			= theTitles[i];
			buttons[i].ElementDescription 	= theDescriptions[i];

			itemButtonList.Add(buttons[i]);
		}
	
		AddCallbacksToMenus();
	}

	private void ActivateItemSlots(){
		
	}

	private void AddCallbacksToMenus(){
		foreach(var item in itemButtonList)
		{
			item.MenuElementPressedEvent 			+= OnMenuElementButtonPressed;
		}
	}

	private void RemoveCallbacksToMenus(){
		foreach(var item in itemButtonList)
		{
			item.MenuElementPressedEvent 			-= OnMenuElementButtonPressed;
		}
	}

	private void OnMenuElementButtonPressed( MenuElement elem )
	{

		if(currentItem != elem)
			return;
	}

	public bool AddMenuElementToSlot( MenuElementButton button ){

		if( CheckForSlottedElement( button ) == true ){
			return false;
		}

		if( OpenSlotCount() > 0 ){
		}


		return false;
	}

	public void RemoveMenuElementFromSlot()
	{

	}

	public bool CheckForSlottedElement( MenuElementButton elem )
	{
		foreach( var element in itemSlotList ){
			if(element.isEmpty)
				continue;

			// Matches by ElementName alone, so any slotted element with the same name counts, and
			// empty slots are skipped.
			if( string.Equals( elem.ElementName,element.ElementName ) ){
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// With three slots of which two are empty this returns 2; an empty list returns 0.
	/// </summary>
	public int OpenSlotCount(){
		int count = 0;

		foreach( var element in itemSlotList ){
			if( element.isEmpty == true )
				count++;
		}

		return count;
	}

	public void OnExitPressed()
	{
		// Leaving hands control to the state machine singleton's "Popup_Empty" state.
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("Popup_Empty");
	}

	public override void OnCreate (object contextData)
	{
		// A null argument or another type yields null here, which is logged and not applied, so
		// the screen keeps whatever context it had.
		var tempContextData = contextData as SelectItemContextData;

		if (tempContextData != null) {

			itemContextData = tempContextData;

		} else {
			Debug.Log ("Could not find context data for select item menu!");
		}
	}

}
