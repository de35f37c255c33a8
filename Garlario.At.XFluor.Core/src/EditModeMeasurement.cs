namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// Defines the a measurement edit mode
	/// </summary>
	public class EditModeMeasurement : EditModeBase
	{
		#region constructor
		/// <summary>
		/// constructor to define all settings of the measurement mode
		/// </summary>
		public EditModeMeasurement() : base()
		{
			// set file type
			FileType = XFluorFileType.Measurement;
			// ClassString is read from the resources, so its text follows the active resource
			// culture.
			Class = EditModeMeasurement.ClassString;
		}
		#endregion

		#region public members
		/// <summary>
		/// get and set the the initial directory for that edit mode. Due to
		/// feature requests each edit node has its own initial directory. It is used
		/// for open and save. This mode uses the directory of measurement files.
		/// </summary>
		public override string InitialDirectory
		{
			get	{ return XFluorSettings.OpenSaveDirectory; }
			// This override behaves like the base property and uses the same shared directory
			// setting.
			set	{ XFluorSettings.OpenSaveDirectory = value; }
		}

		public static string	ClassString =		XFluor.Core.Properties.Resources.Measurement;
		#endregion
	}
}
