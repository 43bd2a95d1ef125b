/*
 * Presents a project's task tree as one flat, sortable list behind the standard collection-view
 * interfaces. At first `_flatTasks` points straight at the project's flat task collection. The
 * first refresh replaces it with a private list that `ViewHelper.CreateList` rebuilds by walking
 * expanded tasks from the root task. Sorting either keeps the outline, sorting siblings within
 * each parent, or sorts the whole flat list. Changes to the source, sort descriptions, view
 * settings, the view's sorted columns or a task's `IsExpanded` mark the view dirty. A dirty view
 * refreshes at once, or when the last `DeferRefresh` scope is disposed. The current item, current
 * position and edit item are tracked and carried across refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Infragistics.Collections;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Structural edits (add, insert, clear, indexer set) throw. Removal deletes the underlying
	/// `ProjectTask`, and the view then follows the source's change notifications.
	/// </summary>
	internal class ProjectTaskCollectionView : ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, string>,
		IList, ICollection, 
		IList<IProjectTask>, ICollection<IProjectTask>, IEnumerable<IProjectTask>,
		INotifyPropertyChanged, ICollectionView, IEnumerable, INotifyCollectionChanged, IEditableCollectionView
	{
		/// <summary>
		/// Packs the view's boolean state into the single `_flags` field, read and written only
		/// through `GetFlag` and `SetFlag`.
		/// </summary>
		[Flags]
		private enum InternalFlags
		{
			/// <summary>
			/// Set when a change arrives while refresh is deferred. `EndDefer` refreshes once when
			/// the defer count returns to zero and this is set.
			/// </summary>
			RefreshPending = 1,
			/// <summary>
			/// While set, `_flatTasks` is the source collection itself and source notifications are
			/// forwarded unchanged. `RefreshImpl` clears it before rebuilding.
			/// </summary>
			UseSourceCollection = 2,
			/// <summary>
			/// Set when the current position is -1 or the list is empty. `SetCurrent` recomputes it
			/// together with `IsCurrentAfterLast`.
			/// </summary>
			IsCurrentBeforeFirst = 4,
			/// <summary>
			/// Set when the current position is at or past `Count`, or the list is empty.
			/// </summary>
			IsCurrentAfterLast = 8,
			/// <summary>
			/// Set only for the duration of `RefreshImpl`. The `finally` block clears it even if
			/// the rebuild throws.
			/// </summary>
			IsRefreshing = 16,
			/// <summary>
			/// Mirrors whether any of the four event handler fields is non-null. Each event
			/// accessor recomputes it.
			/// </summary>
			HasListeners = 32,
			/// <summary>
			/// Set while `_sortDescriptions` is being filled from the view's sorted columns. It
			/// stops that fill from being pushed straight back to the view.
			/// </summary>
			InitializingFromViewSortedColumns = 64,
			/// <summary>
			/// Set while the view's sorted columns are being filled from `_sortDescriptions`. It
			/// stops the reverse sync from running inside it.
			/// </summary>
			InitializingFromSortDescriptions = 128,
			/// <summary>
			/// When set, reading `FlatTasks` runs a refresh first. `RefreshImpl` clears it.
			/// </summary>
			IsAsyncRefreshPending = 256,
		}

		/// <summary>
		/// Rebuilds a flat task list in place. It keeps the longest leading run of the old list
		/// that matches the new walk, truncates at the first mismatch and appends the rest. It
		/// reports whether anything changed.
		/// </summary>
		private class ViewHelper
		{
			/// <summary>
			/// Pool of empty lists used for sorted sibling groups. Each recursion level takes its
			/// own list while it iterates, then returns it cleared.
			/// </summary>
			private List<List<IProjectTask>> _availableLists;
			private IComparer<IProjectTask> _comparer;
			/// <summary>
			/// The list being written to: either the caller's list, or a scratch list when the
			/// whole flat list is sorted afterwards.
			/// </summary>
			private List<IProjectTask> _actualList;
			private bool _maintainSortHierarchy;
			private bool _includeSummaries;
			/// <summary>
			/// Index in `_actualList` of the item the walk expects to see next. -1 means append
			/// mode: the walk has passed the old contents or hit a mismatch.
			/// </summary>
			private int _nextIndex;
			private bool _hasChanged;

			private ViewHelper(List<IProjectTask> list, IComparer<IProjectTask> sortComparer, bool maintainSortHierarchy, bool includeSummaries)
			{
				// Sorting within each parent only applies when there is a comparer to sort with.
				_maintainSortHierarchy = maintainSortHierarchy && sortComparer != null;
				_includeSummaries = includeSummaries;
				_comparer = sortComparer;
				_actualList = list;
				_availableLists = new List<List<IProjectTask>>();
				// An empty list starts directly in append mode, so every visited task is appended
				// and marks a change.
				_nextIndex = list.Count > 0 ? 0 : -1;
			}

			/// <summary>
			/// Returns true when the resulting contents differ from what `list` held on entry. The
			/// caller's `list` instance is refilled in place either way, so references to it stay
			/// valid.
			/// </summary>
			public static bool CreateList(List<IProjectTask> list, IProjectTask rootTask, bool includeProjectTask, IComparer<IProjectTask> sortComparer, bool maintainSortHierarchy, bool includeSummaries)
			{
				List<IProjectTask> currList = list;

				// When sorting ignores the hierarchy, the walk fills a new list in plain tree
				// order. That list is sorted as a whole and compared with the old one afterwards.
				if (!maintainSortHierarchy && sortComparer != null)
				{
					list = new List<IProjectTask>();
				}

				ViewHelper processor = new ViewHelper(list, sortComparer, maintainSortHierarchy, includeSummaries);

				// The root task itself is listed only when both the source includes it and
				// summaries are visible. Its children are walked in either case.
				if (includeProjectTask)
				{
					if (includeSummaries)
						processor.AddChild(rootTask);
				}

				processor.AddChildren(rootTask);
				// Drops any tail of the old list that the walk never reached, for example items
				// under a parent that was just collapsed.
				processor.RemoveRemaining();

				// Only the whole-list sort path builds into a separate list. It sorts, compares,
				// and copies the result back so the caller's list object keeps its identity.
				if (list != currList)
				{
					if (list.Count > 0)
						CoreUtilities.SortMergeGeneric(list, sortComparer);

					// Overwrites the flag set during the walk, because building the scratch list
					// marks every item as a change even when the sorted result matches the old
					// contents.
					processor._hasChanged = !CoreUtilities.AreEqual<IProjectTask>(currList, list, null);

					currList.Clear();
					currList.AddRange(list);
				}

				return processor._hasChanged;
			}

			/// <summary>
			/// Example: old list [A,B,C] and the walk yields A,B,D. A and B match and advance
			/// `_nextIndex` to 2. D differs from C, so C is removed, D is appended and the change
			/// flag is set, giving [A,B,D].
			/// </summary>
			private void AddChild(IProjectTask task)
			{
				int nextIndex = _nextIndex;
				if (nextIndex >= 0)
				{
					if (_actualList[nextIndex] == task)
					{
						_nextIndex++;
						// Matching the last old item switches to append mode, so any further tasks
						// are added after it.
						if (_nextIndex == _actualList.Count)
							_nextIndex = -1;

						return;
					}

					// The first mismatch discards the rest of the old list. From then on the walk
					// only appends.
					RemoveRemaining();
				}

				_hasChanged = true;
				_actualList.Add(task);
			}

			/// <summary>
			/// Depth-first, pre-order walk: each child is placed before its own descendants, and
			/// collapsed parents contribute nothing below them.
			/// </summary>
			private void AddChildren(IProjectTask parent)
			{
				// don't include items on task which isn't expanded
				if (!parent.IsExpanded)
					return;

				IEnumerable<IProjectTask> childTasks = parent.Tasks;
				if (childTasks != null && CoreUtilities.HasItems(childTasks))
				{
					if (_maintainSortHierarchy && _comparer != null)
					{
						List<IProjectTask> sortedTasks;

						// get the next list from the pool of available lists
						if (_availableLists.Count > 0)
						{
							// Takes from the end of the pool so removal does not shift other
							// entries.
							int index = _availableLists.Count - 1;
							sortedTasks = _availableLists[index];
							_availableLists.RemoveAt(index);
						}
						else
						{
							sortedTasks = new List<IProjectTask>();
						}

						// add the tasks and sort them
						sortedTasks.AddRange(childTasks);
						// Sorts a copy, so the parent's own `Tasks` order is left unchanged.
						CoreUtilities.SortMergeGeneric(sortedTasks, _comparer);

						foreach (IProjectTask child in sortedTasks)
						{
							// Hidden summary tasks are left out, but their descendants are still
							// walked and can appear.
							if (_includeSummaries || !child.IsSummary)
								AddChild(child);

							// The recursive call runs while `sortedTasks` is still being iterated.
							// Nested levels therefore take other lists from the pool rather than
							// this one.
							AddChildren(child);
						}

						// clear the list and add it to the available pool
						sortedTasks.Clear();
						_availableLists.Add(sortedTasks);
					}
					else
					{
						foreach (IProjectTask child in childTasks)
						{
							if (_includeSummaries || !child.IsSummary)
								AddChild(child);

							AddChildren(child);
						}
					}
				}
			}

			/// <summary>
			/// Removes every old item from `_nextIndex` onward and switches to append mode. It does
			/// nothing when already in append mode.
			/// </summary>
			private void RemoveRemaining()
			{
				int nextIndex = _nextIndex;
				if (nextIndex >= 0)
				{
					_nextIndex = -1;
					_actualList.RemoveRange(nextIndex, _actualList.Count - nextIndex);
					_hasChanged = true;
				}
			}
		}

		/// <summary>
		/// Returned by `DeferRefresh`. Disposing it ends exactly one defer level; `_cv` is nulled
		/// first, so a second `Dispose` does nothing.
		/// </summary>
		private class DeferHelper : IDisposable
		{
			private ProjectTaskCollectionView _cv;

			internal DeferHelper(ProjectTaskCollectionView cv)
			{
				_cv = cv;
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (_cv != null)
				{
					var cv = _cv;
					_cv = null;
					cv.EndDefer();
				}
				GC.SuppressFinalize(this);
			}

			#endregion
		}

		/// <summary>
		/// Compares tasks by an ordered list of keys. The first key giving a non-zero result
		/// decides. A descending key is applied by swapping the arguments.
		/// </summary>
		private class ProjectTaskComparer : IComparer<IProjectTask>
		{
			private List<Tuple<bool, Func<IProjectTask, IProjectTask, int>>> _comparers;

			internal ProjectTaskComparer()
			{
				_comparers = new List<Tuple<bool, Func<IProjectTask, IProjectTask, int>>>();
			}

			#region IComparer<IProjectTask> Members

			int IComparer<IProjectTask>.Compare(IProjectTask x, IProjectTask y)
			{
				// The same reference, including both null, compares equal without consulting any
				// key.
				if (x == y)
					return 0;

				// null tasks go first
				if (x == null)
					return -1;

				if (y == null)
					return 1;

				int compareValue = 0;
				// Stops at the first non-zero result. Example: keys (name ascending, start
				// descending) compare names first; tasks with equal names are then ordered with
				// the later start first. With no keys, distinct non-null tasks compare as 0.
				for (int i = 0, count = _comparers.Count; (compareValue == 0 && i < count); i++)
				{
					Tuple<bool, Func<IProjectTask, IProjectTask, int>> comparer = _comparers[i];
					if (comparer.Item1)
					{
						compareValue = comparer.Item2(x, y);
					}
					else
					{
						compareValue = comparer.Item2(y, x);
					}
				}

				return compareValue;
			}

			#endregion

			public List<Tuple<bool, Func<IProjectTask, IProjectTask, int>>> Comparers
			{
				get
				{
					return _comparers;
				}
			}
		}

		/// <summary>
		/// Typed property-change listeners, held in whatever form `ListenerList.Add` and
		/// `ListenerList.Remove` return.
		/// </summary>
		private object _listeners;
		/// <summary>
		/// The project's flat task collection. `_projectListener` is registered on it, so its
		/// changes reach `OnProjectPropertyChanged`.
		/// </summary>
		private FlatProjectTaskCollection _tasksSource;
		/// <summary>
		/// Nesting depth of open `DeferRefresh` scopes. Refresh is deferred while it is above zero.
		/// </summary>
		private int _deferCount;
		private InternalFlags _flags;
		private IProjectTask _currentEditItem;
		private CultureInfo _culture;
		/// <summary>
		/// Either `_tasksSource` itself, or the private `List` that `RefreshImpl` rebuilds.
		/// `RefreshImpl` casts it to `List`, so it must turn off `UseSourceCollection` first.
		/// </summary>
		private IList<IProjectTask> _flatTasks;
		private SortDescriptionCollection _sortDescriptions;
		/// <summary>
		/// Ranges from -1 (before first) to `Count` (after last).
		/// </summary>
		private int _currentItemIndex;
		private IProjectTask _currentItem;
		/// <summary>
		/// Project task columns looked up by column key, used to turn sort descriptions into
		/// comparisons.
		/// </summary>
		private IKeyedList<ProjectColumnDefinition, string> _columns;
		private ProjectView _view;
		private Project _project;
		/// <summary>
		/// One listener shared by the source collection, the view and view settings. Each
		/// notification goes to `OnProjectPropertyChanged` with this view as owner.
		/// </summary>
		private PropertyChangeListener<ProjectTaskCollectionView> _projectListener;
		/// <summary>
		/// Wraps `ProcessAsyncRefresh`. `RefreshImpl` cancels any pending run of it.
		/// </summary>
		private DeferredOperation _asyncRefreshOperation;

		private ProjectViewSettings _defaultViewSettings;
		/// <summary>
		/// Lazily built map from task to position in the flat list. It is set to null whenever the
		/// list may have changed.
		/// </summary>
		private IDictionary<IProjectTask, int> _indexes;
		/// <summary>
		/// Defaults to true. `VerifyViewSettings` also falls back to true when no settings supply a
		/// value.
		/// </summary>
		private bool _sortMaintainsHierarchy = true;
		private bool _areSummaryTasksVisible = true;

		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="project">The owning project.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="project"/> is null.
		/// </exception>
		internal ProjectTaskCollectionView(Project project)
		{
			// Fails with `ArgumentNullException` before any listener is attached.
			CoreUtilities.ValidateNotNull(project, "project");

			_asyncRefreshOperation = new DeferredOperation(this.ProcessAsyncRefresh);
			_project = project;
			_columns = _project.AllTaskColumns;
			
			// All project-side notifications funnel through this one listener into the static
			// `OnProjectPropertyChanged`.
			_projectListener = new PropertyChangeListener<ProjectTaskCollectionView>(
				this,
				OnProjectPropertyChanged,
				true);

			// listen to project
			ScheduleUtilities.ManageListenerHelper<FlatProjectTaskCollection>(ref _tasksSource, project.TaskCollectionViewManager.FlatTasks, _projectListener, true);

			_sortDescriptions = new SortDescriptionCollection();
			((INotifyCollectionChanged)_sortDescriptions).CollectionChanged += OnSortDescriptionsChanged;
			// The flags start at zero, so this assignment differs from the current value and sets
			// `_flatTasks` to the source collection.
			this.UseSourceCollection = true;

			// Gives 0 when the source has items and -1 when it is empty. Examples: with 5 tasks,
			// `Math.Min(4, 0)` is 0; with no tasks, `Math.Min(-1, 0)` is -1.
			_currentItemIndex = Math.Min(_tasksSource.Count - 1, 0);
			_currentItem = _currentItemIndex >= 0 ? _tasksSource[_currentItemIndex] : null;
			// An empty source leaves the view both before first and after last, as `SetCurrent`
			// does for an empty list.
			SetFlag(InternalFlags.IsCurrentBeforeFirst, _currentItemIndex < 0);
			SetFlag(InternalFlags.IsCurrentAfterLast, _currentItemIndex < 0);
		}

		#region Properties

		#region AreSummaryTasksVisible

		/// <summary>
		/// Set only from `VerifyViewSettings`. A change raises `PropertyChanged` and rebuilds the
		/// list, because summary rows appear or disappear.
		/// </summary>
		internal bool AreSummaryTasksVisible
		{
			get { return _areSummaryTasksVisible; }
			private set
			{
				if (value != _areSummaryTasksVisible)
				{
					_areSummaryTasksVisible = value;
					OnPropertyChanged("AreSummaryTasksVisible");
					this.DirtyCollectionView();
				}
			}
		}

		#endregion // AreSummaryTasksVisible

		#region DefaultViewSettings

		internal ProjectViewSettings DefaultViewSettings
		{
			get
			{
				return _defaultViewSettings;
			}
			set
			{
				if (value != _defaultViewSettings)
				{
					// Moves the listener registration to the new settings object, so edits to it
					// re-run `VerifyViewSettings` through `OnProjectPropertyChanged`.
					PropertyChangeListenerList.ManageListenerHelper<ProjectViewSettings>(ref _defaultViewSettings, value, _projectListener, true);

					this.VerifyViewSettings();
				}
			}
		}

		#endregion // DefaultViewSettings

		#region Project

		internal Project Project
		{
			get { return _project; }
		}

		#endregion // Project

		#region SortMaintainsHierarchy

		/// <summary>
		/// A change only triggers a rebuild when sort descriptions exist. Without sorting, both
		/// modes produce the same tree-order list.
		/// </summary>
		internal bool SortMaintainsHierarchy
		{
			get { return _sortMaintainsHierarchy; }
			private set
			{
				if (value != _sortMaintainsHierarchy)
				{
					_sortMaintainsHierarchy = value;
					OnPropertyChanged("SortMaintainsHierarchy");
					if (_sortDescriptions.Count > 0)
					{
						this.DirtyCollectionView();
					}
				}
			}
		}

		#endregion // SortMaintainsHierarchy

		#region View

		internal ProjectView View
		{
			get { return _view; }
			set
			{
				if (value != _view)
				{
					// Swaps the listener to the new view before reading its settings and sorted
					// columns.
					ScheduleUtilities.ManageListenerHelper<ProjectView>(ref _view, value, _projectListener, true);

					// Both calls can dirty the view. Deferring merges them into at most one
					// refresh when the scope is disposed.
					using (this.DeferRefresh(true))
					{
						this.VerifyViewSettings();
						this.InitializeFromViewSortedColumns();
					}
				}
			}
		}

		#endregion // View

		#region Private Properties

		#region FlatTasks

		/// <summary>
		/// Every read of the list goes through here, so a pending refresh is completed before data
		/// is returned.
		/// </summary>
		private IList<IProjectTask> FlatTasks
		{
			get
			{
				if (GetFlag(InternalFlags.IsAsyncRefreshPending))
				{
					this.Refresh(false);
				}

				return _flatTasks;
			}
		}

		#endregion // FlatTasks

		#region HasListeners

		private bool HasListeners
		{
			get { return GetFlag(InternalFlags.HasListeners); }
			set { SetFlag(InternalFlags.HasListeners, value); }
		}

		#endregion // HasListeners

		#region IsCurrentInView

		private bool IsCurrentInView
		{
			// False at the before-first (-1) and after-last (`Count`) positions.
			get { return _currentItemIndex >= 0 && _currentItemIndex < this.FlatTasks.Count; }
		}

		#endregion // IsCurrentInView

		#region IsRefreshDeferred

		private bool IsRefreshDeferred
		{
			get { return _deferCount > 0; }
		}

		#endregion // IsRefreshDeferred

		#region UseSourceCollection

		private bool UseSourceCollection
		{
			get { return GetFlag(InternalFlags.UseSourceCollection); }
			set
			{
				if (value != this.UseSourceCollection)
				{
					SetFlag(InternalFlags.UseSourceCollection, value);
					// Turning aliasing off supplies an empty private list, which the next
					// `RefreshImpl` fills.
					_flatTasks = value ? _tasksSource : new List<IProjectTask>();
				}
			}
		}

		#endregion // UseSourceCollection

		#endregion // Private Properties

		#endregion // Properties

		#region Methods

		#region AddListener

		/// <summary>
		/// Adds the listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		/// <param name="useWeakReference">if set to <c>true</c> [use weak reference].</param>
		internal void AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			_listeners = ListenerList.Add(_listeners, listener, useWeakReference);
		}

		#endregion // AddListener

		#region RemoveListener

		/// <summary>
		/// Removes the listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		internal void RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			_listeners = ListenerList.Remove(_listeners, listener);
		}

		#endregion // RemoveListener

		#region AdjustCurrentForAdd

		/// <summary>
		/// Keeps the current index on the same item when an item is inserted before it. An insert
		/// at or after the current index leaves it unchanged.
		/// </summary>
		private void AdjustCurrentForAdd(int index)
		{
			if (index < _currentItemIndex)
			{
				_currentItemIndex++;
			}
		}
		#endregion //AdjustCurrentForAdd

		#region AdjustCurrentForRemove

		/// <summary>
		/// Keeps the current index on the same item when an item before it is removed.
		/// </summary>
		private void AdjustCurrentForRemove(int index)
		{
			if (index < _currentItemIndex)
			{
				_currentItemIndex--;
			}
		}
		#endregion //AdjustCurrentForRemove

		#region AsTask
		/// <summary>
		/// Null passes through as null. Any other non-task value throws `ArgumentException`.
		/// </summary>
		private static IProjectTask AsTask(object value)
		{
			IProjectTask task = value as IProjectTask;

			if (value != null && task == null)
				throw new ArgumentException();

			return task;
		}
		#endregion // AsTask

		#region BuildLinkedTaskIndexes

		/// <summary>
		/// Maps each task to its position in one pass. If a task appeared twice, the later position
		/// would win.
		/// </summary>
		private IDictionary<IProjectTask, int> BuildLinkedTaskIndexes()
		{
			Dictionary<IProjectTask, int> indexes = new Dictionary<IProjectTask, int>();
			int index = 0;
			foreach (IProjectTask task in this.FlatTasks)
			{
				indexes[task] = index++;
			}

			return indexes;
		}
		#endregion // BuildLinkedTaskIndexes

		#region CancelEdit

		/// <summary>
		/// The edit item is cleared before `CancelEdit` runs, so the view leaves edit mode even if
		/// the item's `CancelEdit` throws.
		/// </summary>
		private void CancelEdit(bool requireIEditableObject)
		{
			if (_currentEditItem != null)
			{
				IEditableObject ieo = _currentEditItem as IEditableObject;

				this.SetEditItem(null);

				if (ieo == null)
				{
					// The edit item is already cleared when this throws for an item that is not an
					// `IEditableObject`.
					if (requireIEditableObject)
					{
						throw new InvalidOperationException(Project.GetString("LE_CancelEditNotSupported"));
					}
				}
				else
				{
					ieo.CancelEdit();
				}
			}
		}


		#endregion // CancelEdit

		#region DirtyCollectionView

		/// <summary>
		/// The index map is dropped immediately even when the rebuild itself is postponed, so
		/// `IndexOf` never reads a stale map.
		/// </summary>
		private void DirtyCollectionView()
		{
			_indexes = null;
			if (this.IsRefreshDeferred)
			{
				SetFlag(InternalFlags.RefreshPending, true);
				return;
			}

			this.Refresh(true);
		}

		#endregion // DirtyCollectionView

		#region EndDefer

		/// <summary>
		/// Only the scope that brings the count back to zero refreshes, and only if something
		/// marked the view dirty meanwhile.
		/// </summary>
		private void EndDefer()
		{
			_deferCount--;
			if (_deferCount == 0 && GetFlag(InternalFlags.RefreshPending))
			{
				this.Refresh(true);
			}
		}
		#endregion // EndDefer

		#region GetFlag

		private bool GetFlag(InternalFlags flag)
		{
			return ((_flags & flag) != 0);
		}

		#endregion // GetFlag

		#region GetHasListeners

		private bool GetHasListeners()
		{
			return _propertyChangedHandler != null || _collectionChangedHandler != null || _currentChangedHandler != null || _currentChangingHandler != null;
		}

		#endregion // GetHasListeners

		#region InitializeFromSortDescriptions

		/// <summary>
		/// Pushes `_sortDescriptions` into the view's sorted columns. It does nothing while those
		/// descriptions are being filled from the view, so the two collections do not echo changes
		/// back and forth.
		/// </summary>
		private void InitializeFromSortDescriptions()
		{
			if (_view == null)
				return;

			if (this.GetFlag(InternalFlags.InitializingFromViewSortedColumns))
				return;

			// The previous flag value is saved and restored rather than cleared, so a nested call
			// leaves an outer guard intact.
			bool wasInitializingFromSortDescriptions = this.GetFlag(InternalFlags.InitializingFromSortDescriptions);
			ProjectColumnSortDescriptionCollection sortedColumns = _view.SortedColumns;

			// `Clear` plus the adds are wrapped in `BeginUpdate`/`EndUpdate` so the view sees the
			// change as one update.
			sortedColumns.BeginUpdate();
			try
			{
				this.SetFlag(InternalFlags.InitializingFromSortDescriptions, true);

				sortedColumns.Clear();
				foreach (SortDescription sortDescription in _sortDescriptions)
				{
					sortedColumns.Add(new ProjectColumnSortDescription()
					{
						ColumnKey = sortDescription.PropertyName,
						Direction = sortDescription.Direction,
					});
				}
			}
			finally
			{
				sortedColumns.EndUpdate();
				this.SetFlag(InternalFlags.InitializingFromSortDescriptions, wasInitializingFromSortDescriptions);
			}
		}


		#endregion // InitializeFromSortDescriptions

		#region InitializeFromViewSortedColumns

		/// <summary>
		/// Copies the view's sorted columns into `_sortDescriptions`. Each `Clear` and `Add` raises
		/// `OnSortDescriptionsChanged`; the flag makes the reverse sync return early there, and the
		/// defer scope turns the resulting dirty marks into one refresh.
		/// </summary>
		private void InitializeFromViewSortedColumns()
		{
			ProjectView view = _view;
			if (view == null)
				return;

			if (this.GetFlag(InternalFlags.InitializingFromSortDescriptions))
				return;

			using (this.DeferRefresh(true))
			{
				bool wasInitializingFromViewSortedColumns = this.GetFlag(InternalFlags.InitializingFromViewSortedColumns);
				this.SetFlag(InternalFlags.InitializingFromViewSortedColumns, true);
				try
				{
					_sortDescriptions.Clear();
					foreach (ProjectColumnSortDescription sortedColumn in view.SortedColumns)
					{
						_sortDescriptions.Add(new SortDescription(sortedColumn.ColumnKey, sortedColumn.Direction));
					}
				}
				finally
				{
					this.SetFlag(InternalFlags.InitializingFromViewSortedColumns, wasInitializingFromViewSortedColumns);
				}

				ProjectUtilities.DebugColumnKeys(view.SortedColumns, _project.AllTaskColumns, c => c.ColumnKey, "SortedColumns", "ProjectView", view.Key);
			}
		}

		#endregion // InitializeFromViewSortedColumns

		#region NotifyListeners

		internal void NotifyListeners(object sender, string property, object extraInfo)
		{
			this.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}

		#endregion //NotifyListeners

		#region OnSubObjectPropertyChanged

		/// <summary>
		/// Typed listeners receive every property and collection notification raised by this view,
		/// with the event args passed as extra info.
		/// </summary>
		internal virtual void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if (_listeners != null)
			{
				ListenerList.RaisePropertyChanged(_listeners, sender, property, extraInfo);
			}
		}

		#endregion //OnSubObjectPropertyChanged

		#region OnCollectionChanged

		/// <summary>
		/// Raises the standard event first, then passes the action name and the args to typed
		/// listeners.
		/// </summary>
		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler collectionChanged = _collectionChangedHandler;
			if (collectionChanged != null)
			{
				collectionChanged(this, e);
			}

			this.NotifyListeners(this, e.Action.ToString(), e);
		}

		#endregion // OnCollectionChanged

		#region OnCurrentChanged

		private void OnCurrentChanged()
		{
			EventHandler currentChanged = _currentChangedHandler;
			if (currentChanged != null)
			{
				currentChanged(this, EventArgs.Empty);
			}
		}

		#endregion // OnCurrentChanged

		#region OnCurrentChanging

		/// <summary>
		/// A non-cancelable change, used by refresh, resets the position to -1 before handlers run.
		/// Returns true when no handler is attached or none cancelled.
		/// </summary>
		private bool OnCurrentChanging(bool isCancelable = true)
		{
			if (!isCancelable)
				_currentItemIndex = -1;

			CurrentChangingEventHandler currentChanging = _currentChangingHandler;
			if (currentChanging == null)
				return true;

			CurrentChangingEventArgs e = new CurrentChangingEventArgs(isCancelable);
			currentChanging(this, e);
			return !e.Cancel;
		}

		#endregion // OnCurrentChanging

		#region OnPropertyChanged

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = _propertyChangedHandler;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

			this.NotifyListeners(this, propertyName, null);
		}

		#endregion // OnPropertyChanged

		#region OnSortDescriptionsChanged

		private void OnSortDescriptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Runs after the sort collection has already changed, so the exception reaches whoever
			// modified `SortDescriptions` during an edit.
			this.ThrowIfEditing("SortDescriptions");

			this.NotifyListeners(this, "SortDescriptions", e);

			this.InitializeFromSortDescriptions();

			this.DirtyCollectionView();
		}

		#endregion // OnSortDescriptionsChanged

		#region OnProjectPropertyChanged

		/// <summary>
		/// Routes a notification by its sender: the source collection, the current view, any view
		/// settings, the view's sorted-columns collection, or a task.
		/// </summary>
		private static void OnProjectPropertyChanged(ProjectTaskCollectionView owner, object dataItem, string propertyName, object extraInfo)
		{
			if (dataItem == owner._tasksSource)
			{
				owner.OnTasksSourcePropertyChanged(dataItem, propertyName, extraInfo);
			}
			else if (dataItem == owner._view)
			{
				// An empty property name from the view is treated as "everything changed", so both
				// settings and sorting are re-read.
				if (string.IsNullOrEmpty(propertyName))
				{
					owner.VerifyViewSettings();
					owner.InitializeFromViewSortedColumns();
					return;
				}

				switch (propertyName)
				{
					case "Settings":
						{
							owner.VerifyViewSettings();
							break;
						}
					case "SortedColumns":
						{
							owner.InitializeFromViewSortedColumns();
							break;
						}
				}
			}
			else if (dataItem is ProjectViewSettings)
			{
				owner.VerifyViewSettings();
			}
			else if (dataItem is ProjectColumnSortDescriptionCollection && owner._view != null && owner._view.SortedColumns == dataItem)
			{
				owner.InitializeFromViewSortedColumns();
			}
			else if (dataItem is ProjectTask)
			{
				// Expanding or collapsing a task changes which descendants are listed, so the view
				// is rebuilt.
				if (propertyName == "IsExpanded")
				{
					owner.DirtyCollectionView();
				}
			}
		}
		#endregion // OnProjectPropertyChanged

		#region OnTaskSourceCollectionChanged

		/// <summary>
		/// While aliasing the source, changes are forwarded as-is, or marked pending under
		/// deferral. Otherwise any edit on a removed, replaced or reset item is cancelled, then the
		/// view is rebuilt.
		/// </summary>
		private void OnTaskSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// we're using the source directly - nothing complicated.
			if (this.UseSourceCollection)
			{
				_indexes = null;
				if (this.IsRefreshDeferred)
				{
					SetFlag(InternalFlags.RefreshPending, true);
					return;
				}

				this.OnCollectionChanged(e);

				return;
			}

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// don't care
					break;
				case NotifyCollectionChangedAction.Remove:
					// Only the first old item is compared with the edit item.
					if (_currentEditItem == e.OldItems[0])
					{
						// cancel the edit first which will try to reinsert the item back into the list
						this.CancelEdit(false);
					}

					break;
				case NotifyCollectionChangedAction.Replace:
					if (_currentEditItem == e.OldItems[0])
					{
						// cancel the edit first which will try to reinsert the item back into the list
						this.CancelEdit(false);
					}
					break;
				case NotifyCollectionChangedAction.Move:
					// don't care
					break;
				case NotifyCollectionChangedAction.Reset:
					if (this.IsEditingItem)
						this.CancelEdit(false);
					break;
			}

			// after handling some of the above special cases, just dirty the collection view
			this.DirtyCollectionView();
		}

		#endregion // OnTaskSourceCollectionChanged

		#region OnTasksSourcePropertyChanged

		/// <summary>
		/// Collection changes arrive as `NotifyCollectionChangedEventArgs` in `extraInfo` and are
		/// handled separately from plain property changes.
		/// </summary>
		private void OnTasksSourcePropertyChanged(object dataItem, string propertyName, object extraInfo)
		{
			NotifyCollectionChangedEventArgs e = extraInfo as NotifyCollectionChangedEventArgs;
			if (e != null)
			{
				this.OnTaskSourceCollectionChanged(e);
				return;
			}

			switch (propertyName)
			{
				case "Count":
				case "Item[]":
				{
					// `Count` and `Item[]` from the source are forwarded only while aliasing.
					// Otherwise `RefreshImpl` raises its own after rebuilding.
					if (this.UseSourceCollection)
					{
						if (this.IsRefreshDeferred)
						{
							SetFlag(InternalFlags.RefreshPending, true);
							return;
						}

						this.OnPropertyChanged(propertyName);
					}
				}
				break;
				// Whether the root task is listed affects the walk, so the view is rebuilt.
				case "IncludeRootTask":
					this.DirtyCollectionView();
					break;
			}
		}

		#endregion // OnTasksSourcePropertyChanged

		#region ProcessAsyncRefresh

		/// <summary>
		/// Does nothing when the pending flag was already cleared, for example by a read of
		/// `FlatTasks` that refreshed first.
		/// </summary>
		private void ProcessAsyncRefresh()
		{
			if (!this.GetFlag(InternalFlags.IsAsyncRefreshPending))
				return;

			this.Refresh(false);
		}

		#endregion // ProcessAsyncRefresh

		#region RaiseCurrentPropertyChanges

		/// <summary>
		/// Raises one property change for each piece of current-item state that differs from the
		/// snapshot taken before the move or refresh.
		/// </summary>
		private void RaiseCurrentPropertyChanges(bool wasBefore, bool wasAfter, IProjectTask oldItem, int oldPosition)
		{
			if (wasBefore != GetFlag(InternalFlags.IsCurrentBeforeFirst))
				OnPropertyChanged("IsCurrentBeforeFirst");

			if (wasAfter != GetFlag(InternalFlags.IsCurrentAfterLast))
				OnPropertyChanged("IsCurrentAfterLast");

			if (oldItem != _currentItem)
				OnPropertyChanged("CurrentItem");

			if (oldPosition != _currentItemIndex)
				OnPropertyChanged("CurrentPosition");
		}

		#endregion // RaiseCurrentPropertyChanges

		#region Refresh

		/// <summary>
		/// Every refresh path ends in `RefreshImpl`.
		/// </summary>
		private void Refresh(bool allowAsync)
		{
			this.RefreshImpl();
		}

		private void RefreshImpl()
		{
			FlatProjectTaskCollection taskCollection = _project.TaskCollectionViewManager.FlatTasks;
			// The source is brought up to date first, because the rebuild walks the task tree it
			// reflects.
			taskCollection.VerifyListInternal();
			this.SetFlag(InternalFlags.IsAsyncRefreshPending, false);
			_asyncRefreshOperation.CancelPendingOperation();

			// Snapshot of the current state, used to restore the position afterwards and to raise
			// only the property changes that actually happened.
			IProjectTask oldItem = _currentItem;
			int oldPosition = _currentItemIndex;
			bool oldIsBefore = GetFlag(InternalFlags.IsCurrentBeforeFirst);
			bool oldIsAfter = GetFlag(InternalFlags.IsCurrentAfterLast);

			bool affectsList = true;

			try
			{
				this.SetFlag(InternalFlags.IsRefreshing, true);

				// Non-cancelable: listeners are told the current item is changing, and the
				// position is reset to -1 until `SetCurrent` below.
				this.OnCurrentChanging(false);

				this.SetFlag(InternalFlags.RefreshPending, false);

				// Must come before the cast below, so that `_flatTasks` is the private `List` and
				// not the source collection.
				this.UseSourceCollection = false;

				var filteredTasks = (List<IProjectTask>)_flatTasks;

				ProjectTask rootTask = _project.RootTask;

				int index;

				IComparer<IProjectTask> sortComparer = null;
				if (_sortDescriptions.Count > 0)
				{
					ProjectTaskComparer comparer = new ProjectTaskComparer();

					foreach (SortDescription sortDescription in _sortDescriptions)
					{
						ProjectColumnDefinition column;
						// Sort descriptions naming an unknown column, or a column with
						// `IsSortable` equal to false, are skipped. A null `IsSortable` counts as
						// sortable.
						if (_columns.TryGetItem(sortDescription.PropertyName, out column))
						{
							if (column.IsSortable != false)
							{
								bool isAscending = sortDescription.Direction == ListSortDirection.Ascending;
								var comparisonFunc = column.TaskSortComparison;
								comparer.Comparers.Add(Tuple.Create(isAscending, comparisonFunc));
							}
						}
					}

					sortComparer = comparer;
				}

				// Returns whether the list's contents changed. That decides below whether reset
				// notifications are raised.
				affectsList = ViewHelper.CreateList(filteredTasks, rootTask, _tasksSource.IncludeRootTask, sortComparer, _sortMaintainsHierarchy, _areSummaryTasksVisible);

				// Before-first stays before-first, and after-last stays after-last against the new
				// count.
				if (oldIsBefore || this.Count == 0)
				{
					this.SetCurrent(null, -1, false, false);
				}
				else if (oldIsAfter)
				{
					this.SetCurrent(null, this.Count, false, false);
				}
				else
				{
					IProjectTask itemToMakeCurrent = oldItem;
					// Only when the outline is kept and summaries are shown does the task from
					// `ProjectUtilities.GetUncollapsedTask` replace the old current item.
					if (_sortMaintainsHierarchy || sortComparer == null)
					{
						if (this._areSummaryTasksVisible)
						{
							IProjectTask uncollapsed = ProjectUtilities.GetUncollapsedTask(itemToMakeCurrent, this._view);

							if (uncollapsed != null && uncollapsed != itemToMakeCurrent)
							{
								itemToMakeCurrent = uncollapsed;
							}
						}
					}

					index = _flatTasks.IndexOf(itemToMakeCurrent);

					// If the item is no longer listed, the old position is clamped. Example: old
					// position 7 in a rebuilt list of 5 gives index 4 and makes that task current;
					// an empty list gives -1.
					if (index < 0)
					{
						index = Math.Min(oldPosition, filteredTasks.Count - 1);
						if (index >= 0)
						{
							index = Math.Min(oldPosition, filteredTasks.Count - 1);
							this.SetCurrent(filteredTasks[index], index, false, false);
						}
						else
						{
							this.SetCurrent(null, -1, false, false);
						}
					}
					else
					{
						this.SetCurrent(itemToMakeCurrent, index, false, false);
					}
				}
			}
			finally
			{
				this.SetFlag(InternalFlags.IsRefreshing, false);
			}

			// Reset notifications go out only when the contents changed. `CurrentChanged` and the
			// position property changes follow every refresh that completes.
			if (affectsList)
			{
				this.OnPropertyChanged("Count");
				this.OnPropertyChanged("Item[]");
				this.OnCollectionChanged(ProjectUtilities.ResetArgs);
			}

			this.OnCurrentChanged();
			this.RaiseCurrentPropertyChanges(oldIsBefore, oldIsAfter, oldItem, oldPosition);
		}

		#endregion // Refresh

		#region SetCurrent

		/// <summary>
		/// Derives both boundary flags from the position. Example: with 3 items, position 3 is
		/// after-last only, -1 is before-first only, and with 0 items both are set. When
		/// `raiseChanging` is true, a cancelling handler leaves everything unchanged.
		/// </summary>
		private void SetCurrent(IProjectTask task, int newPosition, bool raiseChanging, bool raiseChanged)
		{
			if (raiseChanging && !this.OnCurrentChanging())
				return;

			int itemCount = this.FlatTasks.Count;
			SetFlag(InternalFlags.IsCurrentBeforeFirst, itemCount == 0 || newPosition < 0);
			SetFlag(InternalFlags.IsCurrentAfterLast, itemCount == 0 || !(newPosition < this.FlatTasks.Count));
			_currentItem = task;
			_currentItemIndex = newPosition;

			if (raiseChanged)
			{
				this.OnCurrentChanged();
			}
		}

		#endregion // SetCurrent

		#region SetEditItem

		/// <summary>
		/// Raises the four edit-related properties only when the edit item actually changes.
		/// </summary>
		private void SetEditItem(IProjectTask item)
		{
			if (item != _currentEditItem)
			{
				_currentEditItem = item;

				this.OnPropertyChanged("CurrentEditItem");
				this.OnPropertyChanged("IsEditingItem");
				this.OnPropertyChanged("CanCancelEdit");
				this.OnPropertyChanged("CanRemove");
			}
		}

		#endregion // SetEditItem

		#region SetFlag

		private void SetFlag(InternalFlags flag, bool set)
		{
			if (set)
				_flags |= flag;
			else
				_flags &= ~flag;

		}
		#endregion // SetFlag

		#region ThrowIfEditing

		private void ThrowIfEditing(string member)
		{
			if (this.IsEditingItem)
				throw new InvalidOperationException(Project.GetString("LE_MemberNotAllowDuringEdit", member));
		}
		#endregion // ThrowIfEditing

		#region ThrowIfRefreshDeferred

		private void ThrowIfRefreshDeferred(string member)
		{
			if (this.IsRefreshDeferred)
			{
				throw new InvalidOperationException(Project.GetString("LE_MemberAccessDuringDeferRefresh", member));
			}
		}
		#endregion // ThrowIfRefreshDeferred

		#region VerifyTaskIndexTable
		/// <summary>
		/// Builds the task-to-position map on first use after it was dropped, so repeated `IndexOf`
		/// calls are dictionary lookups.
		/// </summary>
		private IDictionary<IProjectTask, int> VerifyTaskIndexTable()
		{
			if (_indexes == null)
				_indexes = this.BuildLinkedTaskIndexes();

			return _indexes;
		}
		#endregion //VerifyTaskIndexTable

		#region VerifyViewSettings

		/// <summary>
		/// Each setting is taken from the view's settings, then the default settings, then true.
		/// The private setters refresh only on a real change. Without a view, nothing changes.
		/// </summary>
		private void VerifyViewSettings()
		{
			if (_view != null)
			{
				ProjectViewSettings viewSettings = _view.Settings;
				ProjectViewSettings defaultViewSettings = _defaultViewSettings;

				this.SortMaintainsHierarchy = ProjectViewSettings.ResolveProperty(viewSettings, defaultViewSettings, ProjectViewSettings.IsOutlineStructurePreservedWhenSortingProperty, (bool?)true).Value;
				this.AreSummaryTasksVisible = ProjectViewSettings.ResolveProperty(viewSettings, defaultViewSettings, ProjectViewSettings.AreSummaryTasksVisibleProperty, (bool?)true).Value;
			}
		}

		#endregion // VerifyViewSettings

		#endregion // Methods

		#region ICollectionView Members

		#region CanFilter

		bool ICollectionView.CanFilter
		{
			get { return false; }
		}

		#endregion

		#region CanGroup

		bool ICollectionView.CanGroup
		{
			get { return false; }
		}

		#endregion

		#region CanSort

		bool ICollectionView.CanSort
		{
			get { return true; }
		}

		#endregion

		#region Contains

		bool ICollectionView.Contains(object item)
		{
			// Non-task values give false rather than throwing.
			return item is IProjectTask && this.Contains(ProjectTaskCollectionView.AsTask(item));
		}

		#endregion

		#region Culture

		CultureInfo ICollectionView.Culture
		{
			get
			{
				return _culture;
			}
			set
			{
				// Null is rejected. Setting the same culture raises no notification.
				CoreUtilities.ValidateNotNull(value);
				if (_culture != value)
				{
					_culture = value;
					OnPropertyChanged("Culture");
				}
			}
		}

		#endregion

		#region CurrentChanged

		public event EventHandler CurrentChanged
		{
			add
			{
				// Combines delegates manually, so the shared `HasListeners` flag can be recomputed
				// after each add or remove.
				_currentChangedHandler = Delegate.Combine(_currentChangedHandler, value) as EventHandler;
				this.HasListeners = GetHasListeners();
			}

			remove
			{
				_currentChangedHandler = Delegate.Remove(_currentChangedHandler, value) as EventHandler;
				this.HasListeners = GetHasListeners();
			}
		}
		#endregion

		#region CurrentChanging

		public event CurrentChangingEventHandler CurrentChanging
		{
			add
			{
				_currentChangingHandler = Delegate.Combine(_currentChangingHandler, value) as CurrentChangingEventHandler;
				this.HasListeners = GetHasListeners();
			}
			remove
			{
				_currentChangingHandler = Delegate.Remove(_currentChangingHandler, value) as CurrentChangingEventHandler;
				this.HasListeners = GetHasListeners();
			}
		}

		#endregion // CurrentChanging

		#region CurrentItem

		public object CurrentItem
		{
			get
			{
				// Throws while a `DeferRefresh` scope is open, because the position may be stale
				// until the pending refresh runs.
				this.ThrowIfRefreshDeferred("CurrentItem");
				return _currentItem;
			}
		}

		#endregion

		#region CurrentPosition

		public int CurrentPosition
		{
			get
			{
				this.ThrowIfRefreshDeferred("CurrentPosition");
				return _currentItemIndex;
			}
		}

		#endregion

		#region DeferRefresh

		/// <summary>
		/// Internal callers skip the editing check, so internal syncing can defer even during an
		/// edit. Each returned object must be disposed to end its defer level.
		/// </summary>
		internal IDisposable DeferRefresh(bool isInternal)
		{
			if (!isInternal)
				this.ThrowIfEditing("DeferRefresh");

			_deferCount++;
			return new DeferHelper(this);
		}

		public IDisposable DeferRefresh()
		{
			return DeferRefresh(false);
		}

		#endregion

		#region Filter

		Predicate<object> ICollectionView.Filter
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		#region GroupDescriptions

		ObservableCollection<GroupDescription> ICollectionView.GroupDescriptions
		{
			// Grouping is not supported, so there are no group descriptions.
			get { return null; }
		}

		#endregion // GroupDescriptions

		#region Groups

		ReadOnlyObservableCollection<object> ICollectionView.Groups
		{
			get { return null; }
		}

		#endregion // Groups

		#region IsCurrentAfterLast

		public bool IsCurrentAfterLast
		{
			get
			{
				this.ThrowIfRefreshDeferred("IsCurrentAfterLast");
				return GetFlag(InternalFlags.IsCurrentAfterLast);
			}
		}
		#endregion

		#region IsCurrentBeforeFirst

		public bool IsCurrentBeforeFirst
		{
			get
			{
				this.ThrowIfRefreshDeferred("IsCurrentBeforeFirst");
				return GetFlag(InternalFlags.IsCurrentBeforeFirst);
			}
		}
		#endregion

		#region IsEmpty

		/// <summary>
		/// Unlike `Count`, this does not throw while refresh is deferred.
		/// </summary>
		public bool IsEmpty
		{
			// this doesn't account for filtering so it just checks if we have any items
			get { return this.FlatTasks.Count == 0; }
		}

		#endregion

		#region MoveCurrentTo

		/// <summary>
		/// A task that is not listed, or null, gives index -1. The move then goes to before-first
		/// and returns false.
		/// </summary>
		public bool MoveCurrentTo(object item)
		{
			int index = this.IndexOf(AsTask(item));
			return this.MoveCurrentToPosition(index);
		}

		#endregion

		#region MoveCurrentToFirst

		bool ICollectionView.MoveCurrentToFirst()
		{
			return this.MoveCurrentToPosition(0);
		}

		#endregion

		#region MoveCurrentToLast

		bool ICollectionView.MoveCurrentToLast()
		{
			// On an empty view this moves to -1 and returns false.
			return this.MoveCurrentToPosition(this.FlatTasks.Count - 1);
		}

		#endregion

		#region MoveCurrentToNext

		bool ICollectionView.MoveCurrentToNext()
		{
			int newPosition = _currentItemIndex + 1;
			// May move one past the last item to the after-last position, which then returns
			// false.
			return newPosition <= this.FlatTasks.Count && this.MoveCurrentToPosition(newPosition);
		}

		#endregion

		#region MoveCurrentToPosition

		/// <summary>
		/// Sets the current position in the collection to the given position.
		/// </summary>
		/// <param name="position">the index to select</param>
		/// <returns>True if the current item is still in the collection after the operation completes, false otherwise.</returns>
		/// <seealso cref="ICollectionView.MoveCurrentToPosition"/>
		/// <seealso cref="ICollectionView.CurrentPosition"/>
		public bool MoveCurrentToPosition(int position)
		{
			this.ThrowIfRefreshDeferred("MoveCurrentToPosition");

			// Accepts -1 through `Count` inclusive, the two boundary positions included.
			if (position < -1 || position > this.Count)
				throw new ArgumentOutOfRangeException("position");

			// Also repositions when the index is unchanged but not in view, so the flags and
			// current item get recomputed.
			if (position != _currentItemIndex || !this.IsCurrentInView)
			{
				bool wasBefore = GetFlag(InternalFlags.IsCurrentBeforeFirst);
				bool wasAfter = GetFlag(InternalFlags.IsCurrentAfterLast);
				IProjectTask oldItem = _currentItem;
				int oldIndex = _currentItemIndex;
				IProjectTask newItem;
				if (position < 0 || position == this.Count)
					newItem = null;
				else
					newItem = this.FlatTasks[position];

				// A cancelling `CurrentChanging` handler leaves state untouched. The comparison
				// that follows then raises nothing.
				SetCurrent(newItem, position, true, true);
				RaiseCurrentPropertyChanges(wasBefore, wasAfter, oldItem, oldIndex);
			}


			return this.IsCurrentInView;
		}

		#endregion

		#region MoveCurrentToPrevious

		bool ICollectionView.MoveCurrentToPrevious()
		{
			int newPosition = _currentItemIndex - 1;
			// From position 0 this moves to before-first (-1) and returns false.
			return newPosition >= -1 && this.MoveCurrentToPosition(newPosition);
		}

		#endregion

		#region Refresh

		/// <summary>
		/// Refreshes the view.
		/// </summary>
		public void Refresh()
		{
			// The public refresh is refused during an edit or an open defer scope. Internal
			// dirtying instead waits for the scope to close.
			this.ThrowIfEditing("Refresh");
			this.ThrowIfRefreshDeferred("Refresh");

			this.Refresh(false);
		}

		#endregion

		#region SortDescriptions

		SortDescriptionCollection ICollectionView.SortDescriptions
		{
			get { return _sortDescriptions; }
		}

		#endregion

		#region SourceCollection

		IEnumerable ICollectionView.SourceCollection
		{
			get { return _tasksSource; }
		}

		#endregion

		#endregion // ICollectionView Members

		#region IEditableCollectionView Members

		#region AddNew


		/// <summary>
		/// Adding new items is not supported by this view.
		/// </summary>
		object IEditableCollectionView.AddNew()
		{
			throw new NotSupportedException();
		}
		#endregion

		#region CanAddNew

		bool IEditableCollectionView.CanAddNew
		{
			get { return false; }
		}

		#endregion

		#region CanCancelEdit

		bool IEditableCollectionView.CanCancelEdit
		{
			get { return true; }
		}

		#endregion

		#region CanRemove

		bool IEditableCollectionView.CanRemove
		{
			// Removal is allowed only while no item is being edited.
			get { return _currentEditItem == null; }
		}

		#endregion

		#region CancelEdit

		void IEditableCollectionView.CancelEdit()
		{
			this.ThrowIfRefreshDeferred("CancelEdit");

			this.CancelEdit(false);
		}
		#endregion

		#region CancelNew

		void IEditableCollectionView.CancelNew()
		{
			throw new NotSupportedException();
		}
		#endregion

		#region CommitEdit

		/// <summary>
		/// Clears the edit item before calling `EndEdit`, mirroring `CancelEdit`.
		/// </summary>
		public void CommitEdit()
		{
			this.ThrowIfRefreshDeferred("CommitEdit");

			if (_currentEditItem != null)
			{
				IEditableObject ieo = _currentEditItem as IEditableObject;

				this.SetEditItem(null);

				if (ieo != null)
				{
					ieo.EndEdit();
				}
			}
		}
		#endregion

		#region CommitNew

		void IEditableCollectionView.CommitNew()
		{
			throw new NotSupportedException();
		}
		#endregion

		#region CurrentAddItem

		object IEditableCollectionView.CurrentAddItem
		{
			get { return null; }
		}

		#endregion

		#region CurrentEditItem

		object IEditableCollectionView.CurrentEditItem
		{
			get { return _currentEditItem; }
		}

		#endregion

		#region EditItem

		/// <summary>
		/// Any edit in progress is committed first. A non-task argument then throws from `AsTask`
		/// after that commit.
		/// </summary>
		public void EditItem(object item)
		{
			this.ThrowIfRefreshDeferred("EditItem");

			this.CommitEdit();

			IProjectTask task = AsTask(item);
			this.SetEditItem(task);

			IEditableObject ieo = item as IEditableObject;
			if (ieo != null)
			{
				ieo.BeginEdit();
			}
		}
		#endregion

		#region IsAddingNew

		bool IEditableCollectionView.IsAddingNew
		{
			get { return false; }
		}

		#endregion

		#region IsEditingItem

		/// <summary>
		/// Gets a value indicating whether an edit of the current item is in progress.
		/// </summary>
		/// <seealso cref="IEditableCollectionView.IsEditingItem"/>
		public bool IsEditingItem
		{
			get { return _currentEditItem != null; }
		}

		#endregion

		#region NewItemPlaceholderPosition

		NewItemPlaceholderPosition IEditableCollectionView.NewItemPlaceholderPosition
		{
			get { return NewItemPlaceholderPosition.None; }
			set { throw new InvalidOperationException(); }
		}

		#endregion

		#region Remove

		void IEditableCollectionView.Remove(object item)
		{
			IProjectTask task = AsTask(item);
			this.Remove(task);
		}
		#endregion

		#region RemoveAt

		void IEditableCollectionView.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}
		#endregion

		#region RemoveAt
		/// <summary>
		/// Attempts to delete the indicated item from the data source.
		/// </summary>
		/// <param name="index">The index of the item to try to remove</param>
		/// <returns>True if the item has been successfully removed, otherwise false.</returns>
		public bool RemoveAt(int index)
		{
			// Refused while editing or deferred. The index must address an existing item.
			this.ThrowIfEditing("RemoveAt");
			this.ThrowIfRefreshDeferred("RemoveAt");
			if (index < 0 || index >= this.FlatTasks.Count)
				throw new ArgumentOutOfRangeException("index");

			// Items that are not `ProjectTask` cannot be deleted, and the method returns false.
			// Otherwise the result of `Delete` is returned and the list itself is not touched
			// here.
			ProjectTask task = this.FlatTasks[index] as ProjectTask;
			if (task == null)
				return false;

			return task.Delete();
		}

		#endregion

		#endregion // IEditableCollectionView Members

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region ICollection Members

		/// <summary>
		/// Copies from the current flat list through its non-generic `IList` view.
		/// </summary>
		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			((IList)FlatTasks).CopyTo(array, index);
		}

		public int Count
		{
			get
			{
				// Throws while a `DeferRefresh` scope is open.
				this.ThrowIfRefreshDeferred("Count");
				return this.FlatTasks.Count;
			}
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return false; }
		}

		object System.Collections.ICollection.SyncRoot
		{
			get { return _tasksSource; }
		}

		#endregion

		#region IList Members

		#region Add

		int System.Collections.IList.Add(object value)
		{
			// throw exception
			CoreUtilities.RaiseReadOnlyCollectionException();

			// return index of added item
			return this.Count - 1;

		}
		#endregion // Add

		#region Clear

		public void Clear()
		{
			// throw exception
			CoreUtilities.RaiseReadOnlyCollectionException();
		}

		#endregion // Clear

		#region Contains

		bool System.Collections.IList.Contains(object value)
		{
			return value is IProjectTask && this.Contains(AsTask(value));
		}

		#endregion

		#region IndexOf

		/// <summary>
		/// A non-task value gives -1 rather than throwing. Null is looked up and also gives -1.
		/// </summary>
		int System.Collections.IList.IndexOf(object value)
		{
			IProjectTask task = value as IProjectTask;
			return value != null && task == null ? -1 : this.IndexOf(task);
		}

		#endregion

		#region Insert

		void System.Collections.IList.Insert(int index, object value)
		{
			// not supported
			throw new NotSupportedException();
		}

		#endregion

		#region IsFixedSize

		bool System.Collections.IList.IsFixedSize
		{
			get { return false; }
		}

		#endregion

		#region IsReadOnly

		bool System.Collections.IList.IsReadOnly
		{
			get { return false; }
		}

		#endregion

		#region Remove

		/// <summary>
		/// Non-task values are ignored rather than rejected.
		/// </summary>
		void System.Collections.IList.Remove(object value)
		{
			IProjectTask task = value as IProjectTask;

			if (task != null && value != null)
			{
				this.Remove(task);
			}
		}

		#endregion

		#region RemoveAt

		void System.Collections.IList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		#endregion

		#region this[int index]

		object System.Collections.IList.this[int index]
		{
			get { return this.FlatTasks[index]; }
			set { throw new NotSupportedException(); }


		}

		#endregion

		#endregion //IList Members

		#region ICollection<IProjectTask> Members

		#region Add
		void ICollection<IProjectTask>.Add(IProjectTask item)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}
		#endregion

		#region Clear
		void ICollection<IProjectTask>.Clear()
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}
		#endregion

		#region Contains

		/// <summary>
		/// Returns a boolean that indicates whether the item exists in the collection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(IProjectTask item)
		{
			this.ThrowIfRefreshDeferred("Contains");
			return this.IndexOf(item) >= 0;
		}
		#endregion

		#region CopyTo

		void ICollection<IProjectTask>.CopyTo(IProjectTask[] array, int arrayIndex)
		{
			this.ThrowIfRefreshDeferred("CopyTo");
			this.FlatTasks.CopyTo(array, arrayIndex);
		}
		#endregion

		#region IsReadOnly
		bool ICollection<IProjectTask>.IsReadOnly
		{
			get { return false; }
		}
		#endregion

		#region Remove
		/// <summary>
		/// Returns false when the task is not listed. Otherwise it returns the result of deleting
		/// it through `RemoveAt`.
		/// </summary>
		public bool Remove(IProjectTask item)
		{
			bool success;
			int index = this.IndexOf(item);
			if (index >= 0)
				success = this.RemoveAt(index);
			else
				success = false;

			return success;
		}
		#endregion // Remove

		#endregion //ICollection<IProjectTask> Members

		#region IList<IProjectTask> Members

		#region IndexOf
		/// <summary>
		/// Returns the index of the item in the collection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int IndexOf(IProjectTask item)
		{
			// After a rebuild, the first call builds the position map; later calls are dictionary
			// lookups until the list changes again.
			this.ThrowIfRefreshDeferred("IndexOf");
			IDictionary<IProjectTask, int> indexes = this.VerifyTaskIndexTable();
			int retValue;

			if (item == null || !indexes.TryGetValue(item, out retValue))
				retValue = -1;

			return retValue;
		}

		#endregion //IndexOf

		#region Insert
		void System.Collections.Generic.IList<IProjectTask>.Insert(int index, IProjectTask item)
		{
			CoreUtilities.RaiseReadOnlyCollectionException();
		}
		#endregion

		#region RemoveAt

		void System.Collections.Generic.IList<IProjectTask>.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		#endregion

		#region this[int index]

		/// <summary>
		/// Retrieves the item in the collection at the specified index.
		/// </summary>
		public IProjectTask this[int index]
		{
			// Reads through `FlatTasks`, so a pending refresh runs first. The read is not guarded
			// against deferral.
			get { return this.FlatTasks[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		#endregion // IList<IProjectTask> Members

		#region GetEnumerator
		/// <summary>
		/// Returns an enumerator over the tasks in the view.
		/// </summary>
		/// <returns>An enumerator for the items in the collection.</returns>
		public IEnumerator<IProjectTask> GetEnumerator()
		{
			// Enumerates the underlying list directly. A rebuild while enumerating changes that
			// list under the enumerator.
			this.ThrowIfRefreshDeferred("GetEnumerator");

			return this.FlatTasks.GetEnumerator();
		}
		#endregion

		#region IProvidePropertyChangeNotifications Members

		/// <summary>
		/// Handler fields for the four events. `GetHasListeners` checks all of them.
		/// </summary>
		private PropertyChangedEventHandler _propertyChangedHandler;
		private NotifyCollectionChangedEventHandler _collectionChangedHandler;
		private EventHandler _currentChangedHandler;
		private CurrentChangingEventHandler _currentChangingHandler;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				_propertyChangedHandler = Delegate.Combine(_propertyChangedHandler, value) as PropertyChangedEventHandler;
				this.HasListeners = GetHasListeners();
			}
			remove
			{
				_propertyChangedHandler = Delegate.Remove(_propertyChangedHandler, value) as PropertyChangedEventHandler;
				this.HasListeners = GetHasListeners();
			}
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				_collectionChangedHandler = Delegate.Combine(_collectionChangedHandler, value) as NotifyCollectionChangedEventHandler;
				this.HasListeners = GetHasListeners();
			}
			remove
			{
				_collectionChangedHandler = Delegate.Remove(_collectionChangedHandler, value) as NotifyCollectionChangedEventHandler;
				this.HasListeners = GetHasListeners();
			}
		}
		#endregion

		#region ITypedSupportPropertyChangeNotifications<object, string> Members

		/// <summary>
		/// Explicit interface members forward to the internal listener methods.
		/// </summary>
		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.AddListener(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.RemoveListener(listener);
		}

		#endregion
	}

}
