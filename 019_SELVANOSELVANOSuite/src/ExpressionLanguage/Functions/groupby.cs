/*
 * Groups the rows of a DataSet by dimension columns and computes one value per group for each
 * aggregate expression. A copy of the input is sorted on the dimensions so equal keys sit
 * together, then a single pass closes a group whenever a row differs from the next. Inside a group
 * every column becomes a DataArray under its column name, and each expression is evaluated against
 * those arrays. The result holds the dimension columns followed by the aggregate columns, with no
 * rows for an empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class groupby : ExpressionFunctionBase
	{
		public groupby(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 4, 4)
		{
		}

		public override object evaluate()
		{
			DataSet ds = this.getMandatoryParameter<DataSet>(0, false, true);
			string[] dimensionColums = this.getMandatoryArrayParameter<string>(1, false, false);
			foreach (string dimension in dimensionColums)
				if (!ds.getColumns().Contains(dimension))
					throw new Exception("Dataset doesn't contain column \"" + dimension + "\"");

			string[] aggregateColumns = this.getMandatoryArrayParameter<string>(2, false, false);
			string[] expressions = this.getMandatoryArrayParameter<string>(3, false, false);

			// Each aggregate column takes its value from the expression at the same position, so
			// the two lists must line up.
			if (aggregateColumns.Length != expressions.Length)
				throw new Exception("Number of aggregate columns don't match number of provided formulas in GroupBy");

			DataSet ret = ds.copy();
			if (dimensionColums.Length > 0)
				ret.sort(new DatasetComparer(string.Join(",", dimensionColums)));

			GroupByRowEqualityComparer gbre = new GroupByRowEqualityComparer(string.Join(",", dimensionColums));
			DataSet returnSet = new DataSet(dimensionColums.Concat(aggregateColumns).ToArray());
			int lastIndex = 0;

			for (int i = 0; i < ret.rowsCount(); i++)
			{
				// A group ends at row i when the next row has different dimension values or i is
				// the last row. For keys A, A, B, the first group closes at i = 1 covering rows 0
				// and 1, lastIndex moves to 2, and the second group closes at i = 2.
				if ((i < ret.rowsCount() - 1 && !gbre.Equals(ret.getRow(i), ret.getRow(i + 1))) || i == ret.rowsCount() - 1)
				{
					List<object>[] monad = new List<object>[ret.columnsCount()];
					for (int j = 0; j < ret.columnsCount(); j++)
					{
						monad[j] = new List<object>();
					}
					for (int j = lastIndex; j <= i; j++)
					{
						for (int k = 0; k < ret.columnsCount(); k++)
						{
							monad[k].Add(ret.getCell(k, j));
						}
					}
					Dictionary<string, object> values = new Dictionary<string, object>();
					for (int j = 0; j < ret.columnsCount(); j++)
					{
						// An expression naming column x therefore sees all of x's values in the
						// group rather than a single cell.
						values.Add(ret.getColumnName(j), new DataArray(monad[j]));
					}

					object[] o = new object[dimensionColums.Length + expressions.Length];
					for (int j = 0; j < dimensionColums.Length; j++)
					{
						// Dimension values are read from row i, the group's last row, which shares
						// them with every other row of the group.
						o[j] = ret.getCell(dimensionColums[j], i);
					}
					for (int j = dimensionColums.Length; j < expressions.Length + dimensionColums.Length; j++)
					{
						o[j] = context.getExpressionEngine().evaluateExpression<object>(expressions[j - dimensionColums.Length], values);
					}

					returnSet.addRow(o);
					lastIndex = i + 1;
				}
			}

			return returnSet;
		}
	}

	/// <summary>
	/// Treats two rows as equal when compareObjects returns 0 for every listed column. groupby
	/// calls only Equals, while GetHashCode returns the row's own hash code.
	/// </summary>
	public class GroupByRowEqualityComparer : IEqualityComparer<DataSetRow>
	{
		private string[] comparisonAttributesArray;

		public GroupByRowEqualityComparer(string comparisonAttributes)
		{
			this.comparisonAttributesArray = comparisonAttributes.Split(',');
		}

		/// <summary>
		/// Custom comparer to compare two rows by the comparison attributes
		/// </summary>
		/// <param name="x">First DataSetRow to be compared</param>
		/// <param name="y">Second DataSetRow to be compared</param>
		public bool Equals(DataSetRow x, DataSetRow y)
		{
			for (int i = 0; i < comparisonAttributesArray.Length; i++)
			{
				if (WebServicesExtensions.QPRWSECommonFunctions.compareObjects(x.getCell(comparisonAttributesArray[i]), y.getCell(comparisonAttributesArray[i])) != 0) return false;
			}
			return true;
		}

		public int GetHashCode(DataSetRow datasetRow)
		{
			return datasetRow.GetHashCode();
		}
	}
}
