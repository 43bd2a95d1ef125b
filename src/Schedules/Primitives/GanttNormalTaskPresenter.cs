/*
 * Supplies the normal task bar, which inherits all of its visibility rules from GanttTaskPresenter
 * and only registers its own default style.
 */
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Controls;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A standard visual for a Normal task.
	/// </summary>
    public class GanttNormalTaskPresenter : GanttTaskPresenter
	{
        #region Constructor 

        static GanttNormalTaskPresenter()
		{
			// Points WPF at the style keyed by this type instead of the inherited one.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttNormalTaskPresenter),
				new FrameworkPropertyMetadata(typeof(GanttNormalTaskPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GanttNormalTaskPresenter"/> class
		/// </summary>
		public GanttNormalTaskPresenter()
			: base()
		{
		} 

        #endregion //Constructor
	}
}
