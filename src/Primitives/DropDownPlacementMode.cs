namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// Specifies how a drop down element is placed on the screen in relation to a given placement target.
	/// </summary>
	/// <remarks>
	/// <para class="note">This property is designed to mimic the way Microsoft handles placement modes for Popups. However it does not provide the more complicated options Popup's placement mode does such as ModeRelativePoint. The rational behind mimicing the behavior is that hopefully scenarios that worked for a Popup should work for a DropDown as well.</para>
	/// </remarks>
	internal enum DropDownPlacementMode
	{
		/// <summary>
		/// Specifies that the drop down element is positioned relative to its placement target along both horizontal and vertical axes. 
		/// </summary>
		Relative = 1,

		/// <summary>
		/// Specifies that the drop down element is positioned horizontally beneath its target, with the left edges of the two elements aligned. 
		/// </summary>
		Bottom = 2,

		/// <summary>
		/// Specifies that the drop down element is positioned vertically to the right of its placement target, with the top edges aligned. 
		/// </summary>
		Right = 4,
	}
}
