/*
 * General expression functions: text checks and slicing, type conversions with optional fallbacks,
 * DataSet creation, reading and slicing, dictionaries, walks along object parent relations through
 * the web services client, and Base64 output. Each class overrides evaluate, reads its arguments
 * by position through the base class's getMandatoryParameter and getOptionalParameter helpers, and
 * returns a plain object. Row numbers are 1-based in DataSetCell and DataSetRowToArray but the
 * start row of DatasetRows is zero-based, like the DataSet calls underneath. The conversions fall
 * back to a default only when more than one argument was passed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class charat : ExpressionFunctionBase
	{
		public charat(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			string value = this.getMandatoryParameter<string>(0, true, true);
			// A null or empty string is returned unchanged before the index argument is read.
			if (string.IsNullOrEmpty(value))
				return value;

			int charAt = this.getMandatoryParameter<int>(1, false, true);

			// An index past the end or below zero yields an empty string, while a valid one
			// returns a char rather than a string: charat("abc", 1) gives 'b', charat("abc", 3)
			// gives "".
			if (value.Length <= charAt || charAt < 0)
				return "";

			return value[charAt];
		}
	}
	
	public class coalesce : ExpressionFunctionBase
	{
		public coalesce(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, int.MaxValue) { }

		public override object evaluate()
		{
			object value = null;
			// Arguments are tried in order and the first that is non-null, and non-empty when it
			// is a string, wins: coalesce(null, "", "x") gives "x". If none qualifies, the last
			// argument is returned as it is, so coalesce(null, "") gives "".
			for (int i = 0; i < getParametersCount(); i++)
			{
				value = this.getMandatoryParameter(i, true);
				if (value is string ? !string.IsNullOrEmpty((string)value) : value != null)
					return value;
			}
			return value;
		}
	}

	public class comparedates : ExpressionFunctionBase
	{
		public comparedates(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			DateTime date1 = this.getMandatoryParameter<DateTime>(0, false, true);
			DateTime date2 = this.getMandatoryParameter<DateTime>(1, false, true);

			// DateTime.CompareTo compares ticks only, ignoring Kind, and gives a negative number,
			// zero or a positive number as date1 is earlier than, equal to or later than date2.
			return date1.CompareTo(date2);
		}
	}

    public class concatenate : ExpressionFunctionBase
    {
		public concatenate(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

		public override object evaluate()
        {
            object[] objects = this.getMandatoryArrayParameter<object>(0, true, true);
			// The separator defaults to a comma.
			string separator = this.getOptionalParameter<string>(1, ",", false, true);
			if (objects == null)
				return "";
			String returnValue = "";
			for (int i = 0; i < objects.Length; i++)
			{
				// Each element is turned into text with yyyy-MM-dd as the date format; a null
				// result is written as an empty string but keeps its separators, so converted
				// texts "a", null, "b" give "a,,b".
				String objectString = QPRWSECommonFunctions.convertObjectToString(objects[i], "yyyy-MM-dd");
				if (objectString == null)
					objectString = "";
				// The separator goes only between elements, never before the first one.
				if (i == 0)
					returnValue = objectString;
				else
					returnValue = returnValue + separator + objectString;
			}
			return returnValue;
        }
    }

	public class contains : ExpressionFunctionBase
	{
		public contains(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			string container = this.getMandatoryParameter<string>(0, true, true);
			// A null container or null search text returns false instead of throwing;
			// String.Contains is ordinal and case-sensitive.
			if (container == null)
				return false;
			string value = this.getMandatoryParameter<string>(1, true, true);
			if (value == null)
				return false;
			return container.Contains(value);
		}
	}
	
	public class converttoboolean : ExpressionFunctionBase
	{
		public converttoboolean(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

		public override object evaluate()
		{
			object input = getMandatoryParameter<object>(0, false, true);
			bool defaultValue = this.getOptionalParameter<bool>(1, false, false, true);
			try
			{
				// With invariant culture, Convert.ToBoolean accepts "true" and "false" in any
				// letter case, and numbers, where any non-zero value is true.
				return Convert.ToBoolean(input, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				// The default is returned only when a second argument was passed; with a single
				// argument a failed conversion throws with the input in the message.
				if (getParametersCount() > 1)
					return defaultValue;
				throw new Exception("Error in converting \"" + input + "\" to boolean");
			}
		}
	}
	
	public class converttodouble : ExpressionFunctionBase
	{
		public converttodouble(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

		public override object evaluate()
		{
			object input = getMandatoryParameter(0, true);
			// A null input gives null and not the default, so the default only covers values that
			// fail to convert.
			if (input == null)
				return null;

			double defaultValue = this.getOptionalParameter<double>(1, 0, true, true);
			try
			{
				// Invariant culture makes the dot the decimal separator whatever the server's
				// culture is.
				return Convert.ToDouble(input, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				if (getParametersCount() > 1)
					return defaultValue;
				throw new Exception("Error in converting \"" + input + "\" to double");
			}
		}
	}
	
	public class converttoint : ExpressionFunctionBase
	{
		public converttoint(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

		public override object evaluate()
		{
			object input = getMandatoryParameter(0, true);
			if (input == null)
				return null;

			long defaultValue = this.getOptionalParameter<long>(1, 0, true, true);
			try
			{
				// The result is a long. Convert.ToInt64 rounds a double to the nearest integer
				// with halves to even (4.5 gives 4, 5.5 gives 6), but a string such as "4.2" fails
				// and takes the default path.
				return Convert.ToInt64(input, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				if (getParametersCount() > 1)
					return defaultValue;
				throw new Exception("Error in converting \"" + input + "\" to integer");
			}
		}
	}

	public class converttostring : ExpressionFunctionBase
	{
		public converttostring(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 3) { }

		public override object evaluate()
		{
			object input = getMandatoryParameter(0, true);
			// For dates
			string dateFormat = this.getOptionalParameter<string>(1, "yyyy-MM-dd", true, true);
			string defaultValue = this.getOptionalParameter<string>(2, "", true, true);
			try
			{
				// The second argument is passed to convertObjectToString as the date format,
				// defaulting to yyyy-MM-dd.
				return QPRWSECommonFunctions.convertObjectToString(input, dateFormat);
			}
			catch (Exception)
			{
				// When conversion throws and at least two arguments were passed, the third
				// argument is returned, or an empty string if it was left out.
				if (getParametersCount() > 1)
					return defaultValue;
				throw new Exception("Error in converting \"" + input + "\" to string");
			}
		}
	}

	public class createdataset : ExpressionFunctionBase
	{
		public createdataset(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

		public override object evaluate()
		{
			string[] columns = this.getMandatoryArrayParameter<string>(0, false, false);
			// An empty column list gives null rather than a dataset without columns.
			if (columns.Length == 0)
				return null;
			return new DataSet(columns);
		}
	}

	/// <summary>
	/// Splits text into parts of at most maxLength characters, preferring a break at a crop
	/// character found between minLength and maxLength and otherwise cutting hard at maxLength; the
	/// parts come back as a DataArray.
	/// </summary>
	public class croptext : ExpressionFunctionBase
	{
		public croptext(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, 4) { }

		public override object evaluate()
		{
			string text = this.getMandatoryParameter<string>(0, true, true);
			int minLength = this.getMandatoryParameter<int>(1, false, true);
			int maxLength = this.getMandatoryParameter<int>(2, false, true);
			// maxLength must be at least minLength and at least one, so each pass of the loop
			// below takes text off the front.
			if (maxLength < minLength)
				throw new Exception("3. parameter cannot be smaller than 2. parameter in CropText function");
			if (maxLength < 1)
				throw new Exception("3. parameter cannot be less than one in CropText function");

			string[] cropCharacters = this.getOptionalArrayParameter<string>(3, false, false);
			// Without crop characters a single space is used.
			if (cropCharacters == null || cropCharacters.Length == 0)
				cropCharacters = new string[] { " " };

			if (text != null)
				text = text.Trim();

			List<object> parts = new List<object>();
			// Null, empty or all-whitespace text gives a one-element array holding an empty
			// string.
			if (string.IsNullOrEmpty(text))
			{
				parts.Add("");
				return new DataArray(parts);
			}

			// With crop characters [" "], minLength 3 and maxLength 8, "hello world foo" searches
			// "lo wo", finds the space at 2 and emits "hello", leaving "world foo"; that searches
			// "ld fo" and emits "world", and the remaining "foo" fits, giving ["hello", "world",
			// "foo"].
			while (true)
			{
				if (text.Length <= maxLength)
				{
					parts.Add(text);
					break;
				}

				// Look for a crop character between the minimum and maximum length
				string searchArea = text.Substring(minLength, maxLength - minLength);
				int position = positionOfAnyFromEnd(searchArea, cropCharacters);
				if (position > -1)
				{
					parts.Add(text.Substring(0, minLength + position));
					// The +1 skips the crop character itself, so it belongs to neither part.
					text = text.Substring(minLength + position + 1);
				}
				else
				{
					parts.Add(text.Substring(0, maxLength));
					// No crop character in range, so the text is cut hard after maxLength
					// characters.
					text = text.Substring(maxLength);
				}

				// If the remainder starts with a crop character, that one character is dropped so
				// the next part does not begin with it.
				if (positionOfAnyFromStart(text, cropCharacters) == 0)
					text = text.Substring(1);
			}

			return new DataArray(parts);
		}

		/// <summary>
		/// Tries the crop characters in array order and returns the last index of the first one
		/// present, so an earlier entry wins even when a later entry sits further right; gives -1
		/// when none occurs.
		/// </summary>
		private int positionOfAnyFromEnd(string searchString, string[] cropCharacters)
		{
			if (searchString == null)
				return -1;
			foreach (string cropCharacter in cropCharacters)
			{
				if (searchString.Contains(cropCharacter))
					return searchString.LastIndexOf(cropCharacter);
			}
			return -1;
		}

		/// <summary>
		/// Same search order, but returns the first index of the first crop character present;
		/// evaluate only checks whether that index is 0.
		/// </summary>
		private int positionOfAnyFromStart(string searchString, string[] cropCharacters)
		{
			if (searchString == null)
				return -1;
			foreach (string cropCharacter in cropCharacters)
			{
				if (searchString.Contains(cropCharacter))
					return searchString.IndexOf(cropCharacter);
			}
			return -1;
		}
	}
	
	public class datasetcell : ExpressionFunctionBase
	{
		public datasetcell(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, 3) { }

		public override object evaluate()
		{
			DataSet inputData = getMandatoryParameter<DataSet>(0, true, true);
			if (inputData == null)
				return null;

			string columnName = getMandatoryParameter<string>(1, false, false);
			int columnIndex = inputData.getColumnNumber(columnName);
			// An unknown column name throws rather than returning null.
			if (columnIndex == -1)
				throw new Exception("Column \"" + columnName + "\" not found in DataSetCell");

			int rowNumber = getMandatoryParameter<int>(2, false, true);
			// Valid row numbers run from 1 to rowsCount; anything outside that range throws before
			// any cell is read.
			if (rowNumber < 1)
				throw new Exception("Row number is not valid in DataSetCell");
			if (rowNumber > inputData.rowsCount())
				throw new Exception("Row number \"" + rowNumber + "\" doesn't exist in DataSetCell (number of rows " + inputData.rowsCount() + ")");

			// Change rows to start from zero
			return inputData.getCell(columnIndex, rowNumber - 1);
		}
	}
	
	public class datasetcolumntoarray : ExpressionFunctionBase
	{
		public datasetcolumntoarray(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			DataSet inputData = getMandatoryParameter<DataSet>(0, true, true);
			if (inputData == null)
				return null;


			string columnName = getMandatoryParameter<string>(1, false, false);
			int columnIndex = inputData.getColumnNumber(columnName);
			if (columnIndex == -1)
				throw new Exception("Column \"" + columnName + "\" was not found in the dataset in DataSetColumnToArray");


			DataArray returnValue = new DataArray();

			// Collects that column's cell from every row in row order; an empty dataset gives an
			// empty DataArray.
			for (int j = 0; j < inputData.rowsCount(); j++)
			{
				returnValue.add(inputData.getCell(columnIndex, j));
			}

			return returnValue;
		}
	}
	
	public class datasetrows : ExpressionFunctionBase
	{
		public datasetrows(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 3) { }

		public override object evaluate()
		{
			DataSet inputData = getMandatoryParameter<DataSet>(0, true, true);
			if (inputData == null)
				return null;

			// The result has the input's columns, so even an empty or partly filled result keeps
			// the schema.
			DataSet returnData = new DataSet(inputData.getColumns());

			// startRow is zero-based, unlike the 1-based row numbers of DataSetCell, and a start
			// past the last row copies nothing.
			int startRow = this.getMandatoryParameter<int>(1, false, true);
			if (startRow < 0)
				throw new Exception("Start row (" + startRow + ") is invalid in DatasetRows");

			// The count defaults to int.MaxValue, which takes every row from startRow on.
			int rowCountToTake = this.getOptionalParameter<int>(2, int.MaxValue, false, true);
			if (rowCountToTake == 0)
				return returnData;

			// A count of -1, or a start of 0 where every row fits, returns the input dataset
			// object itself instead of a copy.
			if (rowCountToTake == -1 || (startRow == 0 && inputData.rowsCount() <= rowCountToTake))
				return inputData;


			for (int i = startRow; i < inputData.rowsCount(); i++)
			{
				// Stops after rowCountToTake rows: startRow 2 with count 3 on a 10-row set copies
				// rows 2, 3 and 4. A negative count other than -1 never reaches the break and
				// copies to the end.
				if (rowCountToTake > 0 && i - startRow >= rowCountToTake)
					break;

				DataSetRow inputRow = inputData.getRow(i);
				inputRow.copyRow(returnData);
			}

			return returnData;
		}
	}
	
	public class datasetrowtoarray : ExpressionFunctionBase
	{
		public datasetrowtoarray(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			DataSet inputData = getMandatoryParameter<DataSet>(0, true, true);
			if (inputData == null)
				return null;

			int rowNum = getMandatoryParameter<int>(1, false, true);
			if (rowNum < 1)
				throw new Exception("Row number must be a positive number in DataSetRowToArray");
			
			List<object> newCells = new List<object>();

			// Turns the 1-based row number into the zero-based index that getCell takes.
			rowNum--;
			// One cell per column, in column order.
			for (int j = 0; j < inputData.columnsCount(); j++)
			{
				newCells.Add(inputData.getCell(j, rowNum));
			}

			return new DataArray(newCells.ToArray());
		}
	}
	
	public class datasetsize : ExpressionFunctionBase
	{
		public datasetsize(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

		public override object evaluate()
		{
			DataSet inputData = getMandatoryParameter<DataSet>(0, true, true);
			// A null dataset gives -1 so it can be told apart from an empty one, which gives 0.
			if (inputData == null)
				return -1;

			return inputData.rowsCount();
		}
	}

	public class datatype : ExpressionFunctionBase
	{
		public datatype(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

		public override object evaluate()
		{
			object obj = getMandatoryParameter(0, true);
			if (obj == null)
				return "";
			// Uses the short runtime type name in lower case, such as "string", "int32",
			// "datetime" or "dataset"; a null argument gives an empty string.
			string type = obj.GetType().Name.ToLower();
			if (type.Contains("."))
				type = type.Substring(type.IndexOf(".") + 1);
			return type;
		}
	}
	
	public class datetostring : ExpressionFunctionBase
	{
		public datetostring(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 3) { }

		public override object evaluate()
		{
			DateTime dateTime = this.getMandatoryParameter<DateTime>(0, true, true);
			// DateTime.MinValue is treated as no date and gives null.
			if (dateTime == DateTime.MinValue)
				return null;
			bool convertToLocalTime = this.getOptionalParameter<bool>(1, true, false, true);
			// The default format writes milliseconds and the numeric zone offset, and invariant
			// culture keeps its separators fixed.
			string rountripFormat = this.getOptionalParameter<string>(2, "yyyy-MM-ddTHH:mm:ss.fffzzz", false, true);

			try
			{
				// ToLocalTime treats an Unspecified value as UTC and ToUniversalTime treats it as
				// local time, so the input's Kind decides how far the value shifts.
				if (convertToLocalTime)
					dateTime = dateTime.ToLocalTime();
				else
					dateTime = dateTime.ToUniversalTime();
				return dateTime.ToString(rountripFormat, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw new Exception("Converting date to string failed in DateToString function", e);
			}
		}
	}
	
	/// <summary>
	/// Builds every path of attribute values from the topmost ancestors down to the direct parents
	/// of an object, following one parent relation through the web services client.
	/// </summary>
	public class diagrampath : ExpressionFunctionBase
	{
		public diagrampath(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, 5) { }

		public override object evaluate()
		{
			string objectId = this.getMandatoryParameter<string>(0, true, true);
			if (string.IsNullOrEmpty(objectId))
				return new DataArray();
			string attribute = this.getMandatoryParameter<string>(1, false, false);
			string parentRelation = this.getMandatoryParameter<string>(2, false, false);
			string separator = this.getOptionalParameter<string>(3, "", true, true);
			if (separator == null)
				separator = "";
			string options = this.getOptionalParameter<string>(4, "", true, true);
			if (options == null)
				options = "";

			// Paths are sorted with the default string comparer; an empty object id gives an empty
			// array.
			List<string> objects = processDiagramPathStep(objectId, parentRelation, attribute, separator, options);

			objects.Sort();

			return new DataArray(objects.ToArray());
		}

		/// <summary>
		/// Queries the objects that parentRelation reaches from objectId, leaving out any whose
		/// typename is Model, and asks for the given attribute. It recurses on each parent first,
		/// then appends that parent's value to every path returned, or lets the value stand alone
		/// when nothing comes back. With separator "/", an object X whose parent B ("b") has parent
		/// A ("a") yields "a/b"; X's own value is not included.
		/// </summary>
		private List<string> processDiagramPathStep(string objectId, string parentRelation, string attribute, string separator, string options)
		{
			List<string> returnStrings = new List<string>();
			ResultSet objects = context.getWebServicesClient().queryObjects("[" + objectId + "]." + parentRelation, "typename<>\"Model\"", "id", attribute, options);
			if (objects == null || objects.ChildElements == null || objects.ChildElements.Length == 0)
				return returnStrings;

			for (int i = 0; i < objects.ChildElements.Length; i++)
			{
				string objectChildId = ((ResultObject)objects.ChildElements[i]).Id;
				List<string> returnStringsChild = processDiagramPathStep(objectChildId, parentRelation, attribute, separator, options);
				string sValue = "";
				// A parent whose result has no value element contributes an empty string.
				if (((ResultObject)objects.ChildElements[i]).ChildElements != null && ((ResultObject)objects.ChildElements[i]).ChildElements.Length > 0)
					sValue = ((ValueElement)((ResultObject)objects.ChildElements[i]).ChildElements[0]).Value;
				if (returnStringsChild.Count == 0)
				{
					returnStrings.Add(sValue);
				}
				else
				{
					for (int j = 0; j < returnStringsChild.Count; j++)
					{
						returnStrings.Add(returnStringsChild[j] + separator + sValue);
					}
				}
			}
			return returnStrings;
		}
	}

	public class dictionary : ExpressionFunctionBase
	{
		public dictionary(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			string[] keys = getMandatoryArrayParameter<string>(0, false, false);
			object[] values = getMandatoryArrayParameter<object>(1, false, true);

			if (keys == null)
				throw new Exception("Keys array is null in Dictionary function");
			if (values == null)
				throw new Exception("Values array is null in Dictionary function");
			// Keys pair with values by position; Dictionary.Add throws on a duplicate key, so
			// repeated keys make the call fail.
			if (keys.Length != values.Length)
				throw new Exception("Keys array length is different than values array length in Dictionary function");

			System.Collections.Generic.Dictionary<string, object> _dictionary = new System.Collections.Generic.Dictionary<string, object>();
			for (int i = 0; i < keys.Length; i++)
				_dictionary.Add(keys[i], values[i]);
			return _dictionary;
		}
	}
	
	public class distinct : ExpressionFunctionBase
	{
		public distinct(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

		public override object evaluate()
		{
			DataSet dataset = this.getMandatoryParameter<DataSet>(0, false, true);
			return dataset.distinct();
		}
	}
	
	public class tobase64 : ExpressionFunctionBase
	{
		public tobase64(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

		public override object evaluate()
		{
			DataFile data = this.getMandatoryParameter<DataFile>(0, true, true);
			// A null or zero-length file gives an empty string.
			if (data == null || data.size() == 0)
				return "";
			return Convert.ToBase64String(data.getData());
		}
	}
}
