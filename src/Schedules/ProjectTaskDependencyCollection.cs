/*
 * Holds the dependency links of one task, either its predecessors or its successors depending on a
 * flag, and keeps the opposite collection on the task at the other end of each link in step. Each
 * change made through the ObservableCollection overrides follows the same steps. It checks that
 * both ends can be modified, runs inside a transaction on the owning task, mirrors the change into
 * the other task's collection through event-suppressed sync calls, and then checks for circular
 * links. A detected cycle either removes the offending link or throws, depending on the project's
 * circularity event. IdText turns the links into a list-separator-joined string, and its setter
 * parses such a string and replaces the whole set through Reinitialize.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Infragistics;
using System;
using System.IO;
using System.Globalization;
using System.Collections.Specialized;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A collection of <see cref="ProjectTaskDependency"/> instances.
	/// </summary>
	public class ProjectTaskDependencyCollection : ObservableCollection<ProjectTaskDependency>, ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, string>
	{
		#region Member Variables

		/// <summary>
		/// The owning task. In predecessors mode it is the To end of every link, in successors mode
		/// the From end, as VerifyCanAddItem enforces.
		/// </summary>
		internal readonly ProjectTask _parent;
		/// <summary>
		/// Decides which end of a link counts as the other task everywhere in this class: From when
		/// true, To when false.
		/// </summary>
		private bool _isPredecessors;
		/// <summary>
		/// Created on first use by PropChangeListeners. While it is null, collection and property
		/// notifications are not forwarded.
		/// </summary>
		private PropertyChangeListenerList _propChangeListeners;

		#endregion //Member Variables

		#region Constructor

		internal ProjectTaskDependencyCollection(ProjectTask parent, bool isPredecessors)
		{
			CoreUtilities.ValidateNotNull(parent);

			_parent = parent;

			_isPredecessors = isPredecessors;
		}
		#endregion //Constructor

        #region Base class overrides

		#region ClearItems
		/// <summary>
		/// Called when all items should be removed from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// Every task involved is verified before anything is removed, so a failed check leaves
			// the collection unchanged.
			this._parent.VerifyCanModify();

			foreach (ProjectTaskDependency predecessorLink in this)
			{
				ProjectTask otherTask = this._isPredecessors ? predecessorLink.From : predecessorLink.To;
				otherTask.VerifyCanModify();
			}

			// The clear and the mirrored removals run inside one transaction on the parent,
			// committed only after all of them have run.
			using (var transaction = this._parent.CreateTransaction(true))
			{
				// A snapshot is taken because base.ClearItems empties the list, and the removed
				// links are still needed to take them out of the other tasks' collections.
				ProjectTaskDependency[] items = new ProjectTaskDependency[this.Count];
				this.CopyTo(items, 0);
				base.ClearItems();

				foreach (ProjectTaskDependency item in items)
					this.OnAfterItemRemoved(item);

				transaction.Commit();
			}
		} 
		#endregion //ClearItems

		#region InsertItem
		/// <summary>
		/// Inserts an item into the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The item to insert.</param>
		protected override void InsertItem(int index, ProjectTaskDependency item)
		{
			// Validation runs before the transaction opens, so a rejected item throws with the
			// collection untouched.
			this.VerifyCanAddItem(item);

			using (var transaction = this._parent.CreateTransaction(true))
			{
				base.InsertItem(index, item);
				// Mirrors the link into the other task's opposite collection and may queue it for
				// link respecting.
				this.OnAfterItemAdded(item);

				// Runs after the link is in both collections, so the graph sort sees it. A cycle
				// either removes the new link again or throws.
				this.CheckForCircularities(item);
				
				transaction.Commit();
			}
		}
		#endregion //InsertItem

		#region OnCollectionChanged
		/// <summary>
		/// Raises the <see cref="System.Collections.ObjectModel.ObservableCollection&lt;T&gt;.CollectionChanged"/> event to any listeners.
		/// </summary>
		/// <param name="e">Arguments associated with the change in the collection.</param>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);

			// Forwarding happens only once a listener list has been created.
			if (this._propChangeListeners != null)
				this._propChangeListeners.OnCollectionChanged(this, e);
		}
		#endregion //OnCollectionChanged

		#region OnPropertyChanged
		/// <summary>
		/// Raises the <see cref="System.Collections.ObjectModel.ObservableCollection&lt;T&gt;.PropertyChanged"/> event with the provided arguments.
		/// </summary>
		/// <param name="e">Arguments associated with the change in the property.</param>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (this._propChangeListeners != null)
				this._propChangeListeners.OnPropertyValueChanged(this, e.PropertyName, null);
		}
		#endregion //OnPropertyChanged

		#region RemoveItem
		/// <summary>
		/// Called when an item should be removed from the collection at the specified index.
		/// </summary>
		/// <param name="index">The index of the item to remove. </param>
		protected override void RemoveItem(int index)
		{
			// Both ends are verified before the removal, as in ClearItems.
			this._parent.VerifyCanModify();

			ProjectTaskDependency itemToRemove = this[index];
			ProjectTask otherTask = this._isPredecessors ? itemToRemove.From : itemToRemove.To;
			otherTask.VerifyCanModify();

			using (var transaction = this._parent.CreateTransaction(true))
			{
				base.RemoveItem(index);
				this.OnAfterItemRemoved(itemToRemove);

				transaction.Commit();
			}
		}
		#endregion //RemoveItem

		#region SetItem
		/// <summary>
		/// Sets the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index that the item should be set at.</param>
		/// <param name="item">The item that is being set.</param>
		protected override void SetItem(int index, ProjectTaskDependency item)
		{
			// The current item at the index is passed as one to ignore. This lets a link between A
			// and B be replaced by another link between A and B, for example with a different link
			// type, without being rejected as a duplicate.
			this.VerifyCanAddItem(item, this[index]);

			using (var transaction = this._parent.CreateTransaction(true))
			{
				// Captured before base.SetItem overwrites the slot, so it can be removed from its
				// other task's collection.
				ProjectTaskDependency oldLink = this[index];

				base.SetItem(index, item);
				// The old link is removed from the other side before the new one is added there.
				// This way a replacement between the same two tasks never appears twice on the
				// other side.
				this.OnAfterItemRemoved(oldLink);
				this.OnAfterItemAdded(item);
				
				this.CheckForCircularities(item);

				transaction.Commit();
			}
		} 
		#endregion //SetItem

		#endregion //Base class overrides

		#region Properties

		#region IdText
		/// <summary>
		/// Uses the project's resolved settings when the parent belongs to a project. Otherwise it
		/// uses the default duration constants with days as the unit. It returns null for an empty
		/// collection.
		/// </summary>
		internal string IdText
		{
			get
			{
				ProjectSettings settings = this._parent.Project != null
					? this._parent.Project.SettingsResolved
					: null;

				if (settings != null)
					return this.ToString(CultureInfo.CurrentCulture, settings.MinutesPerDay, settings.MinutesPerWeek, settings.DaysPerMonth, settings.DurationFormat);
				else
					return this.ToString(CultureInfo.CurrentCulture, ProjectDuration.DefaultMinutesPerDay, ProjectDuration.DefaultMinutesPerWeek, ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat.Days);
			}
			set
			{
				// Text assignment is refused while the parent is initializing data or its
				// transaction is cancelling.
				if (this._parent.IsInitializingData || this._parent.IsTransactionCancelling)
					throw new InvalidOperationException(Project.GetString("LE_InvalidPropertySetWhileInitializing", this.IdTextPropertyName));

				ProjectSettings settings = this._parent.Project != null
					? this._parent.Project.SettingsResolved
					: null;

				IList<ProjectTaskDependency> newLinks;
				if (settings != null)
					newLinks = this.FromString(value, CultureInfo.CurrentCulture, settings.MinutesPerDay, settings.MinutesPerWeek, settings.DaysPerMonth, settings.DurationFormat);
				else
					newLinks = this.FromString(value, CultureInfo.CurrentCulture);
				
				// Passes true so that new links touching manual tasks may be queued for link
				// respecting.
				this.Reinitialize(newLinks, true);
			}
		}

		/// <summary>
		/// Gets the name of the corresponding text property. (property name strings must match the names of the other actual CLR properties)
		/// </summary>
		internal string IdTextPropertyName
		{
			// The name depends on the mode, so both collections of a task can share this code.
			get { return this.IsPredecessors ? "PredecessorsIdText" : "SuccessorsIdText"; }
		}
		#endregion IdText

		#region IsPredecessors
		internal bool IsPredecessors { get { return this._isPredecessors; } } 
		#endregion //IsPredecessors

		#region PropChangeListeners
		/// <summary>
		/// Lazily creates the list, so adding a listener through either interface method creates
		/// it.
		/// </summary>
		internal PropertyChangeListenerList PropChangeListeners 
		{ 
			get 
			{
				if (this._propChangeListeners == null)
					this._propChangeListeners = new PropertyChangeListenerList();

				return this._propChangeListeners; 
			} 
		} 
		#endregion //PropChangeListeners

		#endregion //Properties

		#region Methods

		#region ISupportPropertyChangeNotifications interface Methods

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.PropChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.PropChangeListeners.Remove(listener);
		}

		#endregion //ISupportPropertyChangeNotifications interface Methods

		#region Public Methods

		#region Add

		/// <summary>
		/// Hidden from the editor but behaves like the base Add, which reaches InsertItem, so all
		/// validation and mirroring still apply.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new void Add(ProjectTaskDependency item)
		{
			base.Add(item);
		}

		/// <summary>
		/// Creates and adds a new <see cref="ProjectTaskDependency"/> instance.
		/// </summary>
		/// <param name="task">The task that the new dependency should be for.</param>
		/// <param name="link">The <see cref="ProjectTaskLinkType"/> for the new dependency.</param>
		/// <returns>The newly created <see cref="ProjectTaskDependency"/> instance.</returns>
		public ProjectTaskDependency Add(ProjectTask task, ProjectTaskLinkType link = ProjectTaskLinkType.FinishToStart)
		{
			// Uses ProjectDuration.Null as the lag.
			return this.Add(task, link, ProjectDuration.Null);
		}

		/// <summary>
		/// Creates and adds a new <see cref="ProjectTaskDependency"/> instance.
		/// </summary>
		/// <param name="task">The task that the new dependency should be for.</param>
		/// <param name="link">The <see cref="ProjectTaskLinkType"/> for the new dependency.</param>
		/// <param name="lag">The lag for the new dependency.</param>
		/// <returns>The newly created <see cref="ProjectTaskDependency"/> instance.</returns>
		public ProjectTaskDependency Add(ProjectTask task, ProjectTaskLinkType link, ProjectDuration lag)
		{
			// Create receives the parent and the mode so the parent lands at the correct end.
			// Adding then goes through InsertItem, which validates the link and checks it for
			// cycles.
			ProjectTaskDependency newItem = ProjectTaskDependency.Create(this._parent, this._isPredecessors, task, link, lag);
			this.Add(newItem);
			return newItem;
		}
		#endregion Add

		#region Insert

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new void Insert(int index, ProjectTaskDependency item)
		{
			base.Insert(index, item);
		}

		#endregion //Insert

		#region CanItemBeAdded

		/// <summary>
		/// Reports false instead of throwing for null, for basic validation errors, for basic
		/// circularities, or for a cycle found with the candidate included. It does not check that
		/// the tasks can be modified or that they share a project.
		/// </summary>
		internal bool CanItemBeAdded(ProjectTaskDependency item)
		{
			if (item == null)
				return false;

			if (this.CheckBasicValidation(item) != null)
				return false;

			if (this.CheckForBasicCircularities(item) != null)
				return false;

			ReadOnlyCollection<ProjectTask> circularityTasks;
			ReadOnlyCollection<ProjectTaskDependency> circularityDependencies;
			// The candidate is handed to the sort as an extra dependency, so it is tested without
			// being added. A non-null circularityTasks signals a cycle.
			TaskDependencyGraph.TopologicalSort(this._parent, true, false, item, null, out circularityTasks, out circularityDependencies);

			if (circularityTasks != null)
				return false;

			return true;
		}

		#endregion //CanItemBeAdded

		#region CheckForCircularities(ProjectTaskDependency)

		private void CheckForCircularities(ProjectTaskDependency itemPossiblyInViolation)
		{
			// Wraps the single item in an array and reports that no reparenting is in progress.
			this.CheckForCircularities(new ProjectTaskDependency[] { itemPossiblyInViolation }, false);
		}

		#endregion //CheckForCircularities(ProjectTaskDependency)

		#region CheckForCircularities(ICollection<ProjectTaskDependency>)

		internal void CheckForCircularities(IList<ProjectTaskDependency> itemsPossiblyInViolation, bool isDuringReparenting)
		{
			// No checks run while the parent's transaction is cancelling.
			if (this._parent.IsTransactionCancelling)
				return;

			Project project = this._parent.Project;

			if (itemsPossiblyInViolation != null)
			{
				int count = itemsPossiblyInViolation.Count;
				for (int i = 0; i < count; i++)
				{
					ProjectTaskDependency item = itemsPossiblyInViolation[i];

					// Each item is tested for a self link, a summary task linked to its own
					// descendant, or the same task on both sides.
					CircularityInfo? circularityInfo = this.CheckForBasicCircularities(item);
					if (circularityInfo != null)
					{
						CircularityInfo nonNullCircularityInfo = circularityInfo.Value;
						
						// When a project exists and its handler returns false, the offending link
						// is removed. When the handler returns true or there is no project, the
						// message is thrown.
						if (project != null && !project.FireDependencyCircularityDetectedEvent(item, nonNullCircularityInfo.CircularityType, isDuringReparenting, nonNullCircularityInfo.Tasks))
							this.Remove(item);
						else
							throw new ProjectInvalidOperationException(nonNullCircularityInfo.Message);
					}
				}
			}

			// The whole-graph check runs afterwards even when every item passed the basic checks.
			// It also runs when the list is null.
			this.CheckForCircularitiesHelper(project, itemsPossiblyInViolation, isDuringReparenting);
		}
		#endregion //CheckForCircularities(ICollection<ProjectTaskDependency>)

		#region CheckForCircularitiesHelper

		private void CheckForCircularitiesHelper(Project project, IList<ProjectTaskDependency> itemsPossiblyInViolation, bool isDuringReparenting, bool noCyclesExpected = false)
		{
			ReadOnlyCollection<ProjectTask> circularityTasks;
			ReadOnlyCollection<ProjectTaskDependency> circularityDependencies;
			// No extra item is passed, so the links are tested as they now stand.
			TaskDependencyGraph.TopologicalSort(
				this._parent, true, false, null, null,
				out circularityTasks, out circularityDependencies);

			if (circularityTasks != null)
			{
				if (project != null && !project.FireDependencyCircularityDetectedEvent(circularityTasks, circularityDependencies, DependencyCircularityType.CircularDependency, isDuringReparenting))
				{
					// When specific items were given, only those lying in the found cycle are
					// removed. When the list is null, every dependency in the cycle is removed.
					IList<ProjectTaskDependency> dependenciesPossiblyCausingCircularity = itemsPossiblyInViolation ?? circularityDependencies;

					for (int i = 0; i < dependenciesPossiblyCausingCircularity.Count; i++)
					{
						ProjectTaskDependency item = dependenciesPossiblyCausingCircularity[i];

						if (circularityDependencies.Contains(item))
							item.From.Successors.Remove(item);
					}
					
					// If we were removing the dependency that was causing the invalid linkages, we should check again to 
					// be sure we have gotten them all.
					// If we just removed a collection of unknown dependencies that were inherently causing a circular linkage
					// we will just assume we have removed the faulty item(s) and not check again until a new dependency is 
					// passed into the method by user.
					if (dependenciesPossiblyCausingCircularity != circularityDependencies)
						this.CheckForCircularitiesHelper(project, null, isDuringReparenting, true);
				}
				else
				{
					// Reached when there is no project or the handler returns true.
					throw new ProjectInvalidOperationException(Project.GetString("LE_InvalidCircularDependencyLinkChain"));
				}
			}

		}
		#endregion //CheckForCircularitiesHelper

		#region FromString
		/// <summary>
		/// Null or whitespace text gives an empty array. Otherwise the text is split on the
		/// culture's list separator, and each entry becomes one link, in order.
		/// </summary>
		internal IList<ProjectTaskDependency> FromString(string strValue, IFormatProvider formatProvider, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyUnit = ProjectDurationFormat.Days)
		{
			if (string.IsNullOrWhiteSpace(strValue))
				return new ProjectTaskDependency[] { };

			// Format providers that are not a CultureInfo fall back to the current culture, whose
			// list separator is then used.
			CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

			string[] strItems = strValue.Split(new string[] { culture.TextInfo.ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
			// RemoveEmptyEntries can still leave nothing, for example when the text holds only
			// separators.
			if (strItems == null || strItems.Length == 0)
				return new ProjectTaskDependency[] { };

			List<ProjectTaskDependency> dependencies = new List<ProjectTaskDependency>();
			foreach (string strItem in strItems)
			{
				// Each entry is parsed relative to the parent and the mode, so the parent fills
				// this collection's end of the link.
				ProjectTaskDependency newDependency = ProjectTaskDependency.Parse(strItem, this._parent, this._isPredecessors, culture, minutesPerDay, minutesPerWeek, daysPerMonth, numericOnlyUnit, null);
				dependencies.Add(newDependency);
			}

			return dependencies;
		}
		#endregion FromString

		#region FromTask
		internal ProjectTaskDependency FromTask(ProjectTask task)
		{
			// Calls the IndexOf(ProjectTask) overload, which matches on the other task rather than
			// on the link instance.
			int index = this.IndexOf(task);

			if (index >= 0)
				return this[index];

			return null;
		}
		#endregion FromTask

		#region IndexOf
		internal int IndexOf(ProjectTask task)
		{
			bool isPredecessors = this._isPredecessors;

			// Scans backward and returns the last position whose other end is the task. It returns
			// -1 when no link matches.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				ProjectTaskDependency link = this[i];

				if ((isPredecessors ? link.From : link.To) == task)
					return i;
			}

			return -1;
		}
		#endregion //IndexOf

		#region IsValidSummaryPredecessorLink
		internal static bool IsValidSummaryPredecessorLink(ProjectTaskDependency summaryPredecessorLink)
		{
			// Only FinishToStart and StartToStart pass. CheckBasicValidation applies this to links
			// whose To task is a summary.
			return summaryPredecessorLink.Link == ProjectTaskLinkType.FinishToStart || summaryPredecessorLink.Link == ProjectTaskLinkType.StartToStart;
		} 
		#endregion //IsValidSummaryPredecessorLink

		#region OnIdChanged
		internal void OnIdChanged()
		{
			bool isPredecessors = this._isPredecessors;
			// When this task's id changes, the text on each other task is its opposite property.
			// For example, in predecessors mode each predecessor task's SuccessorsIdText is
			// raised.
			string idTextPropertyName = this._isPredecessors
				? "SuccessorsIdText"
				: "PredecessorsIdText";

			foreach (ProjectTaskDependency link in this)
			{
				ProjectTask otherTask = isPredecessors ? link.From : link.To;
				otherTask.RaisePropertyChanged(idTextPropertyName);
			}
		}
		#endregion //OnIdChanged

		#region RemoveInvalidLinks
		internal void RemoveInvalidLinks()
		{
			bool isPredecessors = this._isPredecessors;
			Project project = this._parent.Project;
			// Iterates backward so RemoveAt does not shift entries not yet visited. It removes
			// each link whose other end belongs to a different project than the parent's.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				ProjectTaskDependency link = this[i];
				ProjectTask otherTask = isPredecessors ? link.From : link.To;

				if (otherTask.Project != project)
					this.RemoveAt(i);
			}
		}
		#endregion //RemoveInvalidLinks

		#region ToString
		internal string ToString(IFormatProvider formatProvider, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyUnit = ProjectDurationFormat.Days)
		{
			int count = this.Count;
			// An empty collection yields null, not an empty string.
			if (count == 0)
				return null;

			CultureInfo culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				// The separator goes only between entries, so three links give two separators.
				if (i > 0)
					sb.Append(culture.TextInfo.ListSeparator);

				// Each link appends itself to the shared builder, formatted for this collection's
				// side.
				this[i].ToString(this._isPredecessors, sb, formatProvider, minutesPerDay, minutesPerWeek, daysPerMonth, numericOnlyUnit, null);
			}

			return sb.ToString();
		}
		#endregion //ToString

		#region VerifySummaryLink
		internal static void VerifySummaryLink(ProjectTaskDependency summaryPredecessorLink)
		{
			// Throws instead of returning false.
			if (!ProjectTaskDependencyCollection.IsValidSummaryPredecessorLink(summaryPredecessorLink))
				throw new InvalidOperationException(Project.GetString("LE_InvalidSummaryPredecessorLinkType"));
		}
		#endregion //VerifySummaryLink

		#endregion //Public Methods 

		#region Private Methods

		private CircularityInfo? CheckForBasicCircularities(ProjectTaskDependency item)
		{
			bool isPredecessors = this._isPredecessors;

			// Depending on the mode, otherTask is the end away from the parent and task is the
			// parent's end.
			ProjectTask otherTask = isPredecessors ? item.From : item.To;
			ProjectTask task = isPredecessors ? item.To : item.From;

			if (otherTask == task)
				return new CircularityInfo(DependencyCircularityType.TaskDependsOnSelf, Project.GetString("LE_InvalidDependencyLinkToSelf"), this._parent);

			// Rejects a summary task linked to its own descendant, in either direction.
			if (task.IsSummary && task.IsAncestorOf(otherTask) ||
				otherTask.IsSummary && otherTask.IsAncestorOf(task))
			{
				return new CircularityInfo(DependencyCircularityType.TaskDependsOnDescendant, Project.GetString("LE_InvalidLinkToDescendantTask"), task, otherTask);
			}

			// The parent is asked about otherTask with the inverted mode flag. A match is reported
			// as the same task being in both predecessors and successors.
			if (this._parent.HasDependency(otherTask, isPredecessors == false))
				return new CircularityInfo(DependencyCircularityType.TaskDependsOnDependent, Project.GetString("LE_InvalidLinkToSameTaskInPredecessorsAndSuccessors"), task, otherTask);

			return null;
		}

		/// <summary>
		/// Carries the circularity type, the message, and the tasks, used either for the project's
		/// circularity event or for the thrown exception.
		/// </summary>
		private struct CircularityInfo
		{
			public readonly DependencyCircularityType CircularityType;
			public readonly string Message;
			public readonly ProjectTask[] Tasks;

			/// <summary>
			/// params lets callers pass one task or two.
			/// </summary>
			public CircularityInfo(DependencyCircularityType circularityType, string message, params ProjectTask[] tasks)
			{
				this.CircularityType = circularityType;
				this.Message = message;
				this.Tasks = tasks;
			}
		}

		#region CheckBasicValidation

		private string CheckBasicValidation(ProjectTaskDependency itemToAdd, ProjectTaskDependency[] dependenciesToIgnore = null)
		{
			// Links whose To task is a summary must be FinishToStart or StartToStart.
			if (itemToAdd.To.IsSummary && !ProjectTaskDependencyCollection.IsValidSummaryPredecessorLink(itemToAdd))
				return Project.GetString("LE_InvalidSummaryPredecessorLinkType");

			// Duplicates are judged by From and To only, ignoring link type and lag. The ignore
			// list lets SetItem replace a link between the same pair of tasks.
			if (this.Contains(itemToAdd, ToFromOnlyComparer.Instance))
			{
				if (dependenciesToIgnore == null || !dependenciesToIgnore.Contains(itemToAdd, ToFromOnlyComparer.Instance))
					return Project.GetString("LE_InvalidDuplicateTaskDependencyLinks");
			}

			return null;
		}

		#endregion //CheckBasicValidation
		
		/// <summary>
		/// Finds the task at the other end, then its opposite collection.
		/// </summary>
		private ProjectTaskDependencyCollection GetOtherCollection(ProjectTaskDependency item)
		{
			ProjectTask task = this._isPredecessors ? item.From : item.To;
			return this.GetOtherCollection(task);
		}

		private ProjectTaskDependencyCollection GetOtherCollection(ProjectTask task)
		{
			// For predecessors this returns the other task's Successors; for successors, its
			// Predecessors.
			return this._isPredecessors ? task.Successors : task.Predecessors;
		}

		#region OnAfterItemAdded

		private void OnAfterItemAdded(ProjectTaskDependency item)
		{
			// Mirroring and queuing are skipped while the parent's transaction is cancelling.
			if (this._parent.IsTransactionCancelling)
				return;

			this.GetOtherCollection(item).SyncAdd(item);
			this.TryAddItemToRespectLinksQueue(item);
		}

		#endregion //OnAfterItemAdded

		#region OnAfterItemRemoved
		
		private void OnAfterItemRemoved(ProjectTaskDependency item)
		{
			if (this._parent.IsTransactionCancelling)
				return;

			this.GetOtherCollection(item).SyncRemove(item);
		}
		#endregion //OnAfterItemRemoved

		#region Reinitialize
		private void Reinitialize(IList<ProjectTaskDependency> dependencies, bool shouldTryToRespectLinks = false)
		{
			// A null list throws before any check.
			CoreUtilities.ValidateNotNull(dependencies, "dependencies");

			// When the new list already matches the current contents, the method returns with no
			// change and no events.
			if (CoreUtilities.AreEqual(this, dependencies, null))
				return;

			// Every task losing a link is verified before anything changes.
			this._parent.VerifyCanModify();
			foreach (ProjectTaskDependency oldItem in this)
				this.GetOtherCollection(oldItem)._parent.VerifyCanModify();

			using (var transaction = this._parent.CreateTransaction(true))
			{
				// Duplicates are possible only with two or more links.
				if (dependencies.Count > 1)
				{
					// These are IList<T>, so we know the LINQ methods will reuse the same collection instance if the there are no duplicates in the collection.
					IList<ProjectTaskDependency> uniqueLinks = ProjectUtilities.GetUniqueItems(dependencies, ToFromOnlyComparer.Instance);

					if (uniqueLinks != dependencies)
					{
						// Duplicates are silently dropped during data initialization and rejected
						// otherwise.
						if (this._parent.IsInitializingData)
							dependencies = uniqueLinks;
						else
							throw new ArgumentException(Project.GetString("LE_InvalidDuplicateTaskDependencyLinks"));
					}
				}

				// A snapshot of the old links, because the removals below change this collection.
				var oldDependencySet = new HashSet<ProjectTaskDependency>(this);

				
				// Gathers every collection whose contents change: the old links' other sides, the
				// new links' other sides, and this collection. The HashSet keeps one entry when
				// several links share a task.
				HashSet<ProjectTaskDependencyCollection> collections = new HashSet<ProjectTaskDependencyCollection>();

				foreach (ProjectTaskDependency oldItem in this)
					collections.Add(this.GetOtherCollection(oldItem));

				foreach (ProjectTaskDependency newItem in dependencies)
					collections.Add(this.GetOtherCollection(newItem));

				collections.Add(this);

				HashSet<ITransaction> transactions = new HashSet<ITransaction>();

				try
				{
					// Opens a transaction on each affected parent for the duration of the edit.
					foreach (ProjectTaskDependencyCollection collection in collections)
						transactions.Add(collection._parent.CreateTransaction(true));

					// Works on Items directly, bypassing the overrides along with their per-item
					// mirroring and events.
					foreach (ProjectTaskDependency oldItem in oldDependencySet)
						this.GetOtherCollection(oldItem).Items.Remove(oldItem);

					foreach (ProjectTaskDependency oldItem in oldDependencySet)
						this.Items.Remove(oldItem);

					foreach (ProjectTaskDependency newItem in dependencies)
					{
						// Validated only after the old links are gone, so a new link between the
						// same pair of tasks as an old one is not seen as a duplicate.
						this.VerifyCanAddItem(newItem);

						this.Items.Add(newItem);
						// Both sides are updated by hand, since the overrides that would mirror
						// the link are bypassed.
						this.GetOtherCollection(newItem).Items.Add(newItem);
				
						if (shouldTryToRespectLinks)
							this.TryAddItemToRespectLinksQueue(newItem);
					}
				
					// Each affected collection gets one reset notification instead of per-item
					// events.
					NotifyCollectionChangedEventArgs args = ProjectUtilities.ResetArgs;

					foreach (ProjectTaskDependencyCollection collection in collections)
						collection.OnCollectionChanged(args);

					// The whole new list is checked. Links it removes go through the normal
					// override path.
					this.CheckForCircularities(dependencies, false);

					foreach (ITransaction trans in transactions)
					{
						trans.Commit();
					}
				}
				finally
				{
					// Each transaction is disposed in the finally block, even when validation or
					// the circularity check throws.
					foreach (ITransaction trans in transactions)
						trans.Dispose();
				}

				transaction.Commit();
			}
		}

		#endregion //Reinitialize

		#region SyncAdd

		private void SyncAdd(ProjectTaskDependency item)
		{
			// We may receive events from both sides, but we don't want to get into an infinite loop here.
			// Because of the over-arching transactions we use, we can't check the index of the task before
			// we add it, so we'll just use CollectionChanged but wrap the operation in a transaction so
			// we will get no events.

			// You may need to access the index to add the item to this collection, so that needs to be 
			// wrapped in the ITransaction as well.
			using (ITransaction transaction = this._parent.CreateTransaction(true))
			{
				// Appends through base.InsertItem, skipping this class's validation and mirroring,
				// so the other side is not called back.
				base.InsertItem(this.Count, item);
				transaction.Commit();
			}
		} 
		#endregion //SyncAdd

		#region SyncRemove

		private void SyncRemove(ProjectTaskDependency item)
		{
			// We may receive events from both sides, but we don't want to get into an infinite loop here.
			// Because of the over-arching transactions we use, we can't check the index of the task before
			// we remove it, so we'll just use CollectionChanged but wrap the operation in a transaction so
			// we will get no events.
			using (ITransaction transaction = this._parent.CreateTransaction(true))
			{
				// Looks up the link by instance in Items, the same object the other side just
				// removed.
				int index = this.Items.IndexOf(item);
				base.RemoveItem(index);
				transaction.Commit();
			}
		} 
		#endregion //SyncRemove

		#region TryAddItemToRespectLinksQueue

		private void TryAddItemToRespectLinksQueue(ProjectTaskDependency item)
		{
			// Only links touching a manual task are considered. Each later check returns quietly
			// when its condition fails.
			if (item.From.IsManual || item.To.IsManual)
			{
				Project project = this._parent.Project;

				if (project == null)
					return;

				if (project.IsInitializingData)
					return;

				ProjectSettings settings = project.SettingsResolved;

				if (!settings.ShouldCalculateAfterEachEdit)
					return;

				if (!settings.ShouldUpdateManualTasksWhenEditingLinks)
					return;

				// Queued only when the project exists and is not initializing, and both
				// calculation settings are on.
				project.AddPendingRespectLinksDependency(item);
			}
		} 
		#endregion //TryAddItemToRespectLinksQueue

		#region VerifyCanAddItem

		private void VerifyCanAddItem(ProjectTaskDependency item, params ProjectTaskDependency[] dependenciesToIgnore)
		{
			CoreUtilities.ValidateNotNull(item);

			// Validation is skipped while the parent's transaction is cancelling.
			if (this._parent.IsTransactionCancelling)
				return;

			ProjectTask otherTask, task;
			if (this._isPredecessors)
			{
				otherTask = item.From;
				task = item.To;
			}
			else
			{
				otherTask = item.To;
				task = item.From;
			}

			task.VerifyCanModify();
			otherTask.VerifyCanModify();

			// The same-project check is skipped only when both tasks are initializing data.
			if (task.IsInitializingData == false || otherTask.IsInitializingData == false)
			{
				if (otherTask.Project != task.Project)
					throw new InvalidOperationException(Project.GetString("LE_InvalidNewLinkToTaskOutsideProject"));
			}

			// The parent must be the owning end. For example, in predecessors mode a link whose To
			// is a different task is rejected.
			if (task != this._parent)
			{
				string message = Project.GetString("LE_InvalidLinkOwnerDoesNotMatchCollection", this._isPredecessors ? "From" : "To");
				throw new InvalidOperationException(message);
			}

			// Duplicate and summary-link-type errors surface here as exceptions.
			string basicValidationError = this.CheckBasicValidation(item, dependenciesToIgnore);
			if (basicValidationError != null)
				throw new InvalidOperationException(basicValidationError);
		} 
		#endregion //VerifyCanAddItem

		#endregion //Private Methods 

		#endregion //Methods

		#region ToFromOnlyComparer Class

		/// <summary>
		/// Treats two links as equal when they join the same From and To tasks, whatever their type
		/// or lag.
		/// </summary>
		private class ToFromOnlyComparer : IEqualityComparer<ProjectTaskDependency>
		{
			internal static readonly IEqualityComparer<ProjectTaskDependency> Instance = new ToFromOnlyComparer();

			bool IEqualityComparer<ProjectTaskDependency>.Equals(ProjectTaskDependency x, ProjectTaskDependency y)
			{
				// This covers the same instance and two nulls.
				if (x == y)
					return true;

				if (x == null || y == null)
					return false;

				return x.From == y.From && x.To == y.To;
			}

			int IEqualityComparer<ProjectTaskDependency>.GetHashCode(ProjectTaskDependency obj)
			{
				if (obj == null)
					return 0;

				// Hashes from the same two fields Equals uses, so equal links always share a hash.
				return obj.From.GetHashCode() ^ obj.To.GetHashCode();
			}
		}

		#endregion //ToFromOnlyComparer Class
	}
}
