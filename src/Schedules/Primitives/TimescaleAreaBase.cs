/*
 * Lays out a timescale area: a header row and a layered content row in a templated root grid, plus
 * a linear mapping between dates and pixel offsets along the time axis. The mapping rests on
 * PreferredTicksPerPixel. It is derived by measuring offscreen interval presenters for every
 * visible band of the current timescale and finding the densest ticks-per-pixel ratio that still
 * fits their content. Those presenters are created lazily and tracked in a measure helper, which
 * reports their extents back through a callback. Changes to the timescale, its bands, the
 * extra-space setting or the manager's anchor date or culture info clear those measurements and
 * invalidate measure. The next measure pass then rebuilds them. Listeners subscribed through the
 * typed notification interface hear about property changes and about TimescaleData being replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics;
using Infragistics.AutomationPeers;
using Infragistics.Controls.Primitives;
using Infragistics.Collections;
using Infragistics.Controls.Schedules;
using System.Windows.Data;
using Infragistics.Controls.Schedules.Primitives;
using Infragistics.Controls.Menus.Primitives;

namespace Infragistics.Controls.Schedules.Primitives
{
	/// <summary>
	/// A base class for controls to display timescale information.
	/// </summary>
	[TemplatePart(Name = PartRootPanel, Type = typeof(Grid))]
	public abstract class TimescaleAreaBase : Control, IDateTimeCoordinateProvider, ISupportPropertyChangeNotifications, ITypedSupportPropertyChangeNotifications<object, string>
	{
		#region Members

		// template parts
		internal const string PartRootPanel = "RootPanel";

		// subscribed handlers
		private PropertyChangeListener<TimescaleAreaBase> _subObjectListener;
		/// <summary>
		/// Receives change notifications raised by this control, for its dependency properties and
		/// for the "TimescaleData" name. External code subscribes through AddListener and
		/// RemoveListener.
		/// </summary>
		private PropertyChangeListenerList _listeners;

		// fields
		private DesiredSizePanel _headerContainer;
		/// <summary>
		/// Created once on first template application and reused across later templates; it gets
		/// the current TimescaleData and this control as its coordinate provider.
		/// </summary>
		private TimescaleHeaderPresenter _header;
		private Grid _rootPanel;
		/// <summary>
		/// Hosts the content layers in row 1 of the root grid; the layers come from the abstract
		/// CreateLayers when the manager needs them.
		/// </summary>
		private ElementLayerManager<TimescaleAreaBase> _contentLayerManager;
		private TimescaleManager _timescaleManager;

		/// <summary>
		/// Offscreen presenters keyed by band and sample index (0 or 1), kept so they can be
		/// removed from the measure helper when measurements are cleared.
		/// </summary>
		private Dictionary<Tuple<TimescaleBandBase, int>, TimescaleIntervalPresenter> _measuredTimescales;
		/// <summary>
		/// Measured extent per band/sample key, filled by SetTemplateItemExtent;
		/// PreferredTicksPerPixel reads it.
		/// </summary>
		private Dictionary<Tuple<TimescaleBandBase, int>, double> _timescaleExtents;
		/// <summary>
		/// Cached result of PreferredTicksPerPixel; null means it must be recomputed on next read.
		/// </summary>
		private double? _preferredTicksPerPixel;

		/// <summary>
		/// Measures template items outside the visual layout and reports each extent through
		/// SetTemplateItemExtent.
		/// </summary>
		private MeasureHelper _measureHelper;

		private TimescaleBase _timescale;
		private TimescaleData _timescaleData;

		/// <summary>
		/// Last size handed to MeasureOverride; TryConstrainRect and the VisibleDateRange handler
		/// read it between passes.
		/// </summary>
		private Size _lastAvailableSize;

		private ScrollInfoTouchHelper _timelineTouchHelper;
		private ScrollInfo _verticalScrollInfo;

		/// <summary>
		/// Identifies the <see cref="LocalTimeZoneToken"/> dependency property
		/// </summary>
		public static readonly DependencyProperty LocalTimeZoneTokenProperty;

		/// <summary>
		/// Identifies the <see cref="MinTimescaleHeaderHeight"/> dependency property
		/// </summary>
		public static readonly DependencyProperty MinTimescaleHeaderHeightProperty;

		private static readonly DependencyPropertyKey TimescalePropertyKey;

		/// <summary>
		/// Identifies the read-only <see cref="Timescale"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TimescaleProperty;

		/// <summary>
		/// Identifies the <see cref="TimescaleIntervalExtraSpace"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TimescaleIntervalExtraSpaceProperty;

		#endregion Members


		#region Constructor
		/// <summary>
		/// Registers the dependency properties. Timescale is read-only, so only this class can set
		/// it through its key. TimescaleIntervalExtraSpace defaults to 4 and
		/// MinTimescaleHeaderHeight to 0.
		/// </summary>
		static TimescaleAreaBase()
		{
            LocalTimeZoneTokenProperty = DependencyPropertyUtilities.Register("LocalTimeZoneToken",
				typeof(TimeZoneToken),
				typeof(GanttTimescaleArea),
				DependencyPropertyUtilities.CreateMetadata(null, OnLocalTimeZoneTokenChanged));

			MinTimescaleHeaderHeightProperty = DependencyPropertyUtilities.Register("MinTimescaleHeaderHeight", typeof(double), typeof(TimescaleAreaBase),
				DependencyPropertyUtilities.CreateMetadata(0.0));

			TimescalePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Timescale", typeof(TimescaleBase), typeof(TimescaleAreaBase),
				null, new PropertyChangedCallback(OnTimescaleChanged));
			TimescaleProperty = TimescalePropertyKey.DependencyProperty;

            TimescaleIntervalExtraSpaceProperty = DependencyPropertyUtilities.Register("TimescaleIntervalExtraSpace", typeof(double), typeof(TimescaleAreaBase),
				DependencyPropertyUtilities.CreateMetadata(4.0, OnTimescaleIntervalExtraSpaceChanged));

			// Turns layout rounding on by default for this control and derived types.
			System.Windows.FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(
				typeof(TimescaleAreaBase),
				new System.Windows.FrameworkPropertyMetadata(KnownBoxes.TrueBox));
		}

		/// <summary>
		/// Initializes new instance of <see cref="TimescaleAreaBase"/>
		/// </summary>
		protected TimescaleAreaBase()
		{
			// One listener object serves for every sub-object (manager, timescale, bands) and
			// routes their changes to OnSubObjectPropertyChanged.
			this._subObjectListener = new PropertyChangeListener<TimescaleAreaBase>(this, OnSubObjectPropertyChanged, false);
			this._listeners = new PropertyChangeListenerList();

			this._measuredTimescales = new Dictionary<Tuple<TimescaleBandBase, int>, TimescaleIntervalPresenter>();
			this._timescaleExtents = new Dictionary<Tuple<TimescaleBandBase, int>, double>();

			// The measure helper calls back with (itemId, extent) pairs; the ids used here are
			// Tuple<TimescaleBandBase, int> keys.
			this._measureHelper = new MeasureHelper(this.SetTemplateItemExtent);

			// The layer list is produced by the derived class, so CreateLayers decides what
			// content this area shows.
			this._contentLayerManager = new ElementLayerManager<TimescaleAreaBase>(this, (owner) => this.CreateLayers());
		}
		#endregion Constructor


		#region Base class overrides
		#region OnCreateAutomationPeer
		/// <summary>
		/// Creates a new <see cref="TimescaleAreaBaseAutomationPeer"/> for accessibility purposes.
		/// </summary>
		/// <returns>An AutomationPeer used for accessibility purposes.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TimescaleAreaBaseAutomationPeer(this);
		}
		#endregion OnCreateAutomationPeer

		#region MeasureOverride
		/// <summary>
		/// Provides the behavior for the Measure pass of layout. Classes can override this method to define their own Measure pass behavior.
		/// </summary>
		/// <param name="availableSize">The available size that this object can give to child objects. Infinity (Double.PositiveInfinity) can be specified as a value to indicate that the object will size to whatever content is available. </param>
		/// <returns>The size that this object determines it needs during layout, based on its calculations of child object allotted sizes.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Saved before anything else so that values read later in this pass, and between
			// passes, see the current constraint.
			this._lastAvailableSize = availableSize;

			TimescaleManager timescaleManager = this.TimescaleManager;

			bool isHorizontal = this.IsHorizontal;
			double availableExtent = isHorizontal ? availableSize.Width : availableSize.Height;
			bool isInfinite = double.IsInfinity(availableExtent);

			// Pushes the available extent and the preferred ticks per pixel to the manager before
			// the header data is refreshed. Reading PreferredTicksPerPixel here can itself trigger
			// creation and measurement of the sample presenters.
			this.VerifyVisibleDateRange(availableSize);
			this.VerifyTimescaleData();

			// With an unbounded axis there is no extent to fill, so the extent is derived from the
			// visible range at the preferred density instead.
			if (isInfinite && timescaleManager != null)
			{
				// At this point we don't have a way to know how much space the available size will have, so just try to make a 
				// decent guess at how much we need.
				DateRange? dateRange = timescaleManager.VisibleDateRange;
				if (dateRange.HasValue)
				{
					long ticks = dateRange.Value.End.Subtract(dateRange.Value.Start).Ticks;
					// Example: a one-day range is 864,000,000,000 ticks; at 720,000,000 ticks per
					// pixel that gives 1200 pixels of extent.
					double actualExtent = ticks / this.PreferredTicksPerPixel;

					if (isHorizontal)
						availableSize.Width = actualExtent;
					else
						availableSize.Height = actualExtent;
				}
			}

			Size size = base.MeasureOverride(availableSize);

			// When the extent was derived above, the control reports exactly that extent on the
			// time axis rather than whatever the children desired.
			if (isInfinite)
			{
				if (isHorizontal && !double.IsInfinity(availableSize.Width))
					size.Width = availableSize.Width;
				else if (!isHorizontal & !double.IsInfinity(availableSize.Height))
					size.Height = availableSize.Height;
			}

			return size;
		}
		#endregion MeasureOverride

		#region OnApplyTemplate
		/// <summary>
		/// Invoked when the template has been applied to the control.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaches the measure panel and the old header container from the previous root panel
			// before the template parts are looked up again.
			Infragistics.Controls.PresentationUtilities.ReparentElement(this._rootPanel, this._measureHelper.Panel, false);

			Infragistics.Controls.PresentationUtilities.ReparentElement(this._rootPanel, this._headerContainer, false);
			if (this._headerContainer != null)
			{
                DesiredSizePanel oldHeaderContainer = this._headerContainer;
				this._headerContainer = null;

                oldHeaderContainer.ChildDesiredSizeChanged -= this.OnHeaderPresenterDesiredSizeChanged;
                oldHeaderContainer.ClearValue(FrameworkElement.MinHeightProperty);
                oldHeaderContainer.Child = null;
			}

            // Releases the previous layer container so the manager can be bound to the new one
            // below; it stays unbound if the template has no root grid.
            this._contentLayerManager.InitializeContainer(null);

			// All the template part lookups are optional; with no "RootPanel" grid the header and
			// measure panel are created but have no parent.
			this._rootPanel = this.GetTemplateChild(PartRootPanel) as Grid;
			if (this._rootPanel != null)
			{
                // Make sure all grid parts are cleared before setting up new presenters.
                this._rootPanel.ColumnDefinitions.Clear();
                this._rootPanel.RowDefinitions.Clear();
                // Row 0 sizes to the header; row 1 takes the remaining space and holds the content
                // layers.
                this._rootPanel.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                this._rootPanel.RowDefinitions.Add(new RowDefinition());

                ElementLayerContainer<TimescaleAreaBase> contentLayerContainer = new ElementLayerContainer<TimescaleAreaBase>();
                Grid.SetRow(contentLayerContainer, 1);
                this._rootPanel.Children.Add(contentLayerContainer);
                this._contentLayerManager.InitializeContainer(contentLayerContainer);
			}

			// The measure panel lives inside the root grid so the offscreen presenters are part of
			// the visual tree when they are measured.
			if (this._measureHelper.Panel == null)
				this._measureHelper.Panel = new MeasurePanel();

			Infragistics.Controls.PresentationUtilities.ReparentElement(this._rootPanel, this._measureHelper.Panel, true);

			// Existing header and container are reused, so template reapplication keeps the same
			// presenter instances.
			if (this._header == null)
			{
                this._header = new TimescaleHeaderPresenter();
				this._header.TimescaleData = this._timescaleData;
				this._header.CoordinateProvider = this;
			}

            if (this._headerContainer == null)
            {
                this._headerContainer = new DesiredSizePanel();
                // Keeps the header container's MinHeight in step with MinTimescaleHeaderHeight
                // through a binding on this control.
                this._headerContainer.SetBinding(FrameworkElement.MinHeightProperty, new Binding(DependencyPropertyUtilities.GetName(MinTimescaleHeaderHeightProperty)) { Source = this });
                this._headerContainer.ChildDesiredSizeChanged += this.OnHeaderPresenterDesiredSizeChanged;
            } 

			Infragistics.Controls.PresentationUtilities.ReparentElement(this._rootPanel, this._headerContainer, true);
			this._headerContainer.Child = this._header;

			// Re-attaches touch scrolling to the new root panel, keeping the helper's current
			// enabled state.
			if (this._timelineTouchHelper != null)
			{
				ScrollInfoTouchHelper.InitializeTouchScrollAreaHelper(
					this._timelineTouchHelper, 
					this._rootPanel, 
					this._timelineTouchHelper.IsEnabled);
			}

			// Creates the sample presenters now that the measure panel exists, if there is a
			// timescale and none are tracked yet.
			this.VerifyTimescaleMeasurements();
		}
		#endregion OnApplyTemplate
		#endregion Base class overrides


		#region Properties

		#region Public Properties

		#region LocalTimeZoneToken

		/// <summary>
		/// Forwards the change to property listeners only; it does not affect layout or
		/// measurements here.
		/// </summary>
		private static void OnLocalTimeZoneTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GanttTimescaleArea control = (GanttTimescaleArea)d;
			control.NotifyListenersHelper(e);
		}

		/// <summary>
		/// Gets or sets the <see cref="TimeZoneToken"/> which represents the time zone on the
		/// local computer.
		/// </summary>
		/// <remarks>
        /// <para class="body">
        /// The default value of this property is null.
        /// </para>
		/// <para class="body">
		/// This property is not browsable.
		/// </para>
		/// </remarks>
		/// <seealso cref="LocalTimeZoneTokenProperty"/>
        [Browsable(false)]
		public TimeZoneToken LocalTimeZoneToken
		{
			get
			{
				return (TimeZoneToken)this.GetValue(LocalTimeZoneTokenProperty);
			}
			set
			{
				this.SetValue(LocalTimeZoneTokenProperty, value);
			}
		}

		#endregion // LocalTimeZoneToken

		#region MinTimescaleHeaderHeight

		/// <summary>
		/// Gets or sets the minimum height of the header part for the <see cref="TimescaleAreaBase"/>.
		/// </summary>
		/// <seealso cref="MinTimescaleHeaderHeightProperty"/>
		public double MinTimescaleHeaderHeight
		{
			get
			{
				return (double)this.GetValue(MinTimescaleHeaderHeightProperty);
			}
			set
			{
				this.SetValue(MinTimescaleHeaderHeightProperty, value);
			}
		}

		#endregion // MinTimescaleHeaderHeight

		#region Timescale

        /// <summary>
        /// Updates the cached timescale and clears measurements first, then notifies listeners, so
        /// listeners see the cleared state.
        /// </summary>
        private static void OnTimescaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimescaleAreaBase region = (TimescaleAreaBase)d;
			region.OnTimescaleChanged(e.OldValue as TimescaleBase, e.NewValue as TimescaleBase);
			region.NotifyListenersHelper(e);
        }

		/// <summary>
		/// Gets the timescale the <see cref="TimescaleAreaBase"/> displays.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The <see cref="Timescale"/> property determines the structure of the time line displayed
		/// in this <see cref="TimescaleAreaBase"/>.</para>
		/// </remarks>
		/// <seealso cref="TimescaleProperty"/>
		public TimescaleBase Timescale
		{
			get
			{
				return (TimescaleBase)this.GetValue(TimescaleProperty);
			}
			private set
			{
				this.SetValue(TimescalePropertyKey, value);
			}
		}

		#endregion // Timescale

		#region TimescaleIntervalExtraSpace

        /// <summary>
        /// Padding feeds directly into PreferredTicksPerPixel, so every measured value is discarded
        /// and measure is invalidated.
        /// </summary>
        private static void OnTimescaleIntervalExtraSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimescaleAreaBase timescaleArea = (TimescaleAreaBase)d;
            timescaleArea.ClearTimescaleMeasurements();
        }

		/// <summary>
		/// Gets or sets the extra space that should be added to each timescale interval's extent.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The <see cref="TimescaleIntervalExtraSpace"/> property determines how much extra space each
		/// timescale interval will be given on top of how much it needs to display its content.
		/// </para>
        /// <para class="body">
        /// The default value of this property is 4.
        /// </para>
        /// <para class="note">The value of this property is used when calculating the preferred ticks per pixel.</para>
		/// </remarks>
		/// <seealso cref="TimescaleIntervalExtraSpaceProperty"/>
		public double TimescaleIntervalExtraSpace
		{
			get
			{
				return (double)this.GetValue(TimescaleIntervalExtraSpaceProperty);
			}
			set
			{
				this.SetValue(TimescaleIntervalExtraSpaceProperty, value);
			}
		}

		#endregion // TimescaleIntervalExtraSpace

		#endregion // Public Properties

		#region Internal Properties

        /// <summary>
        /// May contain infinity on either axis if the parent measured with an unbounded size.
        /// </summary>
        internal Size AvailableSize
        {
            get { return this._lastAvailableSize; }
        }

		internal ElementLayerManager<TimescaleAreaBase> ContentLayerManager
		{
			get { return this._contentLayerManager; }
		}

		internal MeasureHelper MeasureHelper
		{
			get { return this._measureHelper; }
		}

		/// <summary>
		/// Computes the smallest whole ticks-per-pixel ratio at which every measured sample
		/// interval gets its content extent plus padding. It caches the result until a measurement,
		/// the scale or the extra space changes.
		/// </summary>
		internal double PreferredTicksPerPixel
		{
			get
			{
				if (this._preferredTicksPerPixel == null)
				{
					double minTicksPerPixel = double.MaxValue;

					// Reading this property can create the sample presenters, so it has side
					// effects on the measure helper.
					this.VerifyTimescaleMeasurements();

					if (this._measureHelper.Panel != null)
					{
						// Measures the offscreen presenters unconstrained so their extents arrive
						// through SetTemplateItemExtent before the loop reads them.
						this._measureHelper.Panel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					}

					// Scale is treated as a percentage: 100 leaves the ratio unchanged, 200 halves
					// it and so doubles the pixel width of every interval.
					double baseTimescaleScaleAdjust = this._timescale == null ? 1 : this._timescale.Scale / 100.0;
					double extraSpace = Math.Max(this.TimescaleIntervalExtraSpace, 0);
					foreach (KeyValuePair<Tuple<TimescaleBandBase, int>, double> intervalPair in this._timescaleExtents)
					{
						// Skips unmeasured or zero extents, which would otherwise yield an
						// infinite or meaningless ratio.
						if (intervalPair.Value <= 0)
							continue;

						TimescaleIntervalPresenter presenter;
						if (!this._measuredTimescales.TryGetValue(intervalPair.Key, out presenter))
							continue;

						DateRange intervalRange = presenter.IntervalInfo.Interval;

						double allottedSpace = intervalRange.End.Subtract(intervalRange.Start).Ticks;
						double extentWithPadding = intervalPair.Value + extraSpace;

						// Example: a one-hour interval is 36,000,000,000 ticks; with a 46-pixel
						// extent plus 4 padding that is 36e9 / 50 = 720,000,000 ticks per pixel at
						// scale 100. The smallest value over all bands wins, so the densest band
						// gets enough room.
						minTicksPerPixel = Math.Min(Math.Ceiling(allottedSpace / extentWithPadding / baseTimescaleScaleAdjust), minTicksPerPixel);
					}

					// If nothing usable was measured, a fixed fallback ratio is cached so callers
					// always get a positive divisor.
					this._preferredTicksPerPixel = minTicksPerPixel == double.MaxValue ? 600000000 : minTicksPerPixel;
				}

				return (double)this._preferredTicksPerPixel;
			}
		}

		internal PropertyChangeListenerList PropChangeListeners
		{
			get { return this._listeners; }
		}

		internal Grid RootPanel
		{
			get { return this._rootPanel; }
		}

		internal IPropertyChangeListener SubObjectListener
		{
			get { return this._subObjectListener; }
		}

		/// <summary>
		/// Gets/sets the <see cref="ScrollInfoTouchHelper"/> that handles touch scrolling on this <see cref="TimescaleAreaBase"/>.
		/// </summary>
		internal ScrollInfoTouchHelper TimelineTouchHelper
		{
			get { return this._timelineTouchHelper; }
			// Moves the scroll-area element from the old helper to the new one, clearing the old
			// helper only if it still points at this control's root panel.
			set
			{
				if (value != this._timelineTouchHelper)
				{
					if (this._timelineTouchHelper != null &&
						this._timelineTouchHelper.ScrollAreaElement == this._rootPanel)
					{
						this._timelineTouchHelper.ScrollAreaElement = null;
					}

					this._timelineTouchHelper = value;

					if (this._timelineTouchHelper != null &&
						this._rootPanel != null)
					{
						this._timelineTouchHelper.ScrollAreaElement = this._rootPanel;
					}
				}
			}
		}

		internal TimescaleData TimescaleData
		{
			get { return this._timescaleData; }
		}

		/// <summary>
		/// Size.Empty until the template has been applied and the header container exists.
		/// </summary>
		internal Size TimescaleHeaderDesiredSize
		{
			get
			{
				if (this._headerContainer == null)
					return Size.Empty;

                return this._headerContainer.ChildDesiredSize;
			}
		}

		internal TimescaleManager TimescaleManager
		{
			get { return this._timescaleManager; }
			// Swaps the listener subscription from the old manager to the new one. It then mirrors
			// the manager's timescale into the read-only Timescale property, which clears
			// measurements.
			set
			{
				if (value != this._timescaleManager)
				{
                    ScheduleUtilities.ManageListenerHelper<TimescaleManager>(ref this._timescaleManager, value, this.SubObjectListener, true);
					this.Timescale = value != null ? value.Timescale : null;

                    this.InvalidateMeasure();
				}
			}
		}

		/// <summary>
		/// Gets/sets the <see cref="ScrollInfo"/> holding the values used for any vertical scrolling on the current row.
		/// </summary>
		internal ScrollInfo VerticalScrollInfo
		{
			get { return this._verticalScrollInfo; }
			set { this._verticalScrollInfo = value; }
		}

		#endregion // Internal Properties

		#endregion // Properties


		#region Methods

		#region Abstract Methods

		/// <summary>
		/// Supplies the element layers shown in the content row; called by the content layer
		/// manager.
		/// </summary>
		internal abstract List<ElementLayer<TimescaleAreaBase>> CreateLayers();

		#endregion // Abstract Methods

		#region Public Methods

		#region GetPosition

		/// <summary>
		/// The coordinate-provider orientation is fixed to Horizontal, so this is always true and
		/// the vertical branches elsewhere only run if that changes.
		/// </summary>
		private bool IsHorizontal
		{
			get { return ((IDateTimeCoordinateProvider)this).Orientation == Orientation.Horizontal; }
		}

		/// <summary>
		/// Maps a date range to a pixel start and extent relative to the start of the first visible
		/// range. It returns null when there is no manager or no visible range.
		/// </summary>
		internal Nullable<ItemPosition> GetPosition(DateRange range, double minExtent = 0, bool constrain = true)
		{
			if (this._timescaleManager == null || this._timescaleManager.VisibleRanges.Count == 0)
				return null;

			long offsetDiff = range.Start.Subtract(this._timescaleManager.VisibleRanges[0].Start).Ticks;
			long rangeDiff = range.End.Subtract(range.Start).Ticks;
			double actualExtent = rangeDiff / this.PreferredTicksPerPixel;

			// A non-empty range narrower than minExtent is widened to it; empty ranges keep their
			// computed zero extent.
			if (!range.IsEmpty && CoreUtilities.LessThan(actualExtent, minExtent))
				actualExtent = minExtent;

			double actualStart = offsetDiff / this.PreferredTicksPerPixel;

			// If the range should be constrained
			if (constrain)
			{
				// Example: with 720,000,000 ticks per pixel, a range starting two hours after the
				// first visible start and lasting one hour maps to start 100 and extent 50, before
				// constraining.
				Rect rect = new Rect(actualStart, 0, actualExtent, 1);

				if (this.TryConstrainRect(ref rect))
				{
					actualStart = rect.X;
					actualExtent = rect.Width;
				}
			}

			return new ItemPosition(actualStart, actualExtent);
		}

		/// <summary>
		/// Returns the <see cref="DateTime"/> at the specified horizontal offset.
		/// </summary>
		public Nullable<DateTime> GetPosition(double offset)
		{
			// Inverse of the range mapping: turns a pixel offset into a date relative to the first
			// visible range's start.
			if (this._timescaleManager == null || this._timescaleManager.VisibleRanges.Count == 0)
				return null;

			// Example: offset 50 at 720,000,000 ticks per pixel is 36,000,000,000 ticks, one hour
			// after the visible start. The cast truncates any fractional tick.
			long offsetDiff = (long)(offset * PreferredTicksPerPixel);
			return this._timescaleManager.VisibleRanges[0].Start.AddTicks(offsetDiff);
		}

		#endregion // GetPosition

		#region NotifyListenersHelper
		/// <summary>
		/// Raises a change for a named non-dependency property such as "TimescaleData" to every
		/// subscribed listener.
		/// </summary>
		internal void NotifyListenersHelper(string propertyName)
		{
			((TypedPropertyChangeListenerList<object, string>)this._listeners).OnPropertyValueChanged(this, propertyName, null);
		}

		internal void NotifyListenersHelper(DependencyPropertyChangedEventArgs e)
		{
            ScheduleUtilities.NotifyListenersHelper(this, e, this._listeners, false, false);
		}
		#endregion NotifyListenersHelper

		#region OnSubObjectPropertyChanged
		/// <summary>
		/// Central handler for changes raised by the manager, the timescale, its band collection
		/// and individual bands. Each case discards only what the change makes stale.
		/// </summary>
		internal virtual void OnSubObjectPropertyChanged(object dataItem, string property, object extraInfo)
		{
			if (dataItem == this._timescale)
			{
				if (property == "Scale")
				{
					this._preferredTicksPerPixel = null;

					this.InvalidateMeasure();
				}
			}
			else if (this._timescale != null &&
				this._timescale.VisibleBands == dataItem &&
				extraInfo is NotifyCollectionChangedEventArgs)
			{
				// Adding or removing visible bands changes which presenters must be measured, so
				// all measurements are rebuilt.
				this.ClearTimescaleMeasurements();
			}
			else if (dataItem is TimescaleBandBase)
			{
				switch (property)
				{
					case "IntervalsVersion":
						this.ClearTimescaleMeasurements();
						break;
				}
			}
			else if (dataItem == this._timescaleManager)
			{
				switch (property)
				{
					case "AnchorDate":
						this.ClearTimescaleMeasurements();
						break;

					case "Timescale":
						this.Timescale = this._timescaleManager.Timescale;
						break;

                    case "TimescaleInfo":
                        this.ClearTimescaleMeasurements();
                        break;

                    // Content layers always re-measure. The control itself only needs a new
                    // measure when it sized itself from the visible range because its extent was
                    // infinite.
                    case "VisibleDateRange":
                        this.ContentLayerManager.InvalidateMeasure(null);

                        double availableExtent = this.IsHorizontal ? this._lastAvailableSize.Width : this._lastAvailableSize.Height;
                        if (double.IsInfinity(availableExtent))
                        {
                            this.InvalidateMeasure();
                        }
                        break;
				}
			}
		}

		/// <summary>
		/// Static entry point required by the listener so it holds no instance delegate; it
		/// dispatches to the virtual handler.
		/// </summary>
		private static void OnSubObjectPropertyChanged(TimescaleAreaBase owner, object dataItem, string propertyName, object extraInfo)
		{
			owner.OnSubObjectPropertyChanged(dataItem, propertyName, extraInfo);
		}
		#endregion OnSubObjectPropertyChanged

		#region OnTimescaleChanged
		/// <summary>
		/// Derived classes can override this to react to a new timescale, but should keep the cache
		/// update and the measurement reset.
		/// </summary>
		internal virtual void OnTimescaleChanged(TimescaleBase oldValue, TimescaleBase newValue)
		{
			this._timescale = newValue;
			this.ClearTimescaleMeasurements();
		}
		#endregion // OnTimescaleChanged

		#region TryConstrainRect
		internal bool TryConstrainRect(ref Rect rect)
		{
			// An infinite last width is treated as zero, so the allowed band is then -10,000 to
			// 10,000 pixels.
			double availableWidth = double.IsInfinity(this._lastAvailableSize.Width) ? 0 : this._lastAvailableSize.Width;

			// use a range that is 10,000 or 3x the size of the control, whichever is greater. This way we'll 
			// have enough info to display a nice tooltip up to a point.
			double extra = Math.Max(availableWidth * 3, 10000);

			// Example: a width of 800 gives extra = max(2400, 10000) = 10000, so the allowed range
			// starts at -10000 with extent 800 + 20000 = 20800.
			ItemPosition range = new ItemPosition(-extra, availableWidth + (extra * 2));

			return ProjectUtilities.TryConstrainRectHorizontal(range, ref rect);
		}
		#endregion TryConstrainRect

		#endregion // Public Methods

		#region Private/Internal Methods

		#region ClearTimescaleMeasurements

		/// <summary>
		/// Removes every offscreen presenter from the measure helper and drops all extents and the
		/// cached ratio. After this, TemplateItemCount can fall to zero so
		/// VerifyTimescaleMeasurements recreates the presenters.
		/// </summary>
		private void ClearTimescaleMeasurements()
		{
			MeasureHelper measureHelper = this.MeasureHelper;

			foreach (KeyValuePair<Tuple<TimescaleBandBase, int>, TimescaleIntervalPresenter> measurePair in this._measuredTimescales)
				measureHelper.Remove(measurePair.Value);

			this._measuredTimescales.Clear();

			this._timescaleExtents.Clear();
			this._preferredTicksPerPixel = null;
			this.InvalidateMeasure();
		}

		#endregion // ClearTimescaleMeasurements

		#region EventHandlers

        internal event EventHandler HeaderPresenterDesiredSizeChanged;

		/// <summary>
		/// Re-raises the header container's desired-size change with this control as the sender.
		/// </summary>
		private void OnHeaderPresenterDesiredSizeChanged(object sender, EventArgs e)
		{
			if (this.HeaderPresenterDesiredSizeChanged != null)
			{
				this.HeaderPresenterDesiredSizeChanged(this, e);
			}
		}

		#endregion // EventHandlers

		#region IDateTimeCoordinateProvider Members

		/// <summary>
		/// Fixed orientation; IsHorizontal and the layout code branch on this value.
		/// </summary>
		Orientation IDateTimeCoordinateProvider.Orientation
		{
			get { return Orientation.Horizontal; }
		}

		Nullable<ItemPosition> IDateTimeCoordinateProvider.GetPosition(DateRange range, bool constrain)
		{
			return this.GetPosition(range, 0, constrain);
		}

		Nullable<DateTime> IDateTimeCoordinateProvider.GetPosition(double value)
		{
			return this.GetPosition(value);
		}

		#endregion // IDateTimeCoordinateProvider Members

		#region ITypedSupportPropertyChangeNotifications Members

		/// <summary>
		/// The listener list is cast to its typed form to accept typed listeners; weak references
		/// are used when requested.
		/// </summary>
		public void AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			((TypedPropertyChangeListenerList<object, string>)this._listeners).Add(listener, useWeakReference);
		}

		public void RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			((TypedPropertyChangeListenerList<object, string>)this._listeners).Remove(listener);
		}

		#endregion // ITypedSupportPropertyChangeNotifications Members

		#region SetTemplateItemExtent
		/// <summary>
		/// Callback from the measure helper. Only band/sample keys are recorded; any other id is
		/// ignored. Each new extent invalidates the cached ratio and the layout.
		/// </summary>
		private void SetTemplateItemExtent(object itemId, double value)
		{
			Tuple<TimescaleBandBase, int> timescaleKey = itemId as Tuple<TimescaleBandBase, int>;

			if (timescaleKey != null)
			{
				this._timescaleExtents[timescaleKey] = value;
				this._preferredTicksPerPixel = null;
				this.InvalidateMeasure();
			}
		}
		#endregion

		#region VerifyTimescaleData
		/// <summary>
		/// Rebuilds TimescaleData only when the timescale or manager differs from the one it was
		/// built for. The result is null unless both are set, and it is pushed to the header and
		/// announced to listeners.
		/// </summary>
		private void VerifyTimescaleData()
		{
			if (this._timescaleData != null &&
				this._timescaleData.Timescale == this._timescale &&
				this._timescaleData.Manager == this._timescaleManager)
			{
				return;
			}

			if (this._timescale != null && this._timescaleManager != null)
				this._timescaleData = new TimescaleData(this._timescale, this._timescaleManager);
			else
				this._timescaleData = null;

			if (this._header != null)
				this._header.TimescaleData = this._timescaleData;

			this.NotifyListenersHelper("TimescaleData");
		}
		#endregion // VerifyTimescaleData

		#region VerifyTimeScaleMeasurements
		/// <summary>
		/// Creates one offscreen presenter per visible band for each of two sample dates, giving
		/// keys (band, 0) and (band, 1). It does nothing while the helper still tracks items or
		/// there is no timescale.
		/// </summary>
		private void VerifyTimescaleMeasurements()
		{
			TimescaleBase currentTimescale = this._timescale;
			MeasureHelper measureHelper = this._measureHelper;
			if (currentTimescale == null || measureHelper.TemplateItemCount > 0)
				return;

			if (currentTimescale != null)
			{
				// Each pair supplies an anchor date and a measure date for interval
				// initialization; the array index becomes the second part of the presenter key.
				Tuple<DateTime, DateTime>[] times = new Tuple<DateTime, DateTime>[]
				{
					Tuple.Create(new DateTime(2012, 9, 30, 12, 59, 59), new DateTime(2008, 9, 30)), 
					Tuple.Create(new DateTime(2012, 10, 30, 12, 59, 59), new DateTime(2008, 10, 30))
				};

				for (int i = 0; i < times.Length; i++)
				{
					DateTime anchorDate = times[i].Item1;
					DateTime measureDate = times[i].Item2;

					foreach (TimescaleBandBase interval in currentTimescale.VisibleBands)
					{
						TimescaleIntervalPresenter intervalPresenter = new TimescaleIntervalPresenter();
						// Without a manager, the current culture's timescale info is used to
						// format and size the interval.
						TimescaleInfo timescaleInfo = (object)this._timescaleManager != null ?
							this._timescaleManager.TimescaleInfo :
							TimescaleInfo.CurrentCulture;

						DateRange range = interval.GetStart(anchorDate, measureDate, timescaleInfo);
						intervalPresenter.IntervalInfo.Initialize(interval, range, measureDate, timescaleInfo);
						// The presenter's Tag points back to this control.
						intervalPresenter.Tag = this;

						// Keys combine band and sample index so both samples of a band are
						// measured and stored separately.
						Tuple<TimescaleBandBase, int> template = Tuple.Create(interval, i);
						measureHelper.TrackTemplateItem(intervalPresenter, template, null);
						this._measuredTimescales[template] = intervalPresenter;
					}
				}
			}
		}
		#endregion VerifyTimescaleMeasurements

		#region VerifyVisibleDateRange
		/// <summary>
		/// Lets the manager compute its extents from the current axis extent and density; the
		/// extent may be infinite.
		/// </summary>
		private void VerifyVisibleDateRange(Size availableSize)
		{
			double availableExtent = this.IsHorizontal ? availableSize.Width : availableSize.Height;

            TimescaleManager manager = this._timescaleManager;
			if (manager != null)
				manager.InitializeExtents(availableExtent, this.PreferredTicksPerPixel);
		}
		#endregion // VerifyVisibleDateRange

		#endregion // Private/Internal Methods

		#endregion // Methods


        #region DesiredSizePanel

        #region Private class

        /// <summary>
        /// Hosts the timescale header, arranges every child to its full size, and publishes the
        /// header child's desired size as a dependency property so changes raise an event.
        /// </summary>
        private class DesiredSizePanel : Panel
        {
            #region Private Members

            private FrameworkElement _child;

            #endregion Private Members

            #region Constructor

            public DesiredSizePanel() : base()
            {
            }
            #endregion

            #region Base class overrides

            #region ArrangeOverride
            /// <summary>
            /// Every child gets the whole final rectangle, overlapping at the origin.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                Rect arrangeRect = new Rect(0, 0, finalSize.Width, finalSize.Height);

                foreach (UIElement child in this.Children)
                    child.Arrange(arrangeRect);

                return finalSize;
            }
            #endregion // ArrangeOverride

            #region MeasureOverride

            /// <summary>
            /// Desired size is the per-axis maximum over all children, so the panel grows to fit
            /// its largest child.
            /// </summary>
            protected override Size MeasureOverride(Size availableSize)
            {
                Size desiredSize = new Size();

                foreach (UIElement child in this.Children)
                {
                    child.Measure(availableSize);
                    Size childDesiredSize = child.DesiredSize;

                    desiredSize.Width = Math.Max(childDesiredSize.Width, desiredSize.Width);
                    desiredSize.Height = Math.Max(childDesiredSize.Height, desiredSize.Height);
                }

                // Updating the read-only property raises ChildDesiredSizeChanged only when the
                // value actually differs, which is how the owner learns the header's size changed.
                if (this._child != null)
                    this.ChildDesiredSize = this._child.DesiredSize;

                return desiredSize;
            }
            #endregion MeasureOverride

            #endregion Base class overrides

            #region Public Methods

            #region Child

            public FrameworkElement Child
            {
                get
                {
                    return this._child;
                }
                set
                {
                    // Removes the old child from this panel and adds the new one, so at most one
                    // element set through this property is hosted.
                    if (value != this._child)
                    {
                        PresentationUtilities.ReparentElement(this, this._child, false);
                        this._child = value;
                        PresentationUtilities.ReparentElement(this, this._child, true);
                    }
                }
            }

            #endregion Child

            #region ChildDesiredSize

            /// <summary>
            /// Read-only registration; the default is Size.Empty until a child has been measured.
            /// </summary>
            private static readonly DependencyPropertyKey ChildDesiredSizePropertyKey = DependencyPropertyUtilities.RegisterReadOnly(
                "ChildDesiredSize",
                typeof(Size),
                typeof(DesiredSizePanel),
                Size.Empty,
                OnChildDesiredSizeChanged);
            public static readonly DependencyProperty ChildDesiredSizeProperty = ChildDesiredSizePropertyKey.DependencyProperty;

            /// <summary>
            /// Converts the property change into a plain event for the owning timescale area.
            /// </summary>
            private static void OnChildDesiredSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                DesiredSizePanel panel = d as DesiredSizePanel;

                EventHandler eh = panel.ChildDesiredSizeChanged;
                if (eh != null)
                    eh(panel, EventArgs.Empty);
            }

            public Size ChildDesiredSize
            {
                get
                {
                    return (Size)this.GetValue(ChildDesiredSizeProperty);
                }
                private set
                {
                    this.SetValue(ChildDesiredSizePropertyKey, value);
                }
            }

            public event EventHandler ChildDesiredSizeChanged;

            #endregion ChildDesiredSize

            #endregion Public Methods
        }

        #endregion Private class

        #endregion DesiredSizePanel
    }
}
