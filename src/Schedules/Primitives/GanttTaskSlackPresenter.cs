/*
 * Represents the slack part of a normal task; it has no properties of its own and differs from the
 * base only in its default style and its automation name identifier.
 */
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Controls;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Element used to represent slack for a normal task.
	/// </summary>
	public class GanttTaskSlackPresenter : GanttTaskPresenterBase
	{
		#region Member Variables
		#endregion //Member Variables

		#region Properties

		#region Public Properties
		#endregion //Public Properties
	 
		#region Private Properties
		#endregion //Private Properties

		#endregion //Properties

		#region Constructor

		static GanttTaskSlackPresenter()
		{
			// Makes WPF pick the style keyed by this type rather than the style for the base type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskSlackPresenter),
				new FrameworkPropertyMetadata(typeof(GanttTaskSlackPresenter)));
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskSlackPresenter"/> class.
		/// </summary>
		public GanttTaskSlackPresenter()
			: base()
		{
		} 
		#endregion //Constructor

		#region Base Class Overrides

        /// <summary>
        /// Returns the slack identifier, so the automation name differs from that of the task bar
        /// and the progress presenter.
        /// </summary>
        internal override string DefaultAutomationNameResourceId
        {
            get
            {
                return "DefaultTaskBarAutomationName_Slack";
            }
        }

		#endregion //Base Class Overrides

		#region Methods

		#region Private Methods
		#endregion //Private Methods

		#region Internal Methods
		#endregion //Internal Methods

		#endregion //Methods
	}
}
