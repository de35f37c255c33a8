using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Garlario.At.Common.Xml
{
	public class Document
	{

		private XmlDocument m_oXmlDoc;
		private Collection<string> m_oErrors;
		private Collection<string> m_oWarnings;

		/// <summary>
		/// Result of the validate xml procedure.
		/// </summary>
		public enum XmlValidationResult { Valid = 0, ErrorsExists = 1, WarningsExists };

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <remarks></remarks>
		public Document()
		{
			m_oErrors = new Collection<string>();
			m_oWarnings = new Collection<string>();

			m_oXmlDoc = new XmlDocument();
			if (m_oXmlDoc == null)
			{
				throw new NullReferenceException("XmlDocument object is null");
			}
			// With the resolver set to null, loading a document never fetches external DTDs or
			// entities.
			m_oXmlDoc.XmlResolver = null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Sets or gets the current xml document.
		/// </summary>
		protected XmlDocument XmlDoc
		{
			get { return m_oXmlDoc; }
			set { m_oXmlDoc = value; }
		}

		/// <summary>
		/// Gets the collection of error produced on the validation.
		/// </summary>
		public Collection<string> Errors
		{
			get { return m_oErrors; }
		}

		/// <summary>
		/// Gets the collection of warnings produced on the validation.
		/// </summary>
		public Collection<string> Warnings
		{
			get { return m_oWarnings; }
		}

		/// <summary>
		/// Gets the current xml document.
		/// </summary>
		public XmlNode RootNode
		{
			get { return m_oXmlDoc.DocumentElement; }
		}

		#endregion

		#region Methods
		/// <summary>
		/// Appends the node to the xml document.
		/// </summary>
		/// <param name="node">The xml node to append.</param>
		public void AddXmlNode(XmlNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			m_oXmlDoc.AppendChild(node);
		}

		/// <summary>
		/// Imports to this XmlDocument a node from another document
		/// </summary>
		/// <param name="node">The node to import</param>
		/// <param name="deep">If true performs a deep clone, otherwise performs a shallow clone.</param>
		/// <returns></returns>
		public XmlNode ImportNode(XmlNode node, bool deep)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			return m_oXmlDoc.ImportNode(node, deep);
		}

		/// <summary>
		/// Writes an XML declaration with the specified xml version, encoding and standalone value.
		/// </summary>
		/// <param name="version">XmlDeclaration.Version property.</param>
		/// <param name="encoding">XmlDeclaration.Encoding property.</param>
		/// <param name="standalone">XmlDeclaration.Standalone property.</param>
		/// <remarks>If a declaration already exists, the declaration will replace it. 
		/// Otherwise the declaration will be inserted before the first node of the document.</remarks>
		public void WriteStartElement(string version, string encoding, string standalone)
		{
			WriteStartElement(m_oXmlDoc.CreateXmlDeclaration(version, encoding, standalone));
		}

		/// <summary>
		/// Writes an XML declaration with the specified xml declaration.
		/// </summary>
		/// <param name="xmlDeclaration">XmlDeclaration property.</param>
		/// <remarks>If a declaration already exists, the declaration will replace it. 
		/// Otherwise the declaration will be inserted before the first node of the document.</remarks>
		public void WriteStartElement(XmlDeclaration xmlDeclaration)
		{
			// The declaration is always inserted before the current first child. An existing
			// declaration is not removed here.
			if (m_oXmlDoc.HasChildNodes)
			{
				XmlNode xmlNode = m_oXmlDoc.FirstChild;
				m_oXmlDoc.InsertBefore(xmlDeclaration, xmlNode);
			}
			else
			{
				m_oXmlDoc.AppendChild(xmlDeclaration);
			}
		}

		/// <summary>
		/// Writes an standard XML declaration with the  xml object values.
		/// </summary>
		/// <remarks>If a declaration already exists, the declaration will replace it. 
		/// Otherwise the declaration will be inserted before the first node of the document.</remarks>
		public void WriteStartElement()
		{
			WriteStartElement(m_oXmlDoc.CreateXmlDeclaration("1.0", "UTF-8", String.Empty));
		}

		/// <summary>
		/// Creates an XmlAttribute with the specified name and value.
		/// </summary>
		/// <param name="name">Name of the attribute.</param>
		/// <param name="value">Value for the attribute.</param>
		/// <returns>New XmlAttribute object.</returns>
		public XmlAttribute CreateXmlAttribute(string name, string value)
		{
			XmlAttribute attribute = m_oXmlDoc.CreateAttribute(name);
			attribute.Value = value;

			return attribute;
		}

		/// <summary>
		/// Creates an XmlAttribute with the specified Name, value, prefix and namespace URI.
		/// </summary>
		/// <param name="name">Name of the attribute.</param>
		/// <param name="value">Value for the attribute.</param>
		/// <param name="prefix">Prefix of the attribute.</param>
		/// <param name="namespaceURI">Namespace URI of the attribute.</param>
		/// <returns>New XmlAttribute object.</returns>
		public XmlAttribute CreateXmlAttribute(string name, string value, string prefix, string namespaceURI)
		{
			XmlAttribute attribute = m_oXmlDoc.CreateAttribute(prefix, name, namespaceURI);
			attribute.Value = value;

			return attribute;
		}

		/// <summary>
		/// Creates a XmlNode with the specified name.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.></param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlNode(string nodeName)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Element, nodeName, null);
			return node;
		}

		/// <summary>
		/// Creates a XmlNode with the specified name, namespace URI.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="namespaceURI">The namespace URI of the new node.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlNode(string nodeName, string namespaceURI)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(namespaceURI))
			{
				throw new ArgumentNullException("namespaceURI");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Element, nodeName, namespaceURI);

			return node;
		}

		/// <summary>
		/// Creates a XmlNode with the specified name, namespace URI and prefix.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="namespaceURI">The namespace URI of the new node.</param>
		/// <param name="prefix">The prefix of the qualified node name.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlNode(string nodeName, string namespaceURI, string prefix)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("namespaceURI");
			}

			if (string.IsNullOrEmpty(prefix))
			{
				throw new ArgumentNullException("prefix");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Element, prefix, nodeName, namespaceURI);

			return node;
		}

		/// <summary>
		/// Creates a name/value XmlNode with the specified name and text.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="nodeText">The text of the new node.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlNameValueNode(string nodeName, string nodeText)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(nodeText))
			{
				throw new ArgumentNullException("nodeText");
			}

			XmlElement node = m_oXmlDoc.CreateElement(nodeName);
			XmlText text = m_oXmlDoc.CreateTextNode(nodeText);
			node.AppendChild(text);

			return node;
		}

		/// <summary>
		/// Creates a name/value XmlNode with the specified name, text and namespace URI.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="nodeText">The text of the new node.</param>
		/// <param name="namespaceURI">The namespace URI of the new node.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlNameValueNode(string nodeName, string nodeText, string namespaceURI)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(nodeText))
			{
				throw new ArgumentNullException("nodeText");
			}

			if (string.IsNullOrEmpty(namespaceURI))
			{
				throw new ArgumentNullException("namespaceURI");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Element, nodeName, namespaceURI);
			XmlText text = m_oXmlDoc.CreateTextNode(nodeText);
			node.AppendChild(text);

			return node;
		}

		/// <summary>
		/// Creates a name/value XmlNode with the specified name, text, namespace URI and prefix.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="nodeText">The text of the new node.</param>
		/// <param name="namespaceURI">The namespace URI of the new node.</param>
		/// <param name="prefix">The prefix of the qualified node name.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlNameValueNode(string nodeName, string nodeText, string namespaceURI, string prefix)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(nodeText))
			{
				throw new ArgumentNullException("nodeText");
			}

			if (string.IsNullOrEmpty(namespaceURI))
			{
				throw new ArgumentNullException("namespaceURI");
			}

			if (string.IsNullOrEmpty(prefix))
			{
				throw new ArgumentNullException("prefix");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Element, prefix, nodeName, namespaceURI);
			XmlText text = m_oXmlDoc.CreateTextNode(nodeText);
			node.AppendChild(text);

			return node;
		}

		/// <summary>
		/// Creates a text XmlNode with the specified name.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlTextNode(string nodeName)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Text, nodeName, null);
			return node;
		}

		/// <summary>
		/// Creates a text XmlNode with the specified name and namespace URI.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="namespaceURI">The namespace URI of the new node.</param>
		/// <returns>New XmlNode object.</returns>
		public XmlNode CreateXmlTextNode(string nodeName, string namespaceURI)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(namespaceURI))
			{
				throw new ArgumentNullException("namespaceURI");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Text, nodeName, namespaceURI);
			return node;
		}

		/// <summary>
		/// Creates a text XmlNode with the specified name, namespace URI and prefix.
		/// </summary>
		/// <param name="nodeName">The qualified name of the new node.</param>
		/// <param name="namespaceURI">The namespace URI of the new node.</param>
		/// <param name="prefix">The prefix of the qualified node name.</param>
		/// <returns></returns>
		public XmlNode CreateXmlTextNode(string nodeName, string namespaceURI, string prefix)
		{
			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("nodeName");
			}

			if (string.IsNullOrEmpty(nodeName))
			{
				throw new ArgumentNullException("namespaceURI");
			}

			if (string.IsNullOrEmpty(prefix))
			{
				throw new ArgumentNullException("prefix");
			}

			XmlNode node = m_oXmlDoc.CreateNode(XmlNodeType.Text, prefix, nodeName, namespaceURI);
			return node;
		}

		/// <summary>
		/// Gets the current xml document as string.
		/// </summary>
		/// <returns>Xml document as string.</returns>
		public string XmlDocumentAsString()
		{
			return m_oXmlDoc.OuterXml;
		}

		/// <summary>
		/// Saves the current xml document.
		/// </summary>
		/// <param name="filename">File path.</param>
		public void Save(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				throw new ArgumentNullException("filename");
			}

			// Writes UTF-8 with a 4-space indent. The writer is not closed if WriteTo throws.
			XmlTextWriter writer = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;
			m_oXmlDoc.WriteTo(writer);
			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// Loads a Xml document.
		/// </summary>
		/// <param name="filename">File path.</param>
		public void Load(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				throw new ArgumentNullException("filename");
			}

			// Checked up front so a missing file fails with FileNotFoundException naming the path.
			if (!File.Exists(filename))
			{
				throw new FileNotFoundException(filename);
			}

			m_oXmlDoc.Load(filename);
		}

		/// <summary>
		/// Validates an Xml document against a schema and returns if the document is correct or not.
		/// </summary>
		/// <param name="xmlFilename">File path of the xml document.</param>
		/// <param name="schemaFilename">File path of the schema.</param>
		/// <returns>Result of the validation.</returns>
		public XmlValidationResult ValidateXmlDocument(string xmlFilename, string schemaFilename)
		{
			if (!File.Exists(xmlFilename))
			{
				throw new FileNotFoundException(xmlFilename);
			}

			if (!File.Exists(schemaFilename))
			{
				throw new FileNotFoundException();
			}

			// External resolution is turned off on the source reader as well as on the document.
			XmlTextReader reader = new XmlTextReader(xmlFilename);
			reader.XmlResolver = null;

			try
			{
				return ValidateXml(reader, schemaFilename);
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Validates an Xml document against a schema and returns if the document is correct or not.
		/// </summary>
		/// <param name="xmlDoc">Xml document.</param>
		/// <param name="schemaFilename">File path of the schema.</param>
		/// <returns>Result of the validation.</returns>
		public XmlValidationResult ValidateXmlDocument(XmlDocument xmlDoc, string schemaFilename)
		{
			if (!File.Exists(schemaFilename))
			{
				throw new FileNotFoundException(schemaFilename);
			}

			if (xmlDoc == null)
			{
				throw new ArgumentNullException("xmlDoc");
			}

			// The document is written to memory and read back, so validation runs on the
			// serialized text and not on the live node tree.
			MemoryStream memoryStream = new MemoryStream();
			xmlDoc.Save(memoryStream);
			memoryStream.Seek(0, SeekOrigin.Begin);
			XmlTextReader reader = new XmlTextReader(memoryStream);
			reader.XmlResolver = null;

			XmlValidationResult result;
			try
			{
				result = ValidateXml(reader, schemaFilename);
			}
			catch
			{
				throw;
			}
			finally
			{
				reader.Close();
				memoryStream.Close();
				memoryStream = null;
				reader = null;
			}

			return result;
		}

		/// <summary>
		/// Validates the current load Xml document against a schema and returns if the document is correct or not.
		/// </summary>
		/// <param name="schemaFilename">File path of the schema.</param>
		/// <returns>Result of the validation.</returns>
		public XmlValidationResult ValidateXmlDocument(string schemaFilename)
		{
			if (!File.Exists(schemaFilename))
			{
				throw new FileNotFoundException(schemaFilename);
			}

			// Validates the in-memory document, including unsaved changes, and not the file it was
			// loaded from.
			return ValidateXmlDocument(XmlDoc, schemaFilename);
		}

		/// <summary>
		/// Gets the xpath of the parent from the given child xpath. 
		/// Example of child xpath: 
		/// /ParentNode/Node1/Child/Node2
		/// Parent xpath path is: 
		/// /ParentNode/Node1/Child
		/// </summary>
		/// <param name="sChildPath">Xpath of the child.</param>
		/// <returns>Parent xpath of the child passed.</returns>
		public static string ParentXPath(string sChildPath)
		{
			StringBuilder sbBuilder = new StringBuilder();
			string[] strPathTodisect = sChildPath.Split('/');

			// Skips the last path segment. For "/A/B/C" the split gives "", "A", "B", "C"; the
			// loop skips the leading "", keeps "A", "B" and produces "/A/B".
			for (int i = 0; i < strPathTodisect.GetUpperBound(0); i++)
			{
				if (i == 0 && strPathTodisect[i].Length == 0)
				{
					continue;
				}
				sbBuilder.Append('/');
				sbBuilder.Append(strPathTodisect[i]);
			}

			return sbBuilder.ToString();
		}

		/// <summary>
		/// Validates the xml document against his schema.
		/// </summary>
		/// <param name="reader">Xml reader object.</param>
		/// <param name="schemaFilename">File path of the schema.</param>
		/// <returns>Result of the validation.</returns>
		private XmlValidationResult ValidateXml(XmlTextReader reader, string schemaFilename)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (string.IsNullOrEmpty(schemaFilename))
			{
				throw new ArgumentNullException("schemaFilename");
			}

			if (!File.Exists(schemaFilename))
			{
				throw new FileNotFoundException(schemaFilename);
			}

			// Errors and warnings are cleared on every validation, so the collections reflect only
			// the latest run.
			m_oErrors.Clear();
			m_oWarnings.Clear();

			XmlSchemaSet schemaSet = new XmlSchemaSet();
			schemaSet.Add(null, schemaFilename);

			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			settings.Schemas = schemaSet;
			settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

			// Wrapping the reader applies schema validation while it is read. Reading to the end
			// triggers all callbacks.
			XmlReader validator = XmlReader.Create(reader, settings);

			try
			{
				while (validator.Read()) { }
			}
			catch (XmlException e)
			{
				m_oErrors.Add(e.Message);
			}

			// Errors take priority over warnings when both exist.
			if (m_oErrors.Count > 0)
			{
				return XmlValidationResult.ErrorsExists;
			}
			else if (m_oWarnings.Count > 0)
			{
				return XmlValidationResult.WarningsExists;
			}
			else
			{
				return XmlValidationResult.Valid;
			}
		}

		/// <summary>
		/// Callback function for the validation process.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="args">Event argument.</param>
		private void ValidationCallBack(object sender, ValidationEventArgs args)
		{
			// Every severity other than Error is recorded as a warning.
			if (args.Severity == XmlSeverityType.Error)
			{
				m_oErrors.Add(args.Message);
			}
			else
			{
				m_oWarnings.Add(args.Message);
			}
		}

		#endregion
	}
}
