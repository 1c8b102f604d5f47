using System;
using System.Globalization;
using System.Threading;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Holds the localization provider and the culture of the dialogs, and tells listeners when
    ///     the culture changes.
    /// </summary>
    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        public event EventHandler CultureChanged;

        public ILocalizationProvider LocalizationProvider { get; set; }

        /// <summary>
        ///     The UI culture of the current thread, which the resource lookups follow.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Localized object for the key, or null without a provider or for an unknown key.
        /// </summary>
        public object Localize(string key)
        {
            return LocalizationProvider?.Localize(key);
        }
    }
}
