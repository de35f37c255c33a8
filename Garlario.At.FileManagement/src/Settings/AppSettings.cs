using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Garlario.At.Settings
{
	/// <summary>
	/// A store of typed settings, grouped in sections and keys, kept in an INI text file.
	/// </summary>
	/// <remarks>
	/// File format: "[Section]" lines start a section, "key=value" lines follow; a list of strings
	/// (ArrayList) is written as one "key[]=item" line per item. Values are single lines. Values read
	/// from a file are text; GetVal converts them to the type of the given default (enums by name), so a store that was
	/// saved and loaded again gives back the types that were set. Other lines are ignored.
	/// </remarks>
	public class AppSettings
	{
		private const string LIST_SUFFIX = "[]";

		private Dictionary<string, Dictionary<string, object>> m_oSections =
			new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Creates an empty store.
		/// </summary>
		public AppSettings()
		{
		}

		/// <summary>
		/// Returns the value of the key, or null when the key is not set.
		/// </summary>
		public object GetVal(string section, string key)
		{
			return GetVal(section, key, null);
		}

		/// <summary>
		/// Returns the value of the key, or the default when the key is not set. A value read from a file
		/// is converted to the type of the default; when it does not convert, the default is returned.
		/// </summary>
		public object GetVal(string section, string key, object defaultValue)
		{
			Dictionary<string, object> oKeys;
			object oValue;
			if (!m_oSections.TryGetValue(section, out oKeys) || !oKeys.TryGetValue(key, out oValue))
			{
				return defaultValue;
			}

			string sValue = oValue as string;
			if (sValue != null && defaultValue != null && !(defaultValue is string) && defaultValue is IConvertible)
			{
				try
				{
					if (defaultValue is Enum)
					{
						return Enum.Parse(defaultValue.GetType(), sValue, true);
					}
					return Convert.ChangeType(sValue, defaultValue.GetType(), CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					return defaultValue;
				}
			}
			return oValue;
		}

		/// <summary>
		/// Sets the value of the key; the section is created when missing.
		/// </summary>
		public void SetVal(string section, string key, object value)
		{
			Dictionary<string, object> oKeys;
			if (!m_oSections.TryGetValue(section, out oKeys))
			{
				oKeys = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				m_oSections.Add(section, oKeys);
			}
			oKeys[key] = value;
		}

		/// <summary>
		/// Reads the settings of the file into this store. A missing file leaves the store as it is.
		/// </summary>
		public void Load(string file)
		{
			if (!File.Exists(file))
			{
				return;
			}

			string sSection = "";
			foreach (string sRawLine in File.ReadAllLines(file))
			{
				string sLine = sRawLine.Trim();
				if (sLine.StartsWith("[") && sLine.EndsWith("]"))
				{
					sSection = sLine.Substring(1, sLine.Length - 2).Trim();
					continue;
				}

				int iPos = sLine.IndexOf('=');
				if (iPos <= 0 || sLine.StartsWith(";"))
				{
					continue;
				}

				string sKey = sLine.Substring(0, iPos).Trim();
				string sValue = sLine.Substring(iPos + 1);
				if (sKey.EndsWith(LIST_SUFFIX))
				{
					sKey = sKey.Substring(0, sKey.Length - LIST_SUFFIX.Length);
					ArrayList oList = GetVal(sSection, sKey) as ArrayList;
					if (oList == null)
					{
						oList = new ArrayList();
						SetVal(sSection, sKey, oList);
					}
					oList.Add(sValue);
				}
				else
				{
					SetVal(sSection, sKey, sValue.Trim());
				}
			}
		}

		/// <summary>
		/// Writes the whole store to the file; its folder is created when missing.
		/// </summary>
		public void Save(string file)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, Dictionary<string, object>> oSection in m_oSections)
			{
				sb.Append('[').Append(oSection.Key).Append(']').AppendLine();
				foreach (KeyValuePair<string, object> oEntry in oSection.Value)
				{
					IList oList = oEntry.Value as IList;
					if (oList != null)
					{
						foreach (object oItem in oList)
						{
							sb.Append(oEntry.Key).Append(LIST_SUFFIX).Append('=').Append(ToText(oItem)).AppendLine();
						}
					}
					else if (oEntry.Value != null)
					{
						sb.Append(oEntry.Key).Append('=').Append(ToText(oEntry.Value)).AppendLine();
					}
				}
				sb.AppendLine();
			}

			string sFolder = Path.GetDirectoryName(Path.GetFullPath(file));
			Directory.CreateDirectory(sFolder);
			File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
		}

		private static string ToText(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
