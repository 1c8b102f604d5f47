using System;
using System.Collections.Generic;
using System.Globalization;
using OBDAVIAWizard.Properties;


namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     Localization provider that supports resx source.
    /// </summary>
    public class ResxLocalizationProvider: ILocalizationProvider
    {
        #region ILocalizationProvider Members
        /// <summary>
        ///     Localize currently set culture.
        /// </summary>
        /// <param name="key">Localization key.</param>
        /// <returns>Localized object or null if required localization was not found.</returns>
        public Object Localize(String key)
        {
            // The lookup follows the current thread's CurrentUICulture, not Resources.Culture. It
            // returns null for an unknown key.
            return Resources.ResourceManager.GetObject(key);
        }
        /// <summary>
        /// The list is built on first access and then reused. Its order is English, Russian,
        /// German.
        /// </summary>
        private IEnumerable<CultureInfo> _cultures;

        /// <summary>
        ///     List of supported cultures.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures => _cultures ??
                (_cultures = new List<CultureInfo>
                            {
                                new CultureInfo("en"),
                                new CultureInfo("ru"),
                                new CultureInfo("de")
                            }
                );
        #endregion ILocalizationProvider Members
    }
}
