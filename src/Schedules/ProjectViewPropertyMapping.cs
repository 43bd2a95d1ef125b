namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Defines a mapping between a <see cref="ProjectViewProperty"/> and an exposed data object property that the <see cref="GanttPropertyMapper"/> can use during mapping.
	/// </summary>
	public class ProjectViewPropertyMapping : PropertyMappingBase<ProjectViewProperty>
	{
		/// <summary>
		/// Gets or sets the <see cref="ProjectViewProperty"/> associated with the <see cref="ProjectViewPropertyMapping"/>.
		/// </summary>
		public ProjectViewProperty ViewProperty { get { return base.ScheduleProperty; } set { base.ScheduleProperty = value; } }
	}

	/// <summary>
	/// Defines a strongly typed collection of <see cref="ProjectViewPropertyMapping"/> objects.
	/// </summary>
	public class ProjectViewPropertyMappingCollection : PropertyMappingCollection<ProjectViewProperty, ProjectViewPropertyMapping>
	{
		/// <summary>
		/// Creates and adds a new project view property mapping to the collection.
		/// </summary>
		/// <param name="viewProperty">the property the project mapping instance will represent</param>
		/// <param name="dataObjectProperty">The location of the property in the data source that will be associated with the assoicated view property</param>
		public void Add(ProjectViewProperty viewProperty, string dataObjectProperty)
		{
			this.Add(CreateNew(viewProperty, dataObjectProperty));
		}
	}
}
