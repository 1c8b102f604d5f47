/*
 * Imports measure values from a dataset into a model through the web services client. The dataset
 * must have measure, scorecard, series, period and value columns, and every cell is converted to
 * an invariant-culture string. The rows are first sent in one bulk call. If that call fails, the
 * error mode decides what happens: "1" throws, "2" logs and continues, "3" retries row by row and
 * stops at the first failing row, and "4" retries row by row and collects every failing row for
 * the summary log.
 */
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    public class importmeasurevaluestask : TaskEngineTaskBase
    {
        public importmeasurevaluestask(XElement configuration, IContextManager context, Dictionary<string, Object> commonParameters)
            : base(configuration, context, commonParameters)
        {
            // Nothing to do
        }
        /// <summary>
        /// The order fixes each value's position in an import line (0 measure, 1 scorecard, 2
        /// series, 3 period, 4 value), and getImportLineDescription depends on these indexes.
        /// </summary>
        public static string[] DATASET_COLUMNS = { "measure", "scorecard", "series", "period", "value" };

        public override void processTask()
        {
            // A missing sourcedataset yields the null default, which the following check turns
            // into an exception.
            DataSet sourceDataset = getOptionalProperty<DataSet>("sourcedataset", null);
            if (sourceDataset == null)
            {
                throw new Exception("Source dataset was empty ImportMeasureValues task");
            }
            foreach (string column in DATASET_COLUMNS)
            {
                // -1 is how a missing column is signalled.
                if (sourceDataset.getColumnNumber(column) == -1)
                {
                    throw new Exception("Column \"" + column + "\" is not found in the source dataset");
                }
            }
            context.getLogger().writeLog("Found " + sourceDataset.rowsCount() + " rows of source values", LogLevel.Information);

            string modelId = getMandatoryProperty<string>("modelid");
            if (String.IsNullOrEmpty(modelId))
            {
                throw new Exception("Model id must not be empty");
            }
            string options = getOptionalProperty<string>("options", "");
            if (options == null)
            {
                options = "";
            }
            // The empty default fails the check below, so errormode is effectively required.
            string errormode = getOptionalProperty<string>("errormode", "");
            if (errormode != "1" && errormode != "2" && errormode != "3" && errormode != "4")
            {
                throw new Exception("Error mode must be \"1\", \"2\", \"3\" or \"4\"");
            }

            //Convert data into string[][]
            string[][] importLines = new string[sourceDataset.rowsCount()][];
            for (int row = 0; row < sourceDataset.rowsCount(); row++)
            {
                importLines[row] = new string[DATASET_COLUMNS.Length];
                for (int j = 0; j < DATASET_COLUMNS.Length; j++)
                {
                    object value = sourceDataset.getCell(DATASET_COLUMNS[j], row);
                    if (value == null)
                    {
                        throw new Exception("Cell value in source dataset is null which is not allowed, in column \"" +
                            DATASET_COLUMNS[j] + "\" and row " + row + ")");
                    }
                    // IsPrimitive accepts int, double, bool, char and the like; decimal and
                    // DateTime are not primitive and are rejected.
                    if (!(value.GetType().IsPrimitive || value is string))
                    {
                        throw new Exception("Cell value in source dataset is not string, int, double or boolean in column \"" +
                            DATASET_COLUMNS[j] + "\" and row " + row + ")");
                    }
                    // The invariant culture gives 1.5 as "1.5" and true as "True", whatever the
                    // machine's locale.
                    importLines[row][j] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }

            //Store any errors encountered at error mode "4"
            List<string> errors = new List<string>();

            // The first attempt sends every row in a single call.
            try
            {
                //Mass import
                context.getWebServicesClient().setSCMeasureValuesForModel(modelId, importLines, options);
            }
            catch (Exception ex)
            {
                if (errormode == "1")
                {
                    throw new Exception("Mass import failed in ImportMeasureValues task (errormode 1)", ex);
                }
                if (errormode == "2")
                {
                    // In mode 2 the errors list stays empty, so the closing log line reports
                    // "without errors".
                    context.getLogger().writeLog("Mass import failed in ImportMeasureValues task (errormode 2)", LogLevel.Information);
                }
                else
                {
                    //Import measure value-by-value in error mode "3" or "4"
                    for (int i = 0; i < importLines.Length; i++)
                    {
                        // The single row is wrapped in a one-row array so the same bulk call can
                        // be reused.
                        string[][] importLine = { importLines[i] };
                        try
                        {
                            context.getWebServicesClient().setSCMeasureValuesForModel(modelId, importLine, options);
                        }
                        catch (Exception exv)
                        {
                            if (errormode == "3")
                            {
                                // Mode 3 stops at the first failing row; rows sent before it are
                                // not undone here. The row number in the message is 0-based.
                                throw new Exception("Value-by-value import failed in row " + i + " in ImportMeasureValues task (errormode 3) (" +
                                    getImportLineDescription(importLine[0], i) + ")", exv);
                            }
                            // Mode 4 records the failing row and goes on with the next one.
                            errors.Add(getImportLineDescription(importLine[0], i));
                        }
                    }
                }
            }
            context.getLogger().writeLog("Measure values imported (errormode " + errormode + ") " +
               (errors.Count > 0 ? "with following errors: " + string.Join(", ", errors) :
               "without errors"), LogLevel.Information);
        }
        /**
         * Obtain printable import line description
         */
        private static string getImportLineDescription(string[] line, int rowNumber)
        {
            // Scorecard is listed before measure, unlike the column order. For example, row 2 with
            // measure m1, scorecard s1, series a, period p1 and value 5 gives "[row:2,
            // scorecard:s1, measure:m1, series:a, period:p1, value:5]".
            return "[row:" + rowNumber + ", scorecard:" + line[1] + ", measure:" +
                line[0] + ", series:" + line[2] + ", period:" + line[3] + ", value:" + line[4] + "]";
        }
    }
}
