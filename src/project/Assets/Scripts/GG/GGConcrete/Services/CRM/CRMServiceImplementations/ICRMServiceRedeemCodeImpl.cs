namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Completes the redeem of a promo code of one product type (credits or charges what the code carries).
    /// </summary>
    public interface ICRMServiceRedeemCodeImpl
    {
        string GetProductType();

        bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData);
    }
}
