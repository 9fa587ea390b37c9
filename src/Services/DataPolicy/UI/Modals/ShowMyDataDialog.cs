/*
 * Collects an email address for a show-my-data request and hands it to the GDPR dialog controller.
 * RequestShow clears the field and optionally shows the email error. Update hides that error once
 * the field text changes, and OnSubmit shows it again when the address fails isValidEmail.
 * Enter-code goes on even with an invalid address, sent as null, while Submit leaves the dialog
 * only with a valid one.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;

public class ShowMyDataDialog : MonoBehaviour, IGDPRControllerAware
{
	[SerializeField]
	private TMPro.TextMeshProUGUI showMyDataTitle;
	[SerializeField]
	private TMPro.TextMeshProUGUI showMyDataBody;
	[SerializeField]
	private TMPro.TextMeshProUGUI emailTitle;
	[SerializeField]
	private InputField emailInputField;

	[SerializeField]
	private Button enterCodeButton;

	[SerializeField]
	private Button submitButton;

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Text errorMessage;
	

	private GDPRDialogController dialogController;

	/// <summary>
	/// Field text as of the last Update, compared each frame to detect edits.
	/// </summary>
	private string currentText = string.Empty;
	
	void Awake() {
		Retranslate();
		enterCodeButton.onClick.AddListener(OnEnterCode);
		submitButton.onClick.AddListener(OnSubmit);
		closeButton.onClick.AddListener(OnClose);

	}

	void Update() {
		// Any change, including clearing the field, hides an active error message.
		if (currentText != emailInputField.text) {
			currentText = emailInputField.text;
			if (errorMessage.gameObject.activeSelf) {
				errorMessage.gameObject.SetActive(false);
			}
		}
	}

	public void Retranslate() {
		if (Translator.Instance.NeedsCustomFont) {
			TMPro.TextMeshProFont customFontAsset = Translator.Instance.GetCustomFontAsset();
			showMyDataTitle.font = customFontAsset;
			showMyDataBody.font = customFontAsset;
			emailTitle.font = customFontAsset;
		}

		showMyDataTitle.text = Translator.Instance.GetPhrase("ShowMyData_Title");
		showMyDataBody.text = Translator.Instance.GetPhrase("ShowMyData_Body");
		emailTitle.text = Translator.Instance.GetPhrase("ShowMyData_EmailTitle");
		enterCodeButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("ShowMyData_EnterCode");
		submitButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("ShowMyData_Submit");

		errorMessage.text = Translator.Instance.GetPhrase("ShowMyData_EmailMessage");
	}

	public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
		dialogController = i_dialogController;
	}

	public GDPRDialogController GetGDPRDialogController() {
		return dialogController;
	}

	public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
		emailInputField.text = string.Empty;

		if (options != null && options.ContainsKey(DialogOptions.SHOW_ENTER_EMAIL_ERROR) && (bool)options[DialogOptions.SHOW_ENTER_EMAIL_ERROR]) {
			errorMessage.gameObject.SetActive(true);
		} else {
			errorMessage.gameObject.SetActive(false);
		}
		gameObject.SetActive(true);
		return true;
	}

	public bool RequestHide() {
		gameObject.SetActive(false);
		return true;
	}

	public GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.ShowMyData;
	}

	private bool isValidEmail(string email) {
		if (string.IsNullOrEmpty(email)) {
			return false;
		}

		Regex regex = new Regex(@"^([\w\.\+-]+@([\w-]+\.)+[\w-]{2,})?$");
        if (!regex.IsMatch(email)) {
			return false;
		}

		return true;
	}

	private void OnEnterCode() {
		string email = emailInputField.text;
		if (!isValidEmail(email)) {
			// An invalid or empty address is sent as null rather than blocking the request.
			email = null;
		}

		dialogController.HideDialogWithEnterCodeRequest(email);
	}

	private void OnSubmit() {
		string email = emailInputField.text;
		// Invalid input keeps the dialog open and shows the error; only a valid address reaches
		// the controller.
		if (!isValidEmail(email)) {
			errorMessage.gameObject.SetActive(true);
		} else {
			dialogController.HideDialogWithShowMyDataResult(email);
		}
	}

	private void OnClose() {
		dialogController.HideDialog(true);
	}
	
}
