/*
 * Completes redeem codes for the emblem product: it credits emblems, spawns any positive credited
 * amount in the camp, saves player data and sends an earn event with the requested amount and the
 * code. A code for any other product changes nothing and returns false.
 */
using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons
{
    public class CRMServiceCurrencyEmblemRedeemCodeImpl : ICRMServiceRedeemCodeImpl
    {
        [System.Obsolete("use GetProductType instead")] public const string ProductType = "merge_dragons_coin";

        public string GetProductType()
        {
            return ProductType;
        }

        public bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData)
        {
            if (i_redeemedCodeData.Product == GetProductType())
            {

                int givenAmount = Currencies.Credit(CurrencyID.Emblems, i_redeemedCodeData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);

                // Credit returns the amount actually given; when that is 0, nothing is spawned in
                // the camp.
                if (givenAmount > 0)
                {
                    Currencies.CreateCurrencyInCamp(CurrencyID.Emblems, givenAmount);
                }

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

                GGAnalyticsHelper.SendCRMCodeRedeemEconEarnEvent(CurrencyID.Emblems, i_redeemedCodeData.Amount, i_redeemedCodeData.Code);

                return true;
            }
            else
            {
                return false; /// Status remains in waiting
            }

        }

    }
}
