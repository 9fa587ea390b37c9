/*
 * Fills one reward row of the competition screens: the reward's icon, its catalog name and a count
 * such as "X3". InitForEventOver also fills the tier header from level, where 0 is Diamond and 4
 * is Bronze.
 */
using UnityEngine;

public class Component_NGUI_CompetitionWelcomeRewardItem : MonoBehaviour
{
	public Component_NGUI_DrawnObjectIcon rewardIcon;
	public UILabel rewardDescription;
    public UILabel itemCountText;

    // display rellated to rank and rank rewards
    [SerializeField] public UILabel HeaderLabel;
    [SerializeField] public UISprite HeaderSprite;
    [SerializeField] public UISprite HeaderArrow;

    /// <summary>
    /// Tier sprite suffixes ordered by level, best tier first; the header and arrow sprite names
    /// are built from them.
    /// </summary>
    private string[] headerSpriteIds = new string[] { "Diamond", "Platinum", "Gold", "Silver", "Bronze" }; 

    public void InitForEventOver(string rewardId, int itemCount, int position, int level)
    {
        // Out-of-range levels clamp to the ends: level 7 becomes 4 and shows
        // LeaderboardTierLabelBronze with arrow LeaderboardTierLabelBronzePoint, and level -1
        // becomes 0, Diamond.
        level = UnityEngine.Mathf.Clamp(level, 0, headerSpriteIds.Length - 1);
        HeaderSprite.spriteName = "LeaderboardTierLabel" + headerSpriteIds[level];
        HeaderArrow.spriteName = "LeaderboardTierLabel" + headerSpriteIds[level] + "Point";

        string lbPosition = string.Empty;
        // After the clamp, only cases 0 to 4 are reached; each maps to the localized tier name
        // matching the sprite chosen above.
        switch (level)
        {
            case 4:
                lbPosition = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Tier_Bronze;
                break;

            case 3:
                lbPosition = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Tier_Silver;
                break;

            case 2:
                lbPosition = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Tier_Gold;
                break;

            case 1:
                lbPosition = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Tier_Platinum;
                break;

            case 0:
                lbPosition = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Tier_Diamond;
                break;

            default:
                lbPosition = I2.Loc.ScriptLocalization.Script.Competition_Dec_2017_Tier_Bronze;
                break;
        }

        HeaderLabel.text = lbPosition;

        DrawnObject.CreateIcon_ForNGUI(rewardId, rewardIcon, false, true,
                        RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);

        rewardIcon.enabled = true;

        // The name comes from the definition stored under the same rewardId used for the icon.
        MatchObjectDefinition itemDef = MatchObjectDefinition.Definitions[rewardId];
        rewardDescription.text = itemDef.Name;

        itemCountText.text = string.Format("X{0}", itemCount);
    }

    /// <summary>
    /// Same row fill as InitForEventOver, without touching the tier header.
    /// </summary>
    public void Init(string rewardId, int itemCount, bool isHighlighted)
    {
        DrawnObject.CreateIcon_ForNGUI(rewardId, rewardIcon, false, true,
            RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);

        rewardIcon.enabled = true;

        MatchObjectDefinition itemDef = MatchObjectDefinition.Definitions[rewardId];
		rewardDescription.text = itemDef.Name;

        itemCountText.text = string.Format("X{0}", itemCount);
	}
}
