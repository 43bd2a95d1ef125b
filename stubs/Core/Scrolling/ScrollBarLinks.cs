// Stand-in for the maker's core library: the links that keep a scroll bar and a scroll info in step both ways. Written from its callers in src/.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WpfScrollBar = System.Windows.Controls.Primitives.ScrollBar;

namespace Infragistics.Controls.Primitives
{
	#region XamlScrollBarAdapter

	/// <summary>Wraps a WPF scroll bar for the scroll info links.</summary>
	public sealed class XamlScrollBarAdapter
	{
		private XamlScrollBarAdapter(WpfScrollBar scrollBar)
		{
			this.Element = scrollBar;
		}

		internal WpfScrollBar Element { get; }

		public static XamlScrollBarAdapter Create(WpfScrollBar scrollBar)
		{
			return scrollBar == null ? null : new XamlScrollBarAdapter(scrollBar);
		}

		public void SetIsVisible(bool isVisible)
		{
			this.Element.SetCurrentValue(UIElement.VisibilityProperty, isVisible ? Visibility.Visible : Visibility.Collapsed);
		}
	}

	#endregion // XamlScrollBarAdapter

	#region ScrollBarInfoMediator

	/// <summary>Shows a scroll info in a scroll bar: the info's values go to the bar, the bar's value goes back to the info's offset.</summary>
	public class ScrollBarInfoMediator
	{
		private readonly ScrollInfo _info;
		private XamlScrollBarAdapter _scrollBar;
		private bool _pushing;

		public ScrollBarInfoMediator(ScrollInfo scrollInfo)
		{
			_info = scrollInfo;
			_info.PropertyChanged += (s, e) => this.Push();
		}

		/// <summary>Called after the bar took the info's values, to decide whether the bar shows.</summary>
		public Action ScrollBarVisibilityAction { get; set; }

		public XamlScrollBarAdapter ScrollBar
		{
			get { return _scrollBar; }
			set
			{
				if (value == _scrollBar)
					return;

				if (_scrollBar != null)
					_scrollBar.Element.ValueChanged -= this.OnValueChanged;

				_scrollBar = value;

				if (_scrollBar != null)
					_scrollBar.Element.ValueChanged += this.OnValueChanged;

				this.Push();
			}
		}

		private void Push()
		{
			if (_scrollBar == null)
				return;

			WpfScrollBar bar = _scrollBar.Element;
			_pushing = true;
			try
			{
				bar.SetCurrentValue(RangeBase.MinimumProperty, 0d);
				bar.SetCurrentValue(RangeBase.MaximumProperty, _info.MaxOffset);
				bar.SetCurrentValue(WpfScrollBar.ViewportSizeProperty, _info.Viewport);
				bar.SetCurrentValue(RangeBase.SmallChangeProperty, _info.SmallChange);
				bar.SetCurrentValue(RangeBase.LargeChangeProperty, _info.Viewport);
				bar.SetCurrentValue(RangeBase.ValueProperty, _info.Offset);
			}
			finally
			{
				_pushing = false;
			}

			this.ScrollBarVisibilityAction?.Invoke();
		}

