using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GARTEBEX.Imaging.Model.Utilities
{
    /// <summary>
    /// Output layout is salt (57 bytes) followed by the AES ciphertext. Key and IV come from PBKDF2
    /// over the caller's key and that salt, so both sides must keep these constants equal.
    /// </summary>
    public static class DataHelper
    {
        const int Iterations = 1123;
        const int SaltLength = 57;
        const int SaltIterations = 13;

        /// <summary>
        /// Compress the bytes like zip helper
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] bytes)
        {
            // Empty or null input, and any failure, give null, not an empty array.
            if (bytes == null || bytes.Length == 0) return null;

            try
            {
                using (var inputStream = new MemoryStream(bytes))
                {
                    using (var compressStream = new MemoryStream())
                    {
                        using (var gzipStream = new GZipStream(compressStream,
                            CompressionMode.Compress))
                        {
                            inputStream.CopyTo(gzipStream);
                        }
                        // ToArray is called after the GZip stream is disposed, so the final
                        // compressed block has been flushed; reading it inside the using would
                        // give truncated data.
                        return compressStream.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Compress the bytes of a string like zip helper
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] Compress(string str)
        {
            if (string.IsNullOrEmpty(str)) return null;

            return Compress(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Decompress the bytes to get back the original content
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] bytes)
        {
            // Unlike Compress, this method has no catch, so invalid gzip data throws.
            if (bytes == null || bytes.Length == 0) return null;

            using (var compressStream = new MemoryStream(bytes))
            {
                using (var originalStream = new MemoryStream())
                {
                    using (var gzipStream = new GZipStream(compressStream,
                        CompressionMode.Decompress))
                    {
                        gzipStream.CopyTo(originalStream);
                    }

                    return originalStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypt a string from AES encrypted data. The non-deterministic salt is a field
        /// called RandomSalt of length SaltLength at the beginning of the byte sequence.
        /// </summary>
        /// <param name="data">bytes</param>
        /// <param name="key">secret key bytes</param>
        /// <returns></returns>
        public static string DecryptString(byte[] data, byte[] key)
        {
            // Every failure, including bad input, a wrong key or corrupt data, returns an empty
            // string rather than null or an exception.
            if (data == null || data.Length == 0 || key == null || key.Length == 0)
                return "";

            try
            {
                var salt = new byte[SaltLength];
                // Data shorter than 57 bytes throws here, and that is caught into an empty string.
                Array.Copy(data, salt, SaltLength);

                var aes = CreateAES(key, salt);

                var buffer = new byte[8 * 1024];

                string plaintext = null;
                using (var inputStream = new MemoryStream(data))
                {
                    // The decryptor must start after the salt, because the salt is stored in plain
                    // bytes.
                    inputStream.Position = SaltLength;
                    using (var cryptoStream = new CryptoStream(inputStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (var outputStream = new MemoryStream())
                        {
                            int bytesRead;
                            while ((bytesRead = cryptoStream.Read(buffer, 0, buffer.Length)) > 0)
                                outputStream.Write(buffer, 0, bytesRead);
                            outputStream.Flush();
                            plaintext = Encoding.UTF8.GetString(outputStream.ToArray());
                        }
                    }
                }

                return plaintext;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Create the AES object from a secret key and the salt.
        /// </summary>
        /// <param name="key">secret key bytes</param>
        /// <param name="salt">SaltLength long bytes</param>
        /// <returns></returns>
        static RijndaelManaged CreateAES(byte[] key, byte[] salt)
        {
            // Key and IV are both drawn from the same derivation stream in order: the first 32
            // bytes are the key and the next 16 the IV. Swapping the two calls changes every
            // result.
            var derivedBytes = new Rfc2898DeriveBytes(key, salt, Iterations);

            return new RijndaelManaged
            {
                KeySize = 256,
                BlockSize = 128,
                Padding = PaddingMode.PKCS7,
                Key = derivedBytes.GetBytes(256 / 8),
                IV = derivedBytes.GetBytes(128 / 8),
                Mode = CipherMode.CFB,
            };
        }

        /// <summary>
        /// Create an enciphered bytes from a string using the 256 bits AES. The returning values would be 
        /// different depending on the RandomSalt has used to encrypt the stream.
        /// </summary>
        /// <param name="str">string</param>
        /// <param name="key">secret key bytes</param>
        /// <returns></returns>
        public static byte[] EncryptString(string str, byte[] key)
        {
            if (string.IsNullOrEmpty(str) || key == null || key.Length == 0)
                return null;

            try
            {
                var salt = GenerateRandomSalt();

                var aes = CreateAES(key, salt);

                byte[] outputBytes;

                using (var ms = new MemoryStream())
                {
                    // The salt is written before the ciphertext; DecryptString depends on exactly
                    // this prefix of SaltLength bytes.
                    ms.Write(salt, 0, salt.Length);

                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var inputBytes = Encoding.UTF8.GetBytes(str);
                        cs.Write(inputBytes, 0, inputBytes.Length);
                        cs.Flush();
                    }

                    ms.Flush();
                    outputBytes = ms.ToArray();
                }
                return outputBytes;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Generate a RandomSalt of type bytes of length SaltLength;
        /// </summary>
        /// <returns></returns>
        public static byte[] GenerateRandomSalt()
        {
            var salt = new byte[SaltLength];
            using (var random = new RNGCryptoServiceProvider())
            {
                // Each pass overwrites the whole array, so only the last fill remains.
                for (var i = 0; i < SaltIterations; i++)
                {
                    random.GetBytes(salt);
                }
            }

            return salt;
        }
    }
}
