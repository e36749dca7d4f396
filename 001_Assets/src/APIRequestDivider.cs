using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class CreateAccountRequest
{
    public string Origination;
    public string Username;
    public string Password;
}

public class CreateAccountResponse
{
    public string PlayFabId;
}

/// <summary>
/// The boot's account calls on PlayFab: whether this device has a PlayFab id with its session, resetting the account, and creating one.
/// </summary>
public static class APIRequestDivider
{
    private const string PlayFabIdKey = "pfid";
    private const string SessionKey = "PFSession";

    public static Action dialogCallback;

    public static bool HasPlayFabId()
    {
        return PlayerPrefs.HasKey(PlayFabIdKey) && PlayerPrefs.HasKey(SessionKey);
    }

    /// <summary>
    /// Forgets the account's credentials and tells the player, whose answer runs the callback.
    /// </summary>
    public static void ResetAccount(Action callback)
    {
        dialogCallback = callback;
        PlayFabData.ForgetAllCredentials();
        DialogScreen.Alert(Localization.Get("Your account has been reset."), delegate
        {
            if (dialogCallback != null)
                dialogCallback();
        });
    }

    public static void CreatePlayfabAccount(CreateAccountRequest request, Action<CreateAccountResponse> resultCallback, Action<PlayFabError> errorCallback, object customData)
    {
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest()
        {
            Origination = request.Origination,
            Username = request.Username,
            Password = request.Password
        }, result => resultCallback(new CreateAccountResponse() { PlayFabId = result.PlayFabId }), error => errorCallback(error), customData);
    }
}
