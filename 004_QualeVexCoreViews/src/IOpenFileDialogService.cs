using System.Windows.Forms;
using System.Windows.Interop;

namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IOpenFileDialogService
    {
        string GetFileName(string title, string filter, string initialFileName);
        /// <summary>
        /// Takes the start folder and file name separately, where the overload above takes one
        /// initial name.
        /// </summary>
        string GetFileName(string title, string filter, string initialDirectory, string fileName);
        string[] GetFileNames(string title, string filter, string initialDirectory);
    }
}
