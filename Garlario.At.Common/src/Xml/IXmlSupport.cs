/*
 * Three interfaces let a type write itself into XML nodes through a Document handler and read
 * itself back from a node.
 */
using System.Xml;

namespace Garlario.At.Common.Xml
{
	public interface IXmlSupport
	{
		XmlNode GetXmlNode(Document xmlHandler);

		void SetXmlNode(XmlNode node);
	}

	public interface IXmlAttributeSupport
	{
		void SetAttributes(XmlNode node, Document xmlHandler);

		void GetAttributes(XmlNode node);
	}

	public interface IXmlChildNodesSupport
	{
		void SetChildNodes(XmlNode node, Document xmlHandler);

		void GetChildNodes(XmlNode node);
	}
}
