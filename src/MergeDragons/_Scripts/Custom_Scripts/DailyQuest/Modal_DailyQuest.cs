/*
 * Fills the daily quest popup from the game's DailyQuestManager, then plays its show transition.
 * Show reads the requested and reward items, the progress, the bonus chance, the help count and
 * the remaining time, and writes them into the NGUI labels, icons and buttons. It bails out early
 * if either item definition is missing. The two button handlers pass straight through to the
 * manager to hand in items from camp or to claim the reward.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class Modal_DailyQuest : MonoBehaviour
{
    public UILabel questTextLabel;

    public UILabel requestedItemNameLabel;
    public UILabel requestedItemLevelLabel;
    public Component_NGUI_DrawnObjectIcon requestedItemIcon;
    public UILabel requestedItemCountLabel;
    public UILabel requestedItemProgressLabel;
    public UISprite requestedItemProgressBarImage;
    public UIButton giveNowButton;

    public UILabel rewardItemNameLabel;
    public UILabel rewardItemLevelLabel;
    public Component_NGUI_DrawnObjectIcon rewardItemIcon;
    public UILabel rewardItemCountLabel;

    public UILabel bonusChanceLabel;

    public UILabel kalaHelpCountLabel;

    public GameObject timeRemainingContainer;
    public UILabel timeRemainingLabel;

    public UIButton collectRewardButton;

    /// <summary>
    /// Full width of the progress bar image at 100% progress. Show scales it by the
    /// collected/requested ratio.
    /// </summary>
    public int initialProgressBarSize;

    public Component_NGUI_UITransition transition;

    /// <summary>
    /// Looked up on every access rather than cached, so the modal always talks to the manager
    /// currently held by Game.Instance.
    /// </summary>
    private DailyQuestManager questManager
    {
        get { return Game.Instance.DailyQuestManager; }
    }

    public void Show()
    {
        var requestedItemDef = questManager.GetRequestedItemDefinition();
        var rewardItemDef = questManager.GetRewardItemDefinition();

        // Both definitions are used further down for the level labels. A missing one is logged and
        // the popup is never shown, so the transition and OnQuestPopupOpen are skipped.
        if (requestedItemDef == null || rewardItemDef == null)
        {
            Globals.RecordException("KalaItemException", "Kala's trying to show an object with no data");
            return;
        }

        questTextLabel.text = I2.Loc.ScriptLocalization.Get(questManager.GetQuestText());

        requestedItemNameLabel.text = questManager.GetRequestedItemName();
        // Items without a visible level get an empty label, and the rest get the level text
        // wrapped in brackets, such as "(3)".
        requestedItemLevelLabel.text = requestedItemDef.HasVisibleLevel == false ? string.Empty : "(" + requestedItemDef.GetVisibleLevelText() + ")";
        requestedItemCountLabel.text = "x" + questManager.GetRequestItemCount();

        SetProgressLabel();
        // The float cast avoids integer division. With initialProgressBarSize 200 and 3 of 5
        // collected, this gives floor(200 * 0.6) = 120 pixels.
        requestedItemProgressBarImage.width = Mathf.FloorToInt(initialProgressBarSize * ((float)questManager.GetCollectedItemCount() / questManager.GetRequestItemCount()));

        // The give button only appears when the camp holds at least one of the requested item.
        giveNowButton.gameObject.SetActive(questManager.GetCountOfRequestedItemAvailableInCamp() > 0);

        rewardItemNameLabel.text = questManager.GetRewardItemName();
        rewardItemLevelLabel.text = rewardItemDef.HasVisibleLevel == false ? string.Empty : "(" + rewardItemDef.GetVisibleLevelText() + ")";
        rewardItemCountLabel.text = "x" + questManager.GetRewardItemCount();

        bonusChanceLabel.text = questManager.GetBonusChance() + "%";

        kalaHelpCountLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Daily_Quest__Giver_UI_YourHelp, questManager.GetNumOfHelp());

        // The time-left container and the collect button are driven by the same flag with opposite
        // values, so exactly one of them is visible.
        timeRemainingContainer.SetActive(!questManager.ShouldShowCompleteQuestButton());
        collectRewardButton.gameObject.SetActive(questManager.ShouldShowCompleteQuestButton());

        timeRemainingLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, questManager.GetTimeRemainingFormatted());

        DrawnObject.CreateIcon_ForNGUI(questManager.GetRequestItemPrefab(), requestedItemIcon, false);
        DrawnObject.CreateIcon_ForNGUI(questManager.GetRewardItemPrefab(), rewardItemIcon, false);

        transition.Show();

        // Reported to the manager only after the transition has started, and only on the path
        // where both definitions exist.
        questManager.OnQuestPopupOpen();
    }
    
    /// <summary>
    /// A completed quest shows the localized completion text instead of the "collected/requested"
    /// count, for example "3/5".
    /// </summary>
    private void SetProgressLabel()
    {
        if (questManager.IsCompleted())
        {
            requestedItemProgressLabel.text = I2.Loc.ScriptLocalization.Script.Daily_Quest_Complete;
        }
        else
        {
            requestedItemProgressLabel.text = questManager.GetCollectedItemCount() + "/" + questManager.GetRequestItemCount();
        }
    }

    public void Hide()
    {
        transition.Hide();
    }

    public void OnGiveNow()
    {
        Game.Instance.DailyQuestManager.CollectAvailableItemsFromCamp();
    }

    public void OnCollectReward()
    {
        Game.Instance.DailyQuestManager.CompleteQuest();
    }
}
