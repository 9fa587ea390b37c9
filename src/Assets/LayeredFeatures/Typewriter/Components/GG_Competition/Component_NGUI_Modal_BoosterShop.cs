/*
 * Popup for buying shovel, bomb or swapper boosters with premium currency. Show records the chosen
 * booster type, switches on only that type's header, description and buy buttons, writes its
 * single and bundle prices, and opens the transition. The two purchase handlers read that stored
 * type to pick a price and a booster currency. Both then go through PurchaseAndCreditBooster,
 * which charges, logs, plays a sound, credits the booster and hides the popup. Show must run
 * before either purchase handler so the type is set.
 */
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
    public class Component_NGUI_Modal_BoosterShop : MonoBehaviour
    {
        public GameObject headerShovel;
        public GameObject headerBomb;
        public GameObject headerSwapper;
        public UILabel labelCostOfOne;
        public UILabel labelCostOfBundle;
        public GameObject descriptionShovel;
        public GameObject descriptionBomb;
        public GameObject descriptionSwapper;
        public GameObject shovelOne;
        public GameObject shovelBundle;
        public GameObject bombOne;
        public GameObject bombBundle;
        public GameObject swapperOne;
        public GameObject swapperBundle;
        public Component_NGUI_UITransition m_transitioner;
        /// <summary>
        /// Set by Show and read by both purchase handlers. A purchase made before any Show sees the
        /// enum's default value.
        /// </summary>
        GGBoosterType GGBoosterType;

        public void Show(GGBoosterType GGBoosterType)
        {
            this.GGBoosterType = GGBoosterType;

            // Each group is active exactly when the type matches. An unmatched type leaves every
            // group hidden.
            shovelOne.SetActive(GGBoosterType == GGBoosterType.ShovelSelected);
            shovelBundle.SetActive(GGBoosterType == GGBoosterType.ShovelSelected);
            descriptionShovel.SetActive(GGBoosterType == GGBoosterType.ShovelSelected);

            bombOne.SetActive(GGBoosterType == GGBoosterType.BombSelected);
            bombBundle.SetActive(GGBoosterType == GGBoosterType.BombSelected);
            descriptionBomb.SetActive(GGBoosterType == GGBoosterType.BombSelected);

            swapperOne.SetActive(GGBoosterType == GGBoosterType.SwapperSelected);
            swapperBundle.SetActive(GGBoosterType == GGBoosterType.SwapperSelected);
            descriptionSwapper.SetActive(GGBoosterType == GGBoosterType.SwapperSelected);

            headerShovel.SetActive(GGBoosterType == GGBoosterType.ShovelSelected);
            headerBomb.SetActive(GGBoosterType == GGBoosterType.BombSelected);
            headerSwapper.SetActive(GGBoosterType == GGBoosterType.SwapperSelected);

            // If the type matches none of the three branches, the labels keep whatever text they
            // had before.
            if (GGBoosterType == GGBoosterType.ShovelSelected)
            {
                labelCostOfOne.text = "" + Currencies.k_PremiumCostShovel;
                labelCostOfBundle.text = "" + Currencies.k_PremiumCostBundleShovel;
            }
            else if (GGBoosterType == GGBoosterType.BombSelected)
            {
                labelCostOfOne.text = "" + Currencies.k_PremiumCostBomb;
                labelCostOfBundle.text = "" + Currencies.k_PremiumCostBundleBomb;
            }
            else if (GGBoosterType == GGBoosterType.SwapperSelected)
            {
                labelCostOfOne.text = "" + Currencies.k_PremiumCostSwapper;
                labelCostOfBundle.text = "" + Currencies.k_PremiumCostBundleSwapper;
            }

            // Opening happens after all children are configured, so the popup appears already
            // showing the right booster.
            m_transitioner.Show();
        }

        public void ClosePopup()
        {
            m_transitioner.Hide();
        }

        public void OnPurchaseSingleClicked()
        {
            // Fallback values (5 premium, shovel) are used only when the stored type matches no
            // case.
            var premiumCost = 5;
            var boosterCurrencyID = CurrencyID.Booster_Shovel;

            switch (GGBoosterType)
            {
                case GGBoosterType.ShovelSelected:
                    {
                        premiumCost = Currencies.k_PremiumCostShovel;
                        boosterCurrencyID = CurrencyID.Booster_Shovel;
                        break;
                    }
                case GGBoosterType.BombSelected:
                    {
                        premiumCost = Currencies.k_PremiumCostBomb;
                        boosterCurrencyID = CurrencyID.Booster_Bomb;
                        break;
                    }
                case GGBoosterType.SwapperSelected:
                    {
                        premiumCost = Currencies.k_PremiumCostSwapper;
                        boosterCurrencyID = CurrencyID.Booster_Swapper;
                        break;
                    }
            }   
            PurchaseAndCreditBooster(1, premiumCost, boosterCurrencyID);
        }

        /// <summary>
        /// Same selection as the single purchase, but with the bundle prices and a fixed quantity
        /// of 5 instead of 1.
        /// </summary>
        public void OnPurchaseBundleClicked()
        {
            var premiumCost = 5;
            var boosterCurrencyID = CurrencyID.Booster_Shovel;

            switch (GGBoosterType)
            {
                case GGBoosterType.ShovelSelected:
                    {
                        premiumCost = Currencies.k_PremiumCostBundleShovel;
                        boosterCurrencyID = CurrencyID.Booster_Shovel;
                        break;
                    }
                case GGBoosterType.BombSelected:
                    {
                        premiumCost = Currencies.k_PremiumCostBundleBomb;
                        boosterCurrencyID = CurrencyID.Booster_Bomb;
                        break;
                    }
                case GGBoosterType.SwapperSelected:
                    {
                        premiumCost = Currencies.k_PremiumCostBundleSwapper;
                        boosterCurrencyID = CurrencyID.Booster_Swapper;
                        break;
                    }
            }
            PurchaseAndCreditBooster(5, premiumCost, boosterCurrencyID);
        }

        /// <summary>
        /// Shared purchase path. Quantity is how many boosters to credit and cost is the premium
        /// price.
        /// </summary>
        void PurchaseAndCreditBooster(int quantity, int cost, CurrencyID currencyId)
        {
            // When the player can't pay, the not-enough-premium flow is shown and the popup closes
            // without charging or crediting.
            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                Currencies.ShowNotEnoughPremiumCurrency();
                ClosePopup();
                return;
            }
            // The charge comes before the credit, so boosters are added only after payment has
            // been taken.
            Currencies.Charge(CurrencyID.Premium, cost);
            // The analytics source is "World_Map" when no level is loaded; otherwise it is the
            // current level's ID.
            var src = (Game.Instance.CurrentLevel == null) ? "World_Map" : Game.Instance.CurrentLevel.Data.LevelID;
            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.BOOSTER_PURCHASE, src, null, -1L, cost, null, null);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyBoost);
            Currencies.Credit(currencyId, quantity);
            m_transitioner.Hide();
        }
    }
}
