/*
 * Holds one filter's description: name, usage, type, wavelength, bandwidth, attenuation,
 * filter-pair number and slide description. The constructors fill different subsets of these
 * fields and leave the rest at zero or an empty string. The copy constructor and Clone duplicate
 * only some of the fields. IsNullOrEmpty decides whether an entry counts as a real filter by its
 * wavelength alone, and the explicit comparer orders entries by name.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.XFluor.Device
{
	public class XFluorFilterEntry : ICloneable, IComparer<XFluorFilterEntry>
	{
		#region Member

		private String	m_strName;
		private String	m_strUsage;
		private String	m_strType;
		private int	m_nBandwidth;
		private int	m_nWavelength;
		private int	m_nAttenuation;
		private int	m_nFilterPair;
		private String	m_sSlideDescription;

		#endregion

		#region Instance creation

		public XFluorFilterEntry()
		{
			m_strName		= "";
			m_strUsage		= "";
			m_strType		= "";
			m_nBandwidth	= 0;
			m_nWavelength	= 0;
			m_nAttenuation	= 0;
			m_nFilterPair	= 0;
			m_sSlideDescription = "";
		}

		/// <summary>
		/// m_strType and the other fields start as empty strings or zero, but m_sSlideDescription
		/// is not assigned here, so FilterSlideDescription stays null rather than an empty string.
		/// </summary>
		public XFluorFilterEntry(String strName)
		{
			m_strName		= strName;
			m_strUsage		= "";
			m_strType		= "";
			m_nBandwidth	= 0;
			m_nWavelength	= 0;
			m_nAttenuation	= 0;
			m_nFilterPair   = 0;
		}

		public XFluorFilterEntry(String strName, String strUsage, int nWavelength)
		{
			m_strName		= strName;
			m_strUsage		= strUsage;
			m_strType		= "";
			m_nBandwidth	= 0;
			m_nWavelength	= nWavelength;
			m_nAttenuation	= 0;
			m_nFilterPair   = 0;
			m_sSlideDescription = "";
		}

		public XFluorFilterEntry(String strName, String strUsage, int nWavelength, int nBandwidth)
		{
			m_strName		= strName;
			m_strUsage		= strUsage;
			m_strType		= "";
			m_nBandwidth	= nBandwidth;
			m_nWavelength	= nWavelength;
			m_nAttenuation	= 0;
			m_nFilterPair   = 0;
			m_sSlideDescription = "";
		}

		public XFluorFilterEntry(String strName, String strUsage, int nWavelength, int nBandwidth, int nAttenuation)
		{
			m_strName		= strName;
			m_strUsage		= strUsage;
			m_strType		= "";
			m_nBandwidth	= nBandwidth;
			m_nWavelength	= nWavelength;
			m_nAttenuation	= nAttenuation;
			m_nFilterPair   = 0;
			m_sSlideDescription = "";
		}

		public XFluorFilterEntry(String strName, String strUsage, String strType, int nWavelength, int nBandwidth)
		{
			m_strName		= strName;
			m_strUsage		= strUsage;
			m_strType		= strType;
			m_nBandwidth	= nBandwidth;
			m_nWavelength	= nWavelength;
			m_nAttenuation	= 0;
			m_nFilterPair   = 0;
			m_sSlideDescription = "";
		}

		public XFluorFilterEntry(String strName, String strUsage, String strType, int nWavelength, int nBandwidth, int nAttenuation)
		{
			m_strName		= strName;
			m_strUsage		= strUsage;
			m_strType		= strType;
			m_nBandwidth	= nBandwidth;
			m_nWavelength	= nWavelength;
			m_nAttenuation	= nAttenuation;
			m_nFilterPair   = 0;
			m_sSlideDescription = "";
		}

		/// <summary>
		/// m_strType is not assigned in this overload, so Type stays null, unlike the overloads
		/// that set it to an empty string.
		/// </summary>
		public XFluorFilterEntry(String strName, String strUsage, int nWavelength, int nBandwidth, int nAttenuation, String sFilterSlideDescription)
		{
			m_strName = strName;
			m_strUsage = strUsage;
			m_nBandwidth = nBandwidth;
			m_nWavelength = nWavelength;
			m_nAttenuation = nAttenuation;
			m_nFilterPair = 0;
			m_sSlideDescription = sFilterSlideDescription;
		}

		public XFluorFilterEntry(String strName, String strUsage, String strType, int nWavelength, int nBandwidth, int nAttenuation, String sFilterSlideDescription)
		{
			m_strName = strName;
			m_strUsage = strUsage;
			m_strType = strType;
			m_nBandwidth = nBandwidth;
			m_nWavelength = nWavelength;
			m_nAttenuation = nAttenuation;
			m_nFilterPair = 0;
			m_sSlideDescription = sFilterSlideDescription;
		}

		/// <summary>
		/// Copies name, usage, type, bandwidth, wavelength and attenuation only. FilterPair is
		/// reset to 0 and FilterSlideDescription to an empty string, so a copy never keeps the
		/// source's pair or slide description.
		/// </summary>
		public XFluorFilterEntry(XFluorFilterEntry objRef)
		{
			m_strName		= objRef.m_strName;
			m_strUsage		= objRef.m_strUsage;
			m_strType		= objRef.m_strType;
			m_nBandwidth	= objRef.m_nBandwidth;
			m_nWavelength	= objRef.m_nWavelength;
			m_nAttenuation	= objRef.m_nAttenuation;
			m_nFilterPair   = 0;
			m_sSlideDescription = "";
		}

		#endregion

		#region Properties

		public string Name { get { return m_strName; } set { m_strName = value; } }
		public string Usage { get { return m_strUsage; } set { m_strUsage = value; } }
		public string Type { get { return m_strType; } set { m_strType = value; } }
		public int Bandwidth { get { return m_nBandwidth; } set { m_nBandwidth = value; } }
		public int Wavelength { get { return m_nWavelength; } set { m_nWavelength = value; } }
		public int Attenuation { get { return m_nAttenuation; } set { m_nAttenuation = value; } }
		public int FilterPair { get { return m_nFilterPair; } set { m_nFilterPair = value; } }
		public String FilterSlideDescription { get { return m_sSlideDescription; } set { m_sSlideDescription = value; } }

		#endregion

		#region Methods

		/// <summary>
		/// Wavelength is the only field checked. An entry named "Blue" with wavelength 0 counts as
		/// empty, while an entry with no name and wavelength 485 does not.
		/// </summary>
		public static bool IsNullOrEmpty(XFluorFilterEntry objFilter)
		{
			if (objFilter == null || objFilter.m_nWavelength==0)
			{
				return true;
			}
			return false;
		}

		public override String ToString()
		{
			// Type, FilterPair and FilterSlideDescription are left out of the text.
			return string.Format("Name = \"{0}\" Wavelength = {1} Bandwidth = {2} Usage = \"{3}\" Attenuation = {4}",
				m_strName, m_nWavelength, m_nBandwidth, m_strUsage, m_nAttenuation);
		}

		#endregion

		#region Interfaces

		#region ICloneable Members

		public object Clone()
		{
			// Goes through the six-argument constructor, so the clone also gets FilterPair 0 and
			// an empty slide description.
			return new XFluorFilterEntry(m_strName, m_strUsage, m_strType,  m_nWavelength, m_nBandwidth, m_nAttenuation);
		}

		#endregion

		#region IComparer<XFluorFilterEntry> Members

		/// <summary>
		/// Compares the Name of the two filter entries.
		/// </summary>
		/// <param name="x">First filter entry.</param>
		/// <param name="y">Second filter entry.</param>
		int IComparer<XFluorFilterEntry>.Compare(XFluorFilterEntry x, XFluorFilterEntry y)
		{
			// Reachable only through an IComparer<XFluorFilterEntry> reference, and the instance
			// it is called on plays no part in the result. It uses culture-sensitive string
			// comparison. A null x or a null x.Name throws NullReferenceException, while a null
			// y.Name sorts first because CompareTo(null) returns a positive value.
			return x.Name.CompareTo(y.Name);
		}

		#endregion

		#endregion
	}
}
