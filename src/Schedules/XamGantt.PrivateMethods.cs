using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Infragistics.Collections;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Windows.Automation.Provider;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using System.Windows.Input;

namespace Infragistics.Controls.Schedules
{
    #region XamGantt Class

	/// <summary>
    /// The XamGantt comprises a spreadsheet style grid to display tasks and a timescale with Gantt bars to illustrate the timeline. 
	/// Gantt bars are automatically generated from tasks in the project to visualize the duration of the tasks.
	/// </summary>
	public partial class XamGantt : ProjectControlBase, ICommandTarget
	{
		#region Implementation

		#region Methods

		#region Private Methods

		private void AfterRowsPanelMeasure()
		{
			ProjectTableGridRowsPanel rowsPanel = this._grid != null ? this._grid.Panel as ProjectTableGridRowsPanel : null;
			if (rowsPanel != null)
			{
				HashSet<IProjectTask> visible = new HashSet<IProjectTask>();
				IEnumerator<GanttRow> existingRows = this._chart != null ? this._chart.VisibleRowsManager.VisibleRows.GetEnumerator() : null;

				Collection<RowBase> rows = rowsPanel.VisibleRows;
				GanttGridRow? activeRowTmp = ActiveRow;
				IProjectTask activeTask = activeRowTmp.HasValue
					? activeRowTmp.Value.Task
					: null;
				bool diff = existingRows == null;

				double viewportOffset = this._verticalScrollBar != null
					? this._verticalScrollBar.Value % 1
					: 0d;

				double top = this._verticalScrollBar != null
					? this._verticalScrollBar.Value % 1
					: 0d;

				int total = rows.Count;

				// build the visible rows collections
				for (int i = 0; i < total; i++)
				{
					RowBase row = rows[i];
					IProjectTask task = row.Data as IProjectTask;
					double height = row.ActualHeight;

					if (i == 0)
						top = -(height * viewportOffset);

					#region Task

					// if we may still have the rows matching, 
					if (task != null)
					{
						visible.Add(task);

						if (false == diff)
						{
							if (false == existingRows.MoveNext() || existingRows.Current.Task != task)
							{
								diff = true;
							}
							else
							{
								// otherwise update it
								GanttRow existingRow = existingRows.Current;
								existingRow.IsAlternate = row.IsAlternateRow;
								existingRow.IsActive = task == activeTask;
								existingRow.Position = new ItemPosition(top, height);
								existingRow.IsSelected = row is Row && ((Row)row).IsSelected;
								existingRow.GridRow = row;
							}
						}
					}

					#endregion // Task

					top += height;
				}

				// if we had a match until the end but there were old rows remaining, delete the remaining old ones
				if (false == diff && existingRows != null && existingRows.MoveNext())
				{
					ObservableCollectionExtended<GanttRow> visibleAdapters = this._chart.VisibleRowsManager.VisibleRowsSource;
					int i = visibleAdapters.IndexOf(existingRows.Current);
					visibleAdapters.RemoveRange(i, visibleAdapters.Count - i);
				}

				// otherwise re-create it
				if (diff && this._chart != null)
				{
					ObservableCollectionExtended<GanttRow> visibleAdapters = this._chart.VisibleRowsManager.VisibleRowsSource;

					Dictionary<IProjectTask, GanttRow> cache = new Dictionary<IProjectTask, GanttRow>();
					foreach (GanttRow ar in visibleAdapters)
						cache[ar.Task] = ar;

					visibleAdapters.BeginUpdate();
					visibleAdapters.Clear();

					for (int i = 0; i < total; i++)
					{
						RowBase row = rows[i];
						IProjectTask task = row.Data as IProjectTask;
						double height = row.ActualHeight;

						if (i == 0)
							top = -(height * viewportOffset);

						#region Task

						if (task != null)
						{
							GanttRow ar;
							if (false == cache.TryGetValue(task, out ar))
								ar = new GanttRow(task);

							ar.IsAlternate = row.IsAlternateRow;
							ar.IsActive = task == activeTask;
							ar.Position = new ItemPosition(top, height);
							ar.IsSelected = row is Row && ((Row)row).IsSelected;
							ar.GridRow = row;

							visibleAdapters.Add(ar);
						}
						#endregion // Task

						top += height;
					}

					visibleAdapters.EndUpdate();
				}

				// drop the extents of tasks that are no longer visible
				this._rowDesiredExtents.ClearExcept(visible);
			}
		}

