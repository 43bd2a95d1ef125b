/*
 * Virtualizes the presenters for one timescale band's intervals: _viewItems wraps the band's
 * interval list and pairs each interval with a recycled TimescaleIntervalPresenter.
 * MeasureOverride asks the coordinate provider for each interval's position, attaches elements for
 * positioned intervals, releases the rest and measures what is attached; ArrangeOverride then
 * places them along the provider's orientation. Setting BandData reinitializes the wrapper,
 * setting CoordinateProvider releases attached elements, and any collection change triggers a new
 * measure pass.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Collections;
using Infragistics.Controls.Primitives;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// This panel is used during 'Virtualizing Timescale' visualization.
	/// </summary>
	public class TimescaleIntervalPanel : Panel
	{
		private IDateTimeCoordinateProvider _coordinateProvider;
		private RecyclingListWrapper<DateRange, TimescaleIntervalPresenter> _viewItems;
		private TimescaleBandData _bandData;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TimescaleIntervalPanel()
		{
			// AttachContainer and DetachContainer are handed to the wrapper as callbacks that
			// fill, and partly clear, a presenter's IntervalInfo.
			this._viewItems = new RecyclingListWrapper<DateRange, TimescaleIntervalPresenter>(null,
				new Func<TimescaleIntervalPresenter, DateRange, bool>(this.AttachContainer),
				new Action<TimescaleIntervalPresenter, DateRange>(this.DetachContainer));
			this._viewItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnViewItemsCollectionChanged);
		}

		#region Base class overrides

		/// <summary>
		/// Positions the interval elements based on the coordinates of their date ranges.
		/// </summary>
		protected sealed override Size ArrangeOverride(Size finalSize)
		{
			IDateTimeCoordinateProvider coordinateProvider = this._coordinateProvider;
			bool isVertical = coordinateProvider != null && coordinateProvider.Orientation == Orientation.Vertical;
			Rect finalRect = new Rect(0, 0, finalSize.Width, finalSize.Height);
			Rect arrangedRect = finalRect;
			// itemRect is reused for every item and only its axis position and size are
			// overwritten, so along the cross axis each element gets the full final size; e.g.
			// horizontal with finalSize 300x40 and a position of Start 50, Extent 20 arranges at
			// (50,0,20,40).
			Rect itemRect = finalRect;

			for (int i = 0, count = this._viewItems.Count; i < count; i++)
			{
				FrameworkElement element = this._viewItems[i].AttachedElement;

				if (element == null)
					continue;

				DateRange interval = this._viewItems.GetItem(i);
				ItemPosition? position = coordinateProvider == null ? null : coordinateProvider.GetPosition(interval, true);

				if (position.HasValue)
				{
					ItemPosition itemPosition = position.Value;

					if (isVertical)
					{
						itemRect.Y = itemPosition.Start;
						itemRect.Height = itemPosition.Extent;
					}
					else
					{
						itemRect.X = itemPosition.Start;
						itemRect.Width = itemPosition.Extent;
					}

					// A collapsed rectangle, such as one for an interval whose extent is 0, moves
					// the element out of view instead of arranging it.
					if (itemRect.IsEmpty || itemRect.Width == 0 || itemRect.Height == 0)
					{
						PanelHelper.ArrangeOutOfView(element);
					}
					else
					{
						element.Arrange(itemRect);
						// The returned size is the union of the final rectangle and every arranged
						// item, so items placed beyond finalSize enlarge it.
						arrangedRect.Union(itemRect);
					}
				}
				else
				{
					PanelHelper.ArrangeOutOfView(element);
				}
			}

			PanelHelper.ArrangeReleasedElements(this);

			return new Size(arrangedRect.Width, arrangedRect.Height);
		}

		/// <summary>
		/// Attaches, releases and measures the interval elements.
		/// </summary>
		protected sealed override Size MeasureOverride(Size availableSize)
		{
			Size desiredSize = new Size();
			IDateTimeCoordinateProvider coordinateProvider = this._coordinateProvider;
			bool isVertical = coordinateProvider != null && coordinateProvider.Orientation == Orientation.Vertical;

			// With no provider no positions exist, so every element goes back to the recycling
			// manager and the desired size stays 0x0.
			if (coordinateProvider == null)
			{
				RecyclingManager.Manager.ReleaseAll(this);
			}
			else
			{
				// Each presenter is measured with its interval's extent along the axis and
				// infinity across it. The desired size records only the largest cross-axis size,
				// leaving the axis dimension at 0.
				Size measureSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
				TimescaleBandBase band = this._bandData != null ? this._bandData.Band : null;
				// Without band data the anchor date falls back to today, and the band and
				// timescale info fall back to null, matching AttachContainer.
				DateTime anchorDate = this._bandData != null ? this._bandData.Intervals.AnchorDate : DateTime.Today;
				TimescaleInfo timescaleInfo = this._bandData != null ? this._bandData.Manager.TimescaleInfo : null;

				for (int i = 0, count = this._viewItems.Count; i < count; i++)
				{
					DateRange interval = this._viewItems.GetItem(i);
					ISupportRecycling item = this._viewItems[i];
					ItemPosition? position = coordinateProvider.GetPosition(interval, true);

					if (!position.HasValue)
						RecyclingManager.Manager.ReleaseElement(item, this);
					else if (item.AttachedElement == null)
						RecyclingManager.Manager.AttachElement(item, this);

					TimescaleIntervalPresenter presenter = item.AttachedElement as TimescaleIntervalPresenter;

					if (presenter != null)
					{
						if (isVertical)
							measureSize.Height = position.Value.Extent;
						else
							measureSize.Width = position.Value.Extent;

						presenter.IntervalInfo.Initialize(band, interval, anchorDate, timescaleInfo);
						presenter.Measure(measureSize);

						if (isVertical)
							desiredSize.Width = Math.Max(desiredSize.Width, presenter.DesiredSize.Width);
						else
							desiredSize.Height = Math.Max(desiredSize.Height, presenter.DesiredSize.Height);
					}
				}
			}

			return desiredSize;
		}

		#endregion //Base class overrides

		#region Properties

		internal TimescaleBandData BandData
		{
			get { return this._bandData; }
			set
			{
				if (value != this._bandData)
				{
					this._bandData = value;
					this._viewItems.Initialize(value != null ? value.Intervals : null);
				}
			}
		}

		internal IDateTimeCoordinateProvider CoordinateProvider
		{
			get { return this._coordinateProvider; }
			set
			{
				if (value != this._coordinateProvider)
				{
					this._coordinateProvider = value;
					this.RecycleAll();
				}
			}
		}

		#endregion //Properties

		#region Methods

		private bool AttachContainer(TimescaleIntervalPresenter presenter, DateRange dataItem)
		{
			presenter.IntervalInfo.Initialize(
				this._bandData != null ? this._bandData.Band : null,
				dataItem,
				this._bandData != null ? this._bandData.Intervals.AnchorDate : DateTime.Today,
				this._bandData != null ? this._bandData.Manager.TimescaleInfo : null);

			return false;
		}

		private void DetachContainer(TimescaleIntervalPresenter presenter, DateRange dataItem)
		{
			TimescaleIntervalInfo info = presenter.IntervalInfo;
			// Keeps the interval and anchor date but drops the band and timescale info references.
			info.Initialize(null, info.Interval, info.AnchorDate, null);
		}

		private void OnViewItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.InvalidateMeasure();
		}

		private void RecycleAll()
		{
			// The release loop runs only when the count of available elements differs from the
			// child count; InvalidateMeasure runs either way.
			if (RecyclingManager.Manager.GetAvailableElements(this).Count != this.Children.Count)
			{
				foreach (ISupportRecycling item in this._viewItems)
				{
					if (item.AttachedElement != null)
						RecyclingManager.Manager.ReleaseElement(item, this);
				}
			}

			this.InvalidateMeasure();
		}

		#endregion //Methods
	}
}
