/*
 * Shared machinery for every template tag. A tag is created by instantiate from its type name, and
 * then its public parameters dictionary is filled. preEvaluateParameters resolves the parameters
 * in key order into expressionArguments and may blank the tag when visible is false. The
 * subclass's processTag then reads values through the getParameterAs methods and writes its output
 * with setContents. Subclass constructors declare the parameter schema, and getParameterAsObject
 * enforces it on each read.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using System;
using System.Globalization;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    public abstract class TagBase
    {

        /// <summary>
        /// This is the owning template. setContents rewrites its text, and tags read its context,
        /// dateFormat, templateName and parametersAndVariables.
        /// </summary>
        protected TemplateFile template;

        public string tagContents;
        /// <summary>
        /// startIndex and endIndex bound the tag's span in the template text. setContents replaces
        /// that span and moves endIndex: for example, start 10 with new text "abc" gives
        /// contentsLength 3 and endIndex 13.
        /// </summary>
        public int startIndex, endIndex, contentsLength;

        /// <summary>
        /// Each subclass constructor sets this parameter schema, with every name in lower case to
        /// match the lookups in getParameterAsObject.
        /// </summary>
        protected string[] mandatoryParameters;
        protected string[] mandatoryNonEmptyParameters;
        protected string[] optionalParameters;
        /// <summary>
        /// This array is index-aligned with optionalParameters: the default for
        /// optionalParameters[i] is optionalParametersDefaultValues[i].
        /// </summary>
        protected string[] optionalParametersDefaultValues;

        // Parameters that will be post-processed (= not pre-evaluated)
        protected string[] postProcessingParameters;
        
        /// <summary>
        /// Values may be plain strings, unevaluated IExpression objects, or results written back by
        /// preEvaluateParameters.
        /// </summary>
        public Dictionary<string, object> parameters;

        /// <summary>
        /// These are the variables for expression evaluation. They are built in
        /// preEvaluateParameters, and subclasses add keys of their own, such as loopindex or value.
        /// </summary>
        protected Dictionary<string, object> expressionArguments;

        public static string[] TAG_TYPES_BEFORE_DIRECT_TAGS = new string[] { "parameter", "par", "variable", "var", "templatesettings", "attribute", "att", "expression", "exp" };

        public static string[] TAG_TYPES_AFTER_DIRECT_TAGS = new string[] { "dataset", "loop", "template" };

        public static string[] TAG_TYPES_TO_REMOVE_TRAILING_LINEBREAK = new string[] { "par", "parameter", "var", "variable", "templatesettings" };
        
        public const string VISIBLE_PARAMETER = "visible";

        // These tags can be given in abbreviated forms
        private static Dictionary<string, string> ABBREVIATED_TAG_TYPES = new Dictionary<string, string>();
        
        /// <summary>
        /// Fills the abbreviation map so that "par", "var", "exp" and "att" resolve to their full
        /// tag types in instantiate.
        /// </summary>
        static TagBase ()
        {
            ABBREVIATED_TAG_TYPES.Add("par", "parameter");
            ABBREVIATED_TAG_TYPES.Add("var", "variable");
            ABBREVIATED_TAG_TYPES.Add("exp", "expression");
            ABBREVIATED_TAG_TYPES.Add("att", "attribute");
        }

        public TagBase(TemplateFile containingTemplate)
        {
            this.template = containingTemplate;
            parameters = new Dictionary<string, object>();
        }
        
        public abstract void processTag();

        /// <summary>
        /// newContents must not be null, because its Length is read after the replacement. Updating
        /// endIndex keeps the tag's span matching the text that is now in the template.
        /// </summary>
        public void setContents(string newContents)
        {
            template.replaceText(newContents, startIndex, endIndex);
            this.contentsLength = newContents.Length;
            this.endIndex = this.startIndex + this.contentsLength;
        }

        public bool preEvaluateParameters()
        {
            // Note that the order is important: each parameter is evaulated in the order defined (after the variables)
            
            expressionArguments = QPRWSECommonFunctions.mergeDictionaries(template.parametersAndVariables, null);

            // Walks the keys by position while the values are overwritten in place. For parameter
            // b to use parameter a, a must come earlier in the key order.
            for (int i = 0; i < parameters.Keys.Count; i++)
            {
                string paramName = parameters.Keys.ElementAt(i);
                
                // First make variable replacements (so that backsticks-inside-backsticks work)
                if (parameters[paramName] is string)
                {
                    // String values first get variable replacements from the arguments gathered so
                    // far, using the template's date format.
                    parameters[paramName] = QPRWSECommonFunctions.makeVariableReplacements((string)parameters[paramName], expressionArguments, template.dateFormat);
                }

                if (!(parameters[paramName] is IExpression))
                {
                    // Write-back is needed for pre-evaluating following parameters after a parameter that is not an expression
                    expressionArguments[paramName] = parameters[paramName];
                }
                else if (parameters[paramName] is IExpression)
                {
                    // Post-processing parameters stay as IExpression and are not written back, so
                    // later parameters cannot refer to them. Each is evaluated when a tag reads
                    // it.
                    if (postProcessingParameters == null || !postProcessingParameters.Contains(paramName))
                    {
                        // Make pre-evaluation of expression
                        try
                        {
                            parameters[paramName] = template.context.getExpressionEngine().evaluateExpression((IExpression)parameters[paramName], expressionArguments);
                        }
                        catch (Exception e)
                        {
                            throw new ContextException("Error in processing parameter \"" + paramName + "\"", "Tag", tagContents, e);
                        }
                        // Write-back is needed for pre-evaluating following parameters after parameter that is an expression
                        expressionArguments[paramName] = parameters[paramName];
                    }
                }

                // In case visiblity parameter is false, make an immediate break because other parameters may contain unhandled expression dependencies
                if (paramName == VISIBLE_PARAMETER)
                {
                    // visible is checked where it falls in the key order. When it is false, the
                    // tag's text is blanked and false is returned before any later parameter is
                    // evaluated.
                    try
                    {
                        if (!getParameterAsBoolean(VISIBLE_PARAMETER))
                        {
                            setContents("");
                            // Immediate break from pre-evaluating parameters
                            return false;
                        }
                    } catch (Exception e)
                    {
                        throw new ContextException("Error in processing visibility parameter", "Tag", tagContents, e);
                    }
                }
            }

            return true;
        }

        public object getParameterAsObject(string parameterName)
        {

            // The name is lower-cased before lookup, so dictionary keys and schema entries must
            // already be in lower case.
            parameterName = parameterName.ToLower();

            if (parameters.TryGetValue(parameterName, out object tmp))
            {
                // An expression left unevaluated is evaluated on every read against the current
                // expressionArguments, so two reads can differ if the arguments changed in
                // between.
                if (tmp is IExpression)
                {
                    tmp = template.context.getExpressionEngine().evaluateExpression((IExpression)tmp, expressionArguments);
                }
                // The non-empty rule applies only when the parameter is present. A missing
                // parameter that is listed as neither mandatory nor optional falls through to the
                // error at the end.
                if (mandatoryNonEmptyParameters.Contains(parameterName))
                {
                    if (tmp == null || (tmp is string && Convert.ToString(tmp) == ""))
                    {
                        string tagName = this.GetType().Name;
                        // The tag name in the message is the class name without its last three
                        // characters; for example, AttributeTag gives Attribute.
                        throw new Exception(tagName.Substring(0, tagName.Length - 3) + " tag must contain a parameter \"" + parameterName + "\" having a non-empty value. Note that parameter's value may be empty because its expression has evaluated as empty.");
                    }
                }
                return tmp;
            }
            else if (mandatoryParameters.Contains(parameterName))
            {
                string tagName = this.GetType().Name;
                throw new Exception(tagName.Substring(0, tagName.Length - 3) + " tag must contain a parameter \"" + parameterName + "\"");
            }
            else if (optionalParameters.Contains(parameterName))
            {
                // Defaults are found by position. For example, separator is fifth in
                // AttributeTag's optional list, so it defaults to "<br />".
                int parameterIndex = optionalParameters.ToList().IndexOf(parameterName);
                if (optionalParametersDefaultValues.Count() <= parameterIndex)
                {
                    throw new Exception("Bug: \"optionalParametersDefaultValues\" in the corresponding tag is configured improperly");
                }
                return optionalParametersDefaultValues[parameterIndex];
            }
            throw new Exception("Mandatory parameter \"" + parameterName + "\" is not found in the processed tag");
        }

        public string getParameterAsString(string parameterName)
        {
            try
            {
                object parameter = getParameterAsObject(parameterName);
                if (parameter == null)
                {
                    return null;
                }
                // A DateTime uses the template's date format, and everything else is converted
                // with the invariant culture.
                if (parameter is DateTime)
                {
                    return ((DateTime)parameter).ToString(template.dateFormat);
                }
                return Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Converting parameter value \"" + parameterName + "\" to string failed", e);
            }
        }

        public bool getParameterAsBoolean(string parameterName)
        {
            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and turns null
                // into false, so the string default "true" for visible reads as true.
                return Convert.ToBoolean(getParameterAsObject(parameterName), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Converting parameter value \"" + parameterName + "\" to boolean failed (boolean means true or false)", e);
            }
        }

        public double getParameterAsDouble(string parameterName)
        {
            object parameter = getParameterAsObject(parameterName);
            // Null and empty text give NaN, and double, decimal and int values are converted.
            // Strings are parsed with the invariant number format, so "1.5" gives 1.5. Any other
            // type, such as long, throws.
            if (parameter == null)
            {
                return double.NaN;
            }
            if (parameter is double || parameter is decimal || parameter is int)
            {
                return Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }
            else if (parameter is string)
            {
                string tmp = (string)parameter;
                if (tmp == "")
                {
                    return double.NaN;
                }
                try
                {
                    return double.Parse(tmp, CultureInfo.InvariantCulture.NumberFormat);
                }
                catch (Exception e)
                {
                    throw new Exception("Converting parameter value \"" + parameterName + "\" to numeric failed", e);
                }
            }
            else
            {
                throw new Exception("Value \"" + Convert.ToString(parameter, CultureInfo.InvariantCulture) + "\" is not valid for converting to numeric (type:" + parameter.GetType() + ")");
            }
        }

        /// <summary>
        /// Resolves a path against the folder of the current template. With templateName
        /// "reports/list.tpl", "row.tpl" becomes "reports/row.tpl", and with "main.tpl" it becomes
        /// "/row.tpl". A path starting with "/", or a template with no name, returns the input
        /// unchanged.
        /// </summary>
        public string getTemplateAbsolutePath(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return relativePath;
            }
            if (relativePath.StartsWith("/") || string.IsNullOrEmpty(template.templateName)) 
            {
                return relativePath;
            }
            int index = template.templateName.LastIndexOf("/");
            string prefix = null;
            if (index == -1)
            {
                prefix = "/";
            }
            else
            {
                prefix = template.templateName.Substring(0, index + 1);
            }
            return prefix  +  relativePath;
        }

        /// <summary>
        /// Maps a tag type to a class in this namespace. The name is lower-cased, abbreviations are
        /// expanded, the first letter is upper-cased and "Tag" is appended, so "ATT" becomes
        /// AttributeTag. The class needs a constructor that takes a TemplateFile, and an unknown
        /// name throws.
        /// </summary>
        public static TagBase instantiate(string tagType, TemplateFile template)
        {
            tagType = tagType.ToLower();
            if (ABBREVIATED_TAG_TYPES.ContainsKey(tagType))
            {
                tagType = ABBREVIATED_TAG_TYPES[tagType];
            }
            object[] constructorArgument = new object[] { template };
            // Type.GetType with a namespace-qualified name and no assembly name searches only the
            // calling assembly and the core library.
            Type type = Type.GetType(typeof(TagBase).Namespace + "." + tagType.Substring(0, 1).ToUpper() + tagType.Substring(1) + "Tag");
            if (type == null)
            {
                throw new Exception("Unknown tag \"" + tagType + "\". See the available tags in the documentation.");
            }
            return (TagBase) Activator.CreateInstance(type, constructorArgument);
        }


    }
}
