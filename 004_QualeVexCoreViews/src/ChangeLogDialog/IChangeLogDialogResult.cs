namespace QualeVex.Core.Views.ChangeLogDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    /// <summary>
    /// Both properties are settable, so callers may adjust the result before using it.
    /// </summary>
    public interface IChangeLogDialogResult
    {
        string Comment { get; set; }
        ChangeLogUpdateMode UpdateMode { get; set; }
    }
}
