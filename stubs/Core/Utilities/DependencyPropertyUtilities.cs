// Stand-in for the maker's core library: dependency property registration helpers and shared boxed values. Written from its callers in src/.
using System;
using System.Windows;

namespace Infragistics
{
	/// <summary>Registers dependency properties through <see cref="DependencyProperty"/>.</summary>
	public static class DependencyPropertyUtilities
	{
		#region Nested types

		/// <summary>Named by a using alias of its callers only; no value of it is used.</summary>
		public enum DependencyPropertyKind
		{
		}

		[Flags]
		public enum Options
		{
			None = 0,
		}

		[Flags]
		public enum MetadataOptions
		{
			None = 0,
		}

		#endregion // Nested types

		#region CreateMetadata

		public static PropertyMetadata CreateMetadata(object defaultValue)
		{
			return new PropertyMetadata(defaultValue);
		}

		public static PropertyMetadata CreateMetadata(PropertyChangedCallback changedCallback)
		{
			return new PropertyMetadata(changedCallback);
		}

		public static PropertyMetadata CreateMetadata(object defaultValue, PropertyChangedCallback changedCallback)
		{
			return new PropertyMetadata(defaultValue, changedCallback);
		}

		#endregion // CreateMetadata

		#region Register

		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return DependencyProperty.Register(name, propertyType, ownerType, Verify(metadata, propertyType));
		}

		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, object defaultValue, PropertyChangedCallback changedCallback)
		{
			return Register(name, propertyType, ownerType, CreateMetadata(defaultValue, changedCallback));
		}

		public static DependencyPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return DependencyProperty.RegisterReadOnly(name, propertyType, ownerType, Verify(metadata, propertyType));
		}

		public static DependencyPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, object defaultValue, PropertyChangedCallback changedCallback)
		{
			return RegisterReadOnly(name, propertyType, ownerType, CreateMetadata(defaultValue, changedCallback));
		}

		public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return DependencyProperty.RegisterAttached(name, propertyType, ownerType, Verify(metadata, propertyType));
		}

		public static DependencyPropertyKey RegisterAttachedReadOnly(string name, Type propertyType, Type ownerType, object defaultValue, PropertyChangedCallback changedCallback)
		{
			return DependencyProperty.RegisterAttachedReadOnly(name, propertyType, ownerType, Verify(CreateMetadata(defaultValue, changedCallback), propertyType));
		}

		/// <summary>A null default of a non-nullable value type becomes the type's default value.</summary>
		private static PropertyMetadata Verify(PropertyMetadata metadata, Type propertyType)
		{
			metadata = metadata ?? new PropertyMetadata();

			if (metadata.DefaultValue == null && propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null)
				metadata.DefaultValue = Activator.CreateInstance(propertyType);

			return metadata;
		}

		#endregion // Register

		public static string GetName(DependencyProperty property)
		{
			CoreUtilities.ValidateNotNull(property, "property");
			return property.Name;
		}
	}

	/// <summary>Boxed instances of common values, so setting them does not allocate.</summary>
	public static class KnownBoxes
	{
		public static readonly object TrueBox = true;
		public static readonly object FalseBox = false;
		public static readonly object VisibilityVisibleBox = Visibility.Visible;
		public static readonly object VisibilityCollapsedBox = Visibility.Collapsed;

		public static object FromValue(bool value)
		{
			return value ? TrueBox : FalseBox;
		}
	}
}
