/*
 * Turns values typed into a date cell into ManualDateTime values and back. ConvertFrom hands
 * strings to FromString, which tries these in order: the localized today and tomorrow words, a
 * weekday name, a bare day-of-month number, an optional exact format, and finally the culture's
 * general date parser. The first success wins. A parsed date with no time of day may then receive
 * a default time. Text that nothing parses is kept as a text-only ManualDateTime instead of
 * failing. ToString reverses this, returning stored text verbatim, an empty string for the empty
 * value, or the formatted date.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Provides a <see cref="TypeConverter"/> for the <see cref="ManualDateTime"/> struct.
	/// </summary>
	public class ManualDateTimeConverter : TypeConverter
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ManualDateTimeConverter"/> type.
		/// </summary>
		public ManualDateTimeConverter()
		{
		}
		#endregion //Constructor

		#region Base class overrides

		/// <summary>
		/// Determines whether this <see cref="TypeConverter"/> can convert 
		/// from a given type.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			// Nullable DateTime is accepted too, because a boxed nullable arrives in ConvertFrom
			// either as a plain DateTime or as null, and both are handled there.
			if ((Nullable.GetUnderlyingType(sourceType) ?? sourceType) == typeof(DateTime))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts from a string or a <see cref="DateTime"/> to a <see cref="ManualDateTime"/>.
		/// </summary>
		/// <param name="context">Describes the context information of a type.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> that specifies the conversion culture.</param>
		/// <param name="value">The <see cref="Object"/> to convert.</param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// don't convert back from our own type
			if (value is ManualDateTime)
				return value;

			// A null input becomes the empty ManualDateTime rather than an error.
			if (value == null)
				return new ManualDateTime();

			if (value is DateTime)
				return new ManualDateTime((DateTime)value);

			string strValue = value as string;

			// Strings go through FromString with no format, default time or time zone token, so
			// only the special words, weekday and day-of-month rules and the culture's own parsing
			// apply.
			if (strValue != null)
				return ManualDateTimeConverter.FromString(strValue, culture);

			throw new NotSupportedException();
		}

		/// <summary>
		/// Determines whether this <see cref="TypeConverter"/> can convert 
		/// to a given type.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			if ((Nullable.GetUnderlyingType(destinationType) ?? destinationType) == typeof(DateTime))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts from a <see cref="ManualDateTime"/> to a string or a <see cref="DateTime"/>.
		/// </summary>
		/// <param name="context">Describes the context information of a type.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> that specifies the conversion culture.</param>
		/// <param name="value">The <see cref="Object"/> to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		/// <returns></returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			CoreUtilities.ValidateNotNull(value, "value");
			CoreUtilities.ValidateNotNull(destinationType, "destinationType");

			if (value is ManualDateTime == false)
				throw new NotSupportedException();

			ManualDateTime dateTime = (ManualDateTime)value;

			// Both DateTime and DateTime? destinations return the Value property as is, without
			// any formatting.
			if ((Nullable.GetUnderlyingType(destinationType) ?? destinationType) == typeof(DateTime))
			{
				return dateTime.Value;
			}

			if (destinationType == typeof(string))
			{
				// A null format leaves the date's default pattern for the given culture.
				return ToString(dateTime, null, culture);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		} 
		#endregion //Base class overrides

		#region Internal Methods

		#region FromString

		/// <summary>
		/// Empty text yields the default ManualDateTime and a parsed date yields a date-valued
		/// instance. Any unparsed text, including null, is wrapped as entered so the user's input
		/// survives. The default time is applied only after a successful parse, so text wrappers
		/// never get one.
		/// </summary>
		internal static ManualDateTime FromString(string strValue, CultureInfo culture, string format = null, TimeSpan? defaultTime = null, TimeZoneToken localToken = null)
		{
			if (null != strValue)
			{
				if (0 == strValue.Length)
					return default(ManualDateTime);

				DateTime date;
				if (TryFromString(strValue, culture, format, defaultTime, out date, localToken))
				{
					AddDefaultTime(strValue, culture, defaultTime, ref date);

					return new ManualDateTime(date);
				}
			}

			// can't convert it, just wrap it
			return new ManualDateTime(strValue);
		}

		#endregion //FromString

		#region ToString

		internal static string ToString(ManualDateTime duration, string format = null, IFormatProvider formatProvider = null)
		{
			// Text and empty values never reach the date formatter; only a value-holding instance
			// has its Value unwrapped, so format applies to dates alone.
			switch (duration.Type)
			{
				case ManualValueType.Text:
					return duration.Text;

				case ManualValueType.Null:
					return string.Empty;
			}

			return duration.Value.Value.ToString(format, formatProvider);
		} 
		#endregion //ToString

		#endregion //Internal Methods

		#region Private Methods

		#region AddDefaultTime

		/// <summary>
		/// Adds defaultTime only when the parsed date sits exactly at midnight and the input did
		/// not spell out a time. For "5/3/2016" the single token parses to a real date, so the
		/// default time is added. For "5/3/2016 0:00" the token "0:00" parses with no date part, so
		/// midnight is kept as entered.
		/// </summary>
		private static void AddDefaultTime(string strValue, CultureInfo culture, TimeSpan? defaultTime, ref DateTime parsedDate)
		{
			if (parsedDate.TimeOfDay != TimeSpan.Zero)
				return;

			if (defaultTime == null || string.IsNullOrEmpty(strValue))
				return;

			var tokens = strValue.Split(new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			
			// if one of the tokens adds up to a valid date, we shouldn't 
			// add a default time of day to the specified time
			DateTime someDate;
			foreach (var token in tokens)
			{
				// NoCurrentDateDefault makes a time-only token such as "8:30" parse onto the first
				// day of year 1 instead of today, which is exactly what the check below detects.
				if (DateTime.TryParse(token, culture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault, out someDate))
				{
					if ((someDate).Date == DateTime.MinValue)
						return; 
				}
			}

			parsedDate = parsedDate.Add(defaultTime.Value);
		}

		#endregion //AddDefaultTime

		#region TryDayOfMonth

		/// <summary>
		/// Reads a bare positive integer as a day in the current month of the culture's calendar,
		/// at midnight. In a 30-day month "15" gives the 15th. "31" or "0" return false, so the
		/// later parsers in TryFromString still get the text.
		/// </summary>
		private static bool TryDayOfMonth(string strValue, CultureInfo culture, out DateTime date, TimeZoneToken localToken)
		{
			date = DateTime.MinValue;

			if (null == culture)
				culture = CultureInfo.CurrentCulture;

			int day;
			if (!int.TryParse(strValue, NumberStyles.Integer, culture, out day))
				return false;
			
			if (day <= 0)
				return false;

			var calendar = culture.Calendar;

			// The year and month come from the current time after ConvertFromOsLocal with
			// localToken, not from raw local time.
			var now = ProjectUtilities.ConvertFromOsLocal(DateTime.Now, localToken);
			var thisYear = calendar.GetYear(now);
			var thisMonth = calendar.GetMonth(now);

			if (day > calendar.GetDaysInMonth(thisYear, thisMonth))
				return false;

			date = calendar.ToDateTime(thisYear, thisMonth, day, 0, 0, 0, 0);
			return true;
		}

		#endregion //TryDayOfMonth
	
		#region TryDaysOfWeekStrings

		/// <summary>
		/// Matches a weekday name and returns the next date on that weekday, counting today itself,
		/// at midnight. Full names are tried before abbreviated and then shortest names.
		/// </summary>
		private static bool TryDaysOfWeekStrings(string strValue, CultureInfo culture, out DateTime date, TimeZoneToken localToken)
		{
			date = DateTime.MinValue;
			if (null == strValue)
				return false;

			strValue = strValue.Trim();
			if (strValue.Length == 0)
				return false;

			if (null == culture)
				culture = CultureInfo.CurrentCulture;

			DayOfWeek? day = null;

			// check day names first
			day = ManualDateTimeConverter.TryDaysOfWeekStringsImpl(strValue, culture.DateTimeFormat.DayNames);
			if (day == null)
			{
				// check abbreviated names next
				day = ManualDateTimeConverter.TryDaysOfWeekStringsImpl(strValue, culture.DateTimeFormat.AbbreviatedDayNames);
				if (day == null)
				{
					// then shortest names
					day = ManualDateTimeConverter.TryDaysOfWeekStringsImpl(strValue, culture.DateTimeFormat.ShortestDayNames);
					if (day == null)
					{
						return false;
					}
				}
			}

			var now = ProjectUtilities.ConvertFromOsLocal(DateTime.Now, localToken).Date;
			var thisDay = now.DayOfWeek;

			// the delta, in days
			var dayOfWeek = day.Value;
			// Adding 7 keeps the remainder non-negative. On a Wednesday (3), "Monday" (1) gives (7
			// + 1 - 3) % 7 = 5 days ahead, while "Wednesday" gives 0, meaning today.
			var delta = (7 + ((int)dayOfWeek - (int)thisDay)) % 7;
			date = now.AddDays(delta);
			return true;
		}

		/// <summary>
		/// The culture's day name arrays start at Sunday, so an array index doubles as the
		/// DayOfWeek value. Matching ignores case.
		/// </summary>
		private static DayOfWeek? TryDaysOfWeekStringsImpl(string strValue, string[] daysOfTheWeek)
		{
			for (int i = 0, n = daysOfTheWeek.Length; i < n; i++)
			{
				if (string.Equals(strValue, daysOfTheWeek[i], StringComparison.CurrentCultureIgnoreCase))
					return (DayOfWeek)i;
			}

			return null;
		}

		#endregion //TryDaysOfWeekStrings

		#region TryFromString

		/// <summary>
		/// The order matters. A bare number such as "12" is claimed as a day of month before the
		/// general parser could read it another way, and special words and weekday names are
		/// checked before any culture parsing. defaultTime is not used here; FromString applies it
		/// afterwards.
		/// </summary>
		private static bool TryFromString(string strValue, CultureInfo culture, string format, TimeSpan? defaultTime, out DateTime date, TimeZoneToken localToken)
		{
			if (TrySpecialStrings(strValue, culture, out date, localToken))
				return true;
			
			if (TryDaysOfWeekStrings(strValue, culture, out date, localToken))
				return true;
			
			if (TryDayOfMonth(strValue, culture, out date, localToken))
				return true;
			
			// if a format string was provided, try parsing with the format
			if (null != format)
			{
				// The exact format is only a preferred attempt; a failed match still falls through
				// to the general parser below.
				if (DateTime.TryParseExact(strValue, format, culture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out date))
					return true;
			}
			
			// AssumeLocal marks a string without zone information as local time.
			if (DateTime.TryParse(strValue, culture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out date))
				return true;
			
			return false;
		}

		#endregion //TryFromString

		#region TrySpecialStrings

		/// <summary>
		/// Compares the trimmed text, ignoring case, with the localized today and tomorrow tokens
		/// and returns that day at midnight. An empty or missing token is skipped, so it can never
		/// match.
		/// </summary>
		private static bool TrySpecialStrings(string strValue, CultureInfo culture, out DateTime date, TimeZoneToken localToken)
		{
			date = DateTime.MinValue;
			if (null == strValue)
				return false;

			strValue = strValue.Trim();
			if (strValue.Length == 0)
				return false;

			string strToken;

			// check for "Today", "Tomorrow"
			strToken = Project.GetString("DateTimeParseToken_Today");
			if (!string.IsNullOrEmpty(strToken) && string.Equals(strValue, strToken, StringComparison.CurrentCultureIgnoreCase))
			{
				date = ProjectUtilities.ConvertFromOsLocal(DateTime.Now, localToken).Date;
				return true;
			}

			strToken = Project.GetString("DateTimeParseToken_Tomorrow");
			if (!string.IsNullOrEmpty(strToken) && string.Equals(strValue, strToken, StringComparison.CurrentCultureIgnoreCase))
			{
				// A day is added to the current time before the ConvertFromOsLocal shift, and the
				// time part is then dropped.
				date = ProjectUtilities.ConvertFromOsLocal(DateTime.Now.AddDays(1), localToken).Date;
				return true;
			}

			return false;
		} 
		#endregion //TrySpecialStrings

		#endregion //Private Methods
	}
}
