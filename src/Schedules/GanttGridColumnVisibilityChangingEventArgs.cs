namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Arguments for an event raised before the visibility of a column in the grid is about to change.
	/// </summary>
	/// <remarks>
	/// <p class="body">The event can be cancelled by setting the <see cref="Infragistics.CancellableEventArgs.Cancel"/> property to true.</p>
	/// </remarks>
	/// <seealso cref="ProjectGanttView.GanttGridCellChanging"/>
	public class GanttGridColumnVisibilityChangingEventArgs : Infragistics.CancellableEventArgs
	{
		#region Member Variables

		private readonly bool _newVisibility;
		private readonly ProjectColumnDefinition _columnDefinition;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="GanttGridColumnVisibilityChangingEventArgs"/> class.
		/// </summary>
		/// <param name="columnDefinition">The column whose visibility is changing.</param>
		/// <param name="newVisibility">The visibility that will be set on the column.</param>
		internal GanttGridColumnVisibilityChangingEventArgs(ProjectColumnDefinition columnDefinition, bool newVisibility)
		{
			this._columnDefinition = columnDefinition;
			this._newVisibility= newVisibility;
		}
		#endregion //Constructor	

		#region Properties

		#region ColumnDefinition

		/// <summary>
		/// Returns the <see cref="ProjectColumnDefinition"/> associated with the column whose visibility is changing.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanging"/>
		public ProjectColumnDefinition ColumnDefinition
		{
			get { return this._columnDefinition; }
		}
		#endregion //ColumnDefinition

		#region NewVisibility

		/// <summary>
		/// Gets a value for the visibility of the column which will be set after the event has been processed if it is not cancelled.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanging"/>
		public bool NewVisibility
		{
			get { return this._newVisibility; }
		}
		#endregion //NewValue

		#endregion // Properties
	}
}
