// Stand-in for the QLM licensing library (client of a licence server), written from the calls in 005's
// QlmLicenseValidator: only those members. It always refuses: no key validates, the local key store stays
// empty, activation and release are answered with an error, and no feature is enabled.
using System;
using System.Security;
using System.Xml.Linq;

namespace QlmLicenseLib
{
    public enum EStoreKeysTo
    {
    }

    [Flags]
    public enum EStoreKeysOptions
    {
    }

    public enum ELicenseType
    {
    }

    public interface ILicenseInfo
    {
        string ComputerKey { get; }
    }

    public class LicenseInfo : ILicenseInfo
    {
        public string ComputerKey { get; internal set; } = string.Empty;
    }

    public class QlmLicense
    {
        /// <summary>
        /// Status bits as the validator reads them from GetStatus(): 32 is an invalid key.
        /// </summary>
        private const int InvalidKeyStatus = 32;

        private int _status;

        public int ProductId { get; private set; }
        public string ProductName { get; private set; }
        public string PublicKey { get; set; }
        public EStoreKeysTo StoreKeysLocation { get; set; }
        public EStoreKeysOptions StoreKeysOptions { get; set; }
        public string CommunicationEncryptionKey { get; set; }
        public string DefaultWebServiceUrl { get; set; }
        public string CultureName { get; set; }
        public ELicenseType LicenseType { get; private set; }
        public int DaysLeft => 0;
        public DateTime ExpiryDate => DateTime.MinValue;

        public void DefineProduct(int productId, string productName, int majorVersion, int minorVersion, string encryptionKey, string guid)
        {
            ProductId = productId;
            ProductName = productName;
        }

        /// <summary>
        /// The licence server answers, and refuses every request.
        /// </summary>
        public bool PingEx(string webServiceUrl, out string response, out DateTime serverDate)
        {
            response = Refusal("The licence server refuses every request.");
            serverDate = DateTime.Now;
            return true;
        }

        public void ActivateLicense(string webServiceUrl, string activationKey, string computerId, string computerName, string version, string userData, out string response)
        {
            response = Refusal($"The activation key '{activationKey}' is not valid for {ProductName}.");
        }

        public void ReleaseLicense(string webServiceUrl, string activationKey, string computerId, out string response)
        {
            response = Refusal("No licence is activated on this computer.");
        }

        public bool IsLicenseKeyRevoked(string webServiceUrl, string activationKey)
        {
            return true;
        }

        public bool IsIllegalComputer(string webServiceUrl, string activationKey, string computerKey, string computerId, string computerName, string version, out string response)
        {
            response = Refusal("This computer is not registered.");
            return true;
        }

        /// <summary>
        /// Reads an answer of this stand-in: success only when it holds no error, which never
        /// happens.
        /// </summary>
        public bool ParseResults(string response, ref ILicenseInfo licenseInfo, ref string message)
        {
            var error = XElement.Parse(response).Element("error");
            message = error?.Value ?? string.Empty;
            return error == null;
        }

        /// <summary>
        /// The local store holds no keys: nothing was ever validated, so nothing was stored.
        /// </summary>
        public void ReadKeys(ref string activationKey, ref string computerKey)
        {
        }

        public void StoreKeys(string activationKey, string computerKey)
        {
            throw new SecurityException("Keys that did not validate are not stored.");
        }

        public void DeleteKeys(out string errorMessage)
        {
            errorMessage = string.Empty;
        }

        public string ValidateLicenseEx(string key, string computerId)
        {
            return ValidateLicense(key);
        }

        public string ValidateLicense(string key)
        {
            _status = InvalidKeyStatus;
            LicenseType = default(ELicenseType);
            return $"The license key '{key}' is invalid.";
        }

        public int GetStatus()
        {
            return _status;
        }

        public bool IsFeatureEnabledEx(int featureSet, int feature)
        {
            return false;
        }

        private static string Refusal(string message)
        {
            return new XElement("QuickLicenseManager", new XElement("error", message)).ToString();
        }
    }
}
