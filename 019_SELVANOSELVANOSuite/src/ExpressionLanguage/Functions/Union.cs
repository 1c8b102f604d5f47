/*
 * Appends the rows of a second dataset after those of a first into a new dataset that takes the
 * first one's columns. If either input is null, the other is returned as is. Rows are copied as
 * they stand, duplicates included.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class union : ExpressionFunctionBase
    {
        public union(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            DataSet dataSet1 = getMandatoryParameter<DataSet>(0, true, true);
            DataSet dataSet2 = getMandatoryParameter<DataSet>(1, true, true);

            if (dataSet1 == null) return dataSet2;
            if (dataSet2 == null) return dataSet1;

            // The two datasets must pass containsSameColumns, or else the error lists both column
            // sets.
            if (!dataSet1.containsSameColumns(dataSet2))
            {
                throw new Exception("Datasets don't contain same columns and thus union is not possible. Left dataset columns: " + QPRWSECommonFunctions.presentObjectAsString(dataSet1.getColumns(), "yyyy-MM-dd") + 
                    ", right dataset columns: " + QPRWSECommonFunctions.presentObjectAsString(dataSet2.getColumns(), "yyyy-MM-dd"));
            }

            // Reordering the second dataset to the first one's column order makes the copied cells
            // line up under the right headers.
            dataSet2 = dataSet2.reorderColumns(dataSet1);
            DataSet newDataSet = new DataSet(dataSet1.getColumns());
            for (int i = 0; i < dataSet1.rowsCount(); i++)
            {
                dataSet1.getRow(i).copyRow(newDataSet);
            }
            for(int i=0; i<dataSet2.rowsCount(); i++)
            {
                dataSet2.getRow(i).copyRow(newDataSet);
            }
            return newDataSet;
        }
    }
}
