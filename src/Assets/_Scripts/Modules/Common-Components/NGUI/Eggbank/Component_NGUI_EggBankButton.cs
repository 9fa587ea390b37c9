/*
 * Controls the egg bank HUD button. The button starts hidden and is activated only when the
 * feature is active outside away levels. From then on, egg bank updates toggle it on the collected
 * egg count, refresh the unopened-eggs marker and set the "count/6" or ready label. ShowFullStatus
 * shows a full message and a tap tip for FullStatusShowTime seconds before the normal label
 * returns.
 */
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_EggBankButton : MonoBehaviour
    {
        public UILabel StatusLabel;
        public GameObject UnopenedEggsIndicator;
        public GameObject BounceOffMarker;
        public GameObject TapToOpenTip;

        public float FullStatusShowTime = 3;

        void Awake()
        {
            // Stays hidden until OnLevelReady decides whether the button applies.
            gameObject.SetActive(false);
        }

        public void OnLevelReady()
        {
            if (!GGEggBankManager.IsFeatureActive() || Game.InAwayLevel)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
            // The subscription outlives SetActive(false). An update with at least one egg
            // therefore turns the button back on. Only OnDestroy unsubscribes.
            GGEggBankManager.Updated += OnEggBankUpdated;
            OnEggBankUpdated();
        }

        private void OnEggBankUpdated()
        {
            int count = GGEggBankManager.GetCollectedEggsCount();
            // The button hides itself while no eggs are collected.
            gameObject.SetActive(count > 0 && GGEggBankManager.IsFeatureActive());
            UnopenedEggsIndicator.SetActive(GGEggBankManager.HasUnopenedEggs());
            UpdateStatusLabel();
        }

        private void UpdateStatusLabel()
        {
            if (GGEggBankManager.IsFull())
            {
                StatusLabel.text = I2.Loc.ScriptLocalization.Script.EggBank_HUD_Ready;
            }
            else
            {
                var count = GGEggBankManager.GetCollectedEggsCount();
                // Shows progress toward 6 eggs, for example "4/6", until IsFull reports the bank
                // as full.
                StatusLabel.text = $"{count}/6";
            }
        }

        void OnDestroy()
        {
            GGEggBankManager.Updated-= OnEggBankUpdated;
        }

        public void ShowFullStatus()
        {
            StatusLabel.text = I2.Loc.ScriptLocalization.Script.EggBank_HUD_Full;
            TapToOpenTip.SetActive(true);
            // After FullStatusShowTime seconds, 3 by default, HideFullStatus restores the count or
            // ready label and hides the tip.
            LeanTween.delayedCall(FullStatusShowTime, HideFullStatus);
        }

        private void HideFullStatus()
        {
            UpdateStatusLabel();
            TapToOpenTip.SetActive(false);
        }
    }
}
