using System;
using Garlario.At.Common;

namespace Garlario.At.Instrument.Common
{
  /// <summary>
    /// This class wraps a InstrumentValue of typ string and provides commands to set or get the value and a range.
    /// </summary>
    /// <remarks>Depending on the synchronization mode, the value and/or range is read or written to the instrument.</remarks>
    [Obsolete("InstrumentStringValue has been deprecated. This class is no longer supported and shouldn't be used.")]
  public class InstrumentStringValue : InstrumentValue<String>
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="InstrumentStringValue"/> class.
    /// </summary>
    /// <param name="syncTimeout">The synchronize timeout [ms].</param>
    /// <param name="transferMode">The value synchronization transfer mode.</param>
    /// <param name="value">The initial value.</param>
    /// <param name="readValueDelegate">The read value delegate.</param>
    /// <param name="writeValueDelegate">The write value delegate.</param>
    /// <param name="readRangeDelegate">The read range delegate.</param>
    /// <param name="writeRangeDelegate">The write range delegate.</param>
    public InstrumentStringValue( int syncTimeout, ValueSynchronization transferMode, String value, ReadSynchronizedValue<String> readValueDelegate, WriteSynchronizedValue<String> writeValueDelegate, ReadSynchronizedValue<Range<String>> readRangeDelegate, WriteSynchronizedValue<Range<String>> writeRangeDelegate )
      : base( syncTimeout, transferMode, value )
    {
      // The base constructor runs first with only the initial value. The read and write delegates
      // for value and range are attached after it has finished.
      Value.SetReadValueDelegate( readValueDelegate );
      Value.SetWriteValueDelegate( writeValueDelegate );
      Range.SetReadValueDelegate( readRangeDelegate );
      Range.SetWriteValueDelegate( writeRangeDelegate );
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// Initializes the value and range.
    /// </summary>
    public void InitValue()
    {
      // The value is initialized before the range. Each one uses the delegates attached in the
      // constructor.
      Value.InitValue();
      Range.InitValue();
    }

    #endregion methods
  }
}
