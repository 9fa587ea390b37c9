/*
 * Drives a timed bundle offer popup. InitFromDefinition takes the BundleData out of the dialog
 * definition, uses the custom layout for baby dragon packs and the generic one otherwise, fills
 * item names and icons, and prices the button either in gems or with a store price. Update polls
 * the timer service every frame to refresh the countdown. OnPurchase sends store-priced bundles to
 * Billing, while gem-priced ones are charged here and handed to AwardGenericBundleContents, which
 * falls back to the public AwardPremiumBundleContents when the pack is not marked as a timed
 * bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using BrataRen.MergeDragons.UI;
using I2.Loc;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_TimedBundle : MonoBehaviour, IModalDialog
    {
        public GameObject GenericOfferContainer = null;
        public GameObject CustomOfferContainer = null;

        #region Generic UI Elements

        [Header("Generic UI")]
        public List<Component_NGUI_DrawnObjectIcon> drawnObjectIcons = null; // Up to 3 items - holds world prefab references. 
        public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon = null; // Controller for gem pack icon in chest info panel
        public List<UILabel> names = null;     // Up to 3 items
        public List<UILabel> extraDescription = null;  // Up to 3 items
        public UILabel timerLabel = null;      // Static label that says "Time Left:"
        public UILabel timer = null;           // Dynamic label displaying remaining time
        public Component_NGUI_UITransition transitioner = null; // Transition component for popup animations
        public UILabel buttonLabel = null;     // Label for the gem count in the Buy button

		#endregion Generic UI Elements

		#region Custom Offer UI Elements

		[Header("Custom Offer UI")]
        public UILabel timerLabelCustom = null;
        public UILabel buttonLabelCustom = null;
        public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon_Custom = null;  // Controller for gem pack icon in chest info panel
        public UILabel Discount = null;

        #endregion Custom Offer UI Elements

        /// <summary>
        /// Stays null until InitFromDefinition finds items; Update skips work and OnPurchase
        /// records an exception while it is null.
        /// </summary>
        private BundleData _bundleData = null;
        /// <summary>
        /// Selects which container is visible and which timer label Update writes into.
        /// </summary>
        private bool _isGenericOffer = false;

		public void Awake()
		{
			// Formats the time-left template with an empty value so both labels show only the
			// heading; Update later rewrites the custom label with the time filled in.
			timerLabel.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, string.Empty);
            timerLabelCustom.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, string.Empty);
		}

		public void Hide()
        {
            transitioner.Hide();
        }

        public void InitFromDefinition (ModalDialogDefinition definition)
        {
            // The as-cast yields null for any other definition type, which then takes the
            // empty-data branch below.
            _bundleData = (definition as ModalTimedBundleDefinition)?.bundleData;

            // Null data, null items or an empty item list clears the bundle and hides the popup,
            // so nothing is priced or purchasable.
            if (_bundleData?.BundleItems == null || _bundleData.BundleItems.Count <= 0)
            {
                Debug.LogWarning("[Modal_TimedBundle] Tried to show popup without bundle data!");
                _bundleData = null;

                Hide();
                return;
            }

            _isGenericOffer = !IsBabyDragonPack(_bundleData);

            GenericOfferContainer.SetActive(_isGenericOffer);
            CustomOfferContainer.SetActive(!_isGenericOffer);

            // The discount label formats this fixed percent string into the localized template.
            string formattedSalePercent = "85%";
            Discount.text = string.Format(ScriptLocalization.Script.Discount_Off, formattedSalePercent);

            // Items are grouped by ID, so a bundle of [A, A, B] fills two slots, "A x2" and "B".
            Dictionary<string, int> itemToQuantity = GetItemsAndQuantityFromBundleData(_bundleData);

            int namesIndex = 0;
            foreach (string id in itemToQuantity.Keys)
            {
                // At most names.Count distinct items are shown; any further ones are skipped.
                // drawnObjectIcons is read with the same index, so it needs at least as many
                // entries as names.
                if (namesIndex >= names.Count)
                {
                    break;
                }

                names[namesIndex].text = MatchObjectDefinition.Definitions[id].Name;
                if (itemToQuantity[id] > 1)
                {
                    names[namesIndex].text += $" x{itemToQuantity[id]}";
                }

                DrawnObject.CreateIcon_ForNGUI(MatchObjectDefinition.Definitions[id].PrefabName, drawnObjectIcons[namesIndex]);

                namesIndex++;
            }

            // Is this a Gem Priced pack from TimedBundleService or Premium Chest? Or is this a SpecialOffer using dollars (stores)
            if (_bundleData.Config.PurchaseType == BundlePurchaseType.GEM)
            {
                // The displayed gem cost uses the same formula OnPurchase charges, so the label
                // and the charge agree for the current config.
                int gemCost = GetPremiumCostForTimedBundle(_bundleData);

                m_drawnCurrencyIcon.gameObject.SetActive(true);
                m_drawnCurrencyIcon_Custom.gameObject.SetActive(true);
                buttonLabel.text = gemCost.ToString();
                buttonLabelCustom.text = gemCost.ToString();
                DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[CurrencyID.Premium], m_drawnCurrencyIcon, false);
            }
            else // Otherwise it's dollars using stores
            {
                // Get the currency ID since it will be a timed bundle defined as a premium currency pack
                PremiumCurrencyPackDefinition bundleCurrencyDefinition = GetCurrencyDefinition(_bundleData);
                // If no pack definition is found, the price is null and both button labels get
                // null text.
                string localizedPrice = bundleCurrencyDefinition?.LocalizedCost;

                m_drawnCurrencyIcon.gameObject.SetActive(false);
                m_drawnCurrencyIcon_Custom.gameObject.SetActive(false);
                buttonLabel.text = localizedPrice;
                buttonLabelCustom.text = localizedPrice;
            }
        }

        public void OnPurchase()
        {
            // When purchases are not allowed, a one-button failure dialog is stacked and nothing
            // else happens.
            if( ! Game.CanMakePurchase() ) {
                PopupManager.Show( ModalGeneric1ButtonDefinition.Presets.Simple1Button( ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body ), PopupAdditionMode.STACK );
                return;
            }

			if (_bundleData == null)
			{
				Globals.RecordException("NullTimedBundleException", "Tried to purchase a null timed bundle!");
				return;
			}
		
            // Store-priced path: the popup hides and Billing receives the pack definition together
            // with this object's name.
            if (_bundleData.Config.PurchaseType != BundlePurchaseType.GEM) // Real world dollars popup for timed bundle offer
            {
                PremiumCurrencyPackDefinition bundleCurrencyDefinition = GetCurrencyDefinition(_bundleData);
                Hide();
                Billing.Instance.TryMakePurchase(bundleCurrencyDefinition, transform.name);
            }
            else // Premium offer 
            {
                // Try to find the bundle in premium currency pack definitions
                if (!PremiumCurrencyPackDefinition.DefinitionMap.TryGetValue(_bundleData.ID, out PremiumCurrencyPackDefinition premiumCurrencyPackDef))
                {
                    // Gem purchases need a pack definition keyed by the bundle ID; without one
                    // nothing is charged.
                    Globals.RecordException("UndefinedTimedBundleException", $"Bundle ID '{_bundleData.ID}' was not found in PremiumCurrencyPackDefinition");
                    return;
                }

                // Find the cost from the bundle service
                int paidGemCost = GetPremiumCostForTimedBundle(_bundleData);

                // If the player can't afford it, a purchase_fail event is sent with the timer's
                // remaining time, or -1 when no timer exists, and the not-enough-currency prompt
                // is shown without charging.
                if (!Currencies.CanAfford(CurrencyID.Premium, paidGemCost))
                {
                    string timerId = premiumCurrencyPackDef.UnityID.ToLower();
                    TimerData bundleTimer = LorraVex.GetTimerService().GetTimer(timerId);

                    GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle",
                                                            "purchase_fail",
                                                            premiumCurrencyPackDef.UnityID,
                                                            bundleTimer?.RemainingTime ?? -1);

                    Currencies.ShowNotEnoughPremiumCurrency(false); // Not premium currency
                    return;
                }

                // The charge happens before the award, and the same cost is passed on for the
                // spend analytics.
                Currencies.Charge(CurrencyID.Premium, paidGemCost);

                // Update the purchese cost, since the player could have accepted two start pack offer. Rare but possible
                AwardGenericBundleContents(_bundleData, premiumCurrencyPackDef, paidGemCost);

                Hide();
            }
        }

        /// <summary>
        /// Looks up the timer by the bundle ID every frame; if there is no timer, the labels keep
        /// their last text.
        /// </summary>
        private void Update()
        {
            if (_bundleData == null)
            {
                return;
            }

            TimerData timer = LorraVex.GetTimerService().GetTimer(_bundleData.ID);
            if (timer != null)
            {
                if(_isGenericOffer)
                {
                    this.timer.text = FormatTimeSpanWithUnits( TimeSpan.FromSeconds(timer.RemainingTime) );
                }
                else
                {
                    timerLabelCustom.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft,
                                                          FormatTimeSpanWithUnits( TimeSpan.FromSeconds(timer.RemainingTime) ) );
                }
            }
        }

        /// <summary>
        /// Builds a localized h/m/s string. A negative span shows 0 seconds. A span of an hour or
        /// more folds days into hours, so 1 day 2h 5m 7s shows as 26h 5m 7s. Any other positive
        /// span takes the minute branch, so 30 seconds shows as 0m 30s. Only an exact zero reaches
        /// the seconds-only branch.
        /// </summary>
        private static string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, 0);
            }

            if (timeSpan.TotalHours >= 1)
            {
                return $"{string.Format(ScriptLocalization.Script.Time_Hour_Unit, timeSpan.Hours + timeSpan.Days * 24)} " +
                       $"{string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes)} " +
                       $"{string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds)}";
            }
            else if (timeSpan.TotalMinutes > 0)
            {
                return $"{string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes)} {string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds)}";
            }
            else
            {
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
            }
        }

        /// <summary>
        /// The starter pack ID is matched exactly, with case, and has its own definition. Every
        /// other bundle is looked up by its lowercased ID, which can return null.
        /// </summary>
        private static PremiumCurrencyPackDefinition GetCurrencyDefinition(BundleData bundleData)
        {
            if (bundleData.ID.Equals("starter_pack_bundle"))
            {
                return PremiumCurrencyPackDefinition.GetStarterPackDefinition();
            }

            return PremiumCurrencyPackDefinition.GetTimedBundleChestDefinition(bundleData.ID.ToLower());
        }

        /// <summary>
        /// Adds 100 gems per step above state 1: a GemCost of 500 with state 3 gives 500 + 100 × 2
        /// = 700, and state 1 gives the base cost.
        /// </summary>
        private static int GetPremiumCostForTimedBundle(BundleData bundleData)
        {
            int cost = MergeDragonsAppConfig.PREMIUM_TIMED_BUNDLE_CHESTS_STATE;
            return bundleData.Config.GemCost + (100 * (cost - 1)); // Increment by 100 gems
        }

        /// <summary>
        /// A missing pack definition counts as not a baby dragon pack, so such bundles use the
        /// generic layout.
        /// </summary>
        private static bool IsBabyDragonPack(BundleData bundleData)
        {
            PremiumCurrencyPackDefinition packDefinition = GetCurrencyDefinition(bundleData);
            return packDefinition != null && (packDefinition.IsBabyDragonPack || packDefinition.IsBabyDragonPack2 || packDefinition.IsBabyDragonPack3);
        }

        /// <summary>
        /// Counts repeated IDs. TryGetValue leaves 0 for a new ID, so [A, B, A] becomes {A: 2, B:
        /// 1}. A null list records an exception and returns an empty map.
        /// </summary>
        private static Dictionary<string, int> GetItemsAndQuantityFromBundleData(BundleData bundleData)
        {
            Dictionary<string, int> itemToQuantity = new Dictionary<string, int>();

            if (bundleData.BundleItems == null)
            {
                Globals.RecordException("InvalidTimedBundleData", $"Timed bundle data has no items: {bundleData.ID}");
                return itemToQuantity;
            }

            for (int i = 0; i < bundleData.BundleItems.Count; i++)
            {
                string id = bundleData.BundleItems[i].BundleItemID;

                itemToQuantity.TryGetValue(id, out int numCurrentlyAssociated);
                itemToQuantity[id] = numCurrentlyAssociated + 1;
            }

            return itemToQuantity;
        }

        private static void AwardGenericBundleContents(BundleData bundleData, PremiumCurrencyPackDefinition def, int cost)
        {
            // Timed bundles record ownership and unlock matching chests already on the map. This
            // branch grants no items itself.
            if (def.IsTimedBundle)
            {
                // "World_Map" stands in as the level ID whenever no level is loaded.
                string levelId = Game.Instance.CurrentLevel == null ? "World_Map" : Game.Instance.CurrentLevel.Data.LevelID;
                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BUY_BUNDLE, levelId, null, -1, cost);

                // Mark the timed bundle as purchased/owned, or else it will reappear
                // And de-reg them from being returned as a timed bundle
                ShopSaveManager.PurchasedTimedBundleChest(def.SaveID);
                // Ownership is written under the lowercased UnityID, the same key used to look up
                // this bundle's timer.
                LorraVex.GetDB().SetInt(def.UnityID.ToLower(), (int)BundleState.OWNED);

                TimerData timer = LorraVex.GetTimerService().GetTimer(def.UnityID.ToLower());

                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle",
                                                        "purchase_success",
                                                        def.UnityID,
                                                        timer?.RemainingTime ?? -1);

                // With no treasure chests registered, ownership is already saved and there is
                // nothing to unlock.
                if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.TreasureChests))
                {
                    return;
                }

                foreach (DrawnObject obj in DrawnObject.CategoryObjects[CategoryID.TreasureChests])
                {
                    // The lowercased prefab name is compared with SaveID exactly as stored, so
                    // SaveID must already be lowercase to match.
                    if (obj != null && obj.Definition.PrefabName.ToLower().Equals(def.SaveID))
                    {
                        obj.TryRemoveLock();
                        obj.DetachProgressBar();
                    }
                }
            }
            else
            {
                // Packs that are not timed bundles still get their items through the premium award
                // path.
                Debug.LogWarning("[Modal_TimedBundle] Purchased a timed bundle with gems, but it is not defined as a timed bundle. Awarding premium contents instead.");
                AwardPremiumBundleContents(bundleData);
            }
        }

        public static void AwardPremiumBundleContents(BundleData bundleData)
        {
            // 1) Parse the items contained in the bundle
            // 2) Show items as discovered
            // 3) Spawn items onto the map
            // 4) Save the fact that this bundle has been purchased

            Dictionary<string, int> itemToQuantity = GetItemsAndQuantityFromBundleData(bundleData);

            // Only items that have a chain become JustDiscoveredAndUnlockable; unknown IDs and
            // chainless items keep their state.
            foreach (KeyValuePair<string,int> idToOwnedQuantity in itemToQuantity)
            {
                for (int i = 0; i < idToOwnedQuantity.Value; i++)
                {
                    if(MatchObjectDefinition.Definitions.TryGetValue(idToOwnedQuantity.Key, out MatchObjectDefinition matchObjectDef))
                    {
                        if (matchObjectDef.HasChain)
                        {
                            matchObjectDef.m_discoveryState = DiscoveryItemStateID.JustDiscoveredAndUnlockable;
                        }
                    }
                }
            }

            // Award contents
            if (Game.InHomeCampArea)
            {
                // In the home camp, every unit of every item goes into one loot bundle carried by
                // a newly created chest. Elsewhere, each unit is queued as a bring-home reward.
                LootBundle lootbundle = new LootBundle();
                foreach (KeyValuePair<string,int> idToOwnedQuantity in itemToQuantity)
                {
                    for(int i = 0; i < idToOwnedQuantity.Value; i++)
                    {
                        lootbundle.AddLoot(idToOwnedQuantity.Key);
                    }          
                }

                DrawnObject chest = DrawnObject.CreateInFreeCell("Chest_Baby_Dragons", PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"));
                chest.CustomLootBundle = lootbundle;

                // Record player's new content
                GGSaveLoad.WaitAndSaveEssentials();

                // Play Audio cue
                if (Singleton<AudioManager>.Exists)
                {
                    Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GachaHit, 1f);
                }

                // Fancy camera pan to the chest and start the shake animation to begin your opening sequence.
                if (CameraManager.Instance != null)
                {
                    // The camera only follows the chest when a CameraManager exists; audio is
                    // guarded the same way.
                    CameraManager.Instance.SetFollowTarget(chest, true);
                }
                
            }
            else
            {
                foreach (KeyValuePair<string,int> idToOwnedQuantity in itemToQuantity)
                {
                    for (int i = 0; i < idToOwnedQuantity.Value; i++)
                    {
                        SaveLoad.AddItemToSavedBringHomeRewards(idToOwnedQuantity.Key);
                    }
                }
            }

            // If no timer exists yet, one is started so the success event can report a remaining
            // time.
            TimerData timer = LorraVex.GetTimerService().GetTimer(bundleData.ID);
            if (timer == null)
            {
                LorraVex.GetBundleService().StartBundleTimer(bundleData.ID, false);
                timer = LorraVex.GetTimerService().GetTimer(bundleData.ID);
            }

            // Marks the purchase with the raw ID, while the DB key uses the lowercased ID.
            ShopSaveManager.PurchasedTimedBundleChest(bundleData.ID);
            LorraVex.GetDB().SetInt(bundleData.ID.ToLower(), (int)BundleState.OWNED);

            GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle",
                                                    "purchase_success",
                                                    bundleData.ID,
                                                    timer?.RemainingTime ?? -1);

            // The timer is stopped only once the bundle service says the bundle can no longer be
            // bought.
            if (!LorraVex.GetBundleService().IsBundlePurchasable(bundleData))
            {
                LorraVex.GetBundleService().StopBundleTimer(bundleData.ID);
            }
        }

        /// <summary>
        /// Passes the billing result code straight to the Billing singleton.
        /// </summary>
        public void PurchasesCallBack( string code ) {
            Billing.Instance.PurchasesCallBack( code );
        }
    }
}
