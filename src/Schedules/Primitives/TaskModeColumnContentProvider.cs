/*
 * Displays and edits a task's mode in a grid cell. The display is a single TaskModeDisplayControl,
 * created in the constructor and content-bound once. It picks a template from the provider based
 * on the bound value (true manual, false automatic), the task's active state and its placeholder
 * state. Editing uses a ComboBox of two (bool, template) pairs. The ComboBox is built on first
 * edit and dropped in EditorRemoved. The display control chooses its template lazily at measure
 * time, and changes to content, provider, task or tracked task properties mark it dirty.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	internal class TaskModeColumnContentProvider : ColumnContentProviderBase
	{
		#region Members

		/// <summary>
		/// Ensures the display's content binding is set once, either from ResolveDisplayElement or
		/// later from AdjustDisplayElement.
		/// </summary>
		private bool _bindingSet;
		private TaskModeDisplayControl _display;
		private ComboBox _combo;

		/// <summary>
		/// Per-thread cache of the parsed combo item template, shared by every provider on that
		/// thread.
		/// </summary>
		[ThreadStatic]
		private static DataTemplate _comboItemTemplate;

		#endregion //Members

		#region Constructor

		internal TaskModeColumnContentProvider()
		{
			this._display = new TaskModeDisplayControl();
		}
		#endregion //Constructor

		#region Methods

		#region Public Methods

		#region AdjustDisplayElement

		/// <summary>
		/// The task is refreshed on every adjustment. A binding is attached only if none has been
		/// set yet and one can be resolved for the cell.
		/// </summary>
		public override void AdjustDisplayElement(Cell cell)
		{
			base.AdjustDisplayElement(cell);

			if (this._display != null)
				this._display.Task = cell.Row.Data as ProjectTask;

			if (!this._bindingSet)
			{
				Binding binding = this.ResolveBinding(cell);

				if (binding != null)
				{
					this.VerifyDisplayElement(cell);
					this._display.SetBinding(ContentControl.ContentProperty, binding);
					this._bindingSet = true;
				}
			}
		}
		#endregion //AdjustDisplayElement

		#region EditorRemoved

		/// <summary>
		/// The handler is detached and the binding cleared before the combo is dropped, so the next
		/// edit builds a new combo whose items reflect the task's current active state.
		/// </summary>
		public override void EditorRemoved()
		{
			base.EditorRemoved();

			if (this._combo != null)
			{
				this._combo.SelectionChanged -= OnComboSelectionChanged;
				this._combo.ClearValue(ComboBox.SelectedValueProperty);
				this._combo = null;
			}
		}
		#endregion //EditorRemoved

		#region FocusEditor

		protected internal override void FocusEditor()
		{
			if (this._combo != null)
				this._combo.Focus();
		}
		#endregion //FocusEditor

		#region RemovePaddingDuringEditing

		public override bool RemovePaddingDuringEditing
		{
			get
			{
				return true;
			}
		}
		#endregion //RemovePaddingDuringEditing

		#region ResetContent

		/// <summary>
		/// Drops the display's reference to the row's task before the base reset.
		/// </summary>
		public override void ResetContent()
		{
			if (this._display != null)
				this._display.Task = null;

			base.ResetContent();
		}
		#endregion //ResetContent

		#region ResolveDisplayElement

		public override FrameworkElement ResolveDisplayElement(Cell cell, Binding cellBinding)
		{
			if (cellBinding != null)
			{
				// Provider is assigned before binding so the first template choice has it.
				this.VerifyDisplayElement(cell);
				this._display.SetBinding(ContentControl.ContentProperty, cellBinding);
				this._bindingSet = true;
			}

			this._display.Task = cell.Row.Data as ProjectTask;

			return this._display;
		}
		#endregion //ResolveDisplayElement

		#region ResolveEditorControl

		protected override FrameworkElement ResolveEditorControl(Cell cell, object editorValue, double availableWidth, double availableHeight, Binding editorBinding)
		{
			TaskModeColumn column = cell.Column as TaskModeColumn;

			if (this._combo == null)
			{
				this._combo = new ComboBox();

				// The column comes from an as-cast and is used without a null check, so the cell's
				// column must be a TaskModeColumn.
				ProjectTaskModeResourceProvider provider = column.InfoProviderResolved;
				IProjectTask task = cell.Row.Data as IProjectTask;
				// A row without an IProjectTask is treated as active.
				bool isActive = task == null || task.IsActive;

				this._combo.Items.Add(Tuple.Create<object, object>(KnownBoxes.TrueBox,
					provider[isActive ? ProjectTaskModeResource.EditManuallyScheduled : ProjectTaskModeResource.EditInactiveManuallyScheduled]));
				this._combo.Items.Add(Tuple.Create<object, object>(KnownBoxes.FalseBox,
					provider[isActive ? ProjectTaskModeResource.EditAutomaticallyScheduled : ProjectTaskModeResource.EditInactiveAutomaticallyScheduled]));
				// Item1 holds the boxed bool, so SelectedValue is true for manual, false for
				// automatic, matching the bound value.
				this._combo.SelectedValuePath = "Item1";

				// Parsed from XAML once per thread. Each item is a ContentControl that shows Item1
				// through Item2 as its template, takes Foreground from the enclosing control and
				// uses a bare ContentPresenter.
				if (_comboItemTemplate == null)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("\r\n\t\t\t\t\t\t<DataTemplate" +
						"\r\n\t\t\t\t\t\t\txmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"" +
						"\r\n\t\t\t\t\t\t\txmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
						"\r\n\t\t\t\t\t\t\t<ContentControl " +
						"\r\n\t\t\t\t\t\t\t\tForeground=\"{Binding Path=Foreground, RelativeSource={RelativeSource AncestorType=Control}}\" " +
						"\r\n\t\t\t\t\t\t\t\tContent=\"{Binding Path=Item1}\" " +
						"\r\n\t\t\t\t\t\t\t\tContentTemplate=\"{Binding Path=Item2}\">" +
						"\r\n\t\t\t\t\t\t\t\t<ContentControl.Template>" +
						"\r\n\t\t\t\t\t\t\t\t\t<ControlTemplate TargetType=\"ContentControl\">" +
						"\r\n\t\t\t\t\t\t\t\t\t\t<ContentPresenter />" +
						"\r\n\t\t\t\t\t\t\t\t\t</ControlTemplate>" +
						"\r\n\t\t\t\t\t\t\t\t</ContentControl.Template>" +
						"\r\n\t\t\t\t\t\t\t</ContentControl>" +
						"\r\n\t\t\t\t\t\t</DataTemplate>");

					string xaml = sb.ToString();

					_comboItemTemplate = PresentationUtilities.LoadXaml(xaml) as DataTemplate;
				}

				this._combo.ItemTemplate = _comboItemTemplate;
			}

			SetControlStyle(this._combo, cell.EditorStyleResolved);

			// Detaching during SetBinding keeps the binding's initial value from being reported as
			// a user edit. Removing first also prevents a second subscription when the combo is
			// reused.
			this._combo.SelectionChanged -= OnComboSelectionChanged;
			this._combo.SetBinding(ComboBox.SelectedValueProperty, editorBinding);
			this._combo.SelectionChanged += OnComboSelectionChanged;

			return this._combo;
		}
		#endregion //ResolveEditorControl

		#region ResolveValueFromEditor

		/// <summary>
		/// Requires ResolveEditorControl to have built the combo. Returns the boxed bool of the
		/// selected item, or null with no selection.
		/// </summary>
		public override object ResolveValueFromEditor(Cell cell)
		{
			return this._combo.SelectedValue;
		}
		#endregion //ResolveValueFromEditor

		#endregion //Public Methods

		#region Private Methods

		#region OnComboSelectionChanged

		private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.NotifyEditorValueChanged(this._combo.SelectedValue);
		}
		#endregion //OnComboSelectionChanged

		#region VerifyDisplayElement

		/// <summary>
		/// The display's InfoProvider setter dirties the template only when the provider actually
		/// changes.
		/// </summary>
		private void VerifyDisplayElement(Cell cell)
		{
			TaskModeColumn column = cell.Column as TaskModeColumn;

			this._display.InfoProvider = column.InfoProviderResolved;
		}
		#endregion //VerifyDisplayElement

		#endregion //Private Methods

		#endregion //Methods

		#region TaskModeDisplayControl

		internal class TaskModeDisplayControl : ContentControl
		{
			#region Members

			private ProjectTaskModeResourceProvider _infoProvider;
			private bool _shouldVerifyTemplate;
			private PropertyChangeListener<TaskModeDisplayControl> _listener;
			private ProjectTask _task;

			#endregion //Members

			#region Constructor

			internal TaskModeDisplayControl()
			{
				this._listener = new PropertyChangeListener<TaskModeDisplayControl>(this, OnSubObjectPropChanged, true);
			}
			#endregion //Constructor

			#region Base class overrides

			#region MeasureOverride

			/// <summary>
			/// Any pending template choice is made before the base measure, so the new template is
			/// measured.
			/// </summary>
			protected override Size MeasureOverride(Size constraint)
			{
				this.VerifyTemplate();

				return base.MeasureOverride(constraint);
			}
			#endregion //MeasureOverride

			#region OnContentChanged

			protected override void OnContentChanged(object oldContent, object newContent)
			{
				this.DirtyTemplate();

				base.OnContentChanged(oldContent, newContent);
			}
			#endregion //OnContentChanged

			#endregion //Base class overrides

			#region Properties

			#region InfoProvider

			internal ProjectTaskModeResourceProvider InfoProvider
			{
				get
				{
					return this._infoProvider;
				}
				set
				{
					if (value != this._infoProvider)
					{
						this._infoProvider = value;
						this.DirtyTemplate();
					}
				}
			}
			#endregion //InfoProvider

			#region Task

			internal ProjectTask Task
			{
				get
				{
					return this._task;
				}
				set
				{
					if (value != this._task)
					{
						// The helper assigns the new task into _task by ref, together with the
						// listener.
						ScheduleUtilities.ManageListenerHelper<ProjectTask>(ref this._task, value, this._listener, true);
						this.DirtyTemplate();
					}
				}
			}
			#endregion //Task

			#endregion //Properties

			#region Methods

			#region DirtyTemplate

			/// <summary>
			/// Defers the template choice to the next measure, so several changes in a row cost one
			/// lookup.
			/// </summary>
			private void DirtyTemplate()
			{
				this._shouldVerifyTemplate = true;
				this.InvalidateMeasure();
			}
			#endregion //DirtyTemplate

			#region OnSubObjectPropChanged

			/// <summary>
			/// Only these five property names on an IProjectTask cause a recheck. Other properties
			/// are ignored.
			/// </summary>
			private static void OnSubObjectPropChanged(TaskModeDisplayControl owner, object dataItem, string property, object extraInfo)
			{
				if (dataItem is IProjectTask)
				{
					switch (property)
					{
						case "ManualStart":
						case "ManualFinish":
						case "ManualDuration":
						case "IsManual":
						case "IsActive":
							owner.DirtyTemplate();
							break;
					}
				}
			}
			#endregion //OnSubObjectPropChanged

			#region VerifyTemplate

			/// <summary>
			/// Content false maps to automatic. Any other content maps to placeholder when the task
			/// has a placeholder state, and to manual otherwise. Each case has an inactive variant.
			/// Example: content true with an inactive placeholder task selects
			/// DisplayInactiveManuallyScheduledPlaceholder. Without a provider, the template stays
			/// null.
			/// </summary>
			private void VerifyTemplate()
			{
				if (!this._shouldVerifyTemplate)
					return;

				this._shouldVerifyTemplate = false;

				DataTemplate template = null;
				object content = this.Content;

				if (this._infoProvider != null)
				{
					bool isActive = this._task == null || this._task.IsActive;
					ProjectTaskModeResource resource;

					if (false.Equals(content))
						resource = isActive ? ProjectTaskModeResource.DisplayAutomaticallyScheduled : ProjectTaskModeResource.DisplayInactiveAutomaticallyScheduled;
					else if (this._task != null && ProjectUtilities.GetPlaceholderState(this._task) != ProjectTaskStates.None)
						resource = isActive ? ProjectTaskModeResource.DisplayManuallyScheduledPlaceholder : ProjectTaskModeResource.DisplayInactiveManuallyScheduledPlaceholder;
					else
						resource = isActive ? ProjectTaskModeResource.DisplayManuallyScheduled : ProjectTaskModeResource.DisplayInactiveManuallyScheduled;

					template = this._infoProvider[resource] as DataTemplate;
				}

				// A null template leaves the content in its default presentation.
				this.ContentTemplate = template;
			}
			#endregion //VerifyTemplate

			#endregion //Methods
		}
		#endregion //TaskModeDisplayControl
	}
}
