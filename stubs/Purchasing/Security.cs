// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and the generated
// GooglePlayTangle/AppleTangle key classes. Only receipts made by the billing stand-in validate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        private class Receipt : IPurchaseReceipt
        {
            public string transactionID { get; set; }
            public string productID { get; set; }
            public DateTime purchaseDate { get; set; }
        }

        private static readonly Dictionary<string, Receipt> s_Made = new Dictionary<string, Receipt>();

        /// <summary>
        /// The keys and bundle id are ignored in this stub, unlike Unity IAP, which checks each
        /// receipt's signature against them; here only receipts returned by MakeReceipt validate.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        internal static string MakeReceipt(string productId)
        {
            Receipt r = new Receipt { transactionID = Guid.NewGuid().ToString(), productID = productId, purchaseDate = DateTime.UtcNow };
            string text = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + r.transactionID + "\",\"Payload\":\"" + productId + "\"}";
            s_Made[text] = r;
            return text;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Receipt r;
            if (unityIAPReceipt == null || !s_Made.TryGetValue(unityIAPReceipt, out r))
            {
                throw new IAPSecurityException("Receipt not made by the billing stand-in");
            }
            return new IPurchaseReceipt[] { r };
        }
    }
}
