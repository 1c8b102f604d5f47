namespace QualeVex.Core.Views.DocPropertiesDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    /// <summary>
    /// This enum has no access modifier, so it is internal and hidden outside this assembly.
    /// </summary>
    enum DocPropertiesDialogMode
    {
        Select,
        Edit,
    }
}
