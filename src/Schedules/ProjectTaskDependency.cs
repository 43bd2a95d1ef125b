using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Describes a link between two tasks in a <see cref="Project"/>.
	/// </summary>
	public class ProjectTaskDependency : IEquatable<ProjectTaskDependency>
	{
		#region Constants

		internal const char ID_SEPARATOR = ':';

		#endregion // Constants

		#region Links

		private ProjectTaskLinkType _link;
		private ProjectTask _from;
		private ProjectTask _to;
		private ProjectDuration _lag;

		#endregion // Links

		static ProjectTaskDependency()
		{
			g_listParser = ListParser.CreateDefault(ID_SEPARATOR);

			var linkStrings = new Dictionary<ProjectTaskLinkType, string>();
			linkStrings[ProjectTaskLinkType.FinishToStart] = "FS";
			linkStrings[ProjectTaskLinkType.FinishToFinish] = "FF";
			linkStrings[ProjectTaskLinkType.StartToStart] = "SS";
			linkStrings[ProjectTaskLinkType.StartToFinish] = "SF";

			_linkStrings = linkStrings;
		}

		#region ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTaskDependency"/> class.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="link"><see cref="ProjectTaskLinkType"/>.</param>
		/// <param name="lag"></param>
		public ProjectTaskDependency(ProjectTask from, ProjectTask to, ProjectTaskLinkType link, ProjectDuration lag)
			: this(from, to, link)
		{
			_lag = lag;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTaskDependency"/> class.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="link"><see cref="ProjectTaskLinkType"/>.</param>
		public ProjectTaskDependency(ProjectTask from, ProjectTask to, ProjectTaskLinkType link)
		{
			CoreUtilities.ValidateNotNull(from);
			CoreUtilities.ValidateNotNull(to);
			_from = from;
			_to = to;
			_link = link;

			_lag = ProjectDuration.Null;
		}


		#endregion // ctors

		internal static readonly ListParser g_listParser;

		#region Overrides

		/// <summary>
		/// Indicates whether the <see cref="Infragistics.Controls.Schedules.ProjectTaskDependency"/>'s From/To/Link/Lag is equivalent to that of the object being evaluated.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>Returns a value indicating whether the task dependencies are equal.</returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as ProjectTaskDependency);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code for this instance.</returns>
		public override int GetHashCode()
		{
			return _from.GetHashCode()
				^ _to.GetHashCode()
				^ _link.GetHashCode()
				^ _lag.GetHashCode();
		}
		#endregion // Overrides

		#region Properties

		#region From

		/// <summary>
		/// The dependency's predecessor task.
		/// </summary>
		public ProjectTask From
		{
			get { return _from; }
		}
		#endregion // From

		#region To

		/// <summary>
		/// The dependency's successor task.
		/// </summary>
		public ProjectTask To
		{
			get { return _to; }
		}

		#endregion // To

		#region Link

		/// <summary>
		/// Gets the <see cref="ProjectTaskLinkType"/> between <see cref="From"/> and <see cref="To"/>.
		/// </summary>
		public ProjectTaskLinkType Link
		{
			get { return _link; }
		}

		#endregion // Link

		#region Lag

		/// <summary>
		/// Gets a value that specifies the amount of time between the <see cref="From"/> and <see cref="To"/> tasks.
		/// </summary>
		public ProjectDuration Lag
		{
			get { return _lag; }
		}

		#endregion // Lag

		#endregion // Properties

		#region Methods

		#region Equals

		/// <summary>
		/// Indicates whether the <see cref="Infragistics.Controls.Schedules.ProjectTaskDependency"/>'s From/To/Link/Lag is equivalent to that of the object being evaluated.
		/// </summary>
		/// <param name="other">The object to compare with the current object.</param>
		/// <returns>Returns a value indicating whether the task dependencies are equal.</returns>
		public bool Equals(ProjectTaskDependency other)
		{
			return other != null
				&& other._from == _from
				&& other._to == _to
				&& other._link == _link
				&& other._lag == _lag;
		}
		#endregion // Equals

		#region Create

		internal static ProjectTaskDependency Create(ProjectTask owner, bool isPredecessors, ProjectTask task, ProjectTaskLinkType link, ProjectDuration lag)
		{
			return new ProjectTaskDependency(isPredecessors ? task : owner, isPredecessors ? owner : task, link, lag);
		}
		#endregion // Create

		#region GetResolvedLag

		internal ProjectDuration GetResolvedLag()
		{
			var lag = this.Lag;
			switch (lag.Format)
			{
				case ProjectDurationFormat.Percent:
				case ProjectDurationFormat.ElapsedPercent:
					var duration = this.From.ScheduledDuration;
					var format = duration.Format;
					if (lag.Format == ProjectDurationFormat.ElapsedPercent)
						format = format.ToElapsed();
					decimal percent = (decimal)lag.Duration.TotalMinutes * 10;
					TimeSpan fromTimeSpan = ProjectUtilities.GetPercentageOfTime(duration.Duration, percent);

					return new ProjectDuration(fromTimeSpan, 
						format, 
						duration.IsEstimated);

				default:
					return lag;
			}
		}
		#endregion // GetResolvedLag	
    
		#region Parse

		internal static ProjectTaskDependency Parse(string strDependency, ProjectTask parent, bool isPredecessor, CultureInfo culture, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyUnit = ProjectDurationFormat.Days, Func<string, ProjectTask> idToTaskRetriever = null)
		{
			string strId, strLinkType;
			string strLag = null;
			strLinkType = null;
			strId = null;

			ProjectTaskLinkType link = ProjectTaskLinkType.FinishToStart;
			ProjectDuration lag = ProjectDuration.Null;

			int index;
			if (idToTaskRetriever != null)
			{
				// Use the split method that takes the parent guid into account so we don't treat the separator as part of the leading guid.
				index = ProjectTaskDependency.g_listParser.GetNextSeparator(strDependency, 0);
			}
			else
				index = strDependency.IndexOfAny(new char[] { 'F', 'S', 'f', 's' });

			if (index < 0)
			{
				strId = strDependency;
			}
			else
			{
				strId = strDependency.Substring(0, index);

				if (idToTaskRetriever != null)
					index++; // go past the ':'

				// we should have either MFS or MF
				// New Link Type
				strLinkType = strDependency.Substring(index, Math.Min(2, strDependency.Length - index));

				// Lag
				if (strDependency.Length > index + 2)
					strLag = strDependency.Substring(index + 2);
			}

			bool validLink = true;
			bool validLag = true;
			bool validationException = false;

			IProjectTask toValidate;
			int id;

			// get Link Type. Default to FS if not specified.
			if (!string.IsNullOrWhiteSpace(strLinkType))
			{
				strLinkType = strLinkType.Trim().ToUpper(culture);
				switch (strLinkType)
				{
					case "FF": link = ProjectTaskLinkType.FinishToFinish; break;
					case "FS": link = ProjectTaskLinkType.FinishToStart; break;
					case "SF": link = ProjectTaskLinkType.StartToFinish; break;
					case "SS": link = ProjectTaskLinkType.StartToStart; break;
					default: validLink = false; validationException = true; break;
				}
			}

			// Get Lag.
			if (!string.IsNullOrWhiteSpace(strLag))
				if (!ProjectDurationConverter.TryParse(strLag, culture, out lag, minutesPerDay, minutesPerWeek, daysPerMonth, numericOnlyUnit, false))
				{ validLag = false; validationException = true; }

			if (idToTaskRetriever != null)
				toValidate = idToTaskRetriever(strId);
			else
			{
				if (!int.TryParse(strId, out id))
				{
					// if there is a validation exception, that will be reported, otherwise we
					// could have a task that has no id (i.e. new or copied).
					if (validationException)
						strId = strDependency;

					throw new ArgumentException(Project.GetString("LE_InvalidDependencyLinkTaskIdAsInt", strId));
				}
				toValidate = parent.TaskFromId(id);
			}

			if (!validLink)
				throw new ArgumentException(Project.GetString("LE_InvalidDependencyLinkType", strLinkType));

			if (!validLag)
				throw new ArgumentException(Project.GetString("LE_InvalidDependencyLinkLag", strLag));

			if (!(toValidate is ProjectTask))
				throw new ArgumentException(Project.GetString("LE_InvalidDependencyLinkTaskId", strId));

			return Create(parent, isPredecessor, (ProjectTask)toValidate, link, lag);
		}
		#endregion // Parse	
    
		#region ToString

		internal void ToString(bool isPredecessor, StringBuilder sb, IFormatProvider formatProvider, int minutesPerDay = ProjectDuration.DefaultMinutesPerDay, int minutesPerWeek = ProjectDuration.DefaultMinutesPerWeek, int daysPerMonth = ProjectDuration.DefaultDaysPerMonth, ProjectDurationFormat numericOnlyUnit = ProjectDurationFormat.Days, Func<ProjectTask, string> idProvider = null)
		{
			bool predecessor = isPredecessor;
			ProjectTask pred = predecessor ? this.From : this.To;

			if (idProvider != null)
				sb.Append(idProvider(pred));
			else
				sb.Append(pred.Id);

			var lag = this.Lag;
			bool lagExists = lag.Duration != TimeSpan.Zero;

			// A lag also emits the link type label, even for "FS".
			if (this.Link != ProjectTaskLinkType.FinishToStart || lagExists)
			{
				if (idProvider != null)
					sb.Append(ProjectTaskDependency.ID_SEPARATOR);

				sb.Append(_linkStrings[this.Link]);
			}
			if (lagExists)
			{
				if (lag.Duration > TimeSpan.Zero)
					sb.Append('+');

				sb.Append(ProjectDurationConverter.ToString(lag, "G", formatProvider, minutesPerDay, minutesPerWeek, daysPerMonth, numericOnlyUnit));
			}
		}

		private static readonly Dictionary<ProjectTaskLinkType, string> _linkStrings;

		#endregion // ToString

		#endregion // Methods
	}
}
