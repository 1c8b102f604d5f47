/*
 * Tag that inserts another template in its own place. Attributes on the tag that are not among its
 * declared options become the child's input parameters. With passallparameters, all of the
 * enclosing template's parameters and variables join them. The child is built from a file path via
 * tpl or from literal templatedata, and its processed text replaces the tag.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
	public class TemplateTag : TagBase
	{

		public TemplateTag(TemplateFile template) : base(template)
		{
			mandatoryParameters = new string[] { };
			mandatoryNonEmptyParameters = new string[] { };
			optionalParameters = new string[] { "passallparameters", "templatedata", "tpl", TagBase.VISIBLE_PARAMETER };
			optionalParametersDefaultValues = new string[] { "false", null, null, "true" };
		}

		public override void processTag()
		{
			try
			{

				string templatedata = getParameterAsString("templatedata");
				string tpl = getParameterAsString("tpl");
				if (tpl != null)
				{
					tpl = tpl.Trim();
				}
				bool passallparameters = getParameterAsBoolean("passallparameters");				

				if (string.IsNullOrEmpty(templatedata) && string.IsNullOrEmpty(tpl))
				{
					throw new Exception("Either \"templatedata\" or \"tpl\" must be provided as a parameter for template tag");
				}

				Dictionary<string, object> parameters = new Dictionary<string, object>();
				// Declared tag options are filtered out so only the caller's own attributes reach
				// the child.
				foreach (string key in this.parameters.Keys)
				{
					if (Array.IndexOf(mandatoryParameters, key) == -1 &&
						Array.IndexOf(mandatoryNonEmptyParameters, key) == -1 &&
						Array.IndexOf(optionalParameters, key) == -1)
					{
						parameters.Add(key, this.parameters[key]);
					}
				}
				// Enclosing values are added only for names not given explicitly on the tag.
				if (passallparameters)
				{
					foreach (string key in template.parametersAndVariables.Keys)
					{
						if (!parameters.ContainsKey(key))
						{
							parameters.Add(key, template.parametersAndVariables[key]);
						}
					}
				}

				// The child shares this template's context and so is its currentTemplate while
				// built; non-empty templatedata is used as contents instead of reading the file.
				TemplateFile newTemplate = new TemplateFile(getTemplateAbsolutePath(tpl), templatedata, parameters, template.context);
				setContents(newTemplate.getContents());

			}
			catch (Exception e)
			{
				throw new ContextException(null, "Tag", tagContents, e);
			}
		}
	}
}
