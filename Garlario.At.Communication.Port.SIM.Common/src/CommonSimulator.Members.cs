/*
 * Simulates an instrument port: it holds the simulator's shared state and handles its text and
 * binary commands. The constructor obtains a serial number, builds the module list, fills default
 * measurement settings for FLU.TOP, FLU.BOTTOM, FPO, ABS and LUM, then runs a fixed chain of
 * Initialize calls and finally initializes each module. Incoming bytes go through OnDataIn, which
 * decodes them for the current command mode and passes them on. Handlers reply through SetAnswer,
 * SetOkAnswer or SetErrorAnswer and set the status back to StandyBy. The emission commands share
 * m_EmissionSettings: ProcessCommandEmission writes slots, ProcessCommandEmissionRequest reads one
 * slot, and the luminescence scan reads slots 1 to the colour count.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualBasic;

using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Common.Controls;
using Garlario.At.Instrument;
using Garlario.At.Communication;
using Garlario.At.FileManagement;
using Garlario.At.DocumentManagement;


namespace Garlario.At.Communication.Port.SIM.Common
{
	public abstract partial class CommonSimulator : ISimulator
	{
		#region Handle simulator modules
		/// <summary>
		/// Virtual so a subclass can change the module set. The constructor calls it before any
		/// module is initialized, so an override runs before the derived constructor's own body and
		/// cannot rely on fields that body sets.
		/// </summary>
		protected virtual void CreateSimulatorModuleList()
		{
			// Each module gets this simulator as its owner, and the order of these Add calls is
			// the order in which the constructor later calls Initialize on them.
			m_oSimulatorModules.Add(new SimulatorMovement(this));
			m_oSimulatorModules.Add(new SimulatorFlash(this));
			m_oSimulatorModules.Add(new SimulatorBarcode(this));
			m_oSimulatorModules.Add(new SimulatorAlias(this));
			m_oSimulatorModules.Add(new SimulatorShaking(this));
		}
		#endregion

		#region Simulator Serial Number

		/// <summary>
		/// The finalizer makes the same release call as Release, so the serial number goes back
		/// even if Release is never called. Both calls pass the shared locker by ref.
		/// </summary>
		~CommonSimulator() { SimulatorSerialNumber.ReleaseSerialNumber(m_sSerialNumber, ref this.m_oLocker); }
		// can be used to release the added serial numbers
		// e.g. at the end of the collection initialization
		public void Release() { SimulatorSerialNumber.ReleaseSerialNumber(m_sSerialNumber, ref this.m_oLocker); }

		/// <summary>
		/// Concatenates Port, name, alias and serial with no separator after Port; with name "X",
		/// alias "Simulator" and serial "123", the text after Port reads "X/Simulator -Serial=123".
		/// </summary>
		public string InstrumentInfo { get { return this.Port + m_sName + "/" + this.m_sAlias + " -Serial=" + m_sSerialNumber; } }
		#endregion

		#region Public section

		#region Member
		private string m_sAlias = "Simulator";
		public string Alias
		{
			get { return m_sAlias; }
			set { m_sAlias = value; }
		}
		private string m_sFiltername = "Default";
		/// <summary>
		/// Filter table keyed as "prefix.index", such as "EM.0" or "LUM.2".
		/// ProcessCommandEmissionRange looks keys up in index order from 0 and stops at the first
		/// missing one.
		/// </summary>
		protected Dictionary<string, Filter> m_Filters = new Dictionary<string, Filter>();
		protected string m_sExcitationFilterSlideDescription = "";
		protected string m_sEmissionFilterSlideDescription = "";

		protected Dictionary<string, NumValue> m_Temperature = new Dictionary<string, NumValue>();
		protected Dictionary<string, StringValue> m_Heating = new Dictionary<string, StringValue>();
		protected Dictionary<string, int> m_CurrentTemperature = new Dictionary<string, int>();
		protected Dictionary<string, int> m_EnvironmentTemperature = new Dictionary<string, int>();
		protected Dictionary<string, int> m_StartTemperature = new Dictionary<string, int>();
		protected Dictionary<string, int> m_StartTemperatureTime = new Dictionary<string, int>();

		/// <summary>
		/// The reply text SetOkAnswer sends for success.
		/// </summary>
		private readonly string m_sOK = "+";
		private readonly int m_iTimeout = 8000;
		private NotifyIcon m_notifyIcon = new NotifyIcon();

		private Dictionary<string, string> m_ConfigSettings = new Dictionary<string, string>();

		private int m_iRuntimeDumpBlocksize = 128;
		private byte[] m_arrRuntimeDumpMemory = new byte[300];

		protected int m_iInitDuration = 20000;

		// Excitation filter settings
		protected FilterSettings[] m_ExcitationSettings = new FilterSettings[m_iMaxReadingSettings];
		// Emission filter settings
		protected FilterSettings[] m_EmissionSettings = new FilterSettings[m_iMaxReadingSettings];

		// Labels
		protected NumValue m_iLabels = new NumValue(1, "1~5:1");

		// Reading mode limits
		private string m_sReadModeOptions = "";

		protected RangeDataFactory m_FPDataFactory = new RangeDataFactory();

		string[] m_sArInjectorCarrierPositions = { "PRIMEPOS", "OPERATINGPOS" };
		string[] m_sArPlatePositions = { "FREE", "TAKEN" };

		protected Dictionary<string, Garlario.At.Common.NumValue> m_GainLimits = new Dictionary<string, Garlario.At.Common.NumValue>();
		protected ushort[] m_iGain = new ushort[m_iMaxReadingSettings];
		protected ushort m_iRefGain = 100;

		/// <summary>
		/// Current injector carrier and plate positions start at the first entry of their option
		/// lists above.
		/// </summary>
		string m_sInjectorCarrierPosition = "PRIMEPOS";
		string m_sPlatePosition = "FREE";

		private Dictionary<string, string> m_SimulationSettings = new Dictionary<string, string>();

		/* common simulator class property */
		private Dictionary<string, Garlario.At.Common.NumValue> m_BeamLimits = new Dictionary<string, Garlario.At.Common.NumValue>();

		protected Dictionary<string, Garlario.At.Common.NumValue> m_TimeLimits = new Dictionary<string, Garlario.At.Common.NumValue>();

		protected Dictionary<string, Garlario.At.Common.NumValue> m_PositionLimits = new Dictionary<string, Garlario.At.Common.NumValue>();
		private PositionData[] m_Positions = new PositionData[m_iMaxReadingSettings];

		private Dictionary<string, Garlario.At.Common.StringValue> m_MirrorLimits = new Dictionary<string, Garlario.At.Common.StringValue>();
		private string[] m_sMirror = new string[m_iMaxReadingSettings];

		/* common simulator class parameter  */
		protected ModuleSim[] m_Moduls = new ModuleSim[64 * 4 + 3];

		private InstrumentStatus m_Status = new InstrumentStatus();
		/// <summary>
		/// Default scan direction is UP; the allowed choices are separated by '|'.
		/// </summary>
		private StringValue m_ScanDirection = new StringValue("UP", "UP|DOWN|ALTUP|ALTDOWN");

		protected int[] m_iReadingSpeed = new int[m_iMaxReadingSettings];

		protected int[] m_iNumberOfReads = new int[m_iMaxReadingSettings];

		private Queue<string> m_queueLastErrors = new Queue<string>();
		#endregion

		/// <summary>
		/// The constructor order matters: the serial number and module list come first, then the
		/// per-mode settings and macros, then the Initialize chain, and the module initializers run
		/// last.
		/// </summary>
		public CommonSimulator(string sName, string sProductName, int iInitialSerialNumber)
		{
			m_sName = sName;
			m_sPortType = "CommonSimulator";
			m_sPortDescription = sProductName + " Simulation Port";

			// This call produces the first serial number and increments the file and the counter.
			// If we are still in the middle of collection initialization,
			// we need the 'Release' call to set the counter back
			m_sSerialNumber = SimulatorSerialNumber.GenerateSerialNumber(m_sName, iInitialSerialNumber, ref m_oLocker);

			CreateSimulatorModuleList();

			// Initialize variables
			SetStatus(InstrumentStatus.Status.PowerUp);

			// The timer starts at the current Environment.TickCount and is limited to 0 through
			// Int32.MaxValue in steps of 1.
			m_Timer = new NumValue(Environment.TickCount, "0~" + Int32.MaxValue.ToString() + ":1");
			m_TimerWait = new NumValue(10000, "0~" + Int32.MaxValue.ToString() + ":1");

			// Starting in LUM mode means emission commands use the "LUM" filter prefix until the
			// read mode changes.
			m_eReadMode = READMODE.LUM;
			m_MeasurementSetttings = new MeasurementSettings();
			// The variable is reassigned to a new instance before each further Add; reusing one
			// instance would make all modes share and overwrite the same settings.
			MeasurementSetting setting = new MeasurementSetting();

			setting.Wavelengths = new WavelengthSettings();
			// Each NumRangeValue pairs a default range with the wider range it may move in; here
			// EX1 defaults to 2900~4500 in steps of 50, inside 2010~9010 in steps of 10.
			setting.Wavelengths.Add("EX1", new NumRangeValue("2900~4500:50", "2010~9010:10"));
			setting.Wavelengths.Add("EM1", new NumRangeValue("4200~5800:50", "2020~9020:10"));
			setting.Bandwidths = new BandwidthSettings();
			setting.Bandwidths.Add("EX1", new NumRangeValue(100, "50~200:10"));
			setting.Bandwidths.Add("EM1", new NumRangeValue(100, "50~200:10"));
			setting.Timing = new TimingSetting();
			setting.Timing.MeasIntegrationTime = new NumValue(0, "20~2000:1");
			setting.Timing.LagTime = new NumValue(0, "0~2000:1");
			setting.Timing.FlashTime = new NumValue(0, "0~1000000:1000");
			setting.Timing.ReadDelayTime = new NumValue(0, "0~1000000:1000");
			setting.Timing.DarkIntegrationTime = new NumValue(0, "0~1000000:1000");
			setting.Reading = new ReadingSettings();
			setting.Reading.Numbers = new NumValue(1, "1~1000:1");
			m_MeasurementSetttings.Add("FLU.TOP", setting);
			setting = new MeasurementSetting();
			setting.Wavelengths = new WavelengthSettings();
			setting.Wavelengths.Add("EX1", new NumRangeValue("2900~4500:50", "2010~9010:10"));
			setting.Wavelengths.Add("EM1", new NumRangeValue("4200~5800:50", "2020~9020:10"));
			setting.Bandwidths = new BandwidthSettings();
			setting.Bandwidths.Add("EX1", new NumRangeValue(100, "50~200:10"));
			setting.Bandwidths.Add("EM1", new NumRangeValue(100, "50~200:10"));
			setting.Timing = new TimingSetting();
			setting.Timing.MeasIntegrationTime = new NumValue(0, "20~2000:1");
			setting.Timing.LagTime = new NumValue(0, "0~2000:1");
			setting.Timing.FlashTime = new NumValue(0, "0~1000000:1000");
			setting.Timing.ReadDelayTime = new NumValue(0, "0~1000000:1000");
			setting.Timing.DarkIntegrationTime = new NumValue(0, "0~1000000:1000");
			setting.Reading = new ReadingSettings();
			setting.Reading.Numbers = new NumValue(1, "1~1000:1");
			m_MeasurementSetttings.Add("FLU.BOTTOM", setting);
			setting = new MeasurementSetting();
			setting.Wavelengths = new WavelengthSettings();
			// FPO excitation is a fixed choice list (4700, 5300, 5900 or 6350) rather than a
			// stepped range, and only the emission side gets a bandwidth.
			setting.Wavelengths.Add("EX1", new NumRangeValue("4700", "4700|5300|5900|6350"));
			setting.Wavelengths.Add("EM1", new NumRangeValue("4200~5800:50", "2800~8500:10"));
			setting.Bandwidths = new BandwidthSettings();
			setting.Bandwidths.Add("EM1", new NumRangeValue(100, "50~200:10"));
			setting.Timing = new TimingSetting();
			setting.Timing.ReadDelayTime = new NumValue(0, "0~1000000:1000");
			setting.Reading = new ReadingSettings();
			setting.Reading.Numbers = new NumValue(1, "1~1000:1");
			m_MeasurementSetttings.Add("FPO", setting);
			setting = new MeasurementSetting();
			setting.Wavelengths = new WavelengthSettings();
			// ABS uses a step-0 range, so the default is the single value 2300.
			setting.Wavelengths.Add("EX1", new NumRangeValue("2300~2300:0", "2300~10000:10"));
			setting.Wavelengths.Add("EM1", new NumRangeValue("2300~2300:0", "2300~10000:10"));
			setting.Timing = new TimingSetting();
			setting.Timing.ReadDelayTime = new NumValue(0, "0~1000000:1000");
			setting.Reading = new ReadingSettings();
			setting.Reading.Numbers = new NumValue(1, "1~1000:1");
			m_MeasurementSetttings.Add("ABS", setting);
			setting = new MeasurementSetting();
			setting.Wavelengths = new WavelengthSettings();
			// LUM uses BRET1 and OD1 choice lists instead of EX1/EM1 wavelengths and has no
			// bandwidths.
			setting.Wavelengths.Add("BRET1", new NumRangeValue("0", "0|1|2|3"));
			setting.Wavelengths.Add("OD1", new NumRangeValue("4", "4|5"));
			setting.Timing = new TimingSetting();
			setting.Timing.MeasIntegrationTime = new NumValue(0, "20~2000:1");
			setting.Timing.ReadDelayTime = new NumValue(0, "0~1000000:1000");
			setting.Timing.DarkIntegrationTime = new NumValue(0, "20~2000:1");
			setting.Reading = new ReadingSettings();
			setting.Reading.Numbers = new NumValue(1, "1~1000:1");
			m_MeasurementSetttings.Add("LUM", setting);

			// Three macro lists, each created empty so later code can add entries without null
			// checks.
			m_Macro = new List<string>[3];
			m_Macro[0] = new List<string>();
			m_Macro[1] = new List<string>();
			m_Macro[2] = new List<string>();

			InitializeInjectors();
			InitializeModule();

			// Load configuration
			InitializeConfig();

			// Load Filters
			InitializeFilters();
			InitializeExcitation();
			// InitializeEmission replaces the field-initialized emission array with a fresh empty
			// one of the same size.
			InitializeEmission();
			InitializeTiming();

			InitializeGain();
			InitializePosition();
			InitializeBeam();

			InitializeSensors();
			InitializeTemperature();

			InitializeMirror();

			InitializeRanges();
			InitializeRead();

			// Modules are initialized only after all simulator state above exists, in the order
			// CreateSimulatorModuleList added them.
			foreach (ISimulatorModule module in m_oSimulatorModules) {
				module.Initialize();
			}
		}

		public System.Threading.Thread ThreadProcessing
		{
			get
			{
				return this.m_threadProcessing;
			}
			set
			{
				this.m_threadProcessing = value;
			}
		}

		/// <summary>
		/// Read-only view of RealtimeMode; the luminescence scan checks it to add a 100 ms pause
		/// per record.
		/// </summary>
		public bool IsRealtimeSimulation
		{
			get { return this.RealtimeMode; }
		}

		public void SetOkAnswer()
		{
			this.SetAnswer(m_sOK);
		}

		/// <summary>
		/// The reply gets the $HELP hint appended, but LastError stores only the bare error text.
		/// SetErrorAnswerNoSave sends the same reply and leaves LastError unchanged.
		/// </summary>
		public void SetErrorAnswer(int iNumber, string sText)
		{
			string sError = StatusErrorAsString(iNumber, sText);
			this.SetAnswer(sError + "; use $HELP command help.");
			LastError = sError;
		}

		public void SetErrorAnswerNoSave(int iNumber, string sText)
		{
			string sError = StatusErrorAsString(iNumber, sText);
			this.SetAnswer(sError + "; use $HELP command help.");
		}

		/// <summary>
		/// Splits a dotted path of one to three parts; more parts return false with both outputs
		/// empty. Mode and name are cut to the requested lengths, and a three-part path keeps its
		/// middle part in sMode. Example: "FLU.TOP.GAIN" with lengths 3 and 2 gives sMode "FLU.TOP"
		/// and sName "GA". An empty path yields one empty part and returns true.
		/// </summary>
		public bool SplitParameterPath(string sPath, int iModeLength, out string sMode, int iNameLength, out string sName)
		{
			sMode = "";
			sName = "";
			string sDetails = "";
			string[] sArray;

			sArray = sPath.Split(new char[] { '.' });
			switch (sArray.Length) {
				case 1:
					sMode = sArray[0];
					break;

				case 2:
					sMode = sArray[0];
					sName = sArray[1];
					break;

				case 3:
					sMode = sArray[0];
					sDetails = sArray[1];
					sName = sArray[2];
					break;

				default:
					return false;
			}

			// A length of zero or less, or one longer than the text, means the whole text is kept,
			// so Substring never runs past the end.
			if ((iModeLength <= 0) || (sMode.Length < iModeLength))
				iModeLength = sMode.Length;
			if ((iNameLength <= 0) || (sName.Length < iNameLength))
				iNameLength = sName.Length;
			switch (sArray.Length) {
				case 1:
					sMode = sMode.Substring(0, iModeLength);
					break;

				case 2:
					sMode = sMode.Substring(0, iModeLength);
					sName = sName.Substring(0, iNameLength);
					break;

				case 3:
					sMode = sMode.Substring(0, iModeLength) + "." + sDetails;
					sName = sName.Substring(0, iNameLength);
					break;
			}

			return true;
		}

		/// <summary>
		/// Decodes the bytes as text or as binary, depending on m_CommandMode; any other mode does
		/// nothing. Any exception from decoding or handling becomes an error reply and StandyBy
		/// status. The full count is always returned, so the caller treats all input as consumed.
		/// </summary>
		public virtual int OnDataIn(byte[] buffer, int offset, int count)
		{
			try {
				switch (m_CommandMode) {
					case CommandMode.Text:
						string sBuffer = Decoder.GetString(buffer, offset, count);
						HandleCommand(sBuffer);
						break;

					case CommandMode.Binary:
						byte[] oBuffer = Decoder.GetBytes(buffer, offset, count);
						HandleBinaryCommand(oBuffer);
						break;
				}
			} catch (Exception) {
				SetErrorAnswer(0, "Inner Simulation Exception");
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
			return count;
		}

		/// <summary>
		/// Shows the about box modally and returns the result it closed with.
		/// </summary>
		public virtual System.Windows.Forms.DialogResult ShowAboutDialog()
		{
			System.Windows.Forms.DialogResult returnValue;
			AboutForm oAboutForm = new AboutForm();
			oAboutForm.ShowDialog();
			returnValue = oAboutForm.DialogResult;
			return returnValue;
		}

		/// <summary>
		/// Handlers receive their parameters as an object that must be a string[]. A null becomes
		/// an empty array so callers can test Length, and any other type throws
		/// InvalidCastException.
		/// </summary>
		public void GetParams(object param, out string[] sParams)
		{
			sParams = (string[])param;
			if (sParams == null)
				sParams = new string[0];
		}

		/// <summary>
		/// Always returns Cancel; subclasses override it to show a real dialog.
		/// </summary>
		public virtual System.Windows.Forms.DialogResult ShowSimulatedButtonDialog()
		{
			System.Windows.Forms.DialogResult returnValue = System.Windows.Forms.DialogResult.Cancel;
			return returnValue;
		}
		#endregion

		#region Port simulator services
		/// <summary>
		/// The injector, button, FI-increase and gain-reset services default to supported;
		/// subclasses override them to switch a service off.
		/// </summary>
		public virtual bool ProvideInjectorSim()
		{
			return true;
		}

		public virtual bool ProvideButtonSim()
		{
			return true;
		}

		public virtual bool ProvideFIIncreaseSim()
		{
			return true;
		}

		public virtual bool ProvideGainResetSim()
		{
			return true;
		}

		/// <summary>
		/// FI, ABS, LUM and FP simulation default to unsupported until a subclass overrides these.
		/// </summary>
		public virtual bool ProvideFISim()
		{
			return false;
		}

		public virtual bool ProvideABSSim()
		{
			return false;
		}

		public virtual bool ProvideLUMSim()
		{
			return false;
		}

		public virtual bool ProvideFPSim()
		{
			return false;
		}
		#endregion

		#region Reader specific commands
		/// <summary>
		/// Resets every emission slot to null; both the constructor and the CLEAR command use it.
		/// </summary>
		private void InitializeEmission()
		{
			m_EmissionSettings = new FilterSettings[m_iMaxReadingSettings];
		}

		/// <summary>
		/// Takes exactly one parameter. MAXINDEX answers the highest slot index (array length minus
		/// one) and returns without setting a status, while DESCRIPTION and the supported-type
		/// query also set StandyBy. Any other word names a filter field to list.
		/// </summary>
		protected virtual void ProcessCommandEmissionRange(object param)
		{
			string[] sParams;
			string sReturn = null;

			this.GetParams(param, out sParams);
			if (sParams.Length != 1) {
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
				return;
			}

			if (sParams[0].CompareTo("MAXINDEX") == 0) {
				this.SetAnswer((m_EmissionSettings.Length - 1).ToString());
				return;
			}

			if (sParams[0].Equals("DESCRIPTION")) {
				sReturn = m_sEmissionFilterSlideDescription;
				SetAnswer(sReturn);
				SetStatus(InstrumentStatus.Status.StandyBy);
				return;
			}

			if (sParams[0].Equals(SUPPORTED_PARAMETER_TYPE)) {
				sReturn = "EM";
				SetAnswer(sReturn);
				SetStatus(InstrumentStatus.Status.StandyBy);
				return;
			}

			string sPath;
			// The filter key prefix depends on the read mode: LUM uses "LUM", while FI, FP and ABS
			// share "EM". Other modes are rejected before any lookup.
			switch (m_eReadMode) {
				case READMODE.LUM:
					sPath = "LUM";
					break;
				case READMODE.FI:
				case READMODE.FP:
				case READMODE.ABS:
					sPath = "EM";
					break;
				default:
					SetErrorAnswer(0, "Unknown ranges for the current measurement mode.");
					return;
			}

			string key;
			int iIndex;
			// Collects the requested field of each filter at indices 0, 1, 2 and so on, joined
			// with '|'. If "EM.0" has bandwidth 100 and "EM.1" has 200, BANDWIDTH answers
			// "100|200". The loop stops at the first missing key, so if no filter exists even an
			// unknown field name gets an empty reply instead of an error.
			for (iIndex = 0; iIndex < m_Filters.Count; iIndex++) {
				string sReturnString;
				key = string.Format("{0}.{1}", sPath, iIndex);
				Filter filter;
				if (!m_Filters.TryGetValue(key, out filter))
					break;
				sReturnString = "";
				switch (sParams[0]) {
					case "WAVELENGTH":
						sReturnString = filter.Wavelength.ToString();
						break;
					case "BANDWIDTH":
						sReturnString = filter.Bandwidth.ToString();
						break;
					case "ATTENUATION":
						sReturnString = filter.Attenuation.ToString();
						break;
					case "USAGE":
						sReturnString = filter.Usage.Value;
						break;
					case "NAME":
						sReturnString = filter.Name;
						break;
					case "MAXDATE":
						sReturnString = filter.MaxDate.Value.ToString();
						break;
					case "MAXREADS":
						sReturnString = filter.MaxReads.Value.ToString();
						break;
					case "ORDERNUMBER":
						sReturnString = filter.OrderNumber;
						break;
					case "BATCHNUMBER":
						sReturnString = filter.BatchNumber;
						break;
					default:
						sReturnString = null;
						break;
				}

				if (sReturnString == null) {
					SetErrorAnswer(0, "Unknown data type requested.");
					return;
				}

				if (sReturn == null) {
					sReturn = sReturnString;
				} else {
					sReturn += "|" + sReturnString;
				}
			}

			if (sReturn == null) {
				sReturn = "";
			}
			SetAnswer(sReturn);
			SetStatus(InstrumentStatus.Status.StandyBy);
		}

		/// <summary>
		/// Accepts no parameter, which means slot 0, or one numeric slot index. The slot must be
		/// inside the array and already set.
		/// </summary>
		private void ProcessCommandEmissionRequest(object param)
		{
			string[] sParams;
			string sReturn = null;

			this.GetParams(param, out sParams);
			if (sParams.Length >= 1) {
				if (!Information.IsNumeric(sParams[0])) {
					SetErrorAnswer(CErrors.BAD_PARAM, "Parameter is not supported.");
					return;
				}
				if (sParams.Length > 1) {
					SetErrorAnswer(CErrors.BAD_PARAM, "Parameters are supported.");
					return;
				}
			}

			// read index number
			int iIndex;
			if (sParams.Length == 1) {
				try {
					iIndex = Convert.ToInt32(sParams[0]);
					if ((iIndex < 0) || (iIndex > m_EmissionSettings.Length - 1) || (m_EmissionSettings[iIndex] == null)) {
						SetErrorAnswer(0, "Index out of range");
						return;
					}
				} catch (Exception) {
					SetErrorAnswer(0, "Index format error");
					return;
				}
			} else {
				iIndex = 0;
				if (m_EmissionSettings[iIndex] == null) {
					SetErrorAnswer(0, "Index out of range");
					return;
				}
			}

			FilterSettings setting = m_EmissionSettings[iIndex];
			// A step of 0 marks a fixed filter, whose reply is usage, wavelength minimum,
			// bandwidth and attenuation. A scan setting replies with its wavelength range text and
			// bandwidth.
			if (setting.Wavelength.Step == 0) {
				sReturn = string.Format("{0},{1},{2},{3}", setting.Usage, setting.Wavelength.Min, setting.Bandwidth, setting.Attenuation);
			} else {
				sReturn = string.Format("{0},{1}", setting.Wavelength.ToString(), setting.Bandwidth);
			}

			SetAnswer(sReturn);
			SetStatus(InstrumentStatus.Status.StandyBy);
		}

		/// <summary>
		/// The first parameter selects CLEAR, SCAN or a slot index range for a fixed filter. Every
		/// successful branch replies "+" and sets StandyBy.
		/// </summary>
		private void ProcessCommandEmission(object param)
		{
			string[] sParams;
			int iIndexStart;
			string sUsage;
			int iBandwidth;
			int iAttenuation;

			this.GetParams(param, out sParams);
			if (sParams.Length == 0) {
				SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
				return;
			}

			switch (sParams[0]) {
				// clear settings
				case "CLEAR":
					// check count of settings
					if (sParams.Length != 1) {
						SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for CLEAR.");
						return;
					}
					InitializeEmission();
					break;

				// set setting for scan
				case "SCAN":
					// check count of settings
					if (sParams.Length != 3) {
						SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for SCAN.");
						return;
					}

					// Scan settings get the usage UNDEF.
					sUsage = "UNDEF";

					// read wavelength range
					NumRange scanRange;
					try {
						scanRange = new NumRange(sParams[1]);
					} catch (Exception) {
						SetErrorAnswer(0, "Wavelength format error");
						return;
					}

					// read bandwidth
					try {
						iBandwidth = Convert.ToInt32(sParams[2]);
					} catch (Exception) {
						SetErrorAnswer(0, "Bandwidth format error");
						return;
					}

					iIndexStart = 0;
					// SCAN drops all earlier settings and fills only slot 0, with a filter index
					// of 0.
					m_EmissionSettings = new FilterSettings[m_iMaxReadingSettings];

					// set all filters settings
					m_EmissionSettings[0] = new FilterSettings(scanRange.Min, scanRange.Max, scanRange.Step, iBandwidth, iIndexStart, sUsage);
					break;

				// set setting for fixed filter
				default:
					// The fixed form takes exactly five parameters: slot range, usage, wavelength
					// range, bandwidth and attenuation.
					if (sParams.Length != 5) {
						SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for FIXED.");
						return;
					}

					// read index range
					NumRange numRange;
					try {
						numRange = new NumRange(sParams[0]);
						// Only the range ends are checked against the array; the step of the index
						// range is ignored when the slots are filled below.
						if ((numRange.Min < 0) || (numRange.Max > m_EmissionSettings.Length - 1)) {
							SetErrorAnswer(0, "Index out of range");
							return;
						}
					} catch (Exception) {
						SetErrorAnswer(0, "Index format error");
						return;
					}

					// read usage
					try {
						sUsage = sParams[1];
					} catch (Exception) {
						SetErrorAnswer(0, "Usage format error");
						return;
					}

					// read wavelength range
					NumRange wavelengthRange;
					try {
						wavelengthRange = new NumRange(sParams[2]);
					} catch (Exception) {
						SetErrorAnswer(0, "Wavelength format error");
						return;
					}

					// read bandwidth
					try {
						iBandwidth = Convert.ToInt32(sParams[3]);
					} catch (Exception) {
						SetErrorAnswer(0, "Bandwidth format error");
						return;
					}

					// read attenuation
					iAttenuation = 0;
					if (sParams.Length >= 5) {
						try {
							iAttenuation = Convert.ToInt32(sParams[4]);
						} catch (Exception) {
							SetErrorAnswer(0, "Attenuation format error");
							return;
						}
					}

					string sKeyWaveLength;
					switch (m_eReadMode) {
						case READMODE.LUM:
							sKeyWaveLength = "LUM";
							break;
						case READMODE.FI:
						case READMODE.FP:
						case READMODE.ABS:
							sKeyWaveLength = "EM";
							break;
						default:
							SetErrorAnswer(0, "Unknown ranges for the current measurement mode.");
							return;
					}

					// In LUM mode the settings must match a known filter. In the other modes the
					// settings are stored even when the lookup finds no filter and returns a
					// negative index.
					int iFilterIndex = this.GetFilterIndex(sKeyWaveLength, wavelengthRange.ToString(), iBandwidth, iAttenuation, sUsage);
					if ((m_eReadMode == READMODE.LUM) && (iFilterIndex < 0)) {
						SetErrorAnswer(0, "Illegal EM filter settings.");
						return;
					}

					// set all filters settings
					int iIndex = numRange.Min;
					do {
						m_EmissionSettings[iIndex] = new FilterSettings(iFilterIndex, wavelengthRange.ToString(), iBandwidth, iAttenuation, sUsage);
						iIndex++;
					} while (iIndex <= numRange.Max);
					break;
			}

			SetOkAnswer();
			SetStatus(InstrumentStatus.Status.StandyBy);
		}

		/// <summary>
		/// Expects a Dictionary&lt;string, int&gt; with Start, End and Steps; a null parameter
		/// sends no reply. For each step and each label it sends one binary record built from
		/// emission slot label+1: label number, filter, ticks, tick fraction and value. Each field
		/// passes through Endian.Reverse, giving 2+2+4+2+4 = 14 bytes announced as "14,BIN:".
		/// </summary>
		private void ProcessingCommandScanForLumi(object param)
		{
			try {
				if (param != null) {
					Dictionary<string, int> scanParams = (Dictionary<string, int>)param;
					int iColors = GetNumberOfEmissionColors();
					if (iColors <= 0) {
						SetStatus(InstrumentStatus.Status.StandyBy);
						SetErrorAnswer(0, "No colors defined for the measurement.");
						return;
					}

					int iStart = 0;
					int iEnd = 0;
					int iSteps = 0;
					if (!scanParams.TryGetValue("Start", out iStart) || !scanParams.TryGetValue("End", out iEnd) || !scanParams.TryGetValue("Steps", out iSteps)) {
						SetErrorAnswer(0, "Scan cancelled because internal simulation error.");
						SetStatus(InstrumentStatus.Status.StandyBy);
					}

					List<byte> data = new List<byte>(10);
					Random random = new Random();
					for (int iStep = 0; iStep < iSteps; iStep++) {
						for (ushort iLabel = 0; iLabel < iColors; iLabel++) {
							FilterSettings setting = m_EmissionSettings[iLabel + 1];
							if (setting == null) {
								SetErrorAnswer(0, "Missing emission setting for label " + iLabel.ToString());
								return;
							}

							ushort iFilter = (ushort)setting.FilterIndex;
							// For AUTOMATIC usage the filter is picked at random: random.Next(30)
							// gives 0 to 29, so with m_iMaxErrors at 3 about one record in ten
							// reports filter 2 and the rest report 3.
							if (setting.Usage == "AUTOMATIC") {
								if (random.Next(30) < m_iMaxErrors)
									iFilter = 2;
								else
									iFilter = 3;
							}

							data.Clear();
							data.AddRange(BitConverter.GetBytes(Endian.Reverse((ushort)(iLabel + 1))));
							data.AddRange(BitConverter.GetBytes(Endian.Reverse(iFilter)));

							uint iTicks;
							ushort iTicksFraction;
							SimulatorTicker.GetTicker(out iTicks, out iTicksFraction);

							// Builds the value from step, scan counter and label: step 12, counter
							// 7 and label 1 give 100000 + 20000 + 7000 + 1 = 127001. Noise adds 0
							// to 199.
							int iValue = 100000 + 10000 * (iStep % 10) + 1000 * (m_iScanCounter % 10) + iLabel;
							if (DataNoising)
								iValue += random.Next(200);

							data.AddRange(BitConverter.GetBytes(Endian.Reverse(iTicks)));
							data.AddRange(BitConverter.GetBytes(Endian.Reverse(iTicksFraction)));
							data.AddRange(BitConverter.GetBytes(Endian.Reverse(iValue)));

							// In realtime mode each record is paced by 100 ms; Sleep(0) lets other
							// threads run between records.
							if (IsRealtimeSimulation)
								Thread.Sleep(100);

							SetAnswer(data.Count.ToString() + ",BIN:");
							SetAnswer(data.ToArray());
							Thread.Sleep(0);
						}
					}

					// The counter rises only after a complete scan, so the next scan's values
					// differ in the thousands digit; the final status line follows StandyBy.
					m_iScanCounter++;
					SetStatus(InstrumentStatus.Status.StandyBy);
					SetAnswer(StatusAsString());
				}
			} catch (ThreadInterruptedException e) {
				SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + e.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			} catch (ThreadAbortException e) {
				SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + e.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			} catch (Exception e) {
				SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + e.TargetSite);
				SetStatus(InstrumentStatus.Status.StandyBy);
			}
		}
		#endregion

		#region Decoder and Encoder
		/// <summary>
		/// OnDataIn uses Decoder to turn incoming bytes into text or a byte array for the command
		/// mode.
		/// </summary>
		protected IDecoding Decoder = new RDNetDecoding();
		protected IEncoding Encoder = new RDNetEncoding();
		#endregion

		#region Logging
		protected CommunicationLogging m_oLogging = new CommunicationLogging("SIM");
		#endregion

		#region SimulatorModules
		/// <summary>
		/// The field initializer runs before the constructor body, so the list exists when the
		/// constructor calls CreateSimulatorModuleList.
		/// </summary>
		protected List<ISimulatorModule> m_oSimulatorModules = new List<ISimulatorModule>();
		#endregion

		/// <summary>
		/// Rebuilds the model's memory list with one entry per filled module slot, labelled by slot
		/// index; modules in slots 0 and 5 give "Module 0" and "Module 5". Each module's Memory is
		/// cast to string.
		/// </summary>
		private void WriteModelMemory(SimulatorModel oModel)
		{
			int iModel = 0;
			oModel.Memorys.Clear();
			foreach (ModuleSim simModul in m_Moduls) {
				if (simModul != null) {
					SimulatorModel.Memory memory = new SimulatorModel.Memory("Module " + iModel, (string)simModul.Memory, simModul.Name);
					oModel.Memorys.Add(memory);
				}
				iModel++;
			}
		}
	}
}
