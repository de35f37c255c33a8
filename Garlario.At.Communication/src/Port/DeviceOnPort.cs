/*
 * Holds one detection result: the port it was found on, what the instrument reported about itself,
 * and which driver to use. A struct, so each field starts null until the detection code fills it.
 */
namespace Garlario.At.Communication.Port {

    public struct DeviceOnPort {

        #region Public Fields

        public string m_sPortType;
        public string m_sPort;
        public string m_sPortParams;
        public string m_sInstrumentName;
        public string m_sInstrumentAlias;
        public string m_sInstrumentSerial;
        public byte[] m_aInstrumentReturn;
        public string m_sDriver;
        public string m_sDriverParam;
        public string m_sInstrumentType;
        public string[] m_sSubTypes;
        public string[] m_sBuiltInStacker;

        #endregion
    }
}
