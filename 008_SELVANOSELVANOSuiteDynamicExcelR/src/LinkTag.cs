namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    using ExpressionLanguage;
    using OpenXmlPowerTools;
    using SELVANO.SELVANOSuite.WebServicesExtensions;
    using System;

    /// <summary>
    /// Turns the tag's cell into a hyperlink showing the given text.
    /// </summary>
    public class LinkTag : TagBase
    {
        public LinkTag(WorkSheet worksheet, DynamicExcelReportsContext context) : base(worksheet, context)
        {
            mandatoryParameters = new string[] { "address", "text" };
            mandatoryNonEmptyParameters = new string[0];
            optionalParameters = new string[] { "screentip", "target", VISIBLE_PARAMETER, STYLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { "", "_BLANK", "true", null };
        }
        public override void processTag()
        {
            try
            {
                string address = getParameterAsString("address");
                string hyperlinktext = getParameterAsString("text");
                string hyperlinktooltip = getParameterAsString("screentip");
                string hyperlinktarget = getParameterAsString("target");

                // The whole cell has to be the tag, because the hyperlink covers the full cell and
                // its text is replaced.
                if (fullContents.Length != tagContents.Length)
                {
                    throw new System.Exception("The link tag must be the only content of a cell");
                }

                // An empty or unparsable address leaves the cell blank and logs an error instead
                // of failing the report.
                if (String.IsNullOrEmpty(address))
                {
                    this.setContents("", false);
                    context.getLogger().writeLog("Attempted to set empty link address and thus the link it is not visible", LogLevel.Error);
                    return;
                }

                Uri uri = null;
                try
                {
                    uri = new Uri(address, UriKind.RelativeOrAbsolute);
                }
                catch (UriFormatException)
                {
                    this.setContents("", false);
                    context.getLogger().writeLog("Attempted to set empty link address and thus the link it is not visible", LogLevel.Error);
                    return;
                }

                // The hyperlink key is the cell reference, for example column 3 and row 5 give
                // "C5".
                string cellReference = WorksheetAccessor.GetColumnId((int)columnNumber) + rowNumber.ToString();
                worksheet.addHyperlink(cellReference, hyperlinktooltip, uri);

                this.setContents(hyperlinktext, false);

                this.setCellStyle();

            }
            catch (Exception exc)
            {
                throw new ContextException(null, "Tag", tagContents, exc);
            }
        }

        public override void setInvisible()
        {
            setContents("", false);
        }
    }
}
