// The assembly's string table: looks strings up in the resources registered through Project.RegisterResources
// (latest first) and then in the embedded strings resource named by AssemblyRef.BaseResourceName.
// Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

internal static class SR
{
	#region Member Variables

	private static readonly object _lock = new object();
	private static readonly ResourceManager _resources = new ResourceManager(AssemblyRef.BaseResourceName, typeof(SR).Assembly);
	private static readonly List<KeyValuePair<string, ResourceManager>> _customResources = new List<KeyValuePair<string, ResourceManager>>();
	private static int _customResourcesVersion;

	#endregion //Member Variables

	#region Properties

	/// <summary>
	/// Changes each time custom resources are added or removed, so cached strings can be rebuilt.
	/// </summary>
	public static int CustomResourcesVersion
	{
		get { return _customResourcesVersion; }
	}

	#endregion //Properties

	#region Methods

	/// <summary>
	/// Registers the string resources with the base name <paramref name="name"/> in <paramref name="assembly"/>;
	/// they are looked up before the assembly's own strings. A name registered again is replaced.
	/// </summary>
	public static void AddResource(string name, Assembly assembly)
	{
		Infragistics.CoreUtilities.ValidateNotNull(name, "name");
		Infragistics.CoreUtilities.ValidateNotNull(assembly, "assembly");

		lock (_lock)
		{
			RemoveResourceHelper(name);
			_customResources.Insert(0, new KeyValuePair<string, ResourceManager>(name, new ResourceManager(name, assembly)));
			_customResourcesVersion++;
		}
	}

	/// <summary>
	/// Removes the string resources registered with <paramref name="name"/>.
	/// </summary>
	public static void RemoveResource(string name)
	{
		lock (_lock)
		{
			if (RemoveResourceHelper(name))
				_customResourcesVersion++;
		}
	}

	/// <summary>
	/// Returns the string with the given name for the current UI culture, or null when there is none.
	/// </summary>
	public static string GetString(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;

		CultureInfo culture = CultureInfo.CurrentUICulture;

		lock (_lock)
		{
			foreach (var pair in _customResources)
			{
				string value = TryGetString(pair.Value, name, culture);

				if (value != null)
					return value;
			}
		}

		return TryGetString(_resources, name, culture);
	}

	/// <summary>
	/// Returns the string with the given name formatted with <paramref name="args"/>, or null when there is none.
	/// </summary>
	public static string GetString(string name, params object[] args)
	{
		string value = GetString(name);

		if (value == null || args == null || args.Length == 0)
			return value;

		return string.Format(CultureInfo.CurrentCulture, value, args);
	}

	private static bool RemoveResourceHelper(string name)
	{
		int index = _customResources.FindIndex(pair => pair.Key == name);

		if (index < 0)
			return false;

		_customResources.RemoveAt(index);
		return true;
	}

	private static string TryGetString(ResourceManager resources, string name, CultureInfo culture)
	{
		try
		{
			return resources.GetString(name, culture);
		}
		catch (MissingManifestResourceException)
		{
			// the assembly holds no such resources
			return null;
		}
	}

	#endregion //Methods
}
