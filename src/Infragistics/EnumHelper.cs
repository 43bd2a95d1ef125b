/*
 * Caches, once per enumeration type, a two-way mapping between enum values and display strings,
 * where a Description attribute overrides the field name. The static constructor fills both lookup
 * tables and the ordered display list, and the public members only read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Infragistics
{
	internal static class EnumHelper<T> where T : struct
	{
		private static Dictionary<T, string> _toStringTable;
		private static Dictionary<string, T> _fromStringTable;
		private static Collections.ImmutableCollection<string> _stringsList;
		static EnumHelper()
		{
			// A non-enum T fails here, so the first use of the type surfaces this as a
			// TypeInitializationException.
			if (!typeof(T).IsEnum)
				throw new InvalidOperationException("The 'T' must be an enumeration.");

			var toStringTable = new Dictionary<T, string>();
			var fromStringTable = new Dictionary<string, T>();
			List<string> stringsList = new List<string>();
			foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
			{
				T value = (T)field.GetValue(null);
				object[] attrs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
				string displayString;
				if (attrs != null && attrs.Length > 0)
				{
					displayString = ((DescriptionAttribute)attrs[0]).Description;
				}
				else
				{
					displayString = Enum.GetName(typeof(T), value);
				}

				// only add the first value associated with the enum the return
				// list of display values
				if (!toStringTable.ContainsKey(value))
				{
					// With aliased fields such as A = 1 and B = 1, only "A" is listed and returned
					// by ToDisplayString, while FromDisplayString("B") still gives 1.
					stringsList.Add(displayString);
					toStringTable.Add(value, displayString);
				}

				// make "from" table point to the latest in the enum. 
				fromStringTable[displayString] = value;
			}

			_stringsList = new Collections.ImmutableCollection<string>(stringsList);
			_toStringTable = toStringTable;
			_fromStringTable = fromStringTable;
		}

		public static IList<string> DisplayStrings
		{
			get { return _stringsList; }
		}

		public static T? FromDisplayString(string value)
		{
			if (value == null)
				return null;

			T retVal;
			if (!_fromStringTable.TryGetValue(value, out retVal))
				return null;

			return retVal;
		}

		public static string ToDisplayString(T value)
		{
			string val;
			if (_toStringTable.TryGetValue(value, out val))
				return val;

			// Values with no defined field, such as combined flags, fall back to the enum's own
			// formatting.
			return value.ToString();
		}
	}
}
