/*
 * Turns change notifications from the project, its views, settings, tasks and column lists into
 * invalidation flags, then applies those flags later in one verification pass.
 * OnSubObjectPropertyChanged maps each source type and property name to one or more InternalFlags
 * through QueueInvalidation, then forwards the change to the base class. VerifyStateOverride reads
 * and clears each flag in a fixed order: view resolution, then table and items, timescale info,
 * timescale, project dates, row heights, active task, table columns, grid selection, selected-task
 * summaries, scroll range, command notification and column settings. Some early steps set
 * NotifyCanExecuteChanged directly, so the command notification later in the same pass picks them
 * up. The rest defines property callbacks that keep ActiveCell, ActiveRow and ActiveColumn
 * consistent with each other and with the inner grid, plus cached selection adapters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Collections;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
    public partial class XamGantt : ProjectControlBase, ICommandTarget
    {
        #region Infrastructure

        #region Invalidation

        #region OnSubObjectPropertyChanged

        /// <summary>
        /// Notifies that a property has been changed on a sub-object.
        /// </summary>
        /// <param name="dataItem">The item that the change occurred on.</param>
        /// <param name="propertyName">The name of the property that was changed.</param>
        /// <param name="extraInfo">Extra information about the change (like the collection index).</param>
        internal override void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
        {
            #region Tone down the switching
            // When the set of views changes, the current ViewKey may now resolve to a different
            // view or to none, so resolution reruns in VerifyStateOverride.
            if (dataItem is ICollection<ProjectView>)
            {
                this.QueueInvalidation(InternalFlags.ViewKeyChanged);
            }
            else if (dataItem is ProjectView)
            {
                switch (propertyName)
                {
                    case "TableKey":
                        // Only the current view matters here. A new table key means a different
                        // ProjectTable must be looked up, which is done under the ViewChanged
                        // step.
                        if (dataItem == this.View)
                            this.QueueInvalidation(InternalFlags.ViewChanged);
                        break;

                    case "Settings":
                        // Replacing the settings object of the current view can change its
                        // timescale, so the timescale is verified again.
                        if (dataItem == this.View)
                            this.QueueInvalidation(InternalFlags.TimescaleChanged);
                        break;
                }
            }
            else if (dataItem is ProjectViewSettings)
            {
                // No view check because if the property changed on something that is currently not active, it is still active later.
                if (propertyName == "Timescale")
                    this.QueueInvalidation(InternalFlags.TimescaleChanged);
            }
            else if (dataItem is Project)
            {
                // Only needed by the RootTask case, which reads the new root task from the
                // project.
                var project = dataItem as Project;

                switch (propertyName)
                {
                    // These three values feed the anchor date and the minimum visible range
                    // computed in the ProjectDates step.
                    case "Start":
                    case "Finish":
                    case "IsScheduledFromStart":
                        this.QueueInvalidation(InternalFlags.ProjectDates);
                        break;

                    // The resolved settings supply FirstDayOfWeek, which the TimescaleInfo step
                    // uses when it rebuilds the timescale info.
                    case "SettingsResolved":
                        this.QueueInvalidation(InternalFlags.TimescaleInfo);
                        break;

                    // These values change which Gantt commands can execute, so only a CanExecute
                    // notification is queued.
                    case "IsReadOnly":
                    case "IsEditingAllowed":
                    case "IsFeatureSupported":
                        this.QueueInvalidation(InternalFlags.NotifyCanExecuteChanged);
                        break;

                    // Here extraInfo is treated as the previous root task. It is unhooked before
                    // the new root is hooked, so root date changes keep arriving through the
                    // ProjectTask branch below. Dates are recomputed because the root task's dates
                    // can widen the minimum range.
                    case "RootTask":
                        this.HookUnhookTask(extraInfo as ProjectTask, false);
                        this.HookUnhookTask(project.RootTask, true);
                        this.QueueInvalidation(InternalFlags.ProjectDates);
                        break;
                }
            }
            else if (dataItem is ProjectTask)
            {
                var task = dataItem as ProjectTask;
                switch (propertyName)
                {
                    case "Start":
                    case "Finish":
                        // Only the root task's dates feed the project date range, so dates on
                        // other tasks are ignored.
                        if (task.IsProjectRoot)
                            this.QueueInvalidation(InternalFlags.ProjectDates);
                        break;
                }
            }
            else if (dataItem is ProjectSettings)
            {
                switch (propertyName)
                {
                    // The first day of the week is a constructor argument of TimescaleInfo, so the
                    // timescale info is rebuilt.
                    case "FirstDayOfWeek":
                        this.QueueInvalidation(InternalFlags.TimescaleInfo);
                        break;
                }
            }
            else if (dataItem is TimeZoneInfoProvider)
            {
                switch (propertyName)
                {
                    // The local token converts the UTC project dates to local time, so every
                    // derived date must be recomputed.
                    case "LocalToken":
                        this.QueueInvalidation(InternalFlags.ProjectDates);
                        break;
                }
            }
            else if (dataItem == this)
            {
                switch (propertyName)
                {
                    // Column settings changes are handled in the last step of VerifyStateOverride.
                    case "DefaultColumnSettings":
                        this.QueueInvalidation(InternalFlags.ColumnSettings);
                        break;

                    // A different time zone provider supplies a different local token, so anchor
                    // and range must be converted again.
                    case "TimeZoneInfoProviderResolved":
                        this.QueueInvalidation(InternalFlags.ProjectDates);
                        break;
                }
            }
            else if (dataItem is ExtentTracker<IProjectTask>)
            {
                // A change in the tracked task extents means the chart wants different row
                // heights. They are copied to the grid rows in the RowHeights step.
                this.QueueInvalidation(InternalFlags.RowHeights);
            }
            else if (dataItem is IList<ProjectColumn> && extraInfo is NotifyCollectionChangedEventArgs)
            {
                // Only collection changes on the active table's column list matter. Column lists
                // of other tables are ignored.
                var table = this.Table;
                if (table != null && dataItem == table.Columns)
                    this.QueueInvalidation(InternalFlags.TableColumnsChanged);
            }
            else if (dataItem is ProjectKeyedColumnSettings || dataItem is IKeyedList<ProjectKeyedColumnSettings, string>)
            {
                // Keyed settings changes trigger both the key diagnostic and the unused-column
                // update at the end of VerifyStateOverride.
                this.QueueInvalidation(InternalFlags.KeyedColumnSettings | InternalFlags.ColumnSettings);
            }
            else if (dataItem is ProjectColumnSettingsBase)
            {
                this.QueueInvalidation(InternalFlags.ColumnSettings);
            }
            #endregion // Tone down the switching

            #region Hookup to global NotifyListeners mechanism

            // Runs after the flags are queued, for every source, so other listeners still get the
            // notification.
            base.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);

            #endregion // Hookup to global NotifyListeners mechanism
        }

        #endregion // OnSubObjectPropertyChanged

        #endregion // Invalidation

        #region TouchActionHelper

        /// <summary>
        /// Touch actions are queued for as long as the chart's touch helper is deferring mouse
        /// actions.
        /// </summary>
        internal override bool ShouldQueueTouchActions
        {
            get { return _chartTouchHelper.ShouldDeferMouseActions; }
        }

        #endregion // TouchActionHelper

        #region VerifyStateOverride

        internal override void VerifyStateOverride()
        {
            // The base class verifies its own state first. This pass then handles this control's
            // flags in dependency order.
            base.VerifyStateOverride();
            
            // Read once for the whole pass. The view itself is read again below, because the first
            // step may replace it.
            var project = this.Project;
            var viewProvider = this.ViewProviderResolved;

            #region ViewKey / ViewChanged

            // Resolves the view from ViewKey. A null key with at least one view picks the first
            // view; otherwise the key is looked up by TryGetItem. With no provider, View is set to
            // null.
            if (this.GetFlag(InternalFlags.ViewKeyChanged))
            {
                this.SetFlag(InternalFlags.ViewKeyChanged, false);

                // Try to resolve the view.
                ProjectView view = null;
				if (viewProvider != null)
				{
					var viewKey = this.ViewKey;
					var views = viewProvider.Views;
					if (viewKey == null && views.Count > 0)
						view = views[0];
					else
						views.TryGetItem(this.ViewKey, out view);
				}
                // Change the view.
                this.View = view;
            }

            // Read after the ViewKey step so that later steps see the view just assigned.
            var projectView = this.View;

            // A new view or a new project both need the table, the column definitions and the
            // collection view rebuilt, so the two flags share one step.
            if (this.GetFlag(InternalFlags.ViewChanged) || this.GetFlag(InternalFlags.ProjectChanged))
            {
                this.SetFlag(InternalFlags.ViewChanged, false);
                this.SetFlag(InternalFlags.ProjectChanged, false);

                // These stay null unless view, project and provider are all present. The grid is
                // then cleared of its table and columns.
                ProjectTable table = null;
                IKeyedList<ProjectColumnDefinition, string> columnDefinitions = null;

                // Try to resolve the table.
                if (projectView != null && project != null && viewProvider != null)
                {
                    viewProvider.Tables.TryGetItem(projectView.TableKey, out table);
                    columnDefinitions = project.AllTaskColumns;
                }

                // Change the table.
                this.Table = table;

                if (_grid != null || _chart != null)
                {
                    var grid = _grid;
                    if (grid != null)
                    {
                        grid.ColumnDefinitions = columnDefinitions;
                        grid.ProjectTable = table;
                    }

                    if (project != null)
                    {
                        var collectionView = this.CollectionView;
                        // The collection view is created again only when none exists or it belongs
                        // to another project. Otherwise it is reused and only its View is updated.
                        if (collectionView == null || collectionView.Project != project)
                            this.CollectionView = collectionView = new ProjectTaskCollectionView(project)
                                {
                                    View = projectView
                                };

                        // Redundant right after creation, but it is needed on the reuse path to
                        // apply the current view.
                        collectionView.View = projectView;
                    }

                    // The same object is given to the grid as an ICollectionView and to the chart
                    // as an IList of tasks. The explicit cast used for the chart assumes it
                    // implements both.
                    var itemsSource = this.CollectionView as System.ComponentModel.ICollectionView;

                    if (grid != null)
                    {
                        grid.ItemsSource = itemsSource;
                        // Makes the grid apply the new table, columns and items now rather than in
                        // a later pass.
                        grid.VerifyState();
                    }

                    if (_chart != null)
                        _chart.Items = (IList<IProjectTask>)itemsSource;
                }

                // Set directly instead of queued, because the command notification step near the
                // end of this pass will handle it.
                this.SetFlag(InternalFlags.NotifyCanExecuteChanged, true);
            }
            #endregion // ViewKey / ViewChanged

            #region GanttDateInfo
            // Builds the timescale info from the first day of the week, the current culture and
            // the project range converted to local time. It runs before ProjectDates, which writes
            // Start and Finish into this same object.
            if (this.GetFlag(InternalFlags.TimescaleInfo))
            {
                this.SetFlag(InternalFlags.TimescaleInfo, false);

                if (project == null)
                    _timescaleManager.TimescaleInfo = null;
                else
                {
                    // Project dates are stored in UTC. The local token converts them into the
                    // user's time zone.
                    var localToken = this.TimeZoneInfoProviderResolved.LocalToken;

                    var localRange = ScheduleUtilities.ConvertFromUtc(localToken, new DateRange(project.Start, project.Finish));

                    _timescaleManager.TimescaleInfo = new Primitives.TimescaleInfo(project.SettingsResolved.FirstDayOfWeek, null, CultureInfo.CurrentCulture)
                                                          {
                                                              Start = localRange.Start,
                                                              Finish = localRange.End
                                                          };
                }
            }
            #endregion // GanttDateInfo

            #region TimescaleChanged
            if (this.GetFlag(InternalFlags.TimescaleChanged))
            {
                this.SetFlag(InternalFlags.TimescaleChanged, false);
                // Handled after the timescale info so that verification sees the rebuilt info.
                this.VerifyTimescale();
            }
            #endregion //TimescaleChanged

            #region ProjectDates

            // Recomputes the anchor date and the minimum range. The anchor is the project start
            // when scheduling from start, otherwise the project finish. With no project it is
            // today at midnight, taken to UTC and converted back through the same token.
            if (this.GetFlag(InternalFlags.ProjectDates))
            {
                this.SetFlag(InternalFlags.ProjectDates, false);

                var localToken = this.TimeZoneInfoProviderResolved.LocalToken;

                // If there is no project, set anchor date to today at midnight.
                _timescaleManager.AnchorDate = ScheduleUtilities.ConvertFromUtc(localToken, project == null ? DateTime.Today.ToUniversalTime() : project.IsScheduledFromStart ? project.Start : project.Finish);
                if (project != null)
                {
                    // The minimum range starts as the project range and grows to cover the root
                    // task on the scheduling side only. For example, if the project is scheduled
                    // from start on day 10 and its root task starts on day 8, the range start
                    // becomes day 8 and its end stays unchanged.
                    var localRange = ScheduleUtilities.ConvertFromUtc(localToken, new DateRange(project.Start, project.Finish));
                    var minRange = localRange;

                    var task = project.RootTask;
                    if (task != null)
                    {
                        if (task.Start != null && project.IsScheduledFromStart)
                            minRange.Start = ProjectUtilities.Min(minRange.Start, task.GetLocal(ProjectTaskDateProperty.Start, localToken).Value);
                        if (task.Finish != null && !project.IsScheduledFromStart)
                            minRange.End = ProjectUtilities.Max(minRange.End, task.GetLocal(ProjectTaskDateProperty.Finish, localToken).Value);
                    }

                    _timescaleManager.MinimumRange = minRange;
                    // The timescale info keeps the project's own range, not the widened minimum
                    // range.
                    _timescaleManager.TimescaleInfo.Start = localRange.Start;
                    _timescaleManager.TimescaleInfo.Finish = localRange.End;
                }

                // Changed dates can affect whether date-based commands are available.
                this.SetFlag(InternalFlags.NotifyCanExecuteChanged, true);
            }
            #endregion ProjectDates

            #region RowHeights
            // Copies each task's desired chart height to the matching visible grid row as its
            // minimum height. The rows panel is measured again once, and only if at least one
            // application reported a change.
            if (this.GetFlag(InternalFlags.RowHeights))
            {
                this.SetFlag(InternalFlags.RowHeights, false);

                var heights = _chart == null ? null : _chart.TaskRowDesiredExtents;
                var rowsPanel = _grid == null ? null : _grid.Panel as ProjectTableGridRowsPanel;

                if (rowsPanel != null && heights != null)
                {
                    bool invalidate = false;
                    foreach (RowBase row in rowsPanel.VisibleRows)
                    {
                        // Visible rows without a task as data, such as non-data rows, are skipped.
                        var task = row.Data as IProjectTask;
                        if (task == null)
                            continue;

                        // The tracker may have no height for a task. A null height is still passed
                        // on when it differs from the current minimum.
                        double? height = heights[task];
                        if (row.MinimumRowHeight != height)
                        {
                            invalidate |= this.ApplyMinRowHeight(row, height);
                        }
                    }
                    
                    if (invalidate)
                        rowsPanel.InvalidateMeasure();
                }
            }
            #endregion RowHeights

            #region ActiveTask
            // Marks the active chart row. Only rows the chart currently shows are updated, and
            // with no active row every visible chart row is set inactive.
            if (this.GetFlag(InternalFlags.ActiveTask))
            {
                this.SetFlag(InternalFlags.ActiveTask, false);

                var activeRow = this.ActiveRow;
                var activeTask = activeRow == null ? null : activeRow.Value.Task;

                if (_chart != null)
                {
                    foreach (var row in _chart.VisibleRowsManager.VisibleRows)
                        row.IsActive = activeTask != null && row.Task == activeTask;
                }
            }
            #endregion ActiveTask

            #region TableColumnsChanged
            // Removes selected grid columns whose definition is no longer in the active table, or
            // all of them when there is no table. The selection is copied to an array first, so
            // removing items does not disturb the loop.
            if (this.GetFlag(InternalFlags.TableColumnsChanged))
            {
                this.SetFlag(InternalFlags.TableColumnsChanged, false);

                if( _grid != null && _grid.SelectionSettings != null )
                {
                    var table = this.Table;
                    var columns = _grid.SelectionSettings.SelectedColumns;
                    var selectedColumns = columns.ToArray();

                    foreach( var column in selectedColumns )
                    {
                        var columnDefinition = Schedules.Primitives.ProjectTableGrid.GetColumnDefinition( column );
                        if( columnDefinition == null || table == null || !table.Columns.ContainsKey( columnDefinition.Key ) )
                        {
                            columns.Remove(column);
                        }
                    }
                }
            }
            #endregion TableColumnsChanged

            #region GridSelectionChanged
            // Refreshes the selected tasks from the grid, then mirrors each grid row's selection
            // onto its visible chart row. A chart row with no grid Row becomes unselected.
            if (this.GetFlag(InternalFlags.GridSelectionChanged))
            {
                this.SetFlag(InternalFlags.GridSelectionChanged, false);

                this.InitializeSelectedTasksFromGrid();
                if (_chart != null)
                {
                    foreach (var row in _chart.VisibleRowsManager.VisibleRows)
                    {
                        var gridRow = row.GridRow as Row;
                        row.IsSelected = gridRow != null && gridRow.IsSelected;
                    }
                }
            }
            #endregion GridSelectionChanged

            #region SelectedTaskProperties
            // Each summary is true or false when every selected task agrees, and null when they
            // differ. For example, active, active and inactive gives null, while three manual
            // tasks give true. With no selection both values are cleared, and the loop stops early
            // once both are null.
            if (this.GetFlag(InternalFlags.SelectedTaskProperties))
            {
                this.SetFlag(InternalFlags.SelectedTaskProperties, false);

                if (_selectedTasks.Count == 0)
                {
                    this.ClearValue(XamGantt.AreSelectedTasksActivePropertyKey);
                    this.ClearValue(XamGantt.AreSelectedTasksManualPropertyKey);
                }
                else
                {
                    var enumerator = _selectedTasks.GetEnumerator();
                    enumerator.MoveNext();

                    bool? areSelectedTasksActive = enumerator.Current.IsActive;
                    bool? areSelectedTasksManual = enumerator.Current.IsManual;

                    while (enumerator.MoveNext() && (areSelectedTasksActive != null || areSelectedTasksManual != null))
                    {
                        var item = enumerator.Current;

                        if (areSelectedTasksActive != item.IsActive)
                            areSelectedTasksActive = null;

                        if (areSelectedTasksManual != item.IsManual)
                            areSelectedTasksManual = null;
                    }

                    this.AreSelectedTasksActive = areSelectedTasksActive;
                    this.AreSelectedTasksManual = areSelectedTasksManual;
                }

                this.SetFlag(InternalFlags.NotifyCanExecuteChanged, true);
            }
            #endregion SelectedTaskProperties

            // Runs on every pass, after the timescale and date steps that can change the range it
            // scrolls within.
            _timescaleManager.VerifyScrollRange();

            // Placed after every step that sets this flag, so each pass raises at most one
            // CanExecute notification.
            if (this.GetFlag(InternalFlags.NotifyCanExecuteChanged))
            {
                this.SetFlag(InternalFlags.NotifyCanExecuteChanged, false);
                CommandSourceManager.NotifyCanExecuteChanged(typeof(GanttCommand));
            }

            #region Check for invalid column keys

            // Diagnostic only. It runs only with a debugger attached and logging enabled, writes
            // one message at the first settings entry without a key, then checks the keys against
            // the project's task columns.
            if (this.GetFlag(InternalFlags.KeyedColumnSettings))
            {
                this.SetFlag(InternalFlags.KeyedColumnSettings, false);

                var keyedColumnSettings = this.ColumnSettings;
                if (keyedColumnSettings != null && Debugger.IsAttached && Debugger.IsLogging())
                {
                    foreach (var columnSetting in keyedColumnSettings)
                    {
                        if (string.IsNullOrEmpty(columnSetting.ColumnKey))
                        {
                            Debugger.Log(20, "Global", Project.GetString("LE_Diagnostics_InvalidKeyedColumnSettings"));
                            break;
                        }
                    }

                    if (project != null)
                        ProjectUtilities.DebugColumnKeys(keyedColumnSettings, project.AllTaskColumns, c => c.ColumnKey, "ColumnSettings", "XamGantt", Name);
                }
            }

            // Lets the unused task columns update themselves after any column settings change.
            if (this.GetFlag(InternalFlags.ColumnSettings))
            {
                this.SetFlag(InternalFlags.ColumnSettings, false);

                _unusedTaskColumns.OnGanttColumnSettingsChanged();
            }

            #endregion // Check for invalid column keys
        }

        #endregion // VerifyStateOverride

        #endregion // Infrastructure

        #region ActiveCell

        /// <summary>
        /// Identifies the <see cref="ActiveCell"/> dependency property.
        /// </summary>
        /// <seealso cref="ActiveCell"/>

        private static void OnActiveCellChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Derives ActiveRow and ActiveColumn from the new cell first. It then pushes the cell
            // into the inner grid when the grid's current cell differs, which keeps the two from
            // re-setting each other in a loop.
            XamGantt gantt = (XamGantt)d;
        
            GanttGridCell? oldValue = (GanttGridCell?)e.OldValue;
            GanttGridCell? newValue = (GanttGridCell?)e.NewValue;

            gantt.ActiveRow = newValue == null ? null : (GanttGridRow?)newValue.Value.Row;
            gantt.ActiveColumn = newValue == null ? null : (GanttGridColumn?)newValue.Value.Column;

            var grid = gantt._grid;
            var project = gantt.Project;
            if (grid != null && project != null)
            {
                var gridActiveCell = grid.ActiveCell;
                var currentActiveCell = gridActiveCell == null ? null : (GanttGridCell?)XamGantt.CreateGanttGridCell(gridActiveCell);

                if (!Equals(currentActiveCell, newValue))
                {
                    if (newValue == null)
                    {
                        grid.SetActiveCell(null);
                    }
                    else
                    {
                        RowBase currentRow = null;
                        // If the task is unchanged the grid's current row is reused. Otherwise the
                        // row is found through the data manager's index for the task, and a
                        // negative index leaves no row.
                        if (currentActiveCell != null && currentActiveCell.Value.Task == newValue.Value.Task)
                            currentRow = gridActiveCell == null ? null : gridActiveCell.Row;
                        else
                        {
                            var dataManager = grid.RowsManager.DataManager;
                            if (dataManager != null)
                            {
                                int index = dataManager.ResolveIndexForRecord(newValue.Value.Task);
                                if (index >= 0)
                                    currentRow = grid.Rows[index];
                            }
                        }

                        if(currentRow != null)
                        {
                            ProjectColumnDefinition columnDefinition;
                            // The column key is mapped to its definition and then to the grid's
                            // column key. The cell is activated only when that column exists and
                            // is visible.
                            if (project.AllTaskColumns.TryGetItem(newValue.Value.ColumnKey, out columnDefinition))
                            {
                                var columnKey = Primitives.ProjectTableGrid.GetGridColumnKey(columnDefinition);
                                var column = grid.RowsManager.ColumnLayout.Columns[columnKey] as Column;

                                if (column != null && column.Visibility == Visibility.Visible)
                                    grid.SetActiveCell(currentRow.Cells[column]);
                            }

                            // Writes back whatever the grid actually activated, so ActiveCell
                            // matches the grid. The exception is a request with an empty column
                            // key that landed on the filler column, where the requested value is
                            // kept.
                            var innerActiveCell = grid.ActiveCell;
                            if (innerActiveCell == null ||
                                !(string.IsNullOrEmpty(newValue.Value.ColumnKey) && innerActiveCell.Column is FillerColumn))
                            {
                                gantt.ActiveCell = CreateGanttGridCell(innerActiveCell);
                            }
                        }
                    }
                }
            }

            // Queued for every change, including when there is no grid or project.
            gantt.QueueInvalidation(InternalFlags.NotifyCanExecuteChanged);
            gantt.OnActiveCellChanged();
        }

        /// <summary>
        /// Gets or sets the GanttGridCell that represents the value at the intersection of the last active column and row.
        /// </summary>
        public GanttGridCell? ActiveCell
        {
            get { return (GanttGridCell?)this.GetValue(ActiveCellProperty); }
            set { this.SetValue(XamGantt.ActiveCellProperty, value); }
        }

        #endregion // ActiveCell

        #region ActiveColumn

        /// <summary>
        /// Identifies the <see cref="ActiveColumn"/> dependency property.
        /// </summary>
        /// <seealso cref="ActiveColumn"/>

        private static void OnActiveColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Combines the new column with the current row, taken from ActiveCell when there is
            // one and from ActiveRow otherwise. A null column, or no row, clears an existing
            // active cell.
            XamGantt gantt = (XamGantt)d;

            GanttGridColumn? newValue = (GanttGridColumn?)e.NewValue;


            GanttGridCell? activeCell = gantt.ActiveCell ?? (GanttGridCell?)null;
            GanttGridRow? activeRow = activeCell == null ? gantt.ActiveRow : (GanttGridRow?)activeCell.Value.Row;

            if (activeRow != null && newValue != null)
                gantt.ActiveCell = new GanttGridCell(activeRow.Value.Task, newValue.Value.Key);
            else if (activeCell != null)
                gantt.ActiveCell = null;
        }

        /// <summary>
        /// Gets or sets the GanttGridColumn that represents the column containing the last active cell.
        /// </summary>
        public GanttGridColumn? ActiveColumn
        {
            get { return (GanttGridColumn?)this.GetValue(ActiveColumnProperty); }
            set { this.SetValue(XamGantt.ActiveColumnProperty, value); }
        }

        #endregion // ActiveColumn

        #region ActiveRow

        /// <summary>
        /// Identifies the <see cref="ActiveRow"/> dependency property.
        /// </summary>
        /// <seealso cref="ActiveRow"/>

        private static void OnActiveRowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // If the task is hidden under a collapsed parent, every ancestor is expanded inside a
            // deferred refresh, so the task view refreshes only once.
            XamGantt gantt = (XamGantt)d;

            GanttGridRow? newValue = (GanttGridRow?)e.NewValue;


            IProjectTask task = newValue == null ? null : newValue.Value.Task;

            var project = gantt.Project;
            var projectTask = task as ProjectTask;
            // The task counts as hidden when the uncollapsed task found for it in the current view
            // is not the task itself.
            if (projectTask != null && project != null && ProjectUtilities.GetUncollapsedTask(task, gantt.View) != task)
            {
                using (project.TaskCollectionViewManager.DeferRefresh())
                {
                    for (var currentTask = projectTask.Parent; currentTask != null; currentTask = currentTask.Parent)
                    {
                        currentTask.IsExpanded = true;
                    }
                }
            }

            // Keeps the previous active cell's column on the new row. A null row clears the cell,
            // and with no previous cell none is created.
            GanttGridCell? oldActiveCell = gantt.ActiveCell;
            
            if (oldActiveCell != null && task != null)
                gantt.ActiveCell = new GanttGridCell(task, oldActiveCell.Value.ColumnKey);
            else if (oldActiveCell != null)
                gantt.ActiveCell = null;

            var grid = gantt._grid;
            // The grid tracks the same task as its active item, and the chart highlight is
            // refreshed in the ActiveTask step.
            if (grid != null)
                grid.ActiveItem = task;

            gantt.QueueInvalidation(InternalFlags.ActiveTask);
        }

        /// <summary>
        /// Gets or sets the GanttGridRow that represents the row of the last active cell.
        /// </summary>
        public GanttGridRow? ActiveRow
        {
            get { return (GanttGridRow?)this.GetValue(ActiveRowProperty); }
            set { this.SetValue(XamGantt.ActiveRowProperty, value); }
        }

        #endregion // ActiveRow

        #region AreSelectedTasksActive

        /// <summary>
        /// Identifies the read-only <see cref="AreSelectedTasksActive"/> dependency property.
        /// </summary>
        /// <seealso cref="AreSelectedTasksActive"/>

        /// <summary>
        /// Identifies the <see cref="AreSelectedTasksActive"/> dependency property.
        /// </summary>
        /// <seealso cref="AreSelectedTasksActive"/>

        /// <summary>
        /// Gets a Boolean indicating if all selected tasks are active.
        /// </summary>
        /// <remarks>
        /// Inactive tasks are transparent.
        /// </remarks>
        public bool? AreSelectedTasksActive
        {
            // Written only through the private key by the SelectedTaskProperties step. Null means
            // the selected tasks disagree; with no selection the value is cleared to its default.
            get { return (bool?)this.GetValue(AreSelectedTasksActiveProperty); }
            private set { this.SetValue(XamGantt.AreSelectedTasksActivePropertyKey, value); }
        }


        #endregion // AreSelectedTasksActive

        #region AreSelectedTasksManual

        /// <summary>
        /// Identifies the read-only <see cref="AreSelectedTasksManual"/> dependency property.
        /// </summary>
        /// <seealso cref="AreSelectedTasksManual"/>

        /// <summary>
        /// Identifies the <see cref="AreSelectedTasksManual"/> dependency property.
        /// </summary>
        /// <seealso cref="AreSelectedTasksManual"/>

        /// <summary>
        /// Gets a Boolean indicating if all selected tasks are set to manual scheduling.
        /// </summary>
        /// <remarks>
        /// Manual scheduled tasks have hatched outlines.
        /// </remarks>
        public bool? AreSelectedTasksManual
        {
            // Computed the same way as AreSelectedTasksActive, from each selected task's IsManual.
            get { return (bool?)this.GetValue(AreSelectedTasksManualProperty); }
            private set { this.SetValue(XamGantt.AreSelectedTasksManualPropertyKey, value); }
        }

        #endregion // AreSelectedTasksManual

        #region ChartWidth

        /// <summary>
        /// Identifies the <see cref="ChartWidth"/> dependency property.
        /// </summary>
        /// <seealso cref="ChartWidth"/>

        /// <summary>
        /// Gets/sets the width of the chart area.  
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// This property identifies the width of the right part of the grid which shows the chart.  This 
        /// part of the grid displays a visual representation of the tasks over time.
        /// </para>
        /// </remarks>
        public GridLength ChartWidth
        {
            get { return (GridLength)this.GetValue(ChartWidthProperty); }
            set { this.SetValue(ChartWidthProperty, value); }
        }

        #endregion // ChartWidth

        #region ColumnSettings

        /// <summary>
        /// Gets the keyed column settings used by the control.
        /// </summary>
        public IKeyedList<ProjectKeyedColumnSettings, string> ColumnSettings { get { return _columnSettings; } }

        #endregion // ColumnSettings

        #region ContextMenuProvider

        /// <summary>
        /// Identifies the <see cref="ContextMenuProvider"/> dependency property
        /// </summary>
        /// <seealso cref="ContextMenuProvider"/>

        private static void OnContextMenuProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt xamGantt = (XamGantt)d;
            // A null provider is replaced by a new default provider, so the resolved value is
            // never null after this callback.
            xamGantt.ContextMenuProviderResolved = (GanttContextMenuProvider)e.NewValue ?? new GanttContextMenuProvider();
        }

        /// <summary>
        /// The <see cref="GanttContextMenuProvider"/> used to customize the context menus for the grid and chart.
        /// </summary>
        public GanttContextMenuProvider ContextMenuProvider
        {
            get { return (GanttContextMenuProvider)this.GetValue(ContextMenuProviderProperty); }
            set { this.SetValue(ContextMenuProviderProperty, value); }
        }
        #endregion // ContextMenuProvider

        #region ContextMenuProviderResolved

        /// <summary>
        /// Identifies the read-only <see cref="ContextMenuProviderResolved"/> dependency property.
        /// </summary>

		/// <summary>
		/// Identifies the <see cref="ContextMenuProviderResolved"/> dependency property
		/// </summary>
		/// <seealso cref="ContextMenuProviderResolved"/>

        private static void OnContextMenuProviderResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamGantt xamGantt = (XamGantt)d;
            // The context menu helper always uses the resolved provider, never the raw property
            // value.
            xamGantt._contextMenuHelper.MenuProvider = (GanttContextMenuProvider)e.NewValue;
        }

		/// <summary>
		/// Gets the resolved <see cref="GanttContextMenuProvider"/> to use for context menu information.
		/// </summary>
        [Browsable(false)]
        public GanttContextMenuProvider ContextMenuProviderResolved
        {
            get { return (GanttContextMenuProvider)this.GetValue(ContextMenuProviderResolvedProperty); }
            private set { this.SetValue(ContextMenuProviderResolvedPropertyKey, value); }
        }


        #endregion // ContextMenuProviderResolved

        #region DefaultColumnSettings

        /// <summary>
        /// Identifies the <see cref="DefaultColumnSettings"/> dependency property
        /// </summary>
        /// <seealso cref="DefaultColumnSettings"/>

        private static void OnDefaultColumnSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Assigning the same instance again does nothing, which avoids registering the
            // listener twice.
            if (e.OldValue == e.NewValue)
                return;

            XamGantt gantt = (XamGantt)d;

            // Moves the listener from the old settings to the new ones and stores them in the
            // backing field that the getter reads.
            ScheduleUtilities.ManageListenerHelper(ref gantt._defaultColumnSettings,
                (ProjectColumnSettings)e.NewValue,
                gantt.Listener,
                true);

            // Raises the change through the listener mechanism, which reaches
            // OnSubObjectPropertyChanged and queues a ColumnSettings update.
            gantt.NotifyListenersHelper(e, false, false);

            // The grid receives the new settings right away, if it exists.
            if (gantt._grid != null)
                gantt._grid.DefaultColumnSettings = gantt.DefaultColumnSettings;
        }

        /// <summary>
        /// Gets/sets the ProjectColumnSettings to use for columns that don't explicitly have them set.
        /// </summary>
        /// <remarks>
        /// <para class="body">This property represents a ProjectColumnSettings that is used when none is provided with a keyed column setting or manually bound column.</para>
        /// </remarks>
        /// <seealso cref="DefaultColumnSettingsProperty"/>
        public ProjectColumnSettings DefaultColumnSettings
        {
            // Reads the field kept in sync by the change callback instead of the dependency
            // property.
            get { return _defaultColumnSettings; }
            set { this.SetValue(XamGantt.DefaultColumnSettingsProperty, value); }
        }

        #endregion // DefaultColumnSettings

        #region ExpansionIndicatorStyle

        /// <summary>
        /// Identifies the <see cref="ExpansionIndicatorStyle"/> dependency property
        /// </summary>
        /// <seealso cref="ExpansionIndicatorStyle"/>

        /// <summary>
        /// Gets/sets the Style that will be applied to all ExpansionIndicator instances in the grid.
        /// </summary>
        public Style ExpansionIndicatorStyle
        {
            get { return (Style)this.GetValue(ExpansionIndicatorStyleProperty); }
            set { this.SetValue(ExpansionIndicatorStyleProperty, value); }
        }

        #endregion //ExpansionIndicatorStyle

        #region GridWidth

        /// <summary>
        /// Identifies the <see cref="GridWidth"/> dependency property.
        /// </summary>
        /// <seealso cref="GridWidth"/>

        /// <summary>
        /// Gets/sets the width of the grid area.  
        /// </summary>
        /// <remarks>
        /// <para class="body">
        /// This property identifies the width of the left part of the grid containing column headers and grid data..
        /// </para>
        /// </remarks>
        public GridLength GridWidth
        {
            get { return (GridLength)this.GetValue(GridWidthProperty); }
            set { this.SetValue(GridWidthProperty, value); }
        }

        #endregion // GridWidth

        #region ManualValueTextBlockStyle

        /// <summary>
        /// Identifies the <see cref="ManualValueTextBlockStyle"/> dependency property
        /// </summary>
        /// <seealso cref="ManualValueTextBlockStyle"/>

        /// <summary>
        /// Gets/sets the Style that will be applied to all TextBlock instances that display manual values.
        /// </summary>
        public Style ManualValueTextBlockStyle
        {
            get { return (Style)this.GetValue(ManualValueTextBlockStyleProperty); }
            set { this.SetValue(ManualValueTextBlockStyleProperty, value); }
        }

        #endregion //ManualValueTextBlockStyle

        #region Selection

        /// <summary>
        /// Gets a collection containing the selected GanttGridCell's in the gird.
        /// </summary>
        [Browsable(false)]
        public IList<GanttGridCell> SelectedCells
        {
            get
            {
                // Created on first access and cached. It needs Grid to exist at that moment and
                // wraps the grid's selected-cells collection from that point on.
                if (_selectedCells == null)
                    _selectedCells = this.CreateGridCellAdapterCollection(this.Grid.SelectionSettings.SelectedCells);

                return _selectedCells;
            }
        }

        /// <summary>
        /// Gets a collection containing the selected GanttGridColumn's in the gird.
        /// </summary>
        [Browsable(false)]
        public IList<GanttGridColumn> SelectedColumns
        {
            get
            {
                // Cached like SelectedCells, wrapping the grid's selected columns. Grid must exist
                // on first access.
                if (_selectedColumns == null)
                    _selectedColumns = this.CreateGridColumnAdapterCollection(this.Grid.SelectionSettings.SelectedColumns);

                return _selectedColumns;
            }
        }

        /// <summary>
        /// Gets a collection containing the selected GanttGridRow's in the gird.
        /// </summary>
        [Browsable(false)]
        public IList<GanttGridRow> SelectedRows
        {
            get
            {
                // Cached like SelectedCells, wrapping the grid's selected rows. Grid must exist on
                // first access.
                if (_selectedRows == null)
                    _selectedRows = this.CreateGridRowAdapterCollection(this.Grid.SelectionSettings.SelectedRows);

                return _selectedRows;
            }
        }

        #endregion // Selection       
    }
}
