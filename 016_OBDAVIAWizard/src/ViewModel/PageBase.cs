/*
 * Shared base for the wizard pages. Each page holds the same WizardVM in Results, set once by the
 * constructor through a private setter. It tracks whether it is the current page and must supply a
 * display name and a validity check. It also provides InsertField, which lets the user pick a
 * field name and types it into a header-line control.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Imaging = System.Windows.Media.Imaging;
using OBDAVIAWizard.View;
using static System.IO.Path;
using static System.Windows.Clipboard;
using static System.Windows.DataFormats;
using MessageBox = System.Windows.MessageBox;

namespace OBDAVIAWizard.ViewModel
{
    public abstract class PageBase : PropertyChangedBase
    {
        public abstract string DisplayName { get; }
        internal abstract bool IsValid();

        private WizardVM _results;
        public WizardVM Results
        {
            get { return _results; }
            private set
            {
                if (_results == value)
                    return;
                _results = value;
                RaisePropertyChanged(nameof(Results));
            }
        }

        protected PageBase(WizardVM wizVM)
        {
            Results = wizVM;
            IsCurrentPage = false;
        }

        private bool _isCurrentPage;
        public virtual bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set
            {
                if (_isCurrentPage != value)
                {
                    _isCurrentPage = value;
                    RaisePropertyChanged(nameof(IsCurrentPage));
                }
            }
        }

        /// <summary>
        /// Hides the hint overlay, shows and focuses the text box, and replaces its current
        /// selection with the chosen field; an empty choice changes nothing.
        /// </summary>
        private RelayCommand<MsgHeaderLine> _insField;
        public ICommand InsertField
            => _insField ?? (_insField = new RelayCommand<MsgHeaderLine>(headLine =>
                {
                    try
                    {
                        var strField =
                            InsertFieldDlg.Do(System.Windows.Window.GetWindow(headLine), Results.FieldNames);
                        if (!string.IsNullOrEmpty(strField))
                        {
                            headLine.hint.Visibility = Visibility.Hidden;
                            headLine.txt.Visibility = Visibility.Visible;
                            headLine.txt.Focus();
                            headLine.txt.SelectedText = strField;
                        }
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));


        /// <summary>
        /// NoInlining keeps the JIT from inlining this empty method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void Raise()
        {
        }
    }
}
