// Maps a task property to a field of the application's task data items; built like its siblings
// ProjectResourcePropertyMapping and ProjectColumnPropertyMapping. Written from its callers in src/.
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Maps a <see cref="ProjectTaskProperty"/> to a property of the task data items.
	/// </summary>
	public class ProjectTaskPropertyMapping : Infragistics.PropertyMappingBase<ProjectTaskProperty>
	{
		/// <summary>
		/// Gets or sets the task property that is mapped.
		/// </summary>
		public ProjectTaskProperty TaskProperty
		{
			get { return this.ScheduleProperty; }
			set { this.ScheduleProperty = value; }
		}
	}

	/// <summary>
	/// The task property mappings of a <see cref="ListBackedProject"/>.
	/// </summary>
	public class ProjectTaskPropertyMappingCollection : Infragistics.PropertyMappingCollection<ProjectTaskProperty, ProjectTaskPropertyMapping>
	{
		/// <summary>
		/// Adds a mapping of <paramref name="taskProperty"/> to the data item property <paramref name="dataObjectProperty"/>.
		/// </summary>
		public void Add(ProjectTaskProperty taskProperty, string dataObjectProperty)
		{
			this.Add(CreateNew(taskProperty, dataObjectProperty));
		}
	}
}
