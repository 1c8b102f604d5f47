/*
 * Computes the rows of the first dataset that do not appear in the second, keeping the first
 * dataset's columns and row order; a null dataset counts as empty.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class except : ExpressionFunctionBase
    {

        public except(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 2, 2)
        {

        }

        public override Object evaluate()
        {

            DataSet dataset1 = getMandatoryParameter<DataSet>(0, true, true);
            DataSet dataset2 = getMandatoryParameter<DataSet>(1, true, true);

            // Null is treated as an empty dataset in expression functions
            if (dataset2 == null)
                return dataset1;

            // If dataset1 is null, then it is empty -> the result will be empty ->
            // therefore return it
            if (dataset1 == null)
                return null;

            // The two datasets must have the same columns. dataset2 is then passed through
            // reorderColumns against dataset1 before any row is looked up in it.
            if (!dataset1.containsSameColumns(dataset2))
                throw new Exception("Datasets don't contain same columns in Except function");

            dataset2 = dataset2.reorderColumns(dataset1);

            DataSet dataset3 = new DataSet(dataset1.getColumns());


            // Each row of dataset1 is tested on its own and dataset3 is never checked, so
            // duplicates survive: rows A, B, A minus a dataset holding B give A, A.
            for (int i = 0; i < dataset1.rowsCount(); i++)
            {
                DataSetRow row = dataset1.getRow(i);
                if (!dataset2.contains(row))
                    row.copyRow(dataset3);
            }

            return dataset3;
        }

    }
}
