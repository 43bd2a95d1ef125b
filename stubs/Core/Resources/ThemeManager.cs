// Stand-in for the maker's core library: the registry of themed controls and the XAML extension that gives the brush for a named colour role. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://infragistics.com/Shared", "Infragistics.Themes")]

namespace Infragistics.Themes
{
	/// <summary>Keeps the control types that take part in theming.</summary>
	public static class ThemeManager
	{
		private static readonly HashSet<Type> _registeredControls = new HashSet<Type>();

		public static void RegisterControl(Type controlType)
		{
			CoreUtilities.ValidateNotNull(controlType, "controlType");

			if (!typeof(FrameworkElement).IsAssignableFrom(controlType))
				throw new ArgumentException("Only elements can be registered.", "controlType");

			lock (_registeredControls)
				_registeredControls.Add(controlType);
		}
	}

	/// <summary>
	/// Gives the plain brush for a colour role, written <c>{ig:Brush Role}</c>: a named colour (White) or a role of the
	/// default theme (Control, LabelText, Spin.*), drawn from the system colours.
	/// </summary>
	[MarkupExtensionReturnType(typeof(Brush))]
	public class BrushExtension : MarkupExtension
	{
		private static readonly Dictionary<string, Func<Brush>> _roles = new Dictionary<string, Func<Brush>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Control", () => SystemColors.ControlDarkBrush },
			{ "LabelText", () => SystemColors.ControlTextBrush },
			{ "Spin.SpinButtonPanelAreaBackground", () => SystemColors.ControlBrush },
			{ "Spin.SpinButtonPanelAreaBorderBrush", () => SystemColors.ControlDarkBrush },
			{ "Spin.SpinButtonIconBrush", () => SystemColors.ControlTextBrush },
		};

		public BrushExtension(string role)
		{
			this.Role = role;
		}

		[ConstructorArgument("role")]
		public string Role { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (string.IsNullOrEmpty(this.Role))
				throw new InvalidOperationException("The brush role is missing.");

			Func<Brush> role;
			if (_roles.TryGetValue(this.Role, out role))
				return role();

			try
			{
				var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(this.Role));
				brush.Freeze();
				return brush;
			}
			catch (FormatException ex)
			{
				throw new ArgumentException("Unknown brush role: " + this.Role, ex);
			}
		}
	}
}
