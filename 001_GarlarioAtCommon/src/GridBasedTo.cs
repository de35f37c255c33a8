namespace Garlario.At.Common
{
	/// <summary>
	/// Tells whether grid indexes start at zero or at one.
	/// </summary>
	public enum GridBasedTo
	{
		Zero = 0,
		One = 1
	}
}
