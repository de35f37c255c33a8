using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.Communication.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;

namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// This is the driver part for the Sunrise plate reader
    /// </summary>
    public partial class SunriseMini : ReaderCommon, IRanges, IMeasurement, ISensor, IBarcode, ICalibration, IGain,
        IRefGain, IInjector, IPolarization, ISlowMode, IStatus, IInformation, IChecking, IService, IPark, ITiming,
        IMovementReader, IMovement, IExcitation, IShaking, IReading, IReader, ILogging
    {
        public StringRange GetExcitationNameRange()
        {
            return GetNameRange(FilterSetType.EXCITATION);
        }

        #region Excitation filters

        /// <summary>
        /// Gets the wavelength range for excitation filters.
        /// </summary>
        /// <returns>An instance of NumRangeCollection</returns>
        public NumRangeCollection GetExcitationWavelengthRange()
        {
            return GetWavelengthRange(FilterSetType.EXCITATION);
        }

        /// <summary>
        /// Gets the bandwidth range for excitation filters.
        /// </summary>
        /// <returns>An instance of NumRangeCollection</returns>
        public NumRangeCollection GetExcitationBandwidthRange()
        {
            return GetBandwidthRange(FilterSetType.EXCITATION);
        }

        /// <summary>
        /// Gets the attenuation range for excitation filters.
        /// </summary>
        /// <returns>An instance of NumRangeCollection</returns>
        public NumRangeCollection GetExcitationAttenuationRange()
        {
            return GetAttenuationRange(FilterSetType.EXCITATION);
        }

        /// <summary>
        /// Clear all excitation filters, used before setting every excitation filter.
        /// </summary>
        public void ClearExcitations()
        {
            ClearFilterParams(FilterSetType.EXCITATION);
            // Cache removal runs from 0 through GetMaxFilters inclusive, which covers the prepare
            // slot 0 and measurement slots 1..max after the +1 shift.
            RemoveFromFilterCache(FilterSetType.EXCITATION, 0, GetMaxFilters(FilterSetType.EXCITATION));
        }

        /// <summary>
        /// Gets the maximum number of excitation filters installed.
        /// </summary>
        /// <returns>The maximum number of excitation filters</returns>
        public int GetMaxExcitations()
        {
            return GetMaxFilters(FilterSetType.EXCITATION);
        }

        private void SetExcitation(int iFrom,
            NumRange rngWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetFilterParams(FilterSetType.EXCITATION, iFrom, iFrom, rngWavelength, iBandwidth, iAttenuation, sUsage);
        }

        private void SetExcitation(int iFrom,
            int iTo,
            NumRange rngWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetFilterParams(FilterSetType.EXCITATION, iFrom, iTo, rngWavelength, iBandwidth, iAttenuation, sUsage);
        }

        private void SetExcitation(int iFrom,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetFilterParams(FilterSetType.EXCITATION, iFrom, iFrom, iWavelength, iBandwidth, iAttenuation, sUsage);
        }

        private void SetExcitations(int iFrom,
            int iTo,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetFilterParams(FilterSetType.EXCITATION, iFrom, iTo, iWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a measurement excitation filter to a range of wavelengths with a given band width and attenuation.
        /// </summary>
        /// <param name="iFrom">The index of the excitation filter</param>
        /// <param name="rngWavelength">The range of wavelengths</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filter's attenuation</param>
        /// <param name="sUsage">The usage of the filter</param>
        public void SetMeasurementExcitation(
            int iFrom,
            NumRange rngWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            // Measurement filters are stored one slot up because slot 0 holds the prepare filter;
            // measurement index 0 maps to filter 1.
            SetExcitation(iFrom + 1, rngWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a measurement excitation filter to a wavelength with a given band width and attenuation.
        /// </summary>
        /// <param name="iFrom">The index of the excitation filter</param>
        /// <param name="iWavelength">The wavelength</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filter's attenuation</param>
        /// <param name="sUsage">The usage of the filter</param>
        public void SetMeasurementExcitation(
            int iFrom,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetExcitation(iFrom + 1, iWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a range of measurement excitation filters to a wavelength with a given band width and attenuation.
        /// </summary>
        /// <param name="iFrom">The first of the excitation filter range</param>
        /// <param name="iTo">The last of the excitation filter range</param>
        /// <param name="iWavelength">The wavelength</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filters' attenuation</param>
        /// <param name="sUsage">The usage of the filters</param>
        public void SetMeasurementExcitations(
            int iFrom,
            int iTo,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            // Both ends are shifted by one, so measurement filters 0..2 become filters 1..3.
            SetExcitations(iFrom + 1, iTo + 1, iWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a prepare excitation filter to a range of wavelengths with a given band width and attenuation.
        /// </summary>
        /// <param name="iFrom">The index of the excitation filter</param>
        /// <param name="rngWavelength">The range of wavelengths</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filter's attenuation</param>
        /// <param name="sUsage">The usage of the filter</param>
        public void SetPrepareExcitation(
            int iFrom,
            NumRange rngWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            // Only index 0 is accepted for a prepare filter; a negative index passes this check
            // and still writes slot 0.
            if (iFrom > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            SetExcitation(0, rngWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a prepare excitation filter to a range of wavelengths with a given band width and attenuation.
        /// </summary>
        /// <param name="rngWavelength">The range of wavelengths</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filter's attenuation</param>
        /// <param name="sUsage">The usage of the filter</param>
        public void SetPrepareExcitation(
            NumRange rngWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetPrepareExcitation(0, rngWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a prepare excitation filter to a wavelength with a given band width and attenuation.
        /// </summary>
        /// <param name="iFrom">The index of the excitation filter</param>
        /// <param name="iWavelength">The wavelength</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filter's attenuation</param>
        /// <param name="sUsage">The usage of the filter</param>
        public void SetPrepareExcitation(
            int iFrom,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            if (iFrom > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            SetExcitation(0, iWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a prepare excitation filter to a wavelength with a given band width and attenuation.
        /// </summary>
        /// <param name="iWavelength">The wavelength</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filter's attenuation</param>
        /// <param name="sUsage">The usage of the filter</param>
        public void SetPrepareExcitation(
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            SetPrepareExcitation(0, iWavelength, iBandwidth, iAttenuation, sUsage);
        }

        /// <summary>
        /// Set a range of prepare excitation filters to a wavelength with a given band width and attenuation.
        /// </summary>
        /// <param name="iFrom">The first of the excitation filter range</param>
        /// <param name="iTo">The last of the excitation filter range</param>
        /// <param name="iWavelength">The wavelength</param>
        /// <param name="iBandwidth">The filter pass band</param>
        /// <param name="iAttenuation">The filters' attenuation</param>
        /// <param name="sUsage">The usage of the filters</param>
        public void SetPrepareExcitations(
            int iFrom,
            int iTo,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            // Ranges of prepare filters are rejected because only the single prepare slot 0
            // exists.
            throw InstrumentException.UnsupportedDriverFunction("SetPrepareExcitation");
        }

        #endregion

        #region Excitation internals

        private int GetFilterSetNum(FilterSetType eType, int i)
        {
            // The enum's integer value acts as a base offset, so the numbers of different filter
            // set types only stay apart if their enum values are spaced wider than the filter
            // count.
            return (int)eType + i;
        }

        private string GetFilterSetString(FilterSetType eType, int i)
        {
            // The key is "<type name>.<index>", for example "EXCITATION.3"; the same format is
            // used when adding, removing, testing and dumping.
            return string.Format("{0}.{1}", eType.ToString(), i);
        }

        /// <summary>
        /// Keep the cache of a filter set in sync.
        /// </summary>
        /// <param name="eType">The type of the filters to set</param>
        /// <param name="iFrom">The first filter to set</param>
        /// <param name="iTo">The last filter to set</param>
        /// <param name="iWavelength">The wavelength of the filter</param>
        /// <param name="iBandwidth">The bandwidth of the filter</param>
        /// <param name="iAttenuation">The attenuation of the filter</param>
        /// <param name="sUsage">The usage of the filter</param>
        private void AddToFilterCache(FilterSetType eType,
            int iFrom,
            int iTo,
            int iWavelength,
            int iBandwidth,
            int iAttenuation,
            string sUsage)
        {
            // Each filter index in [iFrom, iTo] gets the same four values; for EXCITATION 2..4 the
            // keys are "EXCITATION.2", "EXCITATION.3" and "EXCITATION.4".
            for (int i = iFrom; i <= iTo; ++i)
            {
                // iFilterSetNum is computed but the cache is keyed only by the string from
                // GetFilterSetString.
                int iFilterSetNum = GetFilterSetNum(eType, i);
                string sAccess = GetFilterSetString(eType, i);

                // Wavelength
                if (m_Wavelengths.ContainsKey(sAccess))
                {
                    m_Wavelengths[sAccess] = iWavelength;
                }
                else
                {
                    m_Wavelengths.Add(sAccess, iWavelength);
                }

                // Bandwidth
                if (m_Bandwidths.ContainsKey(sAccess))
                {
                    m_Bandwidths[sAccess] = iBandwidth;
                }
                else
                {
                    m_Bandwidths.Add(sAccess, iBandwidth);
                }

                // Attenuation
                if (m_Attenuations.ContainsKey(sAccess))
                {
                    m_Attenuations[sAccess] = iAttenuation;
                }
                else
                {
                    m_Attenuations.Add(sAccess, iAttenuation);
                }

                // Usage
                if (m_Usages.ContainsKey(sAccess))
                {
                    m_Usages[sAccess] = sUsage;
                }
                else
                {
                    m_Usages.Add(sAccess, sUsage);
                }
            }
        }

        /// <summary>
        /// Remove a range of filters from the cache describing a filter set.
        /// </summary>
        /// <param name="eType">The type of the filters</param>
        /// <param name="iFrom">The first filter to be removed</param>
        /// <param name="iTo">The last filter to be removed</param>
        private void RemoveFromFilterCache(FilterSetType eType, int iFrom, int iTo)
        {
            // Indices that are absent are skipped, so removing a range wider than what is cached
            // does not fail.
            for (int i = iFrom; i <= iTo; ++i)
            {
                int iFilterSetNum = GetFilterSetNum(eType, i);
                string sAccess = GetFilterSetString(eType, i);

                // Wavelength
                if (m_Wavelengths.ContainsKey(sAccess))
                {
                    m_Wavelengths.Remove(sAccess);
                }

                // Bandwidth
                if (m_Bandwidths.ContainsKey(sAccess))
                {
                    m_Bandwidths.Remove(sAccess);
                }

                // Attenuation
                if (m_Attenuations.ContainsKey(sAccess))
                {
                    m_Attenuations.Remove(sAccess);
                }

                // Usage
                if (m_Usages.ContainsKey(sAccess))
                {
                    m_Usages.Remove(sAccess);
                }
            }
        }

        /// <summary>
        /// Check if a range of filters is currently in the cache.
        /// </summary>
        /// <param name="eType">The filter set type</param>
        /// <param name="iFrom">The first of the filters to check for</param>
        /// <param name="iTo">The last of the filters to check for</param>
        /// <param name="iWavelength">The wavelength to test the cache for</param>
        /// <param name="iBandwidth">The bandwidth to test the cache for</param>
        /// <param name="iAttenuations">The attenuation to test the cache for</param>
        /// <param name="sUsage">The usage to check for</param>
        /// <returns>True if the filter is in the cache, false otherwise.</returns>
        private Boolean AreFiltersInCache(FilterSetType eType,
            int iFrom,
            int iTo,
            int iWavelength,
            int iBandwidth,
            int iAttenuations,
            string sUsage)
        {
            // An empty range (iFrom greater than iTo) returns true without checking anything.
            for (int i = iFrom; i <= iTo; ++i)
            {
                string sAccess = GetFilterSetString(eType, i);

                int iCachedWavelength;
                // A filter missing from any one of the four dictionaries counts as not cached, so
                // all four must be written together for a hit.
                if (m_Wavelengths.TryGetValue(sAccess, out iCachedWavelength) == false)
                {
                    return false;
                }
                if (iCachedWavelength != iWavelength)
                {
                    return false;
                }

                int iCachedBandwidth;
                if (m_Bandwidths.TryGetValue(sAccess, out iCachedBandwidth) == false)
                {
                    return false;
                }
                if (iCachedBandwidth != iBandwidth)
                {
                    return false;
                }

                int iCachedAttenuation;
                if (m_Attenuations.TryGetValue(sAccess, out iCachedAttenuation) == false)
                {
                    return false;
                }
                if (iCachedAttenuation != iAttenuations)
                {
                    return false;
                }

                string sCachedUsage;
                if (m_Usages.TryGetValue(sAccess, out sCachedUsage) == false)
                {
                    return false;
                }
                // CompareTo throws if the cached usage is null; a null usage argument compared
                // with a non-null cached value counts as a mismatch.
                if (sCachedUsage.CompareTo(sUsage) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sync with reader the cache to read all excitation and emission filters.
        /// </summary>
        private void SyncFilterCache()
        {
            SyncFilterCache(FilterSetType.EXCITATION);
            SyncFilterCache(FilterSetType.EMISSION);
        }

        /// <summary>
        /// Sync with reader the cache of a single filter set
        /// </summary>
        /// <param name="filterType">Type of the filterset to cache</param>
        private void SyncFilterCache(FilterSetType filterType)
        {
            // Only the entries of the given filter set type are removed before reading, so the
            // other filter set types keep their cached entries.
            // These locals are passed by ref and reused across iterations, so a filter whose read
            // fails keeps the previous filter's values in them until the next successful read.
            int wavelength, bandwidth, attenuation;
            wavelength = bandwidth = attenuation = 0;
            string usage = "";

            // An InstrumentException from GetMaxFilters is swallowed, leaving the cache empty
            // rather than failing the sync.
            try
            {
                int max = GetMaxFilters(filterType);
                RemoveFromFilterCache(filterType, 0, max);
                for (int i = 0; i < max; ++i)
                {
                    try
                    {
                        GetFilterParams(filterType, i, ref wavelength, ref bandwidth, ref attenuation, ref usage);
                        AddToFilterCache(filterType, i, i, wavelength, bandwidth, attenuation, usage);
                    }
                    catch (InstrumentException)
                    {
                        // A failure on filter 0 is skipped and the loop goes on to filter 1, but a
                        // failure on any later filter ends the scan; filters after the first gap
                        // are never cached.
                        if (i > 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (InstrumentException)
            {
            }
        }

        /// <summary>
        /// Dump all current filter parameters
        /// </summary>
        /// <returns>A byte array which can be used to restore the cache.</returns>
        private byte[] DumpFilterCache()
        {
            // Strings go through BinaryWriter's length-prefixed format and ints as 4 little-endian
            // bytes, which is what BinaryReader.ReadString and ReadInt32 expect in
            // RestoreFilterCache.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            // Version
            bw.Write("FRT01");

            // Wavelength
            bw.Write(m_Wavelengths.Count);
            // Dictionary enumeration order is not fixed, but the restore re-adds by key, so the
            // order of pairs within a block does not matter.
            foreach (KeyValuePair<string, int> pair in m_Wavelengths)
            {
                bw.Write(pair.Key);
                bw.Write(pair.Value);
            }

            // Bandwidth
            bw.Write(m_Bandwidths.Count);
            foreach (KeyValuePair<string, int> pair in m_Bandwidths)
            {
                bw.Write(pair.Key);
                bw.Write(pair.Value);
            }

            // Attenuation
            bw.Write(m_Attenuations.Count);
            foreach (KeyValuePair<string, int> pair in m_Attenuations)
            {
                bw.Write(pair.Key);
                bw.Write(pair.Value);
            }

            // Usages
            bw.Write(m_Usages.Count);
            foreach (KeyValuePair<string, string> pair in m_Usages)
            {
                bw.Write(pair.Key);
                bw.Write(pair.Value);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Restore the cache for all filter sets from a byte array
        /// </summary>
        /// <param name="arrDump">The array to use to restore the cache</param>
        private void RestoreFilterCache(byte[] arrDump)
        {
            // The dump must follow the exact layout DumpFilterCache writes: the "FRT01" tag, then
            // four blocks of a count followed by key/value pairs, in the order wavelength,
            // bandwidth, attenuation, usage.
            MemoryStream ms = new MemoryStream(arrDump);
            BinaryReader br = new BinaryReader(ms);

            string sVersion = br.ReadString();
            // Any dump whose leading string is not exactly "FRT01" is rejected before any cache
            // dictionary is replaced, so a bad tag leaves the current cache untouched.
            if (sVersion.CompareTo("FRT01") != 0)
            {
                throw InstrumentException.ParameterFormatError("DUMP");
            }

            // Wavelength
            int iEntries = br.ReadInt32();
            // Each dictionary is replaced as its block is read; if the stream ends or a duplicate
            // key appears partway, the caches read so far are already replaced and the rest keep
            // their old contents.
            m_Wavelengths = new Dictionary<string, int>();
            for (int i = 0; i < iEntries; ++i)
            {
                string sKey = br.ReadString();
                int iValue = br.ReadInt32();
                // Add throws on a duplicate key, so a dump with a repeated key in any block fails
                // the restore.
                m_Wavelengths.Add(sKey, iValue);
            }

            // Bandwidth
            iEntries = br.ReadInt32();
            m_Bandwidths = new Dictionary<string, int>();
            for (int i = 0; i < iEntries; ++i)
            {
                string sKey = br.ReadString();
                int iValue = br.ReadInt32();
                m_Bandwidths.Add(sKey, iValue);
            }

            // Attenuation
            iEntries = br.ReadInt32();
            m_Attenuations = new Dictionary<string, int>();
            for (int i = 0; i < iEntries; ++i)
            {
                string sKey = br.ReadString();
                int iValue = br.ReadInt32();
                m_Attenuations.Add(sKey, iValue);
            }

            // Usage
            iEntries = br.ReadInt32();
            m_Usages = new Dictionary<string, string>();
            for (int i = 0; i < iEntries; ++i)
            {
                string sKey = br.ReadString();
                string sValue = br.ReadString();
                m_Usages.Add(sKey, sValue);
            }
        }

        private String GetFilterSlideDescription(FilterSetType eType)
        {
            throw new Exception("Does not exist for F50");
        }

        private string GetFilterSlideType(FilterSetType eType)
        {
            throw new Exception("Does not exist for F50");
        }

        #endregion

        #region Shaking

        /// <summary>
        /// Resets the cached Shaking parameters
        /// </summary>
        /// <remarks>This is used for a reinitialization of the reader implementation</remarks>
        private void ResetShakingCache()
        {
            lock (SyncRoot)
            {
                m_ShakingAmplitudeRange.Clear();
                m_ShakingFrequencyRange.Clear();
                m_ShakingTimeRange.Clear();
                m_ShakingModeConstants.Clear();
                m_ShakingNamesRange.Clear();

                m_ShakingModeRange = null;
                m_sShakingMode = string.Empty;
                // -1 marks each numeric value as unread, so the next get queries the instrument
                // again.
                m_iShakingTime = -1;
                m_iShakingAmplitude = -1;
                m_iShakingFrequency = -1;
                m_sShakingMode = string.Empty;
            }
        }

        #endregion

        #region IShaking interface

        public override IShaking Shaking
        {
            get
            {
                // The shaking interface is exposed only when the instrument's function list
                // reports "SHK"; callers get null otherwise and must check before use.
                if (GetInstrumentFunctionList().IsAvailable("SHK"))
                {
                    return this;
                }
                return null;
            }
        }

        public StringRange GetShakingModeRange()
        {
            // This check runs outside the lock, so two threads may both build the range; each then
            // returns an equal "LINEAR" range.
            if (m_ShakingModeRange != null)
            {
                return m_ShakingModeRange;
            }
            lock (SyncRoot)
            {
                m_ShakingModeRange = new StringRange("LINEAR");
                return m_ShakingModeRange;
            }
        }

        public string GetShakingMode()
        {
            // An empty cached mode counts as unset and falls back to "LINEAR", which also happens
            // after ResetShakingCache.
            if (!(string.IsNullOrEmpty(m_sShakingMode)))
            {
                return m_sShakingMode;
            }
            lock (SyncRoot)
            {
                string sValue = "LINEAR";
                m_sShakingMode = sValue;
                return sValue;
            }
        }

        public void SetShakingMode(string mode)
        {
            if (m_sShakingMode == mode)
            {
                return;
            }
            // The mode is only cached and never sent to the instrument; "LINEAR" is the only mode
            // the range offers.
            m_sShakingMode = mode;
        }

        public StringRange GetShakingNamesRange(string mode)
        {
            StringRange rngShakingNames;
            // The cache is keyed by mode, but the instrument query does not include the mode, so
            // every mode caches the same answer.
            if (m_ShakingNamesRange.TryGetValue(mode, out rngShakingNames))
            {
                return rngShakingNames;
            }
            string strCommand = "#SHAKING NAME";
            lock (SyncRoot)
            {
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;

                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }

                rngShakingNames = new StringRange(strAnswer);

                // Add throws if another thread cached this mode between the unlocked lookup and
                // here, because the lookup is outside the lock.
                m_ShakingNamesRange.Add(mode, rngShakingNames);
                return rngShakingNames;
            }
        }

        public NumRange GetShakingTimeRange(string mode)
        {
            if (m_ShakingTimeRange.ContainsKey(mode))
            {
                return m_ShakingTimeRange[mode];
            }

            string strCommand = "#SHAKING TIME";

            lock (SyncRoot)
            {
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;

                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }
                NumRange rngValue = new NumRange(strAnswer);
                // Add throws if the same mode was added concurrently after the unlocked
                // ContainsKey check.
                m_ShakingTimeRange.Add(mode, rngValue);

                return rngValue;
            }
        }

        public Int32 GetShakingTime()
        {
            // A value of -1 marks the cache as unset; a negative answer parsed from the instrument
            // is never kept as a hit and is queried again each time.
            if (m_iShakingTime >= 0)
            {
                return m_iShakingTime;
            }

            string strCommand = "?SHAKING TIME";
            lock (SyncRoot)
            {
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }
                // Convert.ToInt32 throws FormatException on a non-numeric answer and leaves the
                // cache at its previous value.
                m_iShakingTime = Convert.ToInt32(strAnswer);
            }
            return m_iShakingTime;
        }

        public void SetShakingTime(Int32 time)
        {
            // Setting the value already cached sends nothing to the instrument, so an instrument
            // changed some other way is not corrected.
            if (m_iShakingTime == time)
            {
                return;
            }

            string strCommand = $"SHAKING TIME={time}";
            lock (SyncRoot)
            {
                string strResult = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(strResult, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }

                // The cache is updated only after the instrument accepts the command; a device
                // error leaves the old value cached.
                m_iShakingTime = Convert.ToInt32(time);
            }
        }

        public NumRange GetShakingAmplitudeRange(string mode)
        {
            if (m_ShakingAmplitudeRange.ContainsKey(mode))
            {
                return m_ShakingAmplitudeRange[mode];
            }

            lock (SyncRoot)
            {
                string strCommand = "#SHAKING AMPLITUDE";
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);

                Error deviceError;
                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }
                NumRange rngValue = new NumRange(strAnswer);
                m_ShakingAmplitudeRange.Add(mode, rngValue);

                return rngValue;
            }
        }

        public Int32 GetShakingAmplitude()
        {
            // -1 means not yet read; see GetShakingTime.
            if (m_iShakingAmplitude >= 0)
            {
                return m_iShakingAmplitude;
            }
            string strCommand = "?SHAKING AMPLITUDE";
            lock (SyncRoot)
            {
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }

                m_iShakingAmplitude = Convert.ToInt32(strAnswer);
            }
            return m_iShakingAmplitude;
        }

        public void SetShakingAmplitude(Int32 amplitude)
        {
            // An unchanged amplitude is not resent.
            if (m_iShakingAmplitude == amplitude)
            {
                return;
            }

            string strCommand = $"SHAKING AMPLITUDE={amplitude}";
            lock (SyncRoot)
            {
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }

                // Reached only after the instrument reported no error.
                m_iShakingAmplitude = Convert.ToInt32(amplitude);
            }
        }

        public NumRange GetShakingFrequencyRange(string mode)
        {
            if (m_ShakingFrequencyRange.ContainsKey(mode))
            {
                return m_ShakingFrequencyRange[mode];
            }

            lock (SyncRoot)
            {
                string strCommand = "#SHAKING FREQUENCY";
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);

                Error deviceError;
                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }

                NumRange rngValue = new NumRange(strAnswer);
                m_ShakingFrequencyRange.Add(mode, rngValue);

                //Everything went fine
                return rngValue;
            }
        }

        public Int32 GetShakingFrequency()
        {
            if (m_iShakingFrequency >= 0)
            {
                return m_iShakingFrequency;
            }
            string command = "?SHAKING FREQUENCY";
            lock (SyncRoot)
            {
                string response = SendCommand(command, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(response, out deviceError))
                {
                    ThrowDeviceException(command, deviceError);
                }
                m_iShakingFrequency = Convert.ToInt32(response);
            }
            return m_iShakingFrequency;
        }

        public void SetShakingFrequency(Int32 frequency)
        {
            // An unchanged frequency is not resent.
            if (m_iShakingFrequency == frequency)
            {
                return;
            }
            string strCommand = $"SHAKING FREQUENCY={frequency}";
            lock (SyncRoot)
            {
                string strAnswer = SendCommand(strCommand, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(strAnswer, out deviceError))
                {
                    ThrowDeviceException(strCommand, deviceError);
                }
                m_iShakingFrequency = frequency;
            }
        }

        public NumRange GetShakingConstants(string mode)
        {
            if (m_ShakingModeConstants.ContainsKey(mode))
            {
                return m_ShakingModeConstants[mode];
            }
            lock (SyncRoot)
            {
                // Every mode gets the fixed constant range "0|0"; nothing is asked of the
                // instrument.
                string strRangeValue = "0|0";
                NumRange rngValue = new NumRange(strRangeValue);
                m_ShakingModeConstants.Add(mode, rngValue);
                return rngValue;
            }
        }

        protected void ShakingAction(string action)
        {
            var cmd = $"SHAKING {action}";
            lock (SyncRoot)
            {
                var response = SendCommand(cmd, m_iDefaultTimeout);
                Error deviceError;
                if (IsInstrumentFailed(response, out deviceError))
                {
                    ThrowDeviceException(cmd, deviceError);
                }

                var iTimeout = 0;
                // The first reply must carry a busy timeout; without one the action cannot be
                // waited for and the reply is a format error.
                if (!ParseInstrumentBusyTimeout(response, ref iTimeout))
                {
                    throw InstrumentException.ReturnedStringFormatError(cmd, response);
                }

                // 3000 ms is added to the instrument's estimate so the final reply is not cut off;
                // an estimate of 10000 ms waits 13000 ms.
                iTimeout += 3000;
                //3 seconds extra time
                response = ReceiveString(iTimeout);
                if (IsInstrumentFailed(response, out deviceError))
                {
                    ThrowDeviceException(cmd, deviceError);
                }
            }
        }

        public void ShakingStart()
        {
            ShakingAction("ON");
        }

        public void ShakingStop()
        {
            // Stopping aborts the instrument instead of sending a shaking command.
            Abort();
        }

        public string ShakingFunctions
        {
            get { return "AMPLITUDE|FREQUENCY|MODE|TIME"; }
        }

        #endregion

        #region IReading interface

        public override IReading Reading
        {
            get { return this; }
        }

        /// <summary>
        /// Initialise all reading caches.
        /// </summary>
        private void ReadingInit()
        {
        }

        /// <summary>
        /// Reset the cache of reads
        /// </summary>
        private void ResetReadingCache()
        {
            // This clears only m_Reads; the read bounds and range caches keep their values.
            m_Reads.Clear();
        }

        /// <summary>
        /// Clear all the current Reads in the cache.
        /// </summary>
        public void ClearReads()
        {
            ResetReadingCache();
        }

        /// <summary>
        /// Gets the index of the last element which has been set into the cache.
        /// </summary>
        /// <returns></returns>
        private int GetMaxReads()
        {
            lock (SyncRoot)
            {
                return m_iReadsMaxIndex;
            }
        }

        /// <summary>
        /// Gets the default range of reads and returns a NumRange
        /// </summary>
        /// <param name="sType">The type of the range of reads to get</param>
        /// <returns>A NumRange</returns>
        private NumRange GetReadRange(string sType)
        {
            // The split result and the DARK remapping below are not used for the lookup; only the
            // unchanged sType is matched.
            string[] sSplitted = sType.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

            //Generate a string which shows where the parameter comes from.
            string sPrefix = string.Format("{0}", sType);

            string sDefaultValue = "".ToString(CultureInfo.InvariantCulture);

            if (sType.CompareTo("DARK") == 0)
            {
                sType = "INTEGRATION";
            }

            lock (SyncRoot)
            {
                // Only "SPEED" and "NUMBER" have fixed defaults; any other type reaches
                // ThrowDeviceException with a "#READS <type>" command text.
                switch (sPrefix)
                {
                    case "SPEED":
                        // The range is built from fixed text and the instrument is never asked.
                        sDefaultValue = "2500|10000";
                        break;

                    case "NUMBER":
                        sDefaultValue = "1~200:1";
                        break;

                    default:
                        Error e = new Error(0, "Unknown command string");
                        string sCmd = string.Format("#READS {0}", sPrefix);
                        ThrowDeviceException(sCmd, e);
                        break;
                }

                NumRange rngParser = new NumRange(sDefaultValue);

                // The cached range is replaced on every call, so each call returns a fresh range
                // built from the defaults.
                if (m_ReadRanges.ContainsKey(sPrefix))
                {
                    m_ReadRanges.Remove(sPrefix);
                }
                m_ReadRanges.Add(sPrefix, rngParser);

                return rngParser;
            }
        }

        private int GetReadLowerBound()
        {
            // The lower bound is fixed at 0 on first use, which allows index 0, the prepare slot.
            if (m_iReadLowerBound == -1)
            {
                m_iReadLowerBound = 0;
            }
            return m_iReadLowerBound;
        }

        private int GetReadUpperBound()
        {
            if (m_iReadUpperBound != -1)
            {
                return m_iReadUpperBound;
            }

            // The upper bound is latched from m_iReadsMaxIndex on first use and is not refreshed
            // if that index later changes.
            m_iReadUpperBound = m_iReadsMaxIndex;
            return m_iReadUpperBound;
        }

        /// <summary>
        /// Read a value from the Read variable.
        /// </summary>
        /// <param name="iFrom">Index of the first value of the read variable</param>
        /// <param name="iTo">Index of the last value of the read variable</param>
        /// <param name="sType">The type of the read variable</param>
        /// <returns>An integer array with the values read</returns>
        private int[] GetReads(int iFrom, int iTo, string sType)
        {
            // Both ends are checked against the bounds, but iFrom greater than iTo is not
            // rejected.
            if (iFrom < GetReadLowerBound())
            {
                throw new InstrumentException("illegal_index");
            }
            if (iTo > GetReadUpperBound())
            {
                throw new InstrumentException("illegal_index");
            }

            int[] iReads = FindReadsInCache(iFrom, iTo, sType);

            if (iReads != null)
            {
                return iReads;
            }

            lock (SyncRoot)
            {
                // On a cache miss every element of the requested range is set to the default
                // value of 0 and cached from iFrom.
                string sDefaultRead = "0";
                NumRange rngRead = new NumRange(sDefaultRead);
                int[] iDefault = rngRead.ToArray();
                iReads = new int[iTo - iFrom + 1];
                Garlario.At.Common.Arrays.Generic.Utils.Fill(iReads, iDefault[0]);

                AddToReadingCache(iFrom, sType, iReads);
            }
            return iReads;
        }

        /// <summary>
        /// Set the value of a read variable to the value in the array.
        /// </summary>
        /// <param name="iFrom">Index of the first element of the read variable</param>
        /// <param name="sType">The type of the read variable</param>
        /// <param name="iReads">The values to be set</param>
        private void SetReads(int iFrom, string sType, int[] iReads)
        {
            // An empty array gives iTo = iFrom - 1; a null array throws NullReferenceException.
            int iTo = iFrom + iReads.Length - 1;
            if (iFrom < GetReadLowerBound())
            {
                throw new InstrumentException("illegal_index");
            }
            if (iTo > GetReadUpperBound())
            {
                throw new InstrumentException("illegal_index");
            }

            int[] iCurrentTiming = FindReadsInCache(iFrom, iTo, sType);
            if (iCurrentTiming != null)
            {
                // An identical cached value makes the call a no-op.
                if (Garlario.At.Common.Arrays.Generic.Utils.Compare(iReads, iCurrentTiming) == 0)
                {
                    return;
                }
            }

            lock (SyncRoot)
            {
                AddToReadingCache(iFrom, sType, iReads);
            }
        }

        /// <summary>
        /// Set the value of a read variable to the same value for the range between
        /// iFrom and iTo.
        /// </summary>
        /// <param name="iFrom">The index of the first element in the variable</param>
        /// <param name="iTo">The index of the last element in the variable</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iRead">The value which should be set in every element of the variable</param>
        private void SetReads(int iFrom, int iTo, string sType, int iRead)
        {
            int[] arrReads = GetReads(iFrom, iTo, sType);

            // iTo - iFrom + 1 elements, so 1..3 gives three; iFrom greater than iTo + 1 throws on
            // the negative size.
            int[] arrToCompare = new int[iTo - iFrom + 1];
            Garlario.At.Common.Arrays.Generic.Utils.Fill(arrToCompare, iRead);

            // If the values differ from the filled array, the filled array is written.
            if (Garlario.At.Common.Arrays.Generic.Utils.Compare(arrToCompare, arrReads) == 0)
            {
                return;
            }

            lock (SyncRoot)
            {
                AddToReadingCache(iFrom, sType, arrToCompare);
            }
        }

        /// <summary>
        /// Gets the value of one element in the read variable.
        /// </summary>
        /// <param name="iFrom">The index of the wanted element</param>
        /// <param name="sType">The type of the variable</param>
        /// <returns>The value of the element at the given index</returns>
        private int GetRead(int iFrom, string sType)
        {
            int[] arrRead = GetReads(iFrom, iFrom, sType);
            // Index 0 of the result is always present, because GetReads returns at least one
            // element on a miss.
            return arrRead[0];
        }

        /// <summary>
        /// Set the value of one element in the variable.
        /// </summary>
        /// <param name="iFrom">The index of the wanted element</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iRead">The value to set</param>
        private void SetRead(int iFrom, string sType, int iRead)
        {
            int[] arrReads = new int[] { iRead };
            SetReads(iFrom, sType, arrReads);
        }

        /// <summary>
        /// Get the value of the first element of the variable.
        /// </summary>
        /// <param name="sType">The type of the variable</param>
        /// <returns>Return the value of the first element in the variable</returns>
        private int GetRead(string sType)
        {
            return GetRead(0, sType);
        }

        /// <summary>
        /// Set the value of the first element of the read variable.
        /// </summary>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iRead">The value to set</param>
        private void SetRead(string sType, int iRead)
        {
            SetRead(0, sType, iRead);
        }

        /// <summary>
        /// Gets the range of the measurement Read command.
        /// </summary>
        /// <param name="sType">The type of the measurement read to extract the range from</param>
        /// <returns>A <see cref="NumRange"/> containing all allowed values</returns>
        public NumRange GetMeasurementReadRange(string sType)
        {
            return GetReadRange(sType);
        }

        /// <summary>
        /// Set one element of the measurement Read to a value
        /// </summary>
        /// <param name="sType">The type of the variable to set</param>
        /// <param name="iRead">The value to set the first element with</param>
        public void SetMeasurementRead(string sType, int iRead)
        {
            // Measurement reads are shifted one slot up, as with the filters; the parameterless
            // form writes measurement element 0 into slot 1.
            SetRead(1, sType, iRead);
        }

        /// <summary>
        /// Set one element of the measurement read to a value.
        /// </summary>
        /// <param name="iFrom">Index of the element to set</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iRead">The value to set the element with</param>
        public void SetMeasurementRead(int iFrom, string sType, int iRead)
        {
            SetRead(iFrom + 1, sType, iRead);
        }

        /// <summary>
        /// Set a range of values in the measurement read variable.
        /// </summary>
        /// <param name="iFrom">Index from where to start setting elements</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iReads">An array of integer, each containing the value for one element in the read variable</param>
        public void SetMeasurementReads(int iFrom, string sType, int[] iReads)
        {
            SetReads(iFrom + 1, sType, iReads);
        }

        /// <summary>
        /// Set a range of values in the measurement read variable to the same value
        /// </summary>
        /// <param name="iFrom">Index from where to start setting elements</param>
        /// <param name="iTo">Index from where to stop setting elements</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iRead">The value to set all elements to</param>
        public void SetMeasurementReads(int iFrom, int iTo, string sType, int iRead)
        {
            SetReads(iFrom + 1, iTo + 1, sType, iRead);
        }

        /// <summary>
        /// Gets the value of a single element in the read variable.
        /// </summary>
        /// <param name="iFrom">The index of the array</param>
        /// <param name="sType">The type of the variable to get the value from</param>
        /// <returns></returns>
        public int GetMeasurementRead(int iFrom, string sType)
        {
            return GetRead(iFrom + 1, sType);
        }

        /// <summary>
        /// Gets a range of values which are set by SetMeasurementReads
        /// </summary>
        /// <param name="iFrom">The first index of the variable</param>
        /// <param name="iTo">The last index of the variable</param>
        /// <param name="sType">The type of the variable to get the values from</param>
        /// <returns>An integer array containing the values</returns>
        public int[] GetMeasurementReads(int iFrom, int iTo, string sType)
        {
            return GetReads(iFrom + 1, iTo + 1, sType);
        }

        /// <summary>
        /// Gets a value of the first read element of a variable
        /// </summary>
        /// <param name="sType">The type of the variable to get the value from</param>
        /// <returns></returns>
        public int GetMeasurementRead(string sType)
        {
            return GetRead(1, sType);
        }

        /// <summary>
        /// The range of types which can be given into GetMeasurementReadRange.
        /// </summary>
        public StringRange MeasurementReadTypeRange
        {
            // These types must match the cases GetReadRange knows, otherwise asking for the range
            // throws.
            get { return new StringRange(new[] { "NUMBER", "SPEED" }, RangeSortMode.Unsorted); }
        }

        /// <summary>
        /// Gets the range of a prepare read variable.
        /// </summary>
        /// <param name="sType">The type of the variable to get the range from</param>
        /// <returns>A NumRange containing all possible values</returns>
        public NumRange GetPrepareReadRange(string sType)
        {
            return GetReadRange(sType);
        }

        /// <summary>
        /// Set the whole element of a prepare read variable
        /// </summary>
        /// <param name="sType">The variable to set the value to</param>
        /// <param name="iRead">The value to set the first element with</param>
        public void SetPrepareRead(string sType, int iRead)
        {
            SetRead(0, sType, iRead);
        }

        /// <summary>
        /// Set one element of the prepare read variable
        /// </summary>
        /// <param name="iFrom">The index of the element to set the value to</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iRead">The value to set the first element with</param>
        public void SetPrepareRead(int iFrom, string sType, int iRead)
        {
            // Only element 0 exists for prepare reads; any value of iFrom that is not positive
            // writes slot 0.
            if (iFrom > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            SetRead(0, sType, iRead);
        }

        /// <summary>
        /// Set a range of values of a prepare read variable.
        /// </summary>
        /// <param name="iFrom">Index of the first element to set the value to</param>
        /// <param name="sType">The type of the variable to set the values to</param>
        /// <param name="iReads">Array of int, containing the values</param>
        public void SetPrepareReads(int iFrom, string sType, int[] iReads)
        {
            throw InstrumentException.UnsupportedDriverFunction("SetPrepareReads");
        }

        /// <summary>
        /// Set every element of a range of read variables to the same value
        /// </summary>
        /// <param name="iFrom">Index of the first element to set the value to</param>
        /// <param name="iTo">Index of the last element to set the values to</param>
        /// <param name="sType">The variable on which to set the values to</param>
        /// <param name="iRead"></param>
        public void SetPrepareReads(int iFrom, int iTo, string sType, int iRead)
        {
            throw InstrumentException.UnsupportedDriverFunction("SetPrepareReads");
        }

        /// <summary>
        /// Gets the value of a prepare read variable inside an integer
        /// </summary>
        /// <param name="iFrom">The index of the element to read</param>
        /// <param name="sType">The variable</param>
        /// <returns>The value an integer containing the requested values</returns>
        public int GetPrepareRead(int iFrom, string sType)
        {
            if (iFrom > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            return GetRead(iFrom, sType);
        }

        /// <summary>
        /// Gets a range of value saved in a prepare variable
        /// </summary>
        /// <param name="iFrom">The index of the first element to read</param>
        /// <param name="iTo">The index of the last element to read</param>
        /// <param name="sType">The variable to get the values from</param>
        /// <returns>An integer array containing the requested values</returns>
        public int[] GetPrepareReads(int iFrom, int iTo, string sType)
        {
            // Both ends must be 0 or below; a negative iFrom is then rejected by the lower bound
            // check in GetReads.
            if (iFrom > 0 || iTo > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            return GetReads(iFrom, iTo, sType);
        }

        /// <summary>
        /// Gets a value of the first read element of a variable
        /// </summary>
        /// <param name="sType">The variable to get the value from</param>
        /// <returns></returns>
        public int GetPrepareRead(string sType)
        {
            return GetRead(0, sType);
        }

        /// <summary>
        /// The range of types which can be given into GetPrepareReadRange.
        /// </summary>
        public StringRange PrepareReadTypeRange
        {
            // Only NUMBER is offered for prepare reads, though GetReadRange also accepts SPEED.
            get { return new StringRange(new[] { "NUMBER" }, RangeSortMode.Unsorted); }
        }

        /// <summary>
        /// Add one or more values to the cache. 
        /// </summary>
        /// <param name="iFrom">The index of the first element in the read variable</param>
        /// <param name="sType">The type of the variable</param>
        /// <param name="iReads">An array containing the values</param>
        private void AddToReadingCache(int iFrom, string sType, int[] iReads)
        {
            int iTo = iFrom + iReads.Length - 1;

            for (int i = iFrom; i <= iTo; ++i)
            {
                // Keys follow the "<type>.<index>" form used for filters, so "NUMBER.1" is
                // measurement element 0.
                string sElementId = string.Format("{0}.{1}", sType, i);
                // iReads is read with an offset relative to iFrom, so element i of the variable
                // takes iReads[i - iFrom].
                int iRead = iReads[i - iFrom];

                if (m_Reads.ContainsKey(sElementId))
                {
                    m_Reads[sElementId] = iRead;
                }
                else
                {
                    m_Reads.Add(sElementId, iRead);
                }
            }
        }

        /// <summary>
        /// Look up a range of values in the cache of reads.
        /// </summary>
        /// <param name="iFrom">The index of the first element in the read variable</param>
        /// <param name="iTo">The index of the last element in the read variable</param>
        /// <param name="sType">The type of the variable</param>
        /// <returns>The cached values, or null if any element is missing; an empty array for an empty range</returns>
        private int[] FindReadsInCache(int iFrom, int iTo, string sType)
        {
            if (iTo < iFrom)
            {
                return new int[0];
            }
            int[] iReads = new int[iTo - iFrom + 1];
            for (int i = iFrom; i <= iTo; ++i)
            {
                if (!m_Reads.TryGetValue(string.Format("{0}.{1}", sType, i), out iReads[i - iFrom]))
                {
                    return null;
                }
            }
            return iReads;
        }

        #endregion
    }
}
