/*
 * Gives a PropertyMappingBase over ProjectCalendarProperty a CalendarProperty alias that reads and
 * writes the inherited ScheduleProperty directly.
 */
namespace Infragistics.Controls.Schedules
{
    public class ProjectCalendarPropertyMapping : Infragistics.PropertyMappingBase<ProjectCalendarProperty>
    {
        public ProjectCalendarProperty CalendarProperty
        {
            get { return this.ScheduleProperty; }
            set { this.ScheduleProperty = value; }
        }
    }
}
