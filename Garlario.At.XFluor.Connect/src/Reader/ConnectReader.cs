using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Measurement;
using Garlario.At.Measurement.Server;

namespace Garlario.At.XFluor.Connect.Reader
{
	/// <summary>
	/// The connection of the front end to one reader for the application's lifetime: connects it
	/// through the measurement server (which connects through the instrument server), hands out
	/// its definitions and instrument functions, and runs scripts on it. Each run gets its own
	/// ResultOutput, which turns the result messages of the measurement server (over MCS) into
	/// calls on the IMeasurementDataOutput given to StartScript.
	/// StartScript returns as soon as the run has started; the run goes on on a worker thread and
	/// ends with the script stopped handler.
	/// </summary>
	public class ConnectReader : IConnectReader
	{
		private MeasurementServer m_oServer = new MeasurementServer();
		private ResultOutput m_oResultOutput = null;
		private Thread m_oRunThread = null;
		private string m_sInstrumentName = "";
		private string m_sInstrumentProductName = "";
		private Dictionary<string, string> m_oProductNameTranslation = new Dictionary<string, string>();

		private ScriptStartedType m_fctnScriptStarted = null;
		private ScriptStoppedType m_fctnScriptStopped = null;
		private ScriptDataType m_fctnScriptData = null;
		private ExceptionListener m_fctnOutputExceptionListener = null;

		public ConnectReader()
		{
		}

		#region properties

		/// <summary>
		/// The measurement server of the connection (the device objects work on it).
		/// </summary>
		public MeasurementServer Server
		{
			get { return m_oServer; }
		}

		private IReader ConnectedReader
		{
			get { return m_oServer.ConnectedReader; }
		}

		private IStacker ConnectedStacker
		{
			get { return m_oServer.ConnectedStacker; }
		}

		public string InstrumentName
		{
			get { return m_sInstrumentName; }
			set { m_sInstrumentName = value; }
		}

		public string InstrumentProductName
		{
			get { return m_sInstrumentProductName; }
			set { m_sInstrumentProductName = value; }
		}

		public bool Simulation
		{
			get { return ConnectedReader != null && ConnectedReader.Information.IsSimulated(); }
		}

		public Dictionary<string, string> ProductNameTranslation
		{
			get { return m_oProductNameTranslation; }
			set { m_oProductNameTranslation = value; }
		}

		public string SerialNumber
		{
			get { return (ConnectedReader != null) ? ConnectedReader.Information.GetInstrumentSerial() : ""; }
		}

		public string AliasName
		{
			get { return (ConnectedReader != null) ? ConnectedReader.Information.GetInstrumentAlias() : ""; }
		}

		/// <summary>
		/// Current plate temperature in °C (the reader gives 0.1 °C); 0 for a reader without heating.
		/// </summary>
		public decimal Temperature
		{
			get
			{
				if (ConnectedReader == null || ConnectedReader.Temperature == null)
				{
					return 0;
				}
				return (decimal)ConnectedReader.Temperature.GetTemperatureCurrent("PLATE") / 10;
			}
		}

		public int MaxPlateHeight
		{
			get { return (ConnectedStacker != null) ? ConnectedStacker.MaxPlateHeight : 0; }
		}

		public int MinPlateHeight
		{
			get { return (ConnectedStacker != null) ? ConnectedStacker.MinPlateHeight : 0; }
		}

		public int MinDiffOfSkirtAndHeight
		{
			get { return (ConnectedStacker != null) ? ConnectedStacker.MinDiffOfSkirtAndHeight : 0; }
		}

		#endregion

		#region connection

		/// <summary>
		/// Connects the reader the connection filter strInstrument names (e.g. "PORTTYPE=SIM, NAME=SU").
		/// </summary>
		public bool Connect(string strInstrument, InstrumentConnectionMethod oMethod, IWin32Window wndParent)
		{
			bool bConnected = m_oServer.Connect(oMethod, strInstrument, wndParent) && ConnectedReader != null;
			if (bConnected)
			{
				IInformation oInformation = ConnectedReader.Information;
				m_sInstrumentName = oInformation.GetInstrumentName();
				m_sInstrumentProductName = oInformation.GetProductName();
				string sTranslated;
				if (m_oProductNameTranslation != null && m_sInstrumentProductName != null
					&& m_oProductNameTranslation.TryGetValue(m_sInstrumentProductName, out sTranslated))
				{
					m_sInstrumentProductName = sTranslated;
				}
			}
			return bConnected;
		}

		public bool Disconnect()
		{
			m_oServer.Disconnect(true);
			return true;
		}

