using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;
using Garlario.At.DocumentManagement;

namespace Garlario.At.FileManagement
{
	/// <summary>
	/// Folders of the program's files and loading / saving of document files.
	/// </summary>
	/// <remarks>
	/// Each folder is read from the program's configuration (appSettings key = property name, e.g.
	/// "PlateDefinitionFolder"). A value starting with "~" is relative to the user's profile, any other
	/// relative value is relative to the program's folder; environment variables are expanded. Without
	/// a setting: plate definitions in "PlateDefinitions" and common data in "" (the program's folder),
	/// common configuration in "Config" (program folder), user configuration in "~/.garlario/Config",
	/// logs in "~/.garlario/Log" and scripts in "~/Garlario/Scripts". A handler made for a product and
	/// version puts the configuration and log folders in the sub-folder "product/version". Folders are
	/// created when they are asked for and are returned without a trailing separator.
	/// </remarks>
	public class FileHandling
	{
		private const string PLATE_DEFINITION_SEARCH_PATTERN = "*.pdfx";

		private string m_sSubFolder = "";

		/// <summary>
		/// Handler for the folders common to all products.
		/// </summary>
		public FileHandling()
		{
		}

		/// <summary>
		/// Handler for the folders of one product and version.
		/// </summary>
		public FileHandling(string productName, string productVersion)
		{
			m_sSubFolder = Path.Combine(productName ?? "", productVersion ?? "");
		}

		#region Folders

		/// <summary>
		/// Folder of the plate definition files (*.pdfx).
		/// </summary>
		public string PlateDefinitionFolder
		{
			get { return GetFolder("PlateDefinitionFolder", "PlateDefinitions", false); }
		}

		/// <summary>
		/// Configuration folder of the user.
		/// </summary>
		public string ConfigFileFolderUser
		{
			get { return GetFolder("ConfigFileFolderUser", "~/.garlario/Config", true); }
		}

		/// <summary>
		/// Configuration folder common to all users.
		/// </summary>
		public string ConfigFileFolderCommon
		{
			get { return GetFolder("ConfigFileFolderCommon", "Config", true); }
		}

		/// <summary>
		/// Folder of the log files.
		/// </summary>
		public string LogFileFolder
		{
			get { return GetFolder("LogFileFolder", "~/.garlario/Log", true); }
		}

		/// <summary>
		/// Default folder to open and save measurement scripts.
		/// </summary>
		public string MeasurementScriptsFolder
		{
			get { return GetFolder("MeasurementScriptsFolder", "~/Garlario/Scripts", false); }
		}

		/// <summary>
		/// Folder of the data common to all users (result templates, ...).
		/// </summary>
		public string CommonAppGarlarioFolder
		{
			get { return GetFolder("CommonAppGarlarioFolder", "", false); }
		}

		private string GetFolder(string sKey, string sDefault, bool bProductFolder)
		{
			string sFolder = ConfigurationManager.AppSettings[sKey];
			if (string.IsNullOrEmpty(sFolder))
			{
				sFolder = sDefault;
			}
			sFolder = ToLocalPath(Environment.ExpandEnvironmentVariables(sFolder));

			if (sFolder.StartsWith("~"))
			{
				sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
					sFolder.Substring(1).TrimStart(Path.DirectorySeparatorChar));
			}
			else if (!Path.IsPathRooted(sFolder))
			{
				sFolder = Path.Combine(Path.GetDirectoryName(typeof(FileHandling).Assembly.Location), sFolder);
			}
			if (bProductFolder)
			{
				sFolder = Path.Combine(sFolder, m_sSubFolder);
			}

