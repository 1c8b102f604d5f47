using System;

public class LicenseRecord2
{
    /// <summary>
    /// Unset DateTime fields hold DateTime.MinValue. Comparisons ignore DateTimeKind, so do not mix
    /// local and UTC values.
    /// </summary>
    public DateTime IssuedAt;
    public byte[] Signature;
    public string Hwid;
    public string UserName;
    public int MaxBuild;
    public DateTime ExpiresAt;
    public LicenseStatus Status;
}