		private bool ApplyMinRowHeight(RowBase row, double? height)
		{
			if (height < 0d && height.HasValue)
				height = null;

			double? oldHeight = row.MinimumRowHeight;
			if (height == oldHeight)
				return false;

			row.MinimumRowHeight = height;
			row.ActualHeight = 0d;
			return true;
		}

		private void BeforeRenderRow(RowBase row)
		{
			// Apply the min row height to the header based on the timescale header's desired size
			HeaderRow hRow = row as HeaderRow;

			if (null != hRow)
			{
				this.ApplyMinRowHeight(row, this._chart != null ? this._chart.TimescaleHeaderDesiredSize.Height : (double?)null);
			}
			else if (row.Data is IProjectTask && this._chart != null)
			{
				Infragistics.ExtentTracker<IProjectTask> tracker = this._chart.TaskRowDesiredExtents;
				this.ApplyMinRowHeight(row, tracker[row.Data as IProjectTask]);
			}
		}

		/// <summary>
		/// Prepares an interactive drag operation.
		/// </summary>
		/// <param name="sourceElement">The element on which the mouse is pressed</param>
		/// <param name="areaType">The area on the element on which the mouse is pressed</param>
		/// <param name="mouseDownPoint">The point relative to the source element on which the mouse is pressed. </param>
		/// <param name="isAutomationPeerMove">Whether the drag is performed by an automation peer</param>
		/// <param name="deltaX">Change in position on x-axis</param>
		/// <param name="deltaY">Change in position on y-axis</param>
		/// <returns>Whether a drag operation was initiated</returns>
		internal bool BeginDrag(GanttTaskPresenterBase sourceElement, AllowedGanttTaskDragAreaTypes areaType, Point mouseDownPoint, bool isAutomationPeerMove = false, double deltaX = 0.0, double deltaY = 0.0)
		{
			if (null == this._chart) return false;

			// A cell editor in the grid would otherwise cancel the drag, so try to 
			// exit edit mode first and don't start the drag if that fails.
			//
			if (null != this._grid && null != this._grid.CurrentEditCell && false == this._grid.ExitEditMode(false))
				return false;

			if (isAutomationPeerMove)
				return this._chart.DragManager.PerformAutomationDrag(sourceElement, areaType, mouseDownPoint, deltaX, deltaY);
			else
				return this._chart.DragManager.BeginDrag(sourceElement, areaType, mouseDownPoint, false);
		}

		private void BindGridScrollBarHorizontal(bool resetVisibilityBinding)
		{
			// We need to prevent the bindings below from resetting the scrollbars.
			bool initializing = this.GetFlag(InternalFlags.InitializingScrollBars);
			this.SetFlag(InternalFlags.InitializingScrollBars, true);

			try
			{
				ScrollBar sb = null != this._grid ? ((IProvideScrollInfo)this._grid).HorizontalScrollBar : null;

				if (resetVisibilityBinding)
				{
					if (null != sb)
					{
						this.SetBinding(GridScrollBarVisibilityProperty, new Binding("Visibility") { Source = sb });
					}
					else
					{
						this.ClearValue(GridScrollBarVisibilityProperty);
					}
				}

				if (null != sb && Visibility.Visible.Equals(sb.Visibility))
				{
					this.BindGridScrollBars(this._gridScrollBar, sb, false);

					if (null != this._gridScrollBar)
					{
						this._gridScrollBar.ClearValue(ScrollBar.IsEnabledProperty);
					}
				}
				else
				{
					this.BindGridScrollBars(this._gridScrollBar, null, false);
					if (null != this._gridScrollBar)
					{
						this._gridScrollBar.IsEnabled = false;
						this._gridScrollBar.Minimum = 0d;
						this._gridScrollBar.Maximum = 0d;
					}
				}
			}
			finally
			{
				this.SetFlag(InternalFlags.InitializingScrollBars, initializing);
			}
		}

