using Soomla.Store;
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Diagnostics;

public class BootLoader : InitializationBehavior
{
    private const string WorldMapSceneName = "WorldMap";

    public Action dialogCallback;
    public UILabel statusLabel;
    public GameObject loadingGears;
    public static bool firstTimeLoggingIn = false;
    public override void Initialize()
    {
        if (PlayerPrefs.HasKey("pfid") && (PlayerPrefs.GetInt("code_version", 0) == 0))
        {
            setStatusText(Localization.Get("Clock changes detected.") + Localization.Get("\n\nPlease Wait"));
            PlayFabData.deletePlayFabId("pfid");
            APIRequestDivider.ResetAccount(new Action(DialogCallback));
        }
        else
        {
            StartBoot();
        }
    }

    private void ForceQuit()
    {
        #if !UNITY_EDITOR && UNITY_ANDROID
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.settings.WIRELESS_SETTINGS");

        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        
        activity.Call("startActivity", (object)intent  );
       #endif
       ExitProcess() ;
    }

    private void ExitProcess() { 
        Process.GetCurrentProcess().Kill();
    }

    /*
    ========================================	
    CALLBACKS
    ----------	
    */
    void StartBoot()
    {
        GameObject go = loadingGears;
        go.SetActive(true);
        int oldVersion = PlayerPrefs.GetInt("code_version",0);
        int currentVersion =Utils.GetCodeVersion();
        if (oldVersion != currentVersion)
        {
            upgradeFromCodeVersion(oldVersion,currentVersion);
            PlayerPrefs.SetInt("code_version", currentVersion);
            PlayerPrefs.Save();
        }
        this.setupStoreAssets();
        this.setupAnalyticsSession();
        metagameSetup();
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("boot:Start");
        }
    }

    void metagameSetup()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    private void upgradeFromCodeVersion(int oldVersion, int currentVersion)
    {
        if (oldVersion <= 15)
        {
            SingletonMonobehavior<MessageQueueController>.Instance.AddParcel(new OldUserParcel());
        }

        if (oldVersion < 10)
        {
            CompressedDataCache.RemoveAll();
        }
    }

    void DialogCallback()
    {
        CompressedDataCache.RemoveAll();

        PlayerPrefs.DeleteAll();
        SingletonMonobehavior<PlayerData>.Instance.Initialize();
        SingletonMonobehavior<PlayerData>.Instance.Save();
        SingletonMonobehavior<PlayerDataManager>.Instance.LevelProgress.LoadLevelProgression();
       
        PlayerPrefs.SetInt("code_version", 6);

        APIRequestDivider.dialogCallback = null;
        this.Initialize();
    }

    public void setupAnalyticsSession()
    {
        GoogleAnalyticsV3.instance.StartSession();
    }

    public void setupStoreAssets()
    {
        if (!SoomlaStore.Initialized)
        {
            SoomlaStore.Initialize(new StoreAssets());
        }
        else
        {
            RetrieveDependentData();
        }
    }

    void storeReady()
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "iab", "billing service started", 0L);
        }
        AppStoreSKUProvider.shouldRefresh();
        setStatusText(Localization.Get("Loading Store") + " " + Localization.Get("\n\nDownloading Data"));
        SoomlaStore.StartIabServiceInBg();
    }

    /*
    ========================================	
    STORE
    ----------	
    */
    protected override void OnEnable()
    {
        base.OnEnable();

        StoreEvents.OnSoomlaStoreInitialized = 
            (StoreEvents.Action)Delegate.Combine(StoreEvents.OnSoomlaStoreInitialized, 
                new StoreEvents.Action(storeReady));

        StoreEvents.OnBillingSupported =
            (StoreEvents.Action)Delegate.Combine(StoreEvents.OnBillingSupported,
                new StoreEvents.Action(this.billingSupported));

        StoreEvents.OnBillingNotSupported += billingOnNotSupported;
        StoreEvents.OnMarketItemsRefreshFinished += marketItemsRefreshFinished;
        StoreEvents.OnMarketItemsRefreshFailed += marketItemsOnRefreshFailed;
        StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;
    }
    public void OnDisable()
    {
        StoreEvents.OnBillingSupported =
            (StoreEvents.Action)Delegate.Remove(StoreEvents.OnBillingSupported,
                new StoreEvents.Action(this.billingSupported));

        StoreEvents.OnBillingNotSupported =
           (StoreEvents.Action)Delegate.Remove(StoreEvents.OnBillingNotSupported,
               new StoreEvents.Action(this.billingOnNotSupported));

        StoreEvents.OnMarketItemsRefreshFinished -= marketItemsRefreshFinished;
        StoreEvents.OnMarketItemsRefreshFailed -= marketItemsOnRefreshFailed;

        StoreEvents.OnUnexpectedStoreError -= OnUnexpectedStoreError;
    }

    private void billingSupported()
    {
        SoomlaStore.RefreshMarketItemsDetails();
    }

    private void billingOnNotSupported()
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("makeStoreReady", "billingOnNotSupported", "", 0L);
        }
        showError(Localization.Get("Connection Failed"), new System.Action(this.HandleQuitGame));
    }

    void marketItemsRefreshFinished(List<MarketItem> marketItems)
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "iab", "market request success", 0L);
        }
        AppStoreSKUProvider.setMarketItems(marketItems);
        RetrieveDependentData();
    }

    //                  ONLY GETS HERE IF ITEMS DO NOT LOAD FROM
    //                  PLAY STORE
    void marketItemsOnRefreshFailed(string reason)
    {
        GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "iab", reason, 0L);
        DialogScreen.Context context1 = 
            new DialogScreen.Context(Localization.Get("Connection Failed"), false, 
            null, false);
        context1.setPositiveButton(Localization.Get("Connection Settings"), 
            new EventDelegate.Callback(this.ForceQuit));
        
        context1.setNegativeButton(Localization.Get("Quit"),
            new EventDelegate.Callback(this.ExitProcess));
        DialogScreen.ShowDialog(context1, false, null);
    }

    void OnUnexpectedStoreError(int errorCode)
    {
        GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "store", "unexpected store error", (long)errorCode);
        showError(Localization.Get("Unexpected store error: ") + errorCode, new System.Action(this.HandleQuitGame));
    }

    /*
    ========================================	
    V1 - RETRIEVE DEPENDENT DATA AFTER PLAY\APPLE
    STORE ARE READY
    ----------	
    */
 
    void RetrieveDependentData()
    {
        bool flag = APIRequestDivider.HasPlayFabId();
        if (!flag)
        {
            firstTimeLoggingIn = true;
        }
        if (flag)
        {
            this.SyncCatalog();
        }
        else
        {
            this.setStatusText(Localization.Get("Authenticating"));
            AndroidAccountLogin processor = new AndroidAccountLogin();
            processor.setOnCompleteListener(new Action(this.SyncCatalog));
            processor.setOnErrorDialog(new AndroidAccountLogin.ShowErrorCallback(this.showError));
            processor.ProcessAccounts();
        }
    }

    void SyncCatalog()
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "playfab", "sync catalog", 0L);
        }
        if (SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.shouldRefresh())
        {
            this.setStatusText(Localization.Get("Loading Store") + " " + Localization.Get("\n\nDownloading Data"));
            SingletonMonobehavior<DataProvider>.Instance.playfabCatalog.Refresh(new Action(this.syncCatalogSuccess), this.ErrorSyncCatalog);
        }
        else
        {
            this.syncCatalogSuccess();
        }
    }

    void syncCatalogSuccess()
    {
        if (!NetworkManager.IsOnline())
        {
            this.continueToDecision();
            return;
        } else
        {
            this.setStatusText(Localization.Get("Loading Store") + " " + Localization.Get("\n\nDownloading Data"));
            SingletonMonobehavior<PlayerData>.Instance.SyncWithServer(new System.Action(this.continueToDecision), this.ErrorSyncPlayer);
        }
    }

    private void continueToDecision()
    {
        string text = Localization.Get("Downloading Player Data");
        this.setStatusText(text);
        if (PlayFbWrapper.HasBeenTheSameDayAndNewCodeVersion())
        {
            this.loadingGears.SetActive(false);
            DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("A new version of the game is required."), false, null, false).setPositiveButton(Localization.Get("Information"), new EventDelegate.Callback(this.FadeOut)), false, null);
        }
        else
        {
            if (PlayFbWrapper.HasBeenTheSameDay())
            {
                this.loadingGears.SetActive(false);
                this.setStatusText(Localization.Get("Updating Status"));
                PlayFbWrapper.UpdatePlayFBPlayerData(AndroidAccountLogin.GameStateDict(), new Action(this.continueFromDownloadStatus), this.continueFromDownloadStatusFail);
            }
            else
            {
                this.FadeOut();
            }
        }
    }

    void continueFromDownloadStatus()
    {
        DialogScreen.Context context1 = new DialogScreen.Context(((string)Localization.Get("Ready")), false, null, false);
        context1.setPositiveButton(Localization.Get("Begin"), new EventDelegate.Callback(this.FadeOut));
        DialogScreen.ShowDialog(context1, false, null);
    }

    void FadeOut()
    {
        string eventCategory = Localization.Get("Fade Out");
        setStatusText(eventCategory);
        GameObject gameObject = this.loadingGears;
        gameObject.SetActive(true);
        TweenScale.Begin(this.loadingGears, 0.4f, Vector3.zero);
        TweenAlpha tweenAlpha = 
            TweenAlpha.Begin(this.loadingGears, 0.5f, 0f);
        tweenAlpha.SetOnFinished(new EventDelegate.Callback(this.PostFadeOut));
    }

    private void PostFadeOut()
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "start experience", "final step", 0L);
        }
        Application.LoadLevelAsync(WorldMapSceneName);

        SoomlaStore.StopIabServiceInBg();
    }

    private void HandleQuitGame()
    {
        SoomlaStore.StopIabServiceInBg();
        ExitProcess();
    }

    void showError(string error, System.Action a)
    {
        DialogScreen.Context context = 
            new DialogScreen.Context(error, false, null, false).setPositiveButton(Localization.Get("Try Again"), 
                new EventDelegate.Callback(a.Invoke));
        DialogScreen.ShowDialog(context, false, null);
    }


    void OnApplicationQuit()
    {
        SoomlaStore.StopIabServiceInBg();
    }

    void ErrorCreateAccount(PlayFabError error) 
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "playfab", "account creation failed", (long)(int)error.Error);
        }
        showError(error.ErrorMessage, new System.Action(this.ActCreateAccount));
    }

    void ErrorSyncCatalog(PlayFabError error)
    {
        if (firstTimeLoggingIn == false) {
            if (NetworkManager.ErrorHandler(error, new EventDelegate.Callback(this.SyncCatalog), new EventDelegate.Callback(this.continueToDecision)))
            {
                return;
            }
        }
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "playfab", "catalog download failed", (long)(int)error.Error);
        }
        showError(error.ErrorMessage, new System.Action(this.SyncCatalog));
    }

    void ErrorSyncPlayer(PlayFabError error)
    {
        if (!firstTimeLoggingIn)
        {
            if (NetworkManager.ErrorHandler(error, new EventDelegate.Callback(this.syncCatalogSuccess), new EventDelegate.Callback(this.continueToDecision)))
            {
                return;
            }
        }
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "playfab", "player data download failed", (long)(int)error.Error);
        }
        showError(error.ErrorMessage, new System.Action(this.syncCatalogSuccess));
    }

    void ActCreateAccount()
    {
        CreateAccountRequest request = new CreateAccountRequest();
        request.Origination = "device";
        request.Username = Utils.GetDeviceId();
        request.Password = AndroidAccountLogin.AesSymmetricEncrypt(Utils.GetDeviceId());
        APIRequestDivider.CreatePlayfabAccount(request, this.CreateAccountResult, this.ErrorCreateAccount, null);
    }

    void CreateAccountResult(CreateAccountResponse result)
    {
        PlayerData instance = SingletonMonobehavior<PlayerData>.Instance;
        instance.PlayFabId = result.PlayFabId;
        PlayFabData.storePlayFabId();
        SyncCatalog();
    }

    void continueFromDownloadStatusFail(PlayFabError error)
    {
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogEvent("build " + Utils.GetAppStoreType(), "start experience", "error updating status", 
                (long)(int)error.Error);
        }

        if (NetworkManager.ErrorHandler(error, new EventDelegate.Callback(
            this.continueToDecision), new EventDelegate.Callback(this.FadeOut)))
        {
            return;
        }

        showError(Localization.Get("Oh no!\n\nAn error occurred while updating your") + 
            Localization.Get("game status.") + error.ErrorMessage, 
            new System.Action(this.continueToDecision));
    }

    void setStatusText(string text)
    {
        this.statusLabel.text = text;
    }
}
