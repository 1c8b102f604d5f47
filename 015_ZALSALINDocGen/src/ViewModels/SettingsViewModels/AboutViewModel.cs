/*
 * Shows the About page of the settings area: it reads the running program's version once, when it
 * is built, and exposes it for binding. Its close command hands control back to the parent
 * settings view model via SetSelection("0").
 */
using ZALSALIN.DocGen.Utility;
using System;
using System.Reflection;
using System.Windows.Input;
using log4net;

namespace ZALSALIN.DocGen.ViewModels.SettingsViewModels
{

    public class AboutViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Sets the DataBindings to the parent
        /// </summary>
        /// <param name="parentVm">Parent's viewmodel</param>
        public AboutViewModel (SettingsViewModel parentVm)
        {
            SettingsVm = parentVm;

            AppVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
        }

        /// <summary>
        /// Parent View Model
        /// </summary>
        public SettingsViewModel SettingsVm { get; set; }

        ILog log = LogManager.GetLogger (typeof (App));
        #endregion

        #region Close Command

        RelayCommand _closeView;
        public ICommand CloseView {
            get {
                if (_closeView == null) {
                    // The second lambda always returns true, so the close command can always run.
                    _closeView = new RelayCommand(param => Close(), param => true);
                }
                return _closeView;
            }
        }

        private string _appVersion;
        public string AppVersion {
            get => _appVersion;
            set => SetProperty(ref _appVersion, value, () => AppVersion);
        }

        private DateTime _appBuildDate;
        public DateTime AppBuildDate {
            get => _appBuildDate;
            set => SetProperty(ref _appBuildDate, value, () => AppBuildDate);
        }

        private void Close ()
        {
            SettingsVm.SetSelection ("0");
        }
        #endregion
    }
}
