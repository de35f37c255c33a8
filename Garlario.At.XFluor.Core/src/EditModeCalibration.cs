namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// Defines the a calibration edit mode
	/// </summary>
	public class EditModeCalibration : EditModeBase
	{
		#region constructor
		/// <summary>
		/// constructor to define all settings of the calibration mode
		/// </summary>
		public EditModeCalibration() :
			base()
		{
			// set file type
			FileType = XFluorFileType.Calibration;

			// class string
			Class = EditModeCalibration.ClassString;

			// calibration not available stripes ------------------------------------------

			// delete unnecessary groups
			HasGroupKinetic = false;
			
			// individual stripe availability setting to reduce the available stripes
			HasStripStacker = false;
			HasStripWell = false;
			HasStripCuvette = false;

			// kinetic setting
			HasStripKineticCycle = false;
			HasStripKineticCondition = false;

			// remove unrequired absorbance / fluorescence parameters
			HasStripAbsFixed = false;
			HasStripAbsScan = false;
			HasStripFIFixed = false;
			HasStripFIScan = false;
			HasStripLumiFixed = false;
			HasStripLumiDualColor = false;

			// no injection
			HasStripInjection = false;
			HasStripDispense = false;
			// Plate, range, heating, shaking, move plate, comment, wait and incubation stripes
			// stay available in this mode.
			HasStripMoveCuvette = false; // only 96 plates allowed
		}
		#endregion
		
		#region public members
		/// <summary>
		/// get and set the the initial directory for that edit mode. Due to
		/// feature requests each edit node has its own initial directory. It is used
		/// for open and save. This mode uses the directory of calibration files.
		/// </summary>
		public override string InitialDirectory
		{
			get	{ return XFluorSettings.GFactorDirectory; }
			// Calibration files keep a directory of their own, so changing it does not change the
			// measurement directory.
			set	{ XFluorSettings.GFactorDirectory = value; }
		}

		public static string	ClassString =		XFluor.Core.Properties.Resources.Calibration;
		#endregion
	}
}
