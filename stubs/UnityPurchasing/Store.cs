// Stand-in for the device's store behind Unity IAP (Google Play): it takes no payment, so every purchase is declined.
// Only a test's own call (PayNextPurchase) has it answer the next purchase paid, with a receipt of its own making.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        static bool s_payNext;

        /// <summary>For tests only: the next purchase is answered paid.</summary>
        public static void PayNextPurchase() { s_payNext = true; }

        /// <summary>The store's answer: the product bought, with its receipt; null when declined.</summary>
        public static Product Purchase(Product product)
        {
            if (!s_payNext || product == null)
                return null;
            s_payNext = false;
            string transactionID = Guid.NewGuid().ToString("N");
            string receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
            return new Product(product.definition, product.metadata, receipt, transactionID);
        }
    }
}
