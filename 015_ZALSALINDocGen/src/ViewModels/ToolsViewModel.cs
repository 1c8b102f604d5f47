/*
 * Backs the tools screen where templates and help pages are edited. Templates are read from JSON
 * files into AllTemplates. A chain of selection setters then fills the lists below: choosing a
 * template fills its sections, a section its subsections, a subsection its controls, and a control
 * its options, each time selecting the first item by SortOrder. The add, delete, copy, paste and
 * move commands change the selected template's object graph, and most of them finish with
 * Save_Template_Async, which assigns missing IDs, writes the file, syncs the parent's lists and
 * reloads. Help pages are filtered either by template link or by document type, since setting one
 * clears the other. In debug mode most writes are repeated into a folder three levels above the
 * working directory.
 */
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Utility;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using IconType = ZALSALIN.DocGen.Utility.Enumerators.IconType;
using HelpDocumentType = ZALSALIN.DocGen.Utility.Enumerators.HelpDocumentType;

namespace ZALSALIN.DocGen.ViewModels
{
    /// <summary>
    /// Every property setter below passes its backing field, the new value and a property
    /// expression to SetProperty from ViewModelBase.
    /// </summary>
    public class ToolsViewModel: ViewModelBase
    {
        /// <summary>
        /// Parent view model, set once in the constructor. This class reads and changes its
        /// Templates, ActiveTemplates, HelpDocumentList, PopupErrorMessage, IsDebug, LoadData and
        /// CreateVm directly and keeps no copies of them, so changes made here are seen by
        /// everything else that holds the parent.
        /// </summary>
        public MainWindowViewModel MainVm { get; set; }

        /// <summary>
        /// Logger obtained for the App type rather than for this class. Most messages written
        /// through it carry a bracketed Tools prefix so they can be told apart.
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(App));

        /// <summary>
        /// Order matters here. Every collection has to exist before LoadTemplates fills
        /// AllTemplates and selects the first template, because that selection cascades into the
        /// section, subsection, control and option lists. The link and group lists are built after
        /// the load because both come from the loaded templates. The help pages start from whatever
        /// MainVm.HelpDocumentList holds at this moment.
        /// </summary>
        public ToolsViewModel(MainWindowViewModel parentVm)
        {
            log.Info("[Tools]: [Start Initialize]: Start loading all items needed for tools");

            MainVm = parentVm;
            AllTemplates = new ObservableCollection<TemplateModel>();
            EditTemplates = new ObservableCollection<TemplateModel>();
            EditSections = new ObservableCollection<Section>();
            EditSubSections = new ObservableCollection<SubSection>();
            EditControls = new ObservableCollection<Control>();
            ControlOptions = new ObservableCollection<ControlOption>();
            DateFormats = new ObservableCollection<string>();
            // These are the two values offered for a control's DateFormat. Add_Control gives every
            // new control the Short value.
            DateFormats.Add("Short");
            DateFormats.Add("Long");

            // Fills AllTemplates and EditTemplates and selects the first template. The template
            // link list and the group list further down both depend on this having run first.
            LoadTemplates();

            // These are two views over the parent's help documents. EditHelpPages keeps the full
            // set for name lookups and duplicate checks. FilteredEditHelpPages is replaced by the
            // link, type and search setters. ToList takes a snapshot of the parent's current
            // items, so pages added later by this class are also added to these collections by
            // hand.
            EditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList());
            FilteredEditHelpPages = new ObservableCollection<HelpDocument>(EditHelpPages.ToList());

            EditingHelpPage = false;
            EditingTemplate = false;
            TemplateLinks = new List<string>();
            TemplateGroups = new List<string>();
            SelectedTabIndex = 0;

            // Picks the first help page before any filter has run. The link selection further down
            // replaces the filtered list, and this choice survives only if the page passes that
            // filter.
            if (_filteredEditHelpPages != null)
            {
                SelectedEditHelpPage = _filteredEditHelpPages.FirstOrDefault();
            }

            if (_templateGroups != null)
            {
                // All goes first so that SelectedTemplateGroup, which is set to the first entry
                // below, starts unfiltered. The group setter treats this exact text as the
                // instruction to show every template.
                _templateGroups.Add("All");
            }

            // Every template Type becomes a possible link target for help pages, in alphabetical
            // order. At this point EditTemplates still holds every loaded template, because no
            // group filter has narrowed it yet.
            foreach (TemplateModel temp in EditTemplates.OrderBy(p => p.Type))
            {
                _templateLinks.Add(temp.Type);
            }

            // Each category is listed once, in sorted order, after All. For example, categories
            // Other, Legal and Other produce the list All, Legal, Other.
            var templateTypes = AllTemplates.Select(p => p.Category).Distinct().OrderBy(p => p);

            foreach (string type in templateTypes)
            {
                _templateGroups.Add(type.ToString());
            }

            // Setting the first link filters the help pages down to those linked to that template
            // Type and clears any document type choice. With no templates loaded the link is null,
            // and the setter then filters nothing.
            SelectedTemplateLink = _templateLinks.FirstOrDefault();

            // This is always All here. Its setter rebuilds EditTemplates from AllTemplates,
            // ordered by category and then by type, which is the same order LoadTemplates
            // produced.
            SelectedTemplateGroup = _templateGroups.FirstOrDefault();

