/*
 * Wires two optional buttons: one pops this screen off the state machine, the other opens the URL
 * held in reviewUrl.
 */
using UnityEngine;

public class ReviewScreen : MonoBehaviour
{
    public UIButton continueButton;
    public UIButton reviewButton;
    public string stateMachine = "ReviewScreen";
    public string reviewUrl = "https://reviews.example/app";
    
    // Use this for initialization
    void Start()
    {
        // An unassigned button is skipped; Add appends the handler rather than replacing existing
        // ones.
        if (continueButton)
            EventDelegate.Add(continueButton.onClick, CloseReview);

        if ( reviewButton )
            EventDelegate.Add(reviewButton.onClick, OpenMarketLink);

    }

    private void CloseReview()
    {
        SingletonMonobehavior<StateMachineManager>.Instance.Pop();
    }

    private void OpenMarketLink()
    {
        Application.OpenURL(reviewUrl);
    }
}
