/*
 * Drives a general popup dialog from a Context that holds its message, up to three labelled
 * buttons with callbacks, and cancel and close listeners. Static helpers build a Context and enter
 * the Popup_Dialog state with it, and OnCreate shows only the buttons whose text is set. A press
 * stores the matching callback and pops the state. Once the pop completes, that callback runs,
 * then the closed listener, and the static current state is cleared. Because that field is static,
 * UpdateMessage reaches whichever dialog was shown last.
 */
using UnityEngine;

/// <summary>
/// This implements the generel Dialog box.
/// </summary>

public class DialogScreen : UIScreen
{
    protected const string ScreenName = "Popup_Dialog";
    public UITable ButtonTable;
    public UIButton positiveButton;
    public UIButton negativeButton;
    public UIButton neutralButton;
    public UILabel positiveLabel;
    public UILabel negativeLabel;
    public UILabel neutralLabel;
    public UILabel DialogMessage;
    protected EventDelegate.Callback dialogCallBack;
    protected Context context;
    /// <summary>
    /// Set by ShowDialog and cleared after a pop completes; there is one field for the whole class,
    /// so only the latest dialog is tracked.
    /// </summary>
    private static State mCurrentState;

    public class Context
    {
        public bool Overlay;
        public EventDelegate.Callback CancelledListener;
        public EventDelegate.Callback ClosedListener;
        public string DisplayMessage = string.Empty;
        public bool IsCancellable = true;
        public string PositiveButtonMessage;
        public EventDelegate.Callback PositiveButtonCallback;
        public string NegativeButtonMessage;
        public EventDelegate.Callback NegativeButtonCallback;
        public string NeutralButtonMessage;
        public EventDelegate.Callback NeutralButtonCallback;

        /// <summary>
        /// The cancel listener runs only through CancelDialog, and only when cancelable is true.
        /// </summary>
        public Context(string message, bool cancelable = true, EventDelegate.Callback cancelListener = null, bool overlay = false)
        {
            DisplayMessage = message;
            IsCancellable = cancelable;
            CancelledListener = cancelListener;
            Overlay = overlay;
        }

        /// <summary>
        /// Returns the context so calls can be chained; the other setters return nothing. A null
        /// message keeps the button hidden.
        /// </summary>
        public Context setPositiveButton(string message, EventDelegate.Callback callback = null)
        {
            PositiveButtonMessage = message;
            PositiveButtonCallback = callback;
            return this;
        }

        public void setNegativeButton(string message, EventDelegate.Callback callback = null)
        {
            NegativeButtonMessage = message;
            NegativeButtonCallback = callback;
        }

        public void setNeutralButton(string message, EventDelegate.Callback callback = null)
        {
            NeutralButtonMessage = message;
            NeutralButtonCallback = callback;
        }

        public void setClosedListener(EventDelegate.Callback callback = null)
        {
            ClosedListener = callback;
        }
    }

    public void CancelDialog()
    {
        // A dialog made not cancellable ignores this call and stays open.
        if (context.IsCancellable)
        {
			if(context.CancelledListener != null)
			{
                // With no cancel listener, dialogCallBack keeps its current value.
                dialogCallBack = context.CancelledListener;
			}

			DialogIsDone();
        }
    }

    // This call back function makes sure whe pop the state from the state manager
    // after the dialog menu is completely hidden.
    private void DialogIsDone()
    {
		SingletonMonobehavior <StateMachineManager>.Instance.Pop(true, () =>
		{
			// The stored button or cancel callback runs before the closed listener.
			if (dialogCallBack != null) {
				dialogCallBack();
			}

            if ( context.ClosedListener != null )
            {
                context.ClosedListener();
            }

            mCurrentState = null;
		});
    }

    public void SetMessage(string message)
    {
        DialogMessage.text = message;
    }

    #region UIState

    public override void OnCreate(object contextData)
    {
        // The data must be a Context or null; any other type makes this cast throw, and null
        // leaves the screen as it is.
        context = (Context)contextData;

        if (context != null)
        {
            DialogMessage.text = context.DisplayMessage;

            positiveButton.gameObject.SetActive(context.PositiveButtonMessage != null);
            if (context.PositiveButtonMessage != null) {
                positiveLabel.text = context.PositiveButtonMessage;
                // Set, rather than Add, replaces any handler already on the button, so each press
                // calls only this dialog's handler.
                EventDelegate.Set(positiveButton.onClick, setToPositiveCallBack);
            }

            negativeButton.gameObject.SetActive(context.NegativeButtonMessage != null);
            if (context.NegativeButtonMessage != null) {
                negativeLabel.text = context.NegativeButtonMessage;
                EventDelegate.Set(negativeButton.onClick, setToNegativeCallBack);
            }

            neutralButton.gameObject.SetActive(context.NeutralButtonMessage != null);
            if (context.NeutralButtonMessage != null) {
                neutralLabel.text = context.NeutralButtonMessage;
                EventDelegate.Set(neutralButton.onClick, setToNeutralCallBack);
            }

            if (this.ButtonTable != null) {
                // Repositioning after the buttons are switched on or off closes the gaps left by
                // hidden ones.
                ButtonTable.Reposition();
            }
        }
    }

    protected void setToPositiveCallBack()
    {
        dialogCallBack = context.PositiveButtonCallback;
        DialogIsDone();
    }

    protected void setToNegativeCallBack()
    {
        dialogCallBack = context.NegativeButtonCallback;
        DialogIsDone();
    }

    protected void setToNeutralCallBack()
    {
        dialogCallBack = context.NeutralButtonCallback;
        DialogIsDone();
    }
    #endregion

    #region Static Methods

    static public void Alert(string message, EventDelegate.Callback callback = null) {
        Context context = new Context(message);

        // Alert has a single OK button with no callback of its own; the caller's callback becomes
        // the closed listener, so it also runs when the dialog is cancelled.
        context.setPositiveButton(Localization.Get("key_ok_button"), null);
        
        if ( callback != null)
        {
            context.setClosedListener( callback );
        }

        ShowDialog(context, false);
    }

    static public void Confirm(string question, EventDelegate.Callback callbackYes, EventDelegate.Callback callbackNo = null) {
        Context context = new Context(question);

        // Yes and No each carry their own callback; a null callbackNo just closes the dialog.
        context.setPositiveButton(Localization.Get("key_yes_button"), callbackYes);
        context.setNegativeButton(Localization.Get("key_no_button"), callbackNo);

        ShowDialog(context, false);
    }

    static public void ShowDialog(Context context, bool dontTween = false, System.Action onComplete = null)
    {
        // The context must not be null, since its Overlay flag is read here; the returned state is
        // kept for UpdateMessage.
        mCurrentState = SingletonMonobehavior<StateMachineManager>.Instance.EnterState(ScreenName, context, dontTween, onComplete, context.Overlay );
    }

	static public void UpdateMessage(string message) 
	{
		// Each step is null-checked, so with no dialog showing the call does nothing.
		if( mCurrentState != null )
		{
			if (mCurrentState.SpawnInstance != null) {
				DialogScreen ds = mCurrentState.SpawnInstance.GetComponent<DialogScreen>();
				
				if( ds != null )
				{
					ds.SetMessage(message);	
				}
			}
		}
	}
    
    static public State GetCurrentState()
    {
        return mCurrentState;
    }
    #endregion
}
