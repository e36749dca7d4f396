/*
 * Signs the client in to PlayFab from an Android device. It first tries a username-and-password
 * login for each name returned by GetDeviceAccountNames, then ties the device ID to the resulting
 * session. ProcessAccounts starts the chain, and each asynchronous PlayFab callback calls
 * gotoNextAccount, which uses accountIndex to step through accountNames. Once past the last name,
 * it links the device ID if the client is logged in, or falls back to a device-ID login if not.
 * The completion listener fires only after a device login or device link finishes, and any other
 * failure goes to the error dialog callback with a retry action.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

internal class AndroidAccountLogin
{
    /// <summary>
    /// Receives a message and a retry action; every unrecognised PlayFab error is routed here
    /// without a null check, so it must be set before ProcessAccounts.
    /// </summary>
    public delegate void ShowErrorCallback(string message, Action callback);

    /// <summary>
    /// Names are tried in order, and accountIndex points at the next one to try.
    /// </summary>
    private string[] accountNames;
    private int accountIndex;
    private Action onComplete;
    private ShowErrorCallback showErrorDialog;

    public void setOnCompleteListener(Action complete)
    {
        onComplete = complete;
    }

    public void setOnErrorDialog(ShowErrorCallback showError)
    {
        showErrorDialog = showError;
    }

    public void ProcessAccounts()
    {
        accountNames = GetDeviceAccountNames();
        // With no names there is nothing to try, so it goes straight to a device-ID login.
        if (accountNames.Length == 0)
        {
            LoginWithDevice();
            return;
        }

        accountIndex = 0;
        gotoNextAccount();
    }

    private void LoginWithDevice()
    {
        var request = new LoginWithAndroidDeviceIDRequest();
        request.AndroidDeviceId = Utils.GetDeviceId();
        request.OS = SystemInfo.operatingSystem;
        request.AndroidDevice = SystemInfo.deviceModel;
        // CreateAccount lets a device with no existing PlayFab account get a new one instead of
        // failing.
        request.CreateAccount = true;

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnDeviceLoginSuccess, OnDeviceLoginError, null);
    }

    public void gotoNextAccount()
    {
        // The index is advanced after the request is issued, so callbacks that re-enter this
        // method see the next name. Example with two names: the first gets
        // InvalidUsernameOrPassword, the second gets AccountNotFound and is registered, and the
        // third call finds index 2 equal to the length, so it links the device if the client is
        // logged in.
        if (accountIndex < accountNames.Length)
        {
            LoginWithAccount(accountNames[accountIndex]);
            accountIndex++;
        }
        else if (PlayFabClientAPI.IsClientLoggedIn())
        {
            // A login happened, so the device ID is linked to that account rather than starting a
            // separate device login.
            var request = new LinkAndroidDeviceIDRequest();
            request.AndroidDeviceId = Utils.GetDeviceId();
            request.OS = SystemInfo.operatingSystem;
            request.AndroidDevice = SystemInfo.deviceModel;

            PlayFabClientAPI.LinkAndroidDeviceID(request, OnLinkDeviceSuccess, OnLinkDeviceError, null);
        }
        else
        {
            // No name logged in, so it falls back to a device-ID login.
            LoginWithDevice();
        }
    }

    private void LoginWithAccount(string accountName)
    {
        var request = new LoginWithPlayFabRequest();
        request.Username = accountName;
        // The same name always produces the same password, so a later run can log in to the same
        // account again.
        request.Password = HashPassword(accountName);

        PlayFabClientAPI.LoginWithPlayFab(request,
            result =>
            {
                // Each successful login overwrites PlayFabId, so the last name to log in decides
                // the ID kept.
                SingletonMonobehavior<PlayerData>.Instance.PlayFabId = result.PlayFabId;
                gotoNextAccount();
            },
            error =>
            {
                // A wrong password skips this name and a missing account is registered. Any other
                // error offers a retry of this same name, after which the chain continues from the
                // already advanced index.
                if (error.Error == PlayFabErrorCode.InvalidUsernameOrPassword)
                {
                    gotoNextAccount();
                }
                else if (error.Error == PlayFabErrorCode.AccountNotFound)
                {
                    RegisterAccount(accountName);
                }
                else
                {
                    showErrorDialog(error.ErrorMessage, () => LoginWithAccount(accountName));
                }
            },
            null);
    }

    private void RegisterAccount(string accountName)
    {
        var request = new RegisterPlayFabUserRequest();
        // The name is sent as both the email and the username.
        request.Email = accountName;
        request.Origination = StringTable.Get(39941);
        request.Username = accountName;
        request.Password = HashPassword(accountName);

        PlayFabClientAPI.RegisterPlayFabUser(request,
            result =>
            {
                SingletonMonobehavior<PlayerData>.Instance.PlayFabId = result.PlayFabId;
                gotoNextAccount();
            },
            error => showErrorDialog(error.ErrorMessage, () => RegisterAccount(accountName)),
            null);
    }

    /// <summary>
    /// The game's state as it is kept in the player's PlayFab user data.
    /// </summary>
    internal static System.Collections.Generic.Dictionary<string, string> GameStateDict()
    {
        var state = new System.Collections.Generic.Dictionary<string, string>();
        state[PlayerData.Pref_PlayerData] = SimpleJsonSerializer.serialize(SingletonMonobehavior<PlayerData>.Instance);
        return state;
    }

    internal static string AesSymmetricEncrypt(string text)
    {
        return AesEncrypt.Encrypt(text);
    }

    internal static string HashPassword(string accountName)
    {
        // Non-ASCII characters become '?' before hashing. The 16-byte MD5 digest Base64-encodes to
        // a 24-character string.
        MD5 md5 = MD5.Create();
        byte[] bytes = Encoding.ASCII.GetBytes(accountName);
        byte[] hash = md5.ComputeHash(bytes);
        return Convert.ToBase64String(hash);
    }

    internal static string[] GetDeviceAccountNames()
    {
        string[] names = new string[0];

        // Every Java class, field and method name used here comes from the string table.
        var playerClass = new AndroidJavaClass(StringTable.Get(32332));
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>(StringTable.Get(32367));

        var managerClass = new AndroidJavaClass(StringTable.Get(39965));
        AndroidJavaObject accountManager = managerClass.CallStatic<AndroidJavaObject>(StringTable.Get(39997), activity);
        // A pending Java exception is cleared and the empty array is returned, which sends
        // ProcessAccounts to a device-ID login.
        if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
        {
            AndroidJNI.ExceptionClear();
            return names;
        }

        AndroidJavaObject accountsArray = accountManager.Call<AndroidJavaObject>(StringTable.Get(39985), StringTable.Get(40007));
        if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero)
        {
            AndroidJNI.ExceptionClear();
            return names;
        }

        // Converts the returned Java array, and then one string field is read from each element.
        AndroidJavaObject[] accounts = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(accountsArray.GetRawObject());
        // An empty Java array leaves names as the zero-length array.
        if (accounts.Length > 0)
        {
            names = new string[accounts.Length];
            for (int i = 0; i < accounts.Length; i++)
            {
                names[i] = accounts[i].Get<string>(StringTable.Get(25313));
            }
        }

        return names;
    }

    private void OnDeviceLoginSuccess(LoginResult result)
    {
        SingletonMonobehavior<PlayerData>.Instance.PlayFabId = result.PlayFabId;
        // Completion fires only after PlayFabData.LoadAll has been called.
        PlayFabData.LoadAll();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void OnDeviceLoginError(PlayFabError error)
    {
        showErrorDialog(error.ErrorMessage, LoginWithDevice);
    }

    private void OnLinkDeviceSuccess(LinkAndroidDeviceIDResult result)
    {
        PlayFabData.LoadAll();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void OnLinkDeviceError(PlayFabError error)
    {
        // AccountAlreadyLinked is treated like success: data is loaded and completion fires as in
        // OnLinkDeviceSuccess.
        if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
        {
            PlayFabData.LoadAll();
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            // Retrying calls gotoNextAccount, whose index is already past the end, so it attempts
            // the link again while the client is logged in.
            showErrorDialog(error.ErrorMessage, gotoNextAccount);
        }
    }
}
