/*
 * Backs the Saved screen, where the user picks a saved project or a bookmarked help document and
 * acts on it. Selection and visibility are bindable properties that raise change notifications
 * through SetProperty. The commands are created on first access and can always execute. The trash
 * commands pass the current selection to the parent view model's OpenDialog, and the reveal
 * command opens a file dialog in the projects folder. Creating a project is handed to the parent's
 * NewDocument command. GetBookMarkedHelpPages reads the help pages JSON file from the configured
 * save location.
 */
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Enumerators;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ZALSALIN.DocGen.ViewModels
{
    // this ViewModel _VM_ respresents the the content of the Saved view
    public class SavedViewModel : ViewModelBase
    {
        // References to the parent VM
        public MainWindowViewModel MainVm { get; set; }

        // LOGGING
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(App));

        // CONSTRUCTOR
        public SavedViewModel(MainWindowViewModel parentVm)
        {
            // The screen starts with the projects list visible and the bookmarks list hidden.
            MainVm = parentVm;
            ShowProjects = true;
            ShowBookmarks = false;
        }

        /// <summary>
        ///  notifies the view property changed
        ///  this marks the selected item in the list view
        /// </summary>
        private Project _selectedSavedProject;
        /// <summary>
        /// The trash and reveal commands both act on this selection, so it may be null if the user
        /// hasn't selected a row.
        /// </summary>
        public Project SelectedSavedProject
        {
            get => _selectedSavedProject;
            set => SetProperty(ref _selectedSavedProject, value, () => SelectedSavedProject);
        }

        private HelpDocument _selectedSavedBookmark;
        /// <summary>
        /// This selection is what the bookmark trash command passes to the dialog.
        /// </summary>
        public HelpDocument SelectedSavedBookmark
        {
            get => _selectedSavedBookmark;
            set => SetProperty(ref _selectedSavedBookmark, value, () => SelectedSavedBookmark);
        }
        private bool _showProjects;
        /// <summary>
        /// Only the constructor sets these two flags here, so nothing in this class keeps them
        /// mutually exclusive after startup.
        /// </summary>
        public bool ShowProjects
        {
            get => _showProjects; set => SetProperty(ref _showProjects, value, () => ShowProjects);
        }
        private bool _showBookmarks;
        public bool ShowBookmarks
        {
            get => _showBookmarks; set => SetProperty(ref _showBookmarks, value, () => ShowBookmarks);
        }
        private ObservableCollection<Project> _activeBookmarks;
        /// <summary>
        /// Assigning a new collection notifies through SetProperty, while adds and removes inside
        /// it are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<Project> ActiveBookmarks
        { get => _activeBookmarks; set => SetProperty(ref _activeBookmarks, value, () => ActiveBookmarks); }

        // BACKING FIELD
        private RelayCommand _goToCreateNewProject;
        public ICommand GoToCreateNewProject
        {
            get
            {
                // The command is built once and then reused, so every binding shares one instance.
                // Its can-execute lambda returns true, so the button is never disabled.
                if (_goToCreateNewProject == null)
                {
                    _goToCreateNewProject = new RelayCommand(
                        param => NavigateToCreateNewProject(param),
                        param => true
                        );
                }
                return _goToCreateNewProject;
            }
        }

        // BACKING FIELD
        private RelayCommand _trashSingleProject;
        public ICommand TrashSingleProject
        {
            get
            {
                if (_trashSingleProject == null)
                {
                    _trashSingleProject = new RelayCommand(
                        param => SendSingleProjectToTrash(),
                        param => true
                        );
                }
                return _trashSingleProject;
            }
        }

        private void SendSingleProjectToTrash()
        {
            // The selected project goes in the project slot and the other two slots are null. With
            // nothing selected, null is passed.
            MainVm.OpenDialog(DialogWindowType.SendSingleToTrash, SelectedSavedProject, null, null);
        }

        // BACKING FIELD
        private RelayCommand _trashSingleBookmark;
        public ICommand TrashSingleBookmark
        {
            get
            {
                if (_trashSingleBookmark == null)
                {
                    _trashSingleBookmark = new RelayCommand(
                        param => SendSingleBookmarkToTrash(),
                        param => true
                        );
                }
                return _trashSingleBookmark;
            }
        }

        private void SendSingleBookmarkToTrash()
        {
            // This mirrors the project case, with the bookmark in the second slot and the project
            // slot null.
            MainVm.OpenDialog(DialogWindowType.SendSingleToTrash, null, SelectedSavedBookmark, null);
        }


        private RelayCommand _openRevealWindow;

        public ICommand OpenRevealWindow
        {
            get
            {
                if (_openRevealWindow == null)
                {
                    _openRevealWindow = new RelayCommand(
                        param => ShowProjectInFile(),
                        param => true
                        );
                }
                return _openRevealWindow;
            }
        }

        /// <summary>
        /// Show Project in file explorer 
        /// </summary>
        private void ShowProjectInFile()
        {

            log.Info("[Saved]: [Show Project in File]: Show the project in the file");

            // Path.Combine joins the configured root with a Projects subfolder, and the dialog
            // opens there.
            string filesaveLocation = DocGen.Properties.Settings.Default.FileSaveLocation;
            string savedProjectFileFolder = System.IO.Path.Combine(filesaveLocation, "Projects");

            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = savedProjectFileFolder,
                Title = "Open Project",
                FileName = SelectedSavedProject?.FileName ?? string.Empty
            };
            // The call is modal and blocks until the user closes the dialog.
            openFileDialog.ShowDialog();
        }

        /// <summary>
        /// Calls the parrent command to navigate to create new project
        /// </summary>
        /// <param name="param"></param>
        private void NavigateToCreateNewProject(object param)
        {
            log.Info("[Saved]: [Navigate to Create New Project]: Change the view to create new project");

            // The same parameter is forwarded to the parent's command, so the navigation logic
            // lives in MainWindowViewModel.
            MainVm.NewDocument.Execute(param);
        }

        public void GetBookMarkedHelpPages()
        {
            log.Info("[Saved]: [Get Bookmarked Help Pages]: Get all help pages that are bookmarked.");

            string fileSaveLocation = DocGen.Properties.Settings.Default.FileSaveLocation;
            // The relative part contains a Windows backslash, so this resolves to
            // HelpPages\HelpPages.json under the save root.
            string jsonPath = System.IO.Path.Combine(fileSaveLocation, "HelpPages\\HelpPages.json");

            // If the file is missing, the method returns without reading anything.
            if (File.Exists(jsonPath))
            {
                string mydocument = File.ReadAllText(jsonPath);

                // Malformed JSON makes Json.NET throw here, and nothing here catches it. A
                // document whose content deserializes to null skips the next step.
                var document = JsonConvert.DeserializeObject<HelpDocumentList>(mydocument);
                if (document != null)
                {
                    // The deserialized list is held in a local variable.
                    var hpList = document.HelpDocuments;
                }
            }
        }

    }
}
