using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Infragistics.Collections;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Provides access to the data required to render the xamGantt.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	/// <b>ProjectViewProviderBase</b> is intended to be used as a 'base class' for 
	/// custom implementations that can be used with the xamGantt. Most developers
	/// will use one of the existing classes that derived from ProjectViewProviderBase.
	/// </para>
	/// <list type="bullet">
	/// <listheader>
	/// <term>Additional Information</term>
	/// </listheader>
	/// <item><description>See the <see cref="xamGantt.ProjectViewProvider"/> topic for information on specifying this <see cref="ProjectViewProviderBase"/> on an xamGantt instance.</description></item>
	/// </list>
	/// </remarks>
	public abstract class ProjectViewProviderBase : FrameworkElement, ISupportPropertyChangeNotifications
	{
		private PropertyChangeListenerList _listeners;
		private IKeyedList<ProjectTable, string> _tables;
		private IKeyedList<ProjectView, string> _views;

		private PropertyChangeListener<ProjectViewProviderBase> _listener;

		private bool _isInitializing;
		private DispatcherOperation _dispatcherOperation_isInitializing;

		private static readonly DependencyPropertyKey BlockingErrorPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("BlockingError",
			typeof(DataErrorInfo), typeof(ProjectViewProviderBase), null,
			(System.Windows.PropertyChangedCallback)OnBlockingErrorChanged);

		internal static readonly DependencyProperty BlockingErrorProperty = BlockingErrorPropertyKey.DependencyProperty;

		private static void OnBlockingErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewProviderBase pvp = (ProjectViewProviderBase)d;

			pvp._cachedBlockingError = (DataErrorInfo)e.NewValue;

			ScheduleUtilities.NotifyListenersHelper(d, e, pvp._listeners, false, false);

		}

		DataErrorInfo _cachedBlockingError;
		internal DataErrorInfo BlockingError
		{
			get { return this._cachedBlockingError; }
			private set { this.SetValue(BlockingErrorPropertyKey, value); }
		}

		internal bool IsInitializing
		{
			get 
			{
				return this._isInitializing;
			}
			private set
			{
				if (value != this._isInitializing)
				{
					this._isInitializing = value;
					this._listeners.OnPropertyValueChanged(this, "IsInitializing", null);
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ProjectViewProviderBase()
		{
			this._listener = new PropertyChangeListener<ProjectViewProviderBase>(this, OnSubObjectPropertyChangedHandler, true);

			this._listeners = new PropertyChangeListenerList();
			this._listeners.Add(this._listener, false);

			Dispatcher dispatcher = this.Dispatcher;

			if (dispatcher != null)
			{
				this._isInitializing = true;
				this._dispatcherOperation_isInitializing = dispatcher.BeginInvoke((Action)(
				   () =>
				   {
				       if (null != this._dispatcherOperation_isInitializing)
				       {
				           this._dispatcherOperation_isInitializing = null;
				           this.IsInitializing = false;
				       }
				   }));
			}

		}

		#region Base class overrides

		/// <summary>
		/// Invoked during initialization.
		/// </summary>
		public override void BeginInit()
		{
			base.BeginInit();

			this._dispatcherOperation_isInitializing = null;
			this.IsInitializing = true;
		}

		/// <summary>
		/// Invoked after initialization has completed.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();

			this.IsInitializing = false;
		}
		#endregion //Base class overrides

		#region Methods

		#region Protected

		/// <summary>
		/// Returns a collection of <see cref="ProjectTable"/> instances that can provide access to the data required by a <see cref="ProjectView"/> instance.
		/// </summary>
		/// <seealso cref="Views"/>
		[Browsable(false)]
		public IKeyedList<ProjectTable, string> Tables
		{
			get
			{
				if (this._tables == null)
				{
					this._tables = this.CreateTablesCollection();
					ScheduleUtilities.AddListenerHelper(this._tables, this._listeners, false);
				}

				return this._tables;
			}
		}

		/// <summary>
		/// Returns a collection of <see cref="ProjectView"/> instances that describe views (such as 'Gantt Chart', 'Resource Table', etc.) that can be displayed in the xamGantt.
		/// </summary>
		/// <seealso cref="Tables"/>
		[Browsable(false)]
		public IKeyedList<ProjectView, string> Views
		{
			get
			{
				if (this._views == null)
				{
					this._views = this.CreateViewsCollection();
					ScheduleUtilities.AddListenerHelper(this._views, this._listeners, false);
				}
				return this._views;
			}
		}

		/// <summary>
		/// Returns a new collection to be used as the <see cref="Tables"/>.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// Called when the <see cref="Tables"/> collection is initialized. Derived classes can override 
		/// this method to customize the type of collection returned.
		/// </para>
		/// </remarks>
		/// <returns>A collection of <see cref="ProjectTable"/> instances.</returns>
		protected virtual IKeyedList<ProjectTable, string> CreateTablesCollection()
		{
			return new KeyedObservableCollection<ProjectTable, string>("Key", null, null, Project.KeyCollectionComparer);
		}

		/// <summary>
		/// Returns a new collection to be used as the <see cref="Views"/>.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// Called when the <see cref="Views"/> collection is initialized. Derived classes can override 
		/// this method to customize the type of collection returned.
		/// </para>
		/// </remarks>
		/// <returns>A collection of <see cref="ProjectView"/> instances.</returns>
		protected virtual IKeyedList<ProjectView, string> CreateViewsCollection()
		{
			return new KeyedObservableCollection<ProjectView, string>("Key", null, null, Project.KeyCollectionComparer);
		}

		/// <summary>
		/// Returns a <see cref="ProjectColumn"/> object for the specified key.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The column returned by the <see cref="GetColumn"/> method is used if there is one; otherwise a new <see cref="ProjectColumn"/> with the specified key is returned.
		/// </para>
		/// </remarks>
		/// <param name="key">The key of a column.</param>
		/// <returns>The <see cref="ProjectColumn"/> object to use for the key.</returns>
		protected internal ProjectColumn CreateColumn(string key)
		{
			// give derived classes a chance to resolve the object
			ProjectColumn col = this.GetColumn(key);
			if (col != null)
				return col;

			// otherwise create a new column with the key
			return new ProjectColumn()
			{
				Key = key
			};
		}

		/// <summary>
		/// Returns a custom <see cref="ProjectColumn"/> object for the specified key.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// Derived classes can override this method to return a custom <see cref="ProjectColumn"/> object. The base implementation returns null.
		/// </para>
		/// </remarks>
		/// <param name="key">The key of a column.</param>
		/// <returns>The <see cref="ProjectColumn"/> object to use or null.</returns>
		protected internal virtual ProjectColumn GetColumn(string key)
		{
			return null;
		}

		/// <summary>
		/// Invoked when the <see cref="BlockingError"/> needs to be updated.
		/// </summary>
		/// <param name="errors">Must be a modifiable list.</param>
		protected virtual void GetErrors(System.Collections.Generic.List<DataErrorInfo> errors)
		{
		}


		/// <summary>
		/// If getting errors can be an expensive operation, use this method to update them after known events.
		/// </summary>
		protected internal void InvalidateErrors()
		{
			System.Collections.Generic.List<DataErrorInfo> list = new System.Collections.Generic.List<DataErrorInfo>();

			// this will collect all of our errors
			this.GetErrors(list);

			if (list.Count == 0)
			{
				this.ClearValue(BlockingErrorPropertyKey);
			}
			else
			{
				DataErrorInfo listError = DataErrorInfo.CreateFromList(list);
				DataErrorInfo blockingError = ScheduleUtilities.FindBlockingErrors(listError);
				this.BlockingError = blockingError;
			}

		}
		#endregion //Protected

		#endregion //Methods

		static void OnSubObjectPropertyChangedHandler(ProjectViewProviderBase owner, object sender, string prop, object extraInfo)
		{ 
			owner.OnSubObjectPropertyChanged(sender, prop, extraInfo);
		}

		internal virtual void OnSubObjectPropertyChanged(object sender, string prop, object extraInfo)
		{
		}


		#region ITypedSupportPropertyChangeNotifications<object,string> Members

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this._listeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this._listeners.Remove(listener);
		}
		#endregion
	}
}
