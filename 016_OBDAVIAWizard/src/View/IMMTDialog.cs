/*
 * Lets a view hand back the WizardVM that holds its dialog's results.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBDAVIAWizard.View
{
    internal interface IMMTDialog //View
    {
        ViewModel.WizardVM Results { get; }
    }
}
