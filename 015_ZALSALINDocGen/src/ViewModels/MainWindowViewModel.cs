/*
 * Runs the application's main window. On construction it makes sure the file-save folder exists,
 * asks FileControl to copy resource folders into it, and loads help pages, templates, projects and
 * trash from JSON and HTML files. It then builds the trash, create, saved and tools child view
 * models, each receiving this shared instance; the settings one is built earlier. Bound commands
 * switch tabs, open one modal dialog whose confirm action depends on OpenDialogWindowType, manage
 * help-page bookmarks and trash, and write changes back to disk. Each loaded project is reconciled
 * with its current template in LoadProject, so help pages and templates must be loaded before
 * projects. Messages go through PopupErrorMessage and are hidden again by a three-second timer.
 */
using ZALSALIN.DocGen.MVVM.Views;
using ZALSALIN.DocGen.Utility;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ZALSALIN.DocGen.Utility.Enumerators;

namespace ZALSALIN.DocGen.ViewModels
{
    /// <summary>
    /// Class to handle the main window of the application
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The Log Variable
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(App));

        #region Property Declarations

        /// <summary>
        /// One timer is shared by all popup messages. ScheduleVisibilityChange restarts it, and its
        /// first Tick hides the popup and stops it again, so a message stays up three seconds from
        /// the last time one was set.
        /// </summary>
        private DispatcherTimer errorTimer;

        /// <summary>
        /// Holds the agreement PDF imported by LoadTTA; stays null when that file is not found
        /// beside the executable.
        /// </summary>
        private Telerik.Windows.Documents.Fixed.Model.RadFixedDocument _documentTTA;
        private bool _userAgreementAccepted;
        private RelayCommand _acceptTTA;
        private string _buildDate;
        private string _buildNumber;
        private string _applicationVersion;
        private string _myRichText;
        private RelayCommand _showRichText;
        private bool _isDebug;
        private bool _isAdmin;
        private bool _isBusy;
        private bool _showDialogBox;
        private int _selectedTabIndex;
        /// <summary>
        /// The tab index that was current just before the latest assignment to SelectedTabIndex;
        /// ReturnToPreviousTab switches back to it.
        /// </summary>
        private int _previouslySelectedTab;
        private RelayCommand _returnToPreviousTab;
        private RelayCommand _generateReport;
        private bool _errorMessageVisibilty;
        private string _popupErrorMessage;
        /// <summary>
        /// Holds every project file read by LoadProjects, trashed ones included. Restore and
        /// permanent delete look projects up here by ID or name, so a trashed project has to stay
        /// in this list.
        /// </summary>
        private ObservableCollection<Models.Project> _projects;
        /// <summary>
        /// The subset of Projects whose IsTrashed is false; sending to trash removes from here
        /// only, and restoring adds back here.
        /// </summary>
        private ObservableCollection<Models.Project> _activeProjects;
        /// <summary>
        /// Filled by LoadTemplates with templates whose IsVisible is true; LoadProject reconciles
        /// projects only against these.
        /// </summary>
        private ObservableCollection<Models.TemplateModel> _templates;
        /// <summary>
        /// Filled by LoadTemplates with templates that are both visible and active.
        /// </summary>
        private ObservableCollection<Models.TemplateModel> _activeTemplates;
        /// <summary>
        /// Rows shown in the trash grid for both kinds of item; a FileType of "HelpDocument" marks
        /// a help page, and any other value is a project's template Type.
        /// </summary>
        private ObservableCollection<Models.TrashedItem> _trashGridItems;
        /// <summary>
        /// Selects which case of Dialog_Confirm runs when the dialog's confirm button is pressed.
        /// </summary>
        private DialogWindowType _openDialogWindowType;
        private RelayCommand _copyAcronyms;
        private RelayCommand _newDocument;
        private RelayCommand _loadOrImportDocument;
        private RelayCommand _home;
        private RelayCommand _feedbackTab;
        private RelayCommand _closeDialog;
        private RelayCommand _dialogConfirm;
        private RelayCommand _openImportProjectCommand;
        private RelayCommand _closePopup;
        /// <summary>
        /// The project, help page or trash row the open dialog acts on; OpenDialog clears all three
        /// before setting the one passed in.
        /// </summary>
        private Models.Project _dialogProject;
        private Models.HelpDocument _dialogHelpDocument;
        private string _acronyms;
        private Models.TrashedItem _dialogTrashedItem;
        private string _newProjectName;
        private string _searchText;
        /// <summary>
        /// Backing field of HelpDocumentList; holds one entry for each help page whose HTML file
        /// was found when LoadHelpDocuments ran.
        /// </summary>
        private ObservableCollection<Models.HelpDocument> _helpDocumentModelsModel;
        private ObservableCollection<Models.HelpDocument> _filteredHelpDocuments;
        private ObservableCollection<Models.HelpDocument> _relatedHelpPages;
        /// <summary>
        /// Bookmarked, non-trashed help pages, rebuilt whenever HelpDocumentList is replaced and
        /// edited directly by bookmark and trash actions.
        /// </summary>
        private ObservableCollection<Models.HelpDocument> _activeHelpDocumentList;
        private Models.HelpDocument _selectedHelpDocument;
        private Models.HelpDocument _selectedGroupedDocument;
        private System.Windows.Documents.FixedDocumentSequence _docJCID;
        private Boolean _helpPoppedOut;
        private Boolean _showHelp;
        private Boolean _helpDocumentSelected;
        private RelayCommand _searchHelpTip;
        private RelayCommand _bookmarkHelp;
        private RelayCommand _backButton;
        private RelayCommand _showHelpToggle;
        private RelayCommand _popOutWindow;
        /// <summary>
        /// The child view models below receive this instance in their constructors, and this class
        /// reads and sets members on several of them, such as CreateVm.EditingProject and
        /// CreateVm.FilteredProjects.
        /// </summary>
        public SettingsViewModel SettingsVm { get; set; }
        public TrashViewModel TrashVm { get; set; }
        public HelpWindow HelpWindow { get; set; }
        public CreateViewModel CreateVm { get; set; }
        public SavedViewModel SavedVm { get; set; }
        public ToolsViewModel ToolsVm { get; set; }
        public DocumentPreview DocumentPreview { get; set; }
        private RelayCommand _toggleJCIDWindow;

        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        public MainWindowViewModel()
        {
            #region Initial Load Region

            log.Info($"[MainWindow]: [Initial Load]: Start loading");

            // IsBusy is raised for the whole start-up and cleared only once loading and the child
            // view models are finished.
            IsBusy = true;

            // SettingsVm has to exist before the save-folder check below, because that check
            // writes the new location into SettingsVm.SavedFilesLocationVm as well as into the
            // saved settings.
            SettingsVm = new SettingsViewModel(this);
            IsDebug = false;
            IsAdmin = false;

            ShowHelp = false;

            // LoadTTA reads from the executable's own folder, not the file-save location, so it
            // does not depend on the folder set up below.
            LoadTTA();

            HelpPoppedOut = false;

            ApplicationVersion = "v." + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            //if the file save location doesnt exist it will set to the default of the my doccuments file
            if (!Directory.Exists(Properties.Settings.Default.FileSaveLocation))
            {
                // A missing or unset save location is replaced by a fixed subfolder of the user's
                // Documents folder. Directory.Exists returns false for a null or empty path, so a
                // first run with no value lands here too.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                string fileSaveLocation = Path.Combine(path, "EVNELIA-ApplicationFiles");
                Properties.Settings.Default.FileSaveLocation = fileSaveLocation;
                SettingsVm.SavedFilesLocationVm.FileSaveLocation = fileSaveLocation;
                // Saving the setting persists the new location, so later runs find the folder and
                // skip this block; all bundled folders are then copied into it.
                Properties.Settings.Default.Save();
                FileControl.CopyAllFolders(true, null);
            }

            // These four folder copies run on every start, whether or not the folder was just
            // created. LoadData below reads HelpPages and TemplateJSON from the save location, so
            // the copies must come first.
            FileControl.CopyFolderContentsToDocuments(true, "HelpPages", "HelpPages");
            FileControl.CopyFolderContentsToDocuments(true, "TemplateDoc", "TemplateDoc");
            FileControl.CopyFolderContentsToDocuments(true, "TemplateJSON", "TemplateJSON");
            FileControl.CopyFolderContentsToDocuments(true, "AdditionalResources", "AdditionalResources");

            // LoadData runs before the four child view models are built, so the collections are
            // already filled when each receives this instance. The SelectedTabIndex setter uses
            // CreateVm, so no tab may be switched to index 1 or 2 until CreateVm is assigned.
            LoadData();

            TrashVm = new TrashViewModel(this);
            CreateVm = new CreateViewModel(this);
            SavedVm = new SavedViewModel(this);
            ToolsVm = new ToolsViewModel(this);

            IsBusy = false;
            ErrorMessageVisibilty = false;

            errorTimer = new DispatcherTimer();
            // Set the interval to 3 seconds
            errorTimer.Interval = TimeSpan.FromSeconds(3);
            // Timer_Tick hides the popup and stops the timer, so each Start produces a single tick
            // rather than a repeating one.
            errorTimer.Tick += Timer_Tick;

            //if you are in debugging mode this allows you to force the verions to IsDebug = true
            if (Debugger.IsAttached)
            {
                // With a debugger attached both flags are forced on, and the Admin.txt check below
                // is skipped because IsDebug is now true.
                IsDebug = true;
                IsAdmin = true;
            }

            //checks if not in debugging and checks for admin versions.
            if (!IsDebug)
            {
                // Without a debugger, admin mode depends only on whether a file named Admin.txt
                // exists in the save folder; its contents are never read.
                if (System.IO.File.Exists(System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "Admin.txt")))
                {
                    this.IsAdmin = true;
                }
                else
                {
                    this.IsAdmin = false;
                }
            }


            Assembly assembly = Assembly.GetExecutingAssembly(); // Assuming you're calling this method from within your assembly
            string assemblyPath = assembly.Location;

            FileInfo fileInfo = new FileInfo(assemblyPath);
            // The build date is the last-write time of the executing assembly's file on disk,
            // formatted with the current culture.
            BuildDate = fileInfo.LastWriteTime.ToString();

            // BuildNumber holds the same version string as ApplicationVersion, without the "v."
            // prefix.
            BuildNumber = assembly.GetName().Version.ToString();

            // Acceptance is not read from storage here; each new instance starts unaccepted, and
            // only the AcceptTTA command sets it to true.
            UserAgreementAccepted = false;

            log.Info($"[MainWindow]: [Initial Load]: Loaded items");

            #endregion
        }

        private void LoadTTA()
        {
            // The path is built from the executable's directory, AdditionalResources and a fixed
            // PDF file name; nothing here looks in the file-save location.
            string fileToLoad = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AdditionalResources", "Technology Sharing Agreement - EVNELIA - January 2026.pdf");
            // When the file is absent nothing is imported and DocumentTTA keeps its current value,
            // null on start-up.
            if (File.Exists(fileToLoad))
            {
                Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider pdfFormatter = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                // The stream is opened read-only and closed by the using block once the Telerik
                // PDF provider has finished Import, so the file is not held open afterwards.
                using (System.IO.FileStream fs = new System.IO.FileStream(fileToLoad, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    DocumentTTA = pdfFormatter.Import(fs);
                }
            }
        }

        private void UserAcceptedTerms()
        {
            UserAgreementAccepted = true;
        }

        #region Properties

        public Telerik.Windows.Documents.Fixed.Model.RadFixedDocument DocumentTTA
        {
            get { return _documentTTA; }
            set { SetProperty(ref _documentTTA, value, () => DocumentTTA); }
        }

        /// <summary>
        /// Set false by the constructor and true only by UserAcceptedTerms, which the AcceptTTA
        /// command calls.
        /// </summary>
        public bool UserAgreementAccepted
        {
            get { return _userAgreementAccepted; }
            set { SetProperty(ref _userAgreementAccepted, value, () => UserAgreementAccepted); }
        }
        public ICommand AcceptTTA
        {
            get
            {
                if (_acceptTTA == null)
                {
                    // Like every command in this class, the RelayCommand is created on first
                    // access and cached in its field, and its second lambda returns true, so the
                    // command is never disabled.
                    _acceptTTA = new RelayCommand(param => Accept_TTA(), param => true);
                }

                return _acceptTTA;
            }
        }
        private void Accept_TTA()
        {
            UserAcceptedTerms();
        }

        /// <summary>
        /// Property Definiton of Build Date
        /// </summary>
        public string BuildDate
        {
            get { return _buildDate; }
            set { SetProperty(ref _buildDate, value, () => BuildDate); }
        }

        /// <summary>
        /// Property Definiton of Build Number
        /// </summary>
        public string BuildNumber
        {
            get { return _buildNumber; }
            set { SetProperty(ref _buildNumber, value, () => BuildNumber); }
        }

        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set { SetProperty(ref _applicationVersion, value, () => ApplicationVersion); }
        }

        /// <summary>
        /// Property Definition for My Rich Text
        /// </summary>
        public string MyRichText
        {
            get { return _myRichText; }
            set { SetProperty(ref _myRichText, value, () => MyRichText); }
        }

        /// <summary>
        /// Command Action for Show Text Button
        /// </summary>
        public ICommand ShowRichText
        {
            get
            {
                if (_showRichText == null)
                {
                    _showRichText = new RelayCommand(param => Show_Text(), param => true);
                }

                return _showRichText;
            }
        }

        /// <summary>
        /// Property Definiton if Debug mode is active
        /// </summary>
        public bool IsDebug
        {
            get { return _isDebug; }
            set { SetProperty(ref _isDebug, value, () => IsDebug); }
        }

        /// <summary>
        /// Property Definiton if Admin mode is active
        /// </summary>
        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { SetProperty(ref _isAdmin, value, () => IsAdmin); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method for the Show Text Button click event
        /// </summary>
        private void Show_Text()
        {
        }

        private void Copy_Acronyms()
        {
            // Acronyms is filled only when a ViewAcronyms dialog is opened through OpenDialog; a
            // project with no matches gives an empty string.
            Clipboard.SetText(Acronyms);

            // The popup channel used for errors also carries this informational message, so it
            // shows and hides on the same three-second timer.
            PopupErrorMessage = "Acronyms copied to clipboard";
            log.Info($"[MainWindow]: [Copy Acronyms]: Acronyms copied to clipboard");
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Property Definition for set busy indicator
        /// </summary>
        public bool IsBusy
        {
            // Raised by the constructor, LoadData and OpenDialog, and lowered again by LoadData's
            // end, Close_Dialog and any dialog confirm that succeeds.
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, () => IsBusy); }
        }

        /// <summary>
        /// Property for indicating whether to show the dialog box
        /// </summary>
        public bool ShowDialogBox
        {
            // Set true by OpenDialog and back to false by Close_Dialog or by a confirm whose case
            // completes.
            get { return _showDialogBox; }
            set { SetProperty(ref _showDialogBox, value, () => ShowDialogBox); }
        }

        /// <summary>
        /// Property for the index of the currently selected tab
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                // The old index is recorded before the assignment, even when the new value equals
                // the current one. Example: moving from tab 2 to tab 5 stores 2 here; moving from
                // 5 to 5 stores 5.
                PreviouslySelectedTab = _selectedTabIndex;
                SetProperty(ref _selectedTabIndex, value, () => SelectedTabIndex);

                //when switching to create tab check for updated items
                if (SelectedTabIndex == 1 && !CreateVm.EditingProject)
                {
                    CreateVm.UpdateTemplateList();
                    CreateVm.UpdateProjectList();
                }

                if (SelectedTabIndex == 2 && !CreateVm.EditingProject)
                {
                    CreateVm.UpdateTemplateList();
                    CreateVm.UpdateProjectList();
                }

                // Tab 3 resets the settings view each time it is selected, including when it is
                // already selected and reassigned.
                if (SelectedTabIndex == 3)
                {
                    SettingsVm.Reset_View();
                }
            }
        }


        public int PreviouslySelectedTab
        {
            get { return _previouslySelectedTab; }
            set { SetProperty(ref _previouslySelectedTab, value, () => PreviouslySelectedTab); }
        }

        public ICommand ReturnToPreviousTab
        {
            get
            {
                if (_returnToPreviousTab == null)
                {
                    _returnToPreviousTab = new RelayCommand(param => Return_Tab(), param => true);
                }

                return _returnToPreviousTab;
            }
        }

        private void Return_Tab()
        {
            // ChangeTab goes back through the SelectedTabIndex setter, so the two indices swap.
            // Example: previous 2 and current 5 become current 2 and previous 5, and a second call
            // returns to 5.
            ChangeTab(PreviouslySelectedTab);
        }
        public ICommand GenerateReport
        {
            get
            {
                if (_generateReport == null)
                {
                    _generateReport = new RelayCommand(param => GenReports(), param => true);
                }

                return _generateReport;
            }
        }

        private void GenReports()
        {
            // Only templates already in Templates are considered, so hidden templates are never
            // written even when active; the filter gives the same members as ActiveTemplates.
            List<Models.TemplateModel> activeTemplates = Templates.Where(p => p.IsActive).ToList();

            foreach (Models.TemplateModel temp in activeTemplates)
            {
                // One .docx per template is written straight into the user's Documents folder,
                // named from a fixed prefix and the template Type after
                // RemoveWhiteSpace.RemoveWhiteSpaceWithRegex.
                string fileToSave = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"EVNELIA-ApplicationFiles-{RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(temp.Type)}.docx");

                // The using block disposes the WordprocessingDocument once the template is
                // written, which flushes and closes the package file.
                using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Create(fileToSave, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    // Add a main document part
                    DocumentFormat.OpenXml.Packaging.MainDocumentPart mainPart = doc.AddMainDocumentPart();

                    // Create the document structure
                    mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();

                    // Section numbers start at 1 and subsection numbers restart at 0 in each
                    // section, so the first entry of section 1 is labelled "1.0" and the third
                    // entry of section 2 is "2.2".
                    int secCtr = 1;
                    DocumentFormat.OpenXml.Wordprocessing.Body body = new DocumentFormat.OpenXml.Wordprocessing.Body();
                    mainPart.Document.Append(body);
                    // Sections are written in SortOrder, while the subsections inside each one are
                    // taken in their stored list order.
                    foreach (Models.Section sec in temp.Sections.OrderBy(p => p.SortOrder))
                    {

                        int subSecCtr = 0;
                        foreach (Models.SubSection subSec in sec.SubSections)
                        {
                            bool requiredTag = false;
                            // A subsection counts as required when at least one of its controls
                            // has IsRequired; a subsection with no controls gets the Optional
                            // label.
                            if (subSec.Controls.Any(p => p.IsRequired))
                            {
                                requiredTag = true;
                            }

                            // Example: section 1 titled "Scope" with a subsection "Purpose" gives
                            // the prefix "1.0 - Scope ", which becomes "1.0 - Scope - Purpose"
                            // when required and "1.0 - Scope - (Optional) - Purpose" when not.
                            string subSecStr = secCtr + "." + subSecCtr + " - " + sec.SectionTitle + " ";

                            // Create a new paragraph and run
                            DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph = new DocumentFormat.OpenXml.Wordprocessing.Paragraph();
                            DocumentFormat.OpenXml.Wordprocessing.Run run = new DocumentFormat.OpenXml.Wordprocessing.Run();

                            // This first value is replaced by one of the two branches below in
                            // both cases, so the branches decide the final text.
                            string subSecContent = subSecStr + "- " + subSec.Title;

                            if (!requiredTag)
                            {
                                subSecContent = subSecStr + "- (Optional) - " + subSec.Title;
                            }
                            else
                            {
                                subSecContent = subSecStr + "- " + subSec.Title;
                            }

                            // Add content to the run
                            run.Append(new DocumentFormat.OpenXml.Wordprocessing.Text(subSecContent));

                            // Append the run to the paragraph
                            paragraph.Append(run);

                            // Append the paragraph to the body
                            body.Append(paragraph);

                            subSecCtr++;
                        }

                        secCtr++;

                        // The document is saved after each section and once more after the loop;
                        // the last save is the only one reached by a template with no sections.
                        mainPart.Document.Save();
                    }

                    mainPart.Document.Save();
                }
            }
            // One confirmation is shown after the loop, whatever the number of files written,
            // including none.
            MessageBox.Show("Reports Generated");
        }

        /// <summary>
        /// Property whether to show or hide the error messages popup
        /// </summary>
        public bool ErrorMessageVisibilty
        {
            get { return _errorMessageVisibilty; }
            set { SetProperty(ref _errorMessageVisibilty, value, () => ErrorMessageVisibilty); }
        }

        /// <summary>
        /// Property to hold the error / popup message.
        /// </summary>
        public string PopupErrorMessage
        {
            get { return _popupErrorMessage; }
            set
            {

                // The new value is stored first, so the check below reads the value just assigned.
                SetProperty(ref _popupErrorMessage, value, () => PopupErrorMessage);

                // "value" is the new value of the property
                if (!String.IsNullOrEmpty(PopupErrorMessage))
                {
                    ErrorMessageVisibilty = true;
                    ScheduleVisibilityChange();
                }
            }
        }
        /// <summary>
        /// Property observable collection that will list of all projects we have loaded in the tool
        /// </summary>
        public ObservableCollection<Models.Project> Projects
        {
            get { return _projects; }
            set { SetProperty(ref _projects, value, () => Projects); }
        }

        /// <summary>
        /// Property observable collection that will list of projects we have created using the application
        /// </summary>
        public ObservableCollection<Models.Project> ActiveProjects
        {
            get { return _activeProjects; }
            set { SetProperty(ref _activeProjects, value, () => ActiveProjects); }
        }

        /// <summary>
        /// Property observable collection that will list of templates we have available to the tool
        /// </summary>
        public ObservableCollection<Models.TemplateModel> Templates
        {
            get { return _templates; }
            set { SetProperty(ref _templates, value, () => Templates); }
        }

        /// <summary>
        /// Property observable collection that will list of templates we have available to the tool
        /// </summary>
        public ObservableCollection<Models.TemplateModel> ActiveTemplates
        {
            get { return _activeTemplates; }
            set { SetProperty(ref _activeTemplates, value, () => ActiveTemplates); }
        }

        /// <summary>
        /// Property observable collection that will list of all the trash items
        /// </summary>
        public ObservableCollection<Models.TrashedItem> TrashGridItems
        {
            get { return _trashGridItems; }
            set { SetProperty(ref _trashGridItems, value, () => TrashGridItems); }
        }

        /// <summary>
        /// Property that directs the dialog window on what to display and on what actions should be taken
        /// </summary>
        public Enumerators.DialogWindowType OpenDialogWindowType
        {
            get { return _openDialogWindowType; }
            set { SetProperty(ref _openDialogWindowType, value, () => OpenDialogWindowType); }
        }

        /// <summary>
        /// Command to copy project acronyms to the clipboard
        /// </summary>
        public ICommand CopyAcronyms
        {
            get
            {
                if (_copyAcronyms == null)
                {
                    _copyAcronyms = new RelayCommand(param => Copy_Acronyms(), param => true);
                }

                return _copyAcronyms;
            }
        }

        public ICommand NewDocument
        {
            get
            {
                if (_newDocument == null)
                {
                    // NewDocument and LoadOrImportDocument both go to JumpToCreate; the view
                    // passes "Create" or "Load" as the parameter to pick which create-tab view
                    // appears.
                    _newDocument = new RelayCommand(param => JumpToCreate(param), param => true);
                }

                return _newDocument;
            }
        }

        public ICommand LoadOrImportDocument
        {
            get
            {
                if (_loadOrImportDocument == null)
                {
                    _loadOrImportDocument = new RelayCommand(param => JumpToCreate(param), param => true);
                }

                return _loadOrImportDocument;
            }
        }

        public ICommand Home
        {
            get
            {
                if (_home == null)
                {
                    // Home selects tab index 0 and FeedbackTab below selects index 6, both through
                    // ChangeTab, so the tab being left is recorded for ReturnToPreviousTab.
                    _home = new RelayCommand(param => ChangeTab(0), param => true);
                }

                return _home;
            }
        }

        public ICommand FeedbackTab
        {
            get
            {
                if (_feedbackTab == null)
                {
                    _feedbackTab = new RelayCommand(param => ChangeTab(6), param => true);
                }

                return _feedbackTab;
            }
        }

        /// <summary>
        /// Command to close the Dialog Window
        /// </summary>
        public ICommand CloseDialog
        {
            get
            {
                if (_closeDialog == null)
                {
                    _closeDialog = new RelayCommand(param => Close_Dialog(), param => true);
                }

                return _closeDialog;
            }
        }

        /// <summary>
        /// Command to Confirm on the Dialog Window
        /// </summary>
        public ICommand DialogConfirm
        {
            get
            {
                if (_dialogConfirm == null)
                {
                    _dialogConfirm = new RelayCommand(param => Dialog_Confirm(), param => true);
                }

                return _dialogConfirm;
            }
        }

        /// <summary>
        /// Command to Open Import Project Window
        /// </summary>
        public ICommand OpenImportProjectCommand
        {
            get
            {
                if (_openImportProjectCommand == null)
                {
                    _openImportProjectCommand = new RelayCommand(param => OpenImportProject(), param => true);
                }

                return _openImportProjectCommand;
            }
        }

        /// <summary>
        /// Method that loads all necessary window items to no block the main application when opening / setting up
        /// </summary>
        public void LoadData()
        {
            // The order of the loads matters: LoadProject copies help HTML into read-only controls
            // and reconciles each project against Templates, so help pages and templates must come
            // before projects, and LoadTrash reads trashed items from both the help list and
            // Projects, so it runs last.
            log.Info($"[MainWindow]: [Load Data]: Start to load help documents, templates, projects, and trash.");

            IsBusy = true;
            LoadHelpDocuments();
            LoadTemplates();
            LoadProjects();
            LoadTrash();
            IsBusy = false;

            log.Info($"[MainWindow]: [Load Data]: Completed loading data items above.");
        }

        /// <summary>
        /// Command to Close the pop up displayed on the main window
        /// </summary>
        public ICommand ClosePopup
        {
            get
            {
                if (_closePopup == null)
                {
                    _closePopup = new RelayCommand(param => ClosePopupWindow(), param => true);
                }

                return _closePopup;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method to close the error / popup message
        /// </summary>
        private void ClosePopupWindow()
        {
            // Closing by hand also stops the timer, so no tick stays pending after the popup is
            // gone.
            ErrorMessageVisibilty = false;
            errorTimer.Stop();
        }

        /// <summary>
        /// Method to open the dialog window for importing projects
        /// </summary>
        private void OpenImportProject()
        {
            log.Info($"[MainWindow]: [Open Import Project]: Open import project window");

            // This only opens the dialog; the file picker appears when the dialog is confirmed,
            // through the ImportProject case of Dialog_Confirm.
            OpenDialog(Enumerators.DialogWindowType.ImportProject, null, null, null);
        }

        /// <summary>
        /// Method to import projects into the applications project files
        /// </summary>
        private void ImportProject()
        {
            string projectName = "";
            string stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects");
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                InitialDirectory = "C:\\",
                Title = "Choose Project to Import"
            };

            // A cancelled picker imports nothing, although Dialog_Confirm still closes the dialog
            // afterwards.
            if (dlg.ShowDialog() == true)
            {
                if (!ActiveProjects.Any(p => p.ProjectName == dlg.FileName))
                {
                    stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(dlg.SafeFileName));
                    projectName = Path.GetFullPath(dlg.FileName);

                    // The picked file is first read and deserialized only to confirm it holds a
                    // project; text that is not valid JSON makes DeserializeObject throw out of
                    // this method.
                    string data = File.ReadAllText(projectName);
                    Models.Project importedProject = JsonConvert.DeserializeObject<Models.Project>(data);


                    if (importedProject != null)
                    {
                        // dlg.FileName is an absolute path, and Path.Combine drops earlier parts
                        // when a later one is rooted, so LoadProject reads the picked file where
                        // it is and reconciles it with the current templates.
                        Models.Project project = LoadProject(projectName);

                        //we are going to generate a unique id from the Guid class.  To ensure no rewriting of projects
                        project.ID = new Guid(Guid.NewGuid().ToString());

                        //add a new validation check to the file readithat checks the project name
                        if (Projects.Any(p => p.ProjectName.ToUpper() == project.ProjectName.ToUpper()))
                        {
                            project.ProjectName = project.ProjectName + " - " + project.ID.ToString();
                            project.IsPublished = false;
                            project.IsTrashed = false;
                            project.FileName = RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(project.ProjectName) + "_" + project.ID.ToString() + ".json";
                            stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(project.FileName));
                        }

                        // After saving, the project is added to ActiveProjects,
                        // CreateVm.FilteredProjects and Projects, so the library and the create
                        // tab show it without a reload.
                        FileControl.SaveProject(project);
                        ActiveProjects.Add(project);
                        //this should update the file save view when checking the my projects tab
                        CreateVm.FilteredProjects.Add(project);
                        Projects.Add(project);
                    }
                }

                // This entry is logged whenever the picker returns a file, including when the name
                // check skipped the import.
                log.Info($"[MainWindow]: [Import Project]: Project imported");
            }
        }

        /// <summary>
        /// Method for scheduling the removal of the popup / error message
        /// </summary>
        private void ScheduleVisibilityChange()
        {
            // Stopping before starting resets the countdown, so a second message inside three
            // seconds gets its own full three seconds.
            errorTimer.Stop();
            // Start the timer
            errorTimer.Start();
        }

        /// <summary>
        /// Method to hide error message item in dialogs on time trigger
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            ErrorMessageVisibilty = false;
            errorTimer.Stop();
        }

        /// <summary>
        /// Method to toggle to evolve views tabs
        /// </summary>
        /// <param name="tabIndex">Int for passing the number for the tab to flip to</param>
        private void ChangeTab(int tabIndex)
        {
            // Tab changes go through the property setter, so previous-tab recording and the list
            // refresh rules apply here as well.
            SelectedTabIndex = tabIndex;
        }

        /// <summary>
        /// Method to go to the create tab from either the new file or open file buttons
        /// </summary>
        private void JumpToCreate(object param)
        {
            log.Info($"[MainWindow]: [Go To Create]: Change view to create");

            // The tab switches before EditingProject is cleared, so when a project was being
            // edited the setter skips the list refresh on this switch.
            SelectedTabIndex = 1;

            if (CreateVm.EditingProject)
            {
                // A project still being edited is saved and its classification checked while
                // EditingProject is still true, so CheckOverallClassification can still raise its
                // warning.
                FileControl.SaveProject(CreateVm.SelectedSavedProject);
                CheckOverallClassification(CreateVm.SelectedSavedProject);
                CreateVm.EditingProject = false;
            }

            // param is converted with ToString, so the view must pass a value; anything other than
            // "Create" or "Load" leaves ShowNewProjectView as it was.
            if (param.ToString() == "Create")
            {
                CreateVm.ShowNewProjectView = true;
            }

            if (param.ToString() == "Load")
            {
                CreateVm.ShowNewProjectView = false;
            }
        }

        /// <summary>
        /// Method to load available templates.
        /// </summary>
        public void LoadTemplates()
        {
            //check for other json files found in the data folder.
            log.Info($"[MainWindow]: [Load Template]: Load Templates Started");
            ObservableCollection<Models.TemplateModel> fileTemplate = new ObservableCollection<Models.TemplateModel>();
            // Templates are read from the file-save location, which the constructor fills from the
            // bundled TemplateJSON folder before LoadData runs.
            string path = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON");

            if (Directory.Exists(path))
            {
                // Get all file names in the directory
                string[] fileNames = Directory.GetFiles(path);

                // Directory.GetFiles returns full paths, so the Path.Combine below gives the same
                // path back. Every file in the folder is read as JSON whatever its extension, and
                // one that is not valid JSON throws out of LoadTemplates.
                foreach (string fileName in fileNames)
                {
                    string filePath = System.IO.Path.Combine(path, fileName);
                    string data = File.ReadAllText(filePath);
                    Models.TemplateModel item = JsonConvert.DeserializeObject<Models.TemplateModel>(data);

                    if (item != null)
                    {
                        // A fresh TemplateModel receives only the listed properties, so any other
                        // property of the stored template is left at its default; Sections keeps
                        // the same list object that was deserialized.
                        Models.TemplateModel tempModel = new Models.TemplateModel() { Description = item.Description, IsActive = item.IsActive, Sections = item.Sections, Name = item.Name, Type = item.Type, TemplateID = item.TemplateID, Category = item.Category, IsVisible = item.IsVisible, IconType = item.IconType };

                        fileTemplate.Add(tempModel);
                    }
                }
            }

            // Example: A visible and active, B visible and inactive, C hidden and active give
            // Templates {A, B} and ActiveTemplates {A}. A missing folder leaves both empty rather
            // than null.
            Templates = new ObservableCollection<Models.TemplateModel>(fileTemplate.Where(p => p.IsVisible));
            ActiveTemplates = new ObservableCollection<Models.TemplateModel>(fileTemplate.Where(p => p.IsActive && p.IsVisible));

            log.Info($"[MainWindow]: [Load Template]: Load Templates Completed");
        }

        /// <summary>
        /// Method to load projects.
        /// </summary>
        public void LoadProjects()
        {
            log.Info($"[MainWindow]: [Load Projects]: Load Projects Started");

            // Projects are read from the Projects subfolder of the file-save location.
            string path = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects");
            ObservableCollection<Models.Project> projects = new ObservableCollection<Models.Project>();
            if (Directory.Exists(path))
            {
                // Get all file names in the directory
                string[] fileNames = Directory.GetFiles(path);
                foreach (string fileName in fileNames)
                {
                    // Only the file name is passed; LoadProject combines it with the same Projects
                    // folder again.
                    string stringPath = Path.GetFileName(fileName);

                    projects.Add(LoadProject(stringPath));
                }

                // Both lists are replaced only when the folder exists; otherwise they keep their
                // earlier values, which are null on the first load, and LoadTrash checks Projects
                // for null.
                Projects = new ObservableCollection<Models.Project>(projects);
                ActiveProjects = new ObservableCollection<Models.Project>(projects.Where(p => p.IsTrashed == false));
            }

            log.Info($"[MainWindow]: [Load Projects]: Load Projects Completed");
        }

        /// <summary>
        /// Method to open a single project
        /// </summary>
        private Models.Project LoadProject(string ProjectName)
        {
            // Reads one project JSON file and brings its WizardTemplate in line with the matching
            // template. Template metadata is copied onto existing sections, subsections and
            // controls while user input is kept; parts that are missing are built from the
            // template, and parts the template no longer has are removed. Any addition or removal
            // sets TemplateUpdated; nothing here sets it back to false. Templates and
            // HelpDocumentList must already be loaded.
            log.Info($"[MainWindow]: [Load Project]: Load Single Project Started");
            string path = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects");
            // An absolute ProjectName is used unchanged, because Path.Combine discards the folder
            // when its second part is rooted; ImportProject relies on this.
            string stringPath = System.IO.Path.Combine(path, ProjectName);
            string data = File.ReadAllText(stringPath);
            Models.Project pro = JsonConvert.DeserializeObject<Models.Project>(data);

            //code update to remove the controls check if the template has changed.  Also, in this section I am going to make a check an remove any sections that are now missing from the templates
            if (pro != null)
            {
                //check if the project template still exists.
                Models.TemplateModel template = Templates.SingleOrDefault(p => p.TemplateID.ToString() == pro.WizardTemplate.ProjectTemplateID.ToString());

                if (template != null)    //template still exists check for differences
                {
                    //check if the section still exists if so update properties.  Unless we have introduced new properties.
                    pro.WizardTemplate.Type = template.Type;
                    pro.WizardTemplate.Name = template.Name;
                    pro.WizardTemplate.Category = template.Category;
                    pro.WizardTemplate.IsVisible = template.IsVisible;
                    pro.WizardTemplate.Description = template.Description;
                    pro.WizardTemplate.ProjectTemplateID = template.TemplateID;
                    pro.WizardTemplate.IconType = template.IconType;

                    // temp is a snapshot used only for lookups; sections created below go into
                    // pro.WizardTemplate.Sections and never into temp.
                    List<Models.ProjectSection> temp = pro.WizardTemplate.Sections.ToList();
                    foreach (Models.Section templateSection in template.Sections.OrderBy(p => p.SortOrder))
                    {
                        bool newFlag = false;

                        //do I already contain the section?
                        Models.ProjectSection? section = temp.SingleOrDefault(p => p.ProjectSectionID == templateSection.SectionID);

                        if (section != null)
                        {
                            section.SectionTitle = templateSection.SectionTitle;
                            section.StartHint = templateSection.StartHint;
                            section.EndHint = templateSection.EndHint;
                            section.SectionHelpPage = templateSection.SectionHelpPage;
                            section.ProjectSectionID = templateSection.SectionID;
                            // Section titles, hints, help page and sort order are overwritten from
                            // the template on every load, so template edits reach existing
                            // projects.
                            section.SortOrder = templateSection.SortOrder;

                            //loop through all the subsections to check if they are new or existing
                            foreach (Models.SubSection templateSubSection in templateSection.SubSections.OrderBy(p => p.SortOrder))
                            {
                                bool newSubFlag = false;

                                // Subsections are matched by ID inside the matched section only,
                                // never across sections.
                                Models.ProjectSubSection subSection = section.SubSections.SingleOrDefault(p => p.ProjectSubSectionID == templateSubSection.SubSectionID);

                                //check if it exists in our section list if not add it.
                                if (subSection != null)
                                {
                                    subSection.Title = templateSubSection.Title;
                                    subSection.ProjectSubSectionID = templateSubSection.SubSectionID;
                                    subSection.SortOrder = templateSubSection.SortOrder;
                                    subSection.ContextualHelpPage = templateSubSection.ContextualHelpPage;
                                    // The parent link is reassigned on each load, so the
                                    // subsection points to the section instance built by this
                                    // load.
                                    subSection.ParentSection = section;

                                    //loop through the project subsections
                                    foreach (Models.Control templateControl in templateSubSection.Controls.OrderBy(p => p.SortOrder))
                                    {
                                        //if the control doesnt exist add it to the project subsection, also need to check if we are introducing any additional properties on ther either.
                                        bool newControlFlag = false;

                                        //subsection found loop through the controls
                                        Models.ProjectControl projectControl = subSection.Controls.SingleOrDefault(p => p.ProjectControlID == templateControl.ControlID);

                                        // A matching control keeps its UserInput, rich text, date
                                        // and image values, since none of them is assigned in this
                                        // branch; only the template-defined settings are
                                        // overwritten, and Name is set to the template Title.
                                        if (projectControl != null)     //we found a matching control add any missing pro
                                        {
                                            projectControl.ProjectControlID = templateControl.ControlID;
                                            projectControl.SortOrder = templateControl.SortOrder;
                                            projectControl.ControlType = templateControl.ControlType;
                                            projectControl.Title = templateControl.Title;
                                            projectControl.Name = templateControl.Title;
                                            projectControl.ReplaceToken = templateControl.ReplaceToken;
                                            projectControl.ControlHint = templateControl.ControlHint;
                                            projectControl.DefaultFontType = templateControl.DefaultFontType;
                                            projectControl.DefaultFontSize = templateControl.DefaultFontSize;
                                            projectControl.DateFormat = templateControl.DateFormat;
                                            projectControl.IsRequired = templateControl.IsRequired;
                                            projectControl.ParentSubSection = subSection;
                                            projectControl.IsGlobal = templateControl.IsGlobal;

                                            //if its a combobox or checkbox, radiobutton
                                            if (templateControl.ControlType == Enumerators.ControlType.DropDown || templateControl.ControlType == Enumerators.ControlType.CheckBox || templateControl.ControlType == Enumerators.ControlType.RadioButton)
                                            {
                                                if (templateControl.Options != null)
                                                {
                                                    // The option list is rebuilt from the template on
                                                    // every load, so option texts follow the template,
                                                    // and the template's IsChecked is the starting state
                                                    // before the stored choices are reapplied below.
                                                    projectControl.Options = new List<Models.ProjectControlOption>();
                                                    foreach (Models.ControlOption option in templateControl.Options.ToList())
                                                    {
                                                        Models.ProjectControlOption projOption = new Models.ProjectControlOption() { Key = option.Key, Value = option.Value, IsChecked = option.IsChecked, ParentControl = projectControl };
                                                        projectControl.Options.Add(projOption);
                                                    }

                                                    //if user input isnt null need to get that back
                                                    if (projectControl.UserInputOption != null)
                                                    {
                                                        // The stored selection is swapped for the rebuilt
                                                        // option with the same Key; when the template no
                                                        // longer has that Key, UserInputOption becomes null.
                                                        projectControl.UserInputOption = projectControl.Options.SingleOrDefault(p => p.Key == projectControl.UserInputOption.Key);
                                                        // SubSectionRequiresSave is cleared after reapplying
                                                        // the stored choice; the checkbox and radio branches
                                                        // below do the same.
                                                        projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                    }

                                                    if (projectControl.ControlType == Enumerators.ControlType.CheckBox)
                                                    {
                                                        //get the options that are check and update them to be checked
                                                        string tempString = projectControl.UserInputCheckedOption;

                                                        foreach (Models.ProjectControlOption option in projectControl.Options)
                                                        {
                                                            // A checkbox option is ticked when its Value appears
                                                            // as a substring of the stored checked-option text.
                                                            // Example: stored "Red;Blue" with options Red, Green
                                                            // and Blue ticks Red and Blue, and Green keeps its
                                                            // template state.
                                                            if (tempString.Contains(option.Value))
                                                            {
                                                                option.IsChecked = true;
                                                            }
                                                        }

                                                        projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                    }

                                                    if (projectControl.ControlType == Enumerators.ControlType.RadioButton)
                                                    {
                                                        //get the options that are check and update them to be checked
                                                        if (projectControl.UserInputOption != null)
                                                        {
                                                            // For a radio button, options whose Value appears in
                                                            // the selected option's Value are ticked; for
                                                            // example a selected "Yes" ticks the option "Yes".
                                                            string tempString = projectControl.UserInputOption.Value;

                                                            foreach (Models.ProjectControlOption option in projectControl.Options)
                                                            {
                                                                if (tempString.Contains(option.Value))
                                                                {
                                                                    option.IsChecked = true;
                                                                }
                                                            }
                                                        }


                                                        projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                    }
                                                }
                                            }

                                            //check if the control is a read only, there is context help page then we need to update the html files from the help page window
                                            //I am going to use a helper, in this function, but if we move it out of main window this wont work.
                                            if (templateControl.ControlType == Enumerators.ControlType.RichTextReadOnly)
                                            {
                                                // Read-only rich text takes its HTML from the help
                                                // page named by the subsection's ContextualHelpPage.
                                                // Pages whose .htm file was missing at load time are
                                                // not in HelpDocumentList, so the control keeps the
                                                // Html it already had.
                                                if (templateSubSection.ContextualHelpPage != null)
                                                {
                                                    if (HelpDocumentList.Any(p => p.DocName == templateSubSection.ContextualHelpPage))
                                                    {
                                                        projectControl.Html = HelpDocumentList.SingleOrDefault(p => p.DocName == templateSubSection.ContextualHelpPage).Html;
                                                    }
                                                }
                                            }
                                        }
                                        else            //control isnt found so added it to the project and let the user know that they need to fill this out.
                                        {
                                            // A control the project lacks is built entirely from
                                            // the template, including the template's default user
                                            // input, date, rich text and image values.
                                            newControlFlag = true;

                                            projectControl = new Models.ProjectControl();
                                            projectControl.ProjectControlID = templateControl.ControlID;
                                            projectControl.SortOrder = templateControl.SortOrder;
                                            projectControl.ControlType = templateControl.ControlType;
                                            projectControl.Title = templateControl.Title;
                                            projectControl.Name = templateControl.Title;
                                            projectControl.ReplaceToken = templateControl.ReplaceToken;
                                            projectControl.ControlHint = templateControl.ControlHint;
                                            projectControl.DefaultFontType = templateControl.DefaultFontType;
                                            projectControl.DefaultFontSize = templateControl.DefaultFontSize;
                                            projectControl.DateFormat = templateControl.DateFormat;
                                            projectControl.IsRequired = templateControl.IsRequired;
                                            projectControl.ParentSubSection = subSection;
                                            projectControl.UserInput = templateControl.UserInput;
                                            projectControl.UserInputDate = templateControl.UserInputDate;
                                            projectControl.UserInputRichText = templateControl.UserInputRichText;
                                            projectControl.UserSelectedImage = templateControl.UserSelectedImage;
                                            projectControl.IsGlobal = templateControl.IsGlobal;

                                            //if its a combobox or checkbox, radiobutton
                                            if (templateControl.ControlType == Enumerators.ControlType.DropDown || templateControl.ControlType == Enumerators.ControlType.CheckBox || templateControl.ControlType == Enumerators.ControlType.RadioButton)
                                            {
                                                if (templateControl.Options != null)
                                                {
                                                    projectControl.Options = new List<Models.ProjectControlOption>();
                                                    foreach (Models.ControlOption option in templateControl.Options.ToList())
                                                    {
                                                        Models.ProjectControlOption projOption = new Models.ProjectControlOption() { Key = option.Key, Value = option.Value, IsChecked = option.IsChecked, ParentControl = projectControl };
                                                        projectControl.Options.Add(projOption);
                                                    }

                                                    //if user input isnt null need to get that back
                                                    if (projectControl.UserInputOption != null)
                                                    {
                                                        projectControl.UserInputOption = projectControl.Options.SingleOrDefault(p => p.Key == projectControl.UserInputOption.Key);
                                                        projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                    }

                                                    if (projectControl.ControlType == Enumerators.ControlType.CheckBox)
                                                    {
                                                        //get the options that are check and update them to be checked
                                                        string tempString = projectControl.UserInputCheckedOption;

                                                        foreach (Models.ProjectControlOption option in projectControl.Options)
                                                        {
                                                            if (tempString.Contains(option.Value))
                                                            {
                                                                option.IsChecked = true;
                                                            }
                                                        }

                                                        projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                    }

                                                    if (projectControl.ControlType == Enumerators.ControlType.RadioButton)
                                                    {
                                                        if (projectControl.UserInputOption != null)
                                                        {
                                                            //get the options that are check and update them to be checked
                                                            string tempString = projectControl.UserInputOption.Value;

                                                            foreach (Models.ProjectControlOption option in projectControl.Options)
                                                            {
                                                                if (tempString.Contains(option.Value))
                                                                {
                                                                    option.IsChecked = true;
                                                                }
                                                            }
                                                        }

                                                        projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                    }
                                                }
                                            }

                                            //check if the control is a read only, there is context help page then we need to update the html files from the help page window
                                            //I am going to use a helper, in this function, but if we move it out of main window this wont work.
                                            if (templateControl.ControlType == Enumerators.ControlType.RichTextReadOnly)
                                            {
                                                if (templateSubSection.ContextualHelpPage != null)
                                                {
                                                    if (HelpDocumentList.Any(p => p.DocName == templateSubSection.ContextualHelpPage))
                                                    {
                                                        projectControl.Html = HelpDocumentList.SingleOrDefault(p => p.DocName == templateSubSection.ContextualHelpPage).Html;
                                                    }
                                                }
                                            }
                                        }

                                        //new Control is flag so we add it to the section and flag for a save.
                                        if (newControlFlag)
                                        {
                                            // The new control is appended to the subsection's
                                            // list; its position comes from SortOrder, not from
                                            // its place in the list.
                                            subSection.Controls.Add(projectControl);

                                            if (!pro.TemplateUpdated)
                                            {
                                                pro.TemplateUpdated = true;
                                            }
                                        }
                                    }
                                }
                                else    //subsection wasnt present in the project, add it to the project and fill out the controls.
                                {
                                    // A subsection the project lacks is created with every control
                                    // of the template subsection, in SortOrder.
                                    newSubFlag = true;

                                    subSection = new Models.ProjectSubSection();
                                    subSection.ProjectSubSectionID = templateSubSection.SubSectionID;
                                    subSection.Title = templateSubSection.Title;
                                    subSection.ContextualHelpPage = templateSubSection.ContextualHelpPage;
                                    subSection.ParentSection = section;
                                    subSection.Controls = new List<Models.ProjectControl>();
                                    subSection.SortOrder = templateSubSection.SortOrder;

                                    //add all the template subsection controls to the subsection
                                    foreach (Models.Control templateControl in templateSubSection.Controls.OrderBy(p => p.SortOrder))
                                    {
                                        // Each control is copied from the template field by field,
                                        // and its options and help HTML are then filled as in the
                                        // branches above.
                                        Models.ProjectControl projectControl = new Models.ProjectControl();
                                        projectControl.Title = templateControl.Title;
                                        projectControl.Name = templateControl.Title;
                                        projectControl.ControlType = templateControl.ControlType;
                                        projectControl.IsRequired = templateControl.IsRequired;
                                        projectControl.ReplaceToken = templateControl.ReplaceToken;
                                        projectControl.ControlHint = templateControl.ControlHint;
                                        projectControl.DefaultFontSize = templateControl.DefaultFontSize;
                                        projectControl.DefaultFontType = templateControl.DefaultFontType;
                                        projectControl.ParentSubSection = subSection;
                                        projectControl.DateFormat = templateControl.DateFormat;
                                        projectControl.SortOrder = templateControl.SortOrder;
                                        projectControl.ProjectControlID = templateControl.ControlID;
                                        projectControl.UserInput = templateControl.UserInput;
                                        projectControl.UserInputRichText = templateControl.UserInputRichText;
                                        projectControl.IsGlobal = templateControl.IsGlobal;

                                        //if its a combobox or checkbox, radiobutton
                                        if (templateControl.ControlType == Enumerators.ControlType.DropDown || templateControl.ControlType == Enumerators.ControlType.CheckBox || templateControl.ControlType == Enumerators.ControlType.RadioButton)
                                        {
                                            if (templateControl.Options != null)
                                            {
                                                projectControl.Options = new List<Models.ProjectControlOption>();
                                                foreach (Models.ControlOption option in templateControl.Options.ToList())
                                                {
                                                    Models.ProjectControlOption projOption = new Models.ProjectControlOption() { Key = option.Key, Value = option.Value, IsChecked = option.IsChecked, ParentControl = projectControl };
                                                    projectControl.Options.Add(projOption);
                                                }

                                                //if user input isnt null need to get that back
                                                if (projectControl.UserInputOption != null)
                                                {
                                                    projectControl.UserInputOption = projectControl.Options.SingleOrDefault(p => p.Key == projectControl.UserInputOption.Key);
                                                    projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                }

                                                if (projectControl.ControlType == Enumerators.ControlType.CheckBox)
                                                {
                                                    //get the options that are check and update them to be checked
                                                    string tempString = projectControl.UserInputCheckedOption;

                                                    foreach (Models.ProjectControlOption option in projectControl.Options)
                                                    {
                                                        if (tempString.Contains(option.Value))
                                                        {
                                                            option.IsChecked = true;
                                                        }
                                                    }

                                                    projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                }

                                                if (projectControl.ControlType == Enumerators.ControlType.RadioButton)
                                                {
                                                    //get the options that are check and update them to be checked
                                                    if (projectControl.UserInputOption != null)
                                                    {
                                                        string tempString = projectControl.UserInputOption.Value;

                                                        foreach (Models.ProjectControlOption option in projectControl.Options)
                                                        {
                                                            if (tempString.Contains(option.Value))
                                                            {
                                                                option.IsChecked = true;
                                                            }
                                                        }
                                                    }

                                                    projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                                }
                                            }
                                        }

                                        //check if the control is a read only, there is context help page then we need to update the html files from the help page window
                                        //I am going to use a helper, in this function, but if we move it out of main window this wont work.
                                        if (templateControl.ControlType == Enumerators.ControlType.RichTextReadOnly)
                                        {
                                            if (templateSubSection.ContextualHelpPage != null)
                                            {
                                                if (HelpDocumentList.Any(p => p.DocName == templateSubSection.ContextualHelpPage))
                                                {
                                                    projectControl.Html = HelpDocumentList.SingleOrDefault(p => p.DocName == templateSubSection.ContextualHelpPage).Html;
                                                }
                                            }
                                        }

                                        subSection.Controls.Add(projectControl);

                                        if (!pro.TemplateUpdated)
                                        {
                                            pro.TemplateUpdated = true;
                                        }
                                    }
                                }

                                //if the subsection doesnt exist we have to add the items
                                if (newSubFlag)
                                {
                                    // The new subsection is appended at the end of the section's
                                    // list, carrying the template SortOrder.
                                    section.SubSections.Add(subSection);

                                    if (!pro.TemplateUpdated)
                                    {
                                        pro.TemplateUpdated = true;
                                    }
                                }
                            }
                        }
                        else                           //section doesnt exist need to create it all
                        {
                            // A section the project lacks is built in full from the template:
                            // every subsection and every control, in SortOrder.
                            newFlag = true;

                            section = new Models.ProjectSection();
                            section.ProjectSectionID = templateSection.SectionID;
                            section.SectionTitle = templateSection.SectionTitle;
                            section.StartHint = templateSection.StartHint;
                            section.EndHint = templateSection.EndHint;
                            section.SectionHelpPage = templateSection.SectionHelpPage;
                            section.SubSections = new List<Models.ProjectSubSection>();
                            section.SortOrder = templateSection.SortOrder;

                            //loop through all the subsections to check if they are new or existing
                            foreach (Models.SubSection templateSubSection in templateSection.SubSections.OrderBy(p => p.SortOrder))
                            {
                                Models.ProjectSubSection subSection = new Models.ProjectSubSection();
                                subSection.ProjectSubSectionID = templateSubSection.SubSectionID;
                                subSection.Title = templateSubSection.Title;
                                subSection.ContextualHelpPage = templateSubSection.ContextualHelpPage;
                                subSection.ParentSection = section;
                                subSection.SortOrder = templateSubSection.SortOrder;
                                subSection.Controls = new List<Models.ProjectControl>();

                                //add all the template subsection controls to the subsection
                                foreach (Models.Control templateControl in templateSubSection.Controls.OrderBy(p => p.SortOrder))
                                {
                                    Models.ProjectControl projectControl = new Models.ProjectControl();
                                    projectControl.Title = templateControl.Title;
                                    projectControl.Name = templateControl.Title;
                                    projectControl.ControlType = templateControl.ControlType;
                                    projectControl.IsRequired = templateControl.IsRequired;
                                    projectControl.ReplaceToken = templateControl.ReplaceToken;
                                    projectControl.ControlHint = templateControl.ControlHint;
                                    projectControl.DefaultFontSize = templateControl.DefaultFontSize;
                                    projectControl.DefaultFontType = templateControl.DefaultFontType;
                                    projectControl.ParentSubSection = subSection;
                                    projectControl.DateFormat = templateControl.DateFormat;
                                    projectControl.SortOrder = templateControl.SortOrder;
                                    projectControl.ProjectControlID = templateControl.ControlID;
                                    projectControl.UserInput = templateControl.UserInput;
                                    projectControl.UserInputRichText = templateControl.UserInputRichText;
                                    projectControl.IsGlobal = templateControl.IsGlobal;

                                    //if its a combobox or checkbox, radiobutton
                                    if (templateControl.ControlType == Enumerators.ControlType.DropDown || templateControl.ControlType == Enumerators.ControlType.CheckBox || templateControl.ControlType == Enumerators.ControlType.RadioButton)
                                    {
                                        if (templateControl.Options != null)
                                        {
                                            projectControl.Options = new List<Models.ProjectControlOption>();
                                            foreach (Models.ControlOption option in templateControl.Options.ToList())
                                            {
                                                Models.ProjectControlOption projOption = new Models.ProjectControlOption() { Key = option.Key, Value = option.Value, IsChecked = option.IsChecked, ParentControl = projectControl };
                                                projectControl.Options.Add(projOption);
                                            }

                                            //if user input isnt null need to get that back
                                            if (projectControl.UserInputOption != null)
                                            {
                                                projectControl.UserInputOption = projectControl.Options.SingleOrDefault(p => p.Key == projectControl.UserInputOption.Key);
                                                projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                            }

                                            if (projectControl.ControlType == Enumerators.ControlType.CheckBox)
                                            {
                                                //get the options that are check and update them to be checked
                                                string tempString = projectControl.UserInputCheckedOption;

                                                foreach (Models.ProjectControlOption option in projectControl.Options)
                                                {
                                                    if (tempString.Contains(option.Value))
                                                    {
                                                        option.IsChecked = true;
                                                    }
                                                }

                                                projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                            }

                                            if (projectControl.ControlType == Enumerators.ControlType.RadioButton)
                                            {
                                                //get the options that are check and update them to be checked
                                                if (projectControl.UserInputOption != null)
                                                {
                                                    string tempString = projectControl.UserInputOption.Value;

                                                    foreach (Models.ProjectControlOption option in projectControl.Options)
                                                    {
                                                        if (tempString.Contains(option.Value))
                                                        {
                                                            option.IsChecked = true;
                                                        }
                                                    }
                                                }

                                                projectControl.ParentSubSection.SubSectionRequiresSave = false;
                                            }
                                        }
                                    }

                                    //check if the control is a read only, there is context help page then we need to update the html files from the help page window
                                    //I am going to use a helper, in this function, but if we move it out of main window this wont work.
                                    if (templateControl.ControlType == Enumerators.ControlType.RichTextReadOnly)
                                    {
                                        if (templateSubSection.ContextualHelpPage != null)
                                        {
                                            if (HelpDocumentList.Any(p => p.DocName == templateSubSection.ContextualHelpPage))
                                            {
                                                projectControl.Html = HelpDocumentList.SingleOrDefault(p => p.DocName == templateSubSection.ContextualHelpPage).Html;
                                            }
                                        }
                                    }

                                    subSection.Controls.Add(projectControl);

                                    if (!pro.TemplateUpdated)
                                    {
                                        pro.TemplateUpdated = true;
                                    }
                                }
                                section.SubSections.Add(subSection);

                                if (!pro.TemplateUpdated)
                                {
                                    pro.TemplateUpdated = true;
                                }
                            }


                        }

                        if (newFlag)
                        {
                            // The new section is appended at the end of the project's sections,
                            // carrying the template SortOrder.
                            pro.WizardTemplate.Sections.Add(section);

                            if (!pro.TemplateUpdated)
                            {
                                pro.TemplateUpdated = true;
                            }
                        }
                    }

                    //loop through the sections to check if any have been removed from the template
                    foreach (Models.ProjectSection projectSection in pro.WizardTemplate.Sections.ToList())
                    {
                        //see if the project section exists in the template, if not remove it.
                        Models.Section templateSection = template.Sections.SingleOrDefault(p => p.SectionID == projectSection.ProjectSectionID);

                        // A second pass removes what the template no longer has, matched by ID:
                        // whole sections, then subsections, then controls, together with any user
                        // input in them. Each loop walks a ToList() copy, so Remove on the live
                        // list does not break the enumeration. Example: when the template drops
                        // one control from a subsection, that control is removed from the project
                        // and TemplateUpdated becomes true.
                        if (templateSection != null)
                        {
                            //if the section still exists check its subsections
                            foreach (Models.ProjectSubSection projectSubsection in projectSection.SubSections.ToList())
                            {
                                Models.SubSection templateSubsection = templateSection.SubSections.SingleOrDefault(p => p.SubSectionID == projectSubsection.ProjectSubSectionID);

                                if (templateSubsection != null)
                                {
                                    //if the subsection still exists, we loop though the controls to see if they still exist
                                    foreach (Models.ProjectControl projectControl in projectSubsection.Controls.ToList())
                                    {
                                        Models.Control templateControl = templateSubsection.Controls.SingleOrDefault(p => p.ControlID == projectControl.ProjectControlID);

                                        if (templateControl == null)
                                        {
                                            projectSubsection.Controls.Remove(projectControl);

                                            if (!pro.TemplateUpdated)
                                            {
                                                pro.TemplateUpdated = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    projectSection.SubSections.Remove(projectSubsection);

                                    if (!pro.TemplateUpdated)
                                    {
                                        pro.TemplateUpdated = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            pro.WizardTemplate.Sections.Remove(projectSection);

                            if (!pro.TemplateUpdated)
                            {
                                pro.TemplateUpdated = true;
                            }
                        }
                    }
                }

                //look for the existing documents
                string pdfPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "PublishedDocuments", pro.ProjectName + "-" + pro.WizardTemplate.Type + ".pdf");

                // A published PDF is looked up by project name and template Type. Example: project
                // "Alpha" with Type "Plan" gives PublishedDocuments\Alpha-Plan.pdf; this check
                // also runs when no template matched.
                if (File.Exists(pdfPath))
                {
                    pro.FixedDocument = string.Format(@"file:///{0}", pdfPath + "#toolbar=0");
                }
            }

            log.Info($"[MainWindow]: [Load Project]: Load Single Project Completed");
            // Returns null when the file deserializes to null, and the project otherwise, whether
            // or not it was synced with a template.
            return pro;
        }

        /// <summary>
        /// Method to load all trashed items
        /// </summary>
        public void LoadTrash()
        {
            log.Info($"[MainWindow]: [Load Trash]: Load Trash Start");
            // The trash list is rebuilt from scratch on each call, with help pages first and
            // projects after them.
            TrashGridItems = new ObservableCollection<Models.TrashedItem>();

            //get the helper docs that are trashed
            ObservableCollection<Models.HelpDocument> docs = new ObservableCollection<Models.HelpDocument>(HelpDocumentList.Where(p => p.IsTrashed));

            foreach (Models.HelpDocument doc in docs)
            {
                // Help-page rows have no ID; Dialog_Confirm and BookmarkHelpPage find them by
                // Name.
                Models.TrashedItem item = new Models.TrashedItem() { FileType = "HelpDocument", ModifiedDate = doc.ModifiedDate, Name = doc.DocName };

                TrashGridItems.Add(item);
            }

            //get the projects that are flagged as trashed
            if (Projects != null)
            {
                ObservableCollection<Models.Project> projects = new ObservableCollection<Models.Project>(Projects.Where(p => p.IsTrashed));

                foreach (Models.Project project in projects)
                {
                    // Project rows carry the project ID and use the template Type as FileType,
                    // which is how Dialog_Confirm tells them apart from help pages.
                    Models.TrashedItem item = new Models.TrashedItem() { ID = project.ID, FileType = project.WizardTemplate.Type, ModifiedDate = project.ModifiedDate, Name = project.ProjectName };

                    TrashGridItems.Add(item);
                }
            }

            log.Info($"[MainWindow]: [Load Trash]: Load Trash Completed");
        }

        /// <summary>
        /// Property to hold the selected project from the dialog window
        /// </summary>
        public Models.Project DialogProject
        {
            get { return _dialogProject; }
            set { SetProperty(ref _dialogProject, value, () => DialogProject); }
        }

        /// <summary>
        /// Property to hold the selected help project from the dialog window
        /// </summary>
        public Models.HelpDocument DialogHelpDocument
        {
            get { return _dialogHelpDocument; }
            set { SetProperty(ref _dialogHelpDocument, value, () => DialogHelpDocument); }
        }

        /// <summary>
        /// Property to hold the project acronyms
        /// </summary>
        public string Acronyms
        {
            get { return _acronyms; }
            set { SetProperty(ref _acronyms, value, () => Acronyms); }
        }

        /// <summary>
        /// Property to hold a trashed item to open in the dialog window
        /// </summary>
        public Models.TrashedItem DialogTrashedItem
        {
            get { return _dialogTrashedItem; }
            set { SetProperty(ref _dialogTrashedItem, value, () => DialogTrashedItem); }
        }

        /// <summary>
        /// Property which holds the dialog textbox input for new project name
        /// </summary>
        public string NewProjectName
        {
            get { return _newProjectName; }
            set { SetProperty(ref _newProjectName, value, () => NewProjectName); }
        }

        /// <summary>
        /// Method to open the dialog window
        /// </summary>
        /// <param name="windowType">The dialog windows type that you want to open</param>
        /// <param name="project">The project item that will be bound to the dialog window</param>
        public void OpenDialog(DialogWindowType windowType, Models.Project project, Models.HelpDocument helpDocument = null, Models.TrashedItem trashedItem = null)
        {
            log.Info($"[MainWindow]: [Open Dialog Window]: Open dialog window");

            // The busy flag stays raised while the dialog is open and is lowered by Close_Dialog
            // or by a confirm whose case completes.
            IsBusy = true;
            ShowDialogBox = true;
            OpenDialogWindowType = windowType;

            // All three targets are cleared first so a dialog never sees the target of an earlier
            // one; a null argument leaves its target null.
            DialogProject = null;
            DialogHelpDocument = null;
            DialogTrashedItem = null;

            if (project != null)
            {
                DialogProject = project;
            }

            if (helpDocument != null)
            {
                DialogHelpDocument = helpDocument;
            }

            if (trashedItem != null)
            {
                DialogTrashedItem = trashedItem;
            }

            // The acronym dialog reads DialogProject, so callers must pass a project when opening
            // ViewAcronyms.
            if (DialogWindowType.ViewAcronyms == windowType)
            {
                //this is a very rudimentary acronym checker that doesnt check letter counts, at the moment I found it works best considering the input we were getting.
                // A token of 2 to 15 letters, digits or hyphens counts if it has two capitals in a
                // row, or if it starts and ends with a capital. Example: "The NASA and ESA-UK
                // teams met the PhD" yields ESA-UK, NASA and PhD, while "The" and "Nasa" do not
                // match.
                Regex capsRegex = new Regex(@"\b(?=[A-Za-z0-9-]{2,15}\b)(?:[A-Za-z0-9-]*[A-Z]{2}[A-Za-z0-9-]*|[A-Z][A-Za-z0-9-]{0,13}[A-Z])\b");

                Acronyms = "";
                List<string> list = new List<string>();

                //go through the inputs.
                foreach (Models.ProjectSection sec in DialogProject.WizardTemplate.Sections)
                {
                    foreach (Models.ProjectSubSection subSec in sec.SubSections)
                    {
                        foreach (Models.ProjectControl ctrl in subSec.Controls)
                        {
                            // Only RichText and TextBox controls with non-null input are scanned;
                            // all other control types are ignored.
                            if (ctrl.ControlType == Enumerators.ControlType.RichText && ctrl.UserInputRichText != null)
                            {
                                MatchCollection capsMatches = capsRegex.Matches(ctrl.UserInputRichText);

                                foreach (Match match in capsMatches)
                                {
                                    list.Add(match.Value);
                                }
                            }

                            if (ctrl.ControlType == Enumerators.ControlType.TextBox && ctrl.UserInput != null)
                            {
                                MatchCollection capsMatches = capsRegex.Matches(ctrl.UserInput);

                                foreach (Match match in capsMatches)
                                {
                                    list.Add(match.Value);
                                }
                            }
                        }
                    }
                }

                // Duplicates are removed before sorting. Example: matches "NASA", "PhD" and "NASA"
                // give "NASA" and "PhD", joined with a newline, and an empty list gives an empty
                // string.
                List<string> strings = new List<string>(list.Distinct());

                Acronyms = string.Join("\n", strings.OrderBy(a => a));

            }
        }

        /// <summary>
        /// Method to close the dialog window
        /// </summary>
        private void Close_Dialog()
        {
            // The Dialog targets are left set; the next OpenDialog clears them.
            IsBusy = false;
            ShowDialogBox = false;
            NewProjectName = String.Empty;
            log.Info($"[MainWindow]: [Close Dialog Window]: Close dialog window");
        }

        /// <summary>
        /// Method for the button press on the Dialog Window
        /// </summary>
        private void Dialog_Confirm()
        {
            // closeWindow becomes true only in cases that finish their action; a failed name check
            // leaves the dialog open with a popup message, and ViewAcronyms leaves closing to
            // Close_Dialog.
            bool closeWindow = false;

            //load the help documents
            string path = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages\\HelpPages.json");

            switch (OpenDialogWindowType)
            {
                //clear the entire trash window
                case DialogWindowType.DeleteAllTrash:

                    //clear the help pages
                    if (System.IO.File.Exists(path))
                    {
                        // Trashed help pages are not removed from HelpPages.json; each has
                        // IsTrashed cleared and the file is rewritten, so the pages leave the
                        // trash but stay in the help index.
                        string data = File.ReadAllText(path);

                        Models.HelpDocumentList helpDocumentList = JsonConvert.DeserializeObject<Models.HelpDocumentList>(data);

                        foreach (Models.HelpDocument doc in helpDocumentList.HelpDocuments)
                        {
                            if (doc.IsTrashed)
                            {
                                Models.HelpDocument helpDoc = helpDocumentList.HelpDocuments.FirstOrDefault(p => p.DocName == doc.DocName);

                                if (helpDoc != null)
                                {
                                    helpDoc.IsTrashed = false;
                                }

                                // Any open help page view is returned to the list, since the page
                                // shown may be one just cleared.
                                if (SelectedHelpDocument != null)
                                {
                                    HelpDocumentSelected = false;
                                }

                                doc.IsTrashed = false;
                                ActiveHelpDocumentList.Remove(helpDoc);                                
                                TrashGridItems.Remove(DialogTrashedItem);
                            }
                        }

                        string strDoc = JsonConvert.SerializeObject(helpDocumentList, Formatting.Indented);

                        // write string to file
                        System.IO.File.WriteAllText(path, strDoc);
                    }
                    //clear the projects and templates
                    ObservableCollection<Models.TrashedItem> copyTrashItems = new ObservableCollection<Models.TrashedItem>(TrashGridItems);

                    // The loop walks a copy because rows are removed from TrashGridItems inside
                    // it.
                    foreach (Models.TrashedItem item in copyTrashItems)
                    {
                        if (item.FileType == "HelpDocument")
                        {
                            List<Models.HelpDocument> tempHelpDocs = new List<Models.HelpDocument>();

                            foreach (Models.HelpDocument doc in ActiveHelpDocumentList)
                            {
                                if (doc.DocName == item.Name)
                                {
                                    doc.IsTrashed = false;

                                    ActiveHelpDocumentList.Remove(doc);
                                }
                            }

                            TrashGridItems.Remove(item);

                            closeWindow = true;
                        }
                        else
                        {
                            // The project file path is rebuilt from the row's Name and ID with the
                            // same pattern used for FileName on import and rename: the name after
                            // RemoveWhiteSpace.RemoveWhiteSpaceWithRegex, an underscore, the ID
                            // and ".json".
                            string stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(item.Name) + "_" + item.ID.ToString() + ".json");

                            // File.Delete does not throw when the file is already gone; the
                            // project is then removed from Projects by name, and two projects with
                            // that name make SingleOrDefault throw.
                            System.IO.File.Delete(stringPath);
                            Models.Project proj = Projects.SingleOrDefault(p => p.ProjectName == item.Name);
                            if (proj != null)
                            {
                                Projects.Remove(proj);
                            }

                            TrashGridItems.Remove(item);
                            closeWindow = true;
                        }
                    }
                    log.Info($"[MainWindow]: [Dialog Window Confirmed]: Empty trash");
                    break;

                //permanently delete an item from the trash folder
                case DialogWindowType.DeleteSingleTrash:
                    // This case needs DialogTrashedItem, so the dialog must be opened with a trash
                    // row.
                    if (DialogTrashedItem.FileType == "HelpDocument")
                    {
                        //clear the help pages
                        if (System.IO.File.Exists(path))
                        {
                            string data = File.ReadAllText(path);

                            Models.HelpDocumentList helpDocumentList = JsonConvert.DeserializeObject<Models.HelpDocumentList>(data);

                            if (helpDocumentList != null)
                            {                                
                                Models.HelpDocument doc = helpDocumentList.HelpDocuments.SingleOrDefault(p => p.DocName == DialogTrashedItem.Name);

                                if (doc != null)
                                {
                                    // Permanent deletion of a help page clears both IsTrashed and
                                    // IsBookmarked in the file, so the page leaves the trash and
                                    // the bookmarks but stays in HelpPages.json.
                                    doc.IsTrashed = false;
                                    doc.IsBookmarked = false;
                                }

                                if (SelectedHelpDocument != null)
                                {
                                    HelpDocumentSelected = false;
                                }

                                ActiveHelpDocumentList.Remove(doc);                                
                                TrashGridItems.Remove(DialogTrashedItem);
                            }

                            string strDoc = JsonConvert.SerializeObject(helpDocumentList, Formatting.Indented);

                            // write string to file
                            System.IO.File.WriteAllText(path, strDoc);
                        }
                        // The dialog closes even when HelpPages.json is missing and nothing was
                        // written.
                        closeWindow = true;
                        log.Info($"[MainWindow]: [Dialog Window Confirmed]: Delete help page from trash");
                    }
                    else
                    {
                        //remove the item
                        string stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(DialogTrashedItem.Name) + "_" + DialogTrashedItem.ID.ToString() + ".json");

                        // The project file is deleted first, then the project is removed from
                        // Projects and its row from the trash grid.
                        System.IO.File.Delete(stringPath);
                        Models.Project proj = Projects.SingleOrDefault(p => p.ProjectName == DialogTrashedItem.Name);
                        if (proj != null)
                        {
                            Projects.Remove(proj);
                        }

                        TrashGridItems.Remove(DialogTrashedItem);
                        closeWindow = true;
                        log.Info($"[MainWindow]: [Dialog Window Confirmed]: Delete project from trash");
                    }
                    break;

                //restore an item from the trash folder
                case DialogWindowType.RestoreSingleFromTrash:
                    if (DialogTrashedItem.FileType == "HelpDocument")
                    {
                        //clear the help pages
                        if (System.IO.File.Exists(path))
                        {
                            string data = File.ReadAllText(path);

                            Models.HelpDocumentList helpDocumentList = JsonConvert.DeserializeObject<Models.HelpDocumentList>(data);

                            if (helpDocumentList != null)
                            {
                                Models.HelpDocument doc = helpDocumentList.HelpDocuments.SingleOrDefault(p => p.DocName == DialogTrashedItem.Name);

                                if (doc != null)
                                {
                                    doc.IsTrashed = false;
                                    // A restored help page is bookmarked in the file and in the
                                    // loaded list, and the loaded instance is added to
                                    // ActiveHelpDocumentList, so it reappears among the bookmarks.
                                    doc.IsBookmarked = true;
                                }

                                if (SelectedHelpDocument != null)
                                {
                                    HelpDocumentSelected = false;
                                }

                                Models.HelpDocument loadedDoc = HelpDocumentList.FirstOrDefault(p => p.DocName == DialogTrashedItem.Name);
                                if (loadedDoc != null)
                                {
                                    loadedDoc.IsTrashed = false;
                                    loadedDoc.IsBookmarked = true;
                                    ActiveHelpDocumentList.Add(loadedDoc);
                                }
                                TrashGridItems.Remove(DialogTrashedItem);
                            }

                            string strDoc = JsonConvert.SerializeObject(helpDocumentList, Formatting.Indented);

                            // write string to file
                            System.IO.File.WriteAllText(path, strDoc);
                        }

                        closeWindow = true;
                        log.Info($"[MainWindow]: [Dialog Window Confirmed]: Restore help page from trash");
                    }
                    else
                    {
                        // Restoring finds the project in Projects by ID, which works because
                        // sending to trash leaves the project in Projects.
                        Models.Project p = Projects.SingleOrDefault(p => p.ID == DialogTrashedItem.ID);
                        p.IsTrashed = false;
                        p.ModifiedDate = DateTime.Now;

                        // The project file is rewritten with IsTrashed false only when it exists
                        // at its FileName; the lists are updated either way.
                        string stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", p.FileName);

                        // Check if the file exists
                        if (File.Exists(stringPath))
                        {
                            // Serialize the Project object back to JSON
                            string updatedJson = JsonConvert.SerializeObject(p, Newtonsoft.Json.Formatting.Indented);

                            // Write the updated JSON back to the file
                            File.WriteAllText(stringPath, updatedJson);
                        }

                        //add the project back to the library
                        ActiveProjects.Add(p);

                        // FilteredProjects is checked for null before the project is added back to
                        // the create tab's list.
                        if(CreateVm.FilteredProjects != null)
                        {
                            CreateVm.FilteredProjects.Add(p);
                        }

                        TrashGridItems.Remove(DialogTrashedItem);
                        closeWindow = true;
                        log.Info($"[MainWindow]: [Dialog Window Confirmed]: Restore project from trash");
                    }
                    break;

                //send an item from the library into the trash folder
                case DialogWindowType.SendSingleToTrash:
                    //we are checking the help page name for its type if we want to trash the help page or the project

                    if (DialogHelpDocument != null)
                    {
                        // The page is found among the bookmarked pages by DocName, and that
                        // in-memory instance is flagged trashed and unbookmarked.
                        Models.HelpDocument trashHelpDocument = ActiveHelpDocumentList.FirstOrDefault(p => p.DocName == DialogHelpDocument.DocName);                        

                        trashHelpDocument.IsTrashed = true;
                        trashHelpDocument.IsBookmarked = false;
                        trashHelpDocument.ModifiedDate = DateTime.Now;

                        if (System.IO.File.Exists(path))
                        {
                            string data = File.ReadAllText(path);

                            Models.HelpDocumentList helpDocumentList = JsonConvert.DeserializeObject<Models.HelpDocumentList>(data);

                            if (helpDocumentList != null)
                            {
                                Models.HelpDocument doc = helpDocumentList.HelpDocuments.SingleOrDefault(p => p.DocName == trashHelpDocument.DocName);

                                if (doc != null)
                                {
                                    doc.IsTrashed = trashHelpDocument.IsTrashed;
                                    doc.IsBookmarked = trashHelpDocument.IsBookmarked;
                                }

                                if (SelectedHelpDocument != null)
                                {
                                    HelpDocumentSelected = false;
                                }
                            }

                            string strDoc = JsonConvert.SerializeObject(helpDocumentList, Formatting.Indented);

                            // write string to file
                            System.IO.File.WriteAllText(path, strDoc);

                            // The page leaves the bookmark list only when HelpPages.json exists,
                            // but the trash row below is added either way.
                            ActiveHelpDocumentList.Remove(trashHelpDocument);
                        }

                        Models.TrashedItem trash = new Models.TrashedItem() { FileType = "HelpDocument", ModifiedDate = trashHelpDocument.ModifiedDate, Name = trashHelpDocument.DocName };
                        TrashGridItems.Add(trash);

                        closeWindow = true;
                        log.Info($"[MainWindow]: [Dialog Window Confirmed]: Send help page to trash");
                    }

                    if (DialogProject != null)
                    {
                        // The project is found in ActiveProjects by ID and stays in Projects with
                        // IsTrashed set, so later restore or delete can find it.
                        Models.Project project = ActiveProjects.FirstOrDefault(p => p.ID == DialogProject.ID);

                        project.IsTrashed = true;
                        project.ModifiedDate = DateTime.Now;

                        // The project file is rewritten in place at its FileName when it exists;
                        // it is not moved or renamed.
                        string stringPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", project.FileName);

                        // Check if the file exists
                        if (System.IO.File.Exists(stringPath))
                        {
                            // Serialize the Project object back to JSON
                            string updatedJson = JsonConvert.SerializeObject(project, Newtonsoft.Json.Formatting.Indented);

                            // Write the updated JSON back to the file
                            System.IO.File.WriteAllText(stringPath, updatedJson);
                        }

                        Models.TrashedItem item = new Models.TrashedItem() { ID = project.ID, FileType = project.WizardTemplate.Type, ModifiedDate = project.ModifiedDate, Name = project.ProjectName };

                        //remove this from the file view
                        ActiveProjects.Remove(project);

                        CreateVm.FilteredProjects.Remove(project);

                        // Edit mode is left when a project is trashed, so the create tab no longer
                        // treats it as being edited.
                        if (CreateVm.EditingProject)
                        {
                            CreateVm.EditingProject = false;
                        }

                        TrashGridItems.Add(item);

                        closeWindow = true;
                        log.Info($"[MainWindow]: [Dialog Window Confirmed]: Send project to trash");
                    }

                    break;

                //create a new project
                case DialogWindowType.CreateNewProject:
                    // Checks run in order: empty name, invalid Windows file name, then a
                    // case-insensitive clash with any project in Projects, trashed ones included.
                    // Example: "alpha" is rejected while "Alpha" exists. DialogProject must have
                    // been passed to OpenDialog.
                    if (!String.IsNullOrEmpty(NewProjectName))
                    {
                        if (FileControl.IsValidWindowsFileName(NewProjectName))
                        {
                            if (Projects.Any(p => p.ProjectName.ToUpper() == NewProjectName.ToUpper()))
                            {
                                PopupErrorMessage = "A project with this name already exists.";
                                log.Error($"[MainWindow]: {PopupErrorMessage}");
                            }
                            else
                            {
                                DialogProject.ProjectName = NewProjectName;

                                CreateVm.SaveNewProject(DialogProject);

                                closeWindow = true;
                                log.Info($"[MainWindow]: [Dialog Window Confirmed]: Create New Project");
                            }
                        }
                        else
                        {
                            PopupErrorMessage = "Project name contains invalid character(s)";
                            log.Error($"[MainWindow]: {PopupErrorMessage}");
                        }
                    }
                    else
                    {
                        PopupErrorMessage = "Please enter a project name.";
                        log.Error($"[MainWindow]: {PopupErrorMessage}");
                    }
                    break;

                //import project to the library
                case DialogWindowType.ImportProject:
                    // The import runs its own file picker; the dialog closes whether or not a file
                    // was picked or imported.
                    ImportProject();
                    closeWindow = true;
                    log.Info($"[MainWindow]: [Dialog Window Confirmed]: Import Project");
                    break;

                case DialogWindowType.DuplicateProject:
                    // Duplicating checks for an empty or invalid name but, unlike
                    // CreateNewProject, does not compare against existing project names;
                    // DialogProject is renamed in place and passed to CreateVm.SaveNewProject.
                    if (!String.IsNullOrEmpty(NewProjectName))
                    {
                        if (FileControl.IsValidWindowsFileName(NewProjectName))
                        {
                            //just rename and save it to our new name since we are duplicating it.
                            DialogProject.ProjectName = NewProjectName;

                            CreateVm.SaveNewProject(DialogProject);

                            closeWindow = true;
                            log.Info($"[MainWindow]: [Dialog Window Confirmed]: Duplicate Project");
                        }
                        else
                        {
                            PopupErrorMessage = "Project name contains invalid character(s)";
                            log.Error($"[MainWindow]: {PopupErrorMessage}");
                        }
                    }
                    else
                    {
                        PopupErrorMessage = "Please enter a project name.";
                        log.Error($"[MainWindow]: {PopupErrorMessage}");
                    }
                    break;
                case DialogWindowType.RenameProject:
                    if (!String.IsNullOrEmpty(NewProjectName))
                    {
                        if (FileControl.IsValidWindowsFileName(NewProjectName))
                        {
                            // Both paths are computed before DialogProject is changed, because the
                            // source path needs the old FileName; the new file name keeps the
                            // project ID, so only the name part changes.
                            string originalName = DialogProject.ProjectName;
                            string newProjectFileName = RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(NewProjectName) + "_" + DialogProject.ID.ToString() + ".json";
                            string filePath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", DialogProject.FileName);       //old name
                            string newFilePath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "Projects", newProjectFileName);

                            //rename the selected project, no need for a new id
                            DialogProject.ProjectName = NewProjectName;
                            DialogProject.FileName = newProjectFileName;

                            //also update the create tab selected project
                            CreateVm.SelectedSavedProject.ProjectName = NewProjectName;

                            //move the file name in windows to support the rename.
                            File.Move(filePath, newFilePath);

                            FileControl.SaveProject(DialogProject);

                            // The classification check runs on the renamed project, but it raises
                            // its popup only while a project is being edited.
                            CheckOverallClassification(DialogProject);

                            closeWindow = true;
                            log.Info($"[MainWindow]: [Dialog Window Confirmed]: Rename Project");
                        }
                        else
                        {
                            PopupErrorMessage = "Project name contains invalid character(s)";
                            log.Error($"[MainWindow]: {PopupErrorMessage}");
                        }
                    }
                    else
                    {
                        PopupErrorMessage = "Please enter a project name.";
                        log.Error($"[MainWindow]: {PopupErrorMessage}");
                    }
                    break;

                case DialogWindowType.ViewAcronyms:
                    break;

                default:
                    break;
            }

            // The same reset as Close_Dialog is done only when the case above completed its
            // action.
            if (closeWindow)
            {
                IsBusy = false;
                ShowDialogBox = false;
                NewProjectName = String.Empty;
            }
            log.Info($"[MainWindow]: [Dialog Window Confirmed]: Confirmed action on opened dialog window");
        }

        /// <summary>
        /// Method for checking to see if the current overall classification of the project is out of scope
        /// </summary>
        /// <param name="project"></param>
        public void CheckOverallClassification(Models.Project project)
        {
            //check if we have any global items.  If none there is no point in going any further.
            bool anyGlobalControls = project.WizardTemplate.Sections.Any(p => p.SubSections.Any(c => c.Controls.Any(a => a.IsGlobal)));

            // Validation runs only when some control in the project is marked IsGlobal; without
            // one, the method returns with no effect.
            if (anyGlobalControls)
            {
                bool flag = FileControl.ClassificationValidation(project);

                // The warning appears only while CreateVm.EditingProject is true; JumpToCreate
                // calls this before clearing that flag, so the warning can show there.
                if (flag && CreateVm.EditingProject)
                {
                    PopupErrorMessage = "A classification selected is higher than the documents overall classification";
                    log.Error($"[MainWindow]: {PopupErrorMessage}");
                }
            }
        }
        #endregion

        #region Wiki HelpDocs
        /// <summary>
        /// This method retrieves the links of images from a given HTML source string.
        /// </summary>
        /// <param name="htmlSource">The HTML source string from which to fetch image links.</param>
        /// <returns>The HTML source with the local images embedded as base64 data.</returns>
        public string FetchLinksFromSource(string htmlSource)
        {
            // Each img tag's source is read from disk and written back into the HTML as a base64
            // data URI, so help pages show images without reading local files later.
            log.Info($"[MainWindow]: [Fetch Links From Source]: Get images that are inside of the html that we are loading.");
            // Regex pattern to extract image links from HTML
            string pattern = @"<img[^>]*?src\s*=\s*[""']?([^'"" >]+?)[ '""][^>]*?>";

            // Holders
            string fixedLink = "";

            // Use regex to find all matches in the HTML
            MatchCollection matches = Regex.Matches(htmlSource, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Check each match, if local file, store now as base64 for faster loading when off-line
            foreach (Match match in matches)
            {
                // Gets the link that is found
                string link = match.Groups[1].Value;

                // Fixes the link before we can check the extension, since first 3 letters previously consisted of "../" which has nothing to do with ext
                link = Path.GetFullPath(Path.Join(Properties.Settings.Default.FileSaveLocation, link));

                // Last 3 letters should be extension
                string extType = link.Substring(link.Length - 3);

                // "Fixes" value for use of IO.File calls, without this an exception is still thrown despite having a fix in place
                string tempPath = link ?? "";

                // "Fixes" value and puts in necessary flag for platforms of larger paths
                string path = @"\\?\" + tempPath;

                // Try catch ensures no errors thrown
                try
                {
                    // Pulls in the file being held!
                    byte[] imageBytes = System.IO.File.ReadAllBytes(path); // <-- This is where the file is held
                    // Example: a file holding the three bytes 1, 2 and 3 becomes "AQID".
                    string base64String = System.Convert.ToBase64String(imageBytes);

                    // Save said file into fixedLink to be used below
                    fixedLink = "data:image/" + extType + ";base64, " + base64String;

                    // The captured src text is used as the regex pattern, so every place that text
                    // appears in the HTML is replaced by the data URI, ignoring case.
                    htmlSource = Regex.Replace(htmlSource, match.Groups[1].Value, fixedLink, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }

                // Failsafe catches to ensure no mishaps
                catch (PathTooLongException exception)
                {
                    // A file that cannot be read is reported on the console and its src is left as
                    // it was; the other images are still processed.
                    Console.WriteLine("Error: " + exception.Message);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("An error occurred: " + exception.Message);
                }
            }

            // Return the found values we saved
            return htmlSource;
        }

        private void SearchHelpPage(object docName)
        {
            // The parameter is converted with ToString; an empty string shows a popup instead of
            // opening a page.
            string doc = docName.ToString();

            if (doc != "")
            {
                // The first page whose DocName matches is selected; when none matches,
                // SelectedHelpDocument becomes null and its setter does nothing further.
                SelectedHelpDocument = HelpDocumentList.FirstOrDefault(p => p.DocName == docName.ToString());
                
                return;
            }

            PopupErrorMessage = "There is no help documentation for this.";
            log.Error($"[MainWindow]: {PopupErrorMessage}");
        }

        private void LoadSelectedHelpPage(string helpDocName)
        {
            // A null or empty name changes nothing; otherwise the help pane opens if it was
            // closed, the create-tab preview is hidden, and the page view is shown.
            if (!String.IsNullOrEmpty(helpDocName))
            {
                if (ShowHelp == false)
                {
                    ShowHelp = true;
                    CreateVm.ShowPreview = false;
                }

                HelpDocumentSelected = true;
            }
        }

        /// <summary>
        /// Toggle the help documents bookmarked status.
        /// </summary>
        private void BookmarkHelpPage()
        {
            log.Info($"[MainWindow]: [Bookmark Help Page]: Help Page has been bookmarked");
            // The bookmark state is written to HelpPages.json in the file-save location and then
            // mirrored in ActiveHelpDocumentList.
            string path = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages\\HelpPages.json");
            if (System.IO.File.Exists(path))
            {
                string data = File.ReadAllText(path);

                Models.HelpDocumentList helpDocumentList = JsonConvert.DeserializeObject<Models.HelpDocumentList>(data);

                if (helpDocumentList != null)
                {
                    if(SelectedGroupedDocument != null)
                    {
                        Models.HelpDocument doc = helpDocumentList.HelpDocuments.SingleOrDefault(p => p.DocName == SelectedGroupedDocument.DocName);

                        if (doc != null)
                        {
                            // This persists the IsBookmarked value that the Bookmark toggle
                            // button has already flipped on SelectedGroupedDocument.
                            doc.IsBookmarked = SelectedGroupedDocument.IsBookmarked;

                            // Bookmarking a page that is in the trash takes it out of the trash:
                            // IsTrashed is cleared in the file and its trash row is removed.
                            if (SelectedGroupedDocument.IsBookmarked == true) //if document was put onto the bookmark side bar from the trash.
                            {
                                Models.TrashedItem? item = TrashGridItems.SingleOrDefault(p => p.FileType == "HelpDocument" && p.Name == SelectedGroupedDocument.DocName);

                                if (item != null)
                                {
                                    doc.IsTrashed = false;
                                    TrashGridItems.Remove(item);
                                }
                            }
                        }
                    }                    
                }

                // The file is rewritten after every call, even when no entry changed.
                string strDoc = JsonConvert.SerializeObject(helpDocumentList, Formatting.Indented);

                // write string to file
                System.IO.File.WriteAllText(path, strDoc);
                // The bookmark list follows the new state: a bookmarked page is added and an
                // unbookmarked one removed.
                if (SelectedGroupedDocument.IsBookmarked == true)
                {
                    ActiveHelpDocumentList.Add(SelectedGroupedDocument);
                }
                else
                {
                    ActiveHelpDocumentList.Remove(SelectedGroupedDocument);
                }
            }
        }

        /// <summary>
        /// Method to trigger the back off to the display help pages you are in.
        /// </summary>
        private void GoBack()
        {
            // Only the page view is left; the help pane stays open on its list.
            HelpDocumentSelected = false;
        }

        /// <summary>
        /// Command to close the help page popup.
        /// </summary>
        private void ShowHelpCommand()
        {
            // Closing the pane also leaves any open page; opening it hides the create-tab preview
            // so the two do not show at once.
            if (ShowHelp)
            {
                ShowHelp = false;
                HelpDocumentSelected = false;
            }
            else
            {
                ShowHelp = true;
                CreateVm.ShowPreview = false;
            }

            // Any popped-out help window is closed in either direction of the toggle.
            if(HelpPoppedOut)
            {
                HelpPoppedOut = false;
                HelpWindow.Close();
            }
        }

        private void ToggleHelpWindow()
        {
            log.Info($"[MainWindow]: [Help Window Toggle]: Toggle the help window");

            // The same command both opens and closes the separate help window, driven by
            // HelpPoppedOut.
            if (HelpPoppedOut)
            {
                //if the popout window is opened then close it
                HelpPoppedOut = false;
                HelpWindow.Close();
            }
            else
            {
                //if the window is closed show it
                if (HelpPoppedOut == false)
                {
                    // A new HelpWindow is created each time it is opened, so no window state is
                    // kept between openings.
                    HelpWindow = new HelpWindow();

                    HelpWindow.Width = 400;
                    HelpWindow.Height = 600;

                    // The window is placed at the main window's bottom-right corner. Example: a
                    // main window at left 100 and top 50 sized 1200 by 800 puts the help window at
                    // left 1300 and top 850.
                    HelpWindow.Left = Application.Current.MainWindow.Left + Application.Current.MainWindow.ActualWidth;                    
                    HelpWindow.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.ActualHeight;

                    // Using this view model as DataContext makes the popped-out window share the
                    // same help lists and selection as the main window.
                    HelpWindow.DataContext = this;
                    HelpWindow.Show();
                    HelpPoppedOut = true;
                }
            }
        }

        /// <summary>
        /// Method to filter the help documents by the search text
        /// </summary>
        private void FilterHelpDocumentModels()
        {
            log.Info($"[MainWindow]: [Filter Help Documents]: Searching and help document list");

            // An empty search gives an empty result list rather than all pages.
            if (String.IsNullOrEmpty(SearchText))
            {
                FilteredHelpDocuments = new ObservableCollection<Models.HelpDocument>();
                return;
            }

            // Matches are case-insensitive on DocName or DocDescription, kept in HelpDocumentList
            // order and capped at 25. Example: "rep" matches a page named "Reports" or one whose
            // description mentions "report".
            FilteredHelpDocuments = new ObservableCollection<Models.HelpDocument>(HelpDocumentList.Where(p => p.DocName.Contains(SearchText, StringComparison.OrdinalIgnoreCase) || p.DocDescription.Contains(SearchText, StringComparison.OrdinalIgnoreCase)).Take(25));
        }

        public ICommand SearchHelpTip
        {
            get
            {
                if (_searchHelpTip == null)
                {
                    _searchHelpTip = new RelayCommand(param => SearchHelpPage(param), param => true);
                }

                return _searchHelpTip;
            }
        }

        /// <summary>
        /// Property to hold the text from the control
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // The filter reruns on every assignment, so each keystroke bound to this property
                // rebuilds FilteredHelpDocuments.
                SetProperty(ref _searchText, value, () => SearchText);
                FilterHelpDocumentModels();
            }
        }

        /// <summary>
        /// Property to hold a listing of help documents for the help document
        /// </summary>
        public ObservableCollection<Models.HelpDocument> HelpDocumentList
        {
            get { return _helpDocumentModelsModel; }
            set
            {
                SetProperty(ref _helpDocumentModelsModel, value, () => HelpDocumentList);
                // Assigning a new collection rebuilds the bookmark list from it, but adding items
                // to the existing collection does not; LoadHelpDocuments rebuilds the list itself
                // after adding pages. The assigned value must not be null, since Where is called
                // on it.
                ActiveHelpDocumentList = new ObservableCollection<Models.HelpDocument>(HelpDocumentList.Where(t => t.IsBookmarked && !t.IsTrashed));
            }
        }

        /// <summary>
        /// Property to hold the control values in a separate list for selecting.
        /// </summary>
        public ObservableCollection<Models.HelpDocument> FilteredHelpDocuments
        {
            get { return _filteredHelpDocuments; }
            set { SetProperty(ref _filteredHelpDocuments, value, () => FilteredHelpDocuments); }
        }

        public ObservableCollection<Models.HelpDocument> RelatedHelpPages
        {
            get { return _relatedHelpPages; }
            set { SetProperty(ref _relatedHelpPages, value, () => RelatedHelpPages); }
        }

        public ObservableCollection<Models.HelpDocument> ActiveHelpDocumentList
        {
            get { return _activeHelpDocumentList; }
            set { SetProperty(ref _activeHelpDocumentList, value, () => ActiveHelpDocumentList); }
        }

        public Models.HelpDocument SelectedHelpDocument
        {
            get { return _selectedHelpDocument; }
            set
            {
                SetProperty(ref _selectedHelpDocument, value, () => SelectedHelpDocument);

                // Selecting a page opens it and selects the first page of its group. Example: with
                // a group of pages sorted by DocType, the lowest DocType page becomes
                // SelectedGroupedDocument.
                if (SelectedHelpDocument != null)
                {
                    LoadSelectedHelpPage(SelectedHelpDocument.DocName);
                    // A page with an empty GroupType has an empty group list, so
                    // SelectedGroupedDocument becomes null.
                    SelectedGroupedDocument = SelectedHelpDocument.GroupedHelpPages.FirstOrDefault();
                }
            }

        }

        public Models.HelpDocument SelectedGroupedDocument
        {
            get { return _selectedGroupedDocument; }
            set { SetProperty(ref _selectedGroupedDocument, value, () => SelectedGroupedDocument); }
        }

        public System.Windows.Documents.FixedDocumentSequence DocJCID
        {
            get { return _docJCID; }
            set { SetProperty(ref _docJCID, value, () => DocJCID); }
        }


        /// <summary>
        /// True while the separate help window is open; ToggleHelpWindow and ShowHelpCommand set it
        /// false when they close that window.
        /// </summary>
        public Boolean HelpPoppedOut
        {
            get { return _helpPoppedOut; }
            set { SetProperty(ref _helpPoppedOut, value, () => HelpPoppedOut); }
        }

        public Boolean ShowHelp
        {
            get { return _showHelp; }
            set { SetProperty(ref _showHelp, value, () => ShowHelp); }
        }

        public Boolean HelpDocumentSelected
        {
            get { return _helpDocumentSelected; }
            set { SetProperty(ref _helpDocumentSelected, value, () => HelpDocumentSelected); }
        }

        public ICommand BookmarkHelp
        {
            get
            {
                if (_bookmarkHelp == null)
                {
                    _bookmarkHelp = new RelayCommand(param => BookmarkHelpPage(), param => true);
                }

                return _bookmarkHelp;
            }
        }

        public ICommand BackButton
        {
            get
            {
                if (_backButton == null)
                {
                    _backButton = new RelayCommand(param => GoBack(), param => true);
                }

                return _backButton;
            }
        }


        public ICommand ShowHelpToggle
        {
            get
            {
                if (_showHelpToggle == null)
                {
                    _showHelpToggle = new RelayCommand(param => ShowHelpCommand(), param => true);
                }

                return _showHelpToggle;
            }
        }

        public ICommand PopOutWindow
        {
            get
            {
                if (_popOutWindow == null)
                {
                    _popOutWindow = new RelayCommand(param => ToggleHelpWindow(), param => true);
                }

                return _popOutWindow;
            }
        }

        public ICommand ToggleJCIDWindow
        {
            get
            {
                if (_toggleJCIDWindow == null)
                {
                    _toggleJCIDWindow = new RelayCommand(param => ToggleForJCIDWindow(), param => true);
                }

                return _toggleJCIDWindow;
            }
        }
        private void ToggleForJCIDWindow()
        {
            log.Info($"[MainWindow]: [Close Dialog Window]: Close dialog window");
            // The file picker starts in the AdditionalResources folder of the file-save location,
            // but any file can be picked.
            string startPath = Path.Combine(Properties.Settings.Default.FileSaveLocation, "AdditionalResources");
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                InitialDirectory = startPath,
                Title = "Open Manual"
            };

            if (dlg.ShowDialog() == true)
            {                
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // With UseShellExecute the chosen file is opened by the program Windows associates
                // with its type, so the file need not be an executable.
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = startPath;
                startInfo.FileName = dlg.FileName;
                Process p = Process.Start(startInfo);
            }
        }


        #endregion

        /// <summary>
        /// Method to load all the data for the current document session
        /// </summary>
        public void LoadHelpDocuments()
        {
            log.Info($"[MainWindow]: [Load Help Documents]: Start loading help documents");

            // All help data is read from the file-save location, not from the bundled folders.
            string path = Properties.Settings.Default.FileSaveLocation;

            // Overwrite the existing EN-US HelpPages database file if not already existing
            string pagesPath = System.IO.Path.Combine(path, "HelpPages\\HelpPages.json");

            // When the index file is missing, the bundled HelpPages folder is copied again before
            // it is read.
            if (!System.IO.File.Exists(pagesPath))
            {
                Utility.FileControl.CopyFolderContentsToDocuments(true, "HelpPages", "HelpPages");
            }

            //load the help documents
            string stringPath = System.IO.Path.Combine(path, "HelpPages\\HelpPages.json");

            if (System.IO.File.Exists(stringPath))
            {
                string data = File.ReadAllText(stringPath);

                Models.HelpDocumentList helpDocumentList = JsonConvert.DeserializeObject<Models.HelpDocumentList>(data);

                // The setter runs for the new empty collection, which leaves the bookmark list
                // empty until it is rebuilt at the end of this method.
                this.HelpDocumentList = new ObservableCollection<Models.HelpDocument>();

                foreach (Models.HelpDocument doc in helpDocumentList.HelpDocuments)
                {
                    // Only the listed fields are copied; Html and GroupedHelpPages are filled in
                    // below.
                    Models.HelpDocument temporaryDoc = new Models.HelpDocument()
                    {
                        DocDescription = doc.DocDescription,
                        DocName = doc.DocName,
                        IsBookmarked = doc.IsBookmarked,
                        GroupType = doc.GroupType,
                        IsTrashed = doc.IsTrashed,
                        ModifiedDate = doc.ModifiedDate,
                        TemplateLinkName = doc.TemplateLinkName,
                        DocType = doc.DocType
                    };

                    // A page enters HelpDocumentList only when its .htm file exists, so index
                    // entries without a file cannot be searched, bookmarked or used as read-only
                    // control HTML.
                    string helpFilePath = path + @"\HelpPages\HtmlPages\" + doc.DocName + ".htm";
                    if (File.Exists(helpFilePath))
                    {
                        string htmlTemp = File.ReadAllText(helpFilePath);

                        // The check is a case-sensitive "<img"; HTML with no such text is used as
                        // read.
                        if(htmlTemp.Contains("<img")) //if the loaded html contains an img tag, convert and encode image off the local directory for ease of loading
                        {
                            htmlTemp = FetchLinksFromSource(htmlTemp);
                        }

                        // Each page is prefixed with a head element linking ../style.css, resolved
                        // relative to wherever the HTML is rendered.
                        temporaryDoc.Html = "<head>"
                            + "<link rel=\"stylesheet\" href=\"../style.css\" /> "
                            + "</head>" 
                            + htmlTemp;

                        HelpDocumentList.Add(temporaryDoc);
                    }
                }

                // Get Grouped Items
                foreach (Models.HelpDocument doc in HelpDocumentList)
                {
                    // Pages sharing a non-empty GroupType get the same group list ordered by
                    // DocType. Example: A ("Setup", DocType 2), B ("Setup", DocType 1) and C
                    // (empty) give A and B the list [B, A], and C an empty list.
                    doc.GroupedHelpPages = new ObservableCollection<Models.HelpDocument>(HelpDocumentList.Where(p => p.GroupType != "" && p.GroupType == doc.GroupType)).OrderBy(p => p.DocType).ToList();

                    // SelectedGroupedDocument is overwritten for each page, so it ends as the
                    // first grouped page of the last page in the list.
                    SelectedGroupedDocument = doc.GroupedHelpPages.FirstOrDefault();
                }

                // Needed because pages were added with Add, which does not run the
                // HelpDocumentList setter.
                this.ActiveHelpDocumentList = new ObservableCollection<Models.HelpDocument>(HelpDocumentList.Where(t => t.IsBookmarked && !t.IsTrashed));
            }

            log.Info($"[MainWindow]: [Load Help Documents]: Loading help documents completed.");
        }
    }
}
