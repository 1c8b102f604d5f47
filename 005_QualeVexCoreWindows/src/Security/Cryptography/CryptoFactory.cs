// Stand-in for the product's settings cipher: its keys are not part of this code, so it decodes nothing (see README, 005).
namespace QualeVex.Security.Cryptography
{
    using System.Security.Cryptography;

    /// <summary>
    /// The product's settings keys are not part of this code, and its encrypted settings stay
    /// unread: the cipher decodes nothing. An empty setting stays empty; any cipher text is refused.
    /// </summary>
    internal class CryptoFactory : ICryptoFactory
    {
        public ICipher CreateCipher(int keyId)
        {
            return new KeylessCipher(keyId);
        }

        private class KeylessCipher : ICipher
        {
            private readonly int _keyId;

            public KeylessCipher(int keyId)
            {
                _keyId = keyId;
            }

            public string DecryptString(string cipherText)
            {
                if (string.IsNullOrEmpty(cipherText))
                {
                    return string.Empty;
                }

                throw new CryptographicException($"Key {_keyId} is not available; the setting stays encrypted.");
            }
        }
    }
}
