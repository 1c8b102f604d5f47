using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	/// <summary>
	/// Full outer join of two datasets, where the third argument is a boolean expression tested
	/// against every pair of rows.
	/// </summary>
	public class fullouterjoin : ExpressionFunctionBase
	{
		public fullouterjoin(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 3, 3)
		{

		}

		public override object evaluate()
		{
			DataSet d1 = getMandatoryParameter<DataSet>(0, true, true);
			DataSet d2 = getMandatoryParameter<DataSet>(1, true, true);

			// A null dataset yields the other one unchanged, and the join expression is then never
			// read; both null gives null.
			if (d1 == null)
				return d2;
			else if (d2 == null)
				return d1;

			// Expression to filter result
			string expr = getMandatoryParameter<string>(2, false, false); 

			// Result columns are the left columns followed by the right ones. The duplicate check
			// also guards the name-keyed dictionary built per pair, where Add would throw.
			List<string> coln = new List<string>(d1.getColumns());
			coln.AddRange(d2.getColumns());

			// Result contains same column name twice, error
			if (coln.Distinct().Count() < coln.Count())
				throw new Exception("Datasets contains same columns in LeftJoin/RightJoin. Columns: " + string.Join(", ", coln.ToArray()));

			DataSet res = new DataSet(coln.ToArray());

			bool[] matchedRowsL = new bool[d1.rowsCount()]; // Array that indicates if row in LEFT dataset has been used in any match
			bool[] matchedRowsR = new bool[d2.rowsCount()]; // Array that indicates if row in RIGHT dataset has been used in any match

			// Every left row is tested against every right row, so a row matching several partners
			// appears once per match.
			for (int i = 0; i < d1.rowsCount(); i++)
			{
				for (int j = 0; j < d2.rowsCount(); j++)
				{
					Dictionary<string, object> val = new Dictionary<string, object>();
					for (int k = 0; k < d1.columnsCount(); k++)
					{
						val.Add(d1.getColumnName(k), d1.getCell(k, i));
					}
					for (int k = 0; k < d2.columnsCount(); k++)
					{
						val.Add(d2.getColumnName(k), d2.getCell(k, j));
					}

					if (context.getExpressionEngine().evaluateExpression<bool>(expr, val))
					{
						// Load all values to the array and add row to the result
						object[] o = new object[d1.columnsCount() + d2.columnsCount()];
						for (int k = 0; k < d1.columnsCount(); k++)
						{
							o[k] = d1.getCell(k, i);
						}
						for (int k = 0; k < d2.columnsCount(); k++)
						{
							o[k + d1.columnsCount()] = d2.getCell(k, j);
						}
						res.addRow(o);
						matchedRowsL[i] = true;
						matchedRowsR[j] = true;
					}
				}
			}
			// Add non-matched rows in LEFT where RIGHT columns are NULL
			for (int i = 0; i < d1.rowsCount(); i++)
			{
				// Rows that never matched are appended after all matches, padded with nulls on the
				// other side.
				if (!matchedRowsL[i])
				{
					object[] o = new object[d1.columnsCount() + d2.columnsCount()];
					for (int k = 0; k < d1.columnsCount(); k++)
					{
						o[k] = d1.getCell(k, i);
					}
					for (int k = 0; k < d2.columnsCount(); k++)
					{
						o[k + d1.columnsCount()] = null;
					}
					res.addRow(o);
				}
			}
			// Add non-matched rows in RIGHT where LEFT columns are NULL
			for (int i = 0; i < d2.rowsCount(); i++)
			{
				if (!matchedRowsR[i])
				{
					object[] o = new object[d1.columnsCount() + d2.columnsCount()];
					for (int k = 0; k < d1.columnsCount(); k++)
					{
						o[k] = null;
					}
					for (int k = 0; k < d2.columnsCount(); k++)
					{
						o[k + d1.columnsCount()] = d2.getCell(k, i);
					}
					res.addRow(o);
				}
			}

			return res;
		}
    }
}