		/// <summary>
		/// The reader's definitions (GarlarioReaderDefinition), null when no reader is connected.
		/// </summary>
		public object GetInstrumentDefinitions()
		{
			if (ConnectedReader == null)
			{
				return null;
			}
			GarlarioFile oFile = ConnectedReader.Information.GetInstrumentDefinitions();
			return (oFile != null) ? oFile.DocumentContent : null;
		}

		public void SendExceptionDefaultActions()
		{
			ConnectedReader.Status.SendExceptionSequence("DEFAULT");
		}

		#endregion

		#region scripts

		/// <summary>
		/// Starts the script objScript (a GarlarioFile) on the reader; its results go to objOutput.
		/// Returns when the run has started; the script stopped handler is called when it has ended
		/// and the output is closed. An error of the run goes to the output exception listener.
		/// </summary>
		public void StartScript(object objScript, string strName, DeviceCapabilities objCapabilities, IWin32Window wndParent, IMeasurementDataOutput objOutput)
		{
			GarlarioFile oFile = (GarlarioFile)objScript;
			Guid oRun = Guid.NewGuid();

			ResultOutput oResultOutput = new ResultOutput(oFile, GetAssemblies(), (GarlarioReaderDefinition)GetInstrumentDefinitions(), oRun);
			oResultOutput.MeasurementDataOutput = objOutput;
			oResultOutput.DeviceName = m_sInstrumentName;
			oResultOutput.Simulation = Simulation;
			if (m_fctnScriptData != null)
			{
				oResultOutput.UpdateDataDelegate = new QueueProcessor.UpdateData(m_fctnScriptData);
			}
			if (m_fctnOutputExceptionListener != null)
			{
				oResultOutput.AddExceptionListener(m_fctnOutputExceptionListener);
			}
			oResultOutput.Init();
			oResultOutput.StartListening();
			m_oResultOutput = oResultOutput;
			m_oServer.ActionsAsObjects = oFile;

			if (m_fctnScriptStarted != null)
			{
				m_fctnScriptStarted(strName);
			}

			m_oRunThread = new Thread(delegate()
			{
				try
				{
					m_oServer.Run(oRun);
				}
				catch (Exception e)
				{
					if (m_fctnOutputExceptionListener != null)
					{
						m_fctnOutputExceptionListener(this, e);
					}
				}
				finally
				{
					oResultOutput.StopListening(false);
					m_oResultOutput = null;
					m_oRunThread = null;
					if (m_fctnScriptStopped != null)
					{
						m_fctnScriptStopped(strName);
					}
				}
			});
			m_oRunThread.Name = "ConnectReader Run";
			m_oRunThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
			m_oRunThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			m_oRunThread.Start();
		}

		/// <summary>
		/// The reader has no stacker of its own: a stacker run is only started when a stacker is
		/// connected, then as a normal run.
		/// </summary>
		public bool StartScriptWithStacker(object objScript, string strName, DeviceCapabilities objCapabilities, IWin32Window wndParent, IMeasurementDataOutput objOutput)
		{
			if (!SupportsStacker())
			{
				return false;
			}
			StartScript(objScript, strName, objCapabilities, wndParent, objOutput);
			return true;
		}

		/// <summary>
		/// Validates the script against the connected reader's definitions (errors only).
		/// </summary>
		public bool ValidateScript(object objScript)
		{
			m_oServer.ActionsAsObjects = (GarlarioFile)objScript;
			return m_oServer.IsValid(ValidationLevel.Error);
		}

		/// <summary>
		/// Aborts the running script; the run ends as usual (output closed, stopped handler).
		/// </summary>
		public void StopScript()
		{
			m_oServer.Stop();
		}

		public void StopListening(bool bImmediate)
		{
			ResultOutput oResultOutput = m_oResultOutput;
			if (oResultOutput != null)
			{
				oResultOutput.StopListening(bImmediate);
			}
		}

		public void SetScriptStartedHandler(ScriptStartedType fctnHandler)
		{
			m_fctnScriptStarted = fctnHandler;
		}

		public void SetScriptStoppedHandler(ScriptStoppedType fctnHandler)
		{
			m_fctnScriptStopped = fctnHandler;
		}

		public void SetScriptDataHandler(ScriptDataType fctnHandler)
		{
			m_fctnScriptData = fctnHandler;
		}

		public void SetOutputExceptionListener(ExceptionListener listener)
		{
			m_fctnOutputExceptionListener = listener;
		}

		/// <summary>
		/// Name and version of the loaded Garlario.At assemblies, for the version list of the results.
		/// </summary>
		private static Dictionary<string, string> GetAssemblies()
		{
			Dictionary<string, string> oAssemblies = new Dictionary<string, string>();
			foreach (Assembly oAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				AssemblyName oName = oAssembly.GetName();
				if (oName.Name.StartsWith("Garlario.At", StringComparison.OrdinalIgnoreCase) && !oAssemblies.ContainsKey(oName.Name))
				{
					oAssemblies.Add(oName.Name, oName.Version.ToString());
				}
			}
			return oAssemblies;
		}

