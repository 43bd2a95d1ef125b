/*
 * Represents the progress part of a task bar, exposing ProgressExtent for the template to size
 * against, along with its own default style and automation resource identifier.
 */
using System;
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Controls;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Element used to represent the progress of a task.
	/// </summary>
	public class GanttTaskProgressPresenter : GanttTaskPresenterBase
	{
		#region Member Variables
		#endregion //Member Variables

		#region Properties

		#region Public Properties

		#region ProgressExtent

		/// <summary>
		/// Identifies the <see cref="ProgressExtent"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ProgressExtentProperty = DependencyPropertyUtilities.Register("ProgressExtent",
			typeof(double), typeof(GanttTaskProgressPresenter),
			0.0, null);

		/// <summary>
		/// Gets the extent of the progress taking into account <code>FinishDate</code> and <code>Progress</code>.
		/// </summary>
		public double ProgressExtent
		{
			get
			{
				return (double)this.GetValue(GanttTaskProgressPresenter.ProgressExtentProperty);
			}
			// Only code in this assembly assigns the extent through this setter. The property is
			// registered with a default of 0.0, so a presenter whose extent was never set reports
			// a zero extent.
			internal set
			{
				this.SetValue(GanttTaskProgressPresenter.ProgressExtentProperty, value);
			}
		}
		#endregion //ProgressExtent

		#endregion //Public Properties

		#region Private Properties
		#endregion //Private Properties

		#endregion //Properties

		#region Constructor

		static GanttTaskProgressPresenter()
		{
			// Overriding the default style key makes WPF look up the style keyed by this type
			// rather than the base type's style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GanttTaskProgressPresenter),
				new FrameworkPropertyMetadata(typeof(GanttTaskProgressPresenter)));
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="GanttTaskProgressPresenter"/> class
		/// </summary>
		public GanttTaskProgressPresenter()
			: base()
		{
		} 
		#endregion //Constructor

		#region Base class overrides

        /// <summary>
        /// Replaces the base automation name identifier with the one for progress, so assistive
        /// tools can tell this element apart from the task bar.
        /// </summary>
        internal override string DefaultAutomationNameResourceId
        {
            get
            {
                return "DefaultTaskBarAutomationName_Progress";
            }
        }
		#endregion //Base class overrides

		#region Methods

		#region Private Methods
		#endregion //Private Methods

		#region Internal Methods
		#endregion //Internal Methods

		#endregion //Methods
	}
}
