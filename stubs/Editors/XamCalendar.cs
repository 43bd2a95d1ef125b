// Stand-in for the maker's editors library: a month calendar that reports selection changes and commits, and the manager of an editor's drop-down. Written from its callers in src/.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Infragistics.Controls.Editors
{
	public class SelectedDatesChangedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// A calendar that raises <see cref="SelectedDatesChanged"/> when its selection changes and <see cref="SelectionCommitted"/>
	/// when the user picks a day (a click on it, or Enter or Space in the days view).
	/// </summary>
	public class XamCalendar : Calendar
	{
		private bool _dayPressed;

		public XamCalendar()
		{
			this.MinCalendarMode = CalendarMode.Month;
			this.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnDayMouseDown), true);
			this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnDayMouseUp), true);
		}

		public new event EventHandler<SelectedDatesChangedEventArgs> SelectedDatesChanged;

		public event EventHandler SelectionCommitted;

		/// <summary>The date whose month is shown.</summary>
		public DateTime? ActiveDate
		{
			get { return this.DisplayDate; }
			set
			{
				if (value.HasValue)
					this.DisplayDate = value.Value;
			}
		}

		public CalendarMode CurrentMode
		{
			get { return this.DisplayMode; }
			set { this.DisplayMode = value; }
		}

		/// <summary>The most detailed view that the calendar may show (days, months or years).</summary>
		public CalendarMode MinCalendarMode { get; set; }

		public void BringDateIntoView(DateTime date)
		{
			this.DisplayDate = date;
		}

		protected override void OnDisplayModeChanged(CalendarModeChangedEventArgs e)
		{
			base.OnDisplayModeChanged(e);

			if (this.DisplayMode < this.MinCalendarMode)
				this.DisplayMode = this.MinCalendarMode;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if ((e.Key == Key.Enter || e.Key == Key.Space) && this.DisplayMode == CalendarMode.Month)
				this.RaiseSelectionCommitted();
		}

		protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectedDatesChanged(e);

			EventHandler<SelectedDatesChangedEventArgs> handler = this.SelectedDatesChanged;
			if (handler != null)
				handler(this, new SelectedDatesChangedEventArgs());
		}

		// a press on a day button followed by the release (which the calendar's own capture may route elsewhere) picks the day
		private void OnDayMouseDown(object sender, MouseButtonEventArgs e)
		{
			_dayPressed = false;
			for (DependencyObject d = e.OriginalSource as DependencyObject; d != null && d != this && !_dayPressed; d = System.Windows.Media.VisualTreeHelper.GetParent(d))
				_dayPressed = d is CalendarDayButton;
		}

		private void OnDayMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!_dayPressed)
				return;

			_dayPressed = false;

			// the calendar keeps the mouse after a click on a day; let go so the next click elsewhere is not lost
			if (Mouse.Captured is CalendarItem)
				Mouse.Capture(null);

			this.RaiseSelectionCommitted();
		}

		private void RaiseSelectionCommitted()
		{
			EventHandler handler = this.SelectionCommitted;
			if (handler != null)
				handler(this, EventArgs.Empty);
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
