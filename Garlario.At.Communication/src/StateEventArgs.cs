using System;

namespace Garlario.At.Communication {
  /// <summary>
  ///   Base class of eventargs for state events
  /// </summary>
  public abstract class StateEventArgs : EventArgs {
    /// <summary>
    ///   Module ID
    /// </summary>
    protected ushort m_MID;
    /// <summary>
    ///   Module index ID
    /// </summary>
    protected ushort m_MIX;
    /// <summary>
    ///   Getter to module ID
    /// </summary>
    public ushort MID {
      get {
        return this.m_MID;
      }
    }
    /// <summary>
    ///   Getter to module index ID
    /// </summary>
    public ushort MIX {
      get {
        return this.m_MIX;
      }
    }

    /// <summary>
    ///   Hidde Constructor
    /// </summary>
    protected StateEventArgs() {
    }
  }

  /// <summary>
  ///   EventArgs of a StateValue-Event
  /// </summary>
  public class StateValueEventArgs : StateEventArgs {
    /// <summary>
    ///   Value of the module
    /// </summary>
    private readonly float m_fValue;
    /// <summary>
    ///   Getter of the value
    /// </summary>
    public float Value {
      get {
        return this.m_fValue;
      }
    }

    /// <summary>
    ///   ctor
    /// </summary>
    /// <param name="sMsgArray">Array containing all fields of the StateValue</param>
    public StateValueEventArgs(string[] sMsgArray) {
      // The array is the whole split message, so index 0 holds the type code and fields 1 to 3
      // carry the payload; exactly four entries are accepted.
      if (sMsgArray.Length != 4) {
        throw new ArgumentException("Wrong number of parameters in StateValue.");
      }
      if (!ushort.TryParse(sMsgArray[1], out this.m_MID)) {
        throw new ArgumentException("Second parameter in StateValue can't be cast to ushort.");
      }
      if (!ushort.TryParse(sMsgArray[2], out this.m_MIX)) {
        throw new ArgumentException("Third parameter in StateValue can't be cast to ushort.");
      }
      // float.TryParse uses the current culture, so a sender and receiver with different decimal
      // separators can fail here or read a different value.
      if (!float.TryParse(sMsgArray[3], out m_fValue)) {
        throw new ArgumentException("Fourth parameter in StateValue can't be cast to float.");
      }
    }
  }

  /// <summary>
  ///   EventArgs of a LogEntry-Event
  /// </summary>
  public class StateLogEventArgs : EventArgs {
    /// <summary>
    ///   The logentry of the incoming Logentry
    /// </summary>
    private readonly string m_sLog;
    /// <summary>
    ///   Getter of the log entry
    /// </summary>
    public string LogEntry {
      get {
        return this.m_sLog;
      }
    }

    /// <summary>
    ///   ctor
    /// </summary>
    /// <param name="sArgArray">Array containing all fields of the LogEntry</param>
    public StateLogEventArgs(string[] sArgArray) {
      // Index 0 is the type code and index 1 the log text, so a log entry must arrive as exactly
      // two fields.
      if (sArgArray.Length != 2) {
        throw new ArgumentException("Wrong number of parameters in LogEntry");
      }
      // The text is taken as received; an empty field gives an empty log entry, not an error.
      this.m_sLog = sArgArray[1];
    }
  }

  /// <summary>
  ///   EventArgs of a StateChanged-Event
  /// </summary>
  public class StateInfoEventArgs : StateEventArgs {
    /// <summary>
    ///   New state of the module
    /// </summary>
    private readonly StateInfo m_eStateInfo;
    /// <summary>
    ///   Getter of the new state
    /// </summary>
    public StateInfo State {
      get {
        return this.m_eStateInfo;
      }
    }

    /// <summary>
    ///   ctor
    /// </summary>
    /// <param name="sMsgArray">Array containing all fields of the StateChange</param>
    public StateInfoEventArgs(string[] sMsgArray) {
      // Same layout as a state value: type code, module ID, module index ID, then the state as an
      // integer.
      if (sMsgArray.Length != 4) {
        throw new ArgumentException("Wrong number of parameters in StateInfo.");
      }
      if (!ushort.TryParse(sMsgArray[1], out this.m_MID)) {
        throw new ArgumentException("Second parameter in StateInfo can't be cast to ushort.");
      }
      if (!ushort.TryParse(sMsgArray[2], out this.m_MIX)) {
        throw new ArgumentException("Third parameter in StateInfo can't be cast to ushort.");
      }
      int iStateInfoTmp;
      if (!int.TryParse(sMsgArray[3], out iStateInfoTmp)) {
        throw new ArgumentException("Fourth parameter in StateInfo can't be cast to int.");
      }
      // Casting an int to an enum never throws, so any integer is accepted here, including values
      // with no named StateInfo member.
      try {
        // For example, a fourth field of 99 is stored as (StateInfo)99 without an exception.
        m_eStateInfo = (StateInfo)iStateInfoTmp;
      } catch (Exception e) {
        InvalidCastException ice = new InvalidCastException("Fourth parameter in StateInfo can't be cast to StateInfo.", e);
        throw ice;
      }
    }
  }
}
