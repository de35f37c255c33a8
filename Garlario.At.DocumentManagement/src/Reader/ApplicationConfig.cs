/*
 * Converts the chosen NanoQuant application and its NqConfig sample and marker configurations to
 * and from XML. ApplicationConfig writes a type attribute and one ConcentrationParameters child
 * per configuration, passing each NqConfig through CommonToDoc first. Reading parses the type and
 * builds a ConcentrationParameters from each element child. ConcentrationParameters checks element
 * and attribute names while reading and throws XmlException on a mismatch. It writes its
 * coefficients in a fixed order and formats and parses numbers with the invariant culture, so the
 * text does not depend on the machine's locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Garlario.At.Common;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// The NanoQuant application chosen by the user: its type and its sample / marker configurations.
	/// XML: &lt;ApplicationConfig type=".."&gt; with one ConcentrationParameters element per configuration.
	/// </summary>
	public class ApplicationConfig : IXmlSupport
	{
		private const string ELEMENT = "ApplicationConfig";

		public ApplicationConfig()
		{
			// Starts with an empty array so GetXmlNode and Clone work before any configuration is
			// assigned.
			Configs = new NqConfig[0];
		}

		public ApplicationConfig(XmlNode node) : this()
		{
			SetXmlNode(node);
		}

		public NqType Type { get; set; }

		public NqConfig[] Configs { get; set; }

		public ApplicationConfig Clone()
		{
			ApplicationConfig oClone = new ApplicationConfig();
			oClone.Type = Type;
			// The clone gets a new array of new ConcentrationParameters objects. Each keeps only
			// the coefficients whose values appear in GetCoefficients' order.
			oClone.Configs = Array.ConvertAll<NqConfig, NqConfig>(Configs, ConcentrationParameters.CommonToDoc);
			return oClone;
		}

		public XmlNode GetXmlNode(Document xmlHandler)
		{
			XmlNode oNode = xmlHandler.CreateXmlNode(ELEMENT, XmlPersistence.Namespace);
			oNode.Attributes.Append(xmlHandler.CreateXmlAttribute("type", Type.ToString()));
			foreach (NqConfig oConfig in Configs)
			{
				oNode.AppendChild(ConcentrationParameters.CommonToDoc(oConfig).GetXmlNode(xmlHandler));
			}
			return oNode;
		}

		public void SetXmlNode(XmlNode node)
		{
			// Both the element name and the type attribute must be present before anything is
			// parsed.
			if (node.LocalName != ELEMENT || node.Attributes["type"] == null)
			{
				throw new XmlException("Element <" + node.LocalName + "> is no " + ELEMENT);
			}
			// Parsing ignores case, so "sampletype" matches too; an unknown name makes Enum.Parse
			// throw ArgumentException.
			Type = (NqType) Enum.Parse(typeof(NqType), node.Attributes["type"].Value, true);
			List<NqConfig> oConfigs = new List<NqConfig>();
			foreach (XmlNode oChild in node.ChildNodes)
			{
				if (oChild.NodeType == XmlNodeType.Element)
				{
					// Any element child is accepted here; one with another name makes ReadType
					// throw XmlException. Comments and whitespace nodes are skipped.
					oConfigs.Add(new ConcentrationParameters(oChild));
				}
			}
			Configs = oConfigs.ToArray();
		}
	}

	/// <summary>
	/// A NanoQuant sample or marker configuration in its XML form:
	/// &lt;ConcentrationParameters type="SampleType" name="dsDNA" xmlns="garlario.at.schema.documents"&gt;
	/// &lt;ExtinctionCoefficient wavelength="2600" absorbance="50"/&gt;... (samples: Abs1, Abs2, AbsRef; markers: Dye1 first).
	/// </summary>
	public class ConcentrationParameters : NqConfig
	{
		private const string ELEMENT = "ConcentrationParameters";
		private const string COEFFICIENT = "ExtinctionCoefficient";

		/// <summary>
		/// Arguments are evaluated left to right, so a missing name attribute is reported before a
		/// wrong element name.
		/// </summary>
		public ConcentrationParameters(XmlNode node)
			: base(ReadAttribute(node, "name"), ReadType(node), ReadCoefficients(node))
		{
		}

		private ConcentrationParameters(NqConfig config)
			: base(config.Name, config.Type, GetCoefficients(config))
		{
		}

		/// <summary>
		/// Copies a configuration.
		/// </summary>
		public static ConcentrationParameters CommonToDoc(NqConfig config)
		{
			return new ConcentrationParameters(config);
		}

		public XmlNode GetXmlNode(Document xmlHandler)
		{
			XmlNode oNode = xmlHandler.CreateXmlNode(ELEMENT, XmlPersistence.Namespace);
			// By its own name: Mono's ToString of this [Flags] value is not its name.
			oNode.Attributes.Append(xmlHandler.CreateXmlAttribute("type", Enum.GetName(typeof(NqConfigType), Type) ?? Type.ToString()));
			oNode.Attributes.Append(xmlHandler.CreateXmlAttribute("name", Name));
			foreach (NqExtinctionCoefficient oCoefficient in GetCoefficients(this))
			{
				XmlNode oChild = xmlHandler.CreateXmlNode(COEFFICIENT, XmlPersistence.Namespace);
				oChild.Attributes.Append(xmlHandler.CreateXmlAttribute("wavelength", oCoefficient.Wavelength.ToString(CultureInfo.InvariantCulture)));
				// The "R" format writes a text that parses back to the same float, e.g. 50 is
				// written as "50".
				oChild.Attributes.Append(xmlHandler.CreateXmlAttribute("absorbance", oCoefficient.Absorbtion.ToString("R", CultureInfo.InvariantCulture)));
				oNode.AppendChild(oChild);
			}
			return oNode;
		}

		private static NqExtinctionCoefficient[] GetCoefficients(NqConfig config)
		{
			// Sample types write Abs1, Abs2, AbsRef; any other type puts Dye1 first. Missing keys
			// are skipped, so a sample with only Abs1 and AbsRef yields two coefficients; keys
			// outside the list are never written.
			NqValue[] arrOrder = config.Type == NqConfigType.SampleType
				? new NqValue[] { NqValue.Abs1, NqValue.Abs2, NqValue.AbsRef }
				: new NqValue[] { NqValue.Dye1, NqValue.Abs1, NqValue.Abs2, NqValue.AbsRef };
			List<NqExtinctionCoefficient> oList = new List<NqExtinctionCoefficient>();
			List<NqValue> oKeys = new List<NqValue>(config.Keys);
			foreach (NqValue eValue in arrOrder)
			{
				if (oKeys.Contains(eValue))
				{
					oList.Add(config[eValue]);
				}
			}
			return oList.ToArray();
		}

		private static string ReadAttribute(XmlNode node, string name)
		{
			if (node.Attributes[name] == null)
			{
				throw new XmlException("<" + node.LocalName + "> without the attribute " + name);
			}
			return node.Attributes[name].Value;
		}

		private static NqConfigType ReadType(XmlNode node)
		{
			if (node.LocalName != ELEMENT)
			{
				throw new XmlException("Element <" + node.LocalName + "> is no " + ELEMENT);
			}
			return (NqConfigType) Enum.Parse(typeof(NqConfigType), ReadAttribute(node, "type"), true);
		}

		private static NqExtinctionCoefficient[] ReadCoefficients(XmlNode node)
		{
			List<NqExtinctionCoefficient> oList = new List<NqExtinctionCoefficient>();
			foreach (XmlNode oChild in node.ChildNodes)
			{
				// Child elements with other names are ignored. The wavelength must be integer
				// text: "2600.5" makes int.Parse throw FormatException.
				if (oChild.NodeType == XmlNodeType.Element && oChild.LocalName == COEFFICIENT)
				{
					oList.Add(new NqExtinctionCoefficient(
						int.Parse(ReadAttribute(oChild, "wavelength"), CultureInfo.InvariantCulture),
						float.Parse(ReadAttribute(oChild, "absorbance"), CultureInfo.InvariantCulture)));
				}
			}
			return oList.ToArray();
		}
	}
}
