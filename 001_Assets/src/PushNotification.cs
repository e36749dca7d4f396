// One message of the title's news, as the message screens show it.
public class PushNotification
{
	public string Title;
	public string Body;

	/// <summary>
	/// Title and body are stored as given, with no checks.
	/// </summary>
	public PushNotification(string title, string body)
	{
		Title = title;
		Body = body;
	}
}
