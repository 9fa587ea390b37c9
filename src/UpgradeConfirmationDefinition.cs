/*
 * Carries the items, bonus quantity and premium cost that the upgrade confirmation modal displays,
 * and opens that modal through the base definition.
 */
using BrataRen.MergeDragons.Components;

public class UpgradeConfirmationDefinition : ModalDialogDefinition
{
	public MatchObjectDefinition FromDefinition ;
	public MatchObjectDefinition ToDefinition ;
	public MatchObjectDefinition BonusItem ;
	public int BonusQuantity ;
    /// <summary>
    /// Compared against the premium balance to colour the modal's cost label.
    /// </summary>
    public int UpgradeCost;

	public UpgradeConfirmationDefinition( MatchObjectDefinition fromDefinition, 
		MatchObjectDefinition toDefinition,
		MatchObjectDefinition bonusItem, int bonusQuantity, int upgradeCost )
		: base( GameState_ModalDialog.ModalUpgradeConfirm )
	{
		FromDefinition = fromDefinition ;
		ToDefinition = toDefinition ;
		BonusItem = bonusItem ;
		BonusQuantity = bonusQuantity ;
		this.UpgradeCost = upgradeCost;
	}
}
