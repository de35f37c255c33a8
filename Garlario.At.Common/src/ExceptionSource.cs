namespace Garlario.At.Common
{
	/// <summary>
	/// This class is used to assign source information to an <see cref="Garlario.At.Common.IErrorMessage"/>. 
	/// the source information is used to set the index in the localized error message resource file.
	/// The static values are used as macros.
	/// </summary>
	/// <example>
	/// VBCM_Exception ex = new VBCM_Exception ( 3, new CommunicationException(sErr), ERROR_MESSAGE_TYPE.ORIGINAL, ExceptionSource.LLD, "Landed on probe" );
	/// </example>
	public static class ExceptionSource
	{
		/// <summary>
		/// reported on a user break in Injector commands
		/// </summary>
		public const string InjectorUserBreak = "Injector.Userbreak";

		/// <summary>
		/// These values are used as keys in the localized error resources, so changing the text
		/// breaks the lookup.
		/// </summary>
		public const string WrongExcitationSlideType = "WrongExcitationSlideType";

		public const string WrongEmissionSlideType = "WrongEmissionSlideType";

		public const string SlideTypeError = "SlideTypeError";
	}
}
