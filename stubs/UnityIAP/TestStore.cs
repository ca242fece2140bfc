// Stand-in for Unity IAP: the one test-only switch of the billing stand-in. The store answers
// UNPAID unless a test calls TestStore.AllowPurchases(true); nothing else turns it on (no setting,
// environment variable, file or date), and the host program never calls it.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class TestStore
    {
        /// <summary>The receipt every purchase processed while purchases are allowed carries.</summary>
        public const string Receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"TEST-TRANSACTION\",\"Payload\":\"TEST-RECEIPT\"}";

        internal static bool purchasesAllowed;
        internal static readonly List<string> pending = new List<string>();
        internal static readonly List<string> completed = new List<string>();

        /// <summary>
        /// FOR TESTS ONLY. true: InitiatePurchase calls ProcessPurchase with the product carrying
        /// Receipt. false (the start state): it reports the payment declined. Either call forgets the
        /// purchases recorded so far.
        /// </summary>
        public static void AllowPurchases(bool allow)
        {
            purchasesAllowed = allow;
            pending.Clear();
            completed.Clear();
        }

        /// <summary>Ids of purchases ProcessPurchase left Pending and nobody has confirmed yet.</summary>
        public static IReadOnlyList<string> PendingPurchases { get { return pending; } }

        /// <summary>Ids of purchases completed (answered Complete, or confirmed after Pending), in order.</summary>
        public static IReadOnlyList<string> CompletedPurchases { get { return completed; } }
    }
}
