using System.Collections;
using System.Xml;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Root of every document file: the header (format, version, file info) and the content object
	/// (GarlarioMeasurement, GarlarioPlateDefinition, GarlarioReaderDefinition, GarlarioSimulatorDefinition, ...).
	/// </summary>
	public class GarlarioFile : IXmlSupport
	{
		private string m_sFileFormat;
		private string m_sFileVersion;
		private FileInfo m_oGarlarioFileInfo;
		private object m_oDocumentContent;

		/// <summary>
		/// Format name of the content, e.g. "Garlario.At.Measurement".
		/// </summary>
		public string FileFormat
		{
			get { return m_sFileFormat; }
			set { m_sFileFormat = value; }
		}

		/// <summary>
		/// Version of the file.
		/// </summary>
		public string FileVersion
		{
			get { return m_sFileVersion; }
			set { m_sFileVersion = value; }
		}

		/// <summary>
		/// Header information.
		/// </summary>
		public FileInfo GarlarioFileInfo
		{
			get { return m_oGarlarioFileInfo; }
			set { m_oGarlarioFileInfo = value; }
		}

		/// <summary>
		/// The document itself.
		/// </summary>
		public object DocumentContent
		{
			get { return m_oDocumentContent; }
			set { m_oDocumentContent = value; }
		}

		/// <summary>
		/// Finds the script item with the given ID (depth first through the child items), null if there is none.
		/// </summary>
		public object GetObjectById(int id)
		{
			return FindById(m_oDocumentContent, id);
		}

		private static object FindById(object item, int id)
		{
			Base oBase = item as Base;
			if (oBase != null && oBase.ID == id)
			{
				return item;
			}
			IItemList oList = item as IItemList;
			if (oList != null && oList.Actions != null)
			{
				foreach (object oChild in oList.Actions)
				{
					object oFound = FindById(oChild, id);
					if (oFound != null)
					{
						return oFound;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the element of the whole file through the given document.
		/// </summary>
		public XmlNode GetXmlNode(Document xmlHandler)
		{
			return XmlPersistence.Write(this, xmlHandler);
		}

		/// <summary>
		/// Reads the whole file back from its element (or from an XmlDocument holding it); throws XmlException
		/// when the element does not describe a GarlarioFile.
		/// </summary>
		public void SetXmlNode(XmlNode node)
		{
			XmlPersistence.ReadInto(this, node);
		}
	}
}
