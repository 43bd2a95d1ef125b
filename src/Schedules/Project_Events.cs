/*
 * Declares the project's public events; every On method raises its event through
 * RaiseEventWithoutDeferRefresh, which does nothing when no handler is attached and otherwise runs
 * the handlers with the task view's deferred refresh turned off. The warning events carry an
 * Action that the project's Fire* methods read back after the handlers run, starting from the
 * default action in SettingsResolved, so handlers steer the outcome by changing that Action. An
 * override that does not call the base method stops its event from being raised.
 */
using System;
using System.Linq;

namespace Infragistics.Controls.Schedules
{
    partial class Project
    {
        #region Events

        #region ActualValuesLostWarning

        /// <summary>
        /// Occurs when a task is not allowed to be moved because it has actual values too.
        /// </summary>
        public event EventHandler<ActualValuesLostWarningEventArgs> ActualValuesLostWarning;

        /// <summary>
        /// Called when a task is not allowed to be moved because it has actual values too.
        /// </summary>
        protected virtual void OnActualValuesLostWarning(ActualValuesLostWarningEventArgs e)
        {
            // Raised with the affected tasks locked; only an Action of Allow lets the pending
            // operation continue.
            this.RaiseEventWithoutDeferRefresh(this.ActualValuesLostWarning, e);
        }
        #endregion ActualValuesLostWarning

        #region DependencyCircularityDetected

        /// <summary>
        /// Occurs when circular dependencies are detected for a task.
        /// </summary>
        public event EventHandler<DependencyCircularityDetectedEventArgs> DependencyCircularityDetected;

        /// <summary>
        /// Called when circular dependencies on a task are detected.
        /// </summary>
        protected virtual void OnDependencyCircularityDetected(DependencyCircularityDetectedEventArgs e)
        {
            // FireDependencyCircularityDetectedEvent removes the dependency only when the Action
            // ends as RemoveDependency.
            this.RaiseEventWithoutDeferRefresh(this.DependencyCircularityDetected, e);
        }
        #endregion DependencyCircularityDetected

        #region MissingResourceWarning

        /// <summary>
        /// Occurs when a task with an assignment to a resource that no longer exists, is scheduled.
        /// </summary>
        public event EventHandler<MissingResourceWarningEventArgs> MissingResourceWarning;

        /// <summary>
        /// Called when a task with an assignment to a resource that no longer exists needs to be scheduled and has no default resource.
        /// </summary>
        protected virtual void OnMissingResourceWarning(MissingResourceWarningEventArgs e)
        {
            // The task is locked while handlers run; the resulting Action decides whether a
            // resource is found or created, a given resource is used, or the assignment is flagged
            // for removal.
            this.RaiseEventWithoutDeferRefresh(this.MissingResourceWarning, e);
        }
        #endregion MissingResourceWarning

        #region TaskCollapsed

        /// <summary>
        /// Occurs when a task is collapsed.
        /// </summary>
        public event EventHandler<ProjectTaskCollapsedEventArgs> TaskCollapsed;

        /// <summary>
        /// Called when a task is collapsed.
        /// </summary>
        protected internal virtual void OnTaskCollapsed(ProjectTaskCollapsedEventArgs e)
        {
            // Protected internal, so it can be raised from within the assembly as well as by
            // subclasses.
            this.RaiseEventWithoutDeferRefresh(this.TaskCollapsed, e);
        }
        #endregion TaskCollapsed

        #region TaskCollapsing

        /// <summary>
        /// Occurs when a task is collapsing.
        /// </summary>
        public event EventHandler<ProjectTaskCollapsingEventArgs> TaskCollapsing;

        /// <summary>
        /// Called when a task is collapsing.
        /// </summary>
        protected internal virtual void OnTaskCollapsing(ProjectTaskCollapsingEventArgs e)
        {
            // Raised through the same helper; the Cancel-style behaviour depends on the event
            // arguments.
            this.RaiseEventWithoutDeferRefresh(this.TaskCollapsing, e);
        }
        #endregion TaskCollapsing

