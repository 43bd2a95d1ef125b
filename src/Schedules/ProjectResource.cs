using System.Linq;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// An object representing a resource associated with a <see cref="ProjectTask"/>.
	/// </summary>
	/// <remarks>
	/// <para class="body"><see cref="ProjectResource"/> objects are contained within a <see cref="ProjectResourceCollection"/> which is exposed by the <see cref="ProjectModel.Resources"/> property. By manipulating these properties you can govern information about a given assignment such as the resource's name. This information can then in turn be accessed by members of the <see cref="ProjectTask"/> class. </para>
	/// </remarks>
	/// <seealso cref="ProjectResourceCollection"/>
	/// <seealso cref="ProjectModel"/>
	/// <seealso cref="ProjectModel.Resources"/>
	/// <seealso cref="ProjectTaskResourceAssignment"/>
	public class ProjectResource : Infragistics.PropertyChangeNotifierExtended
	{
		#region Member Variables

		// uid/id
		private string _uniqueId;

		private string _displayName;
		private object _dataItem;
		private IPropertyStorage<ProjectResource, int> _storage = StorageProps.Info.Instance._defaultStorage;


		#endregion Member Variables

		#region Constructor
		/// <summary>
		/// Initializes a new <see cref="ProjectResource"/> instance.
		/// </summary>
		public ProjectResource()
		{
		}
		#endregion Constructor

		#region Base Class Overrides

		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			if(sender == this)
				StorageProps.Info.Instance.SyncPropToStorage(this, property);

			base.OnSubObjectPropertyChanged(sender, property, extraInfo);
		}
		#endregion //Base Class Overrides

		#region Properties
		/// <summary>
		/// Returns the data item that was associated with this <see cref="ProjectResource"/>.
		/// </summary>
		/// <value>The data item from a data source that was associated with this object.</value>
		/// <remarks>
		/// <para class="body">The value will be null if the <see cref="ProjectModel"/> is not bound to a data source.</para>
		/// </remarks>
		/// <seealso cref="ProjectModel.ResourcesSource"/>
		public object DataItem
		{
			get
			{
				ViewItemManager<ProjectResource>.IdToken token = this._dataItem as ViewItemManager<ProjectResource>.IdToken;

				return token != null
					? token.DataItem
					: this._dataItem;
			}
			internal set { this._dataItem = value; }
		}

		/// <summary>
		/// Gets/sets a text string used to identific the identity/name of the associated person/asset with the <see cref="ProjectTask"/>.
		/// </summary>
		/// <value>Any string that identifies the resource.</value>
		/// <seealso cref="ProjectModel"/>
		public string DisplayName
		{
			get { return this._displayName; }
			set { this.SetField(ref this._displayName, value, ProjectResourceProperty.DisplayName); }
		}

		/// <summary>
		/// Gets/sets an identifier to be associated with a given <see cref="ProjectResource"/>.
		/// </summary>		
		/// <seealso cref="ProjectModel"/>
		public string UniqueId
		{
			get { return this._uniqueId; }
			set { this.SetField(ref this._uniqueId, value, ProjectResourceProperty.UniqueId); }
		}
		#endregion Properties

		internal void InitializeStorage(IPropertyStorage<ProjectResource, int> storage)
		{
			this._storage = storage;
			StorageProps.Info.Instance.CopyValues(this, this._storage, this, StorageProps.Info.Instance._defaultStorage);
		}

		#region StorageProps
		internal static class StorageProps
		{
			/// <summary>
			/// (0,int) 			
			/// </summary>
			internal const int UniqueId = 0;

			/// <summary>
			/// (1,int) 			
			/// </summary>
			internal const int DisplayName = 1;

			internal class Info : GanttStoragePropsInfo<ProjectResource>
			{
				#region Methods

				private void InitDefaultStorage()
				{
					IMap<int, IPropertyStore> storeMap = MapsFactory.CreateMapHelper<int, IPropertyStore>();
					storeMap[StorageProps.UniqueId] = new DelegatePropertyStore<ProjectResource, string>((i) => {  return i.UniqueId; }, (i,v) => { i.UniqueId = v; }, null, true);
					storeMap[StorageProps.DisplayName] = new DelegatePropertyStore<ProjectResource, string>((i) => {  return i.DisplayName; }, (i,v) => { i.DisplayName = v; }, null, true);
					

					_defaultStorage = new PropertyStorage<ProjectResource, int>(storeMap, this);
				}
				#endregion //Methods		

				#region Info
				private static StorageProps.Info _instance = new StorageProps.Info();

				internal static StorageProps.Info Instance
				{
					get { return _instance; }
				}

				protected override void Initialize(IMap<int, StoragePropsInfo.PropInfo> map)
				{
					_storageRetriever = (i) => { return i._storage; };
					StoragePropsInfo.PropInfo[] infos = new StoragePropsInfo.PropInfo[]{
						new StoragePropsInfo.TypedPropInfo<ProjectResource, string>(StorageProps.UniqueId, "UniqueId", _storageRetriever, ProjectResourceProperty.UniqueId, false, null, StoragePropsInfo.CopyMethod.ToExternal, null, null, null, false, false),
						new StoragePropsInfo.TypedPropInfo<ProjectResource, string>(StorageProps.DisplayName, "DisplayName", _storageRetriever, ProjectResourceProperty.DisplayName, false, null, StoragePropsInfo.CopyMethod.ToExternal, null, null, null, false, false),
					};
					
					StoragePropsInfo.FillMap(infos, map);

					this.InitDefaultStorage();
				}		
				
				// Note, these are accessed via code-gen
				internal static object GetDataItemInternal(ProjectResource item)
				{
					return item._dataItem;
				}

				internal static void RaisePropertyChangedEvent(ProjectResource item, string propName)
				{
					item.RaisePropertyChangedEvent(propName);
				}
			
				#endregion //Info
			}	
			#endregion //StorageProps
		}
	}
}
