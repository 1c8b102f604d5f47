using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using System;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using System.Drawing.Imaging;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the expression tag
    /// </summary>
    public class ExpressionTag : TagBase
    {
        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public ExpressionTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base (slide, context)
        {
            //Required attributes
            mandatoryParameters = new string[] { "value" };
            // "value" must be present but may evaluate to empty, which produces an empty text.
            mandatoryNonEmptyParameters = new string[] { };

            //Optional attributes and their default values
            optionalParameters = new string[] { VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { "true" };
        }

        /// <summary>
        /// Handle the actual expression tag implementation
        /// </summary>
        public override void processTag()
        {
            try
            {
                //Converting value to a string that respects line breaks
                string outputString = QPRWSECommonFunctions.convertObjectToString(getParameterAsObject("value"), slide.report.dateFormat);
                // Only CRLF splits lines; a lone LF stays inside a line. Split always returns at
                // least one element, so lines[0] exists.
                string[] lines = outputString.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                if (lines.Length > 0)
                {
                    textElement.Text = lines[0];
                }
                else
                {
                    textElement.Text = "";
                }

                // Each extra line is placed after the previous run as a break and then a new run,
                // so lines keep their order within the paragraph.
                DocumentFormat.OpenXml.OpenXmlElement newtextElement = textElement.Parent;
                for (int i = 1; i < lines.Length; i++)
                {
                    // insert break element
                    DocumentFormat.OpenXml.Drawing.Break brElement = new DocumentFormat.OpenXml.Drawing.Break();
                    newtextElement.InsertAfterSelf(brElement);


                    // The new run has no run properties, so lines after the first do not inherit
                    // the first run's formatting.
                    DocumentFormat.OpenXml.Drawing.Run rElement = new DocumentFormat.OpenXml.Drawing.Run(new DocumentFormat.OpenXml.Drawing.Text(QPRWSECommonFunctions.removeInvalidXMLChars(lines[i])));
                    brElement.InsertAfterSelf(rElement);

                    newtextElement = rElement;
                }
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", this.tagContents, e);
            }
        }
    }
}
