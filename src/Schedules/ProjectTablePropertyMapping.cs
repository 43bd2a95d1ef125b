namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Defines a mapping between a <see cref="ProjectTableProperty"/> and an exposed data object property that the <see cref="GanttPropertyMapper"/> can use during mapping.
	/// </summary>
	public class ProjectTablePropertyMapping : PropertyMappingBase<ProjectTableProperty>
	{
		/// <summary>
		/// Gets or sets the <see cref="ProjectTableProperty"/> associated with the <see cref="ProjectTablePropertyMapping"/>.
		/// </summary>
		public ProjectTableProperty TableProperty { get { return base.ScheduleProperty; } set { base.ScheduleProperty = value; } }
	}

	/// <summary>
	/// Defines a strongly typed collection of <see cref="ProjectTablePropertyMapping"/> objects.
	/// </summary>
	public class ProjectTablePropertyMappingCollection : PropertyMappingCollection<ProjectTableProperty, ProjectTablePropertyMapping>
	{
		/// <summary>
		/// Creates and adds a new project table property mapping to the collection.
		/// </summary>
		/// <param name="tableProperty">the property the project mapping instance will represent</param>
		/// <param name="dataObjectProperty">The location of the property in the data source that will be associated with the assoicated table property</param>
		public void Add(ProjectTableProperty tableProperty, string dataObjectProperty)
		{
			this.Add(CreateNew(tableProperty, dataObjectProperty));
		}
	}
}
