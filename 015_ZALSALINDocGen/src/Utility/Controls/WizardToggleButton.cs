using System.Windows;
using System.Windows.Controls.Primitives;

namespace ZALSALIN.DocGen.Utility.Controls
{
    /// <summary>
    /// Custom ToggleButton that uses its own default style
    /// </summary>
    public class WizardToggleButton : ToggleButton
    {
        static WizardToggleButton()
        {
            // WPF looks up the theme style keyed to WizardToggleButton instead of reusing
            // ToggleButton's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardToggleButton),
                new FrameworkPropertyMetadata(typeof(WizardToggleButton)));
        }
    }
}
