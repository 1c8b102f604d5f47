using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// Result of ExpressionEngineService.Run: the last expression's value, its type name and JavaScript form,
	/// or the error; a DataArray or DataFile comes as arrayValue, a DataSet as datasetValue.
	/// </summary>
	[DataContract]
	[KnownType(typeof(object[]))]
	[KnownType(typeof(object[][]))]
	public class ExpressionCalculationResult
	{
		[DataMember]
		public bool errorOccurred;
		[DataMember]
		public string errorMessage;
		[DataMember]
		public object value;
		[DataMember]
		public string type;
		[DataMember]
		public object javascriptValue;
		[DataMember]
		public object[] arrayValue;
		[DataMember]
		public object[][] datasetValue;

		/// <summary>
		/// The column names, then one array per row, with the same simple cell types as DataArray.convertArrayToResultTable.
		/// </summary>
		public static object[][] convertDataSetToResultTable(DataSet dataSet)
		{
			List<object[]> table = new List<object[]>();
			table.Add(Array.ConvertAll<string, object>(dataSet.getColumns(), column => column));
			for (int i = 0; i < dataSet.rowsCount(); i++)
			{
				table.Add(new DataArray(dataSet.getRow(i).getData()).convertArrayToResultTable());
			}
			return table.ToArray();
		}
	}
}
