namespace ZALSALIN.DocGen.Utility.Enumerators
{
    /// <summary>
    /// The kinds of input a template control offers.
    /// </summary>
    public enum ControlType
    {
        TextBox,
        RichText,
        RichTextReadOnly,
        Image,
        DropDown,
        DatePicker,
        RadioButton,
        CheckBox
    }
}
