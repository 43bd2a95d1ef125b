/*
 * Tracks the rows currently shown in the chart and, for each task, the row it occupies and its
 * primary bar's geometry relative to that row. The nested collection's add and remove hooks keep
 * the task-to-row dictionary and the task change subscriptions in step with the visible rows.
 * GetDependencyLinkRect combines three things into one rectangle in timescale-area coordinates:
 * the task's dates mapped through the owner's timescale, the stored bar geometry for the
 * horizontal part, and the row position for the vertical part. Tasks without a row get a rectangle
 * placed just beyond the top or bottom edge. Changes to bar geometry and the task bar version are
 * announced through property notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Outside code reads rows through the read-only VisibleRows; only the inner source collection
	/// is modified, through VisibleRowsSource.
	/// </summary>
	internal class VisibleRowsManager : PropertyChangeNotifierExtended

	{
		#region Members

		GanttTimescaleArea _owner;
		ObservableCollectionExtended<GanttRow> _visibleRowsSource;
		/// <summary>
		/// Holds exactly the tasks whose rows are in the visible collection, maintained by
		/// VisibleRowsCollection.OnItemAdded and OnItemRemoved.
		/// </summary>
		Dictionary<IProjectTask, GanttRow> _taskToRows;
		ReadOnlyNotifyCollection<GanttRow> _visibleRows;
		/// <summary>
		/// A missing entry means no bar geometry is known, which switches GetDependencyLinkRect to
		/// date-based horizontal placement.
		/// </summary>
		WeakDictionary<IProjectTask, BarPositionInfo> _relativePrimaryBarPositions;

		/// <summary>
		/// Only ever incremented, by BumpTaskBarVersion.
		/// </summary>
		int _taskBarVersion;

		#endregion ( Members )

		#region Constructor

		internal VisibleRowsManager(GanttTimescaleArea owner)
		{
			CoreUtilities.ValidateNotNull(owner);

			_owner = owner;

			_visibleRowsSource = new VisibleRowsCollection( this );
			// Registers this manager as a listener on the row collection, so changes to the
			// collection are passed on to this manager's listeners.
			_visibleRowsSource.PropChangeListeners.Add( this, false );
			_taskToRows = new Dictionary<IProjectTask, GanttRow>();
			_visibleRows = new ReadOnlyNotifyCollection<GanttRow>( _visibleRowsSource );

			_relativePrimaryBarPositions = new WeakDictionary<IProjectTask, BarPositionInfo>( true, false );
		}

		#endregion ( Constructor )

		#region Public Methods

		public ReadOnlyNotifyCollection<GanttRow> VisibleRows
		{
			get { return _visibleRows; }
		}
		
		/// <summary>
		/// Returns null when the task has no dates, falls outside the timescale, or is hidden under
		/// a collapsed summary. It also returns null for a placeholder without manual values, a
		/// summary while summaries are hidden, and a rowless task missing from the owner's Items.
		/// </summary>
		public Rect? GetDependencyLinkRect(IProjectTask task, bool usePrimaryBarHorizontalPosition = true)
		{
			DateTime? actualStart = task.CalculatedStart;
			DateTime? actualFinish = task.CalculatedFinish;
			// If only one end is known, the range built below uses that end for both start and
			// finish.
			if(actualStart == null && actualFinish == null)
				return null;

			BarPositionInfo? relativePrimaryBarPosition = this.GetRelativePrimaryBarPosition( task );

			// If we don't have a relativePrimaryBarPosition computed then use the position of the start
			// or end.
			if (relativePrimaryBarPosition == null || !usePrimaryBarHorizontalPosition)
			{
				ProjectTaskStates placeholderState = ProjectUtilities.GetPlaceholderState(task);
				// Clears the general Placeholder bit so the comparisons below see only the
				// specific placeholder bits, e.g. PlaceholderStart|Placeholder becomes
				// PlaceholderStart.
				placeholderState &= ~ProjectTaskStates.Placeholder;
				if (placeholderState == ProjectTaskStates.PlaceholderStart)
				{
					// placeholder start
					actualFinish = null;
				}
				else if (placeholderState == ProjectTaskStates.PlaceholderFinish)
				{
					// placeholder finish
					actualStart = null;
				}
				else if (task.IsMilestone)
				{
					// make milestone into a one-day span so we get the whole day, otherwise the link ends
					// in the middle of the milestone diamond
					actualStart = null;
				}
			}

			// widen the rect so that the range covers the whole day-cell and not just the small
			// area (position+extent) in the center of the cell that represents that day
			actualStart = _owner.RoundToDays( actualStart, false );
			actualFinish = _owner.RoundToDays( actualFinish, isFinish: true );

			ItemPosition? positionNullable = _owner.GetPosition( 
					ScheduleUtilities.ConvertFromUtc(_owner.LocalTimeZoneToken, new DateRange( actualStart ?? actualFinish.Value, actualFinish ?? actualStart.Value ) ), 
					3, true );

			// if no position in timescale area, then don't show it.
			if (positionNullable == null)
				return null;

			ItemPosition position = positionNullable.Value;

			// Y and Height stay 0 until the row lookup below fills them in.
			Rect positionRect = new Rect( position.Start, 0, position.Extent, 0 );

			if ( relativePrimaryBarPosition != null && usePrimaryBarHorizontalPosition == true )
			{
				BarPositionInfo relativePrimaryBarPositionValue = relativePrimaryBarPosition.Value;
				Rect unionRect = relativePrimaryBarPositionValue.UnionRect;

				if (unionRect.IsEmpty == false)
				{
					// The whole union is used when a middle bar exists or both end shapes exist;
					// otherwise only the single end shape that is present is used.
					if ( ( relativePrimaryBarPositionValue.MiddleBarRect.IsEmpty == false ) || 
						( relativePrimaryBarPositionValue.LeftShapeRect.IsEmpty == false && 
						relativePrimaryBarPositionValue.RightShapeRect.IsEmpty == false ) )
					{
						// Bar geometry is relative to the task's timescale start, e.g. Start 200
						// and union X 4, width 30 gives X 204, width 30.
						positionRect.X += unionRect.X;
						positionRect.Width = unionRect.Width;
					}
					else
					{
						if ( relativePrimaryBarPositionValue.LeftShapeRect.IsEmpty == false)
						{
							positionRect.X += relativePrimaryBarPositionValue.LeftShapeRect.X;
							positionRect.Width = relativePrimaryBarPositionValue.LeftShapeRect.Width;
						}
						else
						{
							// Right equals Start plus Extent, so this places the shape at Start
							// plus RightShapeRect.X, e.g. Start 200, Extent 40, shape X 36 gives
							// 240 + (36 - 40) = 236.
							positionRect.X = positionRect.Right + (relativePrimaryBarPositionValue.RightShapeRect.X - position.Extent);
							positionRect.Width = relativePrimaryBarPositionValue.RightShapeRect.Width;
						}
					}
				}
			}
			else
			{
				XamGantt gantt = _owner.Gantt;
				ProjectView view = gantt != null ? gantt.View : null;

				IProjectTask summaryOrPlaceholderTask = ProjectUtilities.GetUncollapsedTask( task, view );

				// A different task comes back when the task is collapsed into an ancestor and has
				// no row of its own.
				if (summaryOrPlaceholderTask != task)
					return null;

				// a placeholder task without any manual values, or a summary while summaries are hidden, gets no rect
				if (task.IsPlaceholder &&
					task.ManualDuration.Type != ManualValueType.Value && 
					( task.ManualStart.Type != ManualValueType.Value && task.ManualFinish.Type != ManualValueType.Value ) )
				{
						
					return null;
				}

				if (task.IsSummary && !_owner.AreSummaryTasksVisible)
						return null;
			}

			GanttRow row;

			// Look up row in dictionary that gives the XamGantt row for this task
			if ( _taskToRows.TryGetValue( task, out row ) && null != row.Position )
			{
				// Set the rect's y and height from the row
				positionRect.Y = row.Position.Value.Start;
				positionRect.Height = row.Position.Value.Extent;

				if ( relativePrimaryBarPosition != null )
				{
					Thickness rowBarPosition = relativePrimaryBarPosition.Value.Margin;
					positionRect.Y += rowBarPosition.Top;
					// The margin narrows the row band to the bar's height, clamped at 0, e.g. row
					// Start 100, Height 24, margin 4 top and 6 bottom gives Y 104, Height 14.
					positionRect.Height = Math.Max( positionRect.Height - ( rowBarPosition.Top + rowBarPosition.Bottom ), 0 );
				}
			}
				// no row presently (likely collapsed), so show it above the top or below the bottom
			else
			{
				Size availableSize = _owner.AvailableSize;

				// handle situation where we don't have "row" heights, which happens if the available size given to take was
				// infinite.
				if ( !double.IsInfinity( availableSize.Height ) )
				{
					int indexOfTask = _owner.Items.IndexOf( task );
					if ( indexOfTask < 0 )
						return null;

					// The scroll offset is compared with an item index, e.g. offset 10 and index 3
					// puts the rect at -50, so the link runs off the top edge.
					positionRect.Y = indexOfTask < _owner.VerticalScrollOffset ? -50 : availableSize.Height + 50;
					positionRect.Height = 20;
				}
			}

			// With infinite available height and no row, the rect keeps Y 0 and Height 0.
			return positionRect;
		}

		internal int TaskBarVersion
		{
			get { return _taskBarVersion; }
		}

		/// <summary>
		/// Lets listeners notice that task bars changed, even though the counter value itself
		/// carries no other meaning.
		/// </summary>
		internal void BumpTaskBarVersion()
		{
			_taskBarVersion++;
			this.OnPropertyChanged( "TaskBarVersion" );
		}

		internal BarPositionInfo? GetRelativePrimaryBarPosition( IProjectTask task )
		{
			BarPositionInfo position;
			if ( _relativePrimaryBarPositions.TryGetValue( task, out position ) == false )
				return null;

			return position;
		}

		/// <summary>
		/// Linear scan; Start is inclusive and End exclusive, so an offset on a shared boundary
		/// belongs to the lower row, and rows without a position never match.
		/// </summary>
		internal GanttRow GetRowFromPosition( double relativeYOffset )
		{
			foreach (GanttRow row in this.VisibleRows)
			{
				ItemPosition? rowPositionNullable = row.Position;

				if (rowPositionNullable != null)
				{
					ItemPosition rowPositionValue = rowPositionNullable.Value;

					if (rowPositionValue.Start <= relativeYOffset && relativeYOffset < rowPositionValue.End)
						return row;
				}
			}

			return null;
		}

		internal ItemPosition? GetRowPosition( IProjectTask task )
		{
			GanttRow row;

			if ( _taskToRows.TryGetValue( task, out row ) == false )
				return null;

			return row.Position;
		}

		/// <summary>
		/// The nullable comparison uses BarPositionInfo equality, so equal geometry raises no
		/// notification; passing null removes the entry.
		/// </summary>
		internal void SetRelativePrimaryBarPosition( IProjectTask task, BarPositionInfo? position )
		{
			BarPositionInfo? oldPosition = this.GetRelativePrimaryBarPosition( task );

			if ( oldPosition == position )
				return;

			if ( position == null )
			{
				_relativePrimaryBarPositions.Remove( task );
			}
			else
			{
				_relativePrimaryBarPositions[ task ] = position.Value;
			}

			this.NotifyListeners( this, "RelativePrimaryBarPositions", task );
		}

		internal ObservableCollectionExtended<GanttRow> VisibleRowsSource
		{
			get { return _visibleRowsSource; }
		}

		/// <summary>
		/// Returns null for a task with no row among the visible rows.
		/// </summary>
		public GanttRow FromTask(IProjectTask task)
		{
			GanttRow row;
			_taskToRows.TryGetValue( task, out row );
			return row;
		}

		#endregion ( Public Methods )

		#region VisibleRowsCollection

		private class VisibleRowsCollection : ObservableCollectionExtended<GanttRow>
		{
			#region Constructor

			VisibleRowsManager _owner;

			internal VisibleRowsCollection(VisibleRowsManager owner)
				: base( false, true)
			{
				CoreUtilities.ValidateNotNull( owner );

				_owner = owner;
			}

			#endregion ( Constructor )

			#region Overrides

			protected override bool NotifyItemsChanged
			{
				get { return true; }
			}

			protected override void OnItemAdded(GanttRow itemAdded)
			{
				base.OnItemAdded( itemAdded );

				ISupportPropertyChangeNotifications notifier = itemAdded.Task as ISupportPropertyChangeNotifications;

				if ( notifier != null )
				{
					// Listen weakly so the rows don't keep the tasks alive.
					ScheduleUtilities.AddListener( notifier, _owner, true );
				}

				// A second row for the same task replaces the earlier mapping.
				_owner._taskToRows[ itemAdded.Task ] = itemAdded;
			}

			protected override void OnItemRemoved(GanttRow itemRemoved)
			{
				// The mapping is removed before the subscription and the base call, so lookups
				// never find a row that is being removed.
				_owner._taskToRows.Remove( itemRemoved.Task );

				ISupportPropertyChangeNotifications notifier = itemRemoved.Task as ISupportPropertyChangeNotifications;

				if ( notifier != null )
				{
					ScheduleUtilities.RemoveListener( notifier, _owner );
				}

				base.OnItemRemoved( itemRemoved );
			}

			#endregion ( Overrides )
		}

		#endregion ( VisibleRowsCollection )
	}
	
	/// <summary>
	/// Geometry of a task's primary bar relative to its row: two end shapes, a middle bar, their
	/// union, and the bar's margin within the row.
	/// </summary>
	internal struct BarPositionInfo : IEquatable<BarPositionInfo>
	{
		public readonly Rect LeftShapeRect;
		public readonly Rect RightShapeRect;
		public readonly Rect MiddleBarRect;
		public readonly Rect UnionRect;
		public readonly Thickness Margin;

		internal BarPositionInfo(Rect leftShapeRect, Rect middleBarRect, Rect rightShapeRect, Thickness margin)
		{
			this.LeftShapeRect = leftShapeRect;
			this.MiddleBarRect = middleBarRect;
			this.RightShapeRect = rightShapeRect;
			this.Margin = margin;

			// Computed once from the three shape rects, so it is left out of hashing and equality.
			this.UnionRect = ProjectUtilities.Union( leftShapeRect, ProjectUtilities.Union( middleBarRect, rightShapeRect ) );
		}

		/// <summary>
		/// XOR of the four stored inputs; equal values always hash alike because Equals compares
		/// the same four fields.
		/// </summary>
		public override int GetHashCode()
		{
			return
				this.LeftShapeRect.GetHashCode() ^
				this.RightShapeRect.GetHashCode() ^
				this.MiddleBarRect.GetHashCode() ^
				this.Margin.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			return obj is BarPositionInfo && this.Equals( (BarPositionInfo)obj );
		}

		public static bool operator ==( BarPositionInfo d1, BarPositionInfo d2 )
		{
			return d1.Equals( d2 );
		}

		public static bool operator !=( BarPositionInfo d1, BarPositionInfo d2 )
		{
			return !( d1 == d2 );
		}

		#region IEquatable<BarPositionInfo> Members

		public bool Equals( BarPositionInfo other )
		{
			return
				other.LeftShapeRect == this.LeftShapeRect &&
				other.MiddleBarRect == this.MiddleBarRect &&
				other.RightShapeRect == this.RightShapeRect &&
				other.Margin == this.Margin;
		}

		#endregion // IEquatable<BarPositionInfo> Members
	}
}
