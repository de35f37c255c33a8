/*
 * Simulated instrument commands for choosing the read mode, for polarization and luminescence
 * reference and scan measurements, for echo and for mirror settings. The measurement commands
 * check their parameters on the caller's thread and send any binary data header as a text answer
 * "<length>,BIN:" followed by the raw bytes. They then start a worker in m_threadProcessing that
 * produces the data blocks and sets the status back to StandyBy. ProcessCommandMode stores the
 * read mode and options, and GetMirrorTypeKey builds its m_MirrorLimits keys from them, so the
 * mirror commands depend on the mode set before them. m_sMirror holds one mirror setting per
 * reading-setting index, and InitializeMirror resets it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Common;
using Garlario.At.Instrument.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    using Garlario.At.DocumentManagement;

	public abstract partial class CommonSimulator : ISimulator
	{
		/// <summary>
		/// Process Command Mode
		/// </summary>
		/// <param name="param"></param>
		private void ProcessCommandMode(object param)
		{
			string[] sParamValues;
			GetParams(param, out sParamValues);

			// Exactly one argument is accepted, and both the function and the option checked below
			// are taken from it.
			if (sParamValues.Length != 1) 
			{
				SetErrorAnswer(0, "Wrong or missing parameter.");
				return;
			}
			
			SetStatus(InstrumentStatus.Status.Busy);
			try
			{
				// The argument is upper-cased before any lookup, so the function list, the option
				// list and the READMODE name are all matched against the upper-case form.
				string sParam = sParamValues[0].ToUpper();
				string sValue = "";
				string sOptionValue = "";
				SplitParameterPath(sParam, 3, out sValue, 0, out sOptionValue);

				// Is Parameter Value and Options Value legal?
				FunctionList list = new FunctionList();
				list.AppendFunctions(GetFunctions());
				// The function must be in the list built from GetFunctions. An option, when
				// present, must also be listed for that function, and a null option list rejects
				// any option.
				if (!list.IsAvailable(sValue, 3, true) )
				{
					SetErrorAnswer(0, "Wrong function type.");
					return;
				}
				if (sOptionValue.Length > 0)
				{
					OptionList opt = list.GetOptions(sValue,3, true);
					if (opt == null || !opt.IsAvailable(sOptionValue, 3, true))
					{
						SetErrorAnswer(0, "Wrong option type.");
						return;
					}
				}

				try
				{
					// Only after both checks does the parsed READMODE and its option string
					// replace the stored mode, and GetMirrorTypeKey builds its keys from these two
					// fields.
					m_eReadMode = (READMODE)Enum.Parse(typeof(READMODE), sValue);
					m_sReadModeOptions = sOptionValue;
				}
				catch (Exception) 
				{
					SetErrorAnswer(0, "Wrong option type.");
				}
				
				// Changing the mode resets the scan counter that
				// ProcessingCommandScanForPolarization increments. Status is answered twice: once
				// while Busy, and again after the settings below are rebuilt and the status is
				// StandyBy.
				m_iScanCounter = 0;
				SetBusyTime( 2000 );
                SetAnswer(StatusAsString());

				// Set Simulator values
				InitializeExcitation();
				InitializeEmission();
				InitializeTiming();
				InitializeGain();
				InitializeMirror();
				SetStatus(InstrumentStatus.Status.StandyBy);
				SetAnswer(StatusAsString());
			}
			catch (KeyNotFoundException) 
			{
				SetErrorAnswer(0, "Wrong parameter.");
			}
			catch (ArgumentOutOfRangeException) 
			{
				// ArgumentOutOfRangeException derives from ArgumentException, so it must be caught
				// before it. All three handlers give the same error answer.
				SetErrorAnswer(0, "Wrong parameter.");
			}
			catch (ArgumentException) 
			{
				SetErrorAnswer(0, "Wrong parameter.");
			}
			finally
			{
				// The finally block returns the status to StandyBy on every path out of the try,
				// including the early error returns.
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
		}

		/// <summary>
		/// Process Command Prepare
		/// </summary>
		/// <param name="param"></param>
		protected virtual void ProcessCommandPrepareForPolarization(object param)
		{
            // A null scan-item list ends the command with no answer and no status change.
            List<FluorescenceScanItem> list = GetFluorescenceScanItems();
			if (list == null)
				return;

            // The parameter must be a Dictionary<string,string>, and its entry under
            // SUPPORTED_PARAMETER_TYPE selects REF or NOREF.
            Dictionary<string, string> kvlist = (Dictionary<string,string>)param;
            string type;
            if (!kvlist.TryGetValue(SUPPORTED_PARAMETER_TYPE, out type))
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "Wrong preparation type.");
                return;
            }

			// The prepared flag is set as soon as a type entry exists, before its value is
			// checked.
			m_bMeasurementPrepared = true;

            switch (type)
            {
                case "REF":
			        // The REF header announces one 18-byte (0x12) data block: the worker sends one
			        // uint of four bytes and seven ushorts of two bytes each, 4 + 7 × 2 = 18.
			        m_BinaryDataHeader = new BinaryDataHeader();
			        m_BinaryDataHeader.wID             = 0x0100;
			        m_BinaryDataHeader.wFlags          = 0x0000;
			        m_BinaryDataHeader.bHeaderSize     = 0x14;
			        m_BinaryDataHeader.bFiller         = 0x00;
			        m_BinaryDataHeader.dwDataSize      = 0x12;
			        m_BinaryDataHeader.dwMaxBlockSize  = 0x12;
			        m_BinaryDataHeader.wDataType       = 0x0300;
			        m_BinaryDataHeader.dwTimeout       = 4000;
					byte[] binHeader = m_BinaryDataHeader.ToBinary();

                    // A binary answer is framed as a text line giving the byte count and "BIN:",
                    // followed by the bytes themselves. Every header and data block in these
                    // commands uses this framing.
                    SetAnswer(binHeader.Length.ToString() + ",BIN:");
                    SetAnswer(binHeader);
                    break;

                case "NOREF":
                    // NOREF sends no header, only a busy time and the current status, and the
                    // worker then answers the status again.
                    SetBusyTime(200);
                    SetAnswer(StatusAsString());
                    break;

                default:
                    // unknown parameter value
                    SetErrorAnswer(0, "Wrong parameter.");
                    break;
            }

            // start the thread and return to caller
			m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandPrepareForPolarization));
			m_threadProcessing.Name = "Prepare Simulation Thread";
			m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			m_threadProcessing.Priority = ThreadPriority.Normal;
			// The worker gets the same dictionary and reads the type again, so the answer above
			// and the data sent later follow the same branch, and an unknown type gets an error
			// from both.
			m_threadProcessing.Start(kvlist);
		}

		protected virtual void ProcessingCommandPrepareForPolarization(object param)
		{
			try
			{
                // A null parameter ends the worker with no answer and no status change.
                if (param != null)
				{
					// Get Parameter Values
                    Dictionary<string, string> kvlist = (Dictionary<string,string>)param;

                    string type;
                    if (!kvlist.TryGetValue(SUPPORTED_PARAMETER_TYPE, out type))
                    {
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        SetErrorAnswer(0, "Wrong preparation type.");
                        return;
                    }

					if (type == "REF")
					{
						List<byte> binMeasurementHeader = new List<byte>(8);

						uint wUnit;
						ushort dwActionTime;
						// The ticker values are read once, so one reference block carries a single
						// unit and action time.
						SimulatorTicker.GetTicker(out wUnit, out dwActionTime);

						Random random = new Random();

						// Only the first excitation setting and the first gain entry are used, and
						// the excitation wavelength is the minimum of that setting's wavelength
						// range.
						FilterSettings exinfo = this.m_ExcitationSettings[0];
						ushort wExWavelength = (ushort)(exinfo.Wavelength).Min;
						ushort dwGain = this.m_iGain[0];
						ushort wZPos = 1500; 
						ushort dwAttenuation = 45;
						ushort dwSignalA = 1000;
						ushort dwReference = 40000;
						
						// With DataNoising each value gets a random addition. Random.Next(n)
						// returns 0 to n−1, so the gain grows by at most 4 and the reference, for
						// example, moves from 40000 to somewhere between 40000 and 40069.
						if (this.DataNoising)
						{
							dwGain		+= (ushort)random.Next(5);
							wZPos		+= (ushort)random.Next(20);
							dwAttenuation += (ushort)random.Next(5);
							dwSignalA	+= (ushort)random.Next(20);
							dwReference	+= (ushort)random.Next(70);
						}
						
						// The order of these eight appends is the block layout, and its total of
						// 18 bytes must stay equal to the dwDataSize set in
						// ProcessCommandPrepareForPolarization.
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(wExWavelength)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(wUnit)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwActionTime)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwGain)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(wZPos)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwAttenuation)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwSignalA)));
						binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwReference)));

						// In realtime simulation the block is delayed by 200 ms before it is sent.
						if (IsRealtimeSimulation)
							Thread.Sleep(200);
                        SetAnswer(binMeasurementHeader.Count.ToString() + ",BIN:");
                        SetAnswer(binMeasurementHeader.ToArray());
						SetStatus(InstrumentStatus.Status.StandyBy);
						SetAnswer(StatusAsString());
					}
                    else if (type == "NOREF")
                    {
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        SetAnswer(StatusAsString());
                        if (IsRealtimeSimulation)
                            Thread.Sleep(50);
                    }
                    else
                    {
                        SetErrorAnswer(0, "Wrong parameter.");
                    }
				}
			}
			catch (ThreadInterruptedException eTI)
			{
                // Each handler reports its own error code and the method that threw, then returns
                // the status to StandyBy so the simulator does not stay Busy.
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + eTI.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch (ThreadAbortException eTA)
			{
                // The runtime raises ThreadAbortException again at the end of this catch block,
                // but the error answer and the status change are made first.
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + eTA.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			catch (Exception e)
			{
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + e.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
		}

		/// <summary>
		/// Process Command Scan
		/// </summary>
		/// <param name="iStart"></param>
		/// <param name="iEnd"></param>
		/// <param name="iSteps"></param>
		protected virtual void ProcessCommandScanForPolarization(string type, int iStart, int iEnd, int iSteps)
		{
            // At least one emission color is needed. With none, the command answers an error
            // without sending a header or starting a worker.
            int planes = GetNumberOfEmissionColors();
            if (planes <= 0)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "No colors defined for the measurement.");
                return;
            }

            // These counts size the data: reads and planeSize cover the whole scan, and the
            // maximum counts cover the largest single block.
            int reads = this.GetNumberOfReads();
			int maxReads = this.GetMaxNumberOfLabelReads();
			int planeSize = this.GetNumberOfWavelengths();
            int maxPlaneSize = this.GetMaxNumberOfLabelWavelengths();

			this.m_BinaryDataHeader = new BinaryDataHeader();
			this.m_BinaryDataHeader.wID             = 0x0100;
			this.m_BinaryDataHeader.wFlags          = 0x0000;
			this.m_BinaryDataHeader.bHeaderSize     = 0x14;
			this.m_BinaryDataHeader.bFiller         = 0x00;
            // Each block has a 6-byte header (label, excitation and emission wavelength as three
            // ushorts) and 10 bytes per read. With planeSize 2, reads 3 and iSteps 4 this gives
            // 6×2×4 + 10×3×4 = 48 + 120 = 168 bytes.
            this.m_BinaryDataHeader.dwDataSize = (uint)(
                6 * planeSize * iSteps +	// header per wavelength
                10 * reads * iSteps);		// one value per read
            // The largest block is one header plus maxReads reads, so maxReads 5 gives 6 + 50 = 56
            // bytes.
            this.m_BinaryDataHeader.dwMaxBlockSize = (uint)(
                6 + 10 * maxReads);
			this.m_BinaryDataHeader.wDataType       = 0x0310;
			this.m_BinaryDataHeader.dwTimeout       = 4000;
			byte[] binHeader = this.m_BinaryDataHeader.ToBinary();


			SetAnswer(binHeader.Length.ToString() + ",BIN:");
			SetAnswer(binHeader);

            // The scan bounds reach the worker under these key names, which
            // ProcessingCommandScanForPolarization looks up with the same spelling.
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            dictionary.Add("Start", iStart);
            dictionary.Add("End", iEnd);
            dictionary.Add("Steps", iSteps);

			m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandScanForPolarization));
			m_threadProcessing.Name = "Scan Simulation Thread";
			m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			m_threadProcessing.Priority = ThreadPriority.Normal;
			m_threadProcessing.Start(dictionary);
		}

		protected virtual void ProcessingCommandScanForPolarization(object param)
		{
			try
			{
				if (param != null)
				{
                    List<FluorescenceScanItem> scanItems = GetFluorescenceScanItems();
                    Dictionary<string, int> dictionary = (Dictionary<string, int>)param;
                    int iStart = 0, iEnd = 0, iSteps = 0;

                    if (!dictionary.TryGetValue("Start", out iStart)
                        || !dictionary.TryGetValue("End", out iEnd)
                        || !dictionary.TryGetValue("Steps", out iSteps))
					{
                        SetErrorAnswer(0, "Scan cancelled because internal simulation error.");
						SetStatus( InstrumentStatus.Status.StandyBy );
					}

					Random random = new Random();
                    List<byte> binMeasurementHeader = new List<byte>();
					// For each step, one block is sent for each scan item.
					for (int j = 0 ; j < iSteps ; j++ )
					{
                        foreach (FluorescenceScanItem selection in scanItems)
                        {
                            // The buffer is reused across items. It is cleared for each item, then
                            // starts with the label number (iLabel + 1), the excitation wavelength
                            // and the emission wavelength.
                            binMeasurementHeader.Clear();
                            binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse((ushort)(selection.iLabel + 1))));
                            binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse((ushort)selection.iExWavelength)));
                            binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse((ushort)selection.iEmWavelength)));

                            // Read counts and gains are indexed by iLabel + 1, the same label
                            // number written at the start of the block.
                            for (int i = 0; i < this.m_iNumberOfReads[selection.iLabel + 1]; i++)
                            {
                                uint wUnit;
                                ushort dwActionTime;
                                SimulatorTicker.GetTicker(out wUnit, out dwActionTime);

                                double central = Math.Abs(485 - (selection.iExWavelength + selection.iEmWavelength) / 10 / 2);
                                double correction = 1 + Math.Cos(Math.PI / 180 * central / 3);
                                double data = 1500 + Math.Pow((this.m_iGain[selection.iLabel + 1] / 10.0), 6.8) * correction / 300.0;

                                /// Fluorescence polarization mode
                                int iModuleID = this.FindModuleID("MTP");
                                // The signal value comes from m_FPDataFactory. It is given the
                                // excitation filter usage, the X and Y motor positions of the
                                // module found under "MTP", the excitation wavelength and the
                                // label's gain.
                                data = m_FPDataFactory.GetDataResult(selection.sExFilterUsage, m_Moduls[iModuleID].GetMotor("X").Position.Value, m_Moduls[iModuleID].GetMotor("Y").Position.Value, selection.iExWavelength, this.m_iGain[selection.iLabel + 1]);
                                // The reference is 40000 plus the excitation wavelength, so 485
                                // gives 40485. Noise then adds 0 to 399 to the signal and 0 to 49
                                // to the reference.
                                ushort dwReference = (ushort)(40000 + selection.iExWavelength);

                                if (this.DataNoising)
                                {
                                    data += random.Next(400);
                                    dwReference += (ushort)random.Next(50);
                                }

                                ushort dwSignalA;

                                // The signal is clamped to the ushort range: 70000 becomes 0xFFFF,
                                // while 1234.7 is cast down to 1234.
                                if (data < 65535)
                                {
                                    dwSignalA = (ushort)data;
                                }
                                else
                                {
                                    dwSignalA = 0xFFFF;
                                }

								// Each read adds 10 bytes in this order (uint unit, then action
								// time, signal and reference), which gives the 10 × reads term of
								// dwDataSize.
								binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(wUnit)));
								binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwActionTime)));
								binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwSignalA)));
								binMeasurementHeader.AddRange(BitConverter.GetBytes(Endian.Reverse(dwReference)));
								
								// The realtime delay per read is iIntegrationTime / 1000 minus 10,
								// never below zero. For example, 40000 gives 30 ms and 5000 gives
								// 0.
								if (IsRealtimeSimulation)
									Thread.Sleep(Math.Max((selection.iIntegrationTime / 1000 - 10), 0));
							}
							// Each item's block is sent as soon as all its reads are added.
							SetAnswer(binMeasurementHeader.Count.ToString() + ",BIN:");
							SetAnswer(binMeasurementHeader.ToArray());
							
							// After each block the worker waits reads / 10 ms in realtime mode (25
							// reads give 2 ms by integer division), plus 5 ms in either mode.
							if (IsRealtimeSimulation)
								Thread.Sleep(m_iNumberOfReads[selection.iLabel + 1] / 10);
							Thread.Sleep(5);
						}
					}
					// The scan counter and the final StandyBy status are set only after every step
					// and item has been sent.
					m_iScanCounter++;
					SetStatus(InstrumentStatus.Status.StandyBy);
					SetAnswer(StatusAsString());
				}
			}
			catch (ThreadInterruptedException eTI)
			{
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + eTI.TargetSite);
				SetStatus( InstrumentStatus.Status.StandyBy );
			}
			catch (ThreadAbortException eTA)
			{
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + eTA.TargetSite);
				SetStatus( InstrumentStatus.Status.StandyBy );
			}
			catch (Exception e)
			{
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + e.TargetSite);
				SetStatus( InstrumentStatus.Status.StandyBy );
			}
		}

		/// <summary>
		/// Process Command Echo
		/// </summary>
		/// <param name="param"></param>
		private void ProcessCommandEcho(object param)
		{
			string[] sParamValues;
			GetParams(param, out sParamValues);

			// Only the first argument is echoed, and any further arguments are ignored. Having no
			// argument at all is an error.
			if (sParamValues.Length == 0) 
			{
				SetErrorAnswer(0, "Missing or wrong parameters.");
				return;
			}

			SetStatus(InstrumentStatus.Status.Busy);
			SetAnswer(sParamValues[0]);
			SetStatus(InstrumentStatus.Status.StandyBy);
		}
						
		/// <summary>
		/// Initialize the Mirrors
		/// </summary>
		protected virtual void InitializeMirror()	
		{
			// The limits are rebuilt from scratch. When a model is loaded they come from its
			// mirrors, each starting at the minimum of its range; otherwise they come from the
			// defaults below.
			m_MirrorLimits.Clear();
			if (m_oModel != null) 
			{
				foreach ( SimulatorModel.Mirror mirror in m_oModel.Mirrors )
				{
					m_MirrorLimits.Add(mirror.Name, new StringValue( new StringRange(mirror.Value).Min, mirror.Value ) );
				}
			}
			else
			{
				// Default values
				m_MirrorLimits.Add("FI.TOP.TYPE", new StringValue( "AUTOMATIC", "AUTOMATIC|CY5|50%|CY3|FLUORESCENCE|CY5|50%|CY3|FLUORESCENCE") );
				// The default keys have the mode.option.name shape that GetMirrorTypeKey builds.
				// The second argument is the range string, with its entries separated by '|'.
				m_MirrorLimits.Add("FI.TOP.BEAM", new StringValue("AUTOMATIC", "*|2500|2500|2500|2500|4000|4000|4000|4000") );
				m_MirrorLimits.Add("FI.TOP.WAVELENGTH", new StringValue("300", "300|300|300|300|300|300|300|300") );

				m_MirrorLimits.Add("FI.BOTTOM.TYPE", new StringValue("AUTOMATIC", "AUTOMATIC") );
				m_MirrorLimits.Add("FI.BOTTOM.BEAM", new StringValue("*", "*") );

				m_MirrorLimits.Add("ABS.FIXED.TYPE", new StringValue("AUTOMATIC", "AUTOMATIC") );
				m_MirrorLimits.Add("ABS.FIXED.BEAM", new StringValue("*", "*") );
			}

			// m_sMirror gets one entry per reading setting, each set to "AUTOMATIC". Its length
			// fixes the indexes the mirror commands accept and the MAXINDEX answer.
			m_sMirror = new string[m_iMaxReadingSettings];
			Garlario.At.Common.Arrays.Generic.Utils.Fill(m_sMirror, "AUTOMATIC");
		}
 
		/// <summary>
		/// Processing Command Mirror
		/// </summary>
		/// <param name="param"></param>
		private void ProcessCommandMirrorRange(object param)
		{
			string[] sParamValues;
			GetParams(param, out sParamValues);

			// Zero or one argument is accepted; with none, the range of the
			// SUPPORTED_PARAMETER_TYPE key is answered.
			if (sParamValues.Length > 1)
			{
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
				return;
			}

			// Get parameter type
			string sType = sParamValues.Length > 0 ? sParamValues[0] : SUPPORTED_PARAMETER_TYPE;
			string sName = "";
			string sKeyName = ""; 
			switch(sType)
			{
				// MAXINDEX answers the highest valid mirror index, for example 7 for eight reading
				// settings, without looking at m_MirrorLimits.
				case "MAXINDEX":
					sName = Convert.ToString(m_sMirror.Length-1);
					break;

				case SUPPORTED_PARAMETER_TYPE:
				case "BEAM":
				default:
					// Every other name, including unknown ones, goes through GetMirrorTypeKey, and
					// an empty key means the name is not a mirror attribute.
					sKeyName = GetMirrorTypeKey(sType);
					if (sKeyName.Length == 0) 
					{
						SetErrorAnswer(0, "Wrong parameter name");
						return;
					}
					break;
			}

			// An empty sName marks the key path. The key must exist for the current mode and
			// options, or the attribute is reported as not available in that mode.
			if (sName.Length == 0) 
			{
                StringValue value;
                if (!m_MirrorLimits.TryGetValue(sKeyName, out value))
                {
                    SetErrorAnswer(0, "Not allowed in the used measurement mode.");
                    return;
                }
                sName = value.Range.ToString();
			}
			
			SetAnswer(sName);
            SetStatus(InstrumentStatus.Status.StandyBy);
		}

		/// <summary>
		/// Processing Command Mirror Request
		/// </summary>
		/// <param name="param"></param>
		private void ProcessCommandMirrorRequest(object param)
		{
			string[] sParamValues;
			GetParams(param, out sParamValues);

            // One or two arguments are accepted. The first is an index range, SCAN or a type name;
            // the second, optional one is an attribute name.
            if (sParamValues.Length < 1 || sParamValues.Length > 2)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }

			// Reading the first parameter
			NumRange iRange = new NumRange(0, 0, 0);
			switch(sParamValues[0])
			{
				case "SCAN":
					// SCAN reads index 0 only.
					iRange.Init(0,0,0);
					break;

				case SUPPORTED_PARAMETER_TYPE:
				case "USEDTYPE":
                    string type = GetMirrorTypeKey(SUPPORTED_PARAMETER_TYPE);
                    StringValue value;
                    // While the first slot is still AUTOMATIC, the type query answers the entry at
                    // index 1 of the key's range instead of the stored setting. Otherwise it reads
                    // slot 0, as SCAN does.
                    if (m_sMirror[0] == "AUTOMATIC"
                        && m_MirrorLimits.TryGetValue(type, out value))
                    {
                        SetAnswer(value.Range[1]);
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        return;
                    }
                    iRange.Init(0, 0, 0);
					break;

				default:
                    try
                    {
						iRange = new NumRange(sParamValues[0]);
                        // Both ends of the parsed range must lie between 0 and
                        // m_iMaxReadingSettings − 1, and a parse failure becomes a format error.
                        if (iRange.Min < 0 || iRange.Max > m_iMaxReadingSettings - 1)
                        {
                            SetErrorAnswer(0, "Index out of range");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(0, "Index format error");
                        return;
                    }
                    break;
			}

			// Reading the second parameter optional
            string type2 = sParamValues.Length > 1 ? sParamValues[1] : SUPPORTED_PARAMETER_TYPE;
			string sBuffer = "";
			// The settings from Min to Max inclusive are joined with '|', so Min 1 and Max 3 give
			// three values. An unsupported attribute name fails on the first index, before any
			// answer is sent.
			for (int i = iRange.Min ; i <= iRange.Max ; i++ )
			{
				if (sBuffer.Length > 0)
					sBuffer += "|";
				switch(type2)
				{
					case SUPPORTED_PARAMETER_TYPE:
						sBuffer += m_sMirror[i];
						break;

					default:
						SetErrorAnswer(0, "Wrong parameter name '" + sParamValues[1] + "'");
                        return;
				}
			}
			SetAnswer(sBuffer);
            SetStatus(InstrumentStatus.Status.StandyBy);
		}

		/// <summary>
		/// Process Command Mirror
		/// </summary>
		/// <param name="param"></param>
		private void ProcessCommandMirror(object param)
		{
			string[] sParamValues;
			GetParams(param, out sParamValues);

			if (sParamValues.Length < 1)
			{
				SetErrorAnswer( 3, "Wrong number of parameters.");
				return;
			}


            // For CLEAR this split is not used. The other branches replace it with the split of
            // the second argument, which holds either name=value or a bare value.
            string[] sParam = sParamValues[0].Split('=');

			NumRange iRange = new NumRange(0, 0, 0);
			switch( sParamValues[0] )
			{
				// CLEAR must be the only argument, and it resets all limits and slot values
				// through InitializeMirror.
				case "CLEAR":
                    if (sParamValues.Length != 1)
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for CLEAR.");
                        return;
                    }

					InitializeMirror();
					SetOkAnswer();
					SetStatus(InstrumentStatus.Status.StandyBy);
					return;

				case "SCAN":
					iRange.Init(0, 0, 0);
                    sParam = sParamValues[1].Split('=');
					break;

				default:
                    try
                    {
                        // The index range must fit m_sMirror. Any exception in this block,
                        // including one from reading the second argument, is answered as a format
                        // error.
                        iRange = new NumRange(sParamValues[0]);
                        if (iRange.Min < 0 || iRange.Max > m_iMaxReadingSettings - 1)
                        {
                            SetErrorAnswer(0, "Index out of range");
                            return;
                        }
                        sParam = sParamValues[1].Split('=');

                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(0, "Index format error");
                        return;
                    }
                    break;
			}

			
			// Reading the second parameter optional
            string type;
            string value;
			// A bare value is taken as the SUPPORTED_PARAMETER_TYPE attribute and name=value names
			// the attribute. A value with more than one '=' is rejected.
			if (sParam.Length == 1)
			{
				type = SUPPORTED_PARAMETER_TYPE;
                value = sParam[0];
			}
            else if (sParam.Length == 2)
			{
                type = sParam[0];
                value = sParam[1];
			}
			else
			{
				SetErrorAnswer( 3, "Wrong number of parameters.");
                return;
			}

            try
            {
                for (int i = iRange.Min; i <= iRange.Max; i++)
                {
                    // For each index the key is resolved for the current mode and options and the
                    // value is assigned to its StringValue. Only the SUPPORTED_PARAMETER_TYPE
                    // attribute is stored in m_sMirror; other attribute names answer an error.
                    string keyName = GetMirrorTypeKey(type);
                    if (keyName.Length == 0)
                    {
                        SetErrorAnswer(0, "Wrong parameter");
                        return;
                    }

                    StringValue sValue;
                    if (!m_MirrorLimits.TryGetValue(keyName, out sValue))
                    {
                        SetErrorAnswer(0, "Not allowed in the used measurement mode.");
                        return;
                    }
                    sValue.Value = value;

                    switch (type)
                    {
                        case SUPPORTED_PARAMETER_TYPE:
                            m_sMirror[i] = value;
                            break;

                        default:
                            SetErrorAnswer(0, "Wrong parameter");
                            return;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception inside the loop, such as one raised while assigning the value, is
                // answered as an illegal value.
                SetErrorAnswer(0, "Illegal rvalue for the specified value name.");
                return;
            }
            SetOkAnswer();
			SetStatus(InstrumentStatus.Status.StandyBy);
		}


        private string GetMirrorTypeKey(string mirrorType)
        {
            // The key is built from the read mode, the options if any, and the attribute name. A
            // read mode rendered as FI with option TOP and name BEAM gives "FI.TOP.BEAM", or
            // "FI.BEAM" without options. Any other name gives an empty string.
            string result = "";
            switch (mirrorType)
            {
                case "BEAM":
                case SUPPORTED_PARAMETER_TYPE:
                case "WAVELENGTH":
                    string mode = m_eReadMode.ToString();
                    if (m_sReadModeOptions.Length > 0)
                        mode = mode + "." + m_sReadModeOptions;
                    result = mode + "." + mirrorType;
                    break;
            }
            return result;
        }

		/// <summary>
		/// Process Prepare
		/// </summary>
		/// <param name="param"></param>
        private void ProcessCommandPrepareForLumi(object param)
        {
            // This follows the same flow as the polarization prepare, without the scan-item check,
            // and the REF header announces a 10-byte block.
            Dictionary<string, string> kvlist = (Dictionary<string, string>)param;
            string type;
            if (!kvlist.TryGetValue(SUPPORTED_PARAMETER_TYPE, out type))
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "Wrong preparation type.");
                return;
            }

            m_bMeasurementPrepared = true;

            switch (type)
            {
                case "REF":
                    m_BinaryDataHeader = new BinaryDataHeader();
                    m_BinaryDataHeader.wID = 0x0100;
                    m_BinaryDataHeader.wFlags = 0x0000;
                    m_BinaryDataHeader.bHeaderSize = 0x14;
                    m_BinaryDataHeader.bFiller = 0x00;
                    m_BinaryDataHeader.dwDataSize = 10;
                    m_BinaryDataHeader.dwMaxBlockSize = 0x0a;
                    m_BinaryDataHeader.wDataType = 0x0100;
                    m_BinaryDataHeader.dwTimeout = 4000;
                    byte[] binHeader = m_BinaryDataHeader.ToBinary();

                    SetAnswer(binHeader.Length.ToString() + ",BIN:");
                    SetAnswer(binHeader);
                    break;

                case "NOREF":
                    SetBusyTime(200);
                    SetAnswer(StatusAsString());
                    break;

                default:
                    // unknown parameter value
                    SetErrorAnswer(0, "Wrong parameter.");
                    break;
            }

            // start the thread and return to caller        
            m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandPrepareForLumi));
            m_threadProcessing.Name = "Prepare Simulation Thread";
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(kvlist);
        }
	
		/// <summary>
		/// Process Prepare Execution
		/// </summary>
		/// <param name="param"></param>
		private void ProcessingCommandPrepareForLumi(object param)
		{
			try
			{
				if (param != null)
				{
					// Get parameter values
                    Dictionary<string, string> kvlist = (Dictionary<string, string>)param;
                    string type;
                    if (!kvlist.TryGetValue(SUPPORTED_PARAMETER_TYPE, out type))
                    {
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        SetErrorAnswer(0, "Wrong preparation type.");
                        return;
                    }

					if (type == "REF")
					{
						List<byte> binMeasurementHeader = new List<byte>(8);

						uint wUnit;
						ushort dwActionTime;
						SimulatorTicker.GetTicker(out wUnit, out dwActionTime);

						// The reference signal is 1200, plus 0 to 39 when DataNoising is on.
						uint dwSignalA = 1200; // default reference value

						if (this.DataNoising)
						{
							// Make some noising
							Random random = new Random();
							dwSignalA += (uint)random.Next(40);
						}
						// The appended order wUnit, dwActionTime, dwSignalA gives 4 + 2 + 4 = 10
						// bytes, matching dwDataSize in the REF header.
						binMeasurementHeader.AddRange(BitConverter.GetBytes( Endian.Reverse(wUnit) ) );
						binMeasurementHeader.AddRange(BitConverter.GetBytes( Endian.Reverse(dwActionTime) ) );
						binMeasurementHeader.AddRange(BitConverter.GetBytes( Endian.Reverse(dwSignalA) ) );

						if (IsRealtimeSimulation)
							Thread.Sleep(200);
                        SetAnswer(binMeasurementHeader.Count.ToString() + ",BIN:");
                        SetAnswer(binMeasurementHeader.ToArray());
						SetStatus(InstrumentStatus.Status.StandyBy);
						SetAnswer(StatusAsString());
					}
                    else if (type == "NOREF")
                    {
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        SetAnswer(StatusAsString());
                        if (IsRealtimeSimulation)
                            Thread.Sleep(50);
                    }
                    else
                    {
                        SetErrorAnswer(0, "Wrong parameter.");
                    }
				}
			}
			catch (ThreadInterruptedException eTI)
			{
				SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + eTI.TargetSite);
				SetStatus( InstrumentStatus.Status.StandyBy );
			}
			catch (ThreadAbortException eTA)
			{
				SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + eTA.TargetSite);
				SetStatus( InstrumentStatus.Status.StandyBy );
			}
			catch (Exception e)
			{
				SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + e.TargetSite);
				SetStatus( InstrumentStatus.Status.StandyBy );
			}
		}

		/// <summary>
		/// Process Command Scan
		/// </summary>
		/// <param name="iStart"></param>
		/// <param name="iEnd"></param>
		/// <param name="iSteps"></param>
        private void ProcessCommandScanForLumi(string type, int iStart, int iEnd, int iSteps) 
		{
            // This uses the same color check and framing as the polarization scan, but with a
            // fixed 14-byte block per step and plane.
            int iPlanes = GetNumberOfEmissionColors();
            if (iPlanes <= 0)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "No colors defined for the measurement.");
                return;
            }
            this.m_BinaryDataHeader = new BinaryDataHeader();
            this.m_BinaryDataHeader.wID = 0x0100;
            this.m_BinaryDataHeader.wFlags = 0x0000;
            this.m_BinaryDataHeader.bHeaderSize = 0x14;
            this.m_BinaryDataHeader.bFiller = 0x00;
            // For example, 10 steps and 2 planes give 14 × 20 = 280 bytes.
            this.m_BinaryDataHeader.dwDataSize = (uint)(14 * (iSteps * iPlanes)); // one word for each step with 7 words binary header
            this.m_BinaryDataHeader.dwMaxBlockSize = 0x0e;
            this.m_BinaryDataHeader.wDataType = 0x0111;
            this.m_BinaryDataHeader.dwTimeout = 4000; // in ms
            byte[] binHeader = this.m_BinaryDataHeader.ToBinary();

            SetAnswer(binHeader.Length.ToString() + ",BIN:");
            SetAnswer(binHeader);

            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            dictionary.Add("Start", iStart);
            dictionary.Add("End", iEnd);
            dictionary.Add("Steps", iSteps);

            // The dictionary keys must match the names that ProcessingCommandScanForLumi looks up.
            m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandScanForLumi));
            m_threadProcessing.Name = "Scan Simulation Thread";
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(dictionary);	
		}
    }
}
