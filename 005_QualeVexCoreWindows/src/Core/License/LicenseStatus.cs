namespace QualeVex.Core.License
{
    /// <summary>
    /// None and Unknown come first: a status ordered at or below Unknown hides edition and model.
    /// </summary>
    public enum LicenseStatus
    {
        None,
        Unknown,
        OK,
        Undefined,
        GenerateComputerKeyFailed,
        LicenseStoreDataTampered,
        KeyOwnerMismatch,
        KeyLocationMismatch,
        InvalidKey,
        TrialExpired,
        TrialPossible,
        UnsafeComputerTime,
        Revoked,
        InvalidComputerKey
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
