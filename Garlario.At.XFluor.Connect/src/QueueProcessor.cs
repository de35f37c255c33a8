/*
 * Turns incoming measurement messages into typed callbacks for one measurement, identified by the
 * Guid given at construction. Messages arrive in one of two ways: as XML strings in a shared
 * Queue, polled by a background listen thread, or as typed objects that an in-process messaging
 * service hands to OnMessageArrived. Both paths handle the same four kinds: measurement results,
 * activity notifications, measurement data and well data. Both drop any message whose Guid
 * differs. A private state object is reset when a measurement result arrives and updated by
 * activity keys. It holds back measurement-data callbacks during kinetic cycles and relabels well
 * data during Z optimization.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Xml;
using Garlario.At.Common.Results;
using Garlario.At.Common;
using Garlario.At.Common.Messaging;

namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    /// Each callback is a single delegate field behind a property, so setting a property replaces
    /// the earlier handler rather than adding to it. A null callback means that kind of message is
    /// checked but nobody is told.
    /// </summary>
    public class QueueProcessor
    {
        public delegate void UpdateData(ProgressArguments oArgs);
        public delegate void ScriptStarted(MeasurementResults oResults);
        public delegate void MeasurementStarted(MeasurementData oMeasData);
        public delegate void Activity(ActivityNotification oActivity);
        /// <summary>
        /// The bool result says whether the consumer took the well data. On the queue path, false
        /// keeps the item pending for a retry; the messaging path ignores the result.
        /// </summary>
        public delegate bool WellDataArrived(WellData oWellData, DataTypeMeaning oMeaning);


        /// <summary>
        /// The caller's queue is kept, not copied, so entries enqueued later are seen by the listen
        /// loop. An entry that is not a string becomes null after the as-cast and is skipped.
        /// </summary>
        Queue m_oQueue;
        Thread m_oListenThread;
        /// <summary>
        /// ListenLoop sets this event when its while loop ends normally, and StopListenThread waits
        /// on it. Because it resets automatically, one wait consumes one signal.
        /// </summary>
        AutoResetEvent m_oListenLoopFinished = new AutoResetEvent(false);
        /// <summary>
        /// Both ListenLoop and OnMessageArrived read this flag. Clearing it ends the loop after its
        /// current pass and makes OnMessageArrived ignore further messages.
        /// </summary>
        bool m_bListening;
        ExceptionListeners m_oExceptionListeners = new ExceptionListeners();
        Guid m_oGuid;
        /// <summary>
        /// Holds well data the callback refused on the queue path, oldest first. Only ListenLoop
        /// reads or changes this list.
        /// </summary>
        private List<WellData> m_oWellDataList = new List<WellData>(100);
        /// <summary>
        /// Shared by both message paths and by DetermineMeaning, so activity messages on either
        /// path affect how later well data is labelled.
        /// </summary>
        MeasurementResultState m_oState = new MeasurementResultState();
        XmlReaderSettings m_oReaderSettingsFragment;
        ResultLogging m_oLogging = new ResultLogging("Output");
        UpdateData m_oUpdateData = null;
        ScriptStarted m_oScriptStarted = null;
        Activity m_oActivity = null;
        MeasurementStarted m_oMeasurementStarted = null;
        WellDataArrived m_oWellDataArrived = null;
        /// <summary>
        /// When a service is set, messages also arrive as objects through OnMessageArrived, besides
        /// the XML strings in the queue.
        /// </summary>
        InprocMessagingService m_oAsyncService = null;

 
        /// <summary>
        /// Tracks where the current measurement stands through three flags: whether output has
        /// begun, whether a kinetic cycle is running and whether Z optimization is running.
        /// </summary>
        private class MeasurementResultState
        {
            private bool m_bOutputStarted;
            private bool m_bKineticRunning;
            private bool m_bZOptimizationRunning;
            public MeasurementResultState()
            {
                m_bOutputStarted = false;
                m_bKineticRunning = false;
                m_bZOptimizationRunning = false;
            }

            public bool IsOutputStarted
            {
                get
                {
                    return m_bOutputStarted;
                }
                set
                {
                    m_bOutputStarted = value;
                }
            }

            public bool IsKineticRunning
            {
                get
                {
                    return m_bKineticRunning;
                }
                set
                {
                    m_bKineticRunning = value;
                }
            }

            public bool IsZOptimizationRunning
            {
                get
                {
                    return m_bZOptimizationRunning;
                }
                set
                {
                    m_bZOptimizationRunning = value;
                }
            }

            /// <summary>
            /// Clears all three flags. It runs when a measurement result for this Guid arrives and
            /// when resetMeasurementResultState is called.
            /// </summary>
            public void Reset()
            {
                m_bKineticRunning = false;
                m_bOutputStarted = false;
                m_bZOptimizationRunning = false;
            }
        }


		/// <summary>
		/// Every incoming message is compared with this Guid.
		/// </summary>
		public QueueProcessor(Queue oInputQueue, Guid oGuid)
		{
			m_oQueue = oInputQueue;
            m_oGuid = oGuid;
            m_oReaderSettingsFragment = new XmlReaderSettings();
            m_oReaderSettingsFragment.ConformanceLevel = ConformanceLevel.Fragment;
        }

        public InprocMessagingService MessagingService
        {
            get
            {
                return m_oAsyncService;
            }
            // A non-null service has its backlog cleared, is wired to OnMessageArrived and
            // started. The listening flag is set because OnMessageArrived drops messages while it
            // is false. Assigning null only forgets the service reference; the old service is not
            // stopped here.
            set
            {
                m_oAsyncService = value;
                if (m_oAsyncService != null)
                {
                    m_oAsyncService.ClearQueue();
                    m_oAsyncService.MessageHandler = new MessageHandler(OnMessageArrived);
                    m_oAsyncService.Start();
                    m_bListening = true; // Needed for the message handler.
                    m_oLogging.Info("Listening to Ipc-Messages started");
                }
            }
        }

        /// <summary>
        /// Counts only the messaging service's backlog, not the XML input queue. Without a service
        /// the size is 0.
        /// </summary>
        public int QueueSize
        {
            get
            {
                if (m_oAsyncService != null)
                {
                    return m_oAsyncService.QueueSize;
                }
                else
                {
                    return 0;
                }
            }
        }
        public UpdateData UpdateDataDelegate
        {
            get
            {
                return m_oUpdateData;
            }
            set
            {
                m_oUpdateData = value;
            }
        }

        public ScriptStarted ScriptStartedDelegate
        {
            get
            {
                return m_oScriptStarted;
            }
            set
            {
                m_oScriptStarted = value;
            }
        }

        public Activity ActivityDelegate
        {
            get
            {
                return m_oActivity;
            }
            set
            {
                m_oActivity = value;
            }
        }

        public MeasurementStarted MeasurementStartedDelegate
        {
            get
            {
                return m_oMeasurementStarted;
            }
            set
            {
                m_oMeasurementStarted = value;
            }
        }

        /// <summary>
        /// The pending loop skips its retries while this delegate is null. Pending entries stay
        /// stored until a handler is set again, and a replacement handler receives them.
        /// </summary>
        public WellDataArrived WellDataArrivedDelegate
        {
            get
            {
                return m_oWellDataArrived;
            }
            set
            {
                m_oWellDataArrived = value;
            }
        }

        /// <summary>
        /// Runs ListenLoop on a new thread that carries the caller's UI culture. The flag is set
        /// before Start so that the loop's first check finds it true.
        /// </summary>
        public void StartListenThread()
        {
            m_oListenThread = new Thread(new ParameterizedThreadStart(ListenLoop));
            m_oListenThread.Name = "ListenThread";
            m_oListenThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_oListenThread.Priority = ThreadPriority.Normal;
            m_bListening = true;
            m_oLogging.Info("Starting listen thread: m_bListening = " + m_bListening);
           m_oListenThread.Start();
            m_oLogging.Info("Listen thread started");
        }

        /// <summary>
        /// Clears the flag, then waits up to 5000 ms for the loop's finished signal. After that
        /// timeout the method goes on regardless and stops the messaging service.
        /// </summary>
        public void StopListenThread()
        {
            m_bListening = false;
            m_oLogging.Info("Stopping listen thread: m_bListening = " + m_bListening);
            m_oListenLoopFinished.WaitOne(5000, false);
            m_oLogging.Info("Listen thread stopped");
            if (m_oAsyncService != null)
            {
                m_oAsyncService.Stop();
            }
        }

        /// <summary>
        /// Reports only the flag. The messaging service setter also sets it, so it can be true
        /// while no listen thread runs.
        /// </summary>
        public bool IsListening()
        {
            return m_bListening;
        }

        /// <summary>
        /// First tries Abort and waits up to 1000 ms. If the thread is still alive, it tries
        /// Interrupt with another 1000 ms wait. Exceptions from either step are swallowed, and the
        /// field is cleared only when a step's calls complete without throwing.
        /// </summary>
        private void TerminateThread()
        {
            if (m_oListenThread != null && m_oListenThread.IsAlive)
            {
                try
                {
                    m_oListenThread.Abort();
                    m_oListenThread.Join(1000);
                    m_oListenThread = null;
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception)
                {
                }
            }
            if (m_oListenThread != null && m_oListenThread.IsAlive)
            {
                try
                {
                    m_oListenThread.Interrupt();
                    m_oListenThread.Join(1000);
                    m_oListenThread = null;
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reset resett the internal measurement result state.
        /// </summary>
        public void resetMeasurementResultState()
        {
            // Only the flags are cleared; pending well data stays queued for retry.
            m_oState.Reset();
        }

        #region Listener for Exceptions

        /// <summary>
        /// Listeners receive every exception caught in OnMessageArrived or in either level of
        /// ListenLoop.
        /// </summary>
        public void AddExceptionListener(ExceptionListener listener)
        {
            m_oExceptionListeners.Add(listener);
        }

        public void RemoveExceptionListener(ExceptionListener listener)
        {
            m_oExceptionListeners.Remove(listener);
        }

        public void RemoveAllExceptionListeners()
        {
            m_oExceptionListeners.RemoveAll();
        }
        #endregion

        
        /// <summary>
        /// Called when an IPC messages arrived.
        /// </summary>
        /// <param name="args"></param>
        private void OnMessageArrived(object args)
        {
            try
            {
                // The object is tested against each message type with as-casts. A string is only
                // logged, since it matches none of the casts below.
                if (args != null && m_bListening)
                {
                    if (args is String)
                    {
                        m_oLogging.Info("Ipc Message: " + args);
                    }
                    //
                    // Score card
                    //
                    MeasurementResults oMeasurementResults = args as MeasurementResults;
                    // A new measurement result clears the state and marks output as started before
                    // the consumer is told, so the callback already sees the fresh state.
                    if (oMeasurementResults != null && oMeasurementResults.Guid == m_oGuid)
                    {
                        m_oState.Reset();
                        m_oState.IsOutputStarted = true;
                        if (m_oScriptStarted != null)
                        {
                            m_oScriptStarted.Invoke(oMeasurementResults);
                        }
                    }
                    //
                    // Activity
                    //
                    ActivityNotification oActivity = args as ActivityNotification;
                    if (oActivity != null && oActivity.Guid == m_oGuid)
                    {
                        // Only the first key drives the flags, and other keys leave them
                        // unchanged. The activity callback runs for every notification with this
                        // Guid, whatever the key.
                        switch (oActivity.GetFirstKey())
                        {
                            case "Cycle_Start":
                                m_oState.IsKineticRunning = true;
                                break;

                            case "Plate_Measurement_End_Cycle":
                                m_oState.IsKineticRunning = false;
                                break;

                            case "ZOptimizing_Start":
                                m_oState.IsZOptimizationRunning = true;
                                break;

                            case "ZOptimizing_End":
                                m_oState.IsZOptimizationRunning = false;
                                break;
                        }
                        if (m_oActivity != null)
                        {
                            m_oActivity.Invoke(oActivity);
                        }
                    }
                    //
                    //  MeasurementData
                    //
                    MeasurementData oMeasurementData = args as MeasurementData;
                    // Measurement data is dropped while a kinetic cycle runs, that is, after
                    // Cycle_Start and before Plate_Measurement_End_Cycle or a reset.
                    if (oMeasurementData != null && oMeasurementData.Guid == m_oGuid &&
                        m_oState.IsKineticRunning == false)
                    {
                        if (m_oMeasurementStarted != null)
                        {
                            m_oMeasurementStarted.Invoke(oMeasurementData);
                        }
                    }

                    //
                    // WellData
                    //
                    WellData oWellData = args as WellData;
                    if (oWellData != null && oWellData.Guid == m_oGuid && m_oWellDataArrived != null)
                    {
                        // The meaning is worked out from the state at arrival time. The callback's
                        // return value is not used here, so refused well data on this path is not
                        // kept for a retry.
                        m_oWellDataArrived(oWellData, DetermineMeaning(oWellData));
                    }
                }
            }
            catch (Exception e)
            {
                // Once an exception is reported, the remaining type checks for this object are
                // skipped.
                m_oExceptionListeners.NotifyAll(this, e);
            }
            finally
            {
                if (m_oAsyncService != null)
                {
                    // Every message is acknowledged, including ignored and failing ones, and also
                    // while listening is off.
                    m_oAsyncService.MessageProcessed(this);
                }
            }
        }

        /// <summary>
        /// Processes the XML messages of the input queue.
        /// </summary>
        /// <param name="oData"></param>
        private void ListenLoop(object oData)
        {
            try
            {
                // Each pass retries pending well data, then handles at most one queue entry, then
                // sleeps 100 ms if the queue is empty.
                while (m_bListening == true)
                {
                    try
                    {
                    // First process pending WellData. 
                    while (m_oWellDataList.Count > 0)
                    {
                        // Pending well data is offered again, oldest first, before the next queue
                        // entry is read. New well data waits behind pending entries, which keeps
                        // the order of well results. An entry is removed only when the callback
                        // returns true. A refusal or a null callback leaves the entries in place
                        // until the next pass of the loop.
                        if (m_oWellDataArrived != null && m_oWellDataArrived(m_oWellDataList[0], DetermineMeaning(m_oWellDataList[0])))
                        {
                            m_oWellDataList.RemoveAt(0);
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Because only one entry is taken per pass, pending well data is retried
                    // between any two entries.
                    if (m_oQueue.Count > 0)
                    {
                        String oString = (m_oQueue.Dequeue() as String);
                        if (!String.IsNullOrEmpty(oString))
                        {
                            m_oLogging.Debug(oString);
                            // The string is read as an element fragment only to find its root
                            // element. The whole string is then given to the matching ParseXml.
                            XmlTextReader oXml = new XmlTextReader(oString, XmlNodeType.Element, null);
                            // Only the first node is examined, because the break at the end of the
                            // body leaves after one pass. IsStartElement first skips whitespace,
                            // comments and processing instructions. For example, with a string
                            // whose root is WellData, only the WellData branch matches before the
                            // break.
                            while (oXml.Read())
                            {
                                //
                                // Measurement
                                //
                                if (oXml.IsStartElement("MeasurementResult"))
                                {
                                    MeasurementResults oMeasurementResults = MeasurementResults.ParseXml(oString);
                                    // Same handling as on the messaging path: reset the state,
                                    // mark output as started, then notify.
                                    if (oMeasurementResults.Guid == m_oGuid)
                                    {
                                        m_oState.Reset();
                                        m_oState.IsOutputStarted = true;
                                        if (m_oScriptStarted != null)
                                        {
                                            m_oScriptStarted.Invoke(oMeasurementResults);
                                        }
                                    }
                                }
                                //
                                // Activity
                                //
                                if (oXml.IsStartElement("ActivityNotification"))
                                {
                                    ActivityNotification oActivity = ActivityNotification.ParseXml(oString);
                                    if (oActivity.Guid == m_oGuid)
                                    {
                                        // The key-to-flag rules here are the same as in
                                        // OnMessageArrived, so both paths drive one shared state.
                                        switch (oActivity.GetFirstKey())
                                        {
                                            case "Cycle_Start":
                                                m_oState.IsKineticRunning = true;
                                                break;

                                            case "Plate_Measurement_End_Cycle":
                                                m_oState.IsKineticRunning = false;
                                                break;

                                            case "ZOptimizing_Start":
                                                m_oState.IsZOptimizationRunning = true;
                                                break;

                                            case "ZOptimizing_End":
                                                m_oState.IsZOptimizationRunning = false;
                                                break;
                                        }
                                        if (m_oActivity != null)
                                        {
                                            m_oActivity.Invoke(oActivity);
                                        }
                                    }
                                }


                                //
                                //  MeasurementData
                                //
                                if (oXml.IsStartElement("MeasurementData"))
                                {
                                    MeasurementData oMeasurementData = MeasurementData.ParseXml(oString);
                                    // Kinetic gating works as on the messaging path: data arriving
                                    // during a cycle is dropped, not kept.
                                    if (oMeasurementData.Guid == m_oGuid &&
                                         m_oState.IsKineticRunning == false)
                                    {
                                        if (m_oMeasurementStarted != null)
                                        {
                                            m_oMeasurementStarted(oMeasurementData);
                                        }
                                    }
                                }

                                //
                                // WellData
                                //
                                if (oXml.IsStartElement("WellData"))
                                {
                                    WellData oWellData = WellData.ParseXml(oString);
                                    // The callback runs once here. The item goes to the pending
                                    // list only if this call returned false or earlier items are
                                    // still pending, not if there is no callback.
                                    if (oWellData.Guid == m_oGuid && m_oWellDataArrived != null
                                        && (m_oWellDataList.Count > 0 || !m_oWellDataArrived(oWellData, DetermineMeaning(oWellData))))
                                    {
                                        // If function "WellDataArrived" returns false this well data could not be
                                        // processed and is stored to be processed again later.
                                        m_oWellDataList.Add(oWellData);
                                        m_oLogging.Info("Well pending: " + oWellData.WellIdentifier);
                                    }
                                }
                                break;
                            }

                            // Closing the reader ends the parse of this entry. If the XML is
                            // invalid, Read throws before this point and control goes to the inner
                            // catch.
                            oXml.Close();
                            oXml = null;
                            oString = null;
                        }
                    }

                    // The loop sleeps only when nothing is left, so a backlog is worked through
                    // one entry per pass without delay.
                    if (m_oQueue.Count == 0)
                    {
                        Thread.Sleep(100);
                    }
                    }
                    catch (Exception e)
                    {
                        // A failing entry has already been dequeued, so it is reported and
                        // dropped, not retried. The short sleep keeps a repeating failure from
                        // spinning the thread.
                        m_oExceptionListeners.NotifyAll(this, e);
                        Thread.Sleep(100);
                    }
                }
                // Reached only after the flag was cleared; the signal releases the wait in
                // StopListenThread.
                m_oListenLoopFinished.Set();
                m_oLogging.Info("Listen Loop finished");
            }
            catch (Exception e)
            {
                // An exception that escapes the loop ends the listen thread. The listeners are
                // notified, but the finished event is not set.
                m_oExceptionListeners.NotifyAll(this, e);
            }
        }


        /// <summary>
        /// Determines the meaning of well data: if it is a reference or blank. 
        /// </summary>
        private DataTypeMeaning DetermineMeaning(WellData oWellData)
        {
            // The checks run in a fixed order and the first match wins. Well data with an empty
            // dictionary stays STANDARD whatever its identifier or name. For example, a well named
            // PREPARE POSITION with DataName INJECT yields INJECTION_PREPARING, because the
            // identifier is tested first.
            DataTypeMeaning oDataTypeMeaning = DataTypeMeaning.STANDARD;
            if (oWellData.DataDictionary.Count > 0)
            {
                if (oWellData.WellIdentifier == "PREPARE POSITION")
                {
                    oDataTypeMeaning = DataTypeMeaning.INJECTION_PREPARING;
                }
                else if (oWellData.DataName == "INJECT")
                {
                    oDataTypeMeaning = DataTypeMeaning.INJECTION;
                }
                else if (oWellData.DataName == "DISPENSE")
                {
                    oDataTypeMeaning = DataTypeMeaning.DISPENSE;
                }
                else if (oWellData.DataDictionary.ContainsKey("SCAN.HEADER.TYPE"))
                {
                    // A stored value that is not a String is ignored. Text other than the three
                    // header types below leaves the meaning STANDARD.
                    object oObject;
                    String strValue = "";
                    if (oWellData.DataDictionary.TryGetValue("SCAN.HEADER.TYPE", out oObject))
                    {
                        if (oObject.GetType() == typeof(String))
                        {
                            strValue = oObject as String;
                        }
                    }

                    if (strValue == "GFACTOR.REFERENCE")
                    {
                        oDataTypeMeaning = DataTypeMeaning.REFERENCE;
                    }
                    else if (strValue == "GFACTOR.BLANK")
                    {
                        oDataTypeMeaning = DataTypeMeaning.REFERENCE_BLANK;
                    }
                    else if (strValue == "MEAS.BLANK")
                    {
                        oDataTypeMeaning = DataTypeMeaning.BLANK;
                    }
                }
            }

            // Z optimization overrides every other meaning for as long as ZOptimizing_Start has
            // been seen without a later ZOptimizing_End or a reset. For example, a dispense well
            // during optimization is reported as Z_OPTIMIZATION.
            if (m_oState.IsZOptimizationRunning)
            {
                oDataTypeMeaning = DataTypeMeaning.Z_OPTIMIZATION;
            }

            return oDataTypeMeaning;
        }

    }
}
