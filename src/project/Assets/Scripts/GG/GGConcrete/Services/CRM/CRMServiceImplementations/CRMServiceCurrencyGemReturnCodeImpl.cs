using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
    public class CRMServiceCurrencyGemReturnCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")]
        public const string ProductType = "merge_dragons_gem_return";

        public string GetProductType()
        {
            return ProductType;
        }

        /// <summary>
        /// When gem return code is recieved, subtract the amount from earned gem wallet, method wont subtract coins
        /// </summary>
        /// <param name="i_redeemedCodeData"></param>
        /// <returns></returns>
        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {

            if (i_redeemedCodeData.Product == GetProductType())
            {

                // If the full premium amount cannot be covered, nothing is charged. The caller
                // gets false, just as for a product mismatch.
                if (!Currencies.CanAfford(CurrencyID.Premium, i_redeemedCodeData.Amount))
                {
                    return false;
                }

                Currencies.Charge(CurrencyID.Premium, i_redeemedCodeData.Amount, EnumEconSpendType.CODE_RETURN);

                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Premium, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

                return true;
            }
            else
            {
                return false; /// Status remains in waiting

            }
        }


    }
}
