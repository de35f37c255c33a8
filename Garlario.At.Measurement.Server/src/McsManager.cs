/*
 * Routes measurement result messages from one shared instance to one of three channels: the
 * in-process messaging service when it is enabled and set, a lazily created McsQueuing queue when
 * the asynchronous flag is set, or an MCS connection otherwise. Callers obtain the instance
 * through GetMcs, which creates it on first use and counts each request.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using log4net;

using Garlario.At.Common;

namespace Garlario.At.Measurement.Server
{
	/// <summary>
	/// Summary description for McsManager.
	/// </summary>
	public class McsManager
	{
		private static McsManager m_oInstance = null;
		/// <summary>
		/// Raised by each GetMcs call and reset only by the constructor, so it counts GetMcs calls,
		/// not live users.
		/// </summary>
		private static int m_nNumOfReferences;
		private static bool m_bAsynchronous;

		/// <summary>
		/// Receiver, message type and initiator are shared by every MCS send and post; the
		/// initiator also prefixes the logon name.
		/// </summary>
		private static string m_sReceiver = "";
		private static string m_sMsgType = "ReaderData";
		private static string m_sInitiator = "Garlario.At.Measurement.Server";


		private McsQueuing m_oMcsQueuing;
		private Garlario.At.Common.MCS m_oMcs;

		//MessagingService support
		private Garlario.At.Common.Messaging.InprocMessagingService m_oAsyncService;
		//True means: preferrably use MessagingService otherwise:use MCS
		private bool m_bUseIpcMessaging = false;
	
		/// <summary>
		/// Logs on with the initiator plus a new GUID, so each instance gets a distinct MCS name.
		/// </summary>
		private McsManager()
		{
			m_nNumOfReferences = 0;
			m_oMcs = new Garlario.At.Common.MCS();

			//Logon with a unique name
			m_oMcs.LogOn(m_sInitiator + "_" + System.Guid.NewGuid());
		}
		
		~McsManager()
		{
			Dispose(false);
		}

		public Garlario.At.Common.Messaging.InprocMessagingService MessagingService
		{
			get { return m_oAsyncService; }
			set { m_oAsyncService = value; }
		}

		public bool UseIpcMessaging
		{
			get { return m_bUseIpcMessaging; }
			set { m_bUseIpcMessaging = value; }
		}

		public void  Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void  Dispose(bool bDispose)
		{
		}

		/// <summary>
		/// Every call resets the asynchronous flag to false, so the queue path is skipped until
		/// something sets it again.
		/// </summary>
		public static McsManager GetMcs()
		{
			if (m_oInstance == null) 
			{
				m_oInstance = new McsManager();
			}
			m_nNumOfReferences++;
			m_bAsynchronous = false;

			return m_oInstance;

		}
		
		/// <summary>
		/// Gets the count of references.
		/// </summary>
		public static int References
		{
			get
			{
				return m_nNumOfReferences;
			}
		}

		public void Start()
		{
		}

		public void Stop()
		{
		}
		
		public void SendMessage(string sMessage)
		{
			// The messaging service takes precedence only when both the flag is true and a service
			// is assigned; otherwise MCS or the queue is used.
			if(m_bUseIpcMessaging && m_oAsyncService != null)
			{
				m_oAsyncService.SendMessage(new Garlario.At.Common.Messaging.ServiceMessage(sMessage));
				return;
			}

			if (m_bAsynchronous)
			{
				
				if (m_oMcsQueuing == null)
				{
					m_oMcsQueuing = new McsQueuing();
				}
				m_oMcsQueuing.Enqueue(sMessage);
			}
			else
			{
				m_oMcs.SendMessage(m_sReceiver, m_sMsgType, sMessage, "", "", 0, 2);
			}
		}
	

		public void SendMessage(object o)
		{			
			if (m_bUseIpcMessaging && m_oAsyncService != null)
			{
				m_oAsyncService.SendMessage(new Garlario.At.Common.Messaging.ServiceMessage(o));
				return;
			}

			// On the MCS path, objects that do not implement IMcsSendable are dropped without
			// error.
			Garlario.At.Common.Results.IMcsSendable oSendable  = o as Garlario.At.Common.Results.IMcsSendable;
			if( oSendable != null )
			{
				SendMessage(oSendable.GetXml());
				Garlario.At.Common.Results.WellData oData = o as Garlario.At.Common.Results.WellData;
				if(oData != null )
				{
					// WellData is disposed after its XML is sent, so callers must not reuse it;
					// the messaging-service path above does not dispose it.
					oData.Dispose();
					oData = null;
				}
			}
		}

		public void PostMessage(string sMessage)
		{
			if(m_bUseIpcMessaging && m_oAsyncService != null)
			{
				m_oAsyncService.SendMessage(new Garlario.At.Common.Messaging.ServiceMessage(sMessage));
				return;
			}

			if (m_bAsynchronous)
			{
				if (m_oMcsQueuing == null)
				{
					m_oMcsQueuing = new McsQueuing();
				}
				m_oMcsQueuing.Enqueue(sMessage);
			}
			else
			{
				m_oMcs.PostMessage(m_sReceiver, m_sMsgType, sMessage, "", "", false, 0, 2);
			}
		}
	}
}
