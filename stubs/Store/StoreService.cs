// Billing service stand-in (in-app purchases), written for this build: nothing is paid or owned
// unless a test's own call to MarkPaid says so. Answers come at once on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Store
{
    public static class StoreService
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>done(true) only for a product marked paid.</summary>
        public static void Purchase(string productId, Action<bool> done)
        {
            bool ok;
            lock (paid)
            {
                ok = productId != null && paid.Contains(productId);
            }
            Debug.Log("Store: purchase " + productId + (ok ? " paid" : " not paid"));
            done?.Invoke(ok);
        }

        /// <summary>done(the products marked paid).</summary>
        public static void Restore(Action<IEnumerable<string>> done)
        {
            string[] owned;
            lock (paid)
            {
                owned = paid.ToArray();
            }
            Debug.Log("Store: restore, " + owned.Length + " owned");
            done?.Invoke(owned);
        }

        /// <summary>Only for a test's own call: the product counts as paid from now on.</summary>
        public static void MarkPaid(string productId)
        {
            lock (paid)
            {
                paid.Add(productId);
            }
        }

        /// <summary>Forgets every paid product (for tests).</summary>
        public static void Reset()
        {
            lock (paid)
            {
                paid.Clear();
            }
        }
    }
}
