/*
 * Hosts a project view. It keeps the bound Project and the view provider in step with a shared
 * property-change listener, merges their blocking errors into one read-only BlockingError, and
 * shows it through the Error/NoError visual states. The actual provider falls back to a
 * DefaultProjectViewProvider when none is set. A measure panel from MeasureHelper moves between
 * the template root, the project and the view provider as each changes. State checks run through
 * VerifyState, either at once (EndInit) or deferred through a DeferredOperation. Bit flags in a
 * single long track initialization, verification in progress and pending template-panel setup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Base class for control that provides a view of a project, such as <see cref="XamGantt"/>.
	/// </summary>
	[TemplateVisualState(Name = "Error", GroupName = "ErrorStates")]
	[TemplateVisualState(Name = "NoError", GroupName = "ErrorStates")]

	[TemplatePart(Name = ProjectControlBase.PartRootPanel, Type = typeof(Grid))]
	public abstract class ProjectControlBase : Control
	{
		#region Member Variables

		/// <summary>
		/// Name of the Grid template part into which OnApplyTemplate inserts the measure panel.
		/// </summary>
		internal const string PartRootPanel = "RootPanel";

		private Grid _rootPanel;

        /// <summary>
        /// Built in the constructor around VerifyState; QueueAsyncVerification starts it and
        /// VerifyState cancels it, so a direct call replaces any pending deferred run.
        /// </summary>
        private DeferredOperation _deferredValidationOperation;
		/// <summary>
		/// Shared listener for the project, the resolved view provider and the time zone provider;
		/// its changes come back through OnSubObjectPropertyChanged.
		/// </summary>
		private PropertyChangeListener<ProjectControlBase> _listener;
		private InternalFlags _flags;
		private MeasureHelper _measureHelper;
		/// <summary>
		/// Mirror of the ViewProviderResolved dependency property, set only in
		/// OnViewProviderResolvedChanged; the getter and AggregateBlockingErrors read this field
		/// rather than the property.
		/// </summary>
		private ProjectViewProviderBase _viewProviderResolved;
		/// <summary>
		/// Mirror of the Project dependency property, updated in OnProjectChanged before derived
		/// code runs, so OnSubObjectPropertyChanged can match incoming notifications against it.
		/// </summary>
		private Project _project;
		/// <summary>
		/// Holds the hooked time zone provider; the constructor sets it to the default provider, so
		/// it is non-null from then on.
		/// </summary>
		private TimeZoneInfoProvider _timeZoneInfoProviderResolved;

		#endregion // Member Variables

		#region Properties

		#region Public Properties

		#region BlockingError

		/// <summary>
		/// Read-only: only AggregateBlockingErrors sets or clears it, and each change refreshes the
		/// visual state through OnBlockingErrorChanged.
		/// </summary>
		private static readonly DependencyPropertyKey BlockingErrorPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("BlockingError",
			typeof(DataErrorInfo), typeof(ProjectControlBase), null, new PropertyChangedCallback(OnBlockingErrorChanged));

		/// <summary>
		/// Identifies the read-only <see cref="BlockingError"/> dependency property
		/// </summary>
		public static readonly DependencyProperty BlockingErrorProperty = BlockingErrorPropertyKey.DependencyProperty;

		/// <summary>
		/// Returns the error that prevents the control from displaying the project, if any.
		/// </summary>
		public DataErrorInfo BlockingError
		{
			get
			{
				return (DataErrorInfo)this.GetValue(ProjectControlBase.BlockingErrorProperty);
			}
			private set
			{
				this.SetValue(ProjectControlBase.BlockingErrorPropertyKey, value);
			}
		}

		#endregion // BlockingError

		#region IsTouchSupportEnabled

		/// <summary>
		/// Identifies the <see cref="IsTouchSupportEnabled"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsTouchSupportEnabledProperty = DependencyPropertyUtilities.Register("IsTouchSupportEnabled",
			typeof(bool), typeof(ProjectControlBase),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.TrueBox, new PropertyChangedCallback(OnIsTouchSupportEnabledChanged))
			);

		/// <summary>
		/// Returns or sets whether touch support is enabled for the control.
		/// </summary>
		public bool IsTouchSupportEnabled
		{
			get
			{
				return (bool)this.GetValue(ProjectControlBase.IsTouchSupportEnabledProperty);
			}
			set
			{
				this.SetValue(ProjectControlBase.IsTouchSupportEnabledProperty, value);
			}
		}

		#endregion // IsTouchSupportEnabled

		#region Project

		/// <summary>
		/// Identifies the <see cref="Project"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ProjectProperty = DependencyPropertyUtilities.Register("Project",
			typeof(Project), typeof(ProjectControlBase),
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnProjectChanged))
			);

		/// <summary>
		/// Returns or sets the project displayed by the control.
		/// </summary>
		public Project Project
		{
			get
			{
				return (Project)this.GetValue(ProjectControlBase.ProjectProperty);
			}
			set
			{
				this.SetValue(ProjectControlBase.ProjectProperty, value);
			}
		}

		#endregion // Project

		#region ViewProvider

		/// <summary>
		/// Identifies the <see cref="ViewProvider"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ViewProviderProperty = DependencyPropertyUtilities.Register("ViewProvider",
			typeof(ProjectViewProviderBase), typeof(ProjectControlBase),
			DependencyPropertyUtilities.CreateMetadata(null, new PropertyChangedCallback(OnViewProviderChanged))
			);

		/// <summary>
		/// Returns or sets the object that provides the views of the project.
		/// </summary>
		public ProjectViewProviderBase ViewProvider
		{
			get
			{
				return (ProjectViewProviderBase)this.GetValue(ProjectControlBase.ViewProviderProperty);
			}
			set
			{
				this.SetValue(ProjectControlBase.ViewProviderProperty, value);
			}
		}

		#endregion // ViewProvider

		#region ViewProviderResolved

		/// <summary>
		/// Holds the provider in use: either the ViewProvider value, or a
		/// DefaultProjectViewProvider created by VerifyViewProviderResolved when ViewProvider has
		/// no non-null local value.
		/// </summary>
		private static readonly DependencyPropertyKey ViewProviderResolvedPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ViewProviderResolved",
			typeof(ProjectViewProviderBase), typeof(ProjectControlBase), null, new PropertyChangedCallback(OnViewProviderResolvedChanged));

		/// <summary>
		/// Identifies the read-only <see cref="ViewProviderResolved"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ViewProviderResolvedProperty = ViewProviderResolvedPropertyKey.DependencyProperty;

		/// <summary>
		/// Returns the view provider actually used by the control.
		/// </summary>
		[Browsable(false)]
		public ProjectViewProviderBase ViewProviderResolved
		{
			get
			{
				// Resolves lazily, so the first read can create and install the default provider.
				// This raises the property-changed callback, which fills _viewProviderResolved
				// before it is returned.
				if (_viewProviderResolved == null)
				{
					this.VerifyViewProviderResolved();
				}

				return _viewProviderResolved;
			}
			private set
			{
				this.SetValue(ProjectControlBase.ViewProviderResolvedPropertyKey, value);
			}
		}

		#endregion // ViewProviderResolved

		#endregion // Public Properties

		#region IsInitializing

		internal bool IsInitializing
		{
			get
			{
				return this.GetFlag(InternalFlags.IsInitializing);
			}
		}

		#endregion //IsInitializing

		#region IsVerifyingState

		internal bool IsVerifyingState
		{
			get
			{
				return this.GetFlag(InternalFlags.IsVerifyingState);
			}
		}

		#endregion // IsVerifyingState

		#region IsVerifyStateNeeded

		internal virtual bool IsVerifyStateNeeded
		{
			get
			{
				// AllVerifyStateFlags is zero, so this test is always false here; derived classes
				// that override this property decide whether VerifyState schedules another
				// deferred pass.
				return this.GetFlag(InternalFlags.AllVerifyStateFlags);
			}
		}

		#endregion // IsVerifyStateNeeded

		#region Listener

		internal IPropertyChangeListener Listener
		{
			get
			{
				return _listener;
			}
		}

		#endregion // Listener

		#region MeasureHelper

		internal MeasureHelper MeasureHelper
		{
			get
			{
				return _measureHelper;
			}
		}

		#endregion // MeasureHelper

		#region ShouldQueueTouchActions

		internal abstract bool ShouldQueueTouchActions
		{
			get;
		}

		#endregion // ShouldQueueTouchActions

		#region TimeZoneInfoProviderResolved

		internal TimeZoneInfoProvider TimeZoneInfoProviderResolved
		{
			get
			{
				// Falls back to the default provider on reads, so callers never get null.
				return _timeZoneInfoProviderResolved ?? TimeZoneInfoProvider.DefaultProvider;
			}
			private set
			{
				// Null is swapped for the default provider before hooking. If the field already
				// holds the default, passing null still triggers a re-hook and a change
				// notification.
				if (value != _timeZoneInfoProviderResolved)
				{
					ScheduleUtilities.ManageListenerHelper(ref _timeZoneInfoProviderResolved, value ?? TimeZoneInfoProvider.DefaultProvider, _listener, true);
					// Announces the change through the same listener, so it goes through
					// OnSubObjectPropertyChanged like changes from sub-objects.
					_listener.OnPropertyValueChanged(this, "TimeZoneInfoProviderResolved", null);
				}
			}
		}

		#endregion // TimeZoneInfoProviderResolved

		#endregion // Properties

		#region Constructor

		internal ProjectControlBase()
		{
			// The listener must exist before the TimeZoneInfoProviderResolved assignment below,
			// because that setter hooks into and notifies through _listener.
			_listener = new PropertyChangeListener<ProjectControlBase>(this, ProjectControlBase.OnSubObjectPropertyChanged, false);
            _deferredValidationOperation = new DeferredOperation(this.VerifyState);
			// MeasureHelper reports item extents back through the virtual SetTemplateItemExtent,
			// so derived overrides receive them.
			_measureHelper = new MeasureHelper(this.SetTemplateItemExtent);

			this.TimeZoneInfoProviderResolved = TimeZoneInfoProvider.DefaultProvider;
		}

		#endregion // Constructor

		#region Methods

		#region Public Methods

		#region BeginInit

		/// <summary>
		/// Called when the initialization of the control begins.
		/// </summary>
		public override void BeginInit()
		{
			base.BeginInit();

			// Marks initialization in progress; EndInit clears it and then runs VerifyState
			// synchronously.
			this.SetFlag(InternalFlags.IsInitializing, true);
		}

		#endregion // BeginInit

		#region EndInit

		/// <summary>
		/// Called when the initialization of the control ends.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();

			this.SetFlag(InternalFlags.IsInitializing, false);
			// Runs verification at once rather than deferred, so the view provider is resolved as
			// soon as initialization completes.
			this.VerifyState();
		}

		#endregion // EndInit

		#region OnApplyTemplate

		/// <summary>
		/// Called when applying a control template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Passes false for the old root panel, as the property callbacks do for old values,
			// before the new template part is looked up.
			PresentationUtilities.ReparentElement(_rootPanel, this._measureHelper.Panel, false);
			Grid originalPanel = _rootPanel;

			_rootPanel = this.GetTemplateChild(PartRootPanel) as Grid;

			// The measure panel is created once and reused across template changes, so items
			// already measured survive a re-template.
			if (null == _measureHelper.Panel)
			{
				_measureHelper.Panel = new MeasurePanel();
			}

			if (null != _rootPanel)
			{
				// Inserted at index 0 so the measure panel is the first child of the root grid.
				_rootPanel.Children.Insert(0, _measureHelper.Panel); 
			}

			// Template items are set up only when the helper has none yet; a re-template with
			// existing items skips this.
			if (_measureHelper.TemplateItemCount == 0)
			{
				this.InitializeTemplatePanel();
			}

			// Passes true for the current project, pairing the measure panel with it as
			// OnProjectChanged does for a new value.
			PresentationUtilities.ReparentElement(this._measureHelper.Panel, this.Project, true);

			this.OnRootPanelChanged(originalPanel, _rootPanel);
			// No transitions on template application, so the initial Error/NoError state appears
			// immediately.
			this.ChangeVisualState(false);
		} 

		#endregion // OnApplyTemplate

		#endregion // Public Methods

		#region Internal Methods

		#region ChangeVisualState


		internal virtual void ChangeVisualState(bool useTransitions)
		{
			// only two visual states for now, so don't waste time calling VSM for other circumstances
			if (null != this.BlockingError)
			{
				VisualStateManager.GoToState(this, "Error", useTransitions);
			}
			else
			{
				VisualStateManager.GoToState(this, "NoError", useTransitions);
			}
		} 
		#endregion // ChangeVisualState

		#region EnqueueTouchAction

		internal abstract void EnqueueTouchAction(Action<ScrollInfoTouchAction> action);

		#endregion // EnqueueTouchAction

		#region GetScrollModeFromPoint

		/// <summary>
		/// Default allows scrolling in both directions from any point; derived controls may
		/// restrict it per element.
		/// </summary>
		internal virtual TouchScrollMode GetScrollModeFromPoint(FrameworkElement scrollAreaElement, Point point, UIElement elementDirectlyOver)
		{
			return TouchScrollMode.Both;
		}

		#endregion // GetScrollModeFromPoint

		#region InitializeTemplatePanel

		internal virtual void InitializeTemplatePanel()
		{
			// nothing here, but can be overridden in derived classes
		}

		#endregion // InitializeTemplatePanel

		#region NotifyListenersHelper

		internal void NotifyListenersHelper(DependencyPropertyChangedEventArgs e,
			bool hookIntoNewSubObject, bool useWeakReferenceHook)
		{
			// Forwards to the shared helper with this control's listener; OnProjectChanged passes
			// false for both options.
			ScheduleUtilities.NotifyListenersHelper(this, e, this._listener, hookIntoNewSubObject, useWeakReferenceHook);
		}

		#endregion // NotifyListenersHelper

		#region OnProjectChanged

		internal abstract void OnProjectChanged(Project oldValue, Project newValue); 
		#endregion // OnProjectChanged

		#region OnViewProviderChanged

		internal virtual void OnViewProviderChanged()
		{
			// nothing here, but can be overridden in derived classes
		}

		#endregion // OnViewProviderChanged

		#region OnRootPanelChanged

		internal virtual void OnRootPanelChanged(Grid oldValue, Grid newValue)
		{
			// nothing here, but can be overridden in derived classes
		}

		#endregion // OnRootPanelChanged

		#region OnSubObjectPropertyChanged

		internal virtual void OnSubObjectPropertyChanged(object dataItem, string propertyName, object extraInfo)
		{
			// Three sources are told apart by reference: the control itself, the current _project,
			// and the resolved view provider. Any other sender or property name is ignored here.
			if (dataItem == this)
			{
				switch (propertyName)
				{
					case "Project":
						{
							// Copies the new project's time zone provider, or null without a
							// project; the setter turns null into the default provider.
							this.TimeZoneInfoProviderResolved = this._project != null ? this._project.TimeZoneInfoProviderResolved : null;
							this.AggregateBlockingErrors();
							break;
						}
					case "ViewProvider":
						{
							this.AggregateBlockingErrors();
							break;
						}
				}
			}
			else if (dataItem == this._project)
			{
				switch (propertyName)
				{
					case "BlockingError":
						{
							this.AggregateBlockingErrors();
							break;
						}
					case "TimeZoneInfoProviderResolved":
						{
							// Only reached when dataItem equals _project, so _project is non-null
							// here.
							this.TimeZoneInfoProviderResolved = this._project.TimeZoneInfoProviderResolved;
							break;
						}
				}
			}
			else if (dataItem == this.ViewProviderResolved)
			{
				// Reading ViewProviderResolved here can create the default provider, which happens
				// before the comparison is made.
				if ("BlockingError" == propertyName)
				{
					this.AggregateBlockingErrors();
				}
			}
		}

		#endregion // OnSubObjectPropertyChanged

		#region QueueAsyncVerification

		internal void QueueAsyncVerification()
		{
			// Skipped while VerifyState is running; work requested then is caught by the
			// IsVerifyStateNeeded check at the end of VerifyState.
			if (!this.IsVerifyingState)
			{
                _deferredValidationOperation.StartAsyncOperation();
			}
		}

		#endregion //  QueueAsyncVerification

		#region SetTemplateItemExtent

		internal virtual void SetTemplateItemExtent(object itemId, double value)
		{
			// nothing here, but can be overridden in derived classes
		}

		#endregion // SetTemplateItemExtent

		#region UpdateVisualState

		internal void UpdateVisualState()
		{
			this.ChangeVisualState(true);
		}
		#endregion // UpdateVisualState

		#region VerifyState

		internal void VerifyState()
		{
            _deferredValidationOperation.CancelPendingOperation();

			// The previous flag value is saved and restored rather than cleared, so a nested
			// VerifyState call does not end the outer one's verifying state early.
			bool oldIsVerifyingState = this.IsVerifyingState;

			this.SetFlag(InternalFlags.IsVerifyingState, true);

			try
			{
				this.VerifyStateOverride(); 
			}
			finally
			{
				// Restored in finally so an exception from VerifyStateOverride cannot leave the
				// flag set, which would block QueueAsyncVerification permanently.
				this.SetFlag(InternalFlags.IsVerifyingState, oldIsVerifyingState);
			}

			// calling VerifyStateOverride may implicitly invoke DF_UI_Priority operation through PropertyChange, so check again
			if (this.IsVerifyStateNeeded)
			{
                _deferredValidationOperation.StartAsyncOperation();
			}
		}

		#endregion // VerifyState

		#region VerifyStateOverride

		internal virtual void VerifyStateOverride()
		{
			// The flag is cleared before InitializeTemplatePanel runs, so the setup runs at most
			// once per time the flag is set.
			if (this.GetFlag(InternalFlags.InitializeTemplatePanel))
			{
				this.SetFlag(InternalFlags.InitializeTemplatePanel, false);

				// Needs a measure panel, which exists only after OnApplyTemplate, and is skipped
				// if template items were already created.
				if (this._measureHelper.Panel != null && this._measureHelper.TemplateItemCount == 0)
				{
					this.InitializeTemplatePanel();
				}
			}

			// Runs last so the default provider exists whenever verification finishes.
			this.VerifyViewProviderResolved(); 
		}

		#endregion // VerifyStateOverride

		#endregion Internal Methods

		#region Private Methods

		#region AggregateBlockingErrors

		private void AggregateBlockingErrors()
		{
			// Capacity two: at most one error from the project and one from the view provider.
			List<DataErrorInfo> errorList = new List<DataErrorInfo>(2);

			DataErrorInfo blockingError = this._project != null ? this._project.BlockingError : null;
			if (blockingError != null)
			{
				errorList.Add(blockingError);
			}

			DataErrorInfo viewProviderError = this._viewProviderResolved != null ? this._viewProviderResolved.BlockingError : null;
			if (viewProviderError != null)
			{
				errorList.Add(viewProviderError);
			}

			// Example: only the project has an error, so the list holds one entry and
			// BlockingError becomes CreateFromList of that single entry. With none, the value is
			// cleared rather than set to null.
			if (errorList.Count == 0)
			{
				this.ClearValue(ProjectControlBase.BlockingErrorPropertyKey);
			}
			else
			{
				this.BlockingError = DataErrorInfo.CreateFromList(errorList);
			}
		}

		#endregion // AggregateBlockingErrors

		#region OnBlockingErrorChanged

		private static void OnBlockingErrorChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			ProjectControlBase ctrl = target as ProjectControlBase;

			// Uses transitions, unlike the template-time call.
			ctrl.UpdateVisualState();
		}

		#endregion // OnBlockingErrorChanged

		#region OnIsTouchSupportEnabledChanged

		private static void OnIsTouchSupportEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectControlBase ctrl = (ProjectControlBase)d;
			ctrl.OnIsTouchSupportEnabledChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		internal virtual void OnIsTouchSupportEnabledChanged(bool oldValue, bool newValue)
		{
		}

		#endregion // OnIsTouchSupportEnabledChanged

		#region OnProjectChanged

		private static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectControlBase ctrl = (ProjectControlBase)d;
			Project oldValue = e.OldValue as Project;
			Project newValue = e.NewValue as Project;

			// _project is updated before the measure panel moves and before the derived
			// OnProjectChanged runs, so those steps see the new project.
			ScheduleUtilities.ManageListenerHelper(ref ctrl._project, newValue, ctrl._listener, true);

            // The measure panel is passed with false for the outgoing project and true for the
            // incoming one; either project may be null.
            PresentationUtilities.ReparentElement(ctrl.MeasureHelper.Panel, oldValue, false);
            PresentationUtilities.ReparentElement(ctrl.MeasureHelper.Panel, newValue, true);
			ctrl.OnProjectChanged(oldValue, newValue);

			ctrl.NotifyListenersHelper(e, false, false);
		}

		#endregion // OnProjectChanged

		#region OnSubObjectPropertyChanged

		private static void OnSubObjectPropertyChanged(ProjectControlBase owner, object dataItem, string propertyName, object extraInfo)
		{
			owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
		}

		#endregion // OnSubObjectPropertyChanged

		#region OnViewProviderChanged

		private static void OnViewProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectControlBase ctrl = (ProjectControlBase)d;
			ProjectViewProviderBase oldValue = e.OldValue as ProjectViewProviderBase;
			ProjectViewProviderBase newValue = e.NewValue as ProjectViewProviderBase;

            PresentationUtilities.ReparentElement(ctrl.MeasureHelper.Panel, oldValue, false);
            PresentationUtilities.ReparentElement(ctrl.MeasureHelper.Panel, newValue, true);
			// Setting null here clears the resolved provider; the next ViewProviderResolved read
			// or VerifyState then finds a null local value and installs a
			// DefaultProjectViewProvider.
			ctrl.ViewProviderResolved = newValue;
		}

		#endregion // OnViewProviderChanged

		#region OnViewProviderResolvedChanged

		private static void OnViewProviderResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectControlBase ctrl = d as ProjectControlBase;
			ProjectViewProviderBase newValue = e.NewValue as ProjectViewProviderBase;

			// Moves the listener hook from the old provider to the new one and updates the field
			// before derived code is notified.
			ScheduleUtilities.ManageListenerHelper(ref ctrl._viewProviderResolved, newValue, ctrl._listener, true);
			ctrl.OnViewProviderChanged();
		}

		#endregion // OnViewProviderResolvedChanged

		#region GetFlag

		private bool GetFlag(InternalFlags flag)
		{
			return (_flags & flag) != 0;
		}

		#endregion // GetFlag

		#region QueueInvalidation

		private void QueueInvalidation(InternalFlags flag)
		{
			// Only acts when some bit of the flag is not yet set, so repeated requests queue
			// verification once until the bits are cleared.
			if ((_flags & flag) != flag)
			{
				SetFlag(flag, true);
				this.QueueAsyncVerification();
			}
		} 
		#endregion // QueueInvalidation

		#region SetFlag

		private void SetFlag(InternalFlags flag, bool set)
		{
			if (set)
			{
				_flags |= flag;
			}
			else
			{
				_flags &= ~flag;
			}
		}

		#endregion // SetFlag

		#region VerifyViewProviderResolved

		private void VerifyViewProviderResolved()
		{
			if (_viewProviderResolved != null)
				return;

			object value = ReadLocalValue(ViewProviderProperty);
			// A non-null local ViewProvider means a provider is assigned, so no default is
			// created. An unset value or an explicit null falls through to the default.
			if (value != null && value != DependencyProperty.UnsetValue)
				return;

			this.ViewProviderResolved = new DefaultProjectViewProvider();
		}

		#endregion // VerifyViewProviderResolved

		#endregion // Private Methods

		#endregion Methods

		#region InternalFlags enum

		[Flags]
		private enum InternalFlags : long
		{
			/// <summary>
			/// Flags occupy bits 32 to 34 of the long; GetFlag reports true if any bit of the
			/// requested value is set.
			/// </summary>
			IsInitializing = 1L << 32,
			IsVerifyingState = 1L << 33,
			InitializeTemplatePanel = 1L << 34,

			/// <summary>
			/// Zero, so GetFlag(AllVerifyStateFlags) always returns false.
			/// </summary>
			AllVerifyStateFlags = 0L,
		}

		#endregion // InternalFlags enum
	}
}
