/*
 * Singleton HUD button that confirms with a two-button popup before opening an external discussion
 * page.
 */
using BrataRen.MergeDragons;
using UnityEngine;
using BrataRen.MergeDragons.UI;

public class Discuss_Button : Singleton<Discuss_Button>
{
    public GameObject ButtonContainerObj;

    void Start()
    {
        // The container starts hidden, so other code must activate it for the button to appear.
        ButtonContainerObj.SetActive(false);
    }

    /// <summary>
    /// An analytics UI event is sent, then a localized confirm popup is stacked. Only the confirm
    /// action has a callback.
    /// </summary>
    public void Event_Pressed()
    {
        GGAnalyticsHelper.SendUIEvent("HUD", "Discuss");
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
            I2.Loc.ScriptLocalization.Script.Dialog_DiscussConfirm_Title,
            I2.Loc.ScriptLocalization.Script.Dialog_DiscussConfirm_Body,
            I2.Loc.ScriptLocalization.Script.Button_Discuss,
            I2.Loc.ScriptLocalization.Script.Button_Cancel,
            Discuss_Confirmed,
            null,
            null,
            true,
            true,
            MatchObjectDefinition.Definitions["Icon_SpeechWithDragon"],
            false),
            PopupAdditionMode.STACK);
    }

    void Discuss_Confirmed()
    {
        // Opens the page in the platform's browser through Application.OpenURL.
        Application.OpenURL("http://www.game-forum.example/discuss.html");
    }
}
