/*
 * Fetches the title's news through PlayFab's client API, passing the built response to onSuccess
 * or the server's error to onFailure unchanged.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

// Asks the server for the title's news; the answer holds them as messages.
public class OwnedCardsListRequest
{
	public class Response
	{
		public List<PushNotification> News = new List<PushNotification>();
	}

	public static void Request(OwnedCardsListRequest request, Action<Response> onSuccess, Action<PlayFabError> onFailure)
	{
		PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest(), (result) =>
		{
			Response response = new Response();
			// Each news item becomes one PushNotification of its title and body, in the server's
			// order; no news gives an empty list.
			foreach (TitleNewsItem newsItem in result.News)
			{
				response.News.Add(new PushNotification(newsItem.Title, newsItem.Body));
			}
			onSuccess(response);
		}, (error) =>
		{
			onFailure(error);
		}, null);
	}
}
