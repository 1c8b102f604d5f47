/*
 * Holds a private static encryptor and decryptor, both ICryptoTransform, each null until assigned.
 */
using System.Security.Cryptography;

internal class CryptoKeys
{
    private static ICryptoTransform encryptor;
    private static ICryptoTransform decryptor;
}
