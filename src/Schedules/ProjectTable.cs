/*
 * ProjectTable describes one named table layout for a project view: a keyed set of ProjectColumn
 * objects, a menu flag, a date format and optional default column settings. Its values are reached
 * through an IPropertyStorage. At first this is the shared default storage built in
 * StorageProps.Info, whose delegate stores read and write the table's own properties.
 * InitializeStorage swaps in another storage and copies the values over, and
 * OnSubObjectPropertyChanged pushes later changes from the table or its DefaultColumnSettings into
 * the storage. Create returns preset tables, CreateTables returns one per creation type, and Copy
 * duplicates a table together with its columns and settings.
 */
using System.Collections.Generic;
using Infragistics.Collections;
using Infragistics.Controls.Grids;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Infragistics;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
    /// Represents a table configuration for a <see cref="Project"/>.
	/// </summary>
	[ContentProperty("Columns")]
	public class ProjectTable : PropertyChangeNotifierExtended

	{
		#region Member Variables

		private string _key;
		private KeyedObservableCollection<ProjectColumn, string> _columns;
		private bool _showInMenu;
		private string _dateStringFormat;
		private object _dataItem;
		private ProjectColumnSettings _defaultColumnSettings;
		/// <summary>
		/// Starts on the shared default storage from the Info singleton, so property values live in
		/// this object's fields until InitializeStorage replaces it.
		/// </summary>
		private IPropertyStorage<ProjectTable, int> _storage = StorageProps.Info.Instance._defaultStorage;
		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="ProjectTable"/>
		/// </summary>
		public ProjectTable()
		{
			// Columns are keyed by their Key property and compared with
			// Project.KeyCollectionComparer, so lookups by key follow that comparer's rules.
			_columns = new KeyedObservableCollection<ProjectColumn, string>(
				"Key",
				a => a.Key,
				null,
				Project.KeyCollectionComparer
			);
			// Registers this table as a listener on the column collection.
			ScheduleUtilities.AddListener(_columns, this, false);
		}
		#endregion //Constructor

		#region Base Overrides

		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			// Only changes raised by the table itself or by its current default settings object
			// are synced into storage; other senders go straight to the base handler.
			if (sender == this || sender == _defaultColumnSettings)
			{
				// The property name selects which storage entry is updated, so names raised here
				// must match the names registered in StorageProps.Info.Initialize.
				StorageProps.Info.Instance.SyncPropToStorage(this , property);
			}

			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}
		#endregion //Base Overrides

		#region Properties

		#region Columns

		/// <summary>
		/// Returns the collection of <see cref="ProjectColumn"/> objects for this table.
		/// </summary>
		public KeyedObservableCollection<ProjectColumn, string> Columns
		{
			// The collection is created once in the constructor and has no public setter; callers
			// change its contents, never the instance.
			get { return _columns; }
		}

		#endregion //Columns

		#region DataItem

		/// <summary>
		/// Returns the data item that is bound to this table.
		/// </summary>
		public object DataItem
		{
			get
			{
				// _dataItem may hold an IdToken wrapper rather than the item itself; in that case
				// the token's DataItem is returned, otherwise the stored value is returned as is.
				var tracker = _dataItem as ViewItemManager<ProjectTable>.IdToken;
				return null != tracker ? tracker.DataItem : _dataItem;
			}
			internal set
			{	
				_dataItem = value;
            }
		}

		#endregion //DataItem

		#region DateStringFormat

		/// <summary>
		/// Gets / sets a string that defines how to format dates.
		/// </summary>
		public string DateStringFormat
		{
			get
			{
				return _dateStringFormat;
			}
			set
			{
				// The name passed here matches the "DateStringFormat" entry in StorageProps, so
				// keep the two in step when renaming.
				this.SetField(ref _dateStringFormat, value, "DateStringFormat");
			}
		}

		#endregion //DateStringFormat

		#region DefaultColumnSettings

		/// <summary>
		/// Returns the default column settings for this table.
		/// </summary>
		public ProjectColumnSettings DefaultColumnSettings
		{
			get { return _defaultColumnSettings; }
			set
			{
				// Reference comparison, so assigning the same settings instance again does nothing
				// and raises no notification.
				if (_defaultColumnSettings != value)
				{
					// Passes the field by ref so the helper can replace it and adjust listener
					// registration for the old and new settings objects.
					ScheduleUtilities.ManageListenerHelper<ProjectColumnSettings>(ref _defaultColumnSettings, value, this, true);

					OnPropertyChanged("DefaultColumnSettings");
				}
			}
		}

		#endregion //DefaultColumnSettings

		#region Key

		/// <summary>
		/// Returns or sets the unique identifier of this table.
		/// </summary>
		[DefaultValue(null)]
		public string Key
		{
			get
			{
				return _key;
			}
			set
			{
				// Key is also the name registered in StorageProps; a null key is the declared
				// default.
				this.SetField(ref _key, value, "Key");
			}
		}

		#endregion //Key

		#region ShowInMenu

		/// <summary>
		/// Returns or sets whether this table should be shown in the menu.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowInMenu
		{
			get
			{
				return _showInMenu;
			}
			set
			{
				this.SetField(ref _showInMenu, value, "ShowInMenu");
			}
		}

		#endregion //ShowInMenu  

		#endregion //Properties

		#region Methods

		#region Public Methods

		#region Create

		/// <summary>
		/// Returns a default <see cref="ProjectTable"/> with columns based on the <paramref name="type"/>.
		/// </summary>
		/// <param name="type"><see cref="ProjectTableCreationType"/> specifying the table to create.</param>
		/// <returns>A <see cref="ProjectTable"/> with default configurations that can be used at run time.</returns>
		public static ProjectTable Create(
			ProjectTableCreationType type)
		{
			ProjectTable table = new ProjectTable();

			// Each case sets the key and menu flag, then adds columns in the order they are to
			// appear; column keys within one table must differ because the collection is keyed.
			switch (type)
			{
				case ProjectTableCreationType.EntryTaskTable:
					table.Key = "Entry";
					table.ShowInMenu = true;
					table.Columns.Add(new ProjectColumn { Key = "ID", Width = new ColumnWidth(43, false) });
					table.Columns.Add(new ProjectColumn { Key = "Indicators", Width = new ColumnWidth(43, false) });
					table.Columns.Add(new ProjectColumn { Key = "IsManual", Width = new ColumnWidth(58, false) });
					table.Columns.Add(new ProjectColumn { Key = "TaskName", Width = new ColumnWidth(174, false) });
					table.Columns.Add(new ProjectColumn { Key = "ManualDuration", Width = new ColumnWidth(80, false) });
					table.Columns.Add(new ProjectColumn { Key = "ManualStart", Width = new ColumnWidth(94, false) });
					table.Columns.Add(new ProjectColumn { Key = "ManualFinish", Width = new ColumnWidth(94, false) });
					table.Columns.Add(new ProjectColumn { Key = "PredecessorsIdText", Width = new ColumnWidth(102, false) });
					table.Columns.Add(new ProjectColumn { Key = "ResourcesText", Width = new ColumnWidth(124, false) });

					break;
				case ProjectTableCreationType.ConstraintDatesTaskTable:
					// This preset is the only one kept out of the menu.
					table.Key = "Constraint Dates";
					table.ShowInMenu = false;
					table.Columns.Add(new ProjectColumn { Key = "ID", Width = new ColumnWidth(43, false) });
					table.Columns.Add(new ProjectColumn { Key = "TaskName", Width = new ColumnWidth(174, false) });
					table.Columns.Add(new ProjectColumn { Key = "ManualDuration", Width = new ColumnWidth(80, false) });
					table.Columns.Add(new ProjectColumn { Key = "ConstraintType", Width = new ColumnWidth(138, false) });
					table.Columns.Add(new ProjectColumn { Key = "ConstraintDate", Width = new ColumnWidth(109, false) });
					
					break;
				case ProjectTableCreationType.ScheduleTaskTable:
					table.Key = "Schedule";
					table.ShowInMenu = true;
					table.Columns.Add(new ProjectColumn { Key = "ID", Width = new ColumnWidth(43, false) });
					table.Columns.Add(new ProjectColumn { Key = "IsManual", Width = new ColumnWidth(58, false) });
					table.Columns.Add(new ProjectColumn { Key = "TaskName", Width = new ColumnWidth(174, false) });
					table.Columns.Add(new ProjectColumn { Key = "ManualStart", Width = new ColumnWidth(94, false) });
					table.Columns.Add(new ProjectColumn { Key = "ManualFinish", Width = new ColumnWidth(94, false) });
					table.Columns.Add(new ProjectColumn { Key = "LateStart", Width = new ColumnWidth(87, false) });
					table.Columns.Add(new ProjectColumn { Key = "LateFinish", Width = new ColumnWidth(87, false) });
					table.Columns.Add(new ProjectColumn { Key = "TotalSlack", Width = new ColumnWidth(87, false) });
					table.Columns.Add(new ProjectColumn { Key = "FreeSlack", Width = new ColumnWidth(87, false) });
					
					break;
				// A creation type without a preset yields null instead of an empty table.
				default:
					return null;
			}

			return table;
		}

		/// <summary>
		/// Returns the list of all default <see cref="ProjectTable"/> objects that are used at run time.
		/// </summary>
		/// <returns><see cref="IEnumerable{ProjectTable}"/> with the <see cref="ProjectTable"/> objects.</returns>
		public static IEnumerable<ProjectTable> CreateTables()
		{
			// One array slot per enum value, filled in enum order; a value with no preset in
			// Create leaves a null in that slot.
			List<ProjectTableCreationType> values = ScheduleUtilities.GetEnumValues<ProjectTableCreationType>();
			ProjectTable[] tables = new ProjectTable[values.Count];

			for (int i = 0; i < values.Count; i++)
				tables[i] = Create(values[i]);

			return tables;
		}
		#endregion

		#endregion // Public Methods

		#region Internal Methods

		internal ProjectTable Copy()
		{
			// The copy starts on the default storage and gets no DataItem, so it is detached from
			// any binding the source had.
			ProjectTable table = new ProjectTable();

			table.Key = Key;

			table.ShowInMenu = ShowInMenu;

			table.DateStringFormat = DateStringFormat;

			// Settings are copied rather than shared, so later edits to one table's defaults don't
			// reach the other; a null stays null.
			if (_defaultColumnSettings != null)
				table.DefaultColumnSettings = _defaultColumnSettings.Copy();

			foreach (ProjectColumn col in Columns)
			{
				// Each column is copied individually, giving the new table its own column objects.
				table.Columns.Add(col.Copy());
			}

			return table;
		}

		internal void InitializeStorage(IPropertyStorage<ProjectTable, int> storage)
		{
			// The storage must be assigned before copying, because the storage retriever reads
			// _storage from the instance.
			this._storage = storage;
			// Copies this table's values between the default storage and the new one, so nothing
			// set before the switch is lost.
			StorageProps.Info.Instance.CopyValues(this, this._storage, this, StorageProps.Info.Instance._defaultStorage);
		}

		#endregion // Internal Methods

		#endregion //Methods

		#region Private/Internal Properties

		#region StorageProps

		internal static class StorageProps
		{
			/// <summary>
			/// Integer ids used as keys in the storage map; each id must be unique and appear in
			/// both Initialize and InitDefaultStorage. Ids 6 through 15 map to properties of the
			/// DefaultColumnSettings object, not to the table itself.
			/// </summary>
			internal const int Key = 0;
			internal const int Columns = 1;
			internal const int ColumnIds = 2;
			internal const int DateStringFormat = 3;
			internal const int ShowInMenu = 4;
			internal const int DefaultColumnSettings = 5;
			internal const int AllowHideColumn = 6;
			internal const int AllowMoveColumn = 7;
			internal const int AllowResizeColumn = 8;
			internal const int AllowShowColumn = 9;
			internal const int ColumnHeaderTemplate = 10;
			internal const int ColumnHeaderTextHorizontalAlignment = 11;
			internal const int ColumnHeaderTextVerticalAlignment = 12;
			internal const int IsColumnReadOnly = 13;
			internal const int MaxColumnWidth = 14;
			internal const int MinColumnWidth = 15;

			internal class Info : GanttStoragePropsInfo<ProjectTable>
			{
				/// <summary>
				/// Builds stores that forward reads and writes to properties of the table's
				/// DefaultColumnSettings object.
				/// </summary>
				private SubObjectDelegateStoreFactory<ProjectTable, ProjectColumnSettings> _colSettingsProps;

				protected override void Initialize(IMap<int, PropInfo> map)
				{
					// The retriever reads each table's current _storage at call time, so after
					// InitializeStorage all lookups resolve to the new storage.
					Func<ProjectTable, IPropertyStorage<ProjectTable, int>> storageRetriever = _storageRetriever = i => i._storage;

					// Each entry ties an id and a name to the retriever and a ProjectTableProperty
					// value. Columns and DefaultColumnSettings have no ProjectTableProperty, and
					// Columns alone uses ClonableCreateSetBackWithRaise for copying, while the
					// column-setting entries give no copy method.
					PropInfo[] propInfo = new PropInfo[]{
						new TypedPropInfo<ProjectTable, string>(StorageProps.Key, "Key",
							storageRetriever
							, ProjectTableProperty.Key, false, null, CopyMethod.Reference),
						new TypedPropInfo<ProjectTable, string>(StorageProps.ColumnIds, "ColumnIds",
							storageRetriever
							, ProjectTableProperty.ColumnIds, false, null, CopyMethod.Reference),
						new TypedPropInfo <ProjectTable, KeyedObservableCollection<ProjectColumn, string>>(StorageProps.Columns, "Columns",
							storageRetriever
							, null, false, null, CopyMethod.ClonableCreateSetBackWithRaise),
						new TypedPropInfo<ProjectTable, string>(StorageProps.DateStringFormat, "DateStringFormat",
							storageRetriever
							, ProjectTableProperty.DateStringFormat, false, null, CopyMethod.Reference),
						new TypedPropInfo<ProjectTable, bool>(StorageProps.ShowInMenu, "ShowInMenu",
							storageRetriever
							, ProjectTableProperty.ShowInMenu, false, null, CopyMethod.Reference, false),
						new TypedPropInfo<ProjectTable, ProjectColumnSettings>(StorageProps.DefaultColumnSettings, "DefaultColumnSettings",
							storageRetriever
							, null, false, null, CopyMethod.Reference),
						new TypedPropInfo<ProjectTable, bool?>(StorageProps.AllowHideColumn, "AllowHideColumn",
							storageRetriever
							, ProjectTableProperty.AllowHideColumn, false, null),
						new TypedPropInfo<ProjectTable, bool?>(StorageProps.AllowMoveColumn, "AllowMoveColumn",
							storageRetriever
							, ProjectTableProperty.AllowMoveColumn, false, null),
						new TypedPropInfo<ProjectTable, bool?>(StorageProps.AllowResizeColumn, "AllowResizeColumn",
							storageRetriever
							, ProjectTableProperty.AllowResizeColumn, false, null),
						new TypedPropInfo<ProjectTable, bool?>(StorageProps.AllowShowColumn, "AllowShowColumn",
							storageRetriever
							, ProjectTableProperty.AllowShowColumn, false, null),
						new TypedPropInfo<ProjectTable, DataTemplate>(StorageProps.ColumnHeaderTemplate, "ColumnHeaderTemplate",
							storageRetriever
							, ProjectTableProperty.ColumnHeaderTemplate, false, null),
						new TypedPropInfo<ProjectTable, HorizontalAlignment?>(StorageProps.ColumnHeaderTextHorizontalAlignment, "ColumnHeaderTextHorizontalAlignment",
							storageRetriever
							, ProjectTableProperty.ColumnHeaderTextHorizontalAlignment, false, null),
						new TypedPropInfo<ProjectTable, VerticalAlignment?>(StorageProps.ColumnHeaderTextVerticalAlignment, "ColumnHeaderTextVerticalAlignment",
							storageRetriever
							, ProjectTableProperty.ColumnHeaderTextVerticalAlignment, false, null),
						new TypedPropInfo<ProjectTable, bool?>(StorageProps.IsColumnReadOnly, "IsColumnReadOnly",
							storageRetriever
							, ProjectTableProperty.IsColumnReadOnly, false, null),
						new TypedPropInfo<ProjectTable, double?>(StorageProps.MaxColumnWidth, "MaxColumnWidth",
							storageRetriever
							, ProjectTableProperty.MaxColumnWidth, false, null),
						new TypedPropInfo<ProjectTable, double?>(StorageProps.MinColumnWidth, "MinColumnWidth",
							storageRetriever
							, ProjectTableProperty.MinColumnWidth, false, null)
					};

					// The prop map is filled first, and the default storage is built afterwards.
					StorageProps.Info.FillMap(propInfo, map);
					this.InitDefaultStorage();
				}

				/// <summary>
				/// Single shared instance; ProjectTable's field initializer reads its default
				/// storage, so it must be ready before the first table is constructed.
				/// </summary>
				private static Info g_instance = new Info();
				internal static Info Instance { get { return g_instance; } }

				private void InitDefaultStorage()
				{
					// Maps each StorageProps id to the store that holds its value.
					IMap<int, IPropertyStore> storeMap = MapsFactory.CreateMapHelper<int, IPropertyStore>();
					storeMap[StorageProps.Key] = new DelegatePropertyStore<ProjectTable, string>(i => i.Key, (i, v) => 
						{ i.Key = v; }, null, true);
					// ColumnIds has no property on the table, so its value is held in a dictionary
					// store.
					storeMap[StorageProps.ColumnIds] = new DictionaryPropertyStore<ProjectTable, string>();
					// Columns can be read through the store, but any write throws
					// InvalidOperationException because the collection instance is fixed.
					storeMap[StorageProps.Columns] = new DelegatePropertyStore<ProjectTable, KeyedObservableCollection<ProjectColumn, string>>(i => i.Columns, (i, v) => { throw new InvalidOperationException("Property is read-only."); }, null, true);
					storeMap[StorageProps.DateStringFormat] = new DelegatePropertyStore<ProjectTable, string>(i => i.DateStringFormat, (i, v) => 
						{ i.DateStringFormat = v; }, null, true);
					storeMap[StorageProps.ShowInMenu] = new DelegatePropertyStore<ProjectTable, bool>(i => i.ShowInMenu, (i, v) => 
						{ i.ShowInMenu = v; }, null, true);

					// Kept in a variable because the sub-object factory below needs it as the
					// parent store for the column-setting properties.
					var delegatePropertyStore = 
						new DelegatePropertyStore<ProjectTable, ProjectColumnSettings>(i => i.DefaultColumnSettings, (i, v) => { i.DefaultColumnSettings = v; }, null, true);
					storeMap[StorageProps.DefaultColumnSettings] = delegatePropertyStore;

					// The factory is given a function that builds a fresh ProjectColumnSettings,
					// for use where a settings object is needed to hold a value.
					this._colSettingsProps = new SubObjectDelegateStoreFactory<ProjectTable, ProjectColumnSettings>(this,
						storeMap, delegatePropertyStore, i => new ProjectColumnSettings());
					// Each call registers a store under a table-level id that reads or writes one
					// ProjectColumnSettings property; for example, id 6 (AllowHideColumn) maps to
					// AllowHide.
					this._colSettingsProps.Create(StorageProps.AllowHideColumn, i => i.AllowHide, (i, v) => i.AllowHide = v, null, true);
					this._colSettingsProps.Create(StorageProps.AllowMoveColumn, i => i.AllowMove, (i, v) => i.AllowMove = v, null, true);
					this._colSettingsProps.Create(StorageProps.AllowResizeColumn, i => i.AllowResize, (i, v) => i.AllowResize = v, null, true);
					this._colSettingsProps.Create(StorageProps.AllowShowColumn, i => i.AllowShow, (i, v) => i.AllowShow = v, null, true);
					this._colSettingsProps.Create(StorageProps.ColumnHeaderTemplate, i => i.HeaderTemplate, (i, v) => 
						{ i.HeaderTemplate = v; }, null, true);
					this._colSettingsProps.Create(StorageProps.ColumnHeaderTextHorizontalAlignment, i => i.HeaderTextHorizontalAlignment, (i, v) => 
						{ i.HeaderTextHorizontalAlignment = v; }, null, true);
					this._colSettingsProps.Create(StorageProps.ColumnHeaderTextVerticalAlignment, i => i.HeaderTextVerticalAlignment, (i, v) => 
						{ i.HeaderTextVerticalAlignment = v; }, null, true);
					this._colSettingsProps.Create(StorageProps.IsColumnReadOnly, i => i.IsReadOnly, (i, v) => 
						{ i.IsReadOnly = v; }, null, true);
					this._colSettingsProps.Create(StorageProps.MaxColumnWidth, i => i.MaxWidth, (i, v) => 
						{ i.MaxWidth = v; }, null, true);
					this._colSettingsProps.Create(StorageProps.MinColumnWidth, i => i.MinWidth, (i, v) => 
						{ i.MinWidth = v; }, null, true);

					// Wraps the completed store map; this becomes the _defaultStorage that new
					// tables start with.
					this._defaultStorage = new PropertyStorage<ProjectTable, int>(storeMap, this);
				}

				/// <summary>
				/// Returns the raw field, including any IdToken wrapper, unlike the DataItem
				/// getter, which unwraps it.
				/// </summary>
				internal static object GetDataItemInternal(ProjectTable item)
				{
					return item._dataItem;
				}

				/// <summary>
				/// Gives the storage code a way to raise a change notification on a table from
				/// inside this nested class.
				/// </summary>
				internal static void RaisePropertyChangedEvent(ProjectTable item, string propName)
				{
					item.RaisePropertyChangedEvent(propName);
				}
				}

			}
		#endregion //StorageProps

		#endregion //Private/Internal Properties
	}
}
