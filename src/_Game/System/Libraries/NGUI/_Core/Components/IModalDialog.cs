/*
 * Implemented by dialogs that configure themselves from a ModalDialogDefinition.
 */
namespace BrataRen.MergeDragons.Components
{
	public interface IModalDialog
	{
		void InitFromDefinition(ModalDialogDefinition def);
	}
}
