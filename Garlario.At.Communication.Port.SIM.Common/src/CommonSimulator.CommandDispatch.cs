/*
 * Interprets the text commands that reach an instrument simulator and answers them the way the
 * device would. HandleCommand splits each decoded command into a verb and its parameters, offers
 * the whole string to every registered simulator module first, and then routes it by the
 * simulator's state. While busy, only abort, status and binary-stream headers are taken. While
 * powered down or up, only status, device id and power are taken. Otherwise a large verb table
 * applies, where a '#' prefix asks for the allowed range, '?' for the current value, and a bare
 * verb sets it. The handlers share one pattern: check the parameter count from GetParams, set
 * Busy, answer through SetAnswer, SetOkAnswer or SetErrorAnswer, whose bytes are queued on the
 * simulator device's loopback, then return to StandyBy. Open must run before any answer is sent,
 * because it supplies that device.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    public abstract partial class CommonSimulator : ISimulator
    {
        /// <summary>
        /// Excitation settings are indexed from 1, so this reads the minimum wavelength of the
        /// first color and gives 0 when that slot holds null.
        /// </summary>
        private int GetFirstExcitationWavelength()
        {
            FilterSettings set = m_ExcitationSettings[1];
            if (set != null)
            {
                return set.Wavelength.Min;
            }
            return 0;
        }

        /// <summary>
        /// The color count also serves as the index of the last slot, so three colors read the
        /// maximum wavelength of slot 3. A count of zero or less returns 0 before any indexing.
        /// </summary>
        private int GetLastExcitationWavelength()
        {
            int count = GetNumberOfExcitationColors();
            if (0 >= count)
            {
                return 0;
            }
            FilterSettings set = m_ExcitationSettings[count];
            if (set != null)
            {
                return set.Wavelength.Max;
            }
            return 0;
        }

        /// <summary>
        /// Walks labels 1 through m_iLabels.Value inclusive and keeps the largest per-label
        /// wavelength count. For example, labels with 2, 4 and 3 wavelengths give 4, and no labels
        /// gives 0.
        /// </summary>
        protected int GetMaxNumberOfLabelWavelengths()
        {
            int iNumberOfWavelengths = 0;
            for (int i = 1; i <= m_iLabels.Value; ++i)
            {
                int w = GetNumberOfWavelengths(i);
                if (w > iNumberOfWavelengths)
                {
                    iNumberOfWavelengths = w;
                }
            }
            return iNumberOfWavelengths;
        }

        /// <summary>
        /// Labels are one-based. A label above the current label count answers 0 instead of reading
        /// m_iNumberOfReads, so callers may loop past the active labels.
        /// </summary>
        private int GetNumberOfReads(int label)
        {
            if (label > m_iLabels.Value)
            {
                return 0;
            }
            return m_iNumberOfReads[label];
        }

        /// <summary>
        /// The total is the sum over labels of reads times wavelengths. For example, label 1 with 2
        /// reads and 3 wavelengths plus label 2 with 1 read and 2 wavelengths gives 6 + 2 = 8.
        /// </summary>
        protected int GetNumberOfReads()
        {
            int iNumberOfReads = 0;
            for (int i = 1; i <= m_iLabels.Value; ++i)
            {
                iNumberOfReads += GetNumberOfReads(i) * GetNumberOfWavelengths(i);
            }
            return iNumberOfReads;
        }

        /// <summary>
        /// Gives the largest read count of any active label, or 0 when there are no labels.
        /// </summary>
        protected int GetMaxNumberOfLabelReads()
        {
            int iNumberOfReads = 0;
            for (int i = 1; i <= m_iLabels.Value; ++i)
            {
                int r = GetNumberOfReads(i);
                if (r > iNumberOfReads)
                {
                    iNumberOfReads = r;
                }
            }
            return iNumberOfReads;
        }

        /// <summary>
        /// A measurement counts as on-the-fly only with exactly one label that has exactly one
        /// read. The wavelength count of that label is not considered.
        /// </summary>
        protected bool IsOnTheFlyMeasurement()
        {
            int iLabels = m_iLabels.Value;
            if (1 == iLabels)
            {
                if (1 == GetNumberOfReads(1))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// The split stops after the first space, so everything after the verb stays in one piece.
        /// RemoveEmptyEntries skips leading spaces and turns an empty or all-space string into zero
        /// parts, which is answered with an error.
        /// </summary>
        protected virtual void HandleCommand(string sDecodedCmd)
        {
            string[] asCmds = sDecodedCmd.Split(new char[1] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (0 == asCmds.Length)
            {
                SetErrorAnswer(0, "Null string not allowed");
                return;
            }
            // Modules get the raw string before any state check. A module that returns true
            // therefore handles its command even while busy or powered down, and the built-in
            // table below is skipped.
            foreach(ISimulatorModule s in m_oSimulatorModules)
            {
                if(s.HandleCommand(sDecodedCmd) == true)
                {
                    return; // handling from modue
                }
            }

			// Only the verb is upper-cased, so verbs match in any case while parameter values keep
			// theirs. Parameters split on spaces and commas, so "wavelength EX1=485,EM1=520" gives
			// the verb "WAVELENGTH" and the parameters "EX1=485" and "EM1=520".
			string sCmd = asCmds[0].ToUpper();
			string sParams = asCmds.Length == 2 ? asCmds[1] : "";
			string[] asParams = sParams.Split(new char[2] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

			// While busy, only TT and QQ are recognized, and any other input is treated according
			// to the current receive mode.
			if (IsBusy()) // busy behaviour
			{
                switch (sCmd)
                {
					case "TT":
						ProcessCommandAbort(asParams);
						break;
					case "QQ":
						ProcessCommandStatus(asParams);
						break;
                    default:
                        switch (m_eReceiveMode)
                        {
                            case ReceiveMode.DOWNLOAD_STREAM:
                                // The stream header handlers get the upper-cased first token split
                                // on commas. Text after the first space is not passed to them.
                                ProcessBinaryHeaderDownload(sCmd.Split(new char[2] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
                                break;

                            case ReceiveMode.DUMP_STREAM:
                                ProcessBinaryHeaderDump(sCmd.Split(new char[2] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
                                break;

                            // In memory-stream mode, input during a busy phase is dropped without
                            // any answer.
                            case ReceiveMode.MEMORY_STREAM:
                                break;

                            // In any other receive mode, an unexpected command during a busy phase
                            // just gets the status back.
                            default:
                                ProcessCommandStatus(asParams);
                                break;
                        }
                        break;
                }
            }
            else if (IsPowerDown() || IsPowerUp())
            {
                // In the power states, QQ and every unrecognized verb answer the status and then
                // set StandyBy, so any such command ends the power-down or power-up state. Only
                // device id and POWER leave the status to their handlers.
                switch (sCmd)
                {
                    case "QQ":
                        ProcessCommandStatus(asParams);
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        break;

                    case "!":
                    case "DEVICEID":
                        ProcessCommandDeviceRequest(asParams);
                        break;

                    case "POWER":
                        ProcessCommandPower(asParams);
                        break;

                    default:
                        ProcessCommandStatus(asParams);
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        break;
                }
            }
            else
            {
                // In the normal state every verb is recognized. Most families come in three forms:
                // '#' answers the allowed range, '?' answers the current value, and the bare verb
                // sets it.
                switch (sCmd)
                {
                    case "QQ":
                        ProcessCommandStatus(asParams);
                        break;

                    case "!":
                    case "DEVICEID":
                        ProcessCommandDeviceRequest(asParams);
                        break;

                    case "?VERSION":
                        ProcessCommandVersionRequest(asParams);
                        break;

                    case "?HARDWAREVERSION":
                        ProcessCommandHardwareVersionRequest(asParams);
                        break;

                    case "?SERIAL":
                        ProcessCommandSerialRequest(asParams);
                        break;

                    case "INIT":
                        ProcessCommandInit(asParams);
                        break;

                    case "#MODULE":
                        ProcessCommandModuleRange(asParams);
                        break;
                    case "#FUNCTIONS":
                        ProcessCommandFunctionsRange(asParams);
                        break;

					// ECHO gets the raw parameter string rather than the split array, so its
					// spaces and commas come back unchanged.
					case "ECHO":
						ProcessCommandEcho(sParams);
						break;

					case "SIBUS":
						ProcessCommandSibus(asParams);
						break;

					case "#LASTERROR":
						ProcessCommandLastErrorRange(asParams);
						break;
					case "?LASTERROR":
						ProcessCommandLastErrorRequest(asParams);
						break;
					case "LASTERROR":
						ProcessCommandLastError(asParams);
						break;

					case "#TIMER":
						ProcessCommandTimerRange(asParams);
						break;
					case "?TIMER":
						ProcessCommandTimerRequest(asParams);
						break;
					case "TIMER":
						ProcessCommandTimer(asParams);
						break;

					case "POWER":
						ProcessCommandPower(asParams);
						break;

					case "#WAVELENGTH":
						ProcessCommandWavelengthRange(asParams);
						break;
					case "?WAVELENGTH":
						ProcessCommandWavelengthRequest(asParams);
						break;
					case "WAVELENGTH":
						ProcessCommandWavelength(asParams);
						break;

					case "#BANDWIDTH":
						ProcessCommandBandwidthRange(asParams);
						break;
					case "?BANDWIDTH":
						ProcessCommandBandwidthRequest(asParams);
						break;
					case "BANDWIDTH":
						ProcessCommandBandwidth(asParams);
						break;

					case "#EXCITATION":
						ProcessCommandExcitationRange(asParams);
						break;
					case "?EXCITATION":
						ProcessCommandExcitationRequest(asParams);
						break;
					case "EXCITATION":
						ProcessCommandExcitation(asParams);
						break;

					case "#EMISSION":
						ProcessCommandEmissionRange(asParams);
						break;
					case "?EMISSION":
						ProcessCommandEmissionRequest(asParams);
						break;
					case "EMISSION":
						ProcessCommandEmission(asParams);
						break;

					case "#MIRROR":
						ProcessCommandMirrorRange(asParams);
						break;
					case "?MIRROR":
						ProcessCommandMirrorRequest(asParams);
						break;
					case "MIRROR":
						ProcessCommandMirror(asParams);
						break;

					case "#TEMPERATURE":
						ProcessCommandTemperatureRange(asParams);
						break;
					case "?TEMPERATURE":
						ProcessCommandTemperatureRequest(asParams);
						break;
					case "TEMPERATURE":
						ProcessCommandTemperature(asParams);
						break;

					case "#TIME":
						ProcessCommandTimingRange(asParams);
						break;
					case "?TIME":
						ProcessCommandTimingRequest(asParams);
						break;
					case "TIME":
						ProcessCommandTiming(asParams);
						break;

					case "#READS":
						ProcessCommandReadingRange(asParams);
						break;
					case "?READS":
						ProcessCommandReadingRequest(asParams);
						break;
					case "READS":
						ProcessCommandReading(asParams);
						break;

					case "#GAIN":
						ProcessCommandGainRange(asParams);
						break;
					case "?GAIN":
						ProcessCommandGainRequest(asParams);
						break;
					case "GAIN":
						ProcessCommandGain(asParams);
						break;

					case "?MACRO":
						ProcessCommandMacroRequest(asParams);
						break;

					case "MACRO":
						ProcessCommandMacro(asParams);
						break;

					case "#MEMORY":
						ProcessCommandMemoryRange(asParams);
						break;
					case "?MEMORY":
						ProcessCommandMemoryRequest(asParams);
						break;
					case "MEMORY":
						ProcessCommandMemory(asParams);
						break;

					case "#ABSOLUTE":
						ProcessCommandMoveAbsoluteRange(asParams);
						break;
					case "?ABSOLUTE":
						ProcessCommandMoveAbsoluteRequest(asParams);
						break;
					case "ABSOLUTE":
						ProcessCommandMoveAbsolute(asParams);
						break;

					case "RELATIVE":
						ProcessCommandMoveRelative(asParams);
						break;

					case "?STEPABS":
						ProcessCommandRequestMoveAbsoluteSteps(asParams);
						break;
					case "STEPABS":
                        ProcessCommandMoveAbsoluteSteps(asParams);
						break;

					case "#POSITION":
						ProcessCommandPositionRange(asParams);
						break;
					case "?POSITION":
						ProcessCommandPositionRequest(asParams);
						break;
					case "POSITION":
						ProcessCommandPosition(asParams);
						break;

					case "#DUMP":
						ProcessCommandDumpRange(asParams);
						break;
					case "?DUMP":
						ProcessCommandDumpRequest(asParams);
						break;
					case "DUMP":
						ProcessCommandDump(asParams);
						break;

					case "#DOWNLOAD":
						ProcessCommandDownloadRange(asParams);
						break;
					case "?DOWNLOAD":
						ProcessCommandDownloadRequest(asParams);
						break;
					case "DOWNLOAD":
						ProcessCommandDownload(asParams);
						break;

					case "#CHECK":
						ProcessCommandCheckRange(asParams);
						break;
					case "?CHECK":
						ProcessCommandCheckRequest(asParams);
						break;
					case "CHECK":
						ProcessCommandCheck(asParams);
						break;

					case "#BEAM":
						ProcessCommandBeamRange(asParams);
						break;
					case "?BEAM":
						ProcessCommandBeamRequest(asParams);
						break;
					case "BEAM":
						ProcessCommandBeam(asParams);
						break;

					case "#RATIO":
						ProcessCommandRatioRange(asParams);
						break;
					case "?RATIO":
						ProcessCommandRatioRequest(asParams);
						break;
					case "RATIO":
						ProcessCommandRatio(asParams);
						break;

					case "#MODE":
						ProcessCommandModeRange(asParams);
						break;
					case "?MODE":
						ProcessCommandModeRequest(asParams);
						break;
					case "MODE":
						ProcessCommandMode(asParams);
						break;

					case "PREPARE":
						ProcessCommandPrepare(asParams);
						break;

					case "#SCAN":
						ProcessCommandScanRange(asParams);
						break;
					case "?SCAN":
						ProcessCommandScanRequest(asParams);
						break;
					case "SCAN":
						ProcessCommandScan(asParams);
						break;
					case "SCANX":
						ProcessCommandScanX(asParams);
						break;
					case "SCANY":
						ProcessCommandScanY(asParams);
						break;
					case "SCANZ":
						ProcessCommandScanZ(asParams);
						break;
					case "SCANT":
						ProcessCommandScanT(asParams);
						break;

					case "TERMINATE":  // Stop the instrument execution
						ProcessCommandTerminate(asParams);
						break;

					case "#CONFIG":
						ProcessCommandConfigRange(asParams);
						break;
					case "?CONFIG":
						ProcessCommandConfigRequest(asParams);
						break;
					case "CONFIG":
						ProcessCommandConfig(asParams);
						break;

					case "#INJECTOR":
						ProcessCommandInjectorRange(asParams);
						break;
					case "?INJECTOR":
						ProcessCommandInjectorRequest(asParams);
						break;
					case "INJECTOR":
						ProcessCommandInjector(asParams);
						break;

					case "#SENSOR":
						ProcessCommandSensorRange(asParams);
						break;
					case "?SENSOR":
						ProcessCommandSensorRequest(asParams);
						break;

					case "#RANGES":
						ProcessCommandRangesRange(asParams);
						break;

					case "TT": // Emergency - Stop
						ProcessCommandAbort(asParams);
						break;

					case "#SIM":
						ProcessCommandSimRange(asParams);
						break;
					case "?SIM":
						ProcessCommandSimRequest(asParams);
						break;
					case "SIM":
						ProcessCommandSim(asParams);
						break;

                    case "LOGGING":
                        ProcessCommandLogging(asParams);
                        break;

                    case "?LEVEL":
                        ProcessCommandLevelRequest(asParams);
                        break;

					// LONGERFUNCTION is accepted but sends no answer and leaves the status
					// unchanged.
					case "LONGERFUNCTION":
						break;

					default:
						// The whole decoded command, parameters included, is echoed in the error
						// text.
						SetErrorAnswer(0, "Unknown command string '" + sDecodedCmd + "'");
						break;
				}
            }
        }

        void InitializeRatio()
        {
        }

        /// <summary>
        /// MaxLabels is the upper bound of the label range, while Labels reads and writes the
        /// current label count that the label loops above iterate up to.
        /// </summary>
        private int MaxLabels
        {
            get { return m_iLabels.Range.Max; }
        }

        private int Labels
        {
            get { return m_iLabels.Value; }
            set { m_iLabels.Value = value; }
        }

        /// <summary>
        /// "#RATIO LABELS" answers the largest allowed label count. The parameter name is compared
        /// case-sensitively, and unlike most range handlers no Busy phase is set.
        /// </summary>
        private void ProcessCommandRatioRange(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (1 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            string values = "";
            switch (asParams[0])
            {
                case "LABELS":
                    values = MaxLabels.ToString();
                    break;

                default:
                    SetErrorAnswer(0, "Wrong parameter name");
                    return;
            }
            SetAnswer(values);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// "?RATIO LABELS" answers the current label count, with the same exact-case name match.
        /// </summary>
        private void ProcessCommandRatioRequest(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (1 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            string values = "";
            switch (asParams[0])
            {
                case "LABELS":
                    values = Labels.ToString();
                    break;

                default:
                    SetErrorAnswer(0, "Wrong parameter name '" + asParams[0] + "'");
                    return;
            }
            SetAnswer(values);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Accepts one or two parameters but reads only the first, which must be name=value. "RATIO
        /// LABELS=2" sets the label count to 2. "LABELS" alone, or a value containing a second '=',
        /// splits into the wrong number of parts and is rejected.
        /// </summary>
        private void ProcessCommandRatio(object param)
        {
            string[] parms;
            GetParams(param, out parms);
            if (1 != parms.Length && 2 != parms.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }

            string[] asParams = parms[0].Split(new char[1] { '=' });
            if (2 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }

            int iValue = 0;
            try
            {
                // Convert.ToInt32 rejects non-numeric and out-of-range text, and any such
                // exception becomes a format error before any state changes.
                iValue = Convert.ToInt32(asParams[1]);
            }
            catch (Exception)
            {
                SetErrorAnswer(0, "Value format error");
                return;
            }

            // Any exception from assigning Labels is answered as an illegal value, so a count
            // outside the label range is rejected without an OK answer.
            try
            {
                string sParamName = asParams[0];
                switch (sParamName)
                {
                    case "LABELS":
                        Labels = iValue;
                        break;

                    default:
                        SetErrorAnswer(0, "Wrong parameter");
                        return;
                }
            }
            catch (Exception)
            {
                SetErrorAnswer(0, "Illegal rvalue for the specified value name.");
                return;
            }
            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// #TIMER takes no parameters and answers the fixed range "0~4294967295:1", in the
        /// min~max:step form also used by the range strings in InitializeRanges.
        /// </summary>
        private void ProcessCommandTimerRange(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (0 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);

            SetAnswer("0~" + uint.MaxValue.ToString() + ":1");
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// ?TIMER answers the milliseconds elapsed since TIMER START, computed as the current tick
        /// count minus the stored start. The int subtraction still gives the right difference
        /// across a single wrap of Environment.TickCount.
        /// </summary>
        private void ProcessCommandTimerRequest(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (0 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);

            int iRealTime = Environment.TickCount - m_Timer.Value;
            SetAnswer(iRealTime.ToString());
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Expects "TIMER START" or "TIMER WAIT=&lt;ms&gt;". The keyword is upper-cased before
        /// matching, so any case works.
        /// </summary>
        private void ProcessCommandTimer(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (1 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);

            string[] asValues = asParams[0].Split(new char[1] { '=' });
            switch(asValues[0].ToUpper())
            {
                case "START":
                    try
                    {
                        // Storing the current tick count marks the reference point used by ?TIMER
                        // and by WAIT. If storing it throws ArgumentOutOfRangeException, an
                        // out-of-range error is answered instead of OK.
                        m_Timer.Value = Environment.TickCount;

                        SetOkAnswer();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        SetErrorAnswer(0, "Argument out of Range.");
                    }
                    break;

                case "WAIT":
                    // WAIT without "=value" is rejected, and the status is reset here because Busy
                    // is already set.
                    if(asValues.Length != 2)
                    {
                        SetErrorAnswer(0, "Wrong or missing parameter.");
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        return;
                    }
                    // A non-numeric wait value is answered with a format error.
                    try
                    {
                        m_TimerWait.Value = Convert.ToInt32(asValues[1]);
                    }
                    catch (FormatException)
                    {
                        SetErrorAnswer(0, "Value format error");
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        return;
                    }

                    // The remaining wait is the requested wait minus the time already elapsed
                    // since START. For example, START at tick 10000 and "WAIT=5000" arriving at
                    // tick 12000 gives 5000 - 2000 = 3000 ms. Zero or less sets no busy time.
                    int iBusyTime = m_TimerWait.Value - (Environment.TickCount - m_Timer.Value);

                    if (0 < iBusyTime)
                    {
                        SetBusyTime(iBusyTime);
                    }

                    // The status answer is sent right away, before the wait begins, so the caller
                    // gets a reply while the background thread keeps the simulator busy.
                    ProcessCommandStatus(param);

                    // The reference to the previous processing thread is replaced here. The
                    // parameters passed to Start are not read by ProcessingCommandTimer.
                    m_threadProcessing = new Thread(ProcessingCommandTimer);
                    m_threadProcessing.Name = "Timer Simulation Thread";
                    m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    m_threadProcessing.Priority = ThreadPriority.Normal;
                    m_threadProcessing.Start(asParams);
                    // The method returns without setting StandyBy, because the background thread
                    // sets it when the wait ends.
                    return;

                default:
                    SetErrorAnswer(0, "Wrong parameter.");
                    break;
            }
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Recomputes the remaining wait when the thread starts, so the time taken to reach this
        /// point is included. Without realtime simulation, or with nothing left to wait, it goes
        /// straight to StandyBy.
        /// </summary>
        private void ProcessingCommandTimer(object param)
        {
            try
            {
                int iWait = m_TimerWait.Value - (Environment.TickCount - m_Timer.Value);

                if ((0 < iWait) && IsRealtimeSimulation)
                {
                    TimeoutTicker tt = new TimeoutTicker(iWait);
                    tt.Start();
                    // Polls every 50 ms and publishes the remaining ticks as busy time. The loop
                    // ends on timeout or when IsCanceled reports a cancel.
                    while (!tt.IsTimeout() && !IsCanceled())
                    {
                        Thread.Sleep(50);
                        SetBusyTime((int)tt.RemainingTicks);
                    }
                }
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadInterruptedException ex)
            {
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException ex)
            {
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception ex)
            {
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Ranges
        /// </summary>

        private void InitializeRanges()
        {
            // Builds the PMT range table under three keys, FI.TOP, FI.BOTTOM and FP, each holding
            // EX and EM ranges in min~max:step form. The keys match the read mode name plus its
            // options, as ProcessCommandRangesRange and ?MODE form them.
            m_Ranges = new Ranges();

            PMTRange pmt = new PMTRange();

            pmt.Add("EX", new NumRange("2800~8500:10"));
            pmt.Add("EM", new NumRange("2700~8000:10"));
            Range ss = new Range();
            ss.PMTRange = pmt;
            m_Ranges.Add("FI.TOP", ss);

            pmt = new PMTRange();
            pmt.Add("EX", new NumRange("2810~8510:10"));
            pmt.Add("EM", new NumRange("2710~8010:10"));
            ss = new Range();
            ss.PMTRange = pmt;
            m_Ranges.Add("FI.BOTTOM", ss);

            pmt = new PMTRange();
            pmt.Add("EX", new NumRange("2820~8520:10"));
            pmt.Add("EM", new NumRange("2720~8020:10"));
            ss = new Range();
            ss.PMTRange = pmt;
            m_Ranges.Add("FP", ss);
        }

        /// <summary>
        /// Expects "#RANGES PMT EMISSION" or "#RANGES PMT EXCITATION". The device name "PMT" is
        /// matched in exact case, while the second word is upper-cased.
        /// </summary>
        private void ProcessCommandRangesRange(object param)
        {
            string param2;
            string key;
            string[] asParams;
            GetParams(param, out asParams);
            if (2 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }

            string device = asParams[0];

            string values;
            Range ss;
            switch (device)
            {
                case "PMT":
                    // The lookup key starts as the read mode name. For FI, a non-empty option
                    // string is added after a dot, so FI with option TOP looks up "FI.TOP", and
                    // the goto then joins the shared FP and ABS handling.
                    key = m_eReadMode.ToString();
                    switch (m_eReadMode)
                    {
                        case READMODE.FI:
                            if (0 < m_sReadModeOptions.Length)
                            {
                                key = key + "." + m_sReadModeOptions;
                            }
                            goto case READMODE.FP;
                        case READMODE.FP:
                        case READMODE.ABS:
                            switch (asParams[1].ToUpper())
                            {
                                case "EMISSION":
                                    param2 = "EM";
                                    break;

                                case "EXCITATION":
                                    param2 = "EX";
                                    break;

                                default:
                                    SetErrorAnswer(0, "Not supported command paramter for the current measurement mode.");
                                    return;
                            }
                            SetStatus(InstrumentStatus.Status.Busy);

                            // No ABS entry is created in InitializeRanges, so an ABS key or an
                            // unknown FI option throws KeyNotFoundException here, which is
                            // answered with an error.
                            try
                            {
                                ss = m_Ranges[key];
                                values = ss.PMTRange[param2].ToString();
                            }
                            catch (KeyNotFoundException)
                            {
                                SetErrorAnswer(0, "Not supported command for the current measurement mode.");
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                return;
                            }
                            break;

                        default:
                            // Read modes other than FI, FP and ABS are rejected before Busy is
                            // set, so no status reset is needed here.
                            SetErrorAnswer(0, "Not supported command for the current measurement mode.");
                            return;
                    }
                    break;

                default:
                    SetErrorAnswer(0, "Unknown range command");
                    return;
            }
            SetAnswer(values);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// "#MODULE ADDRESS" lists the enabled modules as "NN:Name:Fullname" entries joined by "|".
        /// NN is the two-digit slot index, so slot 3 gives "03:...". Empty slots are skipped
        /// without renumbering, and no enabled module gives an empty answer.
        /// </summary>
        private void ProcessCommandModuleRange(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (1 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);
            bool bEnable = false;
            switch (asParams[0].ToUpper())
            {
                case "ADDRESS":
                    {
                        string strModuleFullAddress = "";
                        for (int i = 0; i < m_Moduls.Length; i++)
                        {
                            if (m_Moduls[i] != null)
                            {
                                // mode handling
                                string ModuleKey = "MODULE-" + m_Moduls[i].Name;
                                string strValue;
                                // A module is enabled when the config settings have no
                                // MODULE-<Name> entry, or when the entry equals "ENABLE". Any
                                // other value disables it, and both branches reassign bEnable for
                                // each slot.
                                if (m_ConfigSettings.TryGetValue(ModuleKey, out strValue))
                                {
                                    if (strValue.CompareTo("ENABLE") == 0)
                                    {
                                        bEnable = true;
                                    }
                                    else
                                    {
                                        bEnable = false;
                                    }
                                }
                                else
                                {
                                    bEnable = true;
                                }
                                if (bEnable)
                                {
                                    if (strModuleFullAddress.Length > 0)
                                    {
                                        strModuleFullAddress += "|";
                                    }
                                    strModuleFullAddress += string.Format("{0:00}:{1}:{2}", i, m_Moduls[i].Name, m_Moduls[i].Fullname);
                                }
                            }
                        }
                        SetAnswer(strModuleFullAddress);
                    }
                    break;

                default:
                    SetErrorAnswer(0, "Wrong parameter");
                    break;
            }
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        public READMODE ReadMode
        {
            get { return m_eReadMode; }
        }

        public string ReadModeOptions
        {
            get { return m_sReadModeOptions; }
        }
        

        /// <summary>
        /// With no parameter, #MODE lists all function names joined by "|". With a parameter, it
        /// lists that function's options. Up to two parameters are accepted, but only the first is
        /// read.
        /// </summary>
        private void ProcessCommandModeRange(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (2 < asParams.Length)
            {
                SetErrorAnswer(0, "Wrong or missing parameter.");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);

            try
            {
                FunctionList oFunctionList = new FunctionList();
                oFunctionList.AppendFunctions(GetFunctions());
                if (0 == asParams.Length)
                {
                    string sAnswer = "";
                    foreach (Function oFunction in oFunctionList)
                    {
                        if (0 < sAnswer.Length)
                        {
                            sAnswer += "|";
                        }
                        sAnswer += oFunction.FunctionName;
                    }
                    SetAnswer(sAnswer);
                    // The early returns inside the try still run the finally block, so every path
                    // ends in StandyBy.
                    return;
                }
                string sFunction;
                string sOption;
                SplitParameterPath(asParams[0].ToUpper(), 3, out sFunction, 0, out sOption);
                if (!oFunctionList.IsAvailable(sFunction, 3, true))
                {
                    SetErrorAnswer(0, "Wrong mode type.");
                    return;
                }
                OptionList oOptionList = oFunctionList.GetOptions(sFunction, 3, true);
                if (null == oOptionList)
                {
                    SetErrorAnswer(0, "No more options available.");
                    return;
                }
                string sResult = "";
                foreach (Option oOption in oOptionList)
                {
                    if (0 < sResult.Length)
                    {
                        sResult += "|";
                    }
                    sResult += oOption.OptionStr;
                }
                SetAnswer(sResult);
            }
            catch (KeyNotFoundException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            catch (ArgumentOutOfRangeException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            catch (ArgumentException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            finally
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// ?MODE answers the read mode name, plus "." and the options when there are any, for
        /// example "FI.TOP". This is the same string used as a key into the PMT range table.
        /// </summary>
        private void ProcessCommandModeRequest(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (0 != asParams.Length)
            {
                SetErrorAnswer(0, "Wrong parameter.");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);
            string sMode = m_eReadMode.ToString();
            if (0 < m_sReadModeOptions.Length)
            {
                sMode += "." + m_sReadModeOptions;
            }
            SetAnswer(sMode);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// #BANDWIDTH answers the allowed range of one bandwidth setting. A path without a trailing
        /// digit gets "1" added, so a bare name selects index 1. An empty last character also
        /// counts as non-numeric.
        /// </summary>
        private void ProcessCommandBandwidthRange(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (1 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);

            string sPathAndSubPath = asParams[0].ToUpper();
            if (!Information.IsNumeric(Strings.Right(sPathAndSubPath, 1)))
            {
                sPathAndSubPath += "1";
            }

            try
            {
                string sPath;
                string sSubPath;
                SplitParameterPath(sPathAndSubPath, 3, out sPath, 0, out sSubPath);
                // Both lookups throw KeyNotFoundException for an unknown path or index, and that
                // is answered as a wrong parameter.
                MeasurementSetting oMeasurementSettings = m_MeasurementSetttings[sPath];
                NumRangeValue oWLs = oMeasurementSettings.Bandwidths[sSubPath];
                SetAnswer(oWLs.Range.ToString());
            }
            catch (KeyNotFoundException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            catch (ArgumentOutOfRangeException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Resolves the path the same way as #BANDWIDTH, but answers the current value instead of
        /// the range.
        /// </summary>
        private void ProcessCommandBandwidthRequest(object param)
        {
            string[] asParams;
            GetParams(param, out asParams);
            if (1 != asParams.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);

            string sPathAndSubPath = asParams[0].ToUpper();
            if (!Information.IsNumeric(Strings.Right(sPathAndSubPath, 1)))
            {
                sPathAndSubPath += "1";
            }

            try
            {
                string sPath;
                string sSubPath;
                SplitParameterPath(sPathAndSubPath, 3, out sPath, 0, out sSubPath);
                MeasurementSetting oMeasurementSettings = m_MeasurementSetttings[sPath];
                NumRangeValue oWLs = oMeasurementSettings.Bandwidths[sSubPath];
                SetAnswer(oWLs.Value.ToString());
            }
            catch (KeyNotFoundException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            catch (ArgumentOutOfRangeException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Expects "BANDWIDTH &lt;path&gt;=&lt;range&gt;". The path is normalized the same way as
        /// in the range and request handlers.
        /// </summary>
        private void ProcessCommandBandwidth(object param)
        {
            string[] parms;
            GetParams(param, out parms);
            if (1 != parms.Length)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);

            string[] asCmds = parms[0].Split(new char[1] { '=' });
            if (2 != asCmds.Length)
            {
                // This early return puts the status back to stand-by, since Busy was already set.
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            string sPathAndSubPath = asCmds[0].ToUpper();
            if (!Information.IsNumeric(Strings.Right(sPathAndSubPath, 1)))
            {
                sPathAndSubPath += "1";
            }

            try
            {
                string sPath;
                string sSubPath;
                SplitParameterPath(sPathAndSubPath, 3, out sPath, 0, out sSubPath);
                MeasurementSetting oMeasurementSettings = m_MeasurementSetttings[sPath];
                NumRangeValue oNumRangeValue = oMeasurementSettings.Bandwidths[sSubPath];
                // The value text is parsed by the NumRange constructor, so an ArgumentException
                // from parsing or from the assignment is answered as a wrong parameter and sends
                // no OK.
                oNumRangeValue.Value = new NumRange(asCmds[1]);
                SetOkAnswer();
            }
            catch (KeyNotFoundException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            catch (ArgumentOutOfRangeException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            catch (ArgumentException)
            {
                SetErrorAnswer(0, "Wrong parameter.");
            }
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        public void SetSimulatorConfiguration(Dictionary<string, string> simSettings)
        {
        }

        /// <summary>
        /// DeviceIdentifier and Port are both built from m_sName, with different suffixes.
        /// </summary>
        public string DeviceIdentifier
        {
            get { return m_sName + ".Simulation"; }
        }

        public string Port
        {
            get { return m_sName + "SIM:"; }
        }

        public string PortParameter
        {
            get { return "mode=realtime"; }
        }
        
        public string SerialNumber
        {
            get { return m_sSerialNumber; }
        }

        public string InstrumentType
        {
            get { return "Reader"; }
        }

        /// <summary>
        /// Loads the simulator definition as XML. The 'as' cast yields null when the loaded object
        /// is not a GarlarioFile.
        /// </summary>
        public GarlarioFile GetMasterfile()
        {
            return FileHandling.LoadXml(GetSimulatorDefinition()) as GarlarioFile;
        }

        public string GetMasterfileVersion()
        {
            return FileHandling.GetFileVersionFromXml(GetSimulatorDefinition());
        }

        public string GetSimulatorFilename()
        {
            return GetMasterFileFQN();
        }

        /// <summary>
        /// Encodes the text through Encoder and queues the bytes on the simulator device's
        /// loopback. The reader of the simulated port receives them from there, so Open must have
        /// set the device first.
        /// </summary>
        public virtual void SetAnswer(string sAnswer)
        {
            Byte[] ans = Encoder.GetBytes(sAnswer);
            m_oSimulatorDevice.LoopbackQueue(ans, 0, ans.Length);
        }

        /// <summary>
        /// Byte answers also pass through Encoder before they are queued, the same way as text
        /// answers.
        /// </summary>
        public virtual void SetAnswer(Byte[] answer)
        {
            Byte[] ans = Encoder.GetBytes(answer);
            m_oSimulatorDevice.LoopbackQueue(ans, 0, ans.Length);
        }

        /// <summary>
        /// Releases the model and the notify icon and clears the loaded flag, but keeps the device
        /// reference set by Open.
        /// </summary>
        public void Close()
        {
            m_oModel = null;
            TerminateNotifyIcon();
            m_bConfigurationLoaded = false;
        }

        public string PortType
        {
            get { return m_sPortType; }
        }

        public string PortDescription
        {
            get { return m_sPortDescription; }
        }

        /// <summary>
        /// Stores the device that SetAnswer writes to, so it must be called before any command is
        /// answered.
        /// </summary>
        public void Open(SimulatorDevice oDevice)
        {
            m_oSimulatorDevice = oDevice;
            InitializeNotifyIcon();
        }

        /// <summary>
        /// Loads module memory, config settings, simulator settings and filters from the model in
        /// that order, then keeps the model's filter definition.
        /// </summary>
        public void ReadConfiguration(SimulatorModel oModel)
        {
            m_oModel = oModel;
            ReadModuleMemory(oModel);
            ReadConfigSettings(oModel);
            ReadSimulatorSettings(oModel);
            LoadFilterFromModel(oModel);
            m_oFilterDefinition = oModel.FilterDefinition;
        }

        /// <summary>
        /// Writes back the same parts that ReadConfiguration loads, plus the filter settings, which
        /// are written after the filters are saved to the model.
        /// </summary>
        public void WriteConfiguration(SimulatorModel oModel)
        {
            WriteModelMemory(oModel);
            WriteConfigSettings(oModel);
            WriteSimulatorSettings(oModel);
            SaveFilterToModel(oModel);
            WriteFilterSettings(oModel);
        }

        public virtual void SetProductNameTranslation(string productName)
        {
        }

    }

}
