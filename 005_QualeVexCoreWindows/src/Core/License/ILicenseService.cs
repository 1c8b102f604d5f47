namespace QualeVex.Core.License
{
    using System;

    /// <summary>
    /// The product licence: its state, and activation and release of a key.
    /// </summary>
    public interface ILicenseService
    {
        string ActivationKey { get; }

        string ComputerKey { get; }

        string ComputerId { get; }

        int DaysLeft { get; }

        DateTime ExpirationDate { get; }

        LicenseEdition LicenseEdition { get; }

        LicenseModel LicenseModel { get; }

        LicenseStatus LicenseStatus { get; }

        string Message { get; }

        bool MayUseLicenseServer { get; }

        bool IsLicenseServerReachable { get; }

        void ActivateLicenseOnline(string activationKey);

        void ActivateLicenseOffline(string activationKey, string computerKey);

        void ValidateLicenseAtStartup();

        bool ReleaseLicense(out string message);

        bool PingLicenseServer();
    }
}
