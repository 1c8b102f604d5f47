using QualeVex.FileService.Microsoft365.SharePoint;

namespace QualeVex.Core.Views  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface ISharePointDialogService
    {
        /// <summary>
        /// Takes no arguments, so any start location comes from the implementation.
        /// </summary>
        SharePointFolder GetSharePointFolder();
    }
}
