/*
 * Checks the column sort comparers. A comparison built from a property name and a comparer orders
 * manual durations and dates as empty first, then values, then text. A separate text comparer
 * orders link and resource lists item by item.
 */
using System;
using System.Collections;
using System.Linq;
using Infragistics;
using Infragistics.Controls.Schedules;
using Xunit;

namespace XamGantt.Tests
{
	// U6 Columns (sorting)
	public class SortTests
	{
		private class Row
		{
			public ManualProjectDuration Duration { get; set; }
			public ManualDateTime Start { get; set; }
			public int Id { get; set; }
		}

		private static ProjectDuration Hours(double hours)
		{
			return ProjectDuration.FromFormatUnits(hours, ProjectDurationFormat.Hours);
		}

		[Fact]
		public void ColumnsSortEmptyFirstThenValuesThenText()
		{
			// a built-in column sorts with the comparer of its type, as Project gives it
			var compare = ComparerHelper.CreateComparison<Row>("Duration", ManualProjectDurationSortComparer.Instance);
			var rows = new[] { new ManualProjectDuration("b"), Hours(16), new ManualProjectDuration("A"), new ManualProjectDuration(), Hours(9) }
				.Select(d => new Row { Duration = d }).ToList();

			// Expected order: empty, 9 hours, 16 hours, then the texts without regard to case, so
			// "A" comes before "b".
			rows.Sort((x, y) => compare(x, y));

			Assert.Equal(new[] { new ManualProjectDuration(), Hours(9), Hours(16), new ManualProjectDuration("A"), new ManualProjectDuration("b") }, rows.Select(r => r.Duration));
			// An unknown property name yields no comparison at all.
			Assert.Null(ComparerHelper.CreateComparison<Row>("Missing"));
		}

		[Fact]
		public void ManualDatesSortEmptyFirstThenByDateThenText()
		{
			var compare = ComparerHelper.CreateComparison<Row>("Start", ManualDateTimeSortComparer.Instance);
			Func<ManualDateTime, ManualDateTime, int> sign = (x, y) => Math.Sign(compare(new Row { Start = x }, new Row { Start = y }));

			Assert.Equal(-1, sign(new ManualDateTime(), new ManualDateTime(new DateTime(2024, 1, 1))));
			Assert.Equal(-1, sign(new ManualDateTime(new DateTime(2024, 1, 1)), new ManualDateTime(new DateTime(2024, 1, 2))));
			// Any text sorts after any date, even one far later. Texts compare without case here,
			// although equality of the values themselves is case sensitive.
			Assert.Equal(1, sign(new ManualDateTime("a"), new ManualDateTime(new DateTime(2099, 1, 1))));
			Assert.Equal(0, sign(new ManualDateTime("abc"), new ManualDateTime("ABC")));
		}

		[Fact]
		public void ComparersOfOtherKindsAreUsedOrRejected()
		{
			// a non-generic comparer gets the boxed values
			var compare = ComparerHelper.CreateComparison<Row>("Id", new Reverse());
			Assert.True(compare(new Row { Id = 1 }, new Row { Id = 2 }) > 0);

			// An object that is neither a generic nor a non-generic comparer is refused with an
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => ComparerHelper.CreateComparison<Row>("Id", "not a comparer"));
		}

		private class Reverse : IComparer
		{
			public int Compare(object x, object y)
			{
				// Both arguments must be boxed ints. The reversed order makes 1 sort after 2.
				return ((int)y).CompareTo((int)x);
			}
		}

		[Theory]
		[InlineData("2,9", "2,10", -1)]
		[InlineData("3FS+2d", "3fs+2D", 0)]
		[InlineData("1", "1,2", -1)]
		[InlineData("", "1", -1)]
		[InlineData("10", "9", 1)]
		public void LinkAndResourceTextsCompareItemByItemNumbersByValue(string x, string y, int expected)
		{
			// Items split at commas are compared one by one, with numbers compared by value, so
			// "2,9" precedes "2,10" and "10" follows "9". Letters ignore case. A list that is a
			// prefix of another, or is empty, sorts first.
			Assert.Equal(expected, Math.Sign(ProjectTaskResourceStringSortComparer.CompareText(x, y)));
		}
	}
}
