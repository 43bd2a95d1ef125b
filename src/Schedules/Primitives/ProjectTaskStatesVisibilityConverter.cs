using System;
using System.Windows;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// Represents a <see cref="ProjectTaskStatesValueConverter"/> whose <see cref="ProjectTaskStatesValueConverter.Convert"/> method considers the <see cref="ProjectTaskStates"/> combination bitflag values provided in its source value and returns typical <see cref="Visibility"/> values.
	/// </summary>
	public class ProjectTaskStatesVisibilityConverter : ProjectTaskStatesValueConverter
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the ProjectTaskStatesVisibilityConverter class with default property values.
		/// </summary>
		public ProjectTaskStatesVisibilityConverter()
			: base()
		{
			this.DestinationValue = KnownBoxes.VisibilityVisibleBox;
			this.FallbackValue = KnownBoxes.VisibilityCollapsedBox;
		}
		#endregion //Constructor
	}
}
