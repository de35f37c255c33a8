using System;
using Garlario.At.Common;

namespace Garlario.At.Instrument.Common
{
  /// <summary>
  /// A value of the instrument together with its allowed range, each synchronized with the
  /// instrument in the same mode.
  /// </summary>
  public class InstrumentValue<T>
  {
    private SynchronizedValue<T> m_Value;
    private SynchronizedValue<Range<T>> m_Range;

    public InstrumentValue( int syncTimeout, ValueSynchronization transferMode, T value )
    {
      m_Value = new SynchronizedValue<T>( syncTimeout, transferMode, value );
      m_Range = new SynchronizedValue<Range<T>>( syncTimeout, transferMode );
    }

    public SynchronizedValue<T> Value
    {
      get { return m_Value; }
    }

    public SynchronizedValue<Range<T>> Range
    {
      get { return m_Range; }
    }
  }
}
