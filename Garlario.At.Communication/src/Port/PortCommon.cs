/*
 * Provides the shared base for port drivers: a read queue that incoming data is appended to and
 * callers read or peek from, and a write queue for outgoing data, plus timeouts, port names and
 * parameters, and exception listeners. Derived classes fill the name, parameter, type and
 * description fields, supply CreatePort, and set the open flag. The timed appends into the read
 * queue and LoopbackQueue set ReadDataEvent after every attempt, so a thread waiting on it wakes
 * when data arrives. The detection accessors return null unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Garlario.At.Common;

namespace Garlario.At.Communication.Port
{
	/// <summary>  Summary description for PortCommon.
	/// </summary>
	public abstract class PortCommon : IPort
    {
        /// <summary>
        /// Stays false in this class; BytesToRead and BytesToWrite throw while it is false, so a
        /// subclass must set it when it opens.
        /// </summary>
        protected bool m_bIsOpen = false;
        /// <summary>
        /// Filled by subclasses; index i of the names pairs with index i of m_Params, as
        /// SimulatorPort builds them.
        /// </summary>
        protected string[] m_Ports;
        protected string[] m_Params;
        protected string m_sPortType;
        protected string m_sPortDescription;
        /// <summary>
        /// Both queues start with a size argument of 131072 and are wrapped through
        /// BinaryDataQueue.Synchronized; ReadBufferSize and WriteBufferSize resize them later.
        /// </summary>
        protected BinaryDataQueue m_ReadQueue = BinaryDataQueue.Synchronized(
                                                    new BinaryDataQueue(131072));
        protected BinaryDataQueue m_WriteQueue = BinaryDataQueue.Synchronized(
                                                    new BinaryDataQueue(131072));
        protected List<ExceptionListener> m_ExceptionListeners = new List<ExceptionListener>();
        /// <summary>
        /// Used as the deadline by LoopbackQueue; the timed Append methods take their own timeout
        /// argument instead.
        /// </summary>
        protected int m_iWriteTimeout = 100; // default: timeout in milliseconds
        protected int m_iReadTimeout = 100; // default: timeout in milliseconds
        protected bool m_bDevicesOnPortDetection = false;
        /// <summary>
        /// As an AutoResetEvent, one Set releases one waiting thread and then resets, so several
        /// appends before a wait give a single wake-up.
        /// </summary>
        private AutoResetEvent m_oReadDataEvent;		// signals that data has arrived
        private InstrumentNotification m_InstrumentNotificationFct = null;

        public PortCommon()
        {
            // Created unsignalled, so a thread waiting before any data arrives blocks.
            m_oReadDataEvent = new AutoResetEvent(false);

        }

		// Write your own CreatePort method here.
		public abstract IPortCom CreatePort(string portName, string portParams);

        public virtual InstrumentNotification InstrumentNotification
        {
            get
            {
                return m_InstrumentNotificationFct;
            }
            set
            {
                m_InstrumentNotificationFct = value;
            }
        }

        public AutoResetEvent ReadDataEvent
        {
            get
            {
                return m_oReadDataEvent;
            }
        }

        public bool IsOpen
        {
            get
            {
                return m_bIsOpen;
            }
        }

        public string[] PortNames
        {
            get
            {
                return m_Ports;
            }
        }

        public string[] PortParams
        {
            get
            {
                return m_Params;
            }
        }

        public string PortType
        {
            get
            {
                return m_sPortType;
            }
        }

        public string PortDescription
        {
            get
            {
                return m_sPortDescription;
            }
        }

        /// <summary>
        /// Resizing goes to the queue's SetQueueSize and, unlike BytesToRead, works whether or not
        /// the port is open.
        /// </summary>
        public int ReadBufferSize
        {
            get
            {
                return m_ReadQueue.QueueSize;
            }
            set
            {
                m_ReadQueue.SetQueueSize(value);
            }
        }

        public int WriteBufferSize
        {
            get
            {
                return m_WriteQueue.QueueSize;
            }
            set
            {
                m_WriteQueue.SetQueueSize(value);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException while the port is closed instead of returning 0.
        /// </summary>
        public int BytesToRead
        {
            get
            {
                if (!IsOpen)
                {
                    throw new InvalidOperationException("Port_not_open");
                }
                return m_ReadQueue.BytesInQueue;
            }
        }

        public int BytesToWrite
        {
            get
            {
                if (!IsOpen)
                {
                    throw new InvalidOperationException("Port_not_open");
                }

                return m_WriteQueue.BytesInQueue;
            }
        }

        public int WriteTimeout
        {
            get
            {
                return m_iWriteTimeout;
            }
            set
            {
                m_iWriteTimeout = value;
            }
        }

        public int ReadTimeout
        {
            get
            {
                return m_iReadTimeout;
            }
            set
            {
                m_iReadTimeout = value;
            }
        }

        public void ClearReadBuffer()
        {
            m_ReadQueue.Clear();
        }

        public void ClearWriteBuffer()
        {
            m_WriteQueue.Clear();
        }

        /// <summary>
        /// Returns whatever PutBytes accepts, which may be fewer than cbCount, with no retry;
        /// callers that need every byte queued use the timed AppendWriteQueue.
        /// </summary>
        public int WriteQueue(byte[] arrBytes, int iStartIndex, int cbCount)
        {
            return m_WriteQueue.PutBytes(arrBytes, iStartIndex, cbCount);
        }

        public int ReadQueue(ref byte[] arrBytes, int iStartIndex, int cbCount)
        {
            return m_ReadQueue.GetBytes(ref arrBytes, iStartIndex, cbCount);
        }


        /// <summary>
        /// Same effect as ClearWriteBuffer.
        /// </summary>
        public void ClearWriteQueue()
        {
            m_WriteQueue.Clear();
        }
        public void ClearReadQueue()
        {

            m_ReadQueue.Clear();
        }

        /// <summary>
        /// Single attempt that does not set ReadDataEvent, so a thread waiting on that event is not
        /// woken by this overload.
        /// </summary>
        public int AppendReadQueue(
                        ref byte[] arrBytes,
                        int iStartIndex,
                        int cbCount
                        )
        {
            return m_ReadQueue.PutBytes(arrBytes, iStartIndex, cbCount);
        }

        /// <summary>
        /// The PutBytes return is added to iBytesAdded and each retry resumes at iStartIndex +
        /// iBytesAdded with the remaining count. Example: cbCount 100, first call accepts 60, the
        /// next is given offset start + 60 and count 40; if that accepts 40 the loop ends and
        /// returns 100.
        /// </summary>
        public int AppendReadQueue(
                        ref byte[] arrBytes,
                        int iStartIndex,
                        int cbCount,
                        int iTimeout
                        )
        {
            int iBytesAdded = 0;
            TimeoutTicker oTimeout = new TimeoutTicker(iTimeout);
            oTimeout.Start();
            // Append bytes to the read queue and timeout the appending of data if data is not
            // correctly appended.
            do
            {
                iBytesAdded += m_ReadQueue.PutBytes(arrBytes, iStartIndex + iBytesAdded, cbCount - iBytesAdded);
                // Signals after every attempt, even a partial one, so a consumer can drain the
                // queue and make room for the remaining bytes.
                ReadDataEvent.Set();
                if (iBytesAdded == cbCount)
                {
                    break;
                }
                // With iTimeout of 0 or less the deadline is never checked, so the loop retries
                // every millisecond until all bytes fit.
                if (iTimeout > 0)
                {
                    if (oTimeout.IsTimeout())
                    {
                        throw new TimeoutException("AppendReadQueue timeout.");
                    }
                }
                Thread.Sleep(1);
            } while (true);
            return iBytesAdded;
        }

        public int AppendWriteQueue(
                        ref byte[] arrBytes,
                        int iStartIndex,
                        int cbCount
                        )
        {
            return m_WriteQueue.PutBytes(arrBytes, iStartIndex, cbCount);
        }

        /// <summary>
        /// Same retry loop as the timed AppendReadQueue but fills the write queue; it still sets
        /// ReadDataEvent after each attempt and raises TimeoutException when the deadline passes.
        /// </summary>
        public int AppendWriteQueue(
                        ref byte[] arrBytes,
                        int iStartIndex,
                        int cbCount,
                        int iTimeout
                        )
        {
            int iBytesAdded = 0;
            TimeoutTicker oTimeout = new TimeoutTicker(iTimeout);
            oTimeout.Start();
            // Append bytes to the write queue and timeout the appending of data if data
            // is not correctly appended.
            do
            {
                iBytesAdded += m_WriteQueue.PutBytes(arrBytes, iStartIndex + iBytesAdded, cbCount - iBytesAdded);
                ReadDataEvent.Set();
                if (iBytesAdded == cbCount)
                {
                    break;
                }
                if (iTimeout > 0)
                {
                    if (oTimeout.IsTimeout())
                    {
                        throw new TimeoutException("AppendReadQueue timeout.");
                    }
                }
                Thread.Sleep(1);
            } while (true);
            return iBytesAdded;
        }

        public byte PeekQueue(int iIndex)
        {
            return m_ReadQueue.PeekByte(iIndex);
        }

        public byte PeekQueue()
        {
            return m_ReadQueue.PeekByte(0);
        }

        /// <summary>
        /// The check needs at least iStartIndex + cbCount queued bytes; queue positions from
        /// iStartIndex on are copied into arrBytes starting at index 0. Example: 10 bytes queued,
        /// iStartIndex 4, cbCount 6 passes and fills arrBytes[0..5] with queue positions 4..9;
        /// cbCount 7 throws.
        /// </summary>
        public void PeekQueue(ref byte[] arrBytes, int iStartIndex, int cbCount)
        {
            if (m_ReadQueue.BytesInQueue < (iStartIndex + cbCount))
            {
                throw new ArgumentOutOfRangeException("StartIndex + Count");
            }

            for (int iIndex = 0; iIndex < cbCount; iIndex++)
            {
                arrBytes[iIndex] = m_ReadQueue.PeekByte(iStartIndex + iIndex);
            }
        }

        /// <summary>
        /// Like the timed AppendReadQueue, but the deadline is always WriteTimeout (default 100 ms)
        /// and is checked even when that is 0, and retries sleep 20 ms; the bytes land in the read
        /// queue, so data passed here comes back as received data.
        /// </summary>
        public int LoopbackQueue(byte[] arrBytes, int iStartIndex, int cbCount)
        {
            int iBytesAdded = 0;
            TimeoutTicker oTimeout = new TimeoutTicker(m_iWriteTimeout);
            oTimeout.Start();
            // Append bytes to the read queue and timeout the appending of data
            // if data is not correctly appended.
            do
            {
                iBytesAdded += m_ReadQueue.PutBytes(arrBytes, iStartIndex + iBytesAdded, cbCount - iBytesAdded);
                ReadDataEvent.Set();
                if (iBytesAdded == cbCount)
                {
                    break;
                }
                if (oTimeout.IsTimeout())
                {
                    throw new TimeoutException("Put data to LoopbackQueue");
                }
                Thread.Sleep(20);
            } while (true);
            return iBytesAdded;
        }

        /// <summary>
        /// Null means the port offers no device detection; SimulatorPort overrides this to return
        /// itself.
        /// </summary>
        public virtual IPortDeviceDetection GetPortDeviceDetection()
        {
            return null;
        }

        public virtual IPortPingDetection GetPortPingDetection()
        {
            return null;
        }

        public virtual void ReadFromInstrument()
        {
        }

        /// <summary>
        /// A listener already present by == comparison is not added again, so repeated registration
        /// leaves one entry.
        /// </summary>
        public void AddExceptionListener(ExceptionListener listener)
        {
            if (!m_ExceptionListeners.Exists(l => l == listener))
            {
                m_ExceptionListeners.Add(listener);
            }
        }

        /// <summary>
        /// Removing a listener that was never added does nothing.
        /// </summary>
        public void RemoveExceptionListener(ExceptionListener listener)
        {
            if (m_ExceptionListeners.Exists(l => l == listener))
            {
                m_ExceptionListeners.Remove(listener);
            }
        }
	}
}
