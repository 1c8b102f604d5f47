namespace GARTEBEX.Imaging.Model.Utilities
{
    /// <summary>
    /// The hash a caller hands to SignedBase.CalculateHash; the signed types build the bytes to hash.
    /// </summary>
    public interface IHash
    {
        byte[] ComputeHash(byte[] data);
    }
}
