// Stand-in for the maker's core library: touch scrolling of an element through scroll infos, with mouse actions deferred while a touch is undecided. Written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Infragistics.Controls.Primitives
{
	#region ScrollInfoTouchHelper

	/// <summary>
	/// Scrolls the horizontal scroll info and <see cref="VerticalScrollInfo"/> as a touch pans over <see cref="ScrollAreaElement"/>.
	/// Mouse actions queued while a touch is down run when it ends: cancelled if it scrolled, performed if it did not.
	/// </summary>
	public abstract class ScrollInfoTouchHelper
	{
		private readonly Tuple<ScrollInfo, ScrollType, Func<double>> _horizontal;
		private readonly Func<FrameworkElement, Point, UIElement, TouchScrollMode> _getScrollMode;
		private readonly List<Action<ScrollInfoTouchAction>> _pending = new List<Action<ScrollInfoTouchAction>>();
		private FrameworkElement _scrollArea;
		private bool _isEnabled = true, _touchDown, _scrolled;

		/// <param name="horizontal">The horizontal scroll info (its offset in pixels, the only unit its caller uses), its unit and the width of its first interval.</param>
		/// <param name="getScrollMode">Gives the directions a touch at a point of the scroll area may scroll in.</param>
		protected ScrollInfoTouchHelper(Tuple<ScrollInfo, ScrollType, Func<double>> horizontal, Func<FrameworkElement, Point, UIElement, TouchScrollMode> getScrollMode)
		{
			_horizontal = horizontal;
			_getScrollMode = getScrollMode;
		}

		/// <summary>The vertical scroll info; its offset counts items, as many as its viewport fill the scroll area's height.</summary>
		protected ScrollInfo VerticalScrollInfo { get; set; }

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				_isEnabled = value;

				if (_scrollArea != null)
					_scrollArea.IsManipulationEnabled = value;

				if (!value)
					this.EndTouch();
			}
		}

		public FrameworkElement ScrollAreaElement
		{
			get { return _scrollArea; }
			set
			{
				if (value == _scrollArea)
					return;

				if (_scrollArea != null)
				{
					_scrollArea.PreviewTouchDown -= this.OnPreviewTouchDown;
					_scrollArea.ManipulationStarting -= this.OnManipulationStarting;
					_scrollArea.ManipulationDelta -= this.OnManipulationDelta;
					_scrollArea.ManipulationCompleted -= this.OnManipulationCompleted;
					_scrollArea.ClearValue(UIElement.IsManipulationEnabledProperty);
				}

				this.EndTouch();
				_scrollArea = value;

				if (_scrollArea != null)
				{
					_scrollArea.IsManipulationEnabled = _isEnabled;
					_scrollArea.PreviewTouchDown += this.OnPreviewTouchDown;
					_scrollArea.ManipulationStarting += this.OnManipulationStarting;
					_scrollArea.ManipulationDelta += this.OnManipulationDelta;
					_scrollArea.ManipulationCompleted += this.OnManipulationCompleted;
				}
			}
		}

		/// <summary>The offset of the vertical scroll info.</summary>
		public double VerticalValue
		{
			get { return this.VerticalScrollInfo == null ? 0 : this.VerticalScrollInfo.Offset; }
			set
			{
				if (this.VerticalScrollInfo != null)
					this.VerticalScrollInfo.Offset = value;
			}
		}

		/// <summary>True while a touch is down that may still turn into a scroll.</summary>
		public bool ShouldDeferMouseActions
		{
			get { return _isEnabled && _touchDown; }
		}

		/// <summary>Runs the action now, or when the current touch ends if mouse actions are deferred.</summary>
		public void EnqueuePendingAction(Action<ScrollInfoTouchAction> action)
		{
			if (this.ShouldDeferMouseActions)
				_pending.Add(action);
			else
				action(ScrollInfoTouchAction.Perform);
		}

		internal static void InitializeTouchScrollAreaHelper(ScrollInfoTouchHelper helper, FrameworkElement scrollAreaElement, bool isEnabled)
		{
			helper.ScrollAreaElement = scrollAreaElement;
			helper.IsEnabled = isEnabled;
		}

		private void EndTouch()
		{
			ScrollInfoTouchAction result = _scrolled ? ScrollInfoTouchAction.Cancel : ScrollInfoTouchAction.Perform;
			var pending = _pending.ToArray();

			_pending.Clear();
			_touchDown = _scrolled = false;

			foreach (var action in pending)
				action(result);
		}

		private void OnPreviewTouchDown(object sender, TouchEventArgs e)
		{
			if (_isEnabled && !_touchDown)
			{
				_touchDown = true;
				_scrolled = false;
			}
		}

		private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
		{
			IManipulator manipulator = e.Manipulators.FirstOrDefault();
			Point point = manipulator == null ? new Point() : manipulator.GetPosition(_scrollArea);
			TouchScrollMode mode = _getScrollMode == null
				? TouchScrollMode.Both
				: _getScrollMode(_scrollArea, point, _scrollArea.InputHitTest(point) as UIElement);

			if (mode == TouchScrollMode.None)
			{
				e.Cancel();
				this.EndTouch();
				return;
			}

			e.ManipulationContainer = _scrollArea;
			e.Mode = mode == TouchScrollMode.Horizontal ? ManipulationModes.TranslateX
				: mode == TouchScrollMode.Vertical ? ManipulationModes.TranslateY
				: ManipulationModes.Translate;
			e.Handled = true;
		}

		private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			Vector delta = e.DeltaManipulation.Translation;
			ScrollInfo horizontal = _horizontal == null ? null : _horizontal.Item1;
			ScrollInfo vertical = this.VerticalScrollInfo;

			if (delta.X != 0 && horizontal != null)
				horizontal.Offset -= delta.X;

			if (delta.Y != 0 && vertical != null && vertical.Viewport > 0 && _scrollArea.ActualHeight > 0)
				vertical.Offset -= delta.Y * vertical.Viewport / _scrollArea.ActualHeight;

			if (delta.X != 0 || delta.Y != 0)
				_scrolled = true;

			e.Handled = true;
		}

		private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			this.EndTouch();
			e.Handled = true;
		}
	}

	#endregion // ScrollInfoTouchHelper

	#region GridScrollInfoTouchHelper

	/// <summary>A touch helper whose vertical scrolling moves a grid's rows through the grid's vertical scroll bar.</summary>
	public class GridScrollInfoTouchHelper : ScrollInfoTouchHelper
	{
		private readonly ScrollBarToScrollInfoManager _vertical = new ScrollBarToScrollInfoManager();

		public GridScrollInfoTouchHelper(Tuple<ScrollInfo, ScrollType, Func<double>> horizontal, Func<FrameworkElement, Point, UIElement, TouchScrollMode> getScrollMode)
			: base(horizontal, getScrollMode)
		{
			this.VerticalScrollInfo = _vertical.ScrollInfo;
		}

		/// <summary>Takes the grid whose rows the vertical touch scrolls; null lets go of it.</summary>
		public void Initialize(IProvideScrollInfo grid)
		{
			_vertical.ScrollBar = grid == null ? null : grid.VerticalScrollBar;
		}
	}

	#endregion // GridScrollInfoTouchHelper
}
