using System;
using System.ComponentModel;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Class that can be used in data binding to client data from localization key and get string in cpecific culture.
    /// </summary>
    public class KeyLocalizationListener: BaseLocalizationListener, INotifyPropertyChanged
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">Localization key.</param>
        /// <param name="args">Formatting args if localized data is string.</param>
        public KeyLocalizationListener(String key, Object[] args)
        {
            // Args may be null, which turns off formatting entirely.
            this.Key = key;
            this.Args = args;
        }
        /// <summary>
        /// Localization key.
        /// </summary>
        private String Key { get; }

        /// <summary>
        /// Formatting args if localized data is string.
        /// </summary>
        private Object[] Args { get; }

        /// <summary>
        ///     Get localized data.
        /// </summary>
        public Object Value 
        {
            get 
            {
                // The value is looked up on every read and never cached, so it always follows the
                // current culture.
                Object result = LocalizationManager.Instance.Localize(this.Key);
                // Null Args leaves braces untouched. With text "{0} of {1}" and args {3, 10}, the
                // result is "3 of 10".
                if (result is String  &&  this.Args != null)
                    result = String.Format((String) result, this.Args);
                return result;
            }
        }

        /// <summary>
        ///     Called when culture changed to update data for Users converting localized data.
        /// </summary>
        protected override void OnCultureChanged()
        {
            // The name must match the Value property, or bindings will not re-read the getter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        /// <summary>
        ///     Raised when one of properties change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
