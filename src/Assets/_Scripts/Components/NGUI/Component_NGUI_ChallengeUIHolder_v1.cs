/*
 * Fills the single-reward challenge panel from the level's GetChallengeV2Data: the reward icon,
 * the name with dragon power added for monster rewards, and the time limit.
 */
using UnityEngine;
using I2.Loc;

public class Component_NGUI_ChallengeUIHolder_v1 : MonoBehaviour
{
    public UILabel RewardHeader;
    public UILabel ChallengeTimeLimit;
    public UILabel RewardDescription;
    public Component_NGUI_DrawnObjectIcon RewardIcon;
    public void Init(LevelData currentLevelData)
    {
        var reward = currentLevelData.GetChallengeV2Data().Reward;

        DrawnObject.CreateIcon_ForNGUI(reward.PrefabName, RewardIcon, false, false, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        var text = reward.Name;
        if (reward.IsAMonsterDef)
        {
            text = string.Format("{0}\n({1} {2})", reward.Name, ScriptLocalization.Script.DragonPower, reward.DragonPower);
        }
        RewardDescription.text = text;

        // The localized "Time Limit" text, a space, then the limit formatted by
        // Component_NGUI_LevelTimer.FormatTimeSpan.
        ChallengeTimeLimit.text = ScriptLocalization.Script.Time_Limit + " " + Component_NGUI_LevelTimer.FormatTimeSpan(currentLevelData.GetChallengeV2Data().TimeLimit);
    }
}
