using System;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// A control that displays a formatted date/time value.
    /// </summary>
    public class ProjectDatePresenter : Control
    {
        #region DateTime

        /// <summary>
        /// Identifies the <see cref="DateTime"/> dependency property
        /// </summary>
        /// <seealso cref="DateTime"/>
        public static readonly DependencyProperty DateTimeProperty = DependencyPropertyUtilities.Register("DateTime",
            typeof(DateTime?), typeof(ProjectDatePresenter),
            DependencyPropertyUtilities.CreateMetadata(
                default(DateTime?),
                new PropertyChangedCallback(OnDateTimeChanged)));
        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDatePresenter control = (ProjectDatePresenter)d;

            control.InvalidateTimeInfo();
        }
        /// <summary>
        /// Returns or sets the actual date to display
        /// </summary>
        /// <value>The <see cref="DateTime"/> to display, or null for no assigned value.</value>
        /// <seealso cref="ProjectDatePresenter.DateTimeProperty"/>
        public DateTime? DateTime
        {
            get
            {
                return (DateTime?)this.GetValue(ProjectDatePresenter.DateTimeProperty);
            }
            set
            {
                this.SetValue(ProjectDatePresenter.DateTimeProperty, value);
            }
        }

        #endregion //DateTime	
    
        #region DateTimeAdjustment

        /// <summary>
        /// Identifies the <see cref="DateTimeAdjustment"/> dependency property
        /// </summary>
        /// <seealso cref="DateTimeAdjustment"/>
        public static readonly DependencyProperty DateTimeAdjustmentProperty =  DependencyPropertyUtilities.Register("DateTimeAdjustment",
            typeof(ProjectDuration?), typeof(ProjectDatePresenter),
            DependencyPropertyUtilities.CreateMetadata(
                default(ProjectDuration?),
                new PropertyChangedCallback(OnDateTimeAdjustmentChanged)));

        private static void OnDateTimeAdjustmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDatePresenter control = (ProjectDatePresenter)d;

            control.InvalidateTimeInfo();
        }

        /// <summary>
        /// Returns or sets an adjustment made to the original date.
        /// </summary>
        /// <value>The duration specifying an adjustment made to the value in <see cref="DateTime"/>.</value>
        /// <seealso cref="ProjectDatePresenter.DateTimeAdjustmentProperty"/>
        public ProjectDuration? DateTimeAdjustment
        {
            get
            {
                return (ProjectDuration?)this.GetValue(ProjectDatePresenter.DateTimeAdjustmentProperty);
            }
            set
            {
                this.SetValue(ProjectDatePresenter.DateTimeAdjustmentProperty, value);
            }
        }
        #endregion //DateTimeAdjustment	

        #region StringFormat
        /// <summary>
		/// Identifies the <see cref="StringFormat"/> dependency property
		/// </summary>
		/// <seealso cref="StringFormat"/>
		public static readonly DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register("StringFormat",
			typeof(string), typeof(ProjectDatePresenter),
			DependencyPropertyUtilities.CreateMetadata(
                "g", new PropertyChangedCallback(OnStringFormatChanged)));

		private static void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            ProjectDatePresenter control = (ProjectDatePresenter)d;

            control.InvalidateTimeInfo();
        }

		/// <summary>
		/// Returns or sets a composite format string used to convert the specified date to its textual representation.
		/// </summary>
		/// <value>A string containing the format specifier that defines how the date is displayed.</value>
		/// <seealso cref="ProjectDatePresenter.StringFormatProperty"/>
		public string StringFormat
		{
			get
			{
				return (string)this.GetValue(ProjectDatePresenter.StringFormatProperty);
			}
			set
			{
				this.SetValue(ProjectDatePresenter.StringFormatProperty, value);
			}
		}

        #endregion //StringFormat

        #region FormattedText

        private static readonly DependencyPropertyKey FormattedTextPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("FormattedText",
            typeof(string), typeof(ProjectDatePresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="FormattedText"/> dependency property.
        /// </summary>
        /// <seealso cref="FormattedText"/>
        public static readonly DependencyProperty FormattedTextProperty = FormattedTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Returns the current date formatted as a string using the <see cref="StringFormat"/>.
        /// </summary>
        /// <value>The local date converted to a string using the <see cref="StringFormat"/>, or null if <see cref="DateTime"/> is null.</value>
        public string FormattedText
        {
            get
            {
                return (string)this.GetValue(ProjectDatePresenter.FormattedTextProperty);
            }
            private set
            {
                this.SetValue(ProjectDatePresenter.FormattedTextPropertyKey, value);
            }
        }
        #endregion //FormattedText

        #region LocalDateTime

        private static readonly DependencyPropertyKey LocalDateTimePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("LocalDateTime",
            typeof(DateTime?), typeof(ProjectDatePresenter), null, OnLocalDateTimeChanged);

        /// <summary>
        /// Identifies the <see cref="LocalDateTime"/> dependency property.
        /// </summary>
        /// <seealso cref="LocalDateTime"/>
        public static readonly DependencyProperty LocalDateTimeProperty = LocalDateTimePropertyKey.DependencyProperty;

        private static void OnLocalDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDatePresenter control = (ProjectDatePresenter)d;

            control.InvalidateTimeInfo();
        }

        /// <summary>
        /// Returns local value of the <see cref="DateTime"/> in the time-zone specified by the <see cref="LocalToken"/>, or else by the <see cref="Project"/> of the <see cref="Task"/>.
        /// </summary>
        /// <value>A <see cref="DateTime"/> equal to the value in <see cref="DateTime"/>, adjusted to the local time zone. </value>
        public DateTime? LocalDateTime
        {
            get
            {
                return (DateTime?)this.GetValue(ProjectDatePresenter.LocalDateTimeProperty);
            }
            private set
            {
                this.SetValue(ProjectDatePresenter.LocalDateTimePropertyKey, value);
            }
        }

        #endregion //LocalDateTime

        #region LocalToken

        /// <summary>
        /// Identifies the <see cref="LocalToken"/> dependency property
        /// </summary>
        /// <seealso cref="LocalToken"/>
        public static readonly DependencyProperty LocalTokenProperty = DependencyPropertyUtilities.Register("LocalToken",
            typeof(TimeZoneToken), typeof(ProjectDatePresenter),
            DependencyPropertyUtilities.CreateMetadata(
                default(TimeZoneToken),
                new PropertyChangedCallback(OnLocalTokenChanged)));

        private static void OnLocalTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDatePresenter control = (ProjectDatePresenter)d;
            control.InvalidateTimeInfo();
        }

        /// <summary>
        /// Gets or sets the time-zone information describing the time-zone used for displaying the <see cref="DateTime"/>.
        /// </summary>
        /// <value>The <see cref="TimeZoneToken"/> used for converting the <see cref="DateTime"/> to the local time-zone. If null, the <see cref="Task"/> or <see cref="Project"/> is used.</value>
        public TimeZoneToken LocalToken
        {
            get
            {
                return (TimeZoneToken)this.GetValue(ProjectDatePresenter.LocalTokenProperty);
            }
            set
            {
                this.SetValue(ProjectDatePresenter.LocalTokenProperty, value);
            }
        }
        #endregion //LocalToken	

        #region Task
        /// <summary>
        /// Identifies the <see cref="Task"/> dependency property
        /// </summary>
        /// <seealso cref="Task"/>
        public static readonly DependencyProperty TaskProperty = DependencyPropertyUtilities.Register("Task",
            typeof(IProjectTask), typeof(ProjectDatePresenter),
            DependencyPropertyUtilities.CreateMetadata(
                default(IProjectTask),
                new PropertyChangedCallback(OnTaskChanged)));

        private static void OnTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDatePresenter control = (ProjectDatePresenter)d;

            control.InvalidateTimeInfo();
        }
        /// <summary>
        /// Returns or sets the task that contains the dates being displayed.
        /// </summary>
        /// <value>An object implementing the <see cref="IProjectTask"/> interface that contains the dates being displayed, or a null reference for no assigned value.</value>
        /// <seealso cref="ProjectDatePresenter.TaskProperty"/>
        public IProjectTask Task
        {
            get
            {
                return (IProjectTask)this.GetValue(ProjectDatePresenter.TaskProperty);
            }
            set
            {
                this.SetValue(ProjectDatePresenter.TaskProperty, value);
            }
        }
        #endregion //Task	
    
        static ProjectDatePresenter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectDatePresenter),
                new FrameworkPropertyMetadata(typeof(ProjectDatePresenter)));
        }

        /// <summary>
        /// Ensures the formatted text is up to date before measuring.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            this.VerifyFormattedText();
            return base.MeasureOverride(availableSize);
        }

        public override string ToString()
        {
            this.VerifyFormattedText();
            return this.FormattedText;
        }

        private bool _recalculateText = true;
        private void InvalidateTimeInfo()
        {
            this._recalculateText = true;
            this.InvalidateMeasure();
        }
        private void VerifyFormattedText()
        {
            if (_recalculateText)
            {
                DateTime? realDateTime = this.DateTime;
                if (realDateTime == null)
                {
                    this.ClearValue(LocalDateTimePropertyKey);
                    this.ClearValue(FormattedTextPropertyKey);
                }
                else
                {
                    var task = this.Task;
                    var project = task != null ? task.Project : null;
                    var token = this.LocalToken ?? (project != null ? project.TimeZoneInfoProviderResolved.LocalToken : null);

                    var baseAdjustment = this.DateTimeAdjustment;

                    var date = realDateTime.Value;

                    var newLocalDate = token != null ? token.ConvertFromUtc(date) : date.ToLocalTime();

                    if (baseAdjustment != null)
                    {
                        ProjectDuration adjustment = baseAdjustment.Value;
                        if (project != null && task != null)
                        {
                            var newDate = project.DateCalculator.Add(newLocalDate, adjustment, task, true, false);
                            newLocalDate = newDate.Value;
                        }
                        else //cannot be calendar aware... no project or no task
                        {
                            newLocalDate = newLocalDate.Add(baseAdjustment.Value.Duration);
                        }
                    }
                    LocalDateTime = newLocalDate; ;
                    //update the string formatted
                    this.FormattedText = newLocalDate.ToString(this.StringFormat);
                }

                _recalculateText = false;
            }
        }
    }
}
