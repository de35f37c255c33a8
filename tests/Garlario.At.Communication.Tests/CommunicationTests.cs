using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Garlario.At.Common.Data;
using Garlario.At.Communication;
using Garlario.At.Communication.Common;
using Garlario.At.Communication.Port;
using Xunit;

namespace Garlario.At.Communication.Tests
{
    public class CommServerTests
    {
        [Fact]
        public void CommServer_ListsItsPorts_AndTheUsbPortHasNoDeviceToOpen()
        {
            CommServer server = new CommServer();

            // The port types come back in this fixed order, and GetPort looks each one up by the
            // same name.
            Assert.Equal(new[] { "USB", "IP", "Serial", "SIM" }, server.GetPortTypes());
            Assert.Equal(SerialPort.GetPortNames(), server.GetPort("Serial").PortNames);
            string bin = Path.GetDirectoryName(typeof(CommServer).Assembly.Location);
            // The SIM port lists one name per simulator assembly found beside the communication
            // assembly, so adding or removing such a file changes this count.
            Assert.Equal(Directory.GetFiles(bin, "Garlario.At.Communication.Sim.*.dll").Length,
                         server.GetPort("SIM").PortNames.Length);

            IPort usb = server.GetPort("USB");
            Assert.Empty(usb.PortNames);
            // USB detection gives null rather than an empty array.
            Assert.Null(usb.GetPortDeviceDetection().GetDevicesOnPort(new DetectionValidatorList { new NameValidator("Reader") }));
            // Creating a USB port is expected to fail with a CommunicationException whose message
            // names the requested port.
            CommunicationException ex = Assert.Throws<CommunicationException>(() => server.CreatePort("USB", "USB0", ""));
            Assert.Contains("USB0", ex.Message);
        }
    }

