// Stand-in for the maker's core library: a small XML object serializer (over System.Xml) with its value parser, serialization infos, value converter and target-type attribute. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Data;
using System.Xml;
using Infragistics.Collections.Serialization;

namespace Infragistics.Collections.Serialization
{
	/// <summary>A property that a serialization info reads and writes: its name and declared type.</summary>
	public class PropertySerializationInfo
	{
		public PropertySerializationInfo(Type type, string name)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			CoreUtilities.ValidateNotNull(name, "name");
			this.Type = type;
			this.Name = name;
		}

		public Type Type { get; private set; }

		public string Name { get; private set; }
	}

	/// <summary>
	/// Describes how an object of a type is taken apart into named property values and built again from them.
	/// A collection also hands over its items (see <see cref="ItemType"/>).
	/// </summary>
	public abstract class ObjectSerializationInfo
	{
		public abstract IEnumerable<PropertySerializationInfo> SerializedProperties { get; }

		/// <summary>Returns the values of the object's properties by name; null values are left out of the XML.</summary>
		public abstract Dictionary<string, object> Serialize(object obj);

		/// <summary>Creates an object from the property values read (absent properties are not in the dictionary).</summary>
		public abstract object Deserialize(Dictionary<string, object> values);

		/// <summary>The type of the items for a collection; null for other objects.</summary>
		public virtual Type ItemType
		{
			get { return null; }
		}

		public virtual IEnumerable GetItems(object obj)
		{
			return null;
		}

		/// <summary>Adds the items read to a collection that <see cref="Deserialize"/> created.</summary>
		public virtual void AddItems(object obj, IList items)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>Serializes the public read-write properties of a type found through reflection.</summary>
	public class ReflectionSerializationInfo : ObjectSerializationInfo
	{
		private readonly Type _type;
		private readonly PropertyInfo[] _properties;
		private readonly PropertySerializationInfo[] _infos;

		public ReflectionSerializationInfo(Type type)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			_type = type;
			_properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
				.ToArray();
			_infos = _properties.Select(p => new PropertySerializationInfo(p.PropertyType, p.Name)).ToArray();
		}

		public override IEnumerable<PropertySerializationInfo> SerializedProperties
		{
			get { return _infos; }
		}

		public override Dictionary<string, object> Serialize(object obj)
		{
			var values = new Dictionary<string, object>();

			foreach (PropertyInfo property in _properties)
				values[property.Name] = property.GetValue(obj, null);

			return values;
		}

		public override object Deserialize(Dictionary<string, object> values)
		{
			// a struct stays boxed while its properties are set
			object obj = Activator.CreateInstance(_type, true);

			foreach (PropertyInfo property in _properties)
			{
				object value;
				if (values.TryGetValue(property.Name, out value))
					property.SetValue(obj, value, null);
			}

			return obj;
		}
	}
}

namespace Infragistics.Collections
{
	/// <summary>Serializes a collection as its items.</summary>
	public class CollectionSerializationInfo<TCollection, TItem> : ObjectSerializationInfo
		where TCollection : ICollection<TItem>, new()
	{
		public override IEnumerable<PropertySerializationInfo> SerializedProperties
		{
			get { return Enumerable.Empty<PropertySerializationInfo>(); }
		}

		public override Dictionary<string, object> Serialize(object obj)
		{
			return new Dictionary<string, object>();
		}

		public override object Deserialize(Dictionary<string, object> values)
		{
			return new TCollection();
		}

		public override Type ItemType
		{
			get { return typeof(TItem); }
		}

		public override IEnumerable GetItems(object obj)
		{
			return (TCollection)obj;
		}

		public override void AddItems(object obj, IList items)
		{
			TCollection collection = (TCollection)obj;

			foreach (object item in items)
				collection.Add((TItem)item);
		}
	}

	/// <summary>Converts values to and from the text of XML attributes, through registered or default type converters.</summary>
	public class AttributeValueParser
	{
		private readonly Dictionary<Type, TypeConverter> _converters = new Dictionary<Type, TypeConverter>();

		public void RegisterTypeConverter(Type type, TypeConverter converter)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			CoreUtilities.ValidateNotNull(converter, "converter");
			_converters[type] = converter;
		}

