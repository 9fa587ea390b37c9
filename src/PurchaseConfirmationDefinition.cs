/*
 * Carries the chest id to the victory chest room purchase confirmation modal.
 */
namespace BrataRen.MergeDragons.Components {
public class PurchaseConfirmationDefinition : ModalDialogDefinition
{
	public readonly int ChestId;
	public PurchaseConfirmationDefinition( int chestId ) : base( GameState_ModalDialog.ModalDialog_VictoryChestRoom_PurchaseConfirmation )
	{
		ChestId = chestId ;
	}
}
}
