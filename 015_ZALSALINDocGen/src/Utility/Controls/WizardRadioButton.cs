using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZALSALIN.DocGen.Utility.Controls
{
    /// <summary>
    /// Custom RadioButton for the General Property Tab
    /// </summary>
    public class WizardRadioButton : RadioButton
    {

        /// <summary>
        /// Title property
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(WizardRadioButton),
                new PropertyMetadata(""));
        /// <summary>
        /// Title - The group box title of a general property
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }


        /// <summary>
        /// Validate against a ValidationFailed bool
        /// </summary>
        public static readonly DependencyProperty ValidationFailedProperty =
            DependencyProperty.RegisterAttached("ValidationFailed", typeof(bool), typeof(WizardRadioButton),
                new PropertyMetadata(false));
        /// <summary>
        /// ValidationFailed - Test a validation bool against the user input.  
        /// </summary>
        public string ValidationFailed
        {
            get => ((bool)GetValue(ValidationFailedProperty)).ToString();
            set => SetValue(ValidationFailedProperty, bool.TryParse(value, out var failed) && failed);
        }



        /// <summary>
        /// Validate against a string that the user made a selction during the RadioButton
        /// </summary>
        public static readonly DependencyProperty UserInputSelectedStringProperty =
            DependencyProperty.RegisterAttached("UserInputSelectedString", typeof(string), typeof(WizardRadioButton),
                new PropertyMetadata(""));
        /// <summary>
        /// UserInputSelectedString - Tests that the RadioButton has a user selected choice
        /// </summary>
        public string UserInputSelectedString
        {
            get => (string)GetValue(UserInputSelectedStringProperty);
            set => SetValue(UserInputSelectedStringProperty, value);
        }



        /// <summary>
        /// When IsOptional (or NOT required), this property will test against that.
        /// </summary>
        public static readonly DependencyProperty IsOptionalProperty =
            DependencyProperty.Register(
                nameof(IsOptional),
                typeof(bool),
                typeof(WizardRadioButton),
                new PropertyMetadata(true, (obj, args) =>
                {
                    // The callback is registered in this type's metadata, so the sender is always
                    // a WizardRadioButton or a subclass.
                    WizardRadioButton tb = (WizardRadioButton)obj;
                    tb.OnIsOptionalChanged(args);
                }));

        /// <summary>
        /// IsOptional - Allows a checked RadioButton to be unchecked by clicking it again
        /// </summary>
        public bool IsOptional
        {
            get => (bool)GetValue(IsOptionalProperty);
            set
            {

                SetValue(IsOptionalProperty, value);
            }
        }

        /// <summary>
        /// Required to use IsOptional property
        /// </summary>
        private void OnIsOptionalChanged(DependencyPropertyChangedEventArgs args)
        {
        }


        /// <summary>
        /// Override the checkbox OnClick event to allow users to uncheck RadioButtons
        /// </summary>
        protected override void OnClick()
        {
            // Capture the state before base.OnClick, because a RadioButton click always checks the
            // button, so IsChecked afterwards cannot tell a first click from a second.
            var wasChecked = IsChecked;
            base.OnClick();
            // Only a button that was already checked is cleared; a null IsChecked counts as
            // unchecked. IsOptional defaults to true, so this applies unless it is set to false.
            if (IsOptional && (wasChecked.GetValueOrDefault()))
            {
                // This overrides the check base.OnClick just made, so a second click leaves the
                // group with no selection.
                IsChecked = false;
            }
        }

    }
}
