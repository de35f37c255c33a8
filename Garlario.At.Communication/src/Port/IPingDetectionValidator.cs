namespace Garlario.At.Communication.Port {
    /// <summary>
    /// The result of an detection part 
    /// </summary>
    public interface IPingDetectionValidator : IDetectionValidator {

        /// <summary>
        /// The ping symbol
        /// </summary>
        PingData PingSymbole { get; }
    }
}
