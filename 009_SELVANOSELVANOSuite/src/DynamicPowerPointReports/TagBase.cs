using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using DocumentFormat.OpenXml.Drawing;
using System.Linq;
using System.Globalization;
using DocumentFormat.OpenXml;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Defines basic functionality for all the tag types
    /// </summary>
    public abstract class TagBase
    {
        /// <summary>
        /// The report information
        /// </summary>
        protected DynamicPowerPointReportsContext context;

        /// <summary>
        /// The slide where the tag is located
        /// </summary>
        protected PowerPointSlide slide;

        /// <summary>
        /// The element that holds the tag
        /// </summary>
        public Text textElement;

        /// <summary>
        /// Holds the contents of the tag
        /// </summary>
        public string tagContents;

        /// <summary>
        /// The parameters that must be processed before postprocessing parameter evaluation and processing
        /// </summary>
        protected string[] mandatoryParameters;

        /// <summary>
        /// The parameters that must be non-empty text string before postprocessing parameter evaluation and processing
        /// </summary>
        protected string[] mandatoryNonEmptyParameters;

        /// <summary>
        /// The parameters that can be processed before postprocessing parameter evaluation and processing
        /// </summary>
        protected string[] optionalParameters;
        
        /// <summary>
        /// The parameters' default values which can be processed before postprocessing parameter evaluation and processing
        /// </summary>
        protected string[] optionalParametersDefaultValues;

        /// <summary>
        /// The parameters that are processed after processing and that are not evaluated before this
        /// </summary>
        protected string[] postProcessingParameters;
        
        /// <summary>
        /// The parameters of the tag
        /// </summary>
        public Dictionary<string, object> parameters;

        /// <summary>
        /// Process the tag and do needed replacements
        /// </summary>
        public abstract void processTag();

        /// <summary>
        /// Contains the arguments for expression evaluation
        /// </summary>
        protected Dictionary<string, object> expressionArguments;

        /// <summary>
        /// Contains the characters allowed for quotation mark in replacing the common variables
        /// </summary>
        public static char[] QUOTATION_MARKS = new char[] {'"', '“','”'};

        /// <summary>
        /// The visibility parameter name
        /// </summary>
        public const string VISIBLE_PARAMETER = "visible";

        /// <summary>
        /// The style parameter name
        /// </summary>
        public const string STYLE_PARAMETER = "style";

        /// <summary>
        /// The abbreviated tag types
        /// </summary>
        static Dictionary<string, string> ABBREVIATED_TAG_TYPES;

        /// <summary>
        /// Maps the short tag names to the full names used to build the tag class name in
        /// instantiate, so "par" and "parameter" resolve to the same class.
        /// </summary>
        static TagBase()
        {
            ABBREVIATED_TAG_TYPES = new Dictionary<string, string>();
            ABBREVIATED_TAG_TYPES.Add("par", "parameter");
            ABBREVIATED_TAG_TYPES.Add("var", "variable");
            ABBREVIATED_TAG_TYPES.Add("exp", "expression");
            ABBREVIATED_TAG_TYPES.Add("att", "attribute");
        }

        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public TagBase(PowerPointSlide slide, DynamicPowerPointReportsContext context)
        {
            this.slide = slide;
            this.context = context;
            parameters = new Dictionary<string,object>();
        }

        /// <summary>
        /// Parses the arguments, performs substitutions, and depending on the value of visibility attribute either returns 'false' 
        /// meaning that the tag should not be processed, or removes the whole tag (and attributes) from the output and returns 'true'.
        /// After this call successfully returned, the parameter may have null value if the parameter did not exist but it was optional.
        /// <b>Note: Each tag's parameters are evaluated in their definition order, so the output of each evaluation may affect to the arguments of the other tags!</b>
        /// </summary>
        /// <returns>A boolean value whether or not the process should continue</returns>
        /// <exception cref="SELVANO.SELVANOSuite.WebServicesExtensions.ContextException">Thrown if there is any error on performing substitutions or parsing the visibility attribute values</exception>
        public bool preEvaluateParameters()
        {
            //Check the variables
            expressionArguments = QPRWSECommonFunctions.mergeDictionaries<string, object>(slide.parametersAndVariables, null);

            // Indexes keys by position because the loop body assigns parameters[parameter];
            // enumerating the key collection directly while assigning would throw. The order of
            // keys decides which earlier parameter values later ones can see.
            for (int j = 0; j < parameters.Keys.Count; j++)
            {
                string parameter = parameters.Keys.ElementAt(j);

                // Only string values get variable substitution; expressions and other objects are
                // left untouched here.
                if (parameters[parameter] is string)
                    parameters[parameter] = QPRWSECommonFunctions.makeVariableReplacements((string)parameters[parameter],
                        expressionArguments, slide.report.dateFormat);

                //Evaluate the parameter value
                //Note: We need the evaluation of some parameters AFTER the tag has been processed (e.g. table-generating expression cannot be evaluated before because then those could be interpreted as string outputs of the expressions which is not the case)

                //Constant values are set as is

                if (!(parameters[parameter] is IExpression))
                {
                    // Constants are published to expressionArguments at once, so any parameter
                    // evaluated after this one can refer to it by name.
                    expressionArguments[parameter] = parameters[parameter];
                }
                else
                    //Expressions are evaluated
                    if (parameters[parameter] is IExpression) {
                        // Parameters listed as post-processing stay unevaluated IExpression values
                        // and are not added to expressionArguments, so later parameters cannot
                        // refer to them; getParameterAsObject evaluates them on demand.
                        if (postProcessingParameters == null || !postProcessingParameters.Contains(parameter))
                        {
                            try
                            {
                                parameters[parameter] = context.getExpressionEngine().evaluateExpression((IExpression)parameters[parameter], expressionArguments);
                            }
                            catch (Exception e)
                            {
                                throw new ContextException("Error in processing tag parameter \"" + parameter + "\"", "Tag", tagContents, e);
                            }

                            // Only published after a successful evaluation, so a later parameter
                            // sees the evaluated value rather than the expression.
                            expressionArguments[parameter] = parameters[parameter];
                        }
                    }

                //Visibility parameter has been parsed and calculated at this point so act accordingly
                if (parameter == VISIBLE_PARAMETER && !(this is LoopTag)) //In case of the loop tag the inner processing of visibility must be left undone so that the tags can use the attributes referring to single item values for the filtering
                {
                    try
                    {
                        // Checked as soon as "visible" is reached, so parameters defined after it
                        // are not evaluated when the tag is hidden; parameters before it have
                        // already been evaluated.
                        if (!setVisibility())
                            return false;
                    }
                    catch (Exception e)
                    {
                        throw new ContextException("Error in processing visibility parameter", "Tag", tagContents, e);
                    }
                }
            }

            // Also reached when no "visible" parameter is present, so a tag without one always
            // continues.
            return true;
        }

        /// <summary>
        /// Sets the visibility of the tag.
        /// If the tag is visible, this function does not do anything and returns true.
        /// If the tag is not visible, it is removed and this function returns false.
        /// </summary>
        /// <returns>True if the tag should continue to be processed</returns>
        public bool setVisibility()
        {
            // A missing "visible" falls back to the optional default "true"; a value that does not
            // convert to Boolean throws from here.
            bool visibility = getParameterAsBoolean(VISIBLE_PARAMETER);
            if (!visibility)
                removeTag();
            return visibility;
        }

        /// <summary>
        /// Removes the tag
        /// </summary>
        public void removeTag()
        {
            // Assumes the text element sits directly in a Run; any other parent fails the cast.
            Run runElement = (Run)textElement.Parent;
            // Read before the run may be removed below, which leaves its Parent null.
            Paragraph paragraphElement = (Paragraph)runElement.Parent;

            textElement.Remove();

            // The run is removed only if nothing but run properties remains, so other text in the
            // same run is kept.
            if (runElement.ChildElements.Count() == runElement.Elements<RunProperties>().Count())
                runElement.Remove();

            if (paragraphElement != null)
            {
                // A shape's p:txBody or a table cell's a:txBody.
                OpenXmlElement txtBodyElem = paragraphElement.Parent;
                // An emptied paragraph is removed only when the text body still has another
                // paragraph, since a text body needs at least one paragraph.
                if (paragraphElement.ChildElements.Count() == paragraphElement.Elements<ParagraphProperties>().Count() + paragraphElement.Elements<EndParagraphRunProperties>().Count() && txtBodyElem.Elements<Paragraph>().Count() > 1)
                    paragraphElement.Remove();
            }


        }

        /// <summary>
        /// Gets the parameter by its name and does type conversion if needed
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <returns>The parameter as an object, or the default value if the parameter did not exist but it was optional</returns>
        /// <exception cref="System.Exception">Thrown if required property did not exist</exception>
        public object getParameterAsObject(string parameterName)
        {
            // Lookups are lower-cased, so the parameter arrays and the dictionary keys must hold
            // lower-case names for matches to work.
            parameterName = parameterName.ToLower();

            object potentialProperty;
            if (parameters.TryGetValue(parameterName, out potentialProperty))
            {
                //Some of the parameters are lazy-evaluated so they are still needed to be evaluated :)
                if (potentialProperty is IExpression)
                    potentialProperty = context.getExpressionEngine().evaluateExpression((IExpression)potentialProperty, expressionArguments);

                // Non-empty is checked after lazy evaluation, so an expression that yields "" or
                // null fails here even though the parameter was present.
                if (mandatoryNonEmptyParameters.Contains(parameterName))
                {
                    if (potentialProperty == null || (potentialProperty is String && Convert.ToString(potentialProperty) == ""))
                    {
                        // Drops the last three characters of the class name, e.g. "ImageTag" gives
                        // "Image" in the message; this relies on every tag class name ending in
                        // "Tag".
                        string tagName = this.GetType().Name;
                        throw new Exception(tagName.Substring(0, tagName.Length-3) + " tag must contain a parameter \"" + parameterName + "\" having a non-empty value. Note that parameter's value may be empty because its expression has evaluated as empty.");
                    }
                }

                return potentialProperty;
            }
            else if (mandatoryParameters.Contains(parameterName))
            {
                string tagName = this.GetType().Name;
                throw new Exception(tagName.Substring(0, tagName.Length - 3) + " tag must contain a parameter \"" + parameterName + "\"");
            }
            else if (optionalParameters.Contains(parameterName))
            {
                // Default values are matched by position, so optionalParametersDefaultValues must
                // stay the same length and order as optionalParameters.
                int index = optionalParameters.ToList().IndexOf(parameterName);
                return optionalParametersDefaultValues[index];
            }

            // Reached for a name listed in none of the arrays, even though the message calls it
            // mandatory.
            throw new Exception("Mandatory parameter \"" + parameterName + "\" is not found in the processed tag");
        }

        /// <summary>
        /// Gets the parameter by its name and does type conversion if needed
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <returns>The parameter as a string, or the default value if the parameter did not exist but it was optional</returns>
        /// <exception cref="System.Exception">Thrown if required property did not exist</exception>
        public string getParameterAsString(string parameterName)
        {
            try
            {
                Object obj = getParameterAsObject(parameterName);
                // A null value, including a null optional default, is returned as null rather than
                // an empty string.
                if (obj == null)
                    return null;
                else if ((obj) is DateTime)
                    return ((DateTime)obj).ToString(slide.report.dateFormat);
                else
                    return Convert.ToString(obj, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Converting property \"" + parameterName + "\" to string failed", e);
            }
        }

        /// <summary>
        /// Gets the parameter by its name and does type conversion if needed
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <returns>The parameter as a byte array, or the default value if the parameter did not exist but it was optional</returns>
        /// <exception cref="System.Exception">Thrown if required property did not exist</exception>
        public DataFile getParameterAsDataFile(string parameterName)
        {
            try
            {
                Object obj = getParameterAsObject(parameterName);
                if (obj == null)
                    return null;
                if (obj is DataFile)
                    return (DataFile)obj;
                else
                    throw new Exception("Converting property \"" + parameterName + "\" to byte array failed because values type is \"" + obj.GetType() + "\"");
            }
            catch (Exception e)
            {
                throw new Exception("Converting property \"" + parameterName + "\" to byte array failed", e);
            }
        }

        /// <summary>
        /// Gets the parameter by its name and does type conversion if needed
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <returns>The parameter as a Boolean, or the default value if the parameter did not exist but it was optional</returns>
        /// <exception cref="System.Exception">Thrown if required property did not exist</exception>
        public bool getParameterAsBoolean(string parameterName)
        {
            try
            {
                // Convert.ToBoolean accepts "true"/"false" in any case and numbers (nonzero is
                // true); a null value gives false.
                return Convert.ToBoolean(getParameterAsObject(parameterName), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Converting property \"" + parameterName + "\" to boolean failed (boolean means true or false)", e);
            }
        }

        /// <summary>
        /// Gets the parameter by its name and does type conversion if needed
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <returns>The parameter as a double, or the default value if the parameter did not exist but it was optional</returns>
        /// <exception cref="System.Exception">Thrown if required property did not exist</exception>
        public double getParameterAsDouble(string parameterName)
        {
            // Null and "" both give NaN, which callers use to mean "not set"; other types such as
            // long or float are rejected.
            Object propValue = getParameterAsObject(parameterName);
            if (propValue == null)
                return double.NaN;
            else if (propValue is Double || propValue is decimal || propValue is int)
                return Convert.ToDouble(propValue, CultureInfo.InvariantCulture);
            else if (propValue is string)
            {
                string propStr = (string)propValue;
                if (propStr == "")
                    return double.NaN;
                double ret;
                try
                {
                    ret = Double.Parse(propStr, CultureInfo.InvariantCulture.NumberFormat);
                }
                catch (FormatException e)
                {
                    throw new Exception("Converting property \"" + parameterName + "\" to numeric failed", e);
                }
                catch (OverflowException e)
                {
                    throw new Exception("Converting property \"" + parameterName + "\" to numeric failed", e);
                }

                return ret;
            }
            else
                throw new Exception("Value \"" + Convert.ToString(propValue, CultureInfo.InvariantCulture) + "\" is not valid for converting to numeric (type:" + propValue.GetType() + ")");
        }

        /// <summary>
        /// Gets the parameter by its name and does type conversion if needed
        /// </summary>
        /// <param name="parameterName">The name of the parameter</param>
        /// <returns>The parameter as an integer, or the default value if the parameter did not exist but it was optional</returns>
        /// <exception cref="System.Exception">Thrown if required property did not exist</exception>
        public int getParameterAsInteger(string parameterName)
        {
            Object propValue = getParameterAsObject(parameterName);
            // Unlike getParameterAsDouble, an absent or empty value is an error rather than a
            // sentinel.
            if (propValue == null)
                throw new Exception("Converting property \"" + parameterName + "\" to integer failed");
            else if (propValue is int)
                return (int)propValue;
            else if (propValue is string)
            {
                string propStr = (string)propValue;
                if (propStr == "")
                    throw new Exception("Converting property \"" + parameterName + "\" to integer failed");
                int ret;
                try
                {
                    ret = Int32.Parse(propStr, CultureInfo.InvariantCulture.NumberFormat);
                }
                catch (FormatException e)
                {
                    throw new Exception("Converting property \"" + parameterName + "\" to integer failed", e);
                }
                catch (OverflowException e)
                {
                    throw new Exception("Converting property \"" + parameterName + "\" to integer failed", e);
                }

                return ret;
            }
            else
                throw new Exception("Value \"" + Convert.ToString(propValue, CultureInfo.InvariantCulture) + "\" is not valid for converting to integer (type:" + propValue.GetType() + ")");
        }

        /// <summary>
        /// Instantiate the given tag type
        /// </summary>
        /// <param name="tagType">The tag type</param>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        /// <returns>The instantiated tag type</returns>
        /// <exception cref="System.Exception">Thrown if the tag name parameter was unknown</exception>
        public static TagBase instantiate(string tagType, PowerPointSlide slide, IContextManager context)
        {
            // Tag type names are case-insensitive; after expanding abbreviations, "image" becomes
            // the class name "ImageTag" in this namespace.
            tagType = tagType.ToLower();

            if (ABBREVIATED_TAG_TYPES.ContainsKey(tagType))
            {
                tagType = ABBREVIATED_TAG_TYPES[tagType];
            }


            object[] args = new object[2];
            args[0] = slide;
            args[1] = context;


            // Only the first letter is upper-cased, so the type name after it must match the class
            // name's remaining letters exactly.
            Type type = Type.GetType(typeof(TagBase).Namespace + "." + tagType.Substring(0, 1).ToUpper() + tagType.Substring(1) + "Tag");

            if (type == null)
                throw new Exception("Unknown tag \"" + tagType + "\". See the available tags in the documentation.");

            // The constructor must take exactly (PowerPointSlide, context); ImageTag's
            // three-argument constructor is not matched by this call.
            return (TagBase)Activator.CreateInstance(type, args);
        }
    }
}
