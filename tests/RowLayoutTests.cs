/*
 * Checks two layout helpers and one packaged resource. A per-row extent tracker raises change
 * notifications to a registered listener. An ordering helper sorts a live child list by the Before
 * and After keys that each child may declare. The last check confirms the drag cursor templates
 * are compiled into the library's resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using Infragistics;
using Infragistics.Controls.Primitives;
using Xunit;

namespace XamGantt.Tests
{
	// U1 Show a project: row extents and the order of the chart's layers
	public class RowLayoutTests
	{
		private class Listener : ITypedPropertyChangeListener<object, string>
		{
			public readonly List<string> Calls = new List<string>();
			/// <summary>
			/// Records each notification as property:extra; string concatenation turns a null
			/// property and a null extra into ":".
			/// </summary>
			public void OnPropertyValueChanged(object item, string property, object extra) { Calls.Add(property + ":" + extra); }
		}

		private class Layer : ISupportPositioning
		{
			public string Key { get; set; }
			public IEnumerable<string> Before { get; set; }
			public IEnumerable<string> After { get; set; }
		}

		[Fact]
		public void RowExtentNotifiesOnlyWhenAKnownValueChanges()
		{
			var tracker = new ExtentTracker<string>();
			var listener = new Listener();
			((ISupportPropertyChangeNotifications)tracker).AddListener(listener, false);
			string row1 = "row1", row2 = "row2";

			// Setting the same extent twice notifies only once, and a changed extent notifies
			// again. Null for a row that has no extent notifies nothing.
			tracker[row1] = 20;
			tracker[row1] = 20;
			tracker[row1] = 24;
			tracker[row2] = null;
			tracker[row2] = null;
			Assert.Equal(new[] { "DesiredExtent:row1", "DesiredExtent:row1" }, listener.Calls);
			Assert.Equal(24, tracker[row1]);

			listener.Calls.Clear();
			// Keeping every row changes nothing. Keeping only row1 raises a single notification
			// with no property name, and row1 keeps 24.
			tracker.ClearExcept(new[] { row1, row2 });
			tracker.ClearExcept(new[] { row1 });
			Assert.Equal(new[] { ":" }, listener.Calls);
			Assert.Equal(24, tracker[row1]);

			// The list still holds that one entry, so the two calls add only one more: the first
			// Clear drops row1 and notifies, the second finds nothing to clear.
			tracker.Clear();
			tracker.Clear();
			Assert.Equal(new[] { ":", ":" }, listener.Calls);
		}

		[Fact]
		public void LayersAreOrderedByBeforeAndAfterAndFollowTheChildren()
		{
			Layer bars = new Layer { Key = "bars", After = new[] { "grid" } }, grid = new Layer { Key = "grid" };
			string plain = "plain";
			var children = new List<object> { bars, plain, grid };
			// A child that is not a Layer maps to null and so has no position rules. The helper
			// reads this same list, so a child added later is ordered without building a new
			// helper.
			var helper = new PositionOrderHelper<object>(children, c => c as Layer);

			// bars waits for grid; the others keep their order
			Assert.Equal(new object[] { plain, grid, bars }, helper.GetOrderedItems().ToArray());

			var lines = new Layer { Key = "lines", Before = new[] { "bars" } };
			children.Add(lines);
			// a child with positioning that may go goes before those without
			Assert.Equal(new object[] { lines, plain, grid, bars }, helper.GetOrderedItems().ToArray());
		}

		[Fact]
		public void TheDragCursorTemplatesAreInTheLibrary()
		{
			// GanttCursors loads Cursors/CursorTemplates.xaml in the first layout of a task bar and looks up these keys
			var assembly = typeof(ExtentTracker<string>).Assembly;
			using (var reader = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
			{
				// Single fails if the entry is missing or appears twice. The key names are then
				// searched for in the entry's bytes, decoded as UTF-8.
				var baml = reader.Cast<DictionaryEntry>().Single(e => (string)e.Key == "cursors/cursortemplates.baml");
				var bytes = new MemoryStream();
				((Stream)baml.Value).CopyTo(bytes);
				string text = Encoding.UTF8.GetString(bytes.ToArray());
				foreach (string key in new[] { "MoveEWCursor", "Link", "ResizeRightCursor", "ResizePercentCursor" })
					Assert.Contains(key, text);
			}
		}
	}
}
