/*
 * A store card that shows its data's label and icon and, when selected, pops the current state and
 * enters the state machine its data names.
 */
using UnityEngine;

public class StoreCard : SelectCard<StoreCardData> {

	public new string enterStateName = "StorePanel";

	public UILabel storeLabel;
	public UISprite storeImageprite;

	string smToEnter;

	public override void AssignData( int newCardIndex, StoreCardData newCardData )
	{
		base.AssignData( newCardIndex, newCardData );

		storeLabel.text = cardData.cardLabelName;
		storeImageprite.spriteName = cardData.storeIconName;

		// Kept so OnCardSelected can enter it without reading cardData again.
		smToEnter = cardData.stateMachine;
	}


	public override void OnCardSelected()
	{
		base.OnCardSelected();

		StateMachineManager.Instance.Pop( true, null );
		StateMachineManager.Instance.EnterState( smToEnter ); // smToEnter is the state machine named by the card data
	}
	
}
