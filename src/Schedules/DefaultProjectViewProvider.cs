namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// A provider that is populated with the default tables and a 'Gantt Chart' view.
	/// </summary>
	internal class DefaultProjectViewProvider : ProjectViewProviderBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DefaultProjectViewProvider()
		{
			foreach (ProjectTable table in ProjectTable.CreateTables())
				this.Tables.Add(table);

			this.Views.Add(new ProjectView()
			{
				Key = "Gantt Chart",
				TableKey = "Entry",
				Settings = new ProjectViewSettings()
			});
		}
	}
}
