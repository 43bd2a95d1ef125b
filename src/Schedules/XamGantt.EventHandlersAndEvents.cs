/*
 * Bridges the task grid and the timescale chart by handling grid input, relaying grid
 * notifications and keeping shared state current. A left click is handled in two phases: before
 * the grid processes the press, the active cell and the unhandled press point are recorded, and
 * after the release, edit mode starts if the same cell was clicked again in place. Typing while no
 * cell is editing also starts edit mode, and the typed text is replayed once the editor exists.
 * Selection changes set bits in `_flags` through `QueueInvalidation` and raise adapter-based
 * events. Vertical scrolling moves the chart together with the grid. `VerifyTimescale` resolves
 * the timescale from settings, or else uses a cached weeks/days fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Windows.Licensing;
using Infragistics.Collections;
using Infragistics.Controls.Menus;
using System.Windows.Threading;

namespace Infragistics.Controls.Schedules
{
	public partial class XamGantt : ProjectControlBase, ICommandTarget
	{
		#region Overrides

		#region OnGridMouseButtonEvent
		/// <summary>
		/// Called both before and after the grid processes a mouse button event, as
		/// `isBeforeProcessing` shows. The left-down pass only records a snapshot. The left-up pass
		/// compares that snapshot with the current state to decide whether this was a second click
		/// on a cell that was already active.
		/// </summary>
		void OnGridMouseButtonEvent(MouseButtonEventArgs e, RoutedEvent routedEvent, bool isBeforeProcessing)
		{
			ProjectTableGrid grid = _grid;
			if (routedEvent == UIElement.MouseLeftButtonDownEvent)
			{
				if (isBeforeProcessing)
				{
					// Held weakly so the snapshot never keeps a cell alive. When there is no
					// active cell the snapshot is null, and the release check below then refuses
					// to start editing.
					_lastGridActiveCellBeforeMouseDown = grid.ActiveCell == null
						? null
						: new WeakReference(grid.ActiveCell);

					// A press already handled by something inside the grid stores null. The
					// matching release then never starts edit mode, because the point's HasValue
					// check fails.
					_lastGridUnhandledMouseDownPoint = e.Handled
						? (Point?)null
						: e.GetPosition(grid);
				}
			}
			else if (routedEvent == UIElement.MouseLeftButtonUpEvent)
			{
				// Runs only after the grid has handled the release, and only for a single click on
				// an unhandled press. The active cell must also be unchanged since the press, so a
				// first click that merely activates a cell does not enter edit mode. The second
				// release of a double-click has ClickCount 2 and is ignored.
				if (!isBeforeProcessing &&
					e.ClickCount == 1 &&
					_lastGridUnhandledMouseDownPoint.HasValue &&
					_lastGridActiveCellBeforeMouseDown != null &&
					CoreUtilities.GetWeakReferenceTargetSafe(_lastGridActiveCellBeforeMouseDown) == grid.ActiveCell
					)
				{
					CellBase activeCell = grid.ActiveCell;
					Point cursorPoint = e.GetPosition(grid);
					Point downPoint = _lastGridUnhandledMouseDownPoint.Value;

					// When the cell is selected and then clicked again at a point
					// that is slightly different - within a pixel or 2 - it 
					// should still go into edit mode.
					// Provide a small area. If the mouse is released in 
					// that area then check the rectangle that the cell control is in
					// and if that rectangle contains the mouse release point - enter edit mode.
					var rect = new Rect(
						downPoint.X - 4,
						downPoint.Y - 4,
						8,
						8
						);

					// Worked example: a press at (100,50) gives the rect (96,46) with size 8x8,
					// covering x 96 to 104 and y 46 to 54. A release at (104,50) passes, but one
					// at (105,50) does not.
					var cellContolToCheck = activeCell.Control;
					// The ancestor check confirms the cell control is still inside the grid's
					// visual tree, which the TransformToVisual call below requires.
					if (rect.Contains(cursorPoint) &&
						cellContolToCheck != null &&
						PresentationUtilities.IsAncestorOf(grid, cellContolToCheck)
						)
					{
						// Both mouse points are relative to the grid, so the cell's bounds are
						// transformed into grid coordinates before they are compared.
						var rectOfControl = cellContolToCheck.TransformToVisual(grid).TransformBounds(new Rect(new Point(), cellContolToCheck.RenderSize));

						if (rectOfControl.Contains(cursorPoint))
						{
							// The event is marked handled only when the helper reports that edit
							// mode was entered. Otherwise the grid's normal handling stands.
							if (this.EnterEditModeHelper())
							{
								e.Handled = true;

								// Checks again that the edit cell really is the clicked cell and
								// has a control. Only then is the same click applied to the editor
								// inside it.
								if (activeCell == grid.CurrentEditCell && activeCell.Control != null)
								{
									Column column = activeCell.Column;

									if (column is CheckBoxColumn)
									{
										// Flips the value so the click that opened the editor also
										// toggles the check box. On a three-state null value, `!`
										// leaves it null.
										CheckBox cell = activeCell.Control.Content as CheckBox;
										if (cell != null)
											cell.IsChecked = !cell.IsChecked;
									}
									else if (column is EnumColumn || column is TaskModeColumn)
									{
										// Opens the drop-down immediately, so a single click on an
										// enum or task-mode cell shows its choices.
										ComboBox cell = activeCell.Control.Content as ComboBox;
										if (cell != null)
											cell.IsDropDownOpen = true;
									}
								}
							}
						}
					}
				}
			}
		} 
		#endregion // OnGridMouseButtonEvent

		#region OnGridSelectedRowsChanged

		/// <summary>
		/// Marks selection and command availability as needing verification, then raises
		/// SelectedRowsChanged. Both the old and the new grid rows are wrapped in adapter
		/// collections, so listeners see the control's own row type.
		/// </summary>
		void OnGridSelectedRowsChanged(object sender, SelectionCollectionChangedEventArgs<SelectedRowsCollection> e)
		{
			// Both bits are queued in one call. If both are already set, nothing new is queued.
			this.QueueInvalidation(InternalFlags.GridSelectionChanged | InternalFlags.NotifyCanExecuteChanged);
			this.OnSelectedRowsChanged(new GanttGridSelectionChangedEventArgs<GanttGridRow>(
				this.CreateGridRowAdapterCollection(e.PreviouslySelectedItems),
				this.CreateGridRowAdapterCollection(e.NewSelectedItems)));
		}

		#endregion //OnGridSelectedRowsChanged

		#region OnGridSelectedColumnsChanged

		/// <summary>
		/// Same pattern as the row handler, but for selected columns wrapped as GanttGridColumn
		/// adapters.
		/// </summary>
		void OnGridSelectedColumnsChanged(object sender, SelectionCollectionChangedEventArgs<SelectedColumnsCollection> e)
		{
			this.QueueInvalidation(InternalFlags.GridSelectionChanged | InternalFlags.NotifyCanExecuteChanged);
			this.OnSelectedColumnsChanged(new GanttGridSelectionChangedEventArgs<GanttGridColumn>(
				this.CreateGridColumnAdapterCollection(e.PreviouslySelectedItems),
				this.CreateGridColumnAdapterCollection(e.NewSelectedItems)));
		}

		#endregion // OnGridSelectedColumnsChanged	
								
		#region OnGridSelectedCellsChanged

		/// <summary>
		/// Same pattern again for selected cells, wrapped as GanttGridCell adapters.
		/// </summary>
		void OnGridSelectedCellsChanged(object sender, SelectionCollectionChangedEventArgs<SelectedCellsCollection> e)
		{
			this.QueueInvalidation(InternalFlags.GridSelectionChanged | InternalFlags.NotifyCanExecuteChanged);
			this.OnSelectedCellsChanged(new GanttGridSelectionChangedEventArgs<GanttGridCell>(
				this.CreateGridCellAdapterCollection(e.PreviouslySelectedItems),
				this.CreateGridCellAdapterCollection(e.NewSelectedItems)));
		}

		#endregion // OnGridSelectedCellsChanged	

		#region OnGridScrollBarValueChanged
		void OnGridScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// While InitializingScrollBars is set, value changes made during scroll bar setup do
			// not invalidate the grid's scroll panel.
			if (_grid != null && !this.GetFlag(InternalFlags.InitializingScrollBars))
			{
                _grid.InvalidateScrollPanel(true, false);
			} 
		}
		#endregion // OnGridScrollBarValueChanged

		#region OnGridTextInput

		/// <summary>
		/// Lets typing start an edit. It acts only when the grid exists and no cell is currently
		/// being edited; otherwise the keystroke goes to the existing editor untouched.
		/// </summary>
		void OnGridTextInput(object sender, TextCompositionEventArgs e)
		{
			ProjectTableGrid grid = _grid;
			if (grid != null && grid.CurrentEditCell == null)
			{
				#region Check Text

				// Text is accepted if any one character is whitespace, a letter, a digit,
				// punctuation or a symbol. Empty text, or text made only of control characters
				// such as a backspace, returns without entering edit mode.
				bool approved = false;
				if (e.Text.Length > 0)
				{
					foreach (char c in e.Text)
					{
						if (Char.IsWhiteSpace(c) || Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || Char.IsSymbol(c))
						{
							approved = true;
							break;
						}
					}
				}

				if (!approved)
				{
					return;
				}

				#endregion // Check Text

				// Marking the input handled stops the grid from processing the keystroke itself.
				// The text is instead forwarded to the new editor below.
				if (this.EnterEditModeHelper())
				{
					e.Handled = true;

					#region Defer Text Input
					CellBase activeCell = grid.ActiveCell;
					string text = e.Text;
					// Forwards text only when edit mode landed on the active cell and the text is
					// not a bare Environment.NewLine.
					if (activeCell != null && grid.CurrentEditCell == activeCell && !String.IsNullOrEmpty(text) && text != Environment.NewLine)
					{
						// A single character is forwarded unless it is a carriage return or line
						// feed. For example, "a" is forwarded but "\r" is not, while text longer
						// than one character always passes this test.
						if (text.Length > 1 || text.IndexOfAny(new char[] { '\r', '\n' }) < 0)
						{
							// Queued at Loaded priority so the freshly created editor can be
							// loaded before OnDeferredTextInput applies the text to it.
							this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
								new Action<Cell, string, bool>(this.OnDeferredTextInput),
								activeCell, e.Text, false);
						}
					}

					#endregion // Defer Text Input

				}
			}
		}

		#endregion // OnGridTextInput

		#region OnTimescaleHeaderDesiredSizeChanged
		/// <summary>
		/// Keeps the grid's header row at least as tall as the timescale header. Fixed top rows,
		/// fixed bottom rows and visible rows are searched in that order, and only the first
		/// HeaderRow found is adjusted.
		/// </summary>
		void OnTimescaleHeaderDesiredSizeChanged(object sender, EventArgs e)
		{
			ProjectTableGrid grid = _grid;
			if (grid == null)
				return;

			RowsPanel rowsPanel = grid.Panel;
			if (rowsPanel == null)
				return;

			IEnumerable<RowBase> rows = new CoreUtilities.AggregateEnumerable<RowBase>(
				rowsPanel.FixedRowsTop,
				rowsPanel.FixedRowsBottom,
				rowsPanel.VisibleRows
				);

			foreach (RowBase row in rows)
			{
				if (row is HeaderRow)
				{
					// When ApplyMinRowHeight returns false, the loop stops without remeasuring.
					// The sender is cast to TimescaleAreaBase to read its header height.
					if (!ApplyMinRowHeight(row, ((TimescaleAreaBase)sender).TimescaleHeaderDesiredSize.Height))
						break;

					// Invalidates measure and clears MeasureCalled so the rows panel lays out
					// again with the new header height.
					rowsPanel.InvalidateMeasure();
					rowsPanel.MeasureCalled = false;

					break;
				}
			} 
		}
		#endregion // OnTimescaleHeaderDesiredSizeChanged

		#region OnVerticalScrollBarValueChanged

		/// <summary>
		/// Drives vertical scrolling for both halves of the control. The chart offset follows the
		/// new value first, so task bars stay level with grid rows.
		/// </summary>
		void OnVerticalScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			GanttTimescaleArea chart = _chart;
			if (chart != null)
			{
                // The chart is updated even while scroll bars are initializing. Only the grid
                // invalidation below is skipped during that phase.
                chart.VerticalScrollOffset = e.NewValue; 
			}

			ProjectTableGrid grid = _grid;
			if (grid != null && !this.GetFlag(InternalFlags.InitializingScrollBars))
			{
				grid.InvalidateScrollPanel(false);
			}
		}

		#endregion OnVerticalScrollBarValueChanged	

		#endregion // Overrides

		#region Methods

		#region Private Method

		#region QueueInvalidation

		/// <summary>
		/// Coalesces repeated requests into a single verification pass. If every requested bit is
		/// already set, nothing is queued again. For example, with GridSelectionChanged set but
		/// NotifyCanExecuteChanged clear, the masked result differs from the combined flag, so both
		/// bits are set and verification is queued once more.
		/// </summary>
		private void QueueInvalidation(InternalFlags flag)
		{
			if ((_flags & flag) != flag)
			{
				this.SetFlag(flag, true);
				this.QueueAsyncVerification();
			}
		}

		#endregion // QueueInvalidation

		#region RaiseContextMenuOpening
		private void RaiseContextMenuOpening(GanttContextMenuOpeningEventArgs e)
		{
			// The delegate is copied to a local so that a handler removed between the null check
			// and the call cannot cause a null invocation.
			EventHandler<GanttContextMenuOpeningEventArgs> d = this.ChildContextMenuOpeningInternal;
			if (d != null)
				d(this, e);
		}
		#endregion // RaiseContextMenuOpening

		#region RowFromTask
		/// <summary>
		/// Finds the grid row bound to a task, returning null when the grid or task is null. It
		/// first checks the active cell's row as a fast path. Otherwise it asks the data manager
		/// for the record index and uses that index into grid.Rows, with a negative index meaning
		/// not found.
		/// </summary>
		private RowBase RowFromTask(IProjectTask task)
		{
			ProjectTableGrid currentGrid = _grid;
			RowBase row = null;
			if (currentGrid != null && task != null)
			{
				if (currentGrid.ActiveCell != null && currentGrid.ActiveCell.Row.Data == task)
				{
					row = currentGrid.ActiveCell.Row;
				}
				else
				{
					DataManagerBase manager = currentGrid.RowsManager.DataManager;
					if (manager != null)
					{
						int index = manager.ResolveIndexForRecord(task);
						if (index >= 0)
							row = currentGrid.Rows[index];
					}
				}
			}

			return row;
		}
		#endregion // RowFromTask

		#region SetFlag

		private void SetFlag(InternalFlags flag, bool set)
		{
			// Setting ORs the bits in; clearing ANDs with their complement, so other bits in
			// `_flags` are left as they were.
			if (set)
				_flags |= flag;
			else
				_flags &= ~flag;
		}

		#endregion // SetFlag

		#region TaskFromRow

		/// <summary>
		/// Returns null both for a null row and for a row whose data is not an IProjectTask.
		/// </summary>
		private static IProjectTask TaskFromRow(RowBase row)
		{
			if (row == null)
				return null;

			return row.Data as IProjectTask;
		}

		#endregion // TaskFromRow

		#region VerifyTimescale

		/// <summary>
		/// Picks the timescale that the chart uses. ResolveProperty checks the view's settings and
		/// the control's local ViewSettings for TimescaleProperty, returning null when neither
		/// supplies one, and the result is published through TimescaleResolved.
		/// </summary>
		private void VerifyTimescale()
		{
			TimescaleBase timescale = null;
			ProjectView view = this.View;
			ProjectViewSettings viewSettings = view != null ? view.Settings : null;
			ProjectViewSettings localSettings = this.ViewSettings;
			timescale = ProjectViewSettings.ResolveProperty<TimescaleBase>(
				viewSettings,
				localSettings,
				ProjectViewSettings.TimescaleProperty,
				null
				);

			#region Timescale

			if (timescale == null)
			{
				// Reuses the fallback built earlier if it is still alive, so repeated verification
				// does not create a new Timescale each time. Because the reference is weak, a
				// fallback that nothing else holds can be collected, and it is then rebuilt here.
				timescale = CoreUtilities.GetWeakReferenceTargetSafe(_fallbackTimescale) as TimescaleBase;
				if (timescale == null)
				{
					// The fallback has two bands, weeks above days, added in that order.
					var localTimescale = new Timescale();
					localTimescale.Bands.Add(new TimescaleBand {Unit = TimescaleUnit.Weeks});
					localTimescale.Bands.Add(new TimescaleBand {Unit = TimescaleUnit.Days});
					timescale = localTimescale;
					_fallbackTimescale = new WeakReference(localTimescale);
				}
			}
			else
			{
				// A configured timescale drops the cached fallback, so a later return to fallback
				// builds a fresh one.
				_fallbackTimescale = null;
			}

			this.TimescaleResolved = timescale;

			#endregion // Timescale
		}

		#endregion // VerifyTimescale

		#region VerifyTimelineVisibility
		/// <summary>
		/// Always makes the timeline scroll bar visible whenever the adapter has one. Nothing
		/// happens when its ScrollBar is null.
		/// </summary>
		private void VerifyTimelineVisibility()
		{
			var info = _timelineScrollBarAdapter.ScrollBar;
			if (info != null)
			{
				info.SetIsVisible(true);
			}
		}
		#endregion // VerifyTimelineVisibility	
    
		#endregion //Private Method

		#endregion // Methods

		#region Events

		#region ActiveCellChanged

		/// <summary>
		/// Occurs after the active cell has changed.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// Because the control allows multiple cells to be selected simultaneously, all active 
		/// cell changes are reflected via the ActiveCellChanged event. In contrast, other controls 
		/// within the XamSchedules library will raise a SelectionChanged event to report manipulation 
		/// of their selection state.
		/// </para> 
		/// <para class="body">For standard navigation scenarios, the <see cref="ActiveCell"/> and 
		/// <see cref="ActiveCellChanged"/> members provide simplicity and speed. For more extensive 
		/// or complex scenarios, use the <see cref="P:ProjectTableGrid.SelectedCells"/> or <see cref="P:ProjectTableGrid.SelectedRows"/> properties 
		/// instead. The <see cref="ProjectTableGrid.SelectedCellsChanged"/> and 
		/// <see cref="ProjectTableGrid.SelectedRowsChanged"/> events are also available for inspecting 
		/// changes to each collection.</para> 
		/// </remarks>
		/// <seealso cref="ActiveCell"/>
		/// <seealso cref="ProjectTableGrid.SelectedCellsChanged"/>
		/// <seealso cref="ProjectTableGrid.SelectedRowsChanged"/> 
		/// <seealso cref="P:ProjectTableGrid.SelectedCells"/> 
		/// <seealso cref="P:ProjectTableGrid.SelectedRows"/>
		/// <seealso cref="GanttGridCell"/> 
		/// <seealso cref="GanttGridRow"/> 
		public event EventHandler<EventArgs> ActiveCellChanged;

		/// <summary>
		/// Raises the <see cref="ActiveCellChanged"/> event.
		/// </summary>
		protected virtual void OnActiveCellChanged()
		{
			// Every raiser below copies the event field to a local before the null check, for the
			// same reason as in RaiseContextMenuOpening.
			EventHandler<EventArgs> handler = this.ActiveCellChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion // ActiveCellChanged

		#region CellChanged

		/// <summary>
		/// Occurs after the grid's <see cref="CellBase.Value"/> has changed.
		/// </summary>
		public event EventHandler<GanttGridCellChangedEventArgs> CellChanged;

		/// <summary>
		/// Raises the <see cref="CellChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCellChanged(GanttGridCellChangedEventArgs e)
		{
			EventHandler<GanttGridCellChangedEventArgs> handler = this.CellChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion // CellChanged

		#region CellChanging

		/// <summary>
		/// Occurs before the grid's <see cref="CellBase.Value"/> has begun to change.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The value returned by an implementation of <see cref="CellBase.GetValue"/> can be overridden via the
		/// <see cref="GanttGridCellChangingEventArgs.OverrideValue"/> property. By default, the grid will use the
		/// value specified by <see cref="GanttGridCellChangingEventArgs.Value"/>; the value can be changed as a reaction
		/// to the event to eliminate input invalidity. Alternatively, setting the <see cref="GanttGridCellChangingEventArgs.OverrideValue"/> property to
		/// <b>true</b> will instruct the grid to use the <see cref="GanttGridCellChangingEventArgs.NewValue"/> value rather than perform normal value processing.
		/// </para>
		/// </remarks>
		public event EventHandler<GanttGridCellChangingEventArgs> CellChanging;

		/// <summary>
		/// Raises the <see cref="CellChanging"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCellChanging(GanttGridCellChangingEventArgs e)
		{
			// Handlers receive the caller's args instance, so any value changes they make there
			// remain visible to the caller after this returns.
			EventHandler<GanttGridCellChangingEventArgs> handler = this.CellChanging;
			if (handler != null)
				handler(this, e);
		}
		#endregion // CellChanging

		#region ChildContextMenuOpeningInternal
		/// <summary>
		/// Raised only through RaiseContextMenuOpening. Because it is internal, it is not part of
		/// the public event surface.
		/// </summary>
		internal event EventHandler<GanttContextMenuOpeningEventArgs> ChildContextMenuOpeningInternal;
		#endregion // ChildContextMenuOpeningInternal

		#region ColumnVisibilityChanged

		/// <summary>
		/// Occurs when a column's <see cref="GanttGridColumn.IsVisible"/> value has changed.
		/// </summary>
		/// <remarks>
		/// <para class="body">By handling this event, it is possible for a control consumer to take action when 
		/// a column becomes displayed or hidden. It is also possible to cancel the attempt to change the 
		/// column's visibility by setting the <see cref="GanttGridColumnVisibilityChangedEventArgs.ActionTaken"/> 
		/// flag. By default, the value is <b>true</b>, meaning that when you return from this event, 
		/// the column will have already been displayed or hidden normally.</para>
		/// </remarks>
		public event EventHandler<GanttGridColumnVisibilityChangedEventArgs> ColumnVisibilityChanged;

		/// <summary>
		/// Raises the <see cref="ColumnVisibilityChanged"/> event.
		/// </summary>
		/// <param name="e">An instance of <see cref="GanttGridColumnVisibilityChangedEventArgs"/> 
		/// indicating the column and the visibility changes that are occuring.</param>
		/// <remarks>
		/// <para class="body">Calling <see cref="GanttGridColumn.OnColumnVisibilityChanged"/> 
		/// is the recommended way to raise an instance of this column.</para>
		/// <seealso cref="GanttGridColumn.OnColumnVisibilityChanged"/>
		/// </remarks>
		protected virtual void OnColumnVisibilityChanged(GanttGridColumnVisibilityChangedEventArgs e)
		{
			EventHandler<GanttGridColumnVisibilityChangedEventArgs> handler = this.ColumnVisibilityChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion // ColumnVisibilityChanged

		#region ColumnVisibilityChanging

		/// <summary>
		/// Occurs when a column's <see cref="GanttGridColumn.IsVisible"/> value has changed.
		/// </summary>
		/// <remarks>
		/// <para class="body">By handling this event, it is possible for a control consumer to take action before a 
		/// column becomes displayed or hidden. It is also possible to cancel the attempt to change the 
		/// column's visibility by setting the <see cref="GanttGridColumnVisibilityChangedEventArgs.Cancel"/> 
		/// flag.</para>
		/// </remarks>
		public event EventHandler<GanttGridColumnVisibilityChangingEventArgs> ColumnVisibilityChanging;

		/// <summary>
		/// Raises the <see cref="ColumnVisibilityChanging"/> event.
		/// </summary>
		/// <param name="e">An instance of <see cref="GanttGridColumnVisibilityChangedEventArgs"/> 
		/// indicating the column and the visibility changes that are occuring.</param>
		/// <remarks>
		/// <para class="body">Calling <see cref="GanttGridColumn.OnColumnVisibilityChanging"/> 
		/// is the recommended way to raise an instance of this column.</para>
		/// <seealso cref="GanttGridColumn.OnColumnVisibilityChanging"/>
		/// </remarks>
		protected virtual void OnColumnVisibilityChanging(GanttGridColumnVisibilityChangingEventArgs e)
		{
			// The args object is passed through unchanged, so a Cancel set by a handler can be
			// read by the caller after this returns.
			EventHandler<GanttGridColumnVisibilityChangingEventArgs> handler = this.ColumnVisibilityChanging;
			if (handler != null)
				handler(this, e);
		}
		#endregion // ColumnVisibilityChanging

		#region CommandExecuted
		/// <summary>
		/// Occurs when a command has been executed.
		/// </summary>
		public event EventHandler<GanttCommandExecutedEventArgs> CommandExecuted;

		/// <summary>
		/// Raises the <see cref="CommandExecuted"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCommandExecuted(GanttCommandExecutedEventArgs e)
		{
			EventHandler<GanttCommandExecutedEventArgs> handler = this.CommandExecuted;
			if (handler != null)
				handler(this, e);
		}
		#endregion // CommandExecuted

		#region CommandExecuting
		/// <summary>
		/// Occurs when a command is about to be executed.
		/// </summary>
		/// <remarks>
		/// <para class="note"><b>Note:</b>when <b>SelectionSyncedToModel</b> is true, the data record associated 
		/// with the task will have already been updated. For instance, when deleting a task, the event will 
		/// be raised after the task has been deleted from the data record and the data record is notifying 
		/// the source collection of removal.</para>
		/// <seealso cref="ProjectTableGrid.CommandExecuted"/>
		/// </remarks>
		public event EventHandler<GanttCommandExecutingEventArgs> CommandExecuting;

		/// <summary>
		/// Raises the <see cref="CommandExecuting"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCommandExecuting(GanttCommandExecutingEventArgs e)
		{
			// Like CommandExecuted, this passes the caller's args instance directly to every
			// subscribed handler.
			EventHandler<GanttCommandExecutingEventArgs> handler = this.CommandExecuting;
			if (handler != null)
				handler(this, e);
		}
		#endregion // CommandExecuting

		#region SelectedCellsChanged

		/// <summary>
		/// Occurs after the currently selected cells has changed.
		/// </summary>
		public event EventHandler<GanttGridSelectionChangedEventArgs<GanttGridCell>> SelectedCellsChanged;

		/// <summary>
		/// Raises the <see cref="SelectedCellsChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedCellsChanged(GanttGridSelectionChangedEventArgs<GanttGridCell> e)
		{
			EventHandler<GanttGridSelectionChangedEventArgs<GanttGridCell>> handler = this.SelectedCellsChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion // SelectedCellsChanged

		#region SelectedColumnsChanged

		/// <summary>
		/// Occurs after the currently selected columns has changed.
		/// </summary>
		public event EventHandler<GanttGridSelectionChangedEventArgs<GanttGridColumn>> SelectedColumnsChanged;

		/// <summary>
		/// Raises the <see cref="SelectedColumnsChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedColumnsChanged(GanttGridSelectionChangedEventArgs<GanttGridColumn> e)
		{
			EventHandler<GanttGridSelectionChangedEventArgs<GanttGridColumn>> handler = this.SelectedColumnsChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion // SelectedColumnsChanged

		#region SelectedRowsChanged

		/// <summary>
		/// Occurs after the currently selected rows has changed.
		/// </summary>
		public event EventHandler<GanttGridSelectionChangedEventArgs<GanttGridRow>> SelectedRowsChanged;

		/// <summary>
		/// Raises the <see cref="SelectedRowsChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedRowsChanged(GanttGridSelectionChangedEventArgs<GanttGridRow> e)
		{
			// Receives the args built in OnGridSelectedRowsChanged, which hold the previous and
			// new rows as GanttGridRow adapters.
			EventHandler<GanttGridSelectionChangedEventArgs<GanttGridRow>> handler = this.SelectedRowsChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion // SelectedRowsChanged

		#region TaskBarDragCompleted
		/// <summary>
		/// Occurs after a task bar has completed dragging.
		/// </summary>
		public event EventHandler<GanttTaskBarDragCompletedEventArgs> TaskBarDragCompleted;
		#endregion // TaskBarDragCompleted		
    
		#endregion // Events
	}
}
