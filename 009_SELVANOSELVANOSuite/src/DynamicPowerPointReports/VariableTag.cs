using System;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the variable tag: adds a named value to the slide's parameters
    /// and variables.
    /// </summary>
    public class VariableTag : TagBase
    {
        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public VariableTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            mandatoryParameters = new string[] { "value" };
            mandatoryNonEmptyParameters = new string[] { "name" };
            optionalParameters = new string[] { };
            optionalParametersDefaultValues = new string[] { };
        }

        /// <summary>
        /// Handle the actual variable tag implementation
        /// </summary>
        public override void processTag()
        {
            try
            {
                string name = getParameterAsString("name");
                object value = getParameterAsObject("value");

                if (slide.parametersAndVariables.ContainsKey(name))
                {
                    throw new Exception("Report already contains a parameter or variable \"" + name + "\"");
                }
                slide.parametersAndVariables.Add(name, value);

                removeTag();
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
        }
    }
}