		#endregion

		#region service

		public void ShowServiceDialog(Form objParent)
		{
			ConnectedReader.Service.ShowDefineFilterDialog(objParent);
		}

		/// <summary>
		/// No built-in test exists for the readers here.
		/// </summary>
		public void RunBuiltInTest(Form objParent, bool bAutoRun)
		{
		}

		public void ConfigureBuiltInTest(Form objParent)
		{
		}

		public bool AutoTestMode()
		{
			return false;
		}

		public bool SupportsBuildInTest()
		{
			return false;
		}

		/// <summary>
		/// No data is exchanged with the readers here.
		/// </summary>
		public void UploadData(string strCmd, object objScript)
		{
		}

		public object DownloadData(string strCmd)
		{
			return null;
		}

		public void ParkDevice(Form parent)
		{
			ConnectedReader.Service.Park(parent);
		}

		#endregion

		#region instrument functions

		public string ChannelPrimed(string sChannel)
		{
			return ConnectedReader.Injector.GetIsChannelPrimed(sChannel);
		}

		public string GetCurrentWasteTubeValues()
		{
			return ConnectedReader.Injector.GetCurrentWasteTubeValues();
		}

		public int GetPistonVolume(string sInjectorName)
		{
			return ConnectedReader.Injector.PistonVolume(sInjectorName);
		}

		public string CheckPlate()
		{
			return ConnectedReader.Sensor.CheckPlate();
		}

		public string CheckInjectorCarrier()
		{
			return ConnectedReader.Sensor.CheckInjectorCarrier();
		}

		public void MovePlateOut()
		{
			ConnectedReader.Movement.PlateOut();
		}

		public void MovePlateIn()
		{
			ConnectedReader.Movement.PlateIn();
		}

		public bool IsPlateOut()
		{
			return ConnectedReader.Movement.IsPlateOut();
		}

		public void MoveFilterOut(FilterSlide eSlide)
		{
			if (eSlide == FilterSlide.FilterEx)
			{
				ConnectedReader.Movement.ExSlideOut();
			}
			else
			{
				ConnectedReader.Movement.EmSlideOut();
			}
		}

		public void MoveFilterIn(FilterSlide eSlide)
		{
			if (eSlide == FilterSlide.FilterEx)
			{
				ConnectedReader.Movement.ExSlideIn();
			}
			else
			{
				ConnectedReader.Movement.EmSlideIn();
			}
		}

		public bool IsFilterOut(FilterSlide eSlide)
		{
			return (eSlide == FilterSlide.FilterEx) ? ConnectedReader.Movement.IsExSlideOut() : ConnectedReader.Movement.IsEmSlideOut();
		}

		public void MoveCuvetteOut()
		{
			ConnectedReader.Movement.CuvetteOut();
		}

		public void MoveCuvetteIn()
		{
			ConnectedReader.Movement.CuvetteIn();
		}

		public bool IsCuvetteOut()
		{
			return ConnectedReader.Movement.IsCuvetteOut();
		}

		public void MoveMirrorOut()
		{
			ConnectedReader.Movement.MoveOut("FIL", "MIRROR");
		}

		public void MoveMirrorIn()
		{
			ConnectedReader.Movement.MoveIn("FIL", "MIRROR");
		}

		public bool IsMirrorOut()
		{
			return ConnectedReader.Movement.IsSlideOut("FIL", "MIRROR");
		}

		public bool SupportsMirror()
		{
			return ConnectedReader is IMirror;
		}

		#endregion

		#region stacker

		public bool SupportsStacker()
		{
			return ConnectedStacker != null;
		}

		public DialogResult ShowStackerMovementsDialog(Form parent)
		{
			if (ConnectedStacker == null)
			{
				return DialogResult.None;
			}
			return ConnectedStacker.ShowStackerMovementsDialog(parent, ConnectedReader.Movement, null);
		}

		public DialogResult ShowStackerOperationsDialog(Form parent)
		{
			if (ConnectedStacker == null)
			{
				return DialogResult.None;
			}
			return ConnectedStacker.ShowStackerOperationsDialog(parent, "", null, "");
		}

		public bool Restack(Form parent)
		{
			return ConnectedStacker != null && ConnectedStacker.Restack();
		}

		public bool ParkGripper()
		{
			return ConnectedStacker != null && ConnectedStacker.Park(ConnectedReader.Movement);
		}

		#endregion
	}
}
