/*
 * Confirmation dialog shown after buying gems. InitFromDefinition reads the pack from a
 * BoughtGemsPopupDefinition, writes its gem count into the body text, draws the pack icon and
 * spawns the pack's particles over a widget. It then plays the show transition. Event_Hide sends
 * an analytics event and hides.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalBoughtGems : MonoBehaviour, IModalDialog
{
    public UILabel BodyText;
    public Component_NGUI_UITransition Transitioner;
    public Component_NGUI_DrawnObjectIcon IconContainer;
    public UIWidget WidgetToCreateParticlesOver;

    private PremiumCurrencyPackDefinition _premiumPackDef;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // Any other definition type yields null through the cast and takes the error branch, but
        // the dialog still transitions in.
        _premiumPackDef = (definition as BoughtGemsPopupDefinition)?.Defintion;
        if (_premiumPackDef != null)
        {
            var text = ScriptLocalization.Script.Dialog_BoughtGems_Body;
            text = text.Replace("{0}", _premiumPackDef.NumberOfGems.ToString());
            BodyText.text = text;

            Debug.Log($"premium pack definition icon prefab : "+_premiumPackDef.IconPrefab);
           
            DrawnObject.CreateIcon_ForNGUI(_premiumPackDef.IconPrefab, IconContainer, false);

            Globals.CreateParticlesOverUI(_premiumPackDef.ParticlesOnGotGemsDialog.name, WidgetToCreateParticlesOver, WidgetToCreateParticlesOver.gameObject);
        }
        else
        {
            GuiManager.ErrorMessage("BoughtGemsPopupDefinition was invoked with invalid definition: " + HSMiniJSON.Json.Serialize(definition));
        }

        Transitioner.Show();
    }

    public void Event_Hide()
    {
        GGAnalyticsHelper.SendUIEvent("BoughtGems", "Hide");
        Transitioner.Hide();
    }
}
