using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.UI;

// A request failed, or needs a connection there is none of (CONNECTION_ERROR); OK closes it.
public class ErrorDialog : DeletedDataDialog
{
	public override bool RequestShow(Dictionary<DialogOptions, object> options = null) {
		bool connection = options != null && options.ContainsKey(DialogOptions.CONNECTION_ERROR) && (bool)options[DialogOptions.CONNECTION_ERROR];
		Retranslate(connection ? "Connection_Error_" : "Error_");
		gameObject.SetActive(true);
		return true;
	}

	public override GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.Error;
	}

	protected override void OnOk() {
		dialogController.HideDialog(true);
	}
}
