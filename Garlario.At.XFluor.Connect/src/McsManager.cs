using System;
using System.Collections;
using Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.Connect
{
  #region class McsManager

  /// <summary>
  /// Logs on to MCS, subscribes to "ReaderData" messages and forwards each one to an optional queue
  /// and an optional message collector.
  /// </summary>
  internal class McsManager : IDisposable
  {
    private string m_sMsgType = "ReaderData";

    // necessary because when the McsManager is constructed multiple times,
    // all but the first one gets no messages from MCS
    private static int m_nNumOfReferences = 0;

    private string m_sInitiator = "Garlario.At.XFluor.Connect";
    private int m_nMessages = 0;

    private Queue m_oQueue;
    private MCS.MessageReceivedEventHandler m_oHandler;
    private MCS m_oMcs;

    private MessageContainer m_oMessageContainer;

    #region public constructors and destructors

    public McsManager(Guid oGuid)
    {
      // MCS requires Guids as Connect strings (initiators)
      m_nNumOfReferences++;
      // The counter is static, so each instance gets a distinct initiator, e.g.
      // "Garlario.At.XFluor.Connect2_" followed by the Guid for the second instance.
      m_sInitiator += m_nNumOfReferences.ToString() + "_" + oGuid.ToString();
      m_oMcs = new MCS();
      m_oMcs.LogOn(m_sInitiator);
      // Subscribes at construction, but nothing is forwarded until StartListening attaches the
      // handler.
      m_oMcs.Subscribe(m_sMsgType, "", "", "", "", "", 0);
      m_nMessages = 0;
    }

    ~McsManager()
    {
      // The finalizer passes false, so MCS is not touched from the finalizer thread.
      dispose(false);
    }

    #endregion public constructors and destructors

    #region public methods

    public void Dispose()
    {
      dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion public methods

    #region private methods

    /// <summary>
    /// Disposes
    /// </summary>
    /// <param name="bDispose"></param>
    public void dispose(bool bDispose)
    {
      if (bDispose)
      {
        if (m_oMcs != null)
        {
          //then explicitly unhook from the event before the
          //instance is disposed to prevent the warning messages
          m_oMcs.MessageReceivedEvent -= m_oHandler;

          m_oMcs.Dispose();
        }

        m_oHandler = null;
        m_oMcs = null;
        // Clears only the reference; the queue object itself stays owned by whoever supplied it.
        m_oQueue = null;
      }
    }

    #endregion private methods

    #region internal methods

    internal Queue MsgQueue
    {
      get
      {
        return m_oQueue;
      }
      set
      {
        m_oQueue = value;
      }
    }

    internal MessageContainer MessageContainer
    {
      get
      {
        return m_oMessageContainer;
      }
      set
      {
        m_oMessageContainer = value;
      }
    }

    internal void StartListening()
    {
      m_nMessages = 0;
      // Calling this twice attaches two handlers and only the newest is kept for detaching, so
      // each message would be forwarded twice.
      m_oHandler = new MCS.MessageReceivedEventHandler(MCS_MessageReceivedEvent);
      m_oMcs.MessageReceivedEvent += m_oHandler;
    }

    internal void StopListening()
    {
      m_oMcs.MessageReceivedEvent -= m_oHandler;
      m_oHandler = null;
    }

    /// <summary>
    /// Handler that receives the readerdata of the measurement server.
    /// </summary>
    /// <param name="sender"> Initiator string from MCS client </param>
    /// <param name="e"> MCS message arguments </param>
    private void MCS_MessageReceivedEvent(object sender, MessageReceivedEventArgs e)
    {
      // Both targets are optional; with neither set, the message is only counted.
      m_nMessages++;

      #region Enqueue

      if (m_oQueue != null)
      {
        m_oQueue.Enqueue(e.MsgValue);
      }

      #endregion Enqueue

      #region MessageContainer

      if (m_oMessageContainer != null)
      {
        m_oMessageContainer.AddMessage(e.MsgValue);
      }

      #endregion MessageContainer
    }

    /// <summary>
    /// Goes out under the same message type this instance subscribes to, at very low priority.
    /// </summary>
    public void PostMessage(string sMessage)
    {
      m_oMcs.PostMessage("", m_sMsgType, sMessage, "", "", false, 0, NOTIFY.VERY_LOW_PRIORITY);
    }

    #endregion internal methods
  }

  #endregion class McsManager
}
