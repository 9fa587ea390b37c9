/*
 * Defines the ModalCRMRedeemItems dialog and carries the redeemed gifts it lists, as the caller
 * passes them in.
 */
using BrataRen.Framework.Services.CRMService;

namespace BrataRen.MergeDragons.UI
{
    public class CRMRedeemModalDefintion : ModalDialogDefinition
    {
        public RedeemGiftData[] Items;

        public CRMRedeemModalDefintion(RedeemGiftData[] items) : base("ModalCRMRedeemItems")
        {
            this.Items = items;
        }
    }
}
