using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Schedules.Primitives
{
	#region TaskIndicatorItem

	/// <summary>
	/// Represents an indicator of a task with its type and description.
	/// </summary>
	public class TaskIndicatorItem : Infragistics.PropertyChangeNotifier
	{
		#region Member Variables

		private TaskIndicatorType	_indicatorType;
		private string				_description;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public TaskIndicatorItem(TaskIndicatorType indicatorType, string description)
		{
			this._indicatorType = indicatorType;
			this._description = description;
		}
		#endregion //Constructor

		#region Properties

		#region Public Properties

		#region IndicatorType

		/// <summary>
		/// Returns the <see cref="TaskIndicatorType"/>.
		/// </summary>
		public TaskIndicatorType IndicatorType
		{
			get { return this._indicatorType; }
		}
		#endregion //IndicatorType

		#region Description

		/// <summary>
		/// Returns the description.
		/// </summary>
		public string Description
		{
			get { return this._description; }
		}
		#endregion //Description

		#endregion //Public Properties

		#endregion //Properties
	}

	#endregion //TaskIndicatorItem
}
