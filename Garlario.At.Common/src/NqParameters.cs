/*
 * Four parameter keys with explicit values from zero to three.
 */
namespace Garlario.At.Common
{
	public enum NqParameters
	{
		None = 0,
		BlnkTime = 1,
		BlnkRng = 2,
		BlnkDiffs = 3
	}
}
