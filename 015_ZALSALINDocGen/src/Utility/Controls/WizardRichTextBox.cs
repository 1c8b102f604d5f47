using System.Windows;
using Telerik.Windows.Controls;

namespace ZALSALIN.DocGen.Utility.Controls
{

    /// <summary>
    /// Custom RichTextBox for the General Property Tab
    /// </summary>
    public class WizardRichTextBox : RadRichTextBox
    {
        /// <summary>
        /// Title property
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
                    DependencyProperty.RegisterAttached("Title", typeof(string), typeof(RadRichTextBox),
                    new PropertyMetadata(""));
        /// <summary>
        /// Title - The group box title of a general property
        /// </summary>
        public string Title
        {
            // Stored in a dependency property so XAML can bind or style the group box title; when
            // never set, the getter returns the registered default of an empty string.
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }



        /// <summary>
        /// Validate against a ValidationFailed bool
        /// </summary>
        public static readonly DependencyProperty ValidationFailedProperty =
            DependencyProperty.RegisterAttached("ValidationFailed", typeof(bool), typeof(RadRichTextBox),
                new PropertyMetadata(false));
        /// <summary>
        /// ValidationFailed - Test a validation bool against the user input.  
        /// </summary>
        public string ValidationFailed
        {
            // The flag is registered with a default of false and, like Title, lives in a
            // dependency property so it can be bound.
            get => ((bool)GetValue(ValidationFailedProperty)).ToString();
            set => SetValue(ValidationFailedProperty, bool.TryParse(value, out var failed) && failed);
        }
    }

}
