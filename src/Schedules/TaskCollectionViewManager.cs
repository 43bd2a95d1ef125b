using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
    // TFS32027
    // We should batch the collection changes that occur when the user drags a task into a 
    // container task (setting the ParentID property). This involves refreshing the ICVs for
    // each task preceding in the collection and the project task collection. We need to do 
    // this because when the parent is changed, the ParentID changes for all child tasks of
    // container tasks in order to preserve the same ID so any ICVs on or above the previous
    // container tasks need to revert to their previous collection. The same thing happens
    // when the user removes a task from a container task.
    //
    // The manager therefore exposes a "DeferRefresh" method and holds a flat list of tasks
    // to track changes.
    // 
    internal class TaskCollectionViewManager : PropertyChangeNotifierExtended
    {
        #region Member Variables

        private Project _project;
        private WeakList<ProjectTaskCollectionView> _collectionViews;
        private FlatProjectTaskCollection _flatTasks;

        private int _suspendCount;
        private int _forceResumeCount;
        private List<DeferRefreshHelper> _pendingWrappers;

        #endregion //Member Variables

        #region Constructor

        internal TaskCollectionViewManager(Project project)
        {
            CoreUtilities.ValidateNotNull(project);

            _project = project;
            _collectionViews = new WeakList<ProjectTaskCollectionView>();
            _flatTasks = new FlatProjectTaskCollection(_project);
            _pendingWrappers = new List<DeferRefreshHelper>();
        }

        #endregion //Constructor

        #region Properties

        #region Public Properties

        #region Project

        public Project Project
        {
            get { return _project; }
        }

        #endregion //Project

        #endregion //Public Properties

        #region Internal Properties

        #region FlatTasks

        internal FlatProjectTaskCollection FlatTasks
        {
            get { return _flatTasks; }
        }

        #endregion //FlatTasks

        #endregion //Internal Properties

        #endregion //Properties

        #region Methods

        #region Public Methods

        #region DeferRefresh

        public IDisposable DeferRefresh()
        {
            return new DeferRefreshHelper(this);
        }

        #endregion //DeferRefresh

        #endregion //Public Methods

        #region Internal Methods

        #region Add

        internal void Add(ProjectTaskCollectionView collectionView)
        {
            CoreUtilities.ValidateNotNull(collectionView);

            _collectionViews.Add(collectionView);
        }

        #endregion //Add

        #region TempDisableDeferRefresh

        internal IDisposable TempDisableDeferRefresh()
        {
            return new TempDisableDeferRefreshHelper(this);
        }

        #endregion //TempDisableDeferRefresh

        #endregion //Internal Methods

        #region Remove

        internal void Remove(ProjectTaskCollectionView collectionView)
        {
            CoreUtilities.ValidateNotNull(collectionView);

            _collectionViews.Remove(collectionView);
        }

        #endregion //Remove

        #endregion //Methods

        #region Nested Classes

        #region DeferRefreshHelper Class
        private class DeferRefreshHelper : IDisposable
        {
            #region Member Variables

            private TaskCollectionViewManager _manager;
            private List<IDisposable> _deferredRefreshes;

            #endregion //Member Variables

            #region Constructor

            internal DeferRefreshHelper(TaskCollectionViewManager manager)
            {
                CoreUtilities.ValidateNotNull(manager);
                _manager = manager;
                _manager._pendingWrappers.Add(this);

                this.EnableDeferRefresh();
            }

            #endregion //Constructor

            #region Methods

            #region EnableDeferRefresh

            internal void EnableDeferRefresh()
            {
                if (_deferredRefreshes == null && _manager != null &&
                    0 == _manager._forceResumeCount)
                {
                    _deferredRefreshes = new List<IDisposable>();
                    _manager._suspendCount++;

                    foreach (var managedView in _manager._collectionViews)
                        if (managedView != null)
                            _deferredRefreshes.Add(managedView.DeferRefresh(true));
                }
            }

            #endregion //EnableDeferRefresh

            #region DisableDeferRefresh

            internal void DisableDeferRefresh()
            {
                this.DisableDeferRefresh(_manager);
            }

            private void DisableDeferRefresh(TaskCollectionViewManager manager)
            {
                var refreshes = _deferredRefreshes;

                if (refreshes != null)
                {
                    manager._suspendCount--;
                    _deferredRefreshes = null;

                    foreach (var refresh in refreshes)
                        refresh.Dispose();
                }
            }

            #endregion //DisableDeferRefresh

            #endregion //Methods

            #region IDisposable Members

            void IDisposable.Dispose()
            {
                if (_manager == null)
                    return;

                var manager = _manager;
                _manager = null;

                manager._pendingWrappers.Remove(this);

                this.DisableDeferRefresh(manager);
            }

            #endregion
        }
        #endregion //DeferRefreshHelper Class

        // TFS36709
        // If our process is trying to move a task to a new parent then modify related tasks
        // (e.g. a member of), the related task modifications are deferred which causes the
        // flat tasks to be out of sync. To force the refresh while we recalc, we need to
        // temp enable the refresh.
        #region TempDisableDeferRefreshHelper Class
        private class TempDisableDeferRefreshHelper : IDisposable
        {
            #region Member Variables

            private TaskCollectionViewManager _manager;
            private DeferredOperation _operation;

            #endregion //Member Variables

            #region Constructor

            internal TempDisableDeferRefreshHelper(TaskCollectionViewManager manager)
            {
                _manager = manager;
                _operation = new DeferredOperation(this.OnAction);
                _operation.StartAsyncOperation();
            }

            #endregion //Constructor

            #region Methods

            #region OnAction

            private void OnAction()
            {
                if (_manager != null)
                {
                    _manager._forceResumeCount++;

                    if (_manager._forceResumeCount == 1)
                    {
                        // resume any defer refreshes
                        DeferRefreshHelper[] clonedWrappers = _manager._pendingWrappers.ToArray();
                        foreach (var wrapper in clonedWrappers)
                            wrapper.DisableDeferRefresh();
                    }
                }
            }

            #endregion //OnAction

            #endregion //Methods

            #region IDisposable Members

            void IDisposable.Dispose()
            {
                if (_manager == null)
                    return;

                var manager = _manager;
                _manager = null;

                if (_operation.IsOperationPending)
                {
                    _operation.CancelPendingOperation();
                }
                else
                {
                    manager._forceResumeCount--;

                    if (0 == manager._forceResumeCount)
                    {
                        // resume any defer refreshes
                        foreach (var wrapper in manager._pendingWrappers.ToArray())
                            wrapper.EnableDeferRefresh();
                    }
                }
            }

            #endregion //IDisposable Members
        }
        #endregion //TempDisableDeferRefreshHelper Class

        #endregion //Nested Classes
    }
}
