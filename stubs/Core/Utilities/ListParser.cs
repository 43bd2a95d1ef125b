// Stand-in for the maker's core library: splits and joins separator-delimited lists whose items may be quoted or escaped. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Infragistics
{
	/// <summary>
	/// Splits text at the separator, except inside quotes (a quote opened by the n-th opening character closes with
	/// the n-th closing character) and after the escape character. Joining quotes the items that need it.
	/// </summary>
	public class ListParser
	{
		private readonly char[] _openQuotes;
		private readonly char[] _closeQuotes;
		private readonly char _escape;
		private readonly char _separator;

		public ListParser(char[] openQuotes, char[] closeQuotes, char escape, char separator)
		{
			CoreUtilities.ValidateNotNull(openQuotes, "openQuotes");
			CoreUtilities.ValidateNotNull(closeQuotes, "closeQuotes");

			if (openQuotes.Length != closeQuotes.Length)
				throw new ArgumentException("Each opening quote needs a closing quote.", "closeQuotes");

			_openQuotes = openQuotes;
			_closeQuotes = closeQuotes;
			_escape = escape;
			_separator = separator;
		}

		/// <summary>A parser with single and double quotes and the backslash as escape.</summary>
		public static ListParser CreateDefault(char separator)
		{
			return new ListParser(new[] { '\'', '"' }, new[] { '\'', '"' }, '\\', separator);
		}

		/// <summary>Returns the index of the next separator outside quotes at or after startIndex, or -1.</summary>
		public int GetNextSeparator(string text, int startIndex)
		{
			CoreUtilities.ValidateNotNull(text, "text");

			int closeQuote = -1;

			for (int i = startIndex; i < text.Length; i++)
			{
				char c = text[i];

				if (c == _escape)
					i++;
				else if (closeQuote >= 0)
				{
					if (c == _closeQuotes[closeQuote])
						closeQuote = -1;
				}
				else if (c == _separator)
					return i;
				else
					closeQuote = Array.IndexOf(_openQuotes, c);
			}

			return -1;
		}

		/// <summary>Splits the text into its items, removing quotes and escapes; with trim, blanks outside quotes are dropped.</summary>
		public IList<string> ParseList(string text, bool trim)
		{
			CoreUtilities.ValidateNotNull(text, "text");

			var items = new List<string>();

			if (text.Trim().Length == 0)
				return items;

			var sb = new StringBuilder();
			int closeQuote = -1;
			int keepLength = 0; // the part of sb that trimming must keep (quoted or escaped text)

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				if (c == _escape && i + 1 < text.Length)
				{
					sb.Append(text[++i]);
					keepLength = sb.Length;
				}
				else if (closeQuote >= 0)
				{
					if (c == _closeQuotes[closeQuote])
						closeQuote = -1;
					else
						sb.Append(c);

					keepLength = sb.Length;
				}
				else if (c == _separator)
				{
					items.Add(Finish(sb, keepLength, trim));
					sb.Clear();
					keepLength = 0;
				}
				else
				{
					closeQuote = Array.IndexOf(_openQuotes, c);

					if (closeQuote < 0)
					{
						if (trim && keepLength == 0 && sb.Length == 0 && char.IsWhiteSpace(c))
							continue;

						sb.Append(c);
					}
				}
			}

			items.Add(Finish(sb, keepLength, trim));
			return items;
		}

		private static string Finish(StringBuilder sb, int keepLength, bool trim)
		{
			string item = sb.ToString();

			if (!trim)
				return item;

			return item.Substring(0, keepLength) + item.Substring(keepLength).TrimEnd();
		}

		/// <summary>Joins the items with the separator, quoting those that contain special characters or outer blanks.</summary>
		public string ConstructList(IEnumerable<string> items, bool spaceAfterSeparator)
		{
			CoreUtilities.ValidateNotNull(items, "items");

			var sb = new StringBuilder();
			bool first = true;

			foreach (string item in items)
			{
				if (!first)
				{
					sb.Append(_separator);

					if (spaceAfterSeparator)
						sb.Append(' ');
				}

				first = false;
				this.AppendItem(sb, item ?? string.Empty);
			}

			return sb.ToString();
		}

		private void AppendItem(StringBuilder sb, string item)
		{
			bool needsQuotes = item.Length > 0 && (char.IsWhiteSpace(item[0]) || char.IsWhiteSpace(item[item.Length - 1]))
				|| item.IndexOf(_separator) >= 0 || item.IndexOf(_escape) >= 0 || item.IndexOfAny(_openQuotes) >= 0 || item.IndexOfAny(_closeQuotes) >= 0;

			if (!needsQuotes || _openQuotes.Length == 0)
			{
				sb.Append(item);
				return;
			}

			char open = _openQuotes[0], close = _closeQuotes[0];
			sb.Append(open);

			foreach (char c in item)
			{
				if (c == close || c == _escape)
					sb.Append(_escape);

				sb.Append(c);
			}

			sb.Append(close);
		}
	}
}
