// Stand-in for the maker's core library: a getter and setter of a named property, found through reflection. Written from its callers in src/.
using System;
using System.Reflection;

namespace Infragistics
{
	public class GetSetHelper<TOwner, TProperty>
	{
		/// <summary>Reads the property; null when the property has no getter.</summary>
		public readonly Func<TOwner, TProperty> Getter;

		/// <summary>Writes the property (a non-public setter too); null when the property has no setter.</summary>
		public readonly Action<TOwner, TProperty> Setter;

		internal GetSetHelper(PropertyInfo property)
		{
			MethodInfo getter = property.GetGetMethod(true);
			MethodInfo setter = property.GetSetMethod(true);

			if (getter != null)
				this.Getter = owner => (TProperty)Invoke(getter, owner, null);

			if (setter != null)
				this.Setter = (owner, value) => Invoke(setter, owner, new object[] { value });
		}

		// the accessor's own exception, not the reflection wrapper
		private static object Invoke(MethodInfo method, TOwner owner, object[] args)
		{
			try
			{
				return method.Invoke(owner, args);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}

	public static class GetSetHelper
	{
		public static GetSetHelper<TOwner, TProperty> Get<TOwner, TProperty>(string propertyName)
		{
			CoreUtilities.ValidateNotNull(propertyName, "propertyName");

			PropertyInfo property = typeof(TOwner).GetProperty(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

			if (property == null || !typeof(TProperty).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsAssignableFrom(typeof(TProperty)))
				throw new ArgumentException(string.Format("{0} has no property {1} of type {2}.", typeof(TOwner), propertyName, typeof(TProperty)), "propertyName");

			return new GetSetHelper<TOwner, TProperty>(property);
		}
	}
}
