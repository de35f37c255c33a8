using System;

namespace Garlario.At.Common
{
	/// <summary>
	/// The <see cref="Garlario.At.Common.Module">Module</see> class provides acess to module information
	/// </summary>
	public class Module
	{
		#region data
		private string m_sModuleLongName;
		private string m_sModuleShortName;
		private int m_iModuleNumber;
		private string m_sVersion;
		#endregion

		#region constructors
		/// <summary>
		/// contruction
		/// </summary>
		/// <param name="moduleStr"></param>
		/// <exception cref="System.FormatException">moduleStr</exception>
		public Module ( string moduleStr )
		{
			// Expected form is number:short:long with an optional fourth version field, e.g.
			// "2:lc:left:LC V_02.10".
			String[] modules = moduleStr.Split(new Char[] {':'});

			// Fewer than three or more than four fields throw FormatException; ModuleList relies
			// on this to skip bad entries.
			if (modules.Length < 3 || modules.Length > 4)
			{
				throw new FormatException() ;
			}

			/* moduleStr = Intlnh:*lnh:left:2) */
			m_iModuleNumber = Convert.ToInt16(modules[0]);
			// Convert.ToInt16 throws FormatException on a non-numeric number field and
			// OverflowException outside -32768 to 32767.
			m_sModuleShortName = modules[1];
			m_sModuleLongName = modules[2];

			if (modules.Length == 4)
			{
				// Without a fourth field the version stays null and VersionNumber returns 0.
				m_sVersion = modules[3];
			}
		}
		#endregion

		#region public properties
		/// <summary>
		/// The short name of the module like 'fca' or 'wa'
		/// </summary>
		public string ShortName
		{
			get
			{
				return m_sModuleShortName;
			}

			set
			{
				m_sModuleShortName = value;
			}
		}

		/// <summary>
		/// The long name of the module like 'left'
		/// </summary>
		public string LongName
		{
			get
			{
				return m_sModuleLongName;
			}

			set
			{
				m_sModuleLongName = value;
			}
		}

		/// <summary>
		/// The number of this module in the module-random number 
		/// table on the workbench.
		/// </summary>
		public int Number
		{
			get
			{
				return m_iModuleNumber;
			}

			set
			{
				m_iModuleNumber = value;
			}
		}

		/// <summary>
		/// Contains the string information about the module 
		/// firmware version.
		/// </summary>
		public string Version
		{
			get
			{
				return m_sVersion;
			}

			set
			{
				m_sVersion = value;
			}
		}

		/// <summary>
		/// Contains the decoded version number. So LC V_02.10 will 
		/// result is a version number 210.
		/// </summary>
		public int VersionNumber
		{
			get
			{
				int iVersion = 0;

				if (m_sVersion == null)
				{
					return iVersion;
				}

				// Only the text after the first '_' is read, e.g. "LC V_02.10" gives "02.10".
				string[] split = m_sVersion.Split('_');
				if (split.Length > 1)
				{
					string sMajorMinor = split[1];

					string[]
						splitMajorMinor = sMajorMinor.Split(
							'.');
					// Without a '.' the result is 0; int.Parse throws FormatException on
					// non-numeric parts.
					if (splitMajorMinor.Length > 1)
					{
						int iMajor = int.Parse(splitMajorMinor[0]);
						int iMinor = int.Parse(splitMajorMinor[1]);
						// Major times 100 plus minor: 02.10 gives 2*100+10 = 210. A minor of 100
						// or more overlaps the next major.
						iVersion = (iMajor * 100) + iMinor;
					}
				}

				return iVersion;
			}
		}

		/// <summary>
		/// Returns a string containing the module information
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// A null version becomes an empty fourth field, so the output always has four fields
			// and can be parsed back.
			return string.Format(
				"{0}:{1}:{2}:{3}", Number, ShortName, LongName, Version);
		}
		#endregion
	}
}
