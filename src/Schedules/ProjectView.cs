/*
 * Holds a project view's display options and routes each through an integer-keyed property
 * storage. The options are a key, a table key, the column sorting, and a settings object with
 * highlighting, visibility, slack, timescale and non-working-time options. StorageProps.Info is a
 * single shared instance that maps each integer key to a typed property description and builds a
 * default storage whose stores read and write the view's own properties. The settings-backed
 * options go through a factory that works on the Settings object. Changes raised by the view, its
 * settings, a timescale or the sort collection are pushed into the current storage by property
 * name, and InitializeStorage switches to a supplied storage and copies the view's values into it.
 */
using System;

#pragma warning disable 436
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Represents the display options in a project control.
	/// </summary>
	public class ProjectView : PropertyChangeNotifierExtended
	{
		#region Constants

		/// <summary>
		/// These integer keys index both the property descriptions built in Initialize and the
		/// stores built in InitDefaultStorage, so each constant must equal the first argument of
		/// the matching TypedPropInfo.
		/// </summary>
		internal static class StorageProps
		{
			internal const int Key = 0;
			internal const int TableKey = 1;
			internal const int SortedColumns = 2;
			internal const int Settings = 3;
			internal const int AreCriticalTasksHighlighted = 4;
			internal const int AreSummaryTasksVisible = 5;
			internal const int IsOutlineStructurePreservedWhenSorting = 6;
			internal const int IsSlackVisible = 7;
			internal const int Timescale = 8;
			internal const int NonWorkingTimeHighlightStyle = 9;

			internal class Info : GanttStoragePropsInfo<ProjectView>
			{
				#region Member Variables

				/// <summary>
				/// Factory for the stores of keys 4 to 9, whose values live on the view's
				/// ProjectViewSettings object rather than on the view itself.
				/// </summary>
				internal SubObjectDelegateStoreFactory<ProjectView, ProjectViewSettings> _settingsProps; 

				private static Info g_instance = new Info();

				#endregion //Member Variables

				#region Instance

				internal static Info Instance
				{
					get { return g_instance; }
				}

				#endregion //Instance	
			
				#region Base Class Overrides

				#region Initialize

				/// <summary>
				/// Runs in a fixed order: first the storage retriever, then the property map via
				/// FillMap, and only after that the default storage.
				/// </summary>
				protected override void Initialize(IMap<int, PropInfo> map)
				{
					// initialize this here since it must be initialized before any of the
					// calls to FillMap.
					Func<ProjectView, IPropertyStorage<ProjectView, int>> getStorage = _storageRetriever = i => i._storage;

					// The keys here are written as literals, so they must stay in step with the
					// StorageProps constants. SortedColumns and Timescale get a converter and
					// CopyMethod.Reference, while the Settings entry gets neither.
					PropInfo[] props = 
					{
						new TypedPropInfo<ProjectView, string>(			0, "Key", getStorage, ProjectViewProperty.Key),
						new TypedPropInfo<ProjectView, string>(			1, "TableKey", getStorage, ProjectViewProperty.TableKey),
						new TypedPropInfo<ProjectView, ProjectColumnSortDescriptionCollection>(			2, "SortedColumns", getStorage, 
																											ProjectViewProperty.SortedColumns,
																											false,
																											new ProjectColumnSortDescriptionCollectionConverter(), 
																											CopyMethod.Reference,
																											null,
																											null,
																											null,
																											true,
																											true),
						
						new TypedPropInfo<ProjectView, ProjectViewSettings>(		3, "Settings", getStorage),
						new TypedPropInfo<ProjectView, bool?>(									4, "AreCriticalTasksHighlighted", getStorage, ProjectViewProperty.AreCriticalTasksHighlighted),
						new TypedPropInfo<ProjectView, bool?>(									5, "AreSummaryTasksVisible", getStorage, ProjectViewProperty.AreSummaryTasksVisible),
						new TypedPropInfo<ProjectView, bool?>(									6, "IsOutlineStructurePreservedWhenSorting", getStorage, ProjectViewProperty.IsOutlineStructurePreservedWhenSorting),
						new TypedPropInfo<ProjectView, bool?>(									7, "IsSlackVisible", getStorage, ProjectViewProperty.IsSlackVisible),
						new TypedPropInfo<ProjectView, TimescaleBase>(									8, "Timescale", getStorage,
																											ProjectViewProperty.Timescale,
																											false,
																											new XmlDeserializerConverter(typeof(Infragistics.Controls.Schedules.Timescale), Infragistics.Controls.Schedules.Timescale.SerializationInfo.GetSerializer()), 
																											CopyMethod.Reference,
																											null,
																											null,
																											null,
																											true,
																											true),
						new TypedPropInfo<ProjectView, NonWorkingTimeHighlightStyle?>(				9, "NonWorkingTimeHighlightStyle", getStorage, ProjectViewProperty.NonWorkingTimeHighlightStyle),
					};

					FillMap(props, map);

					InitDefaultStorage();
				}
				#endregion //Initialize

				#region InitDefaultStorage
				private void InitDefaultStorage()
				{
					// Each entry maps a StorageProps key to a store that reads and writes the
					// matching view property through delegates.
					var map = MapsFactory.CreateMapHelper<int, IPropertyStore>();

					map[StorageProps.Key] = new DelegatePropertyStore<ProjectView, string>(i => i.Key, (i, v) => i.Key = v);
					map[StorageProps.TableKey] = new DelegatePropertyStore<ProjectView, string>(i => i.TableKey, (i, v) => i.TableKey = v);
					map[StorageProps.SortedColumns] = new DelegatePropertyStore<ProjectView, ProjectColumnSortDescriptionCollection>(
						item => item.SortedColumns,
						(item, v) => item.SortedColumns = v);

					// Kept in a local because the settings factory below needs this same store as
					// well as the map entry.
					var settingsStore = new DelegatePropertyStore<ProjectView, ProjectViewSettings>(
						i => i.Settings,
						(i, v) => i.Settings = v);

					map[StorageProps.Settings] = settingsStore;

					// The factory receives the map, the Settings store and a creator for a new
					// ProjectViewSettings. Each Create call then registers a store for one of keys
					// 4 to 9 whose getter and setter act on the settings object.
					this._settingsProps = new SubObjectDelegateStoreFactory<ProjectView, ProjectViewSettings>(this, map, settingsStore, (i) => new ProjectViewSettings());
					_settingsProps.Create(StorageProps.AreCriticalTasksHighlighted, i => i.AreCriticalTasksHighlighted, (i, v) => i.AreCriticalTasksHighlighted = v);
					_settingsProps.Create(StorageProps.AreSummaryTasksVisible, i => i.AreSummaryTasksVisible, (i, v) => i.AreSummaryTasksVisible = v);
					_settingsProps.Create(StorageProps.IsOutlineStructurePreservedWhenSorting, i => i.IsOutlineStructurePreservedWhenSorting, (i, v) => i.IsOutlineStructurePreservedWhenSorting = v);
					_settingsProps.Create(StorageProps.IsSlackVisible, i => i.IsSlackVisible, (i, v) => i.IsSlackVisible = v);
					_settingsProps.Create(StorageProps.Timescale, i => i.Timescale, (i, v) => i.Timescale = v);
					_settingsProps.Create(StorageProps.NonWorkingTimeHighlightStyle, i => i.NonWorkingTimeHighlightStyle, (i, v) => i.NonWorkingTimeHighlightStyle = v);

					// The default storage wraps the completed map and is shared through the
					// singleton by every view that has not been given its own storage.
					this._defaultStorage = new PropertyStorage<ProjectView, int>(map, this);
				} 
				#endregion // InitDefaultStorage

				#region SyncPropToStorageOverride
				protected override void SyncPropToStorageOverride(ProjectView item, PropInfo prop, IPropertyStorage<ProjectView, int> itemStorage)
				{
					base.SyncPropToStorageOverride(item, prop, itemStorage);

					// When the Settings instance is swapped, the factory is notified so that the
					// settings-backed stores follow the new object for this view.
					if (StorageProps.Settings == prop._key)
						this._settingsProps.OnSubObjectInstanceChanged(item);

				} 
				#endregion // SyncPropToStorageOverride

				#endregion //Base Class Overrides

				#region Methods
				#region Internal Methods

				#region GetDataItemInternal

				/// <summary>
				/// Returns the raw field, which may still be an IdToken wrapper, unlike the public
				/// DataItem getter that unwraps it.
				/// </summary>
				internal static object GetDataItemInternal(ProjectView item)
				{
					return item._dataItem;
				}

				#endregion //GetDataItemInternal

				#region RaisePropertyChangedEvent

				internal static void RaisePropertyChangedEvent(ProjectView item, string propName)
				{
					item.RaisePropertyChangedEvent(propName);
				}

				#endregion //RaisePropertyChangedEvent	
				#endregion //Internal Methods
				#endregion //Methods
			}
		}

		#endregion // Constants

		#region Member Variables

		private string _key;
		private string _tableKey;
		private ProjectColumnSortDescriptionCollection _sortedColumns;
		private ProjectViewSettings _settings;

		private object _dataItem;

		/// <summary>
		/// Every new view starts on the shared default storage until InitializeStorage replaces it.
		/// </summary>
		private IPropertyStorage<ProjectView, int> _storage = StorageProps.Info.Instance._defaultStorage;

		#endregion // Member Variables

		#region Constructor
		/// <summary>
		/// Creates a new instance of the ProjectView class.
		/// </summary>
		public ProjectView() { }
		#endregion // Constructor

		#region Base class overrides

		#region OnSubObjectPropertyChanged
		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			// Property names raised by the settings object are passed straight through, because
			// the settings-backed entries use the same names as the settings properties.
			if (sender == this || sender == _settings)
			{
				StorageProps.Info.Instance.SyncPropToStorage(this, property);
			}
			else if (sender is TimescaleBase)
			{
				// Any timescale change, whatever property changed inside it, is synced as the
				// whole Timescale entry.
				StorageProps.Info.Instance.SyncPropToStorage(this, "Timescale");
			}
			else if (sender == _sortedColumns)
			{
				StorageProps.Info.Instance.SyncPropToStorage(this, "SortedColumns");
			}
			
			// The base handler runs after syncing, so the storage already holds the new value when
			// the change is passed on.
			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}
		#endregion // OnSubObjectPropertyChanged

		#endregion // Base Class Overrides

		#region Properties

		#region DataItem

		/// <summary>
		/// Returns the bound data item that corresponds to the view.
		/// </summary>
		public object DataItem
		{
			get
			{
				// The stored item may be an IdToken wrapper; in that case the token's DataItem is
				// returned instead of the token itself.
				var token = _dataItem as ViewItemManager<ProjectView>.IdToken;
				return token == null ? _dataItem : token.DataItem;
			}
			internal set { _dataItem = value; }
		}

		#endregion // DataItem

		#region Key

		/// <summary>
		/// Gets/sets the key/identifier for the view.
		/// </summary>
		public string Key
		{
			get { return _key; }
			set
			{
				SetField<string>(ref _key, value, "Key");
			}
		}
		#endregion // Key

		#region SortedColumns

		/// <summary>
		/// Describes the sorting of the table columns.
		/// </summary>
		public ProjectColumnSortDescriptionCollection SortedColumns
		{
			get
			{
				// The collection is created lazily on first read, with the view registered as a
				// listener so that sort changes reach OnSubObjectPropertyChanged and get synced as
				// SortedColumns.
				if (_sortedColumns == null)
				{
					_sortedColumns = new ProjectColumnSortDescriptionCollection();
					this._sortedColumns.PropChangeListeners.Add(this);
				}
				return _sortedColumns;
			}
			private set
			{
				// Assigning the same instance does nothing, so no listener bookkeeping or change
				// notification happens.
				if (_sortedColumns != value)
				{
					ScheduleUtilities.ManageListenerHelper<ProjectColumnSortDescriptionCollection>(ref _sortedColumns, value, this);
					this.RaisePropertyChangedEvent("SortedColumns");
				}
			}
		}

		#endregion // SortedColumns

		#region Settings
		/// <summary>
		/// Gets/sets ProjectViewSettings that denotes the additional settings for ProjectView control.
		/// </summary>
		public ProjectViewSettings Settings
		{
			get { return _settings; }
			set
			{
				// Replacing the settings moves the view's listener registration to the new object,
				// and OnPropertyChanged then reports "Settings".
				if (_settings != value)
				{
					PropertyChangeListenerList.ManageListenerHelper<ProjectViewSettings>(ref _settings, value, this);
					this.OnPropertyChanged("Settings");
				}

			}
		}
		#endregion //Settings
		

		#region TableKey

		/// <summary>
		/// Gets/sets the key for the task table to use in the presenter or splitPane.
		/// </summary>
		public string TableKey
		{
			get { return _tableKey; }
			set
			{
				SetField<string>(ref _tableKey, value, "TableKey");
			}
		}
		#endregion // TableKey
		#endregion // Properties

		#region Methods

		internal void InitializeStorage(IPropertyStorage<ProjectView, int> storage)
		{
			// The field is assigned before copying, and values are read from the shared default
			// storage, which reads them from this view, and then written into the new storage.
			this._storage = storage;

			// push values to the new storage
			StorageProps.Info.Instance.CopyValues(this, _storage, this, StorageProps.Info.Instance._defaultStorage);
		}

		#region FromTimescaleXml

		/// <summary>
		/// Deserializes an XML document (represented as a string) to a TimeScale object.
		/// </summary>
		/// <param name="xml">XML represented as a string to deserialize.</param>
		/// <returns></returns>
		public static Timescale FromTimescaleXml(string xml)
		{
			return Timescale.FromXml(xml);
		}

		#endregion // FromTimescaleXml

		#region ToTimescaleXml

		/// <summary>
		/// Returns the XML representation of the Timescale object.
		/// </summary>
		/// <param name="timescale"></param>
		/// <returns></returns>
		public static string ToTimescaleXml(Timescale timescale)
		{
			return Timescale.ToXml(timescale);
		}

		#endregion // ToTimescaleXml

		#endregion // Methods
	}
} 
#pragma warning restore 436
