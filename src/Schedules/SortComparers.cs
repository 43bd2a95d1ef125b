// The sort comparers of the built-in columns whose values or texts don't sort as they are.
using System;
using System.Collections.Generic;

namespace Infragistics.Controls.Schedules
{
	// The sort comparers that Project gives the built-in duration and manual date columns: values order by
	// their time, empty values come first and text values last.
	internal class ProjectDurationSortComparer : IComparer<ProjectDuration>
	{
		/// <summary>
		/// A shared instance with no state. The manual-duration comparer below reuses it for its
		/// Value case.
		/// </summary>
		internal static readonly ProjectDurationSortComparer Instance = new ProjectDurationSortComparer();

		public int Compare(ProjectDuration x, ProjectDuration y)
		{
			// Only the Duration member is compared, so two durations with equal Duration compare
			// as 0.
			return x.Duration.CompareTo(y.Duration);
		}
	}

	internal class ManualProjectDurationSortComparer : IComparer<ManualProjectDuration>
	{
		internal static readonly ManualProjectDurationSortComparer Instance = new ManualProjectDurationSortComparer();

		public int Compare(ManualProjectDuration x, ManualProjectDuration y)
		{
			// When the kinds differ, the kind alone decides: Null comes before any other kind,
			// then Value before any kind other than Null. Example: x is Value and y is text;
			// neither is Null and x is Value, so the result is -1.
			if (x.Type != y.Type)
				return x.Type == ManualValueType.Null ? -1 : y.Type == ManualValueType.Null ? 1 : x.Type == ManualValueType.Value ? -1 : 1;

			// When both have the same kind, values compare through ProjectDurationSortComparer,
			// and any other kind compares by Text, current culture, ignoring case, so "abc" equals
			// "ABC".
			return x.Type == ManualValueType.Value
				? ProjectDurationSortComparer.Instance.Compare(x.Value.Value, y.Value.Value)
				: string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase);
		}
	}

	internal class ManualDateTimeSortComparer : IComparer<ManualDateTime>
	{
		internal static readonly ManualDateTimeSortComparer Instance = new ManualDateTimeSortComparer();

		public int Compare(ManualDateTime x, ManualDateTime y)
		{
			// Kinds are ordered as in the duration comparer above. Within the Value kind, the
			// DateTime values themselves are compared.
			if (x.Type != y.Type)
				return x.Type == ManualValueType.Null ? -1 : y.Type == ManualValueType.Null ? 1 : x.Type == ManualValueType.Value ? -1 : 1;

			return x.Type == ManualValueType.Value
				? x.Value.Value.CompareTo(y.Value.Value)
				: string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase);
		}
	}

	// The comparers of the built-in text columns of links and resources: the texts compare as lists of ids and names,
	// numbers by their value ("2,10" after "2,9").
	internal class ProjectTaskDependencyStringSortComparer : IComparer<IProjectTask>
	{
		/// <summary>
		/// The two instances differ only in which id text of the task they read.
		/// </summary>
		internal static readonly ProjectTaskDependencyStringSortComparer Predecessors = new ProjectTaskDependencyStringSortComparer(true);
		internal static readonly ProjectTaskDependencyStringSortComparer Successors = new ProjectTaskDependencyStringSortComparer(false);

		private readonly bool _predecessors;

		private ProjectTaskDependencyStringSortComparer(bool predecessors)
		{
			_predecessors = predecessors;
		}

		public int Compare(IProjectTask x, IProjectTask y)
		{
			// A null task gives null text, which CompareText treats as an empty list. Such a task
			// sorts before any task with links.
			return ProjectTaskResourceStringSortComparer.CompareText(
				x == null ? null : _predecessors ? x.PredecessorsIdText : x.SuccessorsIdText,
				y == null ? null : _predecessors ? y.PredecessorsIdText : y.SuccessorsIdText);
		}
	}

	internal class ProjectTaskResourceStringSortComparer : IComparer<IProjectTask>
	{
		internal static readonly ProjectTaskResourceStringSortComparer Instance = new ProjectTaskResourceStringSortComparer();

		public int Compare(IProjectTask x, IProjectTask y)
		{
			return CompareText(x == null ? null : x.ResourcesText, y == null ? null : y.ResourcesText);
		}

		internal static int CompareText(string x, string y)
		{
			// Null or empty text becomes an empty list rather than a list holding one empty item.
			string[] xs = string.IsNullOrEmpty(x) ? new string[0] : x.Split(',');
			string[] ys = string.IsNullOrEmpty(y) ? new string[0] : y.Split(',');

			for (int i = 0; i < xs.Length && i < ys.Length; i++)
			{
				double xn, yn;
				// An item pair compares numerically only when both items parse as double.
				// Otherwise the trimmed texts compare ignoring case. Example: "2,9" against
				// "2,10": 2 equals 2, then 9 is less than 10, giving -1, while a text compare
				// would put "10" first.
				int result = double.TryParse(xs[i].Trim(), out xn) && double.TryParse(ys[i].Trim(), out yn)
					? xn.CompareTo(yn)
					: string.Compare(xs[i].Trim(), ys[i].Trim(), StringComparison.CurrentCultureIgnoreCase);

				if (result != 0)
					return result;
			}

			// When every shared item is equal, the shorter list comes first, so "2" sorts before
			// "2,5". Equal lists give 0.
			return xs.Length.CompareTo(ys.Length);
		}
	}
}
