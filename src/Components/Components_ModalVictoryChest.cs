/*
 * Drives two victory chest modals: a confirmation dialog for one chest and a room that lists every
 * chest slot. The confirmation item reads its chest from VictoryChestManager.chestsInventory by
 * index. It shows one of three layouts (locked, unlocking or ready) and, while open, moves the
 * unlocking layout to ready once the timer ends. Its button either spends premium gems to finish
 * the chest at once or collects a ready chest. Either path ends in CollectChest, which hands the
 * reward out and closes the dialog. The room subscribes to VictoryChestManager.UpdatedChests while
 * enabled and refreshes every slot and its loot info button.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// Modal for a single victory chest. It keeps only the chest index and reads the chest from the
    /// manager inventory again in every method, so it always shows the current state.
    /// </summary>
    public class Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem : MonoBehaviour, IModalDialog
    {
        public UILabel labelName;
        public UILabel labelReadyIn;
        public UILabel labelProgress;
        public UILabel labelOpenNow;
        public UILabel labelGemCost;
        public UILabel labelOtherUnlockInProgress;

        public UISprite gem;
        public UIButton buttonBuy;
        public UIButton buttonCollect;

        public UISprite progressBarBGDark;
        public UISprite progressBarBGLight;
        public UISprite progressBarUnlocking;
        public UISprite progressBarReady;
        public Component_NGUI_DrawnObjectIcon drawnObjectIcon;

        private Component_NGUI_UITransition _transitioner;
        public UISlider slider;

        private int _chestIndex;
        /// <summary>
        /// The pattern match rejects both null and definitions of any other type, and leaves the
        /// dialog unset in either case.
        /// </summary>
        public void InitFromDefinition(ModalDialogDefinition def)
        {
            if (!(def is PurchaseConfirmationDefinition confirmationDefinition))
                return;
            _chestIndex = confirmationDefinition.ChestId;
            SetChest();

            buttonCollect.GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Script.Chest_Room_Collect;
        }

        /// <summary>
        /// Locked layout: dark bar background only, gem price and "open now" shown, and the "other
        /// unlock in progress" label shown in place of the ready-in label.
        /// </summary>
        private void SetLockedState()
        {
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(true);
            labelProgress.gameObject.SetActive(true);

            progressBarBGDark.gameObject.SetActive(true);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(false);

            labelReadyIn.gameObject.SetActive(false);
            labelOtherUnlockInProgress.gameObject.SetActive(true);
            buttonBuy.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }
        /// <summary>
        /// Unlocking layout: light background plus unlocking bar, with the ready-in label and the
        /// gem buy button both shown.
        /// </summary>
        private void SetUnlockingState()
        {
            gem.gameObject.SetActive(true);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(true);
            labelProgress.gameObject.SetActive(true);

            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(true);
            progressBarUnlocking.gameObject.SetActive(true);
            progressBarReady.gameObject.SetActive(false);

            labelReadyIn.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            drawnObjectIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ready layout: the gem price and buy button are hidden, and the collect button replaces
        /// them. Both labels get the same localized text here because SetChest sets no text for
        /// this state.
        /// </summary>
        private void SetReadyState()
        {
            gem.gameObject.SetActive(false);
            labelName.gameObject.SetActive(true);
            labelOpenNow.gameObject.SetActive(false);
            labelProgress.gameObject.SetActive(true);

            progressBarBGDark.gameObject.SetActive(false);
            progressBarBGLight.gameObject.SetActive(false);
            progressBarUnlocking.gameObject.SetActive(false);
            progressBarReady.gameObject.SetActive(true);


            labelReadyIn.gameObject.SetActive(true);
            labelOtherUnlockInProgress.gameObject.SetActive(false);
            buttonBuy.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(true);
            drawnObjectIcon.gameObject.SetActive(true);

            labelReadyIn.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5;
            labelProgress.text = I2.Loc.ScriptLocalization.Script.Victory_Chest_Misc_5;
        }

        /// <summary>
        /// Shows the current state of the chest. A missing chest is logged together with the
        /// serialized inventory and the dialog closes one frame later.
        /// </summary>
        public void SetChest()
        {
            VictoryChestVO victoryChest = VictoryChestManager.chestsInventory[_chestIndex];

            if (victoryChest == null)
            {
                Globals.RecordException($"Attempt to purchase unexisting victory chest.", $"Chest index: {_chestIndex}. " +
                    $"Current inventory: {JsonConvert.SerializeObject(VictoryChestManager.chestsInventory)}");
                // Hides through a coroutine, so the close happens on the next frame rather than
                // during this call.
                StartCoroutine(HideOnNextFrame());
                return;
            }
            VictoryChestState state = victoryChest.GetState();
            switch (state)
            {
                case VictoryChestState.Locked:
                    SetLockedState();
                    // A locked chest shows its full unlock time from its definition. An unlocking
                    // chest shows the time still remaining.
                    labelProgress.text = VictoryChestManager.FormatTimeSpanWithUnits(victoryChest.TimeToUnlockFromDefinition());
                    labelGemCost.text = $"{MatchObjectDefinition.Definitions[victoryChest.m_chestPrefabName].OnTapGemCost}";
                    break;
                case VictoryChestState.Unlocking:
                    SetUnlockingState();
                    labelProgress.text = victoryChest.GetFormattedTimeRemaining();
                    labelGemCost.text = $"{MatchObjectDefinition.Definitions[victoryChest.m_chestPrefabName].OnTapGemCost}";
                    break;
                case VictoryChestState.Ready:
                    SetReadyState();
                    break;
            }
            // The name and the punched icon are set after the switch, so they apply to every
            // state.
            MatchObjectDefinition chestDef = MatchObjectDefinition.Definitions[victoryChest.m_chestPrefabName];
            DrawnObject chestIcon = DrawnObject.CreateIcon_ForNGUI(victoryChest.m_chestPrefabName, drawnObjectIcon, false, true);
            Tween.PunchScale(chestIcon, "Punch Chest", 1.5f, .25f);
            labelName.text = chestDef.Name;
        }

        private IEnumerator HideOnNextFrame()
        {
            yield return null;
            Hide();
        }

        /// <summary>
        /// Locked and unlocking chests both go to the gem purchase. A ready chest is collected with
        /// no charge, and the state is logged before and after.
        /// </summary>
        public void ButtonPressed()
        {
            VictoryChestVO victoryChest = VictoryChestManager.chestsInventory[_chestIndex];
            Debug.Log($"[BRATAREN] Victory Chest Purchase Confirmation Button Pressed - State {victoryChest.GetState()}");
            switch (victoryChest.GetState())
            {
                case VictoryChestState.Locked:
                    ConfirmPurchase();
                    break;
                case VictoryChestState.Unlocking:
                    ConfirmPurchase();
                    break;
                case VictoryChestState.Ready:
                    // The manager is called with false first. CollectChest then hands out the
                    // reward and calls the manager again with true.
                    VictoryChestManager.CollectChest(_chestIndex, false);
                    CollectChest();
                    Hide();
                    break;
            }
            Debug.Log($"[BRATAREN] Victory Chest Purchase Confirmation Button Pressed - State After {victoryChest.GetState()}");
        }

        /// <summary>
        /// Builds save data for the chest's definition and delivers it. Away from a home area it is
        /// stored as a bring-home reward; in a home area it is spawned at the screen centre and
        /// dropped onto a free cell or into an orb. Afterwards the chest is cleared in the manager
        /// and the chest room is taken off the popup queue.
        /// </summary>
        public void CollectChest()
        {
            VictoryChestVO victoryChest = VictoryChestManager.chestsInventory[_chestIndex];
            MatchObjectDefinition chestDef = MatchObjectDefinition.Definitions[victoryChest.m_chestPrefabName];

            SaveData_DrawnObject saveData = DrawnObject.Create_SaveData(chestDef);
            // The created item is flagged as having its on-tap cost paid, since the gems or the
            // wait were already spent here.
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

            VictoryChestManager.CollectChest(_chestIndex, true);
            Hide();
            PopupManager.RemoveFromQueue("ModalDialog_VictoryChestRoom");
            Component_NGUI_LevelLootWorldButton.ShowIfHidden();
        }

        /// <summary>
        /// The dialog hides before the affordability check, so when gems run short it is already
        /// closed behind the not-enough-currency prompt.
        /// </summary>
        private void ConfirmPurchase()
        {
            VictoryChestVO victoryChest = VictoryChestManager.chestsInventory[_chestIndex];
            Hide();
            int gemCost = MatchObjectDefinition.Definitions[victoryChest.m_chestPrefabName].OnTapGemCost;
            if (!Currencies.CanAfford(CurrencyID.Premium, gemCost))
            {
                Currencies.ShowNotEnoughPremiumCurrency();
                return;
            }
            Currencies.Charge(CurrencyID.Premium, gemCost);
            // Outside a level the analytics event uses "World_Map" as its level name.
            string levelName = Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.Data.LevelID : "World_Map";
            GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.SPEEDUP
                , levelName
                , MatchObjectDefinition.Definitions[victoryChest.m_chestPrefabName], -1, gemCost);

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_VictoryChest_UnlockNow, 1f);
            CollectChest();
        }

        public void Hide()
        {
            if (_transitioner == null)
            {
                _transitioner = GetComponent<Component_NGUI_UITransition>();
            }
            _transitioner.Hide();
        }

        /// <summary>
        /// Runs every frame, but only for a chest that is unlocking. It refreshes the countdown
        /// text, and once the chest reports ready it switches to the ready layout.
        /// </summary>
        private void Update()
        {
            VictoryChestVO victoryChest = VictoryChestManager.chestsInventory[_chestIndex];
            if (victoryChest.IsUnlocking())
            {
                if (!victoryChest.IsReady())
                {
                    labelProgress.text = victoryChest.GetFormattedTimeRemaining();
                    // The slider gets the remaining-time percentage plus 0.01. A value of 0.5, for
                    // example, is shown as 0.51.
                    slider.value = slider.value = 0.01f + (float)victoryChest.GetRemainingTimePercentage();
                }
                else
                {
                    SetReadyState();
                }
            }
        }
    }

    /// <summary>
    /// Chest room screen. Each slot widget and its loot info button is matched to the chest with
    /// the same index.
    /// </summary>
    public class Component_NGUI_ModalVictoryChestRoom : MonoBehaviour
    {
        public List<Component_NGUI_VictoryChestRoom_ChestItem> chestItems;
        public List<Component_NGUI_LootInfoButton> lootInfoButtons;
        private Component_NGUI_UITransition _transitioner;

        /// <summary>
        /// Subscribes before the first refresh, so no manager update is lost. OnDisable removes the
        /// handler, so re-enabling never adds it twice.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[BRATAREN] Setting chests in chest room");
            VictoryChestManager.UpdatedChests += RefreshChests;
            RefreshChests();
        }

        private void OnDisable()
        {
            VictoryChestManager.UpdatedChests -= RefreshChests;
        }

        /// <summary>
        /// Loops over VictoryChestManager.chestCount, so both chestItems and lootInfoButtons need
        /// at least that many entries. A loot info button is shown only for a non-empty chest while
        /// the app config enables loot box info.
        /// </summary>
        public void RefreshChests()
        {
            for (int i = 0; i < VictoryChestManager.chestCount; i++)
            {
                Component_NGUI_VictoryChestRoom_ChestItem item = chestItems[i];
                item.chestIndex = i;
                item.SetChest();
                VictoryChestVO victoryChest = VictoryChestManager.chestsInventory[i];
                if (!victoryChest.IsNotEmpty() || !MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED)
                {
                    lootInfoButtons[i].gameObject.SetActive(false);
                }
                else
                {
                    lootInfoButtons[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Looks up the transition component on first use and keeps it for later calls.
        /// </summary>
        public void Hide()
        {
            if (_transitioner == null)
            {
                _transitioner = GetComponent<Component_NGUI_UITransition>();
            }
            _transitioner.Hide();
        }
    }
}
