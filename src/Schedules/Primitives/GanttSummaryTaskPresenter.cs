/*
 * Supplies the summary task bar, whose shape and bar visibilities come from the summary branch of
 * GanttTaskPresenter; this class only registers its own default style.
 */
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Controls;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A standard visual for a Summary task.
	/// </summary>
    public class GanttSummaryTaskPresenter : GanttTaskPresenter
	{
        #region Constructor 

        static GanttSummaryTaskPresenter()
		{
			// Points WPF at the style keyed by this type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttSummaryTaskPresenter),
				new FrameworkPropertyMetadata(typeof(GanttSummaryTaskPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttSummaryTaskPresenter"/> class
		/// </summary>
		public GanttSummaryTaskPresenter()
			: base()
		{
		} 

        #endregion //Constructor
	}
}
