/*
 * Three base values; each alias shares its base value, so they compare equal.
 */
namespace Garlario.At.Common
{
	public enum NqType
	{
		quantify,
		labeling,
		none,
		// Spellings other parts use.
		Quantification = quantify, Quantify = quantify, Single = quantify,
		Labeling = labeling, sscDNA = labeling,
		Unknown = none
	}
}
