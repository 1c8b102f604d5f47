/*
 * Hosts the Settings area and switches between a home page and four child settings view models.
 * The constructor builds each child once, passing itself as their parent. SelectSetting and
 * SetSelection then only swap which existing instance CurrentView holds and toggle
 * ShowSettingsHome. Reset goes back to the home page by calling SetSelection with zero.
 */
using ZALSALIN.DocGen.ViewModels.SettingsViewModels;
using System.Windows.Input;
using ZALSALIN.DocGen.Utility;
using System.Runtime.CompilerServices;

namespace ZALSALIN.DocGen.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {

        /// <summary>
        ///  notifies the view property changed
        ///  updates the currently selected view
        /// </summary>
        private object _currentView;
        /// <summary>
        /// This holds the child view model being shown, or null while the home page is shown.
        /// </summary>
        public object CurrentView
        {
            get => _currentView;
            set => SetProperty(ref _currentView, value, () => CurrentView);
        }

        // References to the parent and sibling VMs
        public MainWindowViewModel MainVm { get; set; }

        // Child VMs
        public ManagementUtilityViewModel ManagementUtilityVm { get; set; }
        public ActivateProjectTemplatesViewModel ActivateProjectTemplatesVm { get; set; }
        public SavedFilesLocationViewModel SavedFilesLocationVm { get; set; }
        public AboutViewModel AboutVm { get; set; }

        // LOGGING
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(App));

        // CONSTRUCTOR
        public SettingsViewModel(MainWindowViewModel parentVm)
        {
            MainVm = parentVm;

            // Each child is created once and given this instance. Switching views reuses the same
            // objects, so their state survives moving between pages.
            ManagementUtilityVm = new ManagementUtilityViewModel(this);
            ActivateProjectTemplatesVm = new ActivateProjectTemplatesViewModel(this);
            SavedFilesLocationVm = new SavedFilesLocationViewModel(this);
            AboutVm = new AboutViewModel(this);

            // This is the same home state that SetSelection produces for "0".
            ShowSettingsHome = true;
            CurrentView = null;

        }

        // BACKING FIELD
        private RelayCommand _selectSetting;
        public ICommand SelectSetting
        {
            get
            {
                if (_selectSetting == null)
                {
                    // The command is created lazily and always executable. Its parameter goes
                    // straight to SetSelection.
                    _selectSetting = new RelayCommand(
                        param => SetSelection(param),
                        param => true
                        );
                }
                return _selectSetting;
            }
        }

        public void SetSelection(object param)
        {
            // param must be non-null, because ToString is called on it before any comparison.
            log.Info("[Settings]: [Set Selection]: " + param.ToString());

            // The checks are separate ifs on the string form. A value outside "0" to "4" is logged
            // and changes nothing.
            if (param.ToString() == "0")
            {
                ShowSettingsHome = true;
                CurrentView = null;
                log.Info("[Settings]: [Set Selection]: Show Settings home page");
            }

            if (param.ToString() == "1")
            {
                ShowSettingsHome = false;
                CurrentView = ManagementUtilityVm;
                // Only the management utility is refreshed, and this happens every time it is
                // selected, after it becomes the current view.
                ManagementUtilityVm.GetManagementUtility();
                log.Info("[Settings]: [Set Selection]: Show Management Utility");
            }

            if (param.ToString() == "2")
            {
                ShowSettingsHome = false;
                CurrentView = ActivateProjectTemplatesVm;
                log.Info("[Settings]: [Set Selection]: Show activate project templates");
            }

            if (param.ToString() == "3")
            {
                ShowSettingsHome = false;
                CurrentView = SavedFilesLocationVm;
                log.Info("[Settings]: [Set Selection]: Show saved files location");
            }

            if (param.ToString() == "4")
            {
                ShowSettingsHome = false;
                CurrentView = AboutVm;
                log.Info("[Settings]: [Set Selection]: Show about");
            }
        }

        /// <summary>
        /// This is true only in the home state, where CurrentView is null as well.
        /// </summary>
        private bool _showSettingsHome;
        public bool ShowSettingsHome
        {
            get => _showSettingsHome;
            set => SetProperty(ref _showSettingsHome, value, () => ShowSettingsHome);
        }

        // BACKING FIELD
        private RelayCommand _reset;
        public ICommand Reset
        {
            get
            {
                if (_reset == null)
                {
                    _reset = new RelayCommand(
                        param => Reset_View(),
                        param => true
                        );
                }
                return _reset;
            }
        }

        public void Reset_View()
        {
            log.Info("[Settings]: [Reset View]: Show Settings home page");
            // The int 0 becomes "0" through ToString, so this takes the home branch, the same as a
            // command parameter of "0".
            SetSelection(0);
        }
    }
}
