namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Determines the type of value found in a <see cref="ManualProjectDuration"/> <see cref="ManualDateTime"/> or <see cref="ManualNumber"/>
	/// </summary>
	public enum ManualValueType
	{
		/// <summary>
		/// Value is <see langword="null"/>
		/// </summary>
		Null = 0,

		/// <summary>
		/// Value is a string. 
		/// </summary>
		Text = 1,

		/// <summary>
		/// Value is a value type.
		/// </summary>
		Value = 2
	}
}
