using System;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Arguments for events related to the result of changing the visibility of a column in the grid.
	/// </summary>
	/// <seealso cref="ProjectGanttView.GanttGridColumnVisibilityChanged"/>
	public class GanttGridColumnVisibilityChangedEventArgs : EventArgs
	{
		#region Member Variables

		private readonly ProjectColumnDefinition _columnDefinition;
		private readonly bool _oldVisibility;
		#endregion //Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="GanttGridColumnVisibilityChangedEventArgs"/> class.
		/// </summary>
		/// <param name="columnDefinition">The column whose visibility has changed.</param>
		/// <param name="oldVisibility">Indicates whether the column was visible.</param>
		internal GanttGridColumnVisibilityChangedEventArgs(ProjectColumnDefinition columnDefinition, bool oldVisibility)
		{
			this._columnDefinition = columnDefinition;
			this._oldVisibility = oldVisibility;
		}
		#endregion //Constructor	

		#region Properties

		#region ColumnDefinition

		/// <summary>
		/// Returns the <see cref="ProjectColumnDefinition"/> associated with the column that changes visibility.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridColumnVisibilityChanged"/>
		public ProjectColumnDefinition ColumnDefinition
		{
			get { return this._columnDefinition; }
		}
		#endregion //ColumnDefinition

		#region OldVisibility
		/// <summary>
		/// Returns a boolean value that indicates whether the column was visible.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridColumnVisibilityChanged"/>
		public bool OldVisibility
		{
			get { return this._oldVisibility; }
		}
		#endregion //OldVisibility

		#endregion //Properties		
	}
}
