using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Xml.XPath;
using System.IO.Ports;
using Microsoft.VisualBasic;
using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Common;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;
using log4net;

namespace Garlario.At.Communication.Port.SIM.Common
{
	/// <summary>
	/// Description of CommonSimulator.
	/// </summary>
	public abstract partial class CommonSimulator : ISimulator
	{
        /// <summary>
        /// Defines how the Simulator distinguishes commands.
        /// </summary>
        protected enum CommandMode
        {
            /// <summary>
            /// Waits for Commands between LF and CR without counting bytes
            /// </summary>
            Text,

            /// <summary>
            /// Waits for command and counts transmitted bytes
            /// </summary>
            Binary,

            eStringCommand = Text,
            eBinaryCommand = Binary
        }

        /// <summary>
        /// Each measurement label has a scan item that defines either a measurement, a reference value, or a scan value. In case of a prepare for absorbance measurement the scan item defines a dummy measurement
        /// </summary>
        protected struct AbsorbanceScanItem
        {
            /// <summary>
            /// Integration Time in us
            /// </summary>
            public int iIntegrationTime;

            /// <summary>
            /// Number of sensor readings
            /// </summary>
            public int iNumberOfReads;

            /// <summary>
            /// Excitation wavelength in nm
            /// </summary>
            public int iExWavelength;

            /// <summary>
            /// The excitation filter usage
            /// </summary>
            public String sExFilterUsage;

            /// <summary>
            /// The excitation filter bandwidth
            /// </summary>
            public int iExBandwidth;

            /// <summary>
            /// The zero based number that identifies the measurement label
            /// </summary>
            public int iLabel;

            /// <summary>
            /// The zero based scan position (also referenced to as step) within the label position
            /// </summary>
            public int iLabelStep;
        }

        /// <summary>
        /// Processes the runtime dump message.
        /// </summary>
        /// <param name="decodedBuffer">Data sent to the instrument</param>
        private void ProcessBinaryDataRuntimeDump(byte[] decodedBuffer)
        {
            ////////////////////
            // validate input //
            ////////////////////
            if (m_iDumpCounter + decodedBuffer.Length > m_iDumpLength)
            {
                // The frame would run past the announced dump length. Receiving falls back to
                // normal text mode so that the host can send commands again.
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0, "Illegal dump data length error");
                SetStatus(InstrumentStatus.Status.StandyBy);                
                return;
            }
            // Every frame must match the agreed frame size, including the last one. The total dump
            // length therefore has to be a multiple of m_iDumpDataLength, or the upload can never
            // complete.
            if (decodedBuffer.Length != m_iDumpDataLength)
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer(0, "Binary frame size mismatch error");
                SetStatus(InstrumentStatus.Status.StandyBy);                
                return;
            }

            String sDump;

            sDump = m_sDumpMemory;
            // Only the "RUNTIME" dump name is accepted. Any other name is answered with an error,
            // and the receive and command modes fall back to normal text mode.
            switch (sDump)
            {
                case "RUNTIME":
                    break;

                default:
                    m_eReceiveMode = ReceiveMode.NORMAL;
                    m_CommandMode = CommandMode.Text;
                    SetErrorAnswer(0, "Illegal dump name.");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
            }
            // This copy only runs once both checks above have passed. Those checks keep the frame
            // inside m_iDumpLength, and each frame must be exactly m_iDumpDataLength bytes long.
            Buffer.BlockCopy(decodedBuffer, 0, m_arrRuntimeDumpMemory, m_iDumpCounter, decodedBuffer.Length);
            m_iDumpCounter += decodedBuffer.Length;
            // The dump is complete only when the counter hits the announced length exactly. Only
            // then is the whole buffer handed to SetRuntimeDump.
            if (m_iDumpLength == m_iDumpCounter)
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;

