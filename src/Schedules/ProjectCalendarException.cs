using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Infragistics.Collections;
using System.Xml;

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
	/// A class that defines project calendar exceptions.
	/// </summary>
	public class ProjectCalendarException : PropertyChangeNotifierExtended
    {
        #region Members

        private DateRange _dateRange;
        private DateRecurrence _recurrence;
        private DaySettings _daySettings;
        private string _displayName;

        #endregion // Members

        /// <summary>
        /// Creates a new instance of ProjectCalendarException.
        /// </summary>
        public ProjectCalendarException()
        {
        }

        #region DateRange

        /// <summary>
        /// Gets or sets the DateRange
        /// </summary>
        public DateRange DateRange
        {
            get { return _dateRange; }
            set { this.SetField(ref _dateRange, value); }
        }

        #endregion // DateRange

        #region DaySettings

        /// <summary>
        /// Gets or sets the settings for the day.
        /// </summary>
        public DaySettings DaySettings
        {
            get { return _daySettings; }
            set
            {
                if (value != this._daySettings)
                {
                    ScheduleUtilities.ManageListenerHelper(ref _daySettings, value, this, true);
                    this.OnPropertyChanged("DaySettings");
                }
            }
        }

        #endregion // DaySettings

        #region DisplayName

        /// <summary>
        /// Gets or sets the display text.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set { this.SetField(ref _displayName, value); }
        }

        #endregion // DisplayName

        #region Recurrence

        /// <summary>
        /// Gets or sets the recurrance if any
        /// </summary>
        public DateRecurrence Recurrence
        {
            get { return _recurrence; }
            set
            {
                if (value != _recurrence)
                {
                    ScheduleUtilities.ManageListenerHelper(ref _recurrence, value, this, true);
                    this.OnPropertyChanged("Recurrence");
                }
            }
        }

        #endregion // Recurrence

        #region Static

        #region PropertyFromXml Convert methods
        /// <summary>
        /// Propery from Xml convert method.
        /// </summary>
        /// <param name="xml">XML from which to load the collection.</param>
        /// <returns>Collection of project calendar exceptions.</returns>
        public static ObservableCollectionExtended<ProjectCalendarException> CollectionFromXml(string xml)
        {
            return ProjectUtilities.PropValFromString<ObservableCollectionExtended<ProjectCalendarException>>(ProjectCalendar.StorageProps.Info.Instance, ProjectCalendar.StorageProps.Exceptions, xml);
        }
        #endregion // PropertyFromXml Convert methods

        #region PropertyToXml Convert methods
        /// <summary>
        /// Property to Xml convert method.
        /// </summary>
        /// <param name="exceptions">Collection of project calendar exceptions to convert.</param>
        /// <returns>Collection converted to XML.</returns>
        public static string CollectionToXml(ObservableCollectionExtended<ProjectCalendarException> exceptions)
        {
            return ProjectUtilities.PropValToXml<ObservableCollectionExtended<ProjectCalendarException>>(ProjectCalendar.StorageProps.Info.Instance, ProjectCalendar.StorageProps.Exceptions, exceptions);
        }
        #endregion // PropertyToXml Convert methods

        #endregion // Static
    }
}
