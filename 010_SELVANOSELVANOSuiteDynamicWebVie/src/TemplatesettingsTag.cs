/*
 * Tag that copies output settings, namely date format, content type, content disposition and file
 * name, onto the enclosing template. It can also expose all of the template's input parameters as
 * variables, and it leaves no text behind.
 */
using System;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    public class TemplatesettingsTag : TagBase
    {

		public TemplatesettingsTag(TemplateFile template) : base(template)
        {
			mandatoryParameters = new string[] { };
			mandatoryNonEmptyParameters = new string[] { };
            optionalParameters = new string[] { "dateformat", "contenttype", "contentdisposition", "filename", "allinputdataasparameters" };
            // Defaults line up with optionalParameters by position, so an omitted setting resets
            // its field to the default rather than keeping an earlier value.
            optionalParametersDefaultValues = new string[] { "yyyy-MM-dd", "text/html", "", "", "false" };
        }

        public override void processTag()
        {
            try
            {
				
				string dateformat = getParameterAsString("dateformat");
                string contenttype = getParameterAsString("contenttype");
                string contentdisposition = getParameterAsString("contentdisposition");
                string filename = getParameterAsString("filename");
                bool allinputdataasparameters = getParameterAsBoolean("allinputdataasparameters");

                // The new date format is used by the template's parameter listing from here on.
                template.dateFormat = dateformat;
                template.contentType = contenttype;
                template.contentDisposition = contentdisposition;
                template.fileName = filename;                

                // Input parameters are copied only for names not yet declared; existing entries
                // keep their values, and later parameter or variable tags using a copied name fail
                // as duplicates.
                if (allinputdataasparameters)
                {
                    foreach (string paramname in template.inputParameters.Keys)
                    {
                        if (!template.parametersAndVariables.ContainsKey(paramname))
                        {
                            template.parametersAndVariables.Add(paramname, template.inputParameters[paramname]);
                        }
                    }
                }
                	
				setContents("");

            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
        }
    }
}
