/*
 * Expression functions that turn a DataFile's bytes into a string and a string into a new
 * DataFile, plus one that tells whether a string-keyed dictionary holds a key. Both conversions
 * use the encoding named by an optional second argument, or Encoding.Default when only one
 * argument is passed.
 */
using System;
using System.Text;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class bytearraytostring : ExpressionFunctionBase
	{
		public bytearraytostring(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }
		
		public override object evaluate()
		{
			DataFile data = this.getMandatoryParameter<DataFile>(0, true, true);

			// A null file gives null while a zero-byte file gives an empty string, so the caller
			// can tell missing data from empty data.
			if (data == null)
				return null;

			if (data.size() == 0)
				return "";

			Encoding encoding = null;
			if (getParametersCount() > 1)
			{
				string encodingAsString = getMandatoryParameter<string>(1, false, false);
				// An unknown encoding name makes Encoding.GetEncoding throw; it is rethrown with
				// the name in the message and the original as inner exception.
				try
				{
					encoding = Encoding.GetEncoding(encodingAsString);
				}
				catch (Exception ex)
				{
					throw new Exception("Encoding \"" + encodingAsString + "\" was not found", ex);
				}
			}
			else
			{
				encoding = Encoding.Default;
			}

			return encoding.GetString(data.getData());
		}
	}
	
	public class dictionarycontainskey : ExpressionFunctionBase
	{
		public dictionarycontainskey(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

		public override object evaluate()
		{
			System.Collections.Generic.Dictionary<string, Object> dictionary = getMandatoryParameter<System.Collections.Generic.Dictionary<string, object>>(0, false, true);
			string key = getMandatoryParameter<string>(1, false, false);

			// Lookup uses the dictionary's own key comparer; dictionaries built by the dictionary
			// function use the default one, which is ordinal and case-sensitive, so "Key" and
			// "key" differ.
			return dictionary.ContainsKey(key);
		}
	}
	
	public class stringtobytearray : ExpressionFunctionBase
	{
		public stringtobytearray(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }
		
		public override object evaluate()
		{
			string text = this.getMandatoryParameter<string>(0, true, true);

			// A null string is encoded as an empty one, so the function returns a DataFile of zero
			// bytes rather than null.
			if (text == null)
				text = "";

			Encoding encoding = null;
			if (getParametersCount() > 1)
			{
				string encodingAsString = getMandatoryParameter<string>(1, false, false);
				try
				{
					encoding = Encoding.GetEncoding(encodingAsString);
				}
				catch (Exception ex)
				{
					throw new Exception("Encoding \"" + encodingAsString + "\" was not found", ex);
				}
			}
			else
			{
				encoding = Encoding.Default;
			}

			return new DataFile(encoding.GetBytes(text));
		}
	}
}
