/*
 * WPF binding converters for the wizard views, all derived from ConverterBase. The attachment
 * converters treat a string starting with Literals.FIELD_QUOT as a merge-field expression and any
 * other string as a file path, then report its name, full path, byte count or readable size. The
 * other converters map bools to Visibility or FontWeight, field names to indexes, log levels to
 * names, secrets to asterisks, and arrays or Params to flags. Static Check helpers let non-binding
 * code reuse the same tests.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using REx = OBDAVIAWizard.Properties.Resources;

namespace OBDAVIAWizard.ViewModel
{
[ValueConversion(typeof(string), typeof(int))]
public class FieldName2IndexConverter: ConverterBase
{
public string[] FieldNames { get; set; }
/// <summary>
/// Linear search where an unknown name maps to 0, the same as the first field.
/// </summary>
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var fieldName = (string) value;
for (int i = 0; i < FieldNames.Count(); i++)
if (fieldName == FieldNames[i])
return i;
return 0;
}
public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var i = (int) value;
// An index outside FieldNames, such as -1, throws IndexOutOfRangeException.
return FieldNames[i];
}
}

/// <summary>
/// Function or Path to File into file name
/// </summary>
[ValueConversion(typeof(string), typeof(string))]
public class Attachment2NameConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var path = (string) value;
// Merge-field expressions are returned unchanged because they name no file yet.
if (path.StartsWith(Literals.FIELD_QUOT))
return path;
// FileInfo.Name takes the last path segment, so "C:\a\b.pdf" gives "b.pdf" without needing the
// file to exist.
return new FileInfo(path).Name;
}
}
/// <summary>
/// Function or Path to File into file path
/// </summary>
[ValueConversion(typeof(string), typeof(string))]
public class Attachment2PathConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var path = (string) value;
if (path.StartsWith(Literals.FIELD_QUOT))
return REx.DependsOnMergeField ;
return new FileInfo(path).FullName;
}
}
/// <summary>
/// Function or Path to File into file size in bytes
/// </summary>
[ValueConversion(typeof(string), typeof(long))]
public class Attachment2BytesConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var path = (string) value;
// -2 marks a merge field and -1 a missing file, which keeps both apart from real lengths of 0 or
// more.
if (path.StartsWith(Literals.FIELD_QUOT))
return -2;
var fl = new FileInfo(path);
return fl.Exists ? fl.Length : -1;
}
}
/// <summary>
/// Function or Path to File into file size string
/// </summary>
[ValueConversion(typeof(string), typeof(string))]
public class Attachment2SizeConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var path = (string)value;
if (path.StartsWith(Literals.FIELD_QUOT))
return REx.DependsOnMergeField;
var fl = new FileInfo(path);
if (!fl.Exists)
return REx.FileNotFound;
var bytes = fl.Length;
// Integer division truncates: 1536 bytes gives "1 KB", 1048575 gives "1023 KB", and 1048576 gives
// "1 MB".
if (1024 <= bytes)
if (1048576 <= bytes)
return string.Format("{0} MB", bytes / 1048576);
else
return string.Format("{0} KB", bytes / 1024);
else
return string.Format("{0} B", bytes);
}
}
/// <summary>
/// Convert from bool to Visibility.
/// </summary>
[ValueConversion(typeof(bool), typeof(Visibility))]
public class Bool2VisibilityConverter: ConverterBase
{
/// <summary>
/// _trueVal starts as Visibility.Visible, the enum's default, while false collapses by default.
/// </summary>
private Visibility _falseVal = Visibility.Collapsed, _trueVal;
public Visibility FalseValue
{
get { return _falseVal; }
set { _falseVal = value; }
}
public Visibility TrueValue
{
get { return _trueVal; }
set { _trueVal = value; }
}
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
return (bool)value ? this.TrueValue : this.FalseValue;
}
public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
// Any visibility other than TrueValue reads back as false, so with the defaults Hidden and
// Collapsed both give false.
return (Visibility)value == this.TrueValue;
}
}
[ValueConversion(typeof(string), typeof(bool))]
public class String2NonEmptyConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
// Both null and "" give false.
return !string.IsNullOrEmpty((string)value);
}
}
[ValueConversion(typeof(Icon), typeof(ImageSource))]
public class Icon2ImageSourceConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
return ((Icon)value).ToImageSource();
}
}
[ValueConversion(typeof(OBDAVIALogLevel), typeof(string))]
public class LogLevel2NameConverter: ConverterBase
{
/// <summary>
/// Lists every defined OBDAVIALogLevel in enum order.
/// </summary>
public static OBDAVIALogLevel[] GetLogLevels() { return (OBDAVIALogLevel[]) Enum.GetValues(typeof (OBDAVIALogLevel)); }

public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
// Enum.GetName returns null for a value the enum does not define.
return Enum.GetName(typeof(OBDAVIALogLevel), value);
}
public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var s = (string) value;
// The comparison is case-sensitive against the declared names.
foreach (var v in GetLogLevels())
if (s == Enum.GetName(typeof (OBDAVIALogLevel), v))
return v;
// Unrecognised names fall back to OBDAVIALogLevel.None.
return OBDAVIALogLevel.None;
}
}
[ValueConversion(typeof(bool), typeof(FontWeight))]
public class Bool2FontWeightConverter: ConverterBase
{
private FontWeight _falseVal = FontWeights.Normal, _trueVal = FontWeights.Bold;
public FontWeight FalseValue
{
get { return _falseVal; }
set { _falseVal = value; }
}

public FontWeight TrueValue
{
get { return _trueVal; }
set { _trueVal = value; }
}

public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
return (bool) value ? this.TrueValue : this.FalseValue;
}

public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
// Only an exact match with TrueValue reads back as true.
return (FontWeight) value == this.TrueValue;
}
}

[ValueConversion(typeof(string), typeof(string))]
public class MaskedStringConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
var s = (string) value;
// Masks by length, so "abc" shows as "***", while null or empty shows the NotSet resource text.
return string.IsNullOrEmpty(s)
? REx.NotSet
: new string('*', s.Length);
}
}

/// <summary>
/// Convert from Array to bool.
/// </summary>
[ValueConversion(typeof(Array), typeof(bool))]
public class Array2NotEmptyConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
return Check(value);
}

/// <summary>
/// Null or a zero-length array gives false; a value that is not an array throws
/// InvalidCastException.
/// </summary>
public static bool Check(object value)
{
return (null != value && 0 < ((Array)value).Length);
}
}
/// <summary>
/// Convert from Params to bool.
/// </summary>
[ValueConversion(typeof(Params), typeof(bool))]
public class Params2KeepEmptyConverter: ConverterBase
{
public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
return Check((Params) value);
}

public static bool Check(Params opts)
{
// True only when the attached document is not used as the message text and no RTF body template is
// present.
return !opts.UseAttachedDocAsMsgText && !Array2NotEmptyConverter.Check(opts.RtfBodyTpl);
}
}
}
