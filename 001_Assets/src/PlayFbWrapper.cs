using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The boot's checks of the player's day: whether the player has already played today (the daily login was
/// counted today), and whether the game's code version changed since the game state was last kept on PlayFab.
/// </summary>
public static class PlayFbWrapper
{
    private const string LastLoginDayKey = "lastLoginDay";
    private const string UpdatedCodeVersionKey = "pfw_code_version";

    public static bool HasBeenTheSameDay()
    {
        return PlayerPrefs.GetInt(LastLoginDayKey, 0) == DateTime.Now.DayOfYear;
    }

    public static bool HasBeenTheSameDayAndNewCodeVersion()
    {
        return HasBeenTheSameDay() && PlayerPrefs.HasKey(UpdatedCodeVersionKey) && PlayerPrefs.GetInt(UpdatedCodeVersionKey) != Utils.GetCodeVersion();
    }

    /// <summary>
    /// Keeps the game state in the player's PlayFab user data.
    /// </summary>
    public static void UpdatePlayFBPlayerData(Dictionary<string, string> gameState, Action complete, Action<PlayFabError> failed)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest() { Data = gameState }, result =>
        {
            PlayerPrefs.SetInt(UpdatedCodeVersionKey, Utils.GetCodeVersion());
            complete();
        }, error => failed(error));
    }
}
