using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the attribute tag
    /// </summary>
    public partial class AttributeTag : TagBase
    {
        /// <summary>
        /// The web service attribute separator which is ","
        /// </summary>
        public static string[] WEB_SERVICE_SEPARATOR = new string[] { "," };

        /// <summary>
        /// List of characters that separate values in input
        /// </summary>
        public static char[] INPUT_SEPARATOR = new char[] { ',' };

        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public AttributeTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            //Required attributes
            mandatoryParameters = new string[] { };
            // "attribute" must exist and evaluate to a non-empty value; "object" and the rest may
            // be absent.
            mandatoryNonEmptyParameters = new string[] { "attribute" };

            //Optional attributes and their default values
            optionalParameters = new string[] { "object", "options", "expression", "followrelations", "separator", "sortby", VISIBLE_PARAMETER };
            // Defaults follow optionalParameters by position: separator defaults to CRLF, sortby
            // to "name", visible to "true".
            optionalParametersDefaultValues = new string[] { null, "", null, null, "\r\n", "name", "true" };

            //Parameters that are evaluated after the tag have been contents added - usually because they generate subtags
            postProcessingParameters = new string[] { "expression" };
        }
    }
}
