/*
 * Tag that declares a template variable from its name and value parameters and removes itself from
 * the text.
 */
using System;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    public class VariableTag : TagBase
    {

        public VariableTag(TemplateFile template) : base(template)
        {
            mandatoryParameters = new string[] { "value" };
            mandatoryNonEmptyParameters = new string[] { "name" };
            optionalParameters = new string[] { };
            optionalParametersDefaultValues = new string[] { null };
        }

        public override void processTag()
        {
            try
            {
                string name = getParameterAsString("name");
                object value = getParameterAsObject("value");

                // Variables share one namespace with parameters, so reusing either kind of name
                // throws, wrapped with the tag text.
                if (template.parametersAndVariables.ContainsKey(name))
                {
                    throw new Exception("Template already contains a parameter or variable \"" + name + "\"");
                }
                else
                {
                    template.parametersAndVariables.Add(name, value);
                }

                // The tag itself leaves empty text, so the value shows in output only where it is
                // referenced.
                setContents("");

            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
        }

    }

}
