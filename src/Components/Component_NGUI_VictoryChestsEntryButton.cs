using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.UI;
using UnityEngine;

/// <summary>
/// The HUD button to the victory chest room (a tap opens it); shown only while the feature is on.
/// </summary>
public class Component_NGUI_VictoryChestsEntryButton : MonoBehaviour
{
    private static Component_NGUI_VictoryChestsEntryButton s_instance;

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }

    public static void ShowChestHUD(bool show)
    {
        if (s_instance != null)
            s_instance.gameObject.SetActive(show && VictoryChestManager.FeatureIsActive());
    }

    public void Event_Pressed()
    {
        PopupManager.Show("ModalDialog_VictoryChestRoom");
    }
}
