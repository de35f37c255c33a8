using Garlario.At.Communication.Port;

namespace Garlario.At.Instrument
{
  /// <summary>
  /// Container for combines considered devicement.
  /// </summary>
  public struct InstrumentOnPort
  {
    /// <summary>
    /// This is a struct, so assignment copies all three references. Setting a property on a copy
    /// leaves the original unchanged, and a default instance holds null in all three.
    /// </summary>
    private DeviceOnPort m_Device;
    /// <summary>
    /// Gets or sets the device on port.
    /// </summary>
    /// <value>The device on port.</value>
    public DeviceOnPort Device
    {
      get { return m_Device; }
      set { m_Device = value; }
    }

    private IPortCom m_Port;
    /// <summary>
    /// Gets or sets the port.
    /// </summary>
    /// <value>The port.</value>
    public IPortCom Port
    {
      get { return m_Port; }
      set { m_Port = value; }
    }

    private IInstrumentCom m_Instrument;
    /// <summary>
    /// Gets or sets the instrument.
    /// </summary>
    /// <value>The instrument.</value>
    public IInstrumentCom Instrument
    {
      get { return m_Instrument; }
      set { m_Instrument = value; }
    }
  }
}

namespace Garlario.At.Instrument
{
  /// <summary>
  /// The instruments of one connection.
  /// </summary>
  public class InstrumentsOnPort : System.Collections.Generic.List<InstrumentOnPort>
  {
  }
}
