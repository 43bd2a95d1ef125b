namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Determines task bars that represent summary tasks can be manipulated with the mouse.
	/// </summary>
	public enum AllowDragSummaryTask
	{
		/// <summary>
		/// Only manual summary task bars can be dragged with the mouse.
		/// </summary>
		ManualOnly,

		/// <summary>
		/// All summary task bars can be dragged with the mouse.
		/// </summary>
		Always,

		/// <summary>
		/// Summary task bars cannot be dragged with the mouse.
		/// </summary>
		Never
	}
}