		private void BindGridScrollBars()
		{
			// We need to prevent the bindings below from resetting the scrollbars.
			bool initializing = this.GetFlag(InternalFlags.InitializingScrollBars);
			this.SetFlag(InternalFlags.InitializingScrollBars, true);

			try
			{
				this.BindGridScrollBarHorizontal(true);

				// Bind vertical scrollbar
				ScrollBar sb = this._grid != null ? ((IProvideScrollInfo)this._grid).VerticalScrollBar : null;
				this.BindGridScrollBars(this._verticalScrollBar, sb, true);
			}
			finally
			{
				this.SetFlag(InternalFlags.InitializingScrollBars, initializing);
			}
		}

		private void BindGridScrollBars(ScrollBar displayScrollBar, ScrollBar gridScrollBar, bool bindVisibility)
		{
			if (null == displayScrollBar)
				return;

			if (null == gridScrollBar)
			{
				//
				// If we're unbinding the scrollbar then clear all the bindings
				//
				displayScrollBar.ClearValue(ScrollBar.ValueProperty);
				displayScrollBar.ClearValue(ScrollBar.MaximumProperty);
				displayScrollBar.ClearValue(ScrollBar.MinimumProperty);
				displayScrollBar.ClearValue(ScrollBar.LargeChangeProperty);
				displayScrollBar.ClearValue(ScrollBar.SmallChangeProperty);
				displayScrollBar.ClearValue(ScrollBar.ViewportSizeProperty);

				if (bindVisibility)
				{
					displayScrollBar.ClearValue(ScrollBar.VisibilityProperty);
				}
			}
			else
			{
				displayScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, new Binding("ViewportSize") { Source = gridScrollBar });
				displayScrollBar.SetBinding(ScrollBar.LargeChangeProperty, new Binding("LargeChange") { Source = gridScrollBar });
				displayScrollBar.SetBinding(ScrollBar.SmallChangeProperty, new Binding("SmallChange") { Source = gridScrollBar });
				displayScrollBar.SetBinding(ScrollBar.MinimumProperty, new Binding("Minimum") { Source = gridScrollBar });
				displayScrollBar.SetBinding(ScrollBar.MaximumProperty, new Binding("Maximum") { Source = gridScrollBar });
				displayScrollBar.SetBinding(ScrollBar.ValueProperty, new Binding("Value") { Source = gridScrollBar, Mode = BindingMode.TwoWay });

				if (bindVisibility)
				{
					displayScrollBar.SetBinding(ScrollBar.VisibilityProperty, new Binding("Visibility") { Source = gridScrollBar });
				}
			}
		}

		private AdapterNotifyCollection<GanttGridCell, Infragistics.Controls.Grids.Cell> CreateGridCellAdapterCollection(IList<Infragistics.Controls.Grids.Cell> source = null)
		{
			// use an adapter collection so we can easily adapt to the desired constructs for this external view
			// and so that we can maintain the binding for changes
			return new AdapterNotifyCollection<GanttGridCell, Infragistics.Controls.Grids.Cell>(
				source,
				CreateGanttGridCell,
				GetGridCellFromGanttCell);
		}

		private AdapterNotifyCollection<GanttGridColumn, Infragistics.Controls.Grids.Column> CreateGridColumnAdapterCollection(IList<Infragistics.Controls.Grids.Column> source = null)
		{
			// use an adapter collection so we can easily adapt to the desired constructs for this external view
			// and so that we can maintain the binding for changes
			return new AdapterNotifyCollection<GanttGridColumn, Infragistics.Controls.Grids.Column>(
				source,
				CreateGanttGridColumn,
				GetGridColumnFromGanttColumn);
		}

		private AdapterNotifyCollection<GanttGridRow, Infragistics.Controls.Grids.Row> CreateGridRowAdapterCollection(IList<Infragistics.Controls.Grids.Row> source = null)
		{
			// use an adapter collection so we can easily adapt to the desired constructs for this external view
			// and so that we can maintain the binding for changes
			return new AdapterNotifyCollection<GanttGridRow, Infragistics.Controls.Grids.Row>(
				source,
				(r) => new GanttGridRow(TaskFromRow(r)),
				(r) => this.RowFromTask(r.Task) as Row);
		}

