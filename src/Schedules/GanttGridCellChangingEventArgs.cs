namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Arguments for an event raised before a cell in a grid has changed.
	/// </summary>
	/// <remarks>
	/// <p class="body">The event can be cancelled by setting the <see cref="Infragistics.CancellableEventArgs.Cancel"/> property to true.</p>
	/// </remarks>
	/// <seealso cref="ProjectGanttView.GanttGridCellChanged"/>
	public class GanttGridCellChangingEventArgs : CancellableProjectTaskEventArgs
	{
		#region Member Variables

		private readonly GanttGridCell _cell;
		private readonly ProjectColumnDefinition _columnDefinition;
		private readonly object _newValue;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="GanttGridCellChangingEventArgs"/> class.
		/// </summary>
		/// <param name="task">The task associated with the cell.</param>
		/// <param name="cell">The cell that is being changed.</param>
		/// <param name="columnDefinition">The column that contains the cell.</param>
		/// <param name="newValue">The value being set on the cell.</param>
		internal GanttGridCellChangingEventArgs(ProjectTask task, GanttGridCell cell, ProjectColumnDefinition columnDefinition, object newValue)
			: base(task)
		{
			this._cell = cell;
			this._columnDefinition = columnDefinition;
			this._newValue = newValue;
		}
		#endregion //Constructor	

		#region Properties

		#region Cell

		/// <summary>
		/// Returns the cell whose value is about to change.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanging"/>
		public GanttGridCell Cell
		{
			get { return this._cell; }
		}
		#endregion //Cell

		#region ColumnDefinition

		/// <summary>
		/// Returns the <see cref="ProjectColumnDefinition"/> associated with the column that contains the cell.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanging"/>
		public ProjectColumnDefinition ColumnDefinition
		{
			get { return this._columnDefinition; }
		}
		#endregion //ColumnDefinition

		#region NewValue

		/// <summary>
		/// Returns the new value for the cell.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanging"/>
		public object NewValue
		{
			get { return this._newValue; }
		}
		#endregion //NewValue

		#endregion // Properties
	}
}
