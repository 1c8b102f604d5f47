/*
 * Converts strings to letters-only cipher text and back. Text is UTF-8 encoded, encrypted with
 * Triple DES in ECB mode with PKCS7 padding, and the cipher bytes are written as two letters each
 * by ByteArray2String; DecryptString runs the same path in reverse through String2ByteAray. The
 * two cipher transforms are static, built once by InitCrypto and shared by later calls. The Simple
 * pair applies only the letter encoding to UTF-16 bytes, and the file pair shifts every byte by 99
 * into a new file. Failures are caught and returned as empty, null or false.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;


namespace AutoUpgrade
{
    class EncryptHelper
    {
        //Key必须为24字节长
        private static readonly byte[] SecretKey = Encoding.ASCII.GetBytes("REPLACE_WITH_24_BYTE_KEY");
        private static readonly byte[] SecretIV =
        {
            93,92,107,135,207,154,215,57
        };

        /// <summary>
        /// Both start null, are created on first use by InitCrypto and are then reused by every
        /// EncryptString and DecryptString call.
        /// </summary>
        private static ICryptoTransform transEncrypt;
        private static ICryptoTransform transDecrypt;

        private static void InitCrypto()
        {
            if (null == transEncrypt || null == transDecrypt)
            {
                SymmetricAlgorithm des = new TripleDESCryptoServiceProvider();
                des.Key = SecretKey;
                des.IV = SecretIV;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                transEncrypt = des.CreateEncryptor(des.Key, des.IV);
                transDecrypt = des.CreateDecryptor(des.Key, des.IV);
            }
 
        }

        /// <summary>
        /// Null or empty input, and any failure (whose message goes to Trace), both return empty,
        /// so callers cannot tell the two apart. Example: 3 UTF-8 bytes pad to one 8-byte block,
        /// which becomes 16 letters.
        /// </summary>
        public static string EncryptString(string Value)
        {

            string strResult = string.Empty;
            if (string.IsNullOrEmpty(Value))
                return strResult;
            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    InitCrypto();
                    using (CryptoStream encStream = new CryptoStream(memStream, transEncrypt, CryptoStreamMode.Write))
                    {
                        byte[] buffer = Encoding.UTF8.GetBytes(Value);
                        if (buffer != null)
                        {
                            encStream.Write(buffer, 0, buffer.Length);
                            // Writes the last padded block; memStream holds the complete cipher
                            // text only after this, so ToArray must follow it.
                            encStream.FlushFinalBlock();
                            strResult = ByteArray2String(memStream.ToArray());
                        }
                    }
                }

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            return strResult;
        }


        /// <summary>
        /// Inverse of EncryptString. Text that String2ByteAray rejects returns empty without
        /// decrypting, and a padding check that fails throws inside the try, which also returns
        /// empty.
        /// </summary>
        public static string DecryptString(string Value)
        {
            string strResult = string.Empty;
            if (string.IsNullOrEmpty(Value))
                return strResult;

            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    InitCrypto();
                    using (CryptoStream decStream = new CryptoStream(memStream, transDecrypt, CryptoStreamMode.Write))
                    {
                        byte[] buffer = String2ByteAray(Value);
                        if (buffer != null)
                        {
                            decStream.Write(buffer, 0, buffer.Length);
                            decStream.FlushFinalBlock();
                            strResult = Encoding.UTF8.GetString(memStream.ToArray());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            return strResult;
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, then maps digits 0-9 to letters A-J and
        /// hex letters A-F to U-Z, so the result is twice as long. Example: byte 0x3F gives 3F,
        /// then 3 becomes D and F becomes Z, giving DZ.
        /// </summary>
        public static string ByteArray2String(byte[] data)
        {
            string srtResult = string.Empty;

            if (data == null)
                return srtResult;

            try
            {
                string strTemp = string.Empty;
                foreach (byte b in data)
                    strTemp += b.ToString("X2");
                char[] elements = strTemp.ToCharArray();
                foreach (char element in elements)
                {
                    if (element >= '0' && element <= '9')
                        srtResult += (char)(element - '0' + 65);
                    else
                        srtResult += (char)(element - 'A' + 65 + 20); //85
                }
            }
            catch (Exception)
            {
                srtResult = string.Empty;
            }
            return srtResult;

        }

        /// <summary>
        /// Reverses ByteArray2String: U-Z go back to hex A-F, every other character is shifted as
        /// if it were in A-J back to 0-9, and each pair is parsed as a hex byte, so DZ gives 0x3F.
        /// Null or empty input gives null; a character that does not map to a hex digit, or an odd
        /// length, makes the parse or Substring throw, which also gives null.
        /// </summary>
        public static byte[] String2ByteAray(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;

            byte[] Result = new byte[str.Length / 2];

            try
            {
                string strTemp = string.Empty;
                char[] elements = str.ToCharArray();

                foreach (char element in elements)
                {
                    if (element >= 'U' && element <= 'Z')
                        strTemp += (char)(element - 'U' + 65);
                    else
                        strTemp += (char)(element - 'A' + 48);
                }
     
                for (int i = 0; i < strTemp.Length; i += 2)
                    Result[i / 2] = Convert.ToByte(strTemp.Substring(i, 2), 16);
            }
            catch (Exception)
            {
                Result = null;
            }

            return Result;

        }

        /// <summary>
        /// Encodes the UTF-16 little-endian bytes of str with no key: A becomes bytes 0x41 0x00 and
        /// then EBAA.
        /// </summary>
        public static string EncryptStringSimple(string str)
        {
            string strResult = string.Empty;

            byte[] data = Encoding.Unicode.GetBytes(str);

            if (data == null)
                return strResult;

            strResult = ByteArray2String(data);

            return strResult;
        }

        public static string DecryptStringSimple(string str)
        {
            string strResult = string.Empty;
            byte[] data = String2ByteAray(str);
            if (data == null)
                return strResult;

            strResult = Encoding.Unicode.GetString(data);

            return strResult;
        }

        /// <summary>
        /// Adds 99 to every byte, wrapping past 255 (200 becomes 43), and writes the result to the
        /// same name plus .ecp. Returns that new path, or empty if reading or writing fails.
        /// </summary>
        public static string EncryptFile(string filename)
        {
            byte[] data = ReadFile(filename);
            if (data == null)
                return string.Empty;

            int index = 0;
            string strResult = string.Empty;
            byte[] destData = new byte[data.Length];

            foreach (byte each in data)
            {
                destData[index] = (byte)(each + 99);
                index++;
            }

            strResult = filename + ".ecp";
            if (WriteFile(strResult, destData))
                return strResult;
            else
                return string.Empty;
        }

        /// <summary>
        /// Subtracts 99 with the same wrap (43 becomes 200), undoing EncryptFile, and writes to the
        /// name with everything from its last dot removed, so a.txt.ecp gives a.txt; an existing
        /// file there is replaced.
        /// </summary>
        public static string DecryptFile(string filename)
        {
            
            byte [] data = ReadFile(filename);
            if (data == null)
                return string.Empty;

            int index = 0; 
            string strResult = string.Empty;
            byte[] destData = new byte[data.Length];

            foreach (byte each in data)
            {
                destData[index] = (byte)(each - 99);
                index++;
            }

            strResult = filename;
            int index1 = strResult.LastIndexOf(".");
            if (index1 != -1)
            {
                strResult = strResult.Substring(0, index1);
            }

            if (WriteFile(strResult, destData))
                return strResult;
            else
                return string.Empty;

        }

        /// <summary>
        /// Reads the whole file with one Read call into a buffer sized to the file length; any
        /// error, such as a missing or locked file, gives null.
        /// </summary>
        private static byte[] ReadFile(string filename)
        {
            byte[] data = null;

            try
            {
                using (FileStream fs = File.Open(filename, FileMode.Open))
                {

                    data = new byte[fs.Length];
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.Read(data, 0, (int)fs.Length);
                    fs.Close();

                }

            }
            catch (Exception)
            {
                data = null;
            }

            return data;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file or creates one; true only if the write
        /// finished without an exception.
        /// </summary>
        private static bool WriteFile(string filename, byte[] data)
        {
            bool bResult = false;

            try
            {
                using (FileStream fs = File.Open(filename, FileMode.Create))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                    bResult = true;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        

    }

}
