using System;
using System.Windows;
using System.Windows.Controls;
using OBDAVIAWizard.Properties;
using OBDAVIAWizard.ViewModel;

namespace OBDAVIAWizard.View
{
/// <summary>
/// Interaction logic for Wizard.xaml
/// </summary>
public partial class Wizard: UserControl
{
public Wizard()
{
InitializeComponent();
}
}

// Position saver for the wizard dialog
internal class PositionSaver: WindowPositionSaver
{
private Model _model;
private Action<Window> _onLoaded;
/// <summary>
/// The base class gets the stored location and size, a callback that copies the window bounds into
/// settings, and a callback that persists them.
/// </summary>
internal PositionSaver(
System.Windows.Window wnd, Model model,
Action<Window> onLoaded,
Settings settings):
base(
wnd, settings.WizardDialogLocation, settings.WizardDialogSize,
w =>
{
settings.WizardDialogLocation = new Point(w.Left, w.Top);
settings.WizardDialogSize = new Size(w.Width, w.Height);
},
() => settings.Save()
)
{
_model = model;
_onLoaded = onLoaded;
}
protected override void OnLoaded(object sender, EventArgs e)
{
base.OnLoaded(sender, e);
// Runs after the base restores position, so the caller sees the restored window.
_onLoaded(Window);
}
// Called when the wizard dialog is destroyed by the user
protected override void OnClosed(object sender, EventArgs e)
{
// Position is saved only when the model reports it is ready.
if (!_model.IsReady)
return; // There's no point to save these settings if the dialog is going to be hidden, not closed.
SavePosition?.Invoke(Window);
CommitChangePosition?.Invoke();
}
}
}
