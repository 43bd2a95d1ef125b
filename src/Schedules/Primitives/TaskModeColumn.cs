/*
 * Grid column that shows and edits a task's scheduling mode. InfoProviderResolved always holds
 * either the InfoProvider the user set or a lazily created per-thread shared provider. The
 * constructor seeds it, and OnInfoProviderChanged keeps it in step. Each change to the resolved
 * provider resets the panel rows and takes the column's tooltip template from the provider.
 * Tooltips are always allowed except on the cell or row being edited.
 */
using System;
using System.Windows;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	internal class TaskModeColumn : CustomDisplayEditableColumn
	{
		#region Members

		#region Public

		#region InfoProvider

		/// <summary>
		/// Identifies the <see cref="InfoProvider"/> dependency property.
		/// </summary>
		/// <seealso cref="InfoProvider"/>
		public static readonly DependencyProperty InfoProviderProperty = DependencyPropertyUtilities.Register(
			"InfoProvider",
			typeof(ProjectTaskModeResourceProvider),
			typeof(TaskModeColumn),
			DependencyPropertyUtilities.CreateMetadata(
				null,
				OnInfoProviderChanged));

		private static void OnInfoProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TaskModeColumn column = (TaskModeColumn)d;

			// A null value, or one that is not a provider, falls back to the shared instance, so
			// the resolved value stays non-null.
			column.InfoProviderResolved = e.NewValue as ProjectTaskModeResourceProvider ?? SharedInfoProvider;
		}

		/// <summary>
		/// Returns or sets the resource provider that maintains a mapping of <see cref="ProjectTaskModeResource"/> to application provided resources for task mode indicators.
		/// </summary>
		/// <seealso cref="InfoProviderProperty"/>
		/// <seealso cref="InfoProviderResolved"/>
		public ProjectTaskModeResourceProvider InfoProvider
		{
			get
			{
				return (ProjectTaskModeResourceProvider)this.GetValue(InfoProviderProperty);
			}
			set
			{
				this.SetValue(InfoProviderProperty, value);
			}
		}
		#endregion //InfoProvider

		#region InfoProviderResolved

		private static readonly DependencyPropertyKey InfoProviderResolvedPropertyKey
			= DependencyPropertyUtilities.RegisterReadOnly("InfoProviderResolved", typeof(ProjectTaskModeResourceProvider), typeof(TaskModeColumn), null, OnInfoProviderResolvedChanged);

		/// <summary>
		/// Identifies the <see cref="InfoProviderResolved"/> dependency property.
		/// </summary>
		/// <seealso cref="InfoProviderResolved"/>
		public static readonly DependencyProperty InfoProviderResolvedProperty
			= InfoProviderResolvedPropertyKey.DependencyProperty;

		private static void OnInfoProviderResolvedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TaskModeColumn column = (TaskModeColumn)d;

			// Rows are reset so the cells pick up templates from the new provider.
			ProjectUtilities.ResetPanelRows(column, true);

			// Both assignment paths shown substitute the shared provider for null, so the indexer
			// below has an instance.
			ProjectTaskModeResourceProvider newValue = (ProjectTaskModeResourceProvider)e.NewValue;

			// If the ToolTip resource is not a DataTemplate, this yields null and clears the
			// column's tooltip template.
			var toolTip = newValue[ProjectTaskModeResource.ToolTip] as DataTemplate;

			column.ToolTipContentTemplate = toolTip;
		}

		/// <summary>
		/// Gets the resource provider that is used to resolve resources.
		/// </summary>
		/// <seealso cref="InfoProviderResolvedProperty"/>
		/// <seealso cref="InfoProvider"/>
		public ProjectTaskModeResourceProvider InfoProviderResolved
		{
			get
			{
				return (ProjectTaskModeResourceProvider)this.GetValue(TaskModeColumn.InfoProviderResolvedProperty);
			}
			private set
			{
				this.SetValue(TaskModeColumn.InfoProviderResolvedPropertyKey, value);
			}
		}
		#endregion //InfoProviderResolved

		#endregion //Public

		#region Internal

		/// <summary>
		/// Each thread lazily gets its own shared provider, because the field is per-thread.
		/// </summary>
		[ThreadStatic]
		private static ProjectTaskModeResourceProvider _shared;

		#region SharedInfoProvider
		internal static ProjectTaskModeResourceProvider SharedInfoProvider
		{
			get
			{
				if (_shared == null)
					_shared = new ProjectTaskModeResourceProvider();
				return _shared;
			}
		}
		#endregion SharedInfoProvider
		#endregion //Internal 

		#endregion //Members

		#region Constructor

		public TaskModeColumn()
			: base()
		{
			this.AllowToolTips = AllowToolTips.Always;
			// InfoProvider still has its null default here, so this assigns the shared provider
			// and runs OnInfoProviderResolvedChanged, which sets the initial tooltip template.
			this.InfoProviderResolved = InfoProvider ?? SharedInfoProvider;
		}
		#endregion //Constructor

		#region Methods

		#region Public Methods

		#region GenerateContentProvider
		/// <summary>
		/// Creates a new instance of the provider for the column.
		/// </summary>
		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new TaskModeColumnContentProvider();
		}
		#endregion //GenerateContentProvider

		#region ShouldAlwaysAllowToolTips
		/// <summary>
		/// Returns false when the base check fails. With a ColumnLayout, it also returns false when
		/// the grid or cell is missing, or when the cell is the edit cell or lies in the edit row.
		/// Without a ColumnLayout, it returns true once the base check passes.
		/// </summary>
		internal override bool ShouldAlwaysAllowToolTips(CellBase cell)
		{
			if (!base.ShouldAlwaysAllowToolTips(cell))
				return false;    

			var column = this.ColumnLayout; 

			if (column != null)
			{
				var grid = column.Grid;

				if (grid == null ||
					cell == null ||
					grid.CurrentEditCell == cell ||
					grid.CurrentEditRow == cell.Row)
					return false;
			} 

			return true;
		}
		#endregion ShouldAlwaysAllowToolTips
						
		#endregion //Public Methods			 			 

		#endregion //Methods
    }
}
