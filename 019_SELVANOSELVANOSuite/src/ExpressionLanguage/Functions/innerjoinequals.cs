/*
 * Joins two data sets on equal values in one named column from each, without evaluating an
 * expression per pair. The right set is indexed once into a dictionary that maps each cell value
 * to its rows. Each left row then looks up its key value and emits one combined row per matching
 * right row, with left cells first and right cells after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // InnerJoinEquals
    public class innerjoinequals : ExpressionFunctionBase {

        public innerjoinequals(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, 4){}

        public override object evaluate() {
            DataSet dataSetLeft = getMandatoryParameter<DataSet>(0, true, true);
            DataSet dataSetRight = getMandatoryParameter<DataSet>(1, true, true);
            // Missing data sets give null, as in the expression-based join.
            if (dataSetLeft == null || dataSetRight == null) {
                return null;
            }

            string columnLeft = getMandatoryParameter<string>(2, false, false);
            string columnRight = getMandatoryParameter<string>(3, false, false);

            // Check that columns are not the same in both datasets
            List<string> joinedColumns = new List<string>(dataSetLeft.getColumns());
            joinedColumns.AddRange(dataSetRight.getColumns());
            // Column names must be unique across both sets because together they become the
            // columns of the result.
            if (joinedColumns.Distinct().Count() < joinedColumns.Count()) {
                throw new Exception("Datasets contains same columns in InnerJoin. Columns: " + String.Join(", ", joinedColumns.ToArray()));
            }

            Dictionary<object, List<DataSetRow>> rightValueLookup = new Dictionary<object, List<DataSetRow>>();
            int rightColumnIndex = dataSetRight.getColumnNumber(columnRight);
            // Both column names are resolved before any row is read. A missing right column is
            // reported before a missing left one.
            if (rightColumnIndex == -1) {
                throw new Exception("Right column \"" + columnRight + "\" is not found");
            }
            int leftColumnIndex = dataSetLeft.getColumnNumber(columnLeft);
            if (leftColumnIndex == -1) {
                throw new Exception("Left column \"" + columnLeft + "\" is not found");
            }

            // Go through right dataset and create lookup for the columns
            for (int rowRight = 0; rowRight < dataSetRight.rowsCount(); rowRight++) {
                object rightValue = dataSetRight.getCell(rightColumnIndex, rowRight);
                // Null cells are skipped because a Dictionary key cannot be null, so rows with a
                // null key never join.
                if (rightValue == null) {
                    continue;
                }
                List<DataSetRow> rightRows;
                // Keys use the default equality of the boxed cell values. Values of different
                // runtime types, such as an int 1 and a long 1, therefore do not match.
                if (!rightValueLookup.TryGetValue(rightValue, out rightRows)) {
                    rightRows = new List<DataSetRow>();
                    rightValueLookup.Add(rightValue, rightRows);
                }
                rightRows.Add(dataSetRight.getRow(rowRight));
            }

            DataSet joinedDataSet = new DataSet(joinedColumns.ToArray());

            // Go through left dataset, check joined row if exists
            for (int rowLeft = 0; rowLeft < dataSetLeft.rowsCount(); rowLeft++) {
                object leftValue = dataSetLeft.getCell(leftColumnIndex, rowLeft);
                // Example: left keys 1, 2, 1 and right keys 1, 1 give two output rows for each
                // left row holding 1 and none for the row holding 2, four rows in all.
                if (leftValue != null && rightValueLookup.ContainsKey(leftValue)) {
                    // Match to left value exists in dataset
                    foreach (DataSetRow joinedRow in rightValueLookup[leftValue]) {
                        object[] joinData = new object[dataSetLeft.columnsCount() + dataSetRight.columnsCount()];
                        // Add left columns
                        for (int column = 0; column < dataSetLeft.columnsCount(); column++) {
                            joinData[column] = dataSetLeft.getCell(column, rowLeft);
                        }
                        // Add right columns
                        for (int column = 0; column < joinedRow.getData().Length; column++) {
                            joinData[column + dataSetLeft.columnsCount()] = joinedRow.getCell(column);
                        }

                        joinedDataSet.addRow(joinData);
                    }
                }
            }
            
            return joinedDataSet;
        }
    }
}
