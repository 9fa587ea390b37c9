/*
 * Shows the egg bank popup and handles buying its contents with premium currency. Show lazily
 * builds the mystery-egg icon, its particle effect and the animated Kala icon, then redraws from
 * GGEggBankManager through OnEggBankUpdated. OnEggBankUpdated also runs whenever the manager
 * raises Updated while this component is enabled. OnOpenBank hides the modal and stacks a purchase
 * confirmation. Cancelling reopens the modal, and confirming runs CompletePurchase, which charges,
 * opens the bank and drops a single egg holding all the loot onto the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

namespace BrataRen.MergeDragons.Components
{
    public class Modal_EggBank : MonoBehaviour
    {
        public UILabel                          mysteryEggLabel;
        public UILabel                          openBankCostLabel;
        public UIButton                         openBankButton;
        public UIWidget                         mysteryEggContainer;

        public UI_HorisontalList                EggList;
        public UI_HorisontalList                ProgressBarList;

        public Component_NGUI_UITransition      Transition;
        public Component_NGUI_DrawnObjectIcon   MysteryEggIcon;
        public Component_NGUI_DrawnObjectIcon   KalaAnimatedIcon;

        /// <summary>
        /// Created on the first Show and parented under mysteryEggContainer. OnEggBankUpdated
        /// toggles it, so it must exist before an update arrives.
        /// </summary>
        GameObject              MysteryEggFx;
        DrawnObject             Kala;

        public void Show()
        {
            if( !MysteryEggIcon.HasDrawnObject )
            {
                DrawnObject.CreateIcon_ForNGUI("EggBankMystery", MysteryEggIcon);
            }

            if( MysteryEggFx == null )
            {
                MysteryEggFx = Globals.CreateParticlesOverUI("EggBankMysteryActive_InBankFX", mysteryEggContainer, mysteryEggContainer.gameObject );
            }

            if(Kala == null)
            {
                DrawnObject.CreateIcon_ForNGUI("Kala_Idle", KalaAnimatedIcon, true, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.RemapTo1AsMinimum);
            }

            Transition.Show();
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.OpenedEggBank);

            OnEggBankUpdated();
        }

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable ties the static Updated event to
        /// this component's active state. A disabled modal receives no redraws, and the handler is
        /// not left attached to the static event.
        /// </summary>
        void OnEnable()
        {
            GGEggBankManager.Updated += OnEggBankUpdated;
        }

        void OnDisable()
        {
            GGEggBankManager.Updated -= OnEggBankUpdated;
        } 

        /// <summary>
        /// Rebuilds both horizontal lists from scratch with six entries each. Slot i holds the
        /// bank's egg at i, and the progress list marks slot i as filled when more than i eggs are
        /// collected. With 3 collected, that gives true, true, true, false, false, false.
        /// </summary>
        private void OnEggBankUpdated()
        {
            int numCollectedEggs = GGEggBankManager.GetCollectedEggsCount();

            List<object> eggData = new List<object>();
            List<object> progressBarData = new List<object>();

            for (int i = 0; i < 6; i++)
            {
                eggData.Add(GGEggBankManager.GetEggAt(i));
                progressBarData.Add(numCollectedEggs > i);
            }

            EggList.SetData(eggData);
            ProgressBarList.SetData(progressBarData);

            MysteryEggFx.SetActive(GGEggBankManager.CanGetMysteryEgg());

            // When a mystery egg is available the label shows the ready text. Otherwise the label
            // is formatted with how many more eggs are needed.
            if (GGEggBankManager.CanGetMysteryEgg())
            {
                mysteryEggLabel.text = I2.Loc.ScriptLocalization.Script.EggBank_Modal_MysteryBody_B;
            }
            else
            {
                mysteryEggLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.EggBank_Modal_MysteryBody_A, GGEggBankManager.GetRemainingEggCountForMysteryEgg());
            }

            openBankCostLabel.text = GGEggBankManager.GetCost().ToString();
            // Opening is blocked while the player still has decision eggs or unopened eggs
            // outstanding.
            openBankButton.isEnabled = !GGEggBankManager.HasDecisionEggs() && !GGEggBankManager.HasUnopenedEggs();
        }

        public void OnOpenBank()
        {
            // The "EggBank" definition supplies the display name put into the confirmation body's
            // {NAME} placeholder, and it is also passed to the dialog preset.
            MatchObjectDefinition eggBankDef = MatchObjectDefinition.Definitions["EggBank"];

            int cost = GGEggBankManager.GetCost();
            
            string header = I2.Loc.ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
            string body = I2.Loc.ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
            body = body.Replace("{NAME}", eggBankDef.Name);


            // The modal is hidden before the confirmation is stacked. Both outcomes come back
            // here: CancelPurchase re-shows it, and CompletePurchase ends by hiding it.
            Hide();
            PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(header, body, CurrencyID.Premium, cost, true, eggBankDef, true, CompletePurchase, CancelPurchase), PopupAdditionMode.STACK); 
        }

        public void Hide()
        {
            Transition.Hide();
        }

        private void CancelPurchase()
        {
            Show();
        }

        private void CompletePurchase()
        {
            // The cost is read again and affordability checked at confirm time, because the
            // balance may have changed while the dialog was open. If the player can't pay, the
            // not-enough-currency flow is shown and nothing is charged or opened.
            int cost = GGEggBankManager.GetCost();

            if (!Currencies.CanAfford(CurrencyID.Premium, cost))
            {
                Hide();
                Currencies.ShowNotEnoughPremiumCurrency(true);
                return;
            }

            Currencies.Charge(CurrencyID.Premium, cost);

            GGRoyalEggBankContents bankContents = GGEggBankManager.OpenBank();

            // Creating the egg that represents the loot inside
            DrawnObject eggBankBinger = DrawnObject.Create("EggBank");
            // The new egg's default loot is cleared, so it contains only the prefabs returned by
            // OpenBank plus the optional mystery egg.
            eggBankBinger.CustomLootBundle.Clear();

            for (int j = 0; j < bankContents.prefabs.Length; j++)
            {
                eggBankBinger.CustomLootBundle.AddLoot(DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[bankContents.prefabs[j]]));
            }

            if (bankContents.rewardMysteryEgg)
            {
                // The mystery egg gets its own custom loot bundle built from prefab names: count
                // copies of prefabId. With count 3, its m_lootPrefabNames holds the same id three
                // times.
                SaveData_DrawnObject newMysteryEgg = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions["EggBankMystery"]);
                GGEggBankMysteryEggLoot additionalMysteryEgg = GGEggBankItemDropManager.GetRandomMysteryEggLoot();
                newMysteryEgg.m_exists_customLootBundle = true;
                newMysteryEgg.m_customLootData = new SaveData_LootBundle
                {
                    m_instanceLoot = new List<SaveData_DrawnObject>(),
                    m_lootPrefabNames = new List<string>()
                };

                for (int j = 0; j < additionalMysteryEgg.count; j++)
                {
                    newMysteryEgg.m_customLootData.m_lootPrefabNames.Add(additionalMysteryEgg.prefabId);
                }

                eggBankBinger.CustomLootBundle.AddLoot(newMysteryEgg);
            }

            // Put this egg into an orb or a free space.
            DrawnObject orbOrEggBank = Globals.SwoopDropToFreeMetaCell_OrShoveIntoOrb(eggBankBinger, true);

            // The camera follows whatever object came back, either the dropped egg or the orb it
            // was pushed into.
            CameraManager.Instance.SetFollowTarget(orbOrEggBank);

            Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.TryStartCinematic(Camera.main.transform.position);
            Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.EndCinematic(1.5f);

            // The celebration is delayed by one second. The null and Verify checks skip it if the
            // object no longer exists by then.
            Singleton<Globals>.Instance.WaitThenDo(1f, () =>
                {
                    if (orbOrEggBank != null && orbOrEggBank.Verify())
                    {
                        FloatingText.CreateCelebrationText(orbOrEggBank.DrawnCenter);
                        Singleton<Globals>.Instance.PlayFireworks(2);
                    }
                });
            Tween.ShakeCamera_VerticalImpact();

            // Play the SFX
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.BuyingEggBankContents);

            // Send analytics events
            GGAnalyticsHelper.SendEggBankEvent("get_eggs", Game.Instance.CurrentLevel.ID);
            // Analytics record the spend with the cost read at the top of this method.
            GGAnalyticsHelper.SendEggBankEconSpendEvent(cost, CurrencyID.Premium);
            Hide();
        }
    }
}
