using System.Windows.Forms;
using System.Windows.Interop;

namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    /// <summary>
    /// Callers cannot tell a cancel from an OK on the same folder, because a cancel hands back
    /// selectedPath unchanged.
    /// </summary>
    public interface IFolderDialogService
    {
        /// <summary>
        /// Opens a folder browser dialog.
        /// </summary>
        /// <param name="description">Description text to display above the folder tree view control.</param>
        /// <param name="selectedPath">The path selected initially when the dialog box is opened.</param>
        /// <param name="showNewFolderButton"><c>true</c> to display the New Folder button; otherwise, <c>false</c>.</param>
        /// <returns>The name of the selected folder when dialog box is closed with the OK button; otherwise, the original value.</returns>
        string GetFolderName(
            string description,
            string selectedPath,
            bool showNewFolderButton);
    }
}
