// The calendar property mappings of a ListBackedProject; built like its siblings
// ProjectResourcePropertyMappingCollection and ProjectColumnPropertyMappingCollection. Written from its callers in src/.
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// The calendar property mappings of a <see cref="ListBackedProject"/>.
	/// </summary>
	public class ProjectCalendarPropertyMappingCollection : Infragistics.PropertyMappingCollection<ProjectCalendarProperty, ProjectCalendarPropertyMapping>
	{
		/// <summary>
		/// Adds a mapping of <paramref name="calendarProperty"/> to the data item property <paramref name="dataObjectProperty"/>.
		/// </summary>
		public void Add(ProjectCalendarProperty calendarProperty, string dataObjectProperty)
		{
			this.Add(CreateNew(calendarProperty, dataObjectProperty));
		}
	}
}
