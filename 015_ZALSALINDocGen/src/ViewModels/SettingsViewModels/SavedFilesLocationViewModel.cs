/*
 * Lets the user move the folder where the application keeps its files. The current location comes
 * from application settings. A new one is picked through a save-file dialog used as a folder
 * picker and held in NewSaveLocation until the save command runs. Saving refuses targets inside
 * the current folder. Otherwise it stores the new path, calls FileControl.CopyAllFolders with the
 * old path, deletes the old folder and reloads the main view model's data. Cancel simply reloads
 * from settings.
 */
using ZALSALIN.DocGen.Properties;
using ZALSALIN.DocGen.Utility;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using log4net;

namespace ZALSALIN.DocGen.ViewModels.SettingsViewModels
{
    public class SavedFilesLocationViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Sets the DataBindings to the parent
        /// </summary>
        /// <param name="parentVm">Parent's viewmodel</param>
        public SavedFilesLocationViewModel (SettingsViewModel parentVm)
        {
            SettingsVm = parentVm;

            GetSavedFilesLocation();
        }

        /// <summary>
        /// Parent View Model
        /// </summary>
        public SettingsViewModel SettingsVm { get; set; }

        ILog log = LogManager.GetLogger (typeof (App));
        #endregion

        #region Close View Command
        RelayCommand _closeView;
        public ICommand CloseView {
            get {
                if (_closeView == null) {
                    _closeView = new RelayCommand(param => Close(), param => true);
                }
                return _closeView;
            }
        }

        /// <summary>
        /// Alias for passing in select index number so it is more readable and if need be easier to change
        /// </summary>
        private void Close ()
        {
            SettingsVm.SetSelection ("0");
        }
        #endregion

        private bool _saveRequired;
        public bool SaveRequired {
            get => _saveRequired;
            set => SetProperty (ref _saveRequired, value, () => SaveRequired);
        }

        private bool _isBusy;
        public bool IsBusy {
            get => _isBusy;
            set => SetProperty (ref _isBusy, value, () => IsBusy);
        }

        private string _fileSaveLocation;
        public string FileSaveLocation {
            get => _fileSaveLocation;
            set => SetProperty (ref _fileSaveLocation, value, () => FileSaveLocation);
        }

        private string _newSaveLocation;
        public string NewSaveLocation {
            get => _newSaveLocation;
            set {
                SetProperty (ref _newSaveLocation, value, () => NewSaveLocation);
                // SaveRequired only ever turns on here, when a non-empty path differs from the
                // current one. Setting the value back to null or to the current path does not turn
                // it off.
                if (NewSaveLocation != FileSaveLocation && !String.IsNullOrEmpty(NewSaveLocation))
                {
                    SaveRequired = true;
                }
            }
        }

        void GetSavedFilesLocation()
        {
            FileSaveLocation = Settings.Default.FileSaveLocation;
            // NewSaveLocation is cleared before SaveRequired is reset; the null value does not set
            // the flag, and the reset after it clears any earlier true.
            NewSaveLocation = null;

            SaveRequired = false;
        }

        #region Cancel Saved Files Location Command
        RelayCommand _cancelSavedFilesLocationSave;
        public ICommand CancelSavedFilesLocationSave {
            get {
                if (_cancelSavedFilesLocationSave == null) {
                    _cancelSavedFilesLocationSave = new RelayCommand(param => CancelChanges(), param => true);
                }
                return _cancelSavedFilesLocationSave;
            }
        }

        private void CancelChanges ()
        {
            GetSavedFilesLocation();
            SaveRequired = false;
        }
        #endregion

        AsyncCommand _saveFileLocation;
        public ICommand SaveFileLocation {
            get {
                if (_saveFileLocation == null) {
                    // The finally block clears IsBusy even when SaveFileLocationSettings returns
                    // early or throws.
                    _saveFileLocation = new AsyncCommand(async () => { IsBusy = true; try { await Task.Run(() => SaveFileLocationSettings()); } finally { IsBusy = false; } });
                }
                return _saveFileLocation;
            }
        }

