using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.Xml;
using Garlario.At.Common.Results;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;

namespace Garlario.At.XFluor.ExcelOutput
{
	/// <summary>
	/// Writes measurement data optimised for Excel
	/// </summary>
	public class XmlOutput : IMeasurementDataOutput
	{
		/// <summary>
		/// Nested class to store task information for each measured value
		/// </summary>
		internal class TaskInfo
		{
			#region member variables

			private ExcelPoint m_oPoint;
			private object m_oValue;

			#endregion
			#region properties

			public ExcelPoint Point
			{
				get { return m_oPoint; }
			}

			public object Value
			{
				get { return m_oValue; }
			}

			#endregion
			#region public methods: constructors

			public TaskInfo(ExcelPoint oPoint, object oValue)
			{
				m_oPoint = oPoint;
				m_oValue = oValue;
			}

			#endregion
		};

		/// <summary>
		/// Defines different running states of the output thread.
		/// </summary>
		public enum RunStates
		{
			/// <summary>
			/// Thread is stopt.
			/// </summary>
			Stop = 0,
			/// <summary>
			/// Thread is running.
			/// </summary>
			Running = 1,
			/// <summary>
			/// Thread is about to shut down.
			/// </summary>
			Shutdown = 2,

		};



		/// <summary>
		/// The thread processing the queued output messages.
		/// </summary>
		private Thread m_oThread;

		/// <summary>
		/// Indicates the current state of the thread.
		/// <para>
		/// Possible values are:
		/// <list type="bullet">
		/// <item>
		/// <term>Stop</term>
		/// <description>Thread is stopped</description>
		/// </item>
		/// <item>
		/// <term>Running</term>
		/// <description>Thread is running</description>
		/// </item>
		/// <item>
		/// <term>Shutdown</term>
		/// <description>Thread is about to shut down.</description>
		/// </item>
		/// </list>
		/// </para>
		/// </summary>
		private RunStates m_eRunState;
		/// <summary>
		/// Incoming thread messages.
		/// </summary>
		private AutoResetEvent m_oIncommingMessage = new AutoResetEvent(false);

		/// <summary>
		/// The queue containing all incoming messages during thread run.
		/// </summary>
		private Queue m_oMessageQueue = new Queue();

		/// <summary>
		/// The measurement data provider, which contains all this measurement results to output
		/// </summary>
		private IMeasurementDataProvider m_oProvider;

		/// <summary>
		/// The XML reader data which will organize the xml document
		/// </summary>
		private XmlReaderData m_oXmlReaderData;

		/// <summary>
		/// The currently output measurement section
		/// </summary>
		private IMeasurementSection m_oCurrentSection;

		/// <summary>
		/// Flag, if output should be done syncron or asyncron
		/// </summary>
		private bool m_bProcessAsynchron;

		private string m_sXmlFile;

		private bool m_bXmlfileBlocked;

		/// <summary>
		/// platebarcode
		/// </summary>
		private string m_sPlateID;
	
		private string m_sAppInfo;

		private bool m_bIsMonochromator;

		#region Properties

		public string PlateId
		{
			get { return m_sPlateID; }
			set { m_sPlateID = value; }
		}

		public string AppInfo
		{
			get { return m_sAppInfo; }
			set { m_sAppInfo = value; }
		}

		public XmlReaderData ReaderData
		{
			get { return m_oXmlReaderData; }
			set { m_oXmlReaderData = value; }
		}

		public bool OutputBlocked
		{
			get
			{
				return m_bXmlfileBlocked;
			}
			set
			{
				m_bXmlfileBlocked = value;
			}
		}

		/// <summary>
		/// Output is always column-wise; the setter ignores its value.
		/// </summary>
		public bool Rowwise
		{
			get
			{
				return false;
			}
			set
			{
				// nothing to do
			}
		}

		public bool IsMonochromator
		{
			get
			{
				return m_bIsMonochromator;
			}
			set
			{
				m_bIsMonochromator = value;
			}
		}
		#endregion
		#region Nested class definition Pair
		/// <summary>
		/// Holds a range from m_nLower to m_nUpper and the values collected for it; the constructor
		/// always adds the first value.
		/// </summary>
		private class Pair
		{
			public int m_nLower;
			public int m_nUpper;
			public List<object> m_oValues = new List<object>();

			public Pair(int nLower, int nUpper, object oValue)
			{
				m_nLower = nLower;
				m_nUpper = nUpper;
				m_oValues.Add(oValue);
			}
		#endregion
		};

		/// <summary>
		/// Returns the instance of the measurement data provider.
		/// </summary>
		/// <returns>The instance of the measurement data provider.</returns>
		public IMeasurementDataProvider GetProvider()
		{
			return m_oProvider;
		}


		/// <summary>
		/// Sets the instance of the measurement data provider.
		/// </summary>
		/// <param name="provider">The instance of the measurement data provider</param>
		public void SetProvider(IMeasurementDataProvider provider)
		{
			m_oProvider = provider;
		}

		/// <summary>
		/// Default constructor of the xml writer
		/// </summary>
		public XmlOutput()
		{
			// Create root file
			m_oXmlReaderData = new XmlReaderData();
		}

		/// <summary>
		/// Constructor for xml writer thats writes the results in a xml file with given path
		/// </summary>
		/// <param name="sFile">path for the result xml file</param>
		public XmlOutput(string sFile)
		{
			m_oXmlReaderData = new XmlReaderData();
			m_sXmlFile = sFile;
		}

		/// <summary>
		/// Constructor for xml writer thats uses the given reader data
		/// </summary>
		/// <param name="oReaderData">The xml reader data containing the result structure</param>
		public XmlOutput(XmlReaderData oReaderData)
		{
			m_oXmlReaderData = oReaderData;
		}

		/// <summary>
		/// Initialize output device with helper information.
		/// </summary>
		/// <param name="provider">Instance of the measurement data provider</param>
		public void Init(IMeasurementDataProvider provider)
		{
			m_oProvider = provider;
			string sFile = (string)provider.GetSetting("GarlarioFile");
			m_oXmlReaderData.WriteHeader(sFile, m_sPlateID);
		}

		public void WriteFooter()
		{
			m_oXmlReaderData.WriteFooter();
		}

		/// <summary>
		/// Triggers the output device to (re)write the content from root till current position.
		/// </summary>
		public void StartOutput()
		{
			// The header is written on the calling thread before the worker starts, so it always
			// precedes queued section data. The provider must be set by Init or SetProvider first,
			// or DrawGlobalHeader dereferences null.
			DrawGlobalHeader();
			if (m_bProcessAsynchron)	// everything to do via thread
			{
				// A live thread is reused, so calling StartOutput twice does not start a second
				// consumer; the header, however, is written again.
				if ((m_oThread == null) || (!m_oThread.IsAlive))
				{
					m_oThread = new Thread(this.Run);
					// Copies the UI culture so resource lookups on the worker match the caller.
					m_oThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
					m_oThread.Name = "ExcelOutput->OutputThread";
					m_oThread.Priority = ThreadPriority.Normal;
					m_oThread.Start();
				}
			}
		}

