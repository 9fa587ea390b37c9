/*
 * Shows a localized notice whose body depends on whether the player is new or existing, and
 * reports acceptance to the GDPR dialog controller. The controller injects itself through
 * SetGDPRDialogController and drives visibility with RequestShow and RequestHide. Accept clicks
 * reach OnAccept, which asks the controller to hide with a positive terms-of-service result.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;

public class NoticeDialog : MonoBehaviour, IGDPRControllerAware
{
	[SerializeField]
	private TMPro.TextMeshProUGUI noticeTitle;
	[SerializeField]
	private TMPro.TextMeshProUGUI noticeBody;

	[SerializeField]
	private Button acceptButton;
	
	[SerializeField]
	private Image logo;
	
	private GDPRDialogController dialogController;
	/// <summary>
	/// Chooses between the two body phrases; false until RequestShow receives the existing-player
	/// option set to true.
	/// </summary>
	private bool showForExistingPlayers = false;

	void Awake() {
        // A logo found in Resources replaces the scene sprite; if it or the Image is missing, the
        // sprite set in the scene stays.
        Sprite logoSprite = Resources.Load<Sprite>("GDPRAssets/logo");

        if (logoSprite != null && logo != null) {
            logo.sprite = logoSprite;
        }

		Retranslate();

		acceptButton.onClick.AddListener(OnAccept);
        Debug.Log("NoticeDialog=====");
        OnAccept();
	}

	public void Retranslate() {
		if (Translator.Instance.NeedsCustomFont) {
			TMPro.TextMeshProFont customFontAsset = Translator.Instance.GetCustomFontAsset();
			noticeTitle.font = customFontAsset;
			noticeBody.font = customFontAsset;
		}

		string appName = Application.productName;

		noticeTitle.text = Translator.Instance.GetPhrase("Notice_Title");

		if (!showForExistingPlayers) {
			// The new-player phrase takes one format argument; the existing-player phrase takes
			// the app name first and the same fixed string second.
			noticeBody.text = Translator.Instance.GetPhrase("Notice_BodyForNewPlayers", new object[]{"Wellezo"});
		} else {
			noticeBody.text = Translator.Instance.GetPhrase("Notice_BodyForExistingPlayers", new object[]{appName, "Wellezo"});
		}

		acceptButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Notice_Accept");
	}

	public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
		dialogController = i_dialogController;
	}

	public GDPRDialogController GetGDPRDialogController() {
		return dialogController;
	}

	public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
		// The option counts only when present and true, and its value must be a boxed bool or the
		// cast throws; any other call resets the flag to false. Retranslate runs next so the body
		// matches the new flag.
		showForExistingPlayers = options != null && options.ContainsKey(DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO) && (bool)options[DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO];
		Retranslate();
		gameObject.SetActive(true);

		return true;
	}

	public GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.Notice;
	}

	public bool RequestHide() {
		gameObject.SetActive(false);
		return true;
	}

	private void OnAccept() {
		dialogController.HideDialogWithTermsOfServiceResult(true);
	}
}
