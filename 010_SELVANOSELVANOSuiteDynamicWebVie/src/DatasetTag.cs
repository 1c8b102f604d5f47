/*
 * Renders a DataSet supplied in the data parameter as an optional header, one child template per
 * row and an optional footer, concatenated in that order. All three share one variable dictionary.
 * The header step adds column names, and the footer is rendered right after the header but
 * appended last. Each row overwrites the per-row keys before its TemplateFile is built. The row
 * template comes from rowtemplate, or from rowtemplateexpression when rowtemplate is empty, with
 * rowtemplatedata as the inline alternative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{

    public class DatasetTag : TagBase
    {

        /// <summary>
        /// data must be present and non-empty. The header and footer paths default to "", so
        /// without inline data those parts are skipped.
        /// </summary>
        public DatasetTag(TemplateFile template) : base(template)
        {

            mandatoryParameters = new string[] { };
            mandatoryNonEmptyParameters = new string[] { "data" };
            optionalParameters = new string[] { "headertemplate", "rowtemplate", "rowtemplateexpression", "headertemplatedata", "footertemplate", "footertemplatedata", "rowtemplatedata", VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { "", null, null, null, "", null, null, "true" };
        }


        public override void processTag()
        {
            try
            {
                object data = getParameterAsObject("data");
                string headerTemplate = getParameterAsString("headertemplate");
                // Template paths are trimmed so that whitespace around them in the tag does not
                // end up in the path.
                if (headerTemplate != null)
                {
                    headerTemplate = headerTemplate.Trim();
                }
                string headerTemplateData = getParameterAsString("headertemplatedata");
                string footerTemplate = getParameterAsString("footertemplate");
                if (footerTemplate != null)
                {
                    footerTemplate = footerTemplate.Trim();
                }
                string footerTemplateData = getParameterAsString("footertemplatedata");
                string rowTemplate = getParameterAsString("rowtemplate");
                if (rowTemplate != null)
                {
                    rowTemplate = rowTemplate.Trim();
                }
                string rowTemplateData = getParameterAsString("rowtemplatedata");
                string rowTemplateExpression = getParameterAsString("rowtemplateexpression");

                if (!(data is DataSet))
                {
                    throw new Exception("Provided data is not dataset in dataset tag");
                }

                DataSet dataSet = (DataSet)data;

                // At least one row source is required, and this is checked before any output is
                // produced.
                if (string.IsNullOrEmpty(rowTemplate) && string.IsNullOrEmpty(rowTemplateExpression) && string.IsNullOrEmpty(rowTemplateData))
                {
                    throw new Exception("Either rowtemplate, rowtemplatedata or rowtemplateexpression must be provided in dataset tag");
                }

                List<string> output = new List<string>();

                // One dictionary is reused for the header, the footer and every row. Header keys
                // stay visible to the rows, and each row replaces the previous row's values.
                Dictionary<string, object> dataToPassToRows = new Dictionary<string, object>();


                if (!string.IsNullOrEmpty(headerTemplate) || (headerTemplateData != null && headerTemplateData.Length > 0))
                {
                    // Adding columns array for header
                    dataToPassToRows["headerarray"] = dataSet.getColumns();

                    // Adding individual column headers
                    for (int i = 0; i < dataSet.columnsCount(); i++)
                    {
                        // Column names are exposed 1-based: columns "Name" and "Age" give
                        // columnheader_1 = "Name" and columnheader_2 = "Age".
                        dataToPassToRows["columnheader_" + (i + 1)] = dataSet.getColumnName(i);
                    }

                    TemplateFile headerFile = new TemplateFile(getTemplateAbsolutePath(headerTemplate), headerTemplateData, dataToPassToRows, template.context);
                    output.Add(headerFile.getContents());
                }

                string renderedFooterFile = null;

                if (!string.IsNullOrEmpty(footerTemplate) || (footerTemplateData != null && footerTemplateData.Length > 0))
                {
                    // The footer is built before the row loop, so it sees the header keys but none
                    // of the row values.
                    TemplateFile footerFile = new TemplateFile(getTemplateAbsolutePath(footerTemplate), footerTemplateData, dataToPassToRows, template.context);
                    renderedFooterFile = footerFile.getContents();
                }

                int rowIndex = 0;
                for (int i = 0; i < dataSet.rowsCount(); i++)
                {

                    // Prepare each loop for separate evaluation
                    expressionArguments["loopindex"] = rowIndex;

                    dataToPassToRows["loopindex"] = rowIndex;

                    // Adding row as array
                    dataToPassToRows["dataarray"] = dataSet.getRow(i).getData();

                    // Expanding columns as variables
                    for (int j = 0; j < dataSet.columnsCount(); j++)
                    {
                        // Cells are read as getCell(column, row). A column named after a fixed
                        // key, such as loopindex or dataarray, replaces that key for the row.
                        dataToPassToRows[dataSet.getColumnName(j)] = dataSet.getCell(j, i);
                    }
                    for (int j = 0; j < dataSet.columnsCount(); j++)
                    {
                        // The same cell can also be reached by position; for example, the second
                        // column of each row is column_2.
                        dataToPassToRows["column_" + (j + 1)] = dataSet.getCell(j, i);
                    }

                    string renderedRow = rowTemplate;
                    // The expression is evaluated with the row's variables, so the template path
                    // can differ from row to row.
                    if (string.IsNullOrEmpty(rowTemplate) && !string.IsNullOrEmpty(rowTemplateExpression))
                    {
                        renderedRow = template.context.getExpressionEngine().evaluateExpression<string>(rowTemplateExpression, dataToPassToRows);
                    }

                    // When only rowtemplatedata is given, the path is null or empty, and
                    // getTemplateAbsolutePath returns it unchanged.
                    TemplateFile templateFileForRow = new TemplateFile(getTemplateAbsolutePath(renderedRow), rowTemplateData, dataToPassToRows, template.context);

                    output.Add(templateFileForRow.getContents());
                    rowIndex++;
                }

                // Adding footer at the end
                if (renderedFooterFile != null)
                {
                    output.Add(renderedFooterFile);
                }

                // This will be contents for dataset tag tooole
                setContents(string.Join("", output));
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }

        }
    }
}
