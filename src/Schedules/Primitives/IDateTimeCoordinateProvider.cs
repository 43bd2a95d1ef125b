/*
 * Converts between date ranges and positions along its Orientation, and both GetPosition overloads
 * return nullable results.
 */
using Infragistics.Controls.Primitives;
using System;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
    internal interface IDateTimeCoordinateProvider
    {
        Orientation Orientation { get; }

        ItemPosition? GetPosition(DateRange range, bool constrain);

        DateTime? GetPosition(double offset);
    }
}
