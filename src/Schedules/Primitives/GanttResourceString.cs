using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Provides a string loaded from the gantt resources.
	/// </summary>
	public class GanttResourceString : ResourceStringBase
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the GanttResourceString class.
		/// </summary>
		public GanttResourceString()
		{
		}
		#endregion //Constructor

		#region LoadResourceString

		internal override string LoadResourceString()
		{
			return Project.GetString(this.ResourceName);
		}
		#endregion //LoadResourceString
	}
}
