using System;
using System.Globalization;
using System.Text;
namespace Infragistics.Controls.Schedules
{
	/// <summary>
	/// Describes a project resource allocation to a <see cref="ProjectTask"/>.
	/// </summary>
	public class ProjectTaskResource
	{
		private string _resourceId;
		private decimal _units = new decimal(1);

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectTaskResource"/> class.
		/// </summary>
		/// <param name="resourceId">The resource identifier.</param>
		/// <param name="units">The unit value between 0 and 1000000000. Default is 1.</param>
		public ProjectTaskResource(string resourceId, decimal units = 1)
		{
			if (string.IsNullOrEmpty(resourceId))
				throw new ArgumentException();

			// valid unit range.
			if (units < MinUnits)
				throw new ArgumentException(Project.GetString("LE_InvalidTaskResourceUnitValue",
					units,
					MinUnits,
					MaxUnits));

			_units = Math.Max(Math.Min(units, MaxUnits), MinUnits);
			_resourceId = resourceId;
		}

		/// <summary>
		/// Gets the resource identifier.
		/// </summary>
		public string ResourceId
		{
			get { return _resourceId; }
		}

		/// <summary>
		/// Gets the value specifying the resource unit.<see cref="ProjectTaskResource"/>.
		/// </summary>
		public decimal Units
		{
			get { return _units; }
		}

		private const decimal MinUnits = 0m;
		private const decimal MaxUnits = 1000000000m;

		internal static ProjectTaskResource Parse(string strResource, CultureInfo culture)
		{
			if (string.IsNullOrWhiteSpace(strResource))
				return null;

			string name;

			decimal resourceValue = 1;

			int openBracket = strResource.IndexOf('[');
			int closingBracket = strResource.LastIndexOf(']');
			if (openBracket < 0)
			{
				if (closingBracket >= 0)
					throw new ArgumentException(Project.GetString("LE_InvalidProjectResourceName"));

				name = strResource;
			}
			else
			{
				name = strResource.Substring(0, openBracket);

				if (closingBracket < 0)
					throw new ArgumentException(Project.GetString("LE_InvalidTaskResourceUnitClosing"));

				if (closingBracket == openBracket + 1)
					throw new ArgumentException(Project.GetString("LE_InvalidTaskResourceUnits", string.Empty));

				string strValue = strResource.Substring(openBracket + 1, closingBracket - (openBracket + 1));
				strValue = strValue.Replace(culture.NumberFormat.PercentSymbol, string.Empty);
				if (!decimal.TryParse(strValue, System.Globalization.NumberStyles.Number, culture, out resourceValue))
					throw new ArgumentException(Project.GetString("LE_InvalidTaskResourceUnits", strValue));

				resourceValue /= 100; // convert to % value.
			}

			name = name.Trim();
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException(Project.GetString("LE_InvalidProjectResourceName"));

			return new ProjectTaskResource(name, resourceValue);
		}

		internal void ToString(StringBuilder sb, Func<ProjectTaskResource, string> getName)
		{
			sb.Append(getName(this));

			if (this.Units != 1)
				sb.AppendFormat("[{0:P0}]", this.Units);
		}
	}
}
