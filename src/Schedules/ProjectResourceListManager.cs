using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectResourceListManager : ProjectListManager<ProjectResource, ProjectResourceProperty>
	{
		private readonly ListBackedProject _listProject;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectResourceListManager"/> class.
		/// </summary>
		internal ProjectResourceListManager(ListBackedProject project)
			: base(ProjectResource.StorageProps.Info.Instance, ii => ii.DataItem)
		{
			_listProject = project;
		}

		#region Base class overrides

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
		protected override void CreateItemsCollection(ref ViewList<ProjectResource> collection)
		{
			collection = new KeyedViewList<ProjectResource, string>(
				this.List,
				this.ViewItemFactory,
				resource => resource.UniqueId,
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
		protected override IViewItemFactory<ProjectResource> CreateViewItemFactory(IFieldValueAccessor idField)
		{
			return new DelegateViewItemManager<ProjectResource>(
				this.PropertyStorage, idField, this.ListEventListener,
				ProjectResource.StorageProps.Info.RaisePropertyChangedEvent,
				(i, s) => 
					{
						if (!_cachedIsListViewItemsList)
							i.InitializeStorage(s);
					},
				i => ProjectResource.StorageProps.Info.GetDataItemInternal(i) as ViewItemManager<ProjectResource>.IdToken,
				(i, v) => { i.DataItem = v; }
		   );
		}

		#endregion // CreateViewItemFactory
		#region MinimumRequiredFields

		internal override ProjectResourceProperty[] MinimumRequiredFields
		{
			get
			{
				return new ProjectResourceProperty[] 
				{ 
					ProjectResourceProperty.UniqueId,
					ProjectResourceProperty.DisplayName,
				};
			}
		}
		#endregion // MinimumRequiredFields

		#endregion // Base class overrides
	}
}
