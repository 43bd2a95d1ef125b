/*
 * ProjectColumn holds the values shown for one column on each project row: a key, header text,
 * width, a settings sub-object and an opaque data item. Each value is also exposed through an
 * integer-keyed property storage, defined by the nested StorageProps class. Until
 * InitializeStorage installs another storage, every column uses the shared default storage built
 * by StorageProps.Info, which reads and writes the column's own properties through delegates. When
 * the column or its current settings object reports a property change, OnSubObjectPropertyChanged
 * syncs that property into the storage before passing the notification to the base class.
 */
using System;
using System.ComponentModel;
using Infragistics.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

#pragma warning disable 1591

namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Represents a column displayed for each project row in the View.
    /// </summary>
    public class ProjectColumn : PropertyChangeNotifierExtended
    {
        #region Fields

        private string _key = null;
        private ProjectColumnSettings _settings =  null;
        private string _headerText = null;
		private Infragistics.Controls.Grids.ColumnWidth? _width = null;

        private object _dataItem = null;

        /// <summary>
        /// Every new column starts on the one default storage shared through the Info singleton;
        /// InitializeStorage replaces it per column.
        /// </summary>
        private IPropertyStorage<ProjectColumn, int> _storage = StorageProps.Info.Instance._defaultStorage;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="ProjectColumn"/>
        /// </summary>
        public ProjectColumn() : base()
        {
        }

        #endregion //Constructors

        #region Overrides

        #region OnSubObjectPropertyChanged

        /// <summary>
        /// Runs for change notifications from the column itself and from sub-objects it listens to,
        /// such as the settings object hooked up in the Settings setter.
        /// </summary>
        internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
        {
            // Only notifications from this column or from the settings instance currently held are
            // synced; other senders go straight to the base class.
            if (sender == this ||
                sender == this._settings)
            {
                // The property name is passed through as a string, so it must match a name
                // registered in StorageProps.Info for the value to reach the storage.
                StorageProps.Info.Instance.SyncPropToStorage(this, property);
            }

            base.OnSubObjectPropertyChanged(sender, property, extraInfo);
        }

        #endregion //OnSubObjectPropertyChanged

        #endregion //Overrides

        #region Properties

        #region Public Properties

        /// <summary>
        /// Returns the data item for the project column
        /// </summary>
        public object DataItem
        {
            get
            {
                // The stored item may be a ViewItemManager IdToken wrapper rather than the data
                // itself; the getter unwraps it, while GetDataItemInternal returns the raw field,
                // token included.
                ViewItemManager<ProjectColumn>.IdToken token = this._dataItem as ViewItemManager<ProjectColumn>.IdToken;

                if (token == null)
                    return this._dataItem;

                return token.DataItem;
            }
            internal set
            {
                this._dataItem = value;
            }
        }

        /// <summary>
        /// Gets/sets the text that will be displayed in the header for the column
        /// </summary>
        [DefaultValue(null)]
        public string HeaderText
        {
            get
            {
                return this._headerText;
            }
            set
            {
                // The name string matches the name registered for this value in StorageProps.Info,
                // which the storage sync depends on.
                this.SetField(
                    ref this._headerText, value, "HeaderText");
            }
        }

        /// <summary>
        /// Gets/sets a key that can be associated with the Column.
        /// </summary>
        public string Key
        {
            get
            {
                return this._key;
            }
            set
            {
                // As with HeaderText, the name passed here must stay equal to the registered name
                // "Key".
                this.SetField(
                    ref this._key, value, "Key");
            }
        }

        /// <summary>
        /// Gets/sets the settings for the column.
        /// </summary>
        /// <seealso cref="ProjectColumnSettings"/>
        public ProjectColumnSettings Settings
        {
            get
            {
                return this._settings;
            }
            set
            {
                // The comparison is by reference, so assigning the instance already held raises no
                // notification and changes no listeners.
                if (this._settings != value)
                {
                    // ManageListenerHelper replaces the field and adjusts listening on the old and
                    // new settings, so changes inside the settings come back through
                    // OnSubObjectPropertyChanged and its sender == _settings check.
                    ScheduleUtilities.ManageListenerHelper(ref this._settings,
                        value, this, true);

                    // Needed here because the setter does not go through SetField, which the other
                    // setters use to notify.
                    this.OnPropertyChanged("Settings");
                }
            }
        }

        /// <summary>
        /// Gets/sets the width of the column.
        /// </summary>
        [DefaultValue(null)]
        public Infragistics.Controls.Grids.ColumnWidth? Width
        {
            get
            {
                return this._width;
            }
            set
            {
                // The value is nullable; null means no width is set on the column.
                this.SetField(
                    ref this._width, value, "Width");
            }
        }

        #endregion //Public Properties

        #endregion // Properties

        #region Methods

        #region Copy


        /// <summary>
        /// Produces a new, detached column: DataItem and any custom storage are not carried over,
        /// so the copy starts on the shared default storage.
        /// </summary>
        internal ProjectColumn Copy()
        {
            ProjectColumn column = new ProjectColumn();


            // These go through the public setters, so each assignment on the new column raises its
            // own change notification.
            column.Key = this.Key;
            column.HeaderText = this.HeaderText;
            column.Width = this.Width;

            
            // A null settings object leaves the copy's settings null as well.
            if (this._settings != null)
            {
                // The copy gets its own settings instance, so later edits to either column's
                // settings do not affect the other.
                ProjectColumnSettings settings = this._settings.Copy();
                // Assigned with SetField rather than the Settings setter, so ManageListenerHelper
                // is not called for the copied settings.
                column.SetField(ref column._settings, settings, "Settings");
            }

            return column;
        }

        #endregion //Copy

        #endregion // Methods

        #region InitializeStorage

        /// <summary>
        /// Swaps in a storage for this column, then copies all current values into it from the
        /// default storage, which reads them from the column's own properties.
        /// </summary>
        internal void InitializeStorage(IPropertyStorage<ProjectColumn, int> storage)
        {
            this._storage = storage;

            StorageProps.Info.Instance.CopyValues(
                this, this._storage, this, StorageProps.Info.Instance._defaultStorage, null, null);
        }

        #endregion //InitializeStorage

        #region SetValue

        private void SetValueHelper<T>(int prop, T newVal)
        {
            // Writes go through whichever storage is current, the shared default one or the one
            // set by InitializeStorage.
            _storage.SetValue<T>(this, prop, newVal);
        }

        #endregion //SetValue

        #region Internal

        #region StorageProps Class

        /// <summary>
        /// Each constant is the key of one property in both the PropInfo map and the storage map;
        /// ids 5 to 14 are values held on the settings sub-object rather than on the column.
        /// </summary>
        internal static class StorageProps
        {
            internal const int Id = 0;

            internal const int Key = 1;
            internal const int HeaderText = 2;
            internal const int Width = 3;
            internal const int Settings = 4;
            internal const int HeaderTemplate = 5;
            internal const int HeaderTextHorizontalAlignment = 6;
            internal const int HeaderTextVerticalAlignment = 7;
            internal const int IsReadOnly = 8;
            internal const int AllowHide = 9;
            internal const int AllowMove = 10;
            internal const int AllowResize = 11;
            internal const int AllowShow = 12;
            internal const int MaxWidth = 13;
            internal const int MinWidth = 14;

            #region Info Class

            /// <summary>
            /// The singleton that builds the property metadata for ProjectColumn and the shared
            /// default storage.
            /// </summary>
            internal class Info : GanttStoragePropsInfo<ProjectColumn>
            {
                #region Member Vars

                /// <summary>
                /// Builds the stores for values that live on ProjectColumnSettings and is notified
                /// when a column's settings instance changes.
                /// </summary>
                private SubObjectDelegateStoreFactory<ProjectColumn, ProjectColumnSettings> _settingsProps;

                #endregion //Member Vars

                #region Initialize

                protected override void Initialize(IMap<int, PropInfo> map)
                {
                    // The lambda returns the column's current _storage at call time, so each
                    // PropInfo follows a storage swapped in later by InitializeStorage; it is also
                    // saved to the base field _storageRetriever.
                    Func<ProjectColumn, IPropertyStorage<ProjectColumn, int>> storageRetriever =
						_storageRetriever = (i) => i._storage;
                    // Id has no column property behind it, and Settings passes null where the
                    // others pass a ProjectColumnProperty value; Width alone gets a converter,
                    // which wraps ColumnWidthTypeConverter for the nullable type.
                    PropInfo[] props = new PropInfo[]
                    {
                        new TypedPropInfo<ProjectColumn,string>(
                            Id, "Id", storageRetriever, 
                            ProjectColumnProperty.Id, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn,string>(
                            Key, "Key", storageRetriever, 
                            ProjectColumnProperty.Key, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn,string>(
                            HeaderText, "HeaderText", storageRetriever, 
                            ProjectColumnProperty.HeaderText, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, Infragistics.Controls.Grids.ColumnWidth?>(
                            Width, "Width", storageRetriever, 
                            ProjectColumnProperty.Width, false, 
                            new TypeConverterToConverter(
								typeof(Infragistics.Controls.Grids.ColumnWidth?), 
								new Infragistics.Controls.Grids.Primitives.ColumnWidthTypeConverter()),
                            CopyMethod.UseSimpleCopy, null),

                        new TypedPropInfo<ProjectColumn, ProjectColumnSettings>(
                            Settings, "Settings", storageRetriever, 
                            null, false, null,
                            CopyMethod.UseSimpleCopy, null),

                        new TypedPropInfo<ProjectColumn, DataTemplate>(
                            HeaderTemplate, "HeaderTemplate", storageRetriever, 
                            ProjectColumnProperty.HeaderTemplate, false, null,
                            CopyMethod.UseSimpleCopy, null, null, null, false, true),

                        new TypedPropInfo<ProjectColumn, HorizontalAlignment?>(
                            HeaderTextHorizontalAlignment, "HeaderTextHorizontalAlignment", storageRetriever, 
                            ProjectColumnProperty.HeaderTextHorizontalAlignment, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, VerticalAlignment?>(
                            HeaderTextVerticalAlignment, "HeaderTextVerticalAlignment", storageRetriever, 
                            ProjectColumnProperty.HeaderTextVerticalAlignment, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, bool?>(
                            IsReadOnly, "IsReadOnly", storageRetriever, 
                            ProjectColumnProperty.IsReadOnly, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, bool?>(
                            AllowHide, "AllowHide", storageRetriever, 
                            ProjectColumnProperty.AllowHide, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, bool?>(
                            AllowMove, "AllowMove", storageRetriever, 
                            ProjectColumnProperty.AllowMove, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, bool?>(
                            AllowResize, "AllowResize", storageRetriever, 
                            ProjectColumnProperty.AllowResize, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, bool?>(
                            AllowShow, "AllowShow", storageRetriever, 
                            ProjectColumnProperty.AllowShow, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, double?>(
                            MaxWidth, "MaxWidth", storageRetriever, 
                            ProjectColumnProperty.MaxWidth, false, null,
                            CopyMethod.UseSimpleCopy),

                        new TypedPropInfo<ProjectColumn, double?>(
                            MinWidth, "MinWidth", storageRetriever, 
                            ProjectColumnProperty.MinWidth, false, null,
                            CopyMethod.UseSimpleCopy)
                    };

                    // Registers every PropInfo in the map under its integer key.
                    StoragePropsInfo.FillMap(props, map);

                    this.InitDefaultStorage();
                }

                #endregion //Initialize

                #region InitDefaultStorage

                private void InitDefaultStorage()
                {
                    IMap<int, IPropertyStore> storageMap =
                        MapsFactory.CreateMapHelper<int, IPropertyStore>();

                    // The column has no Id property, so Id is kept in a dictionary store keyed per
                    // column instead of a delegate store.
                    storageMap[StorageProps.Id] =
                        new DictionaryPropertyStore<ProjectColumn, string>(null, null);

                    // Delegate stores read and write the column's public properties, so a write
                    // through the default storage runs the normal setter and its notification.
                    storageMap[StorageProps.Key] =
                        new DelegatePropertyStore<ProjectColumn, string>(i => i.Key, (i, v) => i.Key = v, null, true);

                    storageMap[StorageProps.HeaderText] =
                        new DelegatePropertyStore<ProjectColumn, string>(i => i.HeaderText, (i, v) => i.HeaderText = v, null, true);

                    storageMap[StorageProps.Width] =
                        new DelegatePropertyStore<ProjectColumn, Infragistics.Controls.Grids.ColumnWidth?>(i => i.Width, (i, v) => i.Width = v, null, true);

                    // Kept in a local because the sub-object factory below needs the Settings
                    // store to reach the settings instance.
                    DelegatePropertyStore<ProjectColumn, ProjectColumnSettings> settingsStorage =
                        new DelegatePropertyStore<ProjectColumn, ProjectColumnSettings>(i => i.Settings, (i, v) => i.Settings = v, null, true);
                    storageMap[StorageProps.Settings] = settingsStorage;

                    // settings props
                    _settingsProps = new SubObjectDelegateStoreFactory<ProjectColumn, ProjectColumnSettings>(
                        this, storageMap, settingsStorage, (i) => new ProjectColumnSettings());
                    // Each Create call registers a store under its StorageProps id that reads and
                    // writes the named property on the column's settings object.
                    this._settingsProps.Create<DataTemplate>(StorageProps.HeaderTemplate, 
                        i => i.HeaderTemplate, (i, v) => i.HeaderTemplate = v, null, true);

                    this._settingsProps.Create<HorizontalAlignment?>(StorageProps.HeaderTextHorizontalAlignment, 
                        i => i.HeaderTextHorizontalAlignment, (i, v) => i.HeaderTextHorizontalAlignment = v, null, true);

                    this._settingsProps.Create<VerticalAlignment?>(StorageProps.HeaderTextVerticalAlignment, 
                        i => i.HeaderTextVerticalAlignment, (i, v) => i.HeaderTextVerticalAlignment = v, null, true);

                    this._settingsProps.Create<bool?>(StorageProps.IsReadOnly, 
                        i => i.IsReadOnly, (i, v) => i.IsReadOnly = v, null, true);

                    this._settingsProps.Create<bool?>(StorageProps.AllowHide, 
                        i => i.AllowHide, (i, v) => i.AllowHide = v, null, true);

                    this._settingsProps.Create<bool?>(StorageProps.AllowMove, 
                        i => i.AllowMove, (i, v) => i.AllowMove = v, null, true);

                    this._settingsProps.Create<bool?>(StorageProps.AllowResize, 
                        i => i.AllowResize, (i, v) => i.AllowResize = v, null, true);

                    this._settingsProps.Create<bool?>(StorageProps.AllowShow, 
                        i => i.AllowShow, (i, v) => i.AllowShow = v, null, true);

                    this._settingsProps.Create<double?>(StorageProps.MaxWidth, 
                        i => i.MaxWidth, (i, v) => i.MaxWidth = v, null, true);

                    this._settingsProps.Create<double?>(StorageProps.MinWidth, 
                        i => i.MinWidth, (i, v) => i.MinWidth = v, null, true);

                    // The finished map becomes the shared default storage, which new columns take
                    // as their initial _storage.
                    this._defaultStorage =
                       new PropertyStorage<ProjectColumn, int>(storageMap, this);
                }

				#endregion //InitDefaultStorage

				#region SyncPropToStorageOverride

				/// <summary>
				/// After the base sync, a change of the Settings property tells the factory that
				/// this column's settings instance has changed, so the settings-backed stores can
				/// pick up the new instance.
				/// </summary>
				protected override void SyncPropToStorageOverride(ProjectColumn item, PropInfo prop, IPropertyStorage<ProjectColumn, int> itemStorage)
                {
                    base.SyncPropToStorageOverride(item, prop, itemStorage);
                    switch (prop._key)
                    {
                        case StorageProps.Settings:
                            {
                                this._settingsProps.OnSubObjectInstanceChanged(item);
                                break;
                            }
                    }
                }

				#endregion //SyncPropToStorageOverride

				#region GetDataItem

				internal static object GetDataItemInternal(ProjectColumn item)
                {
                    // Returns the raw field, so an IdToken is handed back as is rather than
                    // unwrapped.
                    return item._dataItem;
                }

                #endregion //GetDataItem

                #region RaisePropertyChangedEvent

                /// <summary>
                /// Raises the column's property-changed event for the given name from the static
                /// storage code.
                /// </summary>
                internal static void RaisePropertyChangedEvent(ProjectColumn item, string propName)
                {
                    item.RaisePropertyChangedEvent(propName);
                }

                #endregion //RaisePropertyChangedEvent

                #region Instance

                /// <summary>
                /// Created once; the _storage field initializer of every ProjectColumn reads its
                /// _defaultStorage.
                /// </summary>
                internal static readonly Info Instance = new Info();

                #endregion //Instance
            }

            #endregion //Info Class
        }

        #endregion //StorageProps Class

        #endregion //Internal
    }
}
