// Stand-in for the maker's schedules core library: date and time ranges, their combination and item positions. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Infragistics
{
	#region DateRange

	/// <summary>A range of dates and times; <see cref="Contains"/> includes the end, the "Exclusive" members do not.</summary>
	[TypeConverter(typeof(DateRangeConverter))]
	public struct DateRange : IEquatable<DateRange>
	{
		private DateTime _start;
		private DateTime _end;

		public DateRange(DateTime date)
			: this(date, date)
		{
		}

		public DateRange(DateTime start, DateTime end)
		{
			_start = start;
			_end = end;
		}

		public DateTime Start
		{
			get { return _start; }
			set { _start = value; }
		}

		public DateTime End
		{
			get { return _end; }
			set { _end = value; }
		}

		/// <summary>The whole span of <see cref="DateTime"/>.</summary>
		public static DateRange Infinite
		{
			get { return new DateRange(DateTime.MinValue, DateTime.MaxValue); }
		}

		public bool IsEmpty
		{
			get { return _start == _end; }
		}

		/// <summary>Swaps the ends when the end comes before the start.</summary>
		public void Normalize()
		{
			if (_end < _start)
			{
				DateTime temp = _start;
				_start = _end;
				_end = temp;
			}
		}

		public bool Contains(DateTime date)
		{
			return date >= _start && date <= _end;
		}

		public bool ContainsExclusive(DateTime date)
		{
			return date >= _start && date < _end;
		}

		/// <summary>True when the ranges share more than an end point.</summary>
		public bool IntersectsWithExclusive(DateRange range)
		{
			return _start < range._end && range._start < _end;
		}

		/// <summary>Makes this range the part it shares with <paramref name="range"/> (empty at the nearer end when none); returns whether they meet.</summary>
		public bool Intersect(DateRange range)
		{
			DateTime start = _start > range._start ? _start : range._start;
			DateTime end = _end < range._end ? _end : range._end;

			if (end < start)
			{
				_start = _end = start > _end ? _end : start;
				return false;
			}

			_start = start;
			_end = end;
			return true;
		}

		/// <summary>Returns the ranges of all the lists, sorted and with the overlapping or touching ones merged.</summary>
		public static DateRange[] CombineRanges(IEnumerable<ICollection<DateRange>> rangeLists)
		{
			return Combine(rangeLists.Where(l => l != null).SelectMany(l => l));
		}

		internal static DateRange[] Combine(IEnumerable<DateRange> ranges)
		{
			var sorted = ranges.Select(r => { r.Normalize(); return r; }).OrderBy(r => r._start).ToList();
			var result = new List<DateRange>(sorted.Count);

			foreach (DateRange range in sorted)
			{
				int last = result.Count - 1;

				if (last >= 0 && range._start <= result[last]._end)
				{
					if (range._end > result[last]._end)
						result[last] = new DateRange(result[last]._start, range._end);
				}
				else
					result.Add(range);
			}

			return result.ToArray();
		}

		public bool Equals(DateRange other)
		{
			return _start == other._start && _end == other._end;
		}

		public override bool Equals(object obj)
		{
			return obj is DateRange && this.Equals((DateRange)obj);
		}

		public override int GetHashCode()
		{
			return _start.GetHashCode() ^ (_end.GetHashCode() << 1);
		}

		public static bool operator ==(DateRange x, DateRange y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(DateRange x, DateRange y)
		{
			return !x.Equals(y);
		}

		public override string ToString()
		{
			return DateRangeConverter.ToText(this);
		}
	}

	#endregion // DateRange

	#region DateRangeConverter

	/// <summary>Converts a <see cref="DateRange"/> to and from "start,end" (a single date gives an empty range).</summary>
	public class DateRangeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;

			if (text == null)
				return base.ConvertFrom(context, culture, value);

			string[] parts = text.Split(',');

			if (parts.Length < 1 || parts.Length > 2)
				throw new FormatException("A date range is written as 'start,end': " + text);

			DateTime start = ParseDate(parts[0], culture);
			return new DateRange(start, parts.Length == 2 ? ParseDate(parts[1], culture) : start);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is DateRange)
				return ToText((DateRange)value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		internal static string ToText(DateRange range)
		{
			return XmlConvert.ToString(range.Start, XmlDateTimeSerializationMode.RoundtripKind) + ","
				+ XmlConvert.ToString(range.End, XmlDateTimeSerializationMode.RoundtripKind);
		}

		private static DateTime ParseDate(string text, CultureInfo culture)
		{
			return DateTime.Parse(text.Trim(), culture ?? CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}
	}

	#endregion // DateRangeConverter

	#region TimeRange

	/// <summary>A range of times of day, as offsets from midnight.</summary>
	public struct TimeRange
	{
		private TimeSpan _start;
		private TimeSpan _end;

		public TimeRange(TimeSpan start, TimeSpan end)
		{
			_start = start;
			_end = end;
		}

		public TimeSpan Start
		{
			get { return _start; }
			set { _start = value; }
		}

		public TimeSpan End
		{
			get { return _end; }
			set { _end = value; }
		}

		/// <summary>Swaps the ends when the end comes before the start.</summary>
		public void Normalize()
		{
			if (_end < _start)
			{
				TimeSpan temp = _start;
				_start = _end;
				_end = temp;
			}
		}

		public override string ToString()
		{
			return _start + "-" + _end;
		}
	}

	#endregion // TimeRange
}

namespace Infragistics.Controls.Schedules
{
	#region AggregateTimeRange

	/// <summary>Collects date ranges and hands them back merged: sorted, with overlapping or touching ranges joined.</summary>
	public class AggregateTimeRange
	{
		private readonly List<DateRange> _ranges = new List<DateRange>();
		private DateRange[] _combined;

		/// <summary>Adds a range; empty ranges add nothing.</summary>
		public void Add(DateRange range)
		{
			if (range.IsEmpty)
				return;

			_ranges.Add(range);
			_combined = null;
		}

		public IList<DateRange> CombinedRanges
		{
			get { return _combined ?? (_combined = DateRange.Combine(_ranges)); }
		}
	}

	#endregion // AggregateTimeRange
}

namespace Infragistics.Controls.Primitives
{
	#region ItemPosition

	/// <summary>The position of an item along one axis: where it starts and how far it extends.</summary>
	public struct ItemPosition
	{
		private readonly double _start;
		private readonly double _extent;

		public ItemPosition(double start, double extent)
		{
			_start = start;
			_extent = extent;
		}

		public double Start
		{
			get { return _start; }
		}

		public double Extent
		{
			get { return _extent; }
		}

		public double End
		{
			get { return _start + _extent; }
		}
	}

	#endregion // ItemPosition
}
