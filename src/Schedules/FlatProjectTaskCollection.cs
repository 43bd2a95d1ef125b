/*
 * Builds a flat, depth-first list of a project's tasks, optionally headed by the root task, and
 * keeps it current through one listener attached to the project, its root task and every listed
 * task. A change in any child task collection or a new root task marks the list dirty, and
 * VerifyList later rebuilds it and renumbers each task's Id by position. A change in a dependency
 * collection leaves the list alone and schedules a deferred increment of LinkVersion, which is
 * then announced to listeners. Settings changes decide whether the root task sits at index 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	#region FlatProjectTaskCollection

	/// <summary>
	/// A flattened view of <see cref="ProjectTask"/>s in the <see cref="Project.RootTask"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Implements the <see cref="IEnumerable{ProjectTask}"/>, <see cref="INotifyCollectionChanged{T}"/>, and 
	/// <see cref="INotifyPropertyChanged"/> interfaces.
	/// </para>
	/// </remarks>
	internal class FlatProjectTaskCollection : LazyReadOnlyNotifyCollection<IProjectTask>
	{
		#region Member Variables

		private bool _includeRootTask;

		/// <summary>
		/// Shared by the project, the root task and each task added by AddTasks, so every
		/// notification arrives in OnProjectPropertyChanged, which sorts them by the sender's type.
		/// </summary>
		private readonly PropertyChangeListener<FlatProjectTaskCollection> _projectListener;
		private Project _project;
		private ProjectTask _rootTask;

		private Infragistics.DeferredOperation _deferredLinkChangeOperation;
		/// <summary>
		/// Incremented only by BumpLinkVersion, so readers can compare values to see whether
		/// dependencies changed since they last looked.
		/// </summary>
		private int _linkVersion = 0;

		#endregion //Member Variables

		#region Constructor

		internal FlatProjectTaskCollection(Project project)
		{
			CoreUtilities.ValidateNotNull(project, "project");

			this._projectListener = new PropertyChangeListener<FlatProjectTaskCollection>(this, FlatProjectTaskCollection.OnProjectPropertyChanged, false);
			ScheduleUtilities.ManageListenerHelper<Project>(ref this._project, project, this._projectListener, false);

			// Reads this._project, so the previous call, which receives that field by ref, has to
			// run first.
			ScheduleUtilities.ManageListenerHelper<ProjectTask>(ref this._rootTask, this._project.RootTask, this._projectListener, false);

			// A null SettingsResolved yields false here and keeps ShouldShowProjectSummaryTask,
			// which dereferences it, from being called.
			this._includeRootTask = project.SettingsResolved != null && this.ShouldShowProjectSummaryTask();

			this._deferredLinkChangeOperation = new DeferredOperation( this.BumpLinkVersion );
		} 

		#endregion //Constructor

		#region Base Class Overrides

		#region DirtyCollection

		protected override void DirtyCollection()
		{
			// Since this is a read-only collection we can defer linked changed operation using
			// an inner DeferredOperation (_deferredLinkChangeOperation).
			// 
			this._deferredLinkChangeOperation.StartAsyncOperation( );

			base.DirtyCollection();
		}

		#endregion // DirtyCollection

		#region VerifyList

		protected override void VerifyList(IList<IProjectTask> items)
		{
			int i, count;

			using ( this._project.DeferRecalculate( ) )
			{
				// Detaches from the tasks of the previous build before the list is cleared, so
				// tasks no longer present stop reporting to this collection.
				for ( i = 0, count = items.Count; i < count; i++ )
					((ISupportPropertyChangeNotifications)items[i]).RemoveListener( this._projectListener );

				((ITypedSupportPropertyChangeNotifications<object, string>)this._rootTask).RemoveListener( this._projectListener );
				((ITypedSupportPropertyChangeNotifications<object, string>)this._rootTask).AddListener( this._projectListener, false );

				// The root task's listener was removed and re-added just above, which keeps it
				// registered only once across rebuilds.
				items.Clear();

				if (this._includeRootTask)
					items.Add(this._rootTask);

				AddTasks(this._rootTask.Tasks, items, this._projectListener);

				// Set the Id for every item that is in the list.
				int idOffset = this._includeRootTask ? 0 : 1;
				// Ids skip the root and start at 1: with the root included items[1] gets Id 1,
				// without it items[0] gets 1 + 0 = 1.
				for ( int j = this._includeRootTask ? 1 : 0, count2 = items.Count; j < count2; j++ )
				{
					ProjectTask task = (ProjectTask)items[j];
					task.Id = j + idOffset;
				}
			}
		} 

		#endregion // VerifyList
		
		#endregion Base Class Overrides

		#region IncludeRootTask

		/// <summary>
		/// Gets or sets a value indicating whether the root task of the project is also returned in this collection.
		/// </summary>
		public bool IncludeRootTask
		{
			get
			{
				return this._includeRootTask;
			}
			set
			{
				if (value != this._includeRootTask)
				{
					this._includeRootTask = value;

					// A dirty list is rebuilt on the next verify and will honor the new flag, so a
					// reset notice is enough.
					if (this.IsDirty)
					{
						NotifyReset();
					}
					else
					{
						ProjectTask root = this._rootTask;

						IList<IProjectTask> items = this.Items;

						NotifyCollectionChangedEventArgs args = null;

						if (value && items.Count == 0 || items[0] != root)
						{
							items.Insert(0, root);
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, root, 0);
						}
						else if (!value && items.Count > 0 && items[0] == root)
						{
							items.RemoveAt(0);
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, root, 0);
						}

						// Count and indexer notifications go out only when the root was actually
						// inserted or removed.
						if (args != null)
						{
							this.OnCollectionChanged(args);
							this.OnPropertyChanged("Count");
							this.OnPropertyChanged("Item[]");
						}
					}

					OnPropertyChanged("IncludeRootTask");
				}
			}
		} 

		#endregion // IncludeRootTask

		#region LinkVersion

		internal int LinkVersion
		{
			get
			{
				return this._linkVersion;
			}
		} 

		#endregion // LinkVersion

		#region Private/Internal Methods

		#region VerifyListInternal

		internal void VerifyListInternal()
		{
			this.VerifyList();
		}

		#endregion // VerifyListInternal

		#region AddTasks

		/// <summary>
		/// Pre-order walk that descends only into summary tasks; children A (summary with A1, A2)
		/// and B give A, A1, A2, B.
		/// </summary>
		private static void AddTasks( IEnumerable<IProjectTask> source, IList<IProjectTask> target, IPropertyChangeListener listener )
		{
			if ( null != source )
			{
				foreach ( IProjectTask task in source )
				{
					target.Add( task );

					((ISupportPropertyChangeNotifications)task).AddListener(listener, false);

					if ( task.IsSummary )
						AddTasks( task.Tasks, target, listener );
				}
			}
		}

		#endregion // AddTasks

		#region BumpLinkVersion

		/// <summary>
		/// Runs when the deferred operation fires, not at the moment links change.
		/// </summary>
		private void BumpLinkVersion( )
		{
			this._linkVersion++;
			this.NotifyListeners( this, "LinkVersion", null );
		}

		#endregion // BumpLinkVersion
		
		#region OnProjectPropertyChanged

		private void OnProjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
		{
			if (dataItem is ChildProjectTaskCollection)
			{
				this.DirtyCollection();
			}
			else if ( dataItem is ProjectTaskDependencyCollection )
			{
				// Only collection-change notifications from a dependency collection count as a
				// link change.
				if ( extraInfo is NotifyCollectionChangedEventArgs )
					this._deferredLinkChangeOperation.StartAsyncOperation( );
			}
			else if (dataItem is ProjectSettings)
			{
				if (propertyName == "IsRootTaskVisible")
					this.IncludeRootTask = this.ShouldShowProjectSummaryTask();
			}
			else if (dataItem is Project)
			{
				if ( propertyName == "Settings" )
				{
					this.IncludeRootTask = this.ShouldShowProjectSummaryTask();
				}
				else if ( propertyName == "RootTask" )
				{
					// Moves the listener to the new root task, then rebuilds, since every listed
					// task hangs under the root.
					ScheduleUtilities.ManageListenerHelper<ProjectTask>(ref this._rootTask, _project.RootTask, this._projectListener, false);
					DirtyCollection();
				}
			}
			else if (dataItem is ProjectTask)
			{
				// IsExpanded is passed on to this collection's listeners as received; other task
				// property changes are ignored.
				if (propertyName == "IsExpanded")
				{
					this.NotifyListeners(dataItem, propertyName, extraInfo);
				}
			}
		}

		/// <summary>
		/// Static callback given to the listener, which supplies the owning collection as its first
		/// argument.
		/// </summary>
		private static void OnProjectPropertyChanged(FlatProjectTaskCollection owner, object dataItem, string propertyName, object extraInfo)
		{
			owner.OnProjectPropertyChanged(dataItem, propertyName, extraInfo);
		}

			#endregion // OnProjectPropertyChanged

			#region ShouldShowProjectSummaryTask

		/// <summary>
		/// Expects SettingsResolved to be non-null, which the constructor checks before its first
		/// call.
		/// </summary>
		private bool ShouldShowProjectSummaryTask()
		{
			return this._project.SettingsResolved.IsRootTaskVisible;
		}

			#endregion // ShouldShowProjectSummaryTask

		#endregion // Private/Internal Methods
	}

	#endregion //FlatProjectTaskCollection
}
