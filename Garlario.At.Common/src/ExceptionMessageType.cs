namespace Garlario.At.Common
{
	/// <summary>
	/// Used as index in method <see cref="Garlario.At.Common.VBCM_Exception.GetArguments"/> to detect number of 
	/// arguments needed for error message or interface <see cref="Garlario.At.Common.IErrorMessage"/>.
	/// </summary>
	public enum ExceptionMessageType
	{
		/// <summary>
		/// Original error message with parameter for analyse data.
		/// </summary>
		OriginalMessage = 0
	}
}
