namespace QualeVex.Security.Cryptography
{
    /// <summary>
    /// Creates the cipher that the product's encrypted settings were written with.
    /// </summary>
    public interface ICryptoFactory
    {
        ICipher CreateCipher(int keyId);
    }

    public interface ICipher
    {
        string DecryptString(string cipherText);
    }
}