			sFolder = Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar);
			Directory.CreateDirectory(sFolder);
			return sFolder;
		}

		/// <summary>
		/// Paths are built by callers with '\'; on other systems it is turned into their separator.
		/// </summary>
		private static string ToLocalPath(string sPath)
		{
			if (sPath != null && Path.DirectorySeparatorChar != '\\')
			{
				sPath = sPath.Replace('\\', Path.DirectorySeparatorChar);
			}
			return sPath;
		}

		#endregion

		#region Plate list

		/// <summary>
		/// One item per readable plate definition file of the plate definition folder, sorted by file name.
		/// </summary>
		public PlateListItem[] PlateDecriptionList()
		{
			string[] arrFiles = Directory.GetFiles(PlateDefinitionFolder, PLATE_DEFINITION_SEARCH_PATTERN);
			Array.Sort(arrFiles, StringComparer.OrdinalIgnoreCase);

			List<PlateListItem> lstItems = new List<PlateListItem>();
			foreach (string sFile in arrFiles)
			{
				PlateListItem oItem = GetPlateDescription(sFile);
				if (oItem != null)
				{
					lstItems.Add(oItem);
				}
			}
			return lstItems.ToArray();
		}

		/// <summary>
		/// The item of one plate definition file, or null when the file does not hold a readable plate definition.
		/// </summary>
		public PlateListItem GetPlateDescription(string path)
		{
			try
			{
				GarlarioPlateDefinition oPlateDefinition = LoadPlateDefinition(path);
				if (oPlateDefinition == null)
				{
					return null;
				}
				return new PlateListItem(Path.GetFullPath(ToLocalPath(path)), oPlateDefinition);
			}
			catch (Exception)
			{
				return null;
			}
		}

		#endregion

		#region Load and save

		/// <summary>
		/// Reads a document file.
		/// </summary>
		/// <exception cref="XmlException">the file is no well-formed XML</exception>
		/// <exception cref="FormatException">the file is no document of this program</exception>
		public static GarlarioFile Load(string path)
		{
			XmlDocument oXmlDocument = new XmlDocument();
			oXmlDocument.XmlResolver = null;
			oXmlDocument.Load(ToLocalPath(path));
			return ReadFile(oXmlDocument, path);
		}

		/// <summary>
		/// Writes a document file; its folder is created when missing.
		/// </summary>
		public static void Save(GarlarioFile file, string path)
		{
			path = ToLocalPath(path);
			string sFolder = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(sFolder);
			XmlSupport oXml = WriteFile(file);
			oXml.WriteStartElement();
			oXml.Save(path);
		}

		/// <summary>
		/// Reads a document from XML text (a path of an existing file is accepted as well).
		/// </summary>
		public static object LoadXml(string xml)
		{
			if (!xml.TrimStart().StartsWith("<") && File.Exists(ToLocalPath(xml)))
			{
				return Load(xml);
			}
			XmlDocument oXmlDocument = new XmlDocument();
			oXmlDocument.XmlResolver = null;
			oXmlDocument.LoadXml(xml);
			return ReadFile(oXmlDocument, "XML text");
		}

		/// <summary>
		/// The document as XML text.
		/// </summary>
		public static string SaveXml(GarlarioFile file)
		{
			return WriteFile(file).XmlDocumentAsString();
		}

		/// <summary>
		/// The plate definition of a plate definition file, null when the file holds another document.
		/// </summary>
		public static GarlarioPlateDefinition LoadPlateDefinition(string path)
		{
			return Load(path).DocumentContent as GarlarioPlateDefinition;
		}

		/// <summary>
		/// The file version written in the header of a document file.
		/// </summary>
		public static string GetFileVersion(string path)
		{
			return Load(path).FileVersion;
		}

		/// <summary>
		/// The file version written in the header of a document given as XML text.
		/// </summary>
		public static string GetFileVersionFromXml(string xml)
		{
			return ((GarlarioFile)LoadXml(xml)).FileVersion;
		}

		private static XmlSupport WriteFile(GarlarioFile file)
		{
			XmlSupport oXml = new XmlSupport();
			oXml.AddXmlNode(file.GetXmlNode(oXml));
			return oXml;
		}

		private static GarlarioFile ReadFile(XmlDocument oXmlDocument, string sSource)
		{
			if (oXmlDocument.DocumentElement == null)
			{
				throw new FormatException("'" + sSource + "' holds no document.");
			}
			GarlarioFile oFile = new GarlarioFile();
			oFile.SetXmlNode(oXmlDocument.DocumentElement);
			return oFile;
		}

		#endregion
	}
}
