/*
 * Shows a modal that offers to duplicate the item in a glass case for premium currency while that
 * case's dupe timer runs. Show records the glass case, its timer id and the item definition, fills
 * the labels and opens the transition. Update polls the same timer each frame to refresh the
 * countdown and slider, and hides the modal once the timer expires. OnPurchase charges the gems,
 * sends analytics, replaces the case with a new object that carries the item as loot, then stops
 * and removes the timer.
 */
using System;
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// A basic modal dialog offering to duplicate the item shown in a glass
    /// case for premium currency before its timer runs out.  The user can
    /// choose to pay to duplicate the item or just close.
    /// </summary>
    public class Modal_ProgressionDupeOffer : MonoBehaviour
    {
        #region Editor Fields

        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;
        public UILabel itemName;
        public UILabel description;
        public UILabel timer;
        public Component_NGUI_UITransition transitioner;
        public UILabel purchaseButtonLabel;
        public UISlider slider;

        #endregion

        #region Private Fields

        /// <summary>
        /// Timer id for the glass case, set in Show and used by Update, by the purchase record and
        /// by the timer's removal.
        /// </summary>
        private string timerId;

        private MatchObjectDefinition matchObjectDefinition;
        private DrawnObject glassCase;

        #endregion

        public void Hide()
        {
            this.transitioner.Hide();
        }

        public void Show(DrawnObject glassCase, string itemInCase)
        {
            this.glassCase = glassCase;
            this.timerId = Singleton<GGProgressionDupeController>.Instance.GetDupeId(glassCase);

            DrawnObject.CreateIcon_ForNGUI(itemInCase, this.drawnObjectIcon);

            matchObjectDefinition = MatchObjectDefinition.Definitions[itemInCase];

            // The gem cost is turned into text here. OnPurchase makes the same call again, so the
            // price shown matches the charge as long as Game.InAnEventArea has not changed.
            purchaseButtonLabel.text = string.Empty + matchObjectDefinition.GetDupeCostGems(Game.InAnEventArea);
            itemName.text = matchObjectDefinition.Name;

            if (matchObjectDefinition.HasVisibleLevel)
            {
                // The level text is appended before the description is built, so the description
                // also includes it.
                itemName.text += " " + matchObjectDefinition.GetVisibleLevelTextShortParenthetical();
            }

            description.text = string.Format(ScriptLocalization.Script.ProgressionDupe_TimerLabel, itemName.text, "\n\n");

            this.transitioner.Show();
        }

        public void OnPurchase()
        {
            // Once the modal is hidden, further calls return here and charge nothing.
            if (!this.transitioner.IsShowing)
            {
                return;
            }

            // The modal is hidden before the affordability check, so it also closes when the
            // player cannot pay.
            this.Hide();

            int dupeCost = matchObjectDefinition.GetDupeCostGems(Game.InAnEventArea);

            if (Currencies.CanAfford(CurrencyID.Premium, dupeCost) == false)
            {
                Currencies.ShowNotEnoughPremiumCurrency();
            }
            else
            {
                TimerData timer = LorraVex.GetTimerService().GetTimer(timerId);

                Currencies.Charge(CurrencyID.Premium, dupeCost);
                // Sends -1 as the remaining time when no timer is found for the id.
                GGAnalyticsHelper.SendProgressionDupeEvent("purchase", matchObjectDefinition, 0,
                    timer == null ? -1 : timer.RemainingTime, dupeCost);

                GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.DUPLICATE, Game.Instance.CurrentLevel.ID, matchObjectDefinition, -1, dupeCost, null, null);
                ShopSaveManager.PurchasedProgressionDupe(timerId);

                this.glassCase.Deselect();
                // The case is deselected first. Its replacement is the definition that
                // GetPrefabForWidthAndHeight picks for this item, with true passed.
                DrawnObject newDraw = this.glassCase.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[Singleton<GGProgressionDupeController>.Instance.GetPrefabForWidthAndHeight(matchObjectDefinition, true)]);
                newDraw.UpdateZ();

                // The new object holds the original item's prefab name in its loot bundle.
                newDraw.CustomLootBundle.AddLoot(matchObjectDefinition.PrefabName);

                LorraVex.GetTimerService().StopTimer(timerId);
                LorraVex.GetTimerService().RemoveTimer(timerId);
            }
        }

        void Update()
        {
            TimerData timerData = LorraVex.GetTimerService().GetTimer(timerId);

            if (timerData != null)
            {
                if (timerData.Status == EnumTimerStatus.EXPIRED)
                {
                    // Make the offer go away
                    this.Hide();
                }
                else
                {
                    // Update the timer
                    this.timer.text = this.FormatTimeSpanWithUnits(TimeSpan.FromSeconds(timerData.RemainingTime));
                    // The slider fills as time runs out: a returned value of 0.25 sets it to 0.75.
                    this.slider.value = 1f - (float)timerData.GetRemainingTimePercentage();
                }
            }
        }

        /// <summary>
        /// Formats a span with localized unit strings, using days only by folding them into hours.
        /// </summary>
        private string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
            {
                // A negative span shows zero seconds.
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, 0);
            }
            else if (timeSpan.Hours > 0 || timeSpan.Days > 0)
            {
                // For example, 1 day 2 h 5 min 3 s gives 26 hours, 5 minutes and 3 seconds.
                int hours = timeSpan.Hours + timeSpan.Days * 24;
                return string.Format("{0} {1} {2}", string.Format(ScriptLocalization.Script.Time_Hour_Unit, hours), string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes), string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds));
            }
            else if (timeSpan.TotalMinutes > 0)
            {
                // TotalMinutes is fractional, so any positive span under an hour lands here. For
                // example, 45 s gives 0 minutes and 45 seconds.
                return string.Format("{0} {1}", string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes), string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds));
            }
            else
            {
                // Reached only for a span of exactly zero.
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
            }
        }
    }
}
