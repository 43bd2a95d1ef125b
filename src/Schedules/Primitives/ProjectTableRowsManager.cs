// The rows manager of the project table grid: makes the grid column that edits each kind of task field.
// Written from its callers in src/ (ProjectTableGrid.cs, XamGantt.GridEventHandlers.cs).
using System;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	internal class ProjectTableRowsManager : XamGridRowsManager
	{
		#region Constructor

		internal ProjectTableRowsManager(ProjectTableGrid grid)
			: base(grid)
		{
			grid.InitializeColumnLayout(this.ColumnLayout);
		}

		#endregion //Constructor

		#region CreateColumn

		/// <summary>
		/// Makes the column for a field of the given type: durations, dates and manual dates, percentages (decimal) and
		/// enumerations get their editing columns; other types get the grid's own (check boxes for booleans, which the
		/// gantt turns into its task mode and yes/no columns, and text otherwise).
		/// </summary>
		internal override ColumnBase CreateColumn(string key, Type dataType)
		{
			Type type = dataType == null ? null : Nullable.GetUnderlyingType(dataType) ?? dataType;
			ColumnBase column;

			if (type == typeof(ManualProjectDuration) || type == typeof(ProjectDuration))
				column = new ManualProjectDurationColumn();
			else if (type == typeof(ManualDateTime) || type == typeof(DateTime))
				column = new ManualDateTimeColumn();
			else if (type == typeof(decimal))
				column = new PercentColumn();
			else if (type != null && type.IsEnum)
				column = new EnumColumn();
			else
				return base.CreateColumn(key, dataType);

			column.Key = key;
			column.DataType = dataType;
			return column;
		}

		#endregion //CreateColumn
	}
}
