using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;
using System.Collections;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectTaskListManager : ProjectListManager<ProjectTask, ProjectTaskProperty>
	{
		#region PropertyValueChangeListener class
		private class PropertyValueChangeListener : IValueChangeListener<ProjectTask>
		{
			private WeakReference _manager;
			internal readonly int _prop;

			internal PropertyValueChangeListener(ProjectTaskListManager manager, int prop)
			{
				_manager = new WeakReference(manager);
				_prop = prop;
			}
			#region IValueChangeListener<ProjectTask> Members
			public void OnValueChanged(ProjectTask task)
			{
				ProjectTaskListManager localManager = null != _manager ? (ProjectTaskListManager)CoreUtilities.GetWeakReferenceTargetSafe(_manager) : null;

				if (null != localManager)
				{
					var localTreeManager = localManager._taskTreeManager;
					localTreeManager?.ProcessDataSourceIdsPropChange(task, _prop);
				}
				else
					_manager = null;
			}
			#endregion // IValueChangeListener<ProjectTask> Members
		}
		#endregion // PropertyValueChangeListener class

		#region Constructor

		internal ProjectTaskListManager(ListBackedProject project)
			: base(ProjectTask.StorageProps.Info.Instance, ii => ii.DataItem)
		{
			CoreUtilities.ValidateNotNull(project);

			_listProject = project;
		}

		#endregion // Constructor

		#region Base class overrides

		#region MinimumRequiredFields

		internal override ProjectTaskProperty[] MinimumRequiredFields
		{
			get
			{
				return new ProjectTaskProperty[] 
				{ 
					ProjectTaskProperty.DataItemId,
					ProjectTaskProperty.ConstraintDate,
					ProjectTaskProperty.ConstraintType,
					ProjectTaskProperty.DurationFormat,
					ProjectTaskProperty.Tasks,
				};
			}
		}
		#endregion // MinimumRequiredFields
		#region CommitPendingStoreUpdates

		public override void CommitPendingStoreUpdates(ProjectTask item)
		{
			base.CommitPendingStoreUpdates(item);

			var localTreeManager = _taskTreeManager;
			localTreeManager?.CommitPendingUpdates(item);
		}

		#endregion // CommitPendingStoreUpdates
		#region CreateViewItemFactory

		/// <summary>
		/// Overriden. Creates the factory used to create the ViewItem objects that will be added 
		/// to the <see cref="ListManager&lt;TViewItem, TMappingKey&gt;.Items"/> collection.
		/// </summary>
		/// <param name="idField">An IFieldValueAccessor that will return the unique ID of an item in the datasource.</param>
		/// <returns>The newly created IViewItemFactory.</returns>
		protected override IViewItemFactory<ProjectTask> CreateViewItemFactory(IFieldValueAccessor idField)
		{
			return new ProjectTaskItemManager(this, base.PropertyStorage, idField, this.ListEventListener);
		}

		#endregion // CreateViewItemFactory
		#region GetDefaultPropertyMapppingCandidates

		/// <summary>
		/// Protected virtual method that returns the default property to use when mapping a property key 
		/// to a propety on the DataSource objects. If this method returns a list, we'll iterate over it 
		/// and return the first property that's on the underlying data object. If no properties are found, 
		/// then the base class <see cref="ListManager&lt;TViewItem, TMappingKey&gt;.GetDefaultPropertyMapping"/>
		/// implementation will be called.
		/// </summary>
		/// <param name="key">The enum value indicating the specific property to be mapped</param>
		/// <returns>The default name of the property</returns>
		protected override IEnumerable<string> GetDefaultPropertyMapppingCandidates(ProjectTaskProperty key)
		{
			return new string[] { key.ToString() };
		}

		#endregion // GetDefaultPropertyMapppingCandidates
		#region OnPropertyStorageCreated

		/// <summary>
		/// Called after we create the initial property storage.
		/// </summary>
		protected override void OnPropertyStorageCreated()
		{
			base.OnPropertyStorageCreated();

			// hookup prop change notifications we need to monitor potential changes to the ids
			var listeners = new List<PropertyValueChangeListener>
							{
								new PropertyValueChangeListener(this, 1),
								new PropertyValueChangeListener(this, 3),
								new PropertyValueChangeListener(this, 2)
							};

			var stores = base.PropertyStorage.PropertyStores;

			foreach (var l in listeners)
				((ISupportValueChangeNotifications<ProjectTask>)stores[l._prop]).AddListener(l);
		}

		#endregion // OnPropertyStorageCreated
		#region OnSubObjectPropertyChanged

		internal override void OnSubObjectPropertyChanged(object sender, string propName, object extraInfo)
		{
			bool initializeTaskTree = false;
			if (this == sender)
			{
				switch (propName)
				{
					case "List":
						initializeTaskTree = true;

						if (null != _taskTreeManager)
						{
							_taskTreeManager.Dispose(true);
							_taskTreeManager = null;
						}
						break;
				}
			}

			base.OnSubObjectPropertyChanged(sender, propName, extraInfo);

			if (initializeTaskTree && this.HasList)
			{
				if (this.IsListViewItemsList)
					throw new InvalidOperationException("You cannot bind to ProjectTask instances. Instead you should directly populate the Project's RootTask's Tasks collection.");

				var project = _listProject;
				_taskTreeManager = new TaskTreeManager(this, project, this.Items, project.RootTaskDataItemId);
				_taskTreeManager.PopulateTree();
			}
		}

		#endregion // OnSubObjectPropertyChanged
		#region ValidateInterdependentPropertyMappings

		internal override void ValidateInterdependentPropertyMappings(List<DataErrorInfo> errors)
		{
			base.ValidateInterdependentPropertyMappings(errors);

			DataErrorInfo errorInfo = null;
			string blockingMessage = null;
			List<ProjectTaskProperty> fieldsFound = new List<ProjectTaskProperty>();
			ProjectTaskProperty[] required = new ProjectTaskProperty[] { ProjectTaskProperty.Start, ProjectTaskProperty.Finish, ProjectTaskProperty.Duration };
			this.HasMappedFields(required, false, false, null, fieldsFound);

			if (this.HasMappedField(ProjectTaskProperty.IsManual, false, false))
			{
				if (fieldsFound.Count < 3)
					blockingMessage = "When IsManual property is mapped, all three of the " + ScheduleUtilities.BuildList(required, ",", null) + " fields are required in the data source.";
			}
			else
			{
				if (fieldsFound.Count < 2)
					blockingMessage = "At least two of the " + ScheduleUtilities.BuildList(required, ",", null) + " fields are required in the data source.";
			}

			if (null != blockingMessage)
			{
				errorInfo = ScheduleUtilities.CreateBlockingFromId(null, "LE_AppConfigError");
				errorInfo.DiagnosticText = blockingMessage;
				errors.Add(errorInfo);
			}
		}

		#endregion // ValidateInterdependentPropertyMappings
		#region VerifyFieldValueAccessors

		/// <summary>
		/// Method use to verify the cached delegate values.
		/// </summary>
		protected override void VerifyFieldValueAccessors()
		{
			base.VerifyFieldValueAccessors();

			this.ChangeDefaultValueIfFieldNotMapped(19, false);
			this.ChangeDefaultValueIfFieldNotMapped(14, false);

			this.InitMappedProps();
		}
		#endregion // VerifyFieldValueAccessors

		#endregion // Base class overrides

		private void ChangeDefaultValueIfFieldNotMapped<TValue>(int prop, TValue defaultValue)
		{
			var stores = this.PropertyStorage?.PropertyStores;

			if (stores != null)
			{
				PropertyStorageListManager<ProjectTask, ProjectTaskProperty>.PropertyStoreWrapper<TValue> store = stores[prop] as PropertyStorageListManager<ProjectTask, ProjectTaskProperty>.PropertyStoreWrapper<TValue>;

				if (store != null && null == store.FieldAccessor)
					store.ReInitializeInternalStore(new DictionaryPropertyStoreWithDefaultValue<ProjectTask, TValue>(defaultValue));
			}
		}

		private void InitMappedProps()
		{
			var stores = this.PropertyStorage.PropertyStores;
			_mappedProps = stores
				.Select(prop => new { prop = prop, ss = stores[prop] as PropertyStorageListManager<ProjectTask, ProjectTaskProperty>.PropertyStoreWrapperBase })
				.Where(a => a.ss != null && a.ss.PropInfo != null && a.ss.DoesDataComeFromDataSource)
				.Select(a => a.ss.PropInfo._key)
				.ToArray();
		}

		/// <summary>
		/// Enqueues a task to be updated in the DataSource.
		/// </summary>
		/// <param name="item"></param>
		internal void EnqueuePendingUpdate(ProjectTask item)
		{
			base.EnqueuePendingUpdate(item);
		}

		#region Member Variables

		internal readonly ListBackedProject _listProject;
		private TaskTreeManager _taskTreeManager;
		/// <summary>
		/// The list of the properties that have been mapped. We cache this so we don't have to do this on every task.
		/// </summary>
		internal int[] _mappedProps;
		#endregion // Member Variables
	}
}
