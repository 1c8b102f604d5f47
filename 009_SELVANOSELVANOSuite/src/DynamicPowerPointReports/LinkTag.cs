/*
 * Turns a link tag on a PowerPoint slide into a clickable hyperlink. The tag's text element gets
 * the display text, the slide part gets a hyperlink relationship for the address, and a click
 * action that points at that relationship is added to the enclosing run's properties. An empty or
 * unparseable address removes the tag and logs an error instead. Any other failure is wrapped in a
 * ContextException carrying the tag contents.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Drawing;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    public class LinkTag : TagBase
    {
        public LinkTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            this.mandatoryParameters = new string[] { "address", "text" };
            this.mandatoryNonEmptyParameters = new string[] { };
            this.optionalParameters = new string[] { "screentip", "target", VISIBLE_PARAMETER };
            // Defaults match the optional parameters by position: an empty screentip, a "_BLANK"
            // target and visible set to true.
            this.optionalParametersDefaultValues = new string[] { "", "_BLANK", "true" };
        }

        public override void processTag()
        {
            try
            {
                String address = getParameterAsString("address");
                String text = getParameterAsString("text");
                String screenTip = getParameterAsString("screentip");
                String target = getParameterAsString("target");

                this.textElement.Text = text;
                // The cast expects the text element to sit directly inside a Drawing Run. Any
                // other parent throws, and that exception is wrapped below.
                DocumentFormat.OpenXml.Drawing.Run run = (DocumentFormat.OpenXml.Drawing.Run)this.textElement.Parent;

                if (String.IsNullOrEmpty(address))
                {
                    removeTag();
                    context.getLogger().writeLog("Attempted to use empty link address and thus the link it is not visible", LogLevel.Error);
                    return;
                }

                Uri uriAddress;
                // RelativeOrAbsolute lets relative paths through as well as full URLs. Invalid XML
                // characters are stripped first.
                try { uriAddress = new Uri(QPRWSECommonFunctions.removeInvalidXMLChars(address), UriKind.RelativeOrAbsolute); }
                catch (UriFormatException)
                {
                    removeTag();
                    context.getLogger().writeLog("Attempted to use empty link address and thus the link it is not visible", LogLevel.Error);
                    return;
                }

                // The relationship is marked external, and its generated Id is what ties the click
                // action below to this address.
                DocumentFormat.OpenXml.Packaging.HyperlinkRelationship hyperlinkRelationship = this.slide.slideElement.SlidePart.AddHyperlinkRelationship(uriAddress, true);
                var hyperlinkOnClick = new DocumentFormat.OpenXml.Drawing.HyperlinkOnClick
                {
                    Id = hyperlinkRelationship.Id,
                    Action = "ppaction://hlinkfile",
                    Tooltip = QPRWSECommonFunctions.removeInvalidXMLChars(screenTip),
                    TargetFrame = QPRWSECommonFunctions.removeInvalidXMLChars(target),
                    History = true
                };

                // RunProperties is added only when the run has none, so First() always finds one.
                if (run.Elements<RunProperties>().Count() == 0) run.Append(new RunProperties());
                run.Elements<RunProperties>().First().Append(hyperlinkOnClick);
            }
            catch (Exception ex)
            {
                throw new ContextException(null, "Tag", this.tagContents, ex);
            }
        }
    }
}
