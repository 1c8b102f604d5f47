/*
 * For each model id in a comma-separated "models" property, applies scorecard inheritance,
 * refreshes drill-down and recalculates through the metrics client. Inheritance and drill-down run
 * unless turned off, while recalculation runs only when turned on. All three steps finish for one
 * model before the next model starts.
 */
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    using System;
    using System.Xml.Linq;
    using WebServicesExtensions;
    using WebServicesExtensions.SELVANOWebServices;

    public class syncronizemetricsmodeltask : TaskEngineTaskBase
    {
        public syncronizemetricsmodeltask(XElement configuration, IContextManager context, System.Collections.Generic.Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {

        }

        public override void processTask()
        {
            // Empty entries are dropped, so "1,,2," gives two ids; surrounding spaces are not
            // trimmed.
            string[] modelids = getMandatoryProperty<string>("models").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            context.getLogger().writeLog("Found " + modelids.Length + " models", LogLevel.Information);
            foreach (string modelid in modelids)
            {
                // "SC.12.0" becomes "12" and then 12, and a plain "12" passes through unchanged;
                // the unmodified string is still used in the query below.
                int m = Int32.Parse(modelid.Replace("SC.", "").Replace(".0", ""));
                if (getOptionalProperty("applyinteritance", true))
                {
                    context.getLogger().writeLog("Start processing inheritance for model id " + m, LogLevel.Verbose);
                    // The query puts the id as given in brackets and sorts by "order", so
                    // scorecards are processed in that order.
                    ResultSet rs = context.getWebServicesClient().queryObjects("[" + modelid + "].scorecard.basescorecard", "", "order", "name", "");
                    if (rs.ChildElements != null)
                    {
                        foreach (ResultObject o in rs.ChildElements)
                        {
                            string s = o.Id;
                            // The text after the last dot of each result id is parsed as the
                            // scorecard number.
                            s = s.Substring(s.LastIndexOf(".") + 1);
                            context.getLogger().writeLog("Processing inheritance for scorecard id " + s, LogLevel.Verbose);
                            context.getMetricsClient().applyInheritanceProperties(m, Int32.Parse(s), "APPLY_TO_ATTACHEDSCORECARDS", 1);
                        }
                    }
                }
                if (getOptionalProperty("refreshdrilldown", true))
                {
                    context.getLogger().writeLog("Processing drilldown for model id " + m, LogLevel.Verbose);
                    context.getMetricsClient().refreshDrillDown(m, 0);
                }
                if (getOptionalProperty("recalculate", false))
                {
                    context.getLogger().writeLog("Processing recalculate for model id " + m, LogLevel.Verbose);
                    context.getMetricsClient().recalculate(m, 0, null);
                }
            }
        }
    }
}
