using System.Windows.Forms;

namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface ISaveFileDialogService
    {
        /// <summary>
        /// Mirrors the first two open-file overloads but has no multi-file variant.
        /// </summary>
        string GetFileName(string title, string filter, string initialFileName);
        string GetFileName(string title, string filter, string initialDirectory, string fileName);
    }
}