        #region TaskConstraintWarning

        /// <summary>
        /// Occurs when a task's constraint conflicts with a constraint imposed on a parent task.
        /// </summary>
        public event EventHandler<ProjectTaskConstraintWarningEventArgs> TaskConstraintWarning;

        /// <summary>
        /// Called when a task's constraint conflicts with a constraint imposed on a parent task.
        /// </summary>
        protected virtual void OnTaskConstraintWarning(ProjectTaskConstraintWarningEventArgs e)
        {
            // Handlers may change Action, NewConstraintType and NewConstraintDateLocal; an
            // undefined constraint type falls back to the proposed one.
            this.RaiseEventWithoutDeferRefresh(this.TaskConstraintWarning, e);
        }
        #endregion TaskConstraintWarning

        #region TaskDeleted

        /// <summary>
        /// Occurs when a task is deleted.
        /// </summary>
        public event EventHandler<ProjectTaskDeletedEventArgs> TaskDeleted;

        /// <summary>
        /// Called when a task is deleted from the view.
        /// </summary>
        protected internal virtual void OnTaskDeleted(ProjectTaskDeletedEventArgs e)
        {
            // Raised through the same helper as the other task events, with deferred refresh off
            // while handlers run.
            this.RaiseEventWithoutDeferRefresh(this.TaskDeleted, e);
        }
        #endregion TaskDeleted

        #region TaskDeleting
        /// <summary>
        /// Occurs when task or its child tasks are deleted.
        /// </summary>
        public event EventHandler<ProjectTaskDeletingEventArgs> TaskDeleting;

        /// <summary>
        /// Called when a task or its child tasks are deleted.
        /// </summary>
        protected internal virtual void OnTaskDeleting(ProjectTaskDeletingEventArgs e)
        {
            // Protected internal like the other task structure events, so it can be raised from
            // within the assembly.
            this.RaiseEventWithoutDeferRefresh(this.TaskDeleting, e);
        }
        #endregion TaskDeleting

        #region TaskExpanded

        /// <summary>
        /// Occurs when a task is expanded.
        /// </summary>
        public event EventHandler<ProjectTaskExpandedEventArgs> TaskExpanded;

        /// <summary>
        /// Called when a task is expanded.
        /// </summary>
        protected internal virtual void OnTaskExpanded(ProjectTaskExpandedEventArgs e)
        {
            // Protected internal, so it can be raised from within the assembly as well as by
            // subclasses.
            this.RaiseEventWithoutDeferRefresh(this.TaskExpanded, e);
        }
        #endregion TaskExpanded

        #region TaskExpanding

        /// <summary>
        /// Occurs when a task is expanding.
        /// </summary>
        public event EventHandler<ProjectTaskExpandingEventArgs> TaskExpanding;

        /// <summary>
        /// Called when a task is expanding.
        /// </summary>
        protected internal virtual void OnTaskExpanding(ProjectTaskExpandingEventArgs e)
        {
            // Raised through the same helper; handlers run with deferred refresh off.
            this.RaiseEventWithoutDeferRefresh(this.TaskExpanding, e);
        }
        #endregion TaskExpanding

        #region TaskIndented

        /// <summary>
        /// Occurs when tasks are indented.
        /// </summary>
        public event EventHandler<ProjectTaskIndentedEventArgs> TaskIndented;

        /// <summary>
        /// Called when tasks are indented.
        /// </summary>
        protected internal virtual void OnTaskIndented(ProjectTaskIndentedEventArgs e)
        {
            // Protected internal, so it can be raised from within the assembly.
            this.RaiseEventWithoutDeferRefresh(this.TaskIndented, e);
        }
        #endregion TaskIndented

        #region TaskIndenting

        /// <summary>
        /// Occurs when tasks are indenting.
        /// </summary>
        public event EventHandler<ProjectTaskIndentingEventArgs> TaskIndenting;

