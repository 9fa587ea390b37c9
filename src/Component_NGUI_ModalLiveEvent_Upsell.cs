/*
 * Runs the end-of-event upsell modal. InitFromDefinition reads the event save data, finds the
 * reward tier the player's progress falls in, and draws the progress bar. It then offers that
 * tier's reward for premium currency scaled to the points still missing. InitFromDefinition must
 * run before the click handlers because it sets the reward id, the cost and the save data they
 * use. A purchase charges the player, pushes progress past the tier threshold and delivers the
 * item. Closing the modal, either directly or after the reward dialog, goes through HidePopup,
 * which logs analytics and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine.Assertions;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalLiveEvent_Upsell : Component_NGUI_ModalLiveEvent {
    
    public UISprite ProgressFillPreviewImage;
    public UILabel EventOverItemDescription;
    public UILabel ButtonDescription;

    private string rewardId;
    private int purchaseCost;
    /// <summary>
    /// Set once a purchase succeeds, so that later clicks cannot charge the player a second time.
    /// </summary>
    private bool hasItemBeenAwarded;
    /// <summary>
    /// Points still needed to reach the current tier's threshold. Purchasing adds this value plus
    /// one to the event progress.
    /// </summary>
    private int pointsToNextItem;
    private SaveData_Event eventSaveData;
    private int fractionalProgressInTier;
    private string eventName;
    
    public override void InitFromDefinition(ModalDialogDefinition definition) {
        eventSaveData = (definition as EventRewardPopupDefinition)?.EventSave;
        eventName = eventSaveData.m_eventName;
        progressFullWidth = progressContainer.width - 26;
        InitProgressDividers(eventSaveData.m_rewardProgressThresholds, true);
        InitRewards(eventSaveData.m_rewardIds, false, false);
        
        titleLabel.text = string.Format(ScriptLocalization.Script.Thanksgiving_End_of_Event_Title,
            eventName);
        resourceIcon.gameObject.SetActive(false);
        
        
        int levelReached = -1;
        int progressPointsBase = 0;
        int progressPointsTotal = 0;
        // Finds the first threshold the progress has not reached. For example, with thresholds
        // {10,25,50} and progress 18, index 1 matches, giving base 25-10=15 and total 18-10=8.
        for (var i = 0; i < eventSaveData.m_rewardProgressThresholds.Length; i++) {
            if (eventSaveData.m_eventProgress < eventSaveData.m_rewardProgressThresholds[i]) {
                levelReached = i;
                int lastThreshold = i == 0 ? 0 : eventSaveData.m_rewardProgressThresholds[i - 1];
                progressPointsBase = eventSaveData.m_rewardProgressThresholds[i] - lastThreshold;
                progressPointsTotal = eventSaveData.m_eventProgress - lastThreshold;
                break;
            }
        }

       SetProgress(levelReached, progressPointsTotal, progressPointsBase);
        // In the example, the player is 15-8=7 points short of the next item.
        pointsToNextItem = progressPointsBase - progressPointsTotal;
        fractionalProgressInTier = progressPointsTotal/progressPointsBase;
        // The preview fill spans every tier through the one being offered. Its centre is offset by
        // half its width, so its left edge sits at the bar's left edge.
        ProgressFillPreviewImage.width = Mathf.FloorToInt(dividerDistance * (levelReached+1));
        ProgressFillPreviewImage.transform.localPosition = new Vector2(-progressFullWidth / 2f + ProgressFillPreviewImage.width / 2f, 0f);


        rewardId = eventSaveData.m_rewardIds[levelReached];
        MatchObjectDefinition rewardDefinition = MatchObjectDefinition.Definitions[rewardId];
        EventOverItemDescription.text = string.Format(ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer1, 
            rewardDefinition.Name);
        // The price is 15% of the missing points, rounded up. In the example, 7*0.15=1.05, which
        // gives a cost of 2.
        purchaseCost = Mathf.CeilToInt((progressPointsBase - progressPointsTotal) * 0.15f);
        ButtonDescription.text = purchaseCost.ToString();

        hasItemBeenAwarded = false;
        // The seen flag is set on every init, whether or not the player buys.
        eventSaveData.m_hasUserSeenEventUpSellPopup = true;
    }

    public void OnPurchaseClicked() {
        if (hasItemBeenAwarded) {
            return;
        }

        // If the player cannot afford it, they get the not-enough-currency prompt, and nothing is
        // charged or awarded.
        if (!Currencies.CanAfford(CurrencyID.Premium, purchaseCost)) {
            Currencies.ShowNotEnoughPremiumCurrency();
            return;
        }

        Currencies.Charge(CurrencyID.Premium, purchaseCost);
        AwardExtraReward();
        hasItemBeenAwarded = true;
    }

    public void OnCloseClicked() {
        // Asks the player to confirm leaving; HidePopup is passed as the callback of the
        // confirmation dialog.
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(string.Empty,
            ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer2_Confirm_Exit, 
            ScriptLocalization.Script.Button_Okay, 
            ScriptLocalization.Script.Button_Cancel,
            HidePopup));
    }

    private void HidePopup() {
        PopupManager.RemoveFromQueue(GameState_ModalDialog.ModalDialog_LiveEvent_Upsell);
        MatchObjectDefinition definition = MatchObjectDefinition.Definitions[rewardId];
        GGAnalyticsHelper.SendEventOverPopupEvent(hasItemBeenAwarded.ToString(), definition, 0L,
            fractionalProgressInTier.ToString(), purchaseCost.ToString());
        transitioner.Hide();
        // When the reward was bought away from the home area, loading home is requested so the
        // item can be collected.
        if (hasItemBeenAwarded && !Game.InAHomeArea) {
            if (Game.InAHomeArea)
                GGSaveLoad.SaveEssentials();
            else
                Game.Instance.Request_LoadHome();
        }

        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
    }

    private void AwardExtraReward() {
        MatchObjectDefinition extraRewardDef = MatchObjectDefinition.Definitions[rewardId];
        // Adding one more than the shortfall takes progress past the threshold. For example,
        // 18+7+1=26 exceeds 25.
        eventSaveData.m_eventProgress += pointsToNextItem + 1;
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            ScriptLocalization.Script.Event_Reward_Title,
            string.Format(ScriptLocalization.Script.Event_Reward_Description, 1, extraRewardDef.Name),
            ScriptLocalization.Script.Button_Okay,
            true,
            extraRewardDef,
            true,
            HidePopup));
        // The guid stays at -1 when the item is queued to be brought home, because no drawn object
        // is created in that case.
        long guid = -1;
        if (!Game.InAHomeArea) {
            SaveLoad.AddItemToSavedBringHomeRewards(rewardId);
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        } else {
            // In the home area, the item is built as a drawn object and dropped into the level
            // inside a loot orb.
            SaveData_DrawnObject drawnObject = DrawnObject.Create_SaveData(extraRewardDef);
            guid = (long)drawnObject.m_guid;
            List<SaveData_DrawnObject> rewardsList = new List<SaveData_DrawnObject>();
            rewardsList.Add(drawnObject);
            DrawnObject eventRewardOrb = Level.CreateLevelLootOrb(rewardsList);
            Level.DropLevelLootOrb(eventRewardOrb);
        }

        GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.EVENT_FINAL_ITEM, eventName, 
            extraRewardDef, guid, purchaseCost);
    }
}
