/*
 * Supplies the QLM license library with decrypted keys and URLs, the machine name as computer id,
 * fixed key-storage options and the web service URL. The constructor sets every value
 * synchronously and starts with the default service URL. It then starts InitializeAsync and keeps
 * that task as Initialization. Callers should await Initialization before reading
 * QlmWebServiceUrl, because it may later be replaced by a URL read from a remote list.
 */
using QualeVex.Core.Service;
using QualeVex.Security.Cryptography;
using QlmLicenseLib;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace QualeVex.Core.Windows.License.Qlm
{
    public interface IQlmSettings : IAsyncInitialization
    {
        string QlmCommunicationEncryptionString { get; }

        string QlmComputerId { get; }

        EStoreKeysTo QlmStoreKeysLocation { get; }

        EStoreKeysOptions QlmStoreKeysOptions { get; }

        string QlmVersion { get; }

        string QlmWebServiceUrl { get; }
    }

    internal class QlmSettings : IQlmSettings
    {
        public QlmSettings(ICallHomePolicy callHomePolicy, ICryptoFactory cryptoFactory)
        {
            if (callHomePolicy == null) throw new ArgumentNullException(nameof(callHomePolicy));
            if (cryptoFactory == null) throw new ArgumentNullException(nameof(cryptoFactory));

            var cipher = cryptoFactory.CreateCipher(42);

            QlmSourceUrl = cipher.DecryptString(Properties.Settings.Default.QlmSourceUrl);
            QlmDefaultWebServiceUrl = cipher.DecryptString(Properties.Settings.Default.QlmDefaultWebServiceUrl);
            QlmCommunicationEncryptionString = cipher.DecryptString(Properties.Settings.Default.QlmCommunicationEncryptionString);

            QlmComputerId = System.Environment.MachineName;

            QlmStoreKeysLocation = (EStoreKeysTo)1;
            QlmStoreKeysOptions = (EStoreKeysOptions)3;
            QlmVersion = "5.0.00";

            // Set before the asynchronous step, so the property has a value while Initialization
            // runs and when the policy forbids reading data.
            QlmWebServiceUrl = QlmDefaultWebServiceUrl;

            Initialization = InitializeAsync(callHomePolicy);
        }

        public Task Initialization { get; }

        public string QlmWebServiceUrl { get; private set; }

        public string QlmCommunicationEncryptionString { get; }

        public string QlmComputerId { get; }

        public EStoreKeysTo QlmStoreKeysLocation { get; }

        public EStoreKeysOptions QlmStoreKeysOptions { get; }

        public string QlmVersion { get; }

        private string QlmSourceUrl { get; }

        private string QlmDefaultWebServiceUrl { get; }

        private async Task InitializeAsync(ICallHomePolicy callHomePolicy)
        {
            // The remote list is fetched only when the call-home policy allows reading data;
            // otherwise the default URL stays.
            QlmWebServiceUrl = callHomePolicy.ReadData
                ? await GetQlmWebServiceUrlAsync().ConfigureAwait(false)
                : QlmDefaultWebServiceUrl;
        }

        private async Task<string> GetQlmWebServiceUrlAsync()
        {
            try
            {
                // Adds TLS 1.1 and 1.2 to the process-wide protocol set and keeps those already
                // enabled, so this affects every later connection in the process.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                using (var client = new HttpClient())
                {
                    var body = await client.GetStringAsync(QlmSourceUrl).ConfigureAwait(false);
                    var lines = body.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                    var url = lines.FirstOrDefault(line => line.StartsWith("http"));

                    return url;
                }
            }
            catch
            {
                // Any exception during the download or parsing, such as a network error or a
                // non-success status, falls back to the default URL.
                return QlmDefaultWebServiceUrl;
            }
        }
    }
}
