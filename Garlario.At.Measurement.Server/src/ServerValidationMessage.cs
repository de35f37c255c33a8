namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// A validation message created from a validation value
    /// </summary>
    public class ServerValidationMessage : ValidationMessage
    {
        /// <summary>
        /// Copies the type, error code and text of the value into the base message.
        /// </summary>
        public ServerValidationMessage(ValidationValue oValue)
            : base(oValue.ValidationMessageType, oValue.ErrorCode, oValue.ValidationText)
        {
        }
    }
}
