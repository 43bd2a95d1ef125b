using System;
using Infragistics;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// An object that represents base class for objects that represent settings shared in client side project.
	/// </summary>
	/// <seealso cref="ProjectViewSettings"/>
	/// <seealso cref="ProjectTaskSettings"/>
	/// <seealso cref="ProjectModel"/>
	/// <seealso cref="ProjectModel.ViewSettings"/>
	/// <seealso cref="ProjectModel.TaskSettings"/>
	public abstract class ProjectSettingsBase : System.Windows.Freezable, ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, String>
	{
		#region Member Variables

		private PropertyChangeListenerList _propChangeListeners;

		#endregion Member Variables

		#region Constructor


		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectSettingsBase"/> class.
		/// </summary>
		protected ProjectSettingsBase()
			: base()
		{
			_propChangeListeners = new PropertyChangeListenerList();
		}
		#endregion Constructor

		#region Properties
		internal PropertyChangeListenerList PropChangeListeners
		{
			get
			{
				return _propChangeListeners;
			}
		}
		#endregion Properties

		#region Base Class Overrides

		#region CreateInstanceCore
		/// <summary>
		/// When implemented in a derived class, creates a new instance of the System.Windows.Freezable derived class.
		/// </summary>
		/// <returns>The new instance.</returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return (System.Windows.Freezable)Activator.CreateInstance(this.GetType());
		}
		#endregion //CreateInstanceCore
		#endregion Base Class Overrides		

		#region Methods
		internal void NotifyPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
		{
			_propChangeListeners.OnPropertyValueChanged(this, DependencyPropertyUtilities.GetName(e.Property), e);
		}
		#endregion //Methods

		#region ISupportPropertyChangeNotifications Members
		void ITypedSupportPropertyChangeNotifications<object, String>.AddListener(ITypedPropertyChangeListener<object, String> listener, bool useWeakReference)
		{
			_propChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, String>.RemoveListener(ITypedPropertyChangeListener<object, String> listener)
		{
			_propChangeListeners.Remove(listener);
		}
		#endregion
	}
}
