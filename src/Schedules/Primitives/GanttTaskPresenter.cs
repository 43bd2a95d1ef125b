/*
 * Holds the bar logic shared by the normal, summary and milestone presenters. Five read-only
 * visibility properties describe which parts of a task bar are shown, and they are recomputed
 * whenever the task's state flags change. OnTaskStatesChanged maps the ProjectTaskStates flags
 * onto the left shape, the right shape and the middle bar. It picks one rule set for each case:
 * pure placeholders, milestones, summaries, inactive or automatic tasks, and active manually
 * scheduled tasks. Templates read the public identifiers, but writes go through private keys, so
 * only this class can change the values, or, for the two link properties, code elsewhere in the
 * assembly.
 */
using System.Windows;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;
using System.Windows.Controls;
using Infragistics.Collections.Serialization;
using System.Windows.Automation.Peers;
using System.Windows.Automation;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Abstract base class for a task presenter.
	/// </summary>
	public abstract class GanttTaskPresenter : GanttTaskPresenterBase
	{
		#region Member Variables

		/// <summary>
		/// Each key is the only handle that can write its read-only property. The public Property
		/// fields below are taken from these keys in the static constructor, so each key and its
		/// identifier always refer to the same registration.
		/// </summary>
		private static readonly DependencyPropertyKey ComputedFinishLinkVisibilityPropertyKey;
		private static readonly DependencyPropertyKey ComputedLeftShapeVisibilityPropertyKey;
		private static readonly DependencyPropertyKey ComputedMiddleBarVisibilityPropertyKey;
		private static readonly DependencyPropertyKey ComputedRightShapeVisibilityPropertyKey;
		private static readonly DependencyPropertyKey ComputedStartLinkVisibilityPropertyKey;
		#endregion //Member Variables

		#region Properties

		#region Public Properties

		#region ComputedFinishLinkVisibility

		/// <summary>
		/// Identifies the <see cref="ComputedFinishLinkVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ComputedFinishLinkVisibilityProperty;
		

		/// <summary>
		/// Gets the <see cref="Visibility"/> of the link line used between a task and a predecessor of its <i>FinishDate</i>.
		/// </summary>
		/// <seealso cref="ComputedStartLinkVisibilityProperty"/>
		/// <seealso cref="ComputedRightShapeVisibilityProperty"/>
		/// <seealso cref="ComputedLeftShapeVisibilityProperty"/>
		/// <seealso cref="ComputedMiddleBarVisibilityProperty"/>
		public Visibility ComputedFinishLinkVisibility
		{
			get
			{
				return (Visibility)this.GetValue(GanttTaskPresenter.ComputedFinishLinkVisibilityProperty);
			}
			// The two link visibilities have internal setters, unlike the three shape properties,
			// and OnTaskStatesChanged never writes them. Their value therefore comes from other
			// code in the assembly, or stays at the Collapsed default.
			internal set
			{
				this.SetValue(GanttTaskPresenter.ComputedFinishLinkVisibilityPropertyKey, value);
			}
		}
		#endregion //ComputedFinishLinkVisibility

		#region ComputedLeftShapeVisibility

		/// <summary>
		/// Identifies the <see cref="ComputedLeftShapeVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ComputedLeftShapeVisibilityProperty;
		

		/// <summary>
		/// Gets the <see cref="Visibility"/> of the left shape.
		/// </summary>
		/// <seealso cref="ComputedStartLinkVisibilityProperty"/>
		/// <seealso cref="ComputedRightShapeVisibilityProperty"/>
		/// <seealso cref="ComputedFinishLinkVisibilityProperty"/>
		/// <seealso cref="ComputedMiddleBarVisibilityProperty"/>
		public Visibility ComputedLeftShapeVisibility
		{
			get
			{
				return (Visibility)this.GetValue(GanttTaskPresenter.ComputedLeftShapeVisibilityProperty);
			}
			// Only code in this class can write this value, and OnTaskStatesChanged writes it
			// through the key directly.
			private set
			{
				this.SetValue(GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey, value);
			}
		}
		#endregion //ComputedLeftShapeVisibility

		#region ComputedMiddleBarVisibility

		/// <summary>
		/// Identifies the <see cref="ComputedMiddleBarVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ComputedMiddleBarVisibilityProperty;
		

		/// <summary>
		/// Gets the <see cref="Visibility"/> of the bar displayed betwee task start and finish.
		/// </summary>
		/// <seealso cref="ComputedStartLinkVisibilityProperty"/>
		/// <seealso cref="ComputedRightShapeVisibilityProperty"/>
		/// <seealso cref="ComputedLeftShapeVisibilityProperty"/>
		/// <seealso cref="ComputedFinishLinkVisibilityProperty"/>
		public Visibility ComputedMiddleBarVisibility
		{
			get
			{
				return (Visibility)this.GetValue(GanttTaskPresenter.ComputedMiddleBarVisibilityProperty);
			}
			private set
			{
				this.SetValue(GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey, value);
			}
		}
		#endregion //ComputedMiddleBarVisibility

		#region ComputedRightShapeVisibility

		/// <summary>
		/// Identifies the <see cref="ComputedRightShapeVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ComputedRightShapeVisibilityProperty;
		

		/// <summary>
		/// Gets the <see cref="Visibility"/> of the right shape.
		/// </summary>
		/// <seealso cref="ComputedStartLinkVisibilityProperty"/>
		/// <seealso cref="ComputedLeftShapeVisibilityProperty"/>
		/// <seealso cref="ComputedFinishLinkVisibilityProperty"/>
		/// <seealso cref="ComputedMiddleBarVisibilityProperty"/>
		public Visibility ComputedRightShapeVisibility
		{
			get
			{
				return (Visibility)this.GetValue(GanttTaskPresenter.ComputedRightShapeVisibilityProperty);
			}
			private set
			{
				this.SetValue(GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey, value);
			}
		}
		#endregion //ComputedRightShapeVisibility

		#region ComputedStartLinkVisibility

		/// <summary>
		/// Identifies the <see cref="ComputedStartLinkVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ComputedStartLinkVisibilityProperty;
		

		/// <summary>
		/// Gets the <see cref="Visibility"/> of the link line used between a task and a predecessor of its <i>StartDate</i>.
		/// </summary>
		/// <seealso cref="ComputedRightShapeVisibilityProperty"/>
		/// <seealso cref="ComputedLeftShapeVisibilityProperty"/>
		/// <seealso cref="ComputedFinishLinkVisibilityProperty"/>
		/// <seealso cref="ComputedMiddleBarVisibilityProperty"/>
		public Visibility ComputedStartLinkVisibility
		{
			get
			{
				return (Visibility)this.GetValue(GanttTaskPresenter.ComputedStartLinkVisibilityProperty);
			}
			internal set
			{
				this.SetValue(GanttTaskPresenter.ComputedStartLinkVisibilityPropertyKey, value);
			}
		}
		#endregion //ComputedStartLinkVisibility

		#endregion //Public Properties

		#endregion //Properties

		#region Constructor

		/// <summary>
		/// Registers each read-only property and then copies the key's DependencyProperty into the
		/// public field; the key must be assigned first because the public field reads it. Every
		/// part defaults to Collapsed except the middle bar, so a presenter whose values are all
		/// cleared shows just the bar.
		/// </summary>
		static GanttTaskPresenter()
		{
			GanttTaskPresenter.ComputedFinishLinkVisibilityPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ComputedFinishLinkVisibility", typeof(Visibility), typeof(GanttTaskPresenter),
				KnownBoxes.VisibilityCollapsedBox, null);
			GanttTaskPresenter.ComputedFinishLinkVisibilityProperty = GanttTaskPresenter.ComputedFinishLinkVisibilityPropertyKey.DependencyProperty;
			GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ComputedLeftShapeVisibility", typeof(Visibility), typeof(GanttTaskPresenter),
				KnownBoxes.VisibilityCollapsedBox, null);
			GanttTaskPresenter.ComputedLeftShapeVisibilityProperty = GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey.DependencyProperty;
			GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ComputedMiddleBarVisibility", typeof(Visibility), typeof(GanttTaskPresenter),
				KnownBoxes.VisibilityVisibleBox, null);
			GanttTaskPresenter.ComputedMiddleBarVisibilityProperty = GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey.DependencyProperty;
			GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ComputedRightShapeVisibility", typeof(Visibility), typeof(GanttTaskPresenter),
				KnownBoxes.VisibilityCollapsedBox, null);
			GanttTaskPresenter.ComputedRightShapeVisibilityProperty = GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey.DependencyProperty;
			GanttTaskPresenter.ComputedStartLinkVisibilityPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ComputedStartLinkVisibility", typeof(Visibility), typeof(GanttTaskPresenter),
				KnownBoxes.VisibilityCollapsedBox, null);
			GanttTaskPresenter.ComputedStartLinkVisibilityProperty = GanttTaskPresenter.ComputedStartLinkVisibilityPropertyKey.DependencyProperty;
		}

		/// <summary>
		/// The constructor is internal, so only types in this assembly, such as the normal, summary
		/// and milestone presenters, can derive from this abstract class.
		/// </summary>
		internal GanttTaskPresenter()
			: base()
		{
		} 
		#endregion //Constructor

        #region Base class overrides

        /// <summary>
        /// Supplies the resource identifier for the automation name of a task bar; the progress and
        /// slack presenters return their own identifiers.
        /// </summary>
        internal override string DefaultAutomationNameResourceId
        {
            get
            {
                return "DefaultTaskBarAutomationName_Task";
            }
        }
        #endregion //Base class overrides	

        #region Methods

        #region Private Methods

        /// <summary>
        /// Recomputes the shape and bar visibilities from the new flags; oldValue is not used here
        /// and is only passed on to the base. The branches are tried in order and the first match
        /// wins, so a flag combination that fits several rules is handled by the earliest one.
        /// </summary>
        internal override void OnTaskStatesChanged(ProjectTaskStates oldValue, ProjectTaskStates newValue)
		{
			// Matches only when Placeholder is set and none of PlaceholderStart, PlaceholderFinish
			// or PlaceholderDuration is. The value is masked with all four flags and compared to
			// Placeholder alone, so for example Placeholder plus PlaceholderStart gives a
			// different masked value and falls through to the later branches.
			if ((newValue & (ProjectTaskStates.PlaceholderStart | ProjectTaskStates.PlaceholderFinish | ProjectTaskStates.PlaceholderDuration | ProjectTaskStates.Placeholder)) == ProjectTaskStates.Placeholder)
			{
				// Clearing the two shapes returns them to their Collapsed default, and the middle
				// bar is then collapsed explicitly, so a pure placeholder draws no bar parts at
				// all.
				this.ClearValue(GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey);
				this.ClearValue(GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey);
				this.SetValue(GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey, KnownBoxes.VisibilityCollapsedBox);
			}
			else if ((newValue & ProjectTaskStates.Milestone) != 0 && this is GanttMilestoneTaskPresenter)
			{
				// Applies only when the presenter really is a milestone presenter; a normal or
				// summary presenter that carries the Milestone flag falls through. A milestone
				// shows one shape: with PlaceholderStart set, the left shape is visible and the
				// right is collapsed; otherwise the right shape is visible. The middle bar is
				// always collapsed.
				this.SetValue(GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey, (newValue & ProjectTaskStates.PlaceholderStart) != 0 ? KnownBoxes.VisibilityVisibleBox : KnownBoxes.VisibilityCollapsedBox);
				this.SetValue(GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey, (newValue & ProjectTaskStates.PlaceholderStart) != 0 ? KnownBoxes.VisibilityCollapsedBox : KnownBoxes.VisibilityVisibleBox); 
				this.SetValue(GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey, KnownBoxes.VisibilityCollapsedBox);
			}
			else if ((newValue & ProjectTaskStates.Summary) != 0)
			{
				// For a summary, each part is hidden by the placeholder flags of the other dates.
				// The left shape hides on PlaceholderFinish or PlaceholderDuration, the right on
				// PlaceholderStart or PlaceholderDuration, and the middle bar on PlaceholderStart
				// or PlaceholderFinish. For example, Summary with PlaceholderFinish gives left
				// Collapsed, right Visible and middle Collapsed.
				this.SetValue(GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey, (newValue & (ProjectTaskStates.PlaceholderFinish | ProjectTaskStates.PlaceholderDuration)) != 0 ? KnownBoxes.VisibilityCollapsedBox : KnownBoxes.VisibilityVisibleBox);
				this.SetValue(GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey, (newValue & (ProjectTaskStates.PlaceholderStart | ProjectTaskStates.PlaceholderDuration)) != 0 ? KnownBoxes.VisibilityCollapsedBox : KnownBoxes.VisibilityVisibleBox);
				this.SetValue(GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey, (newValue & (ProjectTaskStates.PlaceholderStart | ProjectTaskStates.PlaceholderFinish)) != 0 ? KnownBoxes.VisibilityCollapsedBox : KnownBoxes.VisibilityVisibleBox); 
			}
			else if ((newValue & ProjectTaskStates.PlaceholderDuration) != 0 || (newValue | (ProjectTaskStates.Active | ProjectTaskStates.ManuallyScheduled)) != newValue)
			{
				// Reached when PlaceholderDuration is set, or when Active and ManuallyScheduled
				// are not both present; OR-ing those two flags into newValue changes it exactly
				// when one of them is missing. All three values are cleared to their defaults,
				// which leaves both shapes Collapsed and the middle bar Visible.
				this.ClearValue(GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey);
				this.ClearValue(GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey);
				this.ClearValue(GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey);
			}
			else
			{
				// Only active, manually scheduled tasks without PlaceholderDuration get here. The
				// right shape shows unless PlaceholderStart is set, the left shape shows unless
				// PlaceholderFinish is set, and the middle bar shows only when neither is set. For
				// example, PlaceholderStart alone gives right Collapsed, left Visible and middle
				// Collapsed.
				this.SetValue(GanttTaskPresenter.ComputedRightShapeVisibilityPropertyKey, (newValue & ProjectTaskStates.PlaceholderStart) == 0 ? KnownBoxes.VisibilityVisibleBox : KnownBoxes.VisibilityCollapsedBox);
				this.SetValue(GanttTaskPresenter.ComputedLeftShapeVisibilityPropertyKey, (newValue & ProjectTaskStates.PlaceholderFinish) == 0 ? KnownBoxes.VisibilityVisibleBox : KnownBoxes.VisibilityCollapsedBox);
				this.SetValue(GanttTaskPresenter.ComputedMiddleBarVisibilityPropertyKey, (newValue & (ProjectTaskStates.PlaceholderStart | ProjectTaskStates.PlaceholderFinish)) != 0 ? KnownBoxes.VisibilityCollapsedBox : KnownBoxes.VisibilityVisibleBox);
			}

			// The base handler runs after the three values are written, so anything it triggers
			// already sees the new visibilities.
			base.OnTaskStatesChanged(oldValue, newValue);
		} 
		#endregion //Private Methods

		#region Internal Methods
		#endregion //Internal Methods

		#endregion //Methods
	}
}
