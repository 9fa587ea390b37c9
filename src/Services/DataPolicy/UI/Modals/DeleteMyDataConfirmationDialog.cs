// The second question before the player's data is deleted: yes sends the request.
public class DeleteMyDataConfirmationDialog : DeleteMyDataDialog
{
	protected override string PhrasePrefix { get { return "DeleteMyDataConfirmation_"; } }

	public override GDPRDialogController.DialogType GetDialogType() {
		return GDPRDialogController.DialogType.DeleteMyDataConfirmation;
	}

	protected override void Answer(bool confirmed) {
		dialogController.HideDialogWithDeleteMyDataResult(confirmed);
	}
}
