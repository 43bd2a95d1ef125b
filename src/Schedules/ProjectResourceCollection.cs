using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	#region ProjectResourceCollection

	/// <summary>
	/// A collection of <see cref="ProjectResource"/> objects.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Implements the <see cref="IEnumerable{ProjectResource}"/>, <see cref="INotifyCollectionChanged{T}"/>, and 
	/// <see cref="INotifyPropertyChanged"/> interfaces.
	/// </para>
	/// </remarks>
	/// <seealso cref="ProjectCalendar"/>
	/// <seealso cref="Project"/>
	/// <seealso cref="ProjectCalendar"/>
	public class ProjectResourceCollection : ObservableCollectionExtended<ProjectResource>
	{
		#region Member Variables

		internal readonly Project _project;

		#endregion //Member Variables

		#region Constructor

		internal ProjectResourceCollection(Project project) 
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

		internal ProjectResource FromUniqueId(string id)
		{
			return this.FirstOrDefault(r => r.UniqueId == id);
		}

			#endregion // FromUniqueId

			#region FromName

		internal ProjectResource FromName( string name, IComparer<string> comparer = null )
		{
			if ( null == comparer )
				comparer = Comparer<string>.Default;

			return this.FirstOrDefault( r => comparer.Compare( r.DisplayName, name ) == 0 );
		}

			#endregion // FromName

		#endregion //Internal Methods
	}

	#endregion //ProjectResourceCollection
}
