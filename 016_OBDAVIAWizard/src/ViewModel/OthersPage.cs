/*
 * Backs the general-settings page. Its commands forward to WizardVM actions for log files, sending
 * logs and entering a code, open a URL string through Process.Start, and close the dialog through
 * RequestClose. Each command catches exceptions and hands them to Results.OnError.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace OBDAVIAWizard.ViewModel
{
    public class OthersPage : PageBase
    {
        public delegate void DialogCloseEventHandler(object sender, DialogCloseEventArgs e);
        /// <summary>
        /// Raised by OKCommand; the subscriber decides how the dialog closes, using the applied
        /// flag in the event arguments.
        /// </summary>
        public event DialogCloseEventHandler RequestClose;

        public OthersPage(WizardVM wiz) : base(wiz)
        {
        }

        public override string DisplayName => "GeneralSettings"; // NOI18N

        /// <summary>
        /// Always valid; nothing on this page is checked.
        /// </summary>
        internal override bool IsValid()
        {
            return true;
        }

        private RelayCommand<string> _goToUrl;
        public ICommand GoToUrl
            => _goToUrl ?? (_goToUrl = new RelayCommand<string>(url =>
                {
                    try
                    {
                        // The command parameter goes straight to Process.Start; if starting it
                        // fails, the exception ends in OnError rather than escaping the command.
                        Process.Start(url);
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private RelayCommand _openLog;
        public ICommand OpenLogFile
            => _openLog ?? (_openLog = new RelayCommand(() =>
                {
                    try
                    {
                        Results.OnOpenLogFile();
                    }
                    catch(Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private RelayCommand _browseLogs;
        public ICommand BrowseLogs
            => _browseLogs ?? (_browseLogs = new RelayCommand(() =>
                {
                    try
                    {
                        Results.OnBrowseLogs();
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private RelayCommand _sendLogs;
        public ICommand SendLogs
            => _sendLogs ?? (_sendLogs = new RelayCommand(() =>
                {
                    try
                    {
                        Results.OnSendLogs();
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private RelayCommand _enterCode;
        public ICommand EnterCode
            => _enterCode ?? (_enterCode = new RelayCommand(() =>
                {
                    try
                    {
                        Results.EnterCode();
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private RelayCommand _okCmd;
        public ICommand OKCommand
            => _okCmd ?? (_okCmd = new RelayCommand(() =>
                {
                    try
                    {
                        // OK always reports the settings as applied.
                        OnRequestClose(true);
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private void OnRequestClose(bool isApplied)
        {
            // The null-conditional call turns OK into a no-op when nothing subscribes.
            RequestClose?.Invoke(this, new DialogCloseEventArgs(isApplied));
        }
    }
}
