/*
 * Wraps a QLM license validator to report license status, edition, model and keys, and passes
 * activation, validation, release and server pings on to it. The constructor starts
 * InitializeAsync, which waits for the settings, builds and stores the validator, then runs
 * startup validation. Until the validator is stored, the properties return defaults and edition
 * and model report Unknown. The action methods dereference the validator, so callers await
 * Initialization first.
 */
namespace QualeVex.Core.Windows.License.Qlm
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using global::QualeVex.Core.License;
    using global::log4net;
    using global::QualeVex.Core.Service;

    /// <inheritdoc cref="ILicenseService"/>
    internal class QlmLicenseService : ILicenseService, IAsyncInitialization
    {
        private readonly IQlmProductSettings _productSettings;
        private readonly IQlmSettings _settings;
        private readonly ICallHomePolicy _callHomePolicy;

        /// <inheritdoc />
        public QlmLicenseService(IQlmProductSettings productSettings, IQlmSettings settings, ICallHomePolicy callHomePolicy)
        {
            _productSettings = productSettings ?? throw new ArgumentNullException(nameof(productSettings));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _callHomePolicy = callHomePolicy ?? throw new ArgumentNullException(nameof(callHomePolicy));
            // Starting the work here keeps construction from blocking; any failure in it surfaces
            // only when Initialization is awaited.
            Initialization = InitializeAsync();
        }

        /// <summary>
        /// True whenever the status is Unknown or orders below it, which includes the time before
        /// the validator exists; edition and model then report Unknown instead of reading the
        /// license.
        /// </summary>
        private bool MaskLicenseAttributes => LicenseStatus <= LicenseStatus.Unknown;

        private QlmLicenseValidator LicenseValidator { get; set; }

        public Task Initialization { get; }

        /// <summary>
        /// Formatted in chunks of five, e.g. a 12-character key becomes AAAAA-BBBBB-CC; null until
        /// the validator exists.
        /// </summary>
        public string ActivationKey => FormattedLicenseKey(LicenseValidator?.ActivationKey, 5);

        public string ComputerKey => FormattedLicenseKey(LicenseValidator?.ComputerKey, 5);

        public string ComputerId => _settings.QlmComputerId;

        public int DaysLeft => LicenseValidator?.QlmLicense.DaysLeft ?? 0;

        public DateTime ExpirationDate => LicenseValidator?.QlmLicense.ExpiryDate ?? DateTime.Now;

        public LicenseEdition LicenseEdition
        {
            get
            {
                if (MaskLicenseAttributes)
                {
                    return LicenseEdition.Unknown;
                }

                // Checked from highest to lowest, so a license with both Enterprise and Standard
                // enabled reports Enterprise; with none of them enabled it is Basic.
                if (IsFeatureEnabled(QlmProductFeatures.Enterprise))
                {
                    return LicenseEdition.Enterprise;
                }

                if (IsFeatureEnabled(QlmProductFeatures.Professional))
                {
                    return LicenseEdition.Professional;
                }

                if (IsFeatureEnabled(QlmProductFeatures.Standard))
                {
                    return LicenseEdition.Standard;
                }

                return LicenseEdition.Basic;
            }
        }

        public LicenseModel LicenseModel
        {
            get
            {
                if (MaskLicenseAttributes)
                {
                    return LicenseModel.Unknown;
                }

                if (IsFeatureEnabled(QlmProductFeatures.Trial))
                {
                    return LicenseModel.Trial;
                }

                // Reached only when attributes are unmasked, which implies a stored validator, so
                // LicenseValidator is not null here.
                return LicenseValidator.IsTimeLimited ? LicenseModel.TimeLimited : LicenseModel.Perpetual;
            }
        }

        public LicenseStatus LicenseStatus => LicenseValidator?.LicenseStatus ?? LicenseStatus.Unknown;

        public string Message => LicenseValidator?.Message ?? string.Empty;

        public bool MayUseLicenseServer => _callHomePolicy.UseLicenseServer;

        public bool IsLicenseServerReachable => LicenseValidator?.IsLicenseserverReachable ?? false;

        /// <summary>
        /// Rejects null and empty keys; a whitespace-only key still goes to the validator, which
        /// must already be set by Initialization.
        /// </summary>
        public void ActivateLicenseOnline(string activationKey)
        {
            if (activationKey == null)
            {
                throw new ArgumentNullException(nameof(activationKey));
            }

            if (activationKey == string.Empty)
            {
                throw new ArgumentException("Invalid activation key.", nameof(activationKey));
            }

            LicenseValidator.ActivateLicenseOnline(activationKey);
        }

        public void ActivateLicenseOffline(string activationKey, string computerKey)
        {
            if (activationKey == null)
            {
                throw new ArgumentNullException(nameof(activationKey));
            }

            if (computerKey == null)
            {
                throw new ArgumentNullException(nameof(computerKey));
            }

            if (activationKey == string.Empty)
            {
                throw new ArgumentException("Invalid activation key.", nameof(activationKey));
            }

            if (computerKey == string.Empty)
            {
                throw new ArgumentException("Invalid computer key.", nameof(computerKey));
            }

            LicenseValidator.ActivateLicenseOffline(activationKey, computerKey);
        }

        public void ValidateLicenseAtStartup()
        {
            LicenseValidator.ValidateLicenseAtStartup();
        }

        public bool ReleaseLicense(out string message)
        {
            return LicenseValidator.ReleaseLicense(out message);
        }

        /// <summary>
        /// The validator's DateTime output is discarded; only its bool result is returned.
        /// </summary>
        public bool PingLicenseServer()
        {
            return LicenseValidator.PingLicenseServer(out DateTime _);
        }

        private async Task InitializeAsync()
        {
            // The validator is created from _settings, so the settings' own asynchronous
            // initialization must finish first.
            await _settings.Initialization.ConfigureAwait(false);
            var licenseValidator = await QlmLicenseValidator.CreateAsync(_productSettings, _settings, _callHomePolicy).ConfigureAwait(false);
            // Stored before startup validation runs, so the properties can read from the validator
            // while validation is still in progress.
            LicenseValidator = licenseValidator;
            // Task.Run moves the synchronous validation off the caller's context; Initialization
            // completes only after it finishes.
            await Task.Run(() => LicenseValidator.ValidateLicenseAtStartup()).ConfigureAwait(false);
        }

        private bool IsFeatureEnabled(QlmProductFeatures qlmProductFeatures)
        {
            // The mask check short-circuits, so QlmLicense is not touched while masked; the enum
            // value is passed to the license as an int.
            return !MaskLicenseAttributes && LicenseValidator.QlmLicense.IsFeatureEnabledEx(0, (int)qlmProductFeatures);
        }

        private static string FormattedLicenseKey(string licenseKey, int chunkSize = 5)
        {
            // Keys that are null, empty, no longer than one chunk or already hyphenated come back
            // unchanged, so formatting an already formatted key changes nothing.
            if (string.IsNullOrEmpty(licenseKey) || licenseKey.Length <= chunkSize || licenseKey.Contains("-"))
            {
                return licenseKey;
            }

            // Appends a hyphen after every chunk and trims the trailing one: ABCDEFGHIJKL gives
            // ABCDE-FGHIJ-KL.
            return Split(licenseKey, chunkSize)
                .Aggregate(new StringBuilder(), (sb, chunk) => sb.Append(chunk).Append('-'), sb => sb.ToString())
                .TrimEnd('-');
        }

        /// <summary>
        /// Yields consecutive chunkSize pieces and then a shorter remainder; because this is an
        /// iterator, its argument checks run on first enumeration, not at the call.
        /// </summary>
        private static IEnumerable<string> Split(string licenseKey, int chunkSize)
        {
            if (licenseKey == null)
            {
                throw new ArgumentNullException(nameof(licenseKey));
            }

            if (chunkSize < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(chunkSize));
            }

            var fullChunks = licenseKey.Length / chunkSize;
            var residualChunkSize = licenseKey.Length % chunkSize;
            for (var chunk = 0; chunk < fullChunks; chunk++)
            {
                yield return licenseKey.Substring(chunk * chunkSize, chunkSize);
            }

            if (residualChunkSize > 0)
            {
                yield return licenseKey.Substring(fullChunks * chunkSize, residualChunkSize);
            }
        }
    }
}
