/*
 * Runs an end-of-event offer where the player pays premium currency to spin the reward slots they
 * have reached, and a random subset of at most three of those rewards is granted on collect.
 * InitFromDefinition works out how many reward tiers were reached, hides the rest and sets the
 * first price. Each OnPurchaseClicked charges, spins and raises the price from the cost table.
 * numSlotsSpinning and prizeCollected gate both buttons, so clicks are ignored while slots spin or
 * after collection. OnCollectClicked, also reached through the close confirmation once a spin was
 * bought, grants the picked rewards and walks a queue of reward popups before hiding.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine.Assertions;
using BrataRen.MergeDragons;
using BrataRen.VelteNor;

public class Component_NGUI_ModalLiveEvent_DoubleItems : Component_NGUI_ModalLiveEvent {
    
    public UILabel EventOverItemDescription;
    public UILabel ButtonDescription;

    /// <summary>
    /// Price of the next spin, refreshed from GetNextPurchaseCost after every purchase.
    /// </summary>
    private int purchaseCost;
    /// <summary>
    /// One flag per reached tier; true marks a reward picked by the latest spin. It is null until
    /// the first spin, and the collect button stays hidden until then.
    /// </summary>
    private bool[] doublingVector;
    /// <summary>
    /// Counts slots whose spin has not yet reported back; each slot's callback decrements it.
    /// </summary>
    private int numSlotsSpinning = 0;
    /// <summary>
    /// Number of tiers fully reached, which is also the number of visible slots and of entries in
    /// doublingVector.
    /// </summary>
    private int levelReached;
    private int spinCount;

    public GameObject CollectButton;
    public Transform LeftButtonPosition;
    public Transform PurchaseButtonTransform;

    public GameObject RespinText;
    public GameObject CTAText;
    
    /// <summary>
    /// Once true, AreSlotsSpinning reports busy from then on, locking both buttons after
    /// collection.
    /// </summary>
    private bool prizeCollected = false;
    private Queue<string> prizes;
    private string eventName;
    private SaveData_Event eventSaveData;
    
    public override void InitFromDefinition(ModalDialogDefinition definition) {
        CollectButton.SetActive(false);
        CTAText.SetActive(true);
        RespinText.SetActive(false);
        spinCount = 0;

        progressFullWidth = progressContainer.width - 26;
        eventSaveData = (definition as EventRewardPopupDefinition)?.EventSave;
        eventName = eventSaveData.m_eventName;
        InitProgressDividers(eventSaveData.m_rewardProgressThresholds, false);
        InitRewards(eventSaveData.m_rewardIds, false, true);

        titleLabel.text = ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer2_Title;
        resourceIcon.gameObject.SetActive(false);

        // Starts at the tier count so that progress at or past the last threshold counts every
        // tier as reached; the loop lowers it to the first threshold not yet met. Example:
        // thresholds 10, 25, 50 and progress 30 give levelReached 2, base 25 (50 - 25) and total 5
        // (30 - 25).
        int levelReached = eventSaveData.m_rewardProgressThresholds.Length;
        int progressPointsBase = 0;
        int progressPointsTotal = 0;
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
        this.levelReached = levelReached;

        purchaseCost = GetNextPurchaseCost();
        ButtonDescription.text = purchaseCost.ToString();

        // Slots from levelReached onward are hidden, so only earned rewards can be spun.
        for (var i = this.levelReached; i < rewardSlots.Length; i++) {
            rewardSlots[i].gameObject.SetActive(false);
        }
        foreach (Component_NGUI_LiveEvent_RewardDisc discSlot in rewardDiscs) {
            discSlot.ShowUncompleted();
        }
        // Shifts the container right by one slot width (sprite plus buffer) per hidden slot; for
        // example 5 slots with 2 reached move it by three widths.
        float sizeToMove = (Component_NGUI_LiveEvent_RewardSlot.spriteSize +
                            Component_NGUI_LiveEvent_RewardSlot.spriteInnerBuffer) *
                           (rewardSlots.Length - levelReached);
        rewardsContainer.transform.localPosition += sizeToMove * Vector3.right;
        eventSaveData.m_hasUserSeenDoubleOffer = true;
    }

    private int GetNextPurchaseCost() {
        // Clamps spinCount to the table's last index, so once spins outnumber entries every
        // further spin costs the last entry.
        int costIndex = Mathf.Min(MDConsts.EVENT_DOUBLE_SPIN_COSTS.Length - 1, spinCount);
        return MDConsts.EVENT_DOUBLE_SPIN_COSTS[costIndex];
    }

    private void SpinWheel() {
        // Set before the spins start; each slot calls SlotFinishedSpinning when done, bringing the
        // count back to zero.
        numSlotsSpinning = levelReached;
        doublingVector = GenerateDoublingVector();
        for (var i = 0; i < levelReached; i++) {
            bool current = doublingVector[i];
            // Slots flagged in doublingVector are spun with quantity 0 and the rest with 1, and
            // each call also gets the slot index.
            int quantity = current ? 0 : 1;
            rewardSlots[i].SpinTheWheel(quantity, SlotFinishedSpinning, i);
        }
    }

    private void SlotFinishedSpinning() {
        numSlotsSpinning--;
    }

    private bool AreSlotsSpinning() {
        return numSlotsSpinning > 0 || prizeCollected;
    }

    private bool[] GenerateDoublingVector() {
        // Shuffles every reached index, keeps the first three and flags those, so at most three
        // rewards are picked; with three or fewer tiers all are flagged, and with zero the array
        // is empty.
        bool[] answer = new bool[levelReached];
        List<int> indicesToDouble = new List<int>() ;
	    for(int i = 0; i < levelReached; i++) {
	    	indicesToDouble.Add(i);
	    }
	    System.Random random = new System.Random() ;
	    random.Shuffle(indicesToDouble);

	    if (indicesToDouble.Count > 3) {
            indicesToDouble = indicesToDouble.GetRange(0,3);
        }

	    for(int i = 0 ; i < levelReached ;i++) {
	    	answer[i] = indicesToDouble.Contains(i);
	    }

	    return answer;
    }

    public void OnPurchaseClicked() {
        if (AreSlotsSpinning()) {
            return;
        }
        
        // Affordability is checked before any analytics or charging, so a failed check sends no
        // spend events.
        if (!Currencies.CanAfford(CurrencyID.Premium, purchaseCost)) {
            Currencies.ShowNotEnoughPremiumCurrency();
            return;
        }

        // spinCount still holds the count before this purchase, so the first purchase logs a spin
        // and later ones a respin. A respin reports the indices from the previous spin because
        // SpinWheel has not run yet.
        if (spinCount == 0) {
            GGAnalyticsHelper.SendEventOverDoubleEvent("spin", null, levelReached, spinCount,
                purchaseCost.ToString());
            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.SPIN, eventName, null, -1, 
                purchaseCost);
        } else {
            GGAnalyticsHelper.SendEventOverDoubleEvent("respin", GetCurrentObjectIndices(), levelReached, spinCount,
                purchaseCost.ToString());
            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.RESPIN, eventName, null, -1, 
                purchaseCost);
        }
        Currencies.Charge(CurrencyID.Premium, purchaseCost);
        SpinWheel();
        // Incremented after spinning and before CheckToShowCollectButton, which reacts only when
        // the count is exactly 1.
        spinCount++;
        CheckToShowCollectButton();
        purchaseCost = GetNextPurchaseCost();
        ButtonDescription.text = purchaseCost.ToString();
    }

    private void CheckToShowCollectButton() {
        // Changes the layout only on the first purchase: reveals Collect, moves the purchase
        // button to the left position and swaps the call-to-action text for the respin text.
        if (spinCount == 1) {
            CollectButton.SetActive(true);
            PurchaseButtonTransform.position = LeftButtonPosition.position;
            CTAText.SetActive(false);
            RespinText.SetActive(true);
        }
    }

    public void OnCollectClicked() {
        if (AreSlotsSpinning()) {
            return;
        }
        // Capacity 3 matches the most flags GenerateDoublingVector can set.
        prizes = new Queue<string>(3);
        for (int i = 0; i < doublingVector.Length; i++) {
            bool current = doublingVector[i];
            if (current) {
                // At home the item is placed straight into a free board cell; elsewhere it is
                // added to the saved bring-home rewards.
                if (Game.InAHomeArea) {
                    MatchObjectDefinition definition = MatchObjectDefinition.Definitions[_rewardIds[i]];
                    DrawnObject.CreateInFreeCell(_rewardIds[i], PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"),
                        true, true, false);
                }
                else
                {
                    SaveLoad.AddItemToSavedBringHomeRewards(_rewardIds[i]);
                }
                prizes.Enqueue(_rewardIds[i]);
            }
        }

        // Starts the popup chain: each reward popup's button calls ShowNextRewardOrHidePopup again
        // until the queue is empty, then HidePopup runs. prizeCollected is set afterwards and
        // locks the buttons either way.
        ShowNextRewardOrHidePopup();
        prizeCollected = true;
        GGAnalyticsHelper.SendEventOverDoubleEvent("collect", GetCurrentObjectIndices(), levelReached, spinCount,
            purchaseCost.ToString());
    }

    /// <summary>
    /// Lists the flagged indices in ascending order for analytics.
    /// </summary>
    private int[] GetCurrentObjectIndices() {
        List<int> indices = new List<int>() ;
        for (int i = 0; i < doublingVector.Length; i++) {
            bool current = doublingVector[i];
            if (current) {
                indices.Add(i);
            }
        }
        return indices.ToArray();
    }

    public void OnCloseClicked() {
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(string.Empty,
            ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer2_Confirm_Exit, 
            ScriptLocalization.Script.Button_Okay, 
            ScriptLocalization.Script.Button_Cancel,
            OnPopupCloseConfirm));
    }
    
    
    /// <summary>
    /// A confirmed close after at least one spin collects what the last spin picked instead of
    /// dropping it; with no spins it hides and logs a rejection.
    /// </summary>
    private void OnPopupCloseConfirm() {
        if (spinCount > 0) {
            OnCollectClicked();
        } else {
            HidePopup();
            GGAnalyticsHelper.SendEventOverDoubleEvent("reject", null, levelReached, spinCount, purchaseCost.ToString());
        }
    }

    private void HidePopup() {
        // Saves player data before removing the modal from the queue and hiding it.
        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        PopupManager.RemoveFromQueue(GameState_ModalDialog.ModalDialog_LiveEvent_DoubleItems);
        transitioner.Hide();
    }

    private void ShowNextRewardOrHidePopup() {
        if (prizes.Count == 0) {
            HidePopup();
        } else {
            AwardExtraReward(prizes.Dequeue());
        }
    }

    /// <summary>
    /// Shows a one-button popup naming the reward with quantity 1; its callback continues with the
    /// next queued reward.
    /// </summary>
    private void AwardExtraReward(string extraRewardId) {
        MatchObjectDefinition extraRewardDef = MatchObjectDefinition.Definitions[extraRewardId];
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            ScriptLocalization.Script.Event_Reward_Title,
            string.Format(ScriptLocalization.Script.Event_Reward_Description, 1, extraRewardDef.Name),
            ScriptLocalization.Script.Button_Okay,
            true,
            extraRewardDef,
            true,
            ShowNextRewardOrHidePopup));
    }
}
