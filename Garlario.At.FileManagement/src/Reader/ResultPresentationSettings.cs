/*
 * Holds the options for how measurement results are output and moves them to and from an
 * AppSettings store by reflection. Each public property is one key, named like the property, in
 * the section ResultPresentation. LoadSettings passes each current value as the default, so values
 * set in the constructor survive missing keys and fix the type that stored text is converted to.
 * Enum values are saved and parsed by member name.
 */
using Garlario.At.Settings;

namespace Garlario.At.DocumentManagement.Reader
{
	/// <summary>
	/// How measurement results are presented in the result output; kept in the user settings
	/// (section "ResultPresentation", key = property name).
	/// </summary>
	public class ResultPresentationSettings
	{
		private const string SECTION = "ResultPresentation";

		public enum ResultDestination
		{
			NewWorkbook,
			NewWorksheet,
			PreviousWorksheet,
			UsedDefinedTemplate,
			/// <summary>
			/// An alias with the same value as UsedDefinedTemplate; either name parses back to that
			/// value.
			/// </summary>
			XLSWithTemplate = UsedDefinedTemplate,
			FileWithName
		}

		public enum ResultViewMode
		{
			Graph,
			Tables
		}

		public enum ResultRotation
		{
			OneSheetForEach,
			OneSheetForAll
		}

		public enum ResultShow
		{
			Samples,
			Blanks
		}

		public enum ResultAlign
		{
			WellLeadRanges
		}

		public enum ResultDisplayTimes
		{
			Absolut,
			Relative
		}

		public enum KineticAlign
		{
			WellLeadRanges
		}

		public enum KineticPresentation
		{
			OneSheetForEach
		}

		public enum KineticRange
		{
			FromBeginning
		}

		public enum WavePresentation
		{
			OneSheetForEach
		}

		public enum WavePresentationAlign
		{
			WellLeadRanges
		}

		public ResultPresentationSettings()
		{
			// These assignments are the defaults a fresh store yields. Properties not set here
			// keep their type's default, so GeneralDestination starts as NewWorkbook and the int
			// properties start as 0.
			GeneralViewMode = ResultViewMode.Tables;
			GeneralRotation = ResultRotation.OneSheetForAll;
			// Strings start as "" rather than null because AppSettings.Save writes no line for a
			// null value. With a string default, GetVal returns the stored text unchanged.
			GeneralTemplate = "";
			GeneralWorksheet = "";
			GeneralLastUsedWorksheet = "";
			PolarShowPolarization = true;
		}

		public ResultDestination GeneralDestination { get; set; }

		public string GeneralTemplate { get; set; }

		public string GeneralWorksheet { get; set; }

		public string GeneralLastUsedWorksheet { get; set; }

		public ResultViewMode GeneralViewMode { get; set; }

		public ResultRotation GeneralRotation { get; set; }

		public ResultShow GeneralShow { get; set; }

		public ResultAlign GeneralAlign { get; set; }

		public ResultDisplayTimes GeneralDisplayTimes { get; set; }

		public KineticAlign KinAlign { get; set; }

		public ResultDisplayTimes KinDisplayTimes { get; set; }

		public KineticPresentation KinPresentation { get; set; }

		public KineticRange KinRange { get; set; }

		public int KinRangeFrom { get; set; }

		public int KinRangeTo { get; set; }

		public WavePresentation WLSPresentation { get; set; }

		public WavePresentationAlign WLSPresentationAlign { get; set; }

		public bool PolarShowPolarization { get; set; }

		public bool PolarShowAnisotropy { get; set; }

		public bool PolarShowTotalIntensity { get; set; }

		public bool PolarShowParallelIntensity { get; set; }

		public bool PolarShowPerpendicularIntensity { get; set; }

		public bool PolarShowParallelRawData { get; set; }

		public bool PolarShowPerpendicularRawData { get; set; }

		/// <summary>
		/// Output row in test mode.
		/// </summary>
		public int Row { get; set; }

		/// <summary>
		/// Reads every property from the settings; a missing key keeps the current value.
		/// </summary>
		public void LoadSettings(AppSettings settings)
		{
			foreach (System.Reflection.PropertyInfo oProperty in GetType().GetProperties())
			{
				// GetVal converts stored text to the type of the current value. Text that does not
				// convert, such as "abc" for KinRangeFrom or a renamed enum member, leaves the
				// current value in place. Row is a public property too, so it is read as well.
				oProperty.SetValue(this, settings.GetVal(SECTION, oProperty.Name, oProperty.GetValue(this, null)), null);
			}
		}

		/// <summary>
		/// Writes every property to the settings.
		/// </summary>
		public void SaveSettings(AppSettings settings)
		{
			foreach (System.Reflection.PropertyInfo oProperty in GetType().GetProperties())
			{
				// Values are stored as objects. AppSettings.Save later writes them as
				// invariant-culture text, with enums as their member names, so renaming an enum
				// member makes older stored values fall back on load.
				settings.SetVal(SECTION, oProperty.Name, oProperty.GetValue(this, null));
			}
		}
	}
}
