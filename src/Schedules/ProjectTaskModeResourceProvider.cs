using System.Linq;
using System.Windows;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Presents a mapping from <see cref="ProjectTaskModeResource"/> to <see cref="DataTemplate"/>(s).
	/// </summary>
	public class ProjectTaskModeResourceProvider : ResourceProviderWithOverrides<ProjectTaskModeResource>
	{
		#region Members

		private const string ResourceSetUri = "Themes/ResourceSets/ProjectTaskModeResourceSet.xaml";

		ResourceDictionary _resources;

		#endregion //Members

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the ProjectTaskModeResourceProvider class.
		/// </summary>
		public ProjectTaskModeResourceProvider()
			: base()
		{ 
		}
		#endregion //Constructor

		#region Methods

		#region Overrides

		#region GetResource
		/// <summary>
		/// Gets the resource associated with the specified identifier.
		/// </summary>
		/// <param name="id">An enumeration representing a <see cref="ProjectTaskModeResource"/>.</param>
		protected override object GetResource(ProjectTaskModeResource id)
		{ 
			this.VerifyResources();

			object result= base.GetResource(id);

			return result;
		}
		#endregion //GetResource

		#region IsResourceValid
		/// <summary>
		/// Determines if a specified resource can be set for a particular id.
		/// </summary>
		/// <param name="id">A member of the <see cref="ProjectTaskModeResource"/> enumeration that identifies a task mode resource.</param>
		/// <param name="resource">The specific resource.</param>
		protected override bool IsResourceValid(ProjectTaskModeResource id, object resource)
		{
			return resource is DataTemplate;
		}
		#endregion //IsResourceValid 

		#endregion //Overrides

		#region Private Methods

		#region LoadResourceSet

		private static ResourceDictionary LoadResourceSet(string resourceSetName)
		{
			var resourceUri = CoreUtilities.BuildEmbeddedResourceUri(typeof(GanttContextMenuProvider).Assembly, ResourceSetUri);

			return new ResourceDictionary
			{
				Source = resourceUri
			};
		}
		#endregion //LoadResourceSet 

		#region VerifyResources


		private void VerifyResources()
		{
			if (this._resources == null)
			{
				this._resources = LoadResourceSet("Templates");

				this.DefaultResources = this._resources;
			}
		}
		#endregion //VerifyResources 

		#endregion //Private Methods

		#endregion //Methods
	}
}
