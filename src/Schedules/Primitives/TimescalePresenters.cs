// The header of a timescale area: one band presenter per visible band, each laying out the presenters of its
// intervals through a TimescaleIntervalPanel. Written from its callers in src/ (TimescaleAreaBase.cs,
// TimescaleIntervalPanel.cs, XamGantt.NestedClasses.cs and the automation peers).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Infragistics.AutomationPeers;

namespace Infragistics.Controls.Schedules.Primitives
{
	#region TimescaleHeaderPresenter

	/// <summary>
	/// Shows the bands of a timescale, from the top one down, in its <b>BandsPanel</b> template part.
	/// </summary>
	[TemplatePart(Name = PartBandsPanel, Type = typeof(Panel))]
	public class TimescaleHeaderPresenter : Control
	{
		#region Member Variables

		internal const string PartBandsPanel = "BandsPanel";

		private readonly PropertyChangeListener<TimescaleHeaderPresenter> _listener;
		private Panel _bandsPanel;
		private TimescaleData _timescaleData;
		private IDateTimeCoordinateProvider _coordinateProvider;

		#endregion //Member Variables

		#region Constructor

		static TimescaleHeaderPresenter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimescaleHeaderPresenter), new FrameworkPropertyMetadata(typeof(TimescaleHeaderPresenter)));
		}

		/// <summary>
		/// Initializes a new <see cref="TimescaleHeaderPresenter"/>.
		/// </summary>
		public TimescaleHeaderPresenter()
		{
			_listener = new PropertyChangeListener<TimescaleHeaderPresenter>(this, (owner, item, property, extra) =>
			{
				if (extra is NotifyCollectionChangedEventArgs)
					owner.VerifyBands();
			});
		}

		#endregion //Constructor

		#region Base class overrides

		/// <summary>
		/// Takes the bands panel from the template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (_bandsPanel != null)
				_bandsPanel.Children.Clear();

			_bandsPanel = this.GetTemplateChild(PartBandsPanel) as Panel;
			this.VerifyBands();
		}

		/// <summary>
		/// Returns a <see cref="TimescaleHeaderPresenterAutomationPeer"/>.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TimescaleHeaderPresenterAutomationPeer(this);
		}

		#endregion //Base class overrides

		#region Properties

		internal IDateTimeCoordinateProvider CoordinateProvider
		{
			get { return _coordinateProvider; }
			set
			{
				if (value != _coordinateProvider)
				{
					_coordinateProvider = value;

					if (_bandsPanel != null)
					{
						foreach (TimescaleBandPresenter band in _bandsPanel.Children.OfType<TimescaleBandPresenter>())
							band.CoordinateProvider = value;
					}
				}
			}
		}

		internal TimescaleData TimescaleData
		{
			get { return _timescaleData; }
			set
			{
				if (value != _timescaleData)
				{
					if (_timescaleData != null)
						((ISupportPropertyChangeNotifications)_timescaleData.VisibleBands).RemoveListener(_listener);

					_timescaleData = value;

					if (value != null)
						((ISupportPropertyChangeNotifications)value.VisibleBands).AddListener(_listener, false);

					this.VerifyBands();
				}
			}
		}

		#endregion //Properties

		#region Methods

		// one band presenter per visible band, reusing those of the bands still shown
		private void VerifyBands()
		{
			if (_bandsPanel == null)
				return;

			IList<TimescaleBandData> bands = _timescaleData != null ? _timescaleData.VisibleBands : new TimescaleBandData[0];
			var existing = _bandsPanel.Children.OfType<TimescaleBandPresenter>().Where(p => p.BandData != null).ToDictionary(p => p.BandData);

			_bandsPanel.Children.Clear();

			foreach (TimescaleBandData band in bands)
			{
				TimescaleBandPresenter presenter;

				if (!existing.TryGetValue(band, out presenter))
					presenter = new TimescaleBandPresenter { BandData = band };

				presenter.CoordinateProvider = _coordinateProvider;
				_bandsPanel.Children.Add(presenter);
			}
		}

		#endregion //Methods
	}

	#endregion //TimescaleHeaderPresenter

	#region TimescaleBandPresenter

	/// <summary>
	/// Shows the intervals of a timescale band in its <b>IntervalPanel</b> template part.
	/// </summary>
	[TemplatePart(Name = PartIntervalPanel, Type = typeof(TimescaleIntervalPanel))]
	public class TimescaleBandPresenter : Control
	{
		#region Member Variables

		internal const string PartIntervalPanel = "IntervalPanel";

		private TimescaleIntervalPanel _intervalPanel;
		private TimescaleBandData _bandData;
		private IDateTimeCoordinateProvider _coordinateProvider;

		#endregion //Member Variables

		#region Constructor

		static TimescaleBandPresenter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimescaleBandPresenter), new FrameworkPropertyMetadata(typeof(TimescaleBandPresenter)));
		}

		/// <summary>
		/// Initializes a new <see cref="TimescaleBandPresenter"/>.
		/// </summary>
		public TimescaleBandPresenter()
		{
		}

		#endregion //Constructor

		#region Base class overrides

		/// <summary>
		/// Takes the interval panel from the template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (_intervalPanel != null)
			{
				_intervalPanel.BandData = null;
				_intervalPanel.CoordinateProvider = null;
			}

			_intervalPanel = this.GetTemplateChild(PartIntervalPanel) as TimescaleIntervalPanel;
			this.VerifyPanel();
		}

		/// <summary>
		/// Returns a <see cref="TimescaleBandPresenterAutomationPeer"/>.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TimescaleBandPresenterAutomationPeer(this);
		}

		#endregion //Base class overrides

		#region Properties

		internal TimescaleBandData BandData
		{
			get { return _bandData; }
			set
			{
				_bandData = value;
				this.VerifyPanel();
			}
		}

		internal IDateTimeCoordinateProvider CoordinateProvider
		{
			get { return _coordinateProvider; }
			set
			{
				_coordinateProvider = value;
				this.VerifyPanel();
			}
		}

		#endregion //Properties

		#region Methods

		private void VerifyPanel()
		{
			if (_intervalPanel != null)
			{
				_intervalPanel.BandData = _bandData;
				_intervalPanel.CoordinateProvider = _coordinateProvider;
			}
		}

		#endregion //Methods
	}

	#endregion //TimescaleBandPresenter

	#region TimescaleIntervalPresenter

	/// <summary>
	/// Shows an interval of a timescale band, described by its <see cref="IntervalInfo"/>.
	/// </summary>
	public class TimescaleIntervalPresenter : Control
	{
		#region Member Variables

		private readonly TimescaleIntervalInfo _intervalInfo = new TimescaleIntervalInfo();

		#endregion //Member Variables

		#region Constructor

		static TimescaleIntervalPresenter()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimescaleIntervalPresenter), new FrameworkPropertyMetadata(typeof(TimescaleIntervalPresenter)));
		}

		/// <summary>
		/// Initializes a new <see cref="TimescaleIntervalPresenter"/>.
		/// </summary>
		public TimescaleIntervalPresenter()
		{
		}

		#endregion //Constructor

		#region Base class overrides

		/// <summary>
		/// Returns a <see cref="TimescaleIntervalPresenterAutomationPeer"/>.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TimescaleIntervalPresenterAutomationPeer(this);
		}

		#endregion //Base class overrides

		#region Properties

		/// <summary>
		/// Returns the interval shown, its label and its description.
		/// </summary>
		public TimescaleIntervalInfo IntervalInfo
		{
			get { return _intervalInfo; }
		}

		#endregion //Properties
	}

	#endregion //TimescaleIntervalPresenter
}
