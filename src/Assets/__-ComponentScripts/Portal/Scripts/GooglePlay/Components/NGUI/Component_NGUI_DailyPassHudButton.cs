/*
 * Gives access to the daily pass HUD button of the current screen. Pressing it shows the daily
 * gems dialog, tries to give gems and refreshes HUD button visibility.
 */
using BrataRen.MergeDragons.BrataRen;
using UnityEngine;

public class Component_NGUI_DailyPassHudButton : MonoBehaviour {

    public static GameObject DailyPassButtonObj
    {
        get
        {
            // Returns the world map button, or the in-level button when in a level or at home, and
            // null anywhere else.
            if (Game.InWorld)
                return Singleton<WorldMap_UIEventHandler>.Instance.DailyPassHudButton;
            else if (Game.InLevelOrHome)
                return Singleton<InLevel_UIEventHandler>.Instance.DailyPassHudButton;

            return null;
        }
    }

    /// <summary>
    /// Press functionality for the game
    /// </summary>
    public void Pressed()
    {
        DailyPass.ShowDailyGemsCollectedDialogAndTryGiveGems();
        // Visibility is refreshed after the dialog call, so the HUD reflects the state the gem
        // grant leaves behind.
        Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
    }

    public void Show()
    {

    }
}
