namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Arguments for an event raised after a cell in a grid has changed.
	/// </summary>
	/// <seealso cref="ProjectGanttView.GanttGridCellChanged"/>
	public class GanttGridCellChangedEventArgs : ProjectTaskEventArgs
	{
		#region Member Variables

		private readonly GanttGridCell _cell;
		private readonly ProjectColumnDefinition _columnDefinition;
		private readonly object _oldValue;

		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="GanttGridCellChangedEventArgs"/> class.
		/// </summary>
		/// <param name="task">The task associated with the cell.</param>
		/// <param name="cell">The cell that has changed.</param>
		/// <param name="columnDefinition">The column that contains the cell.</param>
		/// <param name="oldValue">The previous value for the cell.</param>
		internal GanttGridCellChangedEventArgs(ProjectTask task, GanttGridCell cell, ProjectColumnDefinition columnDefinition, object oldValue)
			: base(task)
		{
			this._cell = cell;
			this._columnDefinition = columnDefinition;
			this._oldValue = oldValue;
		}
		#endregion //Constructor	

		#region Properties

		#region Cell

		/// <summary>
		/// Returns the cell whose value has changed.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanged"/>
		public GanttGridCell Cell
		{
			get { return this._cell; }
		}
		#endregion //Cell

		#region ColumnDefinition

		/// <summary>
		/// Returns the <see cref="ProjectColumnDefinition"/> associated with the column that contains the cell.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanged"/>
		public ProjectColumnDefinition ColumnDefinition
		{
			get { return this._columnDefinition; }
		}
		#endregion //ColumnDefinition

		#region OldValue

		/// <summary>
		/// Returns the previous value for the cell.
		/// </summary>
		/// <seealso cref="ProjectGanttView.GanttGridCellChanged"/>
		public object OldValue
		{
			get { return this._oldValue; }
		}
		#endregion //OldValue

		#endregion // Properties
	}
}
