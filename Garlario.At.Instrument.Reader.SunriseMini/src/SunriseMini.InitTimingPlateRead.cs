using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

using Garlario.At.Common;
using Garlario.At.Common.Arrays.Generic;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;

using log4net;

namespace Garlario.At.Instrument.Reader
{
    public partial class SunriseMini : ReaderCommon,
                                        IRanges,
                                        IMeasurement,
                                        ISensor,
                                        IBarcode,
                                        ICalibration,
                                        IGain,
                                        IRefGain,
                                        IInjector,
                                        IPolarization,
                                        ISlowMode,
                                        IStatus,
                                        IInformation,
                                        IChecking,
                                        IService,
                                        IPark,
                                        ITiming,
                                        IMovementReader,
                                        IMovement,
                                        IExcitation,
                                        IShaking,
                                        IReading,
                                        IReader,
                                        ILogging
    {
        /// <summary>
        /// Writes the named configuration block to the module. The device replies in two stages:
        /// first a busy answer that carries the expected duration, then the final result once the
        /// write has finished.
        /// </summary>
        public void FlushConfig(string type, string module)
        {
            string sCmd;
            string sResult;
            Error error;
            int configTimeout;

            // Both arguments must be non-empty. They are upper-cased before sending, so the
            // caller's casing does not matter.
            if (type.Length == 0)
            {
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "type");
            }

            if (module.Length == 0)
            {
                throw new InstrumentException("ERR_ILLEGAL_PARAMETER_FORMAT", "module");
            }

            // The whole send and receive exchange holds SyncRoot. This stops another command from
            // reading the second reply meant for this one.
            lock (this.SyncRoot) 
            {
                sCmd = String.Format("CONFIG {0},WRITE,{1}", type.ToUpper(), module.ToUpper());

                // some configs take some time
                sResult = SendCommand(sCmd, m_iDefaultTimeout);
                if (this.IsInstrumentFailed(sResult, out error))
                {
                    this.ThrowDeviceException(sCmd, error);
                }

                // The busy reply must contain a parsable timeout. If it does not, the reply counts
                // as malformed, even when the device reported no failure.
                configTimeout = 0;
                if (ParseInstrumentBusyTimeout(sResult, ref configTimeout) == false)
                {
                    throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
                }

                // If the busy reply gives zero or a negative value, the wait for the final reply
                // falls back to 8000 ms.
                if (configTimeout <= 0)
                    configTimeout = 8000;
                sResult = ReceiveString(configTimeout);
                if (this.IsInstrumentFailed(sResult, out error))
                {
                    this.ThrowDeviceException(sCmd, error);
                }
            }
        }

        /// <summary>
        /// Clears buffers, releases any reader resources 
        /// and initializes the reader instrument.
        /// </summary>
        public void Reset()
        {
            // The order matters. Caches and definitions are dropped first, so nothing read before
            // the forced init survives it. Definitions are then fetched again from the freshly
            // initialized device.
            ResetAllCaches(); 
            InvalidateInstrumentDefinitions();

            Init(Common.INITOPTION.Force);

            GetInstrumentDefinitions(); 
        }

        /// <summary>
        /// Resyncs the reader, to initialize it or get it out of an error status.
        /// </summary>
        /// <param name="sOption">Actually an instrument - specific parameter to give information about what/how the reader should be initialized (i.g. instruments dependent or NULL).</param>
        /// <exception cref="InstrumentException">Failed to init reader.</exception>
        public void Init(string sOption)
        {
            #region Parameter Check
            #endregion

            // Listeners always get InitializationBegin first. On every path that returns or throws
            // after the INIT reply, they also get a matching InitializationEnd, so the begin/end
            // pair stays balanced.
            lock (this.SyncRoot)
            {
                SendStartInitMessage();

                string sCmd = String.Format("INIT {0}", sOption);
                string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                Error error;
                if (this.IsInstrumentFailed(sResult, out error))
                {
                    // This path raises the end event inline rather than through
                    // SendEndInitMessage. The effect is the same: listeners see InitializationEnd
                    // before the exception.
                    if (m_oMessageArrived != null)
                    {
                        MessageEventArgs eventArgs = new MessageEventArgs();
                        eventArgs.MessageType = InstrumentMessageType.InitializationEnd;
                        m_oMessageArrived(this, eventArgs);
                    }

                    ThrowDeviceException(sCmd, error, InstrumentReaderSunriseMiniLocalization.ERR_INITIALIZATION);
                }

                int initTimeout = 0;

                // An init reply without a parsable busy timeout counts as a format error. Unlike
                // the other commands, no default applies here. initTimeout stays 0 only when
                // parsing succeeds with 0.
                if (this.ParseInstrumentBusyTimeout(sResult, ref initTimeout) == false)
                {
                    SendEndInitMessage();
                    
                    throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
                }

                // switch on long timeout
                sResult = ReceiveString(initTimeout);
                if (this.IsInstrumentFailed(sResult, out error))
                {
                    SendEndInitMessage();

                    // If building the localized initialization error throws, the failure is
                    // logged. The plain device exception is then thrown instead, so the caller
                    // still gets the device error.
                    try
                    {
                        ThrowDeviceException(sCmd, error, InstrumentReaderSunriseMiniLocalization.ERR_INITIALIZATION);
                    }
                    catch (Exception ex)
                    {
                        Logging.Warn("GetLastErrors threw an exception: " + ex.ToString());
                        ThrowDeviceException(sCmd, error);
                    }
                }

                // After a successful init the carrier is moved out before InitializationEnd is
                // raised. Listeners therefore see the end event only once the plate is out.
                PlateOut();

                SendEndInitMessage();
            }
        }

