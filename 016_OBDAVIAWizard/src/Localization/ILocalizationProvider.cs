/*
 * Looks up a localized value by key and lists the supported cultures; ComVisible(false) keeps it
 * out of the COM type library.
 */
using System.Collections.Generic;
using System.Globalization;

namespace OBDAVIAWizard.Localization
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ILocalizationProvider
    {
        object Localize(string key);
        IEnumerable<CultureInfo> Cultures { get; }
    }
}