		/// <summary>
		/// Stops data delivery and terminates delivery thread.
		/// </summary>
		public void StopOutput()
		{
			if (m_bProcessAsynchron)	// everything to do via thread
			{
				lock (this)
				{
					// wake up sleeping write thread if state is running
					// wake up delays termination up to 1 sec.
					if (m_eRunState == RunStates.Running)
						m_eRunState = RunStates.Shutdown;
				}

				// ignite the the thread and flush out all waiting messages
				m_oIncommingMessage.Set();
				// Polls every 100 ms until Run has drained the queue and set Stop. If the thread
				// was never started in asynchronous mode, the state stays Stop and the loop ends
				// at once.
				while (m_eRunState != RunStates.Stop)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Stops the output thread, writes the footer and saves the xml file if a path was given.
		/// If the thread does not stop normally it is aborted.
		/// </summary>
		public void Close()
		{
            // Abort is tried first, and Interrupt only if the thread survived it. Each Join waits
            // up to 1 second, so Close can block for about 2 seconds in the worst case.
            if (m_oThread != null && m_oThread.IsAlive)
            {
                try
                {
                    m_oThread.Abort();
                    m_oThread.Join(1000);

                    m_oThread = null;
                }
                catch (Exception)
                {
                }
            }

            // some desperate attempts to stop the thread, if it is still alive
            if (m_oThread != null && m_oThread.IsAlive)
            {
                try
                {
                    m_oThread.Interrupt();
                    m_oThread.Join(1000);

                    m_oThread = null;
                }
                catch (Exception)
                {
                }
            }

            // Finally write the xml file
            m_oXmlReaderData.WriteFooter();
			// Without a path given to the constructor, nothing is saved and the caller owns
			// persisting the reader data.
			if (!string.IsNullOrEmpty(m_sXmlFile))
			{
				m_oXmlReaderData.Save(m_sXmlFile);
			}

			// clean up all refenreces
			m_oCurrentSection = null;
			m_oIncommingMessage = null;
			m_oMessageQueue = null;
			m_oProvider = null;
		}

		/// <summary>
		/// Signals the output device to start with the output of a new measurement section.
		/// At this point the output device should initialize writing a new section.
		/// </summary>
		/// <param name="section">The section which is currently started.</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SectionStart(IMeasurementSection section)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONSTART, section);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				StartSection(section);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals the output device to start with the output of a new cuvette measurement section.
		/// </summary>
		/// <param name="section">The section which is currently started.</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SectionCuvetteStart(IMeasurementSection section)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// Cuvette sections are queued as an ordinary SECTIONSTART, so in asynchronous mode
				// StartSection runs instead of StartCuvetteSection and the sub-index grouping of
				// StartSection applies.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONSTART, section);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				StartCuvetteSection(section);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that the current section has been terminated.
		/// At this point the output device should terminate the current section.
		/// </summary>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SectionEnd()
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONEND);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				EndSection();
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that the current cuvette section has been terminated.
		/// </summary>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SectionCuvetteEnd()
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// Queued as ordinary SECTIONEND; EndSection and EndCuvetteSection do the same
				// work, so the result is identical.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONEND);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				EndCuvetteSection();
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that the current cuvette section is continued.
		/// </summary>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SectionCuvetteContinue()
		{
			// Only queues a message; in synchronous mode nothing happens and -1 is returned.
			// ProcessMessage has no case for SECTIONCONTINUE.
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONCONTINUE);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}

			return nRetVal;
		}

