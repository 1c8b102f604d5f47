using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace OBDAVIAWizard.Localization
{
    /// <summary>
    ///     This conveter can be used in Binding to get key from first attribugte, localize it with args from parameter.
    /// </summary>
    public class BindingLocalizationConverter: IMultiValueConverter
    {
        #region IMultiValueConverter
        /// <summary>
        ///     Get localization key from values and find localization for it.
        /// </summary>
        /// <param name="values">Values of bound properties.</param>
        /// <param name="targetType">Type of binding target to get value.</param>
        /// <param name="parameter">Formatting parameters.</param>
        /// <param name="culture">Culture to localize for.</param>
        /// <returns>Object with localized value. May return value of unknown type (not even string).</returns>
        public Object Convert(Object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The key comes from values[1], so at least two bound values are needed. values[0] is
            // never read by this method.
            if (values == null  ||  values.Length < 2)
                return null;

            // A null key becomes an empty string and is looked up like any other key.
            String key = System.Convert.ToString(values[1] ?? "");

            // Localization
            Object result = LocalizationManager.Instance.Localize(key);

            if (result is String)
            {
                // A string parameter is not an IEnumerable<Object>, so it falls back to the bound
                // values after the key. For example, {x, "Key", "Ann"} gives args {"Ann"}.
                Object[] formatArgs = (parameter as IEnumerable<Object> ?? values.Skip(2)).ToArray();

                //Correct formatting params. 1 IEnumerable<Object> should be treated as array.
                if (formatArgs.Length == 1
                 && !(formatArgs[0] is String)
                 && formatArgs[0] is IEnumerable)
                    formatArgs = ((IEnumerable)formatArgs[0]).Cast<Object>().ToArray();

                // With no args the text is returned as is, so braces in it never reach
                // String.Format.
                if (formatArgs.Any())
                    return String.Format(result.ToString(), formatArgs);
            }
            // Non-string results such as icons, and null for an unknown key, pass through
            // unchanged.
            return result;
        }
        /// <summary>
        ///     Process data back. Not supported.
        /// </summary>
        /// <param name="value">Data to process back.</param>
        /// <param name="targetTypes">Types of source bindings to get values.</param>
        /// <param name="parameter">Parameters to convert data.</param>
        /// <param name="culture">Culture to convert data.</param>
        public Object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion IMultiValueConverter
    }
}
