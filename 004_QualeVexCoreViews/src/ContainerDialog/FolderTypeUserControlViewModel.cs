using System.Windows;
using GalaSoft.MvvmLight;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// The choice between the implicit folder, a local folder and a SharePoint folder.
    /// </summary>
    internal class FolderTypeUserControlViewModel : ViewModelBase
    {
        private FolderType _folderType = FolderType.Local;
        private string _implicitFolderContent;
        private Visibility _implicitFolderVisibility = Visibility.Visible;
        private Visibility _sharePointFolderVisibility = Visibility.Visible;

        public FolderType FolderType
        {
            get => _folderType;
            set => Set(ref _folderType, value);
        }

        /// <summary>
        /// The text of the implicit choice, which names the folder it stands for.
        /// </summary>
        public string ImplicitFolderContent
        {
            get => _implicitFolderContent;
            set => Set(ref _implicitFolderContent, value);
        }

        public Visibility ImplicitFolderVisibility
        {
            get => _implicitFolderVisibility;
            set => Set(ref _implicitFolderVisibility, value);
        }

        public Visibility SharePointFolderVisibility
        {
            get => _sharePointFolderVisibility;
            set => Set(ref _sharePointFolderVisibility, value);
        }
    }
}
