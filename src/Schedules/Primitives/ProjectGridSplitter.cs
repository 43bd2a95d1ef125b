// The splitter between the grid and the chart of a XamGantt. Written from its callers in src/ (XamGantt.cs, XamGantt.TaskExpandableInfoProvider.cs).
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A <see cref="GridSplitter"/> that resizes the columns of the grid holding the table and the chart of a
	/// <see cref="XamGantt"/>; it has its own default style.
	/// </summary>
	public class ProjectGridSplitter : GridSplitter
	{
		static ProjectGridSplitter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectGridSplitter), new FrameworkPropertyMetadata(typeof(ProjectGridSplitter)));
		}

		/// <summary>
		/// Initializes a new <see cref="ProjectGridSplitter"/>.
		/// </summary>
		public ProjectGridSplitter()
		{
		}
	}
}
