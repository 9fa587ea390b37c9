/*
 * Fills one challenge reward slot: a finished tier shows the trophy and a formatted time, an
 * unfinished one shows the prize icon and name.
 */
using UnityEngine;
using I2.Loc;
using System;

public class Component_NGUI_ChallengeReward : MonoBehaviour
{
    public GameObject PrizeContainer;
    public GameObject TrophyContainer;

    public UILabel RewardHeader;
    public UILabel RewardDescription;
    public Component_NGUI_DrawnObjectIcon RewardIcon;

    public UILabel TimeTakenLabel;

    public void Init(MatchObjectDefinition reward, bool isComplete, int timeTaken)
    {
        TrophyContainer.SetActive(isComplete);
        PrizeContainer.SetActive(!isComplete);
        GetComponent<UISprite>().spriteName = isComplete ? "ChallengeHolder" : "ChallengeHolderActive";

        if (!isComplete)
        {
            DrawnObject.CreateIcon_ForNGUI(reward.PrefabName, RewardIcon, false, false, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
            var text = reward.Name;
            // Monster rewards get a second line: the dragon power label and value in parentheses
            // under the name.
            if (reward.IsAMonsterDef)
            {
                text = String.Format("{0}\n({1} {2})", reward.Name, ScriptLocalization.Script.DragonPower, reward.DragonPower);
            }
            RewardDescription.text = text;
        }
        else
        {
            TimeTakenLabel.text = Component_NGUI_LevelTimer.FormatTimeSpan((float)timeTaken);
        }
    }
}
