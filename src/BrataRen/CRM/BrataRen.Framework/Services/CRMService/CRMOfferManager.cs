using BrataRen.MergeDragons;

/// <summary>
/// The game's side of CRM offers: whether an offer suits the game and may pop up now, what buying one gives, and the login count the CRM targets.
/// </summary>
public class CRMOfferManager
{
    private const string k_loginCounterKey = "crm_login_counter";

    private static CRMOfferManager s_instance;
    public static CRMOfferManager Instance
    {
        get { return s_instance ?? (s_instance = new CRMOfferManager()); }
    }

    public int LoginCounter
    {
        get { return LorraVex.GetDB().GetInt(k_loginCounterKey, 0); }
    }

    public void UpdateLoginCounter()
    {
        LorraVex.GetDB().SetInt(k_loginCounterKey, LoginCounter + 1);
    }

    // An offer is valid when the game can deliver it: gem offers need known items, money offers a pack in the store catalog.
    public bool IsValidOffer(MDCRMOffer offer)
    {
        if (offer == null || string.IsNullOrEmpty(offer.Id)) return false;
        foreach (OfferItem item in offer.OfferedItems)
        {
            if (item.Type != OfferItemType.GEM && !MatchObjectDefinition.Definitions.ContainsKey(item.ItemId)) return false;
        }
        return offer.IsGemPurchase || (!string.IsNullOrEmpty(offer.BundleId) && PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(offer.BundleId));
    }

    // One offer popup at a time.
    public bool CanShowPopup(string offerType)
    {
        return !string.IsNullOrEmpty(offerType) && !Modal_CRMOffer.IsShowingOffer();
    }

    // Give what the offer holds: gems to the wallet, items onto the land (or to the bring-home rewards outside a home area).
    public void OnPurchaseCRMOffer(MDCRMOffer offer)
    {
        foreach (OfferItem item in offer.OfferedItems)
        {
            if (item.Type == OfferItemType.GEM)
            {
                Currencies.Credit(CurrencyID.Premium, item.Amount, EnumEconEarnType.CRM_OFFER, null, null, null, offer);
                continue;
            }

            MatchObjectDefinition def = MatchObjectDefinition.Definitions[item.ItemId];
            for (int i = 0; i < item.Amount; i++)
            {
                SaveData_DrawnObject saveData = DrawnObject.Create_SaveData(def);
                saveData.m_onTapCostPaid = true;
                if (!Game.InAHomeArea)
                {
                    SaveLoad.AddItemToSavedBringHomeRewards(saveData);
                }
                else
                {
                    DrawnObject entity = DrawnObject.LoadFromSave_Entity(saveData, false);
                    entity.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
                    Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(entity, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true);
                }
            }
        }
        GGAnalyticsHelper.SendCRMOfferEvent("purchase", offer, null);
    }
}
