// Stand-in for the maker's core library: the expand/collapse toggle shown before a row's text. Written from its callers in src/.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Infragistics.Controls.Primitives
{
	/// <summary>
	/// A toggle button whose checked state is <see cref="IsExpanded"/> (shown as "-" or "+" in the default template). While
	/// <see cref="IndicatorVisibility"/> is not Visible it keeps its size but is transparent and does not toggle.
	/// </summary>
	public class ExpansionIndicator : ToggleButton
	{
		public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded",
			typeof(bool), typeof(ExpansionIndicator),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsExpandedChanged));

		public static readonly DependencyProperty IndicatorVisibilityProperty = DependencyProperty.Register("IndicatorVisibility",
			typeof(Visibility), typeof(ExpansionIndicator), new PropertyMetadata(Visibility.Visible, OnIndicatorVisibilityChanged));

		static ExpansionIndicator()
		{
			FocusableProperty.OverrideMetadata(typeof(ExpansionIndicator), new FrameworkPropertyMetadata(false));
			OpacityProperty.OverrideMetadata(typeof(ExpansionIndicator), new FrameworkPropertyMetadata(1d, null, CoerceOpacity));
		}

		public ExpansionIndicator()
		{
			this.SyncToggle();
		}

		public bool IsExpanded
		{
			get { return (bool)this.GetValue(IsExpandedProperty); }
			set { this.SetValue(IsExpandedProperty, value); }
		}

		public Visibility IndicatorVisibility
		{
			get { return (Visibility)this.GetValue(IndicatorVisibilityProperty); }
			set { this.SetValue(IndicatorVisibilityProperty, value); }
		}

		protected override void OnToggle()
		{
			if (this.IndicatorVisibility == Visibility.Visible)
				this.SetCurrentValue(IsExpandedProperty, !this.IsExpanded);
		}

		private void SyncToggle()
		{
			bool isExpanded = this.IsExpanded;
			this.SetCurrentValue(IsCheckedProperty, isExpanded);
			this.SetCurrentValue(ContentProperty, isExpanded ? "-" : "+");
		}

		private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ExpansionIndicator)d).SyncToggle();
		}

		private static void OnIndicatorVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(OpacityProperty);
		}

		private static object CoerceOpacity(DependencyObject d, object value)
		{
			return ((ExpansionIndicator)d).IndicatorVisibility == Visibility.Visible ? value : 0d;
		}
	}
}
