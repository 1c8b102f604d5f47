namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    using DocumentFormat.OpenXml.Spreadsheet;
    using ExpressionLanguage;
    using OpenXmlPowerTools;
    using SELVANO.SELVANOSuite.WebServicesExtensions;
    using Services = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Repeats a template sheet below the tag for each object from a web service query or each item
    /// of a list.
    /// </summary>
    public class LoopTag : TagBase
    {
        public LoopTag(WorkSheet worksheet, DynamicExcelReportsContext context) : base(worksheet, context)
        {
            mandatoryParameters = new string[0];
            mandatoryNonEmptyParameters = new string[] { "loopparameter", "sheet" };
            optionalParameters = new string[] { "query", "criteria", "sortby", "attributes", "options", "filter", "list", VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { null, "", "", "id", "", null, null, "true" };
        }
        public override void processTag()
        {
            try
            {
                string loopedWorksheetName = getParameterAsString("sheet");
                string loopparameter = getParameterAsString("loopparameter");
                string query = getParameterAsString("query");
                string criteria = getParameterAsString("criteria");
                string sortby = getParameterAsString("sortby");
                string attributes = getParameterAsString("attributes");
                string options = getParameterAsString("options");
                string filter = getParameterAsString("filter");
                object list = getParameterAsObject("list");

                if (loopedWorksheetName == null || worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == loopedWorksheetName).Count() == 0)
                {
                    throw new System.Exception("Looped worksheet \"" + loopedWorksheetName + "\" was not found.");
                }
                worksheet.excelWorkbook.subWorksheets.Add(loopedWorksheetName);


                uint copyRowNumber = rowNumber;
                uint copyColumnNumber = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference);

                // The query result
                Services.ResultSet result = null;

                if (query == null)
                {
                    if (list == null)
                    {
                        throw new Exception("Either parameters \"query\" or \"list\" need to be defined");
                    }

                    string[] args = null;

                    if (!(list is DataArray))
                    {
                        throw new Exception("\"list\" parameter must contain array type of data");
                    }
                    // Each list item becomes a string id, using the invariant culture so numbers
                    // are formatted the same way everywhere.
                    args = new string[((DataArray)list).count()];
                    for (int i = 0; i < args.Length; i++)
                    {
                        args[i] = Convert.ToString(((DataArray)list).getItem(i), CultureInfo.InvariantCulture);
                    }

                    // A list holding only one empty string is treated as empty, so no blocks are
                    // emitted.
                    if (args.Length == 1 && args[0] == "")
                    {
                        args = new string[] { };
                    }

                    result = new Services.ResultSet();
                    result.ChildElements = new Services.GenericElement[args.Length];
                    for (int i = 0; i < args.Length; i++)
                    {
                        Services.ResultObject r = new Services.ResultObject();
                        r.Id = args[i];
                        result.ChildElements[i] = r;
                    }
                }
                else
                {
                    result = context.getWebServicesClient().queryObjects(query, criteria, sortby, attributes, options);
                    if (result == null || result.TotalResultsReturned == 0 || result.ChildElements == null || result.ChildElements.Length == 0)
                    {
                        // An empty query result removes the tag row by shifting the rows below it
                        // up by one and emits nothing. An empty list instead falls through, and
                        // its row is left untouched.
                        worksheet.moveRangeInWorksheet(copyRowNumber + 1, copyColumnNumber, copyRowNumber + worksheet.getLastRowNumber(), copyColumnNumber + worksheet.getLastColumnNumber(), -1, 0);
                        return;
                    }
                }

                string[] attributesArray = context.getWebServicesClient().parseQueriedAttributes(attributes);

                uint rowOffset = 1;
                int loopIndex = 0;
                Dictionary<String, object> arguments = new Dictionary<string, object>();
                foreach (Services.ResultObject queryObject in result.ChildElements)
                {
                    // Every requested attribute is reset to "" first, so an attribute missing from
                    // this object does not carry over a value from the previous one.
                    foreach (string attributeId in attributesArray)
                    {
                        expressionArguments[attributeId] = "";
                        arguments[attributeId] = "";
                    }

                    expressionArguments["loopindex"] = loopIndex;
                    arguments["loopindex"] = loopIndex;

                    // Tag parameters are visible inside the template, and loopparameter (the
                    // object id) and the object's own attributes override any of them that share a
                    // name.
                    foreach (string param in this.parameters.Keys)
                    {
                        expressionArguments[param] = this.parameters[param];
                        arguments[param] = this.parameters[param];
                    }
                    if (!String.IsNullOrEmpty(loopparameter))
                    {
                        expressionArguments[loopparameter] = queryObject.Id;
                        arguments[loopparameter] = queryObject.Id;
                    }

                    if (queryObject.ChildElements != null)
                    {
                        foreach (Services.GenericElement attribute in queryObject.ChildElements)
                        {
                            Services.ValueElement attributeObject = (Services.ValueElement)attribute;
                            expressionArguments[attributeObject.Name] = attributeObject.Value;
                            arguments[attributeObject.Name] = attributeObject.Value;
                        }
                    }

                    // The filter must evaluate to a bool; rows it rejects emit nothing and do not
                    // advance loopindex.
                    if (filter != null)
                    {
                        object filterResult = context.getExpressionEngine().evaluateExpression<object>(filter, expressionArguments);
                        if (!(filterResult is bool))
                        {
                            throw new Exception("Filtering expression \"" + filter + "\" was not evaluated to boolean (either true or false)");
                        }
                        if (!((bool)filterResult))
                            continue;
                    }

                    ExcelWorkbook reportInstance = new ExcelWorkbook(worksheet.excelWorkbook.reportPath, null, arguments, context, loopedWorksheetName);

                    WorkSheet insertedWorksheet = reportInstance.getWorksheet(loopedWorksheetName);

                    // Same order as in the dataset tag: make room, clear the target row, copy in,
                    // with the first block reusing the tag row.
                    worksheet.moveRangeInWorksheet(copyRowNumber + rowOffset, copyColumnNumber, worksheet.getLastRowNumber(), copyColumnNumber + worksheet.getLastColumnNumber(), (int)(insertedWorksheet.getLastRowNumber() - rowOffset), 0);
                    worksheet.clearRange(copyRowNumber, copyColumnNumber, copyRowNumber, copyColumnNumber + worksheet.getLastColumnNumber());
                    uint insertedSheetRows = worksheet.copyWorksheetContentsBetweenWorkbooks(copyRowNumber, copyColumnNumber, insertedWorksheet);

                    reportInstance.Dispose();

                    rowOffset = 0;
                    copyRowNumber = copyRowNumber + insertedSheetRows;

                    loopIndex++;
                }
            }
            catch (Exception exc)
            {
                throw new ContextException(null, "Tag", tagContents, exc);
            }
        }

        /// <summary>
        /// Hiding registers the looped sheet as a sub-worksheet and removes the tag row by moving
        /// everything below it up one row.
        /// </summary>
        public override void setInvisible()
        {
            string loopedWorksheetname = getParameterAsString("sheet");
            if (loopedWorksheetname != null)
                loopedWorksheetname = loopedWorksheetname.Trim();
            worksheet.excelWorkbook.subWorksheets.Add(loopedWorksheetname);

            uint copyRowNumber = rowNumber;
            uint copyColumnNumber = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference);
            worksheet.moveRangeInWorksheet(copyRowNumber + 1, copyColumnNumber, worksheet.getLastRowNumber() + 1, copyColumnNumber + worksheet.getLastColumnNumber(), -1, 0);
        }
    }
}
