/*
 * XML format of the document model: one plain format, written and read by reflection (XmlPersistence).
 *
 * - Every object is one element named after its class (a nested class: "Outer.Inner"), in the namespace
 *   garlario.at.schema.documents. Elements are read back by local name, so files without the namespace load too.
 * - Persisted are the public properties with a getter and a setter (the setter of any visibility), plus the
 *   get-only properties whose value is a list, a dictionary or an object of this assembly (filled in place on load).
 *   Inherited properties come first, then each class's own in declaration order. [NotPersisted] leaves a property
 *   out (views of other data, aliases, back references).
 * - A property of a simple type (string, bool, numbers, enums, DateTime, TimeSpan, Color, Guid, Nullable of these)
 *   is an attribute named like the property; the property ID is written as the attribute "id". null (and an empty
 *   Color) is left out. Values are culture invariant: enums by name (read case-insensitively, so every alias loads),
 *   DateTime in round-trip form, TimeSpan as [-][d.]hh:mm:ss[.fffffff], Color as its name or #AARRGGBB.
 * - Any other property is a child element named like the property that holds the value:
 *     object:     <Prop><ClassName ... /></Prop>
 *     list/array: <Prop><ClassName ... /><ClassName ... /></Prop>      (simple items: <TypeName>text</TypeName>)
 *     dictionary: <Prop><Item Key="k" Value="v" /></Prop>             (object values: <Item Key="k"><ClassName/></Item>;
 *                 a simple value of an object-typed dictionary also carries Type="System.Int32" etc.)
 * - Loading creates each object with its parameterless constructor (it may be private); the class is found by element
 *   name among the public classes of this assembly. Unknown elements or attributes and values that do not parse raise an
 *   XmlException naming them.
 *
 * Example:
 * <GarlarioFile FileFormat="Garlario.At.Measurement" FileVersion="1.0" xmlns="garlario.at.schema.documents">
 *   <GarlarioFileInfo><FileInfo InfoCreatedFrom="user" InfoCreatedAt="2024-01-31T10:00:00" /></GarlarioFileInfo>
 *   <DocumentContent>
 *     <GarlarioMeasurement id="1"><Actions><Shaking id="2" Mode="Linear" Time="00:00:10" /></Actions></GarlarioMeasurement>
 *   </DocumentContent>
 * </GarlarioFile>
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Leaves a public property out of the XML form of its object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NotPersistedAttribute : Attribute
	{
	}

	/// <summary>
	/// Writes and reads every document object in the format described at the top of this file.
	/// </summary>
	public static class XmlPersistence
	{
		/// <summary>
		/// Namespace of every element written.
		/// </summary>
		public const string Namespace = "garlario.at.schema.documents";

		private const string ITEM = "Item";
		private static readonly Dictionary<string, Type> s_oTypes = new Dictionary<string, Type>();
		private static readonly Dictionary<Type, List<PropertyInfo>> s_oProperties = new Dictionary<Type, List<PropertyInfo>>();

		static XmlPersistence()
		{
			foreach (Type oType in typeof(XmlPersistence).Assembly.GetTypes())
			{
				if (oType.IsClass && !oType.IsAbstract && !oType.IsGenericTypeDefinition && IsVisible(oType)
					&& !typeof(Attribute).IsAssignableFrom(oType)
					&& oType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					string sName = ElementName(oType);
					if (s_oTypes.ContainsKey(sName))
					{
						throw new InvalidOperationException("Two document classes share the element name " + sName);
					}
					s_oTypes.Add(sName, oType);
				}
			}
		}

		/// <summary>
		/// Creates the element of an object (through doc, so that doc can append it).
		/// </summary>
		public static XmlNode Write(object obj, Document doc)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			Type oType = obj.GetType();
			string sName = ElementName(oType);
			Type oRegistered;
			if (!s_oTypes.TryGetValue(sName, out oRegistered) || oRegistered != oType)
			{
				throw new NotSupportedException("Objects of type " + oType.FullName + " cannot be written as XML");
			}

			XmlNode oNode = doc.CreateXmlNode(sName, Namespace);
			foreach (PropertyInfo oProperty in GetProperties(oType))
			{
				object oValue = oProperty.GetValue(obj, null);
				if (oValue == null || (oValue is Color && ((Color) oValue).IsEmpty))
				{
					continue;
				}
				if (IsSimple(oProperty.PropertyType))
				{
					oNode.Attributes.Append(doc.CreateXmlAttribute(AttributeName(oProperty), ToText(oValue)));
				}
				else
				{
					XmlNode oChild = doc.CreateXmlNode(oProperty.Name, Namespace);
					WriteValue(oChild, oValue, oProperty.PropertyType, doc);
					oNode.AppendChild(oChild);
				}
			}
			return oNode;
		}

		/// <summary>
		/// Creates the object an element describes.
		/// </summary>
		public static object Read(XmlNode node)
		{
			Type oType;
			if (!s_oTypes.TryGetValue(node.LocalName, out oType))
			{
				throw new XmlException("Unknown document element <" + node.LocalName + ">");
			}
			object oObject = Activator.CreateInstance(oType, true);
			ReadInto(oObject, node);
			return oObject;
		}

		/// <summary>
		/// Sets the properties of an existing object from its element.
		/// </summary>
		public static void ReadInto(object obj, XmlNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			if (node is XmlDocument)
			{
				node = ((XmlDocument) node).DocumentElement;
			}
			Type oType = obj.GetType();
			if (node == null || node.LocalName != ElementName(oType))
			{
				throw new XmlException(string.Format("Element <{0}> does not describe a {1}", node == null ? "" : node.LocalName, ElementName(oType)));
			}
			List<PropertyInfo> oProperties = GetProperties(oType);

			foreach (XmlAttribute oAttribute in node.Attributes)
			{
				if (oAttribute.Name == "xmlns" || oAttribute.Prefix == "xmlns" || oAttribute.Prefix == "xml")
				{
					continue;
				}
				PropertyInfo oProperty = oProperties.Find(p => IsSimple(p.PropertyType) && AttributeName(p) == oAttribute.LocalName);
				if (oProperty == null)
				{
					throw new XmlException(string.Format("Unknown attribute {0} of <{1}>", oAttribute.Name, node.LocalName));
				}
				Set(obj, oProperty, FromText(oAttribute.Value, oProperty.PropertyType, node.LocalName + "." + oAttribute.Name));
			}

			foreach (XmlNode oChild in node.ChildNodes)
			{
				if (oChild.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				PropertyInfo oProperty = oProperties.Find(p => !IsSimple(p.PropertyType) && p.Name == oChild.LocalName);
				if (oProperty == null)
				{
					throw new XmlException(string.Format("Unknown element <{0}> in <{1}>", oChild.LocalName, node.LocalName));
				}
				ReadProperty(obj, oProperty, oChild);
			}
		}

		private static void WriteValue(XmlNode container, object value, Type declaredType, Document doc)
		{
			if (value is IDictionary)
			{
				Type oValueType = GetDictionaryTypes(value.GetType())[1];
				foreach (DictionaryEntry oEntry in (IDictionary) value)
				{
					XmlNode oItem = doc.CreateXmlNode(ITEM, Namespace);
					oItem.Attributes.Append(doc.CreateXmlAttribute("Key", ToText(oEntry.Key)));
					if (oEntry.Value != null && IsSimple(oEntry.Value.GetType()))
					{
						if (!IsSimple(oValueType))
						{
							oItem.Attributes.Append(doc.CreateXmlAttribute("Type", oEntry.Value.GetType().FullName));
						}
						oItem.Attributes.Append(doc.CreateXmlAttribute("Value", ToText(oEntry.Value)));
					}
					else if (oEntry.Value != null)
					{
						oItem.AppendChild(Write(oEntry.Value, doc));
					}
					container.AppendChild(oItem);
				}
			}
			else if (value is IList)
			{
				foreach (object oItem in (IList) value)
				{
					if (oItem == null)
					{
						continue;
					}
					if (IsSimple(oItem.GetType()))
					{
						XmlNode oValueNode = doc.CreateXmlNode(oItem.GetType().Name, Namespace);
						oValueNode.InnerText = ToText(oItem);
						container.AppendChild(oValueNode);
					}
					else
					{
						container.AppendChild(Write(oItem, doc));
					}
				}
			}
			else
			{
				container.AppendChild(Write(value, doc));
			}
		}

		private static void ReadProperty(object obj, PropertyInfo property, XmlNode node)
		{
			Type oType = property.PropertyType;
			object oCurrent = property.GetValue(obj, null);
			string sWhere = ElementName(obj.GetType()) + "." + property.Name;

			if (typeof(IDictionary).IsAssignableFrom(oType) || oCurrent is IDictionary)
			{
				IDictionary oDictionary = oCurrent as IDictionary;
				if (oDictionary == null)
				{
					oDictionary = (IDictionary) Activator.CreateInstance(oType);
					Set(obj, property, oDictionary);
				}
				oDictionary.Clear();
				Type[] oTypes = GetDictionaryTypes(oDictionary.GetType());
				foreach (XmlNode oItem in Elements(node))
				{
					XmlAttribute oKey = oItem.Attributes["Key"];
					if (oItem.LocalName != ITEM || oKey == null)
					{
						throw new XmlException("Expected <Item Key=...> in " + sWhere);
					}
					object oValue = null;
					XmlAttribute oValueText = oItem.Attributes["Value"];
					if (oValueText != null)
					{
						Type oValueType = oTypes[1];
						XmlAttribute oTypeName = oItem.Attributes["Type"];
						if (oTypeName != null)
						{
							oValueType = Type.GetType(oTypeName.Value) ?? typeof(XmlPersistence).Assembly.GetType(oTypeName.Value);
							if (oValueType == null)
							{
								throw new XmlException("Unknown value type " + oTypeName.Value + " in " + sWhere);
							}
						}
						oValue = FromText(oValueText.Value, oValueType, sWhere);
					}
					else
					{
						foreach (XmlNode oValueNode in Elements(oItem))
						{
							oValue = ReadItem(oValueNode, oTypes[1], sWhere);
						}
					}
					oDictionary[FromText(oKey.Value, oTypes[0], sWhere)] = oValue;
				}
			}
			else if (oType.IsArray)
			{
				ArrayList oItems = new ArrayList();
				foreach (XmlNode oItem in Elements(node))
				{
					oItems.Add(ReadItem(oItem, oType.GetElementType(), sWhere));
				}
				Set(obj, property, oItems.ToArray(oType.GetElementType()));
			}
			else if (typeof(IList).IsAssignableFrom(oType) || oCurrent is IList)
			{
				IList oList = oCurrent as IList;
				if (oList == null)
				{
					oList = (IList) Activator.CreateInstance(oType.IsInterface ? typeof(ArrayList) : oType);
					Set(obj, property, oList);
				}
				oList.Clear();
				Type oItemType = GetItemType(oList.GetType());
				foreach (XmlNode oItem in Elements(node))
				{
					oList.Add(ReadItem(oItem, oItemType, sWhere));
				}
			}
			else
			{
				XmlNode oValueNode = null;
				foreach (XmlNode oItem in Elements(node))
				{
					oValueNode = oItem;
				}
				if (oValueNode == null)
				{
					throw new XmlException("Empty element " + sWhere);
				}
				if (property.GetSetMethod(true) == null && oCurrent != null)
				{
					ReadInto(oCurrent, oValueNode);
				}
				else
				{
					Set(obj, property, ReadItem(oValueNode, oType, sWhere));
				}
			}
		}

		private static object ReadItem(XmlNode node, Type type, string where)
		{
			if (IsSimple(type))
			{
				return FromText(node.InnerText, type, where);
			}
			object oValue = Read(node);
			if (!type.IsInstanceOfType(oValue))
			{
				throw new XmlException(string.Format("<{0}> does not fit {1}", node.LocalName, where));
			}
			return oValue;
		}

		private static void Set(object obj, PropertyInfo property, object value)
		{
			MethodInfo oSetter = property.GetSetMethod(true);
			if (oSetter == null)
			{
				throw new XmlException("Cannot set " + ElementName(obj.GetType()) + "." + property.Name);
			}
			oSetter.Invoke(obj, new object[] { value });
		}

		private static IEnumerable<XmlNode> Elements(XmlNode node)
		{
			foreach (XmlNode oChild in node.ChildNodes)
			{
				if (oChild.NodeType == XmlNodeType.Element)
				{
					yield return oChild;
				}
			}
		}

		private static List<PropertyInfo> GetProperties(Type type)
		{
			lock (s_oProperties)
			{
				List<PropertyInfo> oList;
				if (!s_oProperties.TryGetValue(type, out oList))
				{
					oList = new List<PropertyInfo>();
					if (type.BaseType != null && type.BaseType != typeof(object))
					{
						oList.AddRange(GetProperties(type.BaseType));
					}
					List<PropertyInfo> oOwn = new List<PropertyInfo>(type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
					oOwn.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
					foreach (PropertyInfo oProperty in oOwn)
					{
						if (oProperty.GetIndexParameters().Length == 0 && oProperty.GetGetMethod() != null
							&& !oProperty.IsDefined(typeof(NotPersistedAttribute), true)
							&& !oList.Exists(p => p.Name == oProperty.Name)
							&& (oProperty.GetSetMethod(true) != null || IsContainerOrDocument(oProperty.PropertyType)))
						{
							oList.Add(oProperty);
						}
					}
					s_oProperties[type] = oList;
				}
				return oList;
			}
		}

		private static bool IsContainerOrDocument(Type type)
		{
			return typeof(IList).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type)
				|| (type.IsClass && type.Assembly == typeof(XmlPersistence).Assembly);
		}

		private static Type GetItemType(Type listType)
		{
			foreach (Type oInterface in listType.GetInterfaces())
			{
				if (oInterface.IsGenericType && oInterface.GetGenericTypeDefinition() == typeof(IList<>))
				{
					return oInterface.GetGenericArguments()[0];
				}
			}
			return typeof(object);
		}

		private static Type[] GetDictionaryTypes(Type dictionaryType)
		{
			foreach (Type oInterface in dictionaryType.GetInterfaces())
			{
				if (oInterface.IsGenericType && oInterface.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				{
					return oInterface.GetGenericArguments();
				}
			}
			return new Type[] { typeof(string), typeof(object) };
		}

		private static bool IsVisible(Type type)
		{
			return type.IsPublic || (type.IsNestedPublic && IsVisible(type.DeclaringType));
		}

		private static string ElementName(Type type)
		{
			return type.IsNested ? ElementName(type.DeclaringType) + "." + type.Name : type.Name;
		}

		private static string AttributeName(PropertyInfo property)
		{
			return property.Name == "ID" ? "id" : property.Name;
		}

		private static bool IsSimple(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
				|| type == typeof(TimeSpan) || type == typeof(Color) || type == typeof(Guid);
		}

		private static string ToText(object value)
		{
			if (value is bool)
			{
				return (bool) value ? "true" : "false";
			}
			if (value is DateTime)
			{
				return XmlConvert.ToString((DateTime) value, XmlDateTimeSerializationMode.RoundtripKind);
			}
			if (value is TimeSpan)
			{
				return ((TimeSpan) value).ToString("c", CultureInfo.InvariantCulture);
			}
			if (value is Color)
			{
				Color oColor = (Color) value;
				return oColor.IsNamedColor ? oColor.Name : "#" + oColor.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
			}
			if (value is double)
			{
				return ((double) value).ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is float)
			{
				return ((float) value).ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is IFormattable && !(value is Enum))
			{
				return ((IFormattable) value).ToString(null, CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}

		private static object FromText(string text, Type type, string where)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				if (type == typeof(string))
				{
					return text;
				}
				if (type.IsEnum)
				{
					return Enum.Parse(type, text, true);
				}
				if (type == typeof(bool))
				{
					return bool.Parse(text);
				}
				if (type == typeof(DateTime))
				{
					return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
				}
				if (type == typeof(TimeSpan))
				{
					return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
				}
				if (type == typeof(Color))
				{
					return text.StartsWith("#") ? Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture)) : Color.FromName(text);
				}
				if (type == typeof(Guid))
				{
					return new Guid(text);
				}
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is InvalidCastException)
			{
				throw new XmlException(string.Format("Invalid value \"{0}\" for {1}", text, where), e);
			}
		}
	}
}
