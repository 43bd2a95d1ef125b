using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectCalendarListManager : ProjectListManager<ProjectCalendar, ProjectCalendarProperty>
	{
		private readonly ListBackedProject _listProject;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectCalendarListManager"/> class.
		/// </summary>
		internal ProjectCalendarListManager(ListBackedProject project)
			: base(ProjectCalendar.StorageProps.Info.Instance, ii => ii.DataItem)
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
		protected override void CreateItemsCollection(ref ViewList<ProjectCalendar> collection)
		{
			collection = new KeyedViewList<ProjectCalendar, string>(
				this.List,
				this.ViewItemFactory,
				calendar => calendar.UniqueId,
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
		protected override IViewItemFactory<ProjectCalendar> CreateViewItemFactory(IFieldValueAccessor idField)
		{
			return new DelegateViewItemManager<ProjectCalendar>(
				this.PropertyStorage, idField, this.ListEventListener,
				ProjectCalendar.StorageProps.Info.RaisePropertyChangedEvent,
				(i, s) => 
					{
						if (!_cachedIsListViewItemsList)
							i.InitializeStorage(s);
					},
				i => ProjectCalendar.StorageProps.Info.GetDataItemInternal(i) as ViewItemManager<ProjectCalendar>.IdToken,
				(i, v) => { i.DataItem = v; }
		   );
		}

		#endregion // CreateViewItemFactory
		#region MinimumRequiredFields

		internal override ProjectCalendarProperty[] MinimumRequiredFields
		{
			get
			{
				return new ProjectCalendarProperty[] 
				{ 
					ProjectCalendarProperty.UniqueId,
					ProjectCalendarProperty.DisplayName,
				};
			}
		}
		#endregion // MinimumRequiredFields

		#endregion // Base class overrides
	}
}