    public class IPPortTests
    {
        [Fact]
        public void Detection_AsksThisMachine_AndListsTheDevicesTheValidatorAccepts()
        {
            // The fake device is bound to loopback port 8000. The test depends on detection
            // sending its query there, so it cannot run while something else holds that port.
            using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8000)))
            {
                Task<string> request = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    string question = System.Text.Encoding.ASCII.GetString(device.Receive(ref from));
                    // Three replies are sent. The first does not follow the IPDevice|key=value
                    // layout. The second is well-formed but named Other, so the validator rejects
                    // it. Only the third should become a device.
                    foreach (string reply in new[] { "noise", "IPDevice|name=Other|alias=O|sn=1|type=T|port=1",
                                                     "IPDevice|name=Reader|alias=R|sn=42|type=T|port=10001" })
                    {
                        byte[] b = System.Text.Encoding.ASCII.GetBytes(reply);
                        device.Send(b, b.Length, from);
                    }
                    return question;
                });

                // GetDevicesOnPort returns after collecting replies. Request.Result then waits for
                // the device task, which has already answered by that point.
                DeviceOnPort[] found = new IPPort().GetDevicesOnPort(new DetectionValidatorList { new NameValidator("Reader") });

                Assert.Equal("FIND_DEVICES", request.Result);
                DeviceOnPort dev = Assert.Single(found);
                Assert.Equal("42", dev.m_sInstrumentSerial);
                // The port parameters begin with the sender's address joined to the port field of
                // the reply, and the driver name comes from NameValidator.GetDriverInfo.
                Assert.StartsWith("127.0.0.1:10001", dev.m_sPortParams);
                Assert.Equal("ReaderDriver", dev.m_sDriver);
            }
        }

        [Fact]
        public void CreatePort_ReturnsThePortOpenedToTheDetectedAddress()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the address string.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The parameter string carries an '@' suffix after the address, which CreatePort
            // accepts. Pending shows that the connection attempt reached the listener even though
            // it was never accepted.
            IPortCom port = new CommServer().CreatePort("IP", "IP", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "@hidx=0");
            try
            {
                Assert.True(port.IsOpen);
                Assert.True(listener.Pending());
            }
            finally
            {
                port.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void Open_FramedCommandReachesTheInstrument_AnswerInPartsAndBinaryArePutTogether()
        {
            RDNetEncoding encoder = new RDNetEncoding();
            // The command and answer are framed by RDNetEncoding, so the instrument compares raw
            // framed bytes and the port must pass them through unchanged.
            byte[] command = encoder.GetBytes("VERSION");
            byte[] answer = encoder.GetBytes("READER 1.0");
            byte[] binary = { 0x00, 0xFF, 0x0D, 0x0A, 0x02, 0x03 };
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ManualResetEvent done = new ManualResetEvent(false);
            TaskCompletionSource<byte[]> receivedCommand = new TaskCompletionSource<byte[]>();
            Task instrument = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] received = new byte[command.Length];
                    // A stream read can return fewer bytes than asked for, so the loop keeps
                    // reading until the whole framed command has arrived.
                    for (int n = 0; n < received.Length; )
                        n += stream.Read(received, n, received.Length - n);
                    receivedCommand.SetResult(received);
                    // Splitting the answer with a 100 ms pause makes the port queue a partial
                    // frame first. The binary tail then arrives directly behind the frame.
                    stream.Write(answer, 0, 3);          // the answer arrives in parts
                    Thread.Sleep(100);
                    stream.Write(answer, 3, answer.Length - 3);
                    stream.Write(binary, 0, binary.Length);
                    // The instrument holds the connection open until the finally block signals it.
                    // A close by the instrument would otherwise happen while the port is still
                    // being read.
                    done.WaitOne(5000);
                }
            });

            IPPort port = new IPPort();
            port.Open("IP", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                Assert.Equal(command.Length, port.Write(command, 0, command.Length));
                Assert.Equal(command, receivedCommand.Task.Result);
                // This polls for up to 200 × 10 ms, about two seconds, until the frame and the
                // binary tail are both queued. ReadDataEvent wakes the loop early whenever data
                // arrives.
                for (int wait = 0; wait < 200 && port.BytesToRead < answer.Length + binary.Length; wait++)
                    port.ReadDataEvent.WaitOne(10);
                Assert.Equal(answer.Length + binary.Length, port.BytesToRead);

                RDNetDecoding decoder = new RDNetDecoding();
                decoder.StreamBytesStart();
                int i = 0;
                // PeekQueue hands the decoder one byte at a time without removing it. Once
                // END_OF_MESSAGE is reached, StreamBytesLength gives the frame length, so Read can
                // take exactly the frame and leave the binary bytes queued.
                while (decoder.StreamStringByte(port.PeekQueue(i)) != DecodingStreamState.END_OF_MESSAGE)
                    i++;
                byte[] frame = new byte[decoder.StreamBytesLength];
                Assert.Equal(answer.Length, port.Read(ref frame, 0, frame.Length));
                Assert.Equal("READER 1.0", decoder.GetString(frame));

                byte[] rest = new byte[binary.Length];
                Assert.Equal(binary.Length, port.Read(ref rest, 0, rest.Length));
                Assert.Equal(binary, rest);
            }
            finally
            {
                // Releasing the instrument task before waiting on it avoids a five-second stall.
                // The port is closed only after the task has ended.
                done.Set();
                instrument.Wait();
                port.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void OpenedAgain_TheNewConnectionIsReadWhole_AndClosingReportsNoRemoval()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            int removed = 0;
            IPPort port = new IPPort();
            // The listener may run on the port's own thread, so the count is kept with
            // Interlocked.
            port.AddExceptionListener((sender, e) => Interlocked.Increment(ref removed));
            try
            {
                port.Open("IP", address);
                using (TcpClient first = listener.AcceptTcpClient())
                {
                    // Opening the same IPPort again makes a second connection while the first is
                    // still open. The data must then come only from the second one.
                    port.Open("IP", address);
                    using (TcpClient second = listener.AcceptTcpClient())
                    {
                        byte[] data = Enumerable.Range(0, 200).Select(b => (byte)b).ToArray();
                        for (int i = 0; i < data.Length; i += 20)
                        {
                            // 200 bytes are sent in ten 20-byte pieces with short pauses, and they
                            // must still be read back whole and in order.
                            second.GetStream().Write(data, i, 20);
                            Thread.Sleep(5);
                        }
                        for (int wait = 0; wait < 200 && port.BytesToRead < data.Length; wait++)
                            port.ReadDataEvent.WaitOne(10);
                        byte[] read = new byte[data.Length];
                        Assert.Equal(data.Length, port.Read(ref read, 0, read.Length));
                        Assert.Equal(data, read);

                        // After closing from this side, a 200 ms pause gives any late report time
                        // to arrive. The count must still be zero.
                        port.Close();
                        Thread.Sleep(200);
                        Assert.Equal(0, removed);
                    }
                }
            }
            finally
            {
                // On the normal path the port is already closed here, so Close is expected to
                // tolerate a second call.
                port.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void InstrumentClosingTheConnection_IsReportedOnce()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int removed = 0;
            IPPort port = new IPPort();
            port.AddExceptionListener((sender, e) => Interlocked.Increment(ref removed));
            try
            {
                port.Open("IP", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                // Accepting the connection and closing it at once simulates the instrument going
                // away. After half a second exactly one report is expected.
                listener.AcceptTcpClient().Close();
                Thread.Sleep(500);
                Assert.Equal(1, removed);
            }
            finally
            {
                port.Close();
                listener.Stop();
            }
        }
    }

    public class PortQueueTests
    {
        [Fact]
        public void Loopback_IntoAFullQueue_ReportsTimeout_AndKeepsWhatFitted()
        {
            IPPort port = new IPPort();
            // The read queue holds at most 16 bytes, and each write into it waits at most 50 ms
            // for room.
            port.ReadBufferSize = 16;
            port.WriteTimeout = 50;
            byte[] data = Enumerable.Range(0, 24).Select(b => (byte)b).ToArray();

            // Looping back 24 bytes fills the queue at 16 and times out on the rest. The append
            // that follows also times out because no room has been freed.
            Assert.Throws<TimeoutException>(() => port.LoopbackQueue(data, 0, data.Length));
            Assert.Throws<TimeoutException>(() => port.AppendReadQueue(ref data, 0, 8, 50));

            byte[] read = new byte[24];
            // ReadQueue returns only the 16 queued bytes even though 24 were asked for. The queue
            // is then empty, so peeking one byte throws ArgumentOutOfRangeException.
            Assert.Equal(16, port.ReadQueue(ref read, 0, 24));
            Assert.Equal(data.Take(16), read.Take(16));
            Assert.Throws<ArgumentOutOfRangeException>(() => port.PeekQueue(ref read, 0, 1));
        }
    }

    /// <summary>
    /// The byte-array checks reject everything, so here a device is accepted only through the
    /// name/alias overload when its name equals the given one.
    /// </summary>
    internal class NameValidator : IDetectionValidator
    {
        private readonly string m_sName;

        public NameValidator(string sName)
        {
            m_sName = sName;
        }

        public void GetDriverInfo(ref string sDriver, ref string sDriverParam)
        {
            // Only the driver name is set, and sDriverParam keeps whatever the caller passed in.
            sDriver = m_sName + "Driver";
        }

        public bool IsPingAnswerValid(byte[] answer, ref string name, ref string alias)
        {
            return false;
        }

        public bool IsDeviceIDValid(byte[] deviceID, ref string name, ref string alias)
        {
            return false;
        }

        public bool IsDeviceIDValid(string name, string alias)
        {
            return name == m_sName;
        }
    }
}
