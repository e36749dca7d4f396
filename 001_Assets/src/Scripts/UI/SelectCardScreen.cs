using UnityEngine;

/// <summary>
/// Base type for a screen of cards from which the user selects one.
/// </summary>
public abstract class SelectCardScreen<TCard, TData> : UIScreen
    where TCard : SelectCard<TData>
    where TData : SelectCardData
{
    /// <summary>
    /// Card prefab to be instantiated.
    /// </summary>
    public GameObject cardPrefab;

    /// <summary>
    /// Grid to add all cards to as they are instantiated.
    /// </summary>
    public UIGrid cardGrid;

    /// <summary>
    /// Define this method to set up the name, cost, effects, and image, and any attack feedback for the cards.
    /// </summary>
    protected abstract void SetupCards();

    /// <summary>
    /// Called by SetupCards() for each card each time it is instantiated.
    /// </summary>
    /// <param name="cardIndex">Since the class TData is generic, we can't know how to identify a card.  
    /// So, this parameter comes later as you are being instantiated; you should store this index with the SelectCard and use it during
    /// OnCardSelected() to invoke the correct command (server update etc).</param>
    /// <param name="grid">Grid the card was added to, or null when the card was added to the default card grid.</param>
    protected abstract void SetupCard(TCard card, int cardIndex, UIGrid grid = null);

    /// <summary>
    /// Create cards during initialization.
    /// </summary>
    public override void OnCreate(object contextData)
    {
        SetupCards();
    }

    /// <summary>
    /// Instantiate numCards cards from the cardPrefab.
    /// Subclasses may call this method to create a given number of cards from the SetupCards()
    /// method.  The actual card initialization is then handled via the derivative class' SetupCard() method.
    /// </summary>
    /// <param name="numCards">The number of cards to instantiate.</param>
    /// <param name="grid">Optional grid to parent cards to.  If no grid is specified, cards are parented to cardGrid.</param>
    protected void SetupCards(int numCards, UIGrid grid = null)
    {
        var isUsingGrid = grid != null;
        if (!isUsingGrid)
            grid = cardGrid;
        Transform parent = grid.transform;

        for (int i = 0; i < numCards; i++)
        {
            // Instantiate the card element.
            var cardObject = Instantiate(cardPrefab) as GameObject;
            if (cardObject == null)
            {
                Debug.LogError("Unable to create card from card prefab: " + cardPrefab.name);
                continue;
            }

            var cardTransform = cardObject.transform;
            cardTransform.parent = parent;
            cardTransform.localScale = Vector3.one;
            cardTransform.rotation = Quaternion.identity;
            var cardComponent = cardObject.GetComponent<TCard>();
            if (cardComponent == null)
            {
                Debug.LogError(cardPrefab.name + " does not contain a " + typeof(TCard).Name + " class.  Please add one to the root node of the object.");
                continue;
            }

            // Invoke the card setup.
            if (isUsingGrid)
                SetupCard(cardComponent, i, grid);
            else
                SetupCard(cardComponent, i);
        }

        grid.gameObject.SetActive(true);
    }

}
