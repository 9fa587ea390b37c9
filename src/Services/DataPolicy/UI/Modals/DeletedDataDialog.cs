using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;

// Said after the data is deleted (its OK quits the app), and when a request fails (ErrorDialog).
public class DeletedDataDialog : MonoBehaviour, IGDPRControllerAware
{
	[SerializeField]
	private TMPro.TextMeshProUGUI title;
	[SerializeField]
	private TMPro.TextMeshProUGUI body;

	[SerializeField]
	private Button okButton;
	[SerializeField]
	private Text okLabel;

	protected GDPRDialogController dialogController;

	void Awake() {
		okButton.onClick.AddListener(OnOk);
	}

	protected void Retranslate(string phrasePrefix) {
		title.text = Translator.Instance.GetPhrase(phrasePrefix + "Title");
		body.text = Translator.Instance.GetPhrase(phrasePrefix + "Body");
		okLabel.text = Translator.Instance.GetPhrase(phrasePrefix + "Ok");
	}

	public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
		dialogController = i_dialogController;
	}

	public GDPRDialogController GetGDPRDialogController() {
		return dialogController;
	}

	public virtual bool RequestShow(Dictionary<DialogOptions, object> options = null) {
		Retranslate("DeletedData_");
		gameObject.SetActive(true);
		return true;
	}

	public bool RequestHide() {
		gameObject.SetActive(false);
		return true;
	}

	public virtual GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.DeletedData;
	}

	protected virtual void OnOk() {
		dialogController.HideDialogWithDeletedDataResult();
	}
}
