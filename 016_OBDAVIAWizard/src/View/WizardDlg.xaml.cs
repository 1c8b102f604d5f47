/*
 * Wizard window whose main constructor builds the WizardVM from the model and callbacks. It then
 * parents the window to the model's native handle and attaches a PositionSaver backed by
 * Settings.Default. The parameterless constructor uses a TestModel with no-op callbacks.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using OBDAVIAWizard.Properties;
using OBDAVIAWizard.ViewModel;

namespace OBDAVIAWizard.View
{
public partial class WizardDlg: Window, IMMTDialog
{
public OBDAVIAWizard.ViewModel.WizardVM Results { get; private set; }

// Position saver for the wizard dialog
private PositionSaver _posSaver;
public WizardDlg():
this(new TestModel(), true, _ => { }, e => Utils.ReportError(e, "Error"), (w, p) => OBDAVIAOptionsCategory.None, _ => { })
{
}
public WizardDlg(Model model, bool showInTaskbar,
Action<Window> onLoaded, Action<Exception> onError,
Func<Window, IMMTParams, OBDAVIAOptionsCategory> onCheckOpts, Action<string> onRemoveAttach)
{
Results = new WizardVM(this, model, onError, onCheckOpts, onRemoveAttach);
InitializeComponent();
ShowInTaskbar = showInTaskbar;
// Set the parent window for this dialog
var h = new WindowInteropHelper(this);
// WindowInteropHelper lets a native window handle own this WPF window.
h.Owner = model.HandleParent;
// Position saver for the wizard dialog
_posSaver = new PositionSaver(this, model, onLoaded, Settings.Default);
// The view model is assigned last, after the window and position saver are set up.
DataContext = Results;
}
}
}