        /// <summary>
        /// Called when tasks are indenting.
        /// </summary>
        protected internal virtual void OnTaskIndenting(ProjectTaskIndentingEventArgs e)
        {
            // Raised through the same helper as the other task structure events.
            this.RaiseEventWithoutDeferRefresh(this.TaskIndenting, e);
        }
        #endregion TaskIndenting

        #region TaskInNonWorkingDayWarning
        /// <summary>
        /// Occurs when a task's start or end is scheduled to a non-working day.
        /// </summary>
        public event EventHandler<ProjectTaskInNonWorkingDayWarningEventArgs> TaskInNonWorkingDayWarning;

        /// <summary>
        /// Called when a task's start or end is scheduled to a non-working day.
        /// </summary>
        protected virtual void OnTaskInNonWorkingDayWarning(ProjectTaskInNonWorkingDayWarningEventArgs e)
        {
            // An Action of AddExceptionToCalendar adds a one-day working exception, and
            // MoveToWorkingDay shifts the time through the date calculator; any other action stops
            // the operation.
            this.RaiseEventWithoutDeferRefresh(this.TaskInNonWorkingDayWarning, e);
        }
        #endregion TaskInNonWorkingDayWarning

        #region TaskInserted

        /// <summary>
        /// Occurs when a task is inserted.
        /// </summary>
        public event EventHandler<ProjectTaskInsertedEventArgs> TaskInserted;

        /// <summary>
        /// Called when a relative task is inserted.
        /// </summary>
        protected virtual void OnTaskInserted(ProjectTaskInsertedEventArgs e)
        {
            // Raised by InsertTask after the new task is in its parent's list, but never while a
            // load is open.
            this.RaiseEventWithoutDeferRefresh(this.TaskInserted, e);
        }
        #endregion TaskInserted

        #region TaskInserting

        /// <summary>
        /// Occurs when a task is inserting.
        /// </summary>
        public event EventHandler<ProjectTaskInsertingEventArgs> TaskInserting;

        /// <summary>
        /// Called when a relative task is inserting.
        /// </summary>
        protected virtual void OnTaskInserting(ProjectTaskInsertingEventArgs e)
        {
            // Raised by InsertTask before insertion and not during a load; setting Cancel makes
            // InsertTask return null without inserting.
            this.RaiseEventWithoutDeferRefresh(this.TaskInserting, e);
        }
        #endregion TaskInserting

        #region TaskOutdented

        /// <summary>
        /// Occurs when tasks are outdented.
        /// </summary>
        public event EventHandler<ProjectTaskOutdentedEventArgs> TaskOutdented;

        /// <summary>
        /// Called when tasks are outdented.
        /// </summary>
        protected internal virtual void OnTaskOutdented(ProjectTaskOutdentedEventArgs e)
        {
            // Protected internal, so it can be raised from within the assembly.
            this.RaiseEventWithoutDeferRefresh(this.TaskOutdented, e);
        }
        #endregion TaskOutdented

        #region TaskOutdenting

        /// <summary>
        /// Occurs when tasks are outdenting.
        /// </summary>
        public event EventHandler<ProjectTaskOutdentingEventArgs> TaskOutdenting;

        /// <summary>
        /// Called when tasks are outdenting.
        /// </summary>
        protected internal virtual void OnTaskOutdenting(ProjectTaskOutdentingEventArgs e)
        {
            // Raised through the same helper as the other task structure events.
            this.RaiseEventWithoutDeferRefresh(this.TaskOutdenting, e);
        }
        #endregion TaskOutdenting

        #region TaskWarning

        /// <summary>
        /// Occurs when any task warning occurs.
        /// </summary>
        public event EventHandler<ProjectTaskWarningEventArgs> TaskWarning;

        /// <summary>
        /// Called when any task warning occurs.
        /// </summary>
        protected virtual void OnTaskWarning(ProjectTaskWarningEventArgs e)
        {
            // Shared by several warning types; the operation continues only if Action ends as
            // Continue.
            this.RaiseEventWithoutDeferRefresh(this.TaskWarning, e);
        }
        #endregion TaskWarning

        #endregion Events
    }
}
