/*
 * Drives the world map screen: it fills the level, XP, gold and gravite labels from PlayerData,
 * subscribes to WorldMapParcel server messages on entering, and shows the limited-time offer
 * button. Gold and gravite parcels add to running counters that are zeroed on each entry and read
 * right after subscribing; a nonzero counter starts a counting tween and looping sound on the
 * matching label. Unlock-incentive parcels run the current transaction queue behind a dialog
 * instead. On exit, unfinished tweens are removed, the sound stopped and the labels rewritten from
 * PlayerData.
 */
using UnityEngine;
using System;

public class WorldMapScreen : UIScreen
{
    public UILabel LevelLabel;
    public UILabel XPCurrentLabel;
    public UILabel GoldLabel;
    public UILabel GraviteLabel;

    public GameObject GraviteLabelCallout;

    public GameObject limitedOfferButton;
    public UIButton test;

    /// <summary>
    /// Running sums from server parcels; only amounts added during the ReceiveMessages call in
    /// OnEnter reach the award animations, since they are read right after it.
    /// </summary>
    private int lastKnownGraviteCount = 0;
    private int lastKnownGoldCount = 0;
    /// <summary>
    /// Blocks a second messages request while one is pending; either request callback clears it.
    /// </summary>
    private bool sceneTransitioning = false;
    /// <summary>
    /// Seconds for both label count tweens, and the delay before the loop sound is stopped.
    /// </summary>
    private float goldGraviteAwardAnimationDuration = 2f;
    LimitedTimeOffersController limitedOfferManager = new LimitedTimeOffersController();

    public override void OnCreate(object contextData)
    {

        // The server sync is skipped when PlayerData is absent or reports a protocol version
        // mismatch, but SetUI still reads PlayerData.
        if (SingletonMonobehavior<PlayerData>.Exists)
        {
            if (!SingletonMonobehavior<PlayerData>.Instance.ProtocolVersionMismatch())
            {

                SingletonMonobehavior<PlayerData>.Instance.SyncWithServer(null, null);
            }
        }
        SetUI();
        limitedOfferManager.Start();
        sceneTransitioning = false;


    }

    public override bool OnBackButtonPressed()
    {
        DialogScreen.Context c = new DialogScreen.Context(
            Localization.Get("EXIT_GAME_TEXT") + "?",
            true
        );
        c.setPositiveButton(Localization.Get("EXIT_GAME_TEXT"), () =>
        {
            // Both saves run only when PlayerDataManager exists; the game quits either way.
            if (SingletonMonobehavior<PlayerDataManager>.Exists)
            {
                SingletonMonobehavior<PlayerDataManager>.Instance.SaveData();
                SingletonMonobehavior<PlayerData>.Instance.Save();
            }
            Application.Quit();
        });
        c.setNegativeButton(Localization.Get("CANCEL_TEXT"), null);

        c.IsCancellable = true;
        DialogScreen.ShowDialog(c, false);

        // The dialog is shown and true returned whether or not the user later confirms.
        return true;
    }

    public void OnApplicationPause(bool pause)
    {
        // Notifications are processed only on resume, not when pausing.
        if (!pause)
        {
            if (SingletonMonobehavior<NotificationDirector>.Exists)
            {
                SingletonMonobehavior<NotificationDirector>.Instance.ProcessNotification();
            }
        }
    }

    void SetUI()
    {
        LevelLabel.text = SingletonMonobehavior<PlayerData>.Instance.level.ToString();
        XPCurrentLabel.text = SingletonMonobehavior<PlayerData>.Instance.xp.ToString("n0") + " XP";
        GraviteLabel.text = SingletonMonobehavior<PlayerData>.Instance.Gems != null
          ? SingletonMonobehavior<PlayerData>.Instance.Gems.amount.ToString("n0")
          : "0";
        GoldLabel.text = SingletonMonobehavior<PlayerData>.Instance.Gold != null
          ? SingletonMonobehavior<PlayerData>.Instance.Gold.amount.ToString("n0")
          : "0";
    }


    public override void OnEnter()
    {
        lastKnownGraviteCount = 0;
        lastKnownGoldCount = 0;

        if (GoogleAnalyticsV3.instance != null)
            GoogleAnalyticsV3.instance.LogScreen("World Map");

        if (MessageQueueController.Instance != null)
        {
            MessageQueueController.Instance.ReceiveMessages<WorldMapParcel>(ProcessServerMessages);
        }
        // Example: gravite parcels of 5 and 10 make the counter 15, so the label counts up by 15.
        if (lastKnownGraviteCount != 0)
        {
            PlayGraviteAward(lastKnownGraviteCount);
        }
        if (lastKnownGoldCount != 0)
        {
            PlayGoldAward(lastKnownGoldCount);
        }



        // Active offers are checked before CreateNewOffers runs, so expired offers are removed
        // only when no offer was active and none was created.
        bool hasActiveOffers = limitedOfferManager.ActiveOffersExist();

        if (limitedOfferManager.CreateNewOffers() || hasActiveOffers)
        {
            if (limitedOfferButton != null)
            {
                limitedOfferButton.SetActive(true);
            }

        }
        else if (!hasActiveOffers)
        {
            limitedOfferManager.RemoveAllExpiredOffers();
        }

        if (SingletonMonobehavior<NotificationDirector>.Exists)
        {
            SingletonMonobehavior<NotificationDirector>.Instance.ProcessNotification();
        }
    }

