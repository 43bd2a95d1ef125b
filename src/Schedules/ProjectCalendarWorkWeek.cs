using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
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
	/// Class that defines settings for a work week.
	/// </summary>
	public class ProjectCalendarWorkWeek : PropertyChangeNotifierExtended
    {
        #region Members

        private DateRange _dateRange;
        private string _displayName;
        private ScheduleDaysOfWeek _daysOfWeek;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="ProjectCalendarWorkWeek"/> class.
        /// </summary>
        public ProjectCalendarWorkWeek()
        {
        }

        #endregion // Constructor

        #region DateRange

        /// <summary>
        /// Gets or sets the DateRange for the week.
        /// </summary>
        public DateRange DateRange
        {
            get { return _dateRange; }
            set { this.SetField(ref _dateRange, value); }
        }

        #endregion // DateRange

        #region DaysOfWeek

        /// <summary>
        /// <see cref="ScheduleDaysOfWeek"/> for the days this calendar is available.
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

        #region DisplayName

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set { this.SetField(ref _displayName, value); }
        }

        #endregion // DisplayName

        #region Static

        #region PropertyFromXml Convert methods
        /// <summary>
        /// Propery from Xml convert method.
        /// </summary>
        /// <param name="xml">XML from which to load the collection.</param>
        /// <returns>Collection of project calendar work weeks.</returns>
        public static ObservableCollectionExtended<ProjectCalendarWorkWeek> CollectionFromXml(string xml)
        {
            return (ObservableCollectionExtended<ProjectCalendarWorkWeek>)ProjectCalendar.StorageProps.Info.Instance.Props[ProjectCalendar.StorageProps.WorkWeeks]._converter.Convert(xml, typeof(ObservableCollectionExtended<ProjectCalendarWorkWeek>), null, ScheduleUtilities.ParseCulture);
        }
        #endregion // PropertyFromXml Convert methods

        #region PropertyToXml Convert methods
        /// <summary>
        /// Property to Xml convert method.
        /// </summary>
        /// <param name="workWeeks">Collection of project calendar work weeks to convert.</param>
        /// <returns>Collection converted to XML.</returns>
        public static string CollectionToXml(ObservableCollectionExtended<ProjectCalendarWorkWeek> workWeeks)
        {
            return ProjectUtilities.PropValToXml<ObservableCollectionExtended<ProjectCalendarWorkWeek>>(ProjectCalendar.StorageProps.Info.Instance, ProjectCalendar.StorageProps.WorkWeeks, workWeeks);
        }
        #endregion // PropertyToXml Convert methods

        #endregion // Static
    }
}
