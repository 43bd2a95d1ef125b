using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Provides access to the data required to render the xamGantt.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// <b>ListBackedProjectViewProvider</b> is a <see cref="ProjectViewProviderBase"/> implementation that provides properties to specify data sources to automatically populate the <see cref="ProjectViewProviderBase.Tables"/> and <see cref="ProjectViewProviderBase.Views"/> collections as well as the columns used in the various views of the associated xamGantt instance.
	/// </para>
	/// <list type="bullet">
	/// <listheader>
	/// <term>Additional Information</term>
	/// </listheader>
	/// <item><description>See the <see cref="xamGantt.ProjectViewProvider"/> topic for information on specifying this <see cref="ProjectViewProviderBase"/> on an xamGantt instance.</description></item>
	/// </list>
	/// </remarks>
	public class ListBackedProjectViewProvider : ProjectViewProviderBase
	{
		/// <summary>
		/// The <see cref="DependencyProperty"/> for the <see cref="ViewItemsSource"/> property.
		/// </summary>
		public static readonly DependencyProperty ViewItemsSourceProperty = DependencyPropertyUtilities.Register("ViewItemsSource",
			typeof(IEnumerable), typeof(ListBackedProjectViewProvider),
			DependencyPropertyUtilities.CreateMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProjectViewProvider provider = (ListBackedProjectViewProvider)d;
			provider._viewsListManager.List = e.NewValue as IEnumerable;
		}));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for the <see cref="TableItemsSource"/> property.
		/// </summary>
		public static readonly DependencyProperty TableItemsSourceProperty = DependencyPropertyUtilities.Register("TableItemsSource",
			typeof(IEnumerable), typeof(ListBackedProjectViewProvider),
			DependencyPropertyUtilities.CreateMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProjectViewProvider provider = (ListBackedProjectViewProvider)d;
			provider._tablesListManager.List = e.NewValue as IEnumerable;
		}));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for the <see cref="ColumnItemsSource"/> property.
		/// </summary>
		public static readonly DependencyProperty ColumnItemsSourceProperty = DependencyPropertyUtilities.Register("ColumnItemsSource",
			typeof(IEnumerable), typeof(ListBackedProjectViewProvider),
			DependencyPropertyUtilities.CreateMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProjectViewProvider provider = (ListBackedProjectViewProvider)d;

			provider._columnsListManager.List = e.NewValue as IEnumerable;
		}));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for the <see cref="ViewPropertyMappings"/> property.
		/// </summary>
		public static readonly DependencyProperty ViewPropertyMappingsProperty = DependencyPropertyUtilities.Register("ViewPropertyMappings",
			typeof(ProjectViewPropertyMappingCollection), typeof(ListBackedProjectViewProvider),
			DependencyPropertyUtilities.CreateMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProjectViewProvider provider = (ListBackedProjectViewProvider)d;

			provider._viewsListManager.Mappings = e.NewValue as IPropertyMappingCollection<ProjectViewProperty>;
		}));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for the <see cref="TablePropertyMappings"/> property.
		/// </summary>
		public static readonly DependencyProperty TablePropertyMappingsProperty = DependencyPropertyUtilities.Register("TablePropertyMappings",
			typeof(ProjectTablePropertyMappingCollection), typeof(ListBackedProjectViewProvider),
			DependencyPropertyUtilities.CreateMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProjectViewProvider provider = (ListBackedProjectViewProvider)d;

			provider._tablesListManager.Mappings = e.NewValue as IPropertyMappingCollection<ProjectTableProperty>;
		}));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for the <see cref="ColumnPropertyMappings"/> property.
		/// </summary>
		public static readonly DependencyProperty ColumnPropertyMappingsProperty = DependencyPropertyUtilities.Register("ColumnPropertyMappings",
			typeof(ProjectColumnPropertyMappingCollection), typeof(ListBackedProjectViewProvider),
			DependencyPropertyUtilities.CreateMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ListBackedProjectViewProvider provider = (ListBackedProjectViewProvider)d;

			provider._columnsListManager.Mappings = e.NewValue as IPropertyMappingCollection<ProjectColumnProperty>;
		}));

		readonly ProjectTableListManager _tablesListManager;
		readonly ProjectViewListManager _viewsListManager;
		internal readonly ProjectColumnListManager _columnsListManager;
		IPropertyChangeListener _listManagerListener;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListBackedProjectViewProvider()
		{
			this._listManagerListener = new PropertyChangeListener<ListBackedProjectViewProvider>(this,
				delegate(ListBackedProjectViewProvider provider, Object sender, string property, object extraInfo)
				{
					OnListManagerSubObjPropChanged(provider, sender, property, extraInfo);
				});

			ScheduleUtilities.ManageListenerHelper<ProjectTableListManager>(ref this._tablesListManager, new ProjectTableListManager(this), this._listManagerListener);
			ScheduleUtilities.ManageListenerHelper<ProjectViewListManager>(ref this._viewsListManager, new ProjectViewListManager(this), this._listManagerListener);
			ScheduleUtilities.ManageListenerHelper<ProjectColumnListManager>(ref this._columnsListManager, new ProjectColumnListManager(this), this._listManagerListener);


		}

		#region Properties

		/// <summary>
		/// Returns or sets the data source used to populate the columns.
		/// </summary>
		public IEnumerable ColumnItemsSource
		{
			get { return (IEnumerable)this.GetValue(ColumnItemsSourceProperty); }
			set { this.SetValue(ColumnItemsSourceProperty, value); }
		}

		/// <summary>
		/// Returns or sets the mappings between the column properties and the fields of the <see cref="ColumnItemsSource"/>.
		/// </summary>
		public ProjectColumnPropertyMappingCollection ColumnPropertyMappings
		{
			get { return (ProjectColumnPropertyMappingCollection)this.GetValue(ColumnPropertyMappingsProperty); }
			set { this.SetValue(ColumnPropertyMappingsProperty, value); }
		}

		/// <summary>
		/// Returns or sets the data source used to populate the <see cref="ProjectViewProviderBase.Tables"/>.
		/// </summary>
		public IEnumerable TableItemsSource
		{
			get { return (IEnumerable)this.GetValue(TableItemsSourceProperty); }
			set { this.SetValue(TableItemsSourceProperty, value); }
		}

		/// <summary>
		/// Returns or sets the mappings between the table properties and the fields of the <see cref="TableItemsSource"/>.
		/// </summary>
		public ProjectTablePropertyMappingCollection TablePropertyMappings
		{
			get { return (ProjectTablePropertyMappingCollection)this.GetValue(TablePropertyMappingsProperty); }
			set { this.SetValue(TablePropertyMappingsProperty, value); }
		}

		/// <summary>
		/// Returns or sets the data source used to populate the <see cref="ProjectViewProviderBase.Views"/>.
		/// </summary>
		public IEnumerable ViewItemsSource
		{
			get { return (IEnumerable)this.GetValue(ViewItemsSourceProperty); }
			set { this.SetValue(ViewItemsSourceProperty, value); }
		}

		/// <summary>
		/// Returns or sets the mappings between the view properties and the fields of the <see cref="ViewItemsSource"/>.
		/// </summary>
		public ProjectViewPropertyMappingCollection ViewPropertyMappings
		{
			get { return (ProjectViewPropertyMappingCollection)this.GetValue(ViewPropertyMappingsProperty); }
			set { this.SetValue(ViewPropertyMappingsProperty, value); }
		}

		#endregion //Properties

		/// <summary>
		/// See the base class for details.
		/// </summary>
		protected override IKeyedList<ProjectTable, string> CreateTablesCollection()
		{
			return (IKeyedList<ProjectTable, string>)this._tablesListManager.Items;
		}

		/// <summary>
		/// See the base class for details.
		/// </summary>
		protected override IKeyedList<ProjectView, string> CreateViewsCollection()
		{
			return (IKeyedList<ProjectView, string>)this._viewsListManager.Items;
		}

		/// <summary>
		/// See the base class for details.
		/// </summary>
		protected internal override ProjectColumn GetColumn(string key)
		{
			ProjectColumn result;
			this._columnsListManager.Items.TryGetItem(key, out result);
			return result;
		}

		/// <summary>
		/// See the base class for details.
		/// </summary>
		protected override void GetErrors(System.Collections.Generic.List<DataErrorInfo> errors)
		{
			base.GetErrors(errors);

			ProjectUtilities.GetListManagerErrors<ProjectView, ProjectViewProperty>(this._viewsListManager, errors);
			ProjectUtilities.GetListManagerErrors<ProjectTable, ProjectTableProperty>(this._tablesListManager, errors);
			ProjectUtilities.GetListManagerErrors<ProjectColumn, ProjectColumnProperty>(this._columnsListManager, errors);
		}

		internal override void OnSubObjectPropertyChanged(object sender, string prop, object extraInfo)
		{
			base.OnSubObjectPropertyChanged(sender, prop, extraInfo);

			if (this == sender)
			{
				switch (prop)
				{
					case "IsInitializing":
						if (!this.IsInitializing)
						{
							this._columnsListManager.EnsureItemsCollectionVerified();
						}
						break;
				}
			}
		}

		private static void OnListManagerSubObjPropChanged(ListBackedProjectViewProvider provider, object sender, string property, object extraInfo)
		{
			if (sender is IListManager)
			{
				switch (property)
				{
					case "InvalidateErrors":
						provider.InvalidateErrors();
						break;
					case "Error":
						DataErrorInfo error = extraInfo as DataErrorInfo;
						if (error != null)
							ScheduleUtilities.LogDebuggerError("Data Binding", error);
						break;
				}
			}
		}
	}
}
