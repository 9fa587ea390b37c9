/*
 * A HUD button that shows how much loot the current level has given. The static Instance and
 * CurrentLevelRewardCount let other code update the button without holding a reference to it.
 * Awake hides the button while the count is below 1. ShowIfHidden refreshes the label, blanking it
 * for a negative count such as the initial -1, then shows the button and plays a punch-scale
 * tween. Pressing the button opens a modal through its transitioner.
 */
using UnityEngine;

public class Component_NGUI_LevelLootWorldButton : MonoBehaviour
{

    #region Constants

    public static Component_NGUI_LevelLootWorldButton Instance;

    public static int CurrentLevelRewardCount = -1;

	#endregion

	#region Fields (Set in Inspector)
    public UILabel m_labelCount;
    public Component_NGUI_UITransition m_transitionerForModal;
    #endregion

    #region Initialization

    public static void ClearLevelLootCount()
    {
        // Setting the count to 0 makes the next Awake hide the button until ShowIfHidden is
        // called.
        CurrentLevelRewardCount = 0;
    }
    

    void Awake()
    {
        Instance = this;

        if (CurrentLevelRewardCount < 1) {
            gameObject.SetActive( false );
        }
    }
    void Start()
    {
        m_labelCount.text = CurrentLevelRewardCount.ToString();
    }


    #endregion


    #region Events (Press, Etc.)
    public void Event_Pressed()
    {

        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("HUD","LootWorldButton");

        m_transitionerForModal.Show();
    }
    #endregion

    #region Instance Methods (Ctil.)
    void OnDestroy()
    {
        Instance = null;
    }
    public static void ShowIfHidden()
    {

        if (Instance == null || Instance.gameObject == null) {
            return;
        }

        if (CurrentLevelRewardCount < 0) {
            Instance.m_labelCount.text = string.Empty;
        } else {
            Instance.m_labelCount.text = CurrentLevelRewardCount.ToString();
        }

        Instance.gameObject.SetActive(true);

        Tween.PunchScale( Instance.gameObject, "PunchRewardChestIconCount" );
	}
	#endregion
}
