/*
 * Fills the pre-event popup for whatever GGEventManager reports as the current event. The
 * definition argument is ignored. The title, description, requirement, teaser image and countdown
 * all come from the event. The countdown and button text depend on whether the event is live, and
 * the wording changes for the camp event, whose level is "Level_Home". Both buttons only close the
 * popup.
 */
using I2.Loc;
using UnityEngine;

public class Modal_EventEntry : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
    public UILabel      TitleLabel;
    public UILabel      ButtonLabel;
    public UILabel      TimePrefix;
    public UILabel      TimeLabel;
    public UILabel      EventDescription;
    public UITexture    TeaserImage;

    public Component_NGUI_UITransition      Transitioner;

    public UILabel EntryRequirementLabel;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        BrataRen.MergeDragons.GGEventDefinition gGEventDefinition = BrataRen.MergeDragons.GGEventManager.GetCurrentEvent();

        if(gGEventDefinition == null)
        {
            // With no current event the method returns before Transitioner.Show, so nothing is
            // displayed.
            return;
        }

        Transitioner.Show();

        bool isCampEvent = gGEventDefinition.GetLevelId() == "Level_Home";
        
        // Non-camp events use the localized title format with the event name. The camp event
        // instead gets the camp prefix followed by the name.
        TitleLabel.text = ( isCampEvent == false) ? string.Format(I2.Loc.ScriptLocalization.Script.Event_Title, gGEventDefinition.EventName) : string.Format("{0} {1}",I2.Loc.ScriptLocalization.Script.CampEventPrefix, gGEventDefinition.EventName);

        // Special Case for teh camp event - that camp event is special because it allows the player to play when it is Current in a special way
        if(isCampEvent && gGEventDefinition.GetEventState() == BrataRen.MergeDragons.GGEventDefinition.EventState.Live)
        {
            EventDescription.text = I2.Loc.ScriptLocalization.Script.InCampNow;
        }
        else
        {
            // This branch covers every case except a live camp event. Non-camp events get the
            // "coming soon" text formatted with their name, whatever their state, and the camp
            // event gets the fixed camp version.
            EventDescription.text = (isCampEvent == false) ? string.Format(I2.Loc.ScriptLocalization.Script.ComingSoon, gGEventDefinition.EventName) : I2.Loc.ScriptLocalization.Script.ComingSoonToCamp;
        }

        EntryRequirementLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Pre_Event_Popup_Requirements, gGEventDefinition.GetDragonPowerThreshold());

        TeaserImage.mainTexture = gGEventDefinition.GetEventTeaserTexture();

        // Before the event is live, the countdown is to its start and the button reads Okay. Once
        // live, the countdown is to its end and the button reads Play.
        if(gGEventDefinition.GetEventState() != BrataRen.MergeDragons.GGEventDefinition.EventState.Live)
        {
            TimePrefix.text = I2.Loc.ScriptLocalization.Script.StartsIn;
            TimeLabel.text  = BrataRen.MergeDragons.GGEventDefinition.FormatTimeSpan(gGEventDefinition.GetTimeUntilEventStarts());
            ButtonLabel.text = I2.Loc.ScriptLocalization.Script.Button_Okay;
        }
        else
        {
            TimePrefix.text = I2.Loc.ScriptLocalization.Script.EndsIn;
            TimeLabel.text  = BrataRen.MergeDragons.GGEventDefinition.FormatTimeSpan(gGEventDefinition.GetTimeUntilEventEnds());
            ButtonLabel.text = I2.Loc.ScriptLocalization.Script.Level_Play;
        }
    }

    private void Hide()
    {
        Transitioner.Hide();
    }

    public void OnAffirmativeButtonClick()
    {
        Hide();
    }

    public void OnCancelClick()
    {
        Hide();
    }
}
