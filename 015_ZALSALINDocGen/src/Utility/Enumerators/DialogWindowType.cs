namespace ZALSALIN.DocGen.Utility.Enumerators
{
    /// <summary>
    /// The dialogs the main window opens with OpenDialog.
    /// </summary>
    public enum DialogWindowType
    {
        CreateNewProject,
        DuplicateProject,
        RenameProject,
        SendSingleToTrash,
        RestoreSingleFromTrash,
        DeleteSingleTrash,
        DeleteAllTrash,
        ImportProject,
        ViewAcronyms
    }
}
