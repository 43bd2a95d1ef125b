// Stand-in for the maker's core library: scrolling values (offset, extent, viewport) shared by scroll bars, touch and automation. Written from its callers in src/.
using System;
using System.Windows.Controls.Primitives;

namespace Infragistics.Controls
{
	/// <summary>The unit of a scroll info's offset as touch scrolling sees it: whole items, or pixels.</summary>
	public enum ScrollType
	{
		Item,
		Pixel
	}
}

namespace Infragistics.Controls.Primitives
{
	/// <summary>How far <see cref="ScrollInfo.Scroll(ScrollInfoAmount)"/> moves: a line, a large change or a viewport.</summary>
	public enum ScrollInfoAmount
	{
		LineUp,
		LineDown,
		LargeDecrement,
		LargeIncrement,
		PageDecrement,
		PageIncrement
	}

	/// <summary>The directions a touch may scroll in.</summary>
	public enum TouchScrollMode
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	/// <summary>What became of the touch that deferred a mouse action: it ended as a tap (perform the action) or it scrolled (cancel it).</summary>
	public enum ScrollInfoTouchAction
	{
		Perform,
		Cancel
	}

	/// <summary>An element whose scroll bars a host shows in its own place.</summary>
	public interface IProvideScrollInfo
	{
		ScrollBar HorizontalScrollBar { get; }
		ScrollBar VerticalScrollBar { get; }
	}

	/// <summary>
	/// An offset within an extent, of which a viewport is seen. The offset stays within 0 and <see cref="MaxOffset"/>;
	/// each change is raised as a property change.
	/// </summary>
	public class ScrollInfo : PropertyChangeNotifier
	{
		private double _offset, _extent, _viewport, _smallChange = 1, _largeChange = 10;

		public double Extent
		{
			get { return _extent; }
			set
			{
				if (this.Set(ref _extent, Math.Max(0, value), "Extent"))
					this.Offset = _offset;
			}
		}

		public double Viewport
		{
			get { return _viewport; }
			set
			{
				if (this.Set(ref _viewport, Math.Max(0, value), "Viewport"))
					this.Offset = _offset;
			}
		}

		public double Offset
		{
			get { return _offset; }
			set { this.Set(ref _offset, Math.Max(0, Math.Min(value, this.MaxOffset)), "Offset"); }
		}

		public double MaxOffset
		{
			get { return Math.Max(0, _extent - _viewport); }
		}

		/// <summary>The distance of a line scroll.</summary>
		public double SmallChange
		{
			get { return _smallChange; }
			set { this.Set(ref _smallChange, value, "SmallChange"); }
		}

		/// <summary>The distance of a large (one item) scroll.</summary>
		public double LargeChange
		{
			get { return _largeChange; }
			set { this.Set(ref _largeChange, value, "LargeChange"); }
		}

		public void Scroll(ScrollInfoAmount amount)
		{
			this.Scroll(amount, _offset);
		}

		/// <summary>Scrolls by the amount from <paramref name="preScrollValue"/>, the offset before the scroll began.</summary>
		public virtual void Scroll(ScrollInfoAmount amount, double preScrollValue)
		{
			double change;

			switch (amount)
			{
				case ScrollInfoAmount.LineUp: change = -_smallChange; break;
				case ScrollInfoAmount.LineDown: change = _smallChange; break;
				case ScrollInfoAmount.LargeDecrement: change = -_largeChange; break;
				case ScrollInfoAmount.LargeIncrement: change = _largeChange; break;
				case ScrollInfoAmount.PageDecrement: change = -_viewport; break;
				default: change = _viewport; break;
			}

			this.Offset = preScrollValue + change;
		}

		private bool Set(ref double field, double value, string property)
		{
			if (field == value || double.IsNaN(value))
				return false;

			field = value;
			this.RaisePropertyChangedEvent(property);
			return true;
		}
	}
}