        /// <summary>
        /// Sends start init message.
        /// </summary>
        private void SendStartInitMessage()
        {
            if (m_oMessageArrived != null)
            {
                MessageEventArgs eventArgs = new MessageEventArgs();
                eventArgs.MessageType = InstrumentMessageType.InitializationBegin;
                m_oMessageArrived(this, eventArgs);
            }
        }

        /// <summary>
        /// Sends end init message.
        /// </summary>
        private void SendEndInitMessage()
        {
            if (m_oMessageArrived != null)
            {
                MessageEventArgs eventArgs = new MessageEventArgs();
                eventArgs.MessageType = InstrumentMessageType.InitializationEnd;
                m_oMessageArrived(this, eventArgs);
            }
        }

        public void ShowDefineFilterDialog(IWin32Window parent)
        {
            FormFilterDialog filterDlg = new FormFilterDialog((Common.Reader.IReader)this);
            filterDlg.ShowDialog(parent);
        }

        public void ShowDefineFilterDialog(IWin32Window parent, bool bEjectWrongFilterSlides)
        {
            FormFilterDialog filterDlg = new FormFilterDialog((Common.Reader.IReader)this);
            filterDlg.ShowDialog(parent);
        }

        public void ShowUserSettingDialog(IWin32Window parent)
        {
            FormUserSettings userSettings = new FormUserSettings(this);
            userSettings.ShowDialog(parent);
        } 

        public string GetValidationMode()
        {
            return m_ValidationMode.ToString();
        }

        public void SetValidationMode(String mode)
        {
            // Enum.Parse is case-sensitive here. A name that is not a VALIDATIONMODE member throws
            // ArgumentException, and the current mode is left unchanged.
            this.m_ValidationMode = (VALIDATIONMODE)Enum.Parse(typeof(VALIDATIONMODE), mode);
        }
        
        private VALIDATIONMODE ValidationMode
        {
            get { return m_ValidationMode; }
            set { m_ValidationMode = value; }
        }

        public override ITiming Timing
        {
            get { return this; }
        }

        private void TimingInit()
        {
        }

        /// <summary>
        /// Clears both the per-index time values and the cached ranges per type. The next Get
        /// therefore rebuilds them.
        /// </summary>
        private void ResetTimingCache()
        {
            m_Times.Clear();
            m_TimeRanges.Clear();
        }

        public void ClearTimes()
        {
            ResetTimingCache();
        }

        private int GetMaxTimes()
        {
            int iResult;
            Monitor.Enter(this.SyncRoot);
            try
            {
                iResult = m_iTimeMaxIndex;
            }
            finally
            {
                Monitor.Exit(this.SyncRoot);
            }
            return iResult;
        }

        private NumRange GetTimeRange(string sType)
        {
            // Ranges are cached under the type string exactly as given. "READDELAY" and
            // "readdelay" are separate keys.
            string[] temp = sType.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string cacheItem = String.Format("{0}", sType);
            NumRange result;
            if (m_TimeRanges.TryGetValue(cacheItem, out result))
            {
                return result;
            }
            if (sType.CompareTo("DARK") == 0)
            {
                sType = "INTEGRATION";	//does not have an own type range in the registry
            }

            lock (this.SyncRoot) 
            {
                string definitionResult = "";
                // The switch uses cacheItem, the original string. Only "READDELAY" has a range,
                // "0~1000000:1000". Every other key throws a device exception with the "#TIME
                // <type>" command text, and nothing is cached for it.
                switch (cacheItem)
                {
                    case "READDELAY":
                        definitionResult = "0~1000000:1000";
                        break;

                    default: // error - address does not exist
                        Error error = new Error(0, "Unknown command string");
                        String command = String.Format("#TIME {0}", cacheItem);
                        ThrowDeviceException(command, error);
                        break;
                }
                result = new NumRange(definitionResult);
                m_TimeRanges.Add(cacheItem, result);
            }

            return result;
        }

        private int GetTimeLowerBound()
        {
            // A value of -1 marks the lower bound as not yet known. It is resolved lazily to index
            // 0, which is the prepare-time slot.
            if (m_iTimeLowerBound == -1)
                m_iTimeLowerBound = 0;

            return m_iTimeLowerBound;
        }

