/*
 * Translates the instrument's measurement message stream into calls on an IMeasurementDataOutput
 * sink and into progress callbacks. A McsManager fills a synchronized queue, and a QueueProcessor
 * reads it and calls back into ScriptStarted, MeasurementStarted, ProcessActivityNotification and
 * WellDataArrived. These callbacks keep the current measurement section in a
 * MeasurementDataProviderImpl and turn cycles, labels, actions and well values into section,
 * cycle, action and cell calls on the sink, routing each well value by kind (FP, well kinetic,
 * absorbance with reference, multiple reads, scan, cuvette) after its tick times are normalized.
 * Callers set MeasurementDataOutput, call Init or InitWithSettings, then StartListening, and end
 * with StopListening, which finishes the section and releases the queue, sink and provider. Most
 * state is kept in shared fields that the callbacks change and FinishMeasurements resets.
 */
namespace Garlario.At.XFluor.Connect
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Threading;
	using Garlario.At.Measurement.Grid;
	using Garlario.At.Measurement.Common;
	using Garlario.At.Common.Results;
	using Garlario.At.Common;
	using Garlario.At.DocumentManagement;
	using Garlario.At.DocumentManagement.Reader;
	using Garlario.At.XFluor.Core;

	using Garlario.At.Common.MathLib.Statistic;

	/// <summary>
	/// Summary description for ResultOutput.
	/// </summary>
	public partial class ResultOutput
	{
		/// <summary>
		/// Synchronized wrapper over the message queue; McsManager is handed it as MsgQueue and
		/// QueueProcessor reads from it. StartListening clears it, UpdateProgress reads its length
		/// for throttling, and StopListening clears it and sets it to null.
		/// </summary>
		private System.Collections.Queue m_oQueue;
		/// <summary>
		/// Message source for the queue; StopListening disposes it and sets it to null, so
		/// listening on one instance only works once.
		/// </summary>
		private McsManager m_oMcs;
		/// <summary>
		/// Identifier shared by the McsManager and QueueProcessor built in the constructor.
		/// </summary>
		private Guid m_oGuid;
		/// <summary>
		/// Reader definitions used for the heating check and passed to every action proxy and
		/// MeasurementSectionImpl created here.
		/// </summary>
		private GarlarioReaderDefinition m_oReaderDefinitions;
		/// <summary>
		/// Holds the measurement sections that GetActualMeasurement returns; Init and
		/// InitWithSettings replace it, and StopListening sets it to null.
		/// </summary>
		private MeasurementDataProviderImpl m_oMeasurementDataProvider;
		/// <summary>
		/// Output sink; it must be set before any Init call and before messages arrive, because
		/// every callback path calls it without a null check.
		/// </summary>
		private IMeasurementDataOutput m_oMeasurementDataOutput;
		/// <summary>
		/// Outcome of the last Init attempt, returned by CheckExcel, Init and InitWithSettings.
		/// </summary>
		private bool m_bOutputUsable;
		/// <summary>
		/// Current kinetic cycle number, 0 outside a kinetic run; set by the cycle-start handlers
		/// and reset to 0 by FinishMeasurements. Progress reports show cycle 1 while it is 0.
		/// </summary>
		private int m_nCurrentCycle;
		/// <summary>
		/// Raw tick of the latest well data (first TimeArray entry, taken in ProcessWellData);
		/// cycle times are this value minus a saved start tick.
		/// </summary>
		private int m_nCycleTicker;
		/// <summary>
		/// Tick of the first reading in a well-kinetic run; HandleWellKineticData reports CycleTime
		/// as a later reading's tick minus this.
		/// </summary>
		private int m_nWellTickerStart;
		/// <summary>
		/// Timestamp of the last ACTION_MEASUREMENT_FINISHED; used as section end time, and in
		/// cuvette mode only stored until StopCuvette uses it.
		/// </summary>
		private DateTime m_oEndTime;
		/// <summary>
		/// Temperature from the last cycle or label start; written into cycle temperature and into
		/// well temperature cells.
		/// </summary>
		private int m_nCurrentTemperature;
		/// <summary>
		/// Set by ProcessPrepareData; ProcessPendingActivities sends m_nGainValue to the sink
		/// before the next well value and clears it.
		/// </summary>
		private bool m_bUpdateGainPending;
		private int	m_nGainValue;
		/// <summary>
		/// True when the reader's function list reports the plate heating function; passed to every
		/// MeasurementSectionImpl and provider created here.
		/// </summary>
		private bool m_bHasHeating;
		private bool m_bSimulation;
		/// <summary>
		/// Set when a well-kinetic section starts in cycle 1; while set, a new cycle 1 neither ends
		/// the previous section nor starts a new one. FinishMeasurements clears it.
		/// </summary>
		private bool m_bWellKineticStarted;
		/// <summary>
		/// Whether HandleWellKineticData may still send cycle start times for readings of the same
		/// well; ProcessMultiChannelWellData sets it again after each packet.
		/// </summary>
		private bool m_bUpdateWellKineticTime;
		/// <summary>
		/// One-shot flag armed at cycle, label or measurement start; UpdateCycleTimeAndTemperature
		/// sends cycle time and temperature only while it is set and always clears it.
		/// </summary>
		private bool m_bUpdateKineticTime;
		/// <summary>
		/// Set when the reference half of an absorbance-with-reference label first arrives;
		/// HandleAbsorbanceWithReferenceData turns it into one kinetic time update.
		/// </summary>
		private bool m_bUpdateKineticTimeAbsorbanceDualwave;
		/// <summary>
		/// Counts UpdateProgress calls; used to report only every tenth value while the queue is
		/// backed up.
		/// </summary>
		private int m_nCounter;
		/// <summary>
		/// Progress callback; UpdateProgressData skips it while null.
		/// </summary>
		private QueueProcessor.UpdateData m_oUpdateData;
		/// <summary>
		/// Last cell sent; well-kinetic handling compares wells against it, PostProcess reads its
		/// label id, and FinishMeasurements sets it to null.
		/// </summary>
		private MeasurementCellImpl m_oLastMeasurementCell;
		private QueueProcessor m_oQueueProcessor;
		/// <summary>
		/// True between ACTION_CUVETTE_START and ACTION_CUVETTE_END; switches cycle, section,
		/// finish and cell handling to their cuvette variants.
		/// </summary>
		private bool m_bCuvetteStarted;
		/// <summary>
		/// Cuvette section created by the first MeasurementStarted in cuvette mode; once set, later
		/// MeasurementStarted calls in cuvette mode add no section.
		/// </summary>
		private MeasurementSectionImpl m_oMeasurementSectionCuvette;
		/// <summary>
		/// Cuvette run counter; ContinueCuvette increments it, StopCuvette resets it to 0, and it
		/// is copied into every cuvette cell. SectionCuvetteStart is sent only while it is at most
		/// 1.
		/// </summary>
		private int m_nCuvetteLoop;
		/// <summary>
		/// Ensures the "blank data from" info message is emitted at most once.
		/// </summary>
		private bool m_bBlankInfo;
		/// <summary>
		/// Ensures the blank measurement info message is emitted at most once.
		/// </summary>
		private bool m_bBlankMeasurementInfo;
		/// <summary>
		/// Display name written over the device name of incoming results in ScriptStarted; stays
		/// empty unless DeviceName is set.
		/// </summary>
		private string m_sDeviceName = "";
		/// <summary>
		/// Part of the reported device name before the first '/'; compared case-insensitively to
		/// select device-specific behaviour.
		/// </summary>
		private string m_sInternalDeviceName = "";
		/// <summary>
		/// Z position from the last well data that carried one; sent by ProcessPendingActivities
		/// when m_bUpdateZPosPending is set.
		/// </summary>
		private int m_nZPositionValue;
		private bool m_bUpdateZPosPending=false;
		/// <summary>
		/// Value from the last mirror-prepared activity; sent with the next well data via
		/// ProcessPendingActivities.
		/// </summary>
		private string m_sMirrorValue;
		private bool m_bUpdateMirrorValuePending=false;
		/// <summary>
		/// Constructor inputs kept so Init and InitWithSettings can build a fresh provider each
		/// time.
		/// </summary>
		private GarlarioFile m_oGarlarioFile;
		private System.Collections.Generic.Dictionary<string, string> m_oAssemblies;
		private ModuleList m_oModules;
		/// <summary>
		/// Set by CreateWellListToProcess when a range is a single well or lies in a single column;
		/// lets ProcessMultiPacketWellData switch Rowwise off once no ranges remain.
		/// </summary>
		private bool m_bWellsToProcessWORange;
		/// <summary>
		/// Range string the cached well lists were built from; a different string triggers a
		/// rebuild.
		/// </summary>
		private string m_sCurrentRanges;
		/// <summary>
		/// Set by ResetMeasurmentSection; MeasurementStarted then reuses the injected section, and
		/// a Cycle_Wait overrun of about one second is accepted without a warning.
		/// </summary>
		private bool m_bStackerKinetic;
		/// <summary>
		/// Set by FinishMeasurements; the public setter lets callers clear it again.
		/// </summary>
		private bool m_bMeasurementFinished;
		/// <summary>
		/// First half of each absorbance-with-reference pair, keyed by well identifier; removed
		/// once the difference cell has been sent.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, WellData> m_oWellDataForAbsWithReference = new System.Collections.Generic.Dictionary<string, WellData>();
		/// <summary>
		/// Start tick per label number; RetrieveCycleStartTime falls back to m_nCycleTicker when a
		/// label is missing, which yields a cycle time of 0.
		/// </summary>
		private System.Collections.Generic.Dictionary<System.UInt32, int> m_oDictCycleTickerStart = new System.Collections.Generic.Dictionary<System.UInt32, int>();
		/// <summary>
		/// Listeners told about a final Init failure; the same listeners are also registered with
		/// the queue processor.
		/// </summary>
		private ExceptionListeners m_ExceptionListeners = new ExceptionListeners();
		/// <summary>
		/// Timestamp of the cuvette blank, taken from the well data and shown in the one-time info
		/// message.
		/// </summary>
		private DateTime m_oCuvetteBlankMeasurementTimeStamp = DateTime.Now;
		private ResultLogging m_oLogging = new ResultLogging("Output");
		/// <summary>
		/// Per-label one-shot flags, set for every label at measurement and cycle start; the
		/// per-label update methods clear an entry after its first use.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, bool> m_oDictUpdateKineticTime = new System.Collections.Generic.Dictionary<int, bool>();
		/// <summary>
		/// When false, FinishMeasurements keeps m_nCycleTicker and the start-tick dictionary, so
		/// later cycle times are measured from the earlier starts.
		/// </summary>
		private bool m_bResetCycleTicker = true;
		/// <summary>
		/// Subtracted from the kinetic duration reported with cycle 1 progress.
		/// </summary>
		private TimeSpan m_oPlateOffset = TimeSpan.Zero;
		/// <summary>
		/// Position of the current point within a scan; HandleScanData counts it up and resets it
		/// to 1 after the last point when it forced row-wise output.
		/// </summary>
		private int m_nScanPointsCounter = 1;

		/// <summary>
		/// Wells still expected per range key during multi-packet output; a list emptied by
		/// processing is set to null and the key is then removed.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> m_oWellsToProcess = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
		/// <summary>
		/// Reverse lookup from well identifier to its range key in m_oWellsToProcess.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> m_oWellsToProcessSearchHelper = new System.Collections.Generic.Dictionary<string, string>();
		/// <summary>
		/// Full per-range well lists, rebuilt only when the range string changes; m_oWellsToProcess
		/// is a deep copy refilled from it.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> m_oWellsToProcessBackUp = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
		/// <summary>
		/// First tick seen for each well identifier (the first entry is kept); FRET times and cycle
		/// times are measured relative to it.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, int> m_oFRETStartTimes = new System.Collections.Generic.Dictionary<string, int>();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="oGarlarioFile"></param>
		/// <param name="oAssemblies"></param>
		/// <param name="oDefinitions"></param>
		/// <param name="oGuid"></param>
		public ResultOutput( 
			GarlarioFile oGarlarioFile,
			System.Collections.Generic.Dictionary<string, string> oAssemblies,
			GarlarioReaderDefinition oDefinitions,
			Guid oGuid)
		{
			// Initial capacity only; System.Collections.Queue grows beyond it.
			System.Collections.Queue oQueue = new System.Collections.Queue(1000);
			// Wrapped as synchronized because the McsManager writes and the QueueProcessor reads
			// the same queue.
			m_oQueue = System.Collections.Queue.Synchronized(oQueue);
			m_oGuid = oGuid;
			m_oMcs = new McsManager(m_oGuid);
			// Wiring order: the manager fills m_oQueue and the processor built next reads it, so
			// both must share this one instance.
			m_oMcs.MsgQueue = m_oQueue;
			m_oQueueProcessor = new QueueProcessor(m_oQueue, m_oGuid);
			// These four delegates are the only entry points through which messages reach this
			// class.
			m_oQueueProcessor.ScriptStartedDelegate = new QueueProcessor.ScriptStarted(ScriptStarted);
			m_oQueueProcessor.ActivityDelegate = new QueueProcessor.Activity(ProcessActivityNotification);
			m_oQueueProcessor.MeasurementStartedDelegate = new QueueProcessor.MeasurementStarted(MeasurementStarted);
			m_oQueueProcessor.WellDataArrivedDelegate = new QueueProcessor.WellDataArrived(WellDataArrived);
			m_oReaderDefinitions = oDefinitions;

			// The function list is built from the common definitions only to find out whether the
			// plate heating function exists.
			FunctionList oFunctionList = new FunctionList();
			oFunctionList.AppendFunctions(m_oReaderDefinitions.CommonDef.Functions);
			if(oFunctionList.IsAvailable("HEA","PLATE") == true)
			{
				m_bHasHeating = true;
			}
			// Stays false until one of the Init methods succeeds.
			m_bOutputUsable = false;
			ModuleList oModules = oDefinitions.CommonDef.GetModuleList();
			m_oGarlarioFile = oGarlarioFile;
			m_oAssemblies = oAssemblies;
			m_oModules = oModules;
			// A provider exists from construction on, so ExcelWorkbook, Simulation and
			// UpdateDataDelegate work before Init; Init and InitWithSettings replace it, so
			// settings stored here beforehand are not carried over.
			m_oMeasurementDataProvider = new MeasurementDataProviderImpl(m_oGarlarioFile, m_oAssemblies, m_oModules, m_bHasHeating);
		}

		/// <summary>
		/// The Excel Workbook URL
		/// </summary>
		public string ExcelWorkbook
		{
			// The stored setting is cast to string, so a value of another type makes the getter
			// throw InvalidCastException; a missing value returns null.
			get
			{
				return (string) m_oMeasurementDataProvider.GetSetting("workbook");
			}
			set
			{
				// Stored on the current provider only; a later Init replaces the provider.
				m_oMeasurementDataProvider.SetSetting("workbook", value);
			}
		}

		/// <summary>
		/// Must be set before Init and StartListening; StopListening sets the field to null.
		/// </summary>
		public IMeasurementDataOutput MeasurementDataOutput
		{
			get
			{
				return m_oMeasurementDataOutput;
			}
			set
			{
				m_oMeasurementDataOutput = value;
			}
		}

		/// <summary>
		/// Simmulation mode.
		/// </summary>
		public bool Simulation
		{
			get
			{
				return m_bSimulation;
			}
			set
			{
				// Also forwarded to the current provider; every MeasurementSectionImpl created
				// here reads m_bSimulation directly.
				m_bSimulation = value;
				m_oMeasurementDataProvider.Simulation = value;
			}
		}

		public QueueProcessor.UpdateData UpdateDataDelegate
		{
			// Write-only; assigning it also pushes a SectionStart progress event carrying the
			// plate definition, so the display is prepared before any data arrives.
			set
			{
				m_oUpdateData = value;
				ProgressArguments args = new ProgressArguments();
				args.Plate = m_oMeasurementDataProvider.GarlarioPlateDefinition;
				args.ChangeReason = ProgressArguments.ChangeType.SectionStart;
				this.UpdateProgressData(args);
			}
		}

		public string DeviceName
		{
			// Empty by default, in which case ScriptStarted clears the device name in the results.
			set { m_sDeviceName = value; }
		}

		/// <summary>
		/// Raw tick of the latest well data; exposed so callers can carry it between measurements
		/// together with DictCycleTicker.
		/// </summary>
		public int CycleTicker
		{
			get
			{
				return m_nCycleTicker;
			}
			set
			{
				m_nCycleTicker = value;
			}
		}

		/// <summary>
		/// The getter returns the live dictionary, which FinishMeasurements may clear.
		/// </summary>
		public System.Collections.Generic.Dictionary<System.UInt32, int> DictCycleTicker
		{
			get
			{
				return m_oDictCycleTickerStart;
			}
			set
			{
				// The setter copies the entries instead of keeping the caller's dictionary, so
				// later Clear calls here do not affect the caller's instance; a null value throws
				// in the foreach.
				m_oDictCycleTickerStart.Clear();

				foreach ( System.Collections.Generic.KeyValuePair<System.UInt32, int> _pair in value )
				{
					m_oDictCycleTickerStart.Add( _pair.Key, _pair.Value );
				}
			}
		}

		/// <summary>
		/// Set it to false to keep cycle tick bookkeeping across FinishMeasurements.
		/// </summary>
		public bool ResetCycleTicker
		{
			get
			{
				return m_bResetCycleTicker;
			}
			set
			{
				m_bResetCycleTicker = value;
			}
		}

		/// <summary>
		/// FinishMeasurements sets this true; the flag is not reset anywhere else in this class.
		/// </summary>
		public bool MeasurementFinished
		{
			get
			{
				return m_bMeasurementFinished;
			}
			set
			{
				m_bMeasurementFinished = value;
			}
		}

		/// <summary>
		/// Used only when reporting the cycle 1 duration of a time kinetic.
		/// </summary>
		public TimeSpan PlateOffset
		{
			get
			{
				return m_oPlateOffset;
			}
			set
			{
				m_oPlateOffset = value;
			}
		}

		/// <summary>
		/// Listeners receive final Init failures from this class and exceptions raised inside the
		/// queue processor.
		/// </summary>
		public void AddExceptionListener(ExceptionListener listener)
		{
			// Both registrations are needed because this class and the processor notify separate
			// listener collections.
			m_ExceptionListeners.Add(listener); // Register ExceptionListeners.
			m_oQueueProcessor.AddExceptionListener(listener); // Register ExceptionListeners for queue processor.
		}

		/// <summary>
		/// Removal runs in reverse order of registration in AddExceptionListener.
		/// </summary>
		public void RemoveExceptionListener(ExceptionListener listener) 
		{
			m_oQueueProcessor.RemoveExceptionListener(listener); // De-register ExceptionListeners for queue processor.
			m_ExceptionListeners.Remove(listener); // De-register ExceptionListeners.
		}

		public void RemoveAllExceptionListeners() 
		{
			m_oQueueProcessor.RemoveAllExceptionListeners(); // De-register ExceptionListeners for queue processor.
			m_ExceptionListeners.RemoveAll(); // De-register ExceptionListeners.
		}

		/// <summary>
		/// Open excel.
		/// </summary>
		/// <returns></returns>
		[Obsolete("CheckExcel() has been deprecated. Please use Init() instead.")]
		public bool CheckExcel()
		{
			// Open document.
			try
			{
				// Two attempts 100 ms apart; a failure is never reported to listeners here, only
				// through the false result.
				m_oMeasurementDataOutput.Init(m_oMeasurementDataProvider);
				m_bOutputUsable = true;
			}
			catch(Exception) 
			{
				Thread.Sleep(100);
 
				try
				{
					m_oMeasurementDataOutput.Init(m_oMeasurementDataProvider);
					m_bOutputUsable = true;
				}
				catch(Exception) 
				{
					m_bOutputUsable = false;
				}
			}		
			return m_bOutputUsable;
		}

		/// <summary>
		/// Builds a fresh provider, then asks the sink to initialise from it; on failure it waits
		/// 100 ms and retries once with the same provider.
		/// </summary>
		public bool Init()
		{
			try
			{
				// A fresh provider on every Init drops sections and settings left from a previous
				// run, including ones set through ExcelWorkbook or SetProviderSetting before this
				// call.
				m_oMeasurementDataProvider = new MeasurementDataProviderImpl(m_oGarlarioFile, m_oAssemblies, m_oModules, m_bHasHeating);				
				m_oMeasurementDataOutput.Init(m_oMeasurementDataProvider);
				m_bOutputUsable = true;
			}
			catch(Exception) 
			{
				// A failed first attempt is swallowed; only the retry's failure reaches listeners.
				Thread.Sleep(100);
 
				try
				{
					m_oMeasurementDataOutput.Init(m_oMeasurementDataProvider);					
					m_bOutputUsable = true;
				}
				catch(Exception exc) 
				{
					m_bOutputUsable = false;
					// Listeners see only the second exception; the method still returns false
					// instead of throwing.
					m_ExceptionListeners.NotifyAll(this, exc);
				}
			}		
			return m_bOutputUsable;
		}

		/// <summary>
		/// Same as Init, but applies each key/value pair to the new provider before the sink
		/// initialises, so the sink sees them.
		/// </summary>
		public bool InitWithSettings(System.Collections.Generic.Dictionary<string, string> oDictSettings)
		{		
			try
			{
				m_oMeasurementDataProvider = new MeasurementDataProviderImpl(m_oGarlarioFile, m_oAssemblies, m_oModules, m_bHasHeating);
				// If a SetProviderSetting call throws, the remaining settings are skipped and the
				// retry runs Init on the partly configured provider.
				foreach (string _k in oDictSettings.Keys)
				{
					SetProviderSetting(_k, oDictSettings[_k]);
				}
				
				m_oMeasurementDataOutput.Init(m_oMeasurementDataProvider);
				m_bOutputUsable = true;
			}
			catch(Exception) 
			{
				// The retry reuses the provider with whatever settings were already applied; it
				// does not rebuild it.
				Thread.Sleep(100);
 
				try
				{
					m_oMeasurementDataOutput.Init(m_oMeasurementDataProvider);
					m_bOutputUsable = true;
				}
				catch(Exception exc) 
				{
					m_bOutputUsable = false;
					m_ExceptionListeners.NotifyAll(this, exc);
				}
			}		
			return m_bOutputUsable;
		}


		/// <summary>
		/// Goes to the current provider, which Init replaces; call it after Init or pass settings
		/// to InitWithSettings instead.
		/// </summary>
		public void SetProviderSetting(String sSetting, String sValue)
		{			
			m_oMeasurementDataProvider.SetSetting(sSetting, sValue);
		}

		public String GetProviderSetting(String sSetting)
		{			
			// The as cast returns null both for a missing setting and for a value that is not a
			// string.
			return m_oMeasurementDataProvider.GetSetting(sSetting) as String;
		}

		/// <summary>
		/// Runs when the queue processor reports the start of a script: stores the results object
		/// on the provider, records the internal device name and starts output.
		/// </summary>
		private void ScriptStarted(MeasurementResults oResults)
		{			
			m_oLogging.Info("New measurement sequence started; Device="+oResults.Device+"; Serial="+oResults.SerialNumber); 			
			// store complete device name 
			String[] sSubStrs = oResults.Device.Split(new Char[] {'/'});
			if (sSubStrs.Length > 0)
			{
				m_sInternalDeviceName = sSubStrs[0];
			}
			// Replaces the reported device with DeviceName after the internal name has been taken
			// from it; with DeviceName unset this is the empty string.
			oResults.Device = m_sDeviceName;
			m_oMeasurementDataProvider.MeasurementResults = oResults;
			// Comparison is case-insensitive through ToUpperInvariant.
			m_oMeasurementDataProvider.S3 = (m_sInternalDeviceName.ToUpperInvariant() == "S3");
			// Called on every script start, before any section is started.
			m_oMeasurementDataOutput.StartOutput();
		}

		/// <summary>
		/// Creates or reuses the section for a new measurement and, unless the section is inner
		/// kinetic, starts its output here; inner kinetic sections start on cycle 1 in
		/// CreateMeasurementProxy.
		/// </summary>
		private void MeasurementStarted(MeasurementData oMeasData)
		{						
			m_oLogging.Info("Start a new measurement : Temperature=" + oMeasData.Temperature); 			
			// In cuvette mode only the first MeasurementStarted creates a section; later ones do
			// nothing.
			if(!m_bCuvetteStarted)
			{
				MeasurementSectionImpl oMeasurementSectionProxy;
				// A stacker kinetic keeps the section injected by ResetMeasurmentSection instead
				// of building a new one from the measurement data.
				if (!m_bStackerKinetic)
				{
					m_oMeasurementDataProvider.RemoveAllMeasurements();
					oMeasurementSectionProxy = CreateMeasurementProxy(oMeasData);
					m_oMeasurementDataProvider.AddMeasurement(oMeasurementSectionProxy);
				}
				else
				{
					oMeasurementSectionProxy = m_oMeasurementDataProvider.GetActualMeasurement();
				}
				
				// Sections that are not inner kinetic start now and arm the one-shot time update
				// for the section and for each of its labels.
				if(!oMeasurementSectionProxy.InnerKinetic)
				{
					m_oMeasurementDataOutput.SectionStart(oMeasurementSectionProxy);
					m_bUpdateKineticTime = true;
					for(int i = 0; i < oMeasurementSectionProxy.GetNumberOfLabels(); i++)
					{
						m_oDictUpdateKineticTime[i]=true;
					}
				}
				else if(oMeasurementSectionProxy.InnerKinetic && oMeasurementSectionProxy.WellKinetic && oMeasurementSectionProxy.IsFPMeasurement)
				{
					// Kept for the FP well temperature cells sent later by FPUpdateWellTemp.
					m_nCurrentTemperature = oMeasData.Temperature;
					m_oMeasurementDataOutput.SectionStart(oMeasurementSectionProxy);
				}
			}
			else if(m_oMeasurementSectionCuvette == null)
			{
				// The cuvette section is added without clearing earlier sections, unlike the plate
				// path above.
				MeasurementSectionImpl oMeasurementSectionProxy = CreateCuvetteMeasurementProxy(oMeasData);
				m_oMeasurementDataProvider.AddMeasurement(oMeasurementSectionProxy);
				if(!oMeasurementSectionProxy.InnerKinetic)
				{
					m_oMeasurementDataOutput.SectionCuvetteStart(oMeasurementSectionProxy);
				}
				m_oMeasurementSectionCuvette = oMeasurementSectionProxy;
				// Tells the display that a cuvette run has begun.
				ProgressArguments oProgVal = new ProgressArguments();
				oProgVal.ActionTag="Cuvette_Start";
				oProgVal.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
				this.UpdateProgressData(oProgVal);
			}
		}

		/// <summary>
		/// Methode that reacts on well data that have arrived. 
		/// </summary>
		/// <param name="oWellData">The new well data.</param>
		private bool WellDataArrived(WellData oWellData, DataTypeMeaning oMeaning)
		{
			string sDebugLogEntry = "";
			bool bProcessSucceeded = true;

			switch (oMeaning)
			{
				case DataTypeMeaning.MeasurementData:
					sDebugLogEntry = "Measurement Data";
					// Regular values go through ProcessWellData, which normalizes times and picks
					// the handler.
					bProcessSucceeded = ProcessWellData(oWellData, DataTypeMeaning.MeasurementData, false);
					break;

				case DataTypeMeaning.Prepare:
					sDebugLogEntry = "Preparing";
					// Prepare data only records a pending gain; nothing is sent to the sink until
					// the next well value.
					ProcessPrepareData(oWellData);
					ProgressArguments oProgVal = new ProgressArguments();
					oProgVal.ActionTag="Label_Prepare";
					oProgVal.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgVal);
					break;

				case DataTypeMeaning.Inject:
					sDebugLogEntry = "Injecting";
					
					// Inject data is sent as a CUSTOM3 cell on the current section directly,
					// bypassing ProcessWellData, so no time normalization or label offset is
					// applied.
					MeasurementSectionImpl oMeasurementSectionInject = m_oMeasurementDataProvider.GetActualMeasurement();
					MeasurementCellImpl oMeasurementCellInject = new MeasurementCellImpl(oMeasurementSectionInject);
					oMeasurementCellInject.WellData = oWellData;
					oMeasurementCellInject.DataMeaning = DataTypeMeaning.Inject;
					oMeasurementCellInject.TypeInfo = DataTypeInfo.CUSTOM3;
					m_oMeasurementDataOutput.CellChanged(oMeasurementCellInject);

					UpdateInjectProgress(oMeasurementCellInject);
					break;

				case DataTypeMeaning.Dispense:
					sDebugLogEntry = "Dispensing";
					
					// Dispense data is handled like inject data but typed CUSTOM4;
					// UpdateInjectProgress picks the DISPENSE keys from the data name.
					MeasurementSectionImpl oMeasurementSectionDispense = m_oMeasurementDataProvider.GetActualMeasurement();
					MeasurementCellImpl oMeasurementCellDispense = new MeasurementCellImpl(oMeasurementSectionDispense);
					oMeasurementCellDispense.WellData = oWellData;
					oMeasurementCellDispense.DataMeaning = DataTypeMeaning.Dispense;
					oMeasurementCellDispense.TypeInfo = DataTypeInfo.CUSTOM4;
					m_oMeasurementDataOutput.CellChanged(oMeasurementCellDispense);

					UpdateInjectProgress(oMeasurementCellDispense);
					break;

				case DataTypeMeaning.Blank:
					sDebugLogEntry = "Measurement blank";
					
					// The local cell is used only for the progress notice; ProcessWellData builds
					// the cell that is actually sent.
					MeasurementSectionImpl oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
					MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
					oMeasurementCell.WellData = oWellData;
					oMeasurementCell.DataMeaning = DataTypeMeaning.Blank;
					oMeasurementCell.TypeInfo = DataTypeInfo.FP_VALUE;
					
					// The FP preparation progress is shown only for the first arrival of this well
					// in the current label.
					if (oMeasurementSection.CurrentLabel.WellExistsNumber(oWellData) == 0)
					{
						UpdateFluorescencePolarizationPreparation(oMeasurementCell);
					}
					bProcessSucceeded = ProcessWellData(oWellData, DataTypeMeaning.Blank, false);
					break;

				// Same pattern as Blank, for the G-factor reference wells.
				case DataTypeMeaning.GFactorReference:
					sDebugLogEntry = "GFactor Reference";
					
					MeasurementSectionImpl oMeasurementSectionReference = m_oMeasurementDataProvider.GetActualMeasurement();
					MeasurementCellImpl oMeasurementCellReference = new MeasurementCellImpl(oMeasurementSectionReference);
					oMeasurementCellReference.WellData = oWellData;
					oMeasurementCellReference.DataMeaning = DataTypeMeaning.GFactorReference;
					oMeasurementCellReference.TypeInfo = DataTypeInfo.FP_VALUE;
					if (oMeasurementSectionReference.CurrentLabel.WellExistsNumber(oWellData) == 0)
					{
						UpdateFluorescencePolarizationPreparation(oMeasurementCellReference);
					}
					bProcessSucceeded = ProcessWellData(oWellData, DataTypeMeaning.GFactorReference, false);
					break;

				// Same pattern as Blank, for the G-factor blank wells.
				case DataTypeMeaning.GFactorBlank:
					sDebugLogEntry = "GFactor Blank";
					
					MeasurementSectionImpl oMeasurementSectionBlank = m_oMeasurementDataProvider.GetActualMeasurement();
					MeasurementCellImpl oMeasurementCellBlank = new MeasurementCellImpl(oMeasurementSectionBlank);
					oMeasurementCellBlank.WellData = oWellData;
					oMeasurementCellBlank.DataMeaning = DataTypeMeaning.GFactorBlank;
					oMeasurementCellBlank.TypeInfo = DataTypeInfo.FP_VALUE;												
					if (oMeasurementSectionBlank.CurrentLabel.WellExistsNumber(oWellData) == 0)
					{
						UpdateFluorescencePolarizationPreparation(oMeasurementCellBlank);
					}
					bProcessSucceeded = ProcessWellData(oWellData, DataTypeMeaning.GFactorBlank, false);
					break;

				case DataTypeMeaning.ZPosition:
					sDebugLogEntry = "Z-Position";
					// Z-position data bypasses the section logic; a section-less cell is sent and
					// progress updated.
					ProcessZPositionWellData(oWellData, DataTypeMeaning.ZPosition);
					break;

				default:
					sDebugLogEntry = "Unknown meaning";
					// Unknown meanings are processed as plain measurement data.
					bProcessSucceeded = ProcessWellData(oWellData, DataTypeMeaning.MeasurementData, false);
					break;
			}

			// Logs only the meaning; the return value tells the caller whether the data was
			// accepted.
			m_oLogging.Debug("Well data arrived: " + sDebugLogEntry);

			return bProcessSucceeded;
		}

		/// <summary>
		///  Process activity arrived.
		/// </summary>
		/// <param name="oActivity">The activity.</param>
		private void ProcessActivityNotification(ActivityNotification oActivity)
		{
			string sLogMessage = "";

			// Keys not listed below fall through and log an empty message.
			switch (oActivity.GetFirstKey())
			{
				case ActivityNotification.ACTION_CYCLE_START:
					sLogMessage =  "Cycle_Start from cycle: " + oActivity.GetCycleNumber();
					// Plate cycles go through StartCycle; inside a cuvette run the cuvette variant
					// is used.
					if (m_bCuvetteStarted == false)
					{
						this.StartCycle(oActivity);
						// Cycle 0 updates state but sends no cycle progress.
						if (oActivity.GetCycleNumber() > 0)
						{
							ProgressArguments oProgVal = new ProgressArguments();
							oProgVal.ActionTag="Cycle_Start";
							oProgVal.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
							oProgVal.CurrentCycle = oActivity.GetCycleNumber();
							oProgVal.NrOfCycles = m_oMeasurementDataProvider.GetActualMeasurement().GetNumberOfCycles();
							// Only the first cycle of a time kinetic reports the total duration:
							// 600 s of kinetic duration with a 30 s plate offset gives 570 s.
							if(m_oMeasurementDataProvider.GetActualMeasurement().IsTimeKinetic && oActivity.GetCycleNumber() == 1)
							{
								oProgVal.TimeSpan = m_oMeasurementDataProvider.GetActualMeasurement().KineticDuration;
								if (PlateOffset != TimeSpan.Zero)
								{
									oProgVal.TimeSpan -= TimeSpan.FromSeconds(PlateOffset.TotalSeconds);
								}
							}
							this.UpdateProgressData(oProgVal);
						}
					}
					else
					{
						this.StartCuvetteCycle(oActivity);
					}
					break;
				case ActivityNotification.ACTION_CYCLE_WAIT_FOR_DURATION:
					sLogMessage = "Cycle_Wait from cycle: " + oActivity.GetCycleNumber();
					// The entry holds the time left before the next cycle; zero or more means the
					// cycle fits and nothing is reported.
					TimeSpan oCycleTimeSpan = (TimeSpan) oActivity.ActivityDictionary["Cycle_Wait"];
					
					bool _bTicksPositive = oCycleTimeSpan.Ticks >= 0;
					// For a stacker kinetic a small overrun is tolerated; Seconds is the seconds
					// component, so -0.8 s gives 0 and counts as on time.
					if (this.m_bStackerKinetic && !_bTicksPositive)
					{
						_bTicksPositive = Math.Abs(oCycleTimeSpan.Seconds) <= 1;
					}
					if (_bTicksPositive)
					{
						break;
					}
					
					// there is no real time to wait for next cycle (remaining measurement takes to long), output warning and continue with next cycle				
					MeasurementSectionImpl oMeasurementSectionProxy = m_oMeasurementDataProvider.GetActualMeasurement();
					// Cycle number formatted with invariant digits for the localized warning text.
					string sCycleNr = m_nCurrentCycle.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
					string sMsg = string.Format(ParamLocalization.WARNING_KINETIC_INTERVAL_PLATE, sCycleNr);
					// If a well kinetic has processed a well, the warning names that well as well
					// as the cycle.
					if (m_bWellKineticStarted && m_oLastMeasurementCell != null)
					{
						sMsg = string.Format(ParamLocalization.WARNING_KINETIC_INTERVAL_WELL, m_oLastMeasurementCell.WellData.WellIdentifier, sCycleNr);
					}  
					        				
					// The warning is stored on the section and its index is passed to the sink.
					int nWarning = oMeasurementSectionProxy.MeasurementData.Warnings.Add(sMsg);
					m_oMeasurementDataOutput.Warning(nWarning);
					break;
				case ActivityNotification.ACTION_WAIT_FOR_DURATION:
					sLogMessage = "Wait received: Time=" + oActivity.GetWaitTime();
					// Wait actions are emitted as an immediately closed action; the proxy is
					// marked as cuvette when inside a cuvette run.
					MeasurementSectionImpl oMeasurementSectionWait = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions,m_bCuvetteStarted);
					if(m_bCuvetteStarted)
					{
						oMeasurementSectionWait.IsCuvette=true;
					}
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionWait);
					m_oMeasurementDataOutput.ActionEnd();
					ProgressArguments oProgValWait = new ProgressArguments();
					oProgValWait.ActionTag="Wait";
					oProgValWait.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					oProgValWait.TimeSpan = oActivity.GetWaitTime();
					this.UpdateProgressData(oProgValWait);
					break;
				case ActivityNotification.ACTION_WAIT_FOR_TEMPERATURE:
					sLogMessage = "Wait for temperature: " + oActivity.GetWaitTime();
					MeasurementSectionImpl oMeasurementSectionWaitTemp = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions,m_bCuvetteStarted);
					if(m_bCuvetteStarted)
					{
						oMeasurementSectionWaitTemp.IsCuvette=true;
					}
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionWaitTemp);
					m_oMeasurementDataOutput.ActionEnd();
					ProgressArguments oProgValWaitTemp = new ProgressArguments();
					oProgValWaitTemp.ActionTag="Temperature_Wait";
					oProgValWaitTemp.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					oProgValWaitTemp.TimeSpan = oActivity.GetWaitTime();
					this.UpdateProgressData(oProgValWaitTemp);
					break;
				case ActivityNotification.ACTION_LABEL_START:
					sLogMessage = "Label_Start from label: " + oActivity.GetLabelNumber();
					// Switches the section's current label and arms one kinetic time update for
					// it.
					this.StartLabel(oActivity);
					break;
				case ActivityNotification.ACTION_MEAS_SHAKING:
					sLogMessage = "Shaking: Time=" + oActivity.GetWaitTime();
					MeasurementSectionImpl oMeasurementSectionShaking = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions, m_bCuvetteStarted);
					if(m_bCuvetteStarted)
					{
						oMeasurementSectionShaking.IsCuvette=true;
					}
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionShaking);
					m_oMeasurementDataOutput.ActionEnd();
					ProgressArguments oProgValShaking = new ProgressArguments();
					oProgValShaking.ActionTag="Shaking";
					oProgValShaking.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					oProgValShaking.TimeSpan = oActivity.GetWaitTime();
					this.UpdateProgressData(oProgValShaking);
					break;
				case ActivityNotification.ACTION_DISPENSE:
					sLogMessage = "Dispense action started";
					MeasurementSectionImpl oMeasurementSectionDispense = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions, m_bCuvetteStarted);
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionDispense);
					m_oMeasurementDataOutput.ActionEnd();	
					ProgressArguments oProgValDispense = new ProgressArguments();
					oProgValDispense.ActionTag="Dispense";
					oProgValDispense.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValDispense);
					break;
				case ActivityNotification.ACTION_INJECT:
					sLogMessage = "Inject action started";
					ProgressArguments oProgValInject = new ProgressArguments();
					oProgValInject.ActionTag="Inject";
					oProgValInject.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValInject);
					break;
				case ActivityNotification.ACTION_REFILL:
					sLogMessage = "Refill action started";
					ProgressArguments oProgValRefill = new ProgressArguments();
					oProgValRefill.ActionTag="Refill";
					oProgValRefill.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValRefill);
					break;
				case ActivityNotification.ACTION_GFACTOR_MEASUREMENT_START:
					sLogMessage = "GFactor measurement started";
					ProgressArguments oProgValGFMeasStart = new ProgressArguments();
					oProgValGFMeasStart.ActionTag="GFactor_Start";
					oProgValGFMeasStart.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValGFMeasStart);
					break;
				case ActivityNotification.ACTION_GFACTOR_OPTIMIZING_START:
					sLogMessage = "GFactor optimizing started";
					ProgressArguments oProgValGFOptimiztionStart = new ProgressArguments();
					oProgValGFOptimiztionStart.ActionTag="GFactorOptimizing_Start";
					oProgValGFOptimiztionStart.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValGFOptimiztionStart);
					break;
				case ActivityNotification.ACTION_INCUBATION_STARTED:
					sLogMessage = "Incubation started";
					ProgressArguments oProgValIncubationStarted = new ProgressArguments();
					oProgValIncubationStarted.ActionTag="Incubation_Started";
					oProgValIncubationStarted.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValIncubationStarted);
					break;
				case ActivityNotification.ACTION_MEASUREMENT_FINISHED:
					sLogMessage = "Measurement Finished: Label" + oActivity.GetLabelNumber();
					if(m_bCuvetteStarted == false)
					{
						MeasurementSectionImpl oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
						if(oMeasurementSection != null)
						{
							// With several labels in a kinetic, a finish arrives per label;
							// finishing is ignored until the label counter reaches the label
							// count, e.g. Labels 3 and counter 1 is ignored.
							int nCounter = oMeasurementSection.LabelCounterUpperLimit;
							
							if(m_nCurrentCycle > 0 && nCounter < oMeasurementSection.Labels)
							{
								// nothing to do here, this will happen in Kinetic Measurements with multiple labels
								break;
							}
							m_oEndTime = oActivity.TimeStamp;
							this.FinishMeasurements(m_oEndTime, false);
						}
						else
						{
							// Without a section the measurement is still finished, so the sink and
							// the counters are reset.
							m_oEndTime = oActivity.TimeStamp;
							this.FinishMeasurements(m_oEndTime, false);
						}
					}
					else
					{
						// In cuvette mode only the end time is kept; StopCuvette finishes the
						// measurement with it.
						m_oEndTime = oActivity.TimeStamp;
					}
					break;
				case ActivityNotification.ACTION_CUVETTE_START:
					sLogMessage = "Cuvette Run started";
					this.StartCuvette(oActivity);
					break;
				case ActivityNotification.ACTION_CUVETTE_END:
					sLogMessage = "Cuvette Run finished";
					this.StopCuvette(oActivity);
					break;
				case ActivityNotification.ACTION_CUVETTE_RUN:
					sLogMessage = "Cuvette Run (another)";
					this.ContinueCuvette(oActivity);
					break;
				case ActivityNotification.ACTION_CUVETTE_CURRENT_FINISHED:
					sLogMessage = "CURRENT cuvette finished";
					ProgressArguments oProgValCuvetteCurrentFinished = new ProgressArguments();
					oProgValCuvetteCurrentFinished.ActionTag="Cuvette_Current_Finished";
					oProgValCuvetteCurrentFinished.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValCuvetteCurrentFinished);
					break;
				case ActivityNotification.ACTION_PLATE_MEASUREMENT_START_CYCLE:
					sLogMessage = "Plate Measurement cycle started";
					ProgressArguments oProgValPlateMeasCycleStart = new ProgressArguments();
					oProgValPlateMeasCycleStart.ActionTag="Plate_Measurement_Start_Cycle";
					oProgValPlateMeasCycleStart.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValPlateMeasCycleStart);
					break;
				case ActivityNotification.ACTION_CUSTOM_ACTION:
					sLogMessage = "Custom action arrived";
					MeasurementSectionImpl oMeasurementSectionCustomAction = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions, m_bCuvetteStarted);
					if(m_bCuvetteStarted)
					{
						oMeasurementSectionCustomAction.IsCuvette=true;
					}
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionCustomAction);
					m_oMeasurementDataOutput.ActionEnd();
					ProgressArguments oProgValCustomAction = new ProgressArguments();
					oProgValCustomAction.ActionTag="Custom Action";
					oProgValCustomAction.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValCustomAction);
					break;
				case ActivityNotification.ACTION_MOVEMENT:
					sLogMessage = "Movement";
					MeasurementSectionImpl oMeasurementSectionMovement = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions, m_bCuvetteStarted);
					if(m_bCuvetteStarted)
					{
						oMeasurementSectionMovement.IsCuvette=true;
					}
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionMovement);
					m_oMeasurementDataOutput.ActionEnd();
					ProgressArguments oProgValMovement = new ProgressArguments();
					oProgValMovement.ActionTag="Movement";
					oProgValMovement.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValMovement);
					break;
				case ActivityNotification.ACTION_TEMPERATURE:
					sLogMessage = "Temperature";
					MeasurementSectionImpl oMeasurementSectionTemperature = m_oMeasurementDataProvider.CreateMeasurementProxyForAction(oActivity.ID,m_oReaderDefinitions, m_bCuvetteStarted);
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionTemperature);
					m_oMeasurementDataOutput.ActionEnd();
					ProgressArguments oProgValTemp = new ProgressArguments();
					oProgValTemp.ActionTag="Temperature";
					oProgValTemp.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValTemp);
					break;
				case ActivityNotification.ACTION_Z_OPTIMIZING_START:
					sLogMessage = "ZPosition Optimizing start";
					
					ProgressArguments oProgValZOptimizationStart = new ProgressArguments();
					oProgValZOptimizationStart.ActionTag="ZOptimizing_Start";
					oProgValZOptimizationStart.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValZOptimizationStart);

					object oScanName = null;
					
					// The scan position name is optional; a missing entry passes null to the sink.
					oActivity.ActivityDictionary.TryGetValue("SCAN.POSITION.NAME", out oScanName);

					this.MeasurementDataOutput.ZOptimizationStart(oActivity.ID, (String)oScanName);
					break;
				case ActivityNotification.ACTION_GAIN_OPTIMIZING_START:
					sLogMessage = "Gain Optimizing start";
					ProgressArguments oProgValGainOptimizationStart = new ProgressArguments();
					oProgValGainOptimizationStart.ActionTag="GainOptimizing_Start";
					oProgValGainOptimizationStart.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValGainOptimizationStart);
					break;
				case ActivityNotification.ACTION_BARCODE:
					sLogMessage = "Barcode read";
					// The barcode text is extracted once and used both for the action proxy and
					// for SetBarcode.
					string sBarcodeDriver = this.GetBarcode(oActivity,ActivityNotification.ACTION_BARCODE);
					MeasurementSectionImpl oMeasurementSectionBarcode = m_oMeasurementDataProvider.CreateMeasurementProxyForActionWithParam(oActivity.ID, m_oReaderDefinitions, m_bCuvetteStarted, sBarcodeDriver);
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionBarcode);
					m_oMeasurementDataOutput.ActionEnd();
					m_oMeasurementDataOutput.SetBarcode(sBarcodeDriver, ActivityNotification.ACTION_BARCODE);
					ProgressArguments oProgValBarcode = new ProgressArguments();
					oProgValBarcode.ActionTag="Barcode";
					oProgValBarcode.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValBarcode);
					break;
				case ActivityNotification.ACTION_BARCODE_READER:
					sLogMessage = "Barcode read (from reader)";
					string sBarcodeReader = this.GetBarcode(oActivity,ActivityNotification.ACTION_BARCODE_READER);
					MeasurementSectionImpl oMeasurementSectionBarcodeReader = m_oMeasurementDataProvider.CreateMeasurementProxyForActionWithParam(oActivity.ID, m_oReaderDefinitions, m_bCuvetteStarted, sBarcodeReader);
					m_oMeasurementDataOutput.ActionStart(oMeasurementSectionBarcodeReader);
					m_oMeasurementDataOutput.ActionEnd();
					m_oMeasurementDataOutput.SetBarcode(sBarcodeReader, ActivityNotification.ACTION_BARCODE_READER);
					ProgressArguments oProgValBarcodeReader = new ProgressArguments();
					oProgValBarcodeReader.ActionTag=ActivityNotification.ACTION_BARCODE_READER;
					oProgValBarcodeReader.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
					this.UpdateProgressData(oProgValBarcodeReader);
					break;
				case ActivityNotification.ACTION_BARCODE_STACKER:
					sLogMessage = "Barcode read (from stacker)";
					// Stacker barcodes only set the barcode; no action or progress is emitted.
					string sBarcodePlate = this.GetBarcode(oActivity,ActivityNotification.ACTION_BARCODE_STACKER);
					m_oMeasurementDataOutput.SetBarcode(sBarcodePlate, ActivityNotification.ACTION_BARCODE_STACKER);
					break;
				
				case ActivityNotification.ACTION_Z_OPTIMIZING_SCAN_START:
					sLogMessage = "Z-Optimization scan start";
					object oScanX = null;
					object oScanY = null;
					object oScanZ = null;
					// All three values are unboxed to int; a missing entry leaves null, and
					// unboxing null throws a NullReferenceException.
					oActivity.ActivityDictionary.TryGetValue("SCAN.ZFROM", out oScanX);
					oActivity.ActivityDictionary.TryGetValue("SCAN.ZTO", out oScanY);
					oActivity.ActivityDictionary.TryGetValue("SCAN.ZPOINTS", out oScanZ);
					this.m_oMeasurementDataOutput.ZOptimizationScanStart(oActivity.ID, (int) oScanX, (int) oScanY,(int) oScanZ);
					break;
				case ActivityNotification.ACTION_Z_OPTIMIZING_SCAN_END:
					sLogMessage = "Z-Optimization scan end";
					this.m_oMeasurementDataOutput.ZOptimizationScanEnd(oActivity.ID);
					break;
				case ActivityNotification.ACTION_MIRROR_PREPARED:
					sLogMessage = "Mirror prepared";
					// The mirror value is stored under the activity's own key; it is sent with the
					// next well data by ProcessPendingActivities.
					this.m_sMirrorValue = oActivity.ActivityDictionary[oActivity.GetFirstKey()] as string;
					this.m_bUpdateMirrorValuePending = true;
					break;
			}

			// Every activity is logged at info level, including the empty message of unhandled
			// keys.
			m_oLogging.Info(sLogMessage);
		}

		/// <summary>
		/// Returns the trimmed text between the first and second ':' of the activity entry, e.g.
		/// "Code: 4711 " gives "4711" and "a:b:c" gives "b"; without a colon it returns null.
		/// </summary>
		private string GetBarcode(ActivityNotification oActivity,string sActionTag)
		{
			string sAction = oActivity.ActivityDictionary[sActionTag] as string;
			string [] sSplit = sAction.Split(':');
			if(sSplit.Length > 1)
			{
				return sSplit[1].Trim();
			}
			return null;
		}

		/// <summary>
		/// Handles a plate cycle start: updates the section through CreateMeasurementProxy, stores
		/// the temperature and arms the time update for every label.
		/// </summary>
		private void StartCycle(ActivityNotification oActivity)
		{
			MeasurementSectionImpl oMeasurementProxy = this.CreateMeasurementProxy(oActivity);
			// The multi-colour counter restarts each cycle, but only when the current label number
			// is above 0.
			if(oMeasurementProxy.CurrentLabelNr>0)
			{
				oMeasurementProxy.CurrentLabel.MultiColorCounter=0;
			}
			m_nCurrentTemperature = oActivity.GetTemperature();
			m_bUpdateKineticTime = true;
			for (int i = 0; i < oMeasurementProxy.GetNumberOfLabels(); i++)
			{
				m_oDictUpdateKineticTime[i]=true;
			}
		}

		private void StartCuvette(ActivityNotification oActivity)
		{
			// Only sets the cuvette flag; the cuvette section itself is created by
			// MeasurementStarted or StartCuvetteCycle.
			m_bCuvetteStarted=true;
			ProgressArguments oProgVal = new ProgressArguments();
			oProgVal.ChangeReason = ProgressArguments.ChangeType.MeasurementAction;
			oProgVal.ActionTag = "Cuvette_Start";
			this.UpdateProgressData(oProgVal);
		}

		private void StopCuvette(ActivityNotification oActivity)
		{
			// Finishes before the flag is cleared so FinishMeasurements sends SectionCuvetteEnd
			// rather than SectionEnd, using the end time stored by ACTION_MEASUREMENT_FINISHED.
			this.FinishMeasurements(m_oEndTime, false);
			m_bCuvetteStarted=false;
			this.m_nCuvetteLoop=0;
			ProgressArguments oProgVal = new ProgressArguments();
			oProgVal.ChangeReason = ProgressArguments.ChangeType.MeasurementAction;
			oProgVal.ActionTag = "Cuvette_End";
			this.UpdateProgressData(oProgVal);
		}

		private void ContinueCuvette(ActivityNotification oActivity)
		{
			// Each additional run increments the loop that is copied into cuvette cells.
			this.m_nCuvetteLoop++;
			m_oMeasurementDataOutput.SectionCuvetteContinue();

			MeasurementSectionImpl oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
			if(oMeasurementSection != null)
			{
				// Clearing the well list makes per-well counts restart, so blank and first-arrival
				// checks apply again in the new run.
				oMeasurementSection.CurrentLabel.ClearWellList();
			}
			ProgressArguments oProgVal = new ProgressArguments();
			oProgVal.ChangeReason = ProgressArguments.ChangeType.MeasurementAction;
			oProgVal.ActionTag = "Cuvette_Run";
			this.UpdateProgressData(oProgVal);
		}

		private void StartLabel(ActivityNotification oActivity)
		{
			// The label start reuses the current section; it must exist, since its properties are
			// read without a null check.
			MeasurementSectionImpl oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
			this.SetCurrentLabel(oMeasurementProxy, oActivity);
			m_nCurrentTemperature = oActivity.GetTemperature();
			m_bUpdateKineticTime = true;
		}

		/// <summary>
		/// Sets the current label number of the section from the activity.
		/// </summary>
		/// <param name="oMeasurementSection"></param>
		/// <param name="oActivity"></param>
		private void SetCurrentLabel(MeasurementSectionImpl oMeasurementSection, ActivityNotification oActivity)
		{
			// The label number is cast to uint, so the section's label index follows the activity
			// directly.
			oMeasurementSection.CurrentLabelNr = (uint) oActivity.GetLabelNumber();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="oDateTime"></param>
		/// <param name="bImmediate">true if measurement should be finished immediate</param>
		private void FinishMeasurements(DateTime oDateTime, bool bImmediate)
		{
			MeasurementSectionImpl oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
			if(oMeasurementSection != null)
			{
				// The end time is set before the sink's SectionEnd so the sink can read it.
				oMeasurementSection.MeasurementData.EndTime = oDateTime;
			}

			// Row-wise output may have been forced by scan or multi-packet handling; it is
			// switched off before the section closes.
			m_oMeasurementDataOutput.Rowwise = false;
			
			if (!bImmediate)
			{
				if(m_bCuvetteStarted)
				{
					m_oMeasurementDataOutput.SectionCuvetteEnd();
				}
				else
				{
					m_oMeasurementDataOutput.SectionEnd();
				}
			}
			
			// Sections are removed after the sink has ended the section, so the next measurement
			// starts without any.
			m_oMeasurementDataProvider.RemoveAllMeasurements();
			m_oQueueProcessor.resetMeasurementResultState();
			
			m_nCurrentCycle = 0;

			// With ResetCycleTicker false, the ticker and start ticks survive so cycle times
			// continue from earlier starts.
			if (m_bResetCycleTicker)
			{
				m_nCycleTicker = 0;
				m_oDictCycleTickerStart.Clear();
			}

			m_bWellKineticStarted = false;
			m_bUpdateWellKineticTime = false;
			m_bUpdateKineticTime = false;
			m_bUpdateGainPending = false;
			// Pending gain, mirror and Z values are dropped so they are not applied to the next
			// measurement.
			m_bUpdateMirrorValuePending = false;
			m_bUpdateZPosPending = false;
			m_oLastMeasurementCell = null;
			// The scan point counter restarts at its initial value of 1.
			m_nScanPointsCounter = 1;
			m_bMeasurementFinished = true;
		}

		/// <summary>
		/// Records a pending gain from prepare data; the value is sent with the next well value by
		/// ProcessPendingActivities.
		/// </summary>
		private void ProcessPrepareData(WellData oWellData)
		{
			int nNewGainValue = 0;
			WellDataPresentationFlu oWDPresFlu = new WellDataPresentationFlu();
			// Only data named with the fluorescence prepare key is inspected; other prepare data
			// is ignored.
			if (oWellData.DataName == oWDPresFlu.GetPrepareDataKey())
			{
				string sGainKey = oWDPresFlu.GetMeasGainKey();
				object oValue;
				if(oWellData.DataDictionary.TryGetValue(sGainKey,out oValue))
				{
					m_oLogging.Debug("ProcessPrepareData for well : " + oWellData.WellIdentifier);
					// The gain entry must be an int array; two elements are combined as first +
					// 10000 × second, so [850, 2] gives 20850.
					int[] nGainArray = oValue as int[];
					if (nGainArray.Length > 0)
					{
						nNewGainValue = nGainArray[0];
						m_nGainValue = nNewGainValue;
						m_bUpdateGainPending = true;
						if (nGainArray.Length == 2 )
						{
							m_nGainValue += 10000 * nGainArray[1];
						}
					}
				}
			}
		}

		/// <summary>
		/// Processes pending activities before well data are handled.
		/// </summary>
		/// <param name="oWellData">The new data.</param>
		private void ProcessPendingActivities(WellData oWellData)
		{
			// Sends pending gain, Z position and mirror values for the current label, then decides
			// whether this value also carries the cycle time and temperature.
			MeasurementSectionImpl oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
			int nLabelId = (int) oMeasurementSection.CurrentLabelNr;

			if (m_bUpdateGainPending)
			{
				m_oMeasurementDataOutput.SetGainValue(m_nGainValue, nLabelId);
				m_bUpdateGainPending = false;
			}
			if (m_bUpdateZPosPending)
			{
				m_oMeasurementDataOutput.SetZPositionValue(m_nZPositionValue, nLabelId);
				m_bUpdateZPosPending = false;
			}
			if(m_bUpdateMirrorValuePending)
			{
				m_oMeasurementDataOutput.SetMirrorValue(m_sMirrorValue, nLabelId);
				m_bUpdateMirrorValuePending = false;
			}
			MeasurementSectionImpl oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
			// Well kinetic sections report times in HandleWellKineticData instead.
			if (!oMeasurementProxy.WellKinetic)
			{
				if (oMeasurementProxy.CurrentLabel.MeasMode == "FP")
				{
					// FP sends one time update per FP sub-label through FPOutput.
					if (m_bUpdateKineticTime)
					{
						FPOutput(oMeasurementProxy);
					}
				}
				else
				{
					// Plate kinetics report time here, but not cuvette sections or inner kinetics
					// with several labels, which are handled by PostProcess and the FRET path.
					if (m_bUpdateKineticTime && !oMeasurementProxy.IsCuvette && !IsInnerKineticWithMultipleLabels() )
					{
						this.UpdateCycleTimeAndTemperature(oMeasurementProxy, m_nCurrentCycle, (int) oMeasurementProxy.CurrentLabelNr, this.m_nCurrentTemperature);
					}
					else
					{
						// A cuvette blank measurement gets a one-time info entry instead of a time
						// update.
						if(this.m_bBlankMeasurementInfo == false && oMeasurementProxy.IsCuvette && oMeasurementProxy.IsCuvetteBlankMeasurement)
						{
							int nWarning = oMeasurementProxy.MeasurementData.Warnings.Add(ParamLocalization.BLANK_MEASUREMENT);
							m_oMeasurementDataOutput.Info(nWarning);
							this.m_bBlankMeasurementInfo = true;
						}						
					}
				}
			}
		}

		/// <summary>
		/// Sends one well temperature cell for each FP sub-label type found in the section, in a
		/// fixed order; types that have no label are skipped.
		/// </summary>
		private void FPUpdateWellTemp(MeasurementCellImpl oMeasurementCell, MeasurementSectionImpl oMeasurementSection)
		{
			// Setting the flag before each type mirrors FPOutput; UpdateWellTemperatureFP does not
			// read it, so the net effect is that the flag ends cleared.
			this.m_bUpdateKineticTime = true;
			int nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_BACKGROUND);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_BACKGROUNDTOTAL);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_INTENSITY_PARALLEL);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_INTENSITY_PERPENDICULAR);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_INTENSITY_TOTAL);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_ANISOTROPY);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_VALUE);
			if (nId > 0)
			{
				this.UpdateWellTemperatureFP(oMeasurementCell, oMeasurementSection, this.m_nCurrentCycle, nId, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = false;
		}

		/// <summary>
		/// Sends cycle time and temperature once per FP sub-label type present; the one-shot flag
		/// is armed before each call because each call clears it.
		/// </summary>
		private void FPOutput(MeasurementSectionImpl oMeasurementSection)
		{
			this.m_bUpdateKineticTime = true;
			int nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_BACKGROUND);
			if (nId > 0)
			{
				// GetFPLabelId returns the label id plus the label offset, while the sink expects
				// one less, e.g. id 3 is sent as label 2.
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_BACKGROUNDTOTAL);
			if (nId > 0)
			{
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_INTENSITY_PARALLEL);
			if (nId > 0)
			{
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_INTENSITY_PERPENDICULAR);
			if (nId > 0)
			{
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_INTENSITY_TOTAL);
			if (nId > 0)
			{
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_ANISOTROPY);
			if (nId > 0)
			{
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = true;
			nId = this.GetFPLabelId(oMeasurementSection, null, DataTypeInfo.FP_VALUE);
			if (nId > 0)
			{
				this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nId - 1, m_nCurrentTemperature);
			}
			this.m_bUpdateKineticTime = false;
		}

		// new handling of cycle start time 
		private void SaveCycleStartTime( int nCycleTicker, System.UInt32 nLabelNr )
		{
			if ( this.m_oDictCycleTickerStart.ContainsKey( nLabelNr ) )
			{
				this.m_oDictCycleTickerStart[nLabelNr] = nCycleTicker;
			}
			else
			{
				this.m_oDictCycleTickerStart.Add( nLabelNr, nCycleTicker );
			}
		}

		/// <summary>
		/// Returns the saved start tick, or the current ticker when none is saved, so an unknown
		/// label gets a cycle time of 0.
		/// </summary>
		private int RetrieveCycleStartTime( System.UInt32 nLabelNr )
		{
			if ( this.m_oDictCycleTickerStart.ContainsKey( nLabelNr ) )
			{
				return this.m_oDictCycleTickerStart[nLabelNr];
			}

			return m_nCycleTicker;
		}

		/// <summary>
		/// True only while no well is waiting for its second half, so only the first well of a
		/// batch records the label's start tick.
		/// </summary>
		private bool IsFirstMeasurementDataAbsDW(MeasurementSectionImpl oMeasurementSection, WellData oWellData)
		{
			if( oMeasurementSection.CurrentLabel.AbsWithReference && (m_oWellDataForAbsWithReference.Count == 0) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// True for the second arrival of a well whose first half is stored, but only while the
		/// label number is still 0.
		/// </summary>
		private bool IsFirstReferenceDataAbsDW(MeasurementSectionImpl oMeasurementSection, WellData oWellData)
		{
			if( oMeasurementSection.CurrentLabel.AbsWithReference && 
				(oMeasurementSection.CurrentLabelNr == 0) &&
				m_oWellDataForAbsWithReference.ContainsKey(oWellData.WellIdentifier) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Main path for one well value: rejects it while the sink has queued output, splits
		/// multi-packet and multi-channel data, records ticks and pending values, normalizes times,
		/// then passes it to one handler by scan type and measurement kind.
		/// </summary>
		private bool ProcessWellData(WellData oWellData, DataTypeMeaning oDataMeaning, bool bWithinMultiChannelLoop)
		{
			// ignore data in case OPENED XLS or TXT file is still processing
			if( m_oMeasurementDataOutput.GetQueueLength() > 0 )
			{
				m_oLogging.Debug("ProcessWellData: Messages not yet processed: " + m_oMeasurementDataOutput.GetQueueLength());
				return false;
			}
			
			// check if multiple packet well data
			if (this.IsMultiPacketWellData(oWellData))
			{
				this.ProcessMultiPacketWellData(oWellData, oDataMeaning);
				return true;
			}
			if (this.IsMultiChannelWellData(oWellData))
			{
				this.ProcessMultiChannelWellData(oWellData, oDataMeaning);
				return true;
			}
			if (oWellData.TimeArray != null && oWellData.TimeArray.Length > 0)
			{
				// Every value with ticks updates the global ticker, which later cycle time
				// calculations read.
				this.m_nCycleTicker = oWellData.TimeArray[0];				
				
				// Only a well's first tick is kept; later readings are measured against it.
				if (!m_oFRETStartTimes.ContainsKey(oWellData.WellIdentifier))
				{
					m_oFRETStartTimes.Add(oWellData.WellIdentifier, oWellData.TimeArray[0]);
				}
			}

			MeasurementSectionImpl oMeasurementSection = null;
			oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
			string sZPositionKey = oMeasurementSection.CurrentLabel.WellDataPresentation.GetZPositionKey();
			object oValue;
			if (oWellData.DataDictionary.TryGetValue(sZPositionKey,out oValue))
			{
				if(oValue.GetType() == typeof(Int32))
				{
					m_nZPositionValue = (int) oValue;
					// The Z position is marked for output only when the label has no data yet for
					// this label id and cycle, so it is sent once per label and cycle.
					if ( oMeasurementSection.CurrentLabel.WellExistsNumber( oWellData.LabelId, oWellData.CycleInfo ) <= 0 )
					{
						m_bUpdateZPosPending = true;
					}												
				}
			}
			// In cycle 1 of a plate kinetic, the label's start tick is recorded from the first
			// value that qualifies.
			if(!oMeasurementSection.WellKinetic)
			{
				if(!this.IsInnerKineticWithMultipleLabels() && this.m_nCurrentCycle == 1 )
				{
					// With a reference wavelength, measurement data uses label N and reference
					// data label N+1, so each half gets its own start tick.
					if( oMeasurementSection.CurrentLabel.AbsWithReference )
					{
						if (IsFirstMeasurementDataAbsDW(oMeasurementSection, oWellData))
						{
							SaveCycleStartTime( m_nCycleTicker, oMeasurementSection.CurrentLabelNr );
						}
						else if (IsFirstReferenceDataAbsDW(oMeasurementSection, oWellData))
						{
							SaveCycleStartTime( m_nCycleTicker, oMeasurementSection.CurrentLabelNr + 1 );
						}
					}
					else
					{
						if(m_bUpdateKineticTime)
						{
							SaveCycleStartTime( m_nCycleTicker, oMeasurementSection.CurrentLabelNr );
						}
					}
				}
			}
			// The first reference value moves the label from 0 to 1; later reference values see
			// label 1 and do not move it again.
			if( oMeasurementSection.CurrentLabel.AbsWithReference && IsFirstReferenceDataAbsDW(oMeasurementSection, oWellData) )
			{
				oMeasurementSection.CurrentLabelNr += 1;
				this.m_bUpdateKineticTimeAbsorbanceDualwave = true;
			}

			// notify result output to update progress status
			this.ProcessPendingActivities(oWellData);

			
			//This should be done after activities have been handled 
			//to display COnnecting UVP/vis.
			if( oMeasurementSection.CurrentLabel.WellExistsNumber() == 0 && oWellData.TimeArray != null && oWellData.TimeArray.Length > 0 )
			{
				oMeasurementSection.CurrentLabel.TickStart = oWellData.TimeArray[0];
			}

			// normalize Ticker Value to start of measurement or start of well
			if(oMeasurementSection.WellKinetic)
			{			
				// Well kinetics measure ticks from each well's first reading; channels after the
				// first in a multi-channel loop keep the first channel's start.
				if(m_oLastMeasurementCell == null)
				{
					oMeasurementSection.TickStart = oWellData.TimeArray[0];
				}
				else if(oWellData.WellIdentifier != m_oLastMeasurementCell.WellData.WellIdentifier && !bWithinMultiChannelLoop)
				{
					oMeasurementSection.TickStart = oWellData.TimeArray[0];
				}												
			}

			// remember well data saved
			oMeasurementSection.CurrentLabel.AddWell(oWellData);
			if(oWellData.TimeArray != null)
			{
				// Plate mode: ticks become relative to the label start, e.g. TickStart 12000 and
				// tick 12500 give 500; inner kinetics with several labels are shifted later by the
				// FRET branch.
				if(!oMeasurementSection.WellKinetic && !this.IsInnerKineticWithMultipleLabels())
				{
					for(int i=0; i<oWellData.TimeArray.Length; i++)
					{
						if (oMeasurementSection.S3)
						{
							if (oMeasurementSection.CurrentLabel.MeasMode == "FP")
							{
								// On S3 FP data, pseudo labels keep their raw ticks.
								if (!this.IsFPPseudoLabel(oWellData))
								{
									oWellData.TimeArray[i] -= oMeasurementSection.CurrentLabel.TickStart;
								}
							}
							else 
							{
								oWellData.TimeArray[i] -= oMeasurementSection.CurrentLabel.TickStart;
							}
						}
						else
						{
							oWellData.TimeArray[i] -= oMeasurementSection.CurrentLabel.TickStart;
						}
					}
				}
				else if(oMeasurementSection.WellKinetic)
				{
					for(int i=0; i<oWellData.TimeArray.Length; i++)
					{
						if (oMeasurementSection.S3)
						{
							if (oMeasurementSection.CurrentLabel.MeasMode == "FP")
							{
								if (!this.IsFPPseudoLabel(oWellData))
								{
									// In this branch a tick before the well start is clamped to 0
									// instead of going negative.
									oWellData.TimeArray[i] = Math.Max(oWellData.TimeArray[i] - oMeasurementSection.TickStart, 0);
								}
							}
							else 
							{
								oWellData.TimeArray[i] -= oMeasurementSection.TickStart;
							}
						}
						else
						{
							oWellData.TimeArray[i] -= oMeasurementSection.TickStart;
						}
					}
				}
			}

			// Counts the entries already held for this well, including this one.
			int nNew = oMeasurementSection.CurrentLabel.WellExistsNumber(oWellData);
			if( oMeasurementSection.CurrentLabel.ScanType == ScanMode.Point)
			{
				// The measurement number is rebuilt as count + label id − incoming number in
				// unsigned arithmetic, e.g. count 2, label 1, incoming 1 gives 2.
				oWellData.MeasurementNumber = (uint)nNew + ((uint)oWellData.LabelId - oWellData.MeasurementNumber);

				//MultiColor
				if(!oMeasurementSection.WellKinetic && IsInnerKineticWithMultipleLabels())				
				{										
					// Inner kinetics with several labels report cycle time per label from the
					// well's own first tick, then shift this value's ticks by that start.
					this.UpdateCycleTimeAndTemperatureFRET(oMeasurementSection, oWellData, m_nCurrentCycle, ((int)oWellData.MeasurementNumber - 1), m_nCurrentTemperature, true);

					if (oWellData.TimeArray != null && oWellData.TimeArray.Length > 0)
					{
						int nFRETStartTime = m_oFRETStartTimes[oWellData.WellIdentifier];
						for (int i=0; i < oWellData.TimeArray.Length; i++)
						{
							oWellData.TimeArray[i] -= nFRETStartTime;
						}
					}
				}

				if(m_bCuvetteStarted)
				{
					// In cuvette mode the measurement number is the label id.
					oWellData.MeasurementNumber=(uint)oWellData.LabelId;
				}

				// FP is handled first; an FP well kinetic runs both handlers, and
				// HandleWellKineticData then skips its own cell output for FP.
				if (oMeasurementSection.CurrentLabel.MeasMode == "FP")
				{
					if (oMeasurementSection.WellKinetic)
					{
						this.HandleWellKineticData(oMeasurementSection, oWellData, oDataMeaning);
					}
					this.HandleFPData(oMeasurementSection, oWellData, oDataMeaning);
				}
				else if (oMeasurementSection.WellKinetic)
				{
					this.HandleWellKineticData(oMeasurementSection, oWellData, oDataMeaning);
				}
				else if( oMeasurementSection.CurrentLabel.AbsWithReference )
				{
					this.HandleAbsorbanceWithReferenceData(oMeasurementSection, oWellData, oDataMeaning);
				}
				else if(oMeasurementSection.CurrentLabel.MultipleReadsPerWellPoints > 1)
				{
					this.HandleMultipleReadsPerWellData(oMeasurementSection, oWellData, oDataMeaning);
				}
				else
				{
					this.HandleWellData(oMeasurementSection, oWellData, oDataMeaning);
				}
			}
			else
			{
				// Scan types other than point go to the scan handler regardless of the other
				// flags.
				this.HandleScanData(oMeasurementSection, oWellData, oDataMeaning);
			}
			// PostProcess only acts on cuvette sections.
			this.PostProcess(oMeasurementSection);
			return true;
		}

		/// <summary>
		/// True only for an inner kinetic, not well kinetic, not FP and not dual-colour
		/// luminescence, with more than one label.
		/// </summary>
		private bool IsInnerKineticWithMultipleLabels()
		{
			MeasurementSectionImpl oMeasurementSection = null;
			oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
			
			if(oMeasurementSection.WellKinetic)
			{
				return false;
			}
			if(oMeasurementSection.InnerKinetic)
			{
				if(oMeasurementSection.IsFPMeasurement)
				{
					return false;
				}
				if(oMeasurementSection.IsLumiDualColourMeasurement)
				{
					return false;
				}
				return (oMeasurementSection.Labels > 1);
			}
			return false;
		}

		/// <summary>
		/// Per-label one-shot update of cycle time (ticker minus the well's first tick) and
		/// temperature; the entry is cleared after use and labels without an entry are ignored.
		/// </summary>
		private void UpdateCycleTimeAndTemperatureFRET(MeasurementSectionImpl oMeasurementProxy, WellData oWellData, int nCycle, int nLabel, int nTemperature, bool bNow)
		{
			bool bUpdate = false;			
			if (m_oDictUpdateKineticTime.TryGetValue(nLabel, out bUpdate))
			{
				if (bUpdate)
				{
					// The well must have a recorded first tick; ProcessWellData adds one whenever
					// the data carries ticks.
					int nCycleTime = this.m_nCycleTicker - m_oFRETStartTimes[oWellData.WellIdentifier];
					oMeasurementProxy.CycleTime = nCycleTime;
					oMeasurementProxy.MeasurementData.Temperature = nTemperature;
					m_oMeasurementDataOutput.CycleStartTimeChanged((uint)nCycle, nLabel);
					m_oMeasurementDataOutput.CycleTemperatureChanged((uint)nCycle, nLabel);
				}
				m_oDictUpdateKineticTime[nLabel] = false;
			}
		}

		/// <summary>
		/// Per-label one-shot update of cycle time (ticker minus the label's saved start) and
		/// temperature; the label's entry is cleared even when it was false.
		/// </summary>
		private void UpdateCycleTimeAndTemperature(MeasurementSectionImpl oMeasurementProxy, int nCycle, int nLabel, int nTemperature, bool bNow)
		{
			bool bUpdate = false;			
			if (m_oDictUpdateKineticTime.TryGetValue(nLabel, out bUpdate))
			{
				if (bUpdate)
				{
					int nCycleTime = this.m_nCycleTicker - RetrieveCycleStartTime( (uint)nLabel );
					oMeasurementProxy.CycleTime = nCycleTime;
					oMeasurementProxy.MeasurementData.Temperature = nTemperature;
					m_oMeasurementDataOutput.CycleStartTimeChanged((uint)nCycle, nLabel);
					m_oMeasurementDataOutput.CycleTemperatureChanged((uint)nCycle, nLabel);
				}
				m_oDictUpdateKineticTime[nLabel] = false;
			}
		}		
		
		/// <summary>
		/// Sends Z-position data as a section-less cell and reports progress for it.
		/// </summary>
		private void ProcessZPositionWellData(WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl();
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.DataMeaning = oDataMeaning;
			m_oLogging.Debug("ProcessZPositionWellData for Well: " + oWellData.WellIdentifier);
			m_oLogging.Debug("ProcessZPositionWellData: Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + " finished");
			m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			this.UpdateZPositionProgress(oMeasurementCell);				
		}

		/// <summary>
		/// A missing header entry means single-well data; a present value must be a boxed bool.
		/// </summary>
		private bool IsMultiPacketWellData(WellData oWellData)
		{
			bool bRetVal = false;
			string sKey = "SCAN.HEADER.MULTIPACKET";
			if (oWellData.DataDictionary.ContainsKey(sKey))
			{
				bRetVal = (bool) oWellData.DataDictionary[sKey];
			}
			return bRetVal;
		}

		private bool IsMultiChannelWellData(WellData oWellData)
		{
			bool bRetVal = false;
			string sKey = "SCAN.HEADER.MULTICHANNEL";
			if (oWellData.DataDictionary.ContainsKey(sKey))
			{
				bRetVal = (bool) oWellData.DataDictionary[sKey];
			}
			return bRetVal;
		}

		/// <summary>
		/// Splits a multi-well packet into single wells, processes each, and tracks which wells of
		/// each range are still outstanding to decide when row-wise output ends.
		/// </summary>
		private void ProcessMultiPacketWellData(WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			MeasurementSectionImpl oMeasurementSection = m_oMeasurementDataProvider.GetActualMeasurement();
			WellDataPresentationFlu oWellDataTmp = oMeasurementSection.CurrentLabel.WellDataPresentation as WellDataPresentationFlu;

			// For these two internal device names, output is switched to row-wise while a packet
			// is processed.
			if ( (m_sInternalDeviceName.ToUpperInvariant() == "GUL") || (m_sInternalDeviceName.ToUpperInvariant() == "S3") )
			{
				if (m_oMeasurementDataOutput.Rowwise == false)
				{
					m_oMeasurementDataOutput.Rowwise = true;
				}
			}
			
			// The well lists are rebuilt only when the working copy is empty, i.e. at the start or
			// after all ranges completed.
			if( m_oWellsToProcess.Count == 0)
			{
				CreateWellListToProcess(oMeasurementSection.GetRangeGarlarioStyle(), oMeasurementSection.GetRowCount(), oMeasurementSection.GetColCount());								
			}
			
			System.Collections.Generic.List<WellData> oWellDataList = this.SplitMultiPacketWellData(oWellData, oDataMeaning);
			foreach (WellData oWellDataTmp1 in oWellDataList)			
			{
				// Wells outside the selected range carry this suffix and are skipped entirely.
				if (oWellDataTmp1.WellIdentifier.EndsWith("_NOT_SELECTED") == false)			// only well data within scan range are of interest
				{
					// Retries without pause until ProcessWellData accepts the well, i.e. until the
					// sink's queue is empty.
					while (!this.ProcessWellData(oWellDataTmp1, oDataMeaning, false))
					{
					}
					if( m_oWellsToProcessSearchHelper.ContainsKey(oWellDataTmp1.WellIdentifier) )
					{
						string sKey = m_oWellsToProcessSearchHelper[oWellDataTmp1.WellIdentifier];
						if( m_oWellsToProcess.ContainsKey(sKey) && 
							m_oWellsToProcess[sKey] != null &&
							m_oWellsToProcess[sKey].Contains(oWellDataTmp1.WellIdentifier) )
						{
							m_oWellsToProcess[sKey].Remove(oWellDataTmp1.WellIdentifier);
							if( m_oWellsToProcess[sKey].Count == 0)
							{
								// An emptied range is marked null instead of removed so the
								// cleanup below can detect that a range has just completed.
								m_oWellsToProcess[sKey] = null;
							}
						}
					}
				}
			}

			if( (m_sInternalDeviceName.ToUpperInvariant() == "GUL") || (m_sInternalDeviceName.ToUpperInvariant() == "S3") )
			{
				bool flagFound = false;
				// Keys are removed one at a time with a fresh enumeration, because a dictionary
				// cannot change while it is being enumerated.
				while( m_oWellsToProcess.ContainsValue(null) )
				{
					flagFound = true;
					foreach( string key in m_oWellsToProcess.Keys)
					{
						if( m_oWellsToProcess[key] == null )
						{
							m_oWellsToProcess.Remove(key);
							break;
						}
					}
				}
				// Row-wise output ends when a range completed in this packet, or when nothing is
				// left and the ranges included a single-well or single-column range.
				if (flagFound || (m_oWellsToProcess.Count == 0 && m_bWellsToProcessWORange))
				{
					m_oMeasurementDataOutput.Rowwise = false;
				}
			}
		}

		/// <summary>
		/// Builds the per-range lists of expected wells from a "from:to|from:to" range string,
		/// keeping the backup when the string is unchanged, and refreshes the working copy and
		/// reverse lookup.
		/// </summary>
		private void CreateWellListToProcess(string sRangeList, int iRowCount, int iColCount)
		{
			if(m_oWellsToProcessBackUp.Count == 0 || sRangeList != m_sCurrentRanges)
			{
				m_oWellsToProcessBackUp.Clear();
				// Empty parts are dropped, so "A1:B12||C1:D12" gives two ranges.
				string[] sUnsides = sRangeList.Split(new Char[] {'|'},StringSplitOptions.RemoveEmptyEntries);

				foreach (string sUnside in sUnsides)
				{
					string[] sSides = sUnside.Split(new Char[] {':'});
					// A range whose two ends are equal, such as "A1:A1", adds no list and only
					// sets the single-range flag.
					if(!sSides[0].Equals(sSides[1]))
					{
						// parse letters and numbers
						int iCounter = 0;
						while(!char.IsDigit(sSides[0],iCounter)) iCounter++;
						string sFromAlpha = sSides[0].Substring(0,iCounter);
						int iFromNum = int.Parse(sSides[0].Substring(iCounter));
						iCounter = 0;
						while(!char.IsDigit(sSides[1],iCounter)) iCounter++;
						string sToAlpha = sSides[1].Substring(0,iCounter);
						int iToNum = int.Parse(sSides[1].Substring(iCounter));

						// A range within one column, such as "A1:H1", is also skipped and only
						// sets the flag.
						if(iFromNum != iToNum)
						{
							int iFromAlphaAsNum = this.CalculateNumValueFromString(sFromAlpha);
							int iToAlphaAsNum = this.CalculateNumValueFromString(sToAlpha);
						
							FillWellsToProcessBackUpDirectory(sUnside, iFromAlphaAsNum, iFromNum, iToAlphaAsNum, iToNum);
						
						}
						else
						{
							m_bWellsToProcessWORange = true;
						}
					}
					else
					{
						m_bWellsToProcessWORange = true;
					}
				}
			}
			// Each call gives a fresh copy, so removing processed wells never touches the backup.
			m_oWellsToProcess = this.DeepCopyWellsToProcess();

			if( m_oWellsToProcessSearchHelper.Count == 0 || sRangeList != m_sCurrentRanges)
			{
				m_oWellsToProcessSearchHelper.Clear();
				m_sCurrentRanges = sRangeList;
				foreach (string sKey in m_oWellsToProcess.Keys)
				{
					foreach (string sMapValue in m_oWellsToProcess[sKey])
					{
						// A well that appears in two ranges makes Add throw ArgumentException,
						// because a key may be added only once.
						m_oWellsToProcessSearchHelper.Add(sMapValue, sKey);
					}
				}																	
			}			
		}

		/// <summary>
		/// Adds wells for one rectangular range: more than 9 columns gives one entry per row keyed
		/// "A1:A12", otherwise one entry for the whole range keyed by the original text.
		/// </summary>
		private void FillWellsToProcessBackUpDirectory(string sRange, int iFromAlphaAsNum, int iFromNum, int iToAlphaAsNum,int iToNum)
		{			
			// "A1:B12" has 12 columns and gives the keys "A1:A12" and "B1:B12"; "A1:C3" has 3 and
			// gives one key with 9 wells.
			if(iToNum - iFromNum + 1 > 9)
			{												
				for(int iX = iFromAlphaAsNum; iX <= iToAlphaAsNum; iX++)
				{													
					System.Collections.Generic.List<string> oWellsOfRow = new System.Collections.Generic.List<string>() ;
					int iInnerCounter = 0;										
					for(iInnerCounter = iFromNum; iInnerCounter <= iToNum; iInnerCounter++)
					{
						string sInsertElement = this.CalculateStringValueFromNum(iX) + iInnerCounter ;
						oWellsOfRow.Add(sInsertElement);
					}
					// Sorting is by string, so "A10" precedes "A2".
					oWellsOfRow.Sort();
					// iInnerCounter ends one past iToNum, so the key uses iInnerCounter − 1 as the
					// last column.
					this.m_oWellsToProcessBackUp.Add(CalculateStringValueFromNum(iX) + iFromNum + ":" + CalculateStringValueFromNum(iX) + (iInnerCounter-1) + "",oWellsOfRow);					
				}
			}
			else
			{
				System.Collections.Generic.List<string> oWellsOfSide = new System.Collections.Generic.List<string>();
				for(int iX = iFromAlphaAsNum; iX <= iToAlphaAsNum; iX++)
				{
					for(int iY = iFromNum; iY <= iToNum; iY++)
					{
						string sInsertElement = this.CalculateStringValueFromNum(iX) + iY ;
						oWellsOfSide.Add(sInsertElement);
					}
				}				
				oWellsOfSide.Sort();
				this.m_oWellsToProcessBackUp.Add(sRange, oWellsOfSide);
			}
		}		

		/// <summary>
		/// Copies each list so removals in m_oWellsToProcess leave m_oWellsToProcessBackUp
		/// unchanged.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> DeepCopyWellsToProcess()
		{
			System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> oWellsToProcess = new System.Collections.Generic.Dictionary<string,System.Collections.Generic.List<string>>(m_oWellsToProcessBackUp.Count);
			foreach (string sRange in m_oWellsToProcessBackUp.Keys)
			{
				System.Collections.Generic.List<string> oWellsOfSide = new System.Collections.Generic.List<string>(m_oWellsToProcessBackUp[sRange].Count);
				foreach (string sWellName in m_oWellsToProcessBackUp[sRange])
				{
					oWellsOfSide.Add(sWellName);
				}
				oWellsToProcess.Add(sRange,oWellsOfSide);
			}
			return oWellsToProcess;			
		}

		/// <summary>
		/// Turns a 1-based row number into letters, A to Z and then AA: 28 gives 28 % 26 = 2 → "B",
		/// then (28 − 2) / 26 = 1 → "A", reversed "AB"; 26 gives "Z" and 0 gives "".
		/// </summary>
		private string CalculateStringValueFromNum(int iCharValue)
		{
			string sRetVal = "";
			const int iCharsInAlphabeth = 26;
			bool bContinue = true;
			
			while (bContinue)
			{
				int iCellValue = iCharValue%iCharsInAlphabeth;				
				if ( iCellValue == 0 && (iCharValue/iCharsInAlphabeth) == 0)
				{
					bContinue = false;
				}
				else
				{
					// A remainder of 0 stands for Z, since this numbering has no zero digit.
					if ( iCellValue == 0 )
					{
						iCellValue = iCharsInAlphabeth;
					}				
					sRetVal += Convert.ToString( Convert.ToChar ( iCellValue + 64 ));				
					iCharValue -= iCellValue; 
					iCharValue /= iCharsInAlphabeth;				
				}
			}
			// Letters are produced least significant first, so the string is reversed before
			// returning.
			char[] oCharArray = sRetVal.ToCharArray();
			sRetVal = "";
			for( int i = oCharArray.Length -1; 0<=i; i--)
			{
				sRetVal += oCharArray[i];
			}
			return sRetVal;
		}

		/// <summary>
		/// Inverse of CalculateStringValueFromNum: "AB" gives 1 × 26 + 2 = 28.
		/// </summary>
		private int CalculateNumValueFromString(string sInputstring)
		{
			const int iCharsInAlphabeth = 26;
			char[] oCharArray = sInputstring.ToCharArray();
			int iRetVal = 0;
			double iExponent = 0;
			for(int i = oCharArray.Length -1; 0 <= i; i--)
			{
				iRetVal += this.GetNumValue(oCharArray[i]) * (int) Math.Pow(iCharsInAlphabeth, iExponent);
				iExponent++;
			}
			return iRetVal;			
		}

		/// <summary>
		/// Maps 'A' to 1 by subtracting 64 from the character code; lower-case letters give values
		/// above 26, e.g. 'a' gives 33.
		/// </summary>
		private int GetNumValue(char cValue)
		{
			byte bTempValue = Convert.ToByte(cValue);
			int iRetVal = Convert.ToInt16(bTempValue);
			iRetVal -= 64;
			return iRetVal;
		}

		/// <summary>
		/// Splits a multi-channel packet and processes each selected channel as its own value,
		/// keeping the scan counter and the last cell tied to the packet's first channel.
		/// </summary>
		private void ProcessMultiChannelWellData(WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			System.Collections.Generic.List<WellData> oWellDataList = this.SplitMultiPacketWellData(oWellData, oDataMeaning);
			int i = 0;
			MeasurementCellImpl oLastMeasurementCell = null;
			int iValidWells = 0;
			foreach (WellData oWellDataTmp in oWellDataList)
			{
				if (oWellDataTmp.WellIdentifier.EndsWith("_NOT_SELECTED") == false)			// only well data within scan range are of interest
				{
					iValidWells++;
				}
			}

			foreach (WellData oWellDataTmp in oWellDataList)			
			{
				if (oWellDataTmp.WellIdentifier.EndsWith("_NOT_SELECTED") == false)			// only well data within scan range are of interest
				{
					if( i < (iValidWells - 1))
					{
						// Every selected channel but the last lowers the scan point counter that
						// each scan value raises, so the whole packet counts as one scan point:
						// with 3 channels, −1 +1 −1 +1 +1 = +1.
						this.m_nScanPointsCounter--;
					}
					
					// Channels after the first are flagged as inside the loop, so well-kinetic
					// time normalization keeps the first channel's start tick.
					while (!this.ProcessWellData(oWellDataTmp, oDataMeaning, i>0))
					{
					}
					if (i <= 0)
					{
						oLastMeasurementCell = this.m_oLastMeasurementCell; // save the 1st measurment cell of scan
					}
					i++;
				}
			}
			if (oLastMeasurementCell != null)
			{
				// Restoring the first channel's cell makes the next packet compare wells against
				// it, which keeps well-kinetic cycle times measured from the packet's first
				// channel.
				this.m_oLastMeasurementCell = oLastMeasurementCell; // keep the 1st measurment of scan to ensure correct calculating of cycle time for wellkinetic
			}
			// Allows well-kinetic cycle times again after each packet.
			this.m_bUpdateWellKineticTime = true;
		}

		/// <summary>
		/// Builds one WellData per well identifier, copying the packet header and taking element i
		/// of each per-well array; array types that do not match fall back to the shared value or
		/// leave the key out.
		/// </summary>
		private System.Collections.Generic.List<WellData> SplitMultiPacketWellData(WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			int iCount = oWellData.WellIdentifiers.Length;			
			System.Collections.Generic.List<WellData> oWellDataList = new System.Collections.Generic.List<WellData>(iCount);
			// create WellData for each well 
			for (int i=0; i<iCount; i++)
			{
				WellData oOneWellData = new WellData(oWellData.Guid);
				oOneWellData.LabelId = oWellData.LabelId;
				oOneWellData.CycleInfo = oWellData.CycleInfo;
				oOneWellData.DataName = oWellData.DataName;
				oOneWellData.MeasurementNumber = oWellData.MeasurementNumber;
				oOneWellData.SequenceNumber = oWellData.SequenceNumber;
				oOneWellData.WellIdentifiers = new string[1] { oWellData.WellIdentifiers[i] };
				if (oWellData.Rows.Length >= i)
				{
					oOneWellData.Rows = new System.UInt32[1] { oWellData.Rows[i] };
				}
				if (oWellData.Columns.Length >= i)
				{
					oOneWellData.Columns = new System.UInt32[1] { oWellData.Columns[i] };
				}
				// copy all values that are single valued
				string[] sSingleKeys = { "SCAN.SYSTEM.TICKER",  "SCAN.HEADER.LABEL",  "SCAN.HEADER.EXFILTER",  
					"SCAN.HEADER.EMFILTER", "SCAN.CALIBRATION.TYPE", 
					"SCAN.CALIBRATION.VALUE", "SCAN.HEADER.ZPOSITION", "SCAN.HEADER.GAIN.INDEX", "SCAN.HEADER.GAIN"  };
				// Header keys that hold one value for the whole packet are copied to every well
				// unchanged.
				foreach (string sKey in sSingleKeys)
				{
					object oValue;
					if(oWellData.DataDictionary.TryGetValue(sKey,out oValue))
					{
						oOneWellData.DataDictionary.Add(sKey, oValue); 
					}
				}
				string sKeyTicker = "SCAN.SIGNAL.TICKER";
				object oDataTicker;
				if(oWellData.DataDictionary.TryGetValue(sKeyTicker,out oDataTicker))
				{
					int[][] oTickerData = oDataTicker as int[][];
					if (oTickerData != null && oTickerData.GetLength(0)>=i)
					{
						oOneWellData.DataDictionary.Add(sKeyTicker, oTickerData[i]);
					}
					else
					{
						// When the ticker is a flat int array, every well gets the same array.
						int[] oDataTickerOneWell = oDataTicker as int[];
						if (oDataTickerOneWell != null)		// e.g. Absorbance data of multichannel measurement
						{
							oOneWellData.DataDictionary.Add(sKeyTicker, oDataTickerOneWell);
						}
					}
				}
				string sKeyValidation = "SCAN.SIGNAL.VALIDATION";
				object oDataValidation;
				if(oWellData.DataDictionary.TryGetValue(sKeyValidation,out oDataValidation))
				{
					string[] oValidationData = oDataValidation as string[];
					if (oValidationData != null && oValidationData.GetLength(0)>=i)
					{
						oOneWellData.DataDictionary.Add(sKeyValidation, oValidationData[i]);
					}
				}
				string sKeyValidationDetails = "SCAN.SIGNAL.VALIDATION.DETAILS";
				object oDataValidationDetails;
				if(oWellData.DataDictionary.TryGetValue(sKeyValidationDetails,out oDataValidationDetails))
				{
					string[][] oValidationDetailsData = oDataValidationDetails as string[][];
					if (oValidationDetailsData != null && oValidationDetailsData.GetLength(0)>=i)
					{
						oOneWellData.DataDictionary.Add(sKeyValidationDetails, oValidationDetailsData[i]);
					}
					else
					{
						// When details are a flat string array, every well gets the same array.
						string[] sValidationDetailsAll = oDataValidationDetails as string[];
						if (sValidationDetailsAll != null)
						{
							oOneWellData.DataDictionary.Add(sKeyValidationDetails, sValidationDetailsAll);
						}
					}
				}
				string sKeyMean = "SCAN.SIGNAL.VALUE.MEAN";
				object oDataMean;
				if(oWellData.DataDictionary.TryGetValue(sKeyMean,out oDataMean))
				{
					double[] oMeanData = oDataMean as double[];
					if (oMeanData != null && oMeanData.GetLength(0)>=i)
					{
						oOneWellData.DataDictionary.Add(sKeyMean, oMeanData[i]);
					}
				}
				string sKeyOD = "SCAN.SIGNAL.VALUE.OD";
				object oDataOD;
				if(oWellData.DataDictionary.TryGetValue(sKeyOD,out oDataOD))
				{
					double[] oODData = oDataOD as double[];
					if (oODData != null && oODData.GetLength(0)>=i)
					{
						oOneWellData.DataDictionary.Add(sKeyOD, oODData[i]);
					}
					else	// OD is absorbtion measurement is single value per well (same values for all wells)
					{
						double dValue = 0.0;
						if (Double.TryParse(oDataOD.ToString(), out dValue))
						{
							oOneWellData.DataDictionary.Add(sKeyOD, dValue);
						}
					}
				}

				// multiple values for Mean, OD and Detail
				string sKeyMultipleReads = "SCAN.MULTIPLEREADS";
				object oMultipleReads;
				if (oWellData.DataDictionary.TryGetValue(sKeyMultipleReads,out oMultipleReads))
				{
					// Each entry is a "[row,col]" string, parsed later by
					// HandleMultipleReadsPerWellData.
					string[] oMultipleReadsArray = oMultipleReads as string[];		// string with syntax [x,y]
					if (oMultipleReadsArray != null && oMultipleReadsArray.GetLength(0)>=i)
					{
						oOneWellData.DataDictionary.Add(sKeyMultipleReads, oMultipleReadsArray[i]);
					}
				}

				oWellDataList.Add(oOneWellData);
			}

			return oWellDataList;
		}

		/// <summary>
		/// For cuvette sections, reports cycle time and temperature after a well whose label holds
		/// at most one entry for this cycle, then arms the next update while a kinetic runs.
		/// </summary>
		private void PostProcess(MeasurementSectionImpl oMeasurementSection)
		{
			if (this.m_bUpdateKineticTime && oMeasurementSection.IsCuvette)
			{				
				int iDataSets = 0;
				// The label id is shifted by one for this lookup, matching how the label stores
				// its entries.
				iDataSets = oMeasurementSection.CurrentLabel.GetNrOfEntriesForOneWell(m_oLastMeasurementCell.GetLabelId() + 1, this.m_nCurrentCycle);
				if (iDataSets <= 1)
				{
					this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, m_oLastMeasurementCell.GetLabelId(), this.m_nCurrentTemperature);							
				}					
				// Rearming means the next first-entry well in a kinetic cuvette run reports its
				// time as well.
				if (this.m_nCurrentCycle > 0 && iDataSets <= 1)
				{
					this.m_bUpdateKineticTime = true;
				}					
			}
		}		
		
		/// <summary>
		/// Handle well data with normal dataflow (not well kinetic, one value per well).
		/// </summary>
		/// <param name="oMeasurementSection">The section of the measurement to handle.</param>
		/// <param name="oWellData">The new well data.</param>
		private void HandleWellData(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			// Adding the current label number makes numbers unique across labels within the
			// section.
			oWellData.MeasurementNumber += oMeasurementSection.CurrentLabelNr;
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.DataMeaning = oDataMeaning;
			m_oLastMeasurementCell = oMeasurementCell;
			
			m_oLogging.Debug("HandleWellData for Well: " + oWellData.WellIdentifier);
			
			// handle kinetic data for inner kinetic measurements (Abs)
			if (m_nCurrentCycle > 0)
			{
				int nMultiColorNr = oMeasurementSection.CurrentLabel.MultiColorLabelNr;
				int nLabelId = oMeasurementCell.GetLabelId();
				// Multi-colour labels report cycle time per label id; the first entry of a label
				// in this cycle arms the update.
				if(nMultiColorNr > 0 && nLabelId > 0)
				{
					if ( oMeasurementSection.CurrentLabel.WellExistsNumber( nLabelId, oWellData.CycleInfo ) <= 1 )
					{
						this.m_bUpdateKineticTime = true;
					}
					this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, nLabelId, oMeasurementSection.MeasurementData.Temperature);					
				}
			}
			
			// output well data
			if(this.m_bCuvetteStarted)
			{
				// Cuvette cells carry the loop number so each run's values can be told apart.
				oMeasurementCell.CuvetteLoop=this.m_nCuvetteLoop;
				this.HandleCuvetteData(oMeasurementSection, oMeasurementCell, oWellData, oDataMeaning);
			}
			else
			{
				m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			}
			
			m_oLogging.Debug("HandleWellData: Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + " finished");
			UpdateProgress(oMeasurementCell);				
		}

		/// <summary>
		/// Sends the raw cuvette cell and, when the section has cuvette blanks, a blank cell and a
		/// blank-corrected cell; the current label must use the absorbance presentation, or the
		/// cast throws InvalidCastException.
		/// </summary>
		private void HandleCuvetteData(MeasurementSectionImpl oMeasurementSection, MeasurementCellImpl oMeasurementCell, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			WellDataPresentationAbs oWDPresAbs = (WellDataPresentationAbs)oMeasurementSection.CurrentLabel.WellDataPresentation;
			oMeasurementCell.DataMeaning=DataTypeMeaning.CuvetteData;

			m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			
			if(oMeasurementSection.HasCuvetteBlanks)
			{				
				if (oWellData.DataDictionary.ContainsKey(oWDPresAbs.GetCuvetteBlankValueKey()))
				{
					if (oWellData.DataDictionary.ContainsKey(oWDPresAbs.GetCuvetteBlankTimestamp()))
					{
						// The blank's timestamp is taken only when present, and is shown once
						// through an info entry.
						this.m_oCuvetteBlankMeasurementTimeStamp = (System.DateTime) oWellData.DataDictionary[oWDPresAbs.GetCuvetteBlankTimestamp()];
						if (this.m_bBlankInfo == false)
						{
							int nWarning = oMeasurementSection.MeasurementData.Warnings.Add(ParamLocalization.BLANK_DATA_FROM + m_oCuvetteBlankMeasurementTimeStamp.ToString());
							m_oMeasurementDataOutput.Info(nWarning);
							this.m_bBlankInfo = true;
						}
					}

					// blank correction
					double dDWMean = (double) oWellData.DataDictionary[oWDPresAbs.GetMeanValueKey()];
					double dDWMeanBlank = double.NaN;
					object oDataCuvetteBlank;
					if(oWellData.DataDictionary.TryGetValue(oWDPresAbs.GetCuvetteBlankValueKey(),out oDataCuvetteBlank))
					{
						dDWMeanBlank = (double) oDataCuvetteBlank;
					}
					MeasurementCellImpl oMeasurementCellBlank = new MeasurementCellImpl(oMeasurementSection);
					oMeasurementCellBlank.WavelengthEm = oMeasurementCell.WavelengthEm;
					oMeasurementCellBlank.WavelengthEx = oMeasurementCell.WavelengthEx;
					oMeasurementCellBlank.Wavelength = oMeasurementCell.Wavelength;
					// Each derived cell works on its own clone, so the raw cell's data is left
					// unchanged.
					WellData oWellDataBlank = (WellData) oWellData.Clone();
					oWellDataBlank.DataDictionary[oWDPresAbs.GetMeanValueKey()] = dDWMeanBlank;

					if(Double.IsNaN(dDWMeanBlank))
					{
						oWellDataBlank.DataDictionary[oWDPresAbs.GetValidationKey()] = "INVALID";
					}
					else
					{
						oWellDataBlank.DataDictionary[oWDPresAbs.GetValidationKey()] = "VALID";
					}
						
					oMeasurementCellBlank.WellData = oWellDataBlank;
					oMeasurementCellBlank.DataMeaning=DataTypeMeaning.CuvetteBlank;
					oMeasurementCellBlank.CuvetteLoop=this.m_nCuvetteLoop;
					m_oMeasurementDataOutput.CellChanged(oMeasurementCellBlank);
					MeasurementCellImpl oMeasurementCellCorrected = new MeasurementCellImpl(oMeasurementSection);
					oMeasurementCellCorrected.WavelengthEm = oMeasurementCell.WavelengthEm;
					oMeasurementCellCorrected.WavelengthEx = oMeasurementCell.WavelengthEx;
					oMeasurementCellCorrected.Wavelength = oMeasurementCell.Wavelength;
					WellData oWellDataCorrected = (WellData) oWellData.Clone();
					if(Double.IsNaN(dDWMeanBlank))
					{
						oWellDataCorrected.DataDictionary[oWDPresAbs.GetValidationKey()] = "INVALID";
					}
					else if(oWellData.DataDictionary[oWDPresAbs.GetValidationKey()].ToString() == "INVALID")
					{
						oWellDataCorrected.DataDictionary[oWDPresAbs.GetValidationKey()] = "INVALID";						
					}
					else
					{
						// Corrected mean is raw minus blank, e.g. 0.85 − 0.05 = 0.80; a raw value
						// already marked INVALID stays INVALID.
						oWellDataCorrected.DataDictionary[oWDPresAbs.GetMeanValueKey()] = dDWMean - dDWMeanBlank;
						oWellDataCorrected.DataDictionary[oWDPresAbs.GetValidationKey()] = "VALID";
					}
					oMeasurementCellCorrected.WellData = oWellDataCorrected;
					oMeasurementCellCorrected.DataMeaning=DataTypeMeaning.CuvetteBlankDataCorrected;
					oMeasurementCellCorrected.CuvetteLoop=this.m_nCuvetteLoop;
					m_oMeasurementDataOutput.CellChanged(oMeasurementCellCorrected);
				}
				else // send blank data INVALID
				{
					MeasurementCellImpl oMeasurementCellBlank = new MeasurementCellImpl(oMeasurementSection);
					oMeasurementCellBlank.WavelengthEm = oMeasurementCell.WavelengthEm;
					oMeasurementCellBlank.WavelengthEx = oMeasurementCell.WavelengthEx;
					oMeasurementCellBlank.Wavelength = oMeasurementCell.Wavelength;
					WellData oWellDataBlank = (WellData) oWellData.Clone();
					// Without blank data, both derived cells carry 0 and the CUVETTE.NONE
					// validation so the sink still receives the full set of three cells.
					oWellDataBlank.DataDictionary[oWDPresAbs.GetMeanValueKey()] = 0.0f;
					oWellDataBlank.DataDictionary[oWDPresAbs.GetValidationKey()] = "CUVETTE.NONE";
					oMeasurementCellBlank.WellData = oWellDataBlank;
					oMeasurementCellBlank.DataMeaning=DataTypeMeaning.CuvetteBlank;
					oMeasurementCellBlank.CuvetteLoop=this.m_nCuvetteLoop;
					m_oMeasurementDataOutput.CellChanged(oMeasurementCellBlank);
					MeasurementCellImpl oMeasurementCellCorrected = new MeasurementCellImpl(oMeasurementSection);
					oMeasurementCellCorrected.WavelengthEm = oMeasurementCell.WavelengthEm;
					oMeasurementCellCorrected.WavelengthEx = oMeasurementCell.WavelengthEx;
					oMeasurementCellCorrected.Wavelength = oMeasurementCell.Wavelength;
					WellData oWellDataCorrected = (WellData) oWellData.Clone();
					oWellDataCorrected.DataDictionary[oWDPresAbs.GetMeanValueKey()] = 0.0f;
					oWellDataCorrected.DataDictionary[oWDPresAbs.GetValidationKey()] = "CUVETTE.NONE";
					oMeasurementCellCorrected.WellData = oWellDataCorrected;
					oMeasurementCellCorrected.DataMeaning=DataTypeMeaning.CuvetteBlankDataCorrected;
					oMeasurementCellCorrected.CuvetteLoop=this.m_nCuvetteLoop;
					m_oMeasurementDataOutput.CellChanged(oMeasurementCellCorrected);
				}
			}
		}

		/// <summary>
		/// Sends one cell for each FP sub-label type present, each with its own label id and with a
		/// meaning derived from the well's position in the blank and G-factor ranges, then passes
		/// on the G-factor.
		/// </summary>
		private void HandleFPData(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			m_oLogging.Debug("HandleFPData for Well: " + oWellData.WellIdentifier);
			WellDataPresentationFP oWDPresFP = (WellDataPresentationFP)oMeasurementSection.CurrentLabel.WellDataPresentation;
			if (oWellData.DataDictionary.ContainsKey(oWDPresFP.GetGFactorKey()))
			{
				double dNewGFactorValue = (double) oWellData.DataDictionary[oWDPresFP.GetGFactorKey()];
			}
			int iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_BACKGROUND);
			// Background values are only accepted from label id 1 and total background from label
			// id 2.
			if ((iId > 0) && (oWellData.LabelId == 1))
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_BACKGROUND);
				oWellData.MeasurementNumber = (uint)iId;
				// The meaning is recomputed from the well's position, so the meaning passed in
				// only stays when no FP sub-label is found.
				oDataMeaning = this.DetermineMeaning(oMeasurementSection, oWellData, oDataMeaning);
				HandleFPDataSub(oMeasurementSection, oWellData, DataTypeInfo.FP_BACKGROUND, oDataMeaning);
			}
			iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_BACKGROUNDTOTAL);
			if ((iId > 0) && (oWellData.LabelId == 2))
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_BACKGROUNDTOTAL );
				oWellData.MeasurementNumber = (uint)iId;
				oDataMeaning = this.DetermineMeaning(oMeasurementSection, oWellData, oDataMeaning);
				HandleFPDataSub(oMeasurementSection, oWellData, DataTypeInfo.FP_BACKGROUNDTOTAL, oDataMeaning);
			}
			iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_INTENSITY_PARALLEL);
			if (iId > 0)
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_INTENSITY_PARALLEL);
				oDataMeaning = this.DetermineMeaning(oMeasurementSection, oWellData, oDataMeaning);
				HandleFPDataType(oMeasurementSection, oWellData, iId, DataTypeInfo.FP_INTENSITY_PARALLEL, oWDPresFP.GetPolarizationIntensityParallelKey(), oDataMeaning);
			}
			iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_INTENSITY_PERPENDICULAR);
			if (iId > 0)
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_INTENSITY_PERPENDICULAR);
				oDataMeaning = this.DetermineMeaning(oMeasurementSection, oWellData, oDataMeaning);
				HandleFPDataType(oMeasurementSection, oWellData, iId, DataTypeInfo.FP_INTENSITY_PERPENDICULAR, oWDPresFP.GetPolarizationIntensityPerpendicularKey(), oDataMeaning);
			}
			iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_INTENSITY_TOTAL);
			if (iId > 0)
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_INTENSITY_TOTAL);
				oDataMeaning = this.DetermineMeaning(oMeasurementSection, oWellData, oDataMeaning);
				HandleFPDataType(oMeasurementSection, oWellData, iId, DataTypeInfo.FP_INTENSITY_TOTAL, oWDPresFP.GetPolarizationIntensityTotalKey(), oDataMeaning);
			}
			iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_ANISOTROPY);
			if (iId > 0)
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_ANISOTROPY);
				oDataMeaning = this.DetermineMeaning(oMeasurementSection, oWellData, oDataMeaning);
				HandleFPDataType(oMeasurementSection, oWellData, iId, DataTypeInfo.FP_ANISOTROPY, oWDPresFP.GetPolarizationAnisotropyKey(), oDataMeaning);
			}
			iId = this.GetFPLabelId(oMeasurementSection, oWellData, DataTypeInfo.FP_VALUE);
			if (iId > 0)
			{
				m_oLogging.Debug("HandleFPData: Type=" + DataTypeInfo.FP_VALUE);
				oDataMeaning = this.DetermineMeaning( oMeasurementSection, oWellData, oDataMeaning );
				HandleFPDataType(oMeasurementSection, oWellData, iId, DataTypeInfo.FP_VALUE, oWDPresFP.GetPolarizationValueKey(), oDataMeaning);
			}
			// The G-factor is passed on after all sub-label cells have been sent.
			HandleGFactor(oMeasurementSection, oWellData, oWDPresFP.GetGFactorKey());
			m_oLogging.Debug("HandleFPData: Row=" + oWellData.Row + ", Col=" + oWellData.Col + " finished");
		}

		/// <summary>
		/// Derives a meaning from the well's position: G-factor reference wins over everything,
		/// then G-factor blank together with measurement blank, then each alone, else measurement
		/// data.
		/// </summary>
		private DataTypeMeaning DetermineMeaning( MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oMeaning )
		{
			bool bGFRange = oMeasurementSection.IsInGFactorReferenceRange((int)oWellData.Row, (int)oWellData.Col);
			bool bGFBRange = oMeasurementSection.IsInGFactorBlankRange((int)oWellData.Row, (int)oWellData.Col);
			bool bMRange = oMeasurementSection.IsInMeasurementBlankRange((int)oWellData.Row, (int)oWellData.Col);
			
			if (bGFRange)
			{
				return DataTypeMeaning.GFactorReference;
			}
			if (bGFBRange && bMRange)
			{
				return DataTypeMeaning.GFactorBlankAndBlank;
			}
			if (bGFBRange)
			{
				return DataTypeMeaning.GFactorBlank;
			}
			if (bMRange)
			{
				return DataTypeMeaning.Blank;
			}
			return DataTypeMeaning.MeasurementData;
		}

		/// <summary>
		/// Sends one FP sub-label cell when the value is present or invalid; blank and G-factor
		/// blank wells, and invalid values, are sent marked INVALID, and a valid value with no
		/// entry sends nothing.
		/// </summary>
		private void HandleFPDataType(MeasurementSectionImpl oMeasurementSection, WellData oWellData, int nId, DataTypeInfo oType, string sKey, DataTypeMeaning oDataMeaning)
		{
			oWellData.MeasurementNumber= (uint)nId;
			if(oWellData.DataDictionary.ContainsKey(sKey) || !IsFPValid(oMeasurementSection, oWellData, oType, oDataMeaning) )
			{
				bool bInvalid = false;
				object oValidationValue;
				if (oWellData.DataDictionary.TryGetValue(sKey, out oValidationValue))
				{
					if (oValidationValue.ToString() == "INVALID")
					{
						bInvalid = true;
					}
				}
				// The clone keeps the INVALID mark from spreading to the other sub-labels that
				// share this well data.
				WellData oWellDataTmp = (WellData) oWellData.Clone();
				if (bInvalid || IsMeasurementBlank(oWellData, oType, oDataMeaning) 
					|| IsGFactorBlank(oWellData, oType, oDataMeaning) 
					|| !IsFPValid(oMeasurementSection, oWellData, oType, oDataMeaning))
				{
					oWellDataTmp.DataDictionary[oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationKey()] = "INVALID";
				}
				HandleFPDataSub(oMeasurementSection, oWellDataTmp, oType, oDataMeaning);
			}
		}

		/// <summary>
		/// True for the five value types in measurement-blank wells; the background types never
		/// count as blanks.
		/// </summary>
		private bool IsMeasurementBlank(WellData oWellData, DataTypeInfo oType, DataTypeMeaning oDataMeaning)
		{
			if (( oType == DataTypeInfo.FP_ANISOTROPY ||
				oType == DataTypeInfo.FP_INTENSITY_PERPENDICULAR ||
				oType == DataTypeInfo.FP_INTENSITY_PARALLEL ||
				oType == DataTypeInfo.FP_INTENSITY_TOTAL ||
				oType == DataTypeInfo.FP_VALUE ) && ( oDataMeaning == DataTypeMeaning.Blank || oDataMeaning == DataTypeMeaning.GFactorBlankAndBlank ))
			{
				return true;
			}
			return false;
		}

		private bool IsGFactorBlank(WellData oWellData, DataTypeInfo oType, DataTypeMeaning oDataMeaning)
		{
			if (( oType == DataTypeInfo.FP_ANISOTROPY ||
				oType == DataTypeInfo.FP_INTENSITY_PERPENDICULAR ||
				oType == DataTypeInfo.FP_INTENSITY_PARALLEL ||
				oType == DataTypeInfo.FP_INTENSITY_TOTAL ||
				oType == DataTypeInfo.FP_VALUE ) && oDataMeaning == DataTypeMeaning.GFactorBlank )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false when the polarization validation entry says INVALID, or when the
		/// anisotropy or value entry itself holds the text INVALID instead of a number.
		/// </summary>
		private bool IsFPValid(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeInfo oType, DataTypeMeaning oDataMeaning)
		{
			WellDataPresentationFP oWDPresFP = (WellDataPresentationFP)oMeasurementSection.CurrentLabel.WellDataPresentation;
			if (oType == DataTypeInfo.FP_ANISOTROPY ||
				oType == DataTypeInfo.FP_INTENSITY_PERPENDICULAR ||
				oType == DataTypeInfo.FP_INTENSITY_PARALLEL ||
				oType == DataTypeInfo.FP_INTENSITY_TOTAL ||
				oType == DataTypeInfo.FP_VALUE )
			{
				object oValidationDetails = null;
				string sValidationDetails = null;
				string sKey = oWDPresFP.GetPolarizationValidationKey();
				if(oWellData.DataDictionary.TryGetValue(sKey, out oValidationDetails))
				{
					sValidationDetails = oValidationDetails as string;
				}
				if(!string.IsNullOrEmpty(sValidationDetails))
				{
					if(sValidationDetails == "INVALID")
					{
						return false;
					}
				}
			}
			if (oType == DataTypeInfo.FP_ANISOTROPY )
			{
				string sKey = oWDPresFP.GetPolarizationAnisotropyKey();
				object oValidationValue;
				if (oWellData.DataDictionary.TryGetValue(sKey, out oValidationValue) && oValidationValue.ToString() == "INVALID")
				{
						return false;
				}
			}
			if (oType == DataTypeInfo.FP_VALUE )
			{
				string sKey = oWDPresFP.GetPolarizationValueKey();
				object oValidationValue;
				if (oWellData.DataDictionary.TryGetValue(sKey, out oValidationValue))
				{
					if (oValidationValue.ToString() == "INVALID")
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Sends one FP cell and reports progress; for blank and G-factor meanings, progress is
		/// reported only on the well's first arrival in the label.
		/// </summary>
		private void HandleFPDataSub(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeInfo oType, DataTypeMeaning oDataMeaning)
		{
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.TypeInfo = oType;
			oMeasurementCell.DataMeaning = oDataMeaning;
			m_oLogging.Debug("HandleFPDataSub for Well: " + oWellData.WellIdentifier);
			m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			if ((oDataMeaning == DataTypeMeaning.GFactorReference) ||
				(oDataMeaning == DataTypeMeaning.GFactorBlank) ||
				(oDataMeaning == DataTypeMeaning.GFactorBlankAndBlank) ||
				(oDataMeaning == DataTypeMeaning.Blank)
				)
			{
				// update progress to GRef, BlankGRef, GFBlank in case of FTM or GFactor 
				if( oMeasurementSection.CurrentLabel.WellExistsNumber( oWellData ) == 0 )
				{
					UpdateProgress(oMeasurementCell);
				}
			}
			else
			{
				UpdateProgress(oMeasurementCell);
			}
			// Kept as last cell so well-kinetic and cuvette post-processing see the FP cell.
			m_oLastMeasurementCell = oMeasurementCell;
			m_oLogging.Debug("HandleFPDataSub: Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + " finished");
		}

		/// <summary>
		///	Returns for FP measurements the label id for a given label type.
		/// </summary>
		/// <param name="oMeasurementSection">The section of the measurement to handle.</param>
		/// <param name="oWellData">The new well data.</param>
		private int GetFPLabelId(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeInfo eType)
		{
			int nLabelNrOffset = (int) oMeasurementSection.CurrentLabelNr;
			for (int nLabel = nLabelNrOffset; nLabel < oMeasurementSection.LabelList.Count; nLabel++)
			{
				Label oLabel = (Label) oMeasurementSection.LabelList[nLabel];
				if (oLabel.TypeInfo == eType)
				{
					int nId = oLabel.LabelId + nLabelNrOffset;
					return nId;
				}
			}
			return 0;
		}

		/// <summary>
		/// Handles G Factor
		/// </summary>
		/// <param name="oMeasurementSection">The section of the measurement to handle.</param>
		/// <param name="oWellData">The new well data.</param>
		/// <param name="sKey"></param>
		private void HandleGFactor(MeasurementSectionImpl oMeasurementSection, WellData oWellData, string sKey)
		{
			if (oWellData.DataDictionary.ContainsKey(sKey))
			{
				double dNewGFactorValue = (double) oWellData.DataDictionary[sKey];
				if (!Double.IsNaN(dNewGFactorValue))
				{
					int nLabelId = (int) m_oMeasurementDataProvider.GetActualMeasurement().CurrentLabelNr;
					m_oMeasurementDataOutput.SetGFactorValue(dNewGFactorValue, nLabelId);
				}
			}
		}

		/// <summary>
		/// Handle well data of well kinetic measurement.
		/// </summary>
		/// <param name="oMeasurementSection">The section of the measurement to handle.</param>
		/// <param name="oWellData">The new well data.</param>
		private void HandleWellKineticData(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{						
			oWellData.MeasurementNumber += oMeasurementSection.CurrentLabelNr;
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.DataMeaning = oDataMeaning;

			m_oLogging.Debug("HandleWellKineticData for Well: " + oWellData.WellIdentifier);
			
			bool bContinueKineticWell=false;
			// A change of well clears the update flag, so later wells report no cycle times until
			// a multi-channel packet sets the flag again.
			if(m_oLastMeasurementCell != null && m_oLastMeasurementCell.DataMeaning != DataTypeMeaning.Blank)
			{
				// is another well to measure after labeloffset
				if(m_oLastMeasurementCell.WellData.Row != oWellData.Row || m_oLastMeasurementCell.WellData.Col != oWellData.Col)
				{
					m_bUpdateWellKineticTime = false;
				}
				else
				{
					// all readings needed in this well measured yet -> cycletime
					bContinueKineticWell=true;
				}
			}
			else
			{
				// Start of a run: the start tick is taken and cycle time 0 is reported.
				m_nWellTickerStart = oWellData.TimeArray[0];
				oMeasurementSection.CycleTime = 0;
				UInt32 nCycle = Label.DetermineCycle(oWellData.CycleInfo, m_bCuvetteStarted);
				if (oMeasurementSection.CurrentLabel.MeasMode == "FP")
				{
					this.FPOutput(oMeasurementSection);
				}
				else
				{
					m_oMeasurementDataOutput.CycleStartTimeChanged(nCycle, oMeasurementCell.GetLabelId()); 
				}
				m_bUpdateWellKineticTime = true;
			}

			// output cycle changed for a well kinetic
			if(bContinueKineticWell && m_bUpdateWellKineticTime)			
			{  
				int nTicker = oWellData.TimeArray[0];				
				// Cycle time is this reading's tick minus the start tick, e.g. 1500 − 1000 gives
				// 500.
				oMeasurementSection.CycleTime = (int) nTicker - m_nWellTickerStart;
				UInt32 nCycle = Label.DetermineCycle(oWellData.CycleInfo, m_bCuvetteStarted);
				int nLabelId = oMeasurementCell.GetLabelId();
				if (oMeasurementSection.CurrentLabel.MeasMode == "FP")
				{
					this.FPOutput(oMeasurementSection);
				}
				else
				{
					m_oMeasurementDataOutput.CycleStartTimeChanged(nCycle, nLabelId); 
				}
			}

			// Only the first cycle sends a well temperature cell.
			if(Label.DetermineCycle(oWellData.CycleInfo, m_bCuvetteStarted) == 1)
			{
				if (oMeasurementSection.CurrentLabel.MeasMode == "FP")
				{
					this.FPUpdateWellTemp(oMeasurementCell, oMeasurementSection);
				}
				else
				{
					this.UpdateWellTemperature(oMeasurementCell, oMeasurementSection);
				}
			}				
			
			if (m_nCurrentCycle > 0)
			{
				int nMultiColorNr = oMeasurementSection.CurrentLabel.MultiColorLabelNr;
				int nLabelId = oMeasurementCell.GetLabelId();
			}

			this.m_oLastMeasurementCell = oMeasurementCell;
			// FP cells are sent by HandleFPData, which runs after this method for FP well
			// kinetics.
			if (oMeasurementSection.CurrentLabel.MeasMode != "FP")
			{
				m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			}
			m_oLogging.Debug("HandleWellKineticData: Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + " finished");
			this.UpdateProgress(oMeasurementCell);
		}

		/// <summary>
		/// Handle scan data (several wavelengths per well).
		/// </summary>
		/// <param name="oMeasurementSection">The section of the measurement to handle.</param>
		/// <param name="oWellData">The new well data.</param>
		private void HandleScanData(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			// With 3 reads and 5 scan points, row-wise output starts at point 1 and ends after
			// point 5, when the counter reaches 6 and resets to 1.
			bool bForceRowWise = (oMeasurementSection.CurrentLabel.NrOfReads < 4);			
			if( this.m_nScanPointsCounter <= 1 )
			{
				if (bForceRowWise)
				{
					this.m_oMeasurementDataOutput.Rowwise = true;
				}				
			}
			
			oWellData.MeasurementNumber += oMeasurementSection.CurrentLabelNr;
			
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.DataMeaning = oDataMeaning;		

			if(oMeasurementSection.ResultSettings.Mode == MeasurementSectionSettings.Modes.Matrix)
			{
				// send the start time to the output if row or column changed compared to the last cell
				if(this.m_oLastMeasurementCell == null || this.m_oLastMeasurementCell.GetRow()!=oMeasurementCell.GetRow() || this.m_oLastMeasurementCell.GetCol()!=oMeasurementCell.GetCol())
				{
					m_oMeasurementDataOutput.CellStartTimeChanged((uint)oMeasurementCell.GetRow(), (uint)oMeasurementCell.GetCol(), System.DateTime.Now);
				}
			}

			this.m_oLastMeasurementCell = oMeasurementCell;

			m_oLogging.Debug("HandleScanData for Well: " + oWellData.WellIdentifier);
			
			// The scan length is the larger of the emission and excitation point counts.
			int nX = Math.Max(oMeasurementSection.CurrentLabel.ScanPointsEm, oMeasurementSection.CurrentLabel.ScanPointsEx);

			int nWL=0;
			string sKey=null;
			object oValue;

			// Save Scan Wavelength to properties
			sKey = oMeasurementSection.CurrentLabel.WellDataPresentation.GetExFilterKey();
			if (oWellData.DataDictionary.TryGetValue(sKey, out oValue))
			{
				int nEx = (int) oValue;
				oMeasurementCell.WavelengthEx = nEx;
			}
			sKey = oMeasurementSection.CurrentLabel.WellDataPresentation.GetEmFilterKey();
			if (oWellData.DataDictionary.TryGetValue(sKey, out oValue))
			{
				int nEm = (int) oValue;
				oMeasurementCell.WavelengthEm = nEm;
			}


			int nHX;
			// The scanned axis is excitation when it has points, else emission.
			if (oMeasurementSection.CurrentLabel.ScanPointsEx > 0)
			{
				sKey = oMeasurementSection.CurrentLabel.WellDataPresentation.GetExFilterKey();
				if (oWellData.DataDictionary.TryGetValue(sKey, out oValue))
				{
					nHX = (int) oValue;
					oMeasurementCell.WavelengthEx = nHX;
				}
			}
			else if (oMeasurementSection.CurrentLabel.ScanPointsEm > 0)
			{
				sKey = oMeasurementSection.CurrentLabel.WellDataPresentation.GetEmFilterKey();
				if (oWellData.DataDictionary.TryGetValue(sKey, out oValue))
				{
					nWL = (int) oValue;
					oMeasurementCell.WavelengthEm = nWL;
				}
			}
			
			// Wavelength is read with the key chosen above, which is the emission key when neither
			// axis has points.
			if(oWellData.DataDictionary.TryGetValue(sKey,out oValue))
			{
				int snnn = (int) oValue;
				oMeasurementCell.Wavelength = snnn;
			}

			if(m_bCuvetteStarted)
			{
				oMeasurementCell.CuvetteLoop=this.m_nCuvetteLoop;
				this.HandleCuvetteData(oMeasurementSection, oMeasurementCell, oWellData, oDataMeaning);
			}
			else
			{
				m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			}

			m_oLogging.Debug("HandleScanData for Scan : Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + ", WL=" + oMeasurementCell.Wavelength + " finished");

			// Without forced row-wise output the counter keeps rising and is reset only by
			// FinishMeasurements.
			this.m_nScanPointsCounter++;
			if( this.m_nScanPointsCounter > nX )
			{
				if( bForceRowWise )
				{
					this.m_oMeasurementDataOutput.Rowwise = false;
					this.m_nScanPointsCounter = 1;
				}
				
			}

			UpdateProgress(oMeasurementCell);
		}

		/// <summary>
		/// Handles well data of multiply absorbance values of single wells.
		/// </summary>
		/// <param name="oMeasurementSection">The measurement section holding the data.</param>
		/// <param name="oWellData">The measurement values of a single well.</param>
		private void HandleAbsorbanceWithReferenceData(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			oWellData.MeasurementNumber += oMeasurementSection.CurrentLabelNr;

			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.DataMeaning = oDataMeaning;
			m_oLastMeasurementCell = oMeasurementCell;
			
			m_oLogging.Debug("HandleAbsorbanceWithReferenceData for Well: " + oWellData.WellIdentifier);
			
			// Calculation is needed, if there are measurement datas as well as reference data.
			MeasurementCellImpl oMeasurementCellResult = null;

			string sWellIdentifier = oMeasurementCell.WellData.WellIdentifier;
			// Reference data are always send, so if there are no measurement
			// data yes, then it is the first part of data that we have.
			if(!m_oWellDataForAbsWithReference.ContainsKey(sWellIdentifier))
			{
				// The first arrival is only stored here; it is still sent as a cell below.
				m_oWellDataForAbsWithReference.Add(sWellIdentifier, oMeasurementCell.WellData);
			}
			else // There are measurement data.
			{
				if(!m_bCuvetteStarted)
				{
					// Outside cuvette runs the second half is numbered 2 and the difference 3, so
					// the sink can place them.
					oMeasurementCell.WellData.MeasurementNumber = 2;
				}
				WellData oWellDataMeasurementData;
				if(m_oWellDataForAbsWithReference.TryGetValue(sWellIdentifier, out oWellDataMeasurementData))
				{
					if(oMeasurementSection.CurrentLabel.NrOfCycles > 1 || oMeasurementSection.IsTimeKinetic)	// only if result shall be shown as kinetic 
					{
						// The first difference of a kinetic label uses the one-time update armed
						// when reference data first arrived.
						if(this.m_bUpdateKineticTimeAbsorbanceDualwave)
						{
							this.m_bUpdateKineticTime = true;
							this.m_bUpdateKineticTimeAbsorbanceDualwave = false;
						}
					}
					object oDataMean;
					oWellDataMeasurementData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetMeanValueKey(), out oDataMean);
					double dMeasurementMean = System.Convert.ToDouble(oDataMean.ToString());
					object oDataValidation;
					oWellDataMeasurementData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationKey(), out oDataValidation);
					string sMeasurementValue = oDataValidation.ToString();
					object oDataMean2;
					oMeasurementCell.WellData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetMeanValueKey(), out oDataMean2);
					double dRefMean = System.Convert.ToDouble(oDataMean2.ToString());
					object oDataValidation2;
					oMeasurementCell.WellData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationKey(), out oDataValidation2);
					string sReferenceValue = oDataValidation2.ToString();

					WellData oWellDataResult = new WellData();
					if(!m_bCuvetteStarted)
					{
						oWellDataResult.MeasurementNumber=3;
					}
					else
					{
						oWellDataResult.MeasurementNumber=oMeasurementCell.WellData.MeasurementNumber;
					}
					oWellDataResult.DataName="Diff_" + oWellDataMeasurementData.DataName;
					oWellDataResult.Col = oWellDataMeasurementData.Col;
					oWellDataResult.Row = oWellDataMeasurementData.Row;
					// The difference is stored mean minus this mean, e.g. 1.20 − 0.15 = 1.05.
					oWellDataResult.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetMeanValueKey(), dMeasurementMean - dRefMean);					
					oWellDataResult.CycleInfo = oMeasurementCell.WellData.CycleInfo;	
					
					// The stored half's validation wins when it is neither VALID nor
					// NO_VALIDATION; otherwise this half's is used; with both fine the result is
					// VALID.
					if ((sMeasurementValue != "VALID")&& (sMeasurementValue != "NO_VALIDATION"))
					{
						oWellDataResult.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationKey(), sMeasurementValue);
						object oValidationDetails;
						oWellDataMeasurementData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationDetailsKey(), out oValidationDetails);
						string[] sValidationDetails = oValidationDetails as string[];
						if (sValidationDetails != null)
						{
							oWellDataResult.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationDetailsKey(), sValidationDetails);
						}
					}
					else if ((sReferenceValue != "VALID")&& (sReferenceValue != "NO_VALIDATION"))
					{
						oWellDataResult.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationKey(), sReferenceValue);
						object oValidationDetails;
						oMeasurementCell.WellData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationDetailsKey(), out oValidationDetails);
						string[] sValidationDetails = oValidationDetails as string[];
						if (sValidationDetails != null)
						{
							oWellDataResult.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationDetailsKey(), sValidationDetails);
						}
					}
					else
					{
						// Send validation all valid.
						oWellDataResult.DataDictionary.Add(
							oMeasurementSection.CurrentLabel.WellDataPresentation.GetValidationKey(),
							"VALID");
					}

					object oDataTicker;
					// The difference cell takes this half's ticker.
					oMeasurementCell.WellData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetTickerKey(), out oDataTicker);
					if(oDataTicker != null)
					{
						oWellDataResult.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetTickerKey(), oDataTicker);
					}					

					oMeasurementCellResult= new MeasurementCellImpl(oMeasurementSection);
					oMeasurementCellResult.WellData = oWellDataResult;
					oMeasurementCellResult.DataMeaning = oMeasurementCell.DataMeaning;

				}
				else
				{
					throw new InvalidProgramException("ResultOutput: Could not find referenced measurement label");
				}
			}						
												
			if(this.m_bCuvetteStarted)
			{
				oMeasurementCell.CuvetteLoop=this.m_nCuvetteLoop;
				if(oMeasurementCellResult != null)
				{
					// In cuvette mode the half that completes a pair is sent as blank data and the
					// difference as blank-corrected data.
					oMeasurementCell.DataMeaning=DataTypeMeaning.CuvetteBlank;
				}
				m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			}
			else
			{
				m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			}

			m_oLogging.Debug("HandleAbsorbanceWithReferenceData for Abs with Ref.WL : Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + " finished");
			UpdateProgress(oMeasurementCell);				
			if(oMeasurementCellResult != null)
			{
				if(this.m_bCuvetteStarted)
				{
					oMeasurementCellResult.CuvetteLoop=this.m_nCuvetteLoop;
					oMeasurementCellResult.DataMeaning=DataTypeMeaning.CuvetteBlankDataCorrected;
				}
				m_oMeasurementDataOutput.CellChanged(oMeasurementCellResult);
				// Removing the pair lets the next cycle store a new first half for this well.
				m_oWellDataForAbsWithReference.Remove(sWellIdentifier);
				if(oMeasurementSection.CurrentLabel.NrOfCycles > 1 || oMeasurementSection.IsTimeKinetic)	// only if result shall be shown as kinetic
				{
					bool bUpdateKineticTime = this.m_bUpdateKineticTime;
					if (this.m_nCurrentCycle == 1 && this.m_bUpdateKineticTime)
					{
						// In cycle 1 the difference label gets the same start tick as the measured
						// label.
						SaveCycleStartTime(RetrieveCycleStartTime( oMeasurementSection.CurrentLabelNr ), oMeasurementSection.CurrentLabelNr + 1);
					}
					this.UpdateCycleTimeAndTemperature(oMeasurementSection, m_nCurrentCycle, (int)oMeasurementSection.CurrentLabelNr + 1, m_nCurrentTemperature);
					// The saved flag is restored so the difference cell's update does not consume
					// the one-shot state of the measured label.
					this.m_bUpdateKineticTime = bUpdateKineticTime;
				}
			}
		}

		/// <summary>
		/// Handles well data of multiply wells values of single wells.
		/// </summary>
		/// <param name="oMeasurementSection">The measurement section holding the data.</param>
		/// <param name="oWellData">The measurement values of a single well.</param>
		private void HandleMultipleReadsPerWellData(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			oWellData.MeasurementNumber += oMeasurementSection.CurrentLabelNr;

			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oWellData;
			oMeasurementCell.DataMeaning = oDataMeaning;
			m_oLastMeasurementCell = oMeasurementCell;
			
			m_oLogging.Debug("HandleMultipleReadsPerWellData for Well: " + oWellData.WellIdentifier + " received");
			
			object oDataValue;
			const string sKey = "SCAN.MULTIPLEREADS";
			string sMultipleReads = null;
			int iMultipleReadsRow = 0;
			int iMultipleReadsCol = 0;
			
			if(oWellData.DataDictionary.TryGetValue(sKey, out oDataValue))
			{
				// value has syntax "[r,c]" with r = row, c = col
				sMultipleReads = (string) oDataValue;
				// "[2,3]" gives row 2 and column 3; without the entry both stay 0.
				string[] sArray = sMultipleReads.Split('[');
				string[] sArray2 = sArray[1].Split(']');
				string[] sArray3 = sArray2[0].Split(',');
				iMultipleReadsRow = Int32.Parse(sArray3[0]);
				iMultipleReadsCol = Int32.Parse(sArray3[1]);
			}

			oMeasurementCell.MultipleReadsRow = iMultipleReadsRow;
			oMeasurementCell.MultipleReadsCol = iMultipleReadsCol;

			MeasurementSectionImpl oParent = oMeasurementCell.Parent;
			// Reads of the five-point star are not sent individually; only their mean is.
			if (oParent.CurrentLabel.MultipleReadsPattern != MultipleReadsGridPattern.FivePointsStar)
			{
				// work around with this flag is needed for GEN2 measurements (corrections will be add in upcomming GEN3 XL module)
				m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			}
			m_oLogging.Debug("HandleMultipleReadsPerWellData: Row=" + oWellData.Row + ", Col=" + oWellData.Col + "; Cycle=" + oMeasurementCell.GetCycle() + ", Label=" + oMeasurementCell.GetLabelId() + ", Detail=" + (string) oDataValue + " finished");

			UpdateProgress(oMeasurementCell);
			// The label decides when all reads of this well and cycle have arrived.
			bool bAllReadsinWellArrived = oMeasurementSection.CurrentLabel.IsWellFinished(oWellData.Row, oWellData.Col, oWellData.CycleInfo);
			if (bAllReadsinWellArrived)
			{
				// Generate the mean value out of the 9 points. Measurement number
				// numbers (1..9) are overwritten with -1.
				this.GenerateMeanWell(oMeasurementSection, oWellData, oDataMeaning);
				if (oParent.CurrentLabel.MultipleReadsPattern != MultipleReadsGridPattern.FivePointsStar)
				{
					// Generate the StdDev value out of the 9 points. Measurement number
					// numbers (1..9) are overwritten with -1.
					this.GenerateStdDevWell(oMeasurementSection, oWellData, oDataMeaning);
				}
			}
		}

		/// <summary>
		/// Generates the mean value for the 9 points of a well.
		/// </summary>
		/// <param name="oMeasurementSection">The measurement section holding the data.</param>
		/// <param name="oWellData">The measurement values of a single well.</param>
		private void GenerateMeanWell(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			string sKey = null;

			Label oLabel = oMeasurementSection.CurrentLabel;
			WellData oAuxData = new WellData();
			oAuxData.Row = oWellData.Row;
			oAuxData.Col = oWellData.Col;
			oAuxData.LabelId = oWellData.LabelId;
			oAuxData.MeasurementNumber = oWellData.MeasurementNumber;
			oAuxData.CycleInfo = oWellData.CycleInfo;
			oAuxData.DataName = oWellData.DataName;
			oAuxData.WellIdentifier = oWellData.WellIdentifier;

			// Mean value
			sKey = oLabel.WellDataPresentation.GetMeanValueKey();
			double [] dValuesToAdd = oLabel.GetValues(oWellData.Row, oWellData.Col, oWellData.CycleInfo);
			// The mean is taken over every value the label holds for this well and cycle.
			double dMean = Common.MathLib.Statistic.Statistic.Mean(dValuesToAdd);
			oAuxData.DataDictionary.Add(sKey, dMean);

			// Validation value
			sKey = oLabel.WellDataPresentation.GetValidationKey();
			bool bAllValid = oLabel.AllValid(oWellData.Row, oWellData.Col, oWellData.CycleInfo);
			if (bAllValid)
			{
				// Send validation all valid.
				oAuxData.DataDictionary.Add(sKey, "VALID");
			}
			else // Invalid wells exists.
			{
				// Send validation wells invalid.
				oAuxData.DataDictionary.Add(sKey, "INVALID");
			}

			// signal over added
			bool bAllOver = oLabel.AllOver(oWellData.Row, oWellData.Col, oWellData.CycleInfo);
			if (bAllOver)
			{
				sKey = oLabel.WellDataPresentation.GetValidationDetailsKey();
				string[] sSignalOverArray = { "SIGNAL OVER" };
				oAuxData.DataDictionary.Add(sKey, sSignalOverArray);
			}

			// Transfer the TICKER value.
			object oValue = null;
			oWellData.DataDictionary.TryGetValue(oMeasurementSection.CurrentLabel.WellDataPresentation.GetTickerKey(), out oValue);
			if(oValue != null)
			{
				oAuxData.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetTickerKey(), oValue);
			}
			// Create the measurement cell.
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oAuxData;
			oMeasurementCell.DataMeaning = oDataMeaning;
			oMeasurementCell.MultipleReadsRow = -1;  // Marker to set Excel result MultipleReads = MEAN
			oMeasurementCell.MultipleReadsCol = -1;

			// Sent the mean measurement cell to the measurement provider.
			m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
			this.UpdateProgress(oMeasurementCell);
		}

		/// <summary>
		/// Generates the standard deviation for the 9 points of a well.
		/// </summary>
		/// <param name="oMeasurementSection">The measurement section holding the data.</param>
		/// <param name="oWellData">The measurement values of a single well.</param>
		private void GenerateStdDevWell(MeasurementSectionImpl oMeasurementSection, WellData oWellData, DataTypeMeaning oDataMeaning)
		{
			string sKey = null;
			
			Label oLabel = oMeasurementSection.CurrentLabel;
			WellData oAuxData = new WellData();
			oAuxData.Row = oWellData.Row;
			oAuxData.Col = oWellData.Col;
			oAuxData.LabelId = oWellData.LabelId;
			oAuxData.MeasurementNumber = oWellData.MeasurementNumber;
			oAuxData.CycleInfo = oWellData.CycleInfo;
			oAuxData.DataName = oWellData.DataName;
			oAuxData.WellIdentifier = oWellData.WellIdentifier;

			// Standard deviation value
			sKey = oLabel.WellDataPresentation.GetMeanValueKey();
			double [] dValuesToAdd = oLabel.GetValues(oWellData.Row, oWellData.Col, oWellData.CycleInfo);
			double dStdDev = Common.MathLib.Statistic.Statistic.Std(dValuesToAdd);
			oAuxData.DataDictionary.Add(sKey, dStdDev);

			// Validation value
			sKey = oLabel.WellDataPresentation.GetValidationKey();
			bool bAllValid = oLabel.AllValid(oWellData.Row, oWellData.Col, oWellData.CycleInfo);
			if (bAllValid)
			{
				// Send validation all valid.
				oAuxData.DataDictionary.Add(sKey, "VALID");
			}
			else // Invalid wells exists.
			{
				// Send validation wells invalid.
				oAuxData.DataDictionary.Add(sKey, "INVALID");
			}
			
			// Set an empty TICKER value.
			sKey = oLabel.WellDataPresentation.GetTickerKey();
			// new int[1] holds a single 0, so the cell has a ticker entry but no real time.
			oAuxData.DataDictionary.Add(sKey, new int[1]);
			// Create the measurement cell.
			MeasurementCellImpl oMeasurementCell = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCell.WellData = oAuxData;
			oMeasurementCell.DataMeaning = oDataMeaning;
			oMeasurementCell.MultipleReadsRow = -2;	// Marker to set Excel result MultipleReads = STD
			oMeasurementCell.MultipleReadsCol = -2;

			// Sent the measurement cell to the measurement provider.
			m_oMeasurementDataOutput.CellChanged(oMeasurementCell);
		}

		/// <summary>
		/// Updates the temperature of a well kinetic.
		/// </summary>
		/// <param name="oMeasurementCell">The measurement values for the well kinetic label.</param>
		/// <param name="oMeasurementSection">The measurement section holding the data.</param>
		private void UpdateWellTemperature(MeasurementCellImpl oMeasurementCell, MeasurementSectionImpl oMeasurementSection)
		{			
			// Transfer the temperature.
			WellData oWellData = new WellData(oMeasurementCell.WellData.Guid);			
			oWellData.Col = oMeasurementCell.WellData.Col;
			oWellData.Row = oMeasurementCell.WellData.Row;
			oWellData.CycleInfo = oMeasurementCell.WellData.CycleInfo;
			oWellData.DataName = oMeasurementCell.WellData.DataName;
			oWellData.LabelId = oMeasurementCell.GetLabelId();
			oWellData.MeasurementNumber = oMeasurementCell.WellData.MeasurementNumber;
			oWellData.WellIdentifier = oMeasurementCell.WellData.WellIdentifier;
			
			oWellData.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetMeanValueKey(), m_nCurrentTemperature);
			MeasurementCellImpl oMeasurementCellTemp = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCellTemp.WellData = oWellData;
			oMeasurementCellTemp.DataMeaning = oMeasurementCell.DataMeaning;
			
			// Sent the measurement cell to the measurement provider.
			m_oMeasurementDataOutput.WellTemperatureChanged(oMeasurementCellTemp);
		}

		/// <summary>
		/// Updates the cycle time and temperature of a plate kinetic.
		/// </summary>
		/// <param name="oMeasurementProxy">The meausrement section data.</param>
		/// <param name="nCycle">The number of the cycle.</param>
		/// <param name="nLabel">The number of the label.</param>
		/// <param name="nTemperature">The temperature of the cycle.</param>
		private void UpdateCycleTimeAndTemperature(MeasurementSectionImpl oMeasurementProxy, int nCycle, int nLabel, int nTemperature)
		{
			if (this.m_bUpdateKineticTime)
			{
				// The start tick comes from the section's current label, while nLabel only selects
				// the label reported to the sink.
				int nCycleTime = this.m_nCycleTicker - RetrieveCycleStartTime( oMeasurementProxy.CurrentLabelNr );
				oMeasurementProxy.CycleTime = nCycleTime;
				oMeasurementProxy.MeasurementData.Temperature = nTemperature;
				{
					m_oMeasurementDataOutput.CycleStartTimeChanged((uint)nCycle, nLabel);
					m_oMeasurementDataOutput.CycleTemperatureChanged((uint)nCycle, nLabel);
				}
			}
			m_bUpdateKineticTime = false;
		}
		
		/// <summary>
		/// Like UpdateWellTemperature, but the label id and measurement number are both the given
		/// FP sub-label id.
		/// </summary>
		private void UpdateWellTemperatureFP(MeasurementCellImpl oMeasurementCell, MeasurementSectionImpl oMeasurementSection, int nCycle, int nLabel, int nTemperature)
		{
			// Transfer the temperature.
			WellData oWellData = new WellData(oMeasurementCell.WellData.Guid);			
			oWellData.Col = oMeasurementCell.WellData.Col;
			oWellData.Row = oMeasurementCell.WellData.Row;
			oWellData.CycleInfo = oMeasurementCell.WellData.CycleInfo;
			oWellData.DataName = oMeasurementCell.WellData.DataName;
			oWellData.LabelId = nLabel;
			oWellData.MeasurementNumber = (uint)nLabel;
			oWellData.WellIdentifier = oMeasurementCell.WellData.WellIdentifier;
			
			oWellData.DataDictionary.Add(oMeasurementSection.CurrentLabel.WellDataPresentation.GetMeanValueKey(), m_nCurrentTemperature);
			MeasurementCellImpl oMeasurementCellTemp = new MeasurementCellImpl(oMeasurementSection);
			oMeasurementCellTemp.WellData = oWellData;
			oMeasurementCellTemp.DataMeaning = oMeasurementCell.DataMeaning;
			
			// Sent the measurement cell to the measurement provider.
			m_oMeasurementDataOutput.WellTemperatureChanged(oMeasurementCellTemp);
		}

		/// <summary>
		/// Passes an ProcessArgument struct to the UpdateProgressData delegate to update the progress.
		/// </summary>
		/// <param name="oArgs">The ProcessArguments struct to pass.</param>
		private void UpdateProgressData(ProgressArguments oArgs)
		{
			try
			{
				// Call the delegate, so the display can be updated.
				if (m_oUpdateData != null) 
				{
					m_oUpdateData(oArgs);
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Reports an inject or dispense event; data named INJECT reads the INJECT keys, anything
		/// else the DISPENSE keys, and missing or non-numeric values become 0.
		/// </summary>
		private void UpdateInjectProgress(MeasurementCellImpl oMeasurementCell)
		{
			int iTime = 0;
			string sKey = oMeasurementCell.WellData.DataName.Equals("INJECT") ? "INJECT.TICKER" : "DISPENSE.TICKER";
			string sKey2 = oMeasurementCell.WellData.DataName.Equals("INJECT") ? "INJECT.VOLUMES" : "DISPENSE.VOLUMES";
			string sKey3 = oMeasurementCell.WellData.DataName.Equals("INJECT") ? "INJECT.CHANNELS" : "DISPENSE.CHANNELS";
			object oValue;
			if (oMeasurementCell.WellData.DataDictionary.TryGetValue(sKey, out oValue))
			{
				// The ticker may be a single int or an int array, whose first element is used.
				if(oValue.GetType() == typeof(Int32))
				{
					iTime = (int) oValue;
				}
				else if(oValue.GetType() == typeof(Int32[]))
				{
					int[] iTicker = oValue as int[];
					if (iTicker.Length > 0)
					{
						iTime = iTicker[0];
					}
				}
			}
			string sInjectVolume = "";
			if(oMeasurementCell.WellData.DataDictionary.TryGetValue(sKey2, out oValue) && (oValue.GetType() == typeof(string)))
			{
				sInjectVolume = oValue as string;
			}
			int iInjectVolume = 0;						
			if(!String.IsNullOrEmpty(sInjectVolume))
			{
				try
				{
					iInjectVolume = int.Parse(sInjectVolume);
				}
				catch(FormatException)
				{					
				}
			}

			string sInjectChannel = "";
			if(oMeasurementCell.WellData.DataDictionary.TryGetValue(sKey3, out oValue) && (oValue.GetType() == typeof(string)))
			{
				sInjectChannel = (string) oValue;
			}
			int iInjectChannel = 0;						
			if(!String.IsNullOrEmpty(sInjectChannel))
			{
				try
				{
					iInjectChannel = int.Parse(sInjectChannel);
				}
				catch(FormatException)
				{					
				}
			}

			// Rows and columns are 0-based in the data and 1-based in progress.
			ProgressArguments oArguments = new ProgressArguments((int)oMeasurementCell.WellData.Row + 1, (int)oMeasurementCell.WellData.Col + 1, iInjectVolume);
			if( m_nCurrentCycle == 0)
			{
				oArguments.CurrentCycle = 1;
			}
			else
			{
				oArguments.CurrentCycle = m_nCurrentCycle;
			}
			oArguments.Time = iTime;
			oArguments.InjChannel = iInjectChannel;
			// Without a current section, a temporary one built with range 0 supplies the range
			// text.
			if(m_oMeasurementDataProvider.GetActualMeasurement() != null)
			{
				oArguments.Range = m_oMeasurementDataProvider.GetActualMeasurement().GetRangeGarlarioStyle();
			}
			else
			{				
				MeasurementSectionImpl oMeasurementSection = new MeasurementSectionImpl(m_oMeasurementDataProvider.GarlarioPlateDefinition, m_oMeasurementDataProvider.GarlarioFile, m_oReaderDefinitions, m_bHasHeating, m_bSimulation);
				oMeasurementSection.DetermineRange(m_oMeasurementDataProvider.GarlarioFile, 0);
				oArguments.Range = oMeasurementSection.GetRangeGarlarioStyle();
			}
			oArguments.ChangeReason = ProgressArguments.ChangeType.InitialSample;
			this.UpdateProgressData(oArguments);
		}

		private void UpdateFluorescencePolarizationPreparation(MeasurementCellImpl oMeasurementCell)
		{
			ProgressArguments oArguments = new ProgressArguments((int)oMeasurementCell.WellData.Row + 1, (int)oMeasurementCell.WellData.Col + 1);
			oArguments.ChangeReason = ProgressArguments.ChangeType.MeasurementActivity;
			oArguments.ActionTag = "Fluorescence_Polarization_Preparation";
			this.UpdateProgressData(oArguments);
		}

		/// <summary>
		/// Reports a new value to the display, skipping nine of every ten reports while more than
		/// ten messages are queued.
		/// </summary>
		private void UpdateProgress(MeasurementCellImpl oMeasurementCell)
		{
			// Update the progress counter in every event (because of flashing)
			// and only when nessecary if the events apear in 'fast succesion' ->
			// a queue-length of 10 is considered to be fast.
			bool updateUI = true;
			// Without an IPC service the local queue length is used; with one, that service's
			// queue size.
			if ( m_oQueueProcessor.MessagingService == null )
			{
				// While the queue is backed up, a value is reported only when the counter is a
				// multiple of 10, e.g. with 25 queued, counter 13 is skipped and 20 is shown.
				if( m_oQueue.Count > 10 && (m_nCounter % 10 != 0))
					updateUI = false;
			}
			else
			{
				if( m_oQueueProcessor.MessagingService.QueueSize > 10 && (m_nCounter % 10 != 0))
					updateUI = false;
			}

			// Cells with Col ≥ 256 or Row ≥ 65535 are never reported.
			if ( updateUI == true && oMeasurementCell.WellData.Col < 256 && oMeasurementCell.WellData.Row < 65535)
			{
				double dMean = oMeasurementCell.GetDefaultMeanValueAsDouble();
				ProgressArguments oArguments = new ProgressArguments((int)oMeasurementCell.WellData.Row + 1, (int)oMeasurementCell.WellData.Col + 1, dMean);
				if( m_nCurrentCycle == 0)
				{
					oArguments.CurrentCycle = 1;
				}
				else
				{
					oArguments.CurrentCycle = m_nCurrentCycle;
				}
				oArguments.Time = (int) oMeasurementCell.GetMeanTime();	// Getting whole seconds only is fine here
				oArguments.CycleTime = m_oMeasurementDataProvider.GetActualMeasurement().CycleTime;
				oArguments.NrOfCycles = m_oMeasurementDataProvider.GetActualMeasurement().GetNumberOfCycles();
				oArguments.Range = m_oMeasurementDataProvider.GetActualMeasurement().GetRangeGarlarioStyle();
				oArguments.ChangeReason = ProgressArguments.ChangeType.NewValue;
				oArguments.Label = oMeasurementCell.GetLabel();
				oArguments.WellDataPresentation = m_oMeasurementDataProvider.GetActualMeasurement().CurrentLabel.WellDataPresentation;
				oArguments.IsScan = m_oMeasurementDataProvider.GetActualMeasurement().CurrentLabel.ScanType != ScanMode.Point;
				oArguments.QueueSize = 0;
				
				UpdateProgressData(oArguments);
			}
			// The counter advances on every call, reported or not.
			m_nCounter++;
		}

		/// <summary>
		/// Progress for Z-position cells: always one cycle and the fluorescence presentation, with
		/// no throttling.
		/// </summary>
		private void UpdateZPositionProgress(MeasurementCellImpl oMeasurementCell)
		{				
			if ( oMeasurementCell.WellData.Col < 256 && oMeasurementCell.WellData.Row < 65535)
			{
				double dMean = oMeasurementCell.GetDefaultMeanValueAsDouble();
				ProgressArguments oArguments = new ProgressArguments((int)oMeasurementCell.WellData.Row + 1, (int)oMeasurementCell.WellData.Col + 1, dMean);
				if( m_nCurrentCycle == 0)
				{
					oArguments.CurrentCycle = 1;
				}
				else
				{
					oArguments.CurrentCycle = m_nCurrentCycle;
				}
				oArguments.NrOfCycles = 1;
				oArguments.Time = (int) oMeasurementCell.GetMeanTime();	// Getting whole seconds only is fine here					
				oArguments.ChangeReason = ProgressArguments.ChangeType.NewValue;
				oArguments.WellDataPresentation = new WellDataPresentationFlu();
				oArguments.QueueSize = 0;
				
				UpdateProgressData(oArguments);
			}
		}

		/// <summary>
		/// Replaces all sections with the given one for a stacker kinetic; the stacker flag stays
		/// set for the rest of this instance's life.
		/// </summary>
		public void ResetMeasurmentSection(IMeasurementSection oSection)
		{
			m_oMeasurementDataProvider.RemoveAllMeasurements();
			// The as cast adds null when the section is not a MeasurementSectionImpl.
			m_oMeasurementDataProvider.AddMeasurement(oSection as MeasurementSectionImpl);
			this.m_bStackerKinetic = true;
		}

		/// <summary>
		/// Handles plate cycle starts: cycle 1 ends the previous section, emits pre-actions, reuses
		/// the inner kinetic section or creates one and starts its output; later cycles only update
		/// cycle time and temperature. Returns null for other activities.
		/// </summary>
		private MeasurementSectionImpl CreateMeasurementProxy(ActivityNotification oActivity)
		{
			MeasurementSectionImpl oMeasurementProxy = null;

			bool bIsCycleStart = oActivity.GetFirstKey() == ActivityNotification.ACTION_CYCLE_START;
			int nCycle = oActivity.GetCycleNumber();
			int nTemperature = oActivity.GetTemperature();
			if (bIsCycleStart)
			{
				if (nCycle == 1)
				{
					// during the FP measurement we need to break the normal handling of kinetic measurements
					oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
					// An FP section that is both inner and well kinetic keeps its section open
					// across cycle 1.
					bool bFPMeasurement = (oMeasurementProxy != null) ? (oMeasurementProxy.InnerKinetic && oMeasurementProxy.WellKinetic && oMeasurementProxy.IsFPMeasurement) : false;
					if (!this.m_bWellKineticStarted && !bFPMeasurement)
					{
						// The section started by MeasurementStarted is ended here so the kinetic
						// section can start cleanly.
						m_oMeasurementDataOutput.SectionEnd();
					}

					MeasurementSectionImpl oExecutingAction = m_oMeasurementDataProvider.CreateMeasurementProxyForPreActions(oActivity.ID,m_oReaderDefinitions, m_bCuvetteStarted);
					m_oMeasurementDataOutput.ActionStart(oExecutingAction);
					m_oMeasurementDataOutput.ActionEnd();
					oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
					//take that previous measurement if there is one and if it was the correct label
					if (oMeasurementProxy != null && oMeasurementProxy.InnerKinetic)
					{
						oMeasurementProxy.MeasurementData.StartTime = oActivity.TimeStamp;
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						oMeasurementProxy.CycleTime = 0;
						oMeasurementProxy.F50 = (m_sInternalDeviceName.ToUpperInvariant() == "SU");
						// The current ticker becomes the label's start tick for all later cycle
						// times.
						SaveCycleStartTime( m_nCycleTicker, oMeasurementProxy.CurrentLabelNr );
						m_nCurrentCycle = nCycle;
						SetSectionSettings(ref oMeasurementProxy);	// we don't know, if there are more measurements waiting as in normal measurements (can be detected later)																
					}
					else
					{	
						// otherwise create an empty one ...
						m_oMeasurementDataProvider.RemoveAllMeasurements();
						oMeasurementProxy = new MeasurementSectionImpl(m_oMeasurementDataProvider.GarlarioPlateDefinition, m_oMeasurementDataProvider.GarlarioFile, m_oReaderDefinitions, m_bHasHeating, m_bSimulation);
						MeasurementData oData = new MeasurementData(oActivity.Guid);
						oData.Temperature = nTemperature;
						oData.ID = oActivity.ID;
						oData.StartTime = oActivity.TimeStamp;	
						oMeasurementProxy.F50 = (m_sInternalDeviceName.ToUpperInvariant() == "SU");
						oMeasurementProxy.MeasurementData = oData;
						oMeasurementProxy.CycleTime = 0;
						SaveCycleStartTime( m_nCycleTicker, oMeasurementProxy.CurrentLabelNr );
						m_nCurrentCycle = nCycle;
						this.SetSectionSettings(ref oMeasurementProxy);
						m_oMeasurementDataProvider.AddMeasurement(oMeasurementProxy);
					}	
					//start section if ok
					
					if (!this.m_bWellKineticStarted && oMeasurementProxy.Labels > 0 && !bFPMeasurement)
					{						
						m_oMeasurementDataOutput.SectionStart(oMeasurementProxy);
					}

					if(oMeasurementProxy.WellKinetic)
					{
						this.m_bWellKineticStarted = true;
					}

					m_oMeasurementDataOutput.CycleStart((uint )nCycle);
				}
				else
				{		//cycle start called again	
                    oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
					oMeasurementProxy.F50 = (m_sInternalDeviceName.ToUpperInvariant() == "SU");
					if (!oMeasurementProxy.WellKinetic)
					{
						m_nCurrentCycle = nCycle;
						// Later cycles report time since the label's start tick, e.g. ticker 65000
						// and start 5000 give 60000.
						int nCycleTime = this.m_nCycleTicker - RetrieveCycleStartTime( oMeasurementProxy.CurrentLabelNr );
						oMeasurementProxy.CycleTime = nCycleTime;
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						m_oMeasurementDataOutput.CycleStart((uint )nCycle);						
					}
					else
					{
						m_nCurrentCycle = nCycle;
						int nCycleTime = this.m_nCycleTicker - RetrieveCycleStartTime( oMeasurementProxy.CurrentLabelNr );
						oMeasurementProxy.CycleTime = nCycleTime;
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						m_oMeasurementDataOutput.CycleStart((uint )nCycle);						
					}				

				}
			}
			return oMeasurementProxy;
		}
		

		/// <summary>
		/// Builds a new section for MeasurementStarted, emits the pre-measurement actions, then
		/// applies the presentation settings.
		/// </summary>
		private MeasurementSectionImpl CreateMeasurementProxy(MeasurementData oMeasData)
		{
			this.m_oMeasurementDataProvider.S3 = (m_sInternalDeviceName.ToUpperInvariant() == "S3");
			MeasurementSectionImpl oMeasurementProxy = new MeasurementSectionImpl(m_oMeasurementDataProvider.GarlarioPlateDefinition, m_oMeasurementDataProvider.GarlarioFile, m_oReaderDefinitions, m_bHasHeating, m_bSimulation);
			oMeasurementProxy.S3 = (m_sInternalDeviceName.ToUpperInvariant() == "S3");
			oMeasurementProxy.F50 = (m_sInternalDeviceName.ToUpperInvariant() == "SU");
			oMeasurementProxy.MeasurementData = oMeasData;									
			MeasurementSectionImpl oExecutingAction = m_oMeasurementDataProvider.CreateMeasurementProxyForPreActions(oMeasData.ID,m_oReaderDefinitions, m_bCuvetteStarted);
			m_oMeasurementDataOutput.ActionStart(oExecutingAction);
			m_oMeasurementDataOutput.ActionEnd();

			this.SetSectionSettings(ref oMeasurementProxy);
			return oMeasurementProxy;
		}


		/// <summary>
		/// Cuvette counterpart of the plate cycle handling: cycle 1 reuses or creates the section
		/// and starts cuvette output only in the first loop; later cycles update cycle time and
		/// temperature.
		/// </summary>
		private MeasurementSectionImpl StartCuvetteCycle(ActivityNotification oActivity)
		{
			MeasurementSectionImpl oMeasurementProxy = null;

			bool bIsCycleStart = oActivity.GetFirstKey() == ActivityNotification.ACTION_CYCLE_START;
			int nCycle = oActivity.GetCycleNumber();
			int nTemperature = oActivity.GetTemperature();
			if (bIsCycleStart)
			{
				// Every cuvette cycle start arms the one-shot time update.
				this.m_bUpdateKineticTime = true;
				if (nCycle == 1)
				{
					MeasurementSectionImpl oExecutingAction = m_oMeasurementDataProvider.CreateMeasurementProxyForPreActions(oActivity.ID,m_oReaderDefinitions,m_bCuvetteStarted);
					m_oMeasurementDataOutput.ActionStart(oExecutingAction);
					m_oMeasurementDataOutput.ActionEnd();
					
					oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
					//take that previous measurement if there is one and if it was the correct label
					if (oMeasurementProxy != null && oMeasurementProxy.InnerKinetic)
					{
						oMeasurementProxy.MeasurementData.StartTime = oActivity.TimeStamp;
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						oMeasurementProxy.CycleTime = 0;
						SaveCycleStartTime( m_nCycleTicker, oMeasurementProxy.CurrentLabelNr );
						m_nCurrentCycle = nCycle;
						this.SetSectionSettings(ref oMeasurementProxy);											
					}
					else if(m_oMeasurementDataProvider.NrOfMeasurements <= 0)
					{	
						// otherwise create an empty one ...
						oMeasurementProxy = new MeasurementSectionImpl(m_oMeasurementDataProvider.GarlarioPlateDefinition, m_oMeasurementDataProvider.GarlarioFile,  m_oReaderDefinitions, m_bHasHeating, m_bSimulation);
						oMeasurementProxy.IsCuvette=true;
						MeasurementData oData = new MeasurementData(oActivity.Guid);
						oData.Temperature = nTemperature;
						oData.ID = oActivity.ID;
						oData.StartTime = oActivity.TimeStamp;	
						oMeasurementProxy.MeasurementData = oData;
						oMeasurementProxy.CycleTime = 0;
						SaveCycleStartTime( m_nCycleTicker, oMeasurementProxy.CurrentLabelNr );
						m_nCurrentCycle = nCycle;
						this.SetSectionSettings(ref oMeasurementProxy);
						m_oMeasurementDataProvider.AddMeasurement(oMeasurementProxy);
					}
					else
					{
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						oMeasurementProxy.MeasurementData.StartTime = oActivity.TimeStamp;
						oMeasurementProxy.CycleTime = 0;
						SaveCycleStartTime( m_nCycleTicker, oMeasurementProxy.CurrentLabelNr );
						m_nCurrentCycle = nCycle;
					}

					//start section if ok
					if(!this.m_bWellKineticStarted && this.m_nCuvetteLoop<=1)
					{
						m_oMeasurementDataOutput.SectionCuvetteStart(oMeasurementProxy);				
					}
					if(oMeasurementProxy.WellKinetic)
					{
						this.m_bWellKineticStarted = true;
					}

					m_oMeasurementDataOutput.CycleStart((uint )nCycle);
				}
				else
				{
					oMeasurementProxy = m_oMeasurementDataProvider.GetActualMeasurement();
					if (!oMeasurementProxy.WellKinetic)
					{
						this.m_nCurrentCycle = nCycle;
						int nCycleTime = this.m_nCycleTicker - RetrieveCycleStartTime( oMeasurementProxy.CurrentLabelNr );
						oMeasurementProxy.CycleTime = nCycleTime;
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						m_oMeasurementDataOutput.CycleStart((uint )nCycle);						
					}
					else
					{
						this.m_nCurrentCycle = nCycle;
						int nCycleTime = this.m_nCycleTicker - RetrieveCycleStartTime( oMeasurementProxy.CurrentLabelNr );
						oMeasurementProxy.CycleTime = nCycleTime;
						oMeasurementProxy.MeasurementData.Temperature = nTemperature;
						m_oMeasurementDataOutput.CycleStart((uint )nCycle);						
					}				

				}
			}
			return oMeasurementProxy;
		}

		private MeasurementSectionImpl CreateCuvetteMeasurementProxy(MeasurementData oMeasData)
		{			
			MeasurementSectionImpl oMeasurementProxy = new MeasurementSectionImpl(m_oMeasurementDataProvider.GarlarioPlateDefinition, m_oMeasurementDataProvider.GarlarioFile, m_oReaderDefinitions, m_bHasHeating, m_bSimulation);
			oMeasurementProxy.IsCuvette=true;
			oMeasurementProxy.MeasurementData = oMeasData;									
			MeasurementSectionImpl oExecutingAction = m_oMeasurementDataProvider.CreateMeasurementProxyForPreActions(oMeasData.ID,m_oReaderDefinitions,m_bCuvetteStarted);
			m_oMeasurementDataOutput.ActionStart(oExecutingAction);
			m_oMeasurementDataOutput.ActionEnd();

			this.SetSectionSettings(ref oMeasurementProxy);
			return oMeasurementProxy;
		}

		/// <summary>
		/// Sets the measurement specific settings of the measurment proxy.
		/// </summary>
		/// <param name="oMeasurementSection"></param>
		private void SetSectionSettings(ref MeasurementSectionImpl oMeasurementSection)
		{
			// Determine the best mode if there is none so so.
			if( oMeasurementSection.Labels > 1 && !oMeasurementSection.IsCuvette )
			{
				oMeasurementSection.ResultSettings.Mode = MeasurementSectionSettings.Modes.Wavelength;
			}
			else if( oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Matrix &&
				oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Time &&
				oMeasurementSection.ResultSettings.View != MeasurementSectionSettings.Views.Barcode)
			{
				oMeasurementSection.ResultSettings.Mode = MeasurementSectionSettings.Modes.Well;
			}
			
			// Cycles above 0 mean a kinetic, whose display settings come from the kinetic
			// settings.
			if (oMeasurementSection.MeasurementData.Cycles > 0)
			{
				// Time kinetic setting.
				oMeasurementSection.ResultSettings.Kinetic = MeasurementSectionSettings.Kinetics.Time;

				// Well kinetic setting.
				if (oMeasurementSection.WellKinetic)
				{
					oMeasurementSection.ResultSettings.Kinetic = MeasurementSectionSettings.Kinetics.Well;
				}

				// Overwrite display time settings with the ones in ini-file
				if(XFluorSettings.ResultPresentationSettings.KinDisplayTimes == ResultPresentationSettings.ResultDisplayTimes.Absolut)
				{
					oMeasurementSection.ResultSettings.DisplayTime = MeasurementSectionSettings.DisplayTimes.Absolut;
				}
				else if(XFluorSettings.ResultPresentationSettings.KinDisplayTimes == ResultPresentationSettings.ResultDisplayTimes.Relative)
				{
					oMeasurementSection.ResultSettings.DisplayTime = MeasurementSectionSettings.DisplayTimes.Relative;
				}
				else
				{
					oMeasurementSection.ResultSettings.DisplayTime = MeasurementSectionSettings.DisplayTimes.Equidistant;
				}		

				// Overwrite display range settings
				if(XFluorSettings.ResultPresentationSettings.KinRange == ResultPresentationSettings.KineticRange.FromBeginning)
				{
					oMeasurementSection.ResultSettings.DisplayCycle = MeasurementSectionSettings.DisplayCycles.All;
				}
				else
				{
					oMeasurementSection.ResultSettings.DisplayCycle = MeasurementSectionSettings.DisplayCycles.FromTo;
					oMeasurementSection.ResultSettings.FromCycle = XFluorSettings.ResultPresentationSettings.KinRangeFrom;
					oMeasurementSection.ResultSettings.ToCycle = XFluorSettings.ResultPresentationSettings.KinRangeTo;
				}
				
				// Overwrite result presentation order.
				if(XFluorSettings.ResultPresentationSettings.KinAlign == ResultPresentationSettings.KineticAlign.WellLeadRanges)
				{
					oMeasurementSection.ResultSettings.Sorting = MeasurementSectionSettings.Sortings.Well;
				}
				else
				{
					oMeasurementSection.ResultSettings.Sorting = MeasurementSectionSettings.Sortings.Time;
				}
				
				// Overwrite presentation rotation.
				if(oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Time && oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Matrix)
				{
					if(XFluorSettings.ResultPresentationSettings.KinPresentation == ResultPresentationSettings.KineticPresentation.OneSheetForEach)
					{
						oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Vertical;
					}
					else
					{
						oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Horizontal;
					}
				}
				else if(oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Matrix)
				{
					if(XFluorSettings.ResultPresentationSettings.KinPresentation == ResultPresentationSettings.KineticPresentation.OneSheetForEach)
					{
						oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Horizontal;
					}
					else
					{
						oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Vertical;
					}
				}
			}
			else
			{
				// Overwrite display time settings with the ones in ini-file
				if(XFluorSettings.ResultPresentationSettings.GeneralDisplayTimes == ResultPresentationSettings.ResultDisplayTimes.Absolut)
				{
					oMeasurementSection.ResultSettings.DisplayTime = MeasurementSectionSettings.DisplayTimes.Absolut;
				}
				else
				{
					oMeasurementSection.ResultSettings.DisplayTime = MeasurementSectionSettings.DisplayTimes.Equidistant;
				}		
			
				// Overwrite result presentation order.
				if(XFluorSettings.ResultPresentationSettings.GeneralAlign == ResultPresentationSettings.ResultAlign.WellLeadRanges)
				{
					oMeasurementSection.ResultSettings.Sorting = MeasurementSectionSettings.Sortings.Well;
				}
				else
				{
					oMeasurementSection.ResultSettings.Sorting = MeasurementSectionSettings.Sortings.Time;
				}
				
				// Overwrite presentation rotation.
				if(oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Matrix && oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Time)
				{
					if(XFluorSettings.ResultPresentationSettings.GeneralRotation == ResultPresentationSettings.ResultRotation.OneSheetForEach)
					{
						oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Vertical;
					}
					else
					{
						oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Horizontal;
					}
				}
				else
				{
					// Non-kinetic Time mode uses the wavelength presentation settings for rotation
					// and sorting.
					if (oMeasurementSection.ResultSettings.Mode != MeasurementSectionSettings.Modes.Matrix)
					{
						if(XFluorSettings.ResultPresentationSettings.WLSPresentation == ResultPresentationSettings.WavePresentation.OneSheetForEach)
						{
							oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Horizontal;
						}
						else
						{
							oMeasurementSection.ResultSettings.Rotation = MeasurementSectionSettings.Rotations.Vertical;
						}
					}

					if(XFluorSettings.ResultPresentationSettings.WLSPresentationAlign == ResultPresentationSettings.WavePresentationAlign.WellLeadRanges)
					{
						oMeasurementSection.ResultSettings.Sorting = MeasurementSectionSettings.Sortings.Well;
					}
					else
					{
						oMeasurementSection.ResultSettings.Sorting = MeasurementSectionSettings.Sortings.Time;
					}
				}
			}

			// A simple kinetic is reduced to one cycle.
			if(oMeasurementSection.ResultSettings.Kinetic == MeasurementSectionSettings.Kinetics.Simple)
			{
				oMeasurementSection.MeasurementData.Cycles=1;
			}

			// Overwrite show data defined in ini-file.
			if(XFluorSettings.ResultPresentationSettings.GeneralShow == ResultPresentationSettings.ResultShow.Samples)
			{
				oMeasurementSection.ResultSettings.Show = MeasurementSectionSettings.Shows.Samples;
			}
			else if(XFluorSettings.ResultPresentationSettings.GeneralShow == ResultPresentationSettings.ResultShow.Blanks)
			{
				oMeasurementSection.ResultSettings.Show = MeasurementSectionSettings.Shows.Blanks;
			}

			// Overwrite result view mode with presentation defined in ini-file.
			if(XFluorSettings.ResultPresentationSettings.GeneralViewMode == ResultPresentationSettings.ResultViewMode.Graph)
			{				
				// Multi-read sections always use the plate graph view, for both graph and table
				// modes.
				if (oMeasurementSection.MultipleReadsPerWellPoints > 1)
				{
					oMeasurementSection.ResultSettings.View = MeasurementSectionSettings.Views.ExcelSheetPlateGraph;
				}
				else if(oMeasurementSection.ResultSettings.View!=MeasurementSectionSettings.Views.Barcode)
				{
					oMeasurementSection.ResultSettings.View = MeasurementSectionSettings.Views.ExcelChart;
				}
			}
			else if(XFluorSettings.ResultPresentationSettings.GeneralViewMode == ResultPresentationSettings.ResultViewMode.Tables)
			{
				if (oMeasurementSection.MultipleReadsPerWellPoints > 1)
				{
					oMeasurementSection.ResultSettings.View = MeasurementSectionSettings.Views.ExcelSheetPlateGraph;
				}
				else
				{
					if(oMeasurementSection.ResultSettings.View!=MeasurementSectionSettings.Views.Barcode)
						oMeasurementSection.ResultSettings.View = MeasurementSectionSettings.Views.ExcelSheet;
				}

				// Overwrite settings in ini-file, because we don't grab this function in the XML version.
				XFluorSettings.ResultPresentationSettings.GeneralAlign = ResultPresentationSettings.ResultAlign.WellLeadRanges;
				// These writes change the global settings, so every section configured afterwards
				// sees them.
				XFluorSettings.ResultPresentationSettings.GeneralRotation = ResultPresentationSettings.ResultRotation.OneSheetForAll;
			}
		}

		/// <summary>
		/// Starts listening: throws InvalidOperationException if already listening, otherwise
		/// clears the queue, starts the McsManager and then the queue thread.
		/// </summary>
		public void StartListening()
		{
			// If the McsManager is already listeing, throw exception
			if (m_oQueueProcessor.IsListening())
			{
				throw new InvalidOperationException("Garlario.At.XFluor.Connect.ResultOutput:StartListening --> Already listening");
			}
			
			try
			{
				// Clearing first drops messages left from an earlier run before new ones arrive.
				m_oQueue.Clear();
				m_oLogging.Info("Queue cleared");
				m_oMcs.StartListening();
				m_oLogging.Info("Listening started");
				m_oQueueProcessor.StartListenThread();
			}
			catch(Exception)
			{
				// Rethrow the catched exception.
				throw;
			}
		}

		/// <summary>
		/// Only attaches the IPC messaging service to the processor; no thread is started here, and
		/// UpdateProgress then reads that service's queue size.
		/// </summary>
		public void StartListening(Garlario.At.Common.Messaging.InprocMessagingService oIpcService)
		{
			// If the McsManager is already listeing, throw exception
			if (m_oQueueProcessor.IsListening())
			{
				throw new InvalidOperationException("Garlario.At.XFluor.Connect.ResultOutput:StartListening --> Already listening");
			}
			
			try
			{
				m_oQueueProcessor.MessagingService = oIpcService;
			}
			catch(Exception)
			{
				// Rethrow the catched exception.
				throw;
			}
		}

		private void PullMessagesFromContainer(object oStateInfo)
		{
			string sMCFileName = Path.Combine(Path.GetTempPath(), "MessageContainer.xml");
		}

		/// <summary>
		/// Waits for the local queue, then for the processor queue, each with the full timeout, so
		/// the total wait can reach twice nTimeoutMillis.
		/// </summary>
		public void WaitForEmptyQueue(int nTimeoutMillis)
		{
			WaitForStandardQueue(nTimeoutMillis);
			WaitForIpcQueue(nTimeoutMillis);
		}

		/// <summary>
		/// Polls the processor queue once per second until it is empty, the timeout passes (only
		/// when positive) or the size stays unchanged for five polls.
		/// </summary>
		private void WaitForIpcQueue(int nTimeoutMillis)
		{
			TimeSpan oMaxWaitTime = new TimeSpan(0, 0, 0, 0, nTimeoutMillis);
			DateTime oStart = DateTime.Now;

			int nLastQueueSize = -1;
			int thirty_second_taccounter = 0;
			// Wait here until the queue is empty
			while (m_oQueueProcessor.QueueSize > 0 && thirty_second_taccounter < 5)
			{
				// If the size stays 7, the first poll records it and the next five count up, so
				// the wait ends after about six seconds.
				if (nLastQueueSize == m_oQueueProcessor.QueueSize )
				{
					thirty_second_taccounter++;
				}
				else
				{
					nLastQueueSize = m_oQueueProcessor.QueueSize;
					thirty_second_taccounter = 0;
				}
				Thread.Sleep(1000);

				// check if we run into timeout condition
				DateTime oNow = DateTime.Now;
				// A timeout of 0 or less disables the time limit, leaving only the unchanged-size
				// rule.
				if((oNow - oStart) > oMaxWaitTime && nTimeoutMillis > 0) // If waiting duration is exceeded,
					return; // then escape wile loop. No endless waiting for message queue ever happend!
			}
		}


		/// <summary>
		/// Same polling as WaitForIpcQueue, applied to the local message queue.
		/// </summary>
		private void WaitForStandardQueue(int nTimeoutMillis)
		{
			TimeSpan oMaxWaitTime = new TimeSpan(0, 0, 0, 0, nTimeoutMillis);
			DateTime oStart = DateTime.Now;
			int nLastQueueSize = -1;
			int thirty_second_taccounter = 0;

			// Wait here until the queue is empty
			while ((m_oQueue != null) && (m_oQueue.Count > 0) && (thirty_second_taccounter < 5))
			{
				if (nLastQueueSize == m_oQueue.Count )
				{
					thirty_second_taccounter++;
				}
				else
				{
					nLastQueueSize = m_oQueue.Count;
					thirty_second_taccounter = 0;
				}
				Thread.Sleep(1000);

				// check if we run into timeout condition
				DateTime oNow = DateTime.Now;
				if((oNow - oStart) > oMaxWaitTime && nTimeoutMillis > 0) // If waiting duration is exceeded,
					return; // then escape wile loop. No endless waiting for message queue ever happend!
			}
		}

		/// <summary>
		/// When listening: waits for the sink to unblock, stops the message source, drains or drops
		/// the queue, finishes the measurement, emits unprocessed actions outside cuvette runs,
		/// closes the sink and releases queue, provider and sink. Does nothing when not listening.
		/// </summary>
		public void StopListening(bool bImmediate)
		{
			if (m_oQueueProcessor.IsListening())
			{
				// Application.DoEvents keeps the UI message loop running while the sink is
				// blocked.
				while(m_oMeasurementDataOutput.OutputBlocked)
				{
					System.Threading.Thread.Sleep(1000);
				    Application.DoEvents();
				}
				// The source is stopped first so no new messages arrive while the queue is
				// handled.
				m_oMcs.StopListening();		// Also sends IPC_Stop to Queue ...
				m_oMcs.Dispose();
				m_oMcs = null;
				if (!bImmediate)
				{
					// A normal stop waits without a time limit, ending only on an empty queue or a
					// stalled size, before the thread stops.
					this.WaitForEmptyQueue(-1);
					m_oQueueProcessor.StopListenThread();	// ... here!!
				}
				else
				{
					m_oQueueProcessor.StopListenThread();	// ... here!!
				}
				// bImmediate is passed on so an immediate stop skips the section end call.
				this.FinishMeasurements(System.DateTime.Now, bImmediate);
				if(!this.m_bCuvetteStarted)
				{
					// Actions that were never processed are still shown, except during a cuvette
					// run.
					MeasurementSectionImpl oExecutingAction = m_oMeasurementDataProvider.CreateMeasurementProxyForUnprocessedActions(m_oReaderDefinitions);
					m_oMeasurementDataOutput.ActionStart(oExecutingAction);
					m_oMeasurementDataOutput.ActionEnd();
				}
				m_oLogging.Info("Listening stopped");
				m_oMeasurementDataOutput.StopOutput();
				m_oMeasurementDataOutput.Close();
				// From here on this instance cannot listen or output again, since the sink,
				// provider and queue are null.
				m_oMeasurementDataOutput = null;
				m_oMeasurementDataProvider.RemoveAllMeasurements();
				m_oMeasurementDataProvider.MeasurementResults = null;			
				m_oMeasurementDataProvider=null;
				m_oQueue.Clear();
				m_oQueue = null;
			}
		}
	}
}
