/*
 * Capability set with all five listed flags off: single-label, single-scan-only, external
 * G-factor, Excel output and blanking errors.
 */
using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
  public class DeviceCapabilitiesEvoDriver : DeviceCapabilities
  {
    public DeviceCapabilitiesEvoDriver()
    {
      SingleLabelMode = false;
      SingleScanOnly = false;
      ExternalGFactor = false;
      UseExcelOutput = false;
        BlankingErrors = false;
    }
  }
}
