namespace QualeVex.Core
{
    /// <summary>
    /// How a change log is written into a document that already has one.
    /// </summary>
    public enum ChangeLogUpdateMode
    {
        DoNotOverwrite
    }
}
