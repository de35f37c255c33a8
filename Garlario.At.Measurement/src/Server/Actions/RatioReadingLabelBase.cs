/*
 * Wraps a fixed ReadingLabel script configuration and classifies it as a kind of scan, using
 * wavelength counts that subclasses supply together with the configured ScanType. It builds a text
 * key from the ScanType and the label's serialized XML. GetHashCode uses that key with id
 * attributes stripped, so labels that differ only in ids get the same hash.
 */
namespace Garlario.At.Measurement.Server.Actions
{
	using System;
    using System.Xml;
    using System.Text.RegularExpressions;
    using Garlario.At.Common;
    using Garlario.At.Common.Xml;
    using Garlario.At.DocumentManagement;
    using Garlario.At.DocumentManagement.Reader;

    /// <summary>
	/// Base class for reading Ratio Reading Label instances.
	/// </summary>
	public abstract class RatioReadingLabelBase : IRatioReadingLabel
	{
		/// <summary>
		/// Kept apart from the script configuration and null until assigned.
		/// </summary>
		private string m_sName;
        private readonly ReadingLabel m_ScriptBase;

		/// <summary>
		/// Initialize a new instance.
		/// </summary>
		/// <param name="oScriptBase">
		/// Script configuration.
		/// </param>
		public RatioReadingLabelBase(ReadingLabel oScriptBase)
		{
			m_ScriptBase = oScriptBase;
		}

		/// <summary>
		/// Expose script configuration.
		/// </summary>
        public ReadingLabel ScriptBase
		{
			get
			{
				return m_ScriptBase;
			}
		}

		/// <summary />
		public int ID
		{
			get
			{
				return m_ScriptBase.ID;
			}
		}
		
		/// <summary />
		public int RefID
		{
			get
			{
				return m_ScriptBase.RefID;
			}
		}

		/// <summary />
		public string Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				m_sName = value;
			}
		}
		
		/// <summary />
		public bool IsExScan
		{
			get
			{
				// A single excitation wavelength does not count as an excitation scan, even when
				// ScanType is ExScan.
				return (NumberOfExWavelengths>1 && m_ScriptBase.ScanType == ScanMode.ExScan);
			}
		}

		/// <summary />
		public bool IsEmScan
		{
			get
			{
				return (NumberOfEmWavelengths>1 && m_ScriptBase.ScanType == ScanMode.EmScan);
			}
		}
		
		/// <summary />
		public bool Is3DScan
		{
			get
			{
			    // Either dimension having more than one wavelength is enough.
			    return ((NumberOfExWavelengths>1 || NumberOfEmWavelengths>1) && m_ScriptBase.ScanType == ScanMode.Scan3D);
            }
		}

		/// <summary />
		public bool IsSyncScan
		{
			get
			{
				// Example: 5 excitation and 5 emission wavelengths with SyncScan give true, but 5
				// and 4 give false.
				return (NumberOfExWavelengths>1 
                        && NumberOfEmWavelengths==NumberOfExWavelengths 
                        && m_ScriptBase.ScanType == ScanMode.SyncScan);
            }
		}

		/// <summary />
		public bool IsScan
		{
			get
			{
				return IsExScan || IsEmScan || Is3DScan || IsSyncScan;
			}
		}

		/// <summary />
		public abstract int NumberOfExWavelengths
		{
			get;
		}

		/// <summary />
		public abstract int NumberOfEmWavelengths
		{
			get;
		}

		/// <summary />
		public virtual int NumberOfWavelengths
		{
			get
			{
                // A count of zero is treated as a missing dimension. Example: Ex 3 and Em 0 give
                // 3; Ex 3 and Em 4 give 12; both zero give 0.
                if(NumberOfEmWavelengths == 0)
                {
                    return NumberOfExWavelengths;
                }
                else
                {
                    if(NumberOfExWavelengths == 0)
                    {
                        return NumberOfEmWavelengths;
					}
					else
					{
						return NumberOfEmWavelengths * NumberOfExWavelengths;
					}
                }
			}
		}

		/// <summary />
        public string GetHashString()
        {
            // The Document is created only so the label can serialize itself into XML. The result
            // reads "<ScanType>:<inner XML>".
            Document document = new Document();
            XmlNode readingLabelNode = m_ScriptBase.GetXmlNode(document);
            string strPattern = string.Format("{0}:{1}", m_ScriptBase.ScanType, readingLabelNode.InnerXml);
            return strPattern;
        }

		/// <summary />
		public string GetHashString(HashStringOption option)
        {
            string strPattern = GetHashString();
            switch (option)
            {
            case HashStringOption.Normal:
                break;
            case HashStringOption.Essential:
                // Replaces each id="word" attribute, along with its surrounding whitespace, with a
                // single space. Labels that differ only in id values then produce the same string.
                strPattern = Regex.Replace(strPattern, "(\\s*id\\s*=\\s*\\\"\\w*\\\"\\s*)", " ", RegexOptions.CultureInvariant);
                break;
            default:
                // Any option other than Normal or Essential fails here rather than falling back to
                // the plain string.
                throw new NotImplementedException("HashStringOption=" + option);
            }
            return strPattern;
		}
        
		/// <summary />
        public override int GetHashCode()
        {
            // Built from the Essential form, so relabelling ids does not change the hash code.
            return GetHashString(HashStringOption.Essential).GetHashCode();
		}
	}
}
