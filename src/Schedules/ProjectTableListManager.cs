/*
 * Manages the project tables bound to a data source, wrapping each data item as a ProjectTable and
 * looking tables up by their Key. Each time field accessors are verified, the base verification
 * runs first and then the link between tables and columns is rebuilt. Any previous link is
 * disposed. A new one is created only when the source items are not already view items, the
 * provider's column manager has a list, and the ColumnIds field is mapped.
 */
using System.Collections.Generic;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectTableListManager : ProjectListManager<ProjectTable, ProjectTableProperty>
	{
		#region Private Members

		private readonly ListBackedProjectViewProvider _provider;
		/// <summary>
		/// Replaced on every CreateColumnsManager call; it stays null when the conditions for
		/// linking columns are not met.
		/// </summary>
		private ChildCollectionViaIdsManager<ProjectTable, ProjectColumn, KeyedObservableCollection<ProjectColumn, string>> _columnsManager;

		#endregion // Private Members

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTableListManager"/> class.
		/// </summary>
		internal ProjectTableListManager(ListBackedProjectViewProvider provider)
			: base(ProjectTable.StorageProps.Info.Instance, ii => ii.DataItem)
		{
			_provider = provider;
		}

		#endregion // Constructor

		#region Base Class Overrides

		#region AutoHookIntoDataItemPropChanged

		internal override bool AutoHookIntoDataItemPropChanged
		{
			get { return true; }
		}

		#endregion AutoHookIntoDataItemPropChanged
		#region CreateItemsCollection

		/// <summary>
		/// Override that creates the <see cref="ItemsCollection"/>.
		/// </summary>
		/// <param name="collection">The <see cref="ViewList&lt;T&gt;"/> whose value to set.</param>
		protected override void CreateItemsCollection(ref ViewList<ProjectTable> collection)
		{
			// Tables are keyed by their Key and compared with the project's key comparer.
			collection = new KeyedViewList<ProjectTable, string>(
				this.List,
				this.ViewItemFactory,
				table => table.Key,
				Project.KeyCollectionComparer,
				true,
				Project.KeyCollectionComparer,
				true,
				this.OnPreVerifyViewList);
		}

		#endregion // CreateItemsCollection
		#region CreateViewItemFactory

		/// <summary>
		/// Overriden. Creates the factory used to create the ViewItem objects that will be added 
		/// to the <see cref="ListManager&lt;TViewItem, TMappingKey&gt;.Items"/> collection.
		/// </summary>
		/// <param name="idField">An IFieldValueAccessor that will return the unique ID of an item in the datasource.</param>
		/// <returns>The newly created IViewItemFactory.</returns>
		protected override IViewItemFactory<ProjectTable> CreateViewItemFactory(IFieldValueAccessor idField)
		{
			return new DelegateViewItemManager<ProjectTable>(
				this.PropertyStorage, idField, this.ListEventListener,
				ProjectTable.StorageProps.Info.RaisePropertyChangedEvent,
				(i, s) =>
				{
					// Storage is initialized only when the source items are not already view
					// items; the flag is cached by the base VerifyFieldValueAccessors.
					if (!_cachedIsListViewItemsList)
						i.InitializeStorage(s);
				},
				i => ProjectTable.StorageProps.Info.GetDataItemInternal(i) as ViewItemManager<ProjectTable>.IdToken,
				(i, v) => { i.DataItem = v; }
		   );
		}

		#endregion // CreateViewItemFactory
		#region MinimumRequiredFields

		internal override ProjectTableProperty[] MinimumRequiredFields
		{
			get
			{
				// ColumnIds is required because CreateColumnsManager links columns to a table only
				// when that field is mapped.
				return new ProjectTableProperty[] 
				{ 
					ProjectTableProperty.Key,
					ProjectTableProperty.ColumnIds,
				};
			}
		}
		#endregion // MinimumRequiredFields

		#region VerifyFieldValueAccessors

		protected override void VerifyFieldValueAccessors()
		{
			base.VerifyFieldValueAccessors();

			// Runs after base verification so the link is built from the freshly verified mappings
			// and property stores.
			this.CreateColumnsManager();
		}

		#endregion // VerifyFieldValueAccessors

		#endregion // Base Class Overrides

		#region Methods

		#region Internal

		internal void CreateColumnsManager()
		{
			// The old link is disposed first so it is not left attached to the previous stores.
			if (_columnsManager != null)
			{
				_columnsManager.Dispose();
				_columnsManager = null;
			}

			if (this.IsListViewItemsList == false)
			{
				// we need to create a connection between the columns and the table's columns
				var columnsManager = null != _provider ? _provider._columnsListManager : null;
				// Without a column list there are no column items to link, so the link is skipped.
				var columnsView = null != columnsManager && null != columnsManager.List ? columnsManager.Items : null;
				var columnIdStore = null != columnsView ? columnsManager.PropertyStorage.PropertyStores[0] as IPropertyStore<ProjectColumn, string> : null;
				// The table's ColumnIds store at index 2 is used only if that field is mapped;
				// otherwise the null value skips the link.
				IPropertyStore<ProjectTable, string> columnIds = this.HasMappedField(ProjectTableProperty.ColumnIds, true, false) ? this.PropertyStorage.PropertyStores[2] as IPropertyStore<ProjectTable, string> : null;

				if (null != columnIdStore && null != columnIds)
				{
					// Each column's id is read from the column manager's first property store and
					// matched against the table's ColumnIds using the project's key comparer. The
					// resulting collection is stored in index 1 of the default ProjectTable
					// storage.
					_columnsManager = new ChildCollectionViaIdsManager<ProjectTable, ProjectColumn, KeyedObservableCollection<ProjectColumn, string>>(
						this.Items, columnsView, columnIds, (IPropertyStore<ProjectTable, KeyedObservableCollection<ProjectColumn, string>>)ProjectTable.StorageProps.Info.Instance._defaultStorage.PropertyStores[1],
						column => columnIdStore.GetValue(column), 
						Project.KeyCollectionComparer, Project.KeyCollectionComparer, null, null, null);
				}
			}
		}

		#endregion // Internal

		#endregion Methods
	}
}
