/*
 * Defines the contract for reaching instruments: connecting by a connection method and string
 * yields the instruments found on ports, which can be shown in a form or built as communication
 * objects.
 */
namespace Garlario.At.Instrument.Server
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Garlario.At.Instrument.Common;

    internal interface IInstrumentServer
    {
        List<InstrumentOnPort> Connect(
            InstrumentConnectionMethod method,
            string sConnectionString);

        List<InstrumentOnPort> Connect(
            InstrumentConnectionMethod method,
            string sConnectionString,
            IWin32Window parent);

        /// <summary>
        /// Returns nothing, unlike Connect.
        /// </summary>
        void ShowAvailableInstruments(
            InstrumentConnectionMethod method,
            string sConnectionString,
            UserControlConnect userControlConnect,
            Form parentForm);

        void Disconnect();

        /// <summary>
        /// Takes three strings for the port and three for the instrument.
        /// </summary>
        IInstrumentCom CreateInstrument(
            string sPortType,
            string sPort,
            string sPortParams,
            string sInstrumentType,
            string sInstrument,
            string sInstrumentParams);
    }
}
