/*
 * Static helpers used by the web service extensions: session id and file name checks, placeholder
 * substitution, dictionary lookups and merges, bitmap cropping, random and unique identifiers,
 * error message formatting, and conversion of expression-language values into types, display text,
 * JSON and JavaScript. The conversion methods dispatch on the runtime type in a similar order and
 * call themselves for array and dictionary elements. makeVariableReplacements builds on
 * convertObjectToString, the error formatters on limitErrorMessage, and compareObjects on
 * convertToSimplifiedTypes, whose TYPE_CONVERSIONS table the static constructor fills once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using System.Globalization;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	public static class QPRWSECommonFunctions
	{
		/// <summary>
		/// Keys are lower-case type names, matching the lowered input that convertToSimplifiedTypes
		/// looks up; all four integer names map to "integer".
		/// </summary>
		public static Dictionary<string, string> TYPE_CONVERSIONS;
		static QPRWSECommonFunctions()
		{
			TYPE_CONVERSIONS = new Dictionary<string, string>();
			TYPE_CONVERSIONS.Add( "int", "integer" );
			TYPE_CONVERSIONS.Add( "int16", "integer" );
			TYPE_CONVERSIONS.Add( "int32", "integer" );
			TYPE_CONVERSIONS.Add( "int64", "integer" );
		}

		/// <summary>
		/// Returns allowed character if ok, otherwise returns '\0'
		/// </summary>
		/// <param name="sessionId"></param>
		/// <returns></returns>
		public static char validateSessionId( string sessionId )
		{
			if( string.IsNullOrEmpty( sessionId ) )
			{
				return '\0';
			}

			sessionId = sessionId.ToLower();
			for( int index = 0; index < sessionId.Length; index++ )
			{
				if( sessionId[index] == ' ' ||
					sessionId[index] == '-' )
				{
					continue;
				}
				else if( ( sessionId[index] >= '0' && sessionId[index] <= '9' ) ||
					( sessionId[index] >= 'a' && sessionId[index] <= 'z' ) )
				{
					// Ok, character is either an integer or a letter
				}
				else
				{
					// Unallowed character found - error
					return sessionId[index];
				}
			}

			return '\0';
		}

		/// <summary>
		/// Keeps at most maxNumberOfChars characters and appends "..." when cutting, so the result
		/// can be three characters longer than the limit; a 10005-character message with the
		/// default returns its first 10000 characters plus "...". Null and empty are returned as
		/// given.
		/// </summary>
		public static string limitErrorMessage( string message, int maxNumberOfChars = 10000 )
		{
			if( string.IsNullOrEmpty( message ) )
			{
				return message;
			}

			if( message.Length <= maxNumberOfChars )
			{
				return message;
			}

			return message.Substring( 0, maxNumberOfChars ) + "...";
		}

		/// <summary>
		/// String extension: lowers the name and maps it through TYPE_CONVERSIONS; unmapped names
		/// come back lowered, e.g. "Int32" gives "integer" and "Double" gives "double".
		/// </summary>
		public static string convertToSimplifiedTypes( this string inputType )
		{
			if( string.IsNullOrEmpty( inputType ) )
			{
				return inputType;
			}

			inputType = inputType.ToLower();
			if( TYPE_CONVERSIONS.ContainsKey( inputType ) )
			{
				return TYPE_CONVERSIONS[inputType];
			}

			return inputType;
		}

		/// <summary>
		/// Replaces {parameter} and {{parameter}} in input value with corresponding values read from parameters dictionary
		/// </summary>
		public static string makeVariableReplacements( string value, Dictionary<string, object> parameters, string dateformat )
		{
			if( parameters == null || string.IsNullOrEmpty( value ) )
			{
				return value;
			}

			foreach( string key in parameters.Keys )
			{
				//SAT-28: parameter can be defined either as "{parameter}" or as "{{parameter}}"

				string doubleQPParameter = "{{" + key + "}}";
				string singleQPParameter = "{" + key + "}";

				// The double-brace form is checked first because "{n}" occurs inside "{{n}}";
				// replacing the single form first would leave "{value}" behind. When the double
				// form is present, single-brace occurrences of the same key are left in place.
				if( value.Contains( doubleQPParameter ) )
				{
					// In the double-brace form, backslashes are doubled and single quotes get a
					// backslash, e.g. key n with value O'x turns "{{n}}" into O\'x. Keys are
					// handled in dictionary order, and an inserted value can itself contain a
					// placeholder for a later key.
					value = value.Replace( doubleQPParameter, convertObjectToString( parameters[key], dateformat ).Replace( "\\", "\\\\" ).Replace( "'", "\\'" ) );
				}
				else if( value.Contains( singleQPParameter ) )
				{
					value = value.Replace( singleQPParameter, convertObjectToString( parameters[key], dateformat ) );
				}
			}

			return value;
		}

		/// <summary>
		/// Drops each of / \ ? * : | " &lt; &gt; and keeps every other character in order; null
		/// stays null.
		/// </summary>
		public static string removeInvalidFileNameChars( string input )
		{
			if( input == null )
			{
				return null;
			}

			string output = "";
			for( int index = 0; index < input.Length; index++ )
			{
				if( !"/\\?*:|\"<>".Contains( Convert.ToString( input[index] ) ) )
				{
					output = output + input[index];
				}
			}
			return output;
		}

		public static string removeInvalidXMLChars( string input )
		{
			// Source: http://stackoverflow.com/questions/6559322/trouble-selecting-valid-xml-chars-using-an-xmlreader
			return Regex.Replace( input, @"[\u0000-\u0008\u000B\u000C\u000E-\u001F]", "" );
		}

		/// <summary>
		/// Returns defaultValue, null unless given, when the key is missing; a null dictionary or
		/// null key throws.
		/// </summary>
		public static string lookupDictionary( Dictionary<string, string> dictionary, string key, string defaultValue = null )
		{
			string value;
			if( dictionary.TryGetValue( key, out value ) )
			{
				return value;
			}

			return defaultValue;
		}

		/// <summary>
		/// Returns a new dictionary with the default comparer in which dictionary1's entries win
		/// and dictionary2 only adds keys it lacks, e.g. {a:1} with {a:2,b:3} gives {a:1,b:3}.
		/// dictionary2 may be null; dictionary1 may not.
		/// </summary>
		public static Dictionary<TKey, TValue> mergeDictionaries<TKey, TValue>( Dictionary<TKey, TValue> dictionary1, Dictionary<TKey, TValue> dictionary2 )
		{
			Dictionary<TKey, TValue> returnValue = new Dictionary<TKey, TValue>();

			foreach( var key in dictionary1.Keys )
			{
				returnValue.Add( key, dictionary1[key] );
			}

			if( dictionary2 == null )
			{
				return returnValue;
			}

			foreach( var key in dictionary2.Keys )
			{
				if( !returnValue.ContainsKey( key ) )
				{
					returnValue.Add( key, dictionary2[key] );
				}
			}

			return returnValue;
		}

		/* Crops a single color margins (margins that only contain one color) from bitmap 
		 * image which gives the most margins to cut off from the image and discriminates the 
		 * given color. Example: we have an image that is 100x100 pixels in which the top 20 rows
		 * are only white but the left 50 columns are 10 white rows and then starts the image.
		 * In this case the method cuts off the 50 columns and after that the 10 rows so we have
		 * an image that is 50x90 pixels.
		 * This method uses Bitmap.GetPixel() method which is not fast, but this method is here
		 * just in case to have this on hand
		 */
		public static Bitmap cropSingleColorMarginsFromImage( Bitmap image, Color backgroundColor )
		{
			// Returns null for a null image; the scans below also return null when every pixel
			// equals backgroundColor.
			if( image == null )
			{
				return null;
			}

			//Mark the index values with dummy values so we can check if image only contained one color
			int leftIndex = int.MinValue;
			int rightIndex = int.MinValue;
			int topIndex = int.MinValue;
			int bottomIndex = int.MinValue;

			//Find pixel values for the boundaries
			for( int x = 0; x < image.Width; x++ )
			{
				for( int y = 0; y < image.Height; y++ )
				{
					// Matching uses Color.Equals, which compares named-color state as well as
					// ARGB, so backgroundColor should be an ARGB color such as one from
					// Color.FromArgb or GetPixel.
					if( !image.GetPixel( x, y ).Equals( backgroundColor ) )
					{
						leftIndex = x;
						break;

					}
				}

				if( leftIndex != int.MinValue )
				{
					break;
				}

				//Because of an error, we have to break the loop with this
				if( x == image.Width - 1 )
				{
					return null;
				}

			}

			// Scans columns from the right back to leftIndex; a hit is certain because column
			// leftIndex holds a non-background pixel.
			for( int x = image.Width - 1; x >= leftIndex; x-- )
			{
				for( int y = 0; y < image.Height; y++ )
				{
					if( !image.GetPixel( x, y ).Equals( backgroundColor ) )
					{
						rightIndex = x;
						break;

					}
				}

				if( rightIndex != int.MinValue )
				{
					break;
				}
			}

			// Top and bottom scans also always find a row, since at least one non-background pixel
			// exists.
			for( int y = 0; y < image.Height; y++ )
			{
				for( int x = 0; x < image.Width; x++ )
				{
					if( !image.GetPixel( x, y ).Equals( backgroundColor ) )
					{
						topIndex = y;
						break;

					}
				}

				if( topIndex != int.MinValue )
				{
					break;
				}

			}

			for( int y = image.Height - 1; y >= topIndex; y-- )
			{
				for( int x = 0; x < image.Width; x++ )
				{
					if( !image.GetPixel( x, y ).Equals( backgroundColor ) )
					{
						bottomIndex = y;
						break;

					}
				}

				if( bottomIndex != int.MinValue )
				{
					break;
				}
			}

			// Bounds are inclusive, so width is right minus left plus one: left 50 and right 99
			// give a width of 50. Clone returns a new bitmap in the source's pixel format.
			return image.Clone( new Rectangle( leftIndex, topIndex, ( rightIndex - leftIndex ) + 1, ( bottomIndex - topIndex ) + 1 ), image.PixelFormat );
		}

		/// <summary>
		/// Arguments are pixel counts to cut from each side. Negative counts throw before the null
		/// check, so a null image with a negative count still throws.
		/// </summary>
		public static Bitmap cropImage( Bitmap image, int top, int right, int bottom, int left )
		{
			if( top < 0 )
			{
				throw new Exception( "Top pixels is not allowed to be negative when cropping image" );
			}
			if( right < 0 )
			{
				throw new Exception( "Right pixels is not allowed to be negative when cropping image" );
			}
			if( bottom < 0 )
			{
				throw new Exception( "Bottom pixels is not allowed to be negative when cropping image" );
			}
			if( left < 0 )
			{
				throw new Exception( "Left pixels is not allowed to be negative when cropping image" );
			}

			if( image == null )
			{
				return null;
			}

			// Bottom is shrunk first so at least one row remains: height 100, top 30, bottom 80
			// becomes bottom 69, leaving the single row at y 30. Top is then capped at the last
			// row.
			if( image.Height <= top + bottom )
			{
				bottom = image.Height - top - 1;
			}
			if( bottom < 0 )
			{
				bottom = 0;
			}

			if( image.Height <= top )
			{
				top = image.Height - 1;
			}

			// Left and right are clamped the same way, so the clone below is always at least one
			// pixel wide and high.
			if( image.Width <= left + right )
			{
				right = image.Width - left - 1;
			}
			if( right < 0 )
			{
				right = 0;
			}

			if( image.Width <= left )
			{
				left = image.Width - 1;
			}

			return image.Clone( new Rectangle( left, top, image.Width - ( right + left ), image.Height - ( top + bottom ) ), image.PixelFormat );
		}

		public static string getRandomHexBinaryString()
		{
			// Eight bytes from a cryptographic random generator, written by BitConverter as 16
			// upper-case hex digits once the hyphens are removed.
			var buffer = new byte[8];
			using( var rng = RandomNumberGenerator.Create() )
			{
				rng.GetBytes( buffer );
			}
			return BitConverter.ToString( buffer ).Replace( "-", "" );
		}

		public static string getUniqueXmlItemID()
		{
			var guid = Guid.NewGuid();
			// "r" plus the GUID's 32 hex digits without hyphens, 33 characters, so the ID always
			// begins with a letter.
			return "r" + guid.ToString().Replace( "-", "" );
		}

		/* Replace curly quotation marks with straight quotation marks.
		 * Source: http://stackoverflow.com/questions/3669018/replace-curly-quotes-with-straight-quotes-and-other-special-characters */
		public static string replaceQuotationMarks( string input )
		{
			if( input == null )
			{
				return null;
			}

			return input
				.Replace( '’', '\'' ).Replace( '‘', '\'' )
				.Replace( '“', '"' ).Replace( '”', '"' );
		}

		/// <summary>
		/// Writes each result object as Id(name="value", ...) and joins objects with "|", e.g.
		/// "1(a=\"x\")|2()"; values are not escaped. Null or empty ChildElements gives an empty
		/// string, and a null resultSet throws.
		/// </summary>
		public static string showQueryObjectsResultAsString( SELVANOWebServices.ResultSet resultSet )
		{
			List<string> resultsAsList = new List<string>();

			if( resultSet.ChildElements == null || resultSet.ChildElements.Length == 0 )
			{
				return "";
			}

			foreach( var resultObject in resultSet.ChildElements )
			{
				List<string> valuesAsList = new List<string>();

				if( resultObject.ChildElements != null && ( resultObject.ChildElements.Length > 0 ) )
				{
					foreach( var valueElement in resultObject.ChildElements )
					{
						valuesAsList.Add( valueElement.Name + "=\"" + valueElement.Value + "\"" );
					}
				}

				resultsAsList.Add( resultObject.Id + "(" + string.Join( ", ", valuesAsList ) + ")" );
			}

			return string.Join( "|", resultsAsList );
		}

		/// <summary>
		/// Walks the InnerException chain from the outside in, prepending each message, so the
		/// innermost text comes first: outer "A" with inner "B" gives "B\r\nA\r\n". A
		/// ContextException adds a "contextType: contextName" line after its message, and an empty
		/// message drops the line break before it.
		/// </summary>
		public static string generateErrorMessageAsText( Exception exception )
		{
			string returnValue = "";

			while( exception != null )
			{
				if( exception is ContextException )
				{
					string message = exception.Message;
					returnValue = limitErrorMessage( message ) + ( string.IsNullOrEmpty( message ) ? "" : "\r\n" ) + ( ( ContextException )exception ).contextType + ": " + ( ( ContextException )exception ).contextName + "\r\n" + returnValue;
				}
				else
				{
					returnValue = limitErrorMessage( exception.Message ) + "\r\n" + returnValue;
				}
				exception = exception.InnerException;
			}

			return returnValue;
		}

		/// <summary>
		/// Same ordering as the text version, with text HTML-encoded, CRLF turned into &lt;br /&gt;
		/// and the context type in bold. A ContextException message is encoded before
		/// limitErrorMessage cuts it, while other messages are cut before encoding.
		/// </summary>
		public static string generateErrorMessageAsHtml( Exception exception )
		{
			string returnValue = "";

			while( exception != null )
			{
				if( exception is ContextException )
				{
					string message = WebUtility.HtmlEncode( exception.Message ).Replace( "\r\n", "<br />" );
					returnValue = limitErrorMessage( message ) + ( string.IsNullOrEmpty( message ) ? "" : "<br />" ) + "<b>" + WebUtility.HtmlEncode( ( ( ContextException )exception ).contextType ).Replace( "\r\n", "<br />" ) + ":</b> " + WebUtility.HtmlEncode( ( ( ContextException )exception ).contextName ).Replace( "\r\n", "<br />" ) + "<br />" + returnValue;
				}
				else
				{
					returnValue = WebUtility.HtmlEncode( limitErrorMessage( exception.Message ) ).Replace( "\r\n", "<br />" ) + "<br />" + returnValue;
				}
				exception = exception.InnerException;
			}

			return "<!DOCTYPE html><html><head><title>Error occurred</title></head><h1>Error occurred</h1>" + returnValue + "</head></html>";
		}

		/// <summary>
		/// Converts given object to the desired type. Uses modern naming conventions.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="desiredType"></param>
		/// <returns></returns>
		public static object convertToType( object value, string desiredType )
		{
			if( value == null || string.IsNullOrEmpty( desiredType ) )
			{
				return value;
			}

			desiredType = desiredType.ToLower().Trim();

			string valueType = value.GetType().Name.ToLower();
			if( valueType.Contains( "." ) )
			{
				valueType = valueType.Substring( valueType.LastIndexOf( "." ) );
			}

			// Handle arrays first
			if( desiredType.EndsWith( "[]" ) )
			{
				if( !value.GetType().IsArray )
				{
					throw new Exception( "Parameter must be array (datatype was found to be \"" + valueType + "\")" );
				}

				return value;
			}

			try
			{
				if( desiredType == "integer" )
				{
					return Convert.ToInt64( value, CultureInfo.InvariantCulture );
				}

				if( desiredType == "double" )
				{
					return Convert.ToDouble( value, CultureInfo.InvariantCulture );
				}

				if( desiredType == "boolean" )
				{
					return Convert.ToBoolean( value, CultureInfo.InvariantCulture );
				}

				if( desiredType == "datetime" )
				{
					return Convert.ToDateTime( value, CultureInfo.InvariantCulture );
				}

				if( desiredType == "string" )
				{
					return Convert.ToString( value, CultureInfo.InvariantCulture );
				}
			}
			catch( Exception e )
			{
				throw new Exception( "Parameter datatype must be \"" + desiredType + "\" (datatype was found to be \"" + valueType + "\")", e );
			}

			if( valueType == desiredType )
			{
				return value;
			}

			throw new Exception( "Parameter datatype must be \"" + desiredType + "\" (datatype was found to be \"" + valueType + "\")" );
		}

		/// <summary>
		/// Converts any KPA object into a string. dateFormat is applied to DateTimes.
		/// Note that for example array will be converted as string "array-with-3-elements" for example.
		/// </summary>
		public static string convertObjectToString( object input, string dateFormat = "yyyy-MM-dd" )
		{
			if( input == null )
			{
				return "";
			}

			if( input is DateTime )
			{
				return ( ( DateTime )input ).ToString( dateFormat );
			}

			if( input is string )
			{
				return ( string )input;
			}

			if( input is bool )
			{
				return ( ( bool )input ) ? "true" : "false";
			}

			if( input is DataArray )
			{
				return ( ( DataArray )input ).ToString( dateFormat );
			}

			if( input is DataSet )
			{
				return ( ( DataSet )input ).ToString( dateFormat );
			}

			if( input is DataSetRow )
			{
				return ( ( DataSetRow )input ).ToString( dateFormat );
			}

			if( input is DataFile )
			{
				return ( ( DataFile )input ).ToString();
			}

			if( input is Dictionary<string, object> )
			{
				List<string> values = new List<string>();
				foreach( var key in ( ( Dictionary<string, object> )input ).Keys )
				{
					// Dictionary values are converted with the default date format, not the
					// dateFormat given to this call.
					values.Add( convertObjectToString( ( ( Dictionary<string, object> )input )[key] ) );
				}
				return "Dictionary(keys=\"" + string.Join( ",", ( ( Dictionary<string, object> )input ).Keys.ToArray() ) + "\",values=\"" + string.Join( ",", values.ToArray() ) + "\")";
			}

			if( input is Int32 || input is Int16 || input is int || input is long || input is decimal || input is double || input is float )
			{
				return Convert.ToString( input, CultureInfo.InvariantCulture );
			}

			if( input.GetType().IsArray )
			{
				IList<object> values = new List<object>();
				foreach( var element in ( Array )input )
				{
					values.Add( convertObjectToString( element, dateFormat ) );
				}
				return string.Join( ",", values.ToArray() );
			}

			throw new Exception( "Tried to convert an object of type \"" + input.GetType().Name + "\" into a string which cannot be done impliciply. Please convert the value into a string using one of the conversion functions." );
		}

		/// <summary>
		/// Returns the object written as code that could be used to define it. For example arrays and strings are put into quotation marks.
		/// </summary>
		public static string presentObjectAsString( this object input, string dateFormat = "yyyy-MM-dd" )
		{
			if( input == null )
			{
				return "(null)";
			}

			if( input is DateTime )
			{
				return ( ( DateTime )input ).ToString( dateFormat );
			}

			if( input is string )
			{
				return "\"" + ( string )input + "\"";
			}
			if( input is bool )
			{
				return ( ( bool )input ) ? "true" : "false";
			}

			if( input is DataArray )
			{
				return ( ( DataArray )input ).ToString( dateFormat );
			}

			if( input is DataSet )
			{
				return ( ( DataSet )input ).ToString( dateFormat );
			}

			if( input is DataSetRow )
			{
				return ( ( DataSetRow )input ).ToString( dateFormat );
			}

			if( input is DataFile )
			{
				return ( ( DataFile )input ).ToString();
			}

			if( input is Dictionary<string, object> )
			{
				List<string> values = new List<string>();
				foreach( var key in ( ( Dictionary<string, object> )input ).Keys )
				{
					values.Add( presentObjectAsString( ( ( Dictionary<string, object> )input )[key] ) );
				}
				return "Dictionary(keys=\"" + string.Join( ",", ( ( Dictionary<string, object> )input ).Keys.ToArray() ) + "\",values=\"" + string.Join( ",", values.ToArray() ) + "\")";
			}

			if( input is Int32 || input is Int16 || input is int || input is long || input is decimal || input is double || input is float )
			{
				return Convert.ToString( input, CultureInfo.InvariantCulture );
			}

			if( input.GetType().IsArray )
			{
				IList<object> values = new List<object>();
				foreach( var element in ( Array )input )
				{
					values.Add( presentObjectAsString( element, dateFormat ) );
				}
				return "[" + string.Join( ",", values.ToArray() ) + "]";
			}

			return input.ToString();
		}

		public static string convertToJSON( this object input )
		{
			if( input == null )
			{
				return "null";
			}

			if( input is string )
			{
				return "\"" + Regex.Replace( ( ( string )input ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ).Replace( "\r\n", "\\r\\n" ).Replace( "\r\n", "\\r\\n" ).Replace( "\n", "\\r\\n" ), @"[\u0000-\u001F]", m => "\\u" + ( ( int )m.Value[0] ).ToString( "x4" ) ) + "\"";
			}
			if( input is bool )
			{
				return ( ( bool )input ) ? "true" : "false";
			}
			// The value is milliseconds since the Unix epoch in quoted "/Date(ms)/" form, e.g.
			// 1970-01-02 00:00 gives "/Date(86400000)/". DateTime subtraction ignores Kind, so the
			// stored clock value is counted as if it were UTC.
			if( input is DateTime )
			{
				var epoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).ToUniversalTime();
				return "\"/Date(" + Math.Round( ( ( DateTime )input - epoch ).TotalMilliseconds, 0 ) + ")/\"";
			}

			if( input is DataArray )
			{
				return ( ( DataArray )input ).toJSON();
			}

			if( input is DataSet )
			{
				return ( ( DataSet )input ).toJSON();
			}

			if( input is DataSetRow )
			{
				return ( ( DataSetRow )input ).toJSON();
			}

			if( input is DataFile )
			{
				return ( ( DataFile )input ).toJSON();
			}

			if( input is Int32 || input is Int16 || input is int || input is long || input is decimal || input is double || input is float )
			{
				return Convert.ToString( input, CultureInfo.InvariantCulture );
			}

			if( input.GetType().IsArray )
			{
				IList<object> values = new List<object>();
				foreach( var element in ( Array )input )
				{
					values.Add( convertToJSON( element ) );
				}
				return "[" + string.Join( ", ", values.ToArray() ) + "]";
			}

			// Dictionaries are not handled, so they reach this throw like any other unlisted type.
			throw new Exception( "Object type \"" + input.GetType().ToString() + "\" cannot be converted to JSON" );
		}

		/// <summary>
		/// Converts KPA object to JSON which can be used as Javascript's straight object.
		/// </summary>
		public static string convertToJavascript( this object input )
		{
			if( input == null )
			{
				return "null";
			}

			if( input is string )
			{
				return "\"" + Regex.Replace( ( ( string )input ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ).Replace( "\r\n", "\\r\\n" ).Replace( "\r\n", "\\r\\n" ).Replace( "\n", "\\r\\n" ), @"[\u0000-\u001F]", m => "\\u" + ( ( int )m.Value[0] ).ToString( "x4" ) ) + "\"";
			}
			if( input is bool )
			{
				return ( ( bool )input ) ? "true" : "false";
			}
			if( input is DateTime )
			{
				var epoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).ToUniversalTime();
				return "new Date(" + Math.Round( ( ( DateTime )input - epoch ).TotalMilliseconds, 0 ) + ")";
			}

			if( input is DataArray )
			{
				return ( ( DataArray )input ).toJavascript();
			}

			if( input is DataSet )
			{
				return ( ( DataSet )input ).toJavascript();
			}

			if( input is DataSetRow )
			{
				return ( ( DataSetRow )input ).toJavascript();
			}

			if( input is DataFile )
			{
				return ( ( DataFile )input ).toJavascript();
			}

			if( input is Int32 || input is Int16 || input is int || input is long || input is decimal || input is double || input is float )
			{
				return Convert.ToString( input, CultureInfo.InvariantCulture );
			}

			if( input.GetType().IsArray )
			{
				IList<object> values = new List<object>();
				foreach( var element in ( Array )input )
				{
					values.Add( convertToJavascript( element ) );
				}
				return "[" + string.Join( ", ", values.ToArray() ) + "]";
			}

			throw new Exception( "Object type \"" + input.GetType().ToString() + "\" cannot be converted to Javascript" );
		}

		/// <summary>
		/// Comparator for sorting: nulls sort first and two nulls are equal. Strings use
		/// culture-sensitive CompareTo; the Int16, Int32 and Int64 types compare with each other as
		/// long values, e.g. (short)3 against 5L gives -1. Types that pass the checks but have no
		/// branch below, such as bool or float, compare as 0.
		/// </summary>
		public static int compareObjects( object sortValueA, object sortValueB )
		{
			if( sortValueA == null && sortValueB == null )
			{
				return 0;
			}
			if( sortValueA == null )
			{
				return -1;
			}
			if( sortValueB == null )
			{
				return 1;
			}

			// A primitive first value needs a second value with the same simplified type name, so
			// an int against a double throws; a non-primitive first value needs exactly the same
			// type.
			if( sortValueA.GetType().IsPrimitive && convertToSimplifiedTypes( sortValueA.GetType().Name ) != convertToSimplifiedTypes( sortValueB.GetType().Name ) )
			{
				throw new Exception( "Values cannot be compared as values are of different types \"" + sortValueA.GetType() + "\" and \"" + sortValueB.GetType() + "\"" );
			}
			if( !sortValueA.GetType().IsPrimitive && sortValueA.GetType() != sortValueB.GetType() )
			{
				throw new Exception( "Values cannot be compared as values are of different types \"" + sortValueA.GetType() + "\" and \"" + sortValueB.GetType() + "\"" );
			}
			if( sortValueA is string )
			{
				return ( ( string )sortValueA ).CompareTo( ( string )sortValueB );
			}
			if( sortValueA is int || sortValueA is Int16 || sortValueA is Int32 || sortValueA is Int64 )
			{
				return Convert.ToInt64( sortValueA, CultureInfo.InvariantCulture ).CompareTo( Convert.ToInt64( sortValueB, CultureInfo.InvariantCulture ) );
			}
			if( sortValueA is decimal )
			{
				return Convert.ToDecimal( sortValueA, CultureInfo.InvariantCulture ).CompareTo( Convert.ToDecimal( sortValueB, CultureInfo.InvariantCulture ) );
			}
			if( sortValueA is double )
			{
				return Convert.ToDouble( sortValueA, CultureInfo.InvariantCulture ).CompareTo( Convert.ToDouble( sortValueB, CultureInfo.InvariantCulture ) );
			}
			if( sortValueA is DateTime )
			{
				return ( ( DateTime )sortValueA ).CompareTo( ( DateTime )sortValueB );
			}

			return 0;
		}
	}
}
