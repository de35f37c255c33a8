/*
 * Connects a ConnectReader to the simulator, or throws if the connection fails. It then loads the
 * plug-in assembly from the base directory and compares the instrument type of its assembly-level
 * DeviceAttribute with the connected instrument name, ignoring case. The attribute's entry class
 * is created and given the reader's server, a delegate for the instrument definitions and an edit
 * mode. A form is shown for the tests, and Dispose closes it before disconnecting.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Connect.Reader;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device.Tests
{
    /// <summary>
    /// The simulated Sunrise Mini connected as the program connects it, and its device: the plug-in
    /// whose DeviceAttribute names the connected instrument, wired to the connection.
    /// </summary>
    public class DeviceFixture : IDisposable
    {
        public readonly ConnectReader Reader = new ConnectReader();
        public readonly XFluorDeviceReaderBase Device;
        public readonly Form Form = new Form();

        public DeviceFixture()
        {
            if (!Reader.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.SearchAndConnect, null))
            {
                throw new InvalidOperationException("the simulated reader did not connect");
            }
            Assembly plugin = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "/Garlario.At.XFluor.Device.SunriseMini.dll");
            DeviceAttribute attribute = (DeviceAttribute)Attribute.GetCustomAttribute(plugin, typeof(DeviceAttribute));
            if (!string.Equals(attribute.InstrumentType, Reader.InstrumentName, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("no device for " + Reader.InstrumentName);
            }
            // Passing true makes GetType throw if the named class is missing, instead of returning
            // null.
            Device = (XFluorDeviceReaderBase)Activator.CreateInstance(plugin.GetType(attribute.EntryClass, true));
            Device.Server = Reader.Server;
            // As a delegate, the definitions are fetched from the reader each time it is called,
            // not once here.
            Device.DeviceDefinition = delegate { return Reader.GetInstrumentDefinitions(); };
            Device.EditMode = new EditModeMeasurement();
            Form.Size = new System.Drawing.Size(800, 700);
            Form.Show();
        }

        public void Dispose()
        {
            Form.Dispose();
            Reader.Disconnect();
        }
    }
}
