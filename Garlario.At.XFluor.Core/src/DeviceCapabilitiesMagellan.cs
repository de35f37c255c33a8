/*
 * Sets a fixed capability profile at construction: single label and single scan only, external G
 * factor, no Excel output or blanking errors, and blanking hidden in stripes.
 */
using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
	public class DeviceCapabilitiesMagellan : DeviceCapabilities
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DeviceCapabilitiesMagellan()
		{
			SingleLabelMode = true;
			SingleScanOnly = true;
			ExternalGFactor = true;
			UseExcelOutput = false;
			BlankingErrors = false;
			HideBlankingInStripe = true;
		}
	}
}
