/*
 * Reorders the rows of a DataSet into depth-first tree order and appends three columns: a
 * hierarchy id, the hierarchy id of the parent row and the depth level. Rows are linked through
 * object ids: a row's instance goes under every instance whose object id equals its parent object
 * id, and rows whose parent is null or matches no object id start at the top. evaluate checks the
 * arguments, fills the field maps from the input, then calls buildhierarchyNode for each top-level
 * instance, and that call writes its row and recurses into the children of its object. Optional
 * arguments sort siblings through ObjectsComparer and drop rows, along with their subtrees, when a
 * filter formula evaluates to false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class buildhierarchy : ExpressionFunctionBase
	{
		/// <summary>
		/// Key of the list of top-level instances in childObjects.
		/// </summary>
		private static string ROOT_ID = "";
	
		private DataSet inputDataSet;
		private DataSet outputDataSet;
		
		private string sortingColumnName;
		private string filteringFormula;

		/// <summary>
		/// These maps are filled by evaluate and never cleared, so each instance serves one
		/// evaluation; a second call would throw when ROOT_ID is added again.
		/// </summary>
		private Dictionary<string, List<string>> childObjects = new Dictionary<string, List<string>>(); // "" is root
		private Dictionary<string, int> rowNumbers = new Dictionary<string, int>(); // instance id, rownumber
		private Dictionary<string, int> numberOfInstancesAdded = new Dictionary<string, int>(); // instance id
		private Dictionary<string, string> correspondingObjectIds = new Dictionary<string, string>(); // instance id, corresponding object id

		/// <summary>
		/// Sort-column value for each instance id, filled only when a sorting column is given and
		/// read by ObjectsComparer.
		/// </summary>
		private Dictionary<string, object> sortingData = new Dictionary<string, object>();

		public buildhierarchy(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 7, 9)
		{
		}

		public override object evaluate()
		{
			// INPUT PARAMETERS ///////////////////////////////////////////////////////////////

			// Input dataset
			inputDataSet = getMandatoryParameter<DataSet>(0, true, true);
			if (inputDataSet == null)
				return null;

			// InstanceIdColumn
			int instanceIdColumn = inputDataSet.getColumnNumber(getMandatoryParameter<string>(1, false, false));
			if (instanceIdColumn == -1)
				throw new Exception("Instance id column \"" + getMandatoryParameter<string>(1, false, false) + "\" not found in BuildHierarchy function");

			// ObjectIdColumn
			int objectIdColumn = inputDataSet.getColumnNumber(getMandatoryParameter<string>(2, false, false));
			if (objectIdColumn == -1)
				throw new Exception("Object id column \"" + getMandatoryParameter<string>(2, false, false) + "\" not found in BuildHierarchy function");

			// ParentIdColumn
			int parentIdColumn = inputDataSet.getColumnNumber(getMandatoryParameter<string>(3, false, false));
			if (parentIdColumn == -1)
				throw new Exception("Parent object id column \"" + getMandatoryParameter<string>(3, false, false) + "\" not found in BuildHierarchy function");

			// Ouput column names
			string outputColumnHierarchyId = getMandatoryParameter<string>(4, false, false);
			if (inputDataSet.getColumnNumber(outputColumnHierarchyId) > -1)
				throw new Exception("Hierarchy id column name was already in the dataset in BuildHierarchy function");
			string outputColumnHierarchyParentId = getMandatoryParameter<string>(5, false, false);
			if (inputDataSet.getColumnNumber(outputColumnHierarchyParentId) > -1)
				throw new Exception("Hierarchy parent id column name was already in the dataset in BuildHierarchy function");
			string outputColumnLevel = getMandatoryParameter<string>(6, false, false);
			if (inputDataSet.getColumnNumber(outputColumnLevel) > -1)
				throw new Exception("Level column name was already in the dataset in BuildHierarchy function");

			// Sorting name
			sortingColumnName = getOptionalParameter<string>(7, null, true, false);
			// Filtering formula
			filteringFormula = getOptionalParameter<string>(8, null, true, false);

			// CHECK PARAMETERS ///////////////////////////////////////////////////////////////

			// Sorting column
			if (sortingColumnName != null)
			{
				int sortingColumn = inputDataSet.getColumnNumber(sortingColumnName);
				if (sortingColumn == -1)
					throw new Exception("Sorting column \"" + sortingColumnName + "\" not found in BuildHierarchy function");

				for (int i = 0; i < inputDataSet.rowsCount(); i++)
				{
					string instanceId = (string)inputDataSet.getCell(instanceIdColumn, i);
					object data = inputDataSet.getCell(sortingColumn, i);
					// Dictionary.Add throws if two rows share an instance id while a sorting
					// column is set.
					sortingData.Add(instanceId, data);
				}
			}


			// TRAVERSE TREE ///////////////////////////////////////////////////////////////

			// Prepare child objects map
			childObjects.Add(ROOT_ID, new List<string>());
			// Add child instances to objects
			for (int i = 0; i < inputDataSet.rowsCount(); i++)
			{
				string objectId = (string)inputDataSet.getCell(objectIdColumn, i);
				if (!childObjects.ContainsKey(objectId))
					childObjects.Add(objectId, new List<string>()); // Prepare so that all objects have child object list element even if they are not parent
			}
			// Traverse objects
			for (int i = 0; i < inputDataSet.rowsCount(); i++)
			{
				string instanceId = (string)inputDataSet.getCell(instanceIdColumn, i);
				string objectId = (string)inputDataSet.getCell(objectIdColumn, i);
				string parentObjectId = (string)inputDataSet.getCell(parentIdColumn, i);

				// Make sure we traverse whole tree starting from root
				if (parentObjectId == null || !childObjects.ContainsKey(parentObjectId))
					parentObjectId = ROOT_ID;
				
				// Instance ids are listed under their parent's object id, and the other three maps
				// are keyed by instance id, so a repeated instance id keeps the data of its last
				// row.
				childObjects[parentObjectId].Add(instanceId);
				rowNumbers[instanceId] = i;
				numberOfInstancesAdded[instanceId] = 0;
				correspondingObjectIds[instanceId] = objectId;
			}

			// Prepare output dataset
			List<string> newColumns = new List<string>(inputDataSet.getColumns());
			newColumns.Add(outputColumnHierarchyId);
			newColumns.Add(outputColumnHierarchyParentId);
			newColumns.Add(outputColumnLevel);
			outputDataSet = new DataSet(newColumns.ToArray());

			// Traverse children of root with recursion
			List<string> objects = childObjects[ROOT_ID];
			if (sortingColumnName != null)
				objects.Sort(new ObjectsComparer(sortingData));
			// Rows (i1, A, null), (i2, B, A) and (i3, A, null) give top-level [i1, i3] and
			// childObjects[A] = [i2], so i2 is written twice: as "i2" under "i1" at level 1 and as
			// "i2.1" under "i3".
			for (int i = 0; i < objects.Count; i++)
			{
				buildhierarchyNode(objects[i], ROOT_ID, 0);
			}
			
			return outputDataSet;
		}

		/// <summary>
		/// Writes one output row for the instance, a copy of its input row plus hierarchy id,
		/// parent hierarchy id and level, then recurses into the instances listed under its object
		/// id; top-level rows get ROOT_ID as parent id and level 0.
		/// </summary>
		private void buildhierarchyNode(string instanceId, string hierarchyParentId, int level)
		{
			List<object> newCells = new List<object>(inputDataSet.getRow(rowNumbers[instanceId]).getData());

			// Check if this row should be filtered out
			if (!string.IsNullOrEmpty(filteringFormula))
			{
				// The filter sees each cell of the input row as a variable named after its column;
				// false returns before the row is written, so nothing below it is visited through
				// this instance.
				Dictionary<string, object> vars = new Dictionary<string, object>();
				for (int j = 0; j < newCells.Count; j++)
				{
					vars[inputDataSet.getColumnName(j)] = newCells[j];
				}
				if (!context.getExpressionEngine().evaluateExpression<bool>(filteringFormula, vars))
					return; // This row should be filtered out
			}

			string hierarchyId = null;
			// The first copy of an instance uses the instance id and later copies get a counter
			// suffix: "i2", then "i2.1", "i2.2".
			if (numberOfInstancesAdded[instanceId] == 0)
				hierarchyId = instanceId;
			else
				hierarchyId = instanceId + "." + numberOfInstancesAdded[instanceId];
			numberOfInstancesAdded[instanceId]++;

			newCells.Add(hierarchyId);
			newCells.Add(hierarchyParentId);
			newCells.Add(level);

			outputDataSet.addRow(newCells.ToArray());

			string correspondingObjectId = correspondingObjectIds[instanceId];
			// An instance without an object id ends its branch here.
			if (string.IsNullOrEmpty(correspondingObjectId))
				return;
			if (!childObjects.ContainsKey(correspondingObjectId))
				return;

			// Traverse children
			List<string> objects = childObjects[correspondingObjectIds[instanceId]];
			// Siblings are sorted in place again each time the list is expanded.
			if (sortingColumnName != null)
				objects.Sort(new ObjectsComparer(sortingData));

			for (int i = 0; i < objects.Count; i++)
			{
				buildhierarchyNode(objects[i], hierarchyId, level + 1);
			}
		}
	}

	/// <summary>
	/// Orders instance ids by their sort values from sortingData, with nulls first. Values are
	/// compared as strings, as longs for int, short and long, as decimal, as double or as DateTime,
	/// and any other type throws.
	/// </summary>
	public class ObjectsComparer : IComparer<string>
	{
		Dictionary<string, object> sortingData;

		public ObjectsComparer(Dictionary<string, object> sortingData)
		{
			this.sortingData = sortingData;
		}

		public int Compare(string a, string b)
		{
			// Each id must be a key of sortingData, otherwise KeyNotFoundException is thrown.
			object aData = this.sortingData[a];
			object bData = this.sortingData[b];

			if (aData == null && bData == null)
				return 0;
			if (aData == null)
				return -1;
			if (bData == null)
				return 1;

			if (!a.GetType().Equals(b.GetType()))
				throw new Exception("Found sort expressions which evaluated to different types \"" + aData.GetType() + "\" and \"" + bData.GetType() + "\"");

			// The branch is picked from aData's type alone and bData is cast or converted to
			// match, so an int 3 and a long 5 compare as 3L and 5L.
			if (aData is string)
				return ((string)aData).CompareTo((string)bData);
			else if (aData is int || aData is short || aData is int || aData is long)
				return Convert.ToInt64(aData, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(bData, CultureInfo.InvariantCulture));
			else if (aData is decimal)
				return Convert.ToDecimal(aData, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(bData, CultureInfo.InvariantCulture));
			else if (aData is double)
				return Convert.ToDouble(aData, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(bData, CultureInfo.InvariantCulture));
			else if (aData is DateTime)
				return ((DateTime)aData).CompareTo((DateTime)bData);
			else
				throw new Exception("Sort expression evaluated to type \"" + aData.GetType() + "\" which cannot be sorted");
		}
	}
}
