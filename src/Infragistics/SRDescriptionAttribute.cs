using System.Resources;
using System.Diagnostics.CodeAnalysis;

namespace Infragistics
{
	internal class SRDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		#region Constructor

		public SRDescriptionAttribute(string resourceName)
			: base(resourceName)
		{
		}

		#endregion //Constructor

		#region Properties
		/// <summary>
		/// Returns the value of the Description for the member our resx. Note: we do not set the DescrptionVale in the constructor because this locks the resources for serializing.
		/// </summary>
		public override string Description
		{
			get
			{
				if (!_localized)
				{
					_localized = true;
					this.DescriptionValue = global::SR.GetString(this.DescriptionValue);
				}
				return base.Description;
			}
		}
		#endregion //Properties

		#region Member Variables

		#region _localized
		private bool _localized = false;
		#endregion //_localized

		#endregion //Member Variables
	}
}
