/*
 * Nested helper types for the simulator: containers for measurement, reading, wavelength and
 * bandwidth settings, a filter description, a generator of synthetic readings, and the injector
 * configuration. RangeDataFactory picks a formula by filter name and x/y position, and the chosen
 * PdfDataFactoryFormula turns a wavelength and gain into a value shaped like a normalised Gaussian
 * curve. InjectorConfiguration keeps channels, injector names, injector values and well-diameter
 * combinations as shared state, and renders them as strings joined with '|', ',' and spaces.
 * initInjectorSupportedChannels must run before any channel method, because m_Channels stays null
 * until then.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Security;

using Garlario.At.Common;
using Garlario.At.Common.Controls;

using Garlario.At.Communication;
using Garlario.At.Communication.Port.SIM.Common.Properties;
using Garlario.At.DocumentManagement;


namespace Garlario.At.Communication.Port.SIM.Common
{
	public abstract partial class CommonSimulator : ISimulator
	{
		/// <summary>
		/// Maps a string key to a NumValue, and also carries one separate NumValue in Numbers that
		/// is not part of the dictionary entries.
		/// </summary>
		private class ReadingSettings : Dictionary<string, NumValue>
		{
			private NumValue m_Numbers = null;

			public NumValue Numbers
			{
				get
				{
					return m_Numbers;
				}
				set
				{
					m_Numbers = value;
				}
			}
		}

		private class WavelengthSettings : Dictionary<string, NumRangeValue>
		{
		}

		private class BandwidthSettings : Dictionary<string, NumRangeValue>
		{
		}

		/// <summary>
		/// Groups the four parts of one measurement setup. Every part stays null until it is
		/// assigned, so readers must check each one before use.
		/// </summary>
		private class MeasurementSetting
		{
			private CommonSimulator.TimingSetting m_Timing = null;
			private CommonSimulator.ReadingSettings m_Reading = null;
			private CommonSimulator.WavelengthSettings m_Wavelength = null;
			private CommonSimulator.BandwidthSettings m_Bandwidth = null;

			public CommonSimulator.WavelengthSettings Wavelengths
			{
				get
				{
					return m_Wavelength;
				}
				set
				{
					m_Wavelength = value;
				}
			}

			public CommonSimulator.TimingSetting Timing
			{
				get
				{
					return m_Timing;
				}
				set
				{
					m_Timing = value;
				}
			}

			public CommonSimulator.ReadingSettings Reading
			{
				get
				{
					return m_Reading;
				}
				set
				{
					m_Reading = value;
				}
			}

			public CommonSimulator.BandwidthSettings Bandwidths
			{
				get
				{
					return m_Bandwidth;
				}
				set
				{
					m_Bandwidth = value;
				}
			}
		}

		/// <summary>
		/// Maps a setting key to its MeasurementSetting.
		/// </summary>
		private class MeasurementSettings : Dictionary<string, MeasurementSetting>
		{
		}

		[Serializable]
		private class InvalidFileException : ApplicationException
		{
		}

		/// <summary>
		/// Hold all constants used for SMMX setup
		/// </summary>
		private class CONFIG
		{
			/// <summary>
			/// Key string for the version entry.
			/// </summary>
			public const string Version = "VERSION";
		}

		/// <summary>
		/// simple helper class to map filter settings
		/// to Wavelength and Attenuation settings needed in the Simulator Mode
		/// (This class helps to reduce the number of if conditions within the code)
		/// </summary>
		public class FilterSettings
		{
			private NumRangeValue m_Wavelength = null;
			private int m_iBandwidth;
			private int m_iAttenuation;
			private string m_sUsage;
			private int m_iIndex;      // index of filter in filter wheel

			/// <summary>
			/// The wavelength is a single value. Its range string is built as "from~to:step" and is
			/// always 0 to Int32.MaxValue in steps of 1. FilterIndex stays 0 with this constructor.
			/// </summary>
			public FilterSettings(int wavelength, int bandwidth, int attenuation, string usage)
			{
				string sWavelength = string.Format("{0}~{1}:{2}", 0, Int32.MaxValue.ToString(), 1);
				m_Wavelength = new NumRangeValue(wavelength, sWavelength);
				m_iBandwidth = bandwidth;
				m_iAttenuation = attenuation;
				m_sUsage = usage;
			}

			/// <summary>
			/// Here the wavelength itself is a range, written as "ifrom~ito:istep". For example,
			/// 300, 700 and 10 give "300~700:10". The second range string is the same fixed 0 to
			/// Int32.MaxValue span as in the other constructors.
			/// </summary>
			public FilterSettings(int ifrom, int ito, int istep, int bandwidth, int attenuation, string usage)
			{
				string sWavelength = string.Format("{0}~{1}:{2}", ifrom, ito, istep);
				string sRange = string.Format("{0}~{1}:{2}", 0, Int32.MaxValue.ToString(), 1);
				m_Wavelength = new NumRangeValue(sWavelength, sRange);
				m_iBandwidth = bandwidth;
				m_iAttenuation = attenuation;
				m_sUsage = usage;
			}

			/// <summary>
			/// Only this constructor sets FilterIndex. The wavelength is passed as text and is
			/// handed to NumRangeValue unchanged.
			/// </summary>
			public FilterSettings(int index, string wavelength, int bandwidth, int attenuation, string usage)
			{
				m_iIndex = index;
				string sWavelength = string.Format("{0}~{1}:{2}", 0, Int32.MaxValue.ToString(), 1);
				m_Wavelength = new NumRangeValue(wavelength, sWavelength);
				m_iBandwidth = bandwidth;
				m_iAttenuation = attenuation;
				m_sUsage = usage;
			}

			public NumRange Wavelength
			{
				get
				{
					return m_Wavelength.Value;
				}
				set
				{
					m_Wavelength.Value = value;
				}
			}

			public int Bandwidth
			{
				get
				{
					return m_iBandwidth;
				}
				set
				{
					m_iBandwidth = value;
				}
			}

			public int Attenuation
			{
				get
				{
					return m_iAttenuation;
				}
				set
				{
					m_iAttenuation = value;
				}
			}

			public string Usage
			{
				get
				{
					return m_sUsage;
				}
				set
				{
					m_sUsage = value;
				}
			}

			public int FilterIndex
			{
				get
				{
					return m_iIndex;
				}
				set
				{
					m_iIndex = value;
				}
			}
		}

		#region Helper
		/// <summary>
		/// Produces a simulated signal from a Gaussian curve whose peak is scaled to a maximum
		/// value and whose edges at 210 and 990 are scaled to a minimum value. The result is then
		/// multiplied by a gain power law. The field initialisers are always replaced by the
		/// constructor.
		/// </summary>
		private class PdfDataFactoryFormula : IDataFactoryFormula
		{
			private double m_dSigma = 50;
			private double m_dNormGain = 100;

			private double m_dMinValueNG = 4000;
			private double m_dMaxValueNG = 45000;
			private double m_PMTFactor = 6.85;
			private int m_iPeakWavelength = 400;

			/// <summary>
			/// Every argument except the gain exponent is given at ten times scale and divided by
			/// 10. The peak and width use integer division. For example, 4200 becomes 420, 1500
			/// becomes a sigma of 150, and 8000 and 48000 become 800 and 4800.
			/// </summary>
			public PdfDataFactoryFormula(double dMinValueNG, double dMaxValueNG, int iPeakWavelength, int iWidth, double PTMFactor)
			{
				m_dMinValueNG = dMinValueNG / 10.0;
				m_dMaxValueNG = dMaxValueNG / 10.0;
				m_iPeakWavelength = iPeakWavelength / 10;
				m_dSigma = iWidth / 10;
				m_PMTFactor = PTMFactor;
			}

			private static int iMinWavelength = 210;
			private static int iMaxWavelength = 990;

			private static int WavelengthRange
			{
				get
				{
					return iMaxWavelength - iMinWavelength;
				}
			}

			private double GetYpdf(int iWavelength)
			{
				// Gaussian density with standard deviation m_dSigma; 6.2831852 stands in for 2π.
				// The two WavelengthRange / 2 terms cancel, so the exponent depends only on
				// (iWavelength - m_iPeakWavelength) / m_dSigma.
				return (1 / (m_dSigma * Math.Sqrt(6.2831852))) * Math.Exp(-0.5 * Math.Pow(((iWavelength - WavelengthRange / 2 - m_iPeakWavelength + WavelengthRange / 2) / m_dSigma), 2));
			}

			public double GetDataResult(int iWavelength, int iGain)
			{
				// The queried wavelength is also at ten times scale, so 4200 is evaluated at 420
				// after integer division.
				double premul = GetYpdf(iWavelength / 10);
				// Dividing by the density at the peak sets the peak value to 1. All later ypdf
				// values therefore fall between 0 and 1.
				double factor = 1 / GetYpdf(m_iPeakWavelength);

				double ypdf = premul * factor;
				double ypdfMin = GetYpdf(iMinWavelength) * factor;
				double ypdfMax = GetYpdf(iMaxWavelength) * factor;
				// Maps linearly so that the smaller of the two edge values becomes m_dMinValueNG
				// and the peak, where ypdf is 1, becomes m_dMaxValueNG. With peak 420 and sigma
				// 150, the edge at 990 lies farther out and is the minimum. A query at 4200 then
				// gives 4800.
				double flu = m_dMinValueNG + ((m_dMaxValueNG - m_dMinValueNG) / (1 - Math.Min(ypdfMin, ypdfMax)) * (ypdf - Math.Min(ypdfMin, ypdfMax)));
				// At gain 100 the factor is 1, so the peak returns 4800. Gain 200 multiplies the
				// value by 2^6.85, about 115.
				double result = flu * Math.Pow(iGain / m_dNormGain, m_PMTFactor);
				return result;
			}
		}

		/// <summary>
		/// Pairs an inclusive rectangle of positions with the formula used for points inside it.
		/// Comment is a label only and is not used in any calculation.
		/// </summary>
		protected class DataFactoryRangeItem
		{
			private int m_leftPosition = -1;
			private int m_topPosition = -1;
			private int m_rightPosition = -1;
			private int m_bottomPosition = -1;
			private IDataFactoryFormula m_FactoryFormula = null;
			private string m_sComment = null;

			public DataFactoryRangeItem(int left, int top, int right, int bottom, IDataFactoryFormula factory, string comment)
			{
				m_leftPosition = left;
				m_topPosition = top;
				m_rightPosition = right;
				m_bottomPosition = bottom;
				m_FactoryFormula = factory;
				m_sComment = comment;
			}

			public bool IsPtInRange(int x, int y)
			{
				// Both edges are inclusive. A point on a border shared by two rectangles, such as
				// y = 42740, lies in both of them.
				return x >= m_leftPosition && x <= m_rightPosition &&
						y >= m_topPosition && y <= m_bottomPosition;
			}

			public string Comment
			{
				get
				{
					return m_sComment;
				}
			}

			public double GetDataResult(int iWavelength, int iGain)
			{
				return m_FactoryFormula.GetDataResult(iWavelength, iGain);
			}
		}

		protected class RangeDataFactory
		{
			private Dictionary<string, DataFactoryRangeItem> m_FactoryRanges = new Dictionary<string, DataFactoryRangeItem>();

			public RangeDataFactory()
			{
				// Keys have the form "filter|region". Only the part before '|' is read, in
				// GetDataResult. The DEFAULT rectangle for each filter contains the smaller
				// rectangles listed above it.
				m_FactoryRanges.Add("FP.X|A1~D1", new DataFactoryRangeItem(10900, 7760, 17860, 42740, new PdfDataFactoryFormula(8000, 48000, 4200, 1500, 6.85), "GF.REFERENCE"));
				m_FactoryRanges.Add("FP.X|E1~H1", new DataFactoryRangeItem(10900, 42740, 17860, 77720, new PdfDataFactoryFormula(14000, 19000, 4200, 1500, 6.85), "GF.BLANK"));
				m_FactoryRanges.Add("FP.X|A2~D2", new DataFactoryRangeItem(19900, 7760, 26860, 42740, new PdfDataFactoryFormula(10000, 13000, 4200, 1500, 6.85), "BLANK"));
				m_FactoryRanges.Add("FP.X|DEFAULT", new DataFactoryRangeItem(10900, 7760, 116860, 77720, new PdfDataFactoryFormula(8000, 48000, 4200, 1500, 6.85), "DEFAULT"));

				m_FactoryRanges.Add("FP.Y|A1~D1", new DataFactoryRangeItem(10900, 7760, 17860, 42740, new PdfDataFactoryFormula(8000, 44000, 4200, 1500, 6.85), "GF.REFERENCE"));
				m_FactoryRanges.Add("FP.Y|E1~H1", new DataFactoryRangeItem(10900, 42740, 17860, 77720, new PdfDataFactoryFormula(12000, 18000, 4200, 1500, 6.85), "GF.BLANK"));
				m_FactoryRanges.Add("FP.Y|A2~D2", new DataFactoryRangeItem(19900, 7760, 26860, 42740, new PdfDataFactoryFormula(9000, 12000, 4200, 1500, 6.85), "BLANK"));
				m_FactoryRanges.Add("FP.Y|DEFAULT", new DataFactoryRangeItem(10900, 7760, 116860, 77720, new PdfDataFactoryFormula(14000, 44000, 4200, 1500, 6.85), "DEFAULT"));
			}
			public void RemoveFormulas(string s) { }
			public void AddDataFactoryRange(string key, DataFactoryRangeItem item) { }

			/// <summary>
			/// Returns the value from the first entry whose filter matches and whose rectangle
			/// contains (x, y). It returns 0 when no entry matches, for example for an unknown
			/// filter name. An empty filter matches the entries of every filter. Because the
			/// DEFAULT rectangle overlaps the others, which formula wins depends on the order in
			/// which the dictionary yields its entries, and Dictionary does not document that
			/// order. For example, filter "FP.X" with x = 15000 and y = 20000 lies in both "A1~D1"
			/// and "DEFAULT".
			/// </summary>
			public double GetDataResult(string filter, int x, int y, int iWavelength, int iGain)
			{
				foreach (KeyValuePair<String, DataFactoryRangeItem> rangeEntry in m_FactoryRanges)
				{
					string sRangeKey = rangeEntry.Key;
					string[] arTokens = sRangeKey.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					if (filter.Length == 0 || arTokens[0] == filter)
					{
						if (rangeEntry.Value.IsPtInRange(x, y))
						{
							return rangeEntry.Value.GetDataResult(iWavelength, iGain);
						}
					}
				}
				return 0;
			}
		}
		#endregion

		#region Injector helper
		protected partial class InjectorConfiguration
		{
			// Injector
			private const string SUPPORTED_INJECTOR_MODE_EVERY = "EVERY";
			/// <summary>
			/// The default injector mode, assigned to m_sInjectorMode below.
			/// </summary>
			private const string SUPPORTED_INJECTOR_MODE_EMTPY = "EMPTY";
			/// <summary>
			/// Matches the length of the mode array built in the constructor.
			/// </summary>
			private const int ISUPPORTED_INJECTOR_MODES = 2;
			/// <summary>
			/// Holds the modes in the order returned by supportedInjectorModes: EMPTY first, then
			/// EVERY.
			/// </summary>
			private string[] m_sArSupportedInjectorModes;
			private const int WASTE_VOLUME_ON_STANDARDREFILL = 5;
			private int m_iCurrentWasteTubVol;

			/// <summary>
			/// Injector names are kept in first-seen order without duplicates. A volume is meant to
			/// sit at the same index as its name in m_CollectionInjectorVolumes.
			/// </summary>
			private StringCollection m_CollectionInjectorNames = new StringCollection();
			private StringCollection m_CollectionInjectorVolumes = new StringCollection();
			private List<InjectorValues> m_InjectorValues = new List<InjectorValues>();

			private InjectorChannel[] m_Channels;
			private string m_sInjectorMode = SUPPORTED_INJECTOR_MODE_EMTPY;
			private List<ChannelDiameterCombination> m_ListChannelDiameterCombination = new List<ChannelDiameterCombination>();
			private int m_iMaxWasteTubVolume = 3000;       // this .. 3L is / should be reconfigureable

			public InjectorConfiguration()
			{
				m_sArSupportedInjectorModes = new string[2] { SUPPORTED_INJECTOR_MODE_EMTPY, SUPPORTED_INJECTOR_MODE_EVERY };
			}

			/// <summary>
			/// Appends the name only if an equal string is not already present. The comparison is
			/// ordinal and case-sensitive.
			/// </summary>
			private void UpdateInjectorNames(string sInjectorName)
			{
				if (m_CollectionInjectorNames == null)
				{
					m_CollectionInjectorNames.Add(sInjectorName);
					return;
				}
				bool bInCollection = false;
				foreach (string sName in m_CollectionInjectorNames)
				{
					bInCollection = bInCollection || sName.Equals(sInjectorName);
					if (bInCollection) break;
				}
				if (!bInCollection) m_CollectionInjectorNames.Add(sInjectorName);
			}

			/// <summary>
			/// The index of the matching name is used as the position of its volume. Names that are
			/// not found are ignored.
			/// </summary>
			private void UpdateInjectorVolumes(string sInjectorName, string sVolume)
			{
				if (m_CollectionInjectorNames == null)
					return;
				bool bInCollection = false;
				int index = 0;
				foreach (string sName in m_CollectionInjectorNames)
				{
					bInCollection = bInCollection || sName.Equals(sInjectorName);
					if (bInCollection)
					{
						// A volume is only stored when the two collections are the same length
						// (overwrite at the name's index) or when there is one more name than
						// volumes. In every other case the call has no effect.
						if (m_CollectionInjectorNames.Count == m_CollectionInjectorVolumes.Count)
						{ // overwrite ..
							m_CollectionInjectorVolumes[index] = sVolume;
						}
						else if (m_CollectionInjectorNames.Count - 1 == m_CollectionInjectorVolumes.Count)
						{ // add volume
							m_CollectionInjectorVolumes.Add(sVolume);
						}
						break;
					}
					index++;
				}
			}

			public int MaxWasteTubVolume
			{
				get
				{
					return m_iMaxWasteTubVolume;
				}
				set
				{
					m_iMaxWasteTubVolume = value;
				}
			}

			public int CurrentWasteTubVolume
			{
				get
				{
					return m_iCurrentWasteTubVol;
				}
				set
				{
					m_iCurrentWasteTubVol = value;
				}
			}

			/// <summary>
			/// Joins the names with '|', for example "A|B". It returns the single name unchanged
			/// when there is one, and an empty string when there are none.
			/// </summary>
			public String supportedInjectors
			{
				get
				{
					if (m_CollectionInjectorNames.Count == 1)
					{
						return m_CollectionInjectorNames[0];
					}
					String arg4 = "";
					for (int i = 0; i < m_CollectionInjectorNames.Count; i++)
					{
						arg4 += m_CollectionInjectorNames[i];
						arg4 += "|";
					}
					arg4 = arg4.Trim("|".ToCharArray());
					return arg4;
				}
			}

			/// <summary>
			/// Returns a new array each time, so changes to it do not affect the collection. It
			/// returns an empty array when no injector is known.
			/// </summary>
			public string[] InjectorNames
			{
				get
				{
					string[] sArNames = new string[0];
					if (m_CollectionInjectorNames.Count > 0)
					{
						sArNames = new string[m_CollectionInjectorNames.Count];
						for (int i = 0; i < m_CollectionInjectorNames.Count; i++)
						{
							sArNames[i] = m_CollectionInjectorNames[i];
						}
						return sArNames;
					}
					return sArNames;
				}
			}

			/// <summary>
			/// Counts the distinct injector names added through addInjectorChannel.
			/// </summary>
			public int InstalledInjectors
			{
				get
				{
					return m_CollectionInjectorNames.Count;
				}
			}

			/// <summary>
			/// Each combination becomes "diameter,combinable" followed directly by the exclusive
			/// channels, with no separator between those two, and then a space. The final trim
			/// removes the last space.
			/// </summary>
			public string AllSupportedChannels
			{
				get
				{
					string stemp = "";
					foreach (ChannelDiameterCombination oCombination in m_ListChannelDiameterCombination)
					{
						stemp += oCombination.WellDiameterString;
						stemp += ",";
						stemp += oCombination.CombinableChannels;
						stemp += oCombination.ExclusiveUsableChannels;
						stemp += " ";
					}
					if (stemp.Length > 1) stemp = stemp.Trim(" ".ToCharArray());
					return stemp;
				}
			}

			public string InjectorMode
			{
				get
				{
					return m_sInjectorMode;
				}
				set
				{
					m_sInjectorMode = value;
				}
			}

			/// <summary>
			/// Replaces any existing channel array with new default channels. It rejects zero or
			/// negative counts without changing the existing array. Channel numbers used elsewhere
			/// are 1-based indexes into this array.
			/// </summary>
			public bool initInjectorSupportedChannels(int iSupportedChannels)
			{
				if (iSupportedChannels <= 0) return false;
				m_Channels = new InjectorChannel[iSupportedChannels];
				for (int i = 0; i < iSupportedChannels; i++)
				{
					m_Channels[i] = new InjectorChannel();
				}
				return true;
			}

			/// <summary>
			/// Entries are unique by Name and the first one added is kept. A later value with the
			/// same name is discarded rather than merged.
			/// </summary>
			public void addInjectorValue(InjectorValues value)
			{
				if (m_InjectorValues.Count == 0)
				{
					m_InjectorValues.Add(value);
					return;
				}
				bool bValueIsInList = false;
				foreach (InjectorValues oItem in m_InjectorValues)
				{
					// checked by name
					if (oItem.Name.Equals(value.Name))
					{
						bValueIsInList = true;
					}
				}
				if (!bValueIsInList) m_InjectorValues.Add(value);
			}

			/// <summary>
			/// A new combination whose diameter range lies within an existing one replaces it, and
			/// the replacement moves to the end of the list. For example, a new {40,50} replaces an
			/// existing {30,69}. A new {20,80} is appended alongside {30,69}, because only
			/// containment is checked.
			/// </summary>
			public void AddChannelDiameterCombination(ChannelDiameterCombination oValue)
			{
				if (m_ListChannelDiameterCombination.Count == 0)
				{
					m_ListChannelDiameterCombination.Add(oValue);
					return;
				}
				// WellDiameter is there as a Range {30,69}, we always just have exclusive ranges in a plate configuration
				// a check if these ranges are overlapping doesen't make sense ...
				// we check if the incoming ranges have extend an existing one - an update is then necessary
				foreach (ChannelDiameterCombination oCombination in m_ListChannelDiameterCombination)
				{
					if (oValue.WellDiameter.Min >= oCombination.WellDiameter.Min &&
						 oValue.WellDiameter.Max <= oCombination.WellDiameter.Max)
					{
						// Changing the list inside foreach is only valid here because the method
						// returns immediately afterwards; continuing would make the enumerator
						// throw.
						m_ListChannelDiameterCombination.Remove(oCombination);
						m_ListChannelDiameterCombination.Add(oValue);
						return;
					}
				}
				m_ListChannelDiameterCombination.Add(oValue);
			}

			/// <summary>
			/// Each combination becomes "min," or "min+max,", then the combinable channels, then
			/// "|exclusive" if present, then a space. For example, {30,69} with "1|2" and "3" gives
			/// "30+69,1|2|3". {96,96} with no combinable channels and exclusive "1" gives "96,|1".
			/// It returns an empty string when there are no combinations.
			/// </summary>
			public string DiameterCombinationsAsString
			{
				get
				{
					string sPlateConfiguration = "";
					if (m_ListChannelDiameterCombination.Count > 0)
					{
						foreach (ChannelDiameterCombination oCombination in m_ListChannelDiameterCombination)
						{
							if (oCombination.WellDiameter.Min == oCombination.WellDiameter.Max)
							{
								sPlateConfiguration += oCombination.WellDiameter.Min;
								sPlateConfiguration += ",";
							}
							else
							{
								sPlateConfiguration += oCombination.WellDiameter.Min;
								sPlateConfiguration += "+";
								sPlateConfiguration += oCombination.WellDiameter.Max;
								sPlateConfiguration += ",";
							}
							if (oCombination.CombinableChannels != null)
							{
								sPlateConfiguration += oCombination.CombinableChannels;
								if (oCombination.ExclusiveUsableChannels != null)
								{
									sPlateConfiguration += "|";
									sPlateConfiguration += oCombination.ExclusiveUsableChannels;
								}
								sPlateConfiguration += " ";
							}
							else
							{
								if (oCombination.ExclusiveUsableChannels != null)
								{
									sPlateConfiguration += "|";
									sPlateConfiguration += oCombination.ExclusiveUsableChannels;
								}
								sPlateConfiguration += " ";
							}
						}
						// The trim runs after all combinations, so only the final trailing
						// space is removed from the complete string.
						if (sPlateConfiguration.Length > 1) sPlateConfiguration = sPlateConfiguration.Trim(" ".ToCharArray());
					}
					return sPlateConfiguration;
				}
			}

			/// <summary>
			/// Joins the 1-based numbers of all channels assigned to the injector with '|', in
			/// array order, for example "1|3". It returns an empty string when none match.
			/// </summary>
			public string supportedChannels(string sInjectorName)
			{
				// channel numbers belonging to the given sInjectorName, information is needed at SIVC
				string sTempInfinite = "";
				foreach (InjectorChannel value in m_Channels)
				{
					if (value.JoinedInjectorName.Equals(sInjectorName))
					{
						sTempInfinite += value.ChannelNumber.ToString();
						sTempInfinite += "|";
					}
				}
				if (sTempInfinite.Length > 1) sTempInfinite = sTempInfinite.Trim("|".ToCharArray());
				return sTempInfinite;
			}

			/// <summary>
			/// Counts the matches in a first pass to size the array, then fills it in a second
			/// pass. When no channel matches, it returns an array holding one empty string instead
			/// of an empty array, so callers always get at least one element.
			/// </summary>
			public string[] supportedChannelsArray(string sInjectorName)
			{
				// count the channel number of channels belonging to the given sInjectorName
				string[] arChannels = new string[0];
				if (m_Channels.Length <= 0)
				{
					arChannels = new string[1] { "" };
					return arChannels;
				}
				int icount = 0;
				foreach (InjectorChannel value in m_Channels)
				{
					if (value.JoinedInjectorName.Equals(sInjectorName))
					{
						icount++;
					}
				}
				if (icount <= 0)
				{
					arChannels = new string[1] { "" };
					return arChannels;
				}
				arChannels = new string[icount];
				int index = 0;
				foreach (InjectorChannel value in m_Channels)
				{
					if (value.JoinedInjectorName.Equals(sInjectorName))
					{
						arChannels[index] = value.ChannelNumber.ToString();
						index++;
					}
				}
				return arChannels;
			}

			/// <summary>
			/// Returns the first entry with the exact name, or null when none exists.
			/// </summary>
			public InjectorValues getInjectorValues(string sInjectorName)
			{
				InjectorValues result;
				foreach (InjectorValues oValue in m_InjectorValues)
				{
					if (oValue.Name.Equals(sInjectorName))
					{
						result = oValue;
						return result;
					}
				}
				return null;
			}

			/// <summary>
			/// The channel number is 1-based and only its upper bound is checked, so callers must
			/// pass a number of at least 1. Storing a channel also records its injector name, which
			/// is how InjectorNames and InstalledInjectors grow.
			/// </summary>
			public bool addInjectorChannel(InjectorChannel value)
			{
				if (value.ChannelNumber > m_Channels.Length)
				{
					return false;
				}
				this.m_Channels[value.ChannelNumber - 1] = value;
				UpdateInjectorNames(value.JoinedInjectorName);
				return true;
			}

			/// <summary>
			/// Returns null for numbers above the channel count. A slot never filled by
			/// addInjectorChannel returns the default channel created by
			/// initInjectorSupportedChannels.
			/// </summary>
			public InjectorChannel getInjectorChannel(int iChannelNumber)
			{
				InjectorChannel value = new InjectorChannel();
				if (iChannelNumber > m_Channels.Length)
				{
					return null;
				}
				value = this.m_Channels[iChannelNumber - 1];
				return value;
			}

			/// <summary>
			/// Produces "EMPTY|EVERY". The trim removes the trailing separator.
			/// </summary>
			public string supportedInjectorModes()
			{
				string s = "";
				string[] array = m_sArSupportedInjectorModes;
				for (int i = 0; i < array.Length; i++)
				{
					string item = array[i];
					s += item;
					s += "|";
				}
				s = s.Trim("|".ToCharArray());
				return s;
			}

			/// <summary>
			/// Always returns "0", whatever plate format is given.
			/// </summary>
			public string SupportedChannelCombinations(string sPlateFormat)
			{
				string sChannelCombinations = "0";
				return sChannelCombinations;
			}

			/// <summary>
			/// Appends the allowed speed range of each matching channel for the given injection
			/// type, joined with '|'. An unknown type returns "Err: 6" as soon as the first
			/// matching channel is reached. If no channel belongs to the injector, the result is an
			/// empty string even for an unknown type.
			/// </summary>
			public string SupportedSpeeds(string sInjectorName, string sInjectionType)
			{
				string sReturn = "";
				foreach (InjectorChannel value in m_Channels)
				{
					if (value.JoinedInjectorName.Equals(sInjectorName))
					{
						switch (sInjectionType)
						{
							case SUPPORTED_INJECTIONTYPE_DISPENSE:
								sReturn += value.DispenseSetting.Speed.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_PRIME:
								sReturn += value.PrimeSetting.Speed.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_RINSE:
								sReturn += value.RinseSetting.Speed.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_REFILL:
								sReturn += value.RefillSetting.Speed.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_BACKFLUSH:
								sReturn += value.BackflushSetting.Speed.Range.ToString();
								sReturn += "|";
								break;
							default:
								sReturn = "Err: 6";      //     EWrongParameterValue       = 6,         
								return sReturn;
						}
					}
				}
				if (sReturn.Length > 1) sReturn = sReturn.Trim("|".ToCharArray());
				return sReturn;
			}

			/// <summary>
			/// Same flow as SupportedSpeeds, but it reads the volume range of each setting instead
			/// of the speed range.
			/// </summary>
			public string SupportedVolumes(string sInjectorName, string sInjectionType)
			{
				string sReturn = "";
				foreach (InjectorChannel value in m_Channels)
				{
					if (value.JoinedInjectorName.Equals(sInjectorName))
					{
						switch (sInjectionType)
						{
							case SUPPORTED_INJECTIONTYPE_DISPENSE:
								sReturn += value.DispenseSetting.Volume.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_PRIME:
								sReturn += value.PrimeSetting.Volume.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_RINSE:
								sReturn += value.RinseSetting.Volume.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_REFILL:
								sReturn += value.RefillSetting.Volume.Range.ToString();
								sReturn += "|";
								break;
							case SUPPORTED_INJECTIONTYPE_BACKFLUSH:
								sReturn += value.BackflushSetting.Volume.Range.ToString();
								sReturn += "|";
								break;
							default:
								sReturn = "Err: 6";      //     EWrongParameterValue       = 6,         
								return sReturn;
						}
					}
				}
				if (sReturn.Length > 1) sReturn = sReturn.Trim("|".ToCharArray());
				return sReturn;
			}

			/// <summary>
			/// Applies the single speed in sArSpeeds to every listed channel, given as 1-based
			/// number strings. Any other number of speeds returns false without changes. A
			/// conversion or index error returns false, but channels processed before the failure
			/// keep their new speed. An unknown injection type changes nothing and still returns
			/// true.
			/// </summary>
			public bool SetSpeeds(string[] sArChannels, string sInjectionType, string[] sArSpeeds)
			{
				int errorCount = 0;
				if (sArSpeeds.Length == 1)
				{
					try
					{
						switch (sInjectionType)
						{
							case SUPPORTED_INJECTIONTYPE_DISPENSE:
								foreach (string sChannel in sArChannels)
								{
									m_Channels[Convert.ToInt32(sChannel) - 1].DispenseSetting.Speed.Value = Convert.ToInt32(sArSpeeds[0]);
								}
								break;
							case SUPPORTED_INJECTIONTYPE_PRIME:
								foreach (string sChannel in sArChannels)
								{
									m_Channels[Convert.ToInt32(sChannel) - 1].PrimeSetting.Speed.Value = Convert.ToInt32(sArSpeeds[0]);
									errorCount++;
								}
								break;
							case SUPPORTED_INJECTIONTYPE_RINSE:
								foreach (string sChannel in sArChannels)
								{
									m_Channels[Convert.ToInt32(sChannel) - 1].RinseSetting.Speed.Value = Convert.ToInt32(sArSpeeds[0]);
									errorCount++;
								}
								break;
							case SUPPORTED_INJECTIONTYPE_REFILL:
								foreach (string sChannel in sArChannels)
								{
									m_Channels[Convert.ToInt32(sChannel) - 1].RefillSetting.Speed.Value = Convert.ToInt32(sArSpeeds[0]);
									errorCount++;
								}
								break;
							case SUPPORTED_INJECTIONTYPE_BACKFLUSH:
								foreach (string sChannel in sArChannels)
								{
									m_Channels[Convert.ToInt32(sChannel) - 1].BackflushSetting.Speed.Value = Convert.ToInt32(sArSpeeds[0]);
									errorCount++;
								}
								break;
						}
					}
					catch (System.Exception)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Reads the current speed of each listed channel and joins the values with '|', for
			/// example "200|150". Conversion or index errors are not caught here and reach the
			/// caller. An unknown type returns "Err: 6", and an empty channel list returns an empty
			/// string.
			/// </summary>
			public string GetSpeeds(string[] sArChannels, string sInjectionType)
			{
				string s = "";
				switch (sInjectionType)
				{
					case SUPPORTED_INJECTIONTYPE_DISPENSE:
						foreach (string sChannel in sArChannels)
						{
							s += m_Channels[Convert.ToInt32(sChannel) - 1].DispenseSetting.Speed.Value;
							s += "|";
						}
						s = s.Trim("|".ToCharArray());
						break;
					case SUPPORTED_INJECTIONTYPE_PRIME:
						foreach (string sChannel in sArChannels)
						{
							s += m_Channels[Convert.ToInt32(sChannel) - 1].PrimeSetting.Speed.Value;
							s += "|";
						}
						s = s.Trim("|".ToCharArray());
						break;
					case SUPPORTED_INJECTIONTYPE_RINSE:
						foreach (string sChannel in sArChannels)
						{
							s += m_Channels[Convert.ToInt32(sChannel) - 1].RinseSetting.Speed.Value;
							s += "|";
						}
						s = s.Trim("|".ToCharArray());
						break;
					case SUPPORTED_INJECTIONTYPE_REFILL:
						foreach (string sChannel in sArChannels)
						{
							s += m_Channels[Convert.ToInt32(sChannel) - 1].RefillSetting.Speed.Value;
							s += "|";
						}
						s = s.Trim("|".ToCharArray());
						break;
					case SUPPORTED_INJECTIONTYPE_BACKFLUSH:
						foreach (string sChannel in sArChannels)
						{
							s += m_Channels[Convert.ToInt32(sChannel) - 1].BackflushSetting.Speed.Value;
							s += "|";
						}
						s = s.Trim("|".ToCharArray());
						break;
					default:
						s = "Err: 6";      //     EWrongParameterValue       = 6,         
						return s;
				}
				return s;
			}
		}
		#endregion
	}
}
