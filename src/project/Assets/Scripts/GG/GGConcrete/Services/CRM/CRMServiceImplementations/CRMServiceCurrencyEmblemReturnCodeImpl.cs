using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Handles only merge_dragons_coin_return codes, and charges emblems back from the wallet.
    /// </summary>
    public class CRMServiceCurrencyEmblemReturnCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")]
        public const string ProductType = "merge_dragons_coin_return";

        public string GetProductType()
        {
            return ProductType;
        }

        /// <summary>
        /// When coin return code is received then subtract the amount from coin wallet, method wont subtract if code is for gems.
        /// </summary>
        /// <param name="i_redeemedCodeData"></param>
        /// <returns></returns>
        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            if (i_redeemedCodeData.Product == GetProductType())
            {

                // If the full amount cannot be covered, nothing is charged. The caller gets false,
                // just as for a product mismatch.
                if (!Currencies.CanAfford(CurrencyID.Emblems, i_redeemedCodeData.Amount))
                {
                    return false;
                }

                Currencies.Charge(CurrencyID.Emblems, i_redeemedCodeData.Amount, EnumEconSpendType.CODE_RETURN);

                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Emblems, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

                return true;

            }
            else
            {
                return false; /// Status remains in waiting
            }

        }


    }
}
