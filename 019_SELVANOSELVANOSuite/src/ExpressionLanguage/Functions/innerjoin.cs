/*
 * Joins two data sets with a condition written in the expression language. Every left row is
 * paired with every right row, and the cells of each pair are given to the expression engine by
 * column name. Pairs that evaluate to true are appended to a new data set whose columns are the
 * left columns followed by the right ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // InnerJoin
    public class innerjoin : ExpressionFunctionBase {

        public innerjoin(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3){}

        public override object evaluate() {
            DataSet dataSetLeft = getMandatoryParameter<DataSet>(0, true, true);
            DataSet dataSetRight = getMandatoryParameter<DataSet>(1, true, true);
            // If either input is missing, the result is null instead of an error.
            if (dataSetLeft == null || dataSetRight == null) {
                return null;
            }

            string expression = getMandatoryParameter<string>(2, false, false);

            // Check that columns are not the same in both datasets
            List<string> joinedColumns = new List<string>(dataSetLeft.getColumns());
            joinedColumns.AddRange(dataSetRight.getColumns());
            // Any repeated name fails here, whether the two sets share it or one set repeats it.
            // This check also keeps the later joinArgs.Add calls from hitting a duplicate
            // dictionary key.
            if (joinedColumns.Distinct().Count() < joinedColumns.Count()) {
                throw new Exception("Datasets contains same columns in InnerJoin. Columns: " + String.Join(", ", joinedColumns.ToArray()));
            }

            DataSet joinedDataSet = new DataSet(joinedColumns.ToArray());

            // The cost is one expression evaluation per pair, so 100 left rows by 1,000 right rows
            // means 100,000 evaluations. Output keeps left-row order, then right-row order within
            // each left row.
            for (int rowLeft = 0; rowLeft < dataSetLeft.rowsCount(); rowLeft++) {
                for (int rowRight = 0; rowRight < dataSetRight.rowsCount(); rowRight++) {
                    // Check join expression
                    Dictionary<string, object> joinArgs = new Dictionary<string,object>();
                    for (int column = 0; column < dataSetLeft.columnsCount(); column++) {
                        joinArgs.Add(dataSetLeft.getColumnName(column), dataSetLeft.getCell(column, rowLeft));
                    }
                    for (int column = 0; column < dataSetRight.columnsCount(); column++) {
                        joinArgs.Add(dataSetRight.getColumnName(column), dataSetRight.getCell(column, rowRight));
                    }

                    bool addColumns = context.getExpressionEngine().evaluateExpression<bool>(expression, joinArgs);
                    if (addColumns) {
                        // Return true, add to joined dataset
                        object[] joinData = new object[dataSetLeft.columnsCount() + dataSetRight.columnsCount()];
                        // Add left columns
                        for (int column = 0; column < dataSetLeft.columnsCount(); column++) {
                            joinData[column] = dataSetLeft.getCell(column, rowLeft);
                        }
                        // Add right columns
                        for (int column = 0; column < dataSetRight.columnsCount(); column++) {
                            // Right cells are offset by the left column count. With left columns
                            // a, b and right column c, the row becomes [a, b, c], which matches
                            // joinedColumns.
                            joinData[column + dataSetLeft.columnsCount()] = dataSetRight.getCell(column, rowRight);
                        }

                        joinedDataSet.addRow(joinData);
                    }
                }
            }

            return joinedDataSet;
        }
    }
}
