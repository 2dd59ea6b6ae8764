// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): it holds no key and refuses every receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }

        DateTime purchaseDate { get; }

        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        private readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.appBundleId = appBundleId;
        }

        /// <summary>Throws for every receipt: with no store key, no receipt can be shown to be genuine.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("No store key to validate a receipt for " + appBundleId);
        }
    }

    /// <summary>The obfuscated Google Play key: none is held here.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }

    /// <summary>The obfuscated Apple root certificate: none is held here.</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }
}
