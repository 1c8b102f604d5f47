namespace QualeVex.AppData.Common.Service
{
    /// <summary>
    /// Supplies the folders below the user's application data that hold the Office and QualeVex templates.
    /// </summary>
    public interface ICustomTemplateLocator
    {
        string MicrosoftTemplatesDirectory { get; }
        string QualeVexTemplatesDirectory { get; }
        string XsltStylesheetsDirectory { get; }
    }
}
