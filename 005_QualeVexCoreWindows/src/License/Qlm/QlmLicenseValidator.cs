/*
 * Wraps a QlmLicense instance to validate, activate, store and release product license keys, and
 * reports the outcome through LicenseStatus, Message and related properties. CreateAsync waits for
 * settings initialization and then builds the instance, which configures the product and key store
 * from the settings. ValidateLicenseAtStartup reads stored keys, falling back to a default trial
 * key, and validates them locally. Only when the call-home policy allows the license server does
 * it go on to activate online, check the activated license on the server, or just ping the server.
 * Online and offline activation both go through ValidateAndStoreKeysLocally, which stores keys
 * only after local validation yields OK, and the server checks delete all locally stored keys when
 * a license is revoked or the computer is rejected.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using QualeVex.Core.License;
using QualeVex.Core.Service;
using QlmLicenseLib;

namespace QualeVex.Core.Windows.License.Qlm
{
    internal class QlmLicenseValidator : INotifyPropertyChanged
    {
        /// <summary>
        /// Bit flags tested against the integer from QlmLicense.GetStatus() through IsTrue in
        /// ValidateLicenseLocally; several can be set at once, so the order of tests there decides
        /// which status wins.
        /// </summary>
        private const int StateExpired = 4;
        private const int StateMissingKey = 8;
        private const int StateMissingComputerKey = 16;
        private const int StateInvalidLicenseKeys = 32;
        private const int StateNoTimeLeft = 64;
        private const int StateInvalidKeysLocationSettings = 128;
        private const int StateTamperedLicenseData = 256;
        private const int StateKeyOwnerMismatch = 1024;

        /// <summary>
        /// Library enum value compared with QlmLicense.LicenseType to tell trial licenses apart,
        /// both in local validation and when deciding whether to check the server.
        /// </summary>
        private const ELicenseType TrialLicenseType = (ELicenseType)65;

        /// <summary>
        /// Key store locations that DeleteAllKeysLocally switches between, so keys are removed from
        /// both file and registry whatever location is configured.
        /// </summary>
        private const EStoreKeysTo StoreKeysToFile = (EStoreKeysTo)0;
        private const EStoreKeysTo StoreKeysToRegistry = (EStoreKeysTo)1;

        private readonly IQlmProductSettings _productSettings;
        private readonly IQlmSettings _settings;
        private readonly ICallHomePolicy _callHomePolicy;

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(nameof(QlmLicenseValidator));

        /// <summary>
        /// Both flags are get-only and start as true, so ValidateActivatedLicenseOnServer runs both
        /// the revocation check and the computer registration check.
        /// </summary>
        private bool CheckIfLicenseIsRevoked { get; } = true;
        private bool CheckIfComputerIsRegistered { get; } = true;

        /// <summary>
        /// Server date minus local date, set only by a successful server check; stays zero
        /// otherwise.
        /// </summary>
        public TimeSpan ComputerTimeDifference { get; private set; } = TimeSpan.Zero;

        /// <summary>
        /// Private so that outside code goes through CreateAsync, which awaits settings
        /// initialization before any settings value is read here.
        /// </summary>
        private QlmLicenseValidator(
            IQlmProductSettings productSettings,
            IQlmSettings settings,
            ICallHomePolicy callHomePolicy
        )
        {
            _productSettings = productSettings ?? throw new ArgumentNullException(nameof(productSettings));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _callHomePolicy = callHomePolicy ?? throw new ArgumentNullException(nameof(callHomePolicy));
            // The product must be defined before keys are read or validated, because validation
            // depends on the product identity and encryption key given here.
            QlmLicense = new QlmLicense();
            QlmLicense.DefineProduct(
                _productSettings.QlmProductId,
                _productSettings.QlmProductName,
                _productSettings.QlmMajorVersion,
                _productSettings.QlmMinorVersion,
                _productSettings.QlmEncryptionKey,
                _productSettings.QlmGuid
            );
            QlmLicense.PublicKey = _productSettings.QlmPublicKey;
            QlmLicense.StoreKeysLocation = _settings.QlmStoreKeysLocation;
            QlmLicense.StoreKeysOptions = _settings.QlmStoreKeysOptions;
            QlmLicense.CommunicationEncryptionKey = _settings.QlmCommunicationEncryptionString;
            QlmLicense.DefaultWebServiceUrl = _settings.QlmWebServiceUrl;
            QlmLicense.CultureName = "en-US";
            // Starts every instance with empty keys and message, status None, zero time difference
            // and server unreachable.
            ResetValidationState();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string ComputerId => _settings.QlmComputerId;

        public QlmLicense QlmLicense { get; }

        public string Message { get; private set; }

        public string ActivationKey { get; private set; }

        public string ComputerKey { get; private set; }

        public bool IsTimeLimited { get; private set; }

        public LicenseStatus LicenseStatus { get; private set; }

        public bool IsLicenseserverReachable { get; private set; }

        /// <summary>
        /// Clears the keys as well as all local and server results; both activation paths call this
        /// first, so their later key comparison always sees empty current keys.
        /// </summary>
        private void ResetValidationState()
        {
            ActivationKey = string.Empty;
            ComputerKey = string.Empty;
            Message = string.Empty;
            ResetLocalValidationState();
            ResetServerValidationState();
        }

        /// <summary>
        /// Clears only the results of local validation, so ValidateLicenseLocally can rerun without
        /// losing keys or server results.
        /// </summary>
        private void ResetLocalValidationState()
        {
            IsTimeLimited = false;
            LicenseStatus = LicenseStatus.None;
        }

        private void ResetServerValidationState()
        {
            ComputerTimeDifference = TimeSpan.Zero;
            IsLicenseserverReachable = false;
        }

        /// <summary>
        /// Argument checks are repeated here so that a null fails before the await rather than in
        /// the constructor afterwards.
        /// </summary>
        public static async Task<QlmLicenseValidator> CreateAsync(
            IQlmProductSettings productSettings,
            IQlmSettings settings,
            ICallHomePolicy callHomePolicy
        )
        {
            if (productSettings == null) throw new ArgumentNullException(nameof(productSettings));
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (callHomePolicy == null) throw new ArgumentNullException(nameof(callHomePolicy));
            await settings.Initialization.ConfigureAwait(false);
            return new QlmLicenseValidator(productSettings, settings, callHomePolicy);
        }

        /// <summary>
        /// Never throws: any exception from PingEx is logged and reported as unreachable, with
        /// serverDate set to DateTime.MinValue so callers always get a value.
        /// </summary>
        public bool PingLicenseServer(out DateTime serverDate)
        {
            try
            {
                IsLicenseserverReachable = QlmLicense.PingEx(string.Empty, out var _, out serverDate);
                Log.Info(IsLicenseserverReachable ? "The license server is reachable." : "The license server is not reachable.");
            }
            catch (Exception exception)
            {
                serverDate = DateTime.MinValue;
                IsLicenseserverReachable = false;
                Log.Warn($"Could not ping the license server: '{exception.Message}'.");
            }
            return IsLicenseserverReachable;
        }

        /// <summary>
        /// Does nothing when the call-home policy forbids the license server, and also when the
        /// ping fails; in both cases the earlier state stays as it was, or is left reset if the
        /// ping failed.
        /// </summary>
        public void ActivateLicenseOnline(string activationKey)
        {
            if (activationKey == null) throw new ArgumentNullException(nameof(activationKey));
            if (activationKey == string.Empty) throw new ArgumentException("Invalid activation key.", nameof(activationKey));
            if (!_callHomePolicy.UseLicenseServer) return;
            ResetValidationState();
            if (PingLicenseServer(out var _))
            {
                QlmLicense.ActivateLicense(
                    QlmLicense.DefaultWebServiceUrl,
                    activationKey,
                    ComputerId,
                    Environment.MachineName,
                    _settings.QlmVersion,
                    string.Empty,
                    out var response
                );
                ILicenseInfo licenseInfo = new LicenseInfo();
                var message = string.Empty;
                // ParseResults fills licenseInfo and message from the server response; the
                // returned computer key is then validated and stored only when parsing reports
                // success.
                var success = QlmLicense.ParseResults(response, ref licenseInfo, ref message);
                Message = message.Trim();
                if (success)
                {
                    Log.Info($"License was successfully activated online: '{Message}'.");
                    ValidateAndStoreKeysLocally(activationKey, licenseInfo.ComputerKey);
                }
                else
                {
                    Log.Warn($"License could not be activated online: '{Message}'.");
                }
            }
        }

        /// <summary>
        /// Needs no server: both keys are supplied by the caller and validated locally before they
        /// are stored.
        /// </summary>
        public void ActivateLicenseOffline(string activationKey, string computerKey)
        {
            if (activationKey == null) throw new ArgumentNullException(nameof(activationKey));
            if (computerKey == null) throw new ArgumentNullException(nameof(computerKey));
            if (activationKey == string.Empty) throw new ArgumentException("Invalid activation key.", nameof(activationKey));
            if (computerKey == string.Empty) throw new ArgumentException("Invalid computer key.", nameof(computerKey));
            ResetValidationState();
            ValidateAndStoreKeysLocally(activationKey, computerKey);
        }

        private void ValidateAndStoreKeysLocally(string activationKey, string computerKey)
        {
            // If the keys equal those already held, the status is set to OK without revalidating;
            // after a reset the held keys are empty, so a fresh activation always validates.
            if (ActivationKey != activationKey || ComputerKey != computerKey)
            {
                ValidateLicenseLocally(activationKey, computerKey);
                if (LicenseStatus == LicenseStatus.OK)
                {
                    ActivationKey = activationKey;
                    ComputerKey = computerKey;
                    try
                    {
                        // Storage failures are logged and rethrown, leaving ActivationKey and
                        // ComputerKey already updated and LicenseStatus OK.
                        QlmLicense.StoreKeys(ActivationKey, ComputerKey);
                        Log.Info("Stored activation and computer key locally.");
                    }
                    catch (Exception exception)
                    {
                        Log.Error("Error storing activation and computer key locally.", exception);
                        throw;
                    }
                }
            }
            else
            {
                LicenseStatus = LicenseStatus.OK;
            }
        }

        /// <summary>
        /// This method validates the license at startup.
        /// </summary>
        public void ValidateLicenseAtStartup()
        {
            Log.Info("Validating license at startup ...");
            // Local validation runs whatever the call-home policy says, so offline machines still
            // get a local status.
            ResetValidationState();
            GetLicenseKeys();
            ValidateLicenseLocally(ActivationKey, ComputerKey);
            if (!_callHomePolicy.UseLicenseServer)
            {
                return;
            }
            // InvalidKey or TrialExpired retries an online activation with the current activation
            // key, OK triggers the server checks, and any other status only refreshes
            // IsLicenseserverReachable.
            switch (LicenseStatus)
            {
                case LicenseStatus.InvalidKey:
                case LicenseStatus.TrialExpired:
                    ActivateLicenseOnline(ActivationKey);
                    break;
                case LicenseStatus.OK:
                    ValidateActivatedLicenseOnServer();
                    break;
                default:
                    PingLicenseServer(out var _);
                    break;
            }
        }

        /// <summary>
        /// Read the activation and computer keys from the local store.
        /// </summary>
        private void GetLicenseKeys()
        {
            Log.Info("Reading keys from local store ...");
            var activationKey = string.Empty;
            var computerKey = string.Empty;
            // ReadKeys reads from the location configured in StoreKeysLocation; each key is taken
            // only if it is non-empty, otherwise the reset empty value stays.
            QlmLicense.ReadKeys(ref activationKey, ref computerKey);
            if (!string.IsNullOrEmpty(activationKey))
            {
                ActivationKey = activationKey;
                Log.Info("Read activation key from local store.");
            }
            else
            {
                Log.Info("Local store did not contain activation key.");
            }
            if (!string.IsNullOrEmpty(computerKey))
            {
                ComputerKey = computerKey;
                Log.Info("Read computer key from local store.");
            }
            else
            {
                Log.Info("Local store did not contain computer key.");
            }
            // If either or both keys are not available use the trial keys as default ones.
            if (!string.IsNullOrEmpty(ActivationKey) && !string.IsNullOrEmpty(ComputerKey))
            {
                return;
            }
            // Without a default trial key the keys are left as read, possibly one or both empty,
            // and local validation then returns with status None when both are empty.
            if (string.IsNullOrEmpty(_productSettings.QlmDefaultTrialKey))
            {
                Log.Info("Local store did not contain at least one key and default trial key is not available.");
                return;
            }
            // Using the trial keys provides LicenseStatus.TrialPosssible or LicenseStatus.TrialExpired.
            ActivationKey = _productSettings.QlmDefaultTrialKey;
            // Only the activation key is replaced; a stored activation key without a matching
            // computer key is also overwritten by the trial key.
            Log.Info("Activation key set to default trial key.");
        }

        private void ValidateLicenseLocally(string activationKey, string computerKey)
        {
            Log.Info("Validating license locally ...");
            ResetLocalValidationState();
            // The computer key is preferred when present; with both keys empty the method returns
            // leaving status None and Message unchanged.
            var key = !string.IsNullOrEmpty(computerKey) ? computerKey : activationKey;
            if (string.IsNullOrEmpty(key))
                return;
            Message = QlmLicense.ValidateLicenseEx(key, ComputerId).Trim();
            var status = (int) QlmLicense.GetStatus();
            // The first matching flag in this chain decides the status, so for example a status
            // carrying both StateMissingKey and StateInvalidLicenseKeys becomes Undefined.
            if (IsTrue(status, StateMissingKey))
            {
                LicenseStatus = LicenseStatus.Undefined;
                Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (IsTrue(status, StateMissingComputerKey))
            {
                LicenseStatus = LicenseStatus.GenerateComputerKeyFailed;
                Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (IsTrue(status, StateTamperedLicenseData))
            {
                LicenseStatus = LicenseStatus.LicenseStoreDataTampered;
                Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (IsTrue(status, StateKeyOwnerMismatch))
            {
                LicenseStatus = LicenseStatus.KeyOwnerMismatch;
                Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (IsTrue(status, StateInvalidKeysLocationSettings))
            {
                LicenseStatus = LicenseStatus.KeyLocationMismatch;
                Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (IsTrue(status, StateInvalidLicenseKeys))
            {
                LicenseStatus = LicenseStatus.InvalidKey;
                Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
            }
            else
            {
                // An expiring license with no time left is TrialExpired; one with time left falls
                // through to the trial or OK decision with IsTimeLimited set to true.
                if (IsTrue(status, StateExpired))
                {
                    IsTimeLimited = true;
                    if (IsTrue(status, StateNoTimeLeft))
                    {
                        LicenseStatus = LicenseStatus.TrialExpired;
                        Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
                        return;
                    }
                }
                if (QlmLicense.LicenseType == TrialLicenseType)
                {
                    LicenseStatus = LicenseStatus.TrialPossible;
                    Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
                }
                else
                {
                    LicenseStatus = LicenseStatus.OK;
                    Log.Info($"Locally validated license status is '{LicenseStatus}': '{Message}'");
                }
            }
        }

        /// <summary>
        /// True when the set bits of one argument all lie within the other, for example status 36
        /// with flag 32 gives 36 &amp; 32 = 32, equal to the flag, so true; status 4 with flag 32
        /// gives 0, equal to neither, so false.
        /// </summary>
        private static bool IsTrue(int nVal1, int nVal2)
        {
            return ((nVal1 & nVal2) == nVal1) || ((nVal1 & nVal2) == nVal2);
        }

        /// <summary>
        /// Validation happens on the server and synchronously.
        /// </summary>
        private void ValidateActivatedLicenseOnServer()
        {
            if (!_callHomePolicy.UseLicenseServer)
            {
                return;
            }
            // Only the server results are reset here, so a successful check keeps the local OK
            // status unless one of the conditions below replaces it.
            ResetServerValidationState();
            if (!CheckIfLicenseIsRevoked && !CheckIfComputerIsRegistered)
                return;
            if (!LicenseShouldBeFoundOnServer())
                return;
            if (!PingLicenseServer(out var dateTime))
                return;
            Log.Info("Validating activated license on server ...");
            // Only a server clock ahead of local time by more than a day counts: server 26 hours
            // ahead gives 26 > 24 and UnsafeComputerTime, while local time 30 hours ahead gives
            // −30 and passes on to the revocation check.
            ComputerTimeDifference = dateTime - DateTime.Now;
            if (ComputerTimeDifference.TotalHours > 24.0)
            {
                LicenseStatus = LicenseStatus.UnsafeComputerTime;
                Message = "The computer time is out of sync with license server time.";
                Log.Info($"Server-validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (CheckIfLicenseIsRevoked && QlmLicense.IsLicenseKeyRevoked(string.Empty, ActivationKey))
            {
                // Keys are deleted from both local stores before the status is set, so the next
                // startup finds no stored keys.
                DeleteAllKeysLocally();
                LicenseStatus = LicenseStatus.Revoked;
                Message = "The license has been revoked.";
                Log.Info($"Server-validated license status is '{LicenseStatus}': '{Message}'");
            }
            else if (CheckIfComputerIsRegistered && QlmLicense.IsIllegalComputer(string.Empty, ActivationKey, ComputerKey, ComputerId, Environment.MachineName, _settings.QlmVersion, out var response))
            {
                DeleteAllKeysLocally();
                LicenseStatus = LicenseStatus.InvalidComputerKey;
                // The server response is parsed only for its message text, which replaces the
                // message left by local validation.
                Message = MessageFromServerResponse(response);
                Log.Info($"Server-validated license status is '{LicenseStatus}': '{Message}'");
            }
        }

        /// <summary>
        /// Determines whether the license is to be checked on the license server.
        /// </summary>
        /// <returns><c>true</c> if the license should be found on the server.</returns>
        private bool LicenseShouldBeFoundOnServer()
        {
            // Starts with the license type from the last validation on this instance, used when
            // one of the keys is missing.
            var licenseType = QlmLicense.LicenseType;
            // If the keys are not the trial keys determine the license type from the activation key.
            if (!string.IsNullOrEmpty(ActivationKey) && !string.IsNullOrEmpty(ComputerKey))
            {
                // The license type is volatile and up to date only after a ValidateLicense(), ActivateLicense() or ParseResult().
                var validator = new QlmLicenseValidator(_productSettings, _settings, _callHomePolicy);
                // Validating on a separate instance refreshes the license type without changing
                // this instance's Message, status or library state.
                validator.QlmLicense.ValidateLicense(ActivationKey);
                licenseType = validator.QlmLicense.LicenseType;
            }
            // True only when a web service URL is configured, an activation key exists and the
            // license type equals TrialLicenseType.
            return !string.IsNullOrEmpty(QlmLicense.DefaultWebServiceUrl)
                   && !string.IsNullOrEmpty(ActivationKey)
                   && licenseType == TrialLicenseType;
        }

        /// <summary>
        /// Local keys are deleted first, even when the call-home policy then stops the release on
        /// the server.
        /// </summary>
        internal bool ReleaseLicense(out string message)
        {
            DeleteAllKeysLocally();
            if (!_callHomePolicy.UseLicenseServer)
            {
                message = "Could not release license on server due to Call Home Policy.";
                return false;
            }
            QlmLicense.ReleaseLicense(string.Empty, ActivationKey, ComputerId, out var response);
            message = MessageFromServerResponse(response);
            // Success means the response XML has no child element named error; XElement.Parse
            // throws if the response is not well-formed XML.
            return !XElement.Parse(response).Elements("error").Any();
        }

        /// <summary>
        /// Errors from either deletion are logged and not thrown, so callers carry on after a
        /// failed cleanup.
        /// </summary>
        private void DeleteAllKeysLocally()
        {
            var saveLocation = QlmLicense.StoreKeysLocation;
            Log.Info("Deleting keys stored locally ...");
            try
            {
                // The store location is switched to file and then to registry so DeleteKeys clears
                // both, and the finally block restores the configured location even after an
                // exception.
                QlmLicense.StoreKeysLocation = StoreKeysToFile;
                QlmLicense.DeleteKeys(out var errorMessage);
                if (string.IsNullOrEmpty(errorMessage))
                    Log.Info("Deleted keys stored in file.");
                else
                    Log.Warn($"Could not delete keys stored in file: '{errorMessage}'.");
                QlmLicense.StoreKeysLocation = StoreKeysToRegistry;
                QlmLicense.DeleteKeys(out errorMessage);
                if (string.IsNullOrEmpty(errorMessage))
                    Log.Info("Deleted keys stored in registry.");
                else
                    Log.Warn($"Could not delete keys stored in registry: '{errorMessage}'.");
            }
            catch (Exception ex)
            {
                Log.Error($"Caught exception trying to delete keys stored locally.", ex);
            }
            finally
            {
                QlmLicense.StoreKeysLocation = saveLocation;
            }
        }

        /// <summary>
        /// The success flag from ParseResults is ignored; only the trimmed message is returned.
        /// </summary>
        private string MessageFromServerResponse(string response)
        {
            ILicenseInfo licenseInfo = new LicenseInfo();
            var message = string.Empty;
            QlmLicense.ParseResults(response, ref licenseInfo, ref message);
            return message.Trim();
        }

        /// <summary>
        /// Raises PropertyChanged with the calling member's name when no name is passed, through
        /// the CallerMemberName attribute.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
