/*
 * Menu dialog that routes each button to the GDPR dialog controller: terms of service and privacy
 * policy open requests, the delete-my-data and consent dialogs, a show-my-data request, and close.
 * RequestShow configures it from an options dictionary, hiding the consent button and shrinking
 * the panel when consent is skipped. It also stores the consent status so the consent dialog can
 * be opened with it later. Labels are set by Retranslate in Awake, before the listeners are
 * attached.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;

public class PrivacySettingsDialog : MonoBehaviour, IGDPRControllerAware
{
	[SerializeField]
	private Button termsOfServiceButton;

	[SerializeField]
	private Button privacySettingsButton;

	[SerializeField]
	private Button changeConsentStatusButton;

	[SerializeField]
	private Button deleteMyDataButton;

	[SerializeField]
	private Button showMyDataButton;

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Image logo;
	
	private GDPRDialogController dialogController;
	/// <summary>
	/// Last status passed to RequestShow; OnChangeConsentStatus forwards it unchanged to the
	/// consent dialog.
	/// </summary>
	private ConsentStatus consentStatus = ConsentStatus.NO_RESPONSE;

	void Awake() {

        Sprite logoSprite = Resources.Load<Sprite>("GDPRAssets/logo");

        if (logoSprite != null && logo != null) {
            logo.sprite = logoSprite;
        }

		Retranslate();

		termsOfServiceButton.onClick.AddListener(OnTermsOfService);
		privacySettingsButton.onClick.AddListener(OnPrivacySettings);
		changeConsentStatusButton.onClick.AddListener(OnChangeConsentStatus);
		deleteMyDataButton.onClick.AddListener(OnDeleteMyData);
		showMyDataButton.onClick.AddListener(OnShowMyData);
		closeButton.onClick.AddListener(OnClose);
	}

	public void Retranslate() {
		termsOfServiceButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("PrivacySettings_TermsOfService");
		privacySettingsButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("PrivacySettings_PrivacySettings");
		changeConsentStatusButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("PrivacySettings_ChangeConsentStatus");
		deleteMyDataButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("PrivacySettings_DeleteMyData");
		showMyDataButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("PrivacySettings_ShowMyData");
	}

	public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
		dialogController = i_dialogController;
	}

	public GDPRDialogController GetGDPRDialogController() {
		return dialogController;
	}

	public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		// SKIP_CONSENT must hold a boxed bool. Present and true hides the consent button and sets
		// the panel height to 547; otherwise the button is shown and the height set to 647. Width
		// is kept as is.
		if (options != null && options.ContainsKey(DialogOptions.SKIP_CONSENT) && (bool)options[DialogOptions.SKIP_CONSENT]) {
			changeConsentStatusButton.gameObject.SetActive(false);
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 547);
		} else {
			changeConsentStatusButton.gameObject.SetActive(true);
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 647);
		}

		// A missing CONSENT_STATUS resets the status to NO_RESPONSE instead of keeping the value
		// from an earlier show; a value of another type makes the cast throw.
		consentStatus = options != null && options.ContainsKey(DialogOptions.CONSENT_STATUS) ? (ConsentStatus)options[DialogOptions.CONSENT_STATUS] : ConsentStatus.NO_RESPONSE;

		gameObject.SetActive(true);

		return true;
	}

	public bool RequestHide() {
		gameObject.SetActive(false);
		return true;
	}

	public GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.PrivacySettings;
	}

	private void OnTermsOfService() {
		dialogController.HandleTermsOfServiceOpenRequest(GDPRDialogController.DialogType.PrivacySettings);
		// The open request is sent before this dialog is hidden, and HideDialog gets false here,
		// unlike OnClose, which passes true.
		dialogController.HideDialog(false);
	}

	private void OnPrivacySettings() {
		dialogController.HandlePrivacyPolicyOpenRequest(GDPRDialogController.DialogType.PrivacySettings);
		dialogController.HideDialog(false);
	}

	private void OnDeleteMyData() {
		// Asks the controller for the delete dialog; this handler does not call HideDialog itself.
		dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyData);
	}

	private void OnShowMyData() {
		dialogController.HideDialogWithShowMyDataRequest();
	}

	private void OnChangeConsentStatus() {
		dialogController.ShowDialog(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object>{
					{ DialogOptions.CONSENT_STATUS, consentStatus }
				});
	}

	private void OnClose() {
		dialogController.HideDialog(true);
	}
}
