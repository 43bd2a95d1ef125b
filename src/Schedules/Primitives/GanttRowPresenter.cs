// The background of a task's row in the chart. Written from its callers in src/ (GanttRowBackgroundGenerator.cs,
// GanttTimescaleArea.cs).
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Shows the background of a row of the chart; its template reads the states of the <see cref="Row"/>
	/// (IsAlternate, IsActive, IsSelected, IsMouseOver).
	/// </summary>
	public class GanttRowPresenter : Control
	{
		#region Member Variables

		private static readonly DependencyPropertyKey RowPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Row",
			typeof(GanttRow), typeof(GanttRowPresenter), null, null);

		/// <summary>
		/// Identifies the read-only <see cref="Row"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RowProperty = RowPropertyKey.DependencyProperty;

		#endregion //Member Variables

		#region Constructor

		static GanttRowPresenter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttRowPresenter), new FrameworkPropertyMetadata(typeof(GanttRowPresenter)));
		}

		/// <summary>
		/// Initializes a new <see cref="GanttRowPresenter"/>.
		/// </summary>
		public GanttRowPresenter()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the row shown.
		/// </summary>
		public GanttRow Row
		{
			get { return (GanttRow)this.GetValue(RowProperty); }
			internal set { this.SetValue(RowPropertyKey, value); }
		}

		#endregion //Properties
	}
}
