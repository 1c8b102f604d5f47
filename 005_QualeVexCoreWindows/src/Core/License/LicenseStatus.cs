namespace QualeVex.Core.License
{
    /// <summary>
    /// Every status that is not a valid licence is ordered at or below Unknown, which hides edition and model.
    /// </summary>
    public enum LicenseStatus
    {
        None,
        Undefined,
        GenerateComputerKeyFailed,
        LicenseStoreDataTampered,
        KeyOwnerMismatch,
        KeyLocationMismatch,
        InvalidKey,
        TrialExpired,
        UnsafeComputerTime,
        Revoked,
        InvalidComputerKey,
        Unknown,
        OK,
        TrialPossible
    }

    public enum LicenseEdition
    {
        Unknown,
        Basic,
        Standard,
        Professional,
        Enterprise
    }

    public enum LicenseModel
    {
        Unknown,
        Trial,
        TimeLimited,
        Perpetual
    }
}
