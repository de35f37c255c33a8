using Garlario.At.XFluor.Device.Properties;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device {
	/// <summary>
	/// Plate readout Direction.
	/// </summary>
	public enum ePlateDir {
		/// <summary>
		/// Row wise readout.
		/// </summary>
		Rows = 0,
		/// <summary>
		/// Column wise readout.
		/// </summary>
		Cols
	}
}
