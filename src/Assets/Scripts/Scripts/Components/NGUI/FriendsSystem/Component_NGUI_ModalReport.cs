/*
 * Builds a report dialog for a friend. Awake fills a list with one item per report reason from the
 * Instogram service and preselects the first one, and InitFromDefinition binds the friend and
 * clears the detail text. The report button stays disabled until the detail has a non-space
 * character. Submitting shows the confirmation popup, sends the report with the current language,
 * then closes this dialog and the block-or-report dialog together.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using UnityEngine;

public class Component_NGUI_ModalReport : MonoBehaviour, IModalDialog
{
	public GameObject reportListItemPrefab;
	public Transform reportListParent;
	public UILabel reportLabel;
	public UIInput detailInput;
	public UILabel detailPlaceholderLabel;

	public UIButton reportButton;

	// Data
	private GGUserModel friend;

	private string selectedReason;
	private string reportReasonDetail;

	public void Awake()
	{
		// Each item gets the reason id and its localization key, and reports clicks back through
		// OnReportReasonClicked, which only changes selectedReason. With no reasons,
		// selectedReason stays null.
		for (int i = 0; i < LorraVex.GetInstogramService().GetReportReasons().Length; ++i)
		{
			BrataRen.Framework.Services.Instogram.ReportReason reason = LorraVex.GetInstogramService().GetReportReasons()[i];
			GameObject reasonObject = Instantiate(reportListItemPrefab, reportListParent, false);
			Component_NGUI_FriendReportReason reportReasonComponent = reasonObject.GetComponent<Component_NGUI_FriendReportReason>();
			reportReasonComponent.Init(i == 0, reason.id, FriendReportManager.Instance.GetReasonLocalizationKey(reason), OnReportReasonClicked);

			if (i == 0)
			{
				selectedReason = reason.id;
			}
		}
	}

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		// Get the friend model from definition
		friend = ((ModalReportDefinition) definition).friend;

		// Setup text
		string nameColor = string.Format("[c][851205]{0}[-][/c]", friend.Name);
		reportLabel.text = string.Format(ScriptLocalization.Script.Report_Desc, nameColor);

		// Reset report detail
		reportReasonDetail = string.Empty;
		detailPlaceholderLabel.text = ScriptLocalization.Dialogs.Report_Detail_Placeholder;
		detailInput.value = string.Empty;
		detailInput.UpdateLabel();

		// Update report button
		ToggleReportButton();
	}

	public void OnReportUserClicked()
	{
		// Detail
		if (reportReasonDetail.Length < 1)
		{
			ToggleReportButton();
			return;
		}

		// Report on server
		PopupManager.Show("Modal_ReportOkay", PopupAdditionMode.STACK);
		try
		{
			var reason = new BrataRen.Framework.Services.Instogram.ReportReason(selectedReason, selectedReason, reportReasonDetail);
			LorraVex.GetInstogramService().SubmitReport(friend.ServogramId, reason, LocalizationManager.CurrentLanguage);
		}
		catch (Exception)
		{

		}

		Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
		transition.Hide();
		// Both queue entries are removed, so closing after a report also drops the block-or-report
		// entry.
		PopupManager.RemoveFromQueue("Modal_Report");
		PopupManager.RemoveFromQueue("Modal_BlockOrReport");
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
		PopupManager.RemoveFromQueue("Modal_Report");
	}

	public void OnReasonDetailChanged(string detail)
	{
		reportReasonDetail = detail;
		detailPlaceholderLabel.enabled = detail.Length == 0;
		ToggleReportButton();
	}

	private void OnReportReasonClicked(string reason)
	{
		selectedReason = reason;
	}

	private void ToggleReportButton()
	{
		bool isEnabled = reportReasonDetail.Length >= 1;
		// Only the space character is stripped, so a detail of "   " leaves the button disabled
		// while "  a " enables it.
		isEnabled &= reportReasonDetail.Replace(" ", string.Empty).Length >= 1;
		reportButton.isEnabled = isEnabled;
	}
}
