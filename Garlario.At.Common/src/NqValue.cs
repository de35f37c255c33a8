namespace Garlario.At.Common
{
	/// <summary>
	/// The numbers follow declaration order, so inserting members shifts them.
	/// </summary>
	public enum NqValue
	{
		Abs1,
		Abs2,
		AbsRef,
		Dye1,
		Dye2,
		// Further values other parts use as keys.
		Abs3, OD260, OD280, ODplus,
		Blank, C230, C260, C280, CutoffAbsorbance, Emi2D, Emi3D, Intensity, MeasurementDye1, MeasurementDye2,
		MeasurementMode, AllParam, NqValue_ONE, NqValue_TWO, NqValue_ALL, ReferenceBlank,
		ShortWaveLength, LongWaveLength, NanoQAbsorbance1, NanoQAbsorbance3, NanoQAbsorbance4,
		// The labeling result reads the marker configurations with these names: absorbance 1 and 2,
		// the reference (subtracted from the others) and the two dyes.
		Groesse1 = Abs1, Groesse2 = Abs2, Groesse3 = AbsRef, Groesse4 = Dye1, Groesse5 = Dye2
	}
}
