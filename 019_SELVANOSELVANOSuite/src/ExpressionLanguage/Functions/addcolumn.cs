/*
 * Builds a new dataset holding every column of the input plus one computed column. Each row's
 * value for that column comes from evaluating an expression string with the context's expression
 * engine. Every row gets its own variable dictionary: the context arguments, the zero-based row
 * number, and either the row's plain column values or, in lag mode, values tagged _previous,
 * _current and _next. The input dataset is only read. Rows are appended to the result in input
 * order, and lag mode depends on this because it reads previous values back from the result.
 */
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class addcolumn : ExpressionFunctionBase
    {
        /// <summary>
        /// Takes three or four parameters: the dataset, the new column name, the expression text,
        /// and an optional lag flag that defaults to true.
        /// </summary>
        public addcolumn(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, minimumNumberOfParameters: 3, maximumNumberOfParameters: 4) { }

        public override object evaluate()
        {
            DataSet oldDataSet = getMandatoryParameter<DataSet>(0, true, true);
            // A null input dataset gives null rather than an error.
            if (oldDataSet == null)
                return null;

            List<string> newColumns = new List<string>(oldDataSet.getColumns());

            string newColName = getMandatoryParameter<string>(1, false, false);
            string expression = getMandatoryParameter<string>(2, false, false);
            bool useLagByDefault = getOptionalParameter<bool>(3, false, false, true);

            // The name is checked before any row is evaluated, so a clash fails at once and
            // nothing is built.
            if (oldDataSet.getColumnNumber(newColName) > -1)
                throw new Exception("Dataset already contains column \"" + newColName + "\"");

            newColumns.Add(newColName);
            DataSet resultDataSet = new DataSet(newColumns.ToArray());

            // Loop through all rows
            for (int rowI = 0; rowI < oldDataSet.rowsCount(); rowI++)
            {
                object[] rowValues = oldDataSet.getRow(rowI).getData();

                // Copy row values to the result dataset
                object[] resultRowValues = new object[newColumns.Count];
                // The old values fill the first slots, and the last slot, at the index equal to
                // the old column count, is left for the computed value: for columns A and B plus
                // new column X, row [1, 2] becomes [1, 2, value].
                rowValues.CopyTo(resultRowValues, 0);

                // Store "rowordernumber" and other variables to dictionary
                var dictionary = new Dictionary<string, object>();
                foreach (string key in contextArguments.Keys)
                {
                    dictionary[key] = contextArguments[key];
                }
                // This is set after the context arguments are copied, so it overrides any context
                // argument with the same name. A fresh dictionary for each row keeps one row's
                // values from leaking into the next.
                dictionary["rowordernumber"] = rowI;

                if (useLagByDefault)
                {
                    // Store previous row values to dictionary
                    if (rowI == 0)
                    {
                        for (int colI = 0; colI < resultDataSet.getColumns().Length; colI++)
                        {
                            dictionary[resultDataSet.getColumnName(colI) + "_previous"] = null;
                        }
                    }
                    else
                    {
                        // Previous values are read from the result dataset, so the _previous set
                        // includes the new column's value computed for the row before, and an
                        // expression can refer to its own earlier output. On row 0 every result
                        // column, the new one included, is null.
                        object[] previousRowValues = resultDataSet.getRow(rowI - 1).getData();
                        for (int colI = 0; colI < previousRowValues.Length; colI++)
                        {
                            dictionary[resultDataSet.getColumnName(colI) + "_previous"] = previousRowValues[colI];
                        }
                    }

                    // Add current row values to the dictionary
                    for (int colI = 0; colI < rowValues.Length; colI++)
                    {
                        dictionary[oldDataSet.getColumnName(colI) + "_current"] = rowValues[colI];
                    }

                    // Store next row values to dictionary
                    if (rowI == oldDataSet.rowsCount() - 1)
                    {
                        for (int colI = 0; colI < oldDataSet.getColumns().Length; colI++)
                        {
                            dictionary[resultDataSet.getColumnName(colI) + "_next"] = null;
                        }
                    }
                    else
                    {
                        // Next values come from the input dataset, so the _next set covers only
                        // the input columns, and on the last row those keys are all null.
                        object[] nextRowValues = oldDataSet.getRow(rowI + 1).getData();
                        for (int colI = 0; colI < nextRowValues.Length; colI++)
                        {
                            dictionary[oldDataSet.getColumnName(colI) + "_next"] = nextRowValues[colI];
                        }
                    } 
                }
                else
                {
                    // Store row values to dictionary
                    for (int colI = 0; colI < rowValues.Length; colI++)
                    {
                        // Without lag, columns are plain variable names, and a column named like a
                        // context argument or rowordernumber replaces that entry.
                        dictionary[oldDataSet.getColumnName(colI)] = rowValues[colI];
                    }
                }

                // Evaluate expression and add new row value to the resultset
                try
                {
                    // Add new value
                    resultRowValues[rowValues.Length] = context.getExpressionEngine().evaluateExpression<object>(expression, dictionary);
                }
                catch (Exception e)
                {
                    // The engine's error is kept as the inner exception, and the message adds the
                    // expression and the zero-based row. One failing row stops the whole function.
                    throw new Exception("Evaluating expression \"" + expression + "\" failed. Row number is " + rowI + ". This error occured in AddColumn function.", e);
                }
                // Add row to the resulting datatable
                resultDataSet.addRow(resultRowValues);
            }
            return resultDataSet;
        }
    }
}