		private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (!_pushing)
				_info.Offset = e.NewValue;
		}
	}

	#endregion // ScrollBarInfoMediator

	#region ScrollBarToScrollInfoManager

	/// <summary>Offers a scroll bar as a scroll info: the bar's values go to the info, the info's offset goes back to the bar's value.</summary>
	public class ScrollBarToScrollInfoManager
	{
		private static readonly DependencyPropertyDescriptor[] RangeProperties =
		{
			DependencyPropertyDescriptor.FromProperty(RangeBase.MinimumProperty, typeof(WpfScrollBar)),
			DependencyPropertyDescriptor.FromProperty(RangeBase.MaximumProperty, typeof(WpfScrollBar)),
			DependencyPropertyDescriptor.FromProperty(WpfScrollBar.ViewportSizeProperty, typeof(WpfScrollBar)),
			DependencyPropertyDescriptor.FromProperty(RangeBase.SmallChangeProperty, typeof(WpfScrollBar)),
			DependencyPropertyDescriptor.FromProperty(RangeBase.LargeChangeProperty, typeof(WpfScrollBar)),
		};

		private readonly ScrollInfo _info = new ScrollInfo();
		private WpfScrollBar _scrollBar;
		private bool _pulling;

		public ScrollBarToScrollInfoManager()
		{
			_info.PropertyChanged += this.OnInfoChanged;
		}

		public ScrollInfo ScrollInfo
		{
			get { return _info; }
		}

		public WpfScrollBar ScrollBar
		{
			get { return _scrollBar; }
			set
			{
				if (value == _scrollBar)
					return;

				if (_scrollBar != null)
				{
					_scrollBar.ValueChanged -= this.OnValueChanged;
					foreach (var d in RangeProperties)
						d.RemoveValueChanged(_scrollBar, this.OnRangeChanged);
				}

				_scrollBar = value;

				if (_scrollBar != null)
				{
					_scrollBar.ValueChanged += this.OnValueChanged;
					foreach (var d in RangeProperties)
						d.AddValueChanged(_scrollBar, this.OnRangeChanged);
				}

				this.Pull();
			}
		}

		private void Pull()
		{
			WpfScrollBar bar = _scrollBar;
			_pulling = true;
			try
			{
				_info.Extent = bar == null ? 0 : bar.Maximum - bar.Minimum + bar.ViewportSize;
				_info.Viewport = bar == null ? 0 : bar.ViewportSize;
				if (bar != null)
				{
					_info.SmallChange = bar.SmallChange;
					_info.LargeChange = bar.LargeChange;
				}
				_info.Offset = bar == null ? 0 : bar.Value - bar.Minimum;
			}
			finally
			{
				_pulling = false;
			}
		}

		private void OnRangeChanged(object sender, EventArgs e)
		{
			this.Pull();
		}

		private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			this.Pull();
		}

		private void OnInfoChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!_pulling && _scrollBar != null && e.PropertyName == "Offset")
				_scrollBar.SetCurrentValue(RangeBase.ValueProperty, _scrollBar.Minimum + _info.Offset);
		}
	}

	#endregion // ScrollBarToScrollInfoManager

	#region ExtendedScrollArrowHelper

	/// <summary>
	/// Takes the line and page scrolls of a scroll bar (its arrows and track) away from the bar and hands them, with the
	/// scroll info's offset before the scroll, to a callback; so the scroll info decides how far they go, even at the bar's ends.
	/// </summary>
	public class ExtendedScrollArrowHelper
	{
		private readonly Action<ScrollInfoAmount, double> _scrollAction;
		private XamlScrollBarAdapter _scrollBar;

		public ExtendedScrollArrowHelper(Action<ScrollInfoAmount, double> scrollAction)
		{
			_scrollAction = scrollAction;
		}

		public ScrollInfo ScrollInfo { get; set; }

		public XamlScrollBarAdapter ScrollBar
		{
			get { return _scrollBar; }
			set
			{
				if (value == _scrollBar)
					return;

				if (_scrollBar != null)
					CommandManager.RemovePreviewExecutedHandler(_scrollBar.Element, this.OnPreviewExecuted);

				_scrollBar = value;

				if (_scrollBar != null)
					CommandManager.AddPreviewExecutedHandler(_scrollBar.Element, this.OnPreviewExecuted);
			}
		}

		private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ScrollInfo info = this.ScrollInfo;
			if (info == null || _scrollAction == null)
				return;

			ICommand c = e.Command;
			ScrollInfoAmount amount;

			if (c == WpfScrollBar.LineUpCommand || c == WpfScrollBar.LineLeftCommand)
				amount = ScrollInfoAmount.LineUp;
			else if (c == WpfScrollBar.LineDownCommand || c == WpfScrollBar.LineRightCommand)
				amount = ScrollInfoAmount.LineDown;
			else if (c == WpfScrollBar.PageUpCommand || c == WpfScrollBar.PageLeftCommand)
				amount = ScrollInfoAmount.PageDecrement;
			else if (c == WpfScrollBar.PageDownCommand || c == WpfScrollBar.PageRightCommand)
				amount = ScrollInfoAmount.PageIncrement;
			else
				return;

			e.Handled = true;
			_scrollAction(amount, info.Offset);
		}
	}

	#endregion // ExtendedScrollArrowHelper
}
