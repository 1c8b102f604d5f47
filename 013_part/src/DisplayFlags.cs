/// <summary>
/// These values match the Windows message box icon bits. Aliases share a value, for example Hand,
/// Error and Stop are all 16. Exclamation is 48, which covers the bits 16 and 32, so HasFlag(Hand)
/// is true for it; compare with == instead.
/// </summary>
public enum DisplayFlags : uint
{
    Question = 32u,
    None = 0u,
    UserIcon = 128u,
    Hand = 16u,
    Asterisk = 64u,
    Error = 16u,
    Information = 64u,
    Exclamation = 48u,
    Warning = 48u,
    Stop = 16u,
}
