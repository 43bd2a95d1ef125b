// Stand-in for the maker's schedules core library: its static helpers (listeners, errors, time zone conversions, small utilities). Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	public static class ScheduleUtilities
	{
		#region Strings

		// the strings of this library that its helpers look up
		private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
		{
			{ "LE_AppConfigError", "The data source is not configured correctly." },
			{ "LE_PropertyIsReadOnly", "The property is read-only." },
		};

		/// <summary>Returns the string with the id; the id itself when there is none.</summary>
		public static string GetString(string id)
		{
			string text;
			return id != null && _strings.TryGetValue(id, out text) ? text : id;
		}

		#endregion // Strings

		#region Listeners

		public static void AddListener(ITypedSupportPropertyChangeNotifications<object, string> notifier, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference = false)
		{
			if (notifier != null && listener != null)
				notifier.AddListener(listener, useWeakReference);
		}

		public static void RemoveListener(ITypedSupportPropertyChangeNotifications<object, string> notifier, ITypedPropertyChangeListener<object, string> listener)
		{
			if (notifier != null && listener != null)
				notifier.RemoveListener(listener);
		}

		/// <summary>Adds the listener to <paramref name="notifier"/> when it supports property-change notifications.</summary>
		public static void AddListenerHelper(object notifier, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			AddListener(notifier as ITypedSupportPropertyChangeNotifications<object, string>, listener, useWeakReference);
		}

		/// <summary>Moves the listener from the old value of <paramref name="member"/> to <paramref name="newValue"/>, which it stores.</summary>
		public static void ManageListenerHelper<T>(ref T member, T newValue, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference = false)
			where T : class
		{
			if (member == newValue)
				return;

			RemoveListener(member as ITypedSupportPropertyChangeNotifications<object, string>, listener);
			member = newValue;
			AddListener(newValue as ITypedSupportPropertyChangeNotifications<object, string>, listener, useWeakReference);
		}

		/// <summary>As <see cref="ManageListenerHelper"/>, for members of any reference type.</summary>
		public static void ManageListenerHelperObj<T>(ref T member, T newValue, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
			where T : class
		{
			ManageListenerHelper(ref member, newValue, listener, useWeakReference);
		}

		/// <summary>
		/// Tells the listener that the dependency property of <paramref name="d"/> changed; when <paramref name="hookIntoNewSubObject"/>
		/// is true, first moves the listener from the old value to the new one.
		/// </summary>
		public static void NotifyListenersHelper(DependencyObject d, DependencyPropertyChangedEventArgs e, ITypedPropertyChangeListener<object, string> listener, bool hookIntoNewSubObject, bool useWeakReference)
		{
			if (listener == null)
				return;

			if (hookIntoNewSubObject)
			{
				RemoveListener(e.OldValue as ITypedSupportPropertyChangeNotifications<object, string>, listener);
				AddListener(e.NewValue as ITypedSupportPropertyChangeNotifications<object, string>, listener, useWeakReference);
			}

			listener.OnPropertyValueChanged(d, e.Property.Name, null);
		}

		#endregion // Listeners

		#region Errors

		/// <summary>Returns the blocking or critical errors in <paramref name="error"/> (a list error is searched): null for none, the error for one, otherwise a list error.</summary>
		public static DataErrorInfo FindBlockingErrors(DataErrorInfo error)
		{
			var found = new List<DataErrorInfo>();
			FindBlockingErrors(error, found);
			return DataErrorInfo.CreateFromList(found);
		}

		private static void FindBlockingErrors(DataErrorInfo error, List<DataErrorInfo> found)
		{
			if (error == null)
				return;

			if (error.ErrorList != null)
			{
				foreach (DataErrorInfo item in error.ErrorList)
					FindBlockingErrors(item, found);
			}
			else if (error.Severity >= ErrorSeverity.BlockingError)
				found.Add(error);
		}

		/// <summary>Returns a blocking error whose text is the string with the id.</summary>
		public static DataErrorInfo CreateBlockingFromId(object context, string id)
		{
			return new DataErrorInfo(GetString(id)) { Context = context, Severity = ErrorSeverity.BlockingError };
		}

		public static void LogDebuggerError(string category, DataErrorInfo error)
		{
			if (error != null && CoreUtilities.IsDebuggerLogging())
				CoreUtilities.DebuggerLog(0, category, error + Environment.NewLine);
		}

		#endregion // Errors

		#region Dates

		/// <summary>Converts a UTC date to the token's time zone; a null token leaves it as is.</summary>
		public static DateTime ConvertFromUtc(TimeZoneToken token, DateTime utcDate)
		{
			return token != null ? token.ConvertFromUtc(utcDate) : utcDate;
		}

		public static DateRange ConvertFromUtc(TimeZoneToken token, DateRange utcRange)
		{
			return new DateRange(ConvertFromUtc(token, utcRange.Start), ConvertFromUtc(token, utcRange.End));
		}

		/// <summary>Converts a date of the token's time zone to UTC; a null token leaves it as is.</summary>
		public static DateTime ConvertToUtc(TimeZoneToken token, DateTime localDate)
		{
			return token != null ? token.ConvertToUtc(localDate) : localDate;
		}

		public static DateRange ConvertToUtc(TimeZoneToken token, DateRange localRange)
		{
			return new DateRange(ConvertToUtc(token, localRange.Start), ConvertToUtc(token, localRange.End));
		}

		/// <summary>Returns the last instant before an exclusive end.</summary>
		public static DateTime GetNonInclusiveEnd(DateTime end)
		{
			return end > DateTime.MinValue ? end.AddTicks(-1) : end;
		}

		public static DateTime SpecifyKindUtc(DateTime date)
		{
			return DateTime.SpecifyKind(date, DateTimeKind.Utc);
		}

		#endregion // Dates

		#region Misc

		/// <summary>The culture of stored text values.</summary>
		public static CultureInfo ParseCulture
		{
			get { return CultureInfo.InvariantCulture; }
		}

		public static List<T> GetEnumValues<T>()
			where T : struct
		{
			return Enum.GetValues(typeof(T)).Cast<T>().ToList();
		}

		public static T Max<T>(T x, T y)
			where T : IComparable<T>
		{
			return x.CompareTo(y) >= 0 ? x : y;
		}

		public static T Min<T>(T x, T y)
			where T : IComparable<T>
		{
			return x.CompareTo(y) <= 0 ? x : y;
		}

		/// <summary>Joins the items' texts (their ToString when <paramref name="toString"/> is null) with the separator.</summary>
		public static string BuildList<T>(IEnumerable<T> items, string separator, Func<T, string> toString)
		{
			return string.Join(separator, items.Select(i => toString != null ? toString(i) : Convert.ToString(i, CultureInfo.CurrentCulture)));
		}

		/// <summary>Registers how the working hours, days of the week and recurrences are written to and read from XML.</summary>
		public static void RegisterSerializerInfos(ObjectSerializer serializer)
		{
			CoreUtilities.ValidateNotNull(serializer, "serializer");

			serializer.RegisterReflectionSerializationInfo(typeof(ScheduleDaysOfWeek));
			serializer.RegisterReflectionSerializationInfo(typeof(ScheduleDayOfWeek));
			serializer.RegisterReflectionSerializationInfo(typeof(DaySettings));
			serializer.RegisterInfo(typeof(WorkingHoursCollection), new CollectionSerializationInfo<WorkingHoursCollection, TimeRange>());
			serializer.RegisterReflectionSerializationInfo(typeof(TimeRange));
			serializer.RegisterInfo(typeof(DateRecurrence), new DateRecurrenceSerializationInfo());

			foreach (Type ruleType in DateRecurrenceSerializationInfo.RuleTypes)
				serializer.RegisterReflectionSerializationInfo(ruleType);
		}

		#endregion // Misc
	}
}
