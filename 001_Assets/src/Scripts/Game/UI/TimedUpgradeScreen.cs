/*
 * Popup that lets the player finish one timed upgrade item. ShowDialog enters the state with a
 * Context, and OnCreate hands the item to the widget in finish-only mode. When the upgrade
 * completes, CompleteNow either pops and then shows the item, or stores the result for OnExit to
 * return.
 */
using UnityEngine;

public class TimedUpgradeScreen : UIScreen {

	protected const string ScreenName = "Popup_TimedUpgrade";
	protected Context context;

	public class Context{
		public TimedUpgradeItem item;
		public bool showItem;
	}

	public UIButton backButton;
	public GameObject containerView;
	public TimedUpgradeWidget widget;

	protected TimedUpgradeItem contextItem;
	protected object result;

	public override void OnCreate(object contextData)
	{

		// contextData must be a Context or null; any other type makes this cast throw.
		this.context = (Context)contextData;

		// A null context leaves the widget unset; the back button still works.
		if (context != null) {

			contextItem = context.item;

			widget.SetMode( TimedUpgradeWidget.Mode.FinishOnly );
			widget.SetTimedItem( contextItem );
			widget.SetOnUpgradeComplete( CompleteNow );

			contextItem.GetView( containerView );

		}

		if(GoogleAnalyticsV3.instance != null){
			GoogleAnalyticsV3.instance.LogScreen( "Timed Item View" );
		}

		if (backButton != null)
			EventDelegate.Set (backButton.onClick, CloseDialog);
	}

	/// <summary>
	/// With showItem set, the item is shown after the pop and result stays null. Otherwise
	/// unitResult becomes the value OnExit returns.
	/// </summary>
	protected void CompleteNow(TimedUpgradeItem item, object unitResult)
	{
		if (context.showItem) {
			SingletonMonobehavior<StateMachineManager>.Instance.Pop(true, () => item.ShowItem(unitResult));
		} else {
			result = unitResult;

			CloseDialog();
		}
	}

	public void CloseDialog()
	{
		SingletonMonobehavior<StateMachineManager>.Instance.Pop();
	}

	public override object OnExit()
	{
		return result;
	}

	public override void OnStateResult(object result)
	{
		widget.SetScreenResult( result );
	}

	/// <summary>
	/// Entry point for callers; showItemUpgraded becomes Context.showItem.
	/// </summary>
	public static void ShowDialog( TimedUpgradeItem context, bool showItemUpgraded = false)
	{

		SingletonMonobehavior<StateMachineManager>.Instance.EnterState(ScreenName, new TimedUpgradeScreen.Context{
			item = context,
			showItem = showItemUpgraded
		});

	}

	public class PurchasedResult {
	}
}
