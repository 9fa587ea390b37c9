/*
 * Handles the player's choice between keeping the local game and uploading it to the cloud when
 * saves mismatch. InitFromDefinition takes the mismatch from the definition. The keep-local button
 * resolves the mismatch at once. The upload button opens a confirmation, and confirming takes over
 * the Facebook link and then overrides the remote save. Each outcome ends in a hide or a result
 * popup plus a refresh of the HUD cloud button.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using I2.Loc;

public class Modal_CloudSaveUploadChoice : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
    // private
    private Component_NGUI_UITransition _transitioner;
    private GGCloudSaveMismatch _mismatchData;

    public Modal_CloudSaveUploadChoice()
    {

    }

    public void InitFromDefinition(ModalDialogDefinition definition) // called when the popup built from a definition (ModalDialogDefinition class)
    {
        // The as-cast leaves the mismatch null when the definition is not a
        // CloudSaveMismatchPopupDefinition, and that null is what the later resolve calls receive.
        this._mismatchData = (definition as CloudSaveMismatchPopupDefinition)?.Mismatch;
    }

    public void Hide()
    {
        Component_NGUI_UITransition _transitioner = base.GetComponent<Component_NGUI_UITransition>();
        _transitioner.Hide();
    }

    public void Event_ButtonPress_CloseX()
    {
        this.Hide();
    }

    public void Event_ButtonPress_KeepLocal()
    {
        this.Hide();
        GGAnalyticsHelper.SendCloudSaveEvent("dont_upload", "cloud_upload_choice");
        // Resolving with KeepLocalAndDisconnect passes no callback, so no result popup follows
        // this choice.
        Game.Instance.CloudSaveManager.ResolveMismatch(_mismatchData, GGCloudSaveMismatch.Action.KeepLocalAndDisconnect, null);
        _mismatchData = null;
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_ButtonPress_Upload()
    {
        // Ask for confirmation
        GGAnalyticsHelper.SendCloudSaveEvent("upload_save", "cloud_upload_choice");
        string header = "Upload";
        string desc = "Your current game will be now be uploaded to the cloud.";
        string okLabel = "Upload Now";
        // The confirmation replaces the current popup; confirming runs Event_InitiateUploadNow and
        // cancelling only records an analytics event.
        PopupManager.Show(
            ModalGeneric2ButtonDefinition.Presets.Simple2Button(header, desc, okLabel,
                ScriptLocalization.Script.Button_Cancel, Event_InitiateUploadNow, null,
                Event_UploadConfirmation_DialogCancelled), PopupAdditionMode.REPLACE);
    }

    private void Event_UploadConfirmation_DialogCancelled()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("upload_save_cancel", "cloud_upload_choice");
    }

    public void Event_InitiateUploadNow()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("upload_save_confirm", "cloud_upload_choice");
        // The upload runs only after the Facebook link is taken over. If that step reports false,
        // cloud save is deactivated and the failure popup appears without touching the remote
        // save. On true, the remote is overridden with local data, and the callback's success flag
        // picks the success or failure popup.
        LorraVex.GetFriendService().HijackFacebookLink(hijacked =>
        {
            if (hijacked)
            {
                Game.Instance.CloudSaveManager.ResolveMismatch(_mismatchData, GGCloudSaveMismatch.Action.OverrideRemoteWithLocal, (success) =>
                {
                    if (success)
                    {
                        Event_UploadSuccessful();
                    }
                    else
                    {
                        Event_UploadFailed();
                    }
                });
            }
            else
            {
                Game.Instance.CloudSaveManager.Deactivate();
                Event_UploadFailed();
            }
        });
    }

    public void Event_UploadSuccessful()
    {
        string header = "Success!";
        string desc = "Your current game is now in the cloud and available for playing on other devices.";
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(header, desc), PopupAdditionMode.REPLACE);

        // Update local button visual state
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_UploadFailed()
    {
        string header = "Whoops!";
        string desc =
            "Upload failed for some reason. Cloud save will not be used for now. Try again later.";
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(header, desc), PopupAdditionMode.REPLACE);

        // Update local button visual state
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }
}
