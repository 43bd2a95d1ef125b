using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	#region ChildProjectTaskCollection

	/// <summary>
	/// A <see cref="ProjectTask"/> collection that listens for events and 
	/// verifies the collection when it is repopulated.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Implements the <see cref="IEnumerable{ProjectTask}"/>, <see cref="INotifyCollectionChanged"/>, and 
	/// <see cref="INotifyPropertyChanged"/> interfaces.
	/// </para>
	/// <para>
	/// This provides the <see cref="ProjectTask.Tasks"/> collection.
	/// It is not exposed on the public API though since the publicly 
	/// exposed collection is <see cref="Project.RootTask"/>.
	/// </para>
	/// </remarks>
	/// <seealso cref="ProjectTask"/>
	/// <seealso cref="Project"/>
	/// <seealso cref="ProjectTask.Predecessors"/>
	/// <seealso cref="ProjectTask.Successors"/>
	/// <seealso cref="IProjectTask.TasksIfAllocated"/>
	internal class ChildProjectTaskCollection : ObservableCollectionExtended<ProjectTask>
	{
		#region Member Variables

		internal readonly ProjectTask _parent;

		#endregion //Member Variables

		#region Constructor

		internal ChildProjectTaskCollection( ProjectTask parent )
			: base(false, false)
		{
			CoreUtilities.ValidateNotNull(parent, "parent");

			this._parent = parent;
		} 

		#endregion //Constructor

		#region Base Class Overrides

			#region ClearItems

		protected override void ClearItems()
		{
			if ( this.Count == 0 )
				return;

			this._parent.VerifyCanModify();

			if ( _parent.ShouldFireEvents )
			{
				Project project = _parent.Project;
				if ( null != project && ! project.FireActualValuesLostWarning( new System.Collections.ObjectModel.ReadOnlyCollection<ProjectTask>((System.Collections.Generic.IList<ProjectTask>)this) ) )
					return;
			}

			using ( ITransaction ttc = _parent.CreateTransaction( true ) )
			{
				base.ClearItems();
				ttc.Commit( );
			}
		}

			#endregion // ClearItems

		#region NotifyItemsChanged

		/// <summary>
		/// Provides a hook to aid in the deferring of event notification until all tasks are moved.
		/// </summary>
		protected override bool NotifyItemsChanged
		{
			get
			{
				return true;
			}
		}

			#endregion // NotifyItemsChanged

			#region OnItemAdding

		/// <summary>
		/// Called before the item is added to the collection.
		/// </summary>
		/// <param name="itemAdded">The item being added.</param>
		protected override void OnItemAdding(ProjectTask itemAdded)
		{
			CoreUtilities.ValidateNotNull(itemAdded);

			// Remove operations on the project (such as when the project is being disposed) can result in the
			// NotifyPropertyChanged method being called on the project's ProjectTask which results in
			// recalculations which in turn can flag and set the RollUpFromChild flag which in turn can result
			// in tasks added here (since the Add method is called from ProcessRollUp). In such case this check
			// will prevent an exception from getting being thrown.
			// 
			if ( this._parent.IsTransactionCancelling )
				return;

			if ( null != itemAdded.Parent )
				throw new InvalidOperationException( Project.GetString("LE_InvalidTaskAddedHasParent", itemAdded) );

			if ( itemAdded.IsAncestorOf( this._parent ) )
				throw new InvalidOperationException( Project.GetString("LE_InvalidTaskAddedIsAncestor", itemAdded ) );

			if ( null != itemAdded.Project && itemAdded.IsProjectRoot )
				throw new InvalidOperationException( Project.GetString("LE_InvalidTaskAddedIsRootTask"));

			if ( !this._parent.IsInitializingData )
			{
				// When we are inserting a task instead of adding, we need to verify the summary links when
				// the first task is added.
				// 
				if ( 0 == this.Count )
				{
					ProjectTaskDependencyCollection links = this._parent.GetDependenciesIfAllocated( true );
					if ( null != links && links.Count > 0 )
					{
						foreach ( ProjectTaskDependency link in links )
							ProjectTaskDependencyCollection.VerifySummaryLink( link );
					}
				}

				if ( ! itemAdded.IsBeingRepositioned )
				{
					// If the item being added have links then we need to verify that the other tasks they are
					// linked are already in the project. This would be the case when TasksList.AddTask is called.
					// 
					VerifyDependenciesAreInProject( itemAdded, itemAdded, true );
					VerifyDependenciesAreInProject( itemAdded, itemAdded, false );
					VerifyDependenciesAreInProject( itemAdded, itemAdded.TasksIfAllocated );
				}
			}

			base.OnItemAdding(itemAdded);
		}

			#endregion // OnItemAdding

			#region OnItemAdded

		/// <summary>
		/// Called after the item has been added to the collection.
		/// </summary>
		/// <param name="itemAdded">The item that was added.</param>
		protected override void OnItemAdded( ProjectTask itemAdded )
		{
			if ( ! this._parent.IsTransactionCancelling )
				itemAdded.Parent = this._parent;

			base.OnItemAdded( itemAdded );

			if ( !this._parent.IsTransactionCancelling )
			{
				// Check for IsInitializingData instead of IsInitializingDataAsPerTransaction because
				// it could result in exceptions in Silverlight during serialization.
				// 
				if ( this.Count == 1 && ! this._parent.IsInitializingData )
					this._parent.Rollup = true;

				if ( !this._parent.IsActive && itemAdded.IsActive )
					this._parent.SetActive( true, false );
			}

			// Verify the summary task after a task is added.
			// 
			this._parent.VerifySummary( );
		}

			#endregion // OnItemAdded

			#region OnItemRemoved

		/// <summary>
		/// Called after the item has been removed from the collection.
		/// </summary>
		/// <param name="itemRemoved">The item that was removed.</param>
		protected override void OnItemRemoved( ProjectTask itemRemoved )
		{
			base.OnItemRemoved( itemRemoved );

			if ( !this._parent.IsTransactionCancelling )
			{
				if ( itemRemoved.Parent == this._parent )
					itemRemoved.Parent = null;

				// Check for IsInitializingData instead of IsInitializingDataAsPerTransaction because
				// it could result in exceptions in Silverlight during serialization.
				// 
				if ( Count == 0 && !this._parent.IsInitializingData && !base.IsUpdating )
					this._parent.Rollup = false;
			}

			// Verify the summary task after a task is removed.
			// 
			this._parent.VerifySummary( );
		}

			#endregion // OnItemRemoved

			#region OnEndUpdate

		/// <summary>
		/// Called when EndUpdate is called on <see cref="CollectionWrapper{T}"/>.
		/// </summary>
		protected override void OnEndUpdate( )
		{
			// Check for IsInitializingData instead of IsInitializingDataAsPerTransaction because
			// it could result in exceptions in Silverlight during serialization.
			// 
			if ( 0 == this.Count && !this._parent.IsInitializingData && !base.IsUpdating && !this._parent.IsTransactionCancelling )
			{
				this._parent.Rollup = false;
			}

			base.OnEndUpdate();
		}

			#endregion // OnEndUpdate
		
			#region InsertItem

		protected override void InsertItem( int index, ProjectTask item )
		{
			this._parent.VerifyCanModify();

			using ( ITransaction ttc = this._parent.CreateTransaction(true) )
			{
				base.InsertItem(index, item);
				item.Index = index;
				ttc.Commit();
			}
		}

			#endregion // InsertItem

			#region RemoveItem

		protected override void RemoveItem( int index )
		{
			this._parent.VerifyCanModify();

			// Pops up a message box that can be cancelled if task or 
			// any of its descendents have any values set on fields for
			// fields that have a source field. This behavior is coming
			// form Microsoft manager.
			// 
			// ------------------------------------------------------------------------------
			if ( this._parent.ShouldFireEvents )
			{
				ProjectTask item = ((IList<ProjectTask>)this)[index];
				if ( item.ShouldFireEvents )
				{
					Project project = this._parent.Project;
					if ( null != project && 0 <= index && index < this.Count && ! project.FireActualValuesLostWarning( item ) )
						return;
				}
			} 
			// ------------------------------------------------------------------------------

			using (ITransaction ttc = this._parent.CreateTransaction(true))
			{
				base.RemoveItem(index);
				ttc.Commit();
			}
		}

			#endregion // RemoveItem

			#region InsertRange

		public override void InsertRange( int index, IEnumerable<ProjectTask> collection )
		{
			this._parent.VerifyCanModify( );

			using ( ITransaction ttc = this._parent.CreateTransaction( true ) )
			{
				base.InsertRange( index, collection );
				ttc.Commit( );
			}
		}

			#endregion // InsertRange

			#region RemoveRange

		public override void RemoveRange( int index, int count )
		{
			this._parent.VerifyCanModify( );

			// Pops up a message box that can be cancelled if task or 
			// any of its descendents have any values set on fields for
			// fields that have a source field. This behavior is coming
			// form Microsoft manager.
			// 
			// ------------------------------------------------------------------------------
			if ( this._parent.ShouldFireEvents )
			{
				Project project = this._parent.Project;
				if ( null != project && 0 <= index && index + count - 1 < this.Count )
				{
					ProjectTask[] itemsToClear = new ProjectTask[count];
					for ( int i = 0; i < count; i++ )
						itemsToClear[i] = ((IList<ProjectTask>)this)[i + index];

					if ( ! project.FireActualValuesLostWarning( new System.Collections.ObjectModel.ReadOnlyCollection<ProjectTask>( itemsToClear ) ) )
						return;
				}
			}
			// ------------------------------------------------------------------------------

			using ( ITransaction ttc = this._parent.CreateTransaction( true ) )
			{
				base.RemoveRange( index, count );
				ttc.Commit( );
			}
		}

			#endregion // RemoveRange

			#region SetItem

		protected override void SetItem( int index, ProjectTask item )
		{
			this._parent.VerifyCanModify();

			using (ITransaction ttc = this._parent.CreateTransaction(true))
			{
				base.SetItem(index, item);
				ttc.Commit();
			}
		}

			#endregion // SetItem

		#endregion Base Class Overrides

		#region Private/Internal Methods

		#region VerifyDependenciesAreInProject

		private void VerifyDependenciesAreInProject( ProjectTask rootItemBeingAdded, ChildProjectTaskCollection descendants )
		{
			if ( null != descendants )
			{
				foreach ( ProjectTask task in descendants )
				{
					VerifyDependenciesAreInProject( rootItemBeingAdded, task, true );
					VerifyDependenciesAreInProject( rootItemBeingAdded, task, false );
					VerifyDependenciesAreInProject( rootItemBeingAdded, task.TasksIfAllocated );
				}
			}
		}

		private void VerifyDependenciesAreInProject( ProjectTask rootItemBeingAdded, ProjectTask descendant, bool predecessors )
		{
			ProjectTaskDependencyCollection links = descendant.GetDependenciesIfAllocated( predecessors );
			if ( null != links )
			{
				foreach ( ProjectTaskDependency link in links )
				{
					ProjectTask linkedTask = predecessors ? link.From : link.To;
					if ( linkedTask.Project != this._parent.Project 
						&& ! rootItemBeingAdded.IsAncestorOf( linkedTask ) )
					{
						throw new InvalidOperationException( Project.GetString( "LE_InvalidLinkWithinAddedTaskToTaskOutsideProject",
							linkedTask.TaskName, link.Link, predecessors ? "Predecessors" : "Successors", descendant.TaskName  ) );
					}
				}
			}
		}

			#endregion // VerifyDependenciesAreInProject

		#endregion // Private/Internal Methods
	}

	#endregion //ChildProjectTaskCollection
}
