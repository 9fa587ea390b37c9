using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
    public class CRMServiceCurrencyStoneReturnCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")]
        public const string ProductType = "merge_dragons_stone_return";

        public string GetProductType()
        {
            return ProductType;
        }

        /// <summary>
        /// When stone return code is received then subtract the amount from stone wallet, if it can be afforded.
        /// </summary>
        /// <param name="i_redeemedCodeData"></param>
        /// <returns></returns>
        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            if (i_redeemedCodeData.Product == GetProductType())
            {

                // If the full stone amount cannot be covered, nothing is charged. The caller gets
                // false, just as for a product mismatch.
                if (!Currencies.CanAfford(CurrencyID.Stone, i_redeemedCodeData.Amount))
                {
                    return false;
                }

                Currencies.Charge(CurrencyID.Stone, i_redeemedCodeData.Amount, EnumEconSpendType.CODE_RETURN);

                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Stone, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

                return true;

            }
            else
            {
                return false; /// Status remains in waiting
            }

        }


    }
}
