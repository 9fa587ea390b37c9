/// <summary>
/// How strictly in-app purchases are verified before they are granted.
/// </summary>
public enum PurchaseVerificationPolicy
{
    MEDIUM
}
