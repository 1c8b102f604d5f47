/*
 * Holds FIELD_QUOT, six characters: FIELD followed by one double quote.
 */
using System.Runtime;

namespace OBDAVIAWizard.ViewModel
{
    static class Literals
    {
        public const string FIELD_QUOT = "FIELD\"";
    }
}
