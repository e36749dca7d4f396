using UnityEngine;

public class MessageReadScreen : UIScreen
{		
	public UILabel subject;
	public UILabel message;
	public UITable table;

	private PushNotification pn;

	/// <summary>
	/// The context must be a PushNotification; a null context is stored as null.
	/// </summary>
	public override void OnCreate(object contextData)
	{ 
		pn = (PushNotification)contextData;
	} 
	
	public override void OnEnter()
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen("Messages/Read");
		}

		if (subject != null)
			subject.text = pn.Title;
		if (message != null)
		{
			message.text = pn.Body;
			// Lets the body label grow vertically to fit long messages.
			message.overflowMethod = UILabel.Overflow.ResizeHeight;
		}
	}
}
