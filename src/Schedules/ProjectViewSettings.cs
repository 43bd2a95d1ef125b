using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Infragistics;
using Infragistics.Controls.Schedules.Gantt.Serialization;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// An object that represents view settings for a client-side project.
	/// </summary>
	/// <seealso cref="ProjectTaskSettings"/>
	/// <seealso cref="ProjectModel"/>
	/// <seealso cref="ProjectModel.ViewSettings"/>
	/// <seealso cref="ProjectModel.TaskSettings"/>
	[ContentProperty("Timescale"), TypeConverter(typeof(SerializationTypeConverter)), DependencyPropertyTargetType(typeof(XamGantt), "ViewSettings")]
	public class ProjectViewSettings : ProjectSettingsBase
	{
		#region Static Counterparts to Instance Members

		/// <summary>
		/// Identifies the <see cref="AreCriticalTasksHighlighted"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AreCriticalTasksHighlighted dependency property.</value>
		/// <seealso cref="AreCriticalTasksHighlighted" />
		/// <seealso cref="ProjectViewSettings" />
		public static readonly DependencyProperty AreCriticalTasksHighlightedProperty = DependencyPropertyUtilities.Register
			("AreCriticalTasksHighlighted",
			typeof(bool?),
			typeof(ProjectViewSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAreCriticalTasksHighlightedChanged));


		/// <summary>
		/// Identifies the <see cref="AreSummaryTasksVisible"/> dependency property.
		/// </summary>
		/// <value>The identifier of the AreSummaryTasksVisible dependency property.</value>
		/// <seealso cref="AreSummaryTasksVisible" />
		/// <seealso cref="ProjectViewSettings" />
		public static readonly DependencyProperty AreSummaryTasksVisibleProperty = DependencyPropertyUtilities.Register
			("AreSummaryTasksVisible",
			typeof(bool?),
			typeof(ProjectViewSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnAreSummaryTasksVisibleChanged));


		/// <summary>
		/// Identifies the <see cref="IsOutlineStructurePreservedWhenSorting"/> dependency property.
		/// </summary>
		/// <value>The identifier of the IsOutlineStructurePreservedWhenSorting dependency property.</value>
		/// <seealso cref="IsOutlineStructurePreservedWhenSorting" />
		/// <seealso cref="ProjectViewSettings" />
		public static readonly DependencyProperty IsOutlineStructurePreservedWhenSortingProperty = DependencyPropertyUtilities.Register
			("IsOutlineStructurePreservedWhenSorting",
			typeof(bool?),
			typeof(ProjectViewSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnIsOutlineStructurePreservedWhenSortingChanged));


		/// <summary>
		/// Identifies the <see cref="IsSlackVisible"/> dependency property.
		/// </summary>
		/// <value>The identifier of the IsSlackVisible dependency property.</value>
		/// <seealso cref="IsSlackVisible" />
		/// <seealso cref="ProjectViewSettings" />
		public static readonly DependencyProperty IsSlackVisibleProperty = DependencyPropertyUtilities.Register
			("IsSlackVisible",
			typeof(bool?),
			typeof(ProjectViewSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnIsSlackVisibleChanged));



		/// <summary>
		/// Identifies the <see cref="NonWorkingTimeHighlightStyle"/> dependency property.
		/// </summary>
		/// <value>The identifier of the NonWorkingTimeHighlightStyle dependency property.</value>
		/// <seealso cref="NonWorkingTimeHighlightStyle" />
		/// <seealso cref="ProjectViewSettings" />
		public static readonly DependencyProperty NonWorkingTimeHighlightStyleProperty = DependencyPropertyUtilities.Register
			("NonWorkingTimeHighlightStyle",
			typeof(NonWorkingTimeHighlightStyle?),
			typeof(ProjectViewSettings),
			DependencyPropertyUtilities.CreateMetadata(null, OnNonWorkingTimeHighlightStyleChanged));


		/// <summary>
		/// Identifies the <see cref="Timescale"/> dependency property.
		/// </summary>
		/// <value>The identifier of the Timescale dependency property.</value>
		/// <seealso cref="Timescale" />
		/// <seealso cref="ProjectViewSettings" />
		public static readonly DependencyProperty TimescaleProperty = DependencyPropertyUtilities.Register
			("Timescale",
			typeof(TimescaleBase),
			typeof(ProjectViewSettings),
			DependencyPropertyUtilities.CreateMetadata((TimescaleBase)null, OnTimescaleChanged));

		


		#endregion Static Counterparts to Instance Members

		#region Private Members

		

		private bool? _isOutlineStructurePreservedWhenSorting;

		private TimescaleBase _timescale;
		private bool? _areSummaryTasksVisible;
		private bool? _areCriticalTasksHighlighted;
		private bool? _isSlackVisible;


		private NonWorkingTimeHighlightStyle? _nonWorkingTimeHighlightStyle;
		#endregion Private Members

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectViewSettings"/> class.
		/// </summary>
		public ProjectViewSettings()
			: base()
		{
			this._areCriticalTasksHighlighted = (bool?)this.GetValue(AreCriticalTasksHighlightedProperty);
			this._areSummaryTasksVisible = (bool?)this.GetValue(AreSummaryTasksVisibleProperty);


			this._isSlackVisible = (bool?)this.GetValue(IsSlackVisibleProperty);
			this._isOutlineStructurePreservedWhenSorting = (bool?)this.GetValue(IsOutlineStructurePreservedWhenSortingProperty);


			this._nonWorkingTimeHighlightStyle = (NonWorkingTimeHighlightStyle?)this.GetValue(AreSummaryTasksVisibleProperty);

			this._timescale = (TimescaleBase)this.GetValue(TimescaleProperty);
		}
		#endregion Constructor

		#region Properties

		#region Public Properties

		#region Instance Properties

		#region AreCriticalTasksHighlighted

		private static void OnAreCriticalTasksHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewSettings settings = (ProjectViewSettings)d;
			settings._areCriticalTasksHighlighted = (bool?)e.NewValue;
			settings.NotifyPropertyChanged(e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if critical tasks should appear highlighted.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectViewSettings" />
		public bool? AreCriticalTasksHighlighted
		{
			get { return this._areCriticalTasksHighlighted; }
			set { this.SetValue(AreCriticalTasksHighlightedProperty, value); }
		}
		#endregion //AreCriticalTasksHighlighted
		#region AreSummaryTasksVisible

		private static void OnAreSummaryTasksVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewSettings settings = (ProjectViewSettings)d;
			settings._areSummaryTasksVisible = (bool?)e.NewValue;
			settings.NotifyPropertyChanged(e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if the summary tasks are visible on the gantt.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectViewSettings" />
		public bool? AreSummaryTasksVisible
		{
			get { return this._areSummaryTasksVisible; }
			set { this.SetValue(AreSummaryTasksVisibleProperty, value); }
		}
		#endregion //AreSummaryTasksVisible


		#region IsOutlineStructurePreservedWhenSorting

		private static void OnIsOutlineStructurePreservedWhenSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewSettings settings = (ProjectViewSettings)d;
			settings._isOutlineStructurePreservedWhenSorting = (bool?)e.NewValue;
			settings.NotifyPropertyChanged(e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if outline structure is preserved when tasks are sorted.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectViewSettings" />
		public bool? IsOutlineStructurePreservedWhenSorting
		{
			get { return this._isOutlineStructurePreservedWhenSorting; }
			set { this.SetValue(IsOutlineStructurePreservedWhenSortingProperty, value); }
		}
		#endregion //IsOutlineStructurePreservedWhenSorting

		#region IsSlackVisible

		private static void OnIsSlackVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewSettings settings = (ProjectViewSettings)d;
			settings._isSlackVisible = (bool?)e.NewValue;
			settings.NotifyPropertyChanged(e);
		}

		/// <summary>
		/// Gets/sets a bool value indicating if slack tasks should be visible.
		/// </summary>
		/// <value>A bool value.</value>
		/// <seealso cref="ProjectViewSettings" />
		public bool? IsSlackVisible
		{
			get { return this._isSlackVisible; }
			set { this.SetValue(IsSlackVisibleProperty, value); }
		}
		#endregion //IsSlackVisible

		#region NonWorkingTimeHighlightStyle

		private static void OnNonWorkingTimeHighlightStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewSettings settings = (ProjectViewSettings)d;
			settings._nonWorkingTimeHighlightStyle = (NonWorkingTimeHighlightStyle?)e.NewValue;
			settings.NotifyPropertyChanged(e);
		}

		/// <summary>
		/// Gets/sets a value indicating how non-working time is highlighted within the timescale grid space.
		/// </summary>
		/// <value>A <see cref="NonWorkingTimeHighlightStyle"/> value.</value>
		/// <seealso cref="ProjectViewSettings" />
		public NonWorkingTimeHighlightStyle? NonWorkingTimeHighlightStyle
		{
            get { return this._nonWorkingTimeHighlightStyle; }
			set { this.SetValue(NonWorkingTimeHighlightStyleProperty, value); }
		}
		#endregion //NonWorkingTimeHighlightStyle

		#region Timescale

		private static void OnTimescaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectViewSettings settings = (ProjectViewSettings)d;
			PropertyChangeListenerList.ManageListenerHelper(ref settings._timescale, (TimescaleBase)e.NewValue, settings.PropChangeListeners, true);
			settings.NotifyPropertyChanged(e);
		}

		/// <summary>
		/// Gets/sets the time scale to be used on a given diagram.
		/// </summary>
		/// <value>A <see cref="TimescaleBase"/> object.</value>
		/// <remarks>
		/// <para class="body">Time scales impact the presentation of date ranges. </para>
		/// </remarks>
		/// <seealso cref="ProjectViewSettings" />
		public TimescaleBase Timescale
		{
			get { return this._timescale; }
			set { this.SetValue(TimescaleProperty, value); }
		}
		#endregion //Timescale
		#endregion Instance Properties
		#endregion Public Properties
		#endregion Properties		

		#region Methods

		#region ResolveProperty<T>
		internal static T ResolveProperty<T>(ProjectViewSettings viewSettings,
			ProjectViewSettings defaultViewSettings, DependencyProperty property, T fallbackValue)
		{
			T currentValue = default(T);
			T candidateVal = default(T);
			var comparer = System.Collections.Generic.EqualityComparer<T>.Default;

			if (viewSettings != null)
			{
				candidateVal = (T)(object)viewSettings.GetValue(property);

				if (!comparer.Equals(candidateVal, currentValue))
					return candidateVal;
			}

			if (defaultViewSettings != null)
			{
				candidateVal = (T)(object)defaultViewSettings.GetValue(property);

				if (!comparer.Equals(candidateVal, currentValue))
					return candidateVal;
			}

			return fallbackValue;
		} 
		#endregion //ResolveProperty<T>
		#endregion //Methods
	}
}
