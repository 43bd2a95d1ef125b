/*
 * Wraps a TypeConverter as a binding IValueConverter, picking the direction from the target type,
 * with a null descriptor context passed either way. For example, with _type set to DateTime, a
 * DateTime target goes through ConvertFrom and a string target through ConvertTo, whether Convert
 * or ConvertBack is called.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;

namespace Infragistics.Controls.Schedules
{
	internal class TypeConverterToConverter : IValueConverter
	{
		private Type _type;
		private TypeConverter _tc;

		internal TypeConverterToConverter(Type type, TypeConverter tc)
		{
			// Both a type and a converter are required; the null checks run before anything is
			// stored.
			Infragistics.CoreUtilities.ValidateNotNull(type);
			Infragistics.CoreUtilities.ValidateNotNull(tc);
			
			_type = type;
			_tc = tc;
		}

		private object ConvertHelper(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (_type == targetType)
				return _tc.ConvertFrom(null, culture, value);

			return _tc.ConvertTo(null, culture, value, targetType);
		}

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return this.ConvertHelper(value, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return this.ConvertHelper(value, targetType, parameter, culture);
		}

		#endregion
	}
}
