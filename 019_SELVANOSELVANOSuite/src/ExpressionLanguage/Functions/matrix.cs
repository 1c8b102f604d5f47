/*
 * Turns a data set into a cross table using four expressions. For each source row, expressions
 * over that row's cells give a row label, a column label and a value, and values are grouped by
 * label pair in the data and rows fields. Afterwards the row and column labels are sorted. Each
 * result cell is the aggregate expression evaluated over its grouped values, and a first column
 * under the given title holds the row labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    /// <summary>
    /// The data and rows fields are filled by addValue during evaluate. Nothing in evaluate clears
    /// them, so a second evaluate on the same instance would add to the groups from the first.
    /// </summary>
    public class matrix : ExpressionFunctionBase {

        // This dictionary is used to save the values that will be added across the rows.
        // The first key is the column and the second key is the row. The value is a list of objects. These
        // values are saved in the order they appear.
        private Dictionary<string, Dictionary<string, List<object>>> data = new Dictionary<string, Dictionary<string,List<object>>>();
        // This list is used to contain the row values. The order is important.
        private List<string> rows = new List<string>();

        public matrix(IFunctionArguments args,
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context,
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 6, 6) { }

        public override object evaluate() {
            DataSet dataSet = getMandatoryParameter<DataSet>(0, true, true);
            if (dataSet == null) {
                return null;
            }
            string expression = getMandatoryParameter<string>(1, false, false);
            string columnExpression = getMandatoryParameter<string>(2, false, false);
            string valueExpression = getMandatoryParameter<string>(3, false, false);
            string aggregateExpression = getMandatoryParameter<string>(4, false, false);
            string rowTitle = getMandatoryParameter<string>(5, false, false);

            for (int rowIndex = 0; rowIndex < dataSet.rowsCount(); rowIndex++) {
                object[] rowData = dataSet.getRow(rowIndex).getData();
                Dictionary<string, object> args = new Dictionary<string, object>();
                for (int column = 0; column < rowData.Length; column++) {
                    args.Add(dataSet.getColumnName(column), rowData[column]);
                }

                // 1. get row name
                // 2. parse column name
                // 3. parse value expression

                object rowExp = context.getExpressionEngine().evaluateExpression<object>(expression, args);
                // A null label becomes the empty string, so rows with no label are grouped under
                // "".
                if (rowExp == null) {
                    rowExp = "";
                }
                if (!(rowExp is string)) {
                    throw new Exception("Row expression \"" + expression + "\" was not evaluated to string");
                }

                object columnExp = context.getExpressionEngine().evaluateExpression<object>(columnExpression, args);
                if (columnExp == null) {
                    columnExp = "";
                }
                if (!(columnExp is string)) {
                    throw new Exception("Column expression \"" + columnExpression + "\" was not evaluated to string");
                }

                object valueExp = context.getExpressionEngine().evaluateExpression<object>(valueExpression, args);
                // The value is stored as evaluated, null included, so the aggregate sees it.
                addValue((string)rowExp, (string)columnExp, valueExp);
            }

            
            // 4. Aggregate all the cell datas with the given aggregate expression

            // 5. Final function should create a dataset of these values by doing the matrix
            if (data.ContainsKey(rowTitle)) {
                // The title becomes the first result column, so it must differ from every column
                // label. Otherwise the result would have two columns with the same name.
                throw new Exception("Matrics already contains a column with name \"" + rowTitle + "\". Use different row column name.");
            }
            List<string> columnNames = new List<string>();
            foreach (string column in data.Keys) {
                columnNames.Add(column);
            }
            columnNames.Sort();
            columnNames.Insert(0, rowTitle);

            // Sorting uses the default string comparer, so output rows appear in sorted label
            // order, not in the order their labels first appeared.
            rows.Sort();
            DataSet result = new DataSet(columnNames.ToArray());
            for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++) {
                // Add to each cell the value
                object[] dataRow = new object[columnNames.Count];
                dataRow[0] = rows[rowIndex];
                for (int columnCounter = 1; columnCounter < columnNames.Count; columnCounter++) {
                    Dictionary<string, object> args = new Dictionary<string, object>();
                    List<object> dataList = null;
                    if (data.ContainsKey(columnNames[columnCounter]) &&
                        data[columnNames[columnCounter]].ContainsKey(rows[rowIndex])) {
                        dataList = data[columnNames[columnCounter]][rows[rowIndex]];
                    }
                    // A label pair that never occurred gets a DataArray built from a null list,
                    // and the aggregate receives only "value", not the context arguments. Example:
                    // source rows (A, X, 1), (A, X, 2), (B, Y, 5) give columns title, X, Y and
                    // rows A, B. Cell A/X aggregates 1 and 2, and cell A/Y aggregates the null
                    // list.
                    args.Add("value", new DataArray(dataList));
                    dataRow[columnCounter] = context.getExpressionEngine().evaluateExpression<object>(aggregateExpression, args);
                }

                result.addRow(dataRow);
            }

            return result;
        }

        /// <summary>
        /// Creates the nested groups on first use. rows.Contains is a linear scan, so each call
        /// takes time proportional to the number of distinct row labels.
        /// </summary>
        private void addValue(string row, string column, object value) {
            if (!data.ContainsKey(column)) {
                data.Add(column, new Dictionary<string, List<object>>());
            }
            if (!data[column].ContainsKey(row)) {
                data[column].Add(row, new List<object>());
            }
            data[column][row].Add(value);

            if (!rows.Contains(row)) {
                rows.Add(row);
            }
        }
    }
}
