namespace QualeVex.Core
{
    /// <summary>
    /// Where the container dialog reads or writes its documents.
    /// </summary>
    public enum FolderType
    {
        Implicit,
        Local,
        SharePoint
    }
}
