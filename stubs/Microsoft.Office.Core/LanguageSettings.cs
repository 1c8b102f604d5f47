// Stand-in for the three Office core interop types that 005's OfficeTelemetryProperties uses. Office itself (the
// host that hands its LanguageSettings to an add-in) is not rebuilt; the language ids are the Windows LCIDs.
namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID
    {
        msoLanguageIDUI,
    }

    public enum MsoLanguageID
    {
        msoLanguageIDEnglishUS = 1033,
        msoLanguageIDFrench = 1036,
        msoLanguageIDGerman = 1031,
    }

    /// <summary>
    /// Language ids of the Office installation, by kind, as the host hands them over.
    /// </summary>
    public interface LanguageSettings
    {
        LanguageIdIndexer LanguageID { get; }
    }

    public interface LanguageIdIndexer
    {
        int this[MsoAppLanguageID id] { get; }
    }
}
