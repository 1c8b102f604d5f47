/*
 * Drives the project-creation screen: it filters active templates and saved projects by search
 * text, builds new projects as sorted deep copies of a template's sections, subsections and
 * controls, and tracks the project and section being edited. Leaving a section or saving a
 * subsection reruns required-field validation and resets the section's error flags. UpdateDocument
 * copies the project's Word template and swaps each control's token for its input, rich text or
 * image. Final output then strips the leftover {Remove} marks, Word exports a PDF, and that PDF is
 * loaded into PdfDocument. Most steps read SelectedSavedProject, so a project must be selected
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.MVVM.Views;
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Enumerators;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using OpenXmlPowerTools;
using Telerik.Windows.Documents.Fixed.Model;
using Application = System.Windows.Application;
using Control = ZALSALIN.DocGen.Models.Control;
using Drawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using Settings = ZALSALIN.DocGen.Properties.Settings;

namespace ZALSALIN.DocGen.ViewModels
{
    /// <summary>
    /// Holds the selection, filter and busy state that the create view binds to. Commands are built
    /// lazily and write their results into these properties or into MainVm.
    /// </summary>
    public class CreateViewModel : ViewModelBase
    {
        /// <summary>
        /// The logger is keyed to the App type, so these messages appear under App's logger name
        /// and not under one for this class.
        /// </summary>
        private readonly ILog log = log4net.LogManager.GetLogger(typeof(App));
        private ObservableCollection<Control> _emptyList;
        private GeometryGroup _iconData;
        private bool _editingProject;
        private bool _showJumpToSection;
        /// <summary>
        /// Every template in MainVm whose IsActive is set, rebuilt by UpdateTemplateList; the
        /// template search setter filters from this list.
        /// </summary>
        private ObservableCollection<TemplateModel> _activeTempaltes;
        /// <summary>
        /// What the template list shows: ActiveTemplates narrowed either by search text or by
        /// visibility.
        /// </summary>
        private ObservableCollection<TemplateModel> _filteredTemplates;
        /// <summary>
        /// What the saved-project list shows; SaveNewProject also adds to it directly, outside the
        /// search filter.
        /// </summary>
        private ObservableCollection<Project> _filteredProjects;
        private bool _isSectionLoading;
        private Project _selectedSavedProject;
        private RelayCommand _toggleJumpToSection;
        private ProjectSection _selectedSection;
        /// <summary>
        /// The section opened last; LoadSectionsAsync validates it when the user moves to a
        /// different section.
        /// </summary>
        private ProjectSection _previouslySelectedSection;
        private bool _showNewProjectView;
        private bool _showSearch;
        private bool _showPreview;
        private string _searchProjectTemplatesText;
        private string _searchSavedProjectsText;
        /// <summary>
        /// True while the preview lives in a separate DocumentPreviewWindow instead of the docked
        /// panel.
        /// </summary>
        private bool _previewPoppedOut;
        private RelayCommand _toggleOpenProject;
        private RelayCommand _popOutPreviewWindow;
        private AsyncCommand _showPreviewToggle;
        private RelayCommand _goToActivateTemplates;
        private RelayCommand _clearText;
        private RelayCommand _openCreateNewProject;
        private RelayCommand _trashSingleProject;
        private RelayCommand _openRevealWindow;
        private RelayCommand _viewProjectAcronyms;
        private RelayCommand _duplicateProject;
        private RelayCommand _renameProject;
        private RelayCommand _viewNextSection;
        private RelayCommand _viewPrevSection;
        private AsyncCommand _refreshPreview;
        private AsyncCommand _finalPreview;
        private RelayCommand _removeImageFromControl;
        private RelayCommand _openFileExplorerCommand;
        /// <summary>
        /// The PDF shown in the preview, replaced each time a preview file is loaded or a project
        /// without one is selected.
        /// </summary>
        private RadFixedDocument _pdfDocument;
        /// <summary>
        /// Set around the asynchronous preview and open-document commands for the whole of their
        /// work.
        /// </summary>
        private bool _isBusy;
        private RelayCommand _saveProjectSection;
        private RelayCommand _saveProject;
        private RelayCommand _saveProjectAndClose;
        private AsyncCommand _openWordDocument;

        /// <summary>
        /// MainVm must be assigned before the two list updates, because both read MainVm.Templates
        /// and MainVm.ActiveProjects. The screen then opens on the new-project view with the docked
        /// preview hidden.
        /// </summary>
        public CreateViewModel(MainWindowViewModel parentVm)
        {
            MainVm = parentVm;
            ShowNewProjectView = true;
            UpdateTemplateList();
            UpdateProjectList();
            ShowPreview = false;
        }
        /// <summary>
        /// Set only while the preview is popped out; ToggleDocWindow closes it and creates a new
        /// one on each pop-out.
        /// </summary>
        public DocumentPreviewWindow PreviewWindow { get; set; }
        public MainWindowViewModel MainVm { get; set; }
        public ObservableCollection<Control> EmptyList
        {
            get => _emptyList;
            set => SetProperty(ref _emptyList, value, () => EmptyList);
        }
        /// <summary>
        /// Rebuilds ActiveTemplates from every template in MainVm whose IsActive is set, then
        /// refilters. With search text, matching is a case-insensitive substring test on Name,
        /// since both sides are upper-cased, so "plan" matches "Site Plan". With no search text,
        /// only templates whose IsVisible is set are listed.
        /// </summary>
        public void UpdateTemplateList()
        {
            log.Info("[Create]: [Update Template List]: Updating list of active templates");
            // Get Active Templates and set observable collection for data
            ActiveTemplates = new ObservableCollection<TemplateModel>(MainVm.Templates.Where(p => p.IsActive));

            if (!string.IsNullOrEmpty(SearchProjectTemplatesText))
            {
                FilteredTemplates = new ObservableCollection<TemplateModel>(ActiveTemplates.Where(p => p.Name.ToUpper().Contains(SearchProjectTemplatesText.ToUpper())));
            }
            else
            {
                FilteredTemplates = new ObservableCollection<TemplateModel>(ActiveTemplates.Where(p => p.IsVisible));
            }

        }
        /// <summary>
        /// Refilters saved projects from MainVm.ActiveProjects with the same case-insensitive
        /// substring test on ProjectName. When there is no search text and ActiveProjects is null,
        /// FilteredProjects keeps whatever value it had before.
        /// </summary>
        public void UpdateProjectList()
        {
            log.Info("[Create]: [Update Project List]: Updating list of active projects");
            if (!string.IsNullOrEmpty(SearchSavedProjectsText))
            {
                FilteredProjects = new ObservableCollection<Project>(MainVm.ActiveProjects.Where(p => p.ProjectName.ToUpper().Contains(SearchSavedProjectsText.ToUpper())));
            }
            else
            {
                if (MainVm.ActiveProjects != null)
                {
                    FilteredProjects = new ObservableCollection<Project>(MainVm.ActiveProjects);
                }
            }
        }
        public GeometryGroup IconData
        {
            get => _iconData;
            set => SetProperty(ref _iconData, value, () => IconData);
        }
        public bool EditingProject
        {
            get => _editingProject;
            set => SetProperty(ref _editingProject, value, () => EditingProject);
        }
        public bool ShowJumpToSection
        {
            get => _showJumpToSection;
            set => SetProperty(ref _showJumpToSection, value, () => ShowJumpToSection);
        }
        public ObservableCollection<TemplateModel> ActiveTemplates
        {
            get => _activeTempaltes;
            set => SetProperty(ref _activeTempaltes, value, () => ActiveTemplates);
        }
        public ObservableCollection<TemplateModel> FilteredTemplates
        {
            get => _filteredTemplates;
            set => SetProperty(ref _filteredTemplates, value, () => FilteredTemplates);
        }
        public ObservableCollection<Project> FilteredProjects
        {
            get => _filteredProjects;
            set => SetProperty(ref _filteredProjects, value, () => FilteredProjects);
        }
        public bool IsSectionLoading
        {
            get => _isSectionLoading;
            set => SetProperty(ref _isSectionLoading, value, () => IsSectionLoading);
        }
        /// <summary>
        /// Selecting a project also loads its icon, refreshes its classification, puts its sections
        /// and their subsections into SortOrder, and shows any PDF already published for it.
        /// Setting null only stores the value.
        /// </summary>
        public Project SelectedSavedProject
        {
            get => _selectedSavedProject;
            set
            {
                SetProperty(ref _selectedSavedProject, value, () => SelectedSavedProject);
                if (SelectedSavedProject != null)
                {
                    // The resource key is the template's IconType name; only a GeometryGroup
                    // resource is used, so any other resource type leaves IconData unchanged.
                    var resourceId = SelectedSavedProject.WizardTemplate.IconType.ToString(); ;
                    if (App.Current.FindResource(resourceId) != null)
                    {
                        var resource = App.Current.FindResource(resourceId);
                        if (resource is GeometryGroup resGroup)
                        {
                            IconData = resGroup;
                        }
                    }
                    MainVm.CheckOverallClassification(SelectedSavedProject);
                    // Sections and subsections are replaced by new lists in SortOrder. NextSection
                    // and PrevSection step by list index, so they follow this order. Controls are
                    // sorted later, one section at a time, in LoadSectionsAsync.
                    SelectedSavedProject.WizardTemplate.Sections = new List<ProjectSection>(SelectedSavedProject.WizardTemplate.Sections.OrderBy(p => p.SortOrder));
                    foreach (var section in SelectedSavedProject.WizardTemplate.Sections)
                    {
                        section.SubSections = new List<ProjectSubSection>(section.SubSections.OrderBy(p => p.SortOrder));
                    }


                    // Show preview of the published document
                    string tempFileName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".pdf");
                    // The PDF path matches the one Refresh_Preview and Preview_Final write, so an
                    // earlier preview of this project reappears. With no such file an empty
                    // RadFixedDocument clears the viewer instead of leaving the previous project's
                    // pages on screen.
                    if (File.Exists(tempFileName))
                    {
                        LoadPdfDocument(tempFileName);
                    }
                    else
                    {
                        PdfDocument = new RadFixedDocument();
                    }
                }
            }
        }
        /// <summary>
        /// Like every command in this class, the RelayCommand is created on first read and cached
        /// in its field, and its CanExecute always returns true.
        /// </summary>
        public ICommand ToggleJumpToSection
        {
            get
            {
                if (_toggleJumpToSection == null)
                {
                    _toggleJumpToSection = new RelayCommand(param => Toggle_JumpToSection(), param => true);
                }
                return _toggleJumpToSection;
            }
        }
        /// <summary>
        /// Flips the jump-to-section panel; the SelectedSection setter and LoadSectionsAsync also
        /// close it whenever a section is chosen.
        /// </summary>
        private void Toggle_JumpToSection()
        {
            if (ShowJumpToSection)
            {
                ShowJumpToSection = false;
            }
            else
            {
                ShowJumpToSection = true;
            }
        }
        /// <summary>
        /// Choosing a section closes the jump panel and starts LoadSectionsAsync without awaiting
        /// it. The setter therefore returns before the controls are sorted and before the previous
        /// section is validated.
        /// </summary>
        public ProjectSection SelectedSection
        {
            get => _selectedSection;
            set
            {
                SetProperty(ref _selectedSection, value, () => SelectedSection);
                if (SelectedSection != null)
                {
                    if (ShowJumpToSection)
                    {
                        ShowJumpToSection = false;
                    }
                    LoadSectionsAsync();
                }
            }
        }
        /// <summary>
        /// Runs on the thread pool: it orders every subsection's controls by SortOrder, hides help,
        /// and validates the section being left. For example, moving from section A to B validates
        /// A; choosing B again validates nothing, because the previous and current sections are the
        /// same object. PreviouslySelectedSection is then updated, so the next move validates B.
        /// IsSectionLoading is true for the duration.
        /// </summary>
        public async Task LoadSectionsAsync()
        {
            await Task.Run(() =>
            {
                IsSectionLoading = true;
                foreach (var item in SelectedSection.SubSections)
                {
                    item.Controls = new List<ProjectControl>(item.Controls.OrderBy(p => p.SortOrder));
                }
                MainVm.ShowHelp = false;
                if (ShowJumpToSection)
                {
                    ShowJumpToSection = false;
                }
                // On the very first selection there is no previous section, so nothing is
                // validated.
                if (PreviouslySelectedSection != null)
                {
                    if (PreviouslySelectedSection != SelectedSection)
                    {
                        ValidateSection(PreviouslySelectedSection);
                    }
                }
                PreviouslySelectedSection = SelectedSection;
                IsSectionLoading = false;
            });

        }

        public ProjectSection PreviouslySelectedSection
        {
            get => _previouslySelectedSection;
            set => SetProperty(ref _previouslySelectedSection, value, () => PreviouslySelectedSection);
        }
        public bool ShowNewProjectView
        {
            get => _showNewProjectView;
            set => SetProperty(ref _showNewProjectView, value, () => ShowNewProjectView);
        }
        public bool ShowSearch
        {
            get => _showSearch;
            set => SetProperty(ref _showSearch, value, () => ShowSearch);
        }
        public bool ShowPreview
        {
            get => _showPreview;
            set => SetProperty(ref _showPreview, value, () => ShowPreview);
        }
        /// <summary>
        /// Refilters templates on every change with the case-insensitive Name match. An empty value
        /// lists every active template, including those whose IsVisible is false, which
        /// UpdateTemplateList leaves out in its empty case.
        /// </summary>
        public string SearchProjectTemplatesText
        {
            get => _searchProjectTemplatesText;
            set
            {
                SetProperty(ref _searchProjectTemplatesText, value, () => SearchProjectTemplatesText);
                if (!string.IsNullOrEmpty(SearchProjectTemplatesText))
                {
                    FilteredTemplates = new ObservableCollection<TemplateModel>(ActiveTemplates.Where(p => p.Name.ToUpper().Contains(SearchProjectTemplatesText.ToUpper())));
                }
                else
                {
                    FilteredTemplates = new ObservableCollection<TemplateModel>(ActiveTemplates);
                }
            }
        }
        /// <summary>
        /// Refilters saved projects on every change with the case-insensitive ProjectName match; an
        /// empty value lists all of MainVm.ActiveProjects.
        /// </summary>
        public string SearchSavedProjectsText
        {
            get => _searchSavedProjectsText;
            set
            {
                SetProperty(ref _searchSavedProjectsText, value, () => SearchSavedProjectsText);
                if (!string.IsNullOrEmpty(SearchSavedProjectsText))
                {
                    FilteredProjects = new ObservableCollection<Project>(MainVm.ActiveProjects.Where(p => p.ProjectName.ToUpper().Contains(SearchSavedProjectsText.ToUpper())));
                }
                else
                {
                    FilteredProjects = new ObservableCollection<Project>(MainVm.ActiveProjects);
                }
            }
        }
        public bool PreviewPoppedOut
        {
            get => _previewPoppedOut;
            set => SetProperty(ref _previewPoppedOut, value, () => PreviewPoppedOut);
        }
        /// <summary>
        /// Opens or closes the editor for the selected project through ToggleEditProject.
        /// </summary>
        public ICommand ToggleOpenProject
        {
            get
            {
                if (_toggleOpenProject == null)
                {
                    _toggleOpenProject = new RelayCommand(param => ToggleEditProject(), param => true);
                }
                return _toggleOpenProject;
            }
        }
        /// <summary>
        /// The command parameter decides the action in ToggleDocWindow and is compared there as
        /// text.
        /// </summary>
        public ICommand PopOutPreviewWindow
        {
            get
            {
                if (_popOutPreviewWindow == null)
                {
                    _popOutPreviewWindow = new RelayCommand(param => ToggleDocWindow(param), param => true);
                }
                return _popOutPreviewWindow;
            }
        }
        /// <summary>
        /// A parameter whose text is "true" only closes a popped-out preview and leaves ShowPreview
        /// alone. Any other parameter toggles: when the preview is popped out, the window is closed
        /// and the docked preview is shown unless help is showing docked. When it is docked, a 1200
        /// by 800 window is opened and the docked preview is hidden. The parameter must not be
        /// null, because ToString is called on it for the log line.
        /// </summary>
        private void ToggleDocWindow(object param)
        {
            log.Info("[Create]: [Toggle Document Windows]: Show document preview - " + param.ToString());
            if (param.ToString() == "true")
            {
                if (PreviewPoppedOut)
                {
                    PreviewPoppedOut = false;
                    PreviewWindow.Close();
                }
            }
            else
            {
                if (PreviewPoppedOut)
                {
                    PreviewPoppedOut = false;
                    PreviewWindow.Close();
                    // Outcome after closing: help shown and popped out gives ShowPreview true,
                    // help shown and docked gives false, and help not shown gives true.
                    if (MainVm.ShowHelp)
                    {
                        if (MainVm.HelpPoppedOut)
                        {
                            ShowPreview = true;
                        }
                        else
                        {
                            ShowPreview = false;
                        }
                    }
                    else
                    {
                        if (MainVm.ShowHelp)
                        {
                            ShowPreview = false;
                        }
                        else
                        {
                            ShowPreview = true;
                        }
                    }
                }
                else
                {
                    if (!PreviewPoppedOut)
                    {
                        PreviewWindow = new DocumentPreviewWindow();
                        PreviewWindow.Width = 1200;
                        PreviewWindow.Height = 800;
                        // Places the new window's top-left corner at the main window's
                        // bottom-right corner.
                        PreviewWindow.Left = Application.Current.MainWindow.Left + Application.Current.MainWindow.ActualWidth;
                        PreviewWindow.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.ActualHeight;
                        // The window's bindings resolve against MainVm, not against this view
                        // model.
                        PreviewWindow.DataContext = MainVm;
                        PreviewWindow.Show();
                        PreviewPoppedOut = true;
                        ShowPreview = false;
                    }
                }
            }
        }
        /// <summary>
        /// Closing just clears EditingProject. Opening needs a template in MainVm.Templates, active
        /// or not, whose TemplateID equals the project's ProjectTemplateID. If one exists, the
        /// first section is selected, which starts LoadSectionsAsync, and the editor opens. Without
        /// one, an error popup names the missing ID and the editor stays closed.
        /// </summary>
        private void ToggleEditProject()
        {
            if (EditingProject)
            {
                EditingProject = false;
                log.Info("[Create]: [Toggle Edit Project]: user finished editing project");

            }
            else
            {
                log.Info("[Create]: [Toggle Edit Project]: user started editing project");
                if (MainVm.Templates.Any(p => p.TemplateID == SelectedSavedProject.WizardTemplate.ProjectTemplateID))
                {
                    // With no sections FirstOrDefault gives null, so the setter starts no loading,
                    // but the editor still opens.
                    SelectedSection = SelectedSavedProject.WizardTemplate.Sections.FirstOrDefault();
                    EditingProject = true;
                }
                else
                {
                    MainVm.PopupErrorMessage = "You do not have the necessary template to view that project. You need a template with the following ID added to your local TemplateJSON folder: " + SelectedSavedProject.WizardTemplate.ProjectTemplateID.ToString();
                    log.Error("[Create]: " + MainVm.PopupErrorMessage);
                }
            }
        }

        /// <summary>
        /// IsBusy stays set until the whole ShowPreviewCommand finishes, because Task.Run with an
        /// async delegate returns a task that completes only when the inner task does.
        /// </summary>
        public ICommand ShowPreviewToggle
        {
            get
            {
                if (_showPreviewToggle == null)
                {
                    _showPreviewToggle = new AsyncCommand(async () =>
                    {
                        IsBusy = true;
                        await Task.Run(() => ShowPreviewCommand());
                        IsBusy = false;

                    });
                }
                return _showPreviewToggle;
            }
        }
        /// <summary>
        /// Hides the docked preview, or shows it and regenerates it. Help is turned off only when
        /// it is not popped out. Any exception from Refresh_Preview becomes an error popup and does
        /// not leave this method.
        /// </summary>
        private async Task ShowPreviewCommand()
        {
            if (ShowPreview)
            {
                ShowPreview = false;
            }
            else
            {
                ShowPreview = true;
                if (!MainVm.HelpPoppedOut)
                {
                    MainVm.ShowHelp = false;
                }
                try
                {
                    await Refresh_Preview();
                }
                catch (Exception)
                {
                    MainVm.PopupErrorMessage = "There is an error viewing the preview.";
                    log.Error("[Create]: " + MainVm.PopupErrorMessage);
                }
            }
        }
        /// <summary>
        /// Validates every subsection, refreshes the project classification, then marks the section
        /// complete only when no subsection has a positive SubSectionErrorCount. A section with no
        /// subsections is therefore complete. Save_Project_Section repeats the final step using the
        /// counts already stored.
        /// </summary>
        private void ValidateSection(ProjectSection section)
        {
            foreach (var item in section.SubSections)
            {
                ValidateSubSection(item);
            }
            MainVm.CheckOverallClassification(SelectedSavedProject);
            if (section.SubSections.Any(p => p.SubSectionErrorCount > 0))
            {
                section.SectionHasErrors = true;
                section.IsComplete = false;
            }
            else
            {
                section.SectionHasErrors = false;
                section.IsComplete = true;
            }
            log.Info("[Create]: [Validate Seciton]: Validation ran for section");
        }
        /// <summary>
        /// Recounts errors from zero over the subsection's controls in SortOrder. Each required
        /// control is checked by type: empty text, empty rich text, no image, a null drop-down
        /// option, no checked radio option, or empty checked-option text each add one error. For
        /// example, a required empty TextBox plus a required DropDown with no choice gives a count
        /// of 2. Optional controls always end with HasError false. A null subsection is skipped,
        /// though the log line is still written.
        /// </summary>
        private void ValidateSubSection(ProjectSubSection subSection)
        {
            if (subSection != null)
            {
                subSection.SubSectionErrorCount = 0;
                foreach (var item in subSection.Controls.OrderBy(p => p.SortOrder))
                {
                    if (item.IsRequired)
                    {
                        switch (item.ControlType)
                        {
                            case ControlType.TextBox:
                                if (string.IsNullOrEmpty(item.UserInput))
                                {
                                    item.HasError = true;
                                    subSection.SubSectionErrorCount++;
                                }
                                else
                                {
                                    item.HasError = false;
                                }
                                break;
                            case ControlType.RichText:
                                if (string.IsNullOrEmpty(item.UserInputRichText))
                                {
                                    item.HasError = true;
                                    subSection.SubSectionErrorCount++;
                                }
                                else
                                {
                                    item.HasError = false;
                                }
                                break;
                            case ControlType.Image:
                                if (string.IsNullOrEmpty(item.UserSelectedImage))
                                {
                                    item.HasError = true;
                                    subSection.SubSectionErrorCount++;
                                }
                                else
                                {
                                    item.HasError = false;
                                }
                                break;
                            case ControlType.DropDown:
                                if (item.UserInputOption == null)
                                {
                                    item.HasError = true;
                                    subSection.SubSectionErrorCount++;
                                }
                                else
                                {
                                    item.HasError = false;
                                }
                                break;
                            // Date pickers are never errors, whatever their value.
                            case ControlType.DatePicker:
                                item.HasError = false;
                                break;
                            // An error is counted only when no option has IsChecked true. When one
                            // is checked, HasError is cleared only if UserInputOption is also set;
                            // otherwise it keeps its old value. SingleOrDefault throws if more
                            // than one option is checked.
                            case ControlType.RadioButton:
                                var option = item.Options.SingleOrDefault(p => p.IsChecked == true);
                                if (option != null)
                                {
                                    if (item.UserInputOption != null)
                                    {
                                        item.HasError = false;
                                    }
                                }
                                else
                                {
                                    item.HasError = true;
                                    subSection.SubSectionErrorCount++;
                                }
                                break;
                            // Only UserInputCheckedOption decides the result; a null or empty
                            // string counts as an error.
                            case ControlType.CheckBox:
                                var check = item.Options.FirstOrDefault(p => p.IsChecked == true);
                                if (!string.IsNullOrEmpty(item.UserInputCheckedOption))
                                {
                                    item.HasError = false;
                                }
                                else
                                {
                                    item.HasError = true;
                                    subSection.SubSectionErrorCount++;
                                }
                                break;

                            // Other required types, such as read-only rich text, are not checked
                            // and keep their current HasError.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        if (item.HasError)
                        {
                            item.HasError = false;
                        }
                    }
                }
            }
            log.Info("[Create]: [Validate Sub Section]: validation ran for sub section");
        }
        /// <summary>
        /// Moves the main window to a fixed tab index and selects a fixed entry in the settings
        /// view.
        /// </summary>
        public ICommand GoToActivateTemplates
        {
            get
            {
                if (_goToActivateTemplates == null)
                {
                    _goToActivateTemplates = new RelayCommand(param => NavigateToActivateTemplates(), param => true);
                }
                return _goToActivateTemplates;
            }
        }
        /// <summary>
        /// The ! only silences the compiler's null warning; a null SettingsVm still throws here.
        /// </summary>
        private void NavigateToActivateTemplates()
        {
            log.Info("[Create]: [Navigate to Templates]: Changed view to see templates and toggle their active status");
            MainVm.SelectedTabIndex = 3;
            MainVm.SettingsVm!.SetSelection(2);
        }
        /// <summary>
        /// Clears both search boxes at once.
        /// </summary>
        public ICommand ClearText
        {
            get
            {
                if (_clearText == null)
                {
                    _clearText = new RelayCommand(param => ClearSearchText(), param => true);
                }
                return _clearText;
            }
        }
        /// <summary>
        /// Going through the setters refilters both lists to their unsearched contents.
        /// </summary>
        private void ClearSearchText()
        {
            log.Info("[Create]: [Clear Search]: Clear text that you have typed to remove it");
            SearchSavedProjectsText = string.Empty;
            SearchProjectTemplatesText = string.Empty;
        }
        /// <summary>
        /// The command parameter carries the template ID as text.
        /// </summary>
        public ICommand OpenCreateNewProject
        {
            get
            {
                if (_openCreateNewProject == null)
                {
                    _openCreateNewProject = new RelayCommand(param => OpenCreateProjectWindow(param), param => true);
                }
                return _openCreateNewProject;
            }
        }
        /// <summary>
        /// Builds a fresh project from the template whose ID matches the parameter and passes it to
        /// the create dialog; nothing here writes to disk.
        /// </summary>
        private void OpenCreateProjectWindow(object param)
        {
            log.Info("[Create]: [Open Create]: Open window to create project");
            Project newProject = newProjectTemplate(param.ToString());
            MainVm.OpenDialog(DialogWindowType.CreateNewProject, newProject);
        }
        /// <summary>
        /// Deep-copies an active template into a new project, keeping SortOrder order at every
        /// level and linking each subsection and control to its new parent. Template IDs are
        /// carried into ProjectSectionID, ProjectSubSectionID and ProjectControlID. Error state
        /// starts clear and UserInputCheckedOption starts empty, so a required check box fails
        /// validation until it is answered.
        /// </summary>
        private Project newProjectTemplate(string templateID)
        {
            log.Info("[Create]: [New Project Template]: New project is being set up");
            Project newProject = new Project();
            // The match compares text, so the parameter must equal TemplateID.ToString(). No match
            // gives null, and the first property read below throws NullReferenceException; two
            // matches make SingleOrDefault throw.
            TemplateModel MatchingTemplate = MainVm.ActiveTemplates.SingleOrDefault(p => p.TemplateID.ToString() == templateID);

            newProject.WizardTemplate = new ProjectTemplateModel
            {
                Description = MatchingTemplate!.Description,
                IsActive = MatchingTemplate.IsActive,
                Name = MatchingTemplate.Name,
                Sections = new List<ProjectSection>(),
                Type = MatchingTemplate.Type,
                ProjectTemplateID = MatchingTemplate.TemplateID,
                Category = MatchingTemplate.Category,
                IsVisible = MatchingTemplate.IsVisible,
                IconType = MatchingTemplate.IconType
            };

            foreach (var section in MatchingTemplate.Sections.OrderBy(p => p.SortOrder))
            {
                ProjectSection newSection = new ProjectSection
                {
                    IsComplete = section.IsComplete,
                    SectionTitle = section.SectionTitle,
                    SubSections = new List<ProjectSubSection>(),
                    StartHint = section.StartHint,
                    EndHint = section.EndHint,
                    SectionHelpPage = section.SectionHelpPage,
                    SectionHasErrors = false,
                    ProjectSectionID = section.SectionID,
                    SortOrder = section.SortOrder
                };

                foreach (var subSection in section.SubSections.OrderBy(p => p.SortOrder))
                {
                    ProjectSubSection newSubSection = new ProjectSubSection
                    {
                        Controls = new List<ProjectControl>(),
                        ParentSection = newSection,
                        SubSectionErrorCount = 0,
                        SubSectionRequiresSave = false,
                        Title = subSection.Title,
                        ContextualHelpPage = subSection.ContextualHelpPage,
                        ProjectSubSectionID = subSection.SubSectionID,
                        SortOrder = subSection.SortOrder
                    };

                    foreach (var control in subSection.Controls.OrderBy(p => p.SortOrder))
                    {
                        // Name is filled from Title. Remove_Image and OpenFileExplorer later find
                        // controls by Title.
                        ProjectControl newControl = new ProjectControl
                        {
                            Title = control.Title,
                            Name = control.Title,
                            ControlType = control.ControlType,
                            IsRequired = control.IsRequired,
                            ParentSubSection = newSubSection,
                            ReplaceToken = control.ReplaceToken,
                            RequiresSave = control.RequiresSave,
                            UserInput = control.UserInput,
                            UserInputDate = control.UserInputDate,
                            UserInputRichText = control.UserInputRichText,
                            ControlHint = control.ControlHint,
                            DefaultFontSize = control.DefaultFontSize,
                            DefaultFontType = control.DefaultFontType,
                            Options = new List<ProjectControlOption>(),
                            UserSelectedImage = control.UserSelectedImage,
                            ProjectControlID = control.ControlID,
                            DateFormat = control.DateFormat,
                            SortOrder = control.SortOrder,
                            IsGlobal = control.IsGlobal,
                            UserInputCheckedOption = ""
                        };

                        // Only choice controls copy their options, each as a new object whose
                        // parent is the new control, so the project never shares option objects
                        // with the template.
                        if (control.ControlType == ControlType.DropDown || control.ControlType == ControlType.CheckBox || control.ControlType == ControlType.RadioButton)
                        {

                            if (newControl.UserInputOption != null)
                            {
                                newControl.UserInputOption = new ProjectControlOption
                                {
                                    Key = newControl.UserInputOption.Key,
                                    Value = newControl.UserInputOption.Value,
                                    IsChecked = false,
                                    ParentControl = newControl
                                };
                            }

                            if (control.Options != null)
                            {
                                foreach (var option in control.Options)
                                {
                                    ProjectControlOption newOption = new ProjectControlOption
                                    {
                                        Key = option.Key,
                                        Value = option.Value,
                                        IsChecked = option.IsChecked,
                                        ParentControl = newControl
                                    };
                                    newControl.Options.Add(newOption);
                                }
                            }
                        }

                        // Read-only rich text takes its HTML from the help document whose DocName
                        // equals the subsection's ContextualHelpPage; without such a document Html
                        // is left unset.
                        if (control.ControlType == ControlType.RichTextReadOnly && subSection.ContextualHelpPage != null)
                        {
                            if (MainVm.HelpDocumentList.Any(p => p.DocName == subSection.ContextualHelpPage))
                            {
                                // SingleOrDefault throws if two help documents share that name.
                                newControl.Html = MainVm.HelpDocumentList.SingleOrDefault(p => p.DocName == subSection.ContextualHelpPage).Html;
                            }
                        }

                        newSubSection.Controls.Add(newControl);
                    }
                    newSubSection.SubSectionRequiresSave = false;
                    newSection.SubSections.Add(newSubSection);
                }
                newProject.WizardTemplate.Sections.Add(newSection);
            }
            return newProject;
        }
        /// <summary>
        /// Copies an existing project the way newProjectTemplate copies a template, but keeps its
        /// IDs, its validation state (SectionHasErrors, SubSectionErrorCount, HasError) and every
        /// user input, so the copy starts with the same answers and error marks. This method
        /// assigns no ID, ProjectName or FileName to the copy.
        /// </summary>
        private Project duplicateProjectTemplate(Project project)
        {
            log.Info("[Create]: [Duplication Project]: Duplicate the currently selected project");
            Project duplicateProject = new Project();
            ProjectTemplateModel MatchingTemplate = project.WizardTemplate;

            duplicateProject.WizardTemplate = new ProjectTemplateModel
            {
                Description = MatchingTemplate!.Description,
                IsActive = MatchingTemplate.IsActive,
                Name = MatchingTemplate.Name,
                Sections = new List<ProjectSection>(),
                Type = MatchingTemplate.Type,
                ProjectTemplateID = MatchingTemplate.ProjectTemplateID,
                Category = MatchingTemplate.Category,
                IsVisible = MatchingTemplate.IsVisible,
                IconType = MatchingTemplate.IconType
            };

            foreach (var section in MatchingTemplate.Sections.OrderBy(p => p.SortOrder))
            {
                ProjectSection newSection = new ProjectSection
                {
                    IsComplete = section.IsComplete,
                    SectionTitle = section.SectionTitle,
                    SubSections = new List<ProjectSubSection>(),
                    EndHint = section.EndHint,
                    StartHint = section.StartHint,
                    SectionHelpPage = section.SectionHelpPage,
                    SectionHasErrors = section.SectionHasErrors,
                    ProjectSectionID = section.ProjectSectionID,
                    SortOrder = section.SortOrder
                };

                foreach (var subSection in section.SubSections.OrderBy(p => p.SortOrder))
                {
                    ProjectSubSection newSubSection = new ProjectSubSection
                    {
                        Controls = new List<ProjectControl>(),
                        ParentSection = newSection,
                        SubSectionErrorCount = subSection.SubSectionErrorCount,
                        SubSectionRequiresSave = false,
                        Title = subSection.Title,
                        ContextualHelpPage = subSection.ContextualHelpPage,
                        ProjectSubSectionID = subSection.ProjectSubSectionID,
                        SortOrder = subSection.SortOrder
                    };

                    foreach (var control in subSection.Controls.OrderBy(p => p.SortOrder))
                    {
                        ProjectControl newControl = new ProjectControl
                        {
                            Title = control.Title,
                            Name = control.Title,
                            ControlType = control.ControlType,
                            IsRequired = control.IsRequired,
                            ParentSubSection = newSubSection,
                            ReplaceToken = control.ReplaceToken,
                            RequiresSave = control.RequiresSave,
                            UserInput = control.UserInput,
                            UserInputDate = control.UserInputDate,
                            UserInputRichText = control.UserInputRichText,
                            Options = new List<ProjectControlOption>(),
                            ControlHint = control.ControlHint,
                            HasError = control.HasError,
                            DefaultFontSize = control.DefaultFontSize,
                            DefaultFontType = control.DefaultFontType,
                            UserSelectedImage = control.UserSelectedImage,
                            UserInputOption = control.UserInputOption,
                            ProjectControlID = control.ProjectControlID,
                            DateFormat = control.DateFormat,
                            SortOrder = control.SortOrder,
                            IsGlobal = control.IsGlobal,
                            UserInputCheckedOption = control.UserInputCheckedOption
                        };

                        if (control.ControlType == ControlType.DropDown || control.ControlType == ControlType.CheckBox || control.ControlType == ControlType.RadioButton)
                        {

                            // For choice controls the copied UserInputOption is swapped for a new
                            // object with the same Key and Value, IsChecked false and the new
                            // control as parent, so the source and the copy do not share it.
                            if (newControl.UserInputOption != null)
                            {
                                newControl.UserInputOption = new ProjectControlOption
                                {
                                    Key = newControl.UserInputOption.Key,
                                    Value = newControl.UserInputOption.Value,
                                    IsChecked = false,
                                    ParentControl = newControl
                                };
                            }

                            if (control.Options != null)
                            {
                                foreach (var option in control.Options)
                                {
                                    ProjectControlOption newOption = new ProjectControlOption
                                    {
                                        Key = option.Key,
                                        Value = option.Value,
                                        IsChecked = option.IsChecked,
                                        ParentControl = newControl
                                    };
                                    newControl.Options.Add(newOption);
                                }
                            }
                        }
                        // Unlike newProjectTemplate, a missing help document gives null Html
                        // through ?. instead of skipping the assignment.
                        if (control.ControlType == ControlType.RichTextReadOnly)
                        {
                            newControl.Html = MainVm.HelpDocumentList.SingleOrDefault(p => p.DocName == subSection.ContextualHelpPage)?.Html;
                        }


                        newSubSection.Controls.Add(newControl);
                    }
                    newSubSection.SubSectionRequiresSave = false;
                    newSection.SubSections.Add(newSubSection);
                }
                duplicateProject.WizardTemplate.Sections.Add(newSection);
            }
            return duplicateProject;
        }
        /// <summary>
        /// Gives the project a new GUID, a timestamp and a file name, resets IsPublished and
        /// IsTrashed, and relinks parents. It then writes indented JSON into the Projects folder,
        /// adds the project to MainVm's lists and to the filtered list, selects it and toggles the
        /// editor.
        /// </summary>
        public void SaveNewProject(Project newProject)
        {
            log.Info("[Create]: [Save New Project]: Save new project");
            // The file name is the name after RemoveWhiteSpaceWithRegex, an underscore, this GUID
            // and .json, so two projects with the same name get separate files.
            newProject.ID = Guid.NewGuid();
            newProject.ModifiedDate = DateTime.Now;
            newProject.FileName = RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(newProject.ProjectName) + "_" + newProject.ID.ToString() + ".json";
            newProject.IsPublished = false;
            newProject.IsTrashed = false;
            // Relinks every subsection to its section and every control to its subsection before
            // serializing.
            foreach (var section in newProject.WizardTemplate.Sections.OrderBy(p => p.SortOrder))
            {
                foreach (var subSection in section.SubSections.OrderBy(p => p.SortOrder))
                {
                    subSection.ParentSection = section;
                    if (subSection.Controls != null)
                    {
                        foreach (var control in subSection.Controls.OrderBy(p => p.SortOrder))
                        {
                            control.ParentSubSection = subSection;
                        }
                    }
                }
            }
            // Serialize Project
            string data = JsonConvert.SerializeObject(newProject, Newtonsoft.Json.Formatting.Indented);
            // File.WriteAllText throws if the Projects folder does not exist, and overwrites any
            // file with the same name.
            string projectPath = Path.Combine(Settings.Default.FileSaveLocation, "Projects", newProject.FileName);
            // Write The JSON data to the file
            File.WriteAllText(projectPath, data);
            MainVm.Projects.Add(newProject);
            MainVm.ActiveProjects.Add(newProject);
            // Added to FilteredProjects directly, so it is listed even if it does not match the
            // current search text.
            FilteredProjects.Add(newProject);
            // Selecting runs the SelectedSavedProject setter, which sorts sections and loads the
            // icon and any PDF, before the editor toggle.
            SelectedSavedProject = newProject;
            // ToggleEditProject flips state, so this opens the editor only if EditingProject is
            // false at this point.
            ToggleEditProject();

        }
        public ICommand TrashSingleProject
        {
            get
            {
                if (_trashSingleProject == null)
                {
                    _trashSingleProject = new RelayCommand(param => SendSingleProjectToTrash(), param => true);
                }
                return _trashSingleProject;
            }
        }
        /// <summary>
        /// Opens the SendSingleToTrash dialog with the selected project.
        /// </summary>
        private void SendSingleProjectToTrash()
        {
            log.Info("[Create]: [Send Project To Trash]: Send the selected project to the trash");
            MainVm.OpenDialog(DialogWindowType.SendSingleToTrash, SelectedSavedProject);
        }
        /// <summary>
        /// Shows the Projects folder in a file dialog with the selected project's file prefilled.
        /// </summary>
        public ICommand OpenRevealWindow
        {
            get
            {
                if (_openRevealWindow == null)
                {
                    _openRevealWindow = new RelayCommand(param => ShowProjectInFile(), param => true);
                }
                return _openRevealWindow;
            }
        }
        public ICommand ViewProjectAcronyms
        {
            get
            {
                if (_viewProjectAcronyms == null)
                {
                    _viewProjectAcronyms = new RelayCommand(param => DisplayProjectAcronyms(), param => true);
                }
                return _viewProjectAcronyms;
            }
        }
        /// <summary>
        /// Opens the acronyms dialog for the selected project.
        /// </summary>
        private void DisplayProjectAcronyms()
        {
            log.Info("[Create]: [Display Project Acronyms]: Save new project");
            MainVm.OpenDialog(DialogWindowType.ViewAcronyms, SelectedSavedProject);
        }
        public ICommand DuplicateProject
        {
            get
            {
                if (_duplicateProject == null)
                {
                    _duplicateProject = new RelayCommand(param => Duplicate_Project(), param => true);
                }
                return _duplicateProject;
            }
        }
        /// <summary>
        /// Copies the selected project with duplicateProjectTemplate and passes the copy, not the
        /// original, to the duplicate dialog.
        /// </summary>
        private void Duplicate_Project()
        {
            log.Info("[Create]: [Duplicate Project]: Duplicate the selected project");
            Project dupProject = duplicateProjectTemplate(SelectedSavedProject);
            MainVm.OpenDialog(DialogWindowType.DuplicateProject, dupProject);
        }
        public ICommand RenameProject
        {
            get
            {
                if (_renameProject == null)
                {
                    _renameProject = new RelayCommand(param => Rename_Project(), param => true);
                }
                return _renameProject;
            }
        }
        /// <summary>
        /// Prefills MainVm.NewProjectName with the current name before the rename dialog opens.
        /// </summary>
        private void Rename_Project()
        {
            log.Info("[Create]: [Rename Project]: Rename the selected project");
            MainVm.NewProjectName = SelectedSavedProject.ProjectName;
            MainVm.OpenDialog(DialogWindowType.RenameProject, SelectedSavedProject);
        }
        /// <summary>
        /// Lets the user pick a file, starting in the Projects folder with the selected project's
        /// file name prefilled, then opens the chosen file with its associated program.
        /// UseShellExecute is what lets Process.Start open a non-executable file, such as a .json,
        /// by association. Cancelling the dialog does nothing.
        /// </summary>
        private void ShowProjectInFile()
        {
            log.Info("[Create]: [Show Project in File]: Show the existing project inside of file explorer for user to access.");
            string folderToOpen = Path.Combine(Settings.Default.FileSaveLocation, "Projects");
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = folderToOpen;
            dialog.Title = "Open Project";
            dialog.FileName = SelectedSavedProject?.FileName ?? string.Empty;
            if (dialog.ShowDialog() == true)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = folderToOpen;
                startInfo.FileName = dialog.FileName;
                Process.Start(startInfo);
            }
            return;
        }
        public ICommand ViewNextSection
        {
            get
            {
                if (_viewNextSection == null)
                {
                    _viewNextSection = new RelayCommand(param => NextSection(), param => true);
                }
                return _viewNextSection;
            }
        }
        /// <summary>
        /// Moves to the next section by list index. The test reduces to index &lt; Count - 1: with
        /// five sections, index 2 moves to 3 and index 4 stays. If SelectedSection is not in the
        /// list, IndexOf gives -1 and the first section is selected.
        /// </summary>
        private void NextSection()
        {
            log.Info("[Create]: [Next Section]: Move to next section");
            var secIndex = SelectedSavedProject.WizardTemplate.Sections.IndexOf(SelectedSection);
            if (secIndex < SelectedSavedProject.WizardTemplate.Sections.Count && secIndex < (SelectedSavedProject.WizardTemplate.Sections.Count - 1))
            {
                SelectedSection = SelectedSavedProject.WizardTemplate.Sections[secIndex + 1];
            }
        }
        public ICommand ViewPrevSection
        {
            get
            {
                if (_viewPrevSection == null)
                {
                    _viewPrevSection = new RelayCommand(param => PrevSection(), param => true);
                }
                return _viewPrevSection;
            }
        }
        /// <summary>
        /// Moves back one section. Index 0 stays put, and so does a section not in the list (index
        /// -1); the upper-bound test always holds for a found index.
        /// </summary>
        private void PrevSection()
        {
            log.Info("[Create]: [Previous Section]: Move to previous section");
            var secIndex = SelectedSavedProject.WizardTemplate.Sections.IndexOf(SelectedSection);
            if (secIndex > 0 && secIndex < SelectedSavedProject.WizardTemplate.Sections.Count + 1)
            {
                SelectedSection = SelectedSavedProject.WizardTemplate.Sections[secIndex - 1];
            }
        }
        /// <summary>
        /// Regenerates the preview with unanswered tokens left visible, holding IsBusy for the
        /// whole run.
        /// </summary>
        public ICommand RefreshPreview
        {
            get
            {
                if (_refreshPreview == null)
                {
                    _refreshPreview = new AsyncCommand(async () =>
                    {
                        IsBusy = true;
                        await Task.Run(() => Refresh_Preview());
                        IsBusy = false;
                    });
                }
                return _refreshPreview;
            }
        }
        /// <summary>
        /// Builds the final document with unanswered tokens removed and previews it, holding IsBusy
        /// for the whole run.
        /// </summary>
        public ICommand FinalPreview
        {
            get
            {
                if (_finalPreview == null)
                {
                    _finalPreview = new AsyncCommand(async () =>
                    {
                        IsBusy = true;
                        await Task.Run(() => Preview_Final());
                        IsBusy = false;
                    });
                }
                return _finalPreview;
            }
        }
        /// <summary>
        /// The parameter is the Title of the image control to clear.
        /// </summary>
        public ICommand RemoveImageFromControl
        {
            get
            {
                if (_removeImageFromControl == null)
                {
                    _removeImageFromControl = new RelayCommand(param => Remove_Image(param), param => true);
                }
                return _removeImageFromControl;
            }
        }
        /// <summary>
        /// Clears the image of every control in the selected section whose Title matches the
        /// parameter, ignoring case. The break leaves only the inner loop, so a same-titled control
        /// in a later subsection is cleared too.
        /// </summary>
        private void Remove_Image(object param)
        {
            log.Info("[Create]: [Remove Image]: Remove the image that has been selected for image control");
            foreach (var subsection in SelectedSection.SubSections)
            {
                foreach (var control in subsection.Controls)
                {
                    if (control.Title.ToString().ToUpper() == param.ToString().ToUpper())
                    {
                        try
                        {
                            control.UserSelectedImage = "";
                            break;
                        }
                        catch (Exception)
                        {
                            MainVm.PopupErrorMessage = "There is a problem with removing the image";
                            log.Error("[Create]: " + MainVm.PopupErrorMessage);
                            throw;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The parameter is the Title of the image control to fill.
        /// </summary>
        public ICommand OpenFileExplorerCommand
        {
            get
            {
                if (_openFileExplorerCommand == null)
                {
                    _openFileExplorerCommand = new RelayCommand(param => OpenFileExplorer(param), param => true);
                }
                return _openFileExplorerCommand;
            }
        }
        /// <summary>
        /// Lets the user pick an image file, re-encodes it and stores it as a Base64 string in each
        /// control of the selected section whose Title matches the parameter, ignoring case.
        /// InsertImage later decodes that string. A file System.Drawing cannot read sets an error
        /// popup and rethrows.
        /// </summary>
        private void OpenFileExplorer(object param)
        {
            log.Info("[Create]: [Open File Explorer]: Open file explorer to select an image to add to project");
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.InitialDirectory = @"C:\";
            dialog.Title = "Please select an image";
            dialog.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif";

            //Open the dialog
            if (dialog.ShowDialog() == true)
            {
                //File path and file name
                string filename = dialog.FileName;
                foreach (var subsection in SelectedSection.SubSections)
                {
                    foreach (var control in subsection.Controls)
                    {
                        if (control.Title.ToString().ToUpper() == param.ToString().ToUpper())
                        {
                            try
                            {

                                // Saving with RawFormat keeps the file's own encoding, so a PNG
                                // stays a PNG rather than being converted.
                                using (var image = System.Drawing.Image.FromFile(filename))
                                {
                                    using (MemoryStream m = new MemoryStream())
                                    {
                                        image.Save(m, image.RawFormat);
                                        byte[] imageBytes = m.ToArray();
                                        string base64String = Convert.ToBase64String(imageBytes);
                                        control.UserSelectedImage = base64String;
                                    }
                                }
                                // The break stops at the first match within one subsection; later
                                // subsections are still searched.
                                break;
                            }
                            catch (Exception)
                            {
                                MainVm.PopupErrorMessage = "There is a problem with the image you selected";
                                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                                throw;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Setting raises change notification, so the bound viewer shows the new document.
        /// </summary>
        public RadFixedDocument PdfDocument
        {
            get => _pdfDocument;
            set => SetProperty(ref _pdfDocument, value, () => PdfDocument);
        }
        /// <summary>
        /// Starts a hidden Word instance, opens the .docx read-only and exports all of it to PDF
        /// optimized for print, turning Word bookmarks into PDF bookmarks, then closes without
        /// saving and quits. On failure the error is logged and shown in a message box and is not
        /// rethrown, so callers go on to load whatever PDF is at the output path.
        /// </summary>
        private void DocXToPDF(string inputfilepath, string outputfilepath)
        {
            try
            {
                log.Info("[Create]: [DocX to PDF]: Converting DocX preview to PDF preview for viewing.");
                Microsoft.Office.Interop.Word.Application wordApplication = new Microsoft.Office.Interop.Word.Application();
                var myDocs = wordApplication.Documents;
                Microsoft.Office.Interop.Word.Document document;
                document = myDocs.Open(inputfilepath, ReadOnly: true);
                wordApplication.Visible = false;
                // The From and To pages (1, 1) apply only to page-range exports; with
                // wdExportAllDocument every page is exported.
                document.ExportAsFixedFormat(outputfilepath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF, false, Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                    Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 1, 1,
                    Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentWithMarkup, true, true,
                    Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks, true, true, false);
                // Closing without saving leaves the source file untouched, and Quit ends the Word
                // instance started above.
                document.Close(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
                wordApplication.Quit(false);
            }
            catch (Exception ex)
            {
                log.Error("[Create]: [DocX to PDF]: Error converting word to PDF for preview: " + ex.InnerException);
                System.Windows.MessageBox.Show("Error Saving Word Document as PDF. " + ex.InnerException);
            }

        }
        /// <summary>
        /// Converts a .docx to PDF with Telerik's libraries instead of Word: the file is imported
        /// as a flow document, laid out as a fixed document, written to the output path and then
        /// loaded into the preview.
        /// </summary>
        private void ConvertWordToPdfAndLoad(string inputfilepath, string outputfilepath)
        {
            Telerik.Windows.Documents.Flow.FormatProviders.Docx.DocxFormatProvider wordDocxProvider = new Telerik.Windows.Documents.Flow.FormatProviders.Docx.DocxFormatProvider();

            using (FileStream stream = new FileStream(inputfilepath, FileMode.Open))
            {
                // Import word document 
                Telerik.Windows.Documents.Flow.Model.RadFlowDocument flowDocument = wordDocxProvider.Import(stream);

                Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider pdfFixedProvider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                var pdfFlowExporter = new Telerik.Windows.Documents.Flow.FormatProviders.Pdf.PdfFormatProvider();
                RadFixedDocument pdfDocument = pdfFlowExporter.ExportToFixedDocument(flowDocument);

                using (FileStream pdfStream = new FileStream(outputfilepath, FileMode.Create))
                {
                    pdfFixedProvider.Export(pdfDocument, pdfStream);
                }
            }
            LoadPdfDocument(outputfilepath);
        }
        /// <summary>
        /// Reads the PDF into PdfDocument; FileStream with FileMode.Open throws
        /// FileNotFoundException when the file is missing.
        /// </summary>
        private void LoadPdfDocument(string filepath)
        {
            log.Info("[Create]: [Load PDF]: Loading PDF for the selected item");
            Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider provider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
            using (FileStream stream = new FileStream(filepath, FileMode.Open))
            {
                PdfDocument = provider.Import(stream);
            }
        }
        /// <summary>
        /// Preview path: UpdateDocument(false) fills answered tokens and leaves unanswered ones as
        /// written. Then, if the published .docx exists and neither it nor its PDF is open
        /// elsewhere, Word converts it and the PDF is loaded. Callers run it through Task.Run, so
        /// it works off the UI thread.
        /// </summary>
        private async Task Refresh_Preview()
        {
            log.Info("[Create]: [Refresh Preview]: Refresh the document preview for " + SelectedSavedProject.ProjectName);
            // UpdateDocument runs before the paths are built, so the .docx converted below is the
            // freshly filled one.
            UpdateDocument(false);

            // These names match the path in the SelectedSavedProject setter and the output path in
            // UpdateDocument.
            string tempFileName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".docx");
            string tempPDFName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".pdf");

            // If UpdateDocument stopped before writing and no file exists from an earlier run,
            // nothing is converted or loaded.
            if (File.Exists(tempFileName))
            {
                // Either file being open elsewhere stops the preview with a popup; nothing is
                // converted or loaded.
                if (FileControl.FileIsOpen(tempFileName))
                {
                    MainVm.PopupErrorMessage = "Please close the the word document";
                    log.Error("[Create]: " + MainVm.PopupErrorMessage);
                    return;
                }
                if (FileControl.FileIsOpen(tempPDFName))
                {
                    MainVm.PopupErrorMessage = "Please close the the pdf document";
                    log.Error("[Create]: " + MainVm.PopupErrorMessage);
                    return;
                }
                DocXToPDF(tempFileName, tempPDFName);

                LoadPdfDocument(tempPDFName);

            }
        }
        /// <summary>
        /// Final path: UpdateDocument(true) writes {Remove} in place of every unanswered token,
        /// RemoveRemainingTokens strips those marks from the saved .docx, and the cleaned file is
        /// converted and loaded. Unlike Refresh_Preview there is no existence check, so a missing
        /// .docx makes RemoveRemainingTokens throw.
        /// </summary>
        private async Task Preview_Final()
        {
            log.Info("[Create]: [Preview Final]: Refresh the document final preview for " + SelectedSavedProject.ProjectName);
            UpdateDocument(true);

            string tempFileName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".docx");
            string tempPDFName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".pdf");

            if (FileControl.FileIsOpen(tempFileName))
            {
                MainVm.PopupErrorMessage = "Please close the the word document";
                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                return;
            }
            if (FileControl.FileIsOpen(tempPDFName))
            {
                MainVm.PopupErrorMessage = "Please close the the word document";
                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                return;
            }
            // Removes the remaining fields that are not being replaced
            RemoveRemainingTokens(tempFileName);
            // Converts to a pdf
            DocXToPDF(tempFileName, tempPDFName);
            //Loads
            LoadPdfDocument(tempPDFName);
        }
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value, () => IsBusy);
        }
        /// <summary>
        /// The parameter is the title of the subsection being saved.
        /// </summary>
        public ICommand SaveProjectSection
        {
            get
            {
                if (_saveProjectSection == null)
                {
                    _saveProjectSection = new RelayCommand(param => Save_Project_Section(param), param => true);
                }
                return _saveProjectSection;
            }
        }
        /// <summary>
        /// Saves the project through FileControl with the subsection title, revalidates only that
        /// subsection, refreshes the classification and resets the section flags from all
        /// subsections' counts. Other subsections keep the counts from their last validation. A
        /// title with no match gives null, which ValidateSubSection skips.
        /// </summary>
        private void Save_Project_Section(object subSectionName)
        {
            log.Info("[Create]: [Save Projection Section]: Save the section subection and validate for errors");
            // The save runs before validation, so a subsection is written even when it still has
            // errors.
            FileControl.SaveProject(SelectedSavedProject, subSectionName.ToString());
            ProjectSubSection tempSection = SelectedSection.SubSections.FirstOrDefault(p => p.Title == subSectionName.ToString());
            ValidateSubSection(tempSection);
            MainVm.CheckOverallClassification(SelectedSavedProject);
            if (SelectedSection.SubSections.Any(p => p.SubSectionErrorCount > 0))
            {
                SelectedSection.SectionHasErrors = true;
                SelectedSection.IsComplete = false;
            }
            else
            {
                SelectedSection.SectionHasErrors = false;
                SelectedSection.IsComplete = true;
            }
        }
        /// <summary>
        /// Both save commands call Save_Project with a fixed boolean; the view's command parameter
        /// is ignored.
        /// </summary>
        public ICommand SaveProject
        {
            get
            {
                if (_saveProject == null)
                {
                    _saveProject = new RelayCommand(param => Save_Project(false), param => true);
                }
                return _saveProject;
            }
        }
        public ICommand SaveProjectAndClose
        {
            get
            {
                if (_saveProjectAndClose == null)
                {
                    _saveProjectAndClose = new RelayCommand(param => Save_Project(true), param => true);
                }
                return _saveProjectAndClose;
            }
        }
        /// <summary>
        /// A boxed true prints as "True", which matches "TRUE" after ToUpper, so
        /// SaveProjectAndClose closes the editor and SaveProject keeps it open. Both then save and
        /// refresh the classification. The null check never skips for these two callers, since they
        /// always pass a bool.
        /// </summary>
        private void Save_Project(object close)
        {
            log.Info("[Create]: [Save Project]: save project: " + SelectedSavedProject.ProjectName);
            if (close != null)
            {
                if (close.ToString().ToUpper() == "true".ToUpper())
                {
                    EditingProject = false;
                }
                else
                {
                    EditingProject = true;
                }

                FileControl.SaveProject(SelectedSavedProject);
                MainVm.CheckOverallClassification(SelectedSavedProject);
            }
        }
        /// <summary>
        /// Runs OpenDocument off the UI thread with IsBusy set for its whole run.
        /// </summary>
        public ICommand OpenWordDocument
        {
            get
            {
                if (_openWordDocument == null)
                {
                    _openWordDocument = new AsyncCommand(async () =>
                    {
                        IsBusy = true;
                        await Task.Run(() => OpenDocument());
                        IsBusy = false;
                    });
                }
                return _openWordDocument;
            }
        }
        /// <summary>
        /// Builds the final document as Preview_Final does and strips the {Remove} marks, then
        /// opens the .docx in a new visible Word instance.
        /// </summary>
        private async Task OpenDocument()
        {
            log.Info("[Create]: [Open Document]: Open document preview for: " + SelectedSavedProject.ProjectName);
            UpdateDocument(true);

            string tempFileName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".docx");
            string tempPDFName = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".pdf");

            // Either file being open stops before the marks are stripped, so the .docx keeps its
            // {Remove} marks until a later run.
            if (FileControl.FileIsOpen(tempFileName))
            {
                MainVm.PopupErrorMessage = "Please close the the word document";
                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                return;
            }
            if (FileControl.FileIsOpen(tempPDFName))
            {
                MainVm.PopupErrorMessage = "Please close the the word document";
                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                return;
            }

            // Marks written by UpdateDocument(true) are stripped before Word shows the file.
            RemoveRemainingTokens(tempFileName);

            if (SelectedSavedProject != null)
            {
                if (!FileControl.FileIsOpen(tempFileName))
                {
                    // The Word instance is made visible and the document is left open; nothing
                    // here closes Word.
                    Microsoft.Office.Interop.Word.Application wordapplication = new Microsoft.Office.Interop.Word.ApplicationClass();
                    wordapplication.Visible = true;
                    var wdDocuments = wordapplication.Documents;
                    Microsoft.Office.Interop.Word.Document wddocument;
                    object filepath = tempFileName;
                    wddocument = wdDocuments.Open(ref filepath);
                }
            }
        }
        /// <summary>
        /// Regenerates the published .docx for the selected project. It checks that the template
        /// and output are not open and that the template exists, copies the template to the output,
        /// then replaces tokens control by control in SortOrder order. With RemoveTokens true,
        /// unanswered tokens become the literal {Remove}, which RemoveRemainingTokens later strips;
        /// with it false they stay in the document. Each early return sets PopupErrorMessage and
        /// leaves the previous output file as it was.
        /// </summary>
        private void UpdateDocument(bool RemoveTokens)
        {
            log.Info("[Create]: [Update Document]: Update document for: " + SelectedSavedProject.ProjectName);
            string inputFilePath = Path.Combine(Settings.Default.FileSaveLocation, "Temp", SelectedSavedProject.WizardTemplate.Type + ".docx");
            string templateFilePath = Path.Combine(Settings.Default.FileSaveLocation, "TemplateDoc", SelectedSavedProject.WizardTemplate.Type + ".docx");
            string outputFilePath = Path.Combine(Settings.Default.FileSaveLocation, "PublishedDocuments", SelectedSavedProject.WizardTemplate.Type + "-" + RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(SelectedSavedProject.ProjectName) + ".docx");

            if (FileControl.FileIsOpen(templateFilePath))
            {
                MainVm.PopupErrorMessage = "Please close the template file for this document";
                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                return;
            }
            if (FileControl.FileIsOpen(outputFilePath))
            {
                MainVm.PopupErrorMessage = "Please close the word document before updating";
                log.Error("[Create]: " + MainVm.PopupErrorMessage);
                return;
            }

            // Without a template the popup is set but nothing is logged, and any earlier output
            // file remains.
            if (!File.Exists(templateFilePath))
            {
                MainVm.PopupErrorMessage = "There is no Document Template to preview";
                return;
            }

            // The output is overwritten from the template each time, so every run starts from
            // unfilled tokens and not from the last run's filled document.
            File.Copy(templateFilePath, outputFilePath, true);
            WmlDocument templateDoc = new WmlDocument(templateFilePath);
            templateDoc.SaveAs(outputFilePath);
            // doc is an in-memory WmlDocument; each SearchAndReplace returns a new one, which is
            // why every result is assigned back to doc.
            WmlDocument doc = new WmlDocument(outputFilePath);
            foreach (var section in SelectedSavedProject.WizardTemplate.Sections.OrderBy(p => p.SortOrder))
            {
                foreach (var subSect in section.SubSections.OrderBy(p => p.SortOrder))
                {
                    if (subSect.Controls != null)
                    {
                        foreach (var control in subSect.Controls.OrderBy(p => p.SortOrder))
                        {
                            if (control != null)
                            {
                                switch (control.ControlType)
                                {
                                    case ControlType.TextBox:
                                        if (!string.IsNullOrEmpty(control.UserInput))
                                        {
                                            // The final true argument makes the match
                                            // case-sensitive, so the token must appear in the
                                            // template exactly as ReplaceToken spells it.
                                            doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInput, true);

                                        }
                                        else if (RemoveTokens)
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, "{Remove}", true);
                                        }
                                        break;
                                    // Rich text arrives as XAML from the editor. It is converted
                                    // to a .docx in memory, and each top-level paragraph and run
                                    // gets default paragraph properties, spacing, font and size
                                    // where they are missing. The result then replaces the
                                    // paragraph holding the token as an altChunk, which Word
                                    // merges into the body when it opens the file.
                                    case ControlType.RichText:
                                        if (!string.IsNullOrEmpty(control.UserInputRichText))
                                        {
                                            try
                                            {
                                                // Load the rich text editor content and convert it to a docx in memory
                                                Telerik.Windows.Documents.FormatProviders.Xaml.XamlFormatProvider xaml = new Telerik.Windows.Documents.FormatProviders.Xaml.XamlFormatProvider();
                                                Telerik.Windows.Documents.Model.RadDocument radDocument = xaml.Import(control.UserInputRichText);
                                                using (MemoryStream richTextStream = new MemoryStream())
                                                {
                                                    Telerik.Windows.Documents.FormatProviders.OpenXml.Docx.DocxFormatProvider docx = new Telerik.Windows.Documents.FormatProviders.OpenXml.Docx.DocxFormatProvider();
                                                    docx.Export(radDocument, richTextStream);

                                                    // Rewinds the stream so the package is opened from
                                                    // the start of the exported bytes.
                                                    richTextStream.Position = 0;
                                                    using (WordprocessingDocument richTextDoc = WordprocessingDocument.Open(richTextStream, true))
                                                    {
                                                        foreach (var paragraph in richTextDoc.MainDocumentPart.Document.Body.Elements<Paragraph>())
                                                        {
                                                            var styleDefinitionsPart = richTextDoc.MainDocumentPart.StyleDefinitionsPart;
                                                            var styles = styleDefinitionsPart.Styles;

                                                            RunProperties defaultRunProps = ExtractDefaultRunProperties(styles);
                                                            ParagraphProperties defaultParaProps = ExtractDefaultParagraphProperties(styles);
                                                            SpacingBetweenLines defaultSpacing = ExtractDefaultSpacing(styles);

                                                            // If paragraph missing styling, assign from docDefaults
                                                            if (paragraph.ParagraphProperties == null)
                                                            {
                                                                // A paragraph with no properties gets a clone of the
                                                                // defaults; cloning is needed because an Open XML
                                                                // element can have only one parent.
                                                                paragraph.ParagraphProperties = defaultParaProps.CloneNode(true) as ParagraphProperties;
                                                            }
                                                            if (paragraph.ParagraphProperties.SpacingBetweenLines == null && defaultSpacing != null)
                                                            {
                                                                paragraph.ParagraphProperties.SpacingBetweenLines = defaultSpacing.CloneNode(true) as SpacingBetweenLines;
                                                            }

                                                            // Ensure run has font styling
                                                            foreach (var run in paragraph.Elements<Run>())
                                                            {
                                                                if (run.RunProperties == null)
                                                                {
                                                                    run.RunProperties = defaultRunProps.CloneNode(true) as RunProperties;
                                                                }

                                                                // The Ascii font falls back to Times New Roman only
                                                                // when RunFonts is missing; a RunFonts with no Ascii
                                                                // gives null, and the font is then left as is. The
                                                                // size falls back to 24 half-points, which is 12 pt.
                                                                string fontFamily = GetEffectiveFontFamily(run.RunProperties);
                                                                DocumentFormat.OpenXml.Wordprocessing.FontSize fontSize = GetEffectiveFontSize(run.RunProperties);

                                                                //Ensure that the font and size of the editor rtb matches the template and font size
                                                                var runProps = run.RunProperties;
                                                                if (fontFamily != null)
                                                                {
                                                                    // The new RunFonts carries only Ascii, so any
                                                                    // HighAnsi, East Asian or complex-script font the
                                                                    // run had is dropped.
                                                                    runProps.RunFonts = new RunFonts { Ascii = fontFamily };
                                                                }
                                                                if (fontSize != null)
                                                                {
                                                                    runProps.FontSize = new DocumentFormat.OpenXml.Wordprocessing.FontSize() { Val = fontSize.Val };
                                                                }
                                                                run.RunProperties = runProps;


                                                            }
                                                        }
                                                        // A missing token throws from the helper; it is
                                                        // logged, this control is skipped, and doc keeps its
                                                        // earlier value.
                                                        try
                                                        {
                                                            doc = AltChunkHelper.InsertAltChunkAtPlaceholder(doc, richTextDoc, control.ReplaceToken);
                                                            doc.Save();
                                                        }
                                                        catch (Exception)
                                                        {
                                                            log.Error("[Create]: [Insert Alt Chunk]: Target document does not contain the following replace token: " + control.ReplaceToken);
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // Any other failure in the conversion shows a
                                                // message box and is rethrown, ending the whole
                                                // update before the final SaveAs.
                                                System.Windows.MessageBox.Show(e.InnerException.ToString());
                                                throw;
                                            }
                                        }
                                        else if (RemoveTokens)
                                        {
                                            // Unlike the other types, this branch checks that
                                            // ReplaceToken is non-empty before replacing.
                                            if (!string.IsNullOrEmpty(control.ReplaceToken))
                                            {
                                                doc = doc.SearchAndReplace(control.ReplaceToken, "{Remove}", true);
                                                doc.Save();
                                            }
                                        }
                                        break;

                                    case ControlType.Image:
                                        // A whitespace-only image string counts as no image.
                                        if (!string.IsNullOrWhiteSpace(control.UserSelectedImage))
                                        {
                                            // The image part is added to an in-memory copy, and the
                                            // token is swapped for a drawing element in that same
                                            // copy, so the relationship ID in the drawing XML points
                                            // to a part in the same package.
                                            using (var mem = new OpenXmlMemoryStreamDocument(doc))
                                            {
                                                var wdDoc = mem.GetWordprocessingDocument();
                                                // imgString is the full drawing markup from
                                                // AddImageToBody; by now the image part has already
                                                // been added to wdDoc.
                                                var imgString = ReplaceTokenWithImage(wdDoc, control.UserSelectedImage);
                                                // Each Text element containing the token loses the
                                                // token text and gets the drawing right after it in
                                                // the same run, so every occurrence shows the image.
                                                // The list is taken first because the loop inserts
                                                // siblings while iterating. A token split across
                                                // several Text elements is not matched.
                                                foreach (var tokenText in wdDoc.MainDocumentPart.Document.Descendants<DocumentFormat.OpenXml.Wordprocessing.Text>().Where(t => !string.IsNullOrEmpty(control.ReplaceToken) && t.Text.Contains(control.ReplaceToken)).ToList())
                                                {
                                                    tokenText.Text = tokenText.Text.Replace(control.ReplaceToken, "");
                                                    tokenText.InsertAfterSelf(new Drawing(imgString));
                                                }
                                                wdDoc.MainDocumentPart.Document.Save();
                                                // Changes made through wdDoc reach doc only through
                                                // this call.
                                                doc = mem.GetModifiedWmlDocument();

                                                if (wdDoc != null)
                                                {
                                                    wdDoc = null;
                                                }
                                            }
                                        }
                                        else if (RemoveTokens)
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, "{Remove}", true);
                                        }
                                        break;

                                    case ControlType.DropDown:
                                        if (control.UserInputOption != null)
                                        {
                                            // An option whose Value is empty leaves the token
                                            // untouched even in final mode, because the else
                                            // branch covers only a null option.
                                            if (control.UserInputOption.Value != "")
                                            {
                                                doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInputOption.Value, true);
                                            }
                                        }
                                        else if (RemoveTokens)
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, "{Remove}", true);
                                        }
                                        break;

                                    // Dates are always written: Short and unknown formats use the
                                    // current culture's short date, while Long uses the full month
                                    // name, a two-digit day and a four-digit year.
                                    case ControlType.DatePicker:
                                        var date = control.UserInputDate;
                                        if (control.DateFormat == "Short")
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInputDate.ToShortDateString(), true);
                                        }
                                        else if (control.DateFormat == "Long")
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInputDate.ToString("MMMM dd, yyyy"), true);
                                        }
                                        else
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInputDate.ToShortDateString(), true);
                                        }
                                        break;

                                    case ControlType.RadioButton:
                                        if (control.UserInputOption != null)
                                        {
                                            if (control.UserInputOption.Value != "")
                                            {
                                                doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInputOption.Value, true);
                                            }
                                        }
                                        else if (RemoveTokens)
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, "{Remove}", true);
                                        }
                                        break;

                                    case ControlType.CheckBox:
                                        // Any non-empty checked-option text replaces the token as
                                        // written.
                                        if (control.UserInputCheckedOption != "")
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, control.UserInputCheckedOption, true);
                                        }
                                        else if (RemoveTokens)
                                        {
                                            doc = doc.SearchAndReplace(control.ReplaceToken, "{Remove}", true);
                                        }
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            // Writes the filled document over the output file.
            doc.SaveAs(outputFilePath);
        }
        #region RTB Testing

        /// <summary>
        /// Returns a clone of docDefaults' run properties, or empty RunProperties when the styles
        /// have none, so the caller can attach it without a parent conflict.
        /// </summary>
        static RunProperties ExtractDefaultRunProperties(Styles styles)
        {
            DocDefaults docDefaults = styles.Elements<DocDefaults>().FirstOrDefault();
            return docDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle?.CloneNode(true) as RunProperties ?? new RunProperties();
        }

        /// <summary>
        /// Returns a clone of docDefaults' paragraph properties, or empty ParagraphProperties when
        /// there are none.
        /// </summary>
        static ParagraphProperties ExtractDefaultParagraphProperties(Styles styles)
        {
            DocDefaults docDefaults = styles.Elements<DocDefaults>().FirstOrDefault();
            return docDefaults?.ParagraphPropertiesDefault?.ParagraphPropertiesBaseStyle?.CloneNode(true) as ParagraphProperties ?? new ParagraphProperties();
        }
        static SpacingBetweenLines ExtractDefaultSpacing(Styles styles)
        {
            var docDefaults = styles.DocDefaults;
            if (docDefaults?.ParagraphPropertiesDefault?.ParagraphPropertiesBaseStyle != null)
            {
                return docDefaults.ParagraphPropertiesDefault.ParagraphPropertiesBaseStyle.SpacingBetweenLines;
            }
            return new SpacingBetweenLines
            {
                Before = "0",
                After = "0",
                Line = "240",
                LineRule = LineSpacingRuleValues.Auto
            };
        }
        /// <summary>
        /// Reads the run's Ascii font, falling back to Times New Roman only when RunFonts is
        /// absent.
        /// </summary>
        static string GetEffectiveFontFamily(RunProperties runProps)
        {
            if (runProps?.RunFonts != null)
            {
                return runProps.RunFonts.Ascii;
            }
            return "Times New Roman"; // Default font
        }
        /// <summary>
        /// FontSize values are half-points, so the fallback of 24 is 12 pt.
        /// </summary>
        static DocumentFormat.OpenXml.Wordprocessing.FontSize GetEffectiveFontSize(RunProperties runProps)
        {
            if (runProps?.FontSize != null)
            {
                return runProps.FontSize;
            }
            return new DocumentFormat.OpenXml.Wordprocessing.FontSize() { Val = "24" }; // Default 12pt
        }
        /// <summary>
        /// Adds the Base64 image to the document and returns the drawing markup that references it.
        /// </summary>
        static string ReplaceTokenWithImage(WordprocessingDocument wordDoc, string base64String)
        {
            string rId = InsertImage(wordDoc.MainDocumentPart, base64String);

            return rId;
        }
        /// <summary>
        /// Same as ReplaceTokenWithImage, but for an image part taken from another document.
        /// </summary>
        static string ReplaceTokenWithImageFromRTB(WordprocessingDocument wordDoc, ImagePart imagePart)
        {
            string rId = InsertImageFromRTB(wordDoc.MainDocumentPart, imagePart);

            return rId;
        }
        /// <summary>
        /// Decodes the Base64 string, reads the pixel size with System.Drawing, then adds the bytes
        /// as a JPEG-typed image part and builds the drawing from its relationship ID. An invalid
        /// Base64 string throws FormatException before anything is added.
        /// </summary>
        static string InsertImage(MainDocumentPart mainPart, string base64String)
        {
            byte[] imageBytes = Convert.FromBase64String(base64String);
            ImagePart imagePart = null;

            // Read the image dimensions, then dispose of the image
            long originalWidthPixels;
            long originalHeightPixels;
            using (var ms = new MemoryStream(imageBytes))
            {
                var image = System.Drawing.Image.FromStream(ms);
                originalWidthPixels = image.Width;
                originalHeightPixels = image.Height;
                image.Dispose(); // Dispose the image after getting dimensions
            }

            // Add the image part to the main document part
            using (var imageStream = new MemoryStream(imageBytes))
            {
                // The relationship ID returned below is valid only inside the package that owns
                // mainPart.
                imagePart = mainPart.AddImagePart(ImagePartType.Jpeg);
                imagePart.FeedData(imageStream);


                string relTargetId = mainPart.GetIdOfPart(imagePart);
                return AddImageToBody(relTargetId, originalWidthPixels, originalHeightPixels);

            }
        }
        /// <summary>
        /// Copies an existing image part's bytes into a new image part of mainPart, reads the pixel
        /// size, and builds the drawing with AddImageFromRTBToBody. The 400 by 400 starting size is
        /// always replaced by the real one.
        /// </summary>
        static string InsertImageFromRTB(MainDocumentPart mainPart, ImagePart myImage)
        {
            long originalWidthPixels = 400;
            long originalHeightPixels = 400;
            byte[] imageBytes;
            using (var stream = myImage.GetStream())
            {
                // Copy the image data into a byte array
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    imageBytes = ms.ToArray();
                }
                // Get the width and height in pixels
                var image = System.Drawing.Image.FromStream(new MemoryStream(imageBytes));
                originalWidthPixels = image.Width;
                originalHeightPixels = image.Height;
                image.Dispose(); // Dispose the image after getting dimensions

                ImagePart newImagePart = null;
                // Add the image part to the main document part
                using (var imageStream = new MemoryStream(imageBytes))
                {
                    newImagePart = mainPart.AddImagePart(ImagePartType.Jpeg);
                    newImagePart.FeedData(imageStream);


                    string relTargetId = mainPart.GetIdOfPart(newImagePart);
                    return AddImageFromRTBToBody(relTargetId, originalWidthPixels, originalHeightPixels);

                }
            }
        }
        /// <summary>
        /// Builds the inline drawing for an image. Both branches set the intermediate width to 6
        /// inches in EMUs (5486400), with height by aspect ratio. The final extent is the page
        /// width 7772400 less two 1-inch margins, 5943600 EMUs or 6.5 inches, so the image is
        /// always 6.5 inches wide. For an 800 by 600 image the height is 0.75 of that, 4457700
        /// EMUs.
        /// </summary>
        static string AddImageToBody(string relationshipId, long originalWidthPixels, long originalHeightPixels)
        {
            const long maxWidthEMU = (long)(6.0 * 914400L); // 6 inches in EMUs

            // Calculate aspect ratio
            double aspectRatio = (double)originalHeightPixels / originalWidthPixels;

            // Check if the image width exceeds 6 inches
            if (originalWidthPixels > maxWidthEMU)
            {
                // Adjust the width to fit within the maximum width
                originalWidthPixels = maxWidthEMU;

                // Calculate new height to maintain aspect ratio
                originalHeightPixels = (long)(maxWidthEMU * aspectRatio);
            }
            else
            {
                // Set default dimensions if width is less than 6 inches
                originalWidthPixels = maxWidthEMU;
                originalHeightPixels = (long)(maxWidthEMU * aspectRatio);
            }

            long horizontalMarginEMU = (long)(1.0 * 914400L); // 1 inch in EMUs
            long verticalMarginEMU = (long)(1.0 * 914400L); // 1 inch in EMUs

            // Max width of the page (assuming standard page width)
            long maxPageWidthEMU = 7772400;

            // Calculate maximum allowable image width considering both horizontal margins
            long maxImageWidthEMU = maxPageWidthEMU - horizontalMarginEMU - verticalMarginEMU;

            // Calculate new image dimensions maintaining the aspect ratio
            long originalWidthEMU = originalWidthPixels * 914400L / 96;
            // At 914400 EMUs per inch and 96 pixels per inch there are 9525 EMUs per pixel; these
            // products stay well inside a long.
            long originalHeightEMU = originalHeightPixels * 914400L / 96;
            // Scales height by the same factor as width: height EMUs times 5943600 over width
            // EMUs.
            long newHeightEMU = originalHeightEMU * maxImageWidthEMU / originalWidthEMU;

            var element =
                 new Drawing(
                     new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent() { Cx = maxImageWidthEMU, Cy = newHeightEMU },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
                         {
                             LeftEdge = 0L,
                             TopEdge = 0L,
                             RightEdge = 0L,
                             BottomEdge = 0L
                         },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties()
                         {
                             Id = (UInt32Value)1U,
                             Name = "Image Name"
                         },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(
                             new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks() { NoChangeAspect = true }),
                         new DocumentFormat.OpenXml.Drawing.Graphic(
                             new DocumentFormat.OpenXml.Drawing.GraphicData(
                                 new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                     new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
                                         {
                                             Id = (UInt32Value)0U,
                                             Name = "New Image"
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                     new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                         new DocumentFormat.OpenXml.Drawing.Blip()
                                         {
                                             Embed = relationshipId
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Stretch(
                                             new DocumentFormat.OpenXml.Drawing.FillRectangle())),
                                     new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                         new DocumentFormat.OpenXml.Drawing.Transform2D(
                                             new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                             new DocumentFormat.OpenXml.Drawing.Extents() { Cx = maxImageWidthEMU, Cy = newHeightEMU }),
                                         new DocumentFormat.OpenXml.Drawing.PresetGeometry(
                                             new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                                         )
                                         { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }))
                             )
                             { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                     )
                     {
                         DistanceFromTop = (UInt32Value)0U,
                         DistanceFromBottom = (UInt32Value)0U,
                         DistanceFromLeft = (UInt32Value)0U,
                         DistanceFromRight = (UInt32Value)0U,
                         EditId = "50D07946"
                     });
            // Returns the whole w:drawing element as markup. UpdateDocument builds a drawing
            // element from this string in place of the control's token.
            return element.OuterXml;
        }
        /// <summary>
        /// Same layout as AddImageToBody, but uses the real pixel size: an 800 by 600 image is
        /// 7620000 by 5715000 EMUs, scaled to 5943600 wide and 4457700 high. It returns InnerXml,
        /// the drawing's child markup without the w:drawing element itself, unlike AddImageToBody.
        /// A zero width makes the long division throw.
        /// </summary>
        static string AddImageFromRTBToBody(string relationshipId, long originalWidthPixels, long originalHeightPixels)
        {
            long horizontalMarginEMU = (long)(1.0 * 914400L); // 1 inch in EMUs
            long verticalMarginEMU = (long)(1.0 * 914400L); // 1 inch in EMUs

            // Max width of the page (assuming standard page width)
            long maxPageWidthEMU = 7772400;

            // Calculate maximum allowable image width considering both horizontal margins
            long maxImageWidthEMU = maxPageWidthEMU - horizontalMarginEMU - verticalMarginEMU;

            // Calculate new image dimensions maintaining the aspect ratio
            long originalWidthEMU = originalWidthPixels * 914400L / 96;
            // The width in EMUs is the divisor below, so it must be non-zero.
            long originalHeightEMU = originalHeightPixels * 914400L / 96;
            long newHeightEMU = originalHeightEMU * maxImageWidthEMU / originalWidthEMU;

            var element =
                 new Drawing(
                     new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent() { Cx = maxImageWidthEMU, Cy = newHeightEMU },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
                         {
                             LeftEdge = 0L,
                             TopEdge = 0L,
                             RightEdge = 0L,
                             BottomEdge = 0L
                         },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties()
                         {
                             Id = (UInt32Value)1U,
                             Name = "Image Name"
                         },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(
                             new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks() { NoChangeAspect = true }),
                         new DocumentFormat.OpenXml.Drawing.Graphic(
                             new DocumentFormat.OpenXml.Drawing.GraphicData(
                                 new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                     new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
                                         {
                                             Id = (UInt32Value)0U,
                                             Name = "New Image"
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                     new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                         new DocumentFormat.OpenXml.Drawing.Blip()
                                         {
                                             Embed = relationshipId
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Stretch(
                                             new DocumentFormat.OpenXml.Drawing.FillRectangle())),
                                     new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                         new DocumentFormat.OpenXml.Drawing.Transform2D(
                                             new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                             new DocumentFormat.OpenXml.Drawing.Extents() { Cx = maxImageWidthEMU, Cy = newHeightEMU }),
                                         new DocumentFormat.OpenXml.Drawing.PresetGeometry(
                                             new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                                         )
                                         { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }))
                             )
                             { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                     )
                     {
                         DistanceFromTop = (UInt32Value)0U,
                         DistanceFromBottom = (UInt32Value)0U,
                         DistanceFromLeft = (UInt32Value)0U,
                         DistanceFromRight = (UInt32Value)0U,
                         EditId = "50D07946"
                     });
            return element.InnerXml;
        }

        /// <summary>
        /// Strips the {Remove} marks that UpdateDocument(true) wrote into the saved .docx.
        /// </summary>
        private void RemoveRemainingTokens(string filePath)
        {
            RemoveStringFromDocument(filePath);
        }

        /// <summary>
        /// Opens the file for editing and scans only paragraphs that are direct children of the
        /// body, so tables, headers and footers are not touched; then it saves the main part.
        /// </summary>
        static void RemoveStringFromDocument(string filePath)
        {
            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(filePath, true))
            {
                Body body = wordDoc.MainDocumentPart.Document.Body;

                // Iterate through all paragraphs in the document
                var paragraphs = body.Elements<Paragraph>().ToList();
                foreach (var paragraph in paragraphs)
                {
                    RemoveStringFromParagraph(paragraph);
                }

                // Save the changes to the document
                wordDoc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// For each run, removes {Remove} from its first Text element and trims what remains, so "
        /// {Remove} " becomes an empty string. Runs whose field code contains PAGE or NUMPAGES,
        /// which also matches names such as PAGEREF, are left alone. Only the first Text of a run
        /// is checked, and the paragraph itself remains.
        /// </summary>
        static void RemoveStringFromParagraph(Paragraph paragraph)
        {
            // Iterate through runs within the paragraph
            var runs = paragraph.Elements<DocumentFormat.OpenXml.Wordprocessing.Run>().ToList();
            foreach (var run in runs)
            {
                // Check If Page Number, preserve it
                var fieldCode = run.Elements<DocumentFormat.OpenXml.Wordprocessing.FieldCode>().FirstOrDefault();
                if (fieldCode == null || (!fieldCode.InnerText.Contains("PAGE") && !fieldCode.InnerText.Contains("NUMPAGES")))
                {
                    // Check the first text element within the run
                    var text = run.Elements<DocumentFormat.OpenXml.Wordprocessing.Text>().FirstOrDefault();
                    // Check if the text contains the specified string
                    if (text != null && text.Text.Contains("{Remove}"))
                    {
                        // Replace the target string with an empty string
                        text.Text = text.Text.Replace("{Remove}", "").Trim();
                    }
                }
            }
        }
        /// <summary>
        /// Puts one .docx inside another as an altChunk part, which Word merges into the body when
        /// it opens the file.
        /// </summary>
        public static class AltChunkHelper
        {
            /// <summary>
            /// Copies the target bytes into a memory stream, opens them, adds the source document
            /// as an altChunk part with a fresh ID, and replaces the first paragraph whose text
            /// contains the placeholder with an altChunk element. The whole paragraph goes,
            /// including any other text in it. A missing placeholder throws
            /// InvalidOperationException; the in-memory package is discarded, so the caller's
            /// document is unchanged.
            /// </summary>
            public static WmlDocument InsertAltChunkAtPlaceholder(WmlDocument targetDoc, WordprocessingDocument sourceDoc, string placeholderText)
            {
                // Open target in memory
                using (var targetStream = new MemoryStream())
                {
                    targetStream.Write(targetDoc.DocumentByteArray, 0, targetDoc.DocumentByteArray.Length);

                    // The bytes are read back only after this using block ends, because disposing
                    // the package is what writes the changes into targetStream.
                    using (WordprocessingDocument targetWordDoc = WordprocessingDocument.Open(targetStream, true))
                    {
                        MainDocumentPart mainPart = targetWordDoc.MainDocumentPart ?? throw new InvalidOperationException("Target missing MainDocumentPart.");
                        Body body = mainPart.Document.Body;

                        // InnerText joins all runs of a paragraph, so a token split across runs is
                        // still found here, unlike in the image replacement.
                        var placeholder = body.Descendants<Paragraph>().FirstOrDefault(p => p.InnerText != null && p.InnerText.Contains(placeholderText));


                        // The GUID in "N" form gives 32 hex digits, which keeps the relationship
                        // ID unique when several rich-text controls are inserted into one
                        // document.
                        string relId = "altChunkId_" + Guid.NewGuid().ToString("N");
                        AlternativeFormatImportPart altChunkPart = mainPart.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.WordprocessingML, relId);

                        // *** KEY STEP: Serialize only the subdoc bytes ***
                        // sourceDoc here is the *subdoc* input (the Word file you want to insert)
                        using (var subStream = new MemoryStream())
                        {
                            sourceDoc.Clone(subStream); // writes the subdoc bytes
                            subStream.Position = 0;
                            altChunkPart.FeedData(subStream);
                        }

                        if (placeholder == null)
                        {
                            throw new System.InvalidOperationException($"Placeholder '{placeholderText}' not found in target document.");
                        }

                        var altChunk = new AltChunk { Id = relId };


                        // Inserting before removing keeps the altChunk at the placeholder's
                        // position in the body.
                        placeholder.InsertAfterSelf(altChunk);
                        placeholder.Remove();
                        // Save changes to the package (important)
                        mainPart.Document.Save();
                    }

                    // Return as WmlDocument (in-memory convenient)
                    return new WmlDocument("UpdatedDoc.docx", targetStream.ToArray());
                }
            }
        }

        #endregion
    }
}
