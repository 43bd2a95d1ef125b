/*
 * Timescale units from Years (0) to Seconds (9); higher values name finer units.
 */
namespace Infragistics.Controls.Schedules
{
    public enum TimescaleUnit
    {
        Years = 0,
        HalfYears = 1,
        Quarters = 2,
        Months = 3,
        ThirdsOfMonths = 4,
        Weeks = 5,
        Days = 6,
        Hours = 7,
        Minutes = 8,
        Seconds = 9,
    }
}
