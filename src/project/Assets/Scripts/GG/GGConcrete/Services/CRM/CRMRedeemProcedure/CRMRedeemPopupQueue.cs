/*
 * Holds redeemed gifts in arrival order until they can be shown. Consume drains them all at once,
 * and OnEnterCamp shows every pending gift in one stacked modal that a tap outside it cannot
 * close.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons.UI;

namespace BrataRen.MergeDragons
{
    public class CRMRedeemPopupQueue
    {
        private readonly Queue<RedeemGiftData> queue = new Queue<RedeemGiftData>();

        public CRMRedeemPopupQueue()
        {
        }

        public void Add(RedeemGiftData data)
        {
            queue.Enqueue(data);
        }

        public RedeemGiftData[] Consume()
        {
            var consumed = queue.ToArray();
            queue.Clear();
            return consumed;
        }

        public void OnEnterCamp()
        {
            // An empty queue shows nothing.
            if (queue.Any()) 
            {
                PopupManager.Show(new CRMRedeemModalDefintion(Consume()).SetExternalTapClose(false), PopupAdditionMode.STACK);
            }
        }
    }
}