        private int GetTimeUpperBound()
        {
            // A value of -1 marks the upper bound as not yet known. Once set, it is taken from
            // m_iTimeMaxIndex and kept until something resets the field.
            if (m_iTimeUpperBound != -1)
                return m_iTimeUpperBound;

            lock (this.SyncRoot)
            {
                m_iTimeUpperBound = m_iTimeMaxIndex;
            }
            return m_iTimeUpperBound;
        }

        private int[] GetTimes(int iFrom, int iTo, string sType)
        {
            #region Parameter Check            

            // Both bounds are checked before the cache is consulted. An out-of-range index throws
            // even if the cache happens to hold a value for it.
            if (iFrom < GetTimeLowerBound())
            {
                throw new InstrumentException("illegal_index");
            }
            if (iTo > GetTimeUpperBound())
            {
                throw new InstrumentException("illegal_index");
            }
            #endregion

            // A hit requires every index from iFrom to iTo to be cached. If one index is missing,
            // the whole range counts as a miss.
            int[] iResult = SearchInTimingCache(iFrom, iTo, sType);
            if (iResult != null)
            {
                return iResult;
            }
            lock (this.SyncRoot)
            {
                // On a miss, an array with one entry per index from iFrom to iTo, each set to the
                // value of the range string "0", is cached starting at iFrom and returned. Later
                // reads of those indexes then hit the cache.
                String sResult = "0";
                NumRange oNumRange = new NumRange(sResult);
                iResult = new int[iTo - iFrom + 1];
                Utils.Fill(iResult, oNumRange.ToArray()[0]);
                AddToTimingCache(iFrom, sType, iResult);
            }
            return iResult;
        }

        private void SetTimes(int iFrom, string sType, int[] iTimes)
        {
            #region Parameter Check
            // This is the last index written. For example, iFrom = 2 with three times gives to =
            // 4, covering indexes 2, 3 and 4.
            int to = iFrom + iTimes.Length - 1;
            if (iFrom < GetTimeLowerBound())
            {
                throw new InstrumentException("illegal_index");
            }
            if (to > GetTimeUpperBound())
            {
                throw new InstrumentException("illegal_index");
            }
            #endregion

            int[] iResult = SearchInTimingCache(iFrom, to, sType);
            // If the cache already holds exactly these values for the whole range, the write is
            // skipped.
            if (iResult != null && Utils.Compare(iTimes, iResult) == 0)
            {
                return;
            }
            lock (this.SyncRoot)
            {
                AddToTimingCache(iFrom, sType, iTimes);
            }
        }

        private void SetTimes(int iFrom, int iTo, string sType, int iTime)
        {
            // This reads through GetTimes, so the bound checks on iFrom and iTo happen there. It
            // may also seed the cache before the comparison.
            int[] iResult = GetTimes(iFrom, iTo, sType);
            // Builds iTo - iFrom + 1 copies of iTime. For example, 3..5 with 200 gives {200, 200,
            // 200}.
            int[] iTimes = new int[iTo - iFrom + 1];
            Utils.Fill(iTimes, iTime);
            if (Utils.Compare(iTimes, iResult) == 0)
            {
                return;
            }
            lock (this.SyncRoot)
            {
                AddToTimingCache(iFrom, sType, iTimes);
            }
        }

        private int GetTime(int iFrom, string sType)
        {
            int[] iResult = GetTimes(iFrom, iFrom, sType);
            int iTime = iResult[0];
            return iTime;
        }

        private void SetTime(int iFrom, string sType, int iTime)
        {
            #region Parameter Check
            #endregion

            int[] iTimes = new int[1] { iTime };
            SetTimes(iFrom, sType, iTimes);
        }

        /// <summary>
        /// Index 0 is the prepare-time slot. Measurement times start at index 1.
        /// </summary>
        private int GetTime(string sType)
        {
            return GetTime(0, sType);
        }

        private void SetTime(string sType, int iTime)
        {
            SetTime(0, sType, iTime);
        }

        public NumRange GetMeasurementTimeRange(string sType)
        {
            return GetTimeRange(sType);
        }

        /// <summary>
        /// Measurement index n is stored at timing index n + 1, because slot 0 belongs to the
        /// prepare time. For example, measurement 0 of "LAG" lives under the key "LAG.1".
        /// </summary>
        public void SetMeasurementTime(string sType, int iTime)
        {
            SetTime(1, sType, iTime);
        }

        public void SetMeasurementTime(int iFrom, string sType, int iTime)
        {
            SetTime(iFrom + 1, sType, iTime);
        }

        public void SetMeasurementTimes(int iFrom, string sType, int[] iTimes)
        {
            SetTimes(iFrom + 1, sType, iTimes);
        }

        public void SetMeasurementTimes(int iFrom, int iTo, string sType, int iTime)
        {
            SetTimes(iFrom + 1, iTo + 1, sType, iTime);
        }

        public int GetMeasurementTime(int iFrom, string sType)
        {
            return GetTime(iFrom + 1, sType);
        }

