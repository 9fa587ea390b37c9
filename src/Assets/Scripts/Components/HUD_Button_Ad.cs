/*
 * Singleton HUD button for rewarded ads. Start picks a random reward prefab for the button icon.
 * Pressing it logs analytics, stamps the time of the most recent ad dialog and shows a confirm
 * popup. Confirming asks AdManager to show a rewarded ad with a separately chosen random reward.
 * Whether the button is shown is decided by AdManager through WantsToShow.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

public class HUD_Button_Ad : Singleton<HUD_Button_Ad>
{
    public GameObject[] PossibleRewardPrefabs;
    public Component_NGUI_DrawnObjectIcon m_drawnButtonIcon;

    [HideInInspector]
    public GameObject m_prefabForCurrentReward;


    public bool WantsToShow
    {
        get
        {
            return AdManager.MeetsCriteriaForShowingAd();
        }
    }

    /// <summary>
    /// Null when no singleton instance exists, so callers can probe for the button without creating
    /// it.
    /// </summary>
    public static GameObject AdButtonObj
    {
        get
        {
            if (!Singleton<HUD_Button_Ad>.Exists)return null;
            return Singleton<HUD_Button_Ad>.Instance.gameObject;
        }
    }

    void Start()
    {
        SetPrefabForReward();
    }

    private void SetPrefabForReward()
    {
        // With no configured prefabs, the current reward stays null and the icon refresh does
        // nothing.
        if (PossibleRewardPrefabs == null || PossibleRewardPrefabs.Length == 0)
        {
            return;
        }

        m_prefabForCurrentReward = Globals.RandomElement(PossibleRewardPrefabs);

    }

    private void RefreshButtonRewardIcon()
    {
        if (m_prefabForCurrentReward != null)
        {
            // The icon is built from the prefab's name, and the component is re-enabled in case it
            // was turned off.
            DrawnObject.CreateIcon_ForNGUI(m_prefabForCurrentReward.name, this.m_drawnButtonIcon, true);

            if (m_drawnButtonIcon.enabled == false)
            {
                m_drawnButtonIcon.enabled = true;
            }
        }
    }
    
    public void Event_Pressed()
    {
        GGAnalyticsHelper.SendUIEvent("HUD", "Ad");
        InnerMetrics.MostRecentAdDialog = TimeStamp.Current;
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
            I2.Loc.ScriptLocalization.Script.Dialog_WatchAdConfirm_Title,
            I2.Loc.ScriptLocalization.Script.Dialog_WatchAdConfirm_Body,
            I2.Loc.ScriptLocalization.Script.Button_WatchForEgg,
            I2.Loc.ScriptLocalization.Script.Button_HideThis,
            Event_TriggerAd,
            null,
            Event_DialogClosed,
            false,
            true,
            MatchObjectDefinition.Definitions["Category_MysteryEggs_Root"],
            true), PopupAdditionMode.STACK);
        // HUD visibility is recomputed right after the popup opens.
        Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
    }

    void Event_DialogClosed()
    {
        
    }

    public void Event_TriggerAd()
    {
        // The reward is drawn again here and can differ from the prefab shown on the button icon.
        // No overlay prefab is passed.
        var possibleRewards = Globals.RandomElement(PossibleRewardPrefabs);
        GameObject overlayPrefab = null;
        AdManager.TryShowRewardedAd(possibleRewards, overlayPrefab);
    }
}
