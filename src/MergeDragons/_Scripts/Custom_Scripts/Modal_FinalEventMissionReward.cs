/*
 * Shows the reward popup for an event's final mission. It either shows the goal-chain progress or
 * a "rewards collected" view, then fills the reward slots from the current event. Once filled, it
 * sets GGEventManager.RewardPopupAutoShown.
 */
using BrataRen.MergeDragons;
using UnityEngine;
using I2.Loc;	

namespace BrataRen.MergeDragons.Components
{
    public class Modal_FinalEventMissionReward : MonoBehaviour, IModalDialog
    {
        public UIWidget ProgressContainer;
        public UISlider ProgressFill;
        public UILabel ProgressLabel;

        public GameObject RewardsCollectedContainer;

        public Modal_FinalEventMissionReward_Item[] items;

        /// <summary>
        /// Fetched from this GameObject on the first Hide and then reused.
        /// </summary>
        private Component_NGUI_UITransition _transitioner;

        public void InitFromDefinition(ModalDialogDefinition definition)
        {
            GGEventDefinition eventDefinition = GGEventManager.GetCurrentEvent();

            LevelData levelData = Game.Instance.CurrentLevel.Data;

            // Once every goal chain is complete, the progress bar is swapped for the collected
            // container.
            if (levelData.GoalsCompleteInAllChains == levelData.GoalChainTotalCount)
            {
                RewardsCollectedContainer.SetActive(true);
                ProgressContainer.gameObject.SetActive(false);
            }
            else
            {
                RewardsCollectedContainer.SetActive(false);
                ProgressContainer.gameObject.SetActive(true);

                // The slider takes a 0–1 fraction. With 3 of 8 goals done, it is set to 0.375 and
                // the label shows "3/8" inside the localized progress text.
                ProgressFill.value = (float)levelData.GoalsCompleteInAllChains / (float)levelData.GoalChainTotalCount;

                string progress = string.Format("{0}/{1}", levelData.GoalsCompleteInAllChains, levelData.GoalChainTotalCount);
                ProgressLabel.text = string.Format(ScriptLocalization.Script.YourProgress, progress);
            }

            GGEventRewardItem[] rewards = eventDefinition.GetFinalMissionRewards();

            // Only as many slots as exist on both sides are filled. Extra rewards are dropped, and
            // extra item slots keep whatever they showed before.
            for (int i = 0; i < Mathf.Min(rewards.Length, items.Length); i++)
            {
                items[i].SetItem(rewards[i]);
            }

            // Set on every initialisation, whether or not the popup was opened automatically.
            GGEventManager.RewardPopupAutoShown = true;
        }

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
