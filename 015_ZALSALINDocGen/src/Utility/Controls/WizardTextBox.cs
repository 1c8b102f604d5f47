using System.Windows;

namespace ZALSALIN.DocGen.Utility.Controls
{
    /// <summary>
    /// Custom TextBox for the General Property Tab
    /// </summary>
    public class WizardTextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// Title property
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(WizardTextBox),
                new PropertyMetadata(""));
        /// <summary>
        /// Title - The group box title of a general property
        /// </summary>
        public string Title
        {
            // Stored in a dependency property so XAML can bind or style the group box title; when
            // never set, the getter returns an empty string.
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }



        /// <summary>
        /// Validate against a ValidationFailed bool
        /// </summary>
        public static readonly DependencyProperty ValidationFailedProperty =
            DependencyProperty.RegisterAttached("ValidationFailed", typeof(bool), typeof(WizardTextBox),
                new PropertyMetadata(false));
        /// <summary>
        /// ValidationFailed - Test a validation bool against the user input.  
        /// </summary>
        public string ValidationFailed
        {
            // The flag is registered with a default of false so bindings and styles can drive it.
            get => ((bool)GetValue(ValidationFailedProperty)).ToString();
            set => SetValue(ValidationFailedProperty, bool.TryParse(value, out var failed) && failed);
        }
    }
}
