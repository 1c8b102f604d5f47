/*
 * Names six phone-number masks, for 7, 10 or 11 digits, each with or without an extension.
 */
namespace ZALSALIN.DocGen.Utility.Enumerators
{
    public enum WizardTextBoxMask
    {
        Phone7Digit,
        Phone7DigitWithExt,
        Phone10Digit,
        Phone10DigitWithExt,
        Phone11Digit,
        Phone11DigitWithExt
    }
}
