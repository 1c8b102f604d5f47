/*
 * Loads a template by name from the file store, or takes literal contents, and turns it into final
 * text entirely inside the constructor. Processing runs in three passes: tag types in
 * TagBase.TAG_TYPES_BEFORE_DIRECT_TAGS, then replacement of each <#name> mark for every declared
 * parameter or variable, then tag types in TAG_TYPES_AFTER_DIRECT_TAGS. Tags read and write the
 * public fields, such as parametersAndVariables and the content settings. While the constructor
 * runs, the instance is the context's currentTemplate, which is how expression functions such as
 * templatename find it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    public class TemplateFile : IDisposable
    {		
		public string templateName;
        public DynamicWebViewsContext context;
		public string templateContents;
        public Dictionary<string, object> inputParameters;

        /// <summary>
        /// Filled by tags during the passes and the only source for &lt;#name&gt; replacement,
        /// whereas inputParameters holds what the caller passed.
        /// </summary>
        public Dictionary<string, object> parametersAndVariables = new Dictionary<string,object>();
        /// <summary>
        /// Set in the constructor, possibly replaced by the settings tag, and used by
        /// getTemplateParameters.
        /// </summary>
        public string dateFormat;
        /// <summary>
        /// Content type, disposition and file name start as shown, may be replaced by a settings
        /// tag, and are read through the getters after construction.
        /// </summary>
        public string contentType = "text/html";
        public string contentDisposition = "";
        public string fileName = "";
		
		
        public TemplateFile(string templateName, string templateContents, Dictionary<string, object> templateParameters, DynamicWebViewsContext serviceContext)
        {

            // At least one source is needed; literal contents take priority over the name when
            // both are given.
            if (string.IsNullOrEmpty(templateName) && string.IsNullOrEmpty(templateContents))
            {
                throw new Exception("Either template name or template contents must be defined");
            }

            // The previous current template is saved and this one installed before any tag runs,
            // so nested templates and expression functions see the innermost template; the saved
            // one is put back after processing.
            TemplateFile originalTemplate = serviceContext.currentTemplate;
            serviceContext.currentTemplate = this;

            this.templateName = templateName;
            this.inputParameters = templateParameters;
            this.dateFormat = "yyyy-MM-dd";

            // A null dictionary becomes empty so tags and getTemplateParameters can enumerate it.
            if (inputParameters == null)
            {
                inputParameters = new Dictionary<string, object>();
            }
            this.context = serviceContext;
            context.getLogger().writeLog("Start template " + this.templateName + "(" + getTemplateParameters() + ")", LogLevel.Verbose);
            if (!string.IsNullOrEmpty(templateContents))
            {
                this.templateContents = templateContents;
            }
            else if (!string.IsNullOrEmpty(this.templateName))
            {
                this.templateContents = context.getFileStore().getFileAsString(templateName);
            }
            else
            {
                throw new Exception("Template name or templatedata was not provided");
            }

           

            // Any failure in the passes is rethrown wrapped with the template name and its input
            // parameters.
            try
            {
                foreach (string tagType in TagBase.TAG_TYPES_BEFORE_DIRECT_TAGS)
                {
                    processTags(tagType);
                }


                // Only names declared by this point are replaced; marks for other names stay in
                // the text.
                foreach (string paramName in this.parametersAndVariables.Keys)
                {
                    string replaceMark = "<#" + paramName + ">";
                    int replaceMarkFromIndex = 0;
                    while (true)
                    {
                        // The search starts after the last inserted value, so a value containing
                        // its own mark is not replaced again. Example: "<#a>" at index 10 replaced
                        // by "v1" resumes the search at index 12.
                        int replaceMarkIndex = this.templateContents.Substring(replaceMarkFromIndex).IndexOf(replaceMark);
                        if (replaceMarkIndex > -1)
                        {
                            // Values are formatted with the fixed yyyy-MM-dd date format.
                            string objectValue = QPRWSECommonFunctions.convertObjectToString(this.parametersAndVariables[paramName], "yyyy-MM-dd");
                            replaceText(objectValue, replaceMarkFromIndex + replaceMarkIndex, replaceMarkFromIndex + replaceMarkIndex + replaceMark.Length);

                            replaceMarkFromIndex = replaceMarkFromIndex + replaceMarkIndex + objectValue.Length;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                foreach (string tagType in TagBase.TAG_TYPES_AFTER_DIRECT_TAGS)
                {
                    processTags(tagType);
                }
            }
            catch (Exception e)
            {
                throw new ContextException("", "Template", this.templateName + "(" + getTemplateParameters() + ")", e);
            }

            // Reached only when no exception was thrown above.
            context.currentTemplate = originalTemplate;


            serviceContext.getLogger().writeLog("End template " + this.templateName + "(" + getTemplateParameters() + ")", LogLevel.Verbose);
		}

		public string getContents()
		{
			return templateContents;
		}

        public string getContentType()
        {
            return this.contentType;
        }
        
        public string getContentDispositionType()
        {
            return this.contentDisposition;
        }
        
        public string getFileName()
        {
            return this.fileName;
        }


        /// <summary>
        /// Finds each "&lt;#type " occurrence in order and parses its name="value" or
        /// name=="expression" parameters up to the closing "&gt;". It records where the tag sits
        /// and lets the tag handle that span. Scanning resumes after the tag's resulting contents,
        /// so text a tag produces is not scanned again for the same type.
        /// </summary>
        private void processTags(string tagType)
        {
           	
			
            string tagBeginning = "<#" + tagType + " ";
			int tagBeginningIndex = 0;
			// tagBeginningIndex is absolute in templateContents; the loop ends once no later
			// occurrence exists.
			while (templateContents.Length > tagBeginningIndex && templateContents.Substring(tagBeginningIndex).Contains(tagBeginning))
			{
				string templateStartingFromTagPossiblePosition = templateContents.Substring(tagBeginningIndex);

                // A new tag object per occurrence collects only that occurrence's parameters.
                TagBase tag = TagBase.instantiate(tagType, this);
				
	            

				int tagStartIndex_relativeToTemplate = templateStartingFromTagPossiblePosition.IndexOf(tagBeginning);
				string templateStartingfromTagCandidate = templateStartingFromTagPossiblePosition.Substring(tagStartIndex_relativeToTemplate);

                // Parsing starts right after "<#type", and the spaces before the first parameter
                // name are skipped.
                int pos = ("<#" + tagType).Length;
                while (templateStartingfromTagCandidate[pos].Equals(' '))
                {
                    pos++;
                }
                while (true)
                {
					// Distance from pos to the next "="; zero or less means no name precedes an
					// equals sign.
					int iniEqualsSignIndex = templateStartingfromTagCandidate.IndexOf("=", pos) - pos;
                    if (iniEqualsSignIndex <= 0)
					{
                        throw new ContextException("Error in parsing tag (parameter name at position " + (pos + 1) + ")", "Related content", templateStartingfromTagCandidate);
					}
					string iniTrueParameterName = templateStartingfromTagCandidate.Substring(pos, iniEqualsSignIndex).Trim();
                    // pos moves by the trimmed name length, so a space before "=" leaves pos off
                    // the equals sign and is reported as a missing equals sign.
                    pos += iniTrueParameterName.Length;

                    iniTrueParameterName = iniTrueParameterName.Replace("\\\"", "\"");

                    if (templateStartingfromTagCandidate[pos] != '=')
                    {
                        throw new ContextException("Error in parsing a tag (equals sign is missing at position " + (pos + 1) + ")", "Related content", templateStartingfromTagCandidate);
                    }
                    pos++;

                    bool expression = false;
                    // A second "=" marks the value as an expression for the expression engine; a
                    // single one keeps it as a plain string.
                    if (templateStartingfromTagCandidate[pos] == '=')
                    {
                        expression = true;
                        pos++;
                    }

					if (templateStartingfromTagCandidate[pos] != '\"')
					{
                        throw new ContextException("Error in parsing a tag (start quotation mark is missing at position " + (pos + 1) + ")", "Related content", templateStartingfromTagCandidate);
					}
					pos++;

                    int iniEndQuotationMarkIndex = pos - 1;
					// Finds the closing quote, skipping quotes preceded by a backslash so \" can
					// appear inside a value; the escape is removed below.
					do
					{
						iniEndQuotationMarkIndex++;
                        iniEndQuotationMarkIndex = templateStartingfromTagCandidate.IndexOf('\"', iniEndQuotationMarkIndex);
						if (iniEndQuotationMarkIndex < 1)
						{
                            throw new ContextException("Error in parsing a tag (end quotation mark position at position " + (pos + 1) + ")", "Related content", templateStartingfromTagCandidate);
						}
					} while (templateStartingfromTagCandidate[iniEndQuotationMarkIndex - 1] == '\\');

                    if (iniEndQuotationMarkIndex - pos < 0)
                    {
                        throw new ContextException("Error in parsing a tag (parameter value) at position " + (pos + 1), "Related content", templateStartingfromTagCandidate); 
                    }
                    string iniParameterValue = templateStartingfromTagCandidate.Substring(pos, iniEndQuotationMarkIndex - pos);
                    iniParameterValue = iniParameterValue.Replace("\\\"", "\"");
                    pos = iniEndQuotationMarkIndex + 1;
                    
					// A parameter name may appear only once per tag.
					if (tag.parameters.ContainsKey(iniTrueParameterName))
                    {
                        throw new ContextException("Error in parsing a tag (parameter \"" + iniTrueParameterName + "\" appears at least twice at position " + (pos + 1) + ")", "Related content", templateStartingfromTagCandidate);
                    }

                    object parameterObjectToDeliver;
                    
					if (expression) //"=\"...\""
                    {
						parameterObjectToDeliver = context.getExpressionEngine().convertToExpression(iniParameterValue);
                    }
                    else //"\"...\""
                    {
                        parameterObjectToDeliver = iniParameterValue;
                    }
					tag.parameters.Add(iniTrueParameterName, parameterObjectToDeliver);

                    while (templateStartingfromTagCandidate.Length > pos && templateStartingfromTagCandidate[pos].Equals(' '))
                    {
                        pos++;
                    }

                    if (templateStartingfromTagCandidate.Length <= pos)
                    {
                        throw new ContextException("Tag ended prematurely", "Related content", templateStartingfromTagCandidate);
                    }

                    // Parameters continue until ">"; anything else starts the next parameter.
                    if (templateStartingfromTagCandidate[pos] == '>') // if it is > (char 62) so end tag
                    {
                        break;
                    }                                      
                }

				//check whether we have to remove linebreak after tag
				int tagNl = 0;
                // For these tag types a \r\n directly after ">" joins the tag's span so it is
                // removed with the tag; a lone \n does not.
                if (TagBase.TAG_TYPES_TO_REMOVE_TRAILING_LINEBREAK.Contains(tagType))
				{
					if (templateStartingfromTagCandidate.Length > pos + 2 && templateStartingfromTagCandidate.Substring(pos + 1, 2) == "\r\n")
					{
						tagNl = 2;
					}
				}

                tag.tagContents = templateStartingfromTagCandidate.Substring(0, pos + 1);
				// Both indexes are absolute, and endIndex is exclusive and includes any removed
				// line break. Example: a 20-character tag at 100 followed by \r\n gives pos 19 and
				// endIndex 122.
				tag.startIndex = tagBeginningIndex + tagStartIndex_relativeToTemplate;
				tag.endIndex = tagBeginningIndex + tagStartIndex_relativeToTemplate + pos + 1 + tagNl;
				// processTag runs only when preEvaluateParameters returns true; either way
				// scanning continues from startIndex plus the tag's contentsLength.
				if( tag.preEvaluateParameters() )
                {
                    tag.processTag();
                }
                tagBeginningIndex = tag.startIndex + tag.contentsLength;
			}
        }

        /// <summary>
        /// Replaces the half-open range from startIndex to endIndex; each call shifts everything
        /// after it, so callers must pass indexes into the current text.
        /// </summary>
        public void replaceText(string newContent, int startIndex, int endIndex)
        {
            templateContents = templateContents.Substring(0, startIndex) + newContent + templateContents.Substring(endIndex);
        }

        
        /// <summary>
        /// Formats inputParameters as name="value" pairs joined by a comma and a space, for the
        /// start, end and error messages.
        /// </summary>
        public string getTemplateParameters()
        {
            List<string> list = new List<string>();
            foreach (string key in inputParameters.Keys)
            {
                list.Add(key + "=\"" + QPRWSECommonFunctions.presentObjectAsString(inputParameters[key], dateFormat) + "\"");
            }
            return string.Join(", ", list.ToArray());
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
