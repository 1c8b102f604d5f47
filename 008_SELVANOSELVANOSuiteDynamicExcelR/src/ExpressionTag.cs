namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    using ExpressionLanguage;
    using OpenXmlPowerTools;
    using SELVANO.SELVANOSuite.WebServicesExtensions;
    using System;

    /// <summary>
    /// Writes an evaluated value, or a formula, into the tag's cell.
    /// </summary>
    public class ExpressionTag : TagBase
    {
        public ExpressionTag(WorkSheet worksheet, DynamicExcelReportsContext context) : base(worksheet, context)
        {
            mandatoryParameters = new string[] { "value" };
            mandatoryNonEmptyParameters = new string[0];
            optionalParameters = new string[] { "removeemptycell", "formula", VISIBLE_PARAMETER, STYLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { "false", "false", "true", null };
        }
        public override void processTag()
        {
            try
            {
                object paramData = getParameterAsObject("value");
                bool removecell = getParameterAsBoolean("removeemptycell");
                bool asformula = getParameterAsBoolean("formula");

                // Formula text must be a string; other evaluated values can only be written as
                // plain contents.
                if (asformula && !(paramData is string))
                {
                    throw new System.Exception("When an expression is a formula, it must be a string value.");
                }

                if (asformula)
                {
                    setFormulaContents((string)paramData, removecell);
                }
                else
                {
                    setContents(paramData, removecell);
                }
                
                // The style is applied after the contents are set, in both branches.
                setCellStyle();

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
