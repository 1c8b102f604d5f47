/*
 * Shows a window whose data context is a WizardVM built from the model and the callbacks passed
 * in. The constructor creates the view model first, loads the XAML and sets the window's owner to
 * the model's native parent handle. It then creates a PositionSaver from the window, model,
 * onLoaded callback and settings, and assigns DataContext last.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for PropSheetDlg.xaml
    /// </summary>
    public partial class PropSheetDlg : Window, IMMTDialog
    {
        private
        PositionSaver
                            _posSaver;

        public
        ViewModel.WizardVM
                            Results
        {   get;
            private set;
        }

        public PropSheetDlg
        (
            Model           model,
            bool            showInTaskbar,
            Action<Window>  onLoaded,
            Action<Exception>
                            onError,
            Func<Window, IMMTParams, OBDAVIAOptionsCategory>
                            onCheckOpts,
            Action<string>  onRemoveAttach
        )
        {
            // The view model receives this window as its first argument, and callers can read it
            // through the public Results getter.
            this.Results = new ViewModel.WizardVM(this, model, onError, onCheckOpts, onRemoveAttach);

            InitializeComponent();

            this.ShowInTaskbar = showInTaskbar;

            // Interop to OBDAVIA API:
            WindowInteropHelper wih = new WindowInteropHelper(this);
            wih.Owner = model.HandleParent;

            // Position saver:
            _posSaver = new PositionSaver(
                                        this,
                                        model,
                                        onLoaded,
                                        Properties.Settings.Default);

            this.DataContext = this.Results;
        }
    }
}
