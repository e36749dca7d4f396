using UnityEngine;
/// <summary>
/// Base type for select card data.
/// </summary>
public abstract class SelectCardData
{}

/// <summary>
/// Handles being selected from a list of cards.  Derive from this class for your card type.
/// </summary>
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public abstract class SelectCard<T> : MonoBehaviour where T : SelectCardData
{
    public GameObject lockElements;
    public GameObject unlockElements;

    /// <summary>
    /// The button this card will use to set it as selected.  All cards cannot use the default button at the root node.
    /// That button is used to position the card into the card set.
    /// </summary>
    public UIButton selectButton;

    /// <summary>
    /// Card data.
    /// </summary>
    protected T cardData;

    /// <summary>
    /// Whether the card is locked from selection.
    /// </summary>
    protected bool isLocked;

    /// <summary>
    /// Index of this card within its screen.
    /// </summary>
    protected int cardIndex;

    /// <summary>
    /// Get the card data for card interactivity when selected.
    /// </summary>
    public T CardData { get { return cardData; } }

    /// <summary>
    /// See if the card thinks its locked.
    /// </summary>
    public bool IsLocked { get { return isLocked; } }
    
    //
    // MonoBehavior Overrides
    //

    public virtual void Start()
    {
        // Select button acts like a default button for simplicity.
        EventDelegate.Add(selectButton.onClick, new EventDelegate.Callback(OnButtonPressed));
    }

    //
    // SelectCard 
    //

    /// <summary>
    /// Store the index and data of this card.
    /// </summary>
    /// <param name="newCardIndex">Index of the card within its screen.</param>
    /// <param name="newCardData">Data shown by the card.</param>
    public virtual void AssignData(int newCardIndex, T newCardData)
    {
        cardData = newCardData;
        cardIndex = newCardIndex;
    }

    /// <summary>
    /// Lock (or unlock) the card to prevent selection while preserving display.
    /// </summary>
    /// <param name="isCardLocked">Is the card locked from selection?</param>
    /// <param name="instant">Should the lock occur instantaneously or transitionally with animation etc?</param>
    public virtual void SetLock(bool isCardLocked, bool instant)
    {
        isLocked = isCardLocked;

        lockElements.SetActive(isLocked);
        unlockElements.SetActive(!isLocked);
    }

    //
    // Callbacks
    //

    /// <summary>
    /// Override to derive a card type and invoke selection from this component.
    /// </summary>
    protected virtual void OnButtonPressed()
    {
        OnCardSelected();
    }

    /// <summary>
    /// Define a method to be invoked when the select button is
    /// pressed and subsequent behaviors should be triggered from
    /// the logical owner.
    /// </summary>
    public virtual void OnCardSelected()
    { }
}
