// The deadline marker of a task in the chart. Written from its callers in src/ (TypeSpecificTaskBarGenerator.cs,
// GanttTaskBarDragManager.cs, ProjectUtilities.cs).
using System.Windows;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Element used to represent the deadline of a task.
	/// </summary>
	public class GanttTaskDeadlinePresenter : GanttTaskPresenterBase
	{
		#region Constructor

		static GanttTaskDeadlinePresenter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskDeadlinePresenter),
				new FrameworkPropertyMetadata(typeof(GanttTaskDeadlinePresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskDeadlinePresenter"/> class.
		/// </summary>
		public GanttTaskDeadlinePresenter()
		{
		}

		#endregion //Constructor

		#region Base class overrides

		internal override string DefaultAutomationNameResourceId
		{
			get { return "DefaultTaskBarAutomationName_Deadline"; }
		}

		#endregion //Base class overrides
	}
}
