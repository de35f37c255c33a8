/*
 * Read-only wrappers over Windows Forms SystemInformation for primary monitor metrics and over
 * Environment.OSVersion for the operating system text and version number. Each property reads the
 * current value on every access.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.Common
{
	class EnvironmentInformation
	{
		#region Metrics

		public Size PrimaryMonitorSize {
			get { return SystemInformation.PrimaryMonitorSize; }
		}
		public Size PrimaryMonitorMaximizedWindowSize {
			get { return SystemInformation.PrimaryMonitorMaximizedWindowSize; }
		}
		#endregion

		#region OS

		public string OperatingSystemName {
			get { return Environment.OSVersion.ToString(); }
		}

		public string OperatingSystemVersion {
			get { return Environment.OSVersion.Version.ToString(); }
		}

		#endregion
	}
}