		/// <summary>Indicates whether values of the type are written as text.</summary>
		public bool CanConvert(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type == typeof(string) || type == typeof(DateTime) || this.GetConverter(type) != null;
		}

		public string ToString(object value)
		{
			CoreUtilities.ValidateNotNull(value, "value");

			if (value is string)
				return (string)value;

			if (value is DateTime)
				return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);

			TypeConverter converter = this.GetConverter(value.GetType());
			if (converter == null)
				throw new NotSupportedException("Values of type " + value.GetType().Name + " cannot be written as text.");

			return converter.ConvertToString(null, CultureInfo.InvariantCulture, value);
		}

		public object FromString(string text, Type type)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			type = Nullable.GetUnderlyingType(type) ?? type;

			if (type == typeof(string))
				return text;

			if (type == typeof(DateTime))
				return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);

			TypeConverter converter = this.GetConverter(type);
			if (converter == null)
				throw new NotSupportedException("Values of type " + type.Name + " cannot be read from text.");

			return converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
		}

		private TypeConverter GetConverter(Type type)
		{
			TypeConverter converter;
			if (_converters.TryGetValue(type, out converter))
				return converter;

			converter = TypeDescriptor.GetConverter(type);
			return converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)) ? converter : null;
		}
	}

	/// <summary>
	/// Writes objects to XML and reads them back through the serialization infos registered for their types. An object
	/// is an element named after its type; text-convertible property values are attributes, other property values are
	/// child elements named after the property holding the value's element; collection items follow as elements.
	/// </summary>
	public class ObjectSerializer
	{
		private readonly AttributeValueParser _parser;
		private readonly Dictionary<Type, ObjectSerializationInfo> _infos = new Dictionary<Type, ObjectSerializationInfo>();

		public ObjectSerializer(AttributeValueParser parser)
		{
			_parser = parser ?? new AttributeValueParser();
		}

		/// <summary>
		/// When true, the element of the root object is left out: its items and property elements are written as an
		/// XML fragment (text values as elements too).
		/// </summary>
		public bool ExcludeRootObjectTag { get; set; }

		public void RegisterInfo(Type type, ObjectSerializationInfo info)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			CoreUtilities.ValidateNotNull(info, "info");
			_infos[type] = info;
		}

		public void RegisterReflectionSerializationInfo(Type type)
		{
			this.RegisterInfo(type, new ReflectionSerializationInfo(type));
		}

		#region Serialize

		public string Serialize(object value)
		{
			CoreUtilities.ValidateNotNull(value, "value");

			var sb = new StringBuilder();
			var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };

			using (XmlWriter writer = XmlWriter.Create(sb, settings))
			{
				if (this.ExcludeRootObjectTag)
					this.WriteContent(writer, value, this.GetInfo(value.GetType()), true);
				else
					this.WriteObject(writer, value);
			}

			return sb.ToString();
		}

		private void WriteObject(XmlWriter writer, object value)
		{
			Type type = value.GetType();
			writer.WriteStartElement(GetElementName(type));
			this.WriteContent(writer, value, this.GetInfo(type), false);
			writer.WriteEndElement();
		}

		private void WriteContent(XmlWriter writer, object value, ObjectSerializationInfo info, bool textAsElements)
		{
			var complexValues = new List<KeyValuePair<string, object>>();

			foreach (KeyValuePair<string, object> pair in info.Serialize(value))
			{
				if (pair.Value == null)
					continue;

				if (!_parser.CanConvert(pair.Value.GetType()))
					complexValues.Add(pair);
				else if (textAsElements)
					writer.WriteElementString(pair.Key, _parser.ToString(pair.Value));
				else
					writer.WriteAttributeString(pair.Key, _parser.ToString(pair.Value));
			}

			foreach (KeyValuePair<string, object> pair in complexValues)
			{
				writer.WriteStartElement(pair.Key);
				this.WriteObject(writer, pair.Value);
				writer.WriteEndElement();
			}

			IEnumerable items = info.GetItems(value);
			if (items != null)
			{
				foreach (object item in items)
				{
					if (item != null)
						this.WriteObject(writer, item);
				}
			}
		}

		#endregion // Serialize

		#region Deserialize

		public object Deserialize(string xml, Type type)
		{
			CoreUtilities.ValidateNotNull(xml, "xml");
			CoreUtilities.ValidateNotNull(type, "type");

			var document = new XmlDocument();

			if (this.ExcludeRootObjectTag)
			{
				document.LoadXml("<root>" + xml + "</root>");
				return this.ReadContent(document.DocumentElement, this.GetInfo(type));
			}

			document.LoadXml(xml);
			return this.ReadObject(document.DocumentElement, type);
		}

		private object ReadObject(XmlElement element, Type expectedType)
		{
			Type type = this.ResolveType(element.LocalName, expectedType);
			return this.ReadContent(element, this.GetInfo(type));
		}

		private object ReadContent(XmlElement element, ObjectSerializationInfo info)
		{
			var properties = info.SerializedProperties.ToDictionary(p => p.Name);
			var values = new Dictionary<string, object>();
			List<object> items = null;
			PropertySerializationInfo property;

			foreach (XmlAttribute attribute in element.Attributes)
			{
				if (properties.TryGetValue(attribute.LocalName, out property))
					values[property.Name] = _parser.FromString(attribute.Value, property.Type);
			}

			foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
			{
				if (properties.TryGetValue(child.LocalName, out property))
				{
					XmlElement valueElement = child.ChildNodes.OfType<XmlElement>().FirstOrDefault();

					values[property.Name] = valueElement != null
						? this.ReadObject(valueElement, property.Type)
						: _parser.FromString(child.InnerText, property.Type);
				}
				else if (info.ItemType != null)
				{
					(items = items ?? new List<object>()).Add(this.ReadObject(child, info.ItemType));
				}
			}

			object result = info.Deserialize(values);

			if (items != null)
				info.AddItems(result, items);

			return result;
		}

		/// <summary>The expected type when the element is named after it, otherwise a registered type of that name deriving from it.</summary>
		private Type ResolveType(string elementName, Type expectedType)
		{
			if (GetElementName(expectedType) == elementName)
				return expectedType;

			Type match = _infos.Keys.FirstOrDefault(t => GetElementName(t) == elementName && expectedType.IsAssignableFrom(t));
			if (match == null)
				throw new XmlException("The element '" + elementName + "' does not name a type that can be read as " + expectedType.Name + ".");

			return match;
		}

		#endregion // Deserialize

		private ObjectSerializationInfo GetInfo(Type type)
		{
			ObjectSerializationInfo info;
			if (!_infos.TryGetValue(type, out info))
				throw new InvalidOperationException("No serialization info is registered for type " + type.FullName + ".");

			return info;
		}

		private static string GetElementName(Type type)
		{
			string name = type.Name;
			int index = name.IndexOf('`');
			return index < 0 ? name : name.Substring(0, index);
		}
	}
}

namespace Infragistics
{
	using Infragistics.Collections;

	/// <summary>
	/// Converts the XML text held by a data field to an object of the given type (Convert) and an object back to XML
	/// (ConvertBack), through an <see cref="ObjectSerializer"/>.
	/// </summary>
	public class XmlDeserializerConverter : IValueConverter
	{
		private readonly Type _type;
		private readonly ObjectSerializer _serializer;

		public XmlDeserializerConverter(Type type, ObjectSerializer serializer)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			CoreUtilities.ValidateNotNull(serializer, "serializer");
			_type = type;
			_serializer = serializer;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string xml = value as string;
			if (xml == null)
				return value;

			return xml.Trim().Length == 0 ? null : _serializer.Deserialize(xml, _type);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || (targetType != null && targetType != typeof(string) && targetType.IsInstanceOfType(value)))
				return value;

			return _serializer.Serialize(value);
		}
	}

	/// <summary>Names the dependency property of another type that an object of the marked type is the value of.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class DependencyPropertyTargetTypeAttribute : Attribute
	{
		public DependencyPropertyTargetTypeAttribute(Type targetType, string propertyName)
		{
		}
	}
}