        public int[] GetMeasurementTimes(int iFrom, int iTo, string sType)
        {
            return GetTimes(iFrom + 1, iTo + 1, sType);
        }

        public int GetMeasurementTime(string sType)
        {
            return GetTime(1, sType);
        }

        public StringRange MeasurementTimeTypeRange
        {
            get 
            {
                return new StringRange(new string[] {"INTEGRATION", "LAG", "READDELAY", "FLASH"}, RangeSortMode.None);
            }
        }

        /// <summary>
        /// Prepare and measurement times share one range lookup per type.
        /// </summary>
        public NumRange GetPrepareTimeRange(string sType)
        {
            return GetTimeRange(sType);
        }

        public void SetPrepareTime(string sType, int iTime)
        {
            SetTime(0, sType, iTime);
        }

        /// <summary>
        /// Only index 0 exists for prepare times. Any positive iFrom is rejected. A negative iFrom
        /// is not rejected here, but it still lands on index 0, because the value passed on is the
        /// literal 0, not iFrom.
        /// </summary>
        public void SetPrepareTime(int iFrom, string sType, int iTime)
        {
            #region Parameter Check
            if (iFrom > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            #endregion

            SetTime(0, sType, iTime);
        }

        public void SetPrepareTimes(int iFrom, string sType, int[] iTimes)
        {
            throw InstrumentException.UnsupportedDriverFunction("SetPrepareTimes");
        }

        public void SetPrepareTimes(int iFrom, int iTo, string sType, int iTime)
        {
            throw InstrumentException.UnsupportedDriverFunction("SetPrepareTimes");
        }

        public int GetPrepareTime(int iFrom, string sType)
        {
            #region Parameter Check
            if (iFrom > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            #endregion

            // This passes iFrom through unchanged rather than a literal 0. A negative iFrom then
            // fails on the lower-bound check in GetTimes.
            return GetTime(iFrom, sType);
        }

        public int[] GetPrepareTimes(int iFrom, int iTo, string sType)
        {
            #region Parameter Check
            // Both ends must be at most 0. Either one being positive reports an out-of-range error
            // named "From".
            if (iFrom > 0 || iTo > 0)
            {
                throw InstrumentException.ParameterIndexOutOfRangeError("From");
            }
            #endregion

            return GetTimes(iFrom, iTo, sType);
        }

        public int GetPrepareTime(string sType)
        {
            return GetTime(0, sType);
        }

        public StringRange PrepareTimeTypeRange
        {
            get 
            {
                return new StringRange(new string[] { "INTEGRATION" }, RangeSortMode.None);
            }
        }

        /// <summary>
        /// Keys have the form "&lt;type&gt;.&lt;index&gt;". For example, iFrom = 2 with {10, 20}
        /// under "LAG" writes "LAG.2" = 10 and "LAG.3" = 20, overwriting any existing entries.
        /// </summary>
        private void AddToTimingCache(int iFrom, string sType, int[] iTimes)
        {
            int iTo = iFrom - 1 + iTimes.Length;
            for (int i = iFrom; i <= iTo; i++)
            {
                string sAddress = String.Format("{0}.{1}", sType, i);
                int iDataResult = iTimes[i - iFrom];
                if (m_Times.ContainsKey(sAddress))
                {
                    m_Times[sAddress] = iDataResult;
                }
                else
                {
                    m_Times.Add(sAddress, iDataResult);
                }
            }
        }

        /// <summary>
        /// Returns the values in index order, or null as soon as one index is missing. Partial
        /// results are never returned.
        /// </summary>
        private int[] SearchInTimingCache(int iFrom, int iTo, string type)
        {
            List<int> result = new List<int>();
            for (int i = iFrom; i <= iTo; i++)
            {
                string cacheItem = String.Format("{0}.{1}", type, i);
                int cachedData;
                if (m_Times.TryGetValue(cacheItem, out cachedData))
                {
                    result.Add(cachedData);
                }
                else
                {
                    return null;
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Layout: the tag "TRT01", the entry count as Int32, then each key as a length-prefixed
        /// BinaryWriter string followed by its Int32 value. Only the per-index times are dumped;
        /// cached ranges are not.
        /// </summary>
        private byte[] DumpTimingCache()
        {
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(256);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(memStream);

            binWriter.Write("TRT01");
            binWriter.Write(m_Times.Count);
            foreach (KeyValuePair<string, int> pair in m_Times)
            {
                binWriter.Write(pair.Key);
                binWriter.Write(pair.Value);
            }

            return memStream.ToArray();
        }

        private void RestoreTimingCache(byte[] arrDump)
        {
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(arrDump);
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream);

            string sFormat = binReader.ReadString();

            // The tag must match exactly, or the dump is rejected before any state changes.
            if (sFormat.CompareTo("TRT01") != 0)
            {
                throw InstrumentException.ParameterFormatError("DUMP");
            }

            int iCount = binReader.ReadInt32();
            // The existing times are replaced, not merged. Because this happens before the entries
            // are read, a truncated dump can leave a partly filled cache. A duplicate key makes
            // Dictionary.Add throw.
            m_Times = new Dictionary<string, int>();
            for (int i = 0; i < iCount; i++)
            {
                string sAddress = binReader.ReadString();
                int iValue = binReader.ReadInt32();

                m_Times.Add(sAddress, iValue);
            }
        }
        /// <summary>
        /// An Instrument dependent constant used to convert a timer tick value to microseconds.
        /// </summary>
        /// <remarks>(numeric ticker value)*(timer unit in microseconds) = tick value in microseconds</remarks>
        public ulong ToMicroSeconds(ITimerTicker ticker)
        {
            return ticker.ToMicroSeconds();
        }

        /// <summary>
        /// Converts the specified microseconds to a <see cref="ITimerTicker"/> value which is
        /// dependent on the instrument type on which the timing format is used.
        /// </summary>
        /// <param name="microSeconds">Microseconds to convert.</param>
        public ITimerTicker ToTimerTicker(ulong microSeconds)
        {
            // Converting from microseconds uses this instrument's tick size. ToMicroSeconds, by
            // contrast, defers to the ticker itself.
            return SunriseMiniTicker.ToTickCounts(microSeconds);
        }

        // is the measure mode single, dual or the driver supports delayed preref commands?
        public bool SupportsDelayedPrepareRef
        {
            // The setter ignores its value, so this always reads false.
            get { return false; }
            set { }
        }

        public bool SupportsAbsorbanceMultiMeasurementsWithSinglePrepareWavelength
        {
            get { return false; }
            set { }
        }      


        // returns the cycle index currently measuring
        // between 0 .. GetNumberOfCycles()-1
        public int CurrentCycle
        {
            set { m_iCurrentCycle = value; }
            get { return m_iCurrentCycle; }
        }


        public override IMeasurement Measurement
        {
            get { return this; }
        }

        // returns NumRange(1, max) ans max is the max number of labels
        // max is used in system with cylindric windows e.g. the sunrise mini
        public NumRange GetMaxNumberOfLabels()
        {
            // A zero or negative maximum is replaced by m_iMaxRatioLabels on first use and then
            // kept. The returned range is always 1..max.
            if (m_iMaxLabels <= 0)
            {
                m_iMaxLabels = m_iMaxRatioLabels;
            }
            return new NumRange(1, m_iMaxLabels);
        }
        // returns the number of labels e.g. for XFluor4
        public int GetNumberOfLabels()
        {
            return m_iNumberOfLabels;
        }
        // sets the number of labels to iLabels
        public void SetNumberOfLabels(int iLabels)
        {
            #region Parameter Check
            // Only the upper limit is checked against the maximum from GetMaxNumberOfLabels.
            if (iLabels > GetMaxNumberOfLabels().Max)
                throw InstrumentException.ParameterIndexOutOfRangeError("labels");
            #endregion
            m_iNumberOfLabels = iLabels;
        }        
        // resets all time, excitation and read settings of the same index
        public void ResetScanSettings()
        {
            ClearExcitations();
            ClearTimes();
            ClearReads();
            ClearRanges();
        }

        #region PlateRead

        /// <summary>
        /// Unlike TerminateForPlateOut, this also drops the scan caches and resets the label count
        /// to 1. Settings must be sent again afterwards.
        /// </summary>
        public void Terminate()
        {
            string sCmd = String.Format("TERMINATE");
            lock (this.SyncRoot)
            {
                RunTerminate(sCmd);
                ResetAllScanCaches();
            }
        }

        /// <summary>
        /// aborts all pending and executing commands in an orderly manner - used for termination after a plate out
        /// also called after plate has been removed
        /// </summary>
        public void TerminateForPlateOut()
        {
            string sCmd = String.Format("TERMINATE");
            lock (this.SyncRoot)
            {
                RunTerminate(sCmd);
            }
        }

        private void RunTerminate(string sCmd)
        {
            // The terminate reply is awaited for 2000 ms. If the device is already in standby,
            // nothing more is read.
            string sResult = SendCommand(sCmd, 2000);
            Error error;
            if (this.IsInstrumentFailed(sResult, out error))
            {
                this.ThrowDeviceException(sCmd, error);
            }
            if (this.IsInstrumentStandby(sResult) == false)
            {
                int terminateTimeout = 0;
                if (this.ParseInstrumentBusyTimeout(sResult, ref terminateTimeout) == false)
                {
                    throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
                }
                // If the busy reply gives zero or a negative value, the wait falls back to 10000
                // ms.
                if (terminateTimeout <= 0)
                    terminateTimeout = 10000;
                sResult = ReceiveString(terminateTimeout);
                if (this.IsInstrumentFailed(sResult, out error))
                {
                    this.ThrowDeviceException(sCmd, error);
                }
                // After the wait the device must report standby. Any other non-failure answer
                // counts as a state error.
                if (this.IsInstrumentStandby(sResult) == false)
                {
                    throw InstrumentException.ReturnedStateError(sCmd, sResult);
                }
            }
        }

        private void ResetAllScanCaches()
        {
            // The label count goes back to 1 together with the filter, timing and reading caches.
            m_iNumberOfLabels = 1;

            ResetFilterCache();
            ResetTimingCache();
            ResetReadingCache();
        }

        /// <summary>
        /// Extends the scan reset with the shaking and movement caches. Reset uses this before a
        /// forced init.
        /// </summary>
        private void ResetAllCaches()
        {
            ResetAllScanCaches();

            ResetShakingCache();
            ResetMovementCache(); 
        }
        #endregion

        /// <summary>
        /// Terminates without clearing the scan caches, so measurement settings survive a plate
        /// exchange.
        /// </summary>
        public void PrepareForPlateOut()
        {
            TerminateForPlateOut();
        }

        // initializes the reader instrument without homing of the z - axes
        public void PrepareAfterPlateIn()
        {
            Prepare("REF", null);
        }
        public override IMovementReader Movement
        {
            get { return this; }
        }

        /// <summary>
        /// Initializes the plate stage module.
        /// </summary>
        private void MovementInit()
        {
            this.InitPosition("PLATE");
        }        

		private void ResetMovementCache()
		{
			lock (this.SyncRoot)
			{
				m_LogicalPosition.Clear();
			}
		}        

        /// <summary>
        /// Moves a 1-motor rail to an absolute position.
        /// </summary>
        /// <param name="sModule"> Symbolic name of the rail module (e.g. "MTPL").</param>
        /// <param name="sMotor1"> Symbolic name of the rail motor (e.g. "X")..</param>
        /// <param name="iSteps1"> New absolute position of the rail specified in steps.</param>
		public void MoveToAbsoluteSteps(string sModule, string sMotor1, int iSteps1)
		{
			#region Parameter Check 
		    // Only module "MTP" with motor "X" is acted on. Any other combination returns
		    // silently, without error and without moving.
		    if (sModule.Equals("MTP") == false)
			{
				return;
			}
			if (sMotor1.Equals("X") == false)
			{
				return;
			}
			#endregion

			string sCmd;
			string sResult;
			Error error;

			lock (this.SyncRoot)
			{
				// A carrier cached as OUT is first brought IN, so that the step move starts from a
				// known logical position.
				if (this.SearchInLogicalPositionCache(sModule) == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
				}
				else if (sModule.Equals("INJ") && this.SearchInLogicalPositionCache("MTP") == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition("MTP", LOGICALPOSITION.IN);
				}

				sCmd = String.Format("STEPABS {0},{1}={2}", sModule, sMotor1, iSteps1);
				sResult = SendCommand(sCmd, m_iDefaultTimeout);
				// An immediate standby reply means the move is already complete. The cache is
				// marked FLOATING, and the busy wait is skipped.
				if (this.IsInstrumentStandby(sResult))
				{
					this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
					return;
				}
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				char cModule = '\0';
				char cMotor = '\0';
				int iDuration = 0;
				// A reply that is neither standby, failure nor a parsable busy answer is a format
				// error. If the busy duration is zero or negative, the wait falls back to 8000 ms.
				if (this.IsInstrumentBusy(sResult, ref cModule, ref cMotor, ref iDuration) == false)
				{
					throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
				}
				if (iDuration <= 0)
					iDuration = 8000;
				sResult = this.ReceiveString(iDuration);
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				// After any absolute move the logical position is unknown, so it is cached as
				// FLOATING.
				this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
			}
		}

        /// <summary>
        /// Moves a 2-motor rail to an absolute position.
        /// </summary>
        /// <param name="sModule"> Symbolic name of the rail module (e.g. "SWIP").</param>
        /// <param name="sMotor1"> Symbolic name of the rail motor (e.g. "Y").</param>
        /// <param name="iSteps1">New absolute position of the rail specified in steps.</param>
        /// <param name="sMotor2"> Symbolic name of the rail motor (e.g. "Z").</param>
        /// <param name="iSteps2">New absolute position of the rail specified in steps.</param>
		public void MoveToAbsoluteSteps(string sModule, string sMotor1, int iSteps1, string sMotor2, int iSteps2)
		{
			// Only the first motor is used. sMotor2 and iSteps2 are not sent.
			this.MoveToAbsoluteSteps(sModule, sMotor1, iSteps1);
		}

        /// <summary>
        /// Moves a 1-motor rail to an absolute position.
        /// </summary>
        /// <param name="sModule">Symbolic name of the rail module (e.g. "MTP").</param>
        /// <param name="sMotor1">Symbolic name of the rail motor (e.g. "X").</param>
        /// <param name="iCoordinate1">New absolute position of the rail specified in 0.01mm.</param>
		public void MoveToAbsolute(string sModule, string sMotor1, int iCoordinate1)
		{
			#region Parameter Check 
		    // The same filter applies: anything but "MTP"/"X" returns without moving.
		    if (sModule.Equals("MTP") == false)
			{
				return;
			}
			if (sMotor1.Equals("X") == false)
			{
				return;
			}
			#endregion

			string sCmd;
			string sResult;
			Error error;
			lock (this.SyncRoot)
			{
				if (this.SearchInLogicalPositionCache(sModule) == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
				}
				else if (sModule.Equals("INJ") && this.SearchInLogicalPositionCache("MTP") == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition("MTP", LOGICALPOSITION.IN);
				}

				sCmd = String.Format("ABSOLUTE {0},{1}={2}", sModule, sMotor1, iCoordinate1);
				sResult = SendCommand(sCmd, m_iDefaultTimeout);
				if (this.IsInstrumentStandby(sResult))
				{
					this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
					return;
				}
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				char cModule = '\0';
				char cMotor = '\0';
				int iDuration = 0;
				if (this.IsInstrumentBusy(sResult, ref cModule, ref cMotor, ref iDuration) == false)
				{
					throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
				}
				if (iDuration <= 0)
					iDuration = 8000;
				sResult = this.ReceiveString(iDuration);
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);

				// Coordinate 0 is taken to be the carrier's out position, so the plate position is
				// recorded as Out. This happens only after a move that completed through the busy
				// wait. An immediate standby reply returns before reaching this line.
				if (iCoordinate1 == 0)
				{
					this.m_CurrentPlatePosition = PlatePosition.Out;
				}
			}
		}

        /// <summary>
        /// Moves a 2-motor rail to an absolute position.
        /// </summary>
        /// <param name="sModule"> Symbolic name of the rail module (e.g. "SWIP").</param>
        /// <param name="sMotor1"> Symbolic name of the rail motor (e.g. "Y").</param>
        /// <param name="iCoordinate1">New absolute position of the rail specified in 0.01mm.</param>
        /// <param name="sMotor2"> Symbolic name of the rail motor (e.g. "Z").</param>
        /// <param name="iCoordinate2">New absolute position of the rail specified in 0.01mm.</param>
		public void MoveToAbsolute(string sModule, string sMotor1, int iCoordinate1, string sMotor2, int iCoordinate2)
		{
			// Only the first motor and coordinate are forwarded.
			this.MoveToAbsolute(sModule, sMotor1, iCoordinate1);
		}

        /// <summary>
        /// Moves a subrail of a 1- or 2-motor rail to an absolute position.
        /// </summary>
        /// <param name="sModule">Symbolic name of the rail module (e.g. "INJT").</param>
        /// <param name="sSubModule">Symbolic name of the subrail module (e.g. "INJ").</param>
        /// <param name="sSubModuleValues">A list of addresses and steps.
        /// <para></para>
        /// <para>It allows to shift all addresses of the subrail relatively. 
        /// The new start position of the first address is determined by the parameter steps1 of the driver method; 
        /// the rest of the addresses are allocated with respect to this position.</para></param>
        /// <param name="sMotor1">Symbolic name of the rail motor (e.g. "Y").</param>
        /// <param name="iCoordinate1">If iCoordinate1 = 0 no movement takes place on iModule2-iMotor1
        /// <para></para>
        /// <para>else a movement is made to the new absolute position of the rail specified in 
        /// steps.</para></param>
        /// <param name="sMotor2">Symbolic name of the rail motor (e.g. "Z").</param>
        /// <param name="iCoordinate2">If iCoordinate2 = 0 no movement takes place on iModule2-iMotor2
        /// <para></para>
        /// <para>else a movement is made to the new absolute position of the rail specified in 
        /// steps.</para></param>
        public void MoveToAbsolute(string sModule, string sSubModule, string sSubModuleValues, string sMotor1, int iCoordinate1, string sMotor2, int iCoordinate2)
		{
			// The submodule, its values and the second motor are not used. Only sModule, sMotor1
			// and iCoordinate1 are forwarded.
			this.MoveToAbsolute(sModule, sMotor1, iCoordinate1);
		}

        /// <summary>
        /// Moves a 1-motor rail relatively in steps.
        /// </summary>
        /// <param name="sModule">Symbolic name of the rail module (e.g. "MTP").</param>
        /// <param name="sMotor1">Symbolic name of the rail motor (e.g. "X").</param>
        /// <param name="iMovement1">The number of motor steps the rail moves. 
        /// <para></para>
        /// <para>It can be positive or negative. If zero, the rail does not move.</para></param>
		public void MoveRelative(string sModule, string sMotor1, int iMovement1)
		{
			#region Parameter Check 
		    // Anything but "MTP"/"X" returns silently.
		    if (sModule.Equals("MTP") == false)
			{
				return;
			}
			if (sMotor1.Equals("X") == false)
			{
				return;
			}
			#endregion

			string sCmd;
			string sResult;
			Error error;
			lock (this.SyncRoot)
			{
				if (this.SearchInLogicalPositionCache(sModule) == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
				}

				sCmd = String.Format("RELATIVE {0},{1}={2}", sModule, sMotor1, iMovement1);
				sResult = SendCommand(sCmd, m_iDefaultTimeout);
				if (this.IsInstrumentStandby(sResult))
				{
					// A zero movement leaves the cached logical position unchanged, because the
					// carrier did not move.
					if (iMovement1 != 0)
					{
						this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
					}
					return;
				}
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				// Unlike the absolute moves, the busy reply here is parsed only for its timeout.
				// If the timeout is zero or negative, the wait falls back to 8000 ms.
				int iDuration = 0;
				if (this.ParseInstrumentBusyTimeout(sResult, ref iDuration) == false)
				{
					throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
				}
				if (iDuration <= 0)
					iDuration = 8000;
				sResult = this.ReceiveString(iDuration);
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				if (iMovement1 != 0)
				{
					this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
				}
			}
		}

        /// <summary>
        /// Moves a 2-motors rail relatively in steps.
        /// </summary>
        /// <param name="sModule">Symbolic name of the rail module.</param>
        /// <param name="sMotor1">Symbolic name of the rail motor.</param>
        /// <param name="iMovement1">The number of motor steps the rail moves. 
        /// <para></para>
        /// <para>It can be positive or negative. If zero, the rail does not move.</para></param>
        /// <param name="sMotor2">Symbolic name of the rail motor.</param>
        /// <param name="iMovement2">The number of motor steps the rail moves.
        /// It can be positive or negative. If zero, the rail does not move.</param>
		public void MoveRelative(string sModule, string sMotor1, int iMovement1, string sMotor2, int iMovement2)
		{
			#region Parameter Check 
		    // Only the first module and motor are checked. sMotor2 is sent as given.
		    if (sModule.Equals("MTP") == false)
			{
				return;
			}
			if (sMotor1.Equals("X") == false)
			{
				return;
			}
			#endregion

			string sCmd;
			string sResult;
			Error error;
			lock (this.SyncRoot)
			{
				if (this.SearchInLogicalPositionCache(sModule) == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
				}

				// Both motors are sent in one command, for example "RELATIVE MTP,X=10,Y=0".
				sCmd = String.Format("RELATIVE {0},{1}={2},{3}={4}", sModule, sMotor1, iMovement1, sMotor2, iMovement2);
				sResult = SendCommand(sCmd, m_iDefaultTimeout);
				if (this.IsInstrumentStandby(sResult))
				{
					// The position becomes FLOATING if either movement is non-zero. When both are
					// zero, the cache is kept.
					if (iMovement1 != 0 || iMovement2 != 0)
					{
						this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
					}
					return;
				}
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				int iDuration = 0;
				if (this.ParseInstrumentBusyTimeout(sResult, ref iDuration) == false)
				{
					throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
				}
				if (iDuration <= 0)
					iDuration = 8000;
				sResult = this.ReceiveString(iDuration);
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				if (iMovement1 != 0 || iMovement2 != 0)
				{
					this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
				}
			}
		}

        /// <summary>
        /// Moves a 1-motor rail relatively in steps.
        /// </summary>
        /// <param name="sModule">Symbolic name of the rail module (e.g. "MTP").</param>
        /// <param name="sMotor1">Symbolic name of the rail motor (e.g. "X").</param>
        /// <param name="iSteps1">If the first value is zero, no movement takes place on 
        /// <para></para>
        /// <para>iModule-iMotor1, else the rail moves the specified number of motor steps. 
        /// In case of a pair of values, the rail moves to an 
        /// absolute position specified by a signed value.</para></param>
		public void MoveRelativeSteps(string sModule, string sMotor1, int iSteps1)
		{
			#region Parameter Check 
		    // Anything but "MTP"/"X" returns silently.
		    if (sModule.Equals("MTP") == false)
			{
				return;
			}
			if (sMotor1.Equals("X") == false)
			{
				return;
			}
			#endregion

			string sCmd;
			string sResult;
			Error error;

			lock (this.SyncRoot)
			{
				if (this.SearchInLogicalPositionCache(sModule) == LOGICALPOSITION.OUT)
				{
					this.MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
				}

				sCmd = String.Format("STEPREL {0},{1}={2}", sModule, sMotor1, iSteps1);
				sResult = SendCommand(sCmd, m_iDefaultTimeout);
				if (this.IsInstrumentStandby(sResult))
				{
					// Zero steps keep the cached logical position.
					if (iSteps1 != 0)
					{
						this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
					}
					return;
				}
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				int iDuration = 0;
				if (this.ParseInstrumentBusyTimeout(sResult, ref iDuration) == false)
				{
					throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
				}
				if (iDuration <= 0)
					iDuration = 8000;
				sResult = this.ReceiveString(iDuration);
				if (this.IsInstrumentFailed(sResult, out error))
				{
					this.ThrowDeviceException(sCmd, error);
				}

				if (iSteps1 != 0)
				{
					this.AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
				}
			}
		}
    }
}
