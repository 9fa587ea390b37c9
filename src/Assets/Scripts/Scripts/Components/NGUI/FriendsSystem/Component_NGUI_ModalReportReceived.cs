/*
 * Tells the player that a report against them was received. On setup it marks the user informed
 * with the Instogram service, shows the reason resolved from the passed state data, and logs a
 * visibility event. Both buttons hide the dialog, and the action button opens Helpshift first.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalReportReceived : MonoBehaviour, IModalDialog
{
	public UILabel reportReasonLabel;

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		var reportModalDefinition = (ModalReportReceivedDefinition) definition;
		var userStateData = reportModalDefinition.userStateData;

		LorraVex.GetInstogramService().SetUserInformed();
		reportReasonLabel.text = FriendReportManager.Instance.GetReportReason(userStateData);
		GGAnalyticsHelper.SendUIEvent("warn_received_popup", "visible");
	}
	
	public void OnActionButtonClicked()
	{
		// Helpshift is opened before the null check, so it opens even when the dialog's object is
		// already gone.
		GGHelpshiftUtils.ShowHelpshift();

		if (gameObject == null)
		{
			return;
		}

		Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
		transition.Hide();
		AudioManager.PlayDialogClosedSound();
	}

	public void OnExitClicked()
	{
		if (gameObject == null)
		{
			return;
		}

		Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
		transition.Hide();
		AudioManager.PlayDialogClosedSound();
	}
}
