// Stand-in for the maker's core library: going to the first visual state, of those named, that the control's
// template defines. Written from its callers in src/.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls
{
	public static class VisualStateUtilities
	{
		public static bool GoToState(Control control, bool useTransitions, params string[] stateNames)
		{
			foreach (string state in stateNames)
			{
				if (VisualStateManager.GoToState(control, state, useTransitions))
					return true;
			}

			return false;
		}
	}
}
