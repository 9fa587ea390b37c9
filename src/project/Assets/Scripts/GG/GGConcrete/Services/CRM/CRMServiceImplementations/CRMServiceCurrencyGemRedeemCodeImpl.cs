/*
 * Completes redeem codes for the gem product by crediting premium currency, saving player data
 * straight away and sending an earn event tagged with the code. Unlike the emblem and stone
 * handlers, it spawns nothing in the camp. A code for any other product changes nothing and
 * returns false.
 */
using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
    public class CRMServiceCurrencyGemRedeemCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")]
        public const string ProductType = "merge_dragons_gem";

        public string GetProductType()
        {
            return ProductType;
        }

        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {

            if (i_redeemedCodeData.Product == GetProductType())
            {

                int amount = Currencies.Credit(CurrencyID.Premium, i_redeemedCodeData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject()); /// This Save is mandatory if codes are redeemed one after another

                GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Premium, i_redeemedCodeData.Amount - amount, i_redeemedCodeData.Code);

                return true;
            }
            else
            {
                return false; /// Status remains in waiting
            }
        }


    }
}