		public int ActionStart(IMeasurementSection section)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ACTIONSTART, section);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				StartAction(section);
			}

			return nRetVal;
		}

		public int ActionEnd()
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ACTIONEND);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				EndAction();
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that a kinetic cycle has been added or started.
		/// </summary>
		/// <param name="cyclenr">Number of the new cycle (1st index==1).</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int CycleStart(uint cyclenr)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_CYCLESTART, (int)cyclenr);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				StartCycle((int)cyclenr);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that a the temperature of a kinetic cycle has been changed.
		/// </summary>
		/// <param name="cyclenr">Number of the new cycle (1st index==1).</param>
		/// <param name="nSubSection">Index of sub section</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int CycleTemperatureChanged(uint cyclenr, int nSubSection)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// cyclenr is cast from uint to int; values above int.MaxValue become negative and
				// are then ignored by UpdateCycleTemperature.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_CYCLETEMPCHANGED, (int)cyclenr, nSubSection);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateCycleTemperature((int)cyclenr, nSubSection);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that the time of a kinetic cycle has been changed.
		/// </summary>
		/// <param name="cyclenr">Number of the cycle which time has changed (1st index==1).</param>
		/// <param name="nSubSection">Index of sub section</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int CycleStartTimeChanged(uint cyclenr, int nSubSection)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_CYCLETIMECHANGED, (int)cyclenr, nSubSection);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateCycleTime((int)cyclenr, nSubSection);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that a new value is available.
		/// </summary>
		/// <param name="cell">The cell which data is available or which data has changed.</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int CellChanged(IMeasurementCell cell)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_VALUE, cell);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateCell(cell);
			}

			return nRetVal;
		}

		/// <summary>
		/// The per-cell start time is not written; the call always reports 0.
		/// </summary>
		public int CellStartTimeChanged(uint row, uint col, DateTime oTime)
		{
			return 0;
		}

		public int WellTemperatureChanged(IMeasurementCell cell)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_WELLTEMPERATURE, cell);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateWellTemperature(cell);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that an error occured.
		/// </summary>
		/// <param name="errindex">The index of the error</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int Error(int errindex)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ERROR, errindex);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				InsertError(errindex);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that a warning occured.
		/// </summary>
		/// <param name="warningindex">The index of the warning</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int Warning(int warningindex)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_WARNING, warningindex);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				InsertWarning(warningindex);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that a info message occured.
		/// </summary>
		/// <param name="infoindex">The index of the info message</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int Info(int infoindex)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_INFO, infoindex);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				InsertInfo(infoindex);
			}

			return nRetVal;
		}
		
		/// <summary>
		/// Signals that a gain regulation has been done. And sets the gain value
		/// </summary>
		/// <param name="nGain">The gain value in percent</param>
		/// <param name="nLabel">The label which was gain regulated</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SetGainValue(int nGain, int nLabel)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_GAINSET, nGain, nLabel);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateGainValue(nGain, nLabel);
			}

			return nRetVal;
		}

		/// <summary>
		/// Signals that a GFactor has been calculated. And sets the GFactor value
		/// </summary>
		/// <param name="fGFactor">The GFactor value</param>
		/// <param name="nLabel">The label which was gain regulated</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SetGFactorValue(double fGFactor, int nLabel)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// The queued message carries 1, not fGFactor, and ProcessMessage has no GFACTOR
				// case, so in asynchronous mode the value is never written.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_GFACTOR, 1, nLabel);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateGFactorValue(fGFactor, nLabel);
			}

			return nRetVal;
		}

		/// <summary>
		/// Sets the z position value into the current measurement section from which data has changed.
		/// Call this method before calling the SectionStart() method.
		/// </summary>
		/// <param name="nZPosValue">The new z position value</param>
		/// <param name="nLabel">The index of the label which was changed</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SetZPositionValue(int nZPosValue, int nLabel)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// As with the G factor, the value is replaced by 1 and ProcessMessage has no
				// matching case, so asynchronous z positions are dropped.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ZPOSITIONSET, 1, nLabel);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateZPositionValue(nZPosValue, nLabel);
			}

			return nRetVal;
		}

		/// <summary>
		/// Sets the mirror value into the current measurement section from which data has changed.
		/// Call this method before calling the SectionStart() method.
		/// </summary>
		/// <param name="sMirrorValue">The new mirror value</param>
		/// <param name="nLabel">The index of the label which was changed</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SetMirrorValue(string sMirrorValue, int nLabel)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// The mirror string is not queued and the message type is unhandled in
				// ProcessMessage, so this only has an effect in synchronous mode.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_MIRRORSET, 1, nLabel);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateMirrorValue(sMirrorValue, nLabel);
			}

			return nRetVal;
		}

		/// <summary>
		/// Sets a barcode into the current measurement section
		/// </summary>
		/// <param name="sBarcode">The barcode which has been determined</param>
		/// <param name="sFrom">Instrument section which determined this barcode</param>
		/// <returns>
		/// If asynchron transfer is in use, this returns the number of entries in queue.
		/// Otherwise it returns -1.
		/// </returns>
		public int SetBarcode(string sBarcode, string sFrom)
		{
			int nRetVal = -1;

			if (m_bProcessAsynchron)
			{
				// Barcode and source are not carried in the message; UpdateBarcode is empty
				// anyway, so neither path writes anything.
				ExcelOutputMessage oMessage = new ExcelOutputMessage(ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_BARCODESET, 1, 1);
				lock (m_oMessageQueue)
				{
					m_oMessageQueue.Enqueue(oMessage);
					nRetVal = m_oMessageQueue.Count;
				}
				m_oIncommingMessage.Set();
			}
			else
			{
				UpdateBarcode(sBarcode, sFrom);
			}

			return nRetVal;
		}

		/// <summary>
		/// Get the message queue length. This method is useful to determine the throughput
		/// of the output.
		/// </summary>
		/// <returns>The message queue length</returns>
		public int GetQueueLength()
		{
			// Takes the lock so the count is consistent with concurrent Enqueue calls.
			int nRetVal = -1;

			lock (m_oMessageQueue)
			{
				nRetVal = m_oMessageQueue.Count;
			}

			return nRetVal;
		}

		/// <summary>
		/// Thread method for queue handling.
		/// </summary>
		private void Run()
		{
			m_eRunState = RunStates.Running;

			// The loop keeps running after Shutdown until the queue is empty, so messages queued
			// before StopOutput are still written. The 10 second wait only bounds how long a
			// missed signal can delay the next check.
			while (m_eRunState == RunStates.Running || m_oMessageQueue.Count > 0)
			{
				m_oIncommingMessage.WaitOne(10000, true);

				// Count is read outside the lock; this is the only thread that dequeues, so a
				// non-zero count seen here cannot turn to zero before the Dequeue below.
				while (m_oMessageQueue.Count > 0)
				{
					ExcelOutputMessage oMessage = null;

					lock (m_oMessageQueue)
					{
						oMessage = (ExcelOutputMessage)m_oMessageQueue.Dequeue();
					}

					if (oMessage != null)
					{
						ProcessMessage(oMessage);
					}
				}
			}

			// StopOutput polls for this value, so it must be set only after the last queued
			// message has been processed.
			m_eRunState = RunStates.Stop;
		}


		/// <summary>
		/// Process incoming messages.
		/// </summary>
		/// <param name="message">The incomming message.</param>
		private void ProcessMessage(ExcelOutputMessage message)
		{
			switch (message.MessageType)
			{
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONSTART:
					{
						StartSection(message.Section);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_SECTIONEND:
					{
						EndSection();
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_WARNING:
					{
						InsertWarning(message.Index);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ERROR:
					{
						InsertError(message.Index);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_VALUE:
					{
						UpdateCell(message.Cell);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_CYCLESTART:
					{
						StartCycle(message.Index);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_GAINSET:
					{
						UpdateGainValue(message.Index, message.SubIndex);
					} break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_CYCLETEMPCHANGED:
					{
						UpdateCycleTemperature(message.Index, message.SubIndex);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_CYCLETIMECHANGED:
					{
						UpdateCycleTime(message.Index, message.SubIndex);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ACTIONSTART:
					{
						StartAction(message.Section);
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_ACTIONEND:
					{
						EndAction();
					}break;
				case ExcelOutputMessage.ExcelOutputMessageTypes.EXCELOUT_WELLTEMPERATURE:
					{
						UpdateWellTemperature(message.Cell);
					}break;
				default:
					break;
			}
		}

		#region Compare Methods

		/// <summary>
		/// Implements the row based ordering of the list of ExcelPoints.
		/// </summary>
		private int RowComparer(ExcelPoint oPointA, ExcelPoint oPointB)
		{
			// Orders only by row; points in the same row keep no defined order, since List.Sort is
			// not stable.
			return oPointA.Row.CompareTo(oPointB.Row);
		}

		/// <summary>
		/// Implements the column based ordering of the list of ExcelPoints.
		/// </summary>
		private int ColumnComparer(ExcelPoint oPointA, ExcelPoint oPointB)
		{
			return oPointA.Col.CompareTo(oPointB.Col);
		}	

		#endregion

		/// <summary>
		/// Inserts on top of the document general information
		/// </summary>
		private void DrawGlobalHeader()
		{
			string sAppInfo = m_sAppInfo;
			if (string.IsNullOrEmpty(sAppInfo))
			{
				Assembly oExeAssembly = Assembly.GetEntryAssembly();
				if (oExeAssembly != null)
				{
					sAppInfo = oExeAssembly.GetName().ToString();
				}
			}
			m_oXmlReaderData.WriteHeaderAttribute("Application", sAppInfo);

			// GetSWVersionInfo must not return null. Entry 0 and the rest are written the same
			// way; the split only keeps the first entry first.
			string[] sInfo = m_oProvider.GetSWVersionInfo();
			if (sInfo.Length > 0)
				m_oXmlReaderData.WriteHeaderSWVersion(sInfo[0]);

			if (sInfo.Length > 1)
			{
				for (int i = 1; i < sInfo.Length; i++)
				{
					m_oXmlReaderData.WriteHeaderSWVersion(sInfo[i]);
				}
			}

			string sInstrument = m_oProvider.GetInstrumentInfo();
			// Keeps the text after the first colon, e.g. "Type: X 5" becomes "X 5". With no colon
			// IndexOf is -1, so Substring(0) keeps the whole string.
			sInstrument = sInstrument.Substring(sInstrument.IndexOf(':') + 1);
			sInstrument = sInstrument.Trim();
			m_oXmlReaderData.WriteHeaderInstrumentName(sInstrument);
			sInstrument = m_oProvider.GetInstrumentSNR();
			sInstrument = sInstrument.Substring(sInstrument.IndexOf(':') + 1);
			sInstrument = sInstrument.Trim();
			m_oXmlReaderData.WriteHeaderInstrumentSerialNumber(sInstrument);

			sInfo = m_oProvider.GetHWVersionInfo();
			if (sInfo.Length > 1)
			{
				// HW version entries 0 and 1 are skipped; with exactly two entries nothing is
				// written.
				for (int i = 2; i < sInfo.Length; i++)
				{
					m_oXmlReaderData.WriteHeaderHWVersion(sInfo[i]);
				}
			}

			int paramcount = m_oProvider.GetGlobalParameterCount();
			for (int i = 0; i < paramcount; i++)
			{
				m_oXmlReaderData.WriteHeaderParameter("Parameter", m_oProvider.GetGlobalParameterName(i), m_oProvider.GetGlobalParameterValue(i), m_oProvider.GetGlobalParameterUnit(i) );
			}
		}

		/// <summary>
		/// Starts a new section to output
		/// </summary>
		/// <param name="section">interface to the measurement section</param>
		private void StartSection(IMeasurementSection section)
		{
			// Sections cannot nest: a second start without EndSection throws. In asynchronous mode
			// this exception is raised on the worker thread and ends Run.
			if (m_oCurrentSection != null)
			{
				throw new MeasuremetDataOutputException();
			}

			m_oCurrentSection = section;
			// Write the measurement section xml tag
			string sSectionName = section.GetName();
			// Only the part after the first colon is used as name, e.g. "Sec: Fluo" gives "Fluo";
			// any further colon-separated parts are dropped.
			string[] sNameChk = sSectionName.Split(':');
			if (sNameChk.Length > 1)
			{
				sSectionName = sNameChk[1].Trim();
			}
			m_oXmlReaderData.WriteSectionHeaderAttribute("Name", sSectionName);

			int parameterCount;
			// The sub-index starts at -1 and is raised to 0 by the first Mode or LumiMode key, so
			// parameters before it are written with -1.
			int nSubIndex = -1;
			bool bLumiMode = false;

			parameterCount = section.GetParameterCount();
			for (int i = 0; i < parameterCount; i++)
			{
				if (section.GetParameterKey(i) == "Mode")
				{
					nSubIndex = nSubIndex + 1;
					bLumiMode = false;
				}
				else if (section.GetParameterKey(i) == "LumiMode")
				{
					nSubIndex = nSubIndex + 1;
					bLumiMode = true;
				}

				// In luminescence mode each "Filter 1" key opens a further sub-index, e.g. Mode,
				// LumiMode, Filter 1 gives indices 0, 1, 2.
				if (bLumiMode && section.GetParameterKey(i) == "Filter 1")
				{
					nSubIndex = nSubIndex + 1;
				}

				if (section.GetParameterKey(i) == "Warning")
				{
					m_oXmlReaderData.WriteSectionHeaderParameter("Warnings", nSubIndex, section.GetParameterKey(i), section.GetParameterName(i), section.GetParameterValue(i), section.GetParameterUnit(i));
				}
				else
				{
					// The writer may adjust the sub-index and its result is carried into the next
					// parameter; warnings do not change it.
					nSubIndex = m_oXmlReaderData.WriteSectionHeaderParameter("Parameters", nSubIndex, section.GetParameterKey(i), section.GetParameterName(i), section.GetParameterValue(i), section.GetParameterUnit(i));
				}
			}

			// start time
			string sStartTime = XmlConvert.ToString(section.GetStartTime(), XmlDateTimeSerializationMode.Utc); 
			m_oXmlReaderData.WriteSectionHeaderAttribute("Time_Start", sStartTime);
		}

		/// <summary>
		/// Starts a new section with cuvette data to output
		/// </summary>
		/// <param name="section">interface to the measurement section</param>
		private void StartCuvetteSection(IMeasurementSection section)
		{
			if (m_oCurrentSection != null)
			{
				throw new MeasuremetDataOutputException();
			}

			m_oCurrentSection = section;
			// Write the measurement section xml tag
			string sSectionName = section.GetName();
			string[] sNameChk = sSectionName.Split(':');
			if (sNameChk.Length > 1)
			{
				sSectionName = sNameChk[1].Trim();
			}
			m_oXmlReaderData.WriteSectionHeaderAttribute("Name", sSectionName);

			int parameterCount;

			parameterCount = section.GetParameterCount();
			for (int i = 0; i < parameterCount; i++)
			{
				if (section.GetParameterKey(i) == "Warning")
				{
					// Cuvette sections have no sub-sections, so all parameters go under sub-index
					// 0.
					m_oXmlReaderData.WriteSectionHeaderParameter("Warnings", 0, section.GetParameterKey(i), section.GetParameterName(i), section.GetParameterValue(i), section.GetParameterUnit(i));
				}
				else
				{
					m_oXmlReaderData.WriteSectionHeaderParameter("Parameters", 0, section.GetParameterKey(i), section.GetParameterName(i), section.GetParameterValue(i), section.GetParameterUnit(i));
				}
			}

			// start time
			string sStartTime = XmlConvert.ToString(section.GetStartTime(), XmlDateTimeSerializationMode.Utc);
			m_oXmlReaderData.WriteSectionHeaderAttribute("Time_Start", sStartTime);
		}

		/// <summary>
		/// Terminates the current section
		/// </summary>
		private void EndSection()
		{
			// Ending without an open section is ignored, so duplicate end messages are harmless.
			if (m_oCurrentSection == null)
			{
				return;
			}

			// end time
			string sEndTime = XmlConvert.ToString(m_oCurrentSection.GetEndTime(), XmlDateTimeSerializationMode.Utc); 
			m_oXmlReaderData.WriteSectionHeaderAttribute("Time_End", sEndTime);
			m_oXmlReaderData.EndSection();

			m_oCurrentSection = null;
		}

		/// <summary>
		/// Terminates the current cuvette section
		/// </summary>
		private void EndCuvetteSection()
		{
			if (m_oCurrentSection == null)
			{
				return;
			}

			// end time
			string sEndTime = XmlConvert.ToString(m_oCurrentSection.GetEndTime(), XmlDateTimeSerializationMode.Utc); 
			m_oXmlReaderData.WriteSectionHeaderAttribute("Time_End", sEndTime);
			m_oXmlReaderData.EndSection();

			m_oCurrentSection = null;
		}

		private void StartAction(IMeasurementSection section)
		{
			// the only param to read is the barcode
			foreach (IMeasurementParam param in section.MeasurementParamList)
			{
				if (param.Key == "Barcode")
				{
					m_oXmlReaderData.WritePlateBarcode(param.Value);
				}
			}
		}

		private void EndAction()
		{
			return;
		}

		/// <summary>
		/// Starts a new kinetic cycle
		/// </summary>
		/// <param name="cyclenr">The index of the new cycle</param>
		private void StartCycle(int cyclenr)
		{
			// The range checks return early, but nothing is written in either case, so the method
			// currently has no effect beyond reading the settings.
			if (m_oCurrentSection != null)
			{
			    MeasurementSectionSettings oSettings = m_oCurrentSection.GetSettings();

			    if (oSettings.DisplayCycle == MeasurementSectionSettings.DisplayCycles.DISPLAYCYCLE_ALL)
			    {
			        if (cyclenr < 1 || cyclenr > m_oCurrentSection.GetNumberOfCycles())
			        {
			            return;
			        }
			    }
			    else if (cyclenr < oSettings.FromCycle || cyclenr > oSettings.ToCycle)
			    {
			        return;
			    }
			}
		}

		/// <summary>
		/// Updates the cycle time
		/// </summary>
		/// <param name="nCycle">The index of the cycle which started time has changed</param>
		/// <param name="nSubSection">Index of sub section</param>
		private void UpdateCycleTime(int nCycle, int nSubSection)
		{
			if (m_oCurrentSection == null)
			{
				return;
			}

			// Cycles are numbered from 1; 0 and negative values are ignored.
			if (nCycle <= 0)
			{
				return;
			}

			ExcelPoint oPoint = new ExcelPoint();

			oPoint.Cycle = nCycle;
			oPoint.SubSection = nSubSection;
			oPoint.ContentType = ExcelPoint.ContentTypes.CycleTime;
			// The time is in milliseconds and is written as an XML duration, e.g. 90500 ms becomes
			// "PT1M30.5S".
			int nMsec = m_oCurrentSection.GetTime((uint)nCycle, (uint)nSubSection);
			TimeSpan oTimeSpan = TimeSpan.FromMilliseconds(nMsec);
			string sTimeSpan = XmlConvert.ToString(oTimeSpan);

			m_oXmlReaderData.UpdateCycleStartTime(nCycle, sTimeSpan);
		}

		private string FormatCycleTime(int nTime)
		{
			string Cycletime = "";

			// "#.#" omits a leading zero and yields an empty string for 0, e.g. 0 ms gives "" and
			// is replaced with "0", 500 ms gives ".5", 12345 ms gives "12.3".
			Cycletime = ((float)nTime / 1000).ToString(@"#.#", NumberFormatInfo.InvariantInfo);

			if (string.IsNullOrEmpty(Cycletime))
			{
				Cycletime = "0";
			}

			return Cycletime;
		}

		/// <summary>
		/// Updates the temperature of a cycle
		/// </summary>
		/// <param name="nCycle">The index of the cycle which temperature has changed</param>
		/// <param name="nSubSection">Index of sub section</param>
		private void UpdateCycleTemperature(int nCycle, int nSubSection)
		{
			if (m_oCurrentSection == null)
			{
				return;
			}

			if (nCycle <= 0)
			{
				return;
			}

			ExcelPoint oPoint = new ExcelPoint();

			oPoint.Cycle = nCycle;
			oPoint.SubSection = nSubSection;
			oPoint.ContentType = ExcelPoint.ContentTypes.CycleTemp;
			string sTemp = m_oCurrentSection.GetTemperature((uint)nCycle, (uint)nSubSection);

			m_oXmlReaderData.UpdateCycleTemperature(nCycle, sTemp);
		}

		private void UpdateWellTemperature(IMeasurementCell cell)
		{
			if (m_oCurrentSection == null)
			{
				return;
			}

			// Position and label are checked unless the cell has column -1 while extended values
			// are on; that combination bypasses the range check.
			if (cell.GetCol() != -1 || m_oCurrentSection.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.NOEXTENDEDVALUE)
			{
				if (cell.GetRow() < 0 || cell.GetRow() >= m_oCurrentSection.GetRowCount() || cell.GetCol() < 0 || cell.GetCol() >= m_oCurrentSection.GetColCount() || cell.GetLabelId() < 0 || cell.GetLabelId() >= m_oCurrentSection.GetNumberOfLabels())
				{
					return;
				}
			}

			MeasurementSectionSettings settings = m_oCurrentSection.GetSettings();
			System.UInt32 minCycle;
			if (settings.DisplayCycle == MeasurementSectionSettings.DisplayCycles.DISPLAYCYCLE_ALL)
			{
				minCycle = 1;
				if (cell.GetCycle() < minCycle || cell.GetCycle() > m_oCurrentSection.GetNumberOfCycles())
				{
					return;
				}
			}
			else if (cell.GetCycle() < settings.FromCycle || cell.GetCycle() > settings.ToCycle)
			{
				return;
			}

			ExcelPoint oPoint = new ExcelPoint();

			oPoint.Row = cell.GetRow();
			oPoint.Col = cell.GetCol();
			oPoint.Cycle = (int)cell.GetCycle();
			oPoint.Label = cell.GetLabelId();
			oPoint.Scan = 0;
			oPoint.ContentType = ExcelPoint.ContentTypes.WellTemperature;

			string sPosition = GridPositionName.NumericsToAlphaNumericString(oPoint.Row, oPoint.Col);
			// The raw mean is truncated to an int and read as tenths of a degree, e.g. 372.9
			// becomes 372 and is written as 37.2.
			int nRawVal = (int)cell.GetMeanValue();
			float fresult = (float)nRawVal / 10;
			string sValue = XmlConvert.ToString(fresult);

			m_oXmlReaderData.UpdateWellTemperature(sValue, sPosition, oPoint.Cycle);
		}

		/// <summary>
		/// Inserts a warning message into the section header
		/// </summary>
		/// <param name="index">The index of the warning which should be inserted</param>
		private void InsertWarning(int index)
		{
			// Assumes an open section; called outside one, m_oCurrentSection is null and this
			// throws.
			if (!string.IsNullOrEmpty(m_oCurrentSection.GetWarning(index)))
			{
				m_oXmlReaderData.WriteSectionHeaderParameter("Warnings", 0, "", m_oCurrentSection.GetWarning(index), "", "");
			}
		}

		public void AddWarning(string sWarning)
		{
			if (!string.IsNullOrEmpty(sWarning))
			{
				m_oXmlReaderData.WriteSectionHeaderParameter("Warnings", 0, "", sWarning, "", "");
			}
		}

		/// <summary>
		/// Inserts an info message into the warnings of the section header
		/// </summary>
		/// <param name="index">the index of the info message</param>
		protected virtual void InsertInfo(int index)
		{
			// Info messages are read through GetWarning and written under Warnings, the same as
			// InsertWarning.
			if (!string.IsNullOrEmpty(m_oCurrentSection.GetWarning(index)))
			{
				m_oXmlReaderData.WriteSectionHeaderParameter("Warnings", 0, "", m_oCurrentSection.GetWarning(index), "", "");
			}
		}

		public void AddInfo(string sInfo)
		{
			if (!string.IsNullOrEmpty(sInfo))
			{
				m_oXmlReaderData.WriteSectionHeaderParameter("Warnings", 0, "", sInfo, "", "");
			}

		}

		/// <summary>
		/// Writes the error message at the header of the document
		/// </summary>
		/// <param name="index">The error index</param>
		private void InsertError(int index)
		{
			if (!string.IsNullOrEmpty(m_oCurrentSection.GetError(index)))
			{
				m_oXmlReaderData.WriteSectionHeaderParameter("Errors", 0, "", m_oCurrentSection.GetError(index), "", "");
			}
		}

		public void AddError(string sError)
		{
			if (!string.IsNullOrEmpty(sError))
			{
				m_oXmlReaderData.WriteSectionHeaderParameter("Errors", 0, "", sError, "", "");
			}
		}


		/// <summary>
		/// Write a measured value with its context information to the output
		/// </summary>
		/// <param name="cell">The value to write</param>
		private void UpdateCell(IMeasurementCell cell)
		{
			if (m_oCurrentSection == null)
			{
				return;
			}

			if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_AFTERCORRECTIONTERMINATOR)
				return;

			string sName = cell.GetDataName();

			// Skip extinction maximum measurement data points
			if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_EXTINCTIONMINIMUM ||
			    cell.TypeInfo == DataTypeInfo.DATATYPEINFO_EXTINCTIONMAXIMUM)
				return;

			MeasurementSectionSettings settings = m_oCurrentSection.GetSettings();

			ExcelPoint oPoint = new ExcelPoint();

			oPoint.Row = cell.GetRow();
			oPoint.Col = cell.GetCol();
			oPoint.Cycle = (int)cell.GetCycle();
			oPoint.Label = cell.GetLabelId();
			oPoint.Scan = 0;
			oPoint.ContentType = ExcelPoint.ContentTypes.MeanData;

			int nCycleNr = (int)cell.GetCycle();
			int nRow = cell.GetRow();
			int nCol = cell.GetCol();
			string sPos = GridPositionName.NumericsToAlphaNumericString(nRow, nCol);

			// Index Läuft anscheinend bei 0 begin, soll aber bei 1 beginnen für den Zugriff auf die Daten in der zu schreibenden file.
			int nIndex = cell.GetLabelId() + 1;
			int nTime = (int)cell.GetMeanTime();

			bool bValid = true;
			string sInvalidTag = null;
			float fValue = 0.0f;
			string sStatusTag = "Measured";

			// A GAININDEX metadata entry above 0 marks the value as Calculated instead of
			// Measured.
			if (cell.IsValid(nIndex))
			{
				object[] metadata = cell.GetMetaData();
				if (metadata != null)
				{
					foreach (object metaDataValue in metadata)
					{
						KeyValueItem kvIf = metaDataValue as KeyValueItem;
						if (kvIf != null)
						{
							if (kvIf.Name.Equals("GAININDEX") && kvIf.Value > 0)
							{
								sStatusTag = "Calculated";
							}
						}
					}
				}
			}

			string sScanString = "";
			if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_BLANKMEASUREMENT)
			{
				sScanString = "Blank";
			}
			else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_BLANKCORRECTEDDATA)
			{
				sScanString = "Difference";
			}
			else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_CORRECTEDDATA)
			{
				sScanString = "Value";
			}

			// This branch covers every calculated type, plus parallel and perpendicular raw data
			// only when they are blank, reference or have no meaning; all other raw and single
			// data go to the else branch.
			if ((cell.TypeInfo != DataTypeInfo.DATATYPEINFO_SINGLEDATA &&
				cell.TypeInfo != DataTypeInfo.DATATYPEINFO_RAWDATA_PARALLEL &&
				cell.TypeInfo != DataTypeInfo.DATATYPEINFO_RAWDATA_PERPENDICULAR) ||
				(cell.TypeInfo == DataTypeInfo.DATATYPEINFO_RAWDATA_PARALLEL && 
				(cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANK ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANKANDMEASBLANK ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORREFERENCE ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_MEASUREMENTBLANK ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_NONE)) ||
				(cell.TypeInfo == DataTypeInfo.DATATYPEINFO_RAWDATA_PERPENDICULAR &&
				(cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANK ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANKANDMEASBLANK ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORREFERENCE ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_MEASUREMENTBLANK ||
				 cell.DataMeaning == DataTypeMeaning.DATAMEANING_NONE )))
			{
				string sGFactorCorrection;
				if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANK)
				{
					sGFactorCorrection = "GFactorBlank";
				}
				else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORREFERENCE)
				{
					sGFactorCorrection = "GFactorReference";
				}
				else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_MEASUREMENTBLANK)
				{
					sGFactorCorrection = "MeasurementBlank";
				}
				else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANKANDMEASBLANK)
				{
					sGFactorCorrection = "GFactorBlankAndMeasBlank";
				}
				else
				{
				    sGFactorCorrection = "";
			    }

			    string sUnit;
			    if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_ANISOTROPY)
			    {
			        sUnit = "Anisotropy";
			        sStatusTag = "Calculated";
			    }
			    else if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_INTENSITY_PARALLEL)
			    {
			        sUnit = "IntensityParallel";
			        sStatusTag = "Calculated";
			    }
			    else if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_INTENSITY_PERPENDICULAR)
			    {
			        sUnit = "Intensity_Perpendicular";
			        sStatusTag = "Calculated";
			    }
			    else if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_INTENSITY_TOTAL)
			    {
			        sUnit = "IntensityTotal";
			        sStatusTag = "Calculated";
			    }
			    else if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_POLARIZATION)
			    {
			        sUnit = "Polarization";
			        sStatusTag = "Calculated";
			    }
			    else if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_RAWDATA_PARALLEL)
			    {
			        sUnit = "RawDataParallel";
			    }
			    else if (cell.TypeInfo == DataTypeInfo.DATATYPEINFO_RAWDATA_PERPENDICULAR)
			    {
			        sUnit = "RawDataPerpendicular";
			    }
			    else
			    {
			        sUnit = "";
			    }

				if (cell.IsValid(cell.GetDataIndex()))
				{
					float fresult = (float)cell.GetMeanValue();
					bValid = true;
					fValue = fresult;

					m_oXmlReaderData.WriteFPData(nCycleNr, sPos, nRow, nCol, nIndex, fValue, nTime, bValid, sInvalidTag, sUnit, sGFactorCorrection, sStatusTag);
				}
				else
				{
					// Every invalid blank variant is tagged "Blank" regardless of the cell's own
					// invalid tag.
					if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANK)
					{
						sInvalidTag = "Blank";
					}
					else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_MEASUREMENTBLANK)
					{
						sInvalidTag = "Blank";
					}
					else if (cell.DataMeaning == DataTypeMeaning.DATAMEANING_GFACTORBLANKANDMEASBLANK)
					{
						sInvalidTag = "Blank";
					}
					else
					{
						sInvalidTag = cell.InvalidTag(cell.GetDataIndex());
					}

					bValid = false;
					m_oXmlReaderData.WriteFPData(nCycleNr, sPos, nRow, nCol, nIndex, fValue, nTime, bValid, sInvalidTag, sUnit, sGFactorCorrection, sStatusTag);
				}
			}
			else
			{
				// MRW data, fitting only with points unit
				if (m_oCurrentSection.GetSettings().Mode == MeasurementSectionSettings.Modes.TIMERESOLVED
					&& m_oCurrentSection.GetSettings().Kinetic == MeasurementSectionSettings.Kinetics.MEASKINETIC_AUTOMATIC
					&& m_oCurrentSection.GetSettings().View == MeasurementSectionSettings.Views.MULTIPLEREADS
					)
				{
					// Label index is converted back to 0-based here. More than one point uses the
					// multiple-reads layout; otherwise the value is written as single data.
					int nPoints = m_oCurrentSection.GetNumberOfMRWPoints(nIndex - 1);
					if (nPoints > 1)
					{
						WriteMRWData(cell, nCycleNr, nRow, nCol, sPos, nIndex, nTime, ref bValid, ref sInvalidTag, ref fValue);
						return;
					}
					else
					{
						// use normal data output
						WriteSingleData(cell, nCycleNr, nRow, nCol, sPos, nIndex, nTime, ref bValid, ref sInvalidTag, ref fValue, ref sStatusTag);
						return;
					}
				}
				else if (m_oCurrentSection.GetSettings().View == MeasurementSectionSettings.Views.MULTIPLEREADS)
				{
					// MultiReads
					WriteMRWData(cell, nCycleNr, nRow, nCol, sPos, nIndex, nTime, ref bValid, ref sInvalidTag, ref fValue);
					return;
				}
				else if (settings.Mode == MeasurementSectionSettings.Modes.SPECTRAL)
				{
					// three possible kind of cell based line- with real or emulated segments in columns and a spectrogram
					int nLineIndex = cell.GetDataIndex();
					string sLineHeader = m_oCurrentSection.GetCellHeader(nLineIndex);

					if (cell.IsValid(nLineIndex))
					{
						fValue = (float)cell.GetDataValue(nLineIndex);
						bValid = true;

						// A non-empty scan string means blank, difference or value data, which go
						// to the cuvette layout with the loop number; otherwise the plate layout
						// is used.
						if (sScanString != "")
						{
							m_oXmlReaderData.WriteCuvetteScanData(nCycleNr, nIndex, fValue, nTime, bValid, sInvalidTag, sLineHeader, cell.CuvetteLoop.ToString(), sScanString);
						}
						else
						{
							m_oXmlReaderData.WriteScanData(nCycleNr, sPos, nRow, nCol, nIndex, fValue, nTime, bValid, sInvalidTag, sLineHeader);
						}
					}
					else
					{
						bValid = false;
						sInvalidTag = cell.InvalidTag(nLineIndex);

						if (sScanString != "")
						{
							m_oXmlReaderData.WriteCuvetteScanData(nCycleNr, nIndex, fValue, nTime, bValid, sInvalidTag, sLineHeader, cell.CuvetteLoop.ToString(), sScanString);
						}
						else
						{
							m_oXmlReaderData.WriteScanData(nCycleNr, sPos, nRow, nCol, nIndex, fValue, nTime, bValid, sInvalidTag, sLineHeader);
						}
					}
				}
				else if (sScanString != "")
				{
					// fluorescence data which have to refill data series
					if (cell.IsValid(0))
					{
						float fresult = (float)cell.GetMeanValue();
						bValid = true;
						fValue = fresult;

						m_oXmlReaderData.WriteCuvetteData(nCycleNr, nIndex, fValue, nTime, bValid, sInvalidTag, cell.CuvetteLoop.ToString(), sScanString);
					}
					else
					{
						bValid = false;
						sInvalidTag = cell.InvalidTag(0);
						m_oXmlReaderData.WriteCuvetteData(nCycleNr, nIndex, fValue, nTime, bValid, sInvalidTag, cell.CuvetteLoop.ToString(), sScanString);
					}
				}
				else
				{
					WriteSingleData(cell, nCycleNr, nRow, nCol, sPos, nIndex, nTime, ref bValid, ref sInvalidTag, ref fValue, ref sStatusTag);
				}
			}
		}

		/// <summary>
		/// Writes a single data entry to a sheet
		/// </summary>
		/// <param name="cell">The measured data</param>
		/// <param name="nCycle">The cycle of the value</param>
		/// <param name="nRow">The row position of the value</param>
		/// <param name="nCol">The column position of the value</param>
		/// <param name="sPos">The position as alpha numeric string</param>
		/// <param name="nLabelId">The label index of the value</param>
		/// <param name="nTime">The time of the value</param>
		/// <param name="bValid">output: Contains the valid flag of the value</param>
		/// <param name="sInvalidTag">output: Contains the invalid tag if value is invalid</param>
		/// <param name="fValue">output: Contains the value</param>
		/// <param name="sStatusTag">output: Contains the status tag</param>
		private void WriteSingleData(IMeasurementCell cell, int nCycle, int nRow, int nCol, string sPos, int nLabelId, int nTime, ref bool bValid, ref string sInvalidTag, ref float fValue, ref string sStatusTag)
		{
			if (cell.IsValid(0))
			{
				float fresult = (float)cell.GetMeanValue();
				bValid = true;
				fValue = fresult;
				m_oXmlReaderData.WriteData(nCycle, sPos, nRow, nCol, nLabelId, fValue, nTime, bValid, sInvalidTag, sStatusTag);
			}
			else
			{
				bValid = false;
				sInvalidTag = cell.InvalidTag(0);
				m_oXmlReaderData.WriteData(nCycle, sPos, nRow, nCol, nLabelId, fValue, nTime, bValid, sInvalidTag, sStatusTag);
			}
		}

		/// <summary>
		/// Writes a MRW data entry to a sheet
		/// </summary>
		/// <param name="cell">The measured data</param>
		/// <param name="nCycle">The cycle of the value</param>
		/// <param name="nRow">The row position of the value</param>
		/// <param name="nCol">The column position of the value</param>
		/// <param name="sPos">The position as alpha numeric string</param>
		/// <param name="nLabelId">The label index of the value</param>
		/// <param name="nTime">The time of the value</param>
		/// <param name="bValid">output: Contains the valid flag of the value</param>
		/// <param name="sInvalidTag">output: Contains the invalid tag if value is invalid</param>
		/// <param name="fValue">output: Contains the value</param>
		private void WriteMRWData(IMeasurementCell cell, int nCycle, int nRow, int nCol, string sPos, int nLabelId, int nTime, ref bool bValid, ref string sInvalidTag, ref float fValue)
		{
			// needs to produce a conform data index, MultiReads calculated data shifts the column
			int nDataIdx = cell.GetDataIndex();
			// Maps data indices so the calculated columns -1 and -2 come first: -1 gives 0, -2
			// gives 1, and 0 gives 2.
			if (nDataIdx == -1)
				nDataIdx = 0;
			else if (nDataIdx == -2)
				nDataIdx = 1;
			else
				nDataIdx = nDataIdx + 2;

			string sLineHeader;
			if (m_oCurrentSection.GetSettings().DataSeries.Mode == MeasurementSectionSettings.DataSeriesParameters.Modes.ENDPOINT)
				sLineHeader = m_oCurrentSection.GetCellHeader(nDataIdx, cell.GetLabelId());
			else
				sLineHeader = m_oCurrentSection.GetCellHeader(nDataIdx);

			if (cell.IsValid(0))
			{
				float fresult = (float)cell.GetMeanValue();
				bValid = true;
				fValue = fresult;
			}
			else
			{
				bValid = false;
				sInvalidTag = cell.InvalidTag(0);
			}

			if (m_oCurrentSection.GetSettings().Mode == MeasurementSectionSettings.Modes.TIMERESOLVED &&
				m_oCurrentSection.GetSettings().Kinetic == MeasurementSectionSettings.Kinetics.MEASKINETIC_AUTOMATIC)
			{
				int nStart;
				if (m_oCurrentSection.GetSettings().TrgMode == MeasurementSectionSettings.TriggerModes.TRG_PULSE)
				{
					// The cast applies before the multiplication, so the flash time is truncated
					// to whole units and then multiplied by 1000, e.g. 2.7 becomes 2000.
					nStart = (int)cell.GetMeanFlashTime()*1000;
				}
				else
				{
					nStart = nTime;
				}

                // For time-resolved automatic kinetics the header from GetCellHeader is replaced
                // with the data series mode and interval, e.g. start 1500 and stop 3000 give "
                // from 1.5 to 3".
                sLineHeader = Enum.GetName(typeof(MeasurementSectionSettings.DataSeriesParameters.Modes), m_oCurrentSection.GetSettings().DataSeries.Mode);
                // A stop time that is NaN or not positive means the interval runs to the end. The
                // label id must be a valid index into Intervalls or this throws.
                if (Double.IsNaN(m_oCurrentSection.GetSettings().DataSeries.Area.Intervalls[cell.GetLabelId()].StopTime) || m_oCurrentSection.GetSettings().DataSeries.Area.Intervalls[cell.GetLabelId()].StopTime <= 0)
				{
					// float ToString uses the current culture, so the decimal separator depends on
					// the thread culture.
					sLineHeader = sLineHeader + " from " + ((float)nStart / 1000).ToString() + " to End";
				}
				else
				{
					sLineHeader = sLineHeader + " from " + ((float)nStart / 1000).ToString() + " to " + (m_oCurrentSection.GetSettings().DataSeries.Area.Intervalls[cell.GetLabelId()].StopTime / 1000).ToString();
				}
			}

			m_oXmlReaderData.WriteMRWData(nCycle, sPos, nRow, nCol, nLabelId, fValue, nTime, bValid, sInvalidTag, sLineHeader);
		}

		/// <summary>
		/// Set a new gain value
		/// </summary>
		/// <param name="nGain">The new gain value</param>
		/// <param name="nLabel">The label for which gain setting is valid</param>
		private void UpdateGainValue(int nGain, int nLabel)
		{
			// update the gain value
			m_oXmlReaderData.UpdateGain(nLabel, nGain);
		}

		/// <summary>
		/// Set a new GFactor value
		/// </summary>
		/// <param name="fGFactor">The new GFactor</param>
		/// <param name="nLabel">The label for which GFactor setting is valid</param>
		private void UpdateGFactorValue(double fGFactor, int nLabel)
		{
			m_oXmlReaderData.UpdateGFactor(nLabel, fGFactor);
		}

		/// <summary>
		/// Set a new mirror value
		/// </summary>
		/// <param name="sMirror">The new mirror value</param>
		/// <param name="nLabel">The label for which mirror setting is valid</param>
		private void UpdateMirrorValue(string sMirror, int nLabel)
		{
			m_oXmlReaderData.UpdateMirror(nLabel, sMirror);
		}


		/// <summary>
		/// Set a new z position value
		/// </summary>
		/// <param name="iZPosition">The new z position</param>
		/// <param name="nLabel">The label for which z position setting is valid</param>
		private void UpdateZPositionValue(int iZPosition, int nLabel)
		{
			m_oXmlReaderData.UpdateZPosition(nLabel, iZPosition);
		}

		/// <summary>
		/// Sets a new plate barcode value
		/// </summary>
		/// <param name="sBarcode">The new barcode</param>
		/// <param name="sFrom">Instrument section which determined this barcode</param>
		private void UpdateBarcode(string sBarcode, string sFrom)
		{
		}

		public int ZOptimizationStart(int nLabel, string strWell)
		{
			return 0;
		}

		public int ZOptimizationScanStart(int nLabel, int nFromZPos, int nToZPos, int nSteps)
		{
			return 0;
		}

		public int ZOptimizationScanEnd(int nLabel)
		{
			return 0;
		}

		public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
		{
			// this instance is not strategy for plate settings, so nothing to add.
		}

		public void GetOutputSettings(ref PlateSettings oPlateSettings)
		{
			return;
		}
		
	}
}