            log.Info("[Tools]: [Finish Initialize]: Everything initially loaded for this the tools.");
        }

        // Property to handle seeing if the user is editing the template
        private bool _editingTemplate;
        /// <summary>
        /// Switches the template editor between preview and edit mode. Most template commands set
        /// it to true after their save, and Save_Template_Async and Delete_Template set it back to
        /// false.
        /// </summary>
        public bool EditingTemplate
        {
            get { return _editingTemplate; }
            set
            {
                SetProperty(ref _editingTemplate, value, () => EditingTemplate);
            }
        }

        // Command to handle enabling template editing user interface controls
        private RelayCommand _editTemplateToggle;
        /// <summary>
        /// Created on first read and cached in its field. Like every RelayCommand in this class,
        /// its can-execute delegate returns true, so the command itself never disables its button.
        /// </summary>
        public ICommand EditTemplateToggle
        {
            get
            {
                return _editTemplateToggle ??= new RelayCommand(param => Edit_Template_Toggle(), param => true);
            }
        }

        private GeometryGroup _iconData;
        /// <summary>
        /// Icon geometry for the selected template. It is looked up from application resources by
        /// the template's IconType name when a template is selected or saved. If the resource found
        /// is not a GeometryGroup, the previous icon stays.
        /// </summary>
        public GeometryGroup IconData 
        { 
            get
            {
                return _iconData;
            }
            set 
            {  
                SetProperty(ref _iconData, value, () => IconData);
            } 
        }

        /// <summary>
        /// Method to handle Editing and Previewing Templates
        /// </summary>
        private void Edit_Template_Toggle()
        {
            // Set it back to preview mode
            if (EditingTemplate)
            {
                EditingTemplate = false;
            }
            // Edit mode
            else
            {
                EditingTemplate = true;
            }
        }

        /// <summary>
        /// Method to load all existing templates
        /// </summary>
        private void LoadTemplates()
        {
            // Templates are stored one per file under TemplateJSON in the configured save folder.
            // If that folder does not exist, AllTemplates stays empty, EditTemplates is empty and
            // no template is selected.
            string path = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON");
            if (Directory.Exists(path))
            {
                // Every file in the folder is read, whatever its extension, and each one is
                // deserialized as a single TemplateModel.
                string[] templateFiles = Directory.GetFiles(path);
                
                foreach (string templateFile in templateFiles)
                {
                    // Directory.GetFiles returns entries that already begin with path.
                    // Path.Combine returns its second argument unchanged when that argument is
                    // rooted.
                    string filePath = Path.Combine(path, templateFile);

                    string fileContent = File.ReadAllText(filePath);

                    // Json.NET returns null for empty content or for a literal null, and the check
                    // below skips those files.
                    var tempTemplate = JsonConvert.DeserializeObject<TemplateModel>(fileContent);

                    if (tempTemplate != null)
                    {
                        // A new TemplateModel is built from the listed properties only. Any
                        // property not named here keeps the value the TemplateModel constructor
                        // gives it.
                        TemplateModel tempToAdd = new TemplateModel()
                        {
                            Description = tempTemplate.Description,
                            IsActive = tempTemplate.IsActive,
                            Sections = tempTemplate.Sections,
                            Name = tempTemplate.Name,
                            Type = tempTemplate.Type,
                            TemplateID = tempTemplate.TemplateID,
                            Category = tempTemplate.Category,
                            IsVisible = tempTemplate.IsVisible,
                            IconType = tempTemplate.IconType,
                        };

                        AllTemplates.Add(tempToAdd);
                    }
                }
            }

            // First order by Template Group, then Template Name
            EditTemplates = new ObservableCollection<TemplateModel>(AllTemplates.OrderBy(p => p.Category).ThenBy(p => p.Type));

            // Selecting the first template fills the section, subsection, control and option lists
            // through the setter chain. It also records OldType, which later saves use to detect a
            // rename.
            if (EditTemplates.Count > 0)
            {
                SelectedEditTemplate = EditTemplates.FirstOrDefault();
            }

            log.Info("[Tools]: [Load Templates]: Everything initially loaded for this the tools.");
        }

        // Static property to allow you to use it in XAML binding back for the view
        public static IEnumerable<ZALSALIN.DocGen.Utility.Enumerators.ControlType> ControlTypes { get { return Enum.GetValues(typeof(ZALSALIN.DocGen.Utility.Enumerators.ControlType)).Cast<ZALSALIN.DocGen.Utility.Enumerators.ControlType>(); } }

        /// <summary>
        /// Lists every IconType value for the icon picker. Each name is also the resource key that
        /// the template icon lookup passes to FindResource.
        /// </summary>
        public static IEnumerable<IconType> IconTypes { get { return Enum.GetValues(typeof(IconType)).Cast<IconType>(); } }

        // Property to hold the help page type selected
        private HelpDocumentType? _selectedHelpPageType;
        /// <summary>
        /// Choosing a document type switches the help page filter from template link to type. It
        /// blanks SelectedTemplateLink, and that setter ignores empty values, so the two setters do
        /// not keep calling each other. Setting this to null does nothing beyond storing it, and
        /// the current filtered list is left as it is.
        /// </summary>
        public HelpDocumentType? SelectedHelpPageType
        {
            get { return _selectedHelpPageType; }
            set
            {
                SetProperty(ref _selectedHelpPageType, value, () => SelectedHelpPageType);
                if (_selectedHelpPageType.HasValue)
                {
                    SelectedTemplateLink = "";
                    if (_searchHelpPage != null)
                    {
                        // Names match case-insensitively because both sides are upper-cased, so a
                        // search for set finds both Setup Guide and Asset List. An empty search
                        // string matches every name. Within a single type the DocType ordering has
                        // no effect, so the list ends up ordered by name.
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.DocType == _selectedHelpPageType && p.DocName.ToUpper().Contains(SearchHelpPage.ToUpper())).OrderBy(p => p.DocType).ThenBy(p => p.DocName));
                    }
                    else
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.DocType == _selectedHelpPageType).OrderBy(p => p.DocType).ThenBy(p => p.DocName));
                    }

                    //Check to see if the doc is visible, if it is not then set to the first visible
                    if (!_filteredEditHelpPages.Contains(SelectedEditHelpPage))
                    {
                        SelectedEditHelpPage = _filteredEditHelpPages.FirstOrDefault();
                    }
                }
            }
        }

        // Property to hold the Template Groups
        private List<string> _templateGroups;
        /// <summary>
        /// Group names for the group picker: All, followed by each distinct template category. The
        /// list is filled only in the constructor.
        /// </summary>
        public List<string> TemplateGroups
        {
            get { return _templateGroups; }
            set
            {
                SetProperty(ref _templateGroups, value, () => TemplateGroups);
            }
        }

        // Property to hold the selected Template Group
        private string _selectedTemplateGroup;
        /// <summary>
        /// Rebuilds EditTemplates from AllTemplates. All keeps every template, and any other value
        /// keeps only the templates whose Category equals it exactly, with case counting. The
        /// selected template is not changed, even when it falls outside the new list.
        /// </summary>
        public string SelectedTemplateGroup
        {
            get { return _selectedTemplateGroup; }
            set
            {
                SetProperty(ref _selectedTemplateGroup, value, () => SelectedTemplateGroup);
                if (_selectedTemplateGroup != null)
                {
                    if (SelectedTemplateGroup == "All")
                    {
                        // First order by Template Group, then Template Name
                        EditTemplates = new ObservableCollection<TemplateModel>(AllTemplates.OrderBy(p => p.Category).ThenBy(p => p.Type));
                    }
                    else
                    {
                        // First only show templates in subsetted category, then order by Template Group, then Template Name
                        EditTemplates = new ObservableCollection<TemplateModel>(AllTemplates.Where(p => p.Category == SelectedTemplateGroup).OrderBy(p => p.Category).ThenBy(p => p.Type));
                    }
                }
            }
        }

        // Property to hold the selected tab index for the tools view
        private int _selectedTabIndex;
        /// <summary>
        /// The tab shown in the tools view. EditHelpPageShortcut sets it to 1 when it jumps to a
        /// help page.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                SetProperty(ref _selectedTabIndex, value, () => SelectedTabIndex);
            }
        }

        // Command to handle jumping to edit the selected help page
        private RelayCommand _jumpToEdit;
        /// <summary>
        /// The command parameter chooses which help page to open. Section opens the selected
        /// section's help page and SubSection opens the selected subsection's contextual help page.
        /// Any other value does nothing.
        /// </summary>
        public ICommand JumpToEdit
        {
            get
            {
                return _jumpToEdit ??= new RelayCommand(param => EditHelpPageShortcut(param), param => true);
            }
        }

        /// <summary>
        /// Method to handle jumping to edit the selected help page
        /// </summary>
        private void EditHelpPageShortcut(object pageType)
        {
            // While a help page is in edit mode the jump is refused, and the popup asks for that
            // page to be saved first.
            if (!EditingHelpPage)
            {
                if (pageType.ToString() == "Section")
                {
                    log.Info("[Tools]: [Edit Help Page Section]: Shortcut jump to edit section help page");
                    // The order matters. First the link filter narrows the list to the current
                    // template's pages, then the search narrows it by name. Only then is the exact
                    // page picked, by name, from the full EditHelpPages list. This branch expects
                    // both a template and a section to be selected. SingleOrDefault throws if two
                    // help pages share that name and gives null when no page has it.
                    SelectedTabIndex = 1;
                    SelectedTemplateLink = SelectedEditTemplate.Type;
                    SearchHelpPage = SelectedEditSection.SectionHelpPage;
                    SelectedEditHelpPage = EditHelpPages.SingleOrDefault(p => p.DocName == SelectedEditSection.SectionHelpPage);
                }

                // Follows the same steps using the selected subsection's ContextualHelpPage, and
                // expects both a template and a subsection to be selected.
                if (pageType.ToString() == "SubSection")
                {
                    log.Info("[Tools]: [Edit Help Page Sub Section]: Shortcut jump to edit a subsection help page");
                    SelectedTabIndex = 1;
                    SelectedTemplateLink = SelectedEditTemplate.Type;
                    SearchHelpPage = SelectedEditSubSection.ContextualHelpPage;
                    SelectedEditHelpPage = EditHelpPages.SingleOrDefault(p => p.DocName == SelectedEditSubSection.ContextualHelpPage);
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Please save the help page you are editing";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Property to hold the Data Formats
        private ObservableCollection<string> _dateFormats;
        public ObservableCollection<string> DateFormats
        {
            get { return _dateFormats; }
            set
            {
                SetProperty(ref _dateFormats, value, () => DateFormats);
            }
        }

        // Collection of all templates
        private ObservableCollection<TemplateModel> _allTemplates;
        /// <summary>
        /// The master list of every template loaded or created in this view model. EditTemplates is
        /// rebuilt from it whenever the group changes, so a template that is added or deleted has
        /// to be added to or removed from both lists.
        /// </summary>
        public ObservableCollection<TemplateModel> AllTemplates
        {
            get { return _allTemplates; }
            set
            {
                SetProperty(ref _allTemplates, value, () => AllTemplates);
            }
        }

        // Collection of all templates that will be edited
        private ObservableCollection<TemplateModel> _editTemplates;
        /// <summary>
        /// The list the template picker shows. It is a sorted and possibly category-filtered
        /// collection holding the same TemplateModel objects as AllTemplates, so an edit made
        /// through it changes the template in AllTemplates too.
        /// </summary>
        public ObservableCollection<TemplateModel> EditTemplates
        {
            get { return _editTemplates; }
            set
            {
                SetProperty(ref _editTemplates, value, () => EditTemplates);
            }
        }

        // Property to hold the selected edit template
        private TemplateModel _selectedEditTemplate;
        /// <summary>
        /// Selecting a template drives the rest of the editor. It refreshes the icon and records
        /// Type as OldType. It then rebuilds EditSections from the template's sections, sorted by
        /// SortOrder, and selects the first one, which in turn fills the subsections, controls and
        /// options. A template with no sections clears all three lower lists and their selections.
        /// Setting null leaves every lower list untouched.
        /// </summary>
        public TemplateModel SelectedEditTemplate
        {
            get { return _selectedEditTemplate; }
            set
            {
                SetProperty(ref _selectedEditTemplate, value, () => SelectedEditTemplate);
                if (_selectedEditTemplate != null)
                {
                    string iconType = SelectedEditTemplate.IconType.ToString();
                    // Application.FindResource throws when the key is missing rather than
                    // returning null, so every IconType name needs a matching resource. Only a
                    // GeometryGroup result replaces IconData.
                    if (System.Windows.Application.Current.FindResource(iconType) != null)
                    {
                        Object obj = System.Windows.Application.Current.FindResource(iconType);
                        if (obj is GeometryGroup geometryGroup)
                        {
                            IconData = geometryGroup;
                        }
                    }

                    // OldType holds the name the template's file had when the template was
                    // selected. Save_Template_Async compares Type against it so that, after a
                    // rename, it can move the old JSON file to the new name.
                    if (SelectedEditTemplate.Type != OldType)
                    {
                        OldType = SelectedEditTemplate.Type;
                    }

                    if (SelectedEditTemplate.Sections.ToList().Count > 0)
                    {
                        // EditSections holds the same Section objects as the template's Sections
                        // list. Changes made through it, such as SortOrder swaps, therefore reach
                        // the template itself. Adding or removing a section, however, has to be
                        // done on both lists.
                        EditSections = new ObservableCollection<Section>(SelectedEditTemplate.Sections.OrderBy(p => p.SortOrder));
                        SelectedEditSection = _editSections.FirstOrDefault();
                    }
                    else
                    {
                        EditSections = new ObservableCollection<Section>();
                        SelectedEditSection = null;
                        EditSubSections = new ObservableCollection<SubSection>();
                        SelectedEditSubSection = null;
                        EditControls = new ObservableCollection<Control>();
                        SelectedEditControl = null;
                    }
                }
            }
        }

        // Property to hold the OLD Type name of a template
        private string _oldType;
        public string OldType
        {
            get { return _oldType; }
            set { SetProperty(ref _oldType, value, () => OldType); }
        }

        // Collection of all sections of the selected template
        private ObservableCollection<Section> _editSections;
        public ObservableCollection<Section> EditSections
        {
            get { return _editSections; }
            set
            {
                SetProperty(ref _editSections, value, () => EditSections);
            }
        }

        // Property to hold the "copied" template section
        private Section _copiedSection;
        /// <summary>
        /// Clipboard for the section copy built by Copy_Section. Paste_Section inserts this very
        /// object and then sets the property back to null, so each copy can be pasted only once.
        /// </summary>
        public Section CopiedSection
        {
            get { return _copiedSection; }
            set
            {
                SetProperty(ref _copiedSection, value, () => CopiedSection);
            }
        }

        // Property to hold the "copied" template subsection
        private SubSection _copiedSubSection;
        /// <summary>
        /// Clipboard for Copy_SubSection. Paste_SubSection inserts this object into the selected
        /// section and then clears it.
        /// </summary>
        public SubSection CopiedSubSection
        {
            get { return _copiedSubSection; }
            set
            {
                SetProperty(ref _copiedSubSection, value, () => CopiedSubSection);
            }
        }

        // Property to hold the "copied" template control
        private ZALSALIN.DocGen.Models.Control _copiedControl;
        /// <summary>
        /// Clipboard for Copy_Control. Paste_Control inserts this object into the selected
        /// subsection and then clears it.
        /// </summary>
        public ZALSALIN.DocGen.Models.Control CopiedControl
        {
            get { return _copiedControl; }
            set
            {
                SetProperty(ref _copiedControl, value, () => CopiedControl);
            }
        }


        // Property to hold the selected template section
        private Section _selectedEditSection;
        /// <summary>
        /// Fills EditSubSections from the section's subsections, sorted by SortOrder, and selects
        /// the first one, which fills the controls. A section without subsections, or a null
        /// selection, empties both the subsection and the control lists and clears their
        /// selections.
        /// </summary>
        public Section SelectedEditSection
        {
            get { return _selectedEditSection; }
            set
            {
                SetProperty(ref _selectedEditSection, value, () => SelectedEditSection);
                if (_selectedEditSection != null)
                {
                    if (SelectedEditSection.SubSections.ToList().Count > 0)
                    {
                        EditSubSections = new ObservableCollection<SubSection>(SelectedEditSection.SubSections.OrderBy(p => p.SortOrder));
                        SelectedEditSubSection = _editSubSections.FirstOrDefault();
                    }
                    else
                    {
                        EditSubSections = new ObservableCollection<SubSection>();
                        SelectedEditSubSection = null;
                        EditControls = new ObservableCollection<Control>();
                        SelectedEditControl = null;
                    }
                }
                else
                {
                    EditSubSections = new ObservableCollection<SubSection>();
                    SelectedEditSubSection = null;
                    EditControls = new ObservableCollection<Control>();
                    SelectedEditControl = null;
                }
            }
        }

        // Collection of all subsections of the selected section
        private ObservableCollection<SubSection> _editSubSections;
        public ObservableCollection<SubSection> EditSubSections
        {
            get { return _editSubSections; }
            set
            {
                SetProperty(ref _editSubSections, value, () => EditSubSections);
            }
        }

        // Property to hold the selected subsection
        private SubSection _selectedEditSubSection;
        /// <summary>
        /// Follows the same pattern one level down. The controls are sorted by SortOrder and the
        /// first is selected. When there are no controls, or the selection is null, the control
        /// list is emptied and no control is selected.
        /// </summary>
        public SubSection SelectedEditSubSection
        {
            get { return _selectedEditSubSection; }
            set
            {
                SetProperty(ref _selectedEditSubSection, value, () => SelectedEditSubSection);
                if (_selectedEditSubSection != null)
                {
                    if (SelectedEditSubSection.Controls.ToList().Count > 0)
                    {
                        EditControls = new ObservableCollection<ZALSALIN.DocGen.Models.Control>(SelectedEditSubSection.Controls.OrderBy(p => p.SortOrder));
                        SelectedEditControl = _editControls.FirstOrDefault();
                    }
                    else
                    {
                        EditControls = new ObservableCollection<ZALSALIN.DocGen.Models.Control>();
                        SelectedEditControl = null;
                    }
                }
                else
                {
                    EditControls = new ObservableCollection<ZALSALIN.DocGen.Models.Control>();
                    SelectedEditControl = null;
                }
            }
        }

        // Collection of all controls of the selected subsection
        private ObservableCollection<ZALSALIN.DocGen.Models.Control> _editControls;
        public ObservableCollection<ZALSALIN.DocGen.Models.Control> EditControls
        {
            get { return _editControls; }
            set
            {
                SetProperty(ref _editControls, value, () => EditControls);
            }
        }

        // Property to hold the selected control
        private ZALSALIN.DocGen.Models.Control _selectedEditControl;
        /// <summary>
        /// Rebuilds ControlOptions from the control's Options, and gives an empty list when Options
        /// is null or empty. The options are the same objects, so editing one through
        /// ControlOptions changes the control. Setting null keeps the previous ControlOptions, and
        /// SelectedControlOption is not reset in either case.
        /// </summary>
        public ZALSALIN.DocGen.Models.Control SelectedEditControl
        {
            get { return _selectedEditControl; }
            set
            {
                SetProperty(ref _selectedEditControl, value, () => SelectedEditControl);
                if (_selectedEditControl != null)
                {
                    if (SelectedEditControl.Options == null)
                    {
                        ControlOptions = new ObservableCollection<ControlOption>();
                    }
                    else if (SelectedEditControl.Options.Count > 0)
                    {
                        ControlOptions = new ObservableCollection<ControlOption>(SelectedEditControl.Options.ToList());
                    }
                    else
                    {
                        ControlOptions = new ObservableCollection<ControlOption>();
                    }

                }
            }
        }

        // Command to handle saving the selected template
        private AsyncCommand _saveTemplateAsync;
        /// <summary>
        /// Runs the save on a thread-pool thread through Task.Run while IsBusy is true. Because of
        /// the await, IsBusy is cleared only after the save and the reload inside it have finished.
        /// The other asynchronous commands in this class follow the same pattern.
        /// </summary>
        public ICommand SaveTemplateAsync
        {
            get
            {
                return _saveTemplateAsync ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Save_Template_Async());
                    IsBusy = false;
                }
                );
            }
        }

        /// <summary>
        /// Method to handle saving the selected template
        /// </summary>
        private async Task Save_Template_Async()
        {
            // This is the save path shared by every template edit. It validates Type as a file
            // name, assigns missing IDs, handles a rename, syncs the parent's lists, writes the
            // file and reloads. A failed check only sets PopupErrorMessage and writes nothing.
            if (SelectedEditTemplate != null)
            {
                // Type is also the JSON file name, so it must be a valid Windows file name before
                // any path is built from it.
                if (ZALSALIN.DocGen.Utility.FileControl.IsValidWindowsFileName(SelectedEditTemplate.Type))
                {
                    string jsonPath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON", $"{SelectedEditTemplate.Type}" + ".json");
                    // The debug copy lives three directories above the working directory. For a
                    // working directory of X:\a\b\c\d, GetParent gives X:\a\b\c, Parent gives
                    // X:\a\b, and the .. step resolves to X:\a.
                    DirectoryInfo directoryInfo = Directory.GetParent(Directory.GetCurrentDirectory()).Parent;
                    string repoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directoryInfo.ToString(), ".."));
                    string repoSnapshot = System.IO.Path.Combine(repoPath, "TemplateJSON", $"{SelectedEditTemplate.Type}" + ".json");

                    // Collects every control's ReplaceToken across the whole template so that
                    // duplicates can be reported once the save is done.
                    List<string> tokenCheck = new List<string>();
                    // Any ID still equal to the default Guid value gets a new one, at the
                    // template, section, subsection and control level. As a result, items whose ID
                    // was never set are saved with one.
                    if (SelectedEditTemplate.TemplateID.ToString() == "00000000-0000-0000-0000-000000000000")
                    {
                        SelectedEditTemplate.TemplateID = new Guid(Guid.NewGuid().ToString());
                    }

                    foreach (Section tempSection in SelectedEditTemplate.Sections)
                    {
                        if (tempSection.SectionID.ToString() == "00000000-0000-0000-0000-000000000000")
                        {
                            tempSection.SectionID = new Guid(Guid.NewGuid().ToString());
                        }

                        foreach (SubSection tempSubSection in tempSection.SubSections)
                        {
                            if (tempSubSection.SubSectionID.ToString() == "00000000-0000-0000-0000-000000000000")
                            {
                                tempSubSection.SubSectionID = new Guid(Guid.NewGuid().ToString());
                            }

                            foreach (ZALSALIN.DocGen.Models.Control tempControl in tempSubSection.Controls)
                            {
                                if (tempControl.ControlID.ToString() == "00000000-0000-0000-0000-000000000000")
                                {
                                    tempControl.ControlID = new Guid(Guid.NewGuid().ToString());
                                }
                                // Every control's Name is reset to its Title on every save, so any
                                // separately edited Name is replaced here.
                                tempControl.Name = tempControl.Title;
                                tokenCheck.Add(tempControl.ReplaceToken);
                            }
                        }
                    }
                    // A duplicate token does not stop the save. It only changes the text of the
                    // final popup.
                    string dupValue = HasDuplicates(tokenCheck);

                    // A Type that differs from OldType means the template was renamed. The old
                    // JSON file is moved to the new name before the save below rewrites it.
                    // File.Move without an overwrite flag throws IOException if a file with the
                    // new name already exists.
                    if (OldType != SelectedEditTemplate.Type)
                    {
                        //Check to see if the name was changed and if so, remove the old file
                        string oldTempPath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON", $"{OldType}" + ".json");
                        if (File.Exists(oldTempPath))
                        {
                            File.Move(oldTempPath, jsonPath);
                        }

                        // In debug mode the repository copy is renamed the same way, if it exists.
                        if (MainVm.IsDebug)
                        {
                            string oldRepoPath = System.IO.Path.Combine(repoPath, "TemplateJSON", $"{OldType}" + ".json");
                            if (File.Exists(oldRepoPath))
                            {
                                File.Move(oldRepoPath, repoSnapshot);
                            }
                        }
                    }

                    // Keeps MainVm.Templates in line with IsVisible. A visible template is added
                    // unless one with the same TemplateID is already there, and a hidden one is
                    // removed by reference.
                    if (SelectedEditTemplate.IsVisible)
                    {
                        //Check to see if Main View has the doc
                        if (!MainVm.Templates.Any(p => p.TemplateID == SelectedEditTemplate.TemplateID))
                        {
                            MainVm.Templates.Add(SelectedEditTemplate);
                        }
                    }
                    else
                    {
                        MainVm.Templates.Remove(SelectedEditTemplate);
                    }

                    // ActiveTemplates follows IsActive in the same way: it is added by TemplateID
                    // check and removed by reference.
                    if (SelectedEditTemplate.IsActive)
                    {
                        //Check to see if Main View has the active doc
                        if (!MainVm.ActiveTemplates.Any(p => p.TemplateID == SelectedEditTemplate.TemplateID))
                        {
                            MainVm.ActiveTemplates.Add(SelectedEditTemplate);
                        }
                    }
                    else
                    {
                        MainVm.ActiveTemplates.Remove(SelectedEditTemplate);
                    }

                    // FileControl.SaveTemplate writes the template. In debug mode,
                    // SaveTemplateRepo below also writes the repository copy.
                    ZALSALIN.DocGen.Utility.FileControl.SaveTemplate(SelectedEditTemplate);

                    EditingTemplate = false;

                    if (MainVm.IsDebug)
                    {
                        ZALSALIN.DocGen.Utility.FileControl.SaveTemplateRepo(SelectedEditTemplate);
                    }

                    //Set the new icon
                    string iconType = SelectedEditTemplate.IconType.ToString();
                    // The icon is looked up again here because IconType may have changed while
                    // editing, and the setter only looks it up when a template is selected.
                    if (System.Windows.Application.Current.FindResource(iconType) != null)
                    {
                        Object obj = System.Windows.Application.Current.FindResource(iconType);
                        if (obj is GeometryGroup geometryGroup)
                        {
                            IconData = geometryGroup;
                        }
                    }

                    log.Info($"[Tools]: [Save Template]: Save: {SelectedEditTemplate.Type}");
                    // RefreshItems contains no await, so MainVm.LoadData runs to completion before
                    // the create view model's template and project list updates run.
                    await RefreshItems();
                    MainVm.CreateVm.UpdateTemplateList();
                    MainVm.CreateVm.UpdateProjectList();

                    // After any template save, a project that is open for editing in the create
                    // view is taken out of edit mode.
                    if (MainVm.CreateVm.EditingProject)
                    {
                        MainVm.CreateVm.EditingProject = false;
                    }

                    // The popup names the first repeated token. By this point the template has
                    // already been written either way.
                    if (dupValue != "false")                    
                    {
                        MainVm.PopupErrorMessage = $"Saved Template Successfully: You have a control with a duplicate replace token. The duplicate value is: {dupValue}";
                        log.Error($"[Tools]: [Save Template]: Duplicate replace token: {SelectedEditTemplate.Type}");
                    }
                    else
                    {
                        MainVm.PopupErrorMessage = "Saved Template Successfully";
                    }
                }
                else
                {
                    MainVm.PopupErrorMessage = "Template name contains invalid character(s)";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a template before trying to save.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        /// <summary>
        /// Method to determine if there are any duplicate replace tokens in the template
        /// </summary>
        static string HasDuplicates(List<string> mylist)
        {
            // HashSet.Add returns false for a value it has already seen, so the first repeat ends
            // the scan. For tokens {A}, {B}, {A} the method returns {A}. With no repeat it returns
            // the text false, which is what the caller compares against. The comparison is ordinal
            // and case-sensitive, so {a} and {A} count as different tokens.
            HashSet<string> knownValues = new HashSet<string>();
            foreach (var value in mylist)
            {
                if (!knownValues.Add(value))
                {
                    return value;
                }
            }

            return "false";
        }

        // Command to handle adding a new template
        private AsyncCommand _addNewTemplate;
        public ICommand AddNewTemplate
        {
            get
            {
                return _addNewTemplate ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Add_New_Template());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle adding a new template
        /// </summary>
        private async Task Add_New_Template()
        {
            // Creates a hidden, inactive template in the Other category with the question icon,
            // writes it to disk straight away, adds it to the lists and selects it. It then runs
            // the normal save, so the new template goes through the same ID and list handling as
            // an edited one, and finally opens the editor.
            log.Info("[Tools]: [Add New Template]: Add a new template to existing template list");
            TemplateModel NewTemplate = new TemplateModel();
            // The default name is numbered from the template count, so with 4 templates it is
            // NewTemplate - 5. File.WriteAllText below replaces any existing file with that name.
            int newCount = AllTemplates.Count() + 1;

            NewTemplate = new TemplateModel
            {
                TemplateID = new Guid(Guid.NewGuid().ToString()),
                Description = "",
                IsActive = false,
                Name = "",
                Sections = new List<Section>(),
                Type = $"NewTemplate - {newCount}",
                IsVisible = false,
                Category = "Other",
                IconType = IconType.QuestionIcon
            };

            string templateJson = JsonConvert.SerializeObject(NewTemplate, Newtonsoft.Json.Formatting.Indented);

            string jsonPath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON", $"{NewTemplate.Type}" + ".json");


            File.WriteAllText(jsonPath, templateJson);

            // EditTemplates is bound to the UI and this method runs on a thread-pool thread, so
            // the add is sent to the UI thread through the dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                EditTemplates.Add(NewTemplate);
            });

            MainVm.Templates.Add(NewTemplate);
            AllTemplates.Add(NewTemplate);
            // Selecting the new template sets OldType to its Type, so the save that follows sees
            // no rename.
            SelectedEditTemplate = EditTemplates.SingleOrDefault(p => p.TemplateID == NewTemplate.TemplateID);
            await Save_Template_Async();

            // Edit mode is turned on after the save, because Save_Template_Async itself turns it
            // off.
            EditingTemplate = true;
        }

        // Command to handle copying an existing template
        private AsyncCommand _copyTemplate;
        public ICommand CopyTemplate
        {
            get
            {
                return _copyTemplate ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Copy_Template());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle copying a selected template
        /// </summary>
        private async Task Copy_Template()
        {
            TemplateModel NewTemplate = new TemplateModel();

            // Deep-copies the selected template. Every section, subsection, control and option is
            // recreated with new IDs, while titles, help pages, sort orders, hints and stored user
            // input are carried over. The copy starts hidden and inactive with an empty Name and
            // Description, and takes the source's Category and IconType.
            if (SelectedEditTemplate != null)
            {
                // The default name counts AllTemplates; with 6 templates loaded, the copy is
                // "NewTemplate - 7", moving to the next free number if that name is taken.
                int newCount = AllTemplates.Count() + 1;
                while (AllTemplates.Any(p => p.Type == $"NewTemplate - {newCount}"))
                {
                    newCount++;
                }

                NewTemplate = new TemplateModel
                {
                    TemplateID = new Guid(Guid.NewGuid().ToString()),
                    Description = "",
                    IsActive = false,
                    Name = "",
                    Sections = new List<Section>(),
                    Type = $"NewTemplate - { newCount }",
                    IsVisible = false,
                    Category = SelectedEditTemplate.Category,
                    IconType = SelectedEditTemplate.IconType,
                };

                foreach (Section tempSection in SelectedEditTemplate.Sections)
                {
                    Section addSection = new Section
                    {
                        SectionID = new Guid(Guid.NewGuid().ToString()),
                        EndHint = tempSection.EndHint,
                        IsComplete = tempSection.IsComplete,
                        SectionHelpPage = tempSection.SectionHelpPage,
                        SectionTitle = tempSection.SectionTitle,
                        SortOrder = tempSection.SortOrder,
                        StartHint = tempSection.StartHint,
                        SubSections = new List<SubSection>(),
                    };

                    foreach (SubSection tempSubSection in tempSection.SubSections)
                    {
                        var addSubSection = new SubSection
                        {
                            SubSectionID = new Guid(Guid.NewGuid().ToString()),
                            SortOrder = tempSubSection.SortOrder,
                            ContextualHelpPage = tempSubSection.ContextualHelpPage,
                            Controls = new List<ZALSALIN.DocGen.Models.Control>(),
                            ParentSection = tempSubSection.ParentSection,
                            SubSectionErrorCount = tempSubSection.SubSectionErrorCount,
                            SubSectionRequiresSave = tempSubSection.SubSectionRequiresSave,
                            Title = tempSubSection.Title,
                        };

                        foreach (ZALSALIN.DocGen.Models.Control tempControl in tempSubSection.Controls)
                        {
                            // Name is set from Title, which matches what the save does to every
                            // control.
                            var addControl = new ZALSALIN.DocGen.Models.Control
                            {
                                ControlID = new Guid(Guid.NewGuid().ToString()),
                                Title = tempControl.Title,
                                Name = tempControl.Title,
                                ControlHint = tempControl.ControlHint,
                                ControlType = tempControl.ControlType,
                                DateFormat = tempControl.DateFormat,
                                DefaultFontSize = tempControl.DefaultFontSize,
                                DefaultFontType = tempControl.DefaultFontType,
                                IsGlobal = tempControl.IsGlobal,
                                IsRequired = tempControl.IsRequired,
                                Options = new List<ControlOption>(),
                                ParentSubSection = tempControl.ParentSubSection,
                                ReplaceToken = tempControl.ReplaceToken,
                                RequiresSave = tempControl.RequiresSave,
                                SortOrder = tempControl.SortOrder,
                                UserInput = tempControl.UserInput,
                                UserInputDate = tempControl.UserInputDate,
                                UserInputOption = tempControl.UserInputOption,
                                UserInputRichText = tempControl.UserInputRichText,
                                UserSelectedImage = tempControl.UserSelectedImage,
                                UserInputCheckedOption = tempControl.UserInputCheckedOption,
                            };

                            // A control's Options can be null, as it is for controls made by
                            // Add_Control. In that case the copy keeps the empty list it was
                            // given.
                            if (tempControl.Options != null) {
                                foreach (ControlOption tempOption in tempControl.Options)
                                {
                                    var addOption = new ControlOption
                                    {
                                        Key = tempOption.Key,
                                        Value = tempOption.Value,
                                        IsChecked = tempOption.IsChecked,
                                        ParentControl = tempControl,
                                    };

                                    addControl.Options.Add(addOption);
                                }
                            }

                            addSubSection.Controls.Add(addControl);
                        }

                        addSection.SubSections.Add(addSubSection);
                    }

                    NewTemplate.Sections.Add(addSection);
                }

                // Serializing and reading back produces tempToAdd, a separate object graph shaped
                // like a template loaded from disk. That object is the one added to the lists and
                // saved. NewTemplate is used afterwards only for its Type and TemplateID.
                TemplateModel tempToAdd = JsonConvert.DeserializeObject<TemplateModel>(JsonConvert.SerializeObject(NewTemplate));

                string templateJson = JsonConvert.SerializeObject(tempToAdd, Newtonsoft.Json.Formatting.Indented);

                string jsonPath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON", $"{NewTemplate.Type}" + ".json");

                File.WriteAllText(jsonPath, templateJson);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    EditTemplates.Add(tempToAdd);
                });

                MainVm.Templates.Add(tempToAdd);
                AllTemplates.Add(tempToAdd);
                // The lookup uses NewTemplate.TemplateID to find tempToAdd in EditTemplates, so it
                // depends on the ID keeping its value through the JSON round trip.
                SelectedEditTemplate = EditTemplates.SingleOrDefault(p => p.TemplateID == NewTemplate.TemplateID);
                await Save_Template_Async();

                EditingTemplate = true;

                log.Info("[Tools]: [Copy Template]: Copy selected template and create a new one");
            }
            else
            {
                MainVm.PopupErrorMessage = "Select a template above to add a new one as a copy.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Property to determine if a section was copied
        private bool _sectionCopied;
        public bool SectionCopied
        {
            get { return _sectionCopied; }
            set
            {
                SetProperty(ref _sectionCopied, value, () => SectionCopied);
            }
        }

        // Property to determine if a subsection was copied
        private bool _subSectionCopied;
        public bool SubSectionCopied
        {
            get { return _subSectionCopied; }
            set
            {
                SetProperty(ref _subSectionCopied, value, () => SubSectionCopied);
            }
        }

        // Property to determine if a control was copied
        private bool _controlCopied;
        public bool ControlCopied
        {
            get { return _controlCopied; }
            set
            {
                SetProperty(ref _controlCopied, value, () => ControlCopied);
            }
        }

        // Command to handle copying the selected section
        private RelayCommand _copySection;
        public ICommand CopySection
        {
            get
            {
                return _copySection ??= new RelayCommand(param => Copy_Section(), param => true);
            }
        }

        /// <summary>
        /// Method to handle copying a selected section
        /// </summary>
        private void Copy_Section()
        {
            // CopiedSection is replaced with an empty Section before the check, so an earlier copy
            // is dropped even when no section is selected.
            CopiedSection = new Section();

            if (SelectedEditSection != null)
            {
                // Builds a detached deep copy with new IDs for the section, its subsections and
                // its controls. Nothing is added to the template until Paste_Section runs.
                CopiedSection = new Section
                {
                    SectionID = new Guid(Guid.NewGuid().ToString()),
                    EndHint = SelectedEditSection.EndHint,
                    IsComplete = SelectedEditSection.IsComplete,
                    SectionHelpPage = SelectedEditSection.SectionHelpPage,
                    SectionTitle = SelectedEditSection.SectionTitle,
                    SortOrder = SelectedEditSection.SortOrder,
                    StartHint = SelectedEditSection.StartHint,
                    SubSections = new List<SubSection>(),
                };

                foreach (SubSection tempSubSection in SelectedEditSection.SubSections)
                {
                    var addSubSection = new SubSection
                    {
                        SubSectionID = new Guid(Guid.NewGuid().ToString()),
                        SortOrder = tempSubSection.SortOrder,
                        ContextualHelpPage = tempSubSection.ContextualHelpPage,
                        Controls = new List<ZALSALIN.DocGen.Models.Control>(),
                        ParentSection = tempSubSection.ParentSection,
                        SubSectionErrorCount = tempSubSection.SubSectionErrorCount,
                        SubSectionRequiresSave = tempSubSection.SubSectionRequiresSave,
                        Title = tempSubSection.Title,
                    };

                    foreach (ZALSALIN.DocGen.Models.Control tempControl in tempSubSection.Controls)
                    {
                        var addControl = new ZALSALIN.DocGen.Models.Control
                        {
                            ControlID = new Guid(Guid.NewGuid().ToString()),
                            Title = tempControl.Title,
                            Name = tempControl.Title,
                            ControlHint = tempControl.ControlHint,
                            ControlType = tempControl.ControlType,
                            DateFormat = tempControl.DateFormat,
                            DefaultFontSize = tempControl.DefaultFontSize,
                            DefaultFontType = tempControl.DefaultFontType,
                            IsGlobal = tempControl.IsGlobal,
                            IsRequired = tempControl.IsRequired,
                            Options = new List<ControlOption>(),
                            ParentSubSection = tempControl.ParentSubSection,
                            ReplaceToken = tempControl.ReplaceToken,
                            RequiresSave = tempControl.RequiresSave,
                            SortOrder = tempControl.SortOrder,
                            UserInput = tempControl.UserInput,
                            UserInputDate = tempControl.UserInputDate,
                            UserInputOption = tempControl.UserInputOption,
                            UserInputRichText = tempControl.UserInputRichText,
                            UserSelectedImage = tempControl.UserSelectedImage,
                            UserInputCheckedOption = tempControl.UserInputCheckedOption,
                        };

                        if (tempControl.Options != null)
                        {
                            foreach (ControlOption tempOption in tempControl.Options)
                            {
                                var addOption = new ControlOption
                                {
                                    Key = tempOption.Key,
                                    Value = tempOption.Value,
                                    IsChecked = tempOption.IsChecked,
                                    ParentControl = tempControl,
                                };

                                addControl.Options.Add(addOption);
                            }
                        }

                        addSubSection.Controls.Add(addControl);
                    }

                    CopiedSection.SubSections.Add(addSubSection);
                }

                // SectionCopied marks that a section is waiting to be pasted, and Paste_Section
                // resets it.
                SectionCopied = true;

                log.Info("[Tools]: [Copy Section]: Copy selected section to clipboard");
            }
            else
            {
                MainVm.PopupErrorMessage = "Select a template above to add a new one as a copy.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle pasting a copied section
        private AsyncCommand _pasteSection;
        public ICommand PasteSection
        {
            get
            {
                return _pasteSection ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Paste_Section());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle pasting a selected section
        /// </summary>
        private async Task Paste_Section()
        {
            // With no template selected the method does nothing, not even a popup.
            if (SelectedEditTemplate != null)
            {
                if (CopiedSection != null) {

                    // The pasted section goes after the existing ones. With 3 sections it gets
                    // SortOrder 4, and a section titled Intro becomes Intro - Copy.
                    int newCount = EditSections.Count() + 1;

                    CopiedSection.SortOrder = newCount;
                    CopiedSection.SectionTitle = CopiedSection.SectionTitle + " - Copy";

                    // The section is added to the bound EditSections on the UI thread, and
                    // separately to the template's own Sections list, since EditSections is a
                    // different collection.
                    Application.Current.Dispatcher.Invoke(() => {
                        EditSections.Add(CopiedSection);
                    });

                    SelectedEditTemplate.Sections.Add(CopiedSection);

                    // Selecting the pasted section fills the subsection and control lists from it
                    // before the save runs.
                    SelectedEditSection = EditSections.SingleOrDefault(p => p.SectionID == CopiedSection.SectionID);
                    await Save_Template_Async();

                    EditingTemplate = true;

                    // The clipboard is cleared after the save, so the same object cannot be
                    // inserted twice.
                    CopiedSection = null;
                    SectionCopied = false;

                    log.Info("[Tools]: [Paste Section]: Paste copied section and create a new one");
                }
                else
                {
                    MainVm.PopupErrorMessage = "Please copy a Section before attempting to paste.";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                }
            }
        }

        // Command to handle copying the selected sub section
        private RelayCommand _copySubSection;
        public ICommand CopySubSection
        {
            get
            {
                return _copySubSection ??= new RelayCommand(param => Copy_SubSection(), param => true);
            }
        }

        /// <summary>
        /// Method to handle copying a selected subsection
        /// </summary>
        private void Copy_SubSection()
        {
            // Makes a deep copy with new IDs, like Copy_Section does, one level down. The copy
            // keeps the source's ParentSection until Paste_SubSection points it at the target
            // section.
            if (SelectedEditSubSection != null)
            {
                CopiedSubSection = new SubSection
                {
                    SubSectionID = new Guid(Guid.NewGuid().ToString()),
                    SortOrder = SelectedEditSubSection.SortOrder,
                    ContextualHelpPage = SelectedEditSubSection.ContextualHelpPage,
                    Controls = new List<ZALSALIN.DocGen.Models.Control>(),
                    ParentSection = SelectedEditSubSection.ParentSection,
                    SubSectionErrorCount = SelectedEditSubSection.SubSectionErrorCount,
                    SubSectionRequiresSave = SelectedEditSubSection.SubSectionRequiresSave,
                    Title = SelectedEditSubSection.Title,
                };

                foreach (ZALSALIN.DocGen.Models.Control tempControl in SelectedEditSubSection.Controls)
                {
                    var addControl = new ZALSALIN.DocGen.Models.Control
                    {
                        ControlID = new Guid(Guid.NewGuid().ToString()),
                        Title = tempControl.Title,
                        Name = tempControl.Title,
                        ControlHint = tempControl.ControlHint,
                        ControlType = tempControl.ControlType,
                        DateFormat = tempControl.DateFormat,
                        DefaultFontSize = tempControl.DefaultFontSize,
                        DefaultFontType = tempControl.DefaultFontType,
                        IsGlobal = tempControl.IsGlobal,
                        IsRequired = tempControl.IsRequired,
                        Options = new List<ControlOption>(),
                        ParentSubSection = tempControl.ParentSubSection,
                        ReplaceToken = tempControl.ReplaceToken,
                        RequiresSave = tempControl.RequiresSave,
                        SortOrder = tempControl.SortOrder,
                        UserInput = tempControl.UserInput,
                        UserInputDate = tempControl.UserInputDate,
                        UserInputOption = tempControl.UserInputOption,
                        UserInputRichText = tempControl.UserInputRichText,
                        UserSelectedImage = tempControl.UserSelectedImage,
                        UserInputCheckedOption = tempControl.UserInputCheckedOption,
                    };

                    if (tempControl.Options != null)
                    {
                        foreach (ControlOption tempOption in tempControl.Options)
                        {
                            var addOption = new ControlOption
                            {
                                Key = tempOption.Key,
                                Value = tempOption.Value,
                                IsChecked = tempOption.IsChecked,
                                ParentControl = tempControl,
                            };

                            addControl.Options.Add(addOption);
                        }
                    }

                    CopiedSubSection.Controls.Add(addControl);
                }

                SubSectionCopied = true;

                log.Info("[Tools]: [Copy Sub Section]: Copy selected sub section to clipboard");
            }
            else
            {
                MainVm.PopupErrorMessage = "Select a Template above to add a new one as a copy.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle creating a new GUID for the control
        private RelayCommand _newGUID;
        public ICommand NewGUID
        {
            get
            {
                return _newGUID ??= new RelayCommand(param => New_GUID(), param => true);
            }
        }

        /// <summary>
        /// Method to handle creating new GUID for selected control
        /// </summary>
        private void New_GUID()
        {
            // Gives the selected control a new ID in memory only, and the ID is written at the
            // next template save. This expects a control to be selected.
            SelectedEditControl.ControlID = new Guid(Guid.NewGuid().ToString());
        }

        // Command to handle pasting a copied subsection
        private AsyncCommand _pasteSubSection;
        public ICommand PasteSubSection
        {
            get
            {
                return _pasteSubSection ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Paste_SubSection());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle pasting a selected subsection
        /// </summary>
        private async Task Paste_SubSection()
        {
            // Does nothing when no section is selected. The copy is appended with SortOrder one
            // past the current count, gets - Copy added to its title, and is re-parented to the
            // selected section, so a subsection copied from one section can be pasted into
            // another.
            if (SelectedEditSection != null)
            {
                if (CopiedSubSection != null)
                {

                    int newCount = EditSubSections.Count() + 1;
                    CopiedSubSection.SortOrder = newCount;
                    CopiedSubSection.Title = CopiedSubSection.Title + " - Copy";
                    CopiedSubSection.ParentSection = SelectedEditSection;

                    Application.Current.Dispatcher.Invoke(() => {
                        EditSubSections.Add(CopiedSubSection);
                    });

                    SelectedEditSection.SubSections.Add(CopiedSubSection);


                    SelectedEditSubSection = EditSubSections.SingleOrDefault(p => p.SubSectionID == CopiedSubSection.SubSectionID);
                    await Save_Template_Async();

                    EditingTemplate = true;

                    CopiedSubSection = null;
                    SubSectionCopied = false;


                    log.Info("[Tools]: [Paste Sub Section]: Paste copied sub section and create a new one");
                }
                else
                {
                    MainVm.PopupErrorMessage = "Please copy a SubSection before attempting to paste.";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                }
            }
        }

        // Command to handle copying the selected control
        private RelayCommand _copyControl;
        public ICommand CopyControl
        {
            get
            {
                return _copyControl ??= new RelayCommand(param => Copy_Control(), param => true);
            }
        }

        /// <summary>
        /// Method to handle copying a selected control
        /// </summary>
        private void Copy_Control()
        {
            CopiedControl = new ZALSALIN.DocGen.Models.Control();
            if (SelectedEditControl != null)
            {
                // Makes a deep copy with a new ID. Each copied option's ParentControl is the new
                // control.
                CopiedControl = new ZALSALIN.DocGen.Models.Control
                {
                    ControlID = new Guid(Guid.NewGuid().ToString()),
                    Title = SelectedEditControl.Title,
                    Name = SelectedEditControl.Title,
                    ControlHint = SelectedEditControl.ControlHint,
                    ControlType = SelectedEditControl.ControlType,
                    DateFormat = SelectedEditControl.DateFormat,
                    DefaultFontSize = SelectedEditControl.DefaultFontSize,
                    DefaultFontType = SelectedEditControl.DefaultFontType,
                    IsGlobal = SelectedEditControl.IsGlobal,
                    IsRequired = SelectedEditControl.IsRequired,
                    Options = new List<ControlOption>(),
                    ParentSubSection = SelectedEditControl.ParentSubSection,
                    ReplaceToken = SelectedEditControl.ReplaceToken,
                    RequiresSave = SelectedEditControl.RequiresSave,
                    SortOrder = SelectedEditControl.SortOrder,
                    UserInput = SelectedEditControl.UserInput,
                    UserInputDate = SelectedEditControl.UserInputDate,
                    UserInputOption = SelectedEditControl.UserInputOption,
                    UserInputRichText = SelectedEditControl.UserInputRichText,
                    UserSelectedImage = SelectedEditControl.UserSelectedImage,
                    UserInputCheckedOption = SelectedEditControl.UserInputCheckedOption,
                };

                if (SelectedEditControl.Options != null)
                {
                    foreach (ControlOption tempOption in SelectedEditControl.Options)
                    {
                        CopiedControl.Options.Add(new ControlOption
                        {
                            Key = tempOption.Key,
                            Value = tempOption.Value,
                            IsChecked = tempOption.IsChecked,
                            ParentControl = CopiedControl,
                        });
                    }
                }

                ControlCopied = true;

                log.Info("[Tools]: [Copy Control]: Copy selected control to clipboard");
            }
            else
            {
                MainVm.PopupErrorMessage = "Select a template above to add a new one as a copy.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle pasting a copied control
        private AsyncCommand _pasteControl;
        public ICommand PasteControl
        {
            get
            {
                return _pasteControl ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Paste_Control());
                    IsBusy = false;
                }
                );
            }
        }

        /// <summary>
        /// Method to handle pasting a selected control
        /// </summary>
        private async Task Paste_Control()
        {
            if (SelectedEditSubSection != null)
            {
                if (CopiedControl != null)
                {

                    // With 5 controls the pasted one gets SortOrder 6. Its Title gets - Copy
                    // added, its Name is set to match, and it is re-parented to the selected
                    // subsection.
                    int newCount = EditControls.Count() + 1;

                    CopiedControl.SortOrder = newCount;
                    CopiedControl.Title = CopiedControl.Title + " - Copy";
                    CopiedControl.Name = CopiedControl.Title;
                    CopiedControl.ParentSubSection = SelectedEditSubSection;

                    Application.Current.Dispatcher.Invoke(() => {
                        EditControls.Add(CopiedControl);
                    });

                    SelectedEditSubSection.Controls.Add(CopiedControl);

                    SelectedEditControl = EditControls.SingleOrDefault(p => p.ControlID == CopiedControl.ControlID);
                    await Save_Template_Async();
                    // The clipboard is cleared only after the save has finished.
                    CopiedControl = null;

                    EditingTemplate = true;
                    ControlCopied = false;
                    log.Info("[Tools]: [Paste Control]: Paste copied control and create a new one");
                }
                else
                {
                    MainVm.PopupErrorMessage = "Please copy a Control before attempting to paste.";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                }
            }
        }

        // Command to handle deleting the selected template
        private RelayCommand _deleteTemplate;
        public ICommand DeleteTemplate
        {
            get
            {
                return _deleteTemplate ??= new RelayCommand(param => Delete_Template(), param => true);
            }
        }

        /// <summary>
        /// Method to handle deleting the selected template
        /// </summary>
        private void Delete_Template()
        {
            // Asks for confirmation first. It then deletes the JSON file named after the current
            // Type and removes the template from every list that holds it.
            if (SelectedEditTemplate != null)
            {
                if (MessageBox.Show("Are you sure you want to delete this template? You cannot get undo this action", "Delete Template", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    string jsonPath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "TemplateJSON", $"{SelectedEditTemplate.Type}" + ".json");

                    // File.Delete does nothing when the file does not exist, so a template whose
                    // file is already gone is still removed from the lists.
                    File.Delete(jsonPath);

                    // The template is removed from ActiveTemplates only when it is flagged active.
                    // MainVm.Templates is cleared of it below whatever its visibility.
                    if (SelectedEditTemplate.IsActive)
                    {
                        MainVm.ActiveTemplates.Remove(SelectedEditTemplate);
                    }

                    if (MainVm.IsDebug)
                    {
                        DirectoryInfo directoryInfo = Directory.GetParent(Directory.GetCurrentDirectory()).Parent;
                        string repoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directoryInfo.ToString(), ".."));
                        string repoSnapshot = System.IO.Path.Combine(repoPath, "TemplateJSON", $"{SelectedEditTemplate.Type}" + ".json");

                        if (File.Exists(repoSnapshot))
                        {
                            File.Delete(repoSnapshot);
                        }
                    }

                    MainVm.Templates.Remove(SelectedEditTemplate);
                    AllTemplates.Remove(SelectedEditTemplate);

                    // The template is removed from the bound list while it is still selected. Only
                    // afterwards does the selection move to the first remaining template, or to
                    // null when none remain.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EditTemplates.Remove(SelectedEditTemplate);
                    });

                    SelectedEditTemplate = EditTemplates.FirstOrDefault();
                    EditingTemplate = false;
                    // Called without await. Because RefreshItems runs synchronously, the reload
                    // has finished when this call returns.
                    RefreshItems();

                    log.Info("[Tools]: [Delete Template]: Delete the selected template");
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Select a Template to delete it.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Property containing busy indicator
        private bool _isBusy;
        /// <summary>
        /// True while an asynchronous command runs. It is set before each Task.Run and cleared
        /// after the await.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetProperty(ref _isBusy, value, () => IsBusy);
            }
        }

        // Async command to refresh all help pages and templates
        private AsyncCommand _refreshAsync;
        public ICommand RefreshAsync
        {
            get
            {
                return _refreshAsync ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => RefreshItems());
                    IsBusy = false;
                }
                );
            }
        }

        /// <summary>
        /// Method to handle asynchronously refreshing the templates and help pages
        /// </summary>
        private async Task RefreshItems()
        {
            // Wraps the reload so that a failure sets a popup message and is logged before being
            // rethrown. Because the method is async, the rethrown exception is placed in the
            // returned task, and an awaiting caller sees it there.
            try
            {
                Refresh_TemplatesAndHelpPages();
            }
            catch (Exception)
            {
                MainVm.PopupErrorMessage = $"There is an error viewing the preview.";
                log.Error($"[Create]: {MainVm.PopupErrorMessage}");
                throw;
            }
        }

        /// <summary>
        /// Method to handle refreshing the templates and help pages
        /// </summary>
        private void Refresh_TemplatesAndHelpPages()
        {
            log.Info("[Tools]: [Refresh Templates and Help Pages]: Refresh: Refresh Help Pages, Templates, and all items that are refreshed on application start up.");
            MainVm.LoadData();
        }

        // Command to handle adding a new section to the selected template
        private AsyncCommand _addSection;
        public ICommand AddSection
        {
            get
            {
                return _addSection ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Add_Section());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle adding a new section to the selected template
        /// </summary>
        private async Task Add_Section()
        {
            if (SelectedEditTemplate != null)
            {
                // New sections go one past the highest SortOrder, or get 1 when the template is
                // empty. Sort orders 1, 2 and 5 give 6 and the title New Section - 6. Using the
                // maximum rather than the count avoids taking a number that is already in use.
                int tempSortOrder = 0;
                if (SelectedEditTemplate.Sections.Count > 0)
                {
                    tempSortOrder = SelectedEditTemplate.Sections.Max(p => p.SortOrder) + 1;
                }
                else
                {
                    tempSortOrder = 1;
                }

                Section NewSection;
                NewSection = new Section
                {
                    SectionID = new Guid(Guid.NewGuid().ToString()),
                    SortOrder = tempSortOrder,
                    SectionTitle = $"New Section - {tempSortOrder}",
                    SectionHelpPage = "",
                    StartHint = "",
                    EndHint = "",
                    IsComplete = false,
                    SubSections = new List<SubSection>(),
                };

                // Added to the template's own list and, on the UI thread, to the bound
                // EditSections. Selecting the new section empties the subsection and control
                // lists, because it has none.
                SelectedEditTemplate.Sections.Add(NewSection);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    EditSections.Add(NewSection);
                });

                SelectedEditSection = NewSection;
                await Save_Template_Async();

                EditingTemplate = true;

                log.Info("[Tools]: [Add Section]: Add a new section");
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a Template to add a Section.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle deleting the selected section
        private AsyncCommand _deleteSection;
        public ICommand DeleteSection
        {
            get
            {
                return _deleteSection ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Delete_Section());
                    IsBusy = false;
                }
                );
            }
        }

        /// <summary>
        /// Method to handle deleting the selected section
        /// </summary>
        private async Task Delete_Section()
        {
            if (SelectedEditSection != null)
            {
                if (MessageBox.Show("Are you sure you want to delete this Section? You cannot get undo this action", "Delete Section", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // Expects a template to be selected along with the section. The section is
                    // removed from the template first, then every later section moves up by one.
                    // Deleting SortOrder 2 from 1 to 4 turns 3 and 4 into 2 and 3, which keeps the
                    // numbers contiguous for Move_Up and Move_Down.
                    SelectedEditTemplate.Sections.Remove(SelectedEditSection);

                    foreach (Section section in EditSections.Where(p => p.SortOrder > SelectedEditSection.SortOrder))
                    {
                        section.SortOrder = section.SortOrder - 1;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EditSections.Remove(SelectedEditSection);
                    });

                    await Save_Template_Async();

                    EditingTemplate = true;

                    log.Info("[Tools]: [Delete Section]: Delete the selected section");
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a Section to delete it.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle adding a new subsection to the selected section
        private AsyncCommand _addSubSection;
        public ICommand AddSubSection
        {
            get
            {
                return _addSubSection ??= new AsyncCommand(async () =>
                {
                    IsBusy = true;
                    await Task.Run(() => Add_SubSection());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle adding a new subsection to the selected section
        /// </summary>
        private async Task Add_SubSection()
        {
            if (SelectedEditSection != null)
            {
                // Uses the same numbering as Add_Section within the selected section. The new
                // subsection is parented to that section and starts with no controls.
                int tempSortOrder = 0;
                if (SelectedEditSection.SubSections.Count > 0)
                {
                    tempSortOrder = SelectedEditSection.SubSections.Max(p => p.SortOrder) + 1;
                }
                else
                {
                    tempSortOrder = 1;
                }

                SubSection NewSubSection;
                NewSubSection = new SubSection
                {
                    SubSectionID = new Guid(Guid.NewGuid().ToString()),
                    SortOrder = tempSortOrder,
                    ContextualHelpPage = "",
                    ParentSection = SelectedEditSection,
                    SubSectionErrorCount = 0,
                    SubSectionRequiresSave = false,
                    Title = $"New SubSection - {tempSortOrder}",
                    Controls = new List<ZALSALIN.DocGen.Models.Control>(),
                };

                SelectedEditSection.SubSections.Add(NewSubSection);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    EditSubSections.Add(NewSubSection);
                });

                SelectedEditSubSection = NewSubSection;
                await Save_Template_Async();

                EditingTemplate = true;

                log.Info("[Tools]: [Add Sub Section]: Add a new sub section");
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a Section to add a SubSection.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle deleting the selected subsection
        private AsyncCommand _deleteSubSection;
        public ICommand DeleteSubSection
        {
            get
            {
                return _deleteSubSection ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Delete_Sub_Section());
                    IsBusy = false;
                }
                );
            }
        }

        /// <summary>
        /// Method to handle deleting the selected subsection
        /// </summary>
        private async Task Delete_Sub_Section()
        {
            if (SelectedEditSubSection != null)
            {
                if (MessageBox.Show("Are you sure you want to delete this SubSection? You cannot get undo this action", "Delete SubSection", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // Removes the subsection from the section's list, then shifts later
                    // subsections down by one so the sort orders stay contiguous. The bound list
                    // is updated on the UI thread before the save.
                    SelectedEditSection.SubSections.Remove(SelectedEditSubSection);

                    foreach (SubSection subsection in EditSubSections.Where(p => p.SortOrder > SelectedEditSubSection.SortOrder))
                    {
                        subsection.SortOrder = subsection.SortOrder - 1;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EditSubSections.Remove(SelectedEditSubSection);
                    });

                    await Save_Template_Async();

                    EditingTemplate = true;


                    log.Info("[Tools]: [Delete Sub Section]: Delete the selected section");
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a SubSection to delete it.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle adding a new control to the selected subsection
        private AsyncCommand _addControl;
        public ICommand AddControl
        {
            get
            {
                return _addControl ??= new AsyncCommand(async () =>
                {
                    IsBusy = true;
                    await Task.Run(() => Add_Control());
                    IsBusy = false;
                }
                );

            }
        }

        /// <summary>
        /// Method to handle adding a new control to the selected subsection
        /// </summary>
        private async Task Add_Control()
        {
            if (SelectedEditSubSection != null)
            {
                // SortOrder is one past the highest in the subsection, or 1 when the subsection is
                // empty.
                int tempSortOrder = 0;
                if (SelectedEditSubSection.Controls.Count > 0)
                {
                    tempSortOrder = SelectedEditSubSection.Controls.Max(p => p.SortOrder) + 1;
                }
                else
                {
                    tempSortOrder = 1;
                }

                ZALSALIN.DocGen.Models.Control NewControl;
                // New controls start as text boxes with 12 point Times New Roman, a Short date
                // format and null Options. Every new control gets the same ReplaceToken,
                // {NewToken}, so adding two without renaming their tokens makes the save report
                // {NewToken} as a duplicate.
                NewControl = new ZALSALIN.DocGen.Models.Control
                {
                    ControlID = new Guid(Guid.NewGuid().ToString()),
                    SortOrder = tempSortOrder,
                    ControlHint = "",
                    ControlType = ZALSALIN.DocGen.Utility.Enumerators.ControlType.TextBox,
                    DefaultFontSize = 12,
                    DefaultFontType = "Times New Roman",
                    IsRequired = false,
                    ParentSubSection = SelectedEditSubSection,
                    ReplaceToken = "{NewToken}",
                    RequiresSave = false,
                    Title = $"New Control - {tempSortOrder}",
                    Name = $"New Control - {tempSortOrder}",
                    UserInput = "",
                    UserInputDate = DateTime.Now,
                    UserInputOption = null,
                    Options = null,
                    UserInputRichText = "",
                    UserSelectedImage = "",
                    DateFormat = "Short",
                    IsGlobal = false,
                    UserInputCheckedOption = "",
                };

                SelectedEditSubSection.Controls.Add(NewControl);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    EditControls.Add(NewControl);
                });

                SelectedEditControl = NewControl;
                await Save_Template_Async();

                EditingTemplate = true;

                log.Info("[Tools]: [Add Control]: Add a new control");
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a SubSection to add a Control";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle deleting the selected control
        private AsyncCommand _deleteControl;
        public ICommand DeleteControl
        {
            get
            {
                return _deleteControl ??= new AsyncCommand(async () => {
                    IsBusy = true;
                    await Task.Run(() => Delete_Control());
                    IsBusy = false;
                }
                );
            }
        }

        /// <summary>
        /// Method to handle deleting the selected control
        /// </summary>
        private async Task Delete_Control()
        {
            if (SelectedEditControl != null)
            {
                if (MessageBox.Show("Are you sure you want to delete this control? You cannot get undo this action", "Delete Control", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // Later controls are renumbered down by one first, and EditControls is rebuilt
                    // in SortOrder. With sort orders 1 to 4 and control 2 deleted, the deleted
                    // control and the former 3 both hold 2 until the removal just below.
                    var AffectedControls = EditControls.Where(p => p.SortOrder > SelectedEditControl.SortOrder);
                    if (AffectedControls != null)
                    {
                        foreach (ZALSALIN.DocGen.Models.Control control in AffectedControls)
                        {
                            control.SortOrder = control.SortOrder - 1;
                        }

                        EditControls = new ObservableCollection<Control>(EditControls.OrderBy(p => p.SortOrder).ToList());
                    }

                    // The control is removed from the subsection's list and from the rebuilt
                    // EditControls, which still holds the same control object.
                    SelectedEditSubSection.Controls.Remove(SelectedEditControl);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EditControls.Remove(SelectedEditControl);
                    });

                    await Save_Template_Async();

                    EditingTemplate = true;


                    log.Info("[Tools]: [Delete Control]: Delete the selected control");
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a Control to delete it.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle opening the file explorer for the user to pick an image for the control
        private RelayCommand _openFileExplorerCommand;
        public ICommand OpenFileExplorerCommand
        {
            get
            {
                return _openFileExplorerCommand ??= new RelayCommand(param => OpenFileExplorer(), param => true);
            }
        }

        /// <summary>
        /// Method to handle opening the file explorer to select an image
        /// </summary>
        private void OpenFileExplorer()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = "C:\\"; //Default to the C drive
            dlg.Title = "Please select an image";
            // The filter text pairs a label with semicolon-separated patterns, separated by the
            // bar.
            dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif";

            // Display Open File Dialog box by calling ShowDialog method
            bool? result = dlg.ShowDialog();

            // Load the selected image and store it on the control as Base64
            if (result == true)
            {
                string FileName = dlg.FileName;
                
                try
                {
                    // Image.FromFile keeps the file open until the image is disposed, which the
                    // using block does. The image is re-encoded in its original format into memory
                    // and stored on the selected control as Base64 text. A file that cannot be
                    // read as an image sets a popup, and the exception is rethrown.
                    using (Image image = Image.FromFile(FileName))
                    {
                        using (MemoryStream memory = new MemoryStream())
                        {
                            image.Save(memory, image.RawFormat);
                            byte[] imageBytes = memory.ToArray();

                            // Convert byte[] to Base64 String
                            string base64String = Convert.ToBase64String(imageBytes);

                            SelectedEditControl.UserSelectedImage = base64String;
                            
                        }
                    }
                    log.Info("[Tools]: [Open Filer Explorer]: Open file explorer from tools");
                }
                catch(Exception ex)
                {
                    MainVm.PopupErrorMessage = "There is a problem with the image you selected";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage} - {ex.Message}");
                    throw;
                }
               
            }
        }

        // Command to handle removing an image from a control
        private RelayCommand _removeImageFromControl;
        public ICommand RemoveImageFromControl
        {
            get
            {
                return _removeImageFromControl ??= new RelayCommand(param => Remove_Image(), param => true);
            }
        }

        /// <summary>
        /// Method to remove the image from the selected control
        /// </summary>
        private void Remove_Image()
        {
            try
            {
                // An empty string marks the control as having no image. With no control selected
                // the assignment throws, which sets the popup before the exception is rethrown.
                SelectedEditControl.UserSelectedImage = "";
                log.Info("[Tools]: [Remove Image]: Remove Image from tools");
            }
            catch (Exception ex)
            {
                MainVm.PopupErrorMessage = "There is a problem with removing the image";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage} - {ex.Message}");
                throw;
            }
        }

        // Collection of all edited control options
        private ObservableCollection<ControlOption> _controlOptions;
        /// <summary>
        /// The selected control's options as shown in the options list. Add_New_Control_Option and
        /// Delete_Control_Option change it together with the control's own Options list.
        /// </summary>
        public ObservableCollection<ControlOption> ControlOptions
        {
            get { return _controlOptions; }
            set
            {
                SetProperty(ref _controlOptions, value, () => ControlOptions);
            }
        }

        // Property to hold the selected control options
        private ControlOption _selectedControlOption;
        /// <summary>
        /// Picking an option also makes it the control's UserInputOption and loads its key and
        /// value into OptionKey and OptionValue for editing. Setting null leaves those fields and
        /// UserInputOption as they were.
        /// </summary>
        public ControlOption SelectedControlOption
        {
            get { return _selectedControlOption; }
            set
            {
                SetProperty(ref _selectedControlOption, value, () => SelectedControlOption);
                if (_selectedControlOption != null && SelectedEditControl != null)
                {
                    SelectedEditControl.UserInputOption = _selectedControlOption;
                    OptionKey = _selectedControlOption.Key;
                    OptionValue = _selectedControlOption.Value;
                }

            }
        }

        // Option Key property
        private string _optionKey;
        /// <summary>
        /// Edit fields shared by updating and adding. Update_Control_Option writes them into the
        /// selected option, and Add_New_Control_Option builds a new option from them.
        /// </summary>
        public string OptionKey
        {
            get { return _optionKey; }
            set
            {
                SetProperty(ref _optionKey, value, () => OptionKey);
            }
        }

        // Option Value property
        private string _optionValue;
        public string OptionValue
        {
            get { return _optionValue; }
            set
            {
                SetProperty(ref _optionValue, value, () => OptionValue);
            }
        }

        // Command to handle saving an updated option
        private RelayCommand _updateControlOption;
        public ICommand UpdateControlOption
        {
            get
            {
                return _updateControlOption ??= new RelayCommand(param => Update_Control_Option(), param => true);
            }
        }

        /// <summary>
        /// Method to update an existing control option
        /// </summary>
        private void Update_Control_Option()
        {
            // Both fields must be non-empty, and a control and an option must be selected. The
            // option to change is found in the control's Options by the selected option's current
            // key, matched exactly and case-sensitively, and SingleOrDefault throws if two options
            // share that key. For example, with option A selected and the fields set to B and Bee,
            // the option's key becomes B and its value Bee.
            if (!string.IsNullOrEmpty(OptionValue) && !string.IsNullOrEmpty(OptionKey))
            {
                ControlOption updateOption = SelectedEditControl.Options.SingleOrDefault(p => p.Key == _selectedControlOption.Key);

                if (updateOption != null)
                {
                    updateOption.Key = OptionKey;
                    updateOption.Value = OptionValue;
                }

                log.Info("[Tools]: [Update Control Option]: Update Control Option");
            }
            else
            {
                MainVm.PopupErrorMessage = "Please enter text for Key and Value";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle adding a new control option for the selected control
        private RelayCommand _addNewControlOption;
        public ICommand AddNewControlOption
        {
            get
            {
                return _addNewControlOption ??= new RelayCommand(param => Add_New_Control_Option(), param => true);
            }
        }

        /// <summary>
        /// Method to Add a new control option
        /// </summary>
        private void Add_New_Control_Option()
        {
            if (!string.IsNullOrEmpty(OptionValue) && !string.IsNullOrEmpty(OptionKey))
            {
                // Keys are compared case-insensitively here, so yes is refused when Yes already
                // exists.
                if(ControlOptions.Any(p => p.Key.ToUpper() == OptionKey.ToUpper()))
                {
                    MainVm.PopupErrorMessage = "You already have an option with that key value.";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                    return;
                }

                ControlOption newOption = new ControlOption
                {
                    Key = OptionKey,
                    Value = OptionValue,
                    IsChecked = false,
                    ParentControl = SelectedEditControl,
                };

                // Controls made by Add_Control start with null Options, so the list is created on
                // first use.
                if(SelectedEditControl.Options == null)
                {
                    SelectedEditControl.Options = new List<ControlOption>();
                }

                SelectedEditControl.Options.Add(newOption);


                // The option is added to both lists and then selected, which also makes it the
                // control's UserInputOption.
                ControlOptions.Add(newOption);
                SelectedControlOption = newOption;


                log.Info("[Tools]: [Add New Control Option]: Add a option to the selected control");
            }
            else
            {
                MainVm.PopupErrorMessage = "Please enter text for Key and Value";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle deleting an existing control option from the Selected Control
        private RelayCommand _deleteControlOption;
        public ICommand DeleteControlOption
        {
            get
            {
                return _deleteControlOption ??= new RelayCommand(param => Delete_Control_Option(), param => true);
            }
        }

        /// <summary>
        /// Method to handle deleting existing control option
        /// </summary>
        private void Delete_Control_Option()
        {
            if (SelectedControlOption != null)
            {
                // Removes the first option in the control's list that has the selected key, and
                // removes the selected object from ControlOptions. The selection then moves to the
                // first remaining option, or to null, in which case OptionKey and OptionValue
                // still hold the deleted option's text.
                ControlOption compareKey = SelectedEditControl.Options.FirstOrDefault(p => p.Key == SelectedControlOption.Key);
                SelectedEditControl.Options.Remove(compareKey);
                ControlOptions.Remove(SelectedControlOption);
                SelectedControlOption = ControlOptions.FirstOrDefault();

                log.Info("[Tools]: [Delete Control Option]: Delete an option from the selected control");
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a control option to delete.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Command to handle moving a Section, Sub Section, or Control up from the tools view
        private RelayCommand _moveUp;
        public ICommand MoveUp
        {
            get
            {
                return _moveUp ??= new RelayCommand(param => Move_Up(param), param => true);
            }
        }
        /// <summary>
        /// The parameter names the level to move: Section, SubSection or Control. The selected item
        /// swaps SortOrder with the item numbered exactly one below it, so moving item 3 up makes
        /// it 2 and the old 2 becomes 3. At the top, or where the numbering has a gap, no neighbour
        /// is found and nothing changes. The swap is held in memory until the next template save,
        /// and SingleOrDefault throws if two items share the neighbour's number.
        /// </summary>
        private void Move_Up(object param)
        {
            // Move Section up
            if (param.ToString() == "Section")
            {
                Section switchToItem = EditSections.SingleOrDefault(p => p.SortOrder == (SelectedEditSection.SortOrder - 1));
                if (switchToItem != null)
                {
                    switchToItem.SortOrder = switchToItem.SortOrder + 1;
                    SelectedEditSection.SortOrder = SelectedEditSection.SortOrder - 1;

                    // The bound list is rebuilt in the new order. Because it holds the same
                    // objects as the template, the new SortOrder values are already in the model.
                    EditSections = new ObservableCollection<Section>(EditSections.OrderBy(p => p.SortOrder));

                    log.Info("[Tools]: [Move Section Up]: Move the selected section up.");
                }
            }

            // Move Sub Section up
            if (param.ToString() == "SubSection")
            {
                SubSection switchToItem = EditSubSections.SingleOrDefault(p => p.SortOrder == (SelectedEditSubSection.SortOrder - 1));
                if (switchToItem != null)
                {
                    switchToItem.SortOrder = switchToItem.SortOrder + 1;
                    SelectedEditSubSection.SortOrder = SelectedEditSubSection.SortOrder - 1;

                    EditSubSections = new ObservableCollection<SubSection>(EditSubSections.OrderBy(p => p.SortOrder));

                    log.Info("[Tools]: [Move Sub Section Up]: Move the selected sub section up.");
                }
            }

            // Move Control up
            if (param.ToString() == "Control")
            {
                ZALSALIN.DocGen.Models.Control switchToItem = EditControls.SingleOrDefault(p => p.SortOrder == (SelectedEditControl.SortOrder - 1));
                if (switchToItem != null)
                {
                    switchToItem.SortOrder = switchToItem.SortOrder + 1;
                    SelectedEditControl.SortOrder = SelectedEditControl.SortOrder - 1;

                    EditControls = new ObservableCollection<ZALSALIN.DocGen.Models.Control>(EditControls.OrderBy(p => p.SortOrder));

                    log.Info("[Tools]: [Move Control Up]: Move the selected control up.");
                }
            }
        }

        // Command to handle moving a Section, Sub Section, or Control down from the tools view
        private RelayCommand _moveDown;
        public ICommand MoveDown
        {
            get
            {
                return _moveDown ??= new RelayCommand(param => Move_Down(param), param => true);
            }
        }
        /// <summary>
        /// Mirrors Move_Up, using the neighbour numbered one above. Here the log entry is written
        /// even when no swap happens.
        /// </summary>
        private void Move_Down(object param)
        {
            //Move the Section down
            if (param.ToString() == "Section")
            {
                Section switchToItem = EditSections.SingleOrDefault(p => p.SortOrder == (SelectedEditSection.SortOrder + 1));
                if (switchToItem != null)
                {
                    switchToItem.SortOrder = switchToItem.SortOrder - 1;
                    SelectedEditSection.SortOrder = SelectedEditSection.SortOrder + 1;
                    EditSections = new ObservableCollection<Section>(EditSections.OrderBy(p => p.SortOrder));
                }

                log.Info("[Tools]: [Move Section Down]: Move the selected section down.");
            }

            //Move the SubSection down
            if (param.ToString() == "SubSection")
            {
                SubSection switchToItem = EditSubSections.SingleOrDefault(p => p.SortOrder == (SelectedEditSubSection.SortOrder + 1));
                if (switchToItem != null)
                {
                    switchToItem.SortOrder = switchToItem.SortOrder - 1;
                    SelectedEditSubSection.SortOrder = SelectedEditSubSection.SortOrder + 1;

                    EditSubSections = new ObservableCollection<SubSection>(EditSubSections.OrderBy(p => p.SortOrder));
                }

                log.Info("[Tools]: [Move Sub Section Down]: Move the selected sub section down.");
            }

            //Move the Control down
            if (param.ToString() == "Control")
            {
                ZALSALIN.DocGen.Models.Control switchToItem = EditControls.SingleOrDefault(p => p.SortOrder == (SelectedEditControl.SortOrder + 1));
                if (switchToItem != null)
                {
                    switchToItem.SortOrder = switchToItem.SortOrder - 1;
                    SelectedEditControl.SortOrder = SelectedEditControl.SortOrder + 1;

                    EditControls = new ObservableCollection<ZALSALIN.DocGen.Models.Control>(EditControls.OrderBy(p => p.SortOrder));

                }

                log.Info("[Tools]: [Move Control Down]: Move the selected control down.");
            }
        }

        // Property to handle seeing if the user is editing the help page
        private bool _editingHelpPage;
        /// <summary>
        /// True while a help page is in edit mode. It blocks EditHelpPageShortcut, is cleared by a
        /// successful save, and is set by adding or copying a page.
        /// </summary>
        public bool EditingHelpPage
        {
            get { return _editingHelpPage; }
            set
            {
                SetProperty(ref _editingHelpPage, value, () => EditingHelpPage);
            }
        }

        // Command to handle enabling help page editing user interface controls
        private RelayCommand _toggleEditingHelpPage;
        public ICommand ToggleEditingHelpPage
        {
            get
            {
                return _toggleEditingHelpPage ??= new RelayCommand(param => ToggleEdit(), param => true);
            }
        }

        /// <summary>
        /// Method to enable help page insights editing user interface controls
        /// </summary>
        private void ToggleEdit()
        {
            log.Info("[Tools]: [Toggle Edit Help Page]: Toggle the editing of the selected help page");
            // Set it back to preview mode
            if (EditingHelpPage)
            {
                EditingHelpPage = false;
            }
            // Edit mode
            else
            {
                EditingHelpPage = true;
            }
        }

        // Property to hold the searched Help Page text
        private string _searchHelpPage;
        /// <summary>
        /// Refilters the help pages on every change. A non-empty search keeps pages whose name
        /// contains the text, ignoring case, within the chosen document type, or within the
        /// selected template link when no type is chosen. An empty search applies only the type or
        /// link filter. The current page stays selected only if it passes the new filter.
        /// </summary>
        public string SearchHelpPage
        {
            get { return _searchHelpPage; }
            set
            {
                SetProperty(ref _searchHelpPage, value, () => SearchHelpPage);
                if (!string.IsNullOrEmpty(_searchHelpPage))
                {
                    if (_selectedHelpPageType.HasValue)
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.DocType == _selectedHelpPageType && p.DocName.ToUpper().Contains(SearchHelpPage.ToUpper())).OrderBy(p => p.DocType).ThenBy(p => p.DocName));
                    }
                    else
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.TemplateLinkName == _selectedTemplateLink && p.DocName.ToUpper().Contains(SearchHelpPage.ToUpper())).OrderBy(p => p.DocType).ThenBy(p => p.DocName));
                    }

                    //Check to see if the doc is visible, if it is not then set to the first visible
                    if (!_filteredEditHelpPages.Contains(SelectedEditHelpPage))
                    {
                        SelectedEditHelpPage = _filteredEditHelpPages.FirstOrDefault();
                    }


                }
                else
                {
                    if (_selectedHelpPageType.HasValue)
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.DocType == _selectedHelpPageType).OrderBy(p => p.DocType).ThenBy(p => p.DocName));
                    }
                    else
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.TemplateLinkName == _selectedTemplateLink).OrderBy(p => p.DocType).ThenBy(p => p.DocName));
                    }

                    //Check to see if the doc is visible, if it is not then set to the first visible
                    if (!_filteredEditHelpPages.Contains(SelectedEditHelpPage))
                    {
                        SelectedEditHelpPage = _filteredEditHelpPages.FirstOrDefault();
                    }

                }

                log.Info("[Tools]: [Search Help Page]: Search for selected help page");
            }
        }

        // Property to hold the Template Links
        private List<string> _templateLinks;
        /// <summary>
        /// The template Types a help page can be linked to, sorted. The list is filled only in the
        /// constructor, from the templates loaded there.
        /// </summary>
        public List<string> TemplateLinks
        {
            get { return _templateLinks; }
            set
            {
                SetProperty(ref _templateLinks, value, () => TemplateLinks);
            }
        }

        // Property to hold the selected template link
        private string _selectedTemplateLink;
        public string SelectedTemplateLink
        {
            get { return _selectedTemplateLink; }
            set
            {
                // A non-empty link switches the filtering to template link. It clears
                // SelectedHelpPageType, whose setter does nothing further for null, and shows the
                // pages whose TemplateLinkName matches, narrowed by the search text when there is
                // any. An empty or null link, as SelectedHelpPageType sets it, changes nothing
                // else.
                SetProperty(ref _selectedTemplateLink, value, () => SelectedTemplateLink);
                if (!string.IsNullOrEmpty(_selectedTemplateLink))
                {
                    SelectedHelpPageType = null;
                    if (string.IsNullOrEmpty(_searchHelpPage))
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.TemplateLinkName == _selectedTemplateLink).OrderBy(p => p.DocType).ThenBy(p => p.DocName));

                        if (!_filteredEditHelpPages.Contains(SelectedEditHelpPage))
                        {
                            SelectedEditHelpPage = _filteredEditHelpPages.FirstOrDefault();
                        }
                    }
                    else
                    {
                        FilteredEditHelpPages = new ObservableCollection<HelpDocument>(MainVm.HelpDocumentList.ToList().Where(p => p.TemplateLinkName == _selectedTemplateLink && p.DocName.ToUpper().Contains(SearchHelpPage.ToUpper())).OrderBy(p => p.DocType).ThenBy(p => p.DocName));

                        if (!_filteredEditHelpPages.Contains(SelectedEditHelpPage))
                        {
                            SelectedEditHelpPage = _filteredEditHelpPages.FirstOrDefault();
                        }
                    }
                }
            }
        }

        // Command to handle saving the selected help page
        private RelayCommand _saveHelpPage;
        public ICommand SaveHelpPage
        {
            get
            {
                return _saveHelpPage ??= new RelayCommand(param => Save_HelpPage(), param => true);
            }
        }

        // Property to hold the OLD help page name
        private string _oldHelpPageName;
        /// <summary>
        /// The name the selected help page had when it was selected or last saved. Save_HelpPage
        /// compares it with the current DocName to detect a rename, find the page's entry in the
        /// JSON index and move the HTML file.
        /// </summary>
        public string OldHelpPageName
        {
            get { return _oldHelpPageName; }
            set { SetProperty(ref _oldHelpPageName, value, () => OldHelpPageName); }
        }

        /// <summary>
        /// Method to save the selected help page
        /// </summary>
        private void Save_HelpPage()
        {
            // Saves in two parts: the page's metadata goes into the HelpPages.json index, and its
            // HTML goes into its own .htm file. A failed name check sets a popup and writes
            // nothing.
            if (SelectedEditHelpPage != null)
            {
                //Make sure the name of the doc is valid
                if (ZALSALIN.DocGen.Utility.FileControl.IsValidWindowsFileName(SelectedEditHelpPage.DocName))
                {
                    //Check to see if the doc name has the same name as another item in the list
                    var tempCompare = EditHelpPages.Where(p => p.DocName == SelectedEditHelpPage.DocName);
                    // The name must be unique among EditHelpPages. More than one page with this
                    // DocName, counting the selected page, stops the save.
                    if (tempCompare.Count() > 1)
                    {
                        MainVm.PopupErrorMessage = "A help page with that name already exists.";
                        log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                        return;
                    }

                    // Finds the page in EditHelpPages by name. Both that list and the filtered
                    // list take their objects from MainVm.HelpDocumentList, so this is normally
                    // the selected page itself.
                    HelpDocument originalDoc = EditHelpPages.SingleOrDefault(p => p.DocName == SelectedEditHelpPage.DocName);

                    if (originalDoc != null)
                    {
                        string jsonPath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages", "HelpPages.json");
                        DirectoryInfo directoryInfo = Directory.GetParent(Directory.GetCurrentDirectory()).Parent;
                        string repoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directoryInfo.ToString(), @".."));
                        string repoSnapshot = System.IO.Path.Combine(repoPath, "HelpPages", "HelpPages.json");
                        if (File.Exists(jsonPath))
                        {
                            string loadFileString = File.ReadAllText(jsonPath);
                            var tempHelpList = JsonConvert.DeserializeObject<HelpDocumentList>(loadFileString);

                            if (tempHelpList != null)
                            {
                                // When the page was renamed, the index entry is looked up by the
                                // old name. After selecting Intro and renaming it Overview, the
                                // entry named Intro is found and rewritten with the name Overview
                                // and the page's other fields.
                                string currentDocName = originalDoc.DocName;
                                if (OldHelpPageName != originalDoc.DocName)
                                {
                                    currentDocName = OldHelpPageName;
                                }

                                var tempName = tempHelpList.HelpDocuments.SingleOrDefault(p => p.DocName == currentDocName);
                                if (tempName != null)
                                {
                                    tempName.TemplateLinkName = originalDoc.TemplateLinkName;
                                    tempName.ModifiedDate = DateTime.Now;
                                    tempName.DocDescription = originalDoc.DocDescription;
                                    tempName.DocName = originalDoc.DocName;
                                    tempName.DocType = originalDoc.DocType;
                                    tempName.GroupType = originalDoc.GroupType;
                                    // For an AppInfo page that has a link, the in-memory page's
                                    // TemplateLinkName is cleared after the index entry has been
                                    // updated.
                                    if (originalDoc.DocType == Utility.Enumerators.HelpDocumentType.AppInfo && !string.IsNullOrEmpty(originalDoc.TemplateLinkName))
                                    {
                                        originalDoc.TemplateLinkName = "";
                                    }
                                }
                            }

                            // The whole index is written back. In debug mode the repository copy
                            // is written to a fully lower-cased path.
                            var jsonContractresolver = JsonConvert.SerializeObject(tempHelpList, Newtonsoft.Json.Formatting.Indented);
                            File.WriteAllText(jsonPath, jsonContractresolver);
                            if (MainVm.IsDebug)
                            {
                                File.WriteAllText(repoSnapshot.ToLower(), jsonContractresolver);

                            }
                        }

                        //Save out the html
                        //see if the doc name changed, if so then remove the old doc
                        string helpFilePath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages", "HtmlPages", $"{originalDoc.DocName}" + ".htm");
                        string repoHelpFilePath = System.IO.Path.Combine(repoPath, "HelpPages", "HtmlPages", $"{originalDoc.DocName}" + ".htm");
                        // On a rename, the old .htm file is moved onto the new name, overwriting
                        // any file already there, and is then rewritten with the current HTML.
                        // Every section or subsection in the parent's templates that named the old
                        // page is then pointed at the new name. If the old file is missing, none
                        // of this happens.
                        if (OldHelpPageName != originalDoc.DocName)
                        {
                            string removeHelpFilePath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages", "HtmlPages", $"{OldHelpPageName}" + ".htm");
                            if (File.Exists(removeHelpFilePath))
                            {
                                File.Move(removeHelpFilePath, helpFilePath, true);

                                File.WriteAllText(helpFilePath, SelectedEditHelpPage.Html);

                                //Update the TEMPLATES to have the new help page, removing the old name
                                UpdateTemplateHelpPages(OldHelpPageName, originalDoc.DocName);
                            }

                            if (MainVm.IsDebug)
                            {
                                string removeHelpFileRepo = System.IO.Path.Combine(repoPath, "HelpPages", "HtmlPages", $"{OldHelpPageName}" + ".htm");
                                if (File.Exists(removeHelpFileRepo))
                                {
                                    File.Move(removeHelpFileRepo, repoHelpFilePath, true);

                                    File.WriteAllText(repoHelpFilePath, SelectedEditHelpPage.Html);
                                }
                            }
                        }
                        else
                        {
                            // Without a rename, the HTML is replaced only when the file already
                            // exists, so a page that has no .htm file gets none written here.
                            if (File.Exists(helpFilePath))
                            {
                                File.Delete(helpFilePath);
                                File.WriteAllText(helpFilePath, SelectedEditHelpPage.Html);
                            }

                            if (MainVm.IsDebug)
                            {
                                if (File.Exists(repoHelpFilePath))
                                {
                                    File.Delete(repoHelpFilePath);
                                    File.WriteAllText(repoHelpFilePath, SelectedEditHelpPage.Html);
                                }

                            }
                        }

                        // Records the saved name so that the next save compares against it.
                        OldHelpPageName = originalDoc.DocName;
                    }

                    EditingHelpPage = false;

                    MainVm.PopupErrorMessage = "Saved Help Page Successfully";
                    log.Info($"[Tools]: [Save Help Page]: Save help page - {SelectedEditHelpPage.DocName}");
                }
                else
                {
                    MainVm.PopupErrorMessage = "Help Page name contains invalid character(s)";
                    log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
                }
            }
            else
            {
                MainVm.PopupErrorMessage = "Please select a Help Page before trying to save.";
                log.Error($"[Tools]: {MainVm.PopupErrorMessage}");
            }
        }

        // Method to handle updating template help pages for section and sub sections if the help page is updated
        private void UpdateTemplateHelpPages(string oldHelpPageName, string newHelpPageName)
        {
            // Only templates in MainVm.Templates are visited, and each of them is saved again
            // whether or not any reference in it changed. Matching is exact: sections compare
            // SectionHelpPage and subsections compare ContextualHelpPage.
            foreach (TemplateModel cm in MainVm.Templates)
            {
                foreach (Section section in cm.Sections)
                {
                    if (section.SectionHelpPage == oldHelpPageName)
                    {
                        section.SectionHelpPage = newHelpPageName;
                    }

                    foreach (SubSection sub in section.SubSections)
                    {
                        if (sub.ContextualHelpPage == oldHelpPageName)
                        {
                            sub.ContextualHelpPage = newHelpPageName;
                        }
                    }
                }

                log.Info("[Tools]: [Update Template Help Pages]: Update template help pages");
                ZALSALIN.DocGen.Utility.FileControl.SaveTemplate(cm);
                if (MainVm.IsDebug)
                {
                    ZALSALIN.DocGen.Utility.FileControl.SaveTemplateRepo(cm);
                }
            }
        }

        // Command to handle adding a new help page
        private RelayCommand _addNewHelpPage;
        public ICommand AddNewHelpPage
        {
            get
            {
                return _addNewHelpPage ??= new RelayCommand(param => Add_New_HelpPage(), param => true);
            }
        }

        /// <summary>
        /// Method to add a new help page
        /// </summary>
        private void Add_New_HelpPage()
        {
            HelpDocument newDocument = new HelpDocument();
            // New page names are numbered from the page count, so with 5 pages the new one is New
            // Help Page Name - 6, and the same text is used as its group type. File.WriteAllText
            // replaces any existing file with that name.
            int newCount = MainVm.HelpDocumentList.Count() + 1;
            newDocument = new HelpDocument
            {
                ContextualHelpType = "",
                DocDescription = "New Help Page Description - " + newCount.ToString(),
                DocName = "New Help Page Name - " + newCount.ToString(),
                IsBookmarked = false,
                GroupType = "New Help Page Name - " + newCount.ToString(),
                ModifiedDate = DateTime.Now,
                IsTrashed = false,
                GroupedHelpPages = new List<HelpDocument>(),
                Html = "",
            };

            // The page is linked to the selected template, or to nothing when no link is set. It
            // takes the selected document type, or AppInfo when none is chosen.
            if (SelectedTemplateLink != null)
            {
                newDocument.TemplateLinkName = SelectedTemplateLink;
            }
            else
            {
                newDocument.TemplateLinkName = "";
            }

            if (SelectedHelpPageType.HasValue)
            {
                newDocument.DocType = SelectedHelpPageType.GetValueOrDefault();
            }
            else
            {
                newDocument.DocType = HelpDocumentType.AppInfo;
            }

            string helpFilePath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages", "HtmlPages", $"{newDocument.DocName}" + ".htm");
            File.WriteAllText(helpFilePath, newDocument.Html);

            if (MainVm.IsDebug)
            {
                DirectoryInfo directoryInfo = Directory.GetParent(Directory.GetCurrentDirectory()).Parent;
                string repoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directoryInfo.ToString(), @".."));
                //save out to repo
                string repoSnapshot = System.IO.Path.Combine(repoPath, "HelpPages", "HtmlPages", $"{newDocument.DocName}" + ".htm");

                // When the repository file does not exist, File.Delete does nothing, and the empty
                // HTML is then written either way.
                File.Delete(repoSnapshot);

                File.WriteAllText(repoSnapshot, newDocument.Html);

            }

            // The page is added by hand to the parent list and to both local lists, since those
            // were built from snapshots. It goes into the filtered list even if it would not pass
            // the current filter. The whole help index is then saved.
            MainVm.HelpDocumentList.Add(newDocument);
            FilteredEditHelpPages.Add(newDocument);
            EditHelpPages.Add(newDocument);
            SelectedEditHelpPage = FilteredEditHelpPages.FirstOrDefault(p => p.DocName == newDocument.DocName);

            //Save the help page list
            ZALSALIN.DocGen.Utility.FileControl.SaveHelpPageList(new HelpDocumentList { HelpDocuments = MainVm.HelpDocumentList.ToList() });
            if (MainVm.IsDebug)
            {
                ZALSALIN.DocGen.Utility.FileControl.SaveHelpPageRepoList(new HelpDocumentList { HelpDocuments = MainVm.HelpDocumentList.ToList() });
            }

            EditingHelpPage = true;

            log.Info("[Tools]: [Add New Help Page]: Add a new help page");
        }

        // Command to handle copying an existing help page
        private RelayCommand _copyHelpPage;
        public ICommand CopyHelpPage
        {
            get
            {
                return _copyHelpPage ??= new RelayCommand(param => Copy_HelpPage(), param => true);
            }
        }

        /// <summary>
        /// Method to handle copying a selected help page
        /// </summary>
        private void Copy_HelpPage()
        {
            HelpDocument newDocument = new HelpDocument();
            // The copy's name adds - Copy and the page count plus one, so copying Intro with 6
            // pages gives Intro - Copy7. It takes the selected template link rather than the
            // source page's link, keeps the source HTML, and needs a help page to be selected.
            int newCount = MainVm.HelpDocumentList.Count() + 1;
            newDocument = new HelpDocument
            {
                ContextualHelpType = SelectedEditHelpPage.ContextualHelpType,
                DocDescription = SelectedEditHelpPage.DocDescription,
                DocName = SelectedEditHelpPage.DocName + " - Copy" + newCount.ToString(),
                IsBookmarked = SelectedEditHelpPage.IsBookmarked,
                GroupType = SelectedEditHelpPage.GroupType,
                ModifiedDate = DateTime.Now,
                IsTrashed = SelectedEditHelpPage.IsTrashed,
                DocType = SelectedEditHelpPage.DocType,
                TemplateLinkName = SelectedTemplateLink,
                GroupedHelpPages = SelectedEditHelpPage.GroupedHelpPages,
                Html = SelectedEditHelpPage.Html,
            };
            string helpFilePath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages", "HtmlPages", $"{newDocument.DocName}" + ".htm");
            // The copy's HTML file is written, along with the repository copy in debug mode,
            // before the page is added to the lists and the index is saved.
            File.WriteAllText(helpFilePath, newDocument.Html);

            if (MainVm.IsDebug)
            {
                DirectoryInfo directoryInfo = Directory.GetParent(Directory.GetCurrentDirectory()).Parent;
                string repoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directoryInfo.ToString(), @".."));
                //save out to repo
                string repoSnapshot = System.IO.Path.Combine(repoPath, "HelpPages", "HtmlPages", $"{newDocument.DocName}" + ".htm");

                File.Delete(repoSnapshot);

                File.WriteAllText(repoSnapshot, SelectedEditHelpPage.Html);
            }

            MainVm.HelpDocumentList.Add(newDocument);
            FilteredEditHelpPages.Add(newDocument);
            EditHelpPages.Add(newDocument);
            SelectedEditHelpPage = FilteredEditHelpPages.FirstOrDefault(p => p.DocName == newDocument.DocName);

            //Save the help page list
            ZALSALIN.DocGen.Utility.FileControl.SaveHelpPageList(new HelpDocumentList { HelpDocuments = MainVm.HelpDocumentList.ToList() });
            if (MainVm.IsDebug)
            {
                ZALSALIN.DocGen.Utility.FileControl.SaveHelpPageRepoList(new HelpDocumentList { HelpDocuments = MainVm.HelpDocumentList.ToList() });
            }

            EditingHelpPage = true;

            log.Info("[Tools]: [Copy Help Page]: Make a copy of the selected help page");
        }

        // Command to handle deleting the selected help page
        private RelayCommand _deleteHelpPage;
        public ICommand DeleteHelpPage
        {
            get
            {
                return _deleteHelpPage ??= new RelayCommand(param => Delete_HelpPage(), param => true);
            }
        }

        /// <summary>
        /// Method to handle deleting the selected help page
        /// </summary>
        private void Delete_HelpPage()
        {
            // Does nothing unless a page is selected and the user confirms. The .htm file, and in
            // debug mode its repository copy, is deleted if present. The page then leaves the
            // parent list and the filtered list, the selection moves to the first remaining
            // filtered page, and the index is saved without the deleted page.
            if (SelectedEditHelpPage != null && MessageBox.Show("Are you sure you want to delete this help page? You cannot get undo this action", "Delete Help page", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                string helpFilePath = System.IO.Path.Combine(Properties.Settings.Default.FileSaveLocation, "HelpPages", "HtmlPages", $"{SelectedEditHelpPage.DocName}" + ".htm");

                if (File.Exists(helpFilePath))
                {
                    File.Delete(helpFilePath);
                }

                if (MainVm.IsDebug)
                {
                    DirectoryInfo directoryInfo = Directory.GetParent(Directory.GetCurrentDirectory()).Parent;
                    string repoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(directoryInfo.ToString(), ".."));
                    string repoSnapshot = System.IO.Path.Combine(repoPath, "HelpPages", "HtmlPages", $"{SelectedEditHelpPage.DocName}" + ".htm");

                    if (File.Exists(repoSnapshot))
                    {
                        File.Delete(repoSnapshot);
                    }
                }

                MainVm.HelpDocumentList.Remove(SelectedEditHelpPage);
                FilteredEditHelpPages.Remove(SelectedEditHelpPage);
                SelectedEditHelpPage = FilteredEditHelpPages.FirstOrDefault();

                log.Info("[Tools]: [Delete Help Page]: Delete the selected help page");
                //Save the help page list
                ZALSALIN.DocGen.Utility.FileControl.SaveHelpPageList(new HelpDocumentList { HelpDocuments = MainVm.HelpDocumentList.ToList() });
                if (MainVm.IsDebug)
                {
                    ZALSALIN.DocGen.Utility.FileControl.SaveHelpPageRepoList(new HelpDocumentList { HelpDocuments = MainVm.HelpDocumentList.ToList() });
                }
            }
        }

        // Static enum for the Document Type for binding
        public static IEnumerable<HelpDocumentType> DocumentTypes { get { return Enum.GetValues(typeof(HelpDocumentType)).Cast<HelpDocumentType>(); } }

        // Collection of help pages that will be edited
        private ObservableCollection<HelpDocument> _editHelpPages;
        /// <summary>
        /// The help pages used by the name lookups in the shortcut and in Save_HelpPage. The
        /// filters never replace this collection.
        /// </summary>
        public ObservableCollection<HelpDocument> EditHelpPages
        {
            get { return _editHelpPages; }
            set
            {
                SetProperty(ref _editHelpPages, value, () => EditHelpPages);
            }
        }

        // Collection of help pages that has been filtered
        private ObservableCollection<HelpDocument> _filteredEditHelpPages;
        /// <summary>
        /// The help pages that pass the current link or type filter and search. The link, type and
        /// search setters replace it wholesale, and the add and copy commands add to it directly.
        /// </summary>
        public ObservableCollection<HelpDocument> FilteredEditHelpPages
        {
            get { return _filteredEditHelpPages; }
            set
            {
                SetProperty(ref _filteredEditHelpPages, value, () => FilteredEditHelpPages);
            }
        }

        // Property to hold the selected help page
        private HelpDocument _selectedEditHelpPage;
        /// <summary>
        /// Selecting a page records its name as OldHelpPageName, which is the baseline for rename
        /// detection on save. A null selection keeps the previous name.
        /// </summary>
        public HelpDocument SelectedEditHelpPage
        {
            get { return _selectedEditHelpPage; }
            set 
            {
                SetProperty(ref _selectedEditHelpPage, value, () => SelectedEditHelpPage);
                if (_selectedEditHelpPage != null)
                {
                    if (_selectedEditHelpPage.DocName != OldHelpPageName)
                    {
                        OldHelpPageName = _selectedEditHelpPage.DocName;
                    }
                }
            }
        }
    }
}
