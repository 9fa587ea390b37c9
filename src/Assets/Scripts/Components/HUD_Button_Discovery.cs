/*
 * HUD button that opens the discovery menu for the first queued new discovery. Its static accessor
 * reaches the button through the level UI handler and returns null outside a level or home area.
 * WantsToShow reports whether the level is playing and the queue is non-empty.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;

public class HUD_Button_Discovery : MonoBehaviour
{
    public static HUD_Button_Discovery Instance
    {
        get
        {
            // Returns null when no level is loaded or the game is not in a level or home;
            // otherwise returns the handler's reference.
            var Current = Game.Instance.CurrentLevel;
            if (Current == null)
            {
                return null;
            }

            if (Game.InLevelOrHome == false) return null;

            
            return InLevel_UIEventHandler.Instance.DiscoveryHudButton;
            }
    }

    public static GameObject DiscoveryButtonObj
    {
        get
        {
            if (Instance == null)return null;
            return Instance.gameObject;
        }
    }
    public bool IsShowing
    {
        get
        {
            return this.gameObject.activeSelf;
        }
    }

    public void Pressed()
    {
        // Sends the message "122" through gmTerminator.gm before any other work.
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "122");

        // An empty queue is reported as an error and the button hides itself instead of opening a
        // menu.
        if (Menu_ItemsDiscovered.NewDiscoveryList.Count == 0)
        {
            GuiManager.ErrorMessage("The Discovery button was showing, but the Discovery Queue is empty! Inconcievable!");
            this.gameObject.SetActive(false);
            return;
        }
        // The menu opens on the first queued discovery, and tapping outside it does not close it.
        PopupManager.Show(new DiscoveryMenuDefinition(Menu_ItemsDiscovered.NewDiscoveryList[0], DiscoveryMenuTypeID.Discovery).SetExternalTapClose(false), PopupAdditionMode.STACK);
    }

    /// <summary>
    /// True only with a loaded level, in a level or home, in the Playing state, with at least one
    /// queued discovery.
    /// </summary>
    public bool WantsToShow()
    {
        var Current = Game.Instance.CurrentLevel;
        if (Current == null || Game.InLevelOrHome == false) return false;
        

        if (Current.State != LevelStateID.Playing) return false;
        if (Menu_ItemsDiscovered.NewDiscoveryList.Count <= 0) return false;
        return true;
    }
}
