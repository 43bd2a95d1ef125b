// Converts the gantt's settings objects to and from their XML text (as held by a data field or a XAML attribute)
// through the object serializer. Written from its callers in src/ (ProjectTaskSettings.cs, ProjectViewSettings.cs).
using System;
using System.ComponentModel;
using System.Globalization;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules.Gantt.Serialization
{
	/// <summary>
	/// Converts an object of the type it is applied to from and to XML text: its public read-write properties are
	/// written as attributes (a timescale as the text of its own XML).
	/// </summary>
	public class SerializationTypeConverter : TypeConverter
	{
		#region Member Variables

		private readonly Type _type;
		private ObjectSerializer _serializer;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new <see cref="SerializationTypeConverter"/> for the given type.
		/// </summary>
		public SerializationTypeConverter(Type type)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			_type = type;
		}

		internal SerializationTypeConverter(Type type, ObjectSerializer serializer)
			: this(type)
		{
			_serializer = serializer;
		}

		#endregion //Constructor

		#region Base Class Overrides

		/// <summary>
		/// Returns true for strings.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Returns true for strings.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Reads an object from its XML text; empty text gives null.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string xml = value as string;

			if (xml == null)
				return base.ConvertFrom(context, culture, value);

			return xml.Trim().Length == 0 ? null : this.Serializer.Deserialize(xml, _type);
		}

		/// <summary>
		/// Writes an object as XML text.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null && _type.IsInstanceOfType(value))
				return this.Serializer.Serialize(value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion //Base Class Overrides

		#region Serializer

		// Knows the type; a timescale held by a property is written as the text of its own XML.
		private ObjectSerializer Serializer
		{
			get
			{
				if (_serializer == null)
				{
					var parser = new AttributeValueParser();
					var timescaleConverter = new SerializationTypeConverter(typeof(Timescale), Timescale.SerializationInfo.GetSerializer());
					parser.RegisterTypeConverter(typeof(TimescaleBase), timescaleConverter);
					parser.RegisterTypeConverter(typeof(Timescale), timescaleConverter);

					var serializer = new ObjectSerializer(parser);
					serializer.RegisterReflectionSerializationInfo(_type);
					_serializer = serializer;
				}

				return _serializer;
			}
		}

		#endregion //Serializer
	}
}
