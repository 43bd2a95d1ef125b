// A grid column that shows and edits durations (ManualProjectDuration or ProjectDuration values) in the project's
// units. Written from its callers in src/ (XamGantt.GridEventHandlers.cs, ProjectTableRowsManager.cs), after its siblings
// ManualDateTimeColumn and PercentColumn.
using System.Windows;
using System.Windows.Data;
using Infragistics.Controls.Grids.Primitives;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Grids
{
	/// <summary>
	/// A <see cref="Column"/> that can display and resolve a <see cref="ManualProjectDuration"/> object.
	/// </summary>
	internal class ManualProjectDurationColumn : CustomDisplayEditableColumn
	{
		#region Member Variables

		private Binding _textBlockBinding;

		#endregion // Member Variables

		#region Base Class Overrides

		/// <summary>
		/// Returns <see cref="StringFormat"/>.
		/// </summary>
		protected internal override string FormatStringResolved
		{
			get { return this.StringFormat; }
		}

		/// <summary>
		/// Returns a <see cref="ManualProjectDurationColumnContentProvider"/>.
		/// </summary>
		protected internal override ColumnContentProviderBase GenerateContentProvider()
		{
			return new ManualProjectDurationColumnContentProvider();
		}

		#endregion // Base Class Overrides

		#region Properties

		#region DaysPerMonth

		/// <summary>
		/// Identifies the <see cref="DaysPerMonth"/> dependency property
		/// </summary>
		public static readonly DependencyProperty DaysPerMonthProperty = DependencyPropertyUtilities.Register("DaysPerMonth",
			typeof(int), typeof(ManualProjectDurationColumn), DependencyPropertyUtilities.CreateMetadata(ProjectDuration.DefaultDaysPerMonth, OnDisplayChanged));

		/// <summary>
		/// Gets/sets the number of working days in a month.
		/// </summary>
		public int DaysPerMonth
		{
			get { return (int)this.GetValue(DaysPerMonthProperty); }
			set { this.SetValue(DaysPerMonthProperty, value); }
		}

		#endregion // DaysPerMonth

		#region DefaultFormat

		/// <summary>
		/// Identifies the <see cref="DefaultFormat"/> dependency property
		/// </summary>
		public static readonly DependencyProperty DefaultFormatProperty = DependencyPropertyUtilities.Register("DefaultFormat",
			typeof(ProjectDurationFormat), typeof(ManualProjectDurationColumn), DependencyPropertyUtilities.CreateMetadata(ProjectDurationFormat.Days, OnDisplayChanged));

		/// <summary>
		/// Gets/sets the unit of a duration entered as a number only.
		/// </summary>
		public ProjectDurationFormat DefaultFormat
		{
			get { return (ProjectDurationFormat)this.GetValue(DefaultFormatProperty); }
			set { this.SetValue(DefaultFormatProperty, value); }
		}

		#endregion // DefaultFormat

		#region ManualTextBlockStyle

		/// <summary>
		/// Identifies the <see cref="ManualTextBlockStyle"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ManualTextBlockStyleProperty = DependencyPropertyUtilities.Register("ManualTextBlockStyle",
			typeof(Style), typeof(ManualProjectDurationColumn), null, OnManualTextBlockStyleChanged);

		private static void OnManualTextBlockStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ManualProjectDurationColumn instance = (ManualProjectDurationColumn)d;
			instance._textBlockBinding = null;

			ProjectUtilities.ResetPanelRows(instance, true);
		}

		/// <summary>
		/// Gets/sets the style of the text of a duration entered as text that is not a duration.
		/// </summary>
		public Style ManualTextBlockStyle
		{
			get { return (Style)this.GetValue(ManualTextBlockStyleProperty); }
			set { this.SetValue(ManualTextBlockStyleProperty, value); }
		}

		#endregion // ManualTextBlockStyle

		#region Minimum

		/// <summary>
		/// Identifies the <see cref="Minimum"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MinimumProperty = DependencyPropertyUtilities.Register("Minimum",
			typeof(ProjectDuration?), typeof(ManualProjectDurationColumn), DependencyPropertyUtilities.CreateMetadata((object)null));

		/// <summary>
		/// Gets/sets the smallest duration that can be entered; a smaller one is raised to it. Null for no minimum.
		/// </summary>
		public ProjectDuration? Minimum
		{
			get { return (ProjectDuration?)this.GetValue(MinimumProperty); }
			set { this.SetValue(MinimumProperty, value); }
		}

		#endregion // Minimum

		#region MinutesPerDay

		/// <summary>
		/// Identifies the <see cref="MinutesPerDay"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MinutesPerDayProperty = DependencyPropertyUtilities.Register("MinutesPerDay",
			typeof(int), typeof(ManualProjectDurationColumn), DependencyPropertyUtilities.CreateMetadata(ProjectDuration.DefaultMinutesPerDay, OnDisplayChanged));

		/// <summary>
		/// Gets/sets the number of working minutes in a day.
		/// </summary>
		public int MinutesPerDay
		{
			get { return (int)this.GetValue(MinutesPerDayProperty); }
			set { this.SetValue(MinutesPerDayProperty, value); }
		}

		#endregion // MinutesPerDay

		#region MinutesPerWeek

		/// <summary>
		/// Identifies the <see cref="MinutesPerWeek"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MinutesPerWeekProperty = DependencyPropertyUtilities.Register("MinutesPerWeek",
			typeof(int), typeof(ManualProjectDurationColumn), DependencyPropertyUtilities.CreateMetadata(ProjectDuration.DefaultMinutesPerWeek, OnDisplayChanged));

		/// <summary>
		/// Gets/sets the number of working minutes in a week.
		/// </summary>
		public int MinutesPerWeek
		{
			get { return (int)this.GetValue(MinutesPerWeekProperty); }
			set { this.SetValue(MinutesPerWeekProperty, value); }
		}

		#endregion // MinutesPerWeek

		#region StringFormat

		/// <summary>
		/// Identifies the <see cref="StringFormat"/> dependency property
		/// </summary>
		public static readonly DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register("StringFormat",
			typeof(string), typeof(ManualProjectDurationColumn), DependencyPropertyUtilities.CreateMetadata("0.##", OnDisplayChanged));

		/// <summary>
		/// Gets/sets the numeric format of the number of units; a format starting with a lower case letter uses
		/// the abbreviated unit names.
		/// </summary>
		public string StringFormat
		{
			get { return (string)this.GetValue(StringFormatProperty); }
			set { this.SetValue(StringFormatProperty, value); }
		}

		#endregion // StringFormat

		#region TextBlockBinding

		internal Binding TextBlockBinding
		{
			get
			{
				if (null == _textBlockBinding)
					_textBlockBinding = ProjectUtilities.CreateManualTextBlockBinding(this.Key, this.ManualTextBlockStyle, null);

				return _textBlockBinding;
			}
		}

		#endregion // TextBlockBinding

		#endregion // Properties

		#region Methods

		private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProjectUtilities.ResetPanelRows((ManualProjectDurationColumn)d, false);
		}

		#endregion // Methods
	}
}
