// The calendar property mappings of a ListBackedProject; built like its siblings
// ProjectResourcePropertyMappingCollection and ProjectColumnPropertyMappingCollection. Written from its callers in src/.
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// The calendar property mappings of a <see cref="ListBackedProject"/>.
	/// </summary>
	public class ProjectCalendarPropertyMappingCollection : Infragistics.PropertyMappingCollection<ProjectCalendarProperty, ProjectCalendarPropertyMapping>
	{
	}
}
