using System;
using System.Collections.Generic;
using System.Diagnostics;

using Garlario.At.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    public abstract partial class CommonSimulator : ISimulator
    {
        #region enums and constants
        /// <summary>
        /// Measurement mode of the simulated reader. Both spellings name the same value; the short
        /// names are declared so that ToString() gives them ("LUM", "FI", "FP", "ABS"), which the
        /// keys, filter types and MODE command rely on.
        /// </summary>
        public enum READMODE
        {
            eLuminescence = 0,
            LUM = 0,
            eFluorescence = 1,
            FI = 1,
            ePolarisation = 2,
            FP = 2,
            ABS = 3,
            eAbsorbance = 3
        }

        /// <summary>
        /// How the next received data is used: as commands, or as a binary stream announced
        /// before by DOWNLOAD, DUMP or MEMORY.
        /// </summary>
        protected enum ReceiveMode
        {
            NORMAL,
            DOWNLOAD_STREAM,
            DUMP_STREAM,
            MEMORY_STREAM
        }

        /// <summary>
        /// Kind of a fluorescence wavelength scan.
        /// </summary>
        protected enum SCANTYPE
        {
            EXSCAN,
            EMSCAN,
            SYNCSCAN
        }

        /// <summary>
        /// Error numbers of the "ERRnnn:" answers.
        /// </summary>
        protected class CErrors
        {
            public const int GENERAL = 0;
            public const int BAD_PARAM = 3;
            public const int EXCEPTION = 500;
            public const int INTERRUPTED = 501;
            public const int ABORTED = 502;
        }

        /// <summary>
        /// Error numbers of the configuration commands.
        /// </summary>
        protected enum ERRORCODES
        {
            ER_PARAMETER_VALUE = 0,
            ER_PARAMETER_COUNT = 3
        }
        #endregion

        #region Filter
        /// <summary>
        /// One filter of a filter slide (EX.n, EM.n) or of the luminescence wheel (LUM.n).
        /// </summary>
        public class Filter
        {
            public enum FilterType
            {
                LUM,
                FI,
                FP,
                ABS,
                EMPTY
            }

            /// <summary>
            /// Usages a filter can be set to by CONFIG FIL,&lt;key&gt;.USAGE=...
            /// </summary>
            private const string USAGES = "FI|FP|ABS|LUM|BRET|OD|AUTOMATIC|EMPTY|UNDEF";

            private FilterType m_eType;
            private string m_sName;
            private NumRangeCollection m_Wavelength;
            private NumRangeCollection m_Bandwidth;
            private short m_iAttenuation;
            private StringValue m_Usage;
            private NumValue m_MaxReads;
            private NumValue m_MaxDate;
            private string m_sBatchNumber;
            private string m_sOrderNumber;

            /// <param name="wavelength">range text in tenths of nm, e.g. "5250" or "2900~4500:50"</param>
            /// <param name="bandwidth">range text in tenths of nm</param>
            public Filter(FilterType type, string name, string wavelength, string bandwidth, string attenuation, string usage,
                int maxReads, int maxDate, string batchNumber, string orderNumber)
            {
                m_eType = type;
                m_sName = name;
                m_Wavelength = new NumRangeCollection(wavelength);
                m_Bandwidth = new NumRangeCollection(bandwidth);
                m_iAttenuation = Convert.ToInt16(attenuation);
                m_Usage = new StringValue(usage, USAGES);
                m_MaxReads = new NumValue(maxReads, "0~" + int.MaxValue + ":1");
                m_MaxDate = new NumValue(maxDate, "0~" + int.MaxValue + ":1");
                m_sBatchNumber = batchNumber;
                m_sOrderNumber = orderNumber;
            }

            /// <summary>
            /// The filter type as text (a FilterType name).
            /// </summary>
            public string Type
            {
                get { return m_eType.ToString(); }
            }

            public string Name
            {
                get { return m_sName; }
                set { m_sName = value; }
            }

            public NumRangeCollection Wavelength
            {
                get { return m_Wavelength; }
            }

            public NumRangeCollection Bandwidth
            {
                get { return m_Bandwidth; }
            }

            public short Attenuation
            {
                get { return m_iAttenuation; }
                set { m_iAttenuation = value; }
            }

            public StringValue Usage
            {
                get { return m_Usage; }
            }

            public NumValue MaxReads
            {
                get { return m_MaxReads; }
            }

            public NumValue MaxDate
            {
                get { return m_MaxDate; }
            }

            public string BatchNumber
            {
                get { return m_sBatchNumber; }
                set { m_sBatchNumber = value; }
            }

            public string OrderNumber
            {
                get { return m_sOrderNumber; }
                set { m_sOrderNumber = value; }
            }
        }
        #endregion

        #region SimulatorTicker
        /// <summary>
        /// Free running instrument clock: clockHz / divider ticks per second since Initialise,
        /// reported as the low 16 bits (counter) and the number of 16 bit overflows.
        /// </summary>
        protected static class SimulatorTicker
        {
            private static readonly object m_oLock = new object();
            private static Stopwatch m_oWatch = Stopwatch.StartNew();
            private static long m_lTicksPerSecond = 40000000 / 64;

            public static void Initialise(int clockHz, int divider)
            {
                lock (m_oLock)
                {
                    m_lTicksPerSecond = clockHz / divider;
                    m_oWatch = Stopwatch.StartNew();
                }
            }

            public static void GetTicker(out uint overflows, out ushort counter)
            {
                long lTicks;
                lock (m_oLock)
                {
                    lTicks = (long)(m_oWatch.Elapsed.TotalSeconds * m_lTicksPerSecond);
                }
                counter = (ushort)(lTicks & 0xFFFF);
                overflows = (uint)(lTicks >> 16);
            }
        }
        #endregion

        #region scan helpers
        /// <summary>
        /// One wavelength combination of a fluorescence measurement (see AbsorbanceScanItem).
        /// </summary>
        protected struct FluorescenceScanItem
        {
            public int iLabel;
            public int iLabelStep;
            public int iExWavelength;
            public int iExBandwidth;
            public string sExFilterUsage;
            public int iEmWavelength;
            public int iEmBandwidth;
            public string sEmFilterUsage;
            public int iNumberOfReads;
            public int iIntegrationTime;
        }

        /// <summary>
        /// Motor positions (e.g. "Z") of one reading setting.
        /// </summary>
        private class PositionData : Dictionary<string, int>
        {
        }

        /// <summary>
        /// Formula producing a data value for a wavelength and gain.
        /// </summary>
        protected interface IDataFactoryFormula
        {
            double GetDataResult(int iWavelength, int iGain);
        }
        #endregion

        #region Injector helper types
        /// <summary>
        /// An injector (name and reservoir volume).
        /// </summary>
        protected class InjectorValues
        {
            private string m_sName;
            private int m_iVolume;

            public string Name
            {
                get { return m_sName; }
                set { m_sName = value; }
            }

            public int Volume
            {
                get { return m_iVolume; }
                set { m_iVolume = value; }
            }
        }

        /// <summary>
        /// Speed and volume of one injection type of a channel.
        /// </summary>
        protected class InjectionSetting
        {
            private NumValue m_Speed = new NumValue(0, "0~0:1");
            private NumValue m_Volume = new NumValue(0, "0~0:1");

            public NumValue Speed
            {
                get { return m_Speed; }
                set { m_Speed = value; }
            }

            public NumValue Volume
            {
                get { return m_Volume; }
                set { m_Volume = value; }
            }
        }

        /// <summary>
        /// A dispenser channel and the injector it draws from.
        /// </summary>
        protected class InjectorChannel
        {
            private int m_iChannelNumber;
            private string m_sJoinedInjectorName = "";
            private bool m_bIsPrimed;
            private InjectionSetting m_DispenseSetting = new InjectionSetting();
            private InjectionSetting m_PrimeSetting = new InjectionSetting();
            private InjectionSetting m_RefillSetting = new InjectionSetting();
            private InjectionSetting m_RinseSetting = new InjectionSetting();
            private InjectionSetting m_BackflushSetting = new InjectionSetting();

            public int ChannelNumber
            {
                get { return m_iChannelNumber; }
                set { m_iChannelNumber = value; }
            }

            public string JoinedInjectorName
            {
                get { return m_sJoinedInjectorName; }
                set { m_sJoinedInjectorName = value; }
            }

            public bool IsPrimed
            {
                get { return m_bIsPrimed; }
                set { m_bIsPrimed = value; }
            }

            public InjectionSetting DispenseSetting
            {
                get { return m_DispenseSetting; }
            }

            public InjectionSetting PrimeSetting
            {
                get { return m_PrimeSetting; }
            }

            public InjectionSetting RefillSetting
            {
                get { return m_RefillSetting; }
            }

            public InjectionSetting RinseSetting
            {
                get { return m_RinseSetting; }
            }

            public InjectionSetting BackflushSetting
            {
                get { return m_BackflushSetting; }
            }
        }

        /// <summary>
        /// Channels that may be used together on wells of the given diameter range.
        /// </summary>
        protected class ChannelDiameterCombination
        {
            private NumRange m_WellDiameter;
            private string m_sCombinableChannels;
            private string m_sExclusiveUsableChannels;

            public NumRange WellDiameter
            {
                get { return m_WellDiameter; }
                set { m_WellDiameter = value; }
            }

            public string CombinableChannels
            {
                get { return m_sCombinableChannels; }
                set { m_sCombinableChannels = value; }
            }

            public string ExclusiveUsableChannels
            {
                get { return m_sExclusiveUsableChannels; }
                set { m_sExclusiveUsableChannels = value; }
            }

            /// <summary>
            /// The diameter as range text, e.g. "3500~6000".
            /// </summary>
            public string WellDiameterString
            {
                get { return m_WellDiameter == null ? "" : m_WellDiameter.ToString(); }
            }
        }

        protected partial class InjectorConfiguration
        {
            /// <summary>
            /// Waste tube content and capacity as "current,max".
            /// </summary>
            public string CurrentWasteValues
            {
                get { return m_iCurrentWasteTubVol + "," + m_iMaxWasteTubVolume; }
            }

            /// <summary>
            /// Adds the waste of a refill before a dispense; the tube cannot hold more than its
            /// capacity.
            /// </summary>
            public void CreateWaste()
            {
                m_iCurrentWasteTubVol = Math.Min(m_iCurrentWasteTubVol + WASTE_VOLUME_ON_STANDARDREFILL, m_iMaxWasteTubVolume);
            }

            public void EmptyWasteTube()
            {
                m_iCurrentWasteTubVol = 0;
            }

            public bool IsInjectorModeSupported(string sMode)
            {
                return Array.IndexOf(m_sArSupportedInjectorModes, sMode) >= 0;
            }

            public bool IsInjectorSupported(string sInjectorName)
            {
                return m_CollectionInjectorNames.Contains(sInjectorName);
            }

            /// <summary>
            /// Reservoir volume of the injector, 0 for an unknown name.
            /// </summary>
            public int InjectorVolume(string sInjectorName)
            {
                InjectorValues oValues = getInjectorValues(sInjectorName);
                return oValues == null ? 0 : oValues.Volume;
            }

            /// <summary>
            /// True when every entry is the number of an existing channel (1-based).
            /// </summary>
            public bool AreChannelsSupported(string[] sArChannels)
            {
                if (m_Channels == null || sArChannels.Length == 0)
                {
                    return false;
                }
                foreach (string sChannel in sArChannels)
                {
                    int iChannel;
                    if (!int.TryParse(sChannel, out iChannel) || iChannel < 1 || iChannel > m_Channels.Length || m_Channels[iChannel - 1] == null)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// "YES" or "NO" for each channel, joined by '|'.
            /// </summary>
            public string ChannelsPrimed(string[] sArChannels)
            {
                string sResult = "";
                foreach (string sChannel in sArChannels)
                {
                    InjectorChannel oChannel = getInjectorChannel(Convert.ToInt32(sChannel));
                    if (sResult.Length > 0)
                    {
                        sResult += SEQUENTIAL_USE;
                    }
                    sResult += (oChannel != null && oChannel.IsPrimed) ? PRIMED_ANSWER_YES : PRIMED_ANSWER_NO;
                }
                return sResult;
            }

            public void PrimeChannels(string[] sArChannels, bool[] bArPrime)
            {
                for (int i = 0; i < sArChannels.Length && i < bArPrime.Length; i++)
                {
                    InjectorChannel oChannel = getInjectorChannel(Convert.ToInt32(sArChannels[i]));
                    if (oChannel != null)
                    {
                        oChannel.IsPrimed = bArPrime[i];
                    }
                }
            }

            /// <summary>
            /// Sets the volume of one injection type on every listed channel; false when the
            /// value is not one volume inside the channel's range or a channel is unknown.
            /// </summary>
            public bool SetVolumes(string[] sArChannels, string sInjectionType, string[] sArVolumes)
            {
                if (sArVolumes.Length != 1)
                {
                    return false;
                }
                try
                {
                    foreach (string sChannel in sArChannels)
                    {
                        InjectorChannel oChannel = m_Channels[Convert.ToInt32(sChannel) - 1];
                        InjectionSetting oSetting;
                        switch (sInjectionType)
                        {
                            case SUPPORTED_INJECTIONTYPE_DISPENSE:
                                oSetting = oChannel.DispenseSetting;
                                break;
                            case SUPPORTED_INJECTIONTYPE_PRIME:
                                oSetting = oChannel.PrimeSetting;
                                break;
                            case SUPPORTED_INJECTIONTYPE_RINSE:
                                oSetting = oChannel.RinseSetting;
                                break;
                            case SUPPORTED_INJECTIONTYPE_REFILL:
                                oSetting = oChannel.RefillSetting;
                                break;
                            case SUPPORTED_INJECTIONTYPE_BACKFLUSH:
                                oSetting = oChannel.BackflushSetting;
                                break;
                            default:
                                return false;
                        }
                        oSetting.Volume.Value = Convert.ToInt32(sArVolumes[0]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}
