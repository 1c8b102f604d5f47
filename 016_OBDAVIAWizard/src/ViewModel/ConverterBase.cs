using System;
using System.Globalization;
using System.Windows.Data;

namespace OBDAVIAWizard.ViewModel
{
    /// <summary>
    /// Base of the value converters: a converter that has no way back leaves ConvertBack alone.
    /// </summary>
    public abstract class ConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
