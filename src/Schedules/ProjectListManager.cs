using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;
using System.Windows;
using System.Windows.Threading;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Implementation of an ItemsCollctionListManager specifically meant for using with the storage props 
	/// </summary>
	/// <typeparam name="TViewItem">The project element type.</typeparam>
	/// <typeparam name="TMappingKey">The mapping enum type (<see cref="ProjectTaskProperty"/>, <see cref="ProjectResourceProperty"/>, etc.)</typeparam>
	internal abstract class ProjectListManager<TViewItem, TMappingKey> : ItemCollectionListManager<TViewItem, TMappingKey>
		where TViewItem : class
	{
		#region Member Variables

		protected bool _cachedIsListViewItemsList;
		private List<DataErrorInfo> _blockingErrors;

		#endregion // Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectListManager&lt;TViewItem, TMappingKey&gt;"/> class.
		/// </summary>
		internal ProjectListManager(StoragePropsInfo propsInfo, Converter<TViewItem, object> viewItemToDataItemConverter) : base(propsInfo, viewItemToDataItemConverter) {}

		#endregion Constructor

		#region Base class overrides

		#region CreateItemsCollection

		/// <summary>
		/// Override that creates the <see cref="ItemsCollection"/>.
		/// </summary>
		/// <param name="collection">The <see cref="ViewList&lt;T&gt;"/> whose value to set.</param>
		protected override void CreateItemsCollection(ref ViewList<TViewItem> collection)
		{
			collection = new ViewList<TViewItem>(this.List, this.ViewItemFactory, true, this.OnPreVerifyViewList);
		}

		#endregion // CreateItemsCollection
		#region GetDefaultPropertyMapping

		/// <summary>
		/// Override that returns the name of the default mapping for the specified mapping key.
		/// </summary>
		/// <param name="key">The key mapping enum member.</param>
		/// <returns>The default property mapping</returns>

		protected override string GetDefaultPropertyMapping(TMappingKey key)
		{
			IEnumerable<string> candidateList = this.GetDefaultPropertyMapppingCandidates(key);
			if (candidateList != null)
			{
				var linqQueryManager = this.LinqQueryManager;
				var name = linqQueryManager != null 
					? candidateList
						.Where(linqQueryManager.HasProperty)
						.FirstOrDefault() 
					: null;
				if (!String.IsNullOrEmpty(name))
					return name;
			}

			StoragePropsInfo.PropInfo propInfo = _propsInfo.GetMappedPropInfo(key);
			return propInfo == null ? null : propInfo._name;
		}


		#endregion // GetDefaultPropertyMapping

		#region OnError

		/// <summary>
		/// Overridden
		/// Intercepts the error notification in order to track blocking errors
		/// </summary>
		/// <param name="error"></param>
		protected override void OnError(DataErrorInfo error)
		{
			if (ErrorSeverity.BlockingError <= error.Severity)
			{
				if (_blockingErrors == null)
					_blockingErrors = new List<DataErrorInfo>();
				_blockingErrors.Add(error);
			}
			this.NotifyListeners(this, "Error", error);
		}

		#endregion // OnError
		#region OnPreVerifyViewList

		/// <summary>
		/// This method will be called when the list is dirty and list may be about to be iterated over.
		/// The derived class can use this method to verify its cached data, ie. FieldValueAccessors,
		/// and prevent the ViewList from iterating over the collection. Preventing iteration will prevent
		/// the ViewItems from being created or the ViewItemChanged event from being raised until the
		/// data is verified.
		/// </summary>
		/// <param name="viewList"></param>
		protected override System.Collections.IEnumerable OnPreVerifyViewList(ViewList<TViewItem> viewList)
		{
			this.EnsureFieldValueAccessorsVerified();

			return base.OnPreVerifyViewList(viewList);
		}

		#endregion OnPreVerifyViewList

		#region VerifyFieldValueAccessors

		/// <summary>
		/// Method use to verify the cached delegate values.
		/// </summary>
		protected override void VerifyFieldValueAccessors()
		{
			this.ClearErrors();

			base.VerifyFieldValueAccessors();

			_cachedIsListViewItemsList = base.IsListViewItemsList;
		}

		#endregion // VerifyFieldValueAccessors

		#endregion // Base class overrides

		#region Methods

		#region Public
		#endregion // Public

		#region Protected

		/// <summary>
		/// Protected virtual method that returns the default property to use when mapping a property key 
		/// to a propety on the DataSource objects. If <see cref="GetDefaultPropertyMapppingCandidates"/> returns
		/// a list, we'll iterate over it and return the first property that's on the underlying data object. If 
		/// no properties are found, then the base class <see cref="ListManager&lt;TViewItem, TMappingKey&gt;.GetDefaultPropertyMapping"/>
		/// implementation will be called.
		/// </summary>
		/// <param name="key">The enum value indicating the specific property to be mapped</param>
		/// <returns>The default name of the property</returns>
		protected virtual IEnumerable<string> GetDefaultPropertyMapppingCandidates(TMappingKey key)
		{
			return null;
		}

		#endregion // Protected

		#region Internal

		internal void ClearErrors()
		{
			if (null != _blockingErrors)
			{
				_blockingErrors.Clear();
				this.NotifyListeners(this, "InvalidateErrors", null);
			}
		}

		internal void GetErrors(List<DataErrorInfo> list)
		{
			if (null != _blockingErrors)
				list.AddRange(_blockingErrors);
		}

		internal void RaiseError(DataErrorInfo error)
		{
			this.OnError(error);
		}

		/// <summary>
		/// Virtual method, called after the FieldValueAccessors.Init() has been called on all the internal PropertyStoreWrappers
		/// </summary>
		internal virtual void ValidateInterdependentPropertyMappings(List<DataErrorInfo> errors)
		{
			return;
		}
		#endregion // Internal 

		#endregion // Methods

		#region Properties

		#region Internal
		internal bool IsViewListVerificationSuspended
		{
			get { return _viewListVerificationSuspendedCount > 0; }
		}
		#endregion // Internal

		#endregion // Properties
	}
}
