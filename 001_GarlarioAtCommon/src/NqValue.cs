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
		Dye2
	}
}
