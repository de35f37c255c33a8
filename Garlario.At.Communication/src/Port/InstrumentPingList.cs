using System.Collections.Generic;

namespace Garlario.At.Communication.Port {
  /// <summary>
  ///   List of ping data
  /// </summary>
  public class InstrumentPingList : List<PingData> {
  }
}
