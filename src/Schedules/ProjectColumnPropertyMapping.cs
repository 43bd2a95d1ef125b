namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Defines a mapping between a <see cref="ProjectColumnProperty"/> and an exposed data object property that the <see cref="GanttPropertyMapper"/> can use during mapping.
	/// </summary>
	public class ProjectColumnPropertyMapping : PropertyMappingBase<ProjectColumnProperty>
	{
		/// <summary>
		/// Gets or sets the <see cref="ProjectColumnProperty"/> associated with the <see cref="ProjectColumnPropertyMapping"/>.
		/// </summary>
		public ProjectColumnProperty ColumnProperty { get { return base.ScheduleProperty; } set { base.ScheduleProperty = value; } }
	}

	/// <summary>
	/// Defines a strongly typed collection of <see cref="ProjectColumnPropertyMapping"/> objects.
	/// </summary>
	public class ProjectColumnPropertyMappingCollection : PropertyMappingCollection<ProjectColumnProperty, ProjectColumnPropertyMapping>
	{
		/// <summary>
		/// Creates and adds a new project column property mapping to the collection.
		/// </summary>
		/// <param name="columnProperty">the property the project mapping instance will represent</param>
		/// <param name="dataObjectProperty">The location of the property in the data source that will be associated with the assoicated column property</param>
		public void Add(ProjectColumnProperty columnProperty, string dataObjectProperty)
		{
			this.Add(CreateNew(columnProperty, dataObjectProperty));
		}
	}
}
