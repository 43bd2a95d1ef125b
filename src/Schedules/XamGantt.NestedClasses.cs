/*
 * Supplies the gantt control's private helper classes and part of its event and command plumbing.
 * A timescale manager copies its visible date range back onto the owning gantt while an internal
 * flag is set. A context menu helper walks from the clicked element up the visual tree to choose a
 * menu area, adjusting grid selection before the menu opens. A lazily rebuilt collection lists
 * project columns that are not in the current table, sorted by display name, and a selection
 * collection tracks selected tasks, listening to each one and caching their ancestor-only subset.
 * The rest holds cached bindings, expansion info for grid rows, drag events raised through stored
 * delegates, and ICommandTarget calls forwarded to the control's own methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Collections;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Schedules;
using Infragistics.Controls.Primitives;
using Infragistics.Windows.Licensing;
using Infragistics;
using PlacementMode = Infragistics.Controls.Menus.PlacementMode;

namespace Infragistics.Controls.Schedules
{
	#region XamGantt

	/// <summary>
	/// Represents a control that presents schedule data using the gantt chart format.
	/// </summary>
	/// <seealso cref="Project"/>
	public partial class XamGantt : ProjectControlBase, ICommandTarget
	{
		#region Nested Classes

		/// <summary>
		/// Timescale manager that pushes its own visible date range onto the owning gantt whenever
		/// it changes.
		/// </summary>
		private class GanttTimescaleManager : TimescaleManager
		{
			/// <summary>
			/// Set once in the constructor, which rejects null, so it is never null afterwards.
			/// </summary>
			private XamGantt _owner;

			#region Constructors

			internal GanttTimescaleManager(XamGantt owner)
			{
				CoreUtilities.ValidateNotNull(owner);
				_owner = owner;
			}

			#endregion //Constructors

			#region Base class overrides

			#region OnSubObjectPropertyChanged

			/// <summary>
			/// Only "VisibleDateRange" is handled here; every property, handled or not, is then
			/// passed on to the base.
			/// </summary>
			internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
			{
				switch (property)
				{
					case "VisibleDateRange":
						// The flag is set for the length of the assignment. Its previous value is
						// saved and restored in the finally block, even if the setter throws, so a
						// nested call does not clear a flag that an outer call set.
						bool wasInitializing = _owner.GetFlag(InternalFlags.InitializingVisibleDateRange);
						_owner.SetFlag(InternalFlags.InitializingVisibleDateRange, true);
						try { _owner.VisibleDateRange = this.VisibleDateRange; }
						finally { _owner.SetFlag(InternalFlags.InitializingVisibleDateRange, wasInitializing); }
						break;
				}
				base.OnSubObjectPropertyChanged(sender, property, extraInfo);
			}

			#endregion //OnSubObjectPropertyChanged

			#endregion //Base class overrides
		}

		/// <summary>
		/// Context menu helper for the gantt, using GanttContextMenuArea values as menu areas and
		/// IProjectTask as the context item.
		/// </summary>
		private class ContextMenuHelper : ContextMenuHelper<XamGantt, GanttContextMenuProvider, GanttContextMenuArea, IProjectTask>
		{
			#region Member Variables

			/// <summary>
			/// Kept to reach the gantt's grid, its selection methods and its ContextMenuOpening
			/// event.
			/// </summary>
			private XamGantt _gantt;

			#endregion //Member Variables

			#region Constructors

			internal ContextMenuHelper(XamGantt gantt) : base(gantt)
			{
				_gantt = gantt;
			}

			#endregion //Constructors

			#region Base Class Overrides

			#region CanDisplayContextMenu
			/// <summary>
			/// Returns false only when a grid cell is being edited and ExitEditMode(false) cannot
			/// end the edit. Asking this question therefore also tries to leave edit mode.
			/// </summary>
			protected override bool CanDisplayContextMenu(GanttContextMenuArea menuArea, IProjectTask context)
			{
				ProjectTableGrid grid = _gantt._grid;

				// don't show the context menu if we're editing the grid and the editing can't be completed
				if (grid != null && grid.CurrentEditCell != null && !grid.ExitEditMode(false))
					return false;

				return true;
			}
			#endregion //CanDisplayContextMenu

			#region CleanOldContextMenu
			/// <summary>
			/// Undoes InitializeContextMenuBeforeShow. If the menu still holds a
			/// GanttMenuDataContext, the data context saved inside it is put back; otherwise the
			/// local DataContext value is cleared.
			/// </summary>
			protected override void CleanOldContextMenu(XamContextMenu oldMenu)
			{
				if (oldMenu.DataContext is GanttMenuDataContext)
					oldMenu.DataContext = ((GanttMenuDataContext)oldMenu.DataContext).OldDataContext;
				else
					oldMenu.ClearValue(FrameworkElement.DataContextProperty);
			}
			#endregion //CleanOldContextMenu

			#region InitializeContextMenuBeforeShow
			protected override void InitializeContextMenuBeforeShow(XamContextMenu menu, GanttContextMenuArea menuArea, IProjectTask context)
			{
				// The menu's existing data context is kept in the wrapper so CleanOldContextMenu
				// can restore it later.
				menu.DataContext = new GanttMenuDataContext(_gantt, menuArea, menu.PlacementTarget, context)
				{
					OldDataContext = menu.DataContext
				};
			}
			#endregion //InitializeContextMenuBeforeShow

			#region NotifyCanExecuteChanged
			protected override void NotifyCanExecuteChanged()
			{
				// Re-queries CanExecute for every GanttCommand source, so menu items bound to
				// gantt commands refresh their enabled state.
				CommandSourceManager.NotifyCanExecuteChanged(typeof(GanttCommand));
			}
			#endregion //NotifyCanExecuteChanged

			#region RaiseContextMenuOpening
			protected override void RaiseContextMenuOpening(XamContextMenu menu)
			{
				// The cast relies on the data context having been set by
				// InitializeContextMenuBeforeShow before the menu opens.
				_gantt.RaiseContextMenuOpening(new GanttContextMenuOpeningEventArgs(menu, (GanttMenuDataContext)menu.DataContext));
			}

			#endregion //RaiseContextMenuOpening

			#region ShowContextMenuForSource
			/// <summary>
			/// Walks from the clicked element up toward the gantt and shows the menu for the first
			/// ancestor that maps to a menu area. When checkOnly is true, the same walk only
			/// reports whether a menu would be shown, and the selection changes below are skipped.
			/// Returns false if the walk reaches the gantt or a null parent without a match.
			/// </summary>
			protected override bool ShowContextMenuForSource(DependencyObject originalSource, Func<FrameworkElement, Point> getPositionCallback, bool checkOnly)
			{
				DependencyObject source = originalSource;

				// content elements are not part of the visual tree so walk up the logical
				// tree until we reach an element that is
				while (source is ContentElement)
					source = LogicalTreeHelper.GetParent(source);

				// Remembered so the Grid case can test whether the click began inside the grid's
				// row panel.
				DependencyObject origSourceConverted = source;

				// The nearest matching ancestor wins, and for a single element the first type test
				// that matches wins, so the order of the checks below matters.
				while (null != source && source != _gantt)
				{
					if (source is TimescaleBandPresenter)
					{
						TimescaleBandPresenter tbp = source as TimescaleBandPresenter;
						bool menuDisplayed;
						// If neither the returned value nor menuDisplayed is true, the walk goes
						// on to the parent, so a timescale element that produced no menu lets an
						// outer timescale element try. Otherwise the returned value is the result.
						bool menuDisplayedOnParent = this.ShowContextMenu(GanttContextMenuArea.TimescaleBandHeader, checkOnly, PlacementMode.MousePoint, tbp, 
							new Rect(getPositionCallback(tbp), new Size()), null, out menuDisplayed); 

						if (menuDisplayedOnParent || menuDisplayed)
							return menuDisplayedOnParent;
					}

					if (source is TimescaleHeaderPresenter)
					{
						TimescaleHeaderPresenter thp = source as TimescaleHeaderPresenter;
						bool menuDisplayed;
						bool menuDisplayedOnParent = this.ShowContextMenu(GanttContextMenuArea.TimescaleHeader, checkOnly, PlacementMode.MousePoint, thp,
							new Rect(getPositionCallback(thp), new Size()), null, out menuDisplayed); 

						if (menuDisplayedOnParent || menuDisplayed)
							return menuDisplayedOnParent;
					}

					if (source is GanttTimescaleArea)
					{
						GanttTimescaleArea tsa = source as GanttTimescaleArea;
						bool menuDisplayed;
						bool menuDisplayedOnParent = this.ShowContextMenu(GanttContextMenuArea.TimescaleArea, checkOnly, PlacementMode.MousePoint, tsa, 
							new Rect(getPositionCallback(tsa), new Size()), null, out menuDisplayed); 

						if (menuDisplayedOnParent || menuDisplayed)
							return menuDisplayedOnParent;
					}

					// Show Task Dependency context menu.
					if (source is GanttTaskDependencyPresenter)
					{
						GanttTaskDependencyPresenter tdp = source as GanttTaskDependencyPresenter;
						// Unlike the timescale cases, a dependency, row selector header, column
						// header or task match always ends the walk with the ShowContextMenu
						// result, whether or not a menu appears.
						return this.ShowContextMenu(GanttContextMenuArea.TaskDependency, checkOnly, PlacementMode.MousePoint, tdp, 
							new Rect(getPositionCallback(tdp), new Size()));
					}

					// Show Row Selector Header context menu.
					if (source is RowSelectorHeaderCellControl)
					{
						RowSelectorHeaderCellControl headerCell = source as RowSelectorHeaderCellControl;
						return this.ShowContextMenu(GanttContextMenuArea.RowSelectorHeader, checkOnly, PlacementMode.MousePoint, headerCell,
							new Rect(getPositionCallback(headerCell), new Size()));
					}

					if (source is HeaderCellControl)
					{
						HeaderCellControl hcc = source as HeaderCellControl;

						// Right-clicking an unselected column header selects that column first,
						// but only when the menu is actually being shown.
						if (!checkOnly && !hcc.Column.IsSelected)
							hcc.Column.IsSelected = true;

						return this.ShowContextMenu(GanttContextMenuArea.ColumnHeader, checkOnly, PlacementMode.MousePoint, hcc,
							new Rect(getPositionCallback(hcc), new Size()));
					}

					if (source is GanttTaskPresenterBase)
					{
						GanttTaskPresenterBase tp = source as GanttTaskPresenterBase;

						// If we're showing the context menu and the task is visible we want to select it.
						//
						Row taskRow = _gantt.GetVisibleGridRowFromTask(tp.Task) as Row;

						if (!checkOnly && null!= taskRow)
						{
							// select the row programmatically rather than setting IsSelected on it
							//
							XamGrid grid = taskRow.ColumnLayout.Grid;

							// If selecting fails and the row is not already selected, no menu is
							// shown and false is returned.
							bool isSelected = _gantt.SelectRow(taskRow, grid, Grids.InvokeAction.Code);

							if (!isSelected && !taskRow.IsSelected)
								return false;
						}

						// The task becomes the menu context, which InitializeContextMenuBeforeShow
						// wraps in the menu's data context.
						return this.ShowContextMenu(GanttContextMenuArea.Task, checkOnly, PlacementMode.MousePoint, tp, 
							new Rect(getPositionCallback(tp), new Size()), tp.Task);
					}

					// Show Cell context menu.
					if (source is CellControlBase)
					{
						CellControlBase cellControl = source as CellControlBase;
						CellBase cell = cellControl.Cell;
						Row row = cell.Row as Row;
						// Only cells whose row data is an IProjectTask can produce a menu; any
						// other cell lets the walk continue to the parent.
						IProjectTask task = row != null ? row.Data as IProjectTask : null;

						if (task != null)
						{
							XamGrid grid = row.ColumnLayout.Grid;

							// A row selector cell also selects its row, and any cell control type
							// not handled below returns false instead of continuing the walk.
							GanttContextMenuArea menuArea = GanttContextMenuArea.Cell;

							// The context menu is for the Row/ColumnHeader when the target is part of
							// a selected row/column. otherwise it is for the cell.
							//
							SelectionSettings settings = grid.SelectionSettings;

							if (settings.SelectedRows.Contains(row))
							{
								menuArea = GanttContextMenuArea.Row;
							}
							else if (settings.SelectedColumns.Contains(cell.Column))
							{
								menuArea = GanttContextMenuArea.ColumnHeader;
							}
							else if (cellControl is RowSelectorCellControl)
							{
								menuArea = GanttContextMenuArea.Row;

								// select the row programmatically rather than setting IsSelected on it
								//
								if (!checkOnly && !_gantt.SelectRow(row, grid, Grids.InvokeAction.Code))
									return false;
							}
							else if (cellControl is CellControl)
							{
								// An already selected cell leaves the active cell and the
								// selection as they are.
								if (!cell.IsSelected)
								{
									// Filler columns have no menu. Returning false here ends the
									// walk rather than falling back to the row or the grid.
									if (cell.Column is FillerColumn)
										return false;

									// only change the active cell when actually showing the menu
									if (!checkOnly)
									{
										// Every cell type becomes active, but only Cell instances
										// are added to the selection.
										grid.SetActiveCell(cell, Grids.CellAlignment.NotSet, Grids.InvokeAction.Code, true);

										// We should only change the selection if we're changing the active cell.
										if (cell is Cell)
											grid.SelectCell((Cell)cell, Grids.InvokeAction.Code);
									}
								}
							}
							else
								return false;

							return this.ShowContextMenu(menuArea, checkOnly, PlacementMode.MousePoint, cellControl, 
								new Rect(getPositionCallback(cellControl), new Size()), task);
						}
					}

					// Show Grid context menu.
					if (source is ProjectTableGrid)
					{
						ProjectTableGrid tableGrid = source as ProjectTableGrid;

						// The grid menu is shown only if the click began on the row panel or
						// inside it. A click elsewhere in the grid continues up the tree.
						if (origSourceConverted == tableGrid.Panel || PresentationUtilities.IsAncestorOf(origSourceConverted as UIElement, tableGrid.Panel))
						{
							return this.ShowContextMenu(GanttContextMenuArea.Grid, checkOnly, PlacementMode.MousePoint, tableGrid,
								new Rect(getPositionCallback(tableGrid), new Size()));
						}
					}

					// From here on, parents come from the visual tree; only the initial
					// ContentElement hop uses the logical tree.
					source = VisualTreeHelper.GetParent(source);
				}

				return false;
			}
			#endregion //ShowContextMenuForSource

			#endregion //Base Class Overrides
		}

		/// <summary>
		/// Read-only list of the project's task column definitions that are not already in the
		/// current table and whose AllowShow setting resolves to true, sorted by display name.
		/// VerifyList rebuilds the list after DirtyCollection marks it stale.
		/// </summary>
		private class UnusedTableColumns : LazyReadOnlyNotifyCollection<ProjectColumnDefinition>
		{
			private XamGantt _gantt;
			private ProjectTable _table;
			private Project _project;
			/// <summary>
			/// One listener is shared by the project, the table and every tracked column, and every
			/// change it reports goes to OnProjectPropertyChanged.
			/// </summary>
			private PropertyChangeListener<UnusedTableColumns> _listener;
			/// <summary>
			/// Columns currently being listened to. The list is emptied and refilled on each
			/// rebuild, so columns that have since joined the table stop being tracked.
			/// </summary>
			private List<ProjectColumn> _unfilteredColumns;

			internal UnusedTableColumns(XamGantt gantt)
			{
				_gantt = gantt;
				_listener = new PropertyChangeListener<UnusedTableColumns>(this, OnProjectPropertyChanged);
				_unfilteredColumns = new List<ProjectColumn>();
			}

			/// <summary>
			/// Rebuilds from scratch each time. With no project the list ends up empty; with no
			/// table, every definition counts as unused.
			/// </summary>
			protected override void VerifyList(IList<ProjectColumnDefinition> list)
			{
				foreach (ProjectColumn column in _unfilteredColumns)
					ScheduleUtilities.RemoveListener(column, _listener);

				_unfilteredColumns.Clear();

				// always clear the list as we will recalculate things
				list.Clear();

				if (_project != null)
				{
					var existingColumns = _table != null ? _table.Columns : null;
					List<ProjectColumnDefinition> columns = new List<ProjectColumnDefinition>();
					ProjectViewProviderBase viewProvider = _gantt.ViewProviderResolved;

					foreach (ProjectColumnDefinition definition in _project.AllTaskColumns)
					{
						// only include those that aren't in the table
						if (null == existingColumns || existingColumns.ContainsKey(definition.Key) == false)
						{
							// Without a view provider there is no column object, so nothing is
							// listened to, but the definition is still tested for AllowShow with a
							// null column.
							ProjectColumn column = viewProvider != null ? viewProvider.GetColumn(definition.Key) : null;

							if (column != null)
							{
								_unfilteredColumns.Add(column);

								// we want to keep the list up to date when it is "Allow Show" either
								// the view provider or the gantt's settings
								ScheduleUtilities.AddListener(column, _listener);
							}

							// AllowShow is resolved from the column, the gantt's grid and the
							// definition, with true as the default. The nullable result must be
							// exactly true for the definition to be included.
							bool? allowShow = ProjectUtilities.ResolveColumnSettingWithDefault<bool>(delegate(ProjectColumnSettingsBase s) { return s.AllowShow; }, column, _gantt.Grid, true, definition);

							if (allowShow == true)
								columns.Add(definition);
						}
					}

					// Sorting compares the resolved display names with the project's key comparer,
					// and happens before anything is added to the list.
					CoreUtilities.SortMergeGeneric(columns,
						CoreUtilities.CreateComparer<ProjectColumnDefinition>(((c1, c2) => Project.KeyCollectionComparer.Compare(c1.DisplayNameResolved, c2.DisplayNameResolved))));

					// now since the list was sorted go through the list and add to our collection
					ProjectUtilities.AddRange(list, columns);
				}
			}

			/// <summary>
			/// A different value is handed to ManageListenerHelper along with the shared listener,
			/// and the list is then marked stale; assigning the current value does nothing.
			/// </summary>
			public Project Project
			{
				get
				{
					return _project;
				}
				set
				{
					if (value != _project)
					{
						ScheduleUtilities.ManageListenerHelper(ref _project, value, _listener);
						this.DirtyCollection();
					}
				}
			}
			public ProjectTable Table
			{
				get
				{
					return _table;
				}
				set
				{
					if (value != _table)
					{
						ScheduleUtilities.ManageListenerHelper(ref _table, value, _listener);
						this.DirtyCollection();
					}
				}
			}

			/// <summary>
			/// Marks the list stale so the next read re-resolves AllowShow against the gantt's
			/// column settings.
			/// </summary>
			public void OnGanttColumnSettingsChanged()
			{
				this.DirtyCollection();
			}

			/// <summary>
			/// A rebuild is forced only by collection changes on the project's AllTaskColumns or
			/// the table's Columns, or by any change from a column settings object; other property
			/// changes on the project or table are ignored.
			/// </summary>
			private void OnProjectPropertyChanged(Object dataItem, String property, Object extraInfo)
			{
				NotifyCollectionChangedEventArgs args = extraInfo as NotifyCollectionChangedEventArgs;

				if (args != null)
				{
					// Because && binds tighter than ||, this reads as (project set and item is its
					// AllTaskColumns) or (table set and item is its Columns).
					if (null != _project && dataItem == _project.AllTaskColumns ||
						null != _table && dataItem == _table.Columns)
					{
						this.DirtyCollection();
					}
				}

				if (dataItem is ProjectColumnSettingsBase)
					DirtyCollection();
			}

			/// <summary>
			/// Static form given to the PropertyChangeListener, which passes the owner so the
			/// instance handler can run.
			/// </summary>
			private static void OnProjectPropertyChanged(UnusedTableColumns owner, Object dataItem, String property, Object extraInfo)
			{
				owner.OnProjectPropertyChanged(dataItem, property, extraInfo);
			}
		}

		/// <summary>
		/// Observable collection of the selected tasks. Each added task is listened to for property
		/// changes, and the ancestor-only subset is cached until the collection or a task's outline
		/// level changes.
		/// </summary>
		private class SelectedProjectTaskCollection : ObservableCollectionExtended<IProjectTask>
		{
			private XamGantt _owner;
			private PropertyChangeListener<SelectedProjectTaskCollection> _listener;
			private IEnumerable<ProjectTask> _ancestorOnlyTasks;
			private bool _ancestorOnlyTasksContainsRoot;

			internal SelectedProjectTaskCollection(XamGantt owner) : base(false, false)
			{
				_owner = owner;
				_listener = new PropertyChangeListener<SelectedProjectTaskCollection>(this, OnItemPropertyChanged);
			}

			/// <summary>
			/// Clearing an empty collection skips the base call, so nothing reaches
			/// OnCollectionChanged and no invalidation is queued.
			/// </summary>
			protected override void ClearItems()
			{
				if (this.Count == 0)
					return;

				base.ClearItems();
			}

			protected override bool NotifyItemsChanged
			{
				get { return true; }
			}

			/// <summary>
			/// Every change drops the cached ancestor-only tasks and queues a refresh of the
			/// selected-task properties before base notification runs.
			/// </summary>
			protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
			{
				_ancestorOnlyTasks = null;
				_owner.QueueInvalidation(InternalFlags.SelectedTaskProperties);
				base.OnCollectionChanged(e);
			}

			protected override void OnItemAdded(IProjectTask itemAdded)
			{
				ScheduleUtilities.AddListener(itemAdded as Infragistics.ISupportPropertyChangeNotifications, _listener);
				base.OnItemAdded(itemAdded);
			}

			/// <summary>
			/// A null entry throws before the base adds it, so the collection never holds null.
			/// </summary>
			protected override void OnItemAdding(IProjectTask itemAdded)
			{
				// a null task cannot be part of the selection
				if (itemAdded == null)
					throw new ArgumentNullException();

				base.OnItemAdding(itemAdded);
			}

			protected override void OnItemRemoved(IProjectTask itemRemoved)
			{
				ScheduleUtilities.RemoveListener(itemRemoved as Infragistics.ISupportPropertyChangeNotifications, _listener);
				base.OnItemRemoved(itemRemoved);
			}

			/// <summary>
			/// Computed on the first read after the cache is dropped, and kept until the next
			/// collection change or OutlineLevel change. The same call also fills the root flag.
			/// </summary>
			internal IEnumerable<ProjectTask> AncestorOnlyTasks
			{
				get
				{
					if (_ancestorOnlyTasks == null)
						_ancestorOnlyTasks = ProjectUtilities.GetAncestorTasksOnly(this, out _ancestorOnlyTasksContainsRoot);

					return _ancestorOnlyTasks;
				}
			}

			/// <summary>
			/// Reads AncestorOnlyTasks first so the root flag matches the current selection before
			/// it is returned.
			/// </summary>
			internal bool AncestorOnlyTasksContainsRoot
			{
				get
				{
					var _ = this.AncestorOnlyTasks;
					return _ != null && _ancestorOnlyTasksContainsRoot;
				}
			}

			/// <summary>
			/// Only ProjectTask senders are handled. IsActive and IsManual changes need just a
			/// refresh of the selected-task properties. An OutlineLevel change can alter which
			/// selected tasks are ancestors of others, so the cache is dropped and command states
			/// are re-queried.
			/// </summary>
			private void OnItemPropertyChanged(Object sender, String propName, Object extraInfo)
			{
				ProjectTask task = sender as ProjectTask;

				if (task != null)
				{
					switch (propName)
					{
						case "IsActive":
						case "IsManual":
							_owner.QueueInvalidation(InternalFlags.SelectedTaskProperties);
							break;
						case "OutlineLevel":
							_ancestorOnlyTasks = null;
							_owner.QueueInvalidation(InternalFlags.NotifyCanExecuteChanged);
							break;
					}
				}
			}

			private static void OnItemPropertyChanged(SelectedProjectTaskCollection owner, Object sender, String propName, Object extraInfo)
			{
				owner.OnItemPropertyChanged(sender, propName, extraInfo);
			}
		}

		/// <summary>
		/// Provides cached Binding instances.
		/// </summary>
		private class BindingCache
		{
			private XamGantt _gantt;
			internal readonly Binding DaysPerMonthBinding;
			internal readonly Binding MinutesPerDayBinding;
			internal readonly Binding MinutesPerWeekBinding;
			internal readonly Binding DurationFormatBinding;
			internal readonly Binding DurationStringFormatBinding;
			internal readonly Binding ManualValueTextBlockStyleBinding;
			internal readonly Binding LocalTimeZoneTokenBinding;
			internal readonly Binding DefaultStartTimeBinding;
			internal readonly Binding DefaultFinishTimeBinding;

			internal BindingCache(XamGantt gantt)
			{
				CoreUtilities.ValidateNotNull(gantt);
				_gantt = gantt;

				// Each binding uses the gantt as its source, so the path is resolved through
				// whatever Project the gantt currently holds rather than a fixed project.
				this.DaysPerMonthBinding = new Binding("Project.SettingsResolved.DaysPerMonth") { Source = gantt };
				this.MinutesPerDayBinding = new Binding("Project.SettingsResolved.MinutesPerDay") { Source = gantt };
				this.MinutesPerWeekBinding = new Binding("Project.SettingsResolved.MinutesPerWeek") { Source = gantt };
				this.DurationFormatBinding = new Binding("Project.SettingsResolved.DurationFormat") { Source = gantt };
				this.DurationStringFormatBinding = new Binding("Project.SettingsResolved.DurationStringFormat") { Source = gantt };
				this.ManualValueTextBlockStyleBinding = new Binding("ManualValueTextBlockStyle") { Source = gantt };
				this.LocalTimeZoneTokenBinding = new Binding("Project.TimeZoneInfoProviderResolved.LocalToken") { Source = gantt };
				this.DefaultStartTimeBinding = new Binding("Project.SettingsResolved.DefaultStartTime") { Source = gantt };
				this.DefaultFinishTimeBinding = new Binding("Project.SettingsResolved.DefaultFinishTime") { Source = gantt };
			}
		}

		private partial class TaskExpandableInfoProvider : ExpandableColumnInfoProvider
		{
			private Project _project;

			public TaskExpandableInfoProvider()
			{
			}

			/// <summary>
			/// The indent equals the task's OutlineLevel, plus one when the root task is visible.
			/// For example, a task at OutlineLevel 2 indents 3 levels with a visible root and 2
			/// without; a data item that is not a task gets 0 or 1.
			/// </summary>
			protected internal override int GetIndentLevel()
			{
				int level = 0;

				// if the root task is visible we need to add a level since the root task will
				// be the task at the 0th level in that case
				if (null != this._project && this._project.SettingsResolved.IsRootTaskVisible)
					level++;

				IProjectTask task = DataItem as IProjectTask;
				if (task != null)
					level += task.OutlineLevel;

				return level;
			}

			/// <summary>
			/// Reads and writes the task's own IsExpanded. A non-task item reads as false, and
			/// writes to it are ignored.
			/// </summary>
			protected internal override bool IsExpanded
			{
				get
				{
					IProjectTask task = DataItem as IProjectTask;
					return task != null && task.IsExpanded;
				}
				set 
				{
					IProjectTask task = DataItem as IProjectTask;
					if (task != null)
						task.IsExpanded = value;
				}
			}

			/// <summary>
			/// Only summary tasks show an expansion indicator; any other item, task or not, shows
			/// none.
			/// </summary>
			protected internal override bool IsExpansionIndicatorVisible
			{
				get 
				{
					IProjectTask task = DataItem as IProjectTask;
					return task != null && task.IsSummary;
				}
			}
		}

		#endregion //Nested Classes

		#region TaskBarDragCompleted

		/// <summary>
		/// Raises the <see cref="TaskBarDragCompleted"/> event after the dragging of a task bar has been completed.
		/// </summary>
		/// <remarks>
		/// <seealso cref="TaskBarDragging"/>
		/// <seealso cref="TaskBarDragStarting"/>
		/// </remarks>
		protected internal virtual void OnTaskBarDragCompleted (GanttTaskBarDragCompletedEventArgs e)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave a null delegate to invoke.
			EventHandler<GanttTaskBarDragCompletedEventArgs> d = this.TaskBarDragCompleted;
			if (null != d)
				d(this, e);
		}
		#endregion //TaskBarDragCompleted

		#region TaskBarDragging

		/// <summary>
		/// Backing delegates for the explicit add and remove accessors below; a null field means
		/// there are no subscribers.
		/// </summary>
		private EventHandler<GanttTaskBarDraggingEventArgs> _taskBarDragging;
		private EventHandler<GanttTaskBarDragStartingEventArgs> _taskBarDragStarting;
		private EventHandler<GanttTaskDependencyDragCompletedEventArgs> _taskDependencyDragCompleted;

		/// <summary>
		/// Occurs while a task bar is being dragged.
		/// </summary>
		/// <remarks>
		/// <seealso cref="TaskBarDragCompleted"/>
		/// <seealso cref="TaskBarDragStarting"/>
		/// </remarks>
		public event EventHandler<GanttTaskBarDraggingEventArgs> TaskBarDragging
		{
			add
			{
				this._taskBarDragging += value;
			}
			remove
			{
				this._taskBarDragging -= value;
			}
		}


		/// <summary>
		/// Raises the <see cref="TaskBarDragging"/> event.
		/// </summary>
		/// <remarks>
		/// <seealso cref="TaskBarDragCompleted"/>
		/// <seealso cref="TaskBarDragStarting"/>
		/// </remarks>
		protected internal virtual void OnTaskBarDragging(GanttTaskBarDraggingEventArgs e)
		{
			// Same copy-then-check pattern as above, reading the private field directly rather
			// than the event.
			EventHandler<GanttTaskBarDraggingEventArgs> d = this._taskBarDragging;
			if (null != d)
				d(this, e);
		}
		#endregion //TaskBarDragging

		#region TaskBarDragStarting

		/// <summary>
		/// Occurs before the dragging of a task bar has started.
		/// </summary>
		/// <remarks>
		/// <seealso cref="TaskBarDragCompleted"/>
		/// <seealso cref="TaskBarDragging"/>
		/// </remarks>
		public event EventHandler<GanttTaskBarDragStartingEventArgs> TaskBarDragStarting
		{
			add
			{
				this._taskBarDragStarting += value;
			}
			remove
			{
				this._taskBarDragStarting -= value;
			}
		}


		protected internal virtual void OnTaskBarDragStarting(GanttTaskBarDragStartingEventArgs e)
		{
			EventHandler<GanttTaskBarDragStartingEventArgs> d = this._taskBarDragStarting;
			if (null != d)
				d(this, e);
		}

		#endregion //TaskBarDragStarting

		#region TaskDependencyDragCompleted

		/// <summary>
		/// Internal event that follows the same explicit add and remove pattern over a private
		/// field, so only code in this assembly can subscribe.
		/// </summary>
		internal event EventHandler<GanttTaskDependencyDragCompletedEventArgs> TaskDependencyDragCompletedInternal
		{
			add
			{
				this._taskDependencyDragCompleted += value;
			}
			remove
			{
				this._taskDependencyDragCompleted -= value;
			}
		}


		/// <summary>
		/// Raises the internal dependency drag event only when at least one handler is attached.
		/// </summary>
		internal void OnTaskDependencyDragCompletedInternal(GanttTaskDependencyDragCompletedEventArgs e)
		{
			EventHandler<GanttTaskDependencyDragCompletedEventArgs> d = this._taskDependencyDragCompleted;
			if (null != d)
				d(this, e);
		}

		#endregion //TaskDependencyDragCompleted

		#region ICommandTarget Members
		/// <summary>
		/// The explicit interface members forward to the control's own GetParameter and
		/// SupportsCommand, so command sources reach them through ICommandTarget.
		/// </summary>
		object ICommandTarget.GetParameter(CommandSource source)
		{
			return this.GetParameter(source);
		}

		bool ICommandTarget.SupportsCommand(ICommand command)
		{
			return this.SupportsCommand(command);
		}
		#endregion ICommandTarget Members
	}
	#endregion //XamGantt
}
