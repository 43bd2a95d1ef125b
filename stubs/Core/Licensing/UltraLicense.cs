// Stand-in for the maker's core library: the licence check of its controls. The provider stands for a licence check
// and ALWAYS refuses: GetLicense returns null, so LicenseManager.Validate throws a LicenseException. No key, setting,
// date or file passes it, and no licence is ever created. Written from its callers in src/.
using System;
using System.ComponentModel;

namespace Infragistics.Windows.Licensing
{
	/// <summary>Names the product whose licence a class needs.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class UltraLicenseAttribute : Attribute
	{
		public UltraLicenseAttribute(string productName)
		{
		}
	}

	/// <summary>A granted licence. None is ever granted, so none can be created.</summary>
	public abstract class UltraLicense : License
	{
	}

	/// <summary>The licence check: it refuses every request.</summary>
	public class UltraLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return null;
		}
	}
}
