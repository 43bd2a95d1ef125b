/*
 * Pairs a context menu with its GanttMenuDataContext for event handlers; the constructor sets both
 * once and read-only properties expose them.
 */
using System;

using Infragistics.Controls.Menus;
using Infragistics.Controls.Schedules.Primitives;

namespace Infragistics.Controls.Schedules
{
	internal class GanttContextMenuOpeningEventArgs : EventArgs
	{
		private XamContextMenu _menu;
		private GanttMenuDataContext _menuInfo;

		/// <summary>
		/// Neither argument is checked for null; a null passes straight through to its property.
		/// </summary>
		internal GanttContextMenuOpeningEventArgs(XamContextMenu menu, GanttMenuDataContext menuInfo)
		{
			_menu = menu;
			_menuInfo = menuInfo;
		}

		public XamContextMenu ContextMenu { get { return _menu; } }

		public GanttMenuDataContext ContextMenuInfo { get { return _menuInfo; } }
	}
}
