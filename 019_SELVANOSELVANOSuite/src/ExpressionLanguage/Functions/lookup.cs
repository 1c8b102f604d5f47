/*
 * Searches a data set for the first row whose cell in one column equals a given value and returns
 * that row's cell in another column. The data set and both column names are checked before
 * scanning. When nothing matches, an optional flag chooses between returning null and throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // Lookup
    public class lookup : ExpressionFunctionBase {

        public lookup(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, 5){}

        public override object evaluate() {
            // Get dataset
            DataSet dataSet = getMandatoryParameter<DataSet>(0, true, true);
            if (dataSet == null) {
                throw new Exception("Dataset cannot be empty in Lookup function");
            }
            
            // Get the searched column
            string searchColumn = getMandatoryParameter<string>(1, false, false);
            if (dataSet.getColumnNumber(searchColumn) == -1) {
                throw new Exception("Dataset doesn't contain search column \"" + searchColumn + "\" in Lookup function");
            }

            // The search value may be null. Static Equals treats two nulls as equal, so a null
            // value matches the first null cell.
            object searchValue = getMandatoryParameter(2, true);
            
            string returnColumn = getMandatoryParameter<string>(3, false, false);
            if (dataSet.getColumnNumber(returnColumn) == -1) {
                throw new Exception("Dataset doesn't contain return column \"" + returnColumn + "\" in Lookup function");
            }

            // This flag defaults to false, so a miss returns null unless the fifth argument is
            // true.
            bool errorIfNotFound = getOptionalParameter<bool>(4, false, false, true);

            for (int row = 0; row < dataSet.rowsCount(); row++) {
                object searchwhere = dataSet.getCell(searchColumn, row);
                // Comparison uses boxed value equality, so an int 5 does not match a long 5. The
                // first matching row wins, and each call is a linear scan.
                if (Equals(searchwhere, searchValue)) {
                    return dataSet.getCell(returnColumn, row);
                }
            }
            if (errorIfNotFound) {
                throw new Exception("Value \"" + QPRWSECommonFunctions.presentObjectAsString(searchValue, "yyyy-MM-dd") + "\" was not found in dataset in Lookup function");

            } else {
                return null;
            }
        }
    }
}
