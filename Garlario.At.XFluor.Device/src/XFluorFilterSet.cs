using System;
using System.Collections.Generic;

namespace Garlario.At.XFluor.Device

{
	/// <summary>
	/// XFluor List of FilterEntrys
	/// </summary>
	public class XFluorFilterSet
	{
		/// <summary>
		/// List of FilterEntry objects
		/// </summary>
		List<XFluorFilterEntry> m_objList = new List<XFluorFilterEntry>();

		/// <summary>
		/// Constructor
		/// </summary>
		public XFluorFilterSet()
		{
		}
		/// <summary>
		/// Get the List
		/// </summary>
		public List<XFluorFilterEntry> Items
		{
			// Returns the live list, not a copy, so callers that add or remove entries change this
			// set directly.
			get 
			{
				return m_objList; 
			}

		}
		/// <summary>
		/// Find the FilterObject specified by string name
		/// </summary>
		/// <param name="strName">String Name of the filter</param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByName(String strName)
		{
			// Uses ordinal string equality, so the match is case-sensitive and the first entry in
			// list order wins; returns null when the set is empty or nothing matches.
			foreach(XFluorFilterEntry objFilter in this.m_objList)
			{
				if(objFilter.Name == strName)
				{
					return objFilter;
				}
			}
			return null;
		}
		/// <summary>
		/// Find the FilterObject specified by string usage
		/// </summary>
		/// <param name="strUsage">String usage of the filter</param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByUsage(String strUsage)
		{
			foreach(XFluorFilterEntry objFilter in this.m_objList)
			{
				if(objFilter.Usage == strUsage)
				{
					return objFilter;
				}
			}
			return null;
		}
		/// <summary>
		/// Find the filter specified by int nWavelength and int nBandwidth
		/// </summary>
		/// <param name="nWavelength">Wavelenth</param>
		/// <param name="nBandwidth">Bandwidth</param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByWaveLength(int nWavelength,int nBandwidth)
		{
			// Attenuation is ignored here, so any attenuation matches and the first entry in list
			// order is returned.
			foreach(XFluorFilterEntry objFilter in this.m_objList)
			{
				if(objFilter.Wavelength == nWavelength && objFilter.Bandwidth == nBandwidth)
				{
					return objFilter;
				}
			}
			return null;
		}
		/// <summary>
		/// Find the filter specified by int nWavelength, int nBandwidth and int nAttenuation
		/// </summary>
		/// <param name="nWavelength">Wavelength</param>
		/// <param name="nBandwidth">Bandwidth</param>
		/// <param name="nAttenuation">Attenuation</param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByWaveLength(int nWavelength,int nBandwidth,int nAttenuation)
		{
			foreach(XFluorFilterEntry objFilter in this.m_objList)
			{
				if(objFilter.Wavelength == nWavelength && objFilter.Bandwidth == nBandwidth && objFilter.Attenuation == nAttenuation)
				{
					return objFilter;
				}
			}
			return null;
		}
		/// <summary>
		/// Find the filter specified by string strWavelength and string strBandwidth
		/// </summary>
		/// <param name="strWavelength">string wavelength</param>
		/// <param name="strBandwidth">string bandwidth</param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByWaveLength(String strWavelength,String strBandwidth)
		{
			// Int32.Parse throws on null, empty or non-numeric text and on values outside the int
			// range, so these overloads never return null for bad input; they throw instead.
			int nWavelength = Int32.Parse(strWavelength);
			int nBandwidth = Int32.Parse(strBandwidth);
			return FindFilterByWaveLength(nWavelength, nBandwidth);
		}
		/// <summary>
		/// Find the filter specified by string strWavelength and string strBandwidth and string strAttenuation
		/// </summary>
		/// <param name="strWavelength">string wavelength</param>
		/// <param name="strBandwidth">string bandwidth</param>
		/// <param name="strAttenuation">string attenuation</param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByWaveLength(String strWavelength, String strBandwidth, String strAttenuation)
		{
			int nWavelength = Int32.Parse(strWavelength);
			int nBandwidth = Int32.Parse(strBandwidth);
			int nAttenuation = Int32.Parse(strAttenuation);
			return FindFilterByWaveLength(nWavelength, nBandwidth, nAttenuation);
		}
		/// <summary>
		/// Find Filter by Wavelength
		/// </summary>
		/// <param name="objReference"></param>
		/// <param name="bParallel"></param>
		/// <param name="nWavelength"></param>
		/// <param name="nBandwidth"></param>
		/// <param name="nAttenuation"></param>
		/// <returns></returns>
		public XFluorFilterEntry FindFilterByWaveLength(XFluorFilterSet objReference, bool bParallel, int nWavelength,int nBandwidth,int nAttenuation)
		{
			// Walks this set and the reference set by the same index i, so the reference set must
			// hold at least as many items as this set, or objReference.Items[i] throws
			// ArgumentOutOfRangeException once i passes its count.
			for(int i = 0; i < this.Items.Count;i++)
			{
				if(Items[i].Wavelength == nWavelength && Items[i].Bandwidth == nBandwidth && Items[i].Attenuation == nAttenuation)
				{
					// With bParallel the filter at position i must share its Usage with the
					// reference filter at position i; without it the Usage must differ. The first
					// match in list order is returned, and a filter whose Usage check fails is
					// skipped, not returned.
					if(bParallel && Items[i].Usage == objReference.Items[i].Usage)
					{
						return Items[i];
					}
					else if(!bParallel && Items[i].Usage != objReference.Items[i].Usage)
					{
						return Items[i];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Checks if the filters exist in the set
		/// </summary>
		/// <param name="objFilter"></param>
		/// <returns></returns>
		public bool HasFilter(XFluorFilterEntry objFilter)
		{
			// A filter counts as present only when wavelength, bandwidth, attenuation and usage
			// all match; the name is never compared, so two differently named filters with equal
			// values count as the same.
			foreach( XFluorFilterEntry currentFilter in this.m_objList)
			{
				bool blnSameAttribut = objFilter.Wavelength == currentFilter.Wavelength;
				blnSameAttribut &= objFilter.Bandwidth == currentFilter.Bandwidth;
				blnSameAttribut &= objFilter.Attenuation == currentFilter.Attenuation;
				blnSameAttribut &= objFilter.Usage == currentFilter.Usage;

				if(blnSameAttribut)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Ausgabe der Konfiguration
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("Count = {0}", this.m_objList.Count);
		}


		/// <summary>
		/// Sorts the filter list
		/// </summary>
		public void SortItems()
		{
			// XFluorFilterEntry serves as its own comparer, so the sort order is whatever its
			// Compare defines.
			this.m_objList.Sort(new XFluorFilterEntry());
		}
	}
}