		private static GanttGridCell CreateGanttGridCell(Infragistics.Controls.Grids.CellBase cell)
		{
			if (null != cell)
			{
				IProjectTask task = cell.Row.Data as IProjectTask;
				// Use the helper method to get the column definition.
				ProjectColumnDefinition columnDef = ProjectTableGrid.GetColumnDefinition(cell.Column);

				return new GanttGridCell(task, columnDef != null ? columnDef.Key : null);
			}

			return default(GanttGridCell);
		}
		
		private static GanttGridColumn CreateGanttGridColumn(ColumnBase column)
		{
			if (null != column)
			{
				// Use the helper method to get the column definition.
				ProjectColumnDefinition columnDef = ProjectTableGrid.GetColumnDefinition(column);

				return new GanttGridColumn(columnDef != null ? columnDef.Key : null);
			}

			return default(GanttGridColumn);
		}

		private IDisposable CreateSuspendProjectHelper()
		{
			Project project = this.Project;

			if (null != project)
				return project.DeferRecalculate();

			return Infragistics.Controls.Schedules.ProjectUtilities.EmptyDisposable.Instance;
		}

		/// <summary>
		/// Determines whether the specified constraint is applicable for a project summary.
		/// </summary>
		/// <param name="item">The constraint type to check.</param>
		/// <returns>True if the constraint may be used for a summary task.</returns>
		internal bool ShouldIncludeSummaryConstraint(object item)
		{
			if (item is ProjectTaskConstraintType)
			{
				ProjectTaskConstraintType type = (ProjectTaskConstraintType)item;

				switch (type)
				{
					case ProjectTaskConstraintType.AsSoonAsPossible:
					case ProjectTaskConstraintType.AsLateAsPossible:
						{
							var project = this.Project;
							if (project == null)
								return true;

							return project.IsScheduledFromStart == (type == ProjectTaskConstraintType.AsSoonAsPossible);
						}

					case ProjectTaskConstraintType.StartNoEarlierThan:
					case ProjectTaskConstraintType.FinishNoLaterThan:
						return true;

					default:
						return false;
				}
			}

			return true;
		}

		private IEnumerable<ProjectTask> GetAncestorTasksOnly(IEnumerable<IProjectTask> tasks, bool ignoreProjectSummary = false)
		{
			// Use the cached information if we have it.
			//
			SelectedProjectTaskCollection selected = tasks as SelectedProjectTaskCollection;
			if (null != selected)
			{
				if (false == ignoreProjectSummary || false == selected.AncestorOnlyTasksContainsRoot)
					return selected.AncestorOnlyTasks;
			}

			if (false == (tasks is ISet<IProjectTask>))
			{
				// Copy the specified tasks into a set before getting the ancestors.
				// 
				tasks = new HashSet<IProjectTask>(tasks);
			}

			return Infragistics.Controls.Schedules.ProjectUtilities.GetAncestorTasksOnly(tasks, ignoreProjectSummary);
		}

		private ProjectColumnDefinition GetColumnDefinition(string columnKey)
		{
			Project project = this.Project;
			ProjectColumnDefinition columnDefinition = null;

			if (null != project)
				project.AllTaskColumns.TryGetItem(columnKey, out columnDefinition);

			return columnDefinition;
		}
		private IList<ProjectColumnDefinition> GetCommandColumnDefinitions(object commandParameter)
		{
			IList<ProjectColumnDefinition> columnDefinition = commandParameter as IList<ProjectColumnDefinition>;

			if (null != columnDefinition)
				return columnDefinition;

			ProjectColumnDefinition colDef = commandParameter as ProjectColumnDefinition;
			if (null == colDef)
			{
				var c = commandParameter as Infragistics.Controls.Grids.ColumnBase;
				if (null != c)
				{
					// Use the helper method to get the column definition.
					colDef = ProjectTableGrid.GetColumnDefinition(c);
				}
				else if (commandParameter is GanttGridColumn)
				{
					colDef = this.GetColumnDefinition(((GanttGridColumn)commandParameter).Key);
				}
			}

			if (null != colDef)
				return new ProjectColumnDefinition[] { colDef };

			IList<GanttGridColumn> columns = commandParameter as IList<GanttGridColumn>;

			if (null != columns)
			{
				return columns.Select(delegate(GanttGridColumn c) { return this.GetColumnDefinition(c.Key); }).Where(delegate(ProjectColumnDefinition c) { return null != c; }).ToArray();
			}

			return null;
		}

