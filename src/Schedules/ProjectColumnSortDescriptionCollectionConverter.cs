/*
 * Converts a ProjectColumnSortDescriptionCollection to and from text for data binding. The
 * collection is written as a comma-separated list, and each item is its column key followed by
 * SEPARATOR and "Descending" only when the direction is descending, so ascending items are just
 * the key. Parsing runs the other way: the outer parser splits the items, the item parser splits
 * each one into parts, and the first part becomes the key. The target type alone picks the
 * direction, so Convert and ConvertBack behave identically.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Infragistics.Controls.Schedules
{
	internal class ProjectColumnSortDescriptionCollectionConverter : System.Windows.Data.IValueConverter
	{
		private const string ASCENDING = "Ascending", DESCENDING = "Descending";
		private const char SEPARATOR = ':';

		private Infragistics.ListParser _listParser;
		private Infragistics.ListParser _itemParser;

		/// <summary>
		/// A null ColumnKey is written as an empty string; Ascending is never written, because it
		/// is the default when parsing.
		/// </summary>
		private string ToString(ProjectColumnSortDescription item)
		{
			var list = new List<string>();
			list.Add(item.ColumnKey ?? string.Empty);

			if (ListSortDirection.Descending == item.Direction)
				list.Add(DESCENDING);

			return _itemParser.ConstructList(list.ToArray(), false);
		}

		private ProjectColumnSortDescription ParseItem(string itemStr)
		{
			string key = null;
			var dir = ListSortDirection.Ascending;

			var itemParts = _itemParser.ParseList(itemStr, true);

			key	= itemParts[0];

			// A direction is read only when there are exactly two parts, matched
			// case-insensitively, so "descending" works; any other word, or three or more parts,
			// leaves the item Ascending.
			if (2 == itemParts.Count)
			{
				if (StringComparer.InvariantCultureIgnoreCase.Equals(DESCENDING, itemParts[1]))
					dir = ListSortDirection.Descending;
			}

			return new ProjectColumnSortDescription
			{
				ColumnKey = key,
				Direction = dir,
			};
		}

		private string ToString(ProjectColumnSortDescriptionCollection coll)
		{
			return _listParser.ConstructList(coll.Select(ii => this.ToString(ii)), true);
		}

		private ProjectColumnSortDescriptionCollection ParseCollection(string text)
		{
			var ret = new ProjectColumnSortDescriptionCollection();

			var items = _listParser.ParseList(text, true);
			
			ret.AddRange(from ii in items select new { ii, sd = this.ParseItem(ii) } into a where null != a.sd select a.sd);
			return ret;
		}

		private object ConvertHelper(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, bool isConvertingBack)
		{
	
			// A string target with a value that is not a collection, and any target type other
			// than the two handled, both give null.
			if (typeof(string) == targetType)
			{
				var sortDescriptions = value as ProjectColumnSortDescriptionCollection;
				if (sortDescriptions != null)
				{
					return this.ToString(sortDescriptions);
				}
			}
			else if (typeof(ProjectColumnSortDescriptionCollection) == targetType)
			{
				// Any non-null value is parsed through its ToString text.
				var str = value != null ? value.ToString() : null;
				return this.ParseCollection(str);
			}
			return null;
		}

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return this.ConvertHelper(value, targetType, parameter, culture, false);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return this.ConvertHelper(value, targetType, parameter, culture, true);
		}

		#endregion

		public ProjectColumnSortDescriptionCollectionConverter()
		{
			_listParser = Infragistics.ListParser.CreateDefault(',');
			// Items are split on SEPARATOR, while the outer list uses commas.
			_itemParser = new Infragistics.ListParser(new char[] {'\'', '"'}, new char[] {'\'', '"'}, '\\', SEPARATOR);
		}
	}	
}