                if (!SetRuntimeDump(m_arrRuntimeDumpMemory))
                {
                    SetErrorAnswer(123, "Illegal dump type");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }
                SetOkAnswer();
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            else
            {
                // The dump is still incomplete here, yet the mode goes back to Text and
                // m_eReceiveMode stays unchanged. The next binary frame keeps adding at
                // m_iDumpCounter, so the counter must not be reset between frames.
                m_CommandMode = CommandMode.Text;
                if (IsRealtimeSimulation)
                {
                    // Simulated transfer delay grows with the frame size: one millisecond for
                    // every 12 bytes, so a 1200 byte frame waits 100 ms. Frames shorter than 12
                    // bytes give no delay.
                    Thread.Sleep(decodedBuffer.Length / 12);
                }
                // The busy counter reports how far the upload has got, in bytes received, and the
                // status answer acknowledges each frame.
                SetBusyCounter(m_iDumpCounter);
                SetAnswer(StatusAsString());
            }
        }

		/// <summary>
		/// Forwards to first InjectorCarrierPosition this Simulator knows
		/// </summary>
		public string InjectorCarrierPlatePos {
			get { 
				// Index 0 is taken to be the plate position and index 1 the operating position.
				// The order of m_sArInjectorCarrierPositions must keep to this.
				return m_sArInjectorCarrierPositions[0];
			}
		}
		
		/// <summary>
		/// Forwards to second InjectorCarrierPosition this simulator knows
		/// </summary>
		public string InjectorCarrierOperatingPos {
			get { 
				return m_sArInjectorCarrierPositions[1]; 
			}
		}  
		
		
		/// <summary>
		/// Holds PlatePositions this Simulator knows
		/// </summary>
		public string[] PlatePositions {
			get {
				return m_sArPlatePositions;
			}
		}
		
		/// <summary>
		/// Holds PlatePosition this Simulator currently uses
		/// </summary>
		public string PlatePosition {
			get {
				return m_sPlatePosition;
			}
			set {
				m_sPlatePosition = value;
			}
		}
		
		/// <summary>
		/// Holds InjectorCarrierPositions this Simulator knows
		/// </summary>
		public string[] InjectorCarrierPositions {
			get {
				return m_sArInjectorCarrierPositions;
			}
		}
		
		/// <summary>
		/// Evaluates InjectorCarrierPositions to check whether passed position is valid<br/>
		/// Passed position is not set if value is not within 
		/// </summary>
		public string InjectorCarrierPosition {
			get {
				return m_sInjectorCarrierPosition;
			}
			set {
				bool found = false;
				foreach (string pos in m_sArInjectorCarrierPositions)
				{
						// Every entry is compared, so a value listed twice still gives the same
						// result.
						if (pos.Equals(value))
						{
						m_sInjectorCarrierPosition = value;
						found = true;
					}
				}
				// An unknown value does not keep the old position. It falls back to the first
				// known position, which is the plate position.
				if (!found) m_sInjectorCarrierPosition = m_sArInjectorCarrierPositions[0];
			}
		}

		/// <summary>
		/// Processes the Sensor Range command
		/// </summary>
		private void ProcessCommandSensorRange(Object param)
		{
			string[] arrParams;

			GetParams(param, out arrParams);
			
			if (arrParams.Length > 1)
			{
				SetErrorAnswer(0, "Wrong number of parameters.");
				return;
			}

			// With no parameter the answer lists the sensor names. With one name it lists the
			// states that sensor can report.
			if (arrParams.Length == 0)
			{
				SetAnswer("PLATEPOS|INJCARRIER");
				return;
			}
			
			if (arrParams.Length == 1) {
				switch (arrParams[0]) {
					case "PLATEPOS":
						SetAnswer("FREE|TAKEN");
						return;

					case "INJCARRIER":
						SetAnswer("OPERATINGPOS|PRIMEPOS");
						return;
						
					default:
						SetErrorAnswer(0, "Wrong parameter.");
						return;
				}				
			}
		}
		
		/// <summary>
		/// Processes the Sensor Request command
		/// </summary>
		private void ProcessCommandSensorRequest(Object param)
		{
			string[] arrParams;

			GetParams(param, out arrParams);
			
			if (arrParams.Length != 1)
			{
				SetErrorAnswer(0, "Wrong number of parameters.");
				return;
			}
			
			switch (arrParams[0]) {
				case "PLATEPOS":
					SetAnswer(m_sPlatePosition);
					return;
					
				case "INJCARRIER":
					SetAnswer(m_sInjectorCarrierPosition);
					return;
					
				default:
					SetErrorAnswer(0, "Wrong parameter.");
					return;
			}
		}
		
		private void InitializeSensors()
		{
		}
		
		/// <summary>
		/// Process the power command.
		/// </summary>
		/// <param Name="param">the power command parameters</param>
		private void ProcessCommandPower(Object param)
		{
			string[] arrParams;

			GetParams(param, out arrParams);
			
			if (arrParams.Length != 1)
			{
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");	
				return;
			}
			
			// While the instrument is powering up, any power command only reports the status and
			// then moves to standby; the parameter is not checked.
			if (IsPowerUp())
			{
				SetAnswer(this.StatusAsString());
				SetStatus(InstrumentStatus.Status.StandyBy);
				return;
			}
				
			switch (arrParams[0].ToUpper())
			{
				case "DOWN":
					SetStatus(InstrumentStatus.Status.PowerDown);
					// No error check
					SetAnswer(this.StatusAsString());
					break;

				case "UP":
					// PowerUp is reported in the answer and then left straight away for StandyBy,
					// so the simulated power up takes no time.
					SetStatus(InstrumentStatus.Status.PowerUp);
					SetAnswer(this.StatusAsString());				
					SetStatus(InstrumentStatus.Status.StandyBy);
					break;
					
				default:
					SetErrorAnswer(0, "Wrong parameter.");	
					break;
			}
		}
		
		protected virtual void InitializeModule()
		{
			// The array index is the module address: 1 to 9 are the measurement modules, 51 to 57
			// the CPU addresses and 257 and 258 the memory areas. m_Moduls must be at least 259
			// entries long.
			m_Moduls[1] = new ModuleSimMono("MEX", "Monochromator EX", "V_1.00_00/2007_MEX", "V_1.00_00/2007_MEX", 1536, 131072, 32768);
			m_Moduls[2] = new ModuleSimMono("MEA", "Measurement Module", "V_1.00_00/2007_MEA", "V_1.00_00/2007_MEA", 0, 0, 0);
			m_Moduls[3] = new ModuleSimFIL("FIL", "Filter Modul", "V_1.00_00/2007_FIL", "V_1.00_00/2007_FIL", 1536, 131072, 32768);
            m_Moduls[4] = new ModuleSimLUM("LUM", "Luminescence", "V_1.00_00/2007_LUM", "V_1.00_00/2007_LUM", 512, 131072, 32768);
            m_Moduls[5] = new ModuleSimHCP("HCP", "CPU Heating", "V_1.00_00/2007_HEA", "V_1.00_00/2007_HEA", 1536, 131072, 32768);
			m_Moduls[6] = new ModuleSim("CUV", "Cuvetten Modul", "V_1.00_00/2007_CUV", "V_1.00_00/2007_CUV", 0, 0, 32768);
			m_Moduls[7] = new ModuleSim("INA", "Injector Channel 1", "V_1.00_00/2007_INA", "V_1.00_00/2007_INA", 0, 0, 32768);
			m_Moduls[8] = new ModuleSim("INB", "Injector Channel 2", "V_1.00_00/2007_INB", "V_1.00_00/2007_INB", 0, 0, 32768);
			m_Moduls[9] = new ModuleSim("FPO", "Polarization", "V_1.00_00/2007_POL", "V_1.00_00/2007_POL", 1536, 131072, 32768);

			//	CPU new addresses
			m_Moduls[51] = new ModuleSim("MAI", "CPU Main Modul", "V_1.00_00/2007_MAI", "V_1.00_00/2007_MAI", 8192, 262144, 32768);
			m_Moduls[52] = new ModuleSim("MTP", "Plate Transport", "V_1.00_00/2007_MTP", "V_1.00_00/2007_MTP", 0, 0, 32768);
			m_Moduls[53] = new ModuleSim("ENC", "Enhanced PMT", "V_1.00_00/2007_PMT", "V_1.00_00/2007_PMT", 0, 0, 0);
			m_Moduls[54] = new ModuleSim("INJ1", "Injector Module Channel 1", "V_1.00_00/2007_PMT", "V_1.00_00/2007_PMT", 0, 0, 0);			
			m_Moduls[55] = new ModuleSim("INJ2", "Injector Module Channel 2", "V_1.00_00/2007_PMT", "V_1.00_00/2007_PMT", 0, 0, 0);
			m_Moduls[56] = new ModuleSim("INJ3", "Injector Module Channel 3", "V_1.00_00/2007_PMT", "V_1.00_00/2007_PMT", 0, 0, 0);
			m_Moduls[57] = new ModuleSim("TCAN", "Heating Module", "V_1.00_00/2008_S3TCAN", "V_1.00_00/2008_S3TCAN", 0, 0, 0);
			
			//	Memory addresses
			m_Moduls[257] = new ModuleSim("EXCORR", "Safire3 Excorr Memory", "V_1.00_00/2007_PMT", "V_1.00_00/2007_PMT", 4096, 0, 0);
			m_Moduls[258] = new ModuleSim("EMCORR", "Safire3 Emcorr Memory", "V_1.00_00/2007_PMT", "V_1.00_00/2007_PMT", 4096, 0, 0);
		}
		
		// find the given module name in list of modules present in the instrument
		public int FindModuleID(String name)
		{
			return GetModuleIDFromName(name);
		}

		// return the module at the given index, or null
		public ModuleSim GetModuleByID(int index)
		{
			// Out of range indexes give null instead of throwing, so HasModule(int) can take any
			// number.
			if (index < 0 || index >= m_Moduls.Length)
			{
				return null;
			}
			return m_Moduls[index];
		}

		// returns the number of modules present
		public int GetNumberOfModules()
		{
			// This is the length of the address array, not the number of modules. Empty addresses
			// are counted too.
			return m_Moduls.Length;
		}

		// find the module where the name matches the given name and return it.
		// if none is found, return null
		public ModuleSim GetModuleByName(String name)
		{
			// Names are compared exactly, with case sensitivity, and the first match by lowest
			// address wins.
			for (int id = 0; id < m_Moduls.Length; id++)
			{
			if (m_Moduls[id] != null && m_Moduls[id].Name == name)
				{
					return m_Moduls[id];
				}
			}
			return null;
		}

		// returns the name of the module with the given index
		// or an empty string
		public String GetModuleNameFromIndex(int index)
		{
			if (index < 0 || index >= m_Moduls.Length)
			{
				return String.Empty;
			}
			if (m_Moduls[index] == null)
			{
				return String.Empty;
			}
			return m_Moduls[index].Name;
		}

		// returns the index of the module with the given name
		// or -1 if none is found
		public int GetModuleIDFromName(String name)
		{
			for (int id = 0; id < m_Moduls.Length; id++)
			{
			if (m_Moduls[id] != null && m_Moduls[id].Name == name)
				{
					return id;
				}
			}
			return -1;
		}

		// return true if a module with that name exists
		public bool HasModule(String name)
		{
			return (GetModuleByName(name) != null);
		}

		// return true if a module with that id exists
		public bool HasModule(int id)
		{
			return (GetModuleByID(id) != null);
		}

        /// <summary>
        /// Populate the binary header for absorbance preparation measurements
        /// </summary>
        /// <param Name="iNumberOfWavelengths"></param>
        protected virtual void CreateBinaryDataHeaderPrepareForAbsorbance(int iNumberOfWavelengths)
        {
            m_BinaryDataHeader = new BinaryDataHeader();
            m_BinaryDataHeader.wID = 0x0100;
            m_BinaryDataHeader.wFlags = 0x0000;
            // The header size field is filled from m_iMaxErrors.
            m_BinaryDataHeader.bHeaderSize = m_iMaxErrors;
            m_BinaryDataHeader.bFiller = 0x00;
            // Each wavelength gives one 22 byte block: 2 bytes label, 2 wavelength, 4 ticker
            // overflows, 2 ticker counter, then six 2 byte values. Three wavelengths give 66
            // bytes. The cast to UInt16 wraps once there are more than 2978 wavelengths.
            m_BinaryDataHeader.dwDataSize = (UInt16)(22 * iNumberOfWavelengths); // 22 = size of one block
            m_BinaryDataHeader.dwMaxBlockSize = 22;
            m_BinaryDataHeader.wDataType = 0x0400;  // 1024 => Ref Datas
            m_BinaryDataHeader.dwTimeout = 4000; // 4 Seconds
        }

        /// <summary>
        /// Processes the Absorbance Prepare command
        /// </summary>
        private void ProcessCommandPrepareForAbsorbance(Object param)
        {
            // A null list means an error answer has already been set, so the command just returns.
            List<AbsorbanceScanItem> scanItems = GetAbsorbanceScanItems();
            if (scanItems == null)
            {
                return;
            }
            Dictionary<string, string> SupportedParameter = (Dictionary<string, string>)param;
            string sType;
            // Retrieve the preparation type
            if (!SupportedParameter.TryGetValue(SUPPORTED_PARAMETER_TYPE, out sType))
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "Wrong preparation type.");
                return;
            }
            // The measurement counts as prepared once the type is present, even if the type value
            // is not recognised.
            m_bMeasurementPrepared = true;
            int iNumberOfWavelengths = scanItems.Count;
            switch (sType)
            {
                case "REF":
                    // always the same size for data header
                    CreateBinaryDataHeaderPrepareForAbsorbance(iNumberOfWavelengths);
                    // REF first sends only the header; the data blocks come later from the
                    // processing thread. The header and the blocks both count the same scan items.
                    byte[] binaryHeaderPrepare = m_BinaryDataHeader.ToBinary();
                    SetAnswer(binaryHeaderPrepare.Length + ",BIN:");
                    SetAnswer(binaryHeaderPrepare);
                    break;

                case "NOREF":
                    // a preparation on the simulator takes 200 ms
                    SetBusyTime(200);
                    SetAnswer(StatusAsString());
                    break;

                default:
                    SetErrorAnswer(0, "Wrong parameter.");
                    break;
            }

            //-----------------------------------------------
            // Start additional thread
            //-----------------------------------------------
            m_threadProcessing = new Thread(ProcessingCommandPrepareForAbsorbance);
            m_threadProcessing.Name = "Prepare Simulation Thread";
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(SupportedParameter);
        }

        /// <summary>
        /// Calculate and return the result for the reference scan
        /// </summary>
        protected virtual void ProcessingCommandPrepareForAbsorbance(Object param)
        {
            try
            {
                //continue only in case of correct parameter format
                if (param != null)
                {
                    Dictionary<string, string> SupportedParameter = (Dictionary<string, string>)param;
                    string sType;

                    // Retrieve the preparation type
                    if (!SupportedParameter.TryGetValue(SUPPORTED_PARAMETER_TYPE, out sType))
                    {
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        SetErrorAnswer(0, "Wrong preparation type.");
                        return;
                    }
                    switch (sType)
                    {
                        case "REF":
                            {
                                List<AbsorbanceScanItem> scanItems = GetAbsorbanceScanItems();

                                // for hold the read results before sending
                                List<byte> byteBuffer = new List<byte>();

                                uint iAMROverflows;
                                ushort iAMRCounter;

                                // The ticker is read only once, so every reference block in this
                                // preparation carries the same timestamp.
                                SimulatorTicker.GetTicker(out iAMROverflows, out iAMRCounter);
                                Random rand = new Random();
                                // result
                                foreach (AbsorbanceScanItem scanItem in scanItems)
                                {
                                    // Every wavelength is sent as its own binary frame, so the
                                    // buffer is emptied before each block.
                                    byteBuffer.Clear();

                                    GeneratePrepareData(ref byteBuffer, iAMROverflows, iAMRCounter, rand, scanItem);

                                    // do the runtime simulation
                                    if (IsRealtimeSimulation)
                                    {
                                        Thread.Sleep(200);
                                    }
                                    SetAnswer(byteBuffer.Count + ",BIN:");
                                    SetAnswer(byteBuffer.ToArray());
                                }
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                SetAnswer(StatusAsString());
                            }
                            break;

                        case "NOREF":
                            {
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                SetAnswer(StatusAsString());
                                // do the runtime simulation
                                if (IsRealtimeSimulation)
                                {
                                    Thread.Sleep(50);
                                }
                            }
                            break;

                        default:
                            SetErrorAnswer(0, "Wrong parameter.");
                            break;
                    }
                }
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
        /// Genrates data for prepare absorbance measurements and adds the simulated results into the given byteBuffer
        /// </summary>
        protected virtual void GeneratePrepareData(ref List<byte> byteBuffer, uint iAMROverflows, ushort iAMRCounter, Random rand, AbsorbanceScanItem scanItem)
        {
            //========================================
            // 1. AddPrelude
            //========================================
            UInt16 prepareLabel = (UInt16)(scanItem.iLabel + 1);
            UInt16 prepareWavelength = (UInt16)scanItem.iExWavelength;
            UInt16 constRef1 = 52;
            // The values depend on the wavelength, so each block can be told apart. At 450 nm the
            // values are 52, 1545 and 40460 for reference, and 52, 1555 and 40450 for data.
            UInt16 constRef2 = (UInt16)(1500 + (prepareWavelength / 10));
            UInt16 constRef3 = (UInt16)(40000 + prepareWavelength + 10);

            UInt16 constData1 = 52;
            UInt16 constData2 = (UInt16)(1510 + (prepareWavelength / 10));
            UInt16 constData3 = (UInt16)(40000 + prepareWavelength);

            // optionally add some noise to those measurements
            if (DataNoising)
            {
                // rand.Next(1) always returns 0, so the first value of each triple gets no noise.
                constRef1 += (UInt16)rand.Next(1);
                constRef2 += (UInt16)rand.Next(10);
                constRef3 += (UInt16)rand.Next(20);

                constData1 += (UInt16)rand.Next(1);
                constData2 += (UInt16)rand.Next(10);
                constData3 += (UInt16)rand.Next(20);
            }

            //one per label, biggest overhead of the data stream
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(prepareLabel)));
            //======================================
            // ScanSize for Prepare is 10 bytes
            //======================================
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(prepareWavelength)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iAMROverflows)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iAMRCounter)));

            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(constRef1)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(constRef2)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(constRef3)));

            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(constData1)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(constData2)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(constData3)));
        }

        /// <summary>
        /// Processes the Absorbance Scan command
        /// </summary>
        protected virtual void ProcessCommandScanForAbsorbance(String type, int iStart, int iEnd, int iSteps)
        {
            int iNumberOfExcitationColors = GetNumberOfExcitationColors();
            // At least one color must be provided.
            if (iNumberOfExcitationColors <= 0)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "No colors defined for the measurement.");
                return;
            }
            int iNumberOfReads = GetNumberOfReads();
            int iMaxNumberOfReads = GetMaxNumberOfLabelReads();
            int iNumberOfWavelengths = GetNumberOfWavelengths();
            int iMaxNumberOfLabelWavelengths = GetMaxNumberOfLabelWavelengths();
            bool fmeasurementIsOnTheFly = (IsOnTheFlyMeasurement() && (iNumberOfWavelengths == 1));

            CreateAbsBinaryHeader(iSteps, iNumberOfReads, iMaxNumberOfReads, iNumberOfWavelengths, fmeasurementIsOnTheFly);

            // set default timeout to 4 seconds for data, timeout from previous commands is overriden before the data is returned
            m_BinaryDataHeader.dwTimeout = 4000; // 4 seconds

            byte[] binaryHeaderScan = m_BinaryDataHeader.ToBinary();
            SetAnswer(binaryHeaderScan.Length + ",BIN:");
            SetAnswer(binaryHeaderScan);

            // prepare the collection of params that will be passed with the instrument operation
            Dictionary<string, object> arrayParam = new Dictionary<string, object>();
            {
                arrayParam.Add("Start", iStart);
                arrayParam.Add("End", iEnd);
                arrayParam.Add("Steps", iSteps);
                arrayParam.Add("Type", type);
            }
            m_threadProcessing = new Thread(ProcessingCommandScanForAbsorbance);
            m_threadProcessing.Name = "Scan Simulation Thread";
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(arrayParam);
        }

        /// <summary>
        /// Add the Binary Header of the answer in Absorbance Simulation
        /// </summary>
        protected virtual void CreateAbsBinaryHeader(int iSteps, int iNumberOfReads, int iMaxNumberOfReads, int iNumberOfWavelengths, Boolean bOnTheFlyMeasurement)
        {
            m_BinaryDataHeader = new BinaryDataHeader();
            m_BinaryDataHeader.wID = 0x0100;
            m_BinaryDataHeader.wFlags = 0x0000;
            m_BinaryDataHeader.bHeaderSize = m_iMaxErrors;
            m_BinaryDataHeader.bFiller = 0x00;

            // Normal mode, per step: 4 bytes of label and wavelength for each wavelength, plus 10
            // bytes for each read. With 2 wavelengths, 3 reads and 5 steps that is (8 + 30) * 5 =
            // 190 bytes.
            if (bOnTheFlyMeasurement == false)
            {
                m_BinaryDataHeader.dwDataSize = (uint)((iNumberOfWavelengths * 4) + (iNumberOfReads * 10)) * (uint)iSteps;
                m_BinaryDataHeader.dwMaxBlockSize = (uint)((iMaxNumberOfReads * 10) + 4);
                m_BinaryDataHeader.wDataType = 0x0410;    // 1040 => Absorbance Datas
            }
            else
            {
                // On the fly there is one 6 byte prelude of count, wavelength and steps, then 10
                // bytes per read and step. With 3 reads and 5 steps that is 6 + 150 = 156 bytes,
                // sent as a single block.
                m_BinaryDataHeader.dwDataSize = (uint)(6 + (iNumberOfReads * 10) * iSteps);
                m_BinaryDataHeader.dwMaxBlockSize = m_BinaryDataHeader.dwDataSize;
                m_BinaryDataHeader.wDataType = 0x0411;    // 1041 => Absorbance On The Fly Datas
            }
        }

        /// <summary>
        /// Processes the Absorbance Scan command
        /// </summary>
        protected virtual void ProcessingCommandScanForAbsorbance(Object param)
        {
            try
            {
                //continue only in case of correct parameter format
                if (param != null)
                {
                    List<AbsorbanceScanItem> scanItems = GetAbsorbanceScanItems();

                    //----------------------------------------------------
                    // Retrieve measurment paraemter from parameter array
                    //----------------------------------------------------
                    Dictionary<string, object> SupportedParameter = (Dictionary<string, object>)param;
                    object oStart = null;
                    object oEnd = null;
                    object oSteps = null;
                    object oType = null;
                    // A missing key only sets an error answer, and the code carries on. The
                    // unboxing below then throws, which the general handler reports as error 500.
                    if (!SupportedParameter.TryGetValue("Start", out oStart)
                            || !SupportedParameter.TryGetValue("End", out oEnd)
                            || !SupportedParameter.TryGetValue("Steps", out oSteps)
                            || !SupportedParameter.TryGetValue("Type", out oType))
                    {
                        SetErrorAnswer(0, "Scan cancelled because internal simulation error.");
                        SetStatus(InstrumentStatus.Status.StandyBy);
                    }
                    // extract the required values from the parameter array
                    int iStart = (int)oStart;
                    int iEnd = (int)oEnd;
                    int iSteps = (int)oSteps;
                    string type = (string)oType;
                    bool fReverse = (iEnd < iStart);

                    // Initialize random function
                    Random rand = new Random();
                    // The on the fly layout needs exactly one wavelength. The header check in
                    // ProcessCommandScanForAbsorbance tests this too, so the two choices of
                    // layout agree.
                    bool fmeasurementIsOnTheFly = (IsOnTheFlyMeasurement() && (GetNumberOfWavelengths() == 1));
                    // start the measurement cycle
                    List<byte> byteBuffer = new List<byte>();
                    //......................
                    // with on the fly number of wavelength always == 1
                    if (fmeasurementIsOnTheFly == true)
                    {
                        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)1)));
                        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)scanItems[0].iExWavelength)));
                        byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)(iSteps))));
                    }
                    for (int i = 0; i < iSteps; i++)
                    {
                        foreach (AbsorbanceScanItem scanItem in scanItems)
                        {
                            UInt16 scanLabel = (UInt16)(scanItem.iLabel + 1);
                            if (fmeasurementIsOnTheFly == false)
                            {
                                byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(scanLabel)));
                                byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)scanItem.iExWavelength)));
                            }
                            // The read count per label is looked up with a one based index, the
                            // same as m_iGain and the settings arrays.
                            for (int iRead = 0; iRead < m_iNumberOfReads[scanItem.iLabel + 1]; iRead++)
                            {

                                //========================================
                                // 1. Get AMR Ticker Value
                                //========================================
                                uint iAMROverflows;
                                ushort iAMRCounter;
                                SimulatorTicker.GetTicker(out iAMROverflows, out iAMRCounter);

                                //========================================
                                // 2. Calculate the result
                                //========================================
                                // normalized (super logical) sensor value
                                double sensorValue = 35000 + scanItem.iExWavelength + scanItem.iLabelStep + Math.Pow(m_iGain[scanItem.iLabel + 1] / 10, 7) / 10;
                                if (type == "Z")
                                {
                                    // In Z mode the step width is the integer quotient of span
                                    // over steps. A span of 100 with 3 steps gives a width of 33.
                                    // iSteps of 0 would throw here, but the loop above never runs
                                    // in that case.
                                    int iWavelength = iEnd - iStart;

                                    // Number of steps
                                    int iNumberStep = iWavelength / iSteps;

                                    // Wavelength
                                    int iWavelenghtStep = iStart + (i * iNumberStep);
                                    int iResultRef = 15000;
                                    int iResultStep = iResultRef - iWavelenghtStep;
                                    double dResult = 0;

                                    // The exponent is an integer division, so this curve changes
                                    // only in coarse steps. A wavelength step of exactly 15000
                                    // divides by zero and ends in the general handler.
                                    if (iResultStep < 0)
                                    {
                                        dResult = 1 - (Math.Exp(-15000 / Math.Abs(15000 - iWavelenghtStep)) * 1.5);
                                    }
                                    else
                                    {
                                        dResult = 1 - Math.Exp(-25000 / Math.Abs(15000 - iWavelenghtStep));
                                    }
                                    sensorValue *= dResult;
                                }

                                // Casting to UInt16 wraps on overflow, and noise can wrap it again
                                // when it is added.
                                UInt16 uiScanValue = (UInt16)sensorValue;
                                UInt16 uiRefScanValue = (UInt16)(40000 + scanItem.iExWavelength);

                                // optionally add some noise to this measurements
                                if (DataNoising)
                                {
                                    uiScanValue = (UInt16)(uiScanValue + rand.Next(100));
                                    uiRefScanValue = (UInt16)(uiRefScanValue + rand.Next(50));
                                }

                                // For a descending scan the row index counts down, but the shown
                                // overload ignores it; only derived classes that override it can
                                // use it.
                                int iRowIndex = i;
                                if (fReverse == true)
                                {
                                    iRowIndex = iSteps - (i + 1);
                                }
                                AddToAbsorbanceByteBuffer(byteBuffer, iAMROverflows, iAMRCounter, uiScanValue, uiRefScanValue, iRowIndex);

                                //========================================
                                // 3. process simmulators timeoued part
                                //========================================
                                // do the runtime simulation -> 10 us wavelength switch + Integration time
                                if (IsRealtimeSimulation)
                                {
                                    // Integration time is in microseconds and becomes milliseconds
                                    // minus 10, never below zero. 50000 us gives a 40 ms sleep.
                                    Thread.Sleep(Math.Max((scanItem.iIntegrationTime / 1000) - 10, 0));
                                }
                            }
                            // In normal mode each wavelength is sent as its own frame. On the fly,
                            // everything is gathered and sent once after the loops.
                            if (fmeasurementIsOnTheFly == false)
                            {
                                // collected data for one color (write to output stream)
                                SetAnswer(byteBuffer.Count + ",BIN:");
                                SetAnswer(byteBuffer.ToArray());
                                byteBuffer.Clear();
                            }
                            // simulate movement to next wavelength of the same color
                            if (IsRealtimeSimulation)
                            {
                                Thread.Sleep(m_iNumberOfReads[scanItem.iLabel + 1] / 10);
                            }
                        }
                    }
                    if (fmeasurementIsOnTheFly == true)
                    {
                        // collected data for one color (write to output stream)
                        SetAnswer(byteBuffer.Count + ",BIN:");
                        SetAnswer(byteBuffer.ToArray());
                        byteBuffer.Clear();
                    }
                    // The counter goes up only when a scan completes; failed scans do not count
                    // it.
                    m_iScanCounter++;
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                }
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
        /// Add the Absorbance scan data to the answer stream
        /// </summary>
        protected virtual void AddToAbsorbanceByteBuffer(List<byte> byteBuffer, uint iTickerOverflows, ushort iTickerCounter, ushort uiScanValue, ushort uiRefScanValue, int iRowIndex)
        {
            AddToAbsorbanceByteBuffer(byteBuffer, iTickerOverflows, iTickerCounter, uiScanValue, uiRefScanValue);
        }

        /// <summary>
        /// Add the Absorbance scan data to the answer stream
        /// </summary>
        protected virtual void AddToAbsorbanceByteBuffer(List<byte> byteBuffer, uint iTickerOverflows, ushort iTickerCounter, ushort uiScanValue, ushort uiRefScanValue)
        {
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iTickerOverflows)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(iTickerCounter)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(uiScanValue)));
            byteBuffer.AddRange(BitConverter.GetBytes(Endian.Reverse(uiRefScanValue)));
        }

        /// <summary>
        /// extracts the scan attributes from the excitation label properties and composes the array of AbsorbanceScanItem for the measurement
        /// </summary>
        /// <returns></returns>
        protected List<AbsorbanceScanItem> GetAbsorbanceScanItems()
        {
            int iNumberOfLabels = m_iLabels.Value;

            int iNumberOfExcitationColors = GetNumberOfExcitationColors();

            // At least one color must be provided.
            if (iNumberOfExcitationColors <= 0)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "No or less colors defined for the measurement.");
                return null;
            }

            // Fewer labels than colors is allowed; only more labels than colors is rejected.
            if (iNumberOfLabels > iNumberOfExcitationColors)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "Number of labels not equal the number of defined label settings.");
                return null;
            }

            List<AbsorbanceScanItem> scanItems = new List<AbsorbanceScanItem>();

            for (int i = 0; i < iNumberOfLabels; i++)
            {
                // Settings are indexed one based by label. Each label expands into Count scan
                // items, spaced Step apart from Min, and a Step of 0 is treated as 1.
                FilterSettings excitationSettings = m_ExcitationSettings[i + 1];
                if (excitationSettings == null)
                {
                    // Unlike the checks above, this path leaves the status unchanged.
                    SetErrorAnswer(0, "Missing excitation setting for label " + i);
                    return null;
                }
                int iStep = excitationSettings.Wavelength.Step != 0 ? excitationSettings.Wavelength.Step : 1;
                int iCnt = excitationSettings.Wavelength.Count;
                int iExWavelength = excitationSettings.Wavelength.Min;
                for (int j = 0; j < iCnt; j++)
                {
                    AbsorbanceScanItem scanItem;
                    scanItem = new AbsorbanceScanItem();
                    iExWavelength = excitationSettings.Wavelength.Min + (j * iStep);
                    scanItem.iLabel = i;
                    scanItem.iLabelStep = j;
                    scanItem.iExWavelength = iExWavelength;
                    scanItem.iExBandwidth = excitationSettings.Bandwidth;
                    scanItem.sExFilterUsage = excitationSettings.Usage;
                    scanItem.iNumberOfReads = m_iNumberOfReads[i + 1];
                    scanItem.iIntegrationTime = m_iIntegrationTime[i + 1];
                    scanItems.Add(scanItem);
                    iExWavelength += iStep;
                }
            }
            return scanItems;
        }

		/// <summary>
		/// Processes the Device Request command
		/// </summary>
		private void ProcessCommandDeviceRequest(Object param)
		{
			string[] arrParams;

			GetParams(param, out arrParams);
			
			if (arrParams.Length != 0)
			{
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");	
				return;
			}
			else {
				SetStatus(InstrumentStatus.Status.Busy);
				SetAnswer(m_sName + "/" + m_sAlias);
				SetStatus(InstrumentStatus.Status.StandyBy);	
			}
		}

		/// <summary>
		/// Processes the Wavelength Range command
		/// </summary>
		private void ProcessCommandWavelengthRange(Object param)
		{
			string[] arrParams;

			GetParams(param, out arrParams);
			
			if (arrParams.Length != 1)
			{
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
				return;
			}
			else {
				SetStatus(InstrumentStatus.Status.Busy);
				// Filter id comes always as 1
				////////////////////
				// validate input //
				////////////////////
				string sPort = arrParams[0].ToUpper();
				// A port name without a trailing digit gets filter id 1 added, so "EX" becomes
				// "EX1".
				if (!Microsoft.VisualBasic.Information.IsNumeric(Strings.Right(sPort, 1)))
				{
					sPort += "1";
				}
				try
				{
					String sPath;
					String sId;
					// An unknown path or id throws, and the catch blocks below turn that into a
					// parameter error. The status still goes back to standby afterwards.
					SplitParameterPath(sPort, 3, out sPath, 0, out sId);
					MeasurementSetting measSetting = m_MeasurementSetttings[sPath];					
					NumRangeValue rangeValue = measSetting.Wavelengths[sId];
					SetAnswer(rangeValue.Range.ToString());
				}
				catch (KeyNotFoundException)
				{
					SetErrorAnswer(0, "Wrong parameter.");
				}
				catch (ArgumentOutOfRangeException)
				{
					SetErrorAnswer(0, "Wrong parameter.");
				}
			}
			// This is reached both after success and after a caught error, so the status is always
			// reset once Busy has been set.
			SetStatus(InstrumentStatus.Status.StandyBy);	
		}

		/// <summary>
		/// Processes the Wavelength Request command
		/// </summary>
		private void ProcessCommandWavelengthRequest(Object param)
		{
			string[] arrParams;

			GetParams(param, out arrParams);
			
			if (arrParams.Length != 1)
			{
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
				return;
			}
			else {
				SetStatus(InstrumentStatus.Status.Busy);
				// Filter id comes always as 1
				////////////////////
				// validate input //
				////////////////////
				string sPort = arrParams[0].ToUpper();
				if (!Microsoft.VisualBasic.Information.IsNumeric(Strings.Right(sPort, 1)))
				{
					sPort += "1";
				}
				try
				{
					String sPath;
					String sId;
					SplitParameterPath(sPort, 3, out sPath, 0, out sId);
					MeasurementSetting measSetting = m_MeasurementSetttings[sPath];					
					NumRangeValue rangeValue = measSetting.Wavelengths[sId];
					SetAnswer(rangeValue.Value.ToString());
				}
				catch (KeyNotFoundException)
				{
					SetErrorAnswer(0, "Wrong parameter.");
				}
				catch (ArgumentOutOfRangeException)
				{
					SetErrorAnswer(0, "Wrong parameter.");
				}
			}
			SetStatus(InstrumentStatus.Status.StandyBy);	
		}
    }

}
