/*
 * Orders TemplateFile instances by a value computed earlier for each one and held in the
 * dictionary given to the constructor. Null values sort first. Non-null values are compared as
 * strings, integers, decimals, doubles or dates, and any other type throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.ExpressionLanguage.Functions;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{	
	public class SortValueComparer : IComparer<TemplateFile>
	{
		/// <summary>
		/// Every template passed to Compare must be a key here, or the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<TemplateFile, object> sortingData;

		public SortValueComparer(Dictionary<TemplateFile, object> sortingData)
		{
			this.sortingData = sortingData;
		}

		public int Compare(TemplateFile a, TemplateFile b)
		{

			// comparing null...



			object aObject = sortingData[a];
			object bObject = sortingData[b];

			// Two nulls are equal and a null sorts before any value.
			if (aObject == null && bObject == null)
			{
				return 0;
			}
			else if (aObject == null)
			{
				return -1;
			}
			else if (bObject == null)
			{
				return 1;
			}


			// test that types are same

			if (a.GetType() != b.GetType())
			{
				throw new Exception("Found sort expressions which evaluated to different types \"" + aObject.GetType() + "\" and \"" + bObject.GetType() + "\"");
			}



			// Compare different types

			if (aObject is string)
			{
				// string.CompareTo compares using the current culture.
				return ((string)aObject).CompareTo((string)bObject);
			}
			else if (aObject is int || aObject is Int16 || aObject is Int32 || aObject is Int64)
			{
				// Every integer width is widened to long, so mixed widths compare by value.
				return Convert.ToInt64(aObject, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(bObject, CultureInfo.InvariantCulture));
			}
			else if (aObject is Decimal)
			{
				return Convert.ToDecimal(aObject, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(bObject, CultureInfo.InvariantCulture));
			}
			else if (aObject is double)
			{
				return Convert.ToDouble(aObject, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(bObject, CultureInfo.InvariantCulture));
			}
			else if (aObject is DateTime)
			{
				return ((DateTime)aObject).CompareTo((DateTime)bObject);
			}
			


			// unknown type

			throw new Exception("Sort expression evaluated to type \"" + aObject.GetType() + "\" which cannot be sorted");
		}

	}

}