    public override object OnExit()
    {
        // Unfinished count tweens are removed so the labels end at the values SetUI writes.
        var existingTween = GraviteLabel.gameObject.GetComponent<TweenLabelValue>();
        if (existingTween)
        {
            Destroy(existingTween);
        }

        var existingGoldTween = GoldLabel.gameObject.GetComponent<TweenLabelValue>();
        if (existingGoldTween)
        {
            Destroy(existingGoldTween);
        }
        StopGraviteLabel();
        SetUI();
        return null;
    }

    void ProcessServerMessages(Type messageType, MessageParcel args)
    {
        // These copies are captured by the retry button, so a retry re-enters this method with the
        // same type and parcel.
        var argsParcelCopy = args;
        var messageTypeCopy = messageType;
        if (messageTypeCopy == typeof(WorldMapParcelGravite))
        {
            // Gold and gravite parcels only accumulate and complete at once; their animation is
            // played by OnEnter.
            lastKnownGraviteCount += (args as WorldMapParcelGravite).newGravite;
            argsParcelCopy.complete(argsParcelCopy);
        }
        else if (messageTypeCopy == typeof(WorldMapParcelGold))
        {
            lastKnownGoldCount += (args as WorldMapParcelGold).newGold;
            argsParcelCopy.complete(argsParcelCopy);
        }
        else if (messageTypeCopy == typeof(UnlockIncentive))
        {
            // The state machine is popped on success, on a reported error, and on a thrown
            // exception.
            DialogScreen.ShowDialog(new DialogScreen.Context(Localization.Get("LBL_REWARDED_CONFIRMATION") + "\n" + Localization.Get("NEW_VEHICLE_UNLOCK"), false, null, true), true);

            try
            {
                TransactionsManager.ProcessServerMessages(TransactionQueue.Current(), () =>
                {
                    args.complete(args);
                    SingletonMonobehavior<StateMachineManager>.Instance.Pop();
                    DialogScreen.Alert(Localization.Get("ERROR_KILLED_BY_SERVER"));
                },
                error =>
                {
                    SingletonMonobehavior<StateMachineManager>.Instance.Pop();
                    DialogScreen.Context context = new DialogScreen.Context(Localization.Get("ERROR_TRANSACTION_FAILED"), false);
                    // Retry calls this method again, showing the dialog and processing the queue
                    // anew.
                    context.setPositiveButton(Localization.Get("LBL_RETRY_TEXT"), () => ProcessServerMessages(messageTypeCopy, argsParcelCopy));
                    context.setNegativeButton(Localization.Get("CANCEL_TEXT"), null);
                    DialogScreen.ShowDialog(context, false);
                }
                );
            }
            catch (Exception ex)
            {
                SingletonMonobehavior<StateMachineManager>.Instance.Pop();
            }
        }
    }

    void PlayGraviteAward(int newTotal)
    {

        // The current value is parsed back from the label, allowing the thousands separators that
        // n0 formatting writes; label 1,200 with newTotal 300 tweens to 1500.
        int gravite = int.Parse(GraviteLabel.text, System.Globalization.NumberStyles.AllowThousands);


        // Negative amounts skip tween and sound: a callout shows the amount and the label is set
        // at once.
        if (newTotal < 0)
        {
            TextCallout.ShowText(newTotal, Color.magenta, GraviteLabelCallout.gameObject);
            GraviteLabel.text = (gravite + newTotal).ToString("n0");
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("NPE-VAO_Salvage_Count_LOOP");

            TweenLabelValue.Begin(GraviteLabel.gameObject, goldGraviteAwardAnimationDuration, gravite + newTotal);

            this.InvokeAsCoroutine(StopGraviteLabel, goldGraviteAwardAnimationDuration);
        }
    }

    void StopGraviteLabel()
    {
        DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("NPE-VAO_Salvage_Count_LOOP");
    }

    void PlayGoldAward(int newTotal)
    {

        // Unlike gravite, gold always tweens, even for negative amounts, and reuses the gravite
        // loop sound and its stop.
        int gold = int.Parse(GoldLabel.text, System.Globalization.NumberStyles.AllowThousands);

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("NPE-VAO_Salvage_Count_LOOP");
        TweenLabelValue.Begin(GoldLabel.gameObject, goldGraviteAwardAnimationDuration, gold + newTotal);

        this.InvokeAsCoroutine(StopGraviteLabel, goldGraviteAwardAnimationDuration);
    }

    public void showMessages()
    {
        if (sceneTransitioning) return; //skip while waiting for a response from server

        sceneTransitioning = true;
        try
        {
            OwnedCardsListRequest.Request(new OwnedCardsListRequest(),
              cards =>
              {
                  sceneTransitioning = false;
                  // On success the News state is entered with the news from the owned-cards
                  // response.
                  SingletonMonobehavior<StateMachineManager>.Instance.EnterState("News", cards.News, false);
              },
              failure =>
              {
                  sceneTransitioning = false;
                  Toast.Show("Unable to view messages. Please try later.");
              });
        }
        catch
        {
            Toast.Show("Unable to view messages. Please try later.");
        }
    }
}
