/*
 * Scales decimals for display and back: a decimal becomes the string of itself times the factor
 * given at construction, and a string becomes the parsed number divided by that factor. Convert
 * and ConvertBack share one routine, so the target type alone picks the direction.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Globalization;

namespace Infragistics.Controls.Schedules.Primitives
{
    class DecimalValueConverter : IValueConverter
    {
        private decimal _toStringFactor;

        internal DecimalValueConverter(decimal toStringFactor)
        {
            _toStringFactor = toStringFactor;
        }

        /// <summary>
        /// Unhandled pairs, such as an int value or a double target, yield
        /// DependencyProperty.UnsetValue. Example with factor 100: 0.25m shows as "25.00", and "25"
        /// comes back as 0.25.
        /// </summary>
        private object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string))
            {
                if(value == null)
                    return null;
                else if (value is decimal)
                {
                    decimal v = (decimal)value;
                    v *= _toStringFactor;
                    // ToString with no arguments formats with the thread's current culture, not
                    // with the culture argument.
                    return v.ToString();
                }
            }
            else if (targetType == typeof(decimal) || targetType == typeof(decimal?))
            {
                if (value == null)
                {
                    return default(decimal?);
                }
                else if (value is string)
                {
                    var s = value as string;
                    // NumberStyles.Any accepts signs, thousands separators, currency symbols and
                    // exponents for the given culture; text that still fails to parse makes
                    // decimal.Parse throw rather than return UnsetValue.
                    return decimal.Parse(s, NumberStyles.Any, culture) / _toStringFactor;
                }
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
