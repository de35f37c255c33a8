using System;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Communication.Port;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Instrument.Reader
{
	/// <summary>
	/// Construction, caches and limits of the SunriseMini driver, its reading geometry and the
	/// absorbance calculation.
	/// </summary>
	public partial class SunriseMini
	{
		#region constants

		/// <summary>
		/// Highest index of filter, time and read settings: index 0 is the prepare (reference)
		/// setting, 1..8 the labels of a measurement (8 filter positions).
		/// </summary>
		private const int MAX_SETTING_INDEX = 8;

		/// <summary>
		/// Distance of two channels in plate units (1/1000 mm): the row pitch of a 96-well plate.
		/// </summary>
		private const int DISTANCE_BETWEEN_CHANNELS = 9000;

		/// <summary>
		/// Full scale of the 16-bit converter.
		/// </summary>
		private const int MAX_COUNTS = 65535;

		#endregion

		#region member variables

		private Dictionary<string, string> m_Ranges;
		private string m_sMeasurementMode;
		private int m_iSensorPlateTimeout = 10000;
		private int m_iMovementDefaultTimeOut = 5000;
		private StringRange m_StatusRange;
		private VALIDATIONMODE m_ValidationMode = VALIDATIONMODE.FullValidation;
		private bool m_bPerformPrepareCheck = true;
		private string m_sBackupModulName = string.Empty;

		private int m_iMaxLabels;
		private int m_iMaxRatioLabels = 2; // a measurement and a reference wavelength
		private int m_iNumberOfLabels = 1;

		private Dictionary<string, int> m_Times = new Dictionary<string, int>();
		private Dictionary<string, NumRange> m_TimeRanges = new Dictionary<string, NumRange>();
		private int m_iTimeMaxIndex = MAX_SETTING_INDEX;
		private int m_iTimeLowerBound = -1;
		private int m_iTimeUpperBound = -1;

		private Dictionary<string, int> m_Reads = new Dictionary<string, int>();
		private Dictionary<string, NumRange> m_ReadRanges = new Dictionary<string, NumRange>();
		private int m_iReadsMaxIndex = MAX_SETTING_INDEX;
		private int m_iReadLowerBound = -1;
		private int m_iReadUpperBound = -1;

		private Dictionary<string, StringRange> m_UsageRanges = new Dictionary<string, StringRange>();
		private Dictionary<string, StringRange> m_NameRanges = new Dictionary<string, StringRange>();
		private Dictionary<string, NumRangeCollection> m_WavelengthRanges = new Dictionary<string, NumRangeCollection>();
		private Dictionary<string, NumRangeCollection> m_BandwidthRanges = new Dictionary<string, NumRangeCollection>();
		private Dictionary<string, NumRangeCollection> m_AttenuationRanges = new Dictionary<string, NumRangeCollection>();
		private Dictionary<string, int> m_Wavelengths = new Dictionary<string, int>();
		private Dictionary<string, int> m_Bandwidths = new Dictionary<string, int>();
		private Dictionary<string, int> m_Attenuations = new Dictionary<string, int>();
		private Dictionary<string, string> m_Usages = new Dictionary<string, string>();
		private Dictionary<string, string> m_Names = new Dictionary<string, string>();
		private string m_sSlideType = "";
		private int m_iExcitationMaxIndex = MAX_SETTING_INDEX;

		private Dictionary<string, NumRange> m_ShakingAmplitudeRange = new Dictionary<string, NumRange>();
		private Dictionary<string, NumRange> m_ShakingFrequencyRange = new Dictionary<string, NumRange>();
		private Dictionary<string, NumRange> m_ShakingTimeRange = new Dictionary<string, NumRange>();
		private Dictionary<string, NumRange> m_ShakingModeConstants = new Dictionary<string, NumRange>();
		private Dictionary<string, StringRange> m_ShakingNamesRange = new Dictionary<string, StringRange>();

		private Dictionary<string, LOGICALPOSITION> m_LogicalPosition = new Dictionary<string, LOGICALPOSITION>();
		private Dictionary<string, object> m_MovementSettings = new Dictionary<string, object>();

		#endregion

		#region constructors

		/// <summary>
		/// Driver without port; used to validate detected devices.
		/// </summary>
		public SunriseMini()
			: base()
		{
			InitDriver();
		}

		/// <param name="sArgs">Driver parameters.</param>
		public SunriseMini(string sArgs)
			: base(sArgs)
		{
			InitDriver();
		}

		public SunriseMini(string sArgs, IPortCom attachedPort)
			: base(sArgs, attachedPort)
		{
			InitDriver();
		}

		private void InitDriver()
		{
			RangesInit();
			StatusInit();
			TimingInit();
			FilterInit();
			ReadingInit();
			ResetShakingCache();

			m_StatusRange = new StringRange(new string[] { "ST", "BY", "PA" }, RangeSortMode.Maintain);
			m_RuntimeData = new MeasurementRuntimeData();
			m_CurrentPlatePosition = PlatePosition.Out;
		}

		#endregion

		#region connection

		/// <summary>
		/// Besides the identity of the detected device, a full initialisation asks the status (after
		/// power-up the reader answers the first command with its power-up state only), then reads
		/// the function list (instrument types) and the version; nothing moves.
		/// </summary>
		public override void InitInstrument(DeviceOnPort device, InitInstrumentType initType)
		{
			base.InitInstrument(device, initType);
			if (initType != InitInstrumentType.Minimal)
			{
				GetStatus();
				GetInstrumentType();
				GetInstrumentVersion();
			}
		}

		/// <summary>
		/// Connecting initialises the reader (INIT FORCE, which ends with the plate carrier out).
		/// </summary>
		public override void AttachInstrument(DeviceOnPort device, InitInstrumentType initType)
		{
			InitInstrument(device, initType);
			if (initType != InitInstrumentType.Minimal)
			{
				Init(INITOPTION.Force);
			}
		}

		public override ILogging Logger
		{
			get { return this; }
		}

		#endregion

		#region IReading geometry

		public int GetNumberOfReadingChannels()
		{
			return SunriseAbsorbanceBinaryData.NROFCHANNEL;
		}

		public int GetDistanceBetweenChannels()
		{
			return DISTANCE_BETWEEN_CHANNELS;
		}

		/// <summary>
		/// Channel 1 reads the first row of a column.
		/// </summary>
		public bool InverseReadingDirection
		{
			get { return false; }
		}

		public int GetPreferredChannel()
		{
			return 1;
		}

		/// <summary>
		/// The channels cover the whole plate height at once; no well needs a dedicated channel.
		/// </summary>
		public int GetMaxYPosForFirstChannel()
		{
			return int.MaxValue;
		}

		public bool SupportsVariableBandwidths
		{
			get { return false; }
		}

		/// <summary>
		/// Reference wavelength of fluorescence readings; the reader has none.
		/// </summary>
		public int ReferenceWavelength
		{
			get { return 0; }
		}

		#endregion

		/// <summary>
		/// Reads the filter configuration again after it was changed: drops the cached filter data
		/// and the instrument definitions built from them.
		/// </summary>
		public void InitializeFilters()
		{
			ResetFilterCache();
			InvalidateInstrumentDefinitions();
		}

		#region absorbance calculation

		/// <summary>
		/// Optical density of one channel. The transmission of each count is
		/// T = (count - dark) / (bright - dark), with the dark and bright counts of this channel from
		/// the prepare (reference) of the same label and wavelength, and OD = -log10(T[corr]).
		/// The scan data carry no lamp reference, so the correction factor F[corr] is 1 and
		/// T[corr] is the mean transmission. OD[max] is the density at which the signal is one count
		/// above dark: log10(bright - dark).
		/// Validation (unless switched off): LAMP OVER (bright at full scale), LAMP DROP OUT (bright not
		/// above dark) and SIGNAL OVER (a count at full scale) make the value INVALID; an OD of
		/// OD[max] or more is OVER with RANGE OVER.
		/// </summary>
		private Dictionary<string, object> AbsorbanceScanPacketCalculation(ref int[] counts, ref int[] ticker,
			ushort label, ushort exWavelength, int channel)
		{
			string lx = string.Format(".{0}.{1}", label, exWavelength);
			double dDark = GetReferenceCounts("MeasDark" + lx, channel);
			double dBright = GetReferenceCounts("MeasBright" + lx, channel);
			double dRange = dBright - dDark;

			double dFCorr = 1.0;
			double dODMax = dRange > 1 ? Math.Log10(dRange) : 0.0;

			double[] dTransmissions = new double[counts.Length];
			double dSum = 0.0;
			for (int i = 0; i < counts.Length; i++)
			{
				dTransmissions[i] = dRange > 0 ? (counts[i] - dDark) / dRange : 0.0;
				dSum += dTransmissions[i];
			}
			double dMean = dSum / counts.Length;
			double dStd = 0.0;
			if (counts.Length > 1)
			{
				double dSquares = 0.0;
				foreach (double dTransmission in dTransmissions)
				{
					dSquares += (dTransmission - dMean) * (dTransmission - dMean);
				}
				dStd = Math.Sqrt(dSquares / (counts.Length - 1));
			}
			double dCorrTransmission = dMean * dFCorr;
			double dOD = dCorrTransmission > 0 ? -Math.Log10(dCorrTransmission) : dODMax;

			string sValidation = SIGNALVALIDATION.Valid;
			List<string> details = new List<string>();
			if (m_ValidationMode == VALIDATIONMODE.NoValidation)
			{
				sValidation = SIGNALVALIDATION.NoValidation;
				details.Add(SIGNALVALIDATION.NoValidation);
			}
			else
			{
				if (dBright >= MAX_COUNTS)
				{
					details.Add(SIGNALVALIDATION.LampOver);
				}
				if (dRange <= 0)
				{
					details.Add(SIGNALVALIDATION.LampDropOut);
				}
				if (Array.Exists(counts, count => count >= MAX_COUNTS))
				{
					details.Add(SIGNALVALIDATION.SignalOver);
				}
				if (details.Count > 0)
				{
					sValidation = SIGNALVALIDATION.Invalid;
				}
				else if (dOD >= dODMax)
				{
					sValidation = SIGNALVALIDATION.Over;
					details.Add(SIGNALVALIDATION.RangeOver);
				}
			}

			Dictionary<string, object> measData = new Dictionary<string, object>();
			measData.Add("ABS.SCAN.SIGNAL.CALC.FCORR", dFCorr);
			measData.Add("ABS.SCAN.SIGNAL.CALC.ODMAX", dODMax);
			measData.Add("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION", dCorrTransmission);
			measData.Add("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES", dTransmissions);
			measData.Add("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN", dMean);
			measData.Add("ABS.SCAN.SIGNAL.TRANSMISSION.STD", dStd);
			measData.Add("ABS.SCAN.SIGNAL.OD.VALUE", dOD);
			measData.Add("ABS.SCAN.SIGNAL.VALIDATION", sValidation);
			if (sValidation != SIGNALVALIDATION.Valid)
			{
				measData.Add("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", details.ToArray());
			}
			return measData;
		}

		/// <summary>
		/// Mean over the rows of one channel of the prepare data stored under sKey.
		/// </summary>
		private double GetReferenceCounts(string sKey, int channel)
		{
			object oValue;
			if (!m_RuntimeData.Values.TryGetValue(sKey, out oValue))
			{
				throw InstrumentException.MissingCalculationParameterError("ABS.SCAN", sKey);
			}
			int[] rows = ((int[][])oValue)[channel];
			double dSum = 0.0;
			foreach (int value in rows)
			{
				dSum += value;
			}
			return rows.Length > 0 ? dSum / rows.Length : 0.0;
		}

		#endregion
	}
}
