// Stand-in for the phone's app store billing (in-app purchase). It always answers unpaid: the purchase
// fails as a cancelled one. Only a test's own in-process call (TestPaidReceipt) can make it pay.
using System;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        /// <summary>Set only by a test: the receipt the next purchase answers with.</summary>
        public static string TestPaidReceipt;

        /// <summary>Buys the product; the answer comes on the next frame, as a store's would.</summary>
        public static void Purchase(string productId, Action<string> onPaid, Action<string> onFailed)
        {
            string receipt = TestPaidReceipt;
            TestPaidReceipt = null;
            GameObject host = new GameObject("AppStorePurchase");
            host.AddComponent<PurchaseAnswer>().answer = () =>
            {
                if (receipt != null) onPaid(receipt);
                else onFailed("UserCancelled");
                Object.Destroy(host);
            };
        }

        class PurchaseAnswer : MonoBehaviour
        {
            public Action answer;
            void Update()
            {
                if (answer != null) { Action a = answer; answer = null; a(); }
            }
        }
    }
}
