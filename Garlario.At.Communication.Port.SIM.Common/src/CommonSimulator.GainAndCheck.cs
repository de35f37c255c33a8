/*
 * Answers instrument commands against in-memory module state. Each ProcessCommand handler splits
 * its argument with GetParams, checks the count and values, and reads or changes that state:
 * module memory and flash, gain arrays and limits, simulation settings and motor positions. It
 * then reports through SetAnswer or SetErrorAnswer and a status change. ProcessCommandMemory
 * stores a target module, address and count in fields and switches to binary receive mode, so
 * ProcessBinaryMemory writes the bytes later. Check commands hand work to a worker thread kept in
 * m_threadProcessing, which ProcessCommandAbort stops. InitializeGain and
 * InitializeSimulatorSettings must run before the gain and settings handlers use their
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Garlario.At.Communication.Common;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common;
using Microsoft.VisualBasic;

namespace Garlario.At.Communication.Port.SIM.Common
{
    public abstract partial class CommonSimulator : ISimulator
    {
        // -2- Command handling

        private void ProcessCommandMemory(object param)
        {
            // Validates a memory-write request and arms binary mode; it writes nothing itself.
            // Parameter 0 is a module index or name, 1 the start address, 2 the byte count and 3
            // the literal header BIN: in any case. The module index, address and count stay in
            // fields for ProcessBinaryMemory, which writes the bytes once the binary payload
            // arrives.
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length < 4)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Missing parameters");
                return;
            }

            m_iMemoryModuleNumber = 0;
            // A numeric first parameter is taken as an index into m_Moduls and range-checked.
            // Anything else is looked up by name, where a negative result from FindModuleID means
            // no match.
            if (Information.IsNumeric(aParams[0]))
            {
                m_iMemoryModuleNumber = Convert.ToInt32(aParams[0]);
                if ((m_iMemoryModuleNumber < 0) || (m_iMemoryModuleNumber >= m_Moduls.Length))
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Module number out of range");
                    return;
                }
            }
            else
            {
                m_iMemoryModuleNumber = FindModuleID(aParams[0]);
                if (m_iMemoryModuleNumber < 0)
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Specified module name not valid.");
                    return;
                }
            }

            // An index can be in range while the slot is empty, so the null check is separate from
            // the range check.
            if (m_Moduls[m_iMemoryModuleNumber] == null)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Specified module not available.");
                return;
            }

            m_iMemoryAddress = Convert.ToInt32(aParams[1]);
            m_iMemoryCount = Convert.ToInt32(aParams[2]);

            // The end of the write must fit the module memory. With a 512-byte memory, address 500
            // and count 20 give 520 and are rejected, while address 492 and count 20 end exactly
            // at 512 and pass.
            if (m_iMemoryAddress < 0 || (m_iMemoryAddress + m_iMemoryCount) > m_Moduls[m_iMemoryModuleNumber].Memory.Length)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Illegal module memory reading address or data length.");
                return;
            }

            if (aParams[3].ToUpper() != "BIN:")
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Wrong or missing binary header BIN: to start the binary mode.");
                return;
            }

            // Busy status, binary command mode and MEMORY_STREAM receive mode together mark the
            // next incoming data as the raw payload for the stored address; ProcessBinaryMemory
            // switches them back.
            SetStatus(InstrumentStatus.Status.Busy);

            m_CommandMode = CommandMode.Binary;
            m_eReceiveMode = ReceiveMode.MEMORY_STREAM;

            SetBusyCounter(0);

            // The answer to this command comes from ProcessCommandStatus, with the status already
            // set to Busy.
            ProcessCommandStatus(param);
        }

        /// <summary>
        /// Writes the decoded payload into the module memory selected by ProcessCommandMemory. The
        /// length must equal the count stated there exactly; a shorter or longer payload is
        /// rejected and nothing is copied.
        /// </summary>
        private void ProcessBinaryMemory(Byte[] decodedBuffer)
        {
            if (decodedBuffer.Length != m_iMemoryCount)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Illegal data length.");
            }
            else
            {
                // The bounds were checked against the module memory in ProcessCommandMemory, and
                // the equal length makes this copy end exactly at address plus count.
                Buffer.BlockCopy(decodedBuffer, 0, m_Moduls[m_iMemoryModuleNumber].Memory, m_iMemoryAddress, decodedBuffer.Length);
                SetOkAnswer();
            }

            // The modes are reset on success and failure alike, so one bad payload does not leave
            // the handler stuck in binary mode.
            m_eReceiveMode = ReceiveMode.NORMAL;
            m_CommandMode = CommandMode.Text;

            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// A fresh array holds m_iMaxReadingSettings gains, all zero, so calling this discards
        /// every gain set before.
        /// </summary>
        protected void InitGainArray() { m_iGain = new UInt16[m_iMaxReadingSettings]; }

        /// <summary>
        /// Resets the gains and rebuilds the gain limit table; the CLEAR command also calls this.
        /// Keys are the read-mode name plus ".VALUE" or ".REF", for example "FI.VALUE", which
        /// matches the keys GetGainTypeKey builds. Derived classes may override this to add other
        /// modes or limits.
        /// </summary>
        protected virtual void InitializeGain()
        {
            InitGainArray();
            m_GainLimits.Clear();

            m_GainLimits.Add(READMODE.FI.ToString() + ".VALUE", new NumValue(40, 1, 255, 1));
            m_GainLimits.Add(READMODE.FP.ToString() + ".VALUE", new NumValue(40, 1, 255, 1));
            m_GainLimits.Add(READMODE.FI.ToString() + ".REF", new NumValue(40, 1, 255, 1));
            m_GainLimits.Add(READMODE.FP.ToString() + ".REF", new NumValue(40, 1, 255, 1));
        }

        /// <summary>
        /// Answers either the highest valid gain index or the range of the limit entry for the
        /// current read mode. MAXINDEX gives m_iGain.Length - 1, so with 16 entries the answer is
        /// 15. Any other name goes through GetGainTypeKey, so VALUE in read mode FP is looked up as
        /// "FP.VALUE".
        /// </summary>
        private void ProcessCommandGainRange(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length != 1)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            String sParam = "";
            String sAns = "";

            switch (aParams[0])
            {
                case "MAXINDEX":
                    sAns = (m_iGain.Length - 1 ).ToString();
                    break;
                default: // must be param per type
                    sParam = GetGainTypeKey(aParams[0]);
                    if (sParam.Length == 0)
                    {
                        SetErrorAnswer((int)Instrument.Error.Communication, "Wrong parameter name");
                        return;
                    }
                    break;
            }

            // sAns is still empty only on the name path, because the MAXINDEX text is never empty.
            if (sAns.Length == 0)
            {
                NumValue oValue;

                // A key with no entry means InitializeGain added no limits for the current read
                // mode.
                if (!this.m_GainLimits.TryGetValue(sParam, out oValue))
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Not allowed in the used measurement mode.");
                    return;
                }

                sAns = oValue.Range.ToString();
            }

            SetAnswer(sAns);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Reads gains and takes exactly two parameters: an index range (or SCAN or REF) and the
        /// value name. For a range the answer joins the gains with "|", so indices 2 to 4 holding
        /// 10, 20 and 30 give "10|20|30".
        /// </summary>
        private void ProcessCommandGainRequest(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if ((aParams.Length < 2) || (aParams.Length >2 ))
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            NumRange oRange = new NumRange(0, 0, 0);

            String sReturnString;
            int i;

            // SCAN reads index 0 only.
            if (aParams[0] == "SCAN")
            {
                oRange.Init(0, 0, 0);
            }
            else if (aParams[0] == "REF")
            {
                // REF VALUE returns the single reference gain and leaves the status as it is,
                // unlike the range path, which ends in standby.
                if (aParams[1] == "VALUE")
                {
                    String sReturn = m_iRefGain.ToString();
                    SetAnswer(sReturn);
                    return;
                }

                SetErrorAnswer((int)Instrument.Error.Communication, "Wrong parameter name '" + aParams[1] + "'");
                return;
            }
            else
            {
                try
                {
                    // Any parse failure of the range text lands in the catch below as an index
                    // format error. A parsed range reaching below 0 or past the last gain slot is
                    // rejected before the array is touched.
                    oRange = new NumRange(aParams[0]);

                    if ((oRange.Min < 0) || (oRange.Max > m_iMaxReadingSettings - 1))
                    {
                        SetErrorAnswer((int)Instrument.Error.Communication, "Index out of range");
                        return;
                    }
                }
                catch (Exception)
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Index format error");
                    return;
                }
            }

            sReturnString = "";
            // The value name is checked inside the loop, so an unknown name fails on the first
            // index. If Min exceeds Max the loop does not run and the answer is an empty string.
            for (i = oRange.Min; i <= oRange.Max; i++)
            {
                if (sReturnString.Length > 0)
                {
                    sReturnString += "|";
                }

                switch (aParams[1])
                {
                    case "VALUE":
                        sReturnString += m_iGain[i].ToString(); // Index [0..7|15]
                        break;
                    default:
                        SetErrorAnswer((int)Instrument.Error.Communication, "Wrong parameter name '" + aParams[1] + "'");
                        return;
                }
            }

            SetAnswer(sReturnString);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Sets gains. It accepts CLEAR alone, SCAN or REF followed by NAME=value, or an index
        /// range followed by NAME=value. The range and value are validated before any gain is
        /// written, and each write also stores the value into the limit entry for the current read
        /// mode.
        /// </summary>
        private void ProcessCommandGain(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length < 1 || aParams.Length > 2)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            // This split is only a starting value; every branch that reaches the shared code below
            // replaces it with the split of the second parameter.
            string[] aSinglePrm = aParams[0].Split('=');

            NumRange oRange = new NumRange(0, 0, 0);

            int iParam = 0;
            switch (aParams[0])
            {
                // CLEAR resets all gains to zero and rebuilds the limit table through
                // InitializeGain.
                case "CLEAR":
                    if (aParams.Length != 1)
                    {
                        SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters for CLEAR.");
                        return;
                    }
                    else
                    {
                        InitializeGain();
                        SetOkAnswer();
                        SetStatus(InstrumentStatus.Status.StandyBy);
                    }
                    return;
                case "SCAN":
                    oRange.Init(0, 0, 0);
                    // Without a second parameter, SCAN splits an empty string into one part, which
                    // the two-part check below rejects.
                    aSinglePrm = (aParams.Length > 1 ? aParams[1] : "").Split('=');
                    break;
                case "REF":
                    // A missing "=" leaves one part, so reading part 1 throws and is reported as a
                    // value format error, the same as a non-numeric value.
                    aSinglePrm = (aParams.Length > 1 ? aParams[1] : "").Split('=');
                    try
                    {
                        iParam = System.Convert.ToInt32(aSinglePrm[1]);
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer((int)Instrument.Error.Communication, "Value format error");
                        return;
                    }
                    switch (aSinglePrm[0])
                    {
                        case "VALUE":
                            // The REF path sets only m_iRefGain and returns without touching the
                            // gain limits or the gain array.
                            m_iRefGain = (UInt16)iParam;
                            SetOkAnswer();
                            SetStatus(InstrumentStatus.Status.StandyBy);
                            break;
                        default:
                            SetErrorAnswer((int)Instrument.Error.Communication, "Wrong parameter");
                            return;
                    }
                    return;
                default:
                    try
                    {
                        oRange = new NumRange(aParams[0]);

                        if ((oRange.Min < 0) || (oRange.Max > m_iMaxReadingSettings - 1))
                        {
                            SetErrorAnswer((int)Instrument.Error.Communication, "Index out of range");
                            return;
                        }

                        // With only one parameter this indexing throws, and the catch reports it
                        // as an index format error rather than a parameter count error.
                        aSinglePrm = aParams[1].Split('=');
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer((int)Instrument.Error.Communication, "Index format error");
                        return;
                    }
                    break;
            }

            if (aSinglePrm.Length != 2)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            // The value is converted once, before the loop, so a non-numeric value fails before
            // any gain changes.
            try
            {
                iParam = System.Convert.ToInt32(aSinglePrm[1]);
            }
            catch (Exception)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Value format error");
                return;
            }

            try
            {
                int i;

                for (i = oRange.Min; i <= oRange.Max; i++)
                {
                    // The key depends only on the value name and the current read mode. The lookup
                    // therefore gives the same result for every index, and a bad name fails on the
                    // first pass.
                    string sTypeParam = GetGainTypeKey(aSinglePrm[0]);

                    if (sTypeParam.Length == 0)
                    {
                        SetErrorAnswer((int)Instrument.Error.Communication, "Wrong parameter");
                        return;
                    }

                    NumValue oValue;

                    if (!this.m_GainLimits.TryGetValue(sTypeParam, out oValue))
                    {
                        SetErrorAnswer((int)Instrument.Error.Communication, "Not allowed in the used measurement mode.");
                        return;
                    }
                    // The value goes into the limit entry before the gain slot. Any exception from
                    // this assignment or from the write is reported below as an illegal rvalue.
                    oValue.Value = iParam;

                    switch (aSinglePrm[0])
                    {
                        case "VALUE":
                            // Example: range 2 to 4 with VALUE=50 sets m_iGain[2], m_iGain[3] and
                            // m_iGain[4] to 50.
                            m_iGain[i] = (UInt16)iParam;
                            break;
                        default:
                            SetErrorAnswer((int)Instrument.Error.Communication, "Wrong parameter");
                            return;
                    }
                }
            }
            catch (Exception)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Illegal rvalue for the specified value name.");
                return;
            }

            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Maps a value name to its gain limit key. Only VALUE is known, and it becomes the current
        /// read mode plus ".VALUE", such as "FI.VALUE". Every other name yields an empty string,
        /// which callers treat as an unknown name.
        /// </summary>
        private String GetGainTypeKey(String gainType)
        {
            String strTypeParam = "";

            switch (gainType)
            {

                case "VALUE":
                    strTypeParam = m_eReadMode.ToString() + ".VALUE";
                    break;
            }

            return strTypeParam;
        }

        /// <summary>
        /// Ignores its parameter, always answers with an error, then returns to standby.
        /// </summary>
        private void ProcessCommandCheckRange(object param)
        {
            SetErrorAnswer((int)Instrument.Error.Communication, "Command not implemented yet.");
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Answers a check-result request for one module path. Only MTP gives a result: a random
        /// position "X:n,Y:n" with each coordinate from 0 to 9. The other listed modules report
        /// that no results remain, and unknown modules are rejected.
        /// </summary>
        private void ProcessCommandCheckRequest(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            //MODULE:
            //  LUM
            //  FI.TOP
            //  FI.BOTTOM
            //  FI
            //  ABS
            //  FIL
            //  MTP
            // CHECKTYPES:
            //  LID
            //  FIBER
            //  STEPLOSS
            
            if (aParams.Length != 1)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Wrong or missing parameter(s).");
                return;
            }

            try
            {
                String sModule;
                String sType;

                // Only the module part is used here; the check type that SplitParameterPath also
                // returns is ignored.
                SplitParameterPath(aParams[0].ToUpper(), 16, out sModule, 0, out sType);

                switch (sModule)
                {
                    case "LUM":
                    case "FI.TOP":
                    case "FI.BOTTOM":
                    case "FI":
                    case "ABS":
                    case "FIL":
                        SetErrorAnswer((int)Instrument.Error.Communication, "No more check results available for the specified module.");
                        break;
                    case "MTP":
                        Random oRandom = new Random();
                        int iPosX, iPosY;
                        String sResponse;

                        iPosX = oRandom.Next(10);
                        iPosY = oRandom.Next(10);

                        sResponse = String.Format("X:{0},Y:{1}", iPosX, iPosY);

                        SetAnswer(sResponse);
                        break;
                    default:
                        SetErrorAnswer((int)Instrument.Error.Communication, "Illegal module specified.");
                        break;
                }
            }
            catch (KeyNotFoundException)
            {
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
            }
            catch (ArgumentOutOfRangeException)
            {
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
            }
            catch (ArgumentException)
            {
                // This catch covers the remaining ArgumentException cases.
                // ArgumentOutOfRangeException derives from ArgumentException, so it must be caught
                // first, because C# rejects a catch that an earlier one makes unreachable.
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
            }
            finally
            {
                // Every path inside the try ends in standby, errors included. The parameter count
                // error above returns before the try and leaves the status unchanged.
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Starts a check for one module and check type, given as a path in the first parameter; a
        /// second parameter is accepted but not read. Valid pairs start a worker thread and return
        /// at once, and the worker reports its status later. LUM allows LID, FIBER and STEPLOSS;
        /// FI, FI.TOP, FI.BOTTOM, ABS and FP allow STEPLOSS or STE; MTP and FIL allow only
        /// STEPLOSS.
        /// </summary>
        private void ProcessCommandCheck(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length < 1 || aParams.Length > 2)
            {
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong or missing parameter.");
                return;
            }

            try
            {
                String sModule;
                String sType;

                SplitParameterPath(aParams[0].ToUpper(), 16, out sModule, 0, out sType);

                // The list carries the single check type into the worker thread through
                // Thread.Start.
                List<String> oCheckRequestList = new List<String>();

                switch (sModule)
                {
                    case "LUM":
                        switch (sType)
                        {
                            case "LID":
                            case "FIBER":
                            case "STEPLOSS":
                                oCheckRequestList.Add(sType);
                                break;
                            default:
                                SetErrorAnswer((Int32)Instrument.Error.Communication, "Illegal check type for the specified module.");
                                return;
                        }
                        // InternalThreadProcessingAbort interrupts the thread stored in
                        // m_threadProcessing, so each new check replaces the thread an abort will
                        // reach. Copying the UI culture gives the worker the caller's culture for
                        // any text it formats.
                        m_threadProcessing = new Thread(ProcessingCommandCheckForLumi);
                        m_threadProcessing.Name = "Lumi Check Simulation Thread";
                        m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_threadProcessing.Priority = ThreadPriority.Normal;
                        m_threadProcessing.Start(oCheckRequestList);
                        break;
                    case "FI.TOP":
                    case "FI.BOTTOM":
                    case "FI":
                        switch (sType)
                        {
                            case "STEPLOSS":
                            case "STE":
                                oCheckRequestList.Add(sType);
                                break;
                            default:
                                SetErrorAnswer((Int32)Instrument.Error.Communication, "Illegal check type for the specified module.");
                                return;
                        }
                        m_threadProcessing = new Thread(ProcessingCommandCheckForLumi);
                        m_threadProcessing.Name = "Lumi Check Simulation Thread";
                        m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_threadProcessing.Priority = ThreadPriority.Normal;
                        m_threadProcessing.Start(oCheckRequestList);
                        break;
                    case "ABS":
                        switch (sType)
                        {
                            case "STEPLOSS":
                            case "STE":
                                oCheckRequestList.Add(sType);
                                break;
                            default:
                                SetErrorAnswer((Int32)Instrument.Error.Communication, "Illegal check type for the specified module.");
                                return;
                        }
                        m_threadProcessing = new Thread(ProcessingCommandCheckForLumi);
                        m_threadProcessing.Name = "Lumi Check Simulation Thread";
                        m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_threadProcessing.Priority = ThreadPriority.Normal;
                        m_threadProcessing.Start(oCheckRequestList);
                        break;
                    case "FP":
                        switch (sType)
                        {
                            case "STEPLOSS":
                            case "STE":
                                oCheckRequestList.Add(sType);
                                break;
                            default:
                                SetErrorAnswer((Int32)Instrument.Error.Communication, "Illegal check type for the specified module.");
                                return;
                        }
                        m_threadProcessing = new Thread(ProcessingCommandCheckForLumi);
                        m_threadProcessing.Name = "Lumi Check Simulation Thread";
                        m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_threadProcessing.Priority = ThreadPriority.Normal;
                        m_threadProcessing.Start(oCheckRequestList);
                        break;
                    case "MTP":
                        switch (sType)
                        {
                            case "STEPLOSS":
                                oCheckRequestList.Add(sType);
                                break;
                            default:
                                SetErrorAnswer((Int32)Instrument.Error.Communication, "Illegal check type for the specified module.");
                                return;
                        }
                        // MTP and FIL both use the transport worker, which always works on the
                        // module found under the name MTP.
                        m_threadProcessing = new Thread(ProcessingCommandCheckForTransport);
                        m_threadProcessing.Name = "Transport Check Simulation Thread";
                        m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_threadProcessing.Priority = ThreadPriority.Normal;
                        m_threadProcessing.Start(oCheckRequestList);
                        break;
                    case "FIL":
                        switch (sType)
                        {
                            case "STEPLOSS":
                                oCheckRequestList.Add(sType);
                                break;
                            default:
                                SetErrorAnswer((Int32)Instrument.Error.Communication, "Illegal check type for the specified module.");
                                return;
                        }
                        m_threadProcessing = new Thread(ProcessingCommandCheckForTransport);
                        m_threadProcessing.Name = "Transport Check Simulation Thread";
                        m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_threadProcessing.Priority = ThreadPriority.Normal;
                        m_threadProcessing.Start(oCheckRequestList);
                        break;
                    default:
                        SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter");
                        break;
                }
            }
            catch (KeyNotFoundException)
            {
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
            }
            catch (ArgumentOutOfRangeException)
            {
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
            }
            catch (ArgumentException)
            {
                SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
            }
            finally
            {
                // Standby is set here as soon as the worker starts. The worker then sets its own
                // busy time and sets standby again when it ends.
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Worker body for the non-transport checks. Each known type first sets a busy time and
        /// sends a status answer, sleeps in real-time mode, then sets standby and sends a second
        /// status answer. The client therefore sees a busy line followed by a standby line. A null
        /// list skips straight to the standby answer.
        /// </summary>
        private void ProcessingCommandCheckForLumi(object param)
        {
            try
            {
                if (param != null)
                {
                    List<String> oParam = (List<String>)param;

                    // Only the first entry is read; ProcessCommandCheck always passes a list with
                    // exactly one.
                    switch (oParam[0])
                    {
                        case "LID":
                            // LID reports busy time 2000 and, in real-time mode, blocks 1500 ms.
                            // FIBER uses 2500 and 2000 ms, and STEPLOSS and STE use 500 and 200
                            // ms.
                            SetBusyTime(2000);
                            SetAnswer(StatusAsString());
                            if (IsRealtimeSimulation)
                            {
                                Thread.Sleep(1500);
                            }
                            break;
                        case "FIBER":
                            SetBusyTime(2500);
                            SetAnswer(StatusAsString());
                            if (IsRealtimeSimulation)
                            {
                                Thread.Sleep(2000);
                            }
                            break;
                        case "STEPLOSS":
                        case "STE":
                            SetBusyTime(500);
                            SetAnswer(StatusAsString());
                            if (IsRealtimeSimulation)
                            {
                                Thread.Sleep(200);
                            }
                            break;
                        default:
                            // An unknown type returns after the error without the closing standby
                            // answer.
                            SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
                            return;
                    }

                }

                SetStatus(InstrumentStatus.Status.StandyBy);
                SetAnswer(StatusAsString());
            }
            catch (ThreadInterruptedException oEx)
            {
                // An Interrupt from InternalThreadProcessingAbort raises this exception while the
                // thread is blocked in Thread.Sleep. That ends the simulated check early with an
                // error and standby.
                SetErrorAnswer((int)Instrument.Error.SimSimuUIErrorGeneralAbortExternal,
                    "Instrument function interrupted externaly from " + oEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException oTAb)
            {
                // The runtime raises ThreadAbortException again at the end of this catch, so the
                // thread still ends after the error and standby are sent.
                SetErrorAnswer((int)Instrument.Error.SimSimuUIErrorGeneralExceptionExternal,
                    "Instrument function aborted externaly from " + oTAb.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception oEx)
            {
                SetErrorAnswer((int)Instrument.Error.SimSimuUIErrorGeneralException,
                    "Unknown exception thrown from " + oEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Worker body for transport checks, always on the module named MTP. STEPLOSS moves motors
        /// X and Y to position 0 and sets the logical position to INIT before sending the busy
        /// status. The rest follows the same busy-then-standby answer pattern as
        /// ProcessingCommandCheckForLumi.
        /// </summary>
        private void ProcessingCommandCheckForTransport(object param)
        {
            try
            {
                if (param != null)
                {
                    List<String> oParam = (List<String>)param;

                    Int32 i = FindModuleID("MTP");
                    if (i < 0)
                    {
                        SetErrorAnswer((Int32)Instrument.Error.Communication, "Specified module name not valid.");
                        return;
                    }

                    switch (oParam[0])
                    {
                        case "STEPLOSS":
                            // If the MTP slot in m_Moduls is empty or a motor is missing, the
                            // resulting exception goes to the general catch below and is reported
                            // as an unknown exception.
                            m_Moduls[i].GetMotor("X").Position.Value = 0;
                            m_Moduls[i].GetMotor("Y").Position.Value = 0;
                            m_Moduls[i].LogicalPosition = "INIT";
                            SetBusyTime(500);
                            SetAnswer(StatusAsString());
                            if (IsRealtimeSimulation)
                            {
                                Thread.Sleep(300);
                            }
                            break;
                        default:
                            SetErrorAnswer((Int32)Instrument.Error.Communication, "Wrong parameter.");
                            return;
                    }
                }

                SetStatus(InstrumentStatus.Status.StandyBy);
                SetAnswer(StatusAsString());
            }
            catch (ThreadInterruptedException oEx)
            {
                SetErrorAnswer((int)Instrument.Error.SimSimuUIErrorGeneralAbortExternal,
                    "Instrument function interrupted externaly from " + oEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException oTAb)
            {
                SetErrorAnswer((int)Instrument.Error.SimSimuUIErrorGeneralExceptionExternal,
                    "Instrument function aborted externaly from " + oTAb.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception oEx)
            {
                SetErrorAnswer((int)Instrument.Error.SimSimuUIErrorGeneralException,
                    "Unknown exception thrown from " + oEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Takes no parameters and answers with the function list from GetFunctions, set between
        /// Busy and standby.
        /// </summary>
        private void ProcessCommandFunctionsRange(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length != 0)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);
            // While the time since boot is below m_iInitDuration, a status line with the elapsed
            // time as busy time goes out before the function list. Example: boot at tick 1000,
            // init duration 5000 and a call at tick 3000 give 2000, which is below 5000, so busy
            // time 2000 is reported.
            if (System.Environment.TickCount - m_iBootTime < m_iInitDuration)
            {
                // needed for DevicesScan
                SetBusyTime(System.Environment.TickCount - m_iBootTime);
                SetAnswer(StatusAsString());
            }
            
            SetAnswer(GetFunctions());
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Resets the three simulation settings to the strings "False", "False" and "True", as
        /// bool.ToString writes them. The properties below read these entries by key and throw
        /// KeyNotFoundException for a key missing here.
        /// </summary>
        private void InitializeSimulatorSettings()
        {
            m_oLogging.Info("InitializeSimulatorSettings()");

            m_SimulationSettings.Clear();
            m_SimulationSettings.Add("REALTIME", false.ToString());
            m_SimulationSettings.Add("DATANOISING", false.ToString());
            m_SimulationSettings.Add("READONLY", true.ToString());

        }

        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" in any case. A different string stored
        /// by ProcessCommandSim makes this getter throw FormatException, and the same holds for the
        /// two properties below.
        /// </summary>
        public bool RealtimeMode
        {
            get { return Convert.ToBoolean(m_SimulationSettings["REALTIME"]); }
            set { m_SimulationSettings["REALTIME"] = value.ToString(); }
        }
        protected bool DataNoising
        {
            get { return Convert.ToBoolean(m_SimulationSettings["DATANOISING"]); }
            set { m_SimulationSettings["DATANOISING"] = value.ToString(); }
        }

        public bool ReadOnly
        {
            get { return Convert.ToBoolean(m_SimulationSettings["READONLY"]); }
            set { m_SimulationSettings["READONLY"] = value.ToString(); }
        }

        /// <summary>
        /// Answers the three settings joined by ", " in the order REALTIME, DATANOISING, READONLY,
        /// giving "False, False, True" after initialization. A missing key leaves its slot empty
        /// but keeps the separators. The parameter is ignored and the status is not changed.
        /// </summary>
        private void ProcessCommandSimRange(object param)
        {
            String sReturnString;

            sReturnString = "";

            if (m_SimulationSettings.ContainsKey("REALTIME"))
            {
                sReturnString += m_SimulationSettings["REALTIME"].ToString();
            }
            sReturnString += ", ";
            if (m_SimulationSettings.ContainsKey("DATANOISING"))
            {
                sReturnString += m_SimulationSettings["DATANOISING"].ToString();
            }
            sReturnString += ", ";
            if (m_SimulationSettings.ContainsKey("READONLY"))
            {
                sReturnString += m_SimulationSettings["READONLY"].ToString();
            }

            SetAnswer(sReturnString);
        }

        /// <summary>
        /// Answers the stored string for the single setting named by the parameter, which must
        /// match a stored key.
        /// </summary>
        private void ProcessCommandSimRequest(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length != 1)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            if (!m_SimulationSettings.ContainsKey(aParams[0]))
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Unknown Sim name");
                return;
            }

            SetAnswer(m_SimulationSettings[aParams[0]]);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Sets one setting from a NAME=value parameter. Only existing keys can be set, and the
        /// value is stored as given, so it must be True or False for the boolean properties to read
        /// it. A value containing another "=" splits into more than two parts and is rejected as a
        /// missing rvalue.
        /// </summary>
        private void ProcessCommandSim(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length != 1)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong number of parameters.");
                return;
            }

            string[] aSinglePrm = aParams[0].Split('=');

            if (aSinglePrm.Length != 2)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Missing rvalue in parameter 1.");
                return;
            }

            if (!m_SimulationSettings.ContainsKey(aSinglePrm[0]))
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "Wrong lvalue in parameter 1.");
                return;
            }

            m_SimulationSettings[aSinglePrm[0]] = aSinglePrm[1];
            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        // Thread management
        private void InternalThreadProcessingAbort()
        {
            // Stops the current worker. It first calls Interrupt, which takes effect once the
            // thread blocks in Sleep, then Join to wait for its end. The field stays set only if
            // that throws, in which case Abort with another Join is tried. Exceptions from either
            // attempt are swallowed, so the call returns to its caller.
            if (m_threadProcessing != null && m_threadProcessing.IsAlive)
            {
                if (m_threadProcessing != null)
                {
                    try
                    {
                        m_threadProcessing.Interrupt();
                        m_threadProcessing.Join();
                        m_threadProcessing = null;
                    }
                    catch (Exception) { }
                }
                if (m_threadProcessing != null)
                {
                    try
                    {
                        m_threadProcessing.Abort();
                        m_threadProcessing.Join();
                        m_threadProcessing = null;
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Cancels whatever is running and sends the abort answers. A busy device is first set to
        /// Cancel. Then the worker thread is stopped, both device queues are emptied, and the busy
        /// time is set to 80000 in either case.
        /// </summary>
        private void ProcessCommandAbort(object param)
        {
            Int32 i = 8 * (10 * 1000);

            if (IsBusy())
            {
                SetStatus(InstrumentStatus.Status.Cancel);
                i = 8 * (10 * 1000);
            }

            InternalThreadProcessingAbort();

            m_oSimulatorDevice.ClearReadQueue();
            m_oSimulatorDevice.ClearWriteQueue();

            SetBusyTime(i);
            // The first two characters of this status text are replaced by TT below. Substring(2)
            // throws if StatusAsString returns fewer than two characters.
            String sStatus = StatusAsString();

            // insert PC Abort
            sStatus = "TT" + sStatus.Substring(2);

            // 3. line
            SetAnswer(sStatus);
            // The device returns to standby between the two abort answers, so the status answer
            // and the final standby line come out in that order.
            SetStatus(InstrumentStatus.Status.StandyBy);
            // 5. line
            SetAnswer(StatusAsString());
        }

        /// <summary>
        /// Takes no parameters and answers the stored serial number between a Busy and a standby
        /// status.
        /// </summary>
        private void ProcessCommandSerialRequest(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length > 0)
            {
                SetErrorAnswer((int)Instrument.Error.InvalidParameter, "No more parameters allowed.");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);

            SetAnswer(m_sSerialNumber);

            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Answers information about a module's download targets. Parameter 0 picks the module as
        /// in ProcessCommandMemory, and parameter 2 picks the item. INFO gives the version text and
        /// TIMEOUT gives m_iTimeout. SIZE gives "length,max block size" for firmware flash when
        /// parameter 1 is PROGRAM, and for the EEPROM with any other name.
        /// </summary>
        private void ProcessCommandDownloadRange(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length < 3)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Missing parameters");
                return;
            }

            Int32 iModuleID = 0;
            if (Information.IsNumeric(aParams[0]))
            {
                iModuleID = Convert.ToInt32(aParams[0]);
                if ((iModuleID < 0) || (iModuleID >= m_Moduls.Length))
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Module number out of range");
                    return;
                }
            }
            else
            {
                iModuleID = FindModuleID(aParams[0]);
                if (iModuleID < 0)
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Specified module name not valid.");
                    return;
                }
            }

            if (m_Moduls[iModuleID] == null)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Specified module not available.");
                return;
            }

            switch (aParams[2].ToUpper())
            {
                case "INFO":
                    SetAnswer(m_Moduls[iModuleID].VersionInfo);
                    break;
                case "SIZE":
                    if (aParams[1].ToUpper() == "PROGRAM")
                    {
                        SetAnswer(m_Moduls[iModuleID].FirmwareFlash.Length.ToString() + "," + m_Moduls[iModuleID].FirmwareFlashMaxBlockSize);
                    }
                    else
                    {
                        SetAnswer(m_Moduls[iModuleID].EEPROM.Length.ToString() + "," + m_Moduls[iModuleID].EEPROMMaxBlockSize);
                    }
                    break;
                case "TIMEOUT":
                    SetAnswer(m_iTimeout.ToString());
                    break;
                default:
                    // An unknown item returns without setting standby.
                    SetErrorAnswer((int)Instrument.Error.Communication, "Illegal command parameter[2].");
                    return;
            }

            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Sends part of the firmware flash or EEPROM in blocks. Parameter 1 names the memory
        /// (PROGRAM or EEPROM), parameter 2 is the start address, and the optional parameter 3 is
        /// the byte count, which defaults to everything from the address to the end.
        /// </summary>
        private void ProcessCommandDownloadRequest(object param)
        {
            String[] aParams;

            GetParams(param, out aParams);

            if (aParams.Length < 3)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Missing parameters");
                return;
            }

            Int32 iModuleID = 0;
            if (Information.IsNumeric(aParams[0]))
            {
                iModuleID = Convert.ToInt32(aParams[0]);
                if ((iModuleID < 0) || (iModuleID >= m_Moduls.Length))
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Module number out of range");
                    return;
                }
            }
            else
            {
                iModuleID = FindModuleID(aParams[0]);
                if (iModuleID < 0)
                {
                    SetErrorAnswer((int)Instrument.Error.Communication, "Specified module name not valid.");
                    return;
                }
            }

            if (m_Moduls[iModuleID] == null)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Specified module not available.");
                return;
            }

            Int32 iAddress = Convert.ToInt32(aParams[2]);
            Int32 iCount = 0;
            Int32 iBlockSize = 0;
            Int32 iMax = 0;

            Byte[] aMemory;

            // The memory name is compared upper-cased, so "program" also selects firmware flash.
            // The block size is the module's maximum for that memory.
            switch (aParams[1].ToUpper())
            {
                case "PROGRAM":
                    iMax = m_Moduls[iModuleID].FirmwareFlash.Length;
                    iBlockSize = m_Moduls[iModuleID].FirmwareFlashMaxBlockSize;
                    aMemory = m_Moduls[iModuleID].FirmwareFlash;
                    break;
                case "EEPROM":
                    iMax = m_Moduls[iModuleID].EEPROM.Length;
                    iBlockSize = m_Moduls[iModuleID].EEPROMMaxBlockSize;
                    aMemory = m_Moduls[iModuleID].EEPROM;
                        break;
                default:
                    SetErrorAnswer((int)Instrument.Error.Communication, "Illegal memory name.");
                    return;
            }

            if (aParams.Length > 3)
            {
                iCount = Convert.ToInt32(aParams[3]);
            }
            else
            {
                iCount = iMax - iAddress;
            }

            // Comparing iCount with iMax - iAddress, instead of adding address and count, avoids
            // int overflow for large values. A zero or negative count is rejected, including the
            // default count when the address lies past the end.
            if (iAddress < 0 || iCount <= 0 || iCount > iMax - iAddress)
            {
                SetErrorAnswer((int)Instrument.Error.Communication, "Illegal module memory reading address or data length.");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);

            int n = 0;
            // Each block goes out as a header line "size,BIN:" followed by that many raw bytes,
            // and the last block shrinks to what remains. Example: a 1000-byte flash with block
            // size 256, address 100 and no count gives count 900, sent as blocks of 256, 256, 256
            // and 132.
            while( n < iCount)
            {
                if (n + iBlockSize > iCount)
                {
                    iBlockSize = iCount - n;
                }
                SetAnswer(iBlockSize.ToString() + ",BIN:");

                Byte[] aBuffer = new Byte[iBlockSize];

                Buffer.BlockCopy(aMemory, n + iAddress, aBuffer, 0, iBlockSize);   // Transfer block from iAddress + byte counter
                SetAnswer(aBuffer);

                n += iBlockSize;
            }

            // After the last block the device goes to standby, and a final status line closes the
            // transfer.
            SetStatus(InstrumentStatus.Status.StandyBy);
            SetAnswer(StatusAsString());
        }
    
    }
}
