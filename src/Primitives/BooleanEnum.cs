namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// Delineates between a yes/no or true/false boolean value answer.
	/// </summary>
	/// <remarks>
	/// <para class="note">One can use a Boolean value if they only care about whether the answer is yes or no. If however, the asker is seeking to record that the answer is unknown with a null, BooleanEnum may be a more appropriate option. </para>
	/// </remarks>
	internal enum BooleanEnum
	{
		/// <summary>
		/// False, Not performed or present
		/// </summary>
		[SRDescriptionAttribute("BooleanEnum_No")]
		No = 0,

		/// <summary>
		/// True, performed or present
		/// </summary>
		[SRDescriptionAttribute("BooleanEnum_Yes")]
		Yes = 1,
	}
}