		private string GetCommandTableKey(object commandParameter)
		{
			if (commandParameter is ProjectTable)
				return ((ProjectTable)commandParameter).Key;

			return commandParameter as string;
		}

		private ProjectTask GetCommandTask(object commandParameter)
		{
			ProjectTask task = commandParameter as ProjectTask;

			// Added support for the wrappers.
			//
			if (null == task)
			{
				if (commandParameter is GanttGridRow)
				{
					task = ((GanttGridRow)commandParameter).Task as ProjectTask;
				}
				else if (commandParameter is GanttGridCell)
				{
					task = ((GanttGridCell)commandParameter).Task as ProjectTask;
				}
				else if (null != this._grid && null != this._grid.ActiveCell)
				{
					RowBase row = this._grid.ActiveCell.Row;
					if (row != null)
						task = row.Data as ProjectTask;
				}
			}

			return task;
		}

		private IEnumerable<IProjectTask> GetCommandTasks(object commandParameter)
		{
			IEnumerable<IProjectTask> tasks = commandParameter as IEnumerable<IProjectTask>;

			if (null != tasks)
				return tasks;

			// We need to handle wrapped collections.
			//
			if (commandParameter is IEnumerable<GanttGridCell>)
				return ((IEnumerable<GanttGridCell>)commandParameter).Select(delegate(GanttGridCell c) { return c.Task; });

			if (commandParameter is IEnumerable<GanttGridRow>)
				return ((IEnumerable<GanttGridRow>)commandParameter).Select(delegate(GanttGridRow c) { return c.Task; });

			IProjectTask task = null;

			if (commandParameter is IProjectTask)
				task = commandParameter as IProjectTask;
			// Added support for the wrappers and for searching the grid for the current task.
			//
			else if (commandParameter is GanttGridRow)
				task = ((GanttGridRow)commandParameter).Task;
			else if (commandParameter is GanttGridCell)
				task = ((GanttGridCell)commandParameter).Task;

			if (null != task)
				return new IProjectTask[] { task };

			// Use the cached info instead of retrieving the visible tasks.
			if (null != this._selectedTasks && this._selectedTasks.Count > 0)
				return this._selectedTasks;

			if (null != this._grid && null != this._grid.ActiveCell)
			{
				RowBase row = this._grid.ActiveCell.Row;
				IProjectTask taskFromRow = row.Data as IProjectTask;

				if (taskFromRow != null)
					return new IProjectTask[] { taskFromRow };
			}

			return null;
		}

		private bool GetFlag(InternalFlags flag)
		{
			return 0 != (this._flags & flag);
		}

		private Infragistics.Controls.Grids.Cell GetGridCellFromGanttCell(GanttGridCell cell)
		{
			Infragistics.Controls.Schedules.Primitives.ProjectTableGrid grid = this._grid;

			if (null == grid || null == cell.Task)
				return null;

			Project project = this.Project;

			if (null == project)
				return null;

			var row = this.RowFromTask(cell.Task);
			if (null == row)
				return null;

			ProjectColumnDefinition columnDefinition;

			if (project.AllTaskColumns.TryGetItem(cell.ColumnKey, out columnDefinition))
			{
				string key = Infragistics.Controls.Schedules.Primitives.ProjectTableGrid.GetGridColumnKey(columnDefinition);
				var column = grid.RowsManager.ColumnLayout.Columns[key] as Infragistics.Controls.Grids.Column;
				if (null != column)
					return row.Cells[column] as Infragistics.Controls.Grids.Cell;
			}

			return null;
		}

