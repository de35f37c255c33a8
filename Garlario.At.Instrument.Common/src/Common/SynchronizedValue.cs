/*
 * Keeps a local copy of a value of type T and decides, per synchronization mode, when to read it
 * through a read delegate or write it through a write delegate. GetValue and SetValue ask
 * SyncValue whether a transfer is due. After a successful transfer they call Updated, which
 * records the transferred value and the tick count. Those two records drive the ChangesOnly and
 * Timeout decisions. Until SetReadValueDelegate or SetWriteValueDelegate has been called, reads
 * and writes only touch the cached value.
 */
#region Namespaces

using System;

#endregion

namespace Garlario.At.Instrument.Common
{
    /// <summary>
    /// Synchronization modes for a value read from instrument
    /// </summary>
    public enum ValueSynchronization
    {
        /// <summary>
        /// Value must be read explicitly
        /// </summary>
        Explicit,
        /// <summary>
        /// Value is always read, when value is retrieved
        /// </summary>
        Always,
        /// <summary>
        /// Value is read after sync timeout
        /// </summary>
        Timeout,
        /// <summary>
        /// Value is reread if changed
        /// </summary>
        ChangesOnly
    }

    /// <summary>
    /// Delegate for retrieving the value from instrument
    /// </summary>
    public delegate bool ReadSynchronizedValue<T>(ref T values);
    /// <summary>
    /// Delegate for writing the value into instrument
    /// </summary>
    public delegate bool WriteSynchronizedValue<T>(T values);
 
    /// <summary>
    /// Synchronization of a value from instrument with local caching.
    /// </summary>
    public class SynchronizedValue<T>
    {
        #region MemberVariables

        private ValueSynchronization m_eSyncMode = ValueSynchronization.ChangesOnly;

        private T m_Value;
        private T m_UpdatedValue;
        private int m_iSyncTimeout;
        /// <summary>
        /// A value of -1 marks "never updated", which Timeout mode treats as due for a read or
        /// write.
        /// </summary>
        private int m_iUpdatedTime = -1;

        private ReadSynchronizedValue<T> m_readValueDelegate;
        private WriteSynchronizedValue<T> m_writeValueDelegate;

        #endregion

        #region Constructors

        public SynchronizedValue(int syncTimeout, ValueSynchronization eTransfer)
        {
            m_iSyncTimeout = syncTimeout;
            m_eSyncMode = eTransfer;
        }

        public SynchronizedValue(int syncTimeout, ValueSynchronization eTransfer, T value)
        {
            m_iSyncTimeout = syncTimeout;
            m_eSyncMode = eTransfer;
            m_Value = value;
        }

        #endregion

        #region Init

        public void Init(int syncTimeout, ValueSynchronization eTransfer)
        {
            m_iSyncTimeout = syncTimeout;
            m_eSyncMode = eTransfer;
        }

        public void Init(int syncTimeout, ValueSynchronization eTransfer, T value)
        {
            m_iSyncTimeout = syncTimeout;
            m_eSyncMode = eTransfer;
            m_Value = value;
        }

        #endregion

        #region Delegates

        public void SetReadValueDelegate(ReadSynchronizedValue<T> readValue)
        {
            m_readValueDelegate = readValue;
        }

        public void SetWriteValueDelegate(WriteSynchronizedValue<T> writeValue)
        {
            m_writeValueDelegate = writeValue;
        }

        #endregion

        #region Accessors

        public int SyncTimeout
        {
            get { return m_iSyncTimeout; }
            set { m_iSyncTimeout = value; }
        }

        public ValueSynchronization SyncMode
        {
            get { return m_eSyncMode; }
            set { m_eSyncMode = value; }
        }

        public T Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        #endregion

        #region Control

        /// <returns>true if value is resynchronized from instrument</returns>
        public bool SyncValue()
        {
            // Explicit never asks for a transfer and Always always does. Timeout and ChangesOnly
            // depend on the state recorded by Updated.
            switch (SyncMode)
            {
                case ValueSynchronization.Explicit:
                    return false;
                case ValueSynchronization.Always:
                    return true;
                case ValueSynchronization.Timeout:
                    if (SyncTimeout <= 0)
                    {
                        return true;
                    }

                    // The TickCount subtraction is in milliseconds. With a timeout of 500 and an
                    // update at tick 10000, a call at 10400 gives 400 (not due) and a call at
                    // 10600 gives 600 (due).
                    if (m_iUpdatedTime < 0 || Environment.TickCount - m_iUpdatedTime > m_iSyncTimeout)
                    {
                        return true;
                    }
                    return false;
                case ValueSynchronization.ChangesOnly:
                    // Compares hash codes, not Equals, with null counting as 0. Cached 7 against
                    // last transferred 5 is due, while 5 against 5 is not. For types that do not
                    // override GetHashCode, only the same instance counts as unchanged.
                    if ((m_UpdatedValue == null ? 0 : m_UpdatedValue.GetHashCode()) != (m_Value == null ? 0 : m_Value.GetHashCode()))
                    {
                        return true;
                    }
                    return false;
            }

            // Reached only for a mode value outside the four named members.
            return false;
        }

        public void Updated(T value)
        {
            m_UpdatedValue = value;
            m_iUpdatedTime = Environment.TickCount;
        }

        public T GetValue()
        {
            if (SyncValue())
            {
                if (m_readValueDelegate != null)
                {
                    // The delegate writes into m_Value through ref. Anything it assigns stays
                    // cached even when it returns false, but only a true result calls Updated.
                    if (m_readValueDelegate(ref m_Value)) 
                    {
                        Updated(m_Value);
                    }
                }           
            }
            return m_Value;
        }

        public T GetValue(bool bReadValue)
        {
            // A true bReadValue forces a read even in Explicit mode.
            if (bReadValue || SyncValue())
            {
                if (m_readValueDelegate != null)
                {
                    if (m_readValueDelegate(ref m_Value))
                    {
                        Updated(m_Value);
                    }
                }           
            }
            return m_Value;
        }

        public void SetValue(T value)
        {
            // The new value is cached before the write. If the write fails, m_Value and
            // m_UpdatedValue differ, so in ChangesOnly mode the next GetValue reads from the
            // instrument and overwrites it.
            m_Value = value;

            // sync value 
            if (SyncValue() && m_writeValueDelegate != null)
            {
                if (m_writeValueDelegate(m_Value))
                {
                    Updated(m_Value);
                }
            }
        }

        public void SetValue(T value, bool bWriteValue)
        {
            m_Value = value;

            // sync value 
            if (bWriteValue || SyncValue())
            {
                // A true bWriteValue forces the write. In Explicit mode, this overload is the only
                // path to the write delegate.
                if (m_writeValueDelegate != null && m_writeValueDelegate(m_Value))
                {
                    Updated(m_Value);
                }
            }
        }

        /// <summary>
        /// Reads regardless of mode. It returns true only when a read delegate is set and reports
        /// success.
        /// </summary>
        public bool InitValue()
        {
            if (m_readValueDelegate != null)
            {
                if (m_readValueDelegate(ref m_Value))
                {
                    Updated(m_Value);
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
