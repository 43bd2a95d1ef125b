// Stand-in for the maker's theme library: the XAML extensions that give a theme's value for a key, with a fallback
// when the theme has none ({ig:IgThemes Key,Fallback} and {ig:TemplateBinding Key,{TemplateBinding X}}).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Infragistics.Themes
{
	public class IgThemesExtension : MarkupExtension
	{
		private static readonly Dictionary<string, Func<object>> _values = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Spin.SpinButtonUpIcon", () => Geometry.Parse("M0,1 L0.5,0 L1,1 Z") },
			{ "Spin.SpinButtonDownIcon", () => Geometry.Parse("M0,0 L1,0 L0.5,1 Z") },
		};

		public IgThemesExtension(string key) { this.Key = key; }

		public IgThemesExtension(string key, object fallback) : this(key) { this.Fallback = fallback; }

		[ConstructorArgument("key")]
		public string Key { get; set; }

		[ConstructorArgument("fallback")]
		public object Fallback { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			Func<object> value;
			object result = _values.TryGetValue(this.Key, out value) ? value() : this.Fallback;

			var target = serviceProvider == null ? null : serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
			var property = target == null ? null : target.TargetProperty as DependencyProperty;

			if (result is string && property != null && property.PropertyType != typeof(string) && property.PropertyType != typeof(object))
				result = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)result);

			return result;
		}
	}

	/// <summary>The theme's brush for a state of a control (Spin.Background(Disabled)), or the fallback.</summary>
	public class TemplateBindingExtension : MarkupExtension
	{
		private static readonly Dictionary<string, Func<Brush>> _brushes = new Dictionary<string, Func<Brush>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Spin.Background(Disabled)", () => SystemColors.ControlBrush },
			{ "Spin.BorderBrush(Disabled)", () => SystemColors.ControlDarkBrush },
			{ "Spin.Foreground(Disabled)", () => SystemColors.GrayTextBrush },
			{ "Spin.Background(MouseOver)", () => SystemColors.WindowBrush },
			{ "Spin.BorderBrush(MouseOver)", () => SystemColors.HighlightBrush },
			{ "Spin.Foreground(MouseOver)", () => SystemColors.ControlTextBrush },
		};

		public TemplateBindingExtension(string key) { this.Key = key; }

		public TemplateBindingExtension(string key, object fallback) : this(key) { this.Fallback = fallback; }

		[ConstructorArgument("key")]
		public string Key { get; set; }

		[ConstructorArgument("fallback")]
		public object Fallback { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			Func<Brush> brush;
			if (_brushes.TryGetValue(this.Key, out brush))
				return brush();

			var fallback = this.Fallback as MarkupExtension;
			return fallback != null ? fallback.ProvideValue(serviceProvider) : this.Fallback ?? new BrushExtension(this.Key).ProvideValue(serviceProvider);
		}
	}
}
