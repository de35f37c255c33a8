namespace Garlario.At.Common
{
	/// <summary>
	/// defines if a range list is regulare spaces or unregular spaces
	/// </summary>
	public enum NumRangeType
	{
		/// <summary>
		/// numbers are regular spaces
		/// </summary>
		Regular,
		/// <summary>
		/// numbers are unregular spaces like a list: 1;23;456;695
		/// </summary>
		Unregular
	}
}
