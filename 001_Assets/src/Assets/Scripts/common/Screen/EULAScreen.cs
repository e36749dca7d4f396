/*
 * Shows the agreement popup with an action to run afterwards. Agreeing stores and saves the
 * agreed_to_eula flag in PlayerPrefs, resets every state machine, then runs the action. Declining
 * asks through a DialogScreen whether to quit.
 */
using UnityEngine;

public class EULAScreen : UIScreen {
    protected const string ScreenName = "Popup_EULA";
    public UIButton positiveButton;
    public UIButton negativeButton;
    public UILabel agreeLabel;
    public UILabel disagreeLabel;
    public UILabel agreement;

    protected System.Action nextAction;

    public override void OnCreate(object next)
    { 
        if (next != null)
        {
            // Any non-null value that is not a System.Action makes this cast throw.
            nextAction = (System.Action) next;
        }
        
        if (positiveButton != null)
        {
            EventDelegate.Set(positiveButton.onClick, onAgree);
        }
        if (negativeButton != null)
        {
            EventDelegate.Set(negativeButton.onClick, onDontAgree);
        }
        if (GoogleAnalyticsV3.instance != null)
        {
            GoogleAnalyticsV3.instance.LogScreen("EULA Agreement");
        }
    }

    protected void onAgree()
    {
        string key = "agreed_to_eula";
        int value = 1;
        PlayerPrefs.SetInt(key,value);
        PlayerPrefs.Save();

        // The reset comes before nextAction, so the action starts from freshly reset state
        // machines.
        SingletonMonobehavior<StateMachineManager>.Instance.ResetAllStateMachines();

        if ( nextAction != null )
        {
            nextAction();
        }
    }

    protected void onDontAgree()
    {
        DialogScreen.Context dialogContext = new DialogScreen.Context("Do you really want to quit?");
        // The No button only closes the dialog; Quit calls Application.Quit.
        dialogContext.setPositiveButton("No", null);
        dialogContext.setNegativeButton("Quit", Application.Quit);
        DialogScreen.ShowDialog(dialogContext);
    }

    static public void Show(System.Action next)
    {
        SingletonMonobehavior<StateMachineManager>.Instance.EnterState(ScreenName, next);
    }
}
