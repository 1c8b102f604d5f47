using System;
using System.Globalization;
using System.Windows.Data;

namespace QualeVex.Core.Views
{
    /// <summary>
    /// Checks a radio button when the bound enum value has the name given as the parameter, and sets
    /// that value when the button is checked.
    /// </summary>
    internal class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value != null && value.ToString() == parameter as string;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
    }
}
