using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWordReports
{
	/// <summary>
	/// One tag of a Word template: &lt;#type name="literal" name=="expression" ...&gt;, or a direct
	/// &lt;#name&gt; that stands for a parameter or variable. Parsing reads the tag from the joined
	/// text of a paragraph, and process returns the text that replaces the tag.
	/// </summary>
	public class WordTag
	{
		/// <summary>
		/// The characters allowed for quotation marks around parameter values (Word turns typed quotes into curly ones)
		/// </summary>
		public static char[] QUOTATION_MARKS=new char[] {'"','“','”'};
		public const string VISIBLE_PARAMETER="visible";
		static Dictionary<string,string> ABBREVIATED_TAG_TYPES=new Dictionary<string,string> { {"par","parameter"}, {"var","variable"}, {"exp","expression"} };

		private WordReport report;
		private DynamicWordReportsContext context;
		/// <summary>
		/// The tag type, abbreviations expanded; for a direct tag the parameter or variable name
		/// </summary>
		public string tagType;
		public bool isDirectTag;
		public string tagContents;
		/// <summary>
		/// Index in the paragraph text just after the closing &gt;
		/// </summary>
		public int endIndex;
		/// <summary>
		/// The tag's parameters in their order: literal strings, or IExpression for name=="..."
		/// </summary>
		public Dictionary<string,object> parameters=new Dictionary<string,object>();

		/// <summary>
		/// Reads the tag type (or direct tag name) that starts at the given &lt;#, or null if the text there is no tag.
		/// </summary>
		public static string getTagTypeAt(string text,int start,out bool isDirectTag)
		{
			isDirectTag=false;
			int pos=start+2;
			while(pos<text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos]=='_'))
			{
				pos++;
			}
			if(pos==start+2 || pos>=text.Length || (text[pos]!=' ' && text[pos]!='>'))
			{
				return null;
			}
			isDirectTag=text[pos]=='>';
			string tagType=text.Substring(start+2,pos-start-2);
			if(isDirectTag)
			{
				return tagType;
			}
			tagType=tagType.ToLower();
			return ABBREVIATED_TAG_TYPES.ContainsKey(tagType) ? ABBREVIATED_TAG_TYPES[tagType] : tagType;
		}

		/// <summary>
		/// Parses the tag that starts at the given index of the paragraph text.
		/// </summary>
		public WordTag(WordReport report,DynamicWordReportsContext context,string text,int start)
		{
			this.report=report;
			this.context=context;
			tagType=getTagTypeAt(text,start,out isDirectTag);
			int pos=text.IndexOfAny(new char[] {' ','>'},start);
			while(true)
			{
				while(pos<text.Length && text[pos]==' ')
				{
					pos++;
				}
				if(pos>=text.Length)
				{
					throw new ContextException("Error in parsing a tag (end of tag is missing)","Related content",text.Substring(start));
				}
				if(text[pos]=='>')
				{
					break;
				}
				int equalSignPos=text.IndexOf('=',pos);
				if(equalSignPos<=pos)
				{
					throw new ContextException("Error in parsing a tag (parameter name)","Related content",text.Substring(start));
				}
				string name=text.Substring(pos,equalSignPos-pos).Trim();
				pos=equalSignPos+1;
				// A doubled '==' marks the value as an expression
				bool isExpression=pos<text.Length && text[pos]=='=';
				if(isExpression)
				{
					pos++;
				}
				if(pos>=text.Length || !QUOTATION_MARKS.Contains(text[pos]))
				{
					throw new ContextException("Error in parsing a tag (quotation mark is missing)","Related content",text.Substring(start));
				}
				pos++;
				// the value ends at the first quotation mark not preceded by a backslash
				int endQuotation=pos-1;
				do
				{
					endQuotation=text.IndexOfAny(QUOTATION_MARKS,endQuotation+1);
					if(endQuotation<0)
					{
						throw new ContextException("Error in parsing a tag (end quotation mark is missing)","Related content",text.Substring(start));
					}
				} while(text[endQuotation-1]=='\\');
				if(parameters.ContainsKey(name))
				{
					throw new ContextException("Error in parsing a tag (parameter already exists)","Related content",text.Substring(start));
				}
				string value=QPRWSECommonFunctions.replaceQuotationMarks(text.Substring(pos,endQuotation-pos)).Replace("\\\"","\"");
				parameters.Add(name,isExpression ? (object)context.getExpressionEngine().convertToExpression(value) : value);
				pos=endQuotation+1;
			}
			endIndex=pos+1;
			tagContents=text.Substring(start,endIndex-start);
		}

		/// <summary>
		/// Evaluates the parameters in their order, each seeing the parameters and variables and the
		/// parameters before it, then runs the tag and returns the text that replaces it (empty for
		/// tags that only define values, and for a tag whose visible parameter is false).
		/// </summary>
		public string process()
		{
			try
			{
				if(isDirectTag)
				{
					return QPRWSECommonFunctions.convertObjectToString(report.parametersAndVariables[tagType],report.dateFormat);
				}
				Dictionary<string,object> expressionArguments=QPRWSECommonFunctions.mergeDictionaries<string,object>(report.parametersAndVariables,null);
				foreach(string name in parameters.Keys.ToList())
				{
					if(parameters[name] is string)
					{
						parameters[name]=QPRWSECommonFunctions.makeVariableReplacements((string)parameters[name],expressionArguments,report.dateFormat);
					}
					else
					{
						try
						{
							parameters[name]=context.getExpressionEngine().evaluateExpression((IExpression)parameters[name],expressionArguments);
						}
						catch(Exception e)
						{
							throw new ContextException("Error in processing tag parameter \""+name+"\"","Tag",tagContents,e);
						}
					}
					expressionArguments[name]=parameters[name];
				}
				if(parameters.ContainsKey(VISIBLE_PARAMETER) && !Convert.ToBoolean(parameters[VISIBLE_PARAMETER],CultureInfo.InvariantCulture))
				{
					return "";
				}
				switch(tagType)
				{
					case "parameter":
						processParameterTag();
						return "";
					case "variable":
						string variableName=getMandatoryNonEmptyParameter("name");
						if(report.parametersAndVariables.ContainsKey(variableName))
						{
							throw new Exception("Report already contains a parameter or variable \""+variableName+"\"");
						}
						report.parametersAndVariables.Add(variableName,getMandatoryParameter("value"));
						return "";
					case "reportsettings":
						processReportsettingsTag();
						return "";
					case "expression":
						return QPRWSECommonFunctions.removeInvalidXMLChars(QPRWSECommonFunctions.convertObjectToString(getMandatoryParameter("value"),report.dateFormat));
					default:
						throw new Exception("Unknown tag \""+tagType+"\". The tags of Word reports are parameter, variable, reportsettings and expression.");
				}
			}
			catch(ContextException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw new ContextException(null,"Tag",tagContents,e);
			}
		}

		/// <summary>
		/// Takes a report input parameter (or its default) into the parameters and variables under the output name.
		/// </summary>
		private void processParameterTag()
		{
			string inputName=getMandatoryNonEmptyParameter("inputname").Trim();
			string outputName=parameters.ContainsKey("outputname") ? Convert.ToString(parameters["outputname"]).Trim() : inputName;
			object defaultValue=parameters.ContainsKey("defaultvalue") ? parameters["defaultvalue"] : null;
			string dataType=parameters.ContainsKey("datatype") ? Convert.ToString(parameters["datatype"]) : null;
			if(outputName=="")
			{
				throw new Exception("Ouputname must not be empty");
			}
			if(inputName.Contains(" ") || outputName.Contains(" "))
			{
				throw new Exception("Parameter \""+(inputName.Contains(" ") ? inputName : outputName)+"\" must not contains spaces");
			}
			if(!report.inputParameters.ContainsKey(inputName) && defaultValue==null)
			{
				throw new Exception("Parameter \""+inputName+"\" is not provided to the report");
			}
			if(report.parametersAndVariables.ContainsKey(outputName))
			{
				throw new Exception("Found two parameters with a same name \""+outputName+"\"");
			}
			object value=QPRWSECommonFunctions.convertToType(report.inputParameters.ContainsKey(inputName) ? report.inputParameters[inputName] : defaultValue,dataType);
			if(parameters.ContainsKey("validation"))
			{
				// the validation expression sees the value as "value" and the parameters and variables defined so far
				Dictionary<string,object> validationArguments=QPRWSECommonFunctions.mergeDictionaries<string,object>(report.parametersAndVariables,null);
				validationArguments["value"]=value;
				if(!context.getExpressionEngine().evaluateExpression<bool>(Convert.ToString(parameters["validation"]),validationArguments))
				{
					throw new Exception("Parameter \""+outputName+"\" value is not valid. "+(parameters.ContainsKey("validationmessage") ? parameters["validationmessage"] : ""));
				}
			}
			report.parametersAndVariables.Add(outputName,value);
		}

		/// <summary>
		/// Sets the report's name, date format and content disposition type.
		/// </summary>
		private void processReportsettingsTag()
		{
			if(parameters.ContainsKey("name"))
			{
				string name=Convert.ToString(parameters["name"]);
				if(name=="")
				{
					throw new Exception("Report name is defined and it's empty");
				}
				report.reportName=QPRWSECommonFunctions.removeInvalidFileNameChars(name);
			}
			if(parameters.ContainsKey("dateformat"))
			{
				report.dateFormat=Convert.ToString(parameters["dateformat"]);
			}
			if(parameters.ContainsKey("contentdispositiontype"))
			{
				string contentDispositionType=Convert.ToString(parameters["contentdispositiontype"]);
				if(contentDispositionType.ToLower()!="inline" && contentDispositionType.ToLower()!="attachment")
				{
					throw new Exception("contentdispositiontype must either be \"attachment\" or \"inline\"");
				}
				report.contentDispositionType=contentDispositionType;
			}
		}

		private object getMandatoryParameter(string name)
		{
			if(!parameters.ContainsKey(name))
			{
				throw new Exception("Mandatory parameter \""+name+"\" is missing");
			}
			return parameters[name];
		}

		private string getMandatoryNonEmptyParameter(string name)
		{
			string value=Convert.ToString(getMandatoryParameter(name),CultureInfo.InvariantCulture);
			if(string.IsNullOrEmpty(value))
			{
				throw new Exception("Parameter \""+name+"\" must not be empty");
			}
			return value;
		}
	}
}
