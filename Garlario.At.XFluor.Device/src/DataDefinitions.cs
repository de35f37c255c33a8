using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;
using Garlario.At.Common;

namespace Garlario.At.XFluor.Device {
	/// <summary>
	/// Freies Filter und verbundenes Filter.
	/// </summary>
	public enum FilterTypes {
		/// <summary>
		/// Kein Filter ausgewählt.
		/// </summary>
		None = 0,
		/// <summary>
		/// Verbundenes Filter.
		/// </summary>
		Connected,
		/// <summary>
		/// Freies Filter.
		/// </summary>
		Separate
	}

	/// <summary>
	/// Internal to this assembly, not visible to other assemblies.
	/// </summary>
	enum KineticTimeFormat {
	Format,
	Simple
	}

}
