/*
 * Keeps a project's task tree in step with a flat list of task data items, where each item stores
 * its child ids, predecessors and resources as comma-separated text. PopulateTree builds the whole
 * tree from the list: it reads resources and child lists, picks the root tasks, then reads
 * predecessors, all inside the project's BeginLoadData/EndLoadData. Edits made in the tree reach
 * this manager as property notifications and are queued as Change entries, which
 * CommitPendingUpdates later writes back as text. Changes to the list or to an item's id text go
 * the other way, into the tree. The _inPopulateTree flag and the _modifyingDataSource counter keep
 * the two directions from feeding each other, and a blocking error stops root assignment and
 * write-back.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// This class is reponsible for populating the Tree of Project/ProjectTask/ProjectTaskdependency/ProjectTaskResource and keeping it updated.
    /// </summary>
    internal class TaskTreeManager : IPropertyChangeListener, ITypedPropertyChangeListener<object, string>
    {
        #region Private Members

        /// <summary>
        /// Receives raised errors, pending-update notices, and the Remove and EndEdit calls made
        /// for data items.
        /// </summary>
        private readonly ProjectTaskListManager _listManager;
        private readonly Project _project;
        /// <summary>
        /// Replaced on every PopulateTree, either by a fresh ProjectTask or by the data item whose
        /// id equals _projectRootId.
        /// </summary>
        private ProjectTask _root;
        /// <summary>
        /// True when the root is a data item; PopulateTree then neither adds nor removes this
        /// manager as the root's listener.
        /// </summary>
        private bool _isRootFromDataSource;

        private readonly IList<ProjectTask> _tasks;
        /// <summary>
        /// When non-empty, exactly one item with this id must exist and it becomes the root; when
        /// empty, the items that no item lists as a child go under a generated root.
        /// </summary>
        private readonly string _projectRootId;

        /// <summary>
        /// Splits and joins the comma-separated id lists kept in the items' text fields.
        /// </summary>
        private readonly ListParser _listParser;

        /// <summary>
        /// Cache of each task's parsed child ids, filled lazily by GetChildTasksIds; cleared by
        /// PopulateTree, and an entry is dropped when that task's child-id text changes or the task
        /// leaves the tree.
        /// </summary>
        private Dictionary<ProjectTask, string[]> _childTaskIds = new Dictionary<ProjectTask, string[]>();
        /// <summary>
        /// Case-sensitive comparison under the invariant culture, shared by the id index, the
        /// child-id set and the parent search, so all three agree on what counts as the same id.
        /// </summary>
        private readonly StringComparer _idComparer = StringComparer.InvariantCulture;

        /// <summary>
        /// Shared empty array, used both as the parse result for empty child text and as the
        /// fallback when a collection event has no old or new items.
        /// </summary>
        private static readonly string[] g_EmptyList = new String[0];

        // index of ids looked up for tasks in data items source
        private Index<ProjectTask, string> _taskIndex;
        /// <summary>
        /// Set by OnError for a critical or blocking error and reset only at the start of
        /// PopulateTree; while set, no root is filled, queued text is not written and no item is
        /// removed.
        /// </summary>
        private bool _hasBlockingError = false;

        #endregion //Private Members

        #region Construction

        /// <summary>
        /// The tree is not built here; _root starts as the project's current root until
        /// PopulateTree runs.
        /// </summary>
        internal TaskTreeManager(ProjectTaskListManager listManager, Project project, IList<ProjectTask> tasks, string projectRootId)
        {
            _listManager = listManager;
            _project = project;
            _root = project.RootTask;
            _tasks = tasks;
            _projectRootId = projectRootId;
            // Tasks are indexed by the text of their ID storage field, so a lookup by id text
            // finds the task object behind that item.
            _taskIndex = new Index<ProjectTask, string>(tasks, t => GetDataItemId(t), _idComparer, null);
            _listParser = ListParser.CreateDefault(',');

            // Starts listening to the task list only if the list supports property-change
            // notifications.
            this.HookUnhook(true);
        }

        #endregion //Construction

        #region Public Members

        internal ProjectTask Root
        {
            get
            {
                return _root;
            }
            
        }

        #endregion //Public Members

        #region Private Members

        #region CommitAllPendingUpdates

        /// <summary>
        /// Copies and clears the queue before working, so a change queued while committing lands in
        /// the emptied set and is not wiped by a later Clear.
        /// </summary>
        private void CommitAllPendingUpdates()
        {
            if (_updateList.Count > 0)
            {
                // While the counter is above zero, list and id-text notifications caused by these
                // writes are ignored; being a counter, nested commits nest, and the finally block
                // restores it.
                _modifyingDataSource++;
                try
                {
                    var updateList = _updateList.ToList();
                    _updateList.Clear();

                    // Update the datasource with add and removed tasks. After that Update child task ids,
                    // predecessors and resources.
                    bool mustUpdateWithAddedAndRemovedTasks = updateList.Any(ii => StorageProp.ChildTaskIDs == ii._prop);
                    // The structural sync runs first when any change concerns child lists, because
                    // EndEdit there can give tasks new ids, and the child-id text written
                    // afterwards must use those ids.
                    if (mustUpdateWithAddedAndRemovedTasks)
                        this.UpdateDataSourceWithAddedAndRemovedTasks();

                    // A blocking error raised by the sync stops all of the text writes.
                    if (!_hasBlockingError)
                    {
                        foreach (var i in updateList)
                        {
                            // Written synchronously; a ResourceIDs change, for example, rewrites
                            // the ResourceIDsKey text from the task's current Resources.
                            UpdateDataItemHelper(i._task, i._prop, false);
                        }
                    }
                }
                finally
                {
                    _modifyingDataSource--;
                }
            }
        }

        #endregion //CommitAllPendingUpdates	

        #region ConstructPredecessorsText

        /// <summary>
        /// Returns null rather than empty text when there are no predecessors, so a task without
        /// links stores null; each link is formatted by ToString(ProjectTaskDependency).
        /// </summary>
        private string ConstructPredecessorsText(ProjectTask task)
        {
            if (!task.HasPredecessorsOrSuccessors)
                return null;

            if (task.Predecessors.Count <= 0)
                return null;

            return _listParser.ConstructList(task.Predecessors.Select(ToString), true);
        }

        #endregion //ConstructPredecessorsText

        #region ConstructResourcesText

        /// <summary>
        /// Returns null when the task has no resources; otherwise it joins each resource's
        /// formatted text.
        /// </summary>
        private string ConstructResourcesText(ProjectTask task)
        {
            if (!task.HasResources)
                return null;

            return _listParser.ConstructList(task.Resources.Select(ToString), true);
        }

        #endregion //ConstructResourcesText

        #region ConstructTasksText

        /// <summary>
        /// Joins the children's data item ids in their tree order; returns null for a task without
        /// children.
        /// </summary>
        private string ConstructTasksText(ProjectTask task)
        {
            if (!task.HasTasks)
                return null;

            return _listParser.ConstructList(task.Tasks.Select(GetDataItemId), true);
        }

        #endregion //ConstructTasksText

        #region FindParentViaChildTaskIds

        /// <summary>
        /// Searches only the cached child lists, in dictionary order, and returns the first task
        /// whose list names this task's id; returns null if no cached list names it.
        /// </summary>
        private ProjectTask FindParentViaChildTaskIds(ProjectTask task)
        {
            string taskId = GetDataItemId(task);
            foreach (var kvp in _childTaskIds)
            {
                var childTaskIds = kvp.Value;
                if (childTaskIds != null && childTaskIds.Length > 0)
                {
                    foreach (string childTaskId in childTaskIds)
                    {
                        if (_idComparer.Equals(taskId, childTaskId))
                        {
                            return kvp.Key;
                        }
                    }
                }
            }

            return null;
        }

        #endregion //FindParentViaChildTaskIds

        #region FindRootProjectTask

        /// <summary>
        /// Returns null when no root id is set; otherwise it raises a critical error, which sets
        /// _hasBlockingError, and returns null when no item or more than one item has that id.
        /// </summary>
        private ProjectTask FindRootProjectTask()
        {
            if (!string.IsNullOrEmpty(_projectRootId))
            {
                IEnumerable<ProjectTask> tasks = _taskIndex.GetMatchingItems(_projectRootId);
                ProjectTask rootFirst = tasks.FirstOrDefault();
                if (rootFirst == null)
                {
                    this.OnError(ErrorSeverity.Critical, String.Format("Root task with the id of {0} is not found in the data source. If ListBackedProject's RootTaskProjectId is set, a task with that id must exist in the data source.", _projectRootId));
                    return null;
                }
                else if (tasks.Count() > 1)
                {
                    // Duplicate root ids are treated as critical, like a missing one.
                    this.OnError(ErrorSeverity.Critical, String.Format("Multiple tasks with the root project id of {0} encountered in the data source.", _projectRootId));
                    return null;
                }
                return rootFirst;
            }
            return null;
        }

        #endregion //FindRootProjectTask

        #region GetChildTasksIds

        /// <summary>
        /// Parses the child-id text once and caches it; null or empty text gives the shared empty
        /// array, and text "A,B" gives two ids.
        /// </summary>
        private string[] GetChildTasksIds(ProjectTask task)
        {
            string[] childTaskIds;
            if (!_childTaskIds.TryGetValue(task, out childTaskIds))
            {
                string ids = task.GetStoragePropValue<string>(StorageProp.ChildTaskIDsKey);
                _childTaskIds[task] = childTaskIds = string.IsNullOrEmpty(ids) ? g_EmptyList : _listParser.ParseList(ids, true).ToArray();
            }

            return childTaskIds;
        }

        #endregion //GetChildTasksIds	

        #region GetDataItemId

        /// <summary>
        /// The item's ID field is the key used by the index, the child lists and the predecessor
        /// text.
        /// </summary>
        private string GetDataItemId(ProjectTask task)
        {
            return task.GetStoragePropValue<string>(StorageProp.ID);
        }

        #endregion //GetDataItemId

        #region GetDescendantTasks

        /// <summary>
        /// Pre-order walk that adds the task itself first, then each subtree in child order.
        /// </summary>
        private void GetDescendantTasks(ProjectTask task, ICollection<ProjectTask> destList)
        {
            destList.Add(task);
            if (task.HasTasks)
            {
                foreach (ProjectTask childTask in task.Tasks)
                {
                    GetDescendantTasks(childTask, destList);
                }
            }
        }

        #endregion //GetDescendantTasks

        #region GetRootTasks

        /// <summary>
        /// With a root id, returns a one-element array holding FindRootProjectTask's result, which
        /// is null after an error; PopulateTree then skips it because the error has set
        /// _hasBlockingError.
        /// </summary>
        private IEnumerable<ProjectTask> GetRootTasks()
        {
            if (!string.IsNullOrEmpty(_projectRootId))
            {
                ProjectTask root = FindRootProjectTask();
                return new ProjectTask[] { root };
            }

            // first, make a lookup for children ids.
            HashSet<string> childIds = new HashSet<string>(_tasks.SelectMany(ii => GetChildTasksIds(ii)), _idComparer);

            // now get all items not looked up for children ids - these are root tasks.
            return _tasks.Where(ii => !childIds.Contains(GetDataItemId(ii)));
        }

        #endregion //GetRootTasks

        #region GetTasksWithIds

        /// <summary>
        /// Keeps the order of the ids and silently drops ids that match no item; when several items
        /// share an id, the index picks one.
        /// </summary>
        private IEnumerable<ProjectTask> GetTasksWithIds(IEnumerable<string> ids)
        {
            var idAndTask = from id in ids
                            select new { id, task = _taskIndex.GetAnyMatchingItem(id) };
            return from a in idAndTask.Where(a => null != a.task)
                   select a.task;
        }

        #endregion //GetTasksWithIds

        #region HookUnhook

        /// <summary>
        /// Adds or removes this manager as listener on the task list, and does nothing if the list
        /// offers no notifications.
        /// </summary>
        private void HookUnhook(bool hook)
        {
            var source = _tasks as ISupportPropertyChangeNotifications;
            if (null != source)
            {
                if (hook)
                {
                    source.AddListener(this, hook);
                }
                else
                {
                    source.RemoveListener(this);
                }
            }
        }

        #endregion //HookUnhook

        #region IsTaskInItemsSource

        /// <summary>
        /// True only when the index returns this same object for the task's id, so a task with an
        /// empty id, or one whose id resolves to another object, counts as outside the source.
        /// </summary>
        private bool IsTaskInItemsSource(ProjectTask task)
        {
            string id = GetDataItemId(task);
            ProjectTask taskAction = !string.IsNullOrEmpty(id) ? _taskIndex.GetAnyMatchingItem(id) : null;
            return task == taskAction;
        }

        #endregion //IsTaskInItemsSource

        #region OnError

        private void OnError(ErrorSeverity severity, string errorMessage)
        {
            var e = new DataErrorInfo(errorMessage);
            e.Severity = severity;
            this.OnError(e);
        }

        private void OnError(DataErrorInfo error)
        {
            // A critical error counts as blocking by itself; any other error is searched for
            // blocking parts. Every error is forwarded to the list manager either way.
            var blocking = ErrorSeverity.Critical == error.Severity ? error : ScheduleUtilities.FindBlockingErrors(error);
            if (null != blocking)
            {
                _hasBlockingError = true;
            }
            _listManager.RaiseError(error);
        }

        #endregion //OnError		

        #region Event Listener

        /// <summary>
        /// Maps the sender to a property key and hands it to UpdateDataItemHelper for queueing;
        /// nothing is queued during a populate, so a tree built from the data is not written back.
        /// </summary>
        private void OnTaskChanged(ProjectTask task, object sender, string propertyName, object extraInfo)
        {
            if (_inPopulateTree)
            {
                return;
            }

            int prop = -1;
            if (task == sender)
            {
                // A property of the task itself is looked up by name among the task's storage
                // properties to get its key.
                var spi = ((StoragePropsInfo)ProjectTask.StorageProps.Info.Instance).GetPropInfoFromName(propertyName);
                if (null != spi)
                {
                    prop = spi._key;
                }
            }
            else if (sender == task.Predecessors)
            {
                prop = StorageProp.PredecessorIDs;
            }
            else if (sender == task.Resources)
            {
                prop = StorageProp.ResourceIDs;
            }
            else if (sender == task.TasksIfAllocated)
            {
                // Compared with TasksIfAllocated so that checking the sender does not create a
                // child collection.
                prop = StorageProp.ChildTaskIDs;
            }
            if (0 <= prop)
            {
                UpdateDataItemHelper(task, prop, true);
            }
        }

        /// <summary>
        /// Ignored while this manager writes to the source. Add and Remove are applied one task at
        /// a time; Replace, Move and Reset rebuild the whole tree, except a Reset while the list
        /// manager has view list verification suspended.
        /// </summary>
        private void OnTasksCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (_modifyingDataSource > 0)
            {
                return;
            }

            bool repopulateTree = false;
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add: // populate tree based on add
                case NotifyCollectionChangedAction.Remove:  // populate tree based on remove.
                    _project.BeginLoadData(); // as in PopulateTree: tasks placed or moved keep their links
                    _inPopulateTree = true;
                    try
                    {
                        // Removed items are handled before added ones; each leaves its parent, and
                        // its children that are still in the source are placed again.
                        foreach (ProjectTask oldTask in args.OldItems ?? g_EmptyList)
                        {
                            this.RemoveTaskFromTree(oldTask);
                        }
                        // A new task goes under the item whose cached child list names it, or
                        // under the root, and then its own lists are read.
                        foreach (ProjectTask newTask in args.NewItems ?? g_EmptyList)
                        {
                            // what PopulateTree reads for the task: its place, resources, listed subtasks and predecessors
                            this.AddNewTask(newTask);
                            this.PopulateResources(newTask);
                            this.PopulateChildTasks(newTask);
                            this.PopulatePredecessors(newTask);
                            _project.AddPendingRemoveLinks(newTask); // links it holds to tasks outside the project go at the load's end
                        }
                    }
                    finally
                    {
                        _inPopulateTree = false;
                        _project.EndLoadData();
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    // Only Reset is suppressed by the suspension; Replace and Move always rebuild.
                    bool suppress = _listManager.IsViewListVerificationSuspended && NotifyCollectionChangedAction.Reset == args.Action;
                    if (!suppress)
                    {
                        repopulateTree = true;
                    }
                    break;
            }
            if (repopulateTree)
            {
                // Full rebuild from the list.
                this.PopulateTree();
            }
        }

        #endregion //Event Listener

        #region PopulateChildTasks

        /// <summary>
        /// Makes the task's children exactly the items named in its child-id text, in that order;
        /// with children [B, C] and text "C,D", B moves to the root and C and D end up under the
        /// task, D leaving its old parent.
        /// </summary>
        private void PopulateChildTasks(ProjectTask task)
        {
            var childTaskIds = this.GetChildTasksIds(task);

            var childTasks = GetTasksWithIds(childTaskIds).ToList();
            // Captured before Clear, since the old children are needed to find those that are no
            // longer named.
            var unlistedTasks = task.HasTasks ? task.Tasks.Except(childTasks).ToList() : null;
            task.Tasks.Clear();

            // a listed task moves here from its parent; one no longer listed goes to the root
            foreach (var childTask in childTasks.Where(ii => null != ii.Parent))
                childTask.Parent.Tasks.Remove(childTask);

            ProjectUtilities.AddRange(task.Tasks, childTasks);
            // Is null when the task had no children, so nothing moves to the root then.
            if (null != unlistedTasks)
                ProjectUtilities.AddRange(_root.Tasks, unlistedTasks);
        }

        /// <summary>
        /// Runs over items in list order; a task named by several items ends under the last one
        /// processed, because each move first detaches it from its earlier parent.
        /// </summary>
        private void PopulateChildTasks()
        {
            foreach (var task in _tasks)
            {
                this.PopulateChildTasks(task);
            }
        }

        #endregion //PopulateChildTasks

        #region PopulatePredecessors

        /// <summary>
        /// Parses each entry of the predecessor text into a dependency, resolving ids through the
        /// index; entries that do not parse are dropped.
        /// </summary>
        private void PopulatePredecessors(ProjectTask task)
        {
            string preds = task.GetStoragePropValue<string>(StorageProp.PredecessorIDsKey);
            var predAndLags = !string.IsNullOrEmpty(preds) ? _listParser.ParseList(preds, true) : null;

            var listed = new List<ProjectTaskDependency>();

            if (predAndLags != null)
            {
                for (int i = 0, count = predAndLags.Count; i < count; i++)
                {
                    string predAndLag = predAndLags[i];
                    // Uses the same fixed numeric arguments as ToString(ProjectTaskDependency), so
                    // text written and text read back go through one set of settings.
                    var predItem = ProjectTaskDependency.Parse(predAndLag, task, true, _culture, 48 * 10, 8 * 300, 20, ProjectDurationFormat.Days, id => _taskIndex.GetAnyMatchingItem(id));
                    if (predItem != null)
                        listed.Add(predItem);
                }
            }

            // the task's predecessors become the listed ones: those no longer listed go, those it holds are not added again
            var held = task.GetDependenciesIfAllocated(true);
            // Null when the task holds no dependency collection; then nothing is removed and every
            // parsed link is added.
            if (held != null)
            {
                foreach (var predItem in held.Where(p => !listed.Contains(p)).ToList())
                    held.Remove(predItem);
            }

            foreach (var predItem in listed)
            {
                if (held == null || !held.Contains(predItem))
                    task.Predecessors.Add(predItem);
            }
        }

        /// <summary>
        /// Reads predecessors for every item in the list.
        /// </summary>
        private void PopulatePredecessors()
        {
            foreach (var task in _tasks)
            {
                this.PopulatePredecessors(task);
            }
        }

        #endregion //PopulatePredecessors

        #region PopulateResources

        /// <summary>
        /// Parses each entry into a resource; entries that do not parse are dropped. Resources are
        /// matched by ResourceId and Units, not by identity, since parsing makes new objects.
        /// </summary>
        private void PopulateResources(ProjectTask task)
        {
            var resources = task.GetStoragePropValue<string>(StorageProp.ResourceIDsKey);
            var resIdsAndQtys = !string.IsNullOrEmpty(resources) ? _listParser.ParseList(resources, true) : null;

            var listed = new List<ProjectTaskResource>();

            if (resIdsAndQtys != null)
            {
                for (int i = 0, count = resIdsAndQtys.Count; i < count; i++)
                {
                    string resIdAndQty = resIdsAndQtys[i];
                    var res = ProjectTaskResource.Parse(resIdAndQty, _culture);
                    if (res != null)
                    {
                        listed.Add(res);
                    }
                }
            }

            // the task's resources become the listed ones: those no longer listed go, those it holds are not added again
            Func<ProjectTaskResource, ProjectTaskResource, bool> same = (a, b) => a.ResourceId == b.ResourceId && a.Units == b.Units;
            // If the task holds R1 with 1 unit and R2, and the text lists only R1 with 1 unit, R2
            // is removed, R1 is kept and nothing is added.
            if (task.HasResources)
            {
                foreach (var res in task.Resources.Where(r => !listed.Any(l => same(l, r))).ToList())
                    task.Resources.Remove(res);
            }

            foreach (var res in listed)
            {
                if (!task.HasResources || !task.Resources.Any(r => same(r, res)))
                    task.Resources.Add(res);
            }
        }

        /// <summary>
        /// Reads resources for every item in the list.
        /// </summary>
        private void PopulateResources()
        {
            foreach (var task in _tasks)
            {
                this.PopulateResources(task);
            }
        }

        #endregion //PopulateResources

        #region ProcessDataSourceIdsPropChange

        /// <summary>
        /// Refreshes the child-id cache even when the change comes from this manager's own writes
        /// or a populate, so later parent searches and root detection see the current text.
        /// </summary>
        internal void ProcessDataSourceIdsPropChange(ProjectTask task, int prop)
        {
            // the data item's child ids changed (also when written here): read them again
            if (StorageProp.ChildTaskIDsKey == prop)
            {
                _childTaskIds.Remove(task);
                this.GetChildTasksIds(task);
            }

            // Beyond the cache refresh, changes are ignored during a populate or while text is
            // being written back.
            if (_inPopulateTree)
            {
                return;
            }
            if (_modifyingDataSource > 0)
            {
                return;
            }
            _project.BeginLoadData(); // as in PopulateTree: a task moved between parents keeps its links

            _inPopulateTree = true;
            try
            {
                // Only the changed list of this one task is read again; other keys do nothing.
                switch (prop)
                {
                    case StorageProp.ChildTaskIDsKey:
                        this.PopulateChildTasks(task);
                        break;
                    case StorageProp.ResourceIDsKey:
                        this.PopulateResources(task);
                        break;
                    case StorageProp.PredecessorIDsKey:
                        this.PopulatePredecessors(task);
                        break;
                }
            }
            finally
            {
                _inPopulateTree = false;
                _project.EndLoadData();
            }
        }

        #endregion //ProcessDataSourceIdsPropChange

        #region RemoveTaskFromTree

        /// <summary>
        /// Detaches the task from its parent and drops its cached child ids.
        /// </summary>
        private void RemoveTaskFromTree(ProjectTask task)
        {
            _childTaskIds.Remove(task); // its child ids place no other task
            var parent = task.Parent;
            if (null != parent)
            {
                var parentTasks = parent.Tasks;
                parentTasks.Remove(task);
            }

            // the subtasks whose items the application keeps stay in the project, where a rebuild puts them
            foreach (var childTask in task.HasTasks ? task.Tasks.Where(IsTaskInItemsSource).ToList() : new List<ProjectTask>())
            {
                task.Tasks.Remove(childTask);
                this.AddNewTask(childTask);
            }
        }

        #endregion //RemoveTaskFromTree

        #region ToString

        /// <summary>
        /// Predecessor links are written by data item id, matching the index lookup in
        /// PopulatePredecessors.
        /// </summary>
        private string ToString(ProjectTaskDependency predecessor)
        {
            var sb = new StringBuilder();
            predecessor.ToString(true, sb, _culture, 48 * 10, 8 * 300, 20, ProjectDurationFormat.Days, GetDataItemId);
            return sb.ToString();
        }

        /// <summary>
        /// A resource is written by its ResourceId.
        /// </summary>
        private string ToString(ProjectTaskResource taskResource)
        {
            var sb = new StringBuilder();
            taskResource.ToString(sb, ii => ii.ResourceId);
            return sb.ToString();
        }

        #endregion //ToString		

        #region UpdateDataItemHelper

        /// <summary>
        /// The async path queues only the three collection props and tells the list manager that
        /// the task has pending updates; the sync path maps each of them to its text key and writes
        /// the text.
        /// </summary>
        private void UpdateDataItemHelper(ProjectTask task, int prop, bool async = true)
        {
            if (async)
            {
                switch (prop)
                {
                    case StorageProp.ChildTaskIDs:
                    case StorageProp.PredecessorIDs:
                    case StorageProp.ResourceIDs:
                        var change = new Change() { _task = task, _prop = prop };
                        _updateList.Add(change);
                        // Because Change is a struct, the set compares it by task and prop, so a
                        // repeated change is queued once.
                        _listManager.EnqueuePendingUpdate(task);
                        break;
                }
            }
            else
            {
                int key = -1;
                object data = null;
                switch (prop)
                {
                    case StorageProp.PredecessorIDs:
                        key = StorageProp.PredecessorIDsKey;
                        data = this.ConstructPredecessorsText(task);
                        break;
                    case StorageProp.ResourceIDs:
                        key = StorageProp.ResourceIDsKey;
                        data = this.ConstructResourcesText(task);
                        break;
                    case StorageProp.ChildTaskIDs:
                        key = StorageProp.ChildTaskIDsKey;
                        data = this.ConstructTasksText(task);
                        break;
                }
                // Any other prop leaves the key at -1, and nothing is written.
                if (0 <= key)
                {
                    // Writes go through the task's storage accessor for the text key, and a null
                    // result clears the field.
                    var accessor = ProjectTask.StorageProps.Info.Instance._storageRetriever(task);
                    accessor.SetValue<object>(task, key, data);
                }
            }
        }

        #endregion //UpdateDataItemHelper

        #region UpdateDataSourceWithAddedAndRemovedTasks

        /// <summary>
        /// Removes items from the source that are no longer in the tree, then runs EndEdit on tree
        /// tasks that are not yet source items; when EndEdit changes a task's id, its parent's
        /// child text and its successors' predecessor text are rewritten.
        /// </summary>
        private void UpdateDataSourceWithAddedAndRemovedTasks()
        {
            // find all descendant tasks and check which do not belong in the data source.
            // that is, find all descendant tasks not belonging in data source.
            var descendantTasks = new List<ProjectTask>();
            GetDescendantTasks(_root, descendantTasks);
            // Reversed pre-order puts every task after all of its descendants, so a parent whose
            // child changed id is still ahead in the loop.
            descendantTasks.Reverse();
            // The root is excluded; a generated root is never a source item.
            var sourcelessTasks = descendantTasks.Where(ii => ii != _root && !this.IsTaskInItemsSource(ii)).ToList();

            // find all items in data source not belonging in the tree.
            var currentTasksSet = descendantTasks.Count <= SET_THRESHOLD ? descendantTasks : (ICollection<ProjectTask>)new HashSet<ProjectTask>(descendantTasks);
            // Descendants include the root. Up to SET_THRESHOLD (5) tasks a list is searched
            // directly; above that a hash set is built first.
            var removedTaskList = _taskIndex.Where(ii => !currentTasksSet.Contains(ii)).ToList();

            // remove unreferenced items from data source.
            foreach (var task in removedTaskList)
            {
                DataErrorInfo error = default(DataErrorInfo);
                // Removal stops once a blocking error exists, and each failed removal is reported.
                if (!_hasBlockingError && !_listManager.Remove(task, ref error))
                    OnError(error);
            }

            // if added tasks, which are no longer in the tree, had their children updated and we
            // are updating their parent too, because storage parent is not updating until the
            // next Populate, so remove the children updates.
            // Also, if the predecessor was update, we updated the successor but the successor was remove.

            HashSet<ProjectTask> parsUpdated = new HashSet<ProjectTask>();
            // Successors whose predecessor text names a task whose id has changed.
            HashSet<ProjectTask> succUpdated = new HashSet<ProjectTask>();
            foreach (var task in sourcelessTasks)
            {
                if (!_hasBlockingError)
                {
                    var id = GetDataItemId(task);

                    // A parent queued by a child earlier in the loop writes its child text before
                    // its own EndEdit.
                    if (parsUpdated.Contains(task))
                    {
                        UpdateDataItemHelper(task, StorageProp.ChildTaskIDs, false);
                        parsUpdated.Remove(task);
                    }

                    if (succUpdated.Contains(task))
                    {
                        UpdateDataItemHelper(task, StorageProp.PredecessorIDs, false);
                        succUpdated.Remove(task);
                    }

                    DataErrorInfo error = default(DataErrorInfo);
                    // On failure the error is reported and the id-change follow-up is skipped.
                    if (!_listManager.EndEdit(task, ref error))
                    {
                        OnError(error);
                    }
                    else
                    {
                        string newId = GetDataItemId(task);
                        // A new id makes the parent's child list and the successors' predecessor
                        // text name an id that no longer exists.
                        if (id != newId)
                        {
                            parsUpdated.Add(task.Parent);

                            if (task.HasPredecessorsOrSuccessors)
                                ProjectUtilities.AddRange(succUpdated, task.Successors.Select(i => i.To));
                        }
                    }
                }
            }

            // Entries not consumed in the loop, such as tasks already in the source or tasks
            // reached before their entry was added, are written here.
            foreach (var t in parsUpdated)
            {
                UpdateDataItemHelper(t, StorageProp.ChildTaskIDs, false);
            }

            foreach (var t in succUpdated)
            {
                UpdateDataItemHelper(t, StorageProp.PredecessorIDs, false);
            }
        }

        #endregion //UpdateDataSourceWithAddedAndRemovedTasks

        /// <summary>
        /// Places a task under the item whose cached child list names it, or else under the root.
        /// </summary>
        private void AddNewTask(ProjectTask task)
        {
            var parentTask = FindParentViaChildTaskIds(task);

            if (parentTask == null)
                parentTask = Root;

            if (parentTask != null)
                parentTask.Tasks.Add(task);
        }

        #endregion //Private Members	
    
        #region ASYNC_UPDATE_PROPS

        private readonly int[] ASYNC_UPDATE_PROPS = new int[] { StorageProp.ChildTaskIDs, StorageProp.ResourceIDs, StorageProp.PredecessorIDs };

        #endregion //ASYNC_UPDATE_PROPS	

        #region SET_THRESHOLD

        /// <summary>
        /// Above this many tree tasks the removal check builds a hash set.
        /// </summary>
        private const int SET_THRESHOLD = 5;

        #endregion //SET_THRESHOLD
    
    #region _culture

        /// <summary>
        /// The invariant culture is used when list text is parsed and formatted, so the stored text
        /// does not depend on the current culture.
        /// </summary>
        private readonly System.Globalization.CultureInfo _culture = System.Globalization.CultureInfo.InvariantCulture;

        #endregion //_culture	

        #region _inPopulateTree

        /// <summary>
        /// True while the tree is built or changed from the data; it stops re-entry into
        /// PopulateTree and keeps tree notifications from being queued for write-back.
        /// </summary>
        private bool _inPopulateTree; 

        #endregion //_inPopulateTree
        
        #region _modifyingDataSource

        /// <summary>
        /// Above zero while CommitAllPendingUpdates writes to the source.
        /// </summary>
        private int _modifyingDataSource;

        #endregion //_modifyingDataSource	
        
    #region _updateList

        /// <summary>
        /// Pending write-backs, emptied by CommitAllPendingUpdates.
        /// </summary>
        private HashSet<Change> _updateList = new HashSet<Change>(); 

        #endregion //_updateList	

        #region Change [struct]

        /// <summary>
        /// One pending write-back: the task and the collection prop whose text must be rebuilt.
        /// </summary>
        private struct Change
        {
            internal ProjectTask _task;
            internal int _prop;
        }

        #endregion //Change [struct]		

        #region StorageProp

        /// <summary>
        /// Keys 0 to 3 are the item's text fields for the id and the three id lists; keys 29 to 31
        /// are the props given to collection changes, and UpdateDataItemHelper maps them to keys 1
        /// to 3.
        /// </summary>
        private static class StorageProp
        {
            internal const int ID = 0;
            internal const int ChildTaskIDsKey = 1;
            internal const int PredecessorIDsKey = 2;
            internal const int ResourceIDsKey = 3;

            internal const int ChildTaskIDs = 29;
            internal const int PredecessorIDs = 30;
            internal const int ResourceIDs = 31;
        }

        #endregion //StorageProp

        #region ClearTasks

        /// <summary>
        /// Clears depth-first so that every level is emptied, not only the direct children of the
        /// given task.
        /// </summary>
        private void ClearTasks(ProjectTask task)
        {
            if (null != task && task.HasTasks)
            {
                var childTasks = task.Tasks;
                foreach (var childTask in childTasks)
                {
                    this.ClearTasks(childTask);
                }
                childTasks.Clear();
            }
        }

        #endregion //ClearTasks	

        #region CommitPendingUpdates

        /// <summary>
        /// Commits every queued change, not only those of the given task.
        /// </summary>
        internal void CommitPendingUpdates(ProjectTask task)
        {
            this.CommitAllPendingUpdates();
        }

        #endregion //CommitPendingUpdates	

        #region Dispose

        /// <summary>
        /// Optionally empties the root's children and predecessors, then always stops listening to
        /// the task list.
        /// </summary>
        internal void Dispose(bool clearTree)
        {
            if (clearTree)
            {
                _root.Tasks.Clear();
                _root.Predecessors.Clear();
            }
            this.HookUnhook(false);
        }

        #endregion //Dispose

        #region PopulateTree

        /// <summary>
        /// Rebuild order: clear the old tree, make a new root, read resources and child lists,
        /// choose root tasks, set the project root, then read predecessors once every task is
        /// placed; re-entry is ignored.
        /// </summary>
        internal void PopulateTree()
        {
            if (_inPopulateTree)
            {
                return;
            }
            _project.BeginLoadData();

            _inPopulateTree = true;
            try
            {
                // The old tree is emptied before its root is replaced.
                this.ClearTasks(_root);
                _childTaskIds.Clear(); // read each task's current child ids
                _hasBlockingError = false; // and judge the data read now
                // Only a generated root was given this listener, so only a generated root has it
                // removed.
                if (!_isRootFromDataSource && null != _root)
                {
                    _root.RemoveListener(this);
                }
                _root = new ProjectTask();
                _isRootFromDataSource = false;


                // Child lists are read before choosing roots, so GetRootTasks and later parent
                // searches work from current child text.
                this.PopulateResources();
                this.PopulateChildTasks();

                IEnumerable<ProjectTask> rootTasks = this.GetRootTasks();

                // After a blocking error the new generated root stays empty.
                if (!_hasBlockingError)
                {
                    if (!string.IsNullOrEmpty(_projectRootId))
                    {
                        // With no blocking error, the single matched item becomes the root.
                        this._root = rootTasks.First();
                        this._isRootFromDataSource = true;
                    }
                    else
                        ProjectUtilities.AddRange(_root.Tasks, rootTasks);
                }

                // The project root is set only when it changed.
                if (_root != _project.RootTask)
                {
                    _project.RootTask = _root;
                }

                this.PopulatePredecessors();

                // A generated root gets this listener so that its child collection changes reach
                // OnTaskChanged.
                if (!_isRootFromDataSource)
                {
                    _root.AddListener(this, true);
                }
            }
            finally
            {
                _inPopulateTree = false;
                _project.EndLoadData();
            }
        }

        #endregion //PopulateTree	
    
        #region IPropertyChangeListener<object,string> Members

        /// <summary>
        /// Sends list notifications that carry collection arguments to the collection handler; a
        /// task, or a child, resource or dependency collection, is mapped to its owning task and
        /// passed to OnTaskChanged, and other senders are ignored.
        /// </summary>
        void ITypedPropertyChangeListener<object, string>.OnPropertyValueChanged(object sender, string property, object extraInfo)
        {
            ProjectTask currTask = null;
            if (sender == _tasks)
            {
                var args = extraInfo as NotifyCollectionChangedEventArgs;
                if (null != args)
                {
                    this.OnTasksCollectionChanged(sender, args);
                }
            }
            else if (sender is ProjectTask)
            {
                currTask = (ProjectTask)sender;
            }
            else if (sender is ChildProjectTaskCollection)
            {
                currTask = ((ChildProjectTaskCollection)sender)._parent;
            }
            else if (sender is ProjectTaskResourceCollection)
            {
                currTask = ((ProjectTaskResourceCollection)sender)._parent;
            }
            else if (sender is ProjectTaskDependencyCollection)
            {
                currTask = ((ProjectTaskDependencyCollection)sender)._parent;
            }

            if (null != currTask)
            {
                this.OnTaskChanged(currTask, sender, property, extraInfo);
            }
        }

        #endregion //IPropertyChangeListener<object,string> Members	
    }
}
