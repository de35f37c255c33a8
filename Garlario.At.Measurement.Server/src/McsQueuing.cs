/*
 * Decouples callers from MCS posting. Callers append serialized messages to an in-memory queue and
 * return at once, while one background thread dequeues them in FIFO order and posts each to MCS.
 * The worker thread is created lazily on the first Enqueue, through the Queue property. Queue
 * access is guarded by locking on the queue object, and a manual-reset event wakes the worker when
 * items arrive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// Helper class used to queue mcs messages
    /// </summary>
    public class McsQueuing
    {
        #region variables
        private static string m_sReceiver = "";
        /// <summary>
        /// Every posted message uses this type; the initiator below is the name used for the MCS
        /// logon.
        /// </summary>
        private static string m_sMsgType = "ReaderData";
        private static string m_sInitiator = "Garlario.At.Measurement.Server";

        private Thread m_threadProcessing;
        private Queue<string> m_queue = new Queue<string>();
        /// <summary>
        /// Manual reset: the event stays signalled until the worker resets it, each time before it
        /// looks at the queue.
        /// </summary>
        private EventWaitHandle m_queueEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        private MCS m_oMcs;
        private bool m_bStarted;
        private MeasurementLogging m_oLogging = new MeasurementLogging();
        #endregion

        #region constructor
        /// <summary>
        /// The MCS logon happens at construction, before any worker thread exists.
        /// </summary>
        public McsQueuing()
        {
            m_oMcs = new Garlario.At.Common.MCS();
            m_oMcs.LogOn(m_sInitiator);
            m_bStarted = true;
        }
        #endregion

        #region public functions
        private void Initialize()
        {
            if (m_threadProcessing == null)
            {
                m_threadProcessing = new Thread(new ThreadStart(ThreadProcessing));
                m_threadProcessing.Name = "MCS Sending Thread";
                m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                m_threadProcessing.Priority = ThreadPriority.Normal;
                // As a background thread it does not keep the process alive, so messages still
                // queued at exit are not posted.
                m_threadProcessing.IsBackground = true;
                m_threadProcessing.Start();
            }
        }

        public MeasurementLogging Logging
        {
            get
            {
                return m_oLogging;
            }
        }

        private bool IsInitialized
        {
            get
            {
                return m_threadProcessing != null;
            }
        }

        /// <summary>
        /// Reading this property starts the worker, which is how the first Enqueue starts
        /// processing.
        /// </summary>
        private Queue<string> Queue
        {
            get
            {
                if (!IsInitialized)
                    Initialize();
                return m_queue;
            }
        }

        /// <summary>
        /// How many records are pending in the queue
        /// </summary>
        public int Count
        {
            get
            {
                lock (m_queue)
                {
                    return m_queue.Count;
                }
            }
        }

        public void Enqueue(IMcsSendable obj)
        {
            // GetXml is called now, so the message holds the object's state at enqueue time.
            this.Enqueue(obj.GetXml());
        }

        public void Enqueue(string str)
        {
            lock(m_queue)
            {
                Queue.Enqueue(str);
            }
            // The event is set after the lock is released; because the worker resets before
            // checking the queue, this wake-up is not lost.
            m_queueEvent.Set();
        }

        public void WaitForEmptyQueue()
        {
            // Polls with Sleep(0) until the queue is empty; an item leaves the queue when
            // dequeued, which can be before it has been posted.
            while (m_queue.Count > 0)
                Thread.Sleep(0);
        }

        private void ThreadProcessing()
        {
            while (true)
            {
                // The reset comes before the queue is looked at, so an item enqueued from here on
                // sets the event again and the wait below returns at once.
                m_queueEvent.Reset();
                if (m_queue.Count > 0)
                {
                    do
                    {
                        String message;
                        lock (m_queue)
                        {
                            message = m_queue.Dequeue(); ;
                        }
                        if (Logging.Log.IsDebugEnabled)
                            Logging.Debug("Sending data via MCS");
                        // m_bStarted is set in the constructor and is not cleared anywhere in this
                        // class.
                        if (m_bStarted)
                            m_oMcs.PostMessage(m_sReceiver, m_sMsgType, message, "", "", false, 0, 2);
                    }
                    while (m_queue.Count > 0);
                }
                // The worker blocks here until the next Enqueue sets the event.
                m_queueEvent.WaitOne();
            }
        }
        #endregion
    }

}
