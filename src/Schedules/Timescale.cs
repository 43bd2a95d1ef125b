// The timescale that the chart shows: its bands, its scale, and its XML form. Written from its callers in src/
// (XamGantt.EventHandlersAndEvents.cs, ProjectView.cs, ProjectViewSettings.cs, TimescaleAreaBase.cs, GanttGenerators.cs, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;
using Infragistics.Collections;
using Infragistics.Collections.Serialization;

namespace Infragistics.Controls.Schedules
{
	#region TimescaleBase

	/// <summary>
	/// The structure of the time line of a gantt chart: the bands of intervals shown in its header.
	/// </summary>
	public abstract class TimescaleBase : PropertyChangeNotifierExtended
	{
		#region Member Variables

		private double _scale = 100;

		#endregion //Member Variables

		#region Constructor

		internal TimescaleBase()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the width of the intervals in percent of the width that their labels need. The default is 100.
		/// </summary>
		public double Scale
		{
			get { return _scale; }
			set
			{
				if (double.IsNaN(value) || double.IsInfinity(value) || value <= 0)
					throw new ArgumentOutOfRangeException("value");

				this.SetField(ref _scale, value, "Scale");
			}
		}

		/// <summary>
		/// Returns the visible band whose intervals are the shortest, or null when there is no band.
		/// </summary>
		public TimescaleBandBase SmallestIntervalBand
		{
			get
			{
				TimescaleBandBase smallest = null;

				foreach (TimescaleBandBase band in this.VisibleBands)
				{
					if (smallest == null || band.NominalTicks < smallest.NominalTicks)
						smallest = band;
				}

				return smallest;
			}
		}

		/// <summary>
		/// Returns the bands shown, from the top one down.
		/// </summary>
		public abstract ReadOnlyNotifyCollection<TimescaleBandBase> VisibleBands { get; }

		#endregion //Properties

		#region OnSubObjectPropertyChanged
		internal override void OnSubObjectPropertyChanged(object sender, string property, object extraInfo)
		{
			base.OnSubObjectPropertyChanged(sender, property, extraInfo);

			// a change of a band or of the band list is also a change of the timescale
			if (sender != this)
				base.OnSubObjectPropertyChanged(this, "Bands", null);
		}
		#endregion //OnSubObjectPropertyChanged
	}

	#endregion //TimescaleBase

	#region Timescale

	/// <summary>
	/// A timescale made of the <see cref="TimescaleBand"/> objects in its <see cref="Bands"/>.
	/// </summary>
	[ContentProperty("Bands")]
	public class Timescale : TimescaleBase
	{
		#region Member Variables

		private readonly ObservableCollectionExtended<TimescaleBandBase> _bands;
		private readonly ReadOnlyNotifyCollection<TimescaleBandBase> _visibleBands;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="Timescale"/> without bands.
		/// </summary>
		public Timescale()
		{
			_bands = new ObservableCollectionExtended<TimescaleBandBase>(false, true);
			_visibleBands = new ReadOnlyNotifyCollection<TimescaleBandBase>(_bands);
			_visibleBands.AddListener(this, false);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the bands, from the top one down.
		/// </summary>
		public ObservableCollectionExtended<TimescaleBandBase> Bands
		{
			get { return _bands; }
		}

		/// <summary>
		/// Returns the bands shown: all of <see cref="Bands"/>.
		/// </summary>
		public override ReadOnlyNotifyCollection<TimescaleBandBase> VisibleBands
		{
			get { return _visibleBands; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Reads a timescale from its XML; empty text gives null.
		/// </summary>
		public static Timescale FromXml(string xml)
		{
			if (string.IsNullOrWhiteSpace(xml))
				return null;

			return (Timescale)SerializationInfo.GetSerializer().Deserialize(xml, typeof(Timescale));
		}

		/// <summary>
		/// Returns the XML of a timescale; null gives null.
		/// </summary>
		public static string ToXml(Timescale timescale)
		{
			return timescale == null ? null : SerializationInfo.GetSerializer().Serialize(timescale);
		}

		#endregion //Methods

		#region SerializationInfo

		// Writes a timescale as its scale and its bands.
		internal sealed class SerializationInfo : ObjectSerializationInfo
		{
			private static ObjectSerializer _serializer;
			private static readonly PropertySerializationInfo[] Properties = { new PropertySerializationInfo(typeof(double), "Scale") };

			internal static ObjectSerializer GetSerializer()
			{
				if (_serializer == null)
				{
					var serializer = new ObjectSerializer(new AttributeValueParser());
					serializer.RegisterInfo(typeof(Timescale), new SerializationInfo());
					serializer.RegisterReflectionSerializationInfo(typeof(TimescaleBand));
					_serializer = serializer;
				}

				return _serializer;
			}

			public override IEnumerable<PropertySerializationInfo> SerializedProperties
			{
				get { return Properties; }
			}

			public override Dictionary<string, object> Serialize(object obj)
			{
				return new Dictionary<string, object> { { "Scale", ((Timescale)obj).Scale } };
			}

			public override object Deserialize(Dictionary<string, object> values)
			{
				var timescale = new Timescale();
				object scale;

				if (values.TryGetValue("Scale", out scale) && scale != null)
					timescale.Scale = (double)scale;

				return timescale;
			}

			public override Type ItemType
			{
				get { return typeof(TimescaleBandBase); }
			}

			public override IEnumerable GetItems(object obj)
			{
				return ((Timescale)obj).Bands;
			}

			public override void AddItems(object obj, IList items)
			{
				var bands = ((Timescale)obj).Bands;

				foreach (TimescaleBandBase band in items)
					bands.Add(band);
			}
		}

		#endregion //SerializationInfo
	}

	#endregion //Timescale
}
