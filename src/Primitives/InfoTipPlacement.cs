namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// Specifies how infotips are positioned relative to to their PlacementTarget.
	/// </summary>
	internal enum InfoTipPlacement
	{
		/// <summary>
		/// Specifies that the info tip element is positioned at the top right corner of the mouse pointer. With the original mouse location as the exclusion rectangle.
		/// </summary>
		AboveExclusionAndLeftOfMouse,

		/// <summary>
		/// Specifies that the info tip element is positioned at the top left corner of the mouse pointer. With the original mouse location as the exclusion rectangle.
		/// </summary>
		LeftOfExclusionAndAboveMouse,

		/// <summary>
		/// Specifies that the info tip element is poistioned it's Left and Top as described by the x and y coordinate pair that represents a point relative to its PlacementTarget.
		/// </summary>
		UseRelativePoint,
	};
}
