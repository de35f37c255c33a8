// Stand-in for MCSLib, the outside COM message server ("MCS.MsgSrv"), which cannot be had here. It carries the
// messages between partners of the same process: log on, subscribe by message type (and the other filters),
// send and post delivered in order to the matching subscribers, acknowledgements of posted messages. Only the
// members Garlario.At.Common.MCS calls are present. MCS.LogOn creates it by its ProgID through
// Microsoft.VisualBasic.Interaction.CreateObject, which finds the class below by its [ProgId] under Mono.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MCSLib
{
	public enum AckResult
	{
		OK = 0,
		Timeout = 1,
		Failed = 2
	}

	/// <summary>
	/// Sink of a partner: receives the messages its subscriptions match.
	/// </summary>
	public interface IReceiveMsg
	{
		void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender,
			string SenderGroup, string Receiver, DateTime Timestamp);
	}

	/// <summary>
	/// Sink of the acknowledgement of a posted message.
	/// </summary>
	public interface IAckMsg
	{
		void OnAck(int MsgID, AckResult Result);
	}

	/// <summary>
	/// Returned by LogOn.
	/// </summary>
	public class LogOnCookie
	{
		public int PartnerID;
	}

	public interface MsgSrv
	{
		object LogOn(string LogOnName, IReceiveMsg Sink);
		void DisableAutoLogOff(int PartnerID);
		void SetMaxConcurrentDeliveries(int PartnerID, int Max);
		int Subscribe(int PartnerID, string MsgType, string Value, string MsgGroup, string Sender,
			string SenderGroup, string Receiver, int Persistent);
		int SendMessage(int PartnerID, string Receiver, string MsgType, string MsgValue, string MsgGroup,
			string SenderGroup, int AckSink, int RealTime, int TimeOut, int Reserved);
		void PostMessage(int PartnerID, string Receiver, string MsgType, string MsgValue, string MsgGroup,
			string SenderGroup, IAckMsg AckSink, int RealTime, int TimeOut, int Reserved);
	}

	/// <summary>
	/// One connection to the message server. All connections of the process share one broker;
	/// a message is delivered to every partner with a matching subscription, synchronously under
	/// one lock, so messages sent or posted reach each subscriber in the order they were given
	/// and one at a time. The partners of a connection log off when the connection is released.
	/// </summary>
	[ComVisible(true)]
	[ProgId("MCS.MsgSrv")]
	public class MsgSrvClass : MsgSrv
	{
		private class Partner
		{
			public int Id;
			public string Name;
			public IReceiveMsg Sink;
			public object Owner;
			public List<string[]> Subscriptions = new List<string[]>();
		}

		private static readonly object s_oLock = new object();
		private static readonly List<Partner> s_lstPartners = new List<Partner>();
		private static int s_iNextPartnerId = 0;
		private static int s_iNextMsgId = 0;
		private static int s_iNextSubscriptionId = 0;

		/// <summary>
		/// Marks the partners of this connection; the partners hold the mark, not the connection,
		/// so a connection released by its user is collected and logs its partners off.
		/// </summary>
		private readonly object m_oOwnerMark = new object();

		~MsgSrvClass()
		{
			lock (s_oLock) {
				s_lstPartners.RemoveAll(p => p.Owner == m_oOwnerMark);
			}
		}

		public object LogOn(string LogOnName, IReceiveMsg Sink)
		{
			lock (s_oLock) {
				Partner oPartner = new Partner();
				oPartner.Id = s_iNextPartnerId++;
				oPartner.Name = LogOnName;
				oPartner.Sink = Sink;
				oPartner.Owner = m_oOwnerMark;
				s_lstPartners.Add(oPartner);
				LogOnCookie oCookie = new LogOnCookie();
				oCookie.PartnerID = oPartner.Id;
				return oCookie;
			}
		}

		/// <summary>
		/// Partners are never logged off automatically here; nothing to disable.
		/// </summary>
		public void DisableAutoLogOff(int PartnerID)
		{
		}

		/// <summary>
		/// Deliveries are always one at a time here (see the class).
		/// </summary>
		public void SetMaxConcurrentDeliveries(int PartnerID, int Max)
		{
		}

		/// <summary>
		/// An empty filter matches everything. Returns the subscription number (>= 1), 0 for an
		/// unknown partner.
		/// </summary>
		public int Subscribe(int PartnerID, string MsgType, string Value, string MsgGroup, string Sender,
			string SenderGroup, string Receiver, int Persistent)
		{
			lock (s_oLock) {
				Partner oPartner = s_lstPartners.Find(p => p.Id == PartnerID);
				if (oPartner == null) {
					return 0;
				}
				oPartner.Subscriptions.Add(new string[] { MsgType, Value, MsgGroup, Sender, SenderGroup, Receiver });
				return ++s_iNextSubscriptionId;
			}
		}

		/// <summary>
		/// Delivers the message; returns its id, or 0 for an unknown sender.
		/// </summary>
		public int SendMessage(int PartnerID, string Receiver, string MsgType, string MsgValue, string MsgGroup,
			string SenderGroup, int AckSink, int RealTime, int TimeOut, int Reserved)
		{
			bool bDelivered;
			return Deliver(PartnerID, Receiver, MsgType, MsgValue, MsgGroup, SenderGroup, out bDelivered);
		}

		/// <summary>
		/// Delivers the message, then acknowledges it to the sink given: OK, or Failed when the
		/// sender is unknown or a receiver threw.
		/// </summary>
		public void PostMessage(int PartnerID, string Receiver, string MsgType, string MsgValue, string MsgGroup,
			string SenderGroup, IAckMsg AckSink, int RealTime, int TimeOut, int Reserved)
		{
			bool bDelivered;
			int iMsgId = Deliver(PartnerID, Receiver, MsgType, MsgValue, MsgGroup, SenderGroup, out bDelivered);
			if (AckSink != null) {
				AckSink.OnAck(iMsgId, (iMsgId > 0 && bDelivered) ? AckResult.OK : AckResult.Failed);
			}
		}

		private static int Deliver(int iSenderId, string sReceiver, string sMsgType, string sMsgValue, string sMsgGroup,
			string sSenderGroup, out bool bDelivered)
		{
			bDelivered = true;
			lock (s_oLock) {
				Partner oSender = s_lstPartners.Find(p => p.Id == iSenderId);
				if (oSender == null) {
					bDelivered = false;
					return 0;
				}
				int iMsgId = ++s_iNextMsgId;
				DateTime oNow = DateTime.Now;
				string[] arrFields = { sMsgType, sMsgValue, sMsgGroup, oSender.Name, sSenderGroup, sReceiver };
				foreach (Partner oPartner in s_lstPartners.ToArray()) {
					if (!string.IsNullOrEmpty(sReceiver) && sReceiver != oPartner.Name) {
						continue;
					}
					if (!oPartner.Subscriptions.Exists(filter => Matches(filter, arrFields))) {
						continue;
					}
					try {
						oPartner.Sink.OnMsg(iMsgId, sMsgType, sMsgValue, sMsgGroup, oSender.Name, sSenderGroup, sReceiver, oNow);
					} catch (Exception) {
						bDelivered = false;
					}
				}
				return iMsgId;
			}
		}

		private static bool Matches(string[] arrFilter, string[] arrFields)
		{
			for (int i = 0; i < arrFilter.Length; i++) {
				if (!string.IsNullOrEmpty(arrFilter[i]) && arrFilter[i] != arrFields[i]) {
					return false;
				}
			}
			return true;
		}
	}
}
