namespace QualeVex.AppData.Common.Service
{
    /// <summary>
    /// Supplies file paths for the Excel templates.
    /// </summary>
    public interface IExcelTemplateLocator
    {
        string ExcelTemplatePath { get; }
        string NegotiationTrackerTemplatePath { get; }
    }
}
