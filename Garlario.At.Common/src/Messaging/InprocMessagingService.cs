using System.Collections.Generic;
using System.Threading;

namespace Garlario.At.Common.Messaging
{
	/// <summary>
	/// A message for the <see cref="InprocMessagingService"/>: a text or any object.
	/// </summary>
	public class ServiceMessage
	{
		public ServiceMessage(string sMessage)
		{
			m_oPayload = sMessage;
		}

		public ServiceMessage(object oMessage)
		{
			m_oPayload = oMessage;
		}

		public object Payload
		{
			get { return m_oPayload; }
		}

		private object m_oPayload;
	}

	/// <summary>
	/// Delivers messages inside the process, in the order sent, on a worker thread: the payload of
	/// each message goes to the MessageHandler, and the next one only after the receiver has called
	/// MessageProcessed for the previous one.
	/// </summary>
	public class InprocMessagingService
	{
		public MessageHandler MessageHandler
		{
			set { m_oHandler = value; }
		}

		public int QueueSize
		{
			get {
				lock (m_oQueue) {
					return m_oQueue.Count;
				}
			}
		}

		public void SendMessage(ServiceMessage oMessage)
		{
			lock (m_oQueue) {
				m_oQueue.Enqueue(oMessage);
				Monitor.PulseAll(m_oQueue);
			}
		}

		public void ClearQueue()
		{
			lock (m_oQueue) {
				m_oQueue.Clear();
			}
		}

		public void Start()
		{
			lock (m_oQueue) {
				if (m_oWorker != null) {
					return;
				}
				m_bRunning = true;
				m_oWorker = new Thread(Deliver);
				m_oWorker.IsBackground = true;
				m_oWorker.Name = "InprocMessagingService";
				m_oWorker.Start();
			}
		}

		public void Stop()
		{
			Thread oWorker;
			lock (m_oQueue) {
				m_bRunning = false;
				oWorker = m_oWorker;
				m_oWorker = null;
				Monitor.PulseAll(m_oQueue);
			}
			m_oProcessed.Set();
			if (oWorker != null && oWorker != Thread.CurrentThread) {
				oWorker.Join();
			}
		}

		/// <summary>
		/// Called by the receiver when it has handled the message it was given.
		/// </summary>
		public void MessageProcessed(object sender)
		{
			m_oProcessed.Set();
		}

		private void Deliver()
		{
			while (true) {
				ServiceMessage oMessage;
				lock (m_oQueue) {
					while (m_bRunning && m_oQueue.Count == 0) {
						Monitor.Wait(m_oQueue);
					}
					if (!m_bRunning) {
						return;
					}
					oMessage = m_oQueue.Dequeue();
				}
				MessageHandler oHandler = m_oHandler;
				if (oHandler != null) {
					m_oProcessed.Reset();
					oHandler(oMessage.Payload);
					m_oProcessed.WaitOne();
				}
			}
		}

		private Queue<ServiceMessage> m_oQueue = new Queue<ServiceMessage>();
		private MessageHandler m_oHandler;
		private Thread m_oWorker;
		private bool m_bRunning;
		private AutoResetEvent m_oProcessed = new AutoResetEvent(false);
	}
}