		private Infragistics.Controls.Grids.Column GetGridColumnFromGanttColumn(GanttGridColumn column)
		{
			Infragistics.Controls.Schedules.Primitives.ProjectTableGrid grid = this._grid;

			if (null == grid || null == column.Key)
				return null;

			Project project = this.Project;

			if (null == project)
				return null;

			ProjectColumnDefinition columnDefinition;
			if (project.AllTaskColumns.TryGetItem(column.Key, out columnDefinition))
			{
				string key = Infragistics.Controls.Schedules.Primitives.ProjectTableGrid.GetGridColumnKey(columnDefinition);
				return grid.RowsManager.ColumnLayout.Columns[key] as Infragistics.Controls.Grids.Column;
			}

			return null;
		}

		internal Func<object, bool> GetTaskConstraintFilter(Cell cell)
		{
			var task = cell.Row.Data as IProjectTask;
			if (task != null && task.IsSummary)
				return this.ShouldIncludeSummaryConstraint;

			return null;
		}

		private RowBase GetVisibleGridRowFromTask(IProjectTask task)
		{
			ProjectTableGridRowsPanel rowsPanel = null != this._grid ? this._grid.Panel as ProjectTableGridRowsPanel : null;
			if (null == rowsPanel)
				return null;

			Collection<RowBase> visibleRows = rowsPanel.VisibleRows;

			for (int i = 0, count = visibleRows.Count; i < count; i++)
			{
				RowBase r = visibleRows[i];
				IProjectTask t = r.Data as IProjectTask;

				if (t == task)
					return r;
			}

			return null;
		}

		private IList<ProjectColumnDefinition> GetSelectedColumnDefinitions()
		{
			if (null == this._grid)
				return null;

			var columns = this._grid.SelectionSettings.SelectedColumns;

			if (null == columns || columns.Count == 0)
				return null;

			List<ProjectColumnDefinition> colDefs = new List<ProjectColumnDefinition>();

			foreach (Infragistics.Controls.Grids.Column column in columns)
			{
				var pColumnDef = ProjectTableGrid.GetColumnDefinition(column);

				if (null != pColumnDef)
					colDefs.Add(pColumnDef);
			}

			return colDefs;
		}

		private void HookUnhookChart(GanttTimescaleArea chart, bool hook)
		{
			if (null != chart)
			{
				if (false == hook)
				{
					chart.MouseWheel -= new MouseWheelEventHandler(this.OnChartMouseWheel);
					chart.HeaderPresenterDesiredSizeChanged -= new EventHandler(OnTimescaleHeaderDesiredSizeChanged);
					
					chart.ClearValue(Infragistics.Controls.Schedules.Primitives.TimescaleAreaBase.LocalTimeZoneTokenProperty);

					ScheduleUtilities.RemoveListener(chart.TaskRowDesiredExtents, this.Listener);

					chart.GridRowDesiredExtents = null;
					chart.TimescaleManager = null;
					chart.Gantt = null;
					chart.Project = null;
					chart.View = null;
					chart.ViewSettings = null;
					chart.TimelineTouchHelper = null;
					chart.VerticalScrollInfo = null;

					return;
				}

				chart.Gantt = this;
				chart.Project = this.Project;
				chart.View = this.View;
				chart.ViewSettings = this.ViewSettings;
				chart.TaskBarRoundingBehavior = this.TaskBarRoundingBehavior;
				chart.TaskBarHeight = this.TaskBarHeight;
				chart.TaskDependencyLineType = this.TaskDependencyLineType;
				chart.GridRowDesiredExtents = this._rowDesiredExtents;
				ScheduleUtilities.AddListener(chart.TaskRowDesiredExtents, this.Listener, false);
				chart.TimescaleManager = this._timescaleManager;
				chart.TimelineTouchHelper = this._chartTouchHelper;
				chart.VerticalScrollInfo = this._verticalScrollInfoManager.ScrollInfo;
				
				chart.SetBinding(Infragistics.Controls.Schedules.Primitives.TimescaleAreaBase.LocalTimeZoneTokenProperty, this._bindingCache.LocalTimeZoneTokenBinding);
				chart.HeaderPresenterDesiredSizeChanged += new EventHandler(OnTimescaleHeaderDesiredSizeChanged);
				chart.MouseWheel += new MouseWheelEventHandler(OnChartMouseWheel);
			}
		}
		#endregion //Private Methods

		#endregion //Methods

		#endregion //Implementation
	}

    #endregion //XamGantt Class
}
