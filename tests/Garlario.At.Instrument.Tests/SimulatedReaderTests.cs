using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Xunit;

namespace Garlario.At.Instrument.Tests
{
    /// <summary>
    /// The simulated reader connected once, as the program connects it: the instrument server finds
    /// the driver assembly, detects the reader on the simulator port, creates the driver, connects
    /// and initialises it.
    /// </summary>
    public class SimulatedReaderFixture : IDisposable
    {
        public readonly InstrumentServer Server = new InstrumentServer();
        public readonly List<InstrumentOnPort> Connected;

        public SimulatedReaderFixture()
        {
            Connected = Server.Connect(InstrumentConnectionMethod.SearchAndConnect, "PORTTYPE=SIM, NAME=SU");
            foreach (InstrumentServer.FailedDevice failed in Server.FailedDevices)
            {
                Console.WriteLine("detection failed: " + failed.Exception);
            }
        }

        public IReader Reader
        {
            get { return (IReader)Connected[0].Instrument; }
        }

        public void Dispose()
        {
            Server.Disconnect(false);
        }
    }

    public class SimulatedReaderTests : IClassFixture<SimulatedReaderFixture>
    {
        private readonly SimulatedReaderFixture m_oFixture;

        public SimulatedReaderTests(SimulatedReaderFixture fixture)
        {
            m_oFixture = fixture;
        }

        /// <summary>
        /// OD of each well (channel) recomputed from the raw counts the reader delivered.
        /// </summary>
        private static void AssertODsFromCounts(RecordingHandler handler, int iWavelength, int iPositions)
        {
            Dictionary<string, object> prepare = handler.Prepares[handler.Prepares.Count - 1];
            Dictionary<string, object> scan = handler.Scans[handler.Scans.Count - 1];
            Assert.Equal(iWavelength, (int)scan["ABS.SCAN.HEADER.EXFILTER"]);
            Assert.Equal(iWavelength, (int)prepare["ABS.PREPARE.HEADER.EXFILTER"]);

            int[][] dark = (int[][])prepare["ABS.PREPARE.MEASDARK.COUNTS"];
            int[][] bright = (int[][])prepare["ABS.PREPARE.MEASBRIGHT.COUNTS"];
            int[][][] counts = (int[][][])scan["ABS.SCAN.SIGNAL.MEAS.COUNTS"];
            double[][] od = (double[][])scan["ABS.SCAN.SIGNAL.OD.VALUE"];
            Assert.Equal(iPositions, od.Length);
            for (int position = 0; position < iPositions; position++)
            {
                Assert.Equal(8, od[position].Length);
                for (int channel = 0; channel < 8; channel++)
                {
                    double dTransmission = (double)(counts[position][channel][0] - dark[channel][0]) / (bright[channel][0] - dark[channel][0]);
                    Assert.InRange(dTransmission, 0.01, 1.0);
                    Assert.Equal(-Math.Log10(dTransmission), od[position][channel], 9);
                    Assert.Equal("VALID", ((string[][])scan["ABS.SCAN.SIGNAL.VALIDATION"])[position][channel]);
                }
            }
        }

        /// <summary>
        /// Connected and initialised reader; a scan of 3 positions (columns of 8 wells) at the
        /// measurement wavelength, then the reference wavelength read as the second reading, each
        /// with its own reference prepare.
        /// </summary>
        [Fact]
        public void ConnectedReaderScansWellsWithAndWithoutReferenceWavelength()
        {
            Assert.Single(m_oFixture.Connected);
            Assert.Equal("SU", m_oFixture.Connected[0].Instrument.InstrumentName);
            Assert.Contains("Reader", m_oFixture.Connected[0].Instrument.InstrumentTypes);
            IReader reader = m_oFixture.Reader;
            Assert.True(reader.Movement.IsPlateOut());
            Assert.True(reader.ReaderCapabilities.HasAbsorbanceFixed());
            Assert.True(reader.ReaderCapabilities.HasShaking());

            // the first two filters of the reader: measurement and reference wavelength
            List<int> wavelengths = new List<int>();
            foreach (Garlario.At.Common.NumRange filter in reader.Excitation.GetExcitationWavelengthRange())
            {
                if (filter.First > 0)
                {
                    wavelengths.Add(filter.First);
                }
            }
            int iMeasurement = wavelengths[0];
            int iReference = wavelengths[1];

            RecordingHandler handler = new RecordingHandler();
            reader.Measurement.SetMeasurementMode("ABS", "");
            reader.Measurement.ResetScanSettings();
            reader.Excitation.SetPrepareExcitation(iMeasurement, 0, 0, "ABS");
            reader.Excitation.SetMeasurementExcitation(0, iMeasurement, 0, 0, "ABS");
            reader.Measurement.Scan("X", 1000, 19000, 3, handler);
            AssertODsFromCounts(handler, iMeasurement, 3);

            // reference wavelength: the same wells read again
            reader.Excitation.SetPrepareExcitation(iReference, 0, 0, "ABS");
            reader.Excitation.SetMeasurementExcitation(0, iReference, 0, 0, "ABS");
            reader.Measurement.Scan("X", 19000, 1000, 3, handler);
            AssertODsFromCounts(handler, iReference, 3);
            Assert.Equal(2, handler.Scans.Count);

            reader.Measurement.Terminate();
        }

        /// <summary>
        /// A setting out of the reader's range is refused with the device error; the reader stays
        /// usable.
        /// </summary>
        [Fact]
        public void ReaderRefusesShakingAmplitudeOutOfRange()
        {
            IReader reader = m_oFixture.Reader;
            InstrumentException ex = Assert.Throws<InstrumentException>(() => reader.Shaking.SetShakingAmplitude(1));
            Assert.Contains("SHAKING AMPLITUDE=1", ex.Message);

            reader.Shaking.SetShakingAmplitude(reader.Shaking.GetShakingAmplitudeRange("LINEAR").First);
        }

        /// <summary>
        /// The connect dialog lists the simulated reader when simulators are shown.
        /// </summary>
        [Fact]
        public void ConnectDialogListsSimulatedReader()
        {
            // a search of its own: searching closes the ports it opened
            List<InstrumentOnPort> instruments = new InstrumentServer().GetInstruments("PORTTYPE=SIM", "", false);
            using (Form form = (Form)Activator.CreateInstance(typeof(InstrumentServer).Assembly.GetType("Garlario.At.Instrument.FrmConnect"),
                instruments, "PORTTYPE=SIM, SHOWSIMULATOR=TRUE", null))
            {
                form.Show();
                Application.DoEvents();
                ListView list = (ListView)form.Controls.Find("listViewInstruments", true)[0];
                Assert.Equal(1, list.Items.Count);
                Assert.Equal(((IInformation)instruments[0].Instrument).GetProductName(), list.Items[0].Text);
                Assert.Equal(instruments[0].Device.m_sPort, list.Items[0].SubItems[3].Text);
                form.Close();
            }
        }
    }
}
