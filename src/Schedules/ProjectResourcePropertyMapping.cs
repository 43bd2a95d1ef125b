/*
 * Gives resource mappings the same ResourceProperty alias over the inherited ScheduleProperty. The
 * collection adds a mapping from a resource property and a data-object property name in one call.
 */
namespace Infragistics.Controls.Schedules
{
    public class ProjectResourcePropertyMapping : Infragistics.PropertyMappingBase<ProjectResourceProperty>
    {
        public ProjectResourceProperty ResourceProperty
        {
            get { return this.ScheduleProperty; }
            set { this.ScheduleProperty = value; }
        }
    }

    public class ProjectResourcePropertyMappingCollection : Infragistics.PropertyMappingCollection<ProjectResourceProperty, ProjectResourcePropertyMapping>
    {
        public void Add(ProjectResourceProperty projectResourceProperty, string dataObjectProperty)
        {
			// Builds the mapping with the inherited CreateNew, then passes it to the base Add
			// overload.
			this.Add(CreateNew(projectResourceProperty, dataObjectProperty));
        }
    }
}
