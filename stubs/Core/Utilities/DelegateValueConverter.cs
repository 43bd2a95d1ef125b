// Stand-in for the maker's core library: a value converter made of two delegates. Written from its callers in src/.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Infragistics
{
	/// <summary>An <see cref="IValueConverter"/> that calls the given delegates.</summary>
	public class DelegateValueConverter : IValueConverter
	{
		private readonly Func<object, Type, object, CultureInfo, object> _convert;
		private readonly Func<object, Type, object, CultureInfo, object> _convertBack;

		public DelegateValueConverter(Func<object, Type, object, CultureInfo, object> convert, Func<object, Type, object, CultureInfo, object> convertBack)
		{
			CoreUtilities.ValidateNotNull(convert, "convert");
			_convert = convert;
			_convertBack = convertBack;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return _convert(value, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (_convertBack == null)
				throw new NotSupportedException();

			return _convertBack(value, targetType, parameter, culture);
		}
	}
}
