using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;

// The first question before the player's data is deleted (yes goes on to the second, DeleteMyDataConfirmationDialog).
public class DeleteMyDataDialog : MonoBehaviour, IGDPRControllerAware
{
	[SerializeField]
	private TMPro.TextMeshProUGUI title;
	[SerializeField]
	private TMPro.TextMeshProUGUI body;
	[SerializeField]
	private TMPro.TextMeshProUGUI confirmationBody;

	[SerializeField]
	private Button yesButton;
	[SerializeField]
	private Button cancelButton;

	protected GDPRDialogController dialogController;

	protected virtual string PhrasePrefix { get { return "DeleteMyData_"; } }

	void Awake() {
		Retranslate();
		yesButton.onClick.AddListener(() => Answer(true));
		cancelButton.onClick.AddListener(() => Answer(false));
	}

	public void Retranslate() {
		title.text = Translator.Instance.GetPhrase(PhrasePrefix + "Title");
		body.text = Translator.Instance.GetPhrase(PhrasePrefix + "Body");
		confirmationBody.text = Translator.Instance.GetPhrase(PhrasePrefix + "ConfirmationBody");
		yesButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase(PhrasePrefix + "Yes");
		cancelButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase(PhrasePrefix + "Cancel");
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

	public virtual GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.DeleteMyData;
	}

	protected virtual void Answer(bool confirmed) {
		dialogController.HideDialogWithDeleteMyDataRequestResult(confirmed);
	}
}
