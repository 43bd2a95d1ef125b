using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Infragistics.Controls.Schedules.Primitives
{
    /// <summary>
    /// Presentation element that displays duration information.
    /// </summary>
    public class ProjectDurationPresenter : Control, IPropertyChangeListener, ITypedPropertyChangeListener<object, String>
    {
        #region Duration

        /// <summary>
        /// Identifies the <see cref="Duration"/> dependency property
        /// </summary>
        /// <seealso cref="Duration"/>
        public static readonly DependencyProperty DurationProperty = DependencyPropertyUtilities.Register("Duration",
            typeof(ProjectDuration), typeof(ProjectDurationPresenter),
            DependencyPropertyUtilities.CreateMetadata(
                default(ProjectDuration),
                new PropertyChangedCallback(OnDurationChanged)));

        private static void OnDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDurationPresenter control = (ProjectDurationPresenter)d;

            control.InvalidateDurationInfo();
        }

        /// <summary>
        /// Returns or sets the duration information to display.
        /// </summary>
        /// <value>A <see cref="ProjectDuration"/> containing duration and timeunit information to be displayed, or an invalid duration for no assigned value.</value>
        /// <seealso cref="ProjectDurationPresenter.DurationProperty"/>
        public ProjectDuration Duration
        {
            get
            {
                return (ProjectDuration)this.GetValue(ProjectDurationPresenter.DurationProperty);
            }
            set
            {
                this.SetValue(ProjectDurationPresenter.DurationProperty, value);
            }
        }
        #endregion //Duration	

        #region StringFormat
        /// <summary>
        /// Identifies the <see cref="StringFormat"/> dependency property
        /// </summary>
        /// <seealso cref="StringFormat"/>
        public static readonly DependencyProperty StringFormatProperty = DependencyPropertyUtilities.Register("StringFormat",
            typeof(string), typeof(ProjectDurationPresenter),
            DependencyPropertyUtilities.CreateMetadata(
                "0.##", new PropertyChangedCallback(OnStringFormatChanged)));

        private static void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDurationPresenter control = (ProjectDurationPresenter)d;

            control.InvalidateDurationInfo();
        }

        /// <summary>
        /// Returns or sets a composite format string used to convert the specified duration to its textual representation.
        /// </summary>
        /// <value>A string containing the format specifier that defines how the number is displayed.</value>
        /// <seealso cref="ProjectDurationPresenter.StringFormatProperty"/>
        public string StringFormat
        {
            get
            {
                return (string)this.GetValue(ProjectDurationPresenter.StringFormatProperty);
            }
            set
            {
                this.SetValue(ProjectDurationPresenter.StringFormatProperty, value);
            }
        }

        #endregion //StringFormat

        #region FormattedText

        private static readonly DependencyPropertyKey FormattedTextPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("FormattedText",
            typeof(string), typeof(ProjectDurationPresenter), null, null);

        /// <summary>
        /// Identifies the <see cref="FormattedText"/> dependency property.
        /// </summary>
        /// <seealso cref="FormattedText"/>
        public static readonly DependencyProperty FormattedTextProperty = FormattedTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Returns the duration formatted as a string using the <see cref="StringFormat"/>.
        /// </summary>
        /// <value>The duration converted to a string using the <see cref="StringFormat"/> and the duration settings of the <see cref="Project"/>.</value>
        public string FormattedText
        {
            get
            {
                return (string)this.GetValue(ProjectDurationPresenter.FormattedTextProperty);
            }
            private set
            {
                this.SetValue(ProjectDurationPresenter.FormattedTextPropertyKey, value);
            }
        }
        #endregion //FormattedText	

        #region Project

        /// <summary>
        /// Identifies the <see cref="Project"/> dependency property
        /// </summary>
        /// <seealso cref="Project"/>
        public static readonly DependencyProperty ProjectProperty = DependencyPropertyUtilities.Register("Project",
            typeof(Project), typeof(ProjectDurationPresenter),
            DependencyPropertyUtilities.CreateMetadata(
                null, new PropertyChangedCallback(OnProjectChanged)));

        private static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProjectDurationPresenter control = (ProjectDurationPresenter)d;

            Project oldProject = e.OldValue as Project;
            Project newProject = e.NewValue as Project;

            if (oldProject != null)
                ScheduleUtilities.RemoveListener(oldProject, control);
            

            if (newProject != null)
                ScheduleUtilities.AddListener(newProject, control, true);
            

            control.InvalidateDurationInfo();
        }
        /// <summary>
        /// Gets or sets the project that contains information for use when converting durations.
        /// </summary>
        /// <value>The <see cref="Project"/>.</value>
        /// <seealso cref="ProjectDurationPresenter.ProjectProperty"/>
        public Project Project
        {
            get
            {
                return (Project)this.GetValue(ProjectDurationPresenter.ProjectProperty);
            }
            set
            {
                this.SetValue(ProjectDurationPresenter.ProjectProperty, value);
            }
        }
        #endregion //Project	

        static ProjectDurationPresenter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProjectDurationPresenter),
                new FrameworkPropertyMetadata(typeof(ProjectDurationPresenter)));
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

        /// <summary>
        /// Returns a string representation of this item.
        /// </summary>
        /// <returns><see cref="System.String"/> representation of this value.</returns>
        public override string ToString()
        {
            this.VerifyFormattedText();
            return this.FormattedText;
        }

        private bool _recalculateText = true;
        private void InvalidateDurationInfo()
        {
            this._recalculateText = true;
            this.InvalidateMeasure();
        }
        private void VerifyFormattedText()
        {
            if (!_recalculateText)
                return;

            ProjectDuration duration = this.Duration;
            Project project = this.Project;
            string format = this.StringFormat;

            var projectSettings = project != null ? project.SettingsResolved : null;

            _recalculateText = false;

            String formattedText;

            if (projectSettings == null)
            {
                formattedText = ProjectDurationConverter.ToString(duration, format, CultureInfo.CurrentCulture, 
                                                                  ProjectDuration.DefaultMinutesPerDay, ProjectDuration.DefaultMinutesPerWeek, ProjectDuration.DefaultDaysPerMonth 
                                                                  ,ProjectDurationFormat.Days);
            }
            else
            {
                formattedText = ProjectDurationConverter.ToString(duration, format, CultureInfo.CurrentCulture,
                                                                  projectSettings.MinutesPerDay,
                                                                  projectSettings.MinutesPerWeek,
                                                                  projectSettings.DaysPerMonth,
                                                                  projectSettings.DurationFormat);
            }
            FormattedText = formattedText;

        }

        #region IPropertyChangeListener Members

        void ITypedPropertyChangeListener<object, String>.OnPropertyValueChanged(object dataItem, String property, object extraInfo)
        {
            Project project = dataItem as Project;
            if (project != null)
            {
                if (property == "SettingsResolved")
                {
                    this.InvalidateDurationInfo();
                }
            }
            else
            {
                ProjectSettings settings = dataItem as ProjectSettings;
                if (settings != null)
                {
                    switch (property)
                    {
                        case "MinutesPerDay":
                        case "MinutesPerWeek":
                        case "DaysPerMonth":
                        case "DurationFormat":
                            InvalidateDurationInfo();
                            break;
                    }

                }
            }
        }

        #endregion
    }
}
