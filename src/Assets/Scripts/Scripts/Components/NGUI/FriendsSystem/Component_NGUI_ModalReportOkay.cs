/*
 * Confirmation dialog shown after a report is sent; it needs no setup and closes by hiding its
 * transition and removing its queue entry. Alongside it sits the definition that carries a user's
 * state data to the report-received dialog.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_ModalReportOkay : UnityEngine.MonoBehaviour, IModalDialog
{
	public void InitFromDefinition(ModalDialogDefinition definition)
	{
	}

	public void OnExitClicked()
	{
		if (gameObject == null)
		{
			return;
		}

		Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
		transition.Hide();
		PopupManager.RemoveFromQueue("Modal_ReportOkay");
		AudioManager.PlayDialogClosedSound();
	}
}

public class ModalReportReceivedDefinition : ModalDialogDefinition
{
	public readonly BrataRen.Framework.Services.Instogram.UserStateData userStateData;

	public ModalReportReceivedDefinition(BrataRen.Framework.Services.Instogram.UserStateData userStateData) : base("Modal_ReportReceived")
	{
		this.userStateData = userStateData;
	}
}
