/*
 * Confirmation dialog with a localized title, body and OK button. The GDPR dialog controller
 * injects itself and shows and hides it through RequestShow and RequestHide, and OK asks that
 * controller to hide with false. RequestShow ignores its options.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;

public class SuccessDialog : MonoBehaviour, IGDPRControllerAware
{
	[SerializeField]
	private TMPro.TextMeshProUGUI successTitle;
	[SerializeField]
	private TMPro.TextMeshProUGUI successBody;

	[SerializeField]
	private Button okButton;
	
	private GDPRDialogController dialogController;

	/// <summary>
	/// Fonts and labels are set before the listener is attached, so the dialog is localized before
	/// it is first drawn.
	/// </summary>
	void Awake() {
		Retranslate();
		okButton.onClick.AddListener(OnOk);
	}

	public void Retranslate() {
		if (Translator.Instance.NeedsCustomFont) {
			TMPro.TextMeshProFont customFontAsset = Translator.Instance.GetCustomFontAsset();
			successTitle.font = customFontAsset;
			successBody.font = customFontAsset;
		}

		successTitle.text = Translator.Instance.GetPhrase("Success_Title");
		successBody.text = Translator.Instance.GetPhrase("Success_Body");

		okButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Success_Ok");
	}

	public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
		dialogController = i_dialogController;
	}

	public GDPRDialogController GetGDPRDialogController() {
		return dialogController;
	}

	public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
		gameObject.SetActive(true);
		return true;
	}

	public bool RequestHide() {
		gameObject.SetActive(false);
		return true;
	}

	public GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.Success;
	}

	/// <summary>
	/// Passes false, the same value the privacy menu's terms and policy buttons pass.
	/// </summary>
	private void OnOk() {
		dialogController.HideDialog(false);
	}
}
