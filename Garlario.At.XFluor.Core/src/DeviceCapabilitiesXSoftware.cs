/*
 * Capability set that turns on external G-factor and Excel output and turns off single-label and
 * single-scan-only modes.
 */
using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
  public class DeviceCapabilitiesXSoftware : DeviceCapabilities
  {
    public DeviceCapabilitiesXSoftware()
    {
      SingleLabelMode = false;
      SingleScanOnly = false;
      ExternalGFactor = true;
      UseExcelOutput = true;
    }
  }
}
