namespace Garlario.At.Common
{
    /// <summary>
    /// Objects implementing <see cref="Garlario.At.Common.IErrorMessage">interface IErrorMessage</see>
    /// can be transformed into object <see cref="Garlario.At.Common.VBCM_Exception">VBCM_Exception</see> or
    /// <see cref="Garlario.At.Common.VBCM_AdvancedException">VBCM_AdvancedException</see>. If the value
    /// <see cref="Garlario.At.Common.IErrorMessage.LocalizedErrorMessage">LocalizedErrorMessage</see> is initialized, the data is used to init the object
    /// <see cref="Garlario.At.Common.VBCM_Exception">VBCM_Exception</see>. That means that the error message
    /// displayed in the Vision Error Dialog belongs to the index setup in the other way around.
    /// </summary>
    public interface IErrorMessage
    {
        /// <summary>
        /// The localized format of the message defined in the index when constructing a 
        /// <see cref="Garlario.At.Common.VBCM_Exception">VBCM_Exception</see>. When the value is empty or null,
        /// the object <see cref="Garlario.At.Common.VBCM_Exception">VBCM_Exception</see> will be constructed using
        /// the value <see cref="Garlario.At.Common.IErrorMessage.OriginalErrorMessage">OriginalErrorMessage</see>.
        /// </summary>
        string LocalizedErrorMessage { get; set; }

        /// <summary>
        /// The original error message saved to analyse tool. This message has the original format that
        /// could not be transformed like e.g. needed for arm date that is equals on all foreign languages.
        /// </summary>
        string OriginalErrorMessage { get; set; }
    }
}
