using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using Infragistics.Collections;

#if SILVERLIGHT
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
#else
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
#endif

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A class that contains project calendar data.
	/// </summary>
	public class ProjectCalendar : PropertyChangeNotifierExtended
    {
        #region Member Variables

        private bool _isBaseCalendar;
        private string _uniqueId;
        private string _displayName;
        private string _baseCalendarId;
        private ScheduleDaysOfWeek _daysOfWeek;
        private ObservableCollectionExtended<ProjectCalendarWorkWeek> _workWeeks;
        private ObservableCollectionExtended<ProjectCalendarException> _exceptions;
        private object _dataItem;

        // The range of working times for the day on the calendar.
        [ThreadStatic]
        private static TimeRange[] _defaultWorkingTimeRanges;

        #endregion // Member Variables
        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="ProjectCalendar"/> class.
        /// </summary>
        public ProjectCalendar()
        {
            // Initialize the storage from the default value storage.
            _storage = StorageProps.Info.Instance._defaultStorage;

            // Initialize the collections as non nullable.
            ScheduleUtilities.ManageListenerHelper(ref _workWeeks,
                new ObservableCollectionExtended<ProjectCalendarWorkWeek>(allowNullItems: false, allowResetEvents: true), this, false);
            ScheduleUtilities.ManageListenerHelper(ref _exceptions,
                new ObservableCollectionExtended<ProjectCalendarException>(allowNullItems: false, allowResetEvents: true), this, false);
        }

        #endregion // Constructor
        #region Overrides

        #region OnSubObjectPropertyChanged

		private IPropertyStorage<ProjectCalendar, int> _storage;
		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if (sender == this)
			{
				// Update storage if needed.
				StorageProps.Info.Instance.SyncPropToStorage(this, property);
			}
			else if (sender == this._exceptions)
			{
				StorageProps.Info.Instance.SyncPropToStorage(this, "Exceptions");
			}
			else if (sender == this._workWeeks)
			{
				StorageProps.Info.Instance.SyncPropToStorage(this, "WorkWeeks");
			}

			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		} 

        #endregion // OnSubObjectPropertyChanged

        #endregion // Overrides
        #region Properties
        #region BaseCalendarId

        /// <summary>
        /// Unique id of the base calendar from which this calendar is derived.
        /// </summary>
        public string BaseCalendarId
        {
            get
            {
                return _baseCalendarId;
            }
            set
            {
                this.SetField(ref _baseCalendarId, value);
            }
        }

        #endregion // BaseCalendarId
        #region DataItem

		/// <summary>
		/// Returns the data item associated with this item if any.
		/// </summary>
		public object DataItem
		{
			get
			{
                var idToken = _dataItem as ViewItemManager<ProjectCalendar>.IdToken;
				if (idToken == null)
					return _dataItem;
				else
					return idToken.DataItem;
			}

			internal set { _dataItem = value; }
		}

		#endregion // DataItem
        #region DaysOfWeek

        /// <summary>
        /// A <see cref="ScheduleDaysOfWeek"/> that represents the days of the week the calendar is working.
        /// </summary>
        public ScheduleDaysOfWeek DaysOfWeek
        {
            get
            {
                return _daysOfWeek;
            }
            set
            {
                if (value != _daysOfWeek)
                {
                    ScheduleUtilities.ManageListenerHelper(ref _daysOfWeek, value, this, true);
                    this.OnPropertyChanged("DaysOfWeek");
                }
            }
        }

        #endregion // DaysOfWeek
        #region Exceptions

        /// <summary>
        /// Collection of <see cref="ProjectCalendarException"/>s that denote specific attributes on a given date in a ProjectView.
        /// </summary>
        public ObservableCollectionExtended<ProjectCalendarException> Exceptions
        {
            get { return _exceptions; }
            private set
            {
                if (_exceptions != value)
                {
                    ScheduleUtilities.ManageListenerHelper(ref _exceptions, value, this, false);
                    RaisePropertyChangedEvent("Exceptions");
                }
            }
        } 

        #endregion // Exceptions
        #region IsBaseCalendar

        /// <summary>
        /// Indicates whether this calendar is a base calendar.
        /// </summary>
        public bool IsBaseCalendar
        {
            get
            {
                return _isBaseCalendar;
            }
            set
            {
                this.SetField(ref _isBaseCalendar, value);
            }
        }

        #endregion // IsBaseCalendar
        #region Name

        /// <summary>
        /// Unique name to identify the calendar
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                this.SetField(ref _displayName, value);
            }
        }

        #endregion // Name
        #region UniqueId

        /// <summary>
        /// Unique id for the calendar to correlate with base calendar id.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return _uniqueId;
            }
            set
            {
                this.SetField(ref _uniqueId, value);
            }
        }

        #endregion // UniqueId
        #region WorkWeeks

        /// <summary>
        /// Collection of <see cref="ProjectCalendarWorkWeek"/>s that are special work weeks with specific day settings for the length of the work week.
        /// </summary>
        public ObservableCollectionExtended<ProjectCalendarWorkWeek> WorkWeeks
        {
            get { return _workWeeks; }
            private set
            {
                if (_workWeeks != value)
                {
                    ScheduleUtilities.ManageListenerHelper(ref _workWeeks, value, this, false);
                    RaisePropertyChangedEvent("WorkWeeks");
                }
            }
        }

        #endregion // WorkWeeks
        #endregion // Properties
        #region Internal

		// The range of working times for the day on the calendar.
        internal static TimeRange[] DefaultWorkingTimeRanges
		{
			get
			{
				return _defaultWorkingTimeRanges = _defaultWorkingTimeRanges ?? new[]
					{
						new TimeRange(TimeSpan.FromHours(8), TimeSpan.FromHours(12)),
						new TimeRange(TimeSpan.FromHours(13), TimeSpan.FromHours(17))
					};
			}
		}

		internal void InitializeStorage(IPropertyStorage<ProjectCalendar, int> storage)
		{
			_storage = storage;
			StorageProps.Info.Instance.CopyValues<ProjectCalendar>(this, _storage,
				this, StorageProps.Info.Instance._defaultStorage);
		}
		#endregion // Internal
		#region Methods
		#region Static
		#region FromXml Convert methods

		/// <summary>
		/// Gets a <see cref="ScheduleDaysOfWeek"/> from XML.
		/// </summary>
		/// <param name="xml">XML from which to load schedule days of week.</param>
		/// <returns>Schedule days of week.</returns>
		public static ScheduleDaysOfWeek FromDaysOfWeekXml(string xml)
		{
			return ScheduleDaysOfWeek.FromXml(xml);
		}

		/// <summary>
		/// Gets an <see cref="ObservableCollectionExtended{ProjectCalendarException}"/> from XML.
		/// </summary>
		/// <param name="xml">XML from which to load ObservableCollectionExtended.</param>
		/// <returns>ObservableCollectionExtended of ProjectCalendarExceptions.</returns>
		public static ObservableCollectionExtended<ProjectCalendarException> FromExceptionsXml(string xml)
		{
			return ProjectUtilities.PropValFromString<ObservableCollectionExtended<ProjectCalendarException>>(StorageProps.Info.Instance, StorageProps.Exceptions, xml);
		}

		/// <summary>
		/// Gets an <see cref="ObservableCollectionExtended{ProjectCalendarWorkWeek}"/> from XML.
		/// </summary>
		/// <param name="xml">XML from which to load ObservableCollectionExtended.</param>
		/// <returns>ObservableCollectionExtended of ProjectCalendarWorkWeeks.</returns>
		public static ObservableCollectionExtended<ProjectCalendarWorkWeek> FromWorkWeeksXml(string xml)
		{
			return ProjectUtilities.PropValFromString<ObservableCollectionExtended<ProjectCalendarWorkWeek>>(StorageProps.Info.Instance, StorageProps.WorkWeeks, xml);
		}
		
		#endregion // FromXml Convert methods
		#region ToXml Convert methods

		/// <summary>
		/// Gets XML from a schedule days of week.
		/// </summary>
		/// <param name="daysOfWeek">Days of week from which to create XML.</param>
		/// <returns>Schedule days of week converted to XML.</returns>
		public static string ToDaysOfWeekXml(ScheduleDaysOfWeek daysOfWeek)
		{
			return ScheduleDaysOfWeek.ToXml(daysOfWeek);
		}

		/// <summary>
		/// Gets XML from an <see cref="ObservableCollectionExtended{ProjectCalendarException}"/>.
		/// </summary>
		/// <param name="exceptions">ObservableCollectionExtended of ProjectCalendarException from which to create XML.</param>
		/// <returns>Project calendar exceptions converted to XML.</returns>
		public static string ToExceptionsXml(ObservableCollectionExtended<ProjectCalendarException> exceptions)
		{
			return ProjectUtilities.PropValToXml<ObservableCollectionExtended<ProjectCalendarException>>(StorageProps.Info.Instance, StorageProps.Exceptions, exceptions);
		}

		/// <summary>
		/// Gets XML from an <see cref="ObservableCollectionExtended{ProjectCalendarWorkWeek}"/>.
		/// </summary>
		/// <param name="exceptions">ObservableCollectionExtended of ProjectCalendarWorkWeek from which to create XML.</param>
		/// <returns>Project calendar work weeks converted to XML.</returns>
		public static string ToWorkWeeksXml(ObservableCollectionExtended<ProjectCalendarWorkWeek> exceptions)
		{
			return ProjectUtilities.PropValToXml<ObservableCollectionExtended<ProjectCalendarWorkWeek>>(StorageProps.Info.Instance, StorageProps.WorkWeeks, exceptions);
		}

		#endregion // ToXml Convert methods
		#endregion // Static
		#endregion // Methods
		#region StorageProps (nested class)

        internal static class StorageProps
        {
            internal const int UniqueId = 0;
            internal const int DisplayName = 1;
            internal const int BaseCalendarId = 2;
            internal const int IsBaseCalendar = 3;
            internal const int DaysOfWeek = 4;
            internal const int Exceptions = 5;
            internal const int WorkWeeks = 6;

            internal class Info : GanttStoragePropsInfo<ProjectCalendar>
            {
                private static Info g_instance = new Info();
                protected override void Initialize(IMap<int, PropInfo> map)
                {
                    Func<ProjectCalendar, IPropertyStorage<ProjectCalendar, int>> storageRetriever
                        = _storageRetriever = i => i._storage;

                    ObjectSerializer propSerializer = CreateSerializer();

                    ObjectSerializer collectionSerializer = CreateSerializer();
                    collectionSerializer.ExcludeRootObjectTag = true;

                    PropInfo[] props = new PropInfo[]
					{
						#region UniqueId

						new TypedPropInfo<ProjectCalendar, string>(StorageProps.UniqueId, "UniqueId", storageRetriever,
																	ProjectCalendarProperty.UniqueId, copyMethod: CopyMethod.Copy),

						#endregion // UniqueId
						#region DisplayName

						new TypedPropInfo<ProjectCalendar, string>(StorageProps.DisplayName, "DisplayName", storageRetriever,
																	ProjectCalendarProperty.DisplayName, copyMethod: CopyMethod.Copy),

						#endregion // DisplayName
						#region BaseCalendarId

						new TypedPropInfo<ProjectCalendar, string>(StorageProps.BaseCalendarId, "BaseCalendarId", storageRetriever,
																	ProjectCalendarProperty.BaseCalendarId, copyMethod: CopyMethod.Copy),

						#endregion // BaseCalendarId
						#region IsBaseCalendar

						new TypedPropInfo<ProjectCalendar, bool>(StorageProps.IsBaseCalendar, "IsBaseCalendar", storageRetriever,
																	ProjectCalendarProperty.IsBaseCalendar, copyMethod: CopyMethod.Copy),

						#endregion // IsBaseCalendar
						#region DaysOfWeek

						new TypedPropInfo<ProjectCalendar, ScheduleDaysOfWeek>(StorageProps.DaysOfWeek, "DaysOfWeek", storageRetriever,
                                                    ProjectCalendarProperty.DaysOfWeek,
                                                    converter: new XmlDeserializerConverter(typeof(ScheduleDaysOfWeek), propSerializer),
                                                    copyMethod: CopyMethod.Reference,
                                                    allowNull: true, suppressDefault: true),

						#endregion // DaysOfWeek
						#region Exceptions

						new TypedPropInfo<ProjectCalendar, ObservableCollectionExtended<ProjectCalendarException>>(StorageProps.Exceptions, "Exceptions", storageRetriever,
                                                    ProjectCalendarProperty.Exceptions,
                                                    converter: new XmlDeserializerConverter(typeof(ObservableCollectionExtended<ProjectCalendarException>), collectionSerializer),
                                                    copyMethod: CopyMethod.ClearAndAddItems,
                                                    allowNull: true, suppressDefault: true),
						#endregion // Exceptions
						#region WorkWeeks

						new TypedPropInfo<ProjectCalendar, ObservableCollectionExtended<ProjectCalendarWorkWeek>>(StorageProps.WorkWeeks, "WorkWeeks", storageRetriever,
                                                    ProjectCalendarProperty.WorkWeeks,
                                                    converter: new XmlDeserializerConverter(typeof(ObservableCollectionExtended<ProjectCalendarWorkWeek>), collectionSerializer),
                                                    copyMethod: CopyMethod.ClearAndAddItems,
                                                    allowNull: true, suppressDefault: true),
						#endregion // WorkWeeks
					};

                    #region Fill map and initialize default storage

                    StoragePropsInfo.FillMap(props, map);

                    InitDefaultStorage();

                    #endregion // Fill map and initialize default storage
                }
                internal static ProjectCalendar.StorageProps.Info Instance
                {
                    get { return g_instance; }
                }
                #region Static

                #region CreateSerializer

                internal static ObjectSerializer CreateSerializer()
                {
                    var attributeParser = new AttributeValueParser();
                    attributeParser.RegisterTypeConverter(typeof(DateRange), new DateRangeConverter());

                    #region ObjectSerializer

                    var objectSerializer = new ObjectSerializer(attributeParser);

                    ScheduleUtilities.RegisterSerializerInfos(objectSerializer);

                    objectSerializer.RegisterReflectionSerializationInfo(typeof(ProjectCalendarException));
                    objectSerializer.RegisterReflectionSerializationInfo(typeof(ProjectCalendarWorkWeek));
                    objectSerializer.RegisterReflectionSerializationInfo(typeof(DateRange));
                    objectSerializer.RegisterInfo(typeof(ObservableCollectionExtended<ProjectCalendarException>), new CollectionSerializationInfo<ObservableCollectionExtended<ProjectCalendarException>, ProjectCalendarException>());
                    objectSerializer.RegisterInfo(typeof(ObservableCollectionExtended<ProjectCalendarWorkWeek>), new CollectionSerializationInfo<ObservableCollectionExtended<ProjectCalendarWorkWeek>, ProjectCalendarWorkWeek>());

                    return objectSerializer;
                    #endregion // ObjectSerializer
                }
                #endregion // CreateSerializer
                #endregion // Static

                #region InitDefaultStorage

                private void InitDefaultStorage()
                {
                    IMap<int, IPropertyStore> defaultProps = MapsFactory.CreateMapHelper<int, IPropertyStore>();

                    #region UniqueId

                    defaultProps[StorageProps.UniqueId] = new DelegatePropertyStore<ProjectCalendar, string>(
                        r => r.UniqueId, (r, v) => r.UniqueId = v);

                    #endregion // UniqueId
                    #region DisplayName

                    defaultProps[StorageProps.DisplayName] = new DelegatePropertyStore<ProjectCalendar, string>(
                        r => r.DisplayName, (r, v) => r.DisplayName = v);

                    #endregion // DisplayName
                    #region BaseCalendarId

                    defaultProps[StorageProps.BaseCalendarId] = new DelegatePropertyStore<ProjectCalendar, string>(
                        r => r.BaseCalendarId, (r, v) => r.BaseCalendarId = v);

                    #endregion // BaseCalendarId
                    #region IsBaseCalendar

                    defaultProps[StorageProps.IsBaseCalendar] = new DelegatePropertyStore<ProjectCalendar, bool>(
                        r => r.IsBaseCalendar, (r, v) => r.IsBaseCalendar = v);

                    #endregion // IsBaseCalendar
                    #region DaysOfWeek

                    defaultProps[StorageProps.DaysOfWeek] = new DelegatePropertyStore<ProjectCalendar, ScheduleDaysOfWeek>(
                        r => r.DaysOfWeek, (r, v) => r.DaysOfWeek = v);

                    #endregion // DaysOfWeek
                    #region Exceptions

                    defaultProps[StorageProps.Exceptions] = new DelegatePropertyStore<ProjectCalendar, ObservableCollectionExtended<ProjectCalendarException>>(
                        r => r.Exceptions, (r, v) => r.Exceptions = v);

                    #endregion // Exceptions
                    #region WorkWeeks

                    defaultProps[StorageProps.WorkWeeks] = new DelegatePropertyStore<ProjectCalendar, ObservableCollectionExtended<ProjectCalendarWorkWeek>>(
                        r => r.WorkWeeks, (r, v) => r.WorkWeeks = v);

                    #endregion // WorkWeeks
                    _defaultStorage = new PropertyStorage<ProjectCalendar, int>(defaultProps, this);
                }
                #endregion // InitDefaultStorage

                #region GetDataItem
                internal static object GetDataItemInternal(ProjectCalendar item)
                {
                    return item._dataItem;
                }
                internal static void RaisePropertyChangedEvent(ProjectCalendar item, string propName)
                {
                    item.RaisePropertyChangedEvent(propName);
                }

                #endregion //GetDataItem
            }
        }
        #endregion // StorageProps (nested class)
	}

    internal abstract class GanttStoragePropsInfo<TItem> : ScheduleStoragePropsInfo, ITypedPropertyChangeListener<TItem, int>
		where TItem : class
	{
		internal Func<TItem, IPropertyStorage<TItem, int>> _storageRetriever;
		internal PropertyStorage<TItem, int> _defaultStorage;

		protected override bool CopyContentsOverride(PropInfo propInfo, object sourceVal, object destVal, MergeMethod mergeMethod)
		{
			bool result = base.CopyContentsOverride(propInfo, sourceVal, destVal, mergeMethod);
			if (!result
				&& sourceVal is System.Collections.ICollection
				&& destVal is System.Collections.ICollection)
			{
				result = propInfo.CopyCollectionOfPropertyType((System.Collections.ICollection)sourceVal, (System.Collections.ICollection)destVal);
			}
			return result;
		}

		internal IPropertyStorage<TItem, int> CreateDefaultDictionaryStorage()
		{
			// Note: When the default dictionary storage is created, we never want it to notify about property changed since it was hooked by an actual ViewItem that will raise all the events and that view item's storage is what needs to do the notifying.
			return new DictionaryPropertyStorage<TItem, int>(null, GetDefaultValueFactories());
		}

		// Note: Used for non Appointment, ProjectView and ProjectCalendar items, which will always use the dictionary storage.
		public void OnPropertyValueChanged(TItem item, int property, object extraInfo)
		{
			// Get the prop info and ensure it's not null (if the property being notified is not one we recognie, we'll just return).
			var propInfo = this.Props[property];
			if (propInfo == null)
				return;

			// Default storage should not contain the actual items.
			var itemStorage = _storageRetriever(item);
			if (_defaultStorage != itemStorage && _defaultStorage != extraInfo)
			{
				propInfo.CopyValue(item, itemStorage, item, _defaultStorage);
			}
		}

		internal DelegatePropertyStore<TItem, TValue> CreateDelegateStore<TValue>(Func<TItem, TValue> getter, Action<TItem, TValue> setter, Func<TItem, bool> hasValue = null, bool raisePropertyChangeNotifications = true)
		{
			if (setter == null)
				setter = RaiseReadOnlyException;

			return new DelegatePropertyStore<TItem, TValue>(getter, setter, hasValue, raisePropertyChangeNotifications);
		}

		private void RaiseReadOnlyException<TValue>(TItem item, TValue value)
		{
			throw new NotSupportedException(ScheduleUtilities.GetString("LE_PropertyIsReadOnly"));
		}
		internal void SyncPropToStorage(TItem item, string property)
		{
			var itemStorage = _storageRetriever(item);
			if (_defaultStorage != itemStorage)
			{
				var prop = this.GetPropInfoFromName(property);
				if (prop != null)
					this.SyncPropToStorageOverride(item, prop, itemStorage);
			}
		}

		protected virtual void SyncPropToStorageOverride(TItem item, PropInfo prop, IPropertyStorage<TItem, int> itemStorage)
		{
			prop.CopyValue(item, _defaultStorage, item, itemStorage);
		}
	}
}
