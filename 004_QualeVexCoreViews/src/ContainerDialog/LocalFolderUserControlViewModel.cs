using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using QualeVex.Core.Views.Implementation;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// A local folder, typed or chosen with the folder browser.
    /// </summary>
    internal class LocalFolderUserControlViewModel : ViewModelBase
    {
        private readonly IFolderDialogService _folderDialogService;
        private readonly string _description;
        private string _folderPath;
        private Visibility _visibility;

        public LocalFolderUserControlViewModel()
            : this(null, new FolderDialogService(), "Select Folder", Visibility.Visible)
        {
        }

        public LocalFolderUserControlViewModel(string folderPath, IFolderDialogService folderDialogService,
            string description, Visibility visibility)
        {
            _folderDialogService = folderDialogService ?? throw new ArgumentNullException(nameof(folderDialogService));
            _description = description;
            _folderPath = folderPath;
            _visibility = visibility;
            BrowseCommand = new RelayCommand(OnBrowseExecute);
        }

        public string FolderPath
        {
            get => _folderPath;
            set => Set(ref _folderPath, value);
        }

        public Visibility Visibility
        {
            get => _visibility;
            set => Set(ref _visibility, value);
        }

        public ICommand BrowseCommand { get; }

        private void OnBrowseExecute()
        {
            // A cancel hands back the path unchanged, which raises no change.
            FolderPath = _folderDialogService.GetFolderName(_description, FolderPath, false);
        }
    }
}
