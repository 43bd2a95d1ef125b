/*
 * Builds a compiled comparison delegate that orders two TOwner instances by one named property,
 * using either the property type's default comparer or a supplied generic or non-generic comparer.
 * The property is found by reflection, read from both arguments through expression-tree property
 * access, and passed to the comparer's Compare method. A missing property yields null rather than
 * an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Infragistics
{
	internal static class ComparerHelper
	{
		internal static Func<TOwner, TOwner, int> CreateComparison<TOwner>(string propertyName, object propertyComparer = null)
		{
			Type ownerType = typeof(TOwner);
			PropertyInfo prop = null;
			// Walks up the base types so that a non-public property declared on an ancestor is
			// still found. The empty parameter-type list limits the search to non-indexed
			// properties, and a public match wins over a non-public one on the same level.
			while (ownerType != null && prop == null)
			{
				prop = ownerType.GetProperty(
					propertyName,
					BindingFlags.Instance | BindingFlags.Public,
					null,
					null,
					Type.EmptyTypes,
					null);
				if (prop == null)
				{
					prop = ownerType.GetProperty(
						propertyName,
						BindingFlags.Instance | BindingFlags.NonPublic,
						null,
						null,
						Type.EmptyTypes,
						null);
				}

				ownerType = ownerType.BaseType;
			}

			if (prop == null)
				return null;

			ParameterExpression xExpression = Expression.Parameter(typeof(TOwner), "x");
			ParameterExpression yExpression = Expression.Parameter(typeof(TOwner), "y");
			Expression xMemberethod = Expression.Property(xExpression, prop);
			Expression yMemberethod = Expression.Property(yExpression, prop);
			Type propType = prop.PropertyType;

			Type iCompType = typeof(IComparer<>).MakeGenericType(propType);
			MethodInfo compareMeth = iCompType.GetMethod("Compare");

			Type compareObjType = iCompType;

			if (propertyComparer == null)
			{
				// now let's make a Comparer<propType>.Default type
				Type defaultPropComp = typeof(System.Collections.Generic.Comparer<>).MakeGenericType(propType);
				// now get the default comparer instance
				propertyComparer = defaultPropComp.GetProperty("Default").GetValue(null, null);
			}
			else
			{
				// they provided one, so call it either as an IComparer<T>
				// or as a non-generic IComparer
				Type comparerType = propertyComparer.GetType();

				// A comparer that implements both interfaces takes this generic path, so no boxing
				// happens.
				if (iCompType.IsAssignableFrom(comparerType))
				{
					compareMeth = iCompType.GetMethod("Compare");
				}
				else if (typeof(IComparer).IsAssignableFrom(comparerType))
				{
					compareObjType = typeof(IComparer);

					compareMeth = compareObjType.GetMethod("Compare");

					// The non-generic Compare takes objects, so value-type properties must be
					// boxed. For example, an int property compared by a non-generic IComparer
					// becomes Compare((object)x.P, (object)y.P); reference types convert
					// implicitly.
					if (propType.IsValueType)
					{
						xMemberethod = Expression.Convert(xMemberethod, typeof(object));
						yMemberethod = Expression.Convert(yMemberethod, typeof(object));
					}
				}
				else
				{
					throw new ArgumentException(
						"'propertyComparer' must be an IComparer<T> for the property type or IComparer");
				}
			}

			// create the call to our IComparer<T> object
			var compareCall = Expression.Call(
				Expression.Constant(propertyComparer, compareObjType),
				compareMeth,
				xMemberethod,
				yMemberethod);

			// create the compare method
			var compareExpr = Expression.Lambda<Func<TOwner, TOwner, int>>(
				compareCall,
				xExpression,
				yExpression);

			// create delegate for the expression
			return compareExpr.Compile();
		}
	}
}
