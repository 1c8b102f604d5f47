/*
 * Defines the product identity used by the QLM license code and builds it by decrypting each value
 * from the application settings. IQlmProductSettings exposes only read-only values, and
 * QlmProductSettings fills every one of them in its constructor, so any failure there stops
 * construction.
 */
using QualeVex.Security.Cryptography;

namespace QualeVex.Core.Windows.License.Qlm
{
    public interface IQlmProductSettings
    {
        int QlmProductId { get; }
        string QlmProductName { get; }
        int QlmMajorVersion { get; }

        int QlmMinorVersion { get; }

        string QlmGuid { get; }

        string QlmPublicKey { get; }

        string QlmEncryptionKey { get; }

        string QlmDefaultTrialKey { get; }

    }

    /// <summary>
    /// Each member takes its own bit, so editions can be combined with |. For example, Trial |
    /// Standard is 0x01 | 0x04 = 0x05.
    /// </summary>
    [System.Flags]
    internal enum QlmProductFeatures
    {
        Trial = 0x01,
        Community = 0x02,
        Standard = 0x04,
        Professional = 0x08,
        Enterprise = 0x10
    }

    internal class QlmProductSettings : IQlmProductSettings
    {
        public QlmProductSettings(ICryptoFactory factory)
        {
            var cipher = factory.CreateCipher(42);

            // int.Parse throws if a decrypted id or version is not an integer, so a bad setting
            // makes the constructor fail rather than produce a half-filled object.
            QlmProductId = int.Parse(cipher.DecryptString(Properties.Settings.Default.QlmProductId));
            QlmProductName = cipher.DecryptString(Properties.Settings.Default.QlmProductName);
            QlmMajorVersion = int.Parse(cipher.DecryptString(Properties.Settings.Default.QlmMajorVersion));
            QlmMinorVersion = int.Parse(cipher.DecryptString(Properties.Settings.Default.QlmMinorVersion));
            QlmGuid = cipher.DecryptString(Properties.Settings.Default.QlmGuid);
            QlmPublicKey = cipher.DecryptString(Properties.Settings.Default.QlmPublicKey);
            QlmEncryptionKey = cipher.DecryptString(Properties.Settings.Default.QlmEncryptionKey);

            QlmDefaultTrialKey = System.String.Empty;
        }
        public int QlmProductId { get; }

        public string QlmProductName { get; }

        public int QlmMajorVersion { get; }

        public int QlmMinorVersion { get; }

        public string QlmGuid { get; }

        public string QlmPublicKey { get; }

        public string QlmEncryptionKey { get; }

        public string QlmDefaultTrialKey { get; }
    }
}
