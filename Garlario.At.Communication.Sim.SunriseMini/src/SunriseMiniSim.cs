/*
 * Simulates a plate-reader instrument on a command link. Each incoming frame is decoded either
 * into a text command, which is dispatched by its name, or into raw bytes. Answers are encoded and
 * queued back through the simulator device. Text answers carry the sequence number taken from the
 * last decoded text command. Prepare and scan commands build big-endian binary records on a worker
 * thread, and each record block follows a "<length>,BIN:" text answer. Reading, timing and module
 * settings come from overrides of the base initializers, and many command names are passed on to
 * the base simulator unchanged.
 */
namespace Garlario.At.Communication.Port.SIM.SunriseMini
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using System.Windows.Forms;
  using Garlario.At.Common;
  using Garlario.At.Common.Data;
  using Garlario.At.Communication.Port.SIM.Common;
  using Garlario.At.Instrument.Common;

  public class SunriseMiniSim : CommonSimulator
  {
    /// <summary>
    /// Number of channel values in every prepare record and every absorbance read entry.
    /// GeneratePrepareData writes three arrays of this length, and AddToAbsorbanceByteBuffer
    /// repeats the scan value this many times.
    /// </summary>
    private static readonly int NROFCHANNELS = 8;

    /// <summary>
    /// Sequence number captured by the decoder from each text command. SetAnswer(string) encodes it
    /// back into every text answer, so answers echo the most recent text command. Binary commands
    /// leave it unchanged.
    /// </summary>
    private byte m_nSeq;
    private IDecodingSeq m_Decoder = new RDNetDecodingSeq();
    /// <summary>
    /// Used in place of m_NumberOfReadsLimit whenever the read mode is polarisation, both when
    /// setting NUMBER and when reporting its range. InitializeRead creates it with 0x3e8 where the
    /// general limit has 200.
    /// </summary>
    protected NumValue m_FP_NumberOfReadsLimit;
    private IEncodingSeq m_Encoder = new RDNetEncodingSeq();

    public SunriseMiniSim():base("SU", "SunriseMini", 120000)
    {
      this.m_eReadMode = READMODE.eAbsorbance;
      this.m_sNotifyIconBalloonTip = SunriseMini.Properties.Resources.NotifyIcon_BalloonTipText;
      this.m_sNotifyIconCaption = SunriseMini.Properties.Resources.NotifyIcon_Captiontext;
      this.m_NumberOfReadsLimit.Value = 1;
      this.m_ReadingSpeedLimit.Value = 2500;
      // Gives every reading-setting slot one read at speed 2500, which matches the initial values
      // of the two limits set just above.
      for (int i = 0; i < CommonSimulator.m_iMaxReadingSettings; i++)
      {
        this.m_iNumberOfReads[i] = 1;
        this.m_iReadingSpeed[i] = 2500;
      }
    }

    /// <summary>
    /// Registers the movement, alias and shaking modules, each bound to this simulator.
    /// </summary>
    protected override void CreateSimulatorModuleList()
    {
      this.m_oSimulatorModules.Add(new SimulatorMovement(this));
      this.m_oSimulatorModules.Add(new SimulatorAlias(this));
      this.m_oSimulatorModules.Add(new SimulatorShaking(this));
    }

    /// <summary>
    /// The command mode picks the decoder call. Text mode also refreshes m_nSeq. Any exception from
    /// decoding or handling becomes an error answer and resets the status to idle. The full count
    /// is always returned, so the input is treated as consumed even when it fails to decode.
    /// </summary>
    public override int OnDataIn(byte[] buffer, int offset, int count)
    {
      try
      {
        switch (this.m_CommandMode)
        {
          case CommandMode.eStringCommand:
            string sCommand = this.m_Decoder.GetString(buffer, offset, count, out this.m_nSeq);
            this.HandleCommand(sCommand);
            break;

          case CommandMode.eBinaryCommand:
            byte[] binaryCommand = this.m_Decoder.GetBytes(buffer, offset, count);
            this.HandleBinaryCommand(binaryCommand);
            break;
        }
      }
      catch (Exception)
      {
        base.SetErrorAnswer(0, "Inner Simulation Exception");
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
      return count;
    }

    /// <summary>
    /// The answer goes to the loopback queue, so the host side reads it as if the instrument had
    /// sent it.
    /// </summary>
    public override void SetAnswer(string sAnswer)
    {
      byte[] buffer = this.m_Encoder.GetBytes(sAnswer, this.m_nSeq);
      this.m_oSimulatorDevice.LoopbackQueue(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Binary answers are encoded without a sequence number, unlike the string overload.
    /// </summary>
    public override void SetAnswer(byte[] answer)
    {
      byte[] buffer = this.m_Encoder.GetBytes(answer);
      this.m_oSimulatorDevice.LoopbackQueue(buffer, 0, buffer.Length);
    }

    public override DialogResult ShowAboutDialog()
    {
      new AboutForm().ShowDialog();
      return DialogResult.OK;
    }

    protected override string GetSimulatorDefinition()
    {
      // The shared ticker is initialised here, before the definition resource is returned. The
      // prepare and scan records later stamp their entries from it through GetTicker.
      CommonSimulator.SimulatorTicker.Initialise(0x2625a00, 0x40);
      return SunriseMini.Properties.Resources.Garlario_At_Communication_Port_SunriseMiniSim;
    }

    protected override void HandleCommand(string sDecodedCmd)
    {
      // Splits only at the first run of spaces into a command name and the rest. For example,
      // "PREPARE REF" gives the name PREPARE and the text "REF".
      string[] asParts = sDecodedCmd.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
      // An empty or all-space string yields no parts and is rejected.
      if (asParts.Length == 0)
      {
        base.SetErrorAnswer(0, "Null string not allowed");
        return;
      }
      // Only the command name is upper-cased. Parameters keep their case, so later comparisons
      // such as the prepare type "REF" are case-sensitive.
      string sCommand = asParts[0].ToUpper();
      string sText = (asParts.Length == 2) ? asParts[1] : "";
      // Parameters are split on spaces and commas alike. For example, "LED 1,2" gives ["1","2"].
      string[] asParams = sText.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
      bool bHandled = false;
      switch (sCommand)
      {
        case "PREPARE":
          this.ProcessCommandPrepare(asParams);
          bHandled = true;
          break;

        case "LED":
          this.ProcessCommandLED(asParams);
          bHandled = true;
          break;

        // These names leave bHandled false and are forwarded to the base handler. A name that
        // appears neither here nor in the cases above gets the unknown-command error and never
        // reaches the base class.
        case "#MODULE":
        case "INIT":
        case "QQ":
        case "#FUNCTIONS":
        case "?VERSION":
        case "?SERIAL":
        case "#EXCITATION":
        case "#SHAKING":
        case "EXCITATION":
        case "SCANX":
        case "ABSOLUTE":
        case "?ABSOLUTE":
        case "TERMINATE":
        case "CHECK":
        case "SHAKING":
        case "?CONFIG":
        case "CONFIG":
        case "TT":
        case "!":
        case "?SENSOR":
          break;

        default:
          bHandled = true;
          base.SetErrorAnswer(0, "Unknown command string '" + sDecodedCmd + "'");
          break;
      }
      if (!bHandled)
      {
        base.HandleCommand(sDecodedCmd);
      }
    }

    /// <summary>
    /// Needs at least one parameter, which is kept as the preparation type. The finally block sets
    /// the status to idle on every path, including after the worker thread has started.
    /// </summary>
    protected void ProcessCommandPrepare(object param)
    {
      string[] asParams;
      base.GetParams(param, out asParams);
      if (asParams.Length < 1)
      {
        base.SetErrorAnswer(0, "Wrong or missing parameter.");
      }
      else
      {
        base.SetStatus(InstrumentStatus.Status.eAbsorbanceMeasurement);
        try
        {
          string sType;
          Dictionary<string, string> objectBuffer = new Dictionary<string, string> {
            { "TYPE", asParams[0] }
          };
          // When no scan items exist, the method returns without any answer. The finally block
          // still sets idle.
          List<CommonSimulator.AbsorbanceScanItem> absorbanceScanItems = base.GetAbsorbanceScanItems();
          if (absorbanceScanItems == null)
          {
            return;
          }
          if (objectBuffer.TryGetValue("TYPE", out sType))
          {
            this.m_bMeasurementPrepared = true;
            int count = absorbanceScanItems.Count;
            // REF and FIL answer at once with a header sized for the item count. NOREF reports a
            // busy time and the status string. Any other type gets an error here, yet the worker
            // below is started for every type and decides again what to send.
            switch (sType)
            {
              case "REF":
              case "FIL":
                // Each wavelength accounts for 0x3a = 58 bytes, the size of one
                // GeneratePrepareData record: 2+2+4+2 plus 3×8×2. For example, three items give a
                // data size of 174.
                this.CreateBinaryDataHeaderPrepareForAbsorbance(count);
                byte[] buffer = this.m_BinaryDataHeader.ToBinary();
                // The text answer "<byte count>,BIN:" precedes the binary payload so the receiver
                // knows how many raw bytes follow.
                this.SetAnswer(buffer.Length.ToString() + ",BIN:");
                this.SetAnswer(buffer);
                break;

              case "NOREF":
                base.SetBusyTime(200);
                this.SetAnswer(base.StatusAsString());
                break;

              default:
                base.SetErrorAnswer(0, "Wrong parameter.");
                break;
            }
            this.m_threadProcessing = new Thread(new ParameterizedThreadStart(this.ProcessingCommandPrepareForAbsorbance));
            this.m_threadProcessing.Name = "Prepare Simulation Thread";
            // Copies the caller's UI culture so that text produced on the worker uses the same
            // culture as the command thread.
            this.m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            this.m_threadProcessing.Priority = ThreadPriority.Normal;
            this.m_threadProcessing.Start(objectBuffer);
          }
          else
          {
            base.SetStatus(InstrumentStatus.Status.eIdle);
            base.SetErrorAnswer(0, "Wrong preparation type.");
          }
        }
        finally
        {
          base.SetStatus(InstrumentStatus.Status.eIdle);
        }
      }
    }

    /// <summary>
    /// Runs on the thread started by ProcessCommandPrepare and receives its type dictionary. For
    /// REF and FIL it sends one length-prefixed record per scan item, then idle status. NOREF only
    /// reports status. Interruption, abort and any other exception each produce their own error
    /// code, and all of them set the status back to idle.
    /// </summary>
    protected override void ProcessingCommandPrepareForAbsorbance(object param)
    {
      try
      {
        if (param != null)
        {
          string sType;
          Dictionary<string, string> objectBuffer = (Dictionary<string, string>) param;
          if (!objectBuffer.TryGetValue("TYPE", out sType))
          {
            base.SetStatus(InstrumentStatus.Status.eIdle);
            base.SetErrorAnswer(0, "Wrong preparation type.");
          }
          else if (sType == "REF" || sType == "FIL")
          {
            List<CommonSimulator.AbsorbanceScanItem> absorbanceScanItems = base.GetAbsorbanceScanItems();
            List<byte> byteBuffer = new List<byte>();
            uint uiTickerOverflows;
            ushort usTickerCounter;
            // The ticker is read once, so every record of this prepare carries the same overflow
            // and counter values.
            CommonSimulator.SimulatorTicker.GetTicker(out uiTickerOverflows, out usTickerCounter);
            Random rand = new Random();
            foreach (CommonSimulator.AbsorbanceScanItem item in absorbanceScanItems)
            {
              byteBuffer.Clear();
              this.GeneratePrepareData(ref byteBuffer, uiTickerOverflows, usTickerCounter, rand, item);
              // In realtime simulation each record is delayed by 200 ms. Every record is 58 bytes,
              // so each one is announced as "58,BIN:".
              if (base.IsRealtimeSimulation)
              {
                Thread.Sleep(200);
              }
              this.SetAnswer(byteBuffer.Count.ToString() + ",BIN:");
              this.SetAnswer(byteBuffer.ToArray());
            }
            base.SetStatus(InstrumentStatus.Status.eIdle);
            this.SetAnswer(base.StatusAsString());
          }
          else if (sType == "NOREF")
          {
            base.SetStatus(InstrumentStatus.Status.eIdle);
            this.SetAnswer(base.StatusAsString());
            // The 50 ms pause comes after the status answer has already been sent.
            if (base.IsRealtimeSimulation)
            {
              Thread.Sleep(50);
            }
          }
          else
          {
            base.SetErrorAnswer(0, "Wrong parameter.");
          }
        }
      }
      catch (ThreadInterruptedException interruptedException)
      {
        base.SetErrorAnswer(0x1f5, "Instrument function interrupted externaly from " + interruptedException.TargetSite);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
      catch (ThreadAbortException abortException)
      {
        base.SetErrorAnswer(0x1f6, "Instrument function aborted externaly from " + abortException.TargetSite);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
      catch (Exception exception)
      {
        base.SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + exception.TargetSite);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
    }

    /// <summary>
    /// Requires exactly one parameter. MAXINDEX, DESCRIPTION and TYPE are answered directly in any
    /// read mode. Every other name is read from the filters that fit the current mode and joined
    /// with "|".
    /// </summary>
    protected override void ProcessCommandEmissionRange(object param)
    {
      string[] asParams;
      string sAnswer = null;
      base.GetParams(param, out asParams);
      if (asParams.Length != 1)
      {
        base.SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
        return;
      }
      if (asParams[0].CompareTo("MAXINDEX") == 0)
      {
        this.SetAnswer((this.m_EmissionSettings.Length - 1).ToString());
        return;
      }
      if (asParams[0].Equals("DESCRIPTION"))
      {
        sAnswer = this.m_sEmissionFilterSlideDescription;
        this.SetAnswer(sAnswer);
        base.SetStatus(InstrumentStatus.Status.eIdle);
        return;
      }
      if (asParams[0].Equals("TYPE"))
      {
        sAnswer = "Not defined";
        this.SetAnswer(sAnswer);
        base.SetStatus(InstrumentStatus.Status.eIdle);
        return;
      }
      string sPrefix;
      // Luminescence looks up "LUM.n" keys, while fluorescence, polarisation and absorbance look
      // up "EM.n". Any other mode is rejected.
      switch (base.ReadMode)
      {
        case READMODE.eLuminescence:
          sPrefix = "LUM";
          break;

        case READMODE.eFluorescence:
        case READMODE.ePolarisation:
        case READMODE.eAbsorbance:
          sPrefix = "EM";
          break;

        default:
          base.SetErrorAnswer(0, "Unknown ranges for the current measurement mode.");
          return;
      }
      // Keys are tried as PREFIX.1, PREFIX.2, and so on. The loop stops at the first missing key.
      // m_Filters.Count includes filters of every prefix, so it serves only as an upper bound.
      for (int i = 0; i < this.m_Filters.Count; i++)
      {
        string sKey = string.Format("{0}.{1}", sPrefix, i + 1);
        string sValue = null;
        CommonSimulator.Filter filter;
        if (!this.m_Filters.TryGetValue(sKey, out filter))
        {
          break;
        }
        // A filter contributes only if its Type equals the read mode's enum name or "EMPTY". For
        // example, with EM.1 at 450 and EM.2 at 620 both matching, WAVELENGTH answers "450|620".
        if (filter.Type.Equals(base.ReadMode.ToString()) || filter.Type.Equals("EMPTY"))
        {
          switch (asParams[0])
          {
            case "WAVELENGTH":
              sValue = filter.Wavelength.ToString();
              break;

            case "BANDWIDTH":
              sValue = filter.Bandwidth.ToString();
              break;

            case "ATTENUATION":
              sValue = filter.Attenuation.ToString();
              break;

            case "USAGE":
              sValue = filter.Usage.Value;
              break;

            case "NAME":
              sValue = filter.Name;
              break;

            case "MAXDATE":
              sValue = filter.MaxDate.Value.ToString();
              break;

            case "MAXREADS":
              sValue = filter.MaxReads.Value.ToString();
              break;

            case "ORDERNUMBER":
              sValue = filter.OrderNumber;
              break;

            case "BATCHNUMBER":
              sValue = filter.BatchNumber;
              break;

            // An unknown field name is caught only once a matching filter is reached. If no filter
            // matches, the answer is simply empty.
            default:
              base.SetErrorAnswer(0, "Unknown data type requested.");
              return;
          }
        }
        if (sValue != null)
        {
          if (sAnswer == null)
          {
            sAnswer = sValue;
          }
          else
          {
            sAnswer = sAnswer + "|" + sValue;
          }
        }
      }
      // No matching filter gives an empty answer rather than an error.
      if (sAnswer == null)
      {
        sAnswer = "";
      }
      this.SetAnswer(sAnswer);
      base.SetStatus(InstrumentStatus.Status.eIdle);
    }

    /// <summary>
    /// Mirrors ProcessCommandEmissionRange for "EX.n" keys. DESCRIPTION and TYPE are answered in
    /// any mode, and luminescence is rejected after them but before MAXINDEX and the filter lookup.
    /// </summary>
    protected override void ProcessCommandExcitationRange(object param)
    {
      string[] asParams;
      string sAnswer = null;
      base.GetParams(param, out asParams);
      if (asParams.Length != 1)
      {
        base.SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
      }
      else
      {
        if (asParams[0].Equals("DESCRIPTION"))
        {
          sAnswer = this.m_sExcitationFilterSlideDescription;
          this.SetAnswer(sAnswer);
          base.SetStatus(InstrumentStatus.Status.eIdle);
          return;
        }
        if (asParams[0].Equals("TYPE"))
        {
          sAnswer = "Not defined";
          this.SetAnswer(sAnswer);
          base.SetStatus(InstrumentStatus.Status.eIdle);
          return;
        }
        if (base.ReadMode == READMODE.eLuminescence)
        {
          base.SetErrorAnswer(CErrors.BAD_PARAM, "No excitation filter settings available in LUM mode.");
          return;
        }
        if (asParams[0].CompareTo("MAXINDEX") == 0)
        {
          this.SetAnswer((this.m_ExcitationSettings.Length - 1).ToString());
          return;
        }
        string sPrefix = null;
        switch (base.ReadMode)
        {
          case READMODE.eLuminescence:
            sPrefix = "LUM";
            break;

          case READMODE.eFluorescence:
          case READMODE.ePolarisation:
          case READMODE.eAbsorbance:
            sPrefix = "EX";
            break;

          default:
            base.SetErrorAnswer(0, "Unknown ranges for the current measurement mode.");
            return;
        }
        // Same lookup as for emission: sequential keys, stop at the first missing one, and keep
        // only filters whose type matches the mode or is "EMPTY".
        for (int i = 0; i < this.m_Filters.Count; i++)
        {
          string sKey = string.Format("{0}.{1}", sPrefix, i + 1);
          string sValue = null;
          CommonSimulator.Filter filter;
          if (!this.m_Filters.TryGetValue(sKey, out filter))
          {
            break; 
          }
          if (filter.Type.Equals(base.ReadMode.ToString()) || filter.Type.Equals("EMPTY"))
          {
            switch (asParams[0])
            {
              case "WAVELENGTH":
                sValue = filter.Wavelength.ToString();
                break;

              case "BANDWIDTH":
                sValue = filter.Bandwidth.ToString();
                break;

              case "ATTENUATION":
                sValue = filter.Attenuation.ToString();
                break;

              case "USAGE":
                sValue = filter.Usage.Value;
                break;

              case "NAME":
                sValue = filter.Name;
                break;

              case "MAXDATE":
                sValue = filter.MaxDate.Value.ToString();
                break;

              case "MAXREADS":
                sValue = filter.MaxReads.Value.ToString();
                break;

              case "ORDERNUMBER":
                sValue = filter.OrderNumber;
                break;

              case "BATCHNUMBER":
                sValue = filter.BatchNumber;
                break;

              default:
                base.SetErrorAnswer(0, "Unknown data type requested.");
                return;
            }
          }
          if (sValue != null)
          {
            if (sAnswer == null)
            {
              sAnswer = sValue;
            }
            else
            {
              sAnswer = sAnswer + "|" + sValue;
            }
          }
        }
        if (sAnswer == null)
        {
          sAnswer = "";
        }
        this.SetAnswer(sAnswer);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
    }

    /// <summary>
    /// Worker for an absorbance scan. Only Steps from the parameter dictionary shapes the output.
    /// The whole scan is built in memory and sent as one length-prefixed block, followed by the
    /// scan counter increment, idle status and a status answer.
    /// </summary>
    protected override void ProcessingCommandScanForAbsorbance(object param)
    {
      try
      {
        if (param != null)
        {
          List<CommonSimulator.AbsorbanceScanItem> absorbanceScanItems = base.GetAbsorbanceScanItems();
          Dictionary<string, object> objectBuffer = (Dictionary<string, object>) param;
          object start = null;
          object end = null;
          object steps = null;
          object type = null;
          if ((!objectBuffer.TryGetValue("Start", out start) || !objectBuffer.TryGetValue("End", out end)) || (!objectBuffer.TryGetValue("Steps", out steps) || !objectBuffer.TryGetValue("Type", out type)))
          {
            base.SetErrorAnswer(0, "Scan cancelled because internal simulation error.");
            base.SetStatus(InstrumentStatus.Status.eIdle);
          }
          int iStart = (int) start;
          int iEnd = (int) end;
          int iSteps = (int) steps;
          string sType = (string) type;
          // The block starts with big-endian ushorts: 1, the first item's excitation wavelength,
          // and the step count. An empty item list makes the index throw, and the generic catch
          // turns that into an error answer.
          byte[] bytes = BitConverter.GetBytes(Endian.Reverse((ushort) 1));
          Random rand = new Random();
          List<byte> byteBuffer = new List<byte>();
          byteBuffer.AddRange(bytes);
          byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse((ushort) absorbanceScanItems[0].iExWavelength)));
          byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse((ushort) iSteps)));
          // Each step holds, per item and per read, one 22-byte entry: a 4-byte overflow count, a
          // 2-byte counter and 8×2 value bytes. For example, 2 steps with one item at 3 reads give
          // 6 + 6×22 = 138 bytes.
          for (int iStep = 0; iStep < iSteps; iStep++)
          {
            foreach (CommonSimulator.AbsorbanceScanItem item in absorbanceScanItems)
            {
              // Label 0 uses reading slot 1, so slot index is label plus one. The same offset
              // applies to m_iGain.
              for (int iRead = 0; iRead < this.m_iNumberOfReads[item.iLabel + 1]; iRead++)
              {
                uint uiTickerOverflows;
                ushort usTickerCounter;
                // The ticker is read per entry, so every read gets its own time stamp.
                CommonSimulator.SimulatorTicker.GetTicker(out uiTickerOverflows, out usTickerCounter);
                // Gain is divided by 10 in integer arithmetic before the power. For example,
                // wavelength 450, label step 0 and gain 20 give 35450 + 2^7/10 = 35462.8, stored
                // as 35462. A gain below 10 adds nothing.
                double dValue = ((35000 + item.iExWavelength) + item.iLabelStep) + (Math.Pow(this.m_iGain[item.iLabel + 1] / 10, 7.0) / 10.0);
                ushort usScanValue = (ushort) dValue;
                if (base.DataNoising)
                {
                  // Adds 0 to 99. The sum is cast back to ushort, so it wraps past 65535.
                  usScanValue = (ushort) (usScanValue + ((ushort) rand.Next(100)));
                }
                ushort uiRefValue = 0;
                // This override writes neither the reference value nor the row index.
                this.AddToAbsorbanceByteBuffer(byteBuffer, uiTickerOverflows, usTickerCounter, usScanValue, uiRefValue, 0);
                if (base.IsRealtimeSimulation)
                {
                  // The integration time divided by 1000, less 10 ms, with a floor of 0. For
                  // example, 50000 sleeps 40 ms.
                  Thread.Sleep(Math.Max((item.iIntegrationTime / 0x3e8) - 10, 0));
                }
              }
              if (base.IsRealtimeSimulation)
              {
                Thread.Sleep(this.m_iNumberOfReads[item.iLabel + 1] / 10);
              }
            }
          }
          this.SetAnswer(byteBuffer.Count.ToString() + ",BIN:");
          this.SetAnswer(byteBuffer.ToArray());
          byteBuffer.Clear();
          this.m_iScanCounter++;
          base.SetStatus(InstrumentStatus.Status.eIdle);
          this.SetAnswer(base.StatusAsString());
        }
      }
      catch (ThreadInterruptedException interruptedException)
      {
        base.SetErrorAnswer(0x1f5, "Instrument function interrupted externaly from " + interruptedException.TargetSite);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
      catch (ThreadAbortException abortException)
      {
        base.SetErrorAnswer(0x1f6, "Instrument function aborted externaly from " + abortException.TargetSite);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
      catch (Exception exception)
      {
        base.SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + exception.TargetSite);
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
    }

    /// <summary>
    /// Requires exactly two parameters. Their values are ignored, and the answer is always "ST".
    /// </summary>
    private void ProcessCommandLED(object param)
    {
      string[] asParams;
      base.GetParams(param, out asParams);
      if (asParams.Length != 2)
      {
        base.SetErrorAnswer(0, "Wrong or missing parameter.");
      }
      else
      {
        this.SetAnswer("ST");
        base.SetStatus(InstrumentStatus.Status.eIdle);
      }
    }

    /// <summary>
    /// Empty override: no base filter initialisation runs for this instrument. The same holds for
    /// gain, position, injectors and mirror below.
    /// </summary>
    protected override void InitializeFilters()
    {
    }

    protected override void InitializeGain()
    {
    }

    /// <summary>
    /// After the base arrays are set up, all time limits are replaced by three absorbance entries,
    /// keyed by the enum name plus a suffix, such as "eAbsorbance.INTEGRATION".
    /// </summary>
    protected override void InitializeTiming()
    {
      base.InitVariousTimeArrays();
      m_TimeLimits.Clear();
      m_TimeLimits.Add(READMODE.eAbsorbance.ToString() + ".INTEGRATION", new NumValue(10, 10, 2000, 1));
      m_TimeLimits.Add(READMODE.eAbsorbance.ToString() + ".LAG", new NumValue(0, 0, 0x7d0, 1));
      m_TimeLimits.Add(READMODE.eAbsorbance.ToString() + ".READDELAY", new NumValue(0, 0, 0xf4240, 0x3e8));
    }

    protected override void InitializePosition()
    {
    }

    protected override void InitializeInjectors()
    {
    }

    protected override void InitializeMirror()
    {
    }

    protected override void InitializeModule()
    {
      this.m_Moduls[3] = new ModuleSimFIL("FIL", "Filter Modul", "V_1.00_00/2007_FIL", "V_1.00_00/2007_FIL", 0x600, 0x20000, 0x8000);
      this.m_Moduls[0x33] = new ModuleSim("MAI", "CPU Main Modul", "V_1.00_00/2007_MAI", "V_1.00_00/2007_MAI", 0x2000, 0x40000, 0x8000);
      this.m_Moduls[0x34] = new ModuleSim("MTP", "Plate Transport", "V_1.00_00/2007_MTP", "V_1.00_00/2007_MTP", 0, 0, 0x8000);
    }

    /// <summary>
    /// Header sent by the REF and FIL prepare path. The data size is 58 bytes per wavelength, cast
    /// to ushort, so it wraps once the product passes 65535.
    /// </summary>
    protected override void CreateBinaryDataHeaderPrepareForAbsorbance(int iNumberOfWavelengths)
    {
      this.m_BinaryDataHeader = new BinaryDataHeader();
      this.m_BinaryDataHeader.wID = 0x100;
      this.m_BinaryDataHeader.wFlags = 0;
      this.m_BinaryDataHeader.bHeaderSize = 20;
      this.m_BinaryDataHeader.bFiller = 0;
      this.m_BinaryDataHeader.dwDataSize = (ushort) (0x3a * iNumberOfWavelengths);
      this.m_BinaryDataHeader.dwMaxBlockSize = 0x3a;
      this.m_BinaryDataHeader.wDataType = 0x400;
      this.m_BinaryDataHeader.dwTimeout = 0xfa0;
    }

    protected override void CreateAbsBinaryHeader(int iSteps, int iNumberOfReads, int iMaxNumberOfReads, int iNumberOfWavelengths, bool bOnTheFlyMeasurement)
    {
      this.m_BinaryDataHeader = new BinaryDataHeader();
      this.m_BinaryDataHeader.wID = 0x100;
      this.m_BinaryDataHeader.wFlags = 0;
      this.m_BinaryDataHeader.bHeaderSize = 20;
      this.m_BinaryDataHeader.bFiller = 0;
      this.m_BinaryDataHeader.dwDataSize = (uint) (0x1a * iNumberOfWavelengths);
      this.m_BinaryDataHeader.dwMaxBlockSize = 0x1a;
      // A single wavelength gets data type 0x411, and more than one gets 0x410. The size is 0x1a
      // bytes per wavelength.
      this.m_BinaryDataHeader.wDataType = (iNumberOfWavelengths == 1) ? ((ushort) 0x411) : ((ushort) 0x410);
    }

    /// <summary>
    /// Appends one 58-byte big-endian record: label plus one, wavelength, the 4-byte ticker
    /// overflows, the counter, then eight channel numbers, eight references and eight signals. For
    /// example, label 0 at 450 gives label 1, channels 0x34 to 0x3b, references 1545, 1555 and so
    /// on, and signals 40460, 41460 and so on.
    /// </summary>
    protected override void GeneratePrepareData(ref List<byte> byteBuffer, uint iAMROverflows, ushort iAMRCounter, Random rand, CommonSimulator.AbsorbanceScanItem scanItem)
    {
      ushort usLabel = (ushort) (scanItem.iLabel + 1);
      ushort usWavelength = (ushort) scanItem.iExWavelength;
      ushort[] aChannels = new ushort[NROFCHANNELS];
      ushort[] aReferences = new ushort[NROFCHANNELS];
      ushort[] aSignals = new ushort[NROFCHANNELS];
      for (int i = 0; i < aChannels.Length; i++)
      {
        aChannels[i] = (ushort) (0x34 + i);
        aReferences[i] = (ushort) ((1500 + (10 * i)) + (usWavelength / 10));
        aSignals[i] = (ushort) ((40000 + (1000 * i)) + usWavelength + 10);
      }
      if (base.DataNoising)
      {
        // Noise for channel j is below j+1, j+10 and j+20 for the three arrays, so channel 0's
        // number never changes.
        for (int j = 0; j < aChannels.Length; j++)
        {
          aChannels[j] = (ushort) (aChannels[j] + ((ushort) rand.Next(1 + j)));
          aReferences[j] = (ushort) (aReferences[j] + ((ushort) rand.Next(10 + j)));
          aSignals[j] = (ushort) (aSignals[j] + ((ushort) rand.Next(20 + j)));
        }
      }
      byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(usLabel)));
      byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(usWavelength)));
      byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iAMROverflows)));
      byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iAMRCounter)));
      for (int k = 0; k < aChannels.Length; k++)
      {
        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(aChannels[k])));
      }
      for (int m = 0; m < aReferences.Length; m++)
      {
        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(aReferences[m])));
      }
      for (int n = 0; n < aSignals.Length; n++)
      {
        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(aSignals[n])));
      }
    }

    /// <summary>
    /// Writes the ticker pair and then the same scan value for all eight channels, giving 22 bytes
    /// per call.
    /// </summary>
    protected override void AddToAbsorbanceByteBuffer(List<byte> byteBuffer, uint iTickerOverflows, ushort iTickerCounter, ushort uiScanValue, ushort uiRefValue, int iRowIndex)
    {
      byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iTickerOverflows)));
      byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iTickerCounter)));
      for (int i = 0; i < NROFCHANNELS; i++)
      {
        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(uiScanValue)));
      }
    }

    /// <summary>
    /// Each Provide method returns false, so this simulator offers none of the injector, button,
    /// increase or gain-reset simulations.
    /// </summary>
    public override bool ProvideInjectorSim()
    {
      return false;
    }

    public override bool ProvideButtonSim()
    {
      return false;
    }

    public override bool ProvideFIIncreaseSim()
    {
      return false;
    }

    public override bool ProvideGainResetSim()
    {
      return false;
    }

    /// <summary>
    /// The base settings are built first and then these limits replace its read limits. The speed
    /// limit admits 0x9c4 (2500) and 0x2710 (10000), and starts at 2500 to match the constructor.
    /// </summary>
    protected override void InitializeRead()
    {
      base.InitializeRead();
      this.m_NumberOfReadsLimit = new NumValue(1, 1, 200, 1);
      this.m_FP_NumberOfReadsLimit = new NumValue(1, 1, 0x3e8, 1);
      this.m_ReadingSpeedLimit = new NumValue(0x9c4, new int[] { 0x9c4, 0x2710 });
    }

    /// <summary>
    /// Accepts "CLEAR" alone, NUMBER=v or SPEED=v, "SCAN" followed by an assignment, or an index
    /// range followed by an assignment. The value is written to every slot from range.Min to
    /// range.Max. The do-while writes at least one slot even when Max is below Min.
    /// </summary>
    protected override void ProcessCommandReading(object param)
    {
      string[] asParams;
      base.GetParams(param, out asParams);
      if ((asParams.Length != 1) && (asParams.Length != 2))
      {
        base.SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
        return;
      }
      int iValue;
      int iIndex;
      string[] asAssignment = asParams[0].Split(new char[] { '=' });
      NumRange range = new NumRange(0, 0, 0);
      switch (asAssignment[0])
      {
        case "CLEAR":
          if (asParams.Length != 1)
          {
            base.SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for CLEAR.");
            return;
          }
          // CLEAR replaces the array with zeros, so every slot then holds 0 reads rather than the
          // constructor's 1.
          this.m_iNumberOfReads = new int[CommonSimulator.m_iMaxReadingSettings];
          base.SetOkAnswer();
          base.SetStatus(InstrumentStatus.Status.eIdle);
          return;

        case "SCAN":
          range.Init(0, 0, 0);
          asAssignment = asParams[1].Split(new char[] { '=' });
          break;

        case "NUMBER":
          range.Init(0, CommonSimulator.m_iMaxReadingSettings - 1, 0);
          break;

        case "SPEED":
          range.Init(0, CommonSimulator.m_iMaxReadingSettings - 1, 0);
          break;

        default:
          try
          {
            // The first parameter is parsed as an index range, and both ends must lie within 0 to
            // m_iMaxReadingSettings − 1. A parse failure answers "Index format error".
            range = new NumRange(asParams[0]);
            if ((range.Min < 0) || (range.Max > (CommonSimulator.m_iMaxReadingSettings - 1)))
            {
              base.SetErrorAnswer(0, "Index out of range");
              return;
            }
          }
          catch (Exception)
          {
            base.SetErrorAnswer(0, "Index format error");
            return;
          }
          asAssignment = asParams[1].Split(new char[] { '=' });
          break;
      }
      // The assignment must split into exactly one name and one value at '='. For example,
      // "NUMBER=5" gives the name NUMBER and the value "5".
      if (asAssignment.Length != 2)
      {
        base.SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
        return;
      }
      try
      {
        iValue = Convert.ToInt32(asAssignment[1]);
      }
      catch (Exception)
      {
        base.SetErrorAnswer(0, "Value format error");
        return;
      }
      try
      {
        iIndex = range.Min;
        do
        {
          switch (asAssignment[0])
          {
            case "NUMBER":
              // In polarisation mode the polarisation limit takes the value. Otherwise the general
              // limit takes it, and only then is the slot written.
              if (base.ReadMode == READMODE.ePolarisation)
              {
                this.m_FP_NumberOfReadsLimit.Value = iValue;
              }
              else
              {
                this.m_NumberOfReadsLimit.Value = iValue;
              }
              this.m_iNumberOfReads[iIndex] = iValue;
              break;

            case "SPEED":
              this.m_ReadingSpeedLimit.Value = iValue;
              this.m_iReadingSpeed[iIndex] = iValue;
              break;

            default:
              base.SetErrorAnswer(0, "Wrong parameter");
              return;
          }
          iIndex++;
        }
        while (iIndex <= range.Max);
      }
      catch (Exception)
      {
        base.SetErrorAnswer(0, "Illegal rvalue for the specified value name.");
        return;
      }
      base.SetOkAnswer();
      base.SetStatus(InstrumentStatus.Status.eIdle);
    }

    /// <summary>
    /// Reports MAXINDEX as the last reading slot, or the range of the NUMBER or SPEED limit. NUMBER
    /// follows the same polarisation switch as ProcessCommandReading.
    /// </summary>
    protected override void ProcessCommandReadingRange(object param)
    {
      string[] asParams;
      base.GetParams(param, out asParams);
      if (asParams.Length != 1)
      {
        base.SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
        return;
      }
      string sAnswer;
      switch (asParams[0])
      {
        case "MAXINDEX":
          sAnswer = (this.m_iNumberOfReads.Length - 1).ToString();
          break;

        case "NUMBER":
          if (base.ReadMode.Equals(READMODE.ePolarisation))
          {
            sAnswer = this.m_FP_NumberOfReadsLimit.Range.ToString();
          }
          else
          {
            sAnswer = this.m_NumberOfReadsLimit.Range.ToString();
          }
          break;

        case "SPEED":
          sAnswer = this.m_ReadingSpeedLimit.Range.ToString();
          break;

        default:
          base.SetErrorAnswer(0, "Wrong parameter name");
          return;
      }
      this.SetAnswer(sAnswer);
      base.SetStatus(InstrumentStatus.Status.eIdle);
    }
  }
}
