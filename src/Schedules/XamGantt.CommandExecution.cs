/*
 * Runs the gantt's commands and works out the state those commands depend on. GetCurrentState
 * turns the states named by a command's definition into GanttStates flags, and along the way it
 * resolves the single task and the task list the command acts on. ProcessKeyDown uses those
 * results and hands them to ExecuteCommand. ExecuteCommand checks CanExecuteCommand, raises the
 * cancellable executing event, runs the command's branch of the switch and then raises the
 * executed event. Task edits are wrapped in DeferRecalculate and DeferRefresh scopes, and some
 * also run inside a committed transaction. The other helpers select a row by its task, place the
 * context menu of a dependency line and record row heights after rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
    public partial class XamGantt : ProjectControlBase, ICommandTarget
    {
        #region Methods

        #region Private Methods

        /// <summary>
        /// The state and tasks are passed in rather than recomputed, so the permission check and
        /// the action see the same tasks. The method returns true when the command ran or a handler
        /// cancelled it. It returns false when the command may not run, when there is no project,
        /// when a branch's guard fails, or when a ProjectInvalidOperationException was caught.
        /// </summary>
        private bool ExecuteCommand(
            GanttCommandId command,
            object commandParameter,
            FrameworkElement sourceElement,
            long currentState,
            ProjectTask singleTask,
            IEnumerable<IProjectTask> multipleTasks,
            bool showErrorMessage)
        {
            // When CanExecuteCommand refuses, no event is raised at all.
            if (!this.CanExecuteCommand(command, commandParameter, currentState, singleTask, multipleTasks))
                return false;

            var project = this.Project;
            if (project == null)
                return false;

            // Handlers see the command before anything changes. Setting Cancel makes the method
            // return true without running the command and without raising the executed event.
            var executingArgs = new GanttCommandExecutingEventArgs(command, commandParameter, sourceElement);
            this.OnCommandExecuting(executingArgs);

            if (executingArgs.Cancel)
            {
                return true;
            }
            // This stays false for branches whose guard fails (no view, no active cell, no edit
            // cell) and when an exception is caught below. The executed event is still raised in
            // those cases.
            bool isExecuted = false;

            try
            {
                switch (command)
                {
                    case GanttCommandId.CancelTaskBarDrag:
                        this._chart.DragManager.CancelDrag();
                        isExecuted = true;
                        break;
                    case GanttCommandId.ChangeTaskToActive:
                        // The using scopes end in reverse order: first the transaction, after
                        // Commit, then the DeferRecalculate scope. If ForceActive throws, Commit
                        // is skipped and the transaction is only disposed.
                        using (project.DeferRecalculate())
                        using (var transaction = project.CreateTransaction())
                        {
                            ProjectUtilities.ForceActive(multipleTasks, project, this.Grid, this.ViewProviderResolved);
                            transaction.Commit();
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.ChangeTaskToInactive:
                        {
                            // A project without an IsActive task column returns false from inside
                            // the switch, which also skips the executed event.
                            var activeColumn = ProjectUtilities.GetTaskColumn(project, "IsActive");
                            if (activeColumn == null)
                                return false;

                            using (project.DeferRecalculate())
                            using (var transaction = project.CreateTransaction())
                            {
                                var grid = this.Grid;
                                var viewProvider = this.ViewProviderResolved;
                                foreach (var task in multipleTasks)
                                {
                                    // Each task is checked separately against the column's edit
                                    // rules. A task that may not be edited keeps its value, and
                                    // the loop goes on with the others.
                                    if (ProjectUtilities.CanEditColumn(project, grid, viewProvider, activeColumn, task))
                                        task.IsActive = false;
                                }

                                transaction.Commit();
                            }

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.ToggleTaskActive:
                        {
                            var activeColumn = ProjectUtilities.GetTaskColumn(project, "IsActive");
                            if (activeColumn == null)
                                return false;

                            using (project.DeferRecalculate())
                            using (var transaction = project.CreateTransaction())
                            {
                                var grid = this.Grid;
                                var viewProvider = this.ViewProviderResolved;
                                // Unlike ChangeTaskToInactive, which walks the full list, this
                                // loop only flips tasks returned by GetAncestorTasksOnly with
                                // true, and each one is flipped from its own current value.
                                foreach (var task in GetAncestorTasksOnly(multipleTasks, true))
                                {
                                    if (ProjectUtilities.CanEditColumn(project, grid, viewProvider, activeColumn, task))
                                        task.IsActive = !task.IsActive;
                                }

                                transaction.Commit();
                            }

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.IndentTask:
                        // The view refresh and the recalculation are deferred around the whole
                        // loop. The order in which tasks are indented comes from GetSortedTasks:
                        // indent passes true here and outdent passes false.
                        using (project.TaskCollectionViewManager.DeferRefresh())
                        using (project.DeferRecalculate())
                        {
                            var tasksToIndent = GetAncestorTasksOnly(multipleTasks, false);
                            foreach (var task in ProjectUtilities.GetSortedTasks(tasksToIndent, true))
                                task.Indent();
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.OutdentTask:
                        using (project.TaskCollectionViewManager.DeferRefresh())
                        using (project.DeferRecalculate())
                        {
                            var tasksToOutdent = GetAncestorTasksOnly(multipleTasks, false);
                            foreach (var task in ProjectUtilities.GetSortedTasks(tasksToOutdent, false))
                                task.Outdent();
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.ChangeTaskToManual:
                    case GanttCommandId.ChangeTaskToAutomatic:
                        {
                            // Both commands share one branch; the flag written is true for
                            // ChangeTaskToManual and false for ChangeTaskToAutomatic.
                            bool isManual = command == GanttCommandId.ChangeTaskToManual;
                            var isManualColumn = project.AllTaskColumns["IsManual"];

                            using (project.DeferRecalculate())
                            {
                                var grid = this.Grid;
                                var viewProvider = this.ViewProviderResolved;
                                foreach (var task in multipleTasks)
                                {
                                    // As with IsActive, tasks whose IsManual column may not be
                                    // edited are skipped one by one, and no transaction is opened
                                    // here.
                                    if (ProjectUtilities.CanEditColumn(project, grid, viewProvider, isManualColumn, task))
                                        task.IsManual = isManual;
                                }
                            }

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.HideSubtasks:
                        using (project.TaskCollectionViewManager.DeferRefresh())
                        {
                            foreach (var task in multipleTasks)
                            {
                                // Only tasks that have child tasks are collapsed. ShowSubtasks
                                // below sets IsExpanded on every task in the list.
                                if (CoreUtilities.HasItems(task.Tasks))
                                    task.IsExpanded = false;
                            }
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.ShowSubtasks:
                        using (project.TaskCollectionViewManager.DeferRefresh())
                        {
                            foreach (var task in multipleTasks)
                                task.IsExpanded = true;
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.ClearSort:
                        {
                            // Without a view nothing is cleared and isExecuted stays false. With a
                            // view, the grid's own sorted columns are cleared as well when the
                            // grid and its sorting settings exist.
                            var view = this.View;
                            if (view != null)
                            {
                                view.SortedColumns.Clear();

                                if (this.Grid != null && this.Grid.SortingSettings != null)
                                    this.Grid.SortingSettings.SortedColumns.Clear();

                                isExecuted = true;
                            }
                        }
                        break;
                    case GanttCommandId.ScrollToNextTimescaleItem:
                        // The four timescale scroll commands map item steps to the large increment
                        // and decrement, and page steps to the page increment and decrement.
                        this._timescaleManager.ScrollInfo.Scroll(ScrollInfoAmount.LargeIncrement);
                        isExecuted = true;
                        break;
                    case GanttCommandId.ScrollToNextTimescalePage:
                        this._timescaleManager.ScrollInfo.Scroll(ScrollInfoAmount.PageIncrement);
                        isExecuted = true;
                        break;
                    case GanttCommandId.ScrollToPreviousTimescaleItem:
                        this._timescaleManager.ScrollInfo.Scroll(ScrollInfoAmount.LargeDecrement);
                        isExecuted = true;
                        break;
                    case GanttCommandId.ScrollToPreviousTimescalePage:
                        this._timescaleManager.ScrollInfo.Scroll(ScrollInfoAmount.PageDecrement);
                        isExecuted = true;
                        break;
                    case GanttCommandId.ScrollToProjectStart:
                    case GanttCommandId.ScrollToProjectFinish:
                        if (project != null)
                        {
                            // The project's start or finish is converted to local time with the
                            // resolved time zone token. isStart tells ScrollTo which edge of the
                            // project is the target.
                            bool isStart = command == GanttCommandId.ScrollToProjectStart;
                            var projectDateProperty = isStart ? ProjectDateProperty.Start : ProjectDateProperty.Finish;
                            this._timescaleManager.ScrollTo(project.GetLocal(projectDateProperty, this.TimeZoneInfoProviderResolved.LocalToken), isStart);

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.ScrollToTaskStart:
                    case GanttCommandId.ScrollToTaskFinish:
                        {
                            bool isStart = command == GanttCommandId.ScrollToTaskStart;
                            var taskDateProperty = isStart ? ProjectTaskDateProperty.Start : ProjectTaskDateProperty.Finish;
                            // Besides scrolling the chart to the task's start or finish, the task
                            // is made current in the collection view when one exists.
                            this._timescaleManager.ScrollTo(singleTask.GetLocal(taskDateProperty, this.TimeZoneInfoProviderResolved.LocalToken), isStart);

                            var collectionView = this.CollectionView;
                            if (collectionView != null)
                                collectionView.MoveCurrentTo(singleTask);

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.HideColumn:
                        {
                            // The columns come from the command parameter, or from the selected
                            // columns when the parameter yields null. Definitions whose key is not
                            // in the table are skipped.
                            var table = (this._grid != null) ? this._grid.ProjectTable : null;
                            var columnsToHide = this.GetCommandColumnDefinitions(commandParameter) ?? this.GetSelectedColumnDefinitions();
                            foreach (var definition in columnsToHide)
                            {
                                int index = table.Columns.IndexOfKey(definition.Key);
                                if (0 <= index)
                                {
                                    var column = table.Columns[index];

                                    // AllowHide is resolved for the column with true as the
                                    // default. Handlers of the changing event can still cancel,
                                    // and the changed event is raised only for columns that were
                                    // actually removed.
                                    if (ProjectUtilities.ResolveColumnSettingWithDefault<bool>(s => s.AllowHide, column, this._grid, true, definition))
                                    {
                                        var e = new GanttGridColumnVisibilityChangingEventArgs(definition, false);
                                        this.OnColumnVisibilityChanging(e);
                                        if (!e.Cancel)
                                        {
                                            table.Columns.RemoveAt(index);
                                            this.OnColumnVisibilityChanged(new GanttGridColumnVisibilityChangedEventArgs(definition, true));
                                        }
                                    }
                                }
                            }

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.InsertColumn:
                        {
                            var columnsToInsert = this.GetCommandColumnDefinitions(commandParameter);
                            var columns = this._grid.ProjectTable.Columns;
                            var selectedColumns = GetSelectedColumnDefinitions();
                            var viewProvider = this.ViewProviderResolved;
                            // With no selected columns, new columns go at the end. Otherwise they
                            // go at the index of the last selected column, clamped to 0 when its
                            // key is not found. Example: last selected column at index 3, two new
                            // columns land at 3 and 4, pushing the selected column to 5.
                            int insertPosition = selectedColumns == null || selectedColumns.Count == 0
                                ? columns.Count
                                : Math.Max(columns.IndexOfKey(selectedColumns.Last().Key), 0);

                            // A missing view provider returns false after the position has been
                            // computed, so the executed event is skipped.
                            if (viewProvider == null)
                                return false;

                            foreach (var definition in columnsToInsert)
                            {
                                // Keys already in the table are skipped, as are keys for which
                                // CreateColumn returns null or AllowShow resolves to false.
                                if (!columns.ContainsKey(definition.Key))
                                {
                                    var column = viewProvider.CreateColumn(definition.Key);
                                    if (column != null)
                                    {
                                        if(ProjectUtilities.ResolveColumnSettingWithDefault ( s => s.AllowShow, column, this._grid, true, definition ))
                                        {
                                            var e = new GanttGridColumnVisibilityChangingEventArgs(definition, true);
                                            this.OnColumnVisibilityChanging(e);
                                            if (!e.Cancel)
                                            {
                                                // insertPosition is incremented only after a column
                                                // is actually inserted. This keeps the new columns
                                                // in the order of the definitions and adjacent to
                                                // each other.
                                                columns.Insert(insertPosition++, column);
                                                this.OnColumnVisibilityChanged(new GanttGridColumnVisibilityChangedEventArgs(definition, false));
                                            }
                                        }
                                    }
                                }
                            }

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.DeleteTask:
                        {
                            // Every task is checked with VerifyCanDelete before any is deleted.
                            // One refusal cancels the whole deletion, yet isExecuted is still set
                            // to true.
                            var tasksToDelete = GetAncestorTasksOnly(multipleTasks, false);

                            bool canDelete = true;
                            foreach (var task in tasksToDelete)
                            {
                                if (!task.VerifyCanDelete())
                                {
                                    canDelete = false;
                                    break;
                                }
                            }

                            if (canDelete)
                            {
                                using (project.TaskCollectionViewManager.DeferRefresh())
                                using (project.DeferRecalculate())
                                {
                                    foreach (var task in tasksToDelete)
                                        task.Delete(false);
                                }
                            }
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.InsertTask:
                    case GanttCommandId.AddTask:
                    case GanttCommandId.AddSubtask:
                        // The reference task comes from the state when it was resolved, otherwise
                        // from the parameter. When it is null, the insert is checked against the
                        // root task.
                        if (singleTask == null)
                            singleTask = this.GetCommandTask(commandParameter);

                        // A ProjectInvalidOperationException thrown here or during the insert goes
                        // to the catch below, and isExecuted stays false.
                        project.VerifyCanInsert(singleTask ?? project.RootTask);

                        ProjectTask newTask = null;
                        using (project.TaskCollectionViewManager.DeferRefresh())
                        using (project.DeferRecalculate())
                        {
                            ProjectTaskRelativePosition position;
                            switch (command)
                            {
                                case GanttCommandId.InsertTask:
                                    position = ProjectTaskRelativePosition.BeforeTask;
                                    break;
                                // The default label sits with AddTask, so any other command gets
                                // AfterTask. It also makes position definitely assigned before it
                                // is read.
                                default:
                                case GanttCommandId.AddTask:
                                    position = ProjectTaskRelativePosition.AfterTask;
                                    break;
                                case GanttCommandId.AddSubtask:
                                    position = ProjectTaskRelativePosition.LastChild;
                                    break;
                            }

                            // This is read before InsertTask. Comparing it with IsSummary
                            // afterwards is how the code detects that the insert itself turned the
                            // task into a summary.
                            bool isReferenceSummary = singleTask != null && singleTask.IsSummary;
                            newTask = project.InsertTask(singleTask, position);

                            // When the reference task has just become a summary
                            // by adding a subtask, make it automatically scheduled.
                            if (GanttCommandId.AddSubtask == command &&
                                singleTask != null &&
                                singleTask.IsSummary &&
                                !isReferenceSummary)
                            {
                                singleTask.IsManual = false;
                            }
                        }

                        if (newTask != null)
                        {
                            var view = this.View;
                            if (view != null)
                            {
                                var collectionView = this.CollectionView;
                                if (collectionView != null && !collectionView.IsEmpty)
                                {
                                    // Layout is updated before the new task is made current, and
                                    // only when the collection view has items.
                                    this._grid.UpdateLayout();

                                    collectionView.MoveCurrentTo(newTask);
                                }

                                var selectionSettings = this._grid != null ? this._grid.SelectionSettings : null;
                                if (selectionSettings != null)
                                {
                                    // Column, cell and row selection are all cleared after the
                                    // insert whenever the grid has selection settings.
                                    selectionSettings.SelectedColumns.Clear();
                                    selectionSettings.SelectedCells.Clear();
                                    // The new row is likely from a not yet synchronized
                                    // data structure so it is not selected here.
                                    selectionSettings.SelectedRows.Clear();
                                }
                            }
                        }

                        isExecuted = true;
                        break;
                    case GanttCommandId.DeleteLink:
                        {
                            var dependency = commandParameter as ProjectTaskDependency;
                            // The link is removed from the Successors of its From task. Nothing
                            // else is changed here.
                            dependency.From.Successors.Remove(dependency);
                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.ChangeViewTable:
                        {
                            // The table key comes from the command parameter. isExecuted is true
                            // even when there is no view to apply it to.
                            string tableKey = this.GetCommandTableKey(commandParameter);

                            var view = this.View;
                            if (view != null)
                                view.TableKey = tableKey;

                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.CalculateProject:
                        project.Calculate();
                        isExecuted = true;
                        break;
                    case GanttCommandId.RespectLinks:
                        // Every ProjectTask in the list respects its links within a single
                        // deferred recalculation.
                        using (project.DeferRecalculate())
                        {
                            foreach (var task in multipleTasks)
                            {
                                var ptask = task as ProjectTask;
                                // A custom source could theoretically supply
                                // other task implementations.
                                if (ptask != null)
                                    ptask.RespectLinks();
                            }
                        }
                        isExecuted = true;
                        break;
                    case GanttCommandId.EnterEditMode:
                        // Entering edit mode needs an active cell in the grid. Without one, the
                        // command reports false.
                        if (this._grid != null && this._grid.ActiveCell != null)
                        {
                            this._grid.EnterEditMode();
                            isExecuted = true;
                        }
                        break;
                    case GanttCommandId.ExitEditModeAndAcceptChanges:
                    case GanttCommandId.ExitEditModeAndDiscardChanges:
                        if (this._grid != null && this._grid.CurrentEditCell != null)
                        {
                            // The argument is true only for ExitEditModeAndDiscardChanges, so the
                            // accept variant passes false.
                            this._grid.ExitEditMode(command == GanttCommandId.ExitEditModeAndDiscardChanges);
                            isExecuted = true;
                        }
                        break;
                }
            }
            catch (ProjectInvalidOperationException exception)
            {
                // The error is shown only when the caller asks for it. Other exception types are
                // not caught, so they leave the method without the executed event.
                if (showErrorMessage)
                    PresentationUtilities.ShowMessageBox(this, exception.Message, Project.GetString("GanttErrorDialogTitle"), MessageBoxButton.OK);
            }

            // The executed event is raised whenever the switch finishes, whether or not isExecuted
            // became true.
            this.OnCommandExecuted(new GanttCommandExecutedEventArgs(command, commandParameter, sourceElement));
            return isExecuted;
        }

        private GanttStates GetCurrentState(GanttCommandId command, object commandParameter, out ProjectTask singleTask, out IEnumerable<IProjectTask> multipleTasks)
        {
            var definition = this._commands.GetDefinition(command);
            // Only the states the definition disallows or requires are queried. A command without
            // a definition queries every bit, because uint.MaxValue sets all of them.
            var statesToQuery = (GanttStates)(definition == null ? uint.MaxValue : definition._disallowedState | definition._requiredState);

            return this.GetCurrentState(statesToQuery, commandParameter, out singleTask, out multipleTasks);
        }

        /// <summary>
        /// Each flag is evaluated only when its bit is in statesToQuery. singleTask and
        /// multipleTasks therefore stay null unless the ProjectTask or ProjectTasks bits were asked
        /// for. Example: a query for Project and ProjectIsReadOnly on a writable project returns
        /// just Project.
        /// </summary>
        private GanttStates GetCurrentState(GanttStates statesToQuery, object commandParameter, out ProjectTask singleTask, out IEnumerable<IProjectTask> multipleTasks)
        {
            var state = default(GanttStates);
            singleTask = null;
            multipleTasks = null;

            if (0 != (statesToQuery & GanttStates.IsInEditMode))
            {
                if (this._grid != null && this._grid.CurrentEditCell != null)
                    state |= GanttStates.IsInEditMode;
            }

            if (0 != (statesToQuery & GanttStates.ActiveCell))
            {
                // The ActiveCell flag needs both the gantt's ActiveCell value and an active cell
                // in the grid.
                if (this.ActiveCell.HasValue && this._grid != null && this._grid.ActiveCell != null)
                    state |= GanttStates.ActiveCell;
            }

            if (0 != (statesToQuery & GanttStates.SelectedRows))
            {
                if (SelectedRows.Count > 0)
                    state |= GanttStates.SelectedRows;
            }

            if (0 != (statesToQuery & GanttStates.SelectedCells))
            {
                if (SelectedCells.Count > 0)
                    state |= GanttStates.SelectedCells;
            }

            if (0 != (statesToQuery & GanttStates.SelectedColumns))
            {
                if (SelectedColumns.Count > 0)
                    state |= GanttStates.SelectedColumns;
            }

            if (0 != (statesToQuery & GanttStates.Project))
            {
                if (this.Project != null)
                    state |= GanttStates.Project;
            }

            if (0 != (statesToQuery & GanttStates.ProjectIsReadOnly))
            {
                var project = this.Project;
                if (project != null && project.IsReadOnly)
                    state |= GanttStates.ProjectIsReadOnly;
            }

            if (0 != (statesToQuery & GanttStates.ProjectTask))
            {
                // The single task is resolved from the parameter even when the caller passes null,
                // as ProcessKeyDown does.
                singleTask = this.GetCommandTask(commandParameter);

                if (singleTask != null)
                    state |= GanttStates.ProjectTask;
            }

            if (0 != (statesToQuery & GanttStates.ProjectTasks))
            {
                multipleTasks = this.GetCommandTasks(commandParameter);

                // The flag is set for any non-null result, including an empty task list.
                if (multipleTasks != null)
                    state |= GanttStates.ProjectTasks;
            }

            if (0 != (statesToQuery & GanttStates.IsDraggingTaskBar))
            {
                // The flag is set while the chart's drag manager holds drag info.
                if (this._chart != null && this._chart.DragManager.DragInfo != null)
                    state |= GanttStates.IsDraggingTaskBar;
            }

            return state;
        }

        internal virtual object GetParameter(CommandSource source)
        {
            if (source.Command is GanttCommand)
            {
                // for GanttCommands we'll supply the gantt if no specific parameter was provided.
                return this;
            }

            return null;
        }

        internal void OnGridTemplateChanged(ProjectTableGrid grid)
        {
            // The grid's scroll bars are bound again each time the grid's template changes.
            this.BindGridScrollBars();
        }

        internal void ProcessKeyDown(System.Windows.Input.KeyEventArgs args)
        {
            // Process all commands matching the key.
            bool executed = false;

            var key = PresentationUtilities.GetKey(args);
            var keys = Keyboard.Modifiers;

            ProjectTask singleTask;
            IEnumerable<IProjectTask> multipleTasks;
            // The state is computed once for all states, with a null parameter, and shared by
            // every matching command.
            var currentState = (long)this.GetCurrentState(GanttStates.All, null, out singleTask, out multipleTasks);

            var commands = this.Commands.GetMatchingCommands(key, keys, currentState);
            if (commands != null)
            {
                foreach (var command in commands)
                {
                    // Each matching command runs with the gantt as source and with error messages
                    // shown.
                    this.ExecuteCommand(command, null, this, currentState, singleTask, multipleTasks, true);

                    // executed is set whatever ExecuteCommand returns, so any matching command
                    // marks the key as handled.
                    executed = true;
                }
            }

            if (executed)
                args.Handled = true;
        }

        internal void SelectRow(IProjectTask task, InvokeAction action = InvokeAction.SelectGesture)
        {
            // A task without a row, or with a row that is not a Row, gives null, and the overload
            // below then returns false.
            var row = this.RowFromTask(task) as Row;

            SelectRow(row, this._grid, action);
        }

        private bool SelectRow(Row row, XamGrid grid, InvokeAction action = InvokeAction.SelectGesture)
        {
            if (row == null || grid == null)
                return false;

            // The intent here is to select the row that is in the same column
            // as the previously selected row. Also, we might need to cancel edit
            // mode if the row we want to select is not editable. That is handled
            // in SetActiveCell.
            if (row.VisibleCells.Count > 0)
            {
                CellBase newActiveCell = grid.ActiveCell;

                // The new active cell stays in the column of the current active cell. Example:
                // active cell in the Duration column of row 2; selecting row 5 activates row 5's
                // Duration cell. Without an active cell, the row's first visible cell is used.
                if (newActiveCell == null)
                    newActiveCell = row.VisibleCells[0];
                else
                    newActiveCell = row.Cells[grid.ActiveCell.Column];

                // Ensure our target row isn't the same as the current active cell.
                if (newActiveCell != grid.ActiveCell)
                {
                    // OffScreen alignment is passed along with the gesture. If the grid keeps a
                    // different active cell afterwards, the row is not selected.
                    grid.SetActiveCell(newActiveCell, CellAlignment.OffScreen, action, false);

                    // If the active cell wasn't set, don't attempt to select it.
                    if (grid.ActiveCell != newActiveCell)
                        return false;
                }
            }

            // Rows with no visible cells skip the active cell step and are selected directly.
            return grid.SelectRow(row, action);
        }

        internal void ShowContextMenu(ProjectTaskDependency dependency)
        {
            // A null dependency throws. A missing chart, layer or presenter shows no menu.
            CoreUtilities.ValidateNotNull(dependency, "dependency");

            // the context menu will obtain the visible items from the menu items 
            // generated from all objects under the specified element so we just 
            // need to locate the preseenter and show the menu with it.
            if (this._chart != null)
            {
                // The presenter of the dependency is looked up among the children of the
                // TaskDependencyLines layer's panel.
                var taskDependencyLayer = this._chart.ContentLayerManager.GetLayer(PredefinedGanttLayers.TaskDependencyLines);

                if (taskDependencyLayer != null)
                {
                    var panel = taskDependencyLayer.ToView();

                    foreach (var obj in panel.Children)
                    {
                        var presenter = obj as GanttTaskDependencyPresenter;
                        if (presenter != null && presenter.Dependency == dependency)
                        {
                            FrameworkElement element = presenter;

                            // Base the position on the visible portion of the dependency
                            // line or, if the line isn't visible, on the center of the presenter.
                            Point clickPoint = new Point(element.ActualWidth / 2, element.ActualHeight / 2);
                            var lines = presenter.GetLines();

                            if (lines != null)
                            {
                                foreach (var line in lines)
                                {
                                    if (line.Data != null)
                                    {
                                        var bounds = line.Data.Bounds;
                                        // The panel's full rectangle is mapped into the line's
                                        // coordinates and intersected with the line's geometry
                                        // bounds, which leaves the part of the line that lies
                                        // inside the panel. Example: geometry (0,0,200,10)
                                        // intersected with panel (50,-100,100,300) gives
                                        // (50,0,100,10), so the click point becomes (100,5).
                                        var lineBounds = panel.TransformToVisual(line).TransformBounds(new Rect(0, 0, panel.ActualWidth, panel.ActualHeight));

                                        bounds.Intersect(lineBounds);

                                        if (!bounds.IsEmpty)
                                        {
                                            clickPoint = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
                                            element = line;
                                            // The first line with a visible part decides the
                                            // point. When no line has one, the center of the
                                            // presenter is kept.
                                            break;
                                        }
                                    }
                                }
                            }

                            // The point is mapped from the chosen element's coordinates into the
                            // presenter's coordinates and passed as a zero-size rectangle.
                            this._contextMenuHelper.ShowContextMenu(GanttContextMenuArea.TaskDependency, false, PlacementMode.Mouse, presenter, new Rect(element.TransformToVisual(presenter).Transform(clickPoint), new Size()), null);
                            break;
                        }
                    }
                }
            }
        }

        internal virtual bool SupportsCommand(ICommand command)
        {
            return command is GanttCommand;
        }

        private Size AfterRenderRow(RowBase row, Size desired)
        {
            // Header rows report their actual height rather than the desired one.
            var headerRow = row as HeaderRow;
            if (headerRow != null && this._chart != null)
            {
                // the timescale needs to know the height to use for the headers so it knows where to start the content of the task bars.
                this._chart.MinTimescaleHeaderHeight = row.ActualHeight;
            }
            else if (row.Data is IProjectTask)
            {
                // Task rows store their desired height per task. A later render of the same task
                // overwrites the stored value, and desired is returned unchanged in every case.
                this._rowDesiredExtents[row.Data as IProjectTask] = desired.Height;
            }

            return desired;
        }

        #endregion //Private Methods

        #endregion //Methods
    }
}
