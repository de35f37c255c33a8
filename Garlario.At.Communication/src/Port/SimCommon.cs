/*
 * Connects PortCommon to IPortCom for simulated devices: a caller's Write is handed to the
 * subclass's OnDataIn and Read is served by OnDataOut, so a simulator only implements those two
 * hooks. Open and Close only toggle the open flag.
 */
using System.Windows.Forms;
using Garlario.At.Communication;

namespace Garlario.At.Communication.Port
{
    public abstract class SimCommon : PortCommon, IPortCom
    {
        // Must be overloaded for simulation
        public abstract int OnDataIn(byte[] buffer, int offset, int count);

        public int Write(byte[] buffer, int offset, int count)
        {
            return OnDataIn(buffer, offset, count);
        }

        // Must be overloaded for simulation
        public abstract int OnDataOut(ref byte[] buffer, int offset, int count);

        public int Read(ref byte[] buffer, int offset, int count)
        {
            return OnDataOut(ref buffer, offset, count);
        }

        public DialogResult ShowSetupDialog()
        {
            return MessageBox.Show("This function should implement the Simulation SetupDialog.");
        }

        // Open port for communication
        public virtual void Open(string portName, string portParams)
        {
            // Port name and parameters are ignored; setting the flag is what stops BytesToRead and
            // BytesToWrite from throwing.
            m_bIsOpen = true;
        }

        public virtual void Close()
        {
            m_bIsOpen = false;
        }
    }
}
