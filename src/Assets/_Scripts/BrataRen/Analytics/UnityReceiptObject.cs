/// <summary>
/// A Unity IAP receipt ({"Store","TransactionID","Payload"}); for Google Play the payload holds the purchase JSON and its signature.
/// </summary>
public class UnityReceiptObject
{
    public string Store;
    public string TransactionID;
    public string Payload;
    public AndroidReceipt androidReceipt;

    public class AndroidReceipt
    {
        public PurchaseData jsonObject;
        public string Signature;
    }

    // The Google Play purchase (INAPP_PURCHASE_DATA).
    public class PurchaseData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }
}
