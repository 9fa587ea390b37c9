/*
 * Passes the bought premium currency pack to the dialog named in the base constructor.
 */
using BrataRen.MergeDragons;

public class BoughtGemsPopupDefinition : ModalDialogDefinition
{
    public PremiumCurrencyPackDefinition Defintion;

    public BoughtGemsPopupDefinition(PremiumCurrencyPackDefinition defintion)
            : base("ModalDialogBoughtGems")
    {
        Defintion = defintion;
    }

}
