using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.IO.Ports;
using Garlario.At.Common;
using Garlario.At.Communication.Common;


using Microsoft.VisualBasic;


namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    /// The functions of the instrument are simulated in the software simulator. it is realtimecapable, i.e. the instrument waits 
    /// synchron to the controlling computer.
    /// </summary>
    public abstract partial class CommonSimulator : ISimulator
    {
        #region Definitions

        #region Various times limits

        private const int Maximum_Integrationtime = 2000;

        #endregion

        #endregion

        #region CommonSimulator interface commands

        #region Download

        /// <summary>
        /// Identifies the used download command and starts a corresponding command sequence.
        /// </summary>
        /// <param name="param"></param>
        /// <remarks>
        /// <strong>Parameter in param:</strong>
        /// <list type="bullet">
        /// <item>ByteArray in the case of binary file download</item>
        /// <item>String with the command in the case of ASCII command (to be processed with GetParams(...)</item>
        /// </list>
        /// </remarks>
        private void ProcessCommandDownload(object param)
        // DWNLD Id Mem  Offset Length
        // parameter
        //  Id      = LUM|FI|FP|ABS|name     number of module or name for module
        //  Mem     = PROGRAM|EEPROM
        //  Offset  = Position in Firmware or EEPROM to program
        //  Length  = Size of the downloaded firmware
        {
            string[] cmdParms;

            // The shortest command that passes this check still reaches index 3 of the parameter
            // array further down, so the check only guards the module and memory steps.
            GetParams(param, out cmdParms);
            if (cmdParms.Length < 2)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x00, "Missing parameters");
                return;
            }

            // module number or name
            m_iDownloadModuleNumber = 0;
            m_iDownloadLength = 0;
            m_iDownloadCounter = 0;
            m_iDownloadOffset = 0;
            // A numeric first parameter is taken as an index into the module array; any other text
            // is looked up by module name.
            if (Information.IsNumeric(cmdParms[0]))
            {
                m_iDownloadModuleNumber = Convert.ToInt32(cmdParms[0]);
                if (m_iDownloadModuleNumber < 0 || m_iDownloadModuleNumber >= m_Moduls.Length)
                {
                    // answer error
                    SetErrorAnswer(0x00, "Module number out of range");
                    return;
                }
            }
            else
            {
                // find the right module in the list of modules
                m_iDownloadModuleNumber = FindModuleID(cmdParms[0]);
                if (m_iDownloadModuleNumber < 0)
                {
                    SetErrorAnswer(0x00, "Specified module name not valid.");
                    return;
                }
            }
            // A number or name inside the array range can still point to an empty slot, and the
            // later download steps read this slot without testing it again.
            if (m_Moduls[m_iDownloadModuleNumber] == null)
            {
                SetErrorAnswer(0x00, "Specified module not available.");
                return;
            }

            // Memory	Program or EEPROM.
            switch (cmdParms[1].ToUpper())
            {
                case "PROGRAM":
                    // The memory name is stored as sent, in its original case, while the switch
                    // compares it in upper case. The header and data steps compare the stored text
                    // exactly against "PROGRAM" and "EEPROM".
                    m_sDownloadMemory = cmdParms[1];
                    // check, if prepare request (MCU with combined program and EEPROM download)
                    if (cmdParms[2] == "PREPARE")
                    {
                        SetBusyCounter(0x00);
                        SetAnswer("+");
                        return;
                    }
                    break;
                case "EEPROM":
                    m_sDownloadMemory = cmdParms[1];
                    break;
                default:
                    // answer error
                    SetErrorAnswer(0x00, "Illegal memory name.");
                    return;
            }

            // Only negative values are rejected here; no upper limit against the module memory
            // size is checked. The copy in the data step is the place where an oversized block
            // fails.
            m_iDownloadLength = Convert.ToInt32(cmdParms[3]);
            // Range: 0 to the length of the device's memory (Program or EEPROM).
            if (m_iDownloadLength < 0)
            {
                // answer error
                SetErrorAnswer(0x00, "Illegal firmware data length.");
                return;
            }

            // Offset	= Downloading position in Program memory or in EEPROM.
            m_iDownloadOffset = Convert.ToInt32(cmdParms[2]);
            if (m_iDownloadOffset < 0)
            {
                // answer error
                SetErrorAnswer(0x00, "Illegal memory offset.");
                return;
            }

            // From here the receiver expects binary headers and frames, not text commands, until
            // the stream ends or an error resets the mode to NORMAL.
            SetStatus(InstrumentStatus.Status.Busy);
            m_eReceiveMode = ReceiveMode.DOWNLOAD_STREAM;
            // The busy counter starts at zero and later reports how many bytes have been received
            // so far.
            SetBusyCounter(0);
            SetAnswer(StatusAsString());
        }

        /// <summary>
        /// Accepts a binary header preceding a binary frame of data.
        /// </summary>
        /// <param name="param"></param>
        /// <remarks>
        /// <strong>Parameter in param:</strong>
        /// Decoded binary header
        /// </remarks>
        private void ProcessBinaryHeaderDownload(object param)
        {
            string[] cmdParms;

            GetParams(param, out cmdParms);
            // On every header error the simulator falls back to normal text reception and standby,
            // so the host has to start the download again with a new DWNLD command.
            if (cmdParms.Length < 2)     // number of parameters 
            {
                // answer error
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0x00, "Illegal download data header format");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            // A non-numeric frame length throws here before any mode is reset, so the receiver
            // stays in download stream mode.
            m_iDownloadDataLength = Convert.ToInt32(cmdParms[0]);
            int MaxFrameSize = 0;
            // get maximum block size
            switch (m_sDownloadMemory)
            {
                case "PROGRAM":
                    MaxFrameSize = m_Moduls[m_iDownloadModuleNumber].FirmwareFlashMaxBlockSize;
                    break;
                case "EEPROM":
                    MaxFrameSize = m_Moduls[m_iDownloadModuleNumber].EEPROMMaxBlockSize;
                    break;
                // This branch returns without resetting the receive mode or the status, unlike the
                // other error paths in this method.
                default:
                    // answer error
                    SetErrorAnswer(0x00, "Illegal memory name.");
                    return;
            }
            // Range: 0 to RAM / EEPROM size
            if (m_iDownloadDataLength > MaxFrameSize)
            {
                // answer error
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0x00, "Illegal download data frame length");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            if (cmdParms[1].ToUpper() != "BIN:")
            {
                // answer error
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0x00, "Illegal download binary data header (wrong or BIN: missing)");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            // Binary mode applies to the next received frame only; the data handler switches back
            // to text after each frame.
            m_CommandMode = CommandMode.Binary;

            // The current byte count is repeated in the reply, so the host can tell which part of
            // the data the next frame should carry.
            SetBusyCounter(m_iDownloadCounter);
            SetAnswer(StatusAsString());
        }

        /// <summary>
        /// Accepts a decoded binary frame of data.
        /// </summary>
        /// <param name="decodedBuffer">Buffer with the decoded binary data</param>
        private void ProcessBinaryDataDownload(byte[] decodedBuffer)
        {
            // check download size
            if (m_iDownloadCounter + decodedBuffer.Length > m_iDownloadLength)
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0x00, "Illegal download data length error");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            // The frame must be exactly as long as its header announced. A short or long frame
            // aborts the whole download, not just that frame.
            if (decodedBuffer.Length != m_iDownloadDataLength)
            {
                // answer error
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0x00, "Binary frame size mismatch error");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            byte[] firmware;
            switch (m_sDownloadMemory)
            {
                case "PROGRAM":
                    firmware = m_Moduls[m_iDownloadModuleNumber].FirmwareFlash;
                    break;
                case "EEPROM":
                    firmware = m_Moduls[m_iDownloadModuleNumber].EEPROM;
                    break;
                default:
                    // answer error
                    SetErrorAnswer(0x00, "Illegal memory name.");
                    return;
            }

            // copy data block to firmware 
            Buffer.BlockCopy(decodedBuffer, 0, firmware, m_iDownloadCounter + m_iDownloadOffset, decodedBuffer.Length);

            // increment counter
            m_iDownloadCounter += decodedBuffer.Length;

            // Equality is enough to detect the end, because the check above keeps the counter from
            // ever passing the total length.
            if (m_iDownloadLength == m_iDownloadCounter)
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;

                // return "+" if finished
                SetOkAnswer();
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }
            // continue download
            // in command mode, responses are in ASCII
            m_CommandMode = CommandMode.Text;

            // Simulate DMA speed, SPI speed = 3MHz = 3MB/s
            if (IsRealtimeSimulation)
            {
                // Length divided by 12 gives the delay in milliseconds. Example: a 1200-byte frame
                // waits 100 ms.
                Thread.Sleep(decodedBuffer.Length / 12);
            }

            // return "B"+Size if not finished
            SetBusyCounter(m_iDownloadCounter);
            SetAnswer(StatusAsString());
        }

        #endregion

        #region Beam

        /// <summary>
        /// Sets the diameter limits for the specified detection modes.
        /// </summary>
        private void InitializeBeam()
        {
            // Keys follow the pattern READMODE[.OPTIONS].DIAMETER, as built by GetBeamTypeKey. A
            // read mode without an entry here rejects all BEAM commands.
            m_BeamLimits.Clear();
            m_BeamLimits.Add("FI.TOP.DIAMETER", new NumValue(3000, "3000"));
            m_BeamLimits.Add("FI.BOTTOM.DIAMETER", new NumValue(2000, "2000"));
            m_BeamLimits.Add("ABS.DIAMETER", new NumValue(700, "700"));
            m_BeamLimits.Add("LUM.DIAMETER", new NumValue(3000, "3000"));
        }

        /// <summary>
        /// Processes the BEAM + RANGE command. 
        /// </summary>
        /// <param name="param"></param>
        /// <remarks>
        /// <strong>Parameter in param:</strong><br/>
        /// String with the command (to be processed with GetParams(...)<br/>
        /// Command syntax: BEAM + RANGE + "parameter" <br/>
        /// Command parameters must be separated by blanks.<br/>
        /// </remarks>
        private void ProcessCommandBeamRange(object param)
        {
            // Parameter:
            //  Type   : Name of the beam  		
            // Answer: Range Format	
            //  a-b or a-b/x 	

            string[] message;
            GetParams(param, out message);
            if (message.Length != 1)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // Set Beam parameters
            string sRange = "";
            // The key depends on the current read mode and its options, so the same request can
            // give different ranges, or an error, depending on the mode in effect.
            string sBeamKey = GetBeamTypeKey(message[0]);
            if (sBeamKey.Length == 0)
            {
                SetErrorAnswer(0x00, "Wrong parameter name");
                return;
            }
            // sRange is always empty at this point, so the limits lookup always runs.
            if (sRange.Length == 0)
            {
                // Get Limits
                NumValue nBeamLimits;
                if (!m_BeamLimits.TryGetValue(sBeamKey, out nBeamLimits))
                {
                    SetErrorAnswer(0x00, "Not allowed in the used measurement mode.");
                    return;
                }
                sRange = nBeamLimits.Range.ToString();
            }

            SetAnswer(sRange);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the BEAM + REQUEST command
        /// </summary>
        /// <param name="param"></param>
        /// <remarks>
        /// <strong>Parameter in param:</strong><br/>
        /// String with the command (to be processed with GetParams(...)<br/>
        /// Command syntax: BEAM + REQUEST + "parameter" <br/>
        /// Command parameters must be separated by blanks.<br/>
        /// </remarks>
        private void ProcessCommandBeamRequest(object param)
        {
            // Parameter:
            //  Type    : Size of the beam in the actual reading mode (scanning)
            // Answer: Value   - Size of the beam in um	

            string[] message;
            GetParams(param, out message);
            if (message.Length != 1)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // Set Beam parameters
            string sValue = "";
            // The parameter name is matched case sensitively; only "DIAMETER" is accepted. The
            // reply is the last value set in any mode, not one stored per mode.
            switch (message[0])
            {
                case "DIAMETER":
                    sValue = m_iBeam.ToString();
                    break;
                default:
                    SetErrorAnswer(0x00, "Wrong parameter name");
                    return;
            }

            SetAnswer(sValue);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the BEAM command
        /// </summary>
        /// <param name="param"></param>
        /// <remarks>
        /// <strong>Parameter in param:</strong><br/>
        /// String with the command (to be processed with GetParams(...)<br/>
        /// Command syntax: BEAM + "parameter"=value<br/>
        /// Command parameters must be separated by blanks.<br/>
        /// </remarks>
        private void ProcessCommandBeam(object param)
        {
            // Set time: parameter:  beamtype  "=" beam value
            //			Value	Beam type.	
            //			Range	Value in [um]	
            // Answer: +     command executed   or Error 
            string[] message;
            int iValue;
            GetParams(param, out message);
            if (message.Length != 1)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // Set Beam size parameters
            string[] sMessage = message[0].Split('=');
            // get beam value in um
            try
            {
                iValue = Convert.ToInt32(sMessage[1]);
            }
            catch (Exception)
            {
                SetErrorAnswer(0x00, "Beam diameter format error");
                return;
            }

            try
            {
                string sBeamKey = GetBeamTypeKey(sMessage[0]);
                if (sBeamKey.Length == 0)
                {
                    SetErrorAnswer(0x00, "Wrong parameter");
                    return;
                }
                NumValue nBeamValue;
                if (!m_BeamLimits.TryGetValue(sBeamKey, out nBeamValue))
                {
                    SetErrorAnswer(0x00, "Not allowed in the used measurement mode.");
                    return;
                }
                // The value goes into the limits entry of the current mode and into the shared
                // current beam. No range check appears here; if NumValue checks its range when
                // Value is set, the catch below turns a failure into the rvalue error.
                nBeamValue.Value = iValue;
                m_iBeam = iValue;
            }
            catch (Exception)
            {
                SetErrorAnswer(0x00, "Illegal rvalue for the specified value name.");
                return;
            }

            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the string 'BEAM' and 'beamType' and returns the dictionary
        /// key needed to get the limits from the dictionary m_BeamLimits.
        /// </summary>
        /// <param name="beamType">String containing the beam type.</param>
        /// <returns>Returns the key for the m_BeamLimits dictionary corresponding to the beam type.</returns>
        private string GetBeamTypeKey(string beamType)
        {
            string sType = "";

            // Only "DIAMETER" builds a key. Any other text gives an empty string, which callers
            // treat as an unknown parameter.
            switch (beamType)
            {
                case "DIAMETER":
                    sType = m_eReadMode.ToString();
                    // Options are placed between the mode and the suffix. Example: mode FI with
                    // option TOP gives "FI.TOP.DIAMETER".
                    if (m_sReadModeOptions.Length > 0)
                        sType += "." + m_sReadModeOptions;
                    sType += ".DIAMETER";
                    break;
            }
            return sType;
        }

        #endregion

        #region Timing


        /// <summary>
        /// Allocates the time arrays with the maximum number of reading settings.
        /// </summary>
        protected void InitVariousTimeArrays()
        {
            // All five timing arrays get the same length, so an index checked against the maximum
            // number of reading settings is valid for each of them.
            int SIZE = m_iMaxReadingSettings;

            m_iIntegrationTime = new int[SIZE];
            m_iLagTime = new int[SIZE];
            m_iReadDelay = new int[SIZE];
            m_iFlashTime = new int[SIZE];
            m_iDarkTime = new int[SIZE];
        }


        /// <summary>
        /// Initialize the time arrays to default values and sets the limits for TIMING commands.
        /// </summary>
        protected virtual void InitializeTiming()
        {
            // The arrays are created anew, so every per-step time goes back to zero, not to the
            // minimum in the limits. TIMING CLEAR relies on this.
            InitVariousTimeArrays();

            // set limits (SCRIPT_1.0)
            m_TimeLimits.Clear();
            // Keys take the form READMODE.TYPE. A mode/type pair missing here, such as
            // ABS.INTEGRATION or any FLASH entry, is answered with "Not allowed in the used
            // measurement mode".
            m_TimeLimits.Add(READMODE.LUM.ToString() + ".INTEGRATION", new NumValue(100000, 100000, 20000000, 10000));
            m_TimeLimits.Add(READMODE.LUM.ToString() + ".READDELAY", new NumValue(0, 0, 1000000, 1000));
            // Fluorescence integration and lag times are capped by the same maximum integration
            // time constant, so changing that constant changes both ranges.
            m_TimeLimits.Add(READMODE.FI.ToString() + ".INTEGRATION", new NumValue(10, 10, Maximum_Integrationtime, 1));
            m_TimeLimits.Add(READMODE.FI.ToString() + ".LAG", new NumValue(0, 0, Maximum_Integrationtime, 1));
            m_TimeLimits.Add(READMODE.FI.ToString() + ".READDELAY", new NumValue(0, 0, 1000000, 1000));
            m_TimeLimits.Add(READMODE.FP.ToString() + ".INTEGRATION", new NumValue(10, 10, Maximum_Integrationtime, 1));
            m_TimeLimits.Add(READMODE.FP.ToString() + ".LAG", new NumValue(0, 0, Maximum_Integrationtime, 1));
            m_TimeLimits.Add(READMODE.FP.ToString() + ".READDELAY", new NumValue(0, 0, 1000000, 1000));
            m_TimeLimits.Add(READMODE.ABS.ToString() + ".READDELAY", new NumValue(0, 0, 1000000, 1000));
        }

        /// <summary>
        /// Processes the TIMING + RANGE command.
        /// </summary>
        /// <param name="param">String with the command.</param>
        /// Command syntax: TIMING + RANGE + "parameter" <br/>
        /// Command parameters must be separated by blanks.
        private void ProcessCommandTimingRange(object param)   // Done
        {
            // Set Get timing limits "parameter"
            // Parameter:
            //  Values :  	INTEGRATION|LAG|READDELAY|FLASH	Range of the time type in the actual read mode
            //  MAXINDEX	Highest available index (size of the timing control arrays) for integration
            // Answer: Range Format	
            //  a-b or a-b/x 	

            string[] message;
            GetParams(param, out message);
            if (message.Length != 1)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // Set Timing parameters
            string sRange = ""; string sTimingKey = "";
            switch (message[0])
            {
                // return MAX index
                case "MAXINDEX":
                    // The highest valid index is the array length minus one. Example: 10 reading
                    // settings give "9".
                    sRange = (m_iIntegrationTime.Length - 1).ToString();
                    break;
                default:    // for generic and instrument dependent control parameters
                    sTimingKey = GetTimeTypeKey(message[0]);
                    if (sTimingKey.Length == 0)
                    {
                        SetErrorAnswer(0x00, "Wrong parameter name");
                        return;
                    }
                    break;
            }
            if (sRange.Length == 0)
            {
                // Get Limits
                NumValue nTimeLimits;
                if (!m_TimeLimits.TryGetValue(sTimingKey, out nTimeLimits))
                {
                    SetErrorAnswer(0x00, "Not allowed in the used measurement mode.");
                    return;
                }
                sRange = nTimeLimits.Range.ToString();
            }

            SetAnswer(sRange);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the TIMING + REQUEST command.
        /// </summary>
        /// <param name="param">String with the command.</param>
        /// Command syntax: TIMING + REQUEST + "parameter" <br/>
        /// Command parameters must be separated by blanks.
        private void ProcessCommandTimingRequest(object param)   // Done
        {
            // Parameter:
            //  Index: = number in the range 0 to TimingInit
            //			or a range of Indices  (index to position measurement)
            //			or "SCAN"  actual Index when scanning
            //  Values:  	INTEGRATION|LAG|READDELAY|FLASH
            // Answer: Values of the specified items separated by "|"	
            //			or only the value in case of only one Index	

            string[] message = new string[2];
            GetParams(param, out message);
            // A single parameter passes this check, but the value loop below reads the second
            // parameter, so the time type must always be given.
            if (message.Length > 2 || message.Length < 1)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // check range indices: Cycle0 is a string or a number in the limits of the array
            NumRange indices = new NumRange(0, 0, 0);
            switch (message[0])
            {
                case "SCAN":
                    // SCAN selects only index 0.
                    indices.Init(0, 0, 0);
                    break;
                default:   // normal time array index
                    try
                    {
                        // NumRange parses the index text. A range may span several steps, and both
                        // ends must lie within the reading settings.
                        indices = new NumRange(message[0]);
                        if (indices.Min < 0 || indices.Max > m_iMaxReadingSettings - 1)
                        {
                            SetErrorAnswer(0x00, "Index out of range");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(0x00, "Index format error");
                        return;
                    }
                    break;
            }

            // set return message
            string sTime = "";
            // Values for a range of indices are joined with "|". Example: indices 0 to 2 with
            // integration times 20, 20 and 40 give "20|20|40".
            for (int i = indices.Min; i <= indices.Max; i++)
            {
                if (sTime.Length > 0) sTime += "|";

                switch (message[1])
                {
                    case "INTEGRATION":
                        sTime += m_iIntegrationTime[i].ToString(); break;
                    case "LAG":
                        sTime += m_iLagTime[i].ToString(); break;
                    case "READDELAY":
                        sTime += m_iReadDelay[i].ToString(); break;
                    case "FLASH":
                        sTime += m_iFlashTime[i].ToString(); break;
                    // An unknown type is only found inside the loop, so the error replaces any
                    // partial answer that was being built.
                    default:
                        SetErrorAnswer(0x00, "Wrong parameter name '" + message[1] +"'");
                        return;
                    }
            }

            SetAnswer(sTime);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the TIMING command.
        /// </summary>
        /// <param name="param">String with the command.</param>
        /// Command syntax: TIMING + "parameter"=value<br/>
        /// Command parameters must be separated by blanks.
        private void ProcessCommandTiming(object param)
        {
            // Parameter (args must be split by '='):
            //  Operand:	"CLEAR"|Index[:Index]		or "SCAN" 
            //  Value:	"SCAN"|Args=Value[,Args=Value].
            //			Args =	INTEGRATION|LAG|READDELAY|FLASH
            // 	Value	= number from list of ranges
            // Answer: +     command executed   or Error

            string[] message;
            GetParams(param, out message);
            if (message.Length != 1 && message.Length != 2)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }
            // In the one-parameter form the index is taken from message[0]. In the two-parameter
            // form message[0] is the index and message[1] holds "TYPE=value".
            string[] sMessage = message[0].Split('=');

            // check range indices: Cycle0 is a string or a number in the limits of the array
            NumRange indices = new NumRange(0, 0, 0);
            switch (sMessage[0])
            {
                // reset timing
                case "CLEAR":
                    if (message.Length != 1)     // number of parameters 
                    {
                        // answer error
                        SetErrorAnswer(0x03, "Wrong number of parameters for CLEAR.");
                        return;
                    }
                    // CLEAR rebuilds both the arrays and the limits, so all times go back to zero
                    // for every index.
                    InitializeTiming();
                    SetOkAnswer();
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                case "SCAN":
                    indices.Init(0, 0, 0);
                    // SCAN needs a second parameter. If it is missing, reading message[1] throws
                    // outside any try block.
                    sMessage = message[1].Split('=');
                    break;
                default:    // normal time array index
                    try
                    {
                        // For a plain index, the assignment text comes only from the second
                        // parameter. A one-parameter form with an index throws, and the catch
                        // reports it as an index format error.
                        indices = new NumRange(message[0]);
                        if (indices.Min < 0 || indices.Max > m_iMaxReadingSettings - 1)
                        {
                            SetErrorAnswer(0x00, "Index out of range");
                            return;
                        }
                        sMessage = message[1].Split('=');
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(0x00, "Index format error");
                        return;
                    }
                    break;
            }
            // Only a single "TYPE=value" pair is accepted. The comma-separated list named in the
            // syntax comment would fail value conversion.
            if (sMessage.Length != 2)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // get new timing parameter value
            int iValue;
            try
            {
                iValue = Convert.ToInt32(sMessage[1]);
            }
            catch (Exception)
            {
                SetErrorAnswer(0x00, "Value format error");
                return;
            }

            try
            {
                string sTimingKey;
                for (int i = indices.Min; i <= indices.Max; i++)
                {
                    // The key depends on the current read mode, so a type that is valid in one
                    // mode can be refused in another.
                    sTimingKey = GetTimeTypeKey(sMessage[0]);
                    if (sTimingKey.Length == 0)
                    {
                        SetErrorAnswer(0x00, "Wrong parameter");
                        return;
                    }
                    // Get Limits and check values in limits
                    NumValue nTimeValue;
                    if (!m_TimeLimits.TryGetValue(sTimingKey, out nTimeValue))
                    {
                        SetErrorAnswer(0x00, "Not allowed in the used measurement mode.");
                        return;
                    }
                    // The value is first set on the limits entry. If NumValue rejects it, no array
                    // element is written and the rvalue error is returned.
                    nTimeValue.Value = iValue;

                    // according to message type and read mode - select the correct time array
                    switch (sMessage[0])
                    {
                        // Array elements written before a later element fails stay changed, so a
                        // refused range can leave some indices partly updated.
                        case "INTEGRATION":
                            m_iIntegrationTime[i] = iValue;
                            break;
                        case "LAG":
                            m_iLagTime[i] = iValue;
                            break;
                        case "READDELAY":
                            m_iReadDelay[i] = iValue;
                            break;
                        case "FLASH":
                            m_iFlashTime[i] = iValue;
                            break;
                        default:
                            SetErrorAnswer(0x00, "Wrong parameter");
                            return;
                    }
                }
            }
            catch (Exception)
            {
                SetErrorAnswer(0x00, "Illegal rvalue for the specified value name.");
                return;
            }

            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the string 'TIMING' and 'timeType' and returns dictionary key 
        /// to get access to the m_TimeLimits dictionary.
        /// </summary>
        /// <param name="timeType">String containing the time type.</param>
        /// <returns>Returns the key for the 'm_TimeLimits' dictionary corresponding to the 'timeType'.</returns>
        private string GetTimeTypeKey(string timeType)
        {
            string sType = "";

            switch (timeType)
            {
                // global timing
                case "INTEGRATION":
                    // Any read mode is combined without checking. The limits lookup later decides
                    // whether the pair is allowed.
                    sType = m_eReadMode.ToString() + ".INTEGRATION";
                    break;
                case "LAG":
                    sType = m_eReadMode.ToString() + ".LAG";
                    break;
                case "READDELAY":
                    sType = m_eReadMode.ToString() + ".READDELAY";
                    break;
                case "FLASH":
                    sType = m_eReadMode.ToString() + ".FLASH";
                    break;
            }
            return sType;
        }



        #endregion

        #region Position

        /// <summary>
        /// Initializes the position array with zero values.
        /// </summary>
        protected void InitPositionsArray()
        {
            // The array is rebuilt at the current size, so every earlier per-index motor position
            // is dropped.
            m_Positions = new PositionData[m_iMaxReadingSettings];
            for (int i = 0; i < m_Positions.Length; i++)
            {
                m_Positions[i] = new PositionData();
                // Only FI and FP get a default Z position. For other modes the entries start
                // without a Z key, and a position request then reports the index as undefined.
                switch (m_eReadMode.ToString().ToUpper())
                {
                    case "FI":
                        m_Positions[i]["Z"] = 20000;
                        break;
                    case "FP":
                        m_Positions[i]["Z"] = 20000;
                        break;
                }
            }
        }

        /// <summary>
        /// Initializes the value limits for focus position motors (VALUE.xx.Z)
        /// </summary>
        protected virtual void InitializePosition()
        {
            InitPositionsArray();

            // set limits (SCRIPT_1.0) Wenn im Script eine andere Range eingestellt wird entsteht 
            // beim Laden die Meldung dass bereits ein Scriptprg mit dem Namen "Script_1_0" existiert 
            // (obwohl es nicht existiert)
            m_PositionLimits.Clear();
            // Keys take the form VALUE.MODULE.MOTOR. The same form is built for lookups, from the
            // read mode or a module name plus the motor name.
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "FI.Z"), new NumValue(0, 6000, 22000, 1));
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "LUM.Z"), new NumValue(0, 5000, 22000, 1));   // check for SPARK
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "FP.Z"), new NumValue(0, 5000, 22000, 1));
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "INJ1.Z"), new NumValue(0, 5000, 22000, 1));
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "INJ2.Z"), new NumValue(0, 5000, 22000, 1));
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "INJ3.Z"), new NumValue(0, 5000, 22000, 1));
            m_PositionLimits.Add(GetPositionTypeKey("VALUE", "ABS.Z"), new NumValue(0, 5000, 22000, 1));
        }

        /// <summary>
        /// Processes the POSITION + RANGE command.
        /// </summary>
        /// <param name="param">String with the command.</param>
        /// Command syntax: POSITION + RANGE + "parameter" <br/>
        /// Command parameters must be separated by blanks.
        private void ProcessCommandPositionRange(object param)  // Done
        {
            // Set Get position limits "parameter"
            // Parameter:
            //  Motor :  	Range		 	Range 	Range in Range : MAX index in position arrays	
            //  	Z       for mirror positions
            // 		MTP.X	Range of x motor values for movement to well numbers.
            //		MTP.Y	Range of y motor values for movement to well numbers.
            //		MOTORS	Range of wells for motor movement

            // Answer: Range Format	
            //  a-b or a-b/x 	

            string[] message;
            GetParams(param, out message);
            // An empty parameter list passes this check and then throws when message[0] is read.
            // VALUE, MTP and the default branch also read message[1].
            if (message.Length > 2)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }
            
            // Set Position parameters
            string sRange = ""; string sPositionKey = "";
            switch (message[0])
            {
                // return MAX index
                case "MAXINDEX":
                    // The highest index comes from the positions array, which has the same length
                    // as the timing arrays.
                    sRange = (m_Positions.Length - 1).ToString();
                    break;
                case "MOTORS":
                    // All listed modes report only the Z motor. ABS, even with a Z limit entry, is
                    // answered with an error here.
                    switch (m_eReadMode.ToString().ToUpper())
                    {
                        case "LUM":
                            sRange = "Z";
                            break;
                        case "FI":
                            sRange = "Z";
                            break;
                        case "FP":
                            sRange = "Z";
                            break;
                        default:
                            SetErrorAnswer(0x00, "No position motors in current measurement mode.");
                            return;
                    }
                    break;
                case "VALUE":
                    sPositionKey = GetPositionTypeKey("VALUE", m_eReadMode.ToString() + "." + message[1]);
                    if (sPositionKey.Length == 0)
                    {
                        SetErrorAnswer(0x00, "Wrong parameter name");
                        return;
                    }
                    break;
                case "MTP":
                    // MTP is combined with the motor name and not with the read mode. No MTP limit
                    // is registered in InitializePosition, so these lookups end in the mode error.
                    sPositionKey = GetPositionTypeKey("VALUE", message[0] + "." + message[1]);
                    if (sPositionKey.Length == 0)
                    {
                        SetErrorAnswer(0x00, "Wrong parameter name");
                        return;
                    }
                    break;
                default:
                    sPositionKey = GetPositionTypeKey("VALUE", m_eReadMode.ToString() + "." + message[1]);
                    if (sPositionKey.Length == 0)
                    {
                        SetErrorAnswer(0x00, "Wrong parameter name");
                        return;
                    }
                    break;
            }
            if (sRange.Length == 0)
            {
                // Get Limits
                NumValue nPositionLimits;
                if (!m_PositionLimits.TryGetValue(sPositionKey, out nPositionLimits))
                {
                    SetErrorAnswer(0x00, "Not allowed in the used measurement mode.");
                    return;
                }
                sRange = nPositionLimits.Range.ToString();
            }

            SetAnswer(sRange);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the POSITION + REQUEST command
        /// </summary>
        /// <param name="param">String containing the command</param>
        /// Command syntax: POSITION = REQUEST + Index + Motor
        private void ProcessCommandPositionRequest(object param)    // Done
        {
            // Parameter:
            //  Index: = number in the range 0 to PositionInit
            //			or a range of Indices  (index to position measurement)
            //			or "SCAN"  actual Index when scanning

            //  Motor:  	Z   
            //	or for MTP	X or Y
            // Answer: Values of the specified Motor[s] separated by "|"	
            //			or only the value in case of only one Index	

            string[] message;
            GetParams(param, out message);
            // One parameter passes this check, but the motor name in message[1] is always read
            // below, so the motor has to be given.
            if (message.Length != 1 && message.Length != 2)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            // check range indices: Cycle0 is a string or a number in the limits of the array
            NumRange indices = new NumRange(0, 0, 0);
            switch (message[0])
            {
                case "SCAN":
                    indices.Init(0, 0, 0);
                    break;
                default:    // normal time array index
                    try
                    {
                        indices = new NumRange(message[0]);
                        if (indices.Min < 0 || indices.Max > m_iMaxReadingSettings - 1)
                        {
                            SetErrorAnswer(0x00, "Index out of range");
                            SetStatus(InstrumentStatus.Status.StandyBy);
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(0x00, "Index format error");
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        return;
                    }
                    break;
            }

            // The motor name is case sensitive and must match the key used when storing it, such
            // as "Z".
            string sType = GetPositionTypeKey("VALUE", this.m_eReadMode.ToString() + "." + message[1]);
            if (sType.Length == 0)
            {
                SetErrorAnswer(0x00, "Wrong parameter");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            // Get Limits
            NumValue nPositionLimits;
            if (!m_PositionLimits.TryGetValue(sType, out nPositionLimits))
            {
                SetErrorAnswer(0x00, "Illegal motor for the current measurement mode.");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }

            // set return message
            string sPosition = "";
            for (int i = indices.Min; i <= indices.Max; i++)
            {
                if (sPosition.Length > 0) sPosition += "|";

                if (m_Positions[i].ContainsKey(message[1]))
                {
                    // Only FI and FP can return values. In any other mode, the first defined index
                    // ends with an error.
                    switch (this.m_eReadMode.ToString().ToUpper())
                    {
                        case "FI":
                            sPosition += m_Positions[i][message[1]].ToString();
                            break;
                        case "FP":
                            sPosition += m_Positions[i][message[1]].ToString();
                            break;
                        default:
                            SetErrorAnswer(0x00, "Illegal motor for the current measurement mode.");
                            return;
                    }
                }
                else
                {
                    SetErrorAnswer(0x00, "Position[" + i.ToString() + "] undefined.");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }
            }

            SetAnswer(sPosition);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

		/// <summary>
		/// Processes the POSITION command
		/// </summary>
		/// <param name="param">String containing the command</param>
		/// <remarks>
		/// <strong>Command syntax:</strong><br/> 
		/// POSITION = "Command"|Index + "Command"|Args=Value[,Args=Value]
		/// </remarks>
		private void ProcessCommandPosition(object param)    // Done
		{
			// Parameter (args must be split by '='):
			//  Operand:	"CLEAR"|Index[[:Index][,Index:Index...]]or "SCAN" or Module name or Module ID
			//  Value:	"SCAN"|Args=Value[,Args=Value]
			//	Value	= number in the range 
			//		MIN..MAX if an index for a range has been supplied (0:2:6,30:4:30)
			//		MIN1..MAX1,MIN2...MAX2,... if several indices have been supplied

            // Answer: +     command executed   or Error

            string[] message;
            string moduleName;

            GetParams(param, out message);
            if (message.Length < 1)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x00, "Wrong or missing parameter.");
                return;
            }
            // This split is only used when no later branch replaces it. The switch below tests the
            // whole first parameter, so "CLEAR" must be sent on its own.
            string[] sMessage = message[0].Split('=');
            // check range indices: Cycle0 is a string or a number in the limits of the array
            NumRange indices = new NumRange(0, 0, 0);
            switch (message[0])
            {
                // reset position
                case "CLEAR":
                    if (message.Length != 1)     // number of parameters 
                    {
                        // answer error
                        SetErrorAnswer(0x03, "Wrong number of parameters for CLEAR.");
                        return;
                    }
                    InitializePosition();
                    SetOkAnswer();
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                case "SCAN":
                    indices.Init(0, 0, 0);
                    sMessage = message[1].Split('=');
                    break;
                default:    // normal time array index
                    // IsNumeric accepts only a single number, so range text such as "0:2:6" is
                    // treated as a module name and not as an index range.
                    if (Information.IsNumeric(message[0]))
                    {
                        try
                        {
                            indices = new NumRange(message[0]);
                            if (indices.Min < 0 || indices.Max > m_iMaxReadingSettings - 1)
                            {
                                SetErrorAnswer(0x00, "Index out of range");
                                return;
                            }
                            sMessage = message[1].Split('=');
                        }
                        catch (Exception)
                        {
                            SetErrorAnswer(0x00, "Index format error");
                            return;
                        }
                    }
                    else
                    {
                        moduleName = message[0];
                        m_iModulMotorNumber = FindModuleID(moduleName);
                        if (m_iModulMotorNumber < 0)
                        {
                            SetErrorAnswer(0x00, "Specified module name not valid.");
                            return;
                        }

                        SetStatus(InstrumentStatus.Status.Busy);
                        
                        // Every "MOTOR=value" pair after the module name is checked against that
                        // motor's range. The simulator does not store the checked positions.
                        for (int i = 1; i < message.Length; i++)
                        {
                            sMessage = message[i].Split('=');
                            if (sMessage.Length == 1)
                            {
                                SetErrorAnswer(0x00, "Illegal module motor positioning command");
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                return;
                            }
                            // A non-numeric value throws here outside any try block. The status
                            // stays Busy, and no answer is set.
                            int value = Convert.ToInt32(sMessage[1]);
                            m_sModulMotorName = sMessage[0].ToUpper();
                            if (!(m_Moduls[m_iModulMotorNumber].GetMotor(m_sModulMotorName).Position.Range.Exists(value)))
                            {
                                SetErrorAnswer(0x00, "Module motor position out of range");
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                return;
                            }
                        }

                        SetOkAnswer();
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        return;
                    }
                    break;
            }
            // The module branch answers on its own, so only the index and SCAN forms reach the
            // shared value step below.
            if (sMessage.Length != 2)     // number of parameters 
            {
                // answer error
                SetErrorAnswer(0x03, "Wrong number of parameters.");
                return;
            }

            // get new position parameter value
            int iValue;
            try
            {
                iValue = Convert.ToInt32(sMessage[1]);
            }
            catch (Exception)
            {
                SetErrorAnswer(0x00, "Value format error");
                return;
            }

            try
            {
                string sPositionKey;
                for (int i = indices.Min; i <= indices.Max; i++)
                {
                    sPositionKey = GetPositionTypeKey("VALUE", m_eReadMode.ToString() + "." + sMessage[0]);
                    if (sPositionKey.Length == 0)
                    {
                        SetErrorAnswer(0x00, "Wrong parameter");
                        return;
                    }
                    // Get Limits and check values in limits
                    NumValue nPositionLimits;
                    bool bIsError = false;
                    if (!m_PositionLimits.TryGetValue(sPositionKey, out nPositionLimits))
                    {
                        // If the read-mode key is missing, the key is rebuilt with the first
                        // parameter, which is the index text or SCAN. A hit is only
                        // clamped; bIsError keeps it out of the positions array.
                        sPositionKey = GetPositionTypeKey("VALUE", message[0].ToString() + "." + sMessage[0]);
                        if (!m_PositionLimits.TryGetValue(sPositionKey, out nPositionLimits))
                        {
                            SetErrorAnswer(0x00, "Not allowed in the used measurement mode.");
                            return;
                        }
                        bIsError = true;
                    }
                    // Integer division rounds the value down to a multiple of the step and then
                    // caps it at the maximum. Example: step 10 and value 21057 give 21050, and
                    // with a maximum of 20000 the result is 20000. The minimum is not enforced
                    // here.
                    iValue = (iValue / nPositionLimits.Range.Step) * nPositionLimits.Range.Step;
                    iValue = Math.Min(iValue, nPositionLimits.Range.Max);
                    nPositionLimits.Value = iValue;

                    // according to message type and read mode - select the correct position array
                    if (!bIsError)
                    {
                        // Each listed mode writes the value under the motor name as sent. Any
                        // other read mode is refused.
                        switch (this.m_eReadMode.ToString().ToUpper())
                        {
                            case "LUM":
                                m_Positions[i][sMessage[0]] = iValue;
                                break;
                            case "FI":
                                m_Positions[i][sMessage[0]] = iValue;
                                break;
                            case "FP":
                                m_Positions[i][sMessage[0]] = iValue;
                                break;
                            case "ABS":
                                m_Positions[i][sMessage[0]] = iValue;
                                break;
                            default:
                                SetErrorAnswer(0x00, "No position motors in current measurement mode.");
                                return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                SetErrorAnswer(0x00, "Illegal rvalue for the specified value name.");
                return;
            }

            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// map range and type names to the position limits
        /// </summary>
        /// <param name="positionType">
        /// should be VALUE
        ///  </param>
        /// <param name="motor"></param>
        /// <returns>
        /// A compund type name using periods as separators.
        /// </returns>
        protected string GetPositionTypeKey(string positionType, string motor)
        {
            string sType = "";

            // Only "VALUE" forms a key. Any other type gives an empty string, which callers treat
            // as a wrong parameter.
            switch (positionType)
            {
                case "VALUE":
                    sType = "VALUE" + "." + motor;
                    break;
            }
            return sType;
        }

        #endregion

        #region Excitation

        /// <summary>
        /// Clears rge excitation filter control.
        /// </summary>
        private void InitializeExcitation()
        {
            // The settings array is sized by the reading settings count, and each element starts
            // as the default for its type.
            m_ExcitationSettings = new FilterSettings[m_iMaxReadingSettings];
        }

        #endregion

        #endregion
    }
}
