using System.Collections.Generic;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectColumnListManager : ProjectListManager<ProjectColumn, ProjectColumnProperty>
	{
		#region Private Members

		private readonly ListBackedProjectViewProvider _provider;
		private DeferredOperation _verifyItemsOperation;

		#endregion // Private Members

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectColumnListManager"/> class.
		/// </summary>
		internal ProjectColumnListManager(ListBackedProjectViewProvider provider)
			: base(ProjectColumn.StorageProps.Info.Instance, ii => ii.DataItem)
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
		protected override void CreateItemsCollection(ref ViewList<ProjectColumn> collection)
		{
			collection = new KeyedViewList<ProjectColumn, string>(
				this.List,
				this.ViewItemFactory,
				view => view.Key,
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
		protected override IViewItemFactory<ProjectColumn> CreateViewItemFactory(IFieldValueAccessor idField)
		{
			return new DelegateViewItemManager<ProjectColumn>(
				this.PropertyStorage, idField, this.ListEventListener,
				ProjectColumn.StorageProps.Info.RaisePropertyChangedEvent,
				(i, s) =>
					{
						if (!_cachedIsListViewItemsList)
							i.InitializeStorage(s);
					},
				i => ProjectColumn.StorageProps.Info.GetDataItemInternal(i) as ViewItemManager<ProjectColumn>.IdToken,
				(i, v) => { i.DataItem = v; }
		   );
		}

		#endregion // CreateViewItemFactory
		#region MinimumRequiredFields

		internal override ProjectColumnProperty[] MinimumRequiredFields
		{
			get
			{
				return new ProjectColumnProperty[] 
				{ 
					ProjectColumnProperty.Id,
					ProjectColumnProperty.Key,
				};
			}
		}
		#endregion // MinimumRequiredFields

		#endregion // Base Class Overrides

		#region Base class overrides

		#region RecreateAllViewItems

		public override void RecreateAllViewItems()
		{
			base.RecreateAllViewItems();

			if (this.Items.IsDirty &&
				!_provider.IsInitializing &&
				_verifyItemsOperation == null)
			{
				_verifyItemsOperation = new DeferredOperation(this.EnsureItemsCollectionVerified);
				_verifyItemsOperation.StartAsyncOperation();
			}
		}

		#endregion RecreateAllViewItems

		#endregion Base class overrides

		#region Methods

		#region Internal

		internal void EnsureItemsCollectionVerified()
		{
			/* The Items property has the side effect of verifying the collection, 
			 * so we just call it to be sure, and then clear it for re-use.
			 */
			var count = this.Items.Count;

			if (_verifyItemsOperation != null && !this.Items.IsDirty)
			{
				_verifyItemsOperation.CancelPendingOperation();
				_verifyItemsOperation = null;
			}
		}

		#endregion // Internal

		#endregion Methods

		#region Properties

		#region Internal

		internal new KeyedViewList<ProjectColumn, string> Items
		{
			get { return (KeyedViewList<ProjectColumn, string>)base.Items; }
		}

		#endregion // Internal

		#endregion // Properties
	}
}
