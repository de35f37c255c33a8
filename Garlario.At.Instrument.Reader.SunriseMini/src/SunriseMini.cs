/*
 * Drives one microplate reader over a command link: range queries, a plate-position sensor query
 * and absorbance data packets are handled here, while the barcode, calibration, gain, reference
 * gain, injector, polarization and slow-mode interfaces answer every call with an exception. Range
 * lookups pass from GetNumRange or GetStringRange into GetRange, which caches replies in a
 * dictionary keyed by the current measurement mode, type and option, and sends a #RANGES command
 * only on a cache miss. Absorbance prepare packets are read as raw bytes and parsed. Their data is
 * reshaped into per-channel arrays under ABS.PREPARE.* keys and also stored as reference data in
 * m_RuntimeData, which SetMeasurementMode replaces with a fresh instance. Scan packets are read
 * and type-checked by HandleAbsorbanceScanPacket, then CalculateScanData runs a per-channel
 * calculation and gathers its results under ABS.SCAN.* keys. Range and sensor traffic is
 * serialized through lock(SyncRoot).
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security;

using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;

namespace Garlario.At.Instrument.Reader
{
	/// <summary>
	///   The specific module for the SunriseMini, F50 or F50
	/// </summary>
	/// 
	public partial class SunriseMini : ReaderCommon, IRanges,
		IMeasurement, ISensor, IBarcode, ICalibration,
		IGain, IRefGain, IInjector, IPolarization, ISlowMode,
		IStatus, IInformation, IChecking, IService, IPark, ITiming, IMovementReader,
		IMovement, IExcitation, IShaking, IReading, IReader, ILogging
	{
		#region constants

		public const int EX_CALIBRATION_WAVELENGTHS = 801;
		public const int EM_CALIBRATION_WAVELENGTHS = 801;
		public const int EX_CALIBRATION_NORMFACTOR = 1;
		public const int EM_CALIBRATION_NORMFACTOR = 1;

		private const string STR_PRODUCTNAME = "infinite F50";

		#endregion

		#region member variables

		private byte[] m_arrBackupMemory;

		/// <summary>
		/// Per-measurement store that HandleAbsorbancePreparePacket adds reference data to.
		/// SetMeasurementMode swaps in a new empty instance, which is what allows the same label
		/// and wavelength keys to be added again.
		/// </summary>
		private MeasurementRuntimeData m_RuntimeData;
		private int m_iCurrentCycle; // current measured cycle
		private StringRange m_ShakingModeRange; // range of shaking modes
		private string m_sShakingMode;
		private int m_iShakingTime;
		private int m_iShakingFrequency;
		private int m_iShakingAmplitude;

		private Definition m_Definition;

		private byte m_nSequenceNumber;

		private LoggingCommon m_oLoggerRef;

		private int m_nNumberOfScanCommands;
		private PlatePosition m_CurrentPlatePosition;

		#endregion

		#region properties

		/// <summary>
		/// It returns the reader interface.
		/// </summary>
		public override IRanges Ranges
		{
			// Returns this instance, so range queries made through the base-class property land on
			// GetNumRange and GetStringRange below.
			get
			{
				return this;
			}
		}

		#endregion

		#region IRanges - implementation

		/// <summary>
		/// Replaces the range cache with a new empty dictionary. AddToRangesCache and
		/// SearchInRangesCache dereference m_Ranges, so the cache must exist before the first range
		/// query.
		/// </summary>
		private void RangesInit()
		{
			m_Ranges = new Dictionary<string, string>();
		}

		/// <summary>
		/// Empties the cache in place, so every range is fetched from the instrument again on its
		/// next request.
		/// </summary>
		public void ClearRanges()
		{
			m_Ranges.Clear();
		}

		#endregion

		/// <summary>
		///    The method returns the numeric range for the specified type and option.
		/// </summary>
		/// <param name="sType">Lower case. Type.</param>
		/// <param name="sOption">Upper case. Option.</param>
		/// <returns>Numeric range. For example: mini=200:variable_increment; maxi=800:100:1:u:n; step 1,0 nm</returns>
		public NumRange GetNumRange(string sType, string sOption)
		{
			// Locking here and again inside GetRange is allowed because a Monitor lock is
			// re-entrant for the thread that already holds it. The returned string is parsed by
			// the NumRange constructor, as in the documented example with mini, maxi and step
			// parts.
			lock (SyncRoot)
			{
				string sRange = GetRange(sType, sOption);
				NumRange oRange = new NumRange(sRange);
				return oRange;
			}
		}

		/// <summary>
		///    The method returns the string range for the specified type and option.
		/// </summary>
		/// <param name="sType">Lower case. Type.</param>
		/// <param name="sOption">Upper case. Option.</param>
		/// <returns>String range. For example: MiddleWest:MiddleEast:MiddleNorth</returns>
		public StringRange GetStringRange(string sType, string sOption)
		{
			// Same path as GetNumRange, but the cached or fetched string is parsed as a list of
			// names, such as MiddleWest:MiddleEast:MiddleNorth.
			lock (SyncRoot)
			{
				string sRange = GetRange(sType, sOption);
				StringRange oRange = new StringRange(sRange);
				return oRange;
			}
		}

		/// <summary>
		///    The method returns the range as string for the specified type and option.
		/// </summary>
		/// <param name="sType">Lower case. Type.</param>
		/// <param name="sOption">Upper case. Option.</param>
		/// <returns>For example: 200:1:variable_increment</returns>
		private string GetRange(string sType, string sOption)
		{
			string sRange;
			lock (SyncRoot)
			{
				// The mode is read inside the lock so that the cache key and any reply fetched for
				// it belong to the same mode. Ranges fetched under one mode are therefore never
				// served under another.
				string sMeasurementMode = m_sMeasurementMode;
				// Example: mode "ABS", type "wavelength" and option "EXCITATION" give the key
				// "ABS/wavelength.EXCITATION". On a miss, the command sent is "#RANGES
				// wavelength,EXCITATION".
				string sRangeName = string.Format("{0}/{1}.{2}", sMeasurementMode, sType, sOption);
				if (SearchInRangesCache(sRangeName, out sRange))
				{
					// Returning from inside the lock releases it. A cached reply costs no
					// instrument round trip.
					return sRange;
				}
				string sCmd = string.Format("#RANGES {0},{1}", sType, sOption);
				sRange = SendCommand(sCmd, m_iDefaultTimeout);

				Error oResult;
				// A failed reply is handed to ThrowDeviceException together with the command text
				// before anything is cached.
				if (IsInstrumentFailed(sRange, out oResult))
				{
					ThrowDeviceException(sCmd, oResult);
				}
				// Dictionary.Add throws on a duplicate key. That cannot happen on this path
				// because the miss was checked under the same lock, and GetRange is the only
				// caller.
				AddToRangesCache(sRangeName, sRange);
			}
			return sRange;
		}

		private void AddToRangesCache(string sRangeName, string value)
		{
			m_Ranges.Add(sRangeName, value);
		}

		private bool SearchInRangesCache(string sRangeName, out string value)
		{
			// TryGetValue overwrites this empty-string default and leaves null on a miss. Callers
			// use value only when true is returned.
			value = "";
			if (m_Ranges.TryGetValue(sRangeName, out value))
			{
				return true;
			}
			return false;
		}

		// binary absorbance prepare packet
		public Dictionary<string, object> HandleAbsorbancePreparePacket(int iPacketSize, int iTimeout)
		{
			// Exactly iPacketSize bytes are read from the connection before parsing, so the size
			// must match what the instrument announced for this packet.
			byte[] binData = new byte[iPacketSize];
			ReceiveBinary(ref binData, 0, binData.Length, iTimeout);

			Dictionary<string, object> absPacketData = new Dictionary<string, object>();
			SunriseAbsorbancePrepareDataPacket absPacket = SunriseAbsorbancePrepareDataPacket.CreateFromBinary(binData);

			// get debug info
			AbsorbanceDataItem.ConvertTickerDelegate convertTicker = SunriseMiniTicker.ToMilliSeconds;
			// The debug text is built only when info logging is enabled, to avoid formatting every
			// packet.
			if (Logging.Log.IsInfoEnabled)
			{
				string sDebugInfo = SunriseAbsorbancePrepareDataPacket.GetDebugDescription(absPacket, "\r\n", convertTicker);
				Logging.Info(sDebugInfo);
			}

			// retreive data
			int iNrOfChannel = SunriseAbsorbanceBinaryData.NROFCHANNEL;
			// Each data item is one row, and each of its measGain, measDark and measBright arrays
			// must hold at least NROFCHANNEL entries, otherwise the copy below throws
			// IndexOutOfRangeException.
			int iNrOfRows = absPacket.dataItems.Length;

			int[][] absMeasGain = new int[iNrOfChannel][];
			int[][] absMeasDark = new int[iNrOfChannel][];
			int[][] absMeasBright = new int[iNrOfChannel][];
			int[] ticker = new int[iNrOfChannel];

			int channel;
			for (channel = 0; channel < iNrOfChannel; channel++)
			{
				absMeasGain[channel] = new int[iNrOfRows];
				absMeasDark[channel] = new int[iNrOfRows];
				absMeasBright[channel] = new int[iNrOfRows];
			}
			// Transposes row-major items into channel-major arrays. For example, with 2 channels
			// and 3 rows, absMeasDark[1][2] is dataItems[2].measDark[1].
			for (channel = 0; channel < iNrOfChannel; channel++)
			{
				for (int i = 0; i < iNrOfRows; i++)
				{
					absMeasGain[channel][i] = absPacket.dataItems[i].measGain[channel];
					absMeasDark[channel][i] = absPacket.dataItems[i].measDark[channel];
					absMeasBright[channel][i] = absPacket.dataItems[i].measBright[channel];
					// Overwritten on every row, so after the loop each channel holds the time of
					// the last row. Because the value depends only on the item, all channels get
					// the same time. With zero rows every entry stays 0.
					ticker[channel] = SunriseMiniTicker.ToMilliSeconds(absPacket.dataItems[i].tickerOverflows, absPacket.dataItems[i].tickerCounter);
				}
			}

			// set absorbance measurement header
			absPacketData.Add("ABS.PREPARE.HEADER.MULTICHANNEL", iNrOfChannel);
			// Instrument name and serial are joined with a slash, giving a single "name/serial"
			// string.
			absPacketData.Add("ABS.PREPARE.HEADER.INSTRUMENT", GetInstrumentName() + "/" + GetInstrumentSerial());
			absPacketData.Add("ABS.PREPARE.HEADER.LABEL", (int)absPacket.labelNumber);
			absPacketData.Add("ABS.PREPARE.HEADER.EXFILTER", (int)absPacket.exWavelength);

			absPacketData.Add("ABS.PREPARE.MEASGAIN.COUNTS", absMeasGain);
			absPacketData.Add("ABS.PREPARE.MEASDARK.COUNTS", absMeasDark);
			absPacketData.Add("ABS.PREPARE.MEASBRIGHT.COUNTS", absMeasBright);
			absPacketData.Add("ABS.PREPARE.TICKER", ticker);

			// save absorbance reference data
			string lx = string.Format(".{0}.{1}", absPacket.labelNumber, absPacket.exWavelength);
			// Dictionary.Add rejects duplicates, so a second prepare packet with the same label
			// and wavelength throws ArgumentException unless SetMeasurementMode has replaced
			// m_RuntimeData in between.
			m_RuntimeData.Values.Add("ABS.Prepare.RefData.At" + lx, DateTime.Now);
			m_RuntimeData.Values.Add("ExFilter" + lx, absPacket.exWavelength);
			m_RuntimeData.Values.Add("MeasGain" + lx, absMeasGain);
			m_RuntimeData.Values.Add("MeasDark" + lx, absMeasDark);
			m_RuntimeData.Values.Add("MeasBright" + lx, absMeasBright);

			return absPacketData;
		}

		// binary absorbance scan packet
		private SunriseAbsorbanceMultiDataPacket HandleAbsorbanceScanPacket
			(int iPacket, int iPacketSize, BinaryDataHeader binaryHeader)
		{
			// The receive timeout comes from the binary header rather than from a caller-supplied
			// value.
			int iTimeout = (int)binaryHeader.dwTimeout;
			byte[] receivedData = new byte[iPacketSize];
			// The bytes are read before the data type is checked, so a rejected packet has still
			// been taken off the connection.
			ReceiveBinary(ref receivedData, 0, receivedData.Length, iTimeout);

			AbsorbanceDataItem.ConvertTickerDelegate convertTicker = SunriseMiniTicker.ToMilliSeconds;

			SunriseAbsorbanceMultiDataPacket multiDataPacket;
			// Only data type 1041 is parsed. Any other type raises a binary-format
			// InstrumentException whose message shows the type in hex; for example, 1042 appears
			// as 412.
			if (binaryHeader.wDataType == 1041)
			{
				multiDataPacket = new SunriseAbsorbanceMultiDataPacket();
				multiDataPacket.FromBinary(receivedData);
				if (Logging.Log.IsInfoEnabled)
				{
					string sDebugInfo = SunriseAbsorbanceMultiDataPacket.GetDebugDescription(multiDataPacket, "\r\n", convertTicker);
					Logging.Info(sDebugInfo);
				}
			}
			else
			{
				string sError = string.Format("Illegal binaryHeader.wDataType = {0:X}", binaryHeader.wDataType);
				throw InstrumentException.ReturnedBinaryDataFormatError(sError);
			}

			return multiDataPacket;
		}

		// add absorbance scan signal data
		private Dictionary<string, object> CalculateScanData(SunriseAbsorbanceMultiDataPacket multiDataPacket)
		{
			Dictionary<string, object> absPacketData = new Dictionary<string, object>();

			// set debug info
			absPacketData.Add("ABS.SCAN.HEADER.INSTRUMENT", GetInstrumentName() + "/" + GetInstrumentSerial());
			absPacketData.Add("ABS.SCAN.HEADER.LABEL", (int)multiDataPacket.LabelNumber);
			absPacketData.Add("ABS.SCAN.HEADER.EXFILTER", (int)multiDataPacket.ExWavelength);
			int nrOfPackets = multiDataPacket.NumberOfPackets;
			absPacketData.Add("ABS.SCAN.HEADER.MULTIPACKETS", nrOfPackets);
			// The channel count is taken from the first item only. An empty DataItems throws here,
			// and every later item is assumed to have at least this many channels.
			int nrOfChannels = multiDataPacket.DataItems[0].measCounts.Length;
			absPacketData.Add("ABS.SCAN.HEADER.MULTICHANNEL", nrOfChannels);

			// calculate
			int iNrOfRows = 1;
			int[][][] intens = new int[nrOfPackets][][];
			int[][][] intensTimes = new int[nrOfPackets][][];
			double[][] fCorr = new double[nrOfPackets][];
			double[][] odMax = new double[nrOfPackets][];
			double[][] corrTrans = new double[nrOfPackets][];
			double[][][] transValues = new double[nrOfPackets][][];
			double[][] transMean = new double[nrOfPackets][];
			double[][] transStd = new double[nrOfPackets][];
			double[][] oD = new double[nrOfPackets][];
			string[][] validation = new string[nrOfPackets][];
			string[][][] valDetails = new string[nrOfPackets][][];

			bool bAddValDetails = false;
			// DataItems is indexed by packet number, so it must contain at least NumberOfPackets
			// items.
			for (int index = 0; index < nrOfPackets; index++)
			{
				intens[index] = new int[nrOfChannels][];
				intensTimes[index] = new int[nrOfChannels][];
				fCorr[index] = new double[nrOfChannels];
				odMax[index] = new double[nrOfChannels];
				corrTrans[index] = new double[nrOfChannels];
				transValues[index] = new double[nrOfChannels][];
				transMean[index] = new double[nrOfChannels];
				transStd[index] = new double[nrOfChannels];
				oD[index] = new double[nrOfChannels];
				validation[index] = new string[nrOfChannels];
				valDetails[index] = new string[nrOfChannels][];

				for (int channel = 0; channel < nrOfChannels; channel++)
				{
					int[] meascounts = new int[iNrOfRows];
					int[] measticker = new int[iNrOfRows];
					for (int row = 0; row < iNrOfRows; row++)
					{
						meascounts[row] = multiDataPacket.DataItems[index].measCounts[channel];
						measticker[row] = SunriseMiniTicker.ToMilliSeconds(
							multiDataPacket.DataItems[index].tickerOverflows,
							multiDataPacket.DataItems[index].tickerCounter);
					}

					// Calculations for ABOOK functions
					Dictionary<string, object> measData =
						AbsorbanceScanPacketCalculation(ref meascounts, ref measticker, multiDataPacket.LabelNumber,
														multiDataPacket.ExWavelength, channel);

					intens[index][channel] = meascounts;
					intensTimes[index][channel] = measticker;

					// Each result key must be present with exactly this type. A missing key throws
					// KeyNotFoundException and a different type throws InvalidCastException.
					double _fCorr = (double)measData["ABS.SCAN.SIGNAL.CALC.FCORR"];
					double _odMax = (double)measData["ABS.SCAN.SIGNAL.CALC.ODMAX"];
					double _corrTrans = (double)measData["ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION"];
					double[] _transValues = (double[])measData["ABS.SCAN.SIGNAL.TRANSMISSION.VALUES"];
					double _transMean = (double)measData["ABS.SCAN.SIGNAL.TRANSMISSION.MEAN"];
					double _transStd = (double)measData["ABS.SCAN.SIGNAL.TRANSMISSION.STD"];
					double _oD = (double)measData["ABS.SCAN.SIGNAL.OD.VALUE"];

					fCorr[index][channel] = _fCorr;
					odMax[index][channel] = _odMax;
					corrTrans[index][channel] = _corrTrans;
					transValues[index][channel] = _transValues;
					transMean[index][channel] = _transMean;
					transStd[index][channel] = _transStd;
					oD[index][channel] = _oD;

					validation[index][channel] = (string)measData["ABS.SCAN.SIGNAL.VALIDATION"];
					// Ordinal, case-sensitive comparison. Only the exact string "VALID" counts as
					// valid; any other status copies the details array the calculation returned.
					if (validation[index][channel] != "VALID")
					{
						string[] valDetail = (string[])measData["ABS.SCAN.SIGNAL.VALIDATION.DETAILS"];
						valDetails[index][channel] = valDetail;
						bAddValDetails = true;
					}
					else
					{
						// Valid channels still get a one-element array, so the details grid has no
						// null holes when it is published.
						valDetails[index][channel] = new string[] { "VALID" };
					}
				}
			}

			absPacketData.Add("ABS.SCAN.SIGNAL.MEAS.COUNTS", intens);
			absPacketData.Add("ABS.SCAN.SIGNAL.TICKER", intensTimes);
			absPacketData.Add("ABS.SCAN.SIGNAL.CALC.FCORR", fCorr);
			absPacketData.Add("ABS.SCAN.SIGNAL.CALC.ODMAX", odMax);
			absPacketData.Add("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION", corrTrans);
			absPacketData.Add("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES", transValues);
			absPacketData.Add("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN", transMean);
			absPacketData.Add("ABS.SCAN.SIGNAL.TRANSMISSION.STD", transStd);
			absPacketData.Add("ABS.SCAN.SIGNAL.OD.VALUE", oD);
			absPacketData.Add("ABS.SCAN.SIGNAL.VALIDATION", validation);
			// The details grid is published only when at least one channel of one packet is
			// invalid. For example, with 3 packets of 2 channels and one invalid channel, it holds
			// five {"VALID"} entries and one details array. Consumers must check for the key's
			// presence.
			if (bAddValDetails)
			{
				absPacketData.Add("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", valDetails);
			}

			return absPacketData;
		}

		/// <summary>
		/// Retrieves the Sunrise Mini specific ISensor interface.
		/// </summary>
		public override ISensor Sensor
		{
			// Returns this instance, so sensor calls through the base-class property reach
			// CheckPlate.
			get
			{
				return this;
			}
		}

		public string CheckPlate()
		{
			string sPlateCheckStatus = string.Empty;

			lock (SyncRoot)
			{
				sPlateCheckStatus = "";
				// string.Format with no arguments returns the text unchanged.
				string sCmd = string.Format(@"?SENSOR PLATEPOS");
				// The reply is returned as the instrument sent it, with no IsInstrumentFailed
				// check as in GetRange, so callers receive any error reply as plain text.
				sPlateCheckStatus = SendCommand(sCmd, m_iSensorPlateTimeout);
			}

			return sPlateCheckStatus;
		}

		public void SetMeasurementMode(string mode, string options)
		{
			// Drops all reference data stored by earlier prepare packets. The m_sMeasurementMode
			// field used by GetRange for its cache keys is not changed here.
			m_RuntimeData = new MeasurementRuntimeData();
		}

		/// <summary>
		/// Read a barcode.
		/// </summary>
		/// <param name="sType">Barcode reader.</param>
		/// <returns>Barcode string.</returns>
		string IBarcode.GetBarcode(string sType)
		{
			// Explicit interface members are reachable only through an IBarcode reference. Every
			// call ends in a plain Exception instead of a barcode string.
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Reads a barcode.
		/// </summary>
		/// <param name="sType">Barcode Reader.</param>
		/// <returns>Barcode.</returns>
		string IBarcode.ReadBarcode(string sType)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Every ICalibration member from here on, including the property getter, throws
		/// System.Exception with an F50 message instead of returning a value or changing state.
		/// </summary>
		double ICalibration.CalibrateEmission(double uncalibratedValue, int iEmWavelength, int iEmBandwidth)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double ICalibration.CalibrateExcitation(double uncalibratedValue, int iExWavelength, int iExBandwidth)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double ICalibration.CalibrateExcitationEmission(double uncalibratedValue, int iExWavelength, int iExBandwidth, int iEmWavelength, int iEmBandwidth)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		/// <summary>
		/// The exception is raised on reading the property, so even listing calibration types fails
		/// for this reader.
		/// </summary>
		StringRange ICalibration.CalibrationTypeRange
		{
			get { throw new Exception("The method or operation is not implemented for F50."); }
		}

		void ICalibration.ClearCalibrationTypes()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double ICalibration.GetEmissionCalibration(int iEmWavelength, int iEmBandwidth)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double ICalibration.GetExcitationCalibration(int iExWavelength, int iExBandwidth)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double ICalibration.GetExcitationEmissionCalibration(int iExWavelength, int iExBandwidth, int iEmWavelength, int iEmBandwidth)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string ICalibration.GetMeasurementCalibrationType(int iFrom)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string ICalibration.GetMeasurementCalibrationType()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string[] ICalibration.GetMeasurementCalibrationTypes(int iFrom, int iTo)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void ICalibration.SetMeasurementCalibrationType(int iFrom, string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void ICalibration.SetMeasurementCalibrationType(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void ICalibration.SetMeasurementCalibrationTypes(int iFrom, int iTo, string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void ICalibration.SetMeasurementCalibrationTypes(int iFrom, string[] sTypes)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		/// <summary>
		/// All IGain members here, both the single-index and range overloads, throw
		/// System.Exception. Gain values can therefore be neither read nor set through this
		/// interface.
		/// </summary>
		void IGain.ClearGains()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IGain.GetMeasurementGain(int iFrom, string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IGain.GetMeasurementGain(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IGain.GetMeasurementGainRange(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int[] IGain.GetMeasurementGains(int iFrom, int iTo, string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IGain.GetPrepareGain(int iFrom, string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IGain.GetPrepareGain(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IGain.GetPrepareGainRange(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int[] IGain.GetPrepareGains(int iFrom, int iTo, string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetMeasurementGain(int iFrom, string sType, int iGain)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetMeasurementGain(string sType, int iGain)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetMeasurementGains(int iFrom, int iTo, string sType, int iGain)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetMeasurementGains(int iFrom, string sType, int[] iGains)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetPrepareGain(string sType, int iGain)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetPrepareGains(int iFrom, int iTo, string sType, int iGain)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IGain.SetPrepareGains(int iFrom, string sType, int[] iGains)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		/// <summary>
		/// The reference gain getter, range query and setter throw the same plain Exception as the
		/// gain members.
		/// </summary>
		int IRefGain.GetReferenceGain(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IRefGain.GetReferenceGainRange(string sType)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IRefGain.SetReferenceGain(string sType, int iGain)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		/// <summary>
		/// All IInjector members throw on use, including property getters such as this one and
		/// IsScanTAllowed. The dispensing and wash methods never reach the data handler passed to
		/// them.
		/// </summary>
		string IInjector.AllWellChannelCombinations
		{
			get { throw new Exception("The method or operation is not implemented for F50."); }
		}

		bool IInjector.AreInjectorsSupportedForThisWellDiameter(int iWellDiameter)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string IInjector.CombinableChannelsForSelectedWellSize(int iWellDiameter)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.DispenseWell(string sChannels, string sVolume, string sSpeed, string sRefillSpeeds, string sRefillVolumes, string sMode, InjectionType type, IHandleInjectionData dataHandler)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.EmptyWasteTube()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string IInjector.ExclusiveChannelsForSelectedWellSize(int iWellSize)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		StringRange IInjector.GetAvailableChannels(string sInjectorName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetBackflushSpeedRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetBackflushVolumeRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string IInjector.GetCurrentWasteTubeValues()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetDispenseSpeedRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetDispenseVolumeRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		StringRange IInjector.GetInjectorNames()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		string IInjector.GetIsChannelPrimed(string sChannelNumber)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetPrimeSpeedRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetPrimeVolumeRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetRefillSpeedRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetRefillVolumeRange(string sChannelName)
		{
			// This member alone throws NotImplementedException rather than a plain Exception. A
			// handler that catches only NotImplementedException sees this one, while the other
			// stubs need catch (Exception).
			throw new NotImplementedException("The method or operation is not implemented for F50");
		}

		NumRange IInjector.GetRinseSpeedRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange IInjector.GetRinseVolumeRange(string sChannelName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		bool IInjector.InitDispenseWell(string sChannels, string sVolume, string sSpeed, string sRefillSpeeds, string sRefillVolumes, string sMode, InjectionType type)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		bool IInjector.InitInjectors()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IInjector.InjectedVolume(string sInjectorName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		bool IInjector.IsScanTAllowed
		{
			get { throw new Exception("The method or operation is not implemented for F50."); }
		}

		string IInjector.JoinedInjector(string sChannel)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IInjector.MaxVolumeBeforeRefill(string sInjectorName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		int IInjector.PistonVolume(string sInjectorName)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.Refill(string sChannels, string sVolume, string sSpeed, IHandleInjectionData dataHandler)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.ShowInjectorControlDialog(IWin32Window parent)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.backflushLiquidsFromInjector(string sChannels, string sSpeeds, string sVolumes, string sRefillSpeeds)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.primeInjector(string sChannels, string sSpeed, string sVolumes, string sRefillSpeeds, string sRefillVolumes)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IInjector.washInjector(string sChannels, string sSpeeds, string sVolumes, string sRefillSpeeds)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		/// <summary>
		/// Every IPolarization member, including the G-factor calculations and the
		/// SupportsFPFiltersEx and SupportsOneLabelOnly getters, throws System.Exception.
		/// Polarization results cannot be produced through this reader.
		/// </summary>
		double IPolarization.CalculateGFactor(int[] rawPar, int[] rawPerp, int[] rawBlankPar, int[] rawBlankPerp, int iPolValue)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		Dictionary<string, object> IPolarization.CalculatePolarization(Dictionary<string, object> measData1, Dictionary<string, object> measData2)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double IPolarization.GetGFactor()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double IPolarization.GetParallelBlank()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		double IPolarization.GetPerpendicularBlank()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		bool IPolarization.LoadRecommendedGFactor(Dictionary<string, string> keyDictionary, out double factor, out Dictionary<string, string> addInfo)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IPolarization.SaveGFactor(Dictionary<string, string> keyDictionary, double factor, DateTime calculatedAt, Dictionary<string, string> addInfo)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IPolarization.SetGFactor(double factor)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IPolarization.SetParallelBlank(double value)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		void IPolarization.SetPerpendicularBlank(double value)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		/// <summary>
		/// Reading either capability flag throws rather than returning false, so callers cannot
		/// probe these polarization features without catching.
		/// </summary>
		bool IPolarization.SupportsFPFiltersEx
		{
			get { throw new Exception("The method or operation is not implemented for F50."); }
		}

		bool IPolarization.SupportsOneLabelOnly
		{
			get { throw new Exception("The method or operation is not implemented for F50."); }
		}

		/// <summary>
		/// All three ISlowMode members throw, including HasSlowModeOption. Asking whether the
		/// option exists raises an exception rather than returning false.
		/// </summary>
		bool ISlowMode.GetSlowMode()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		NumRange ISlowMode.GetSlowModeDistance(string sMode)
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}

		bool ISlowMode.HasSlowModeOption()
		{
			throw new Exception("The method or operation is not implemented for F50.");
		}
	}
}
