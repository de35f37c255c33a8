using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// Panel of a well stripe: a container of the stripes measured per well, without parameters of its own.
  /// </summary>
  public class WellStripe : StripesBar
  {
    public WellStripe()
    {
      Name = "WellStripe";
    }
  }
}
