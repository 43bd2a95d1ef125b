/*
 * Checks the timescale. A manager ties bands of time units to a pixel width and an anchor date,
 * and from them works out the visible range and each band's intervals. It scrolls by lines, large
 * steps or to a given date. Intervals are counted from the anchor, so one date can fall into
 * different intervals for different anchors and unit counts. Further tests cover the XML round
 * trip, stepping by thirds of months, and the labels shown for an interval.
 */
using System;
using System.Globalization;
using System.Linq;
using Infragistics;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;
using Xunit;

namespace XamGantt.Tests
{
	// U7 Timescale
	public class TimescaleTests
	{
		// 10 pixels per day
		private const double TicksPerPixel = TimeSpan.TicksPerDay / 10.0;

		/// <summary>
		/// Parses with the invariant culture, so "2024-01-10" always means the 10th of January.
		/// </summary>
		private static DateTime D(string text)
		{
			return DateTime.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds a manager over a new timescale that holds the bands in the order given, with the
		/// anchor and first weekday supplied and the culture fixed to invariant.
		/// </summary>
		private static TimescaleManager CreateManager(string anchor, DayOfWeek firstDayOfWeek, params TimescaleBand[] bands)
		{
			var timescale = new Timescale();

			foreach (var band in bands)
				timescale.Bands.Add(band);

			return new TimescaleManager
			{
				Timescale = timescale,
				AnchorDate = D(anchor),
				TimescaleInfo = new TimescaleInfo(firstDayOfWeek, null, CultureInfo.InvariantCulture),
			};
		}

		[Fact]
		public void BandsFollowTheVisibleRangeAsTheScrollInfoScrolls()
		{
			var days = new TimescaleBand { Unit = TimescaleUnit.Days };
			var manager = CreateManager("2024-01-10", DayOfWeek.Monday, new TimescaleBand { Unit = TimescaleUnit.Weeks }, days);
			// The data object follows the manager and its bands, so later scrolling and a changed
			// unit count show up in VisibleBands without rebuilding it.
			var data = new TimescaleData(manager.Timescale, manager);

			// 100 pixels show 10 days, starting with the day before the anchor
			manager.InitializeExtents(100, TicksPerPixel);
			Assert.Equal(new DateRange(D("2024-01-09"), D("2024-01-19")), manager.VisibleDateRange);
			// With Monday as the first weekday, the weeks that hold days 9 to 19 are 8–15 and
			// 15–22. The day band has one interval per visible day, the last being 18–19.
			Assert.Equal(new[] { new DateRange(D("2024-01-08"), D("2024-01-15")), new DateRange(D("2024-01-15"), D("2024-01-22")) }, data.VisibleBands[0].Intervals);
			Assert.Equal(10, data.VisibleBands[1].Intervals.Count);
			Assert.Equal(new DateRange(D("2024-01-18"), D("2024-01-19")), data.VisibleBands[1].Intervals[9]);

			// a line is a day (the smallest band), a large step the first visible week (the top band): 70 pixels
			manager.ScrollInfo.Scroll(ScrollInfoAmount.LineDown);
			// One line is one day, or 10 pixels, so the range moves from 9–19 to 10–20.
			Assert.Equal(new DateRange(D("2024-01-10"), D("2024-01-20")), manager.VisibleDateRange);
			manager.ScrollInfo.Scroll(ScrollInfoAmount.LargeIncrement);
			// The first visible week is 8–15, seven days or 70 pixels, so 10–20 becomes 17–27 and
			// the day band now starts on the 17th.
			Assert.Equal(new DateRange(D("2024-01-17"), D("2024-01-27")), manager.VisibleDateRange);
			Assert.Equal(D("2024-01-17"), data.VisibleBands[1].Intervals[0].Start);

			// a band of two days counts its intervals from the anchor date
			days.UnitCount = 2;
			// Pairs counted from the 10th fall on 10, 12, 14 and 16, so the 17th lies in 16–18.
			// Pairs starting on the 16th through the 26th cover 17–27, which is six intervals.
			Assert.Equal(new DateRange(D("2024-01-16"), D("2024-01-18")), data.VisibleBands[1].Intervals[0]);
			Assert.Equal(6, data.VisibleBands[1].Intervals.Count);
		}

		[Fact]
		public void VisibleRangeIsSetByRangeOrByScrollingToADate()
		{
			var manager = CreateManager("2024-01-10", DayOfWeek.Sunday, new TimescaleBand { Unit = TimescaleUnit.Days });

			// with an infinite width the length of the range asked for is kept
			manager.SetVisibleDateRange(new DateRange(D("2024-01-06"), D("2024-01-01")));
			manager.InitializeExtents(double.PositiveInfinity, TicksPerPixel);
			Assert.Equal(new DateRange(D("2024-01-01"), D("2024-01-06")), manager.VisibleDateRange);

			// scrolling to a date as the last one puts the end of its day at the right edge
			manager.InitializeExtents(100, TicksPerPixel);
			manager.ScrollTo(D("2024-01-20 10:00"), false);
			// One hundred pixels show ten days, and ten days ending at midnight after the 20th
			// start on the 11th.
			Assert.Equal(new DateRange(D("2024-01-11"), D("2024-01-21")), manager.VisibleDateRange);
			// Passing true puts the start of the date's day at the left edge instead, so the ten
			// days run 20–30.
			manager.ScrollTo(D("2024-01-20 10:00"), true);
			Assert.Equal(new DateRange(D("2024-01-20"), D("2024-01-30")), manager.VisibleDateRange);
		}

		[Fact]
		public void TimescaleKeepsItsBandsInItsXmlForm()
		{
			var timescale = new Timescale { Scale = 150 };
			timescale.Bands.Add(new TimescaleBand { Unit = TimescaleUnit.Weeks, Format = "W{2}" });
			timescale.Bands.Add(new TimescaleBand { Unit = TimescaleUnit.Hours, UnitCount = 6 });

			// The copy is rebuilt from the XML text alone, so scale, units, counts and formats
			// must all survive the round trip.
			var copy = Timescale.FromXml(Timescale.ToXml(timescale));

			Assert.Equal(150, copy.Scale);
			// A count of one is left out of a band's text, so the weeks band reads "Weeks" while
			// the other reads "6 Hours".
			Assert.Equal(new[] { "Weeks", "6 Hours" }, copy.Bands.Select(b => b.ToString()));
			Assert.Equal("W{2}", ((TimescaleBand)copy.Bands[0]).Format);
			// The six-hour band has the shorter interval of the two, so it is the smallest band.
			Assert.Same(copy.Bands[1], copy.SmallestIntervalBand);
			// Blank XML gives no timescale, and a scale or unit count of zero is refused.
			Assert.Null(Timescale.FromXml(" "));
			Assert.Throws<ArgumentOutOfRangeException>(() => copy.Scale = 0);
			Assert.Throws<ArgumentOutOfRangeException>(() => new TimescaleBand { UnitCount = 0 });
		}

		[Theory]
		[InlineData(TimescaleUnit.Days, 1, "2024-01-10 15:30", "2024-01-10", DayOfWeek.Sunday, "2024-01-10", "2024-01-11")]
		[InlineData(TimescaleUnit.Weeks, 1, "2024-01-10", "2024-01-10", DayOfWeek.Sunday, "2024-01-07", "2024-01-14")]
		[InlineData(TimescaleUnit.Weeks, 1, "2024-01-10", "2024-01-10", DayOfWeek.Monday, "2024-01-08", "2024-01-15")]
		[InlineData(TimescaleUnit.Weeks, 2, "2024-01-17", "2024-01-10", DayOfWeek.Monday, "2024-01-08", "2024-01-22")]
		[InlineData(TimescaleUnit.Weeks, 2, "2024-01-25", "2024-01-10", DayOfWeek.Monday, "2024-01-22", "2024-02-05")]
		[InlineData(TimescaleUnit.Months, 1, "2024-01-31", "2024-01-10", DayOfWeek.Sunday, "2024-01-01", "2024-02-01")]
		[InlineData(TimescaleUnit.Months, 3, "2024-05-20", "2024-02-10", DayOfWeek.Sunday, "2024-04-01", "2024-07-01")]
		[InlineData(TimescaleUnit.Months, 5, "2024-10-20", "2024-03-15", DayOfWeek.Sunday, "2024-08-01", "2025-01-01")]
		[InlineData(TimescaleUnit.Quarters, 1, "2024-08-15", "2024-01-10", DayOfWeek.Sunday, "2024-07-01", "2024-10-01")]
		[InlineData(TimescaleUnit.HalfYears, 1, "2024-08-15", "2024-01-10", DayOfWeek.Sunday, "2024-07-01", "2025-01-01")]
		[InlineData(TimescaleUnit.Years, 1, "2024-08-15", "2024-01-10", DayOfWeek.Sunday, "2024-01-01", "2025-01-01")]
		[InlineData(TimescaleUnit.ThirdsOfMonths, 1, "2024-01-15", "2024-01-10", DayOfWeek.Sunday, "2024-01-11", "2024-01-21")]
		[InlineData(TimescaleUnit.ThirdsOfMonths, 1, "2024-02-25", "2024-01-10", DayOfWeek.Sunday, "2024-02-21", "2024-03-01")]
		[InlineData(TimescaleUnit.Hours, 6, "2024-01-10 14:20", "2024-01-10 01:30", DayOfWeek.Sunday, "2024-01-10 13:00", "2024-01-10 19:00")]
		[InlineData(TimescaleUnit.Hours, 6, "2024-01-09 23:00", "2024-01-10 01:30", DayOfWeek.Sunday, "2024-01-09 19:00", "2024-01-10 01:00")]
		public void IntervalHoldingADateIsCountedFromTheAnchor(TimescaleUnit unit, int count, string date, string anchor, DayOfWeek firstDayOfWeek, string start, string end)
		{
			var manager = CreateManager(anchor, firstDayOfWeek, new TimescaleBand { Unit = unit, UnitCount = count });

			// Six-hour intervals from an anchor at 01:30 have boundaries at 01:00, 07:00, 13:00
			// and 19:00, so 14:20 lies in 13:00–19:00 and 23:00 the day before lies in
			// 19:00–01:00. Five-month intervals from a mid-March anchor start in March, August and
			// January, so late October falls in August–January. Thirds split a month at the 1st,
			// 11th and 21st.
			Assert.Equal(new DateRange(D(start), D(end)), manager.GetSmallestRange(D(date)));
		}

		[Theory]
		[InlineData(1, "2024-01-21", true, "2024-02-01")]
		[InlineData(1, "2024-01-01", false, "2023-12-21")]
		[InlineData(4, "2024-01-21", true, "2024-03-01")]
		[InlineData(4, "2024-03-01", false, "2024-01-21")]
		[InlineData(1, "0001-01-05", false, "0001-01-01")]
		public void ThirdsOfMonthsAddAcrossMonths(int count, string date, bool forward, string expected)
		{
			var calculator = new TimescaleUnitCalculator(TimescaleUnit.ThirdsOfMonths, count, CultureInfo.InvariantCulture.Calendar, CultureInfo.InvariantCulture.DateTimeFormat);

			// Four steps forward from the 21st of January pass the 1st, 11th and 21st of February
			// to reach the 1st of March. A step back from the 5th of the first day-count month
			// lands on the 1st, the start of its third.
			Assert.Equal(D(expected), calculator.AddUnits(D(date), forward));
		}

		[Theory]
		[InlineData(TimescaleUnit.Quarters, "2024-07-01", "2024-10-01", "Q3", "Monday, 01 July 2024 - Monday, 30 September 2024")]
		[InlineData(TimescaleUnit.HalfYears, "2024-07-01", "2025-01-01", "H2", "Monday, 01 July 2024 - Tuesday, 31 December 2024")]
		[InlineData(TimescaleUnit.ThirdsOfMonths, "2024-01-11", "2024-01-21", "11", "Thursday, 11 January 2024 - Saturday, 20 January 2024")]
		[InlineData(TimescaleUnit.Days, "2024-08-15", "2024-08-16", "Thu 15", "Thursday, 15 August 2024")]
		[InlineData(TimescaleUnit.Hours, "2024-08-15 14:00", "2024-08-15 15:00", "14", "08/15/2024 14:00 - 15:00")]
		public void IntervalLabelsFollowTheUnit(TimescaleUnit unit, string start, string end, string text, string toolTip)
		{
			var info = new TimescaleIntervalInfo();

			info.Initialize(new TimescaleBand { Unit = unit }, new DateRange(D(start), D(end)), D(start), new TimescaleInfo(null, null, CultureInfo.InvariantCulture));

			// The tooltip ends on the last day inside the range, one day before its exclusive end,
			// so a quarter ending on the 1st of October reads to the 30th of September. A one-day
			// range shows one date, and an hour shows its date with start and end times.
			Assert.Equal(text, info.Text);
			Assert.Equal(toolTip, info.ToolTipText);
		}
	}
}
