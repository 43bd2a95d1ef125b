// Stand-in for the maker's editors library: a month calendar that keeps the keyboard focus and reports selection changes and commits, and the manager of an editor's drop-down. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.Controls.Editors
{
	public class SelectedDatesChangedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// A month calendar that keeps the keyboard focus itself. While it has the focus the arrow keys, Page Up and Page Down move
	/// its selected day; a click on a day, or Enter or Space, picks the selected day and raises <see cref="SelectionCommitted"/>.
	/// The header's arrows turn the month.
	/// </summary>
	public class XamCalendar : Control
	{
		private readonly Border _root;
		private readonly TextBlock _title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold, IsHitTestVisible = false };
		private readonly UniformGrid _cells = new UniformGrid { Columns = 7 };
		private DateTime _activeDate = DateTime.Today;
		private DateTime? _selectedDate, _pressedDate;

		public XamCalendar()
		{
			this.MinCalendarMode = CalendarMode.Month;

			// the header: the arrows (tagged with the months they turn by) and the title
			DockPanel header = new DockPanel { Margin = new Thickness(0, 0, 0, 4) };
			header.Children.Add(CreateCell("\u25C0", -1, false, false, false));
			header.Children.Add(CreateCell("\u25B6", 1, false, false, false));
			header.Children.Add(_title);
			DockPanel.SetDock(header.Children[1], Dock.Right);
			DockPanel.SetDock(header, Dock.Top);

			DockPanel panel = new DockPanel();
			panel.Children.Add(header);
			panel.Children.Add(_cells);
			_root = new Border { Background = Brushes.White, BorderBrush = Brushes.DarkGray, BorderThickness = new Thickness(1), Padding = new Thickness(4), Child = panel };
			this.AddVisualChild(_root);
			this.Refresh();
		}

		public event EventHandler<SelectedDatesChangedEventArgs> SelectedDatesChanged;

		public event EventHandler SelectionCommitted;

		/// <summary>The day that the keyboard is on; its month is shown.</summary>
		public DateTime? ActiveDate
		{
			get { return _activeDate; }
			set
			{
				if (value.HasValue)
				{
					_activeDate = value.Value.Date;
					this.Refresh();
				}
			}
		}

		/// <summary>The view shown (the days of a month).</summary>
		public CalendarMode CurrentMode { get; set; }

		/// <summary>The most detailed view that the calendar may show (days, months or years).</summary>
		public CalendarMode MinCalendarMode { get; set; }

		public DateTime? SelectedDate
		{
			get { return _selectedDate; }
			set
			{
				if (value == _selectedDate)
					return;

				_selectedDate = value;
				this.Refresh();

				EventHandler<SelectedDatesChangedEventArgs> handler = this.SelectedDatesChanged;
				if (handler != null)
					handler(this, new SelectedDatesChangedEventArgs());
			}
		}

		public IList<DateTime> SelectedDates
		{
			get { return _selectedDate.HasValue ? new[] { _selectedDate.Value } : new DateTime[0]; }
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		public void BringDateIntoView(DateTime date)
		{
			this.ActiveDate = date;
		}

		protected override Visual GetVisualChild(int index)
		{
			return _root;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			switch (e.Key)
			{
				case Key.Left: this.MoveTo(_activeDate.AddDays(-1)); break;
				case Key.Right: this.MoveTo(_activeDate.AddDays(1)); break;
				case Key.Up: this.MoveTo(_activeDate.AddDays(-7)); break;
				case Key.Down: this.MoveTo(_activeDate.AddDays(7)); break;
				case Key.PageUp: this.MoveTo(_activeDate.AddMonths(-1)); break;
				case Key.PageDown: this.MoveTo(_activeDate.AddMonths(1)); break;
				case Key.Enter:
				case Key.Space:
					this.Pick(_activeDate);

					// a committed day's Enter goes on to the editor and the grid
					if (e.Key == Key.Enter)
						return;
					break;
				default:
					return;
			}

			e.Handled = true;
		}

		// a press on a cell and the release on the same cell pick it (a day is picked on the release)
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			this.Focus();

			object tag = e.OriginalSource is FrameworkElement ? ((FrameworkElement)e.OriginalSource).Tag : null;
			_pressedDate = null;

			if (tag is int)
				this.ActiveDate = _activeDate.AddMonths((int)tag);
			else if (tag is DateTime)
				_pressedDate = (DateTime)tag;

			e.Handled = true;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			FrameworkElement cell = e.OriginalSource as FrameworkElement;
			DateTime? pressed = _pressedDate;
			_pressedDate = null;

			if (pressed.HasValue && cell != null && Equals(cell.Tag, pressed.Value))
				this.Pick(pressed.Value);
		}

		private static Border CreateCell(string text, object tag, bool selected, bool active, bool dimmed)
		{
			return new Border
			{
				Tag = tag,
				Background = selected ? Brushes.LightSkyBlue : Brushes.Transparent,
				BorderBrush = active ? Brushes.Black : Brushes.Transparent,
				BorderThickness = new Thickness(1),
				Padding = new Thickness(4, 1, 4, 1),
				Child = new TextBlock { Text = text, HorizontalAlignment = HorizontalAlignment.Center, Opacity = dimmed ? 0.5 : 1, IsHitTestVisible = false }
			};
		}

		// the keyboard's move selects the day it moves to
		private void MoveTo(DateTime date)
		{
			this.ActiveDate = date;
			this.SelectedDate = date;
		}

		// a day picked is selected and committed
		private void Pick(DateTime date)
		{
			this.MoveTo(date);

			EventHandler handler = this.SelectionCommitted;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void Refresh()
		{
			DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;

			_cells.Children.Clear();
			_title.Text = _activeDate.ToString(format.YearMonthPattern, CultureInfo.CurrentCulture);

			int firstDay = (int)format.FirstDayOfWeek;
			for (int i = 0; i < 7; i++)
				_cells.Children.Add(CreateCell(format.ShortestDayNames[(firstDay + i) % 7], null, false, false, true));

			DateTime first = new DateTime(_activeDate.Year, _activeDate.Month, 1);
			first = first.AddDays(-(((int)first.DayOfWeek - firstDay + 7) % 7));
			for (int i = 0; i < 42; i++)
			{
				DateTime day = first.AddDays(i);
				_cells.Children.Add(CreateCell(day.Day.ToString(CultureInfo.CurrentCulture), day, day == _selectedDate, day == _activeDate, day.Month != _activeDate.Month));
			}
		}
	}

	/// <summary>
	/// Manages a control's drop-down: reports the popup's opening and closing, wraps its content in a drop shadow, keeps the
	/// drop-down button in step with the popup and closes the popup when the keyboard focus leaves the control.
	/// </summary>
	public class ControlDropDownManager : IDisposable
	{
		private readonly Control _owner;
		private readonly Popup _popup;
		private readonly ToggleButton _button;
		private readonly Action _opened, _closed;
		private readonly Decorator _chrome;
		private readonly bool _boundButton;

		public ControlDropDownManager(Control owner, Popup popup, ToggleButton dropDownButton, Action opened, Action closed, Decorator dropShadowChrome)
		{
			_owner = owner;
			_popup = popup;
			_button = dropDownButton;
			_opened = opened;
			_closed = closed;
			_chrome = dropShadowChrome;

			_popup.Opened += this.OnPopupOpened;
			_popup.Closed += this.OnPopupClosed;
			InitializeIfNotDefault(_popup, Popup.StaysOpenProperty, false);
			_owner.IsKeyboardFocusWithinChanged += this.OnOwnerFocusWithinChanged;

			if (_chrome != null && _popup.Child != null && _popup.Child != _chrome)
			{
				UIElement child = _popup.Child;
				_popup.Child = null;
				_chrome.Child = child;
				_popup.Child = _chrome;
			}

			if (_button != null && BindingOperations.GetBindingExpressionBase(_button, ToggleButton.IsCheckedProperty) == null)
			{
				_button.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsOpen") { Source = _popup, Mode = BindingMode.TwoWay });
				_boundButton = true;
			}
		}

		/// <summary>Gives the property the value unless it has one from somewhere other than its default.</summary>
		public static void InitializeIfNotDefault(DependencyObject d, DependencyProperty property, object value)
		{
			if (DependencyPropertyHelper.GetValueSource(d, property).BaseValueSource == BaseValueSource.Default)
				d.SetCurrentValue(property, value);
		}

		public void Dispose()
		{
			_popup.Opened -= this.OnPopupOpened;
			_popup.Closed -= this.OnPopupClosed;
			_owner.IsKeyboardFocusWithinChanged -= this.OnOwnerFocusWithinChanged;

			if (_chrome != null && _popup.Child == _chrome)
			{
				UIElement child = _chrome.Child;
				_chrome.Child = null;
				_popup.Child = child;
			}

			if (_boundButton)
			{
				BindingOperations.ClearBinding(_button, ToggleButton.IsCheckedProperty);
				_button.IsHitTestVisible = true;
			}
		}

		private void OnOwnerFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_popup.IsOpen && !_owner.IsKeyboardFocusWithin && !_popup.IsKeyboardFocusWithin)
				_popup.IsOpen = false;
		}

		private void OnPopupClosed(object sender, EventArgs e)
		{
			// the click that closed the popup must not reopen it through the button, so the button takes clicks again only afterwards
			if (_button != null)
				_owner.Dispatcher.BeginInvoke(new Action(() => _button.IsHitTestVisible = true), System.Windows.Threading.DispatcherPriority.Input);

			if (_closed != null)
				_closed();
		}

		private void OnPopupOpened(object sender, EventArgs e)
		{
			if (_button != null)
				_button.IsHitTestVisible = false;

			if (_opened != null)
				_opened();
		}
	}
}
