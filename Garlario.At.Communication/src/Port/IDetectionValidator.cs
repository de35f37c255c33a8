namespace Garlario.At.Communication.Port {

    /// <summary>
    /// The result of an detection part 
    /// </summary>
    public interface IDetectionValidator {

        /// <summary>
        /// After a successful test return the configuration of the test
        /// </summary>
        /// <param name="sDriver">The char driver library which should be used in this port context</param>
        /// <param name="sDriverParam">A parameter define the communication between port and driver in a detailed way</param>
        void GetDriverInfo(ref string sDriver, ref string sDriverParam);

        /// <summary>
        /// Check the detection answer in relation to a part of device name or family
        /// </summary>
        /// <param name="name">The name which the device returned in case of success</param>
        /// <param name="alias">The alias name thich the device returned in case of success</param>
        /// <param name="answer">The detection answe of the device</param>
        bool IsPingAnswerValid(byte[] answer, ref string name, ref string alias);

        /// <summary>
        /// Check the module id in relation to a part of device name or family
        /// </summary>
        /// <param name="name">The name which the device returned in case of success</param>
        /// <param name="alias">The alias name thich the device returned in case of success</param>
        /// <param name="deviceID">The module id</param>
        bool IsDeviceIDValid(byte[] deviceID, ref string name, ref string alias);

        /// <summary>
        /// Check an exact match for the device name or device family
        /// </summary>
        /// <param name="name">The name which should be found</param>
        /// <param name="alias">The alias name which should be found</param>
        bool IsDeviceIDValid(string name, string alias);
    }
}
