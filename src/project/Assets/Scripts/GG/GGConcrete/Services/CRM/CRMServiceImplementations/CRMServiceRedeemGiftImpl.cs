/*
 * Completes a batch of CRM gifts. Each gift with status WAITING is matched by its product string
 * and handed to a private helper, which credits currency, charges it back, grants the 30-day gem
 * pack or queues an item for the redeem modal. After each handled non-item gift, the awarded popup
 * shows the gem, emblem and stone amounts and the gem-pack flag. Each helper checks the product
 * string again, and the return helpers charge only when the balance covers the amount. The method
 * returns the success flag as the last handled gift left it.
 */
using BrataRen.Framework.Logger;
using System.Collections.Generic;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons
{
    

    public class CRMServiceRedeemGiftImpl : ICRMServiceRedeemGiftImpl
    {
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(CRMServiceRedeemGiftImpl));

        public bool CompleteRedeem(List<RedeemGiftData> i_redeemedGifts)
        {
            // These flags and amounts are declared once for the whole loop and are not reset per
            // gift, and each case overwrites only its own amount. A 50-gem gift followed by a
            // 10-stone gift therefore shows the second popup with 50 gems and 10 stones.
            bool isRedeemSuccess = false;
            bool isItemProduct = false;
            int gems = 0;
            int emblems = 0;
            int stones = 0;
            bool gempack30Got = false;

            // A null or empty list skips all work and returns false.
            if (i_redeemedGifts != null && i_redeemedGifts.Count > 0)
            {

                for (int i = 0; i < i_redeemedGifts.Count; i++)
                {

                    // A gift with no product, no status or a status other than WAITING is skipped.
                    // A product that no case lists changes no flag.
                    if (!string.IsNullOrEmpty(i_redeemedGifts[i].Product) && !string.IsNullOrEmpty(i_redeemedGifts[i].Status) && i_redeemedGifts[i].Status == "WAITING")
                    {
                        switch (i_redeemedGifts[i].Product)
                        {
                            // Redeem cases set success before calling their helper, whose result
                            // is not read. The amount recorded is the gift's requested Amount.
                            case "merge_dragons_gem":


                                isRedeemSuccess = true;

                                RedeemGems(i_redeemedGifts[i]);

                                gems = i_redeemedGifts[i].Amount;

                                break;

                            // Return cases take success from the helper, which is false when the
                            // balance cannot cover Amount. The amount is recorded either way.
                            case "merge_dragons_gem_return":

                                isRedeemSuccess = ReturnGems(i_redeemedGifts[i]);

                                gems = i_redeemedGifts[i].Amount;

                                break;

                            case "merge_dragons_coin":

                                isRedeemSuccess = true;

                                RedeemEmblems(i_redeemedGifts[i]);

                                emblems = i_redeemedGifts[i].Amount;

                                break;

                            case "merge_dragons_coin_return":

                                isRedeemSuccess = ReturnEmblems(i_redeemedGifts[i]);

                                emblems = i_redeemedGifts[i].Amount;

                                break;

                            case "merge_dragons_stone":

                                isRedeemSuccess = true;

                                RedeemStones(i_redeemedGifts[i]);

                                stones = i_redeemedGifts[i].Amount;

                                break;

                            case "merge_dragons_stone_return":

                                isRedeemSuccess = ReturnStones(i_redeemedGifts[i]);

                                stones = i_redeemedGifts[i].Amount;

                                break;

                            // The gem pack carries no amount, so only its flag reaches the popup.
                            case "merge_dragons_gempack30day":

                                isRedeemSuccess = true;
                                RedeemGemPack30Day(i_redeemedGifts[i]);
                                gempack30Got = true;

                                break;


                            // Item gifts set isItemProduct, which skips the awarded popup. It is
                            // not reset, so no later gift in the same call shows that popup
                            // either.
                            case "merge_dragons_item":
                                isRedeemSuccess = true;
                                isItemProduct = true;
                                this.RedeemItem(i_redeemedGifts[i]);
                                break;

                            case "merge_dragons_item_return":
                                isRedeemSuccess = true;
                                isItemProduct = true;
                                this.ReturnRedeemItem(i_redeemedGifts[i]);
                                break;
                        }

                        if (isRedeemSuccess && !isItemProduct) {
                            GGUtils.ShowGemsAwardedPopup(gems, emblems, stones, gempack30Got);
                        }

                    }
                }

            }

            return isRedeemSuccess;
        }

        /// <summary>
        /// The gift is always queued first. In a home area the whole queue, including gifts held
        /// from earlier, is drained into one modal; otherwise it waits for
        /// CRMRedeemPopupQueue.OnEnterCamp.
        /// </summary>
        private void RedeemItem(RedeemGiftData redeemGiftData)
        {
            var queue = Game.Instance.CRMRedeemPopupQueue;
            queue.Add(redeemGiftData);
            if (Game.InAHomeArea)
            {
                PopupManager.Show(new CRMRedeemModalDefintion(queue.Consume()) .SetExternalTapClose(false), PopupAdditionMode.STACK);
            }
        }

        private bool ReturnRedeemItem(RedeemGiftData redeemGiftData)
        {
            //doesnt do anything
            return false;
        }

        /// <summary>
        /// Credits premium currency and saves at once; the analytics event is tagged with the gift
        /// ID rather than a code.
        /// </summary>
        private static bool RedeemGems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == "merge_dragons_gem")
            {

                int amount = Currencies.Credit(CurrencyID.Premium, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject()); /// This Save is mandatory if codes are redeemed one after another

                GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Premium, i_giftData.Amount - amount, i_giftData.ID);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// CanAfford is checked before Charge, so nothing is charged when the balance is short and
        /// the method returns false.
        /// </summary>
        private static bool ReturnGems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == "merge_dragons_gem_return")
            {

                if (!Currencies.CanAfford(CurrencyID.Premium, i_giftData.Amount))
                {
                    return false;
                }

                Currencies.Charge(CurrencyID.Premium, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);

                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Premium, i_giftData.Amount, i_giftData.ID);

                return true;
            }
            else
            {
                return false;

            }
        }

        /// <summary>
        /// Credits emblems and spawns the credited amount in the camp only if it is positive. It
        /// then saves and sends an earn event tagged with the gift ID.
        /// </summary>
        private static bool RedeemEmblems(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == "merge_dragons_coin")
            {

                int givenAmount = Currencies.Credit(CurrencyID.Emblems, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);

                if (givenAmount > 0)
                {
                    Currencies.CreateCurrencyInCamp(CurrencyID.Emblems, givenAmount);
                }

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

                GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Emblems, i_giftData.Amount, i_giftData.ID);

                return true;
            }
            else
            {
                return false; /// Status remains in waiting
            }
        }

        /// <summary>
        /// Uses the same afford-then-charge order as ReturnGems, for emblems. No save is made here,
        /// unlike the redeem helpers.
        /// </summary>
        private static bool ReturnEmblems(RedeemGiftData i_giftData)
        {

            if (i_giftData.Product == "merge_dragons_coin_return")
            {

                if (!Currencies.CanAfford(CurrencyID.Emblems, i_giftData.Amount))
                {
                    return false;
                }

                Currencies.Charge(CurrencyID.Emblems, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);

                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Emblems, i_giftData.Amount, i_giftData.ID);

                return true;

            }
            else
            {
                return false; /// Status remains in waiting
            }
        }


        /// <summary>
        /// Stone version of RedeemEmblems; a credited amount of 0 spawns nothing.
        /// </summary>
        private static bool RedeemStones(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == "merge_dragons_stone")
            {

                int givenAmount = Currencies.Credit(CurrencyID.Stone, i_giftData.Amount, EnumEconEarnType.CRM_CODE_REDEEM);

                if (givenAmount > 0)
                {
                    Currencies.CreateCurrencyInCamp(CurrencyID.Stone, givenAmount);
                }

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

                GGAnalyticsHelper.SendCRMGiftRedeemEconEarnEvent(CurrencyID.Stone, i_giftData.Amount, i_giftData.ID);

                return true;
            }
            else
            {
                return false; /// Status remains in waiting
            }

        }

        /// <summary>
        /// Stone version of ReturnEmblems, with the same afford check before charging.
        /// </summary>
        private static bool ReturnStones(RedeemGiftData i_giftData)
        {

            if (i_giftData.Product == "merge_dragons_stone_return")
            {

                if (!Currencies.CanAfford(CurrencyID.Stone, i_giftData.Amount))
                {
                    return false;
                }

                Currencies.Charge(CurrencyID.Stone, i_giftData.Amount, EnumEconSpendType.CODE_RETURN);

                GGAnalyticsHelper.SendCRMCodeReturnEconSpendEvent(CurrencyID.Stone, i_giftData.Amount, i_giftData.ID);

                return true;

            }
            else
            {
                return false; /// Status remains in waiting
            }
        }

        /// <summary>
        /// Hands the whole grant to DailyPass.CRM_CreditDailyGemPack; the gift's Amount is not
        /// used.
        /// </summary>
        private static bool RedeemGemPack30Day(RedeemGiftData i_giftData)
        {
            if (i_giftData.Product == "merge_dragons_gempack30day")
            {
                DailyPass.CRM_CreditDailyGemPack();

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
