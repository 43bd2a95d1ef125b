using Infragistics;
using Xunit;

namespace XamGantt.Tests
{
	public class SortTests
	{
		private class Item { public int Value { get; set; } }

		[Fact]
		public void ComparisonOrdersByTheNamedProperty()
		{
			var compare = ComparerHelper.CreateComparison<Item>("Value");
			Assert.True(compare(new Item { Value = 1 }, new Item { Value = 2 }) < 0);
			Assert.Null(ComparerHelper.CreateComparison<Item>("Missing"));
		}
	}
}
