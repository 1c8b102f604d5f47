using System;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the reportsettings tag: sets the report's name, date format and
    /// content disposition type.
    /// </summary>
    public class ReportsettingsTag : TagBase
    {
        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public ReportsettingsTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            mandatoryParameters = new string[] { };
            mandatoryNonEmptyParameters = new string[] { };
            optionalParameters = new string[] { "name", "dateformat", "contentdispositiontype" };
            optionalParametersDefaultValues = new string[] { null, "yyyy-MM-dd", "attachment" };
        }

        /// <summary>
        /// Handle the actual reportsettings tag implementation
        /// </summary>
        public override void processTag()
        {
            try
            {
                string name = getParameterAsString("name");
                string dateFormat = getParameterAsString("dateformat");
                string contentDispositionType = getParameterAsString("contentdispositiontype");

                if (name == "")
                {
                    throw new Exception("Report name is defined and it's empty");
                }
                if (contentDispositionType.ToLower() != "inline" && contentDispositionType.ToLower() != "attachment")
                {
                    throw new Exception("contentdispositiontype must either be \"attachment\" or \"inline\"");
                }

                if (name != null)
                {
                    slide.report.reportName = QPRWSECommonFunctions.removeInvalidFileNameChars(name);
                }
                slide.report.dateFormat = dateFormat;
                slide.report.contentDispositionType = contentDispositionType;

                removeTag();
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
        }
    }
}
