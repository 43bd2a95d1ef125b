// Stand-in for the maker's schedules core library: time zone tokens and their provider, over .NET's TimeZoneInfo. Written from its callers in src/.
using System;
using System.Collections.Generic;

namespace Infragistics.Controls.Schedules
{
	#region TimeZoneToken

	/// <summary>Stands for a time zone; converts dates between UTC and the zone's local time.</summary>
	public class TimeZoneToken
	{
		private readonly TimeZoneInfo _timeZone;

		internal TimeZoneToken(TimeZoneInfo timeZone)
		{
			_timeZone = timeZone;
		}

		/// <summary>Converts a UTC date (a date of kind Local is first made UTC) to the zone's time. The extreme dates stand for open ends and stay.</summary>
		public DateTime ConvertFromUtc(DateTime utcDate)
		{
			if (utcDate == DateTime.MinValue || utcDate == DateTime.MaxValue)
				return DateTime.SpecifyKind(utcDate, DateTimeKind.Unspecified);

			if (utcDate.Kind == DateTimeKind.Local)
				utcDate = utcDate.ToUniversalTime();

			TimeSpan offset = _timeZone.GetUtcOffset(DateTime.SpecifyKind(utcDate, DateTimeKind.Utc));
			return Shift(utcDate, offset, DateTimeKind.Unspecified);
		}

		/// <summary>Converts a time of the zone to UTC (a date of kind Utc is returned as is). A time skipped by a daylight saving change uses the standard offset.</summary>
		public DateTime ConvertToUtc(DateTime localDate)
		{
			if (localDate.Kind == DateTimeKind.Utc)
				return localDate;

			if (localDate == DateTime.MinValue || localDate == DateTime.MaxValue)
				return DateTime.SpecifyKind(localDate, DateTimeKind.Utc);

			TimeSpan offset = _timeZone.GetUtcOffset(DateTime.SpecifyKind(localDate, DateTimeKind.Unspecified));
			return Shift(localDate, offset.Negate(), DateTimeKind.Utc);
		}

		private static DateTime Shift(DateTime date, TimeSpan offset, DateTimeKind kind)
		{
			long ticks = Math.Max(DateTime.MinValue.Ticks, Math.Min(DateTime.MaxValue.Ticks, date.Ticks + offset.Ticks));
			return new DateTime(ticks, kind);
		}

		public override string ToString()
		{
			return _timeZone.Id;
		}
	}

	#endregion // TimeZoneToken

	#region TimeZoneInfoProvider

	/// <summary>Hands out one <see cref="TimeZoneToken"/> per time zone of the system, found by its id.</summary>
	public class TimeZoneInfoProvider : PropertyChangeNotifier
	{
		private static TimeZoneInfoProvider _defaultProvider;

		private readonly Dictionary<string, TimeZoneToken> _tokens = new Dictionary<string, TimeZoneToken>(StringComparer.OrdinalIgnoreCase);
		private TimeZoneToken _localToken;

		/// <summary>The provider used when none is set.</summary>
		public static TimeZoneInfoProvider DefaultProvider
		{
			get { return _defaultProvider ?? (_defaultProvider = new TimeZoneInfoProvider()); }
		}

		/// <summary>The token of the machine's local time zone.</summary>
		public TimeZoneToken LocalToken
		{
			get
			{
				if (_localToken == null)
				{
					TimeZoneInfo local = TimeZoneInfo.Local;
					_tokens[local.Id] = _localToken = new TimeZoneToken(local);
				}

				return _localToken;
			}
		}

		/// <summary>Changes when the tokens handed out change; this provider's do not.</summary>
		public int Version
		{
			get { return 0; }
		}

		/// <summary>Returns the token of the system time zone with the id; false when there is none.</summary>
		public bool TryGetTimeZoneToken(string id, out TimeZoneToken token)
		{
			token = null;

			if (string.IsNullOrEmpty(id))
				return false;

			if (this.LocalToken != null && _tokens.TryGetValue(id, out token))
				return true;

			TimeZoneInfo timeZone;

			try
			{
				timeZone = TimeZoneInfo.FindSystemTimeZoneById(id);
			}
			catch (TimeZoneNotFoundException)
			{
				return false;
			}
			catch (InvalidTimeZoneException)
			{
				return false;
			}

			_tokens[id] = token = new TimeZoneToken(timeZone);
			return true;
		}
	}

	#endregion // TimeZoneInfoProvider
}
