using System.Windows;

namespace ZALSALIN.DocGen.Utility.Controls
{
    /// <summary>
    /// Custom TextBox for the General Property Tab
    /// </summary>
    public class WizardSearchTextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// Title property
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(WizardSearchTextBox),
                new PropertyMetadata(""));
        /// <summary>
        /// Title - The group box title of a general property
        /// </summary>
        public string Title
        {
            // Kept in a dependency property so XAML can bind the group box title; an unset title
            // reads back as the registered default, an empty string.
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
