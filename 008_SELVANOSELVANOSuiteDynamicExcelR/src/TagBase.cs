using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicExcelReports{
    /// <summary>
    /// A base class for all tag types.
    /// </summary>
    public abstract class TagBase{
        /// <summary>
        /// The tag types that are expected to be found in worksheet cells and which are not treated as being part
        /// of contents associated to comments in worksheet.
        /// </summary>
        public static readonly string [] WORKSHEET_TAG_TYPES = new string [] {"parameter", "par", "variable", "var", "reportsettings",
            "attribute", "att", "expression", "exp", "link", "image", "dataset", "loop", "subreport"};
        /// <summary>
        /// The tag types that are expected to be found in comments and which are treated as being part of contents
        /// associated to comments in worksheet.
        /// </summary>
        public static readonly string[] COMMENT_TAG_TYPES = new string[] { "attribute", "att", "expression", "exp" };

        /// <summary>
        /// Quotation marks, which include the unicode variants of them.
        /// </summary>
        public static readonly char[] QUOTATION_MARKS = new char[] { '"', '“', '”' };
        /// <summary>
        /// The name of the visible parameter, with which the visibility of a tag can be set.
        /// </summary>
        public const string VISIBLE_PARAMETER = "visible";
        /// <summary>
        /// The name of the style parameter, with which the cell style of a tag can be set.
        /// </summary>
        public const string STYLE_PARAMETER = "style";
        /// <summary>
        /// The lookup table for abbreviated tag names.
        /// </summary>
        private static Dictionary<string, string> ABBREVIATED_TAG_TYPES = new Dictionary<string, string>()
        {
            { "par", "parameter" },
            { "var", "variable" },
            { "exp", "expression" },
            { "att", "attribute" }
        };

        /// <summary>
        /// The names of the mandatory parameters.
        /// </summary>
        protected string[] mandatoryParameters;
        /// <summary>
        /// The names of the mandatory parameters that must have a non-empty value.
        /// </summary>
        protected string[] mandatoryNonEmptyParameters;
        /// <summary>
        /// The names of the optional parameters
        /// </summary>
        protected string[] optionalParameters;
        /// <summary>
        /// The default values of the optional parameters, correspond to the parameter names given in attribute
        /// <see cref="optionalParameters" />. 
        /// </summary>
        protected string[] optionalParametersDefaultValues;
        /// <summary>
        /// The names of the parameters handled in the element that utilises the tag.
        /// </summary>
        /// <remarks>
        /// Normally this attribute should be set to null, in which case all parameters are evaluated before processing
        /// the tag. However, some tags (e.g. the expression tag used in building a formula) need postprocessing of
        /// some parameters.
        /// </remarks>
        protected string[] postProcessingParameters;
        /// <summary>
        /// Arguments to use in expressions, including variable values and parameters already evaluated.
        /// </summary>
        protected Dictionary<string, object> expressionArguments;

        /// <summary>
        /// Gets or sets the worksheet containing the tag.
        /// </summary>
        protected WorkSheet worksheet { get; set; }

        /// <summary>
        /// Gets or sets the cell of the tag.
        /// </summary>
        public Cell cell { get; set; }

        /// <summary>
        /// Gets or sets the actual full contents of the tag, combining Excel worksheet cell or comment contents
        /// plus any possible attribute tag contents (expression tags can not be used in combination with attribute
        /// tag).
        /// </summary>
        public string tagContents { get; set; }

        /// <summary>
        /// Gets or sets the full contents of the tag, consisting of the contents
        /// of Excel worksheet cell.
        /// </summary>
        public string fullContents { get; set; }

        /// <summary>
        /// The start index of tag characters in the combined string consisting of Excel worksheet cell and
        /// comment contents.
        /// </summary>
        public int startIndex;
        /// <summary>
        /// The end index of tag characters in the combined string consisting of Excel worksheet cell and
        /// comment contents.
        /// </summary>
        public int endIndex;
        /// <summary>
        /// The row number of the tag element.
        /// </summary>
        public uint rowNumber;
        /// <summary>
        /// The column number of the tag element.
        /// </summary>
        public uint columnNumber;

        /// <summary>
        /// If true then the tag is not found in Excel worksheet cell contents but in the comments instead.
        /// </summary>
        public bool commentTag;

        /// <summary>
        /// Gets or sets the element associated with the tag (a cell or a comment text element).
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.Text relatedElement;

        /// <summary>
        /// Gets or sets all the  parameters associated with the tag element.
        /// </summary>
        public Dictionary<String, object> parameters { get; set; }

        /// <summary>
        /// Processes the specialized tag running some specialized stuff with the tag element.
        /// </summary>
        public abstract void processTag();

        /// <summary>
        /// Sets the tag invisible.
        /// </summary>
        public abstract void setInvisible();
        
        /// <summary>
        /// Creates a tag object.
        /// </summary>
        /// <param name="tagType">Tag type may be abbreviated by using abbreviations given in the tag class
        /// constant member ABBREVIATED_TAG_TYPES.</param>
        /// <param name="worksheet">The worksheet containing the tag.</param>
        /// <param name="context">The dynamic report context.</param>
        /// <returns></returns>
        public static TagBase instantiate (string tagType, WorkSheet worksheet, IContextManager context)
        {
            // Tag types are matched without regard to case, so "ATT" and "att" both map to the
            // attribute tag.
            tagType = tagType.ToLower();
            if (ABBREVIATED_TAG_TYPES.ContainsKey(tagType))
            {
                tagType = ABBREVIATED_TAG_TYPES[tagType];
            }
            object[] constructorArguments = new object[2];
            constructorArguments[0] = worksheet;
            constructorArguments[1] = context;
            // The class is resolved by naming convention: the type name with its first letter
            // upper-cased, plus "Tag", in this namespace. For example "attribute" becomes
            // AttributeTag. A new tag type needs a class named to match and a constructor taking
            // (WorkSheet, DynamicExcelReportsContext).
            Type tagClass = Type.GetType(typeof(TagBase).Namespace + "." + tagType.Substring(0, 1).ToUpper()+tagType.Substring(1) + "Tag");
            if (tagClass == null)
            {
                throw new Exception("Unknown tag \"" + tagType + "\". See the available tags in the documentation.");
            }

            // Activator picks the constructor from the runtime types of the two arguments, so the
            // context passed in must actually be a DynamicExcelReportsContext.
            return (TagBase) Activator.CreateInstance(tagClass, constructorArguments);
        }

        /// <summary>
        /// Constructor initializing dynamic fields and parameters.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the tag.</param>
        /// <param name="context">The dynamic report context.</param>
        public TagBase(WorkSheet worksheet, DynamicExcelReportsContext context)
        {
            this.worksheet = worksheet;
            this.context = context;
            this.parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// The report context.
        /// </summary>
        protected DynamicExcelReportsContext context;

        /// <summary>
        /// Evaluates all the tag parameter expressions.
        /// </summary>
        /// <returns>True, if the tag has contents and must be processed further.</returns>
        /// <exception cref="SELVANOSuite.WebServicesExtensions.ContextException">Thrown in any error.</exception>
        public bool preEvaluateParameters()
        {
            // Sheet parameters and variables are copied in first, so a tag parameter with the same
            // name shadows the sheet value for later parameters of this tag.
            this.expressionArguments = QPRWSECommonFunctions.mergeDictionaries<string, object>(worksheet.sheetParametersAndVariables, null);
            // Parameters are evaluated in dictionary order, and each evaluated value is added to
            // expressionArguments. A parameter's expression can therefore use only the parameters
            // that come before it.
            for (int pI = 0; pI < parameters.Keys.Count; pI++)
            {
                // Index-based access is used because this loop replaces values in parameters.
                // Replacing the value of an existing key during a foreach over the dictionary
                // would throw.
                string parameterName = parameters.Keys.ElementAt(pI);
                object parameterValue = parameters[parameterName];

                if (parameterValue is string)
                {
                    // Variable replacement runs only on plain string values. Expression objects
                    // are left for the expression engine.
                    parameters[parameterName] = QPRWSECommonFunctions.makeVariableReplacements((string)parameterValue, expressionArguments,
                        this.worksheet.excelWorkbook.dateFormat);
                }

                if (! (parameters[parameterName] is IExpression))
                {
                    expressionArguments[parameterName] = parameters[parameterName];
                }
                else if (parameters[parameterName] is IExpression)
                {
                    // Parameters listed in postProcessingParameters stay unevaluated IExpression
                    // objects. The concrete tag evaluates them later, and they are not added to
                    // expressionArguments here.
                    if (postProcessingParameters==null || ! postProcessingParameters.Contains(parameterName))
                    {
                        try
                        {
                            parameters[parameterName] = context.getExpressionEngine().evaluateExpression((IExpression)parameters[parameterName],
                                this.expressionArguments);
                        }
                        catch(Exception e)
                        {
                            throw new ContextException("Error in processing parameter \"" + parameterName + "\"", "Tag", this.tagContents, e);
                        }
                        this.expressionArguments[parameterName] = parameters[parameterName];
                    }
                }

                // Visibility is checked as soon as the visible parameter has been evaluated.
                // Parameters after it are then not evaluated at all for a hidden tag.
                if (parameterName == VISIBLE_PARAMETER)
                {
                    try
                    {
                        if (!setVisibility())
                        {
                            // setVisibility has already called setInvisible, so the caller only
                            // needs to skip processTag.
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        throw new ContextException("Error in processing visibility parameter", "Tag", this.tagContents, e);
                    }
               }
            }
            return true;
        }

        /// <summary>
        /// Sets visibility of the current tag.
        /// </summary>
        /// <remarks>
        /// When setting the visibility of a tag to false, either its contents are set empty for regular tags, or
        /// its contents are left unprocessed for tags which produce contents processed by other tags later done
        /// in the dynamic report processing. In addition for expression tags in hyperlinks, the hyperlinks are
        /// deleted along with the tag contents.
        /// </remarks>
        /// <seealso cref="setInvisible" />
        /// <returns>Tag visibility</returns>
        public bool setVisibility()
        {
            bool visible = getParameterAsBoolean(VISIBLE_PARAMETER);
            if (!visible)
            {
                setInvisible();
            }
            return visible;
        }

        /// <summary>
        /// The cell style of the current tag.
        /// </summary>
        public void setCellStyle()
        {
            string styleName = getParameterAsString(STYLE_PARAMETER);
            // An explicitly empty style is treated as an error. A null style (the default) means
            // the cell style is left unchanged.
            if (styleName=="")
            {
                throw new Exception("Defined cell style was found to be empty");
            }
            if (!String.IsNullOrEmpty(styleName))
            {
                if (!worksheet.excelWorkbook.cellStyles.ContainsKey(styleName))
                {
                    throw new Exception("Cell style \"" + styleName + "\" was not found in the Excel document.");
                }
                uint styleIndex = worksheet.excelWorkbook.cellStyles[styleName];
                // The cell is created if it does not exist, because setContents may have removed
                // it or never written it.
                this.worksheet.findOrCreateCell(rowNumber, columnNumber).StyleIndex = styleIndex;
            }
        }

        /// <summary>
        /// Set the contents of the tag element.
        /// </summary>
        /// <param name="contents">Element contents.</param>
        /// <param name="removeEmptyCell">If true a cell with empty value is removed.</param>
        public void setContents(object contents, bool removeEmptyCell)
        {
            // Comment tags always go to the comment text, whatever the value type.
            if (this.commentTag)
            {
                setCommentContents(contents, removeEmptyCell);
                return;
            }
            if (contents==null)
            {
                setStringContents("", removeEmptyCell);
                return;
            }
            if (contents is bool)
            {
                setBooleanContents((bool)contents, removeEmptyCell);
                return;
            }
            if (contents is DateTime)
            {
                setDateContents((DateTime)contents, removeEmptyCell);
                return;
            }
            // Only these numeric types become numeric cells. Other numeric types, such as float or
            // uint, fall through and are written as strings.
            if (contents is int || contents is Int16 || contents is int || contents is Int64 || contents is Decimal ||
                contents is Double)
            {
                // The invariant culture guarantees a '.' decimal separator. For example 1234.5 is
                // written as "1234.5" whatever the server's locale.
                setNumericContents(Convert.ToString(contents, CultureInfo.InvariantCulture), removeEmptyCell);
                return;
            }
            setStringContents(Convert.ToString(contents, CultureInfo.InvariantCulture), removeEmptyCell);
        }

        /// <summary>
        /// Sets value of a cell as a string.
        /// </summary>
        /// <param name="contents">New cell contents.</param>
        /// <param name="removeEmptyCell">If true, empty cells are removed.</param>
        private void setStringContents(string contents, bool removeEmptyCell)
        {
           // Only the characters of the tag, from startIndex up to endIndex, are replaced. Text
           // before and after the tag in the cell is kept. For example "Total: [tag] pcs" with
           // contents "5" gives "Total: 5 pcs".
           string newContents = this.fullContents.Substring(0, startIndex)
                + contents + this.fullContents.Substring(endIndex);
            // The non-short-circuit & evaluates both sides. That has no side effects here, so it
            // behaves like &&.
            if (String.IsNullOrEmpty(newContents) & removeEmptyCell)
            {
                this.worksheet.removeCell(rowNumber, columnNumber);
                return;
            }
            this.worksheet.setSharedStringCellValue(newContents, rowNumber, columnNumber);          
        }

        /// <summary>
        /// Sets value of a cell as a boolean.
        /// </summary>
        /// <param name="contents">New cell contents.</param>
        /// <param name="removeEmptyCell">If true, empty cells are removed.</param>
        private void setBooleanContents(bool contents, bool removeEmptyCell)
        {
            // A typed cell value is only possible when the tag is the whole cell text. Otherwise
            // the value is embedded as text.
            if (startIndex == 0 && this.fullContents.Length == endIndex)
            {
                worksheet.setCellBooleanValue(contents, rowNumber, columnNumber);
                return;
            }
            setStringContents(Convert.ToString(contents), removeEmptyCell);
        }

        /// <summary>
        /// Sets value of a cell as a date.
        /// </summary>
        /// <param name="contents">New cell contents.</param>
        /// <param name="removeEmptyCell">If true, empty cells are removed.</param>
        private void setDateContents(DateTime contents, bool removeEmptyCell)
        {
            if (startIndex == 0 && this.fullContents.Length == endIndex)
            {
                worksheet.setCellDateValue(contents, rowNumber, columnNumber);
                return;
            }
            // Embedded dates use the workbook date format rather than the culture default.
            setStringContents(contents.ToString(worksheet.excelWorkbook.dateFormat), removeEmptyCell);
        }

        /// <summary>
        /// Sets value of a cell as a numeric contents.
        /// </summary>
        /// <param name="contents">New cell contents.</param>
        /// <param name="removeEmptyCell">If true, empty cells are removed.</param>
        private void setNumericContents(string contents, bool removeEmptyCell)
        {
            // This tests only the value's own text. Unlike setStringContents, text around the tag
            // in the cell is not considered.
            if (String.IsNullOrEmpty(contents) & removeEmptyCell)
            {
                worksheet.removeCell(rowNumber, columnNumber);
                return;
            }
            if (startIndex == 0 && this.fullContents.Length == endIndex)
            {
               worksheet.setCellNumericalValue(contents, rowNumber, columnNumber);
               return;
            }
            setStringContents(contents, removeEmptyCell);
        }

        /// <summary>
        /// Sets a formula as a cell contents
        /// </summary>
        /// <exception cref="Exception">Thrown in any error</exception>
        /// <param name="contents">Formula contents.</param>
        /// <param name="removeEmptyCell">If true, cell is removed if the formula content is empty.</param>
        public void setFormulaContents(string contents, bool removeEmptyCell)
        {
            if (String.IsNullOrEmpty(contents) & removeEmptyCell)
            {
                worksheet.removeCell(rowNumber, columnNumber);
                return;
            }
            if (startIndex == 0 && this.fullContents.Length == endIndex)
            {
                worksheet.setFormulaValue(contents, rowNumber, columnNumber);
                // The cached value is cleared so that the spreadsheet application computes the
                // formula result itself.
                worksheet.setCellValue(null, rowNumber, columnNumber);
                return;
            }
            throw new Exception("When defining a formula, the expression tag must be the only value of a cell");
        }

        /// <summary>
        /// Sets a comment contents.
        /// </summary>
        /// <param name="contents">Comment contents.</param>
        /// <param name="removeEmptyCell">If true, removes the comment if the comment contents are empty.</param>
        public void setCommentContents(object contents, bool removeEmptyCell)
        {
            // Comment text is spliced in the same way as cell text, using startIndex and endIndex
            // within fullContents.
            string newContents = this.fullContents.Substring(0, startIndex)
                 + (contents!=null ? contents.ToString():"") + this.fullContents.Substring(endIndex);           
            this.relatedElement.Text = newContents;
            // The comment is only queued for removal here. The worksheet removes it later, so
            // other tags in the same comment can still be processed.
            if (String.IsNullOrEmpty(newContents) & removeEmptyCell)
            {
                // if the parent of relatedElement is a comment, the full comment is removed provided that other
                // relatedElements are removed too.
                if (this.relatedElement.Parent is Comment)
                {
                    worksheet.commentsToRemove.Add((Comment)this.relatedElement.Parent);
                }
                else if (this.relatedElement.Parent.Parent.Parent is Comment)
                {
                    worksheet.commentsToRemove.Add((Comment)this.relatedElement.Parent.Parent.Parent);
                }
            }
        }

        /// <summary>
        /// Returns value of the given parameter as an CLI object.
        /// </summary>
        /// <exception cref="Exception">Thrown in any error</exception>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Parameter object.</returns>
        public object getParameterAsObject(string parameterName)
        {
            // Parameter names are looked up in lower case, so the stored keys must be lower case
            // too.
            parameterName = parameterName.ToLower();
            object value;
            if (parameters.TryGetValue(parameterName, out value))
            {
                if (value is IExpression)
                {
                    // Postprocessing parameters still hold an expression at this point and are
                    // evaluated on every call with the current arguments.
                    value = context.getExpressionEngine().evaluateExpression((IExpression)value,
                       this.expressionArguments);
                }
                // The non-empty check is applied to the evaluated value, so an expression that
                // evaluates to "" is rejected as well.
                if (mandatoryNonEmptyParameters.Contains(parameterName))
                {
                    if (value == null || (value is string && Convert.ToString(value) == ""))
                    {
                        string tagName = this.GetType().Name;
                        // The last three characters of the class name ("Tag") are removed, so the
                        // message reads, for example, "Attribute tag must contain...".
                        throw new Exception(tagName.Substring(0, tagName.Length - 3) + " tag must contain a parameter \"" + parameterName +
                            "\" having a non-empty value. Note that parameter's value may be empty because its expression has evaluated as empty.");
                    }
                }
                return value;
            }
            else
            {
                if (mandatoryParameters.Contains(parameterName))
                {
                    string tagName = this.GetType().Name;
                    throw new Exception(tagName.Substring(0, tagName.Length - 3) + " tag must contain a parameter \"" + parameterName
                        + "\"");
                }
                if (optionalParameters.Contains(parameterName))
                {
                    int pIndex = optionalParameters.ToList().IndexOf(parameterName);

                    // Defaults are looked up by position, so optionalParametersDefaultValues must
                    // line up with optionalParameters index by index.
                    return this.optionalParametersDefaultValues[pIndex];
                }
             
                // Asking for a name that is in none of the parameter lists is an error, even if
                // the tag would treat it as optional.
                throw new Exception("Mandatory parameter \"" + parameterName + "\" is not found in the processed tag");
            }
        }

        /// <summary>
        /// Returns value of the given parameter as a string.
        /// </summary>
        /// <exception cref="Exception">Thrown in any error</exception>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Parameter object as a string.</returns>
        public string getParameterAsString(string parameterName)
        {
            try
            {
                object value = getParameterAsObject(parameterName);
                if (value == null)
                {
                    return null;
                }
                if (value is DateTime)
                {
                    return ((DateTime)value).ToString(this.worksheet.excelWorkbook.dateFormat);
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Converting property \"" + parameterName + "\" to string failed", e);
            }
        }

        /// <summary>
        /// Returns value of the given parameter as a data file object.
        /// </summary>
        /// <exception cref="Exception">Thrown in any error</exception>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Parameter object as a data file object.</returns>
        public SELVANO.SELVANOSuite.ExpressionLanguage.DataFile getParameterAsDataFile(string parameterName)
        {
            try
            {
                object value = getParameterAsObject(parameterName);
                if (value == null)
                {
                    return null;
                }
                if (value is SELVANO.SELVANOSuite.ExpressionLanguage.DataFile)
                {
                    return (SELVANO.SELVANOSuite.ExpressionLanguage.DataFile)value;
                }
                throw new Exception("Converting parameter value \"" + parameterName + "\" to data file failed because values type is \"" + value.GetType()
                    + "\"");
            }
            catch (Exception e)
            {
                throw new Exception("Converting parameter value \"" + parameterName + "\" to data file failed", e);
            }
        }

        /// <summary>
        /// Returns value of the given parameter as a Boolean.
        /// </summary>
        /// <exception cref="Exception">Thrown in any error</exception>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Parameter object as Boolean</returns>
        public bool getParameterAsBoolean(string parameterName)
        {
            try
            {
                // Convert.ToBoolean accepts "true" and "false" case-insensitively. A null value (a
                // missing default) converts to false.
                return Convert.ToBoolean(getParameterAsObject(parameterName), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Converting property \"" + parameterName + "\" to boolean failed (boolean means true or false)", e);
            }
        }

        /// <summary>
        /// Returns value of the given parameter as a double.
        /// </summary>
        /// <exception cref="Exception">Thrown in any error</exception>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Parameter as a double.</returns>
        public double getParameterAsDouble(string parameterName)
        {
            object value = getParameterAsObject(parameterName);
            if (value == null)
            {
                return double.NaN;
            }
            // Only double, decimal and int are accepted directly. Other numeric types end in the
            // exception in the final else.
            if (value is Double || value is Decimal || value is int)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else if (value is string)
            {
                string stringValue = (string)value;
                // An empty string gives NaN rather than an error, the same as a null value.
                if (stringValue == "") return double.NaN;
                try
                {
                    return double.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                }
                catch (FormatException e)
                {
                    throw new Exception("Converting property \"" + parameterName + "\" to numeric failed", e);
                }
                catch (OverflowException e)
                {
                    throw new Exception("Converting property \"" + parameterName + "\" to numeric failed", e);
                }
            }
            else throw new Exception("Value \"" + Convert.ToString(value, CultureInfo.InvariantCulture) + "\" is not valid for converting to numeric (type:" + value.GetType() +
                ")");
        }

    }
}
