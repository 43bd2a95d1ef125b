using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
	#region ProjectColumnSortDescriptionCollection

	/// <summary>
	/// Collection of <see cref="ProjectColumnSortDescription"/> objects.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Implements the <see cref="IEnumerable{ProjectColumnSortDescription}"/>, <see cref="INotifyCollectionChanged{T}"/>, and 
	/// <see cref="INotifyPropertyChanged"/> interfaces.
	/// </para>
	/// </remarks>
	public class ProjectColumnSortDescriptionCollection : ObservableCollectionExtended<ProjectColumnSortDescription>
	{
		#region Constructor

		internal ProjectColumnSortDescriptionCollection() 
			: base(false, false)
		{
		} 

		#endregion //Constructor

		#region Base Class Overrides

			#region NotifyItemsChanged

		/// <summary>
		/// Provides a hook to aid in the deferring of event notification until all tasks are moved.
		/// </summary>
		protected override bool NotifyItemsChanged
		{
			get
			{
				return true;
			}
		}

			#endregion // NotifyItemsChanged

			#region OnItemAdding

		/// <summary>
		/// Called before the item is added to the collection.
		/// </summary>
		/// <param name="itemAdded">The item being added.</param>
		protected override void OnItemAdding(ProjectColumnSortDescription itemAdded)
		{
			CoreUtilities.ValidateNotNull(itemAdded);

			itemAdded.Seal();

			base.OnItemAdding(itemAdded);
		}

			#endregion // OnItemAdding

		#endregion // Base Class Overrides
	}

	#endregion //ProjectColumnSortDescriptionCollection
}
