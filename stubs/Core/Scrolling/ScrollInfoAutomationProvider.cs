// Stand-in for the maker's core library: the UI automation scroll pattern over a horizontal and a vertical scroll info. Written from its callers in src/.
using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Infragistics.Controls.Primitives
{
	/// <summary>Serves the scroll pattern of a peer from two scroll infos (either may be null) and raises its property changes.</summary>
	public class ScrollInfoAutomationProvider : IScrollProvider
	{
		private static readonly AutomationProperty[] Properties =
		{
			ScrollPatternIdentifiers.HorizontalScrollPercentProperty,
			ScrollPatternIdentifiers.VerticalScrollPercentProperty,
			ScrollPatternIdentifiers.HorizontalViewSizeProperty,
			ScrollPatternIdentifiers.VerticalViewSizeProperty,
			ScrollPatternIdentifiers.HorizontallyScrollableProperty,
			ScrollPatternIdentifiers.VerticallyScrollableProperty,
		};

		private readonly AutomationPeer _peer;
		private readonly ScrollInfo _horizontal, _vertical;
		private object[] _lastValues;

		public ScrollInfoAutomationProvider(AutomationPeer peer, ScrollInfo horizontal, ScrollInfo vertical)
		{
			_peer = peer;
			_horizontal = horizontal;
			_vertical = vertical;
		}

		/// <summary>Raises a property change on the peer for each scroll value that changed since the last call.</summary>
		public void UpdateAutomationInfo()
		{
			object[] values = { this.HorizontalScrollPercent, this.VerticalScrollPercent, this.HorizontalViewSize, this.VerticalViewSize, this.HorizontallyScrollable, this.VerticallyScrollable };

			if (_lastValues != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					if (!Equals(_lastValues[i], values[i]))
						_peer.RaisePropertyChangedEvent(Properties[i], _lastValues[i], values[i]);
				}
			}

			_lastValues = values;
		}

		public double HorizontalScrollPercent { get { return Percent(_horizontal); } }
		public double VerticalScrollPercent { get { return Percent(_vertical); } }
		public double HorizontalViewSize { get { return ViewSize(_horizontal); } }
		public double VerticalViewSize { get { return ViewSize(_vertical); } }
		public bool HorizontallyScrollable { get { return IsScrollable(_horizontal); } }
		public bool VerticallyScrollable { get { return IsScrollable(_vertical); } }

		public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
		{
			Scroll(_horizontal, horizontalAmount);
			Scroll(_vertical, verticalAmount);
		}

		public void SetScrollPercent(double horizontalPercent, double verticalPercent)
		{
			SetPercent(_horizontal, horizontalPercent);
			SetPercent(_vertical, verticalPercent);
		}

		private static bool IsScrollable(ScrollInfo info)
		{
			return info != null && info.MaxOffset > 0;
		}

		private static double Percent(ScrollInfo info)
		{
			return IsScrollable(info) ? info.Offset * 100 / info.MaxOffset : ScrollPatternIdentifiers.NoScroll;
		}

		private static double ViewSize(ScrollInfo info)
		{
			return info == null || info.Extent <= 0 ? 100 : Math.Min(100, info.Viewport * 100 / info.Extent);
		}

		private static void Scroll(ScrollInfo info, ScrollAmount amount)
		{
			if (amount == ScrollAmount.NoAmount)
				return;

			if (!IsScrollable(info))
				throw new InvalidOperationException();

			switch (amount)
			{
				case ScrollAmount.SmallDecrement: info.Scroll(ScrollInfoAmount.LineUp); break;
				case ScrollAmount.SmallIncrement: info.Scroll(ScrollInfoAmount.LineDown); break;
				case ScrollAmount.LargeDecrement: info.Scroll(ScrollInfoAmount.PageDecrement); break;
				default: info.Scroll(ScrollInfoAmount.PageIncrement); break;
			}
		}

		private static void SetPercent(ScrollInfo info, double percent)
		{
			if (percent == ScrollPatternIdentifiers.NoScroll)
				return;

			if (!IsScrollable(info))
				throw new InvalidOperationException();

			if (percent < 0 || percent > 100)
				throw new ArgumentOutOfRangeException(nameof(percent));

			info.Offset = info.MaxOffset * percent / 100;
		}
	}
}
