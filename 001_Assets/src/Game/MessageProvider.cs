/*
 * Fetches title news from PlayFab, keeps the latest list in memory and calls back whether the
 * request succeeds or fails; a separate check reports stale cached messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using Soomla.Levelup;
using PlayFab;
using PlayFab.ClientModels;

public class MessageProvider {
    public MessageProvider() {
    }

    const string PLAYER_PREFS_ID = @"Messages";
    List<TitleNewsItem> news;

    public void RetrieveNewMessages(Action complete) {
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest(), (updatedNews) => {
            this.news = updatedNews.News;
            complete();
        }, (err) => {
            // The stored news is left unchanged on error, but complete still runs so callers
            // continue.
            complete();
        }, null);
    }

    bool shouldRefresh() {
        if (!CompressedDataCache.HasDomain(PLAYER_PREFS_ID)) {
            return true;
        }

        // 4*60*60 = 14400 seconds; this is true once the last write plus four hours is earlier
        // than the current Unix time in seconds.
        return CompressedDataCache.getLastModifiedTime(PLAYER_PREFS_ID) + (4 * 60 * 60) < (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }
}
