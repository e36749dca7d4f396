/// <summary>
/// Holds the fields for one store purchase: which store it went through, how far it has progressed,
/// and store, order and local identifiers. State lists the stages from creation to consumption in
/// declaration order.
/// </summary>
public class AppStoreTransaction {
    private AppStoreTransaction.Provider provider;

    private AppStoreTransaction.State state;

    private string purchaseId_apple;

    private string purchaseId_amazon;

    private string mgid;

    private string orderId;

    private int dbid;

    private string itemId;

    private string storeTransactionId;

    public enum State {
        TransactionCreated,
        StoreReceiptReceived,
        StoreReceiptSentToVerify,
        VerificationReceived,
        PurchaseConsumed
    }

    public enum Provider {
        Apple,
        GooglePlay,
        Amazon,
        Windows
    }
}
