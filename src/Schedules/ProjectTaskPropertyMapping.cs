// Maps a task property to a field of the application's task data items; built like its siblings
// ProjectResourcePropertyMapping and ProjectColumnPropertyMapping. Written from its callers in src/.
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Maps a <see cref="ProjectTaskProperty"/> to a property of the task data items.
	/// </summary>
	public class ProjectTaskPropertyMapping : Infragistics.PropertyMappingBase<ProjectTaskProperty>
	{
	}

	/// <summary>
	/// The task property mappings of a <see cref="ListBackedProject"/>.
	/// </summary>
	public class ProjectTaskPropertyMappingCollection : Infragistics.PropertyMappingCollection<ProjectTaskProperty, ProjectTaskPropertyMapping>
	{
	}
}
