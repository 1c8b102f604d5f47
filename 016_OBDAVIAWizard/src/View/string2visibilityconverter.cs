/*
 * Maps a bound string to Visible when it has text and to Collapsed when it is null or empty; a
 * non-string value makes the cast throw.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OBDAVIAWizard.View
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class String2VisibilityConverter : ViewModel.ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !String.IsNullOrEmpty((string)value) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
