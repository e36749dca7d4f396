/*
 * Inbox screen built from a list of push notifications passed as context. Each notification
 * becomes a row under the table, showing its title. Clicking a row opens the read screen with that
 * notification.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageScreen : UIScreen
{
	public UITable   TableList;
	public UIScrollView scrollview;
	public GameObject noMessages;
	public GameObject rowPrefab;

	private List<PushNotification> context;

	public override void OnEnter()
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("Messages");
		}
	}
	
	public override void OnCreate(object contextData)
	{ 
		context = (List<PushNotification>)contextData;

		PopulateMessageList();
	}

	private void PopulateMessageList()
	{
		// A null list shows nothing at all, while an empty list shows the noMessages object.
		if (context == null)
			return;
		int messageCount = context.Count;
		if (messageCount == 0)
		{
			noMessages.SetActive(true);
			return;
		}
		for ( int i =0 ; i<context.Count; i++) 
		{
			var pn = context[i];
			CreatePushNotificationRow(pn);
		}
		TableList.Reposition();
	}

	private void CreatePushNotificationRow(PushNotification pn)
	{
		GameObject go = NGUITools.AddChild(TableList.gameObject, rowPrefab);

		UIWidget rowWidget = go.GetComponent<UIWidget>();
		UIWidget tableWidget = TableList.GetComponent<UIWidget>();
		// Each row is made 100 units wider than the table's widget.
		rowWidget.width = tableWidget.width + 100;

		var label = go.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = pn.Title;
		}

		var button = go.GetComponent<UIButton>();

		// Binds by method name, so renaming OnClick breaks the row. The notification becomes the
		// call's argument, and Set replaces any click handlers the prefab already had.
		var eventDelegate = new EventDelegate(this, "OnClick");
		eventDelegate.parameters[0].value = pn;
		EventDelegate.Set(button.onClick, eventDelegate);
	}
	
	public void OnClick(PushNotification item)
	{
		SingletonMonobehavior<StateMachineManager>.Instance.EnterState("ReadMessage",item);
	}
}
