/*
 * Supplies read-only string paths for narrative, tabular and report card templates.
 */
namespace QualeVex.AppData.Common.Service
{
    public interface IWordTemplateLocator
    {
        string NarrativeTemplatePath { get; }
        string TabularTemplatePath { get; }
        string ReportCardTemplatePath { get; }
    }
}
