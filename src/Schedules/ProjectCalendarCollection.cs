using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	#region ProjectCalendarCollection

	/// <summary>
	/// A collection of <see cref="ProjectCalendar"/> objects.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Implements the <see cref="IEnumerable{ProjectCalendar}"/>, <see cref="INotifyCollectionChanged{T}"/>, and 
	/// <see cref="INotifyPropertyChanged"/> interfaces.
	/// </para>
	/// </remarks>
	/// <seealso cref="ProjectResource"/>
	/// <seealso cref="Project"/>
	/// <seealso cref="ProjectResource"/>
	public class ProjectCalendarCollection : ObservableCollectionExtended<ProjectCalendar>
	{
		#region Member Variables

		internal readonly Project _project;

		#endregion //Member Variables

		#region Constructor

		internal ProjectCalendarCollection(Project project) 
			: base(false, true)
		{
			CoreUtilities.ValidateNotNull(project, "project");

			this._project = project;
		} 

		#endregion //Constructor

		#region Base Class Overrides

		#region ClearItems

		protected override void ClearItems()
		{
			// If the collection is empty, dont do anything as this might get called by the deserialization.
			if ( this.Count == 0 )
				return;

			base.ClearItems();
		}

			#endregion // ClearItems

		#endregion // Base Class Overrides

		#region Internal Methods

		#region FromUniqueId

		internal ProjectCalendar FromUniqueId(string id)
		{
			return this.FirstOrDefault(r => r.UniqueId == id);
		}

		#endregion //FromUniqueId

		#endregion //Internal Methods
	}

	#endregion //ProjectCalendarCollection
}