        private async Task SaveFileLocationSettings ()
        {
            IsBusy = true;
            string existingLocation = Settings.Default.FileSaveLocation;
            // Both paths are made absolute and given exactly one trailing separator, so
            // "C:\Data\App" does not count as a prefix of "C:\Data\App2\" but does of
            // "C:\Data\App\Sub\".
            string existingFull = System.IO.Path.GetFullPath(existingLocation).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string newFull = System.IO.Path.GetFullPath(NewSaveLocation).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // The check stops a move into the current folder or into one of its subfolders, before
            // the old folder is deleted recursively below. Example: current
            // "C:\Data\RDW-ApplicationFiles\" and new
            // "C:\Data\RDW-ApplicationFiles\X\RDW-ApplicationFiles\" match, so nothing is moved.
            if (newFull.StartsWith(existingFull, StringComparison.OrdinalIgnoreCase))
            {
                log.Info("[SavedFilesLocation]: [Save File Location Settings]: New location is the current location or inside it; nothing moved.");
                return;
            }
            // The new path is stored and saved to settings before copying, and the old path was
            // kept in existingLocation so that it can still be passed to the copy call.
            Settings.Default.FileSaveLocation = NewSaveLocation;
            FileSaveLocation = NewSaveLocation;

            NewSaveLocation = null;

            Settings.Default.Save();
            SaveRequired = false;

            // The old folder is deleted recursively only after CopyAllFolders returns; if the copy
            // throws, the delete and reload do not run.
            FileControl.CopyAllFolders(false, existingLocation);
            System.IO.Directory.Delete(existingLocation, true);
            SettingsVm.MainVm.LoadData();
            IsBusy = false;
            log.Info ("[SavedFilesLocation]: [Save File Location Settings]: Save new file location: " + FileSaveLocation);
        }

        #region Browse File Location Command
        RelayCommand _browseFileLocation;
        public ICommand BrowseFileLocation {
            get {
                if (_browseFileLocation == null) {
                    _browseFileLocation = new RelayCommand(param => Open_Browse(), param => true);
                }
                return _browseFileLocation;
            }
        }

        /// <summary>
        /// Opens a dialog box to browse through folders to select the directory that the documents will be saved to
        /// </summary>
        private void Open_Browse ()
        {
            log.Info("[SavedFilesLocation]: [Open Browse]: Browsing for new file to update saved file location."); 
            // A save dialog is used to pick a folder: the placeholder file name "select" and the
            // filter extension mean that accepting in a folder returns a path like
            // "D:\Docs\select.this.directory".
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = FileSaveLocation,
                Title = "Select a Directory",
                Filter = "Directory|*.this.directory",
                FileName = "select"
            };
            // Retrieves the chosen new file save location for the documents folder
            if (saveFileDialog.ShowDialog() == true)
            {
                string newFileLocation = saveFileDialog.FileName;
                // Stripping "\select.this.directory" turns "D:\Docs\select.this.directory" into
                // "D:\Docs". If the user typed another name, such as "Out", the second Replace
                // turns "D:\Docs\Out.this.directory" into "D:\Docs\Out", which is created if
                // missing.
                newFileLocation = newFileLocation.Replace("\\select.this.directory", "");
                newFileLocation = newFileLocation.Replace(".this.directory", "");
                if (!System.IO.Directory.Exists(newFileLocation))
                {
                    System.IO.Directory.CreateDirectory(newFileLocation);
                }
                // The files always live in an RDW-ApplicationFiles subfolder of the chosen folder.
                // The setter marks a save as required when this differs from the current location.
                NewSaveLocation = System.IO.Path.Combine(newFileLocation, "RDW-ApplicationFiles");
            }
        }
        #endregion

    }
}
