/*
 * Units for expressing work, from Minutes (0) up to Months (4).
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectWorkFormat
    {
        Minutes = 0,
        Hours = 1,
        Days = 2,
        Weeks = 3,
        Months = 4,
    }
}
