/*
 * Names the settings of a project table and its columns as sequential values 0 through 13, running
 * from Key and ColumnIds to the column width limits.
 */
namespace Infragistics.Controls.Schedules
{
    public enum ProjectTableProperty
    {
        Key = 0,
        ColumnIds = 1,
        DateStringFormat = 2,
        ShowInMenu = 3,
        AllowHideColumn = 4,
        AllowMoveColumn = 5,
        AllowResizeColumn = 6,
        AllowShowColumn = 7,
        ColumnHeaderTemplate = 8,
        ColumnHeaderTextHorizontalAlignment = 9,
        ColumnHeaderTextVerticalAlignment = 10,
        IsColumnReadOnly = 11,
        MaxColumnWidth = 12,
        MinColumnWidth = 13,
    }
}
