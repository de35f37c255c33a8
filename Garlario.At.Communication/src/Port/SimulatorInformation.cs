/*
 * Holds a simulator's name, serial number, alias and state channel in one shared instance, created
 * by a static initializer and reached through Instance. Each property is a plain read/write field
 * without locking, so every caller sees and overwrites the same values.
 */
using System;

namespace Garlario.At.Communication.Port
{
    public class SimulatorInformation
    {

        private static SimulatorInformation m_Instance = new SimulatorInformation();

        private String m_sName;
        private String m_sSerialNumber;
        private String m_sAlias;

        // Simulator state interface
        private IStateChannel m_oStateChannel;

        public static SimulatorInformation Instance
        {
            get { return m_Instance; }
        }

        public String Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public String SerialNumber
        {
            get { return m_sSerialNumber; }
            set { m_sSerialNumber = value; }
        }

        public String Alias
        {
            get { return m_sAlias; }
            set { m_sAlias = value; }
        }

        public IStateChannel StateChannel
        {
            get { return m_oStateChannel; }
            set { m_oStateChannel = value; }
        }

    }
}
