/*
 * Runs the SunriseMini reader driver over a scripted in-memory port. ScriptedPort decodes each
 * RDNet command frame the driver writes, records it, and queues canned answer frames that the
 * driver reads back. RecordingHandler keeps the prepare and scan dictionaries the driver hands
 * over. Each test sets up the answers with Text and Binary, then checks the exact commands sent,
 * the messages raised, the exceptions and the decoded measurement values. DriverCacheTests use the
 * same port to check what the driver keeps between queries, and that the driver list loads its
 * assembly once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Port;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Reader;
using Xunit;

namespace Garlario.At.Instrument.Tests
{
    /// <summary>
    /// Test port: answers every command (decoded from its RDNet frame) with the frames queued for
    /// the first key the command starts with, as an instrument on a serial line would.
    /// </summary>
    internal class ScriptedPort : PortCommon, IPortCom
    {
        /// <summary>
        /// Decoded text of each command written, in write order, compared by tests against the
        /// exact strings expected.
        /// </summary>
        public readonly List<string> Commands = new List<string>();
        /// <summary>
        /// Answer frames keyed by command prefix; a command that no key prefixes gets no answer
        /// queued.
        /// </summary>
        public readonly Dictionary<string, byte[][]> Answers = new Dictionary<string, byte[][]>();
        private readonly RDNetEncodingSeq m_oEncoder = new RDNetEncodingSeq();

        public ScriptedPort()
        {
            // Marks the port open at construction, because Open does nothing and the driver is
            // handed this instance directly.
            m_bIsOpen = true;
        }

        public byte[] Text(string sAnswer)
        {
            // Text frames are always encoded with sequence 0; the sequence decoded from a command
            // in Write is not echoed back.
            return m_oEncoder.GetBytes(sAnswer, 0);
        }

        public byte[] Binary(byte[] data)
        {
            return m_oEncoder.GetBytes(data);
        }

        public int Write(byte[] buffer, int offset, int count)
        {
            byte seq;
            // Decodes the written frame back to the command string; the sequence byte comes out in
            // seq and is ignored.
            string sCommand = new RDNetDecodingSeq().GetString(buffer, offset, count, out seq);
            Commands.Add(sCommand);
            // A key matches when it prefixes the command, so "SCANX" matches "SCANX 100,100,1";
            // keys should not prefix one another, since which of two matching keys is found first
            // follows Dictionary enumeration order.
            foreach (KeyValuePair<string, byte[][]> answer in Answers)
            {
                if (sCommand.StartsWith(answer.Key))
                {
                    foreach (byte[] frame in answer.Value)
                    {
                        // All frames for the command are queued behind one write, so a busy
                        // answer, a message and an error reach the driver together; the break
                        // stops at the first matching key.
                        LoopbackQueue(frame, 0, frame.Length);
                    }
                    break;
                }
            }
            // Reports the full count as written whether or not an answer was found.
            return count;
        }

        public int Read(ref byte[] buffer, int offset, int count)
        {
            return ReadQueue(ref buffer, offset, count);
        }

        public void Open(string portName, string portParams)
        {
        }

        public void Close()
        {
        }

        public DialogResult ShowSetupDialog()
        {
            return DialogResult.None;
        }

        /// <summary>
        /// Returns this same instance, so a port created through it keeps the scripted answers and
        /// the command log.
        /// </summary>
        public override IPortCom CreatePort(string portName, string portParams)
        {
            return this;
        }
    }

    /// <summary>
    /// Keeps every prepare and scan payload for later assertions; a payload that is not a
    /// Dictionary&lt;string, object&gt; makes the cast throw InvalidCastException.
    /// </summary>
    internal class RecordingHandler : IHandleMeasurementData
    {
        public readonly List<Dictionary<string, object>> Prepares = new List<Dictionary<string, object>>();
        public readonly List<Dictionary<string, object>> Scans = new List<Dictionary<string, object>>();

        public void HandlePrepareData(object data)
        {
            Prepares.Add((Dictionary<string, object>)data);
        }

        public void CleanUpQueueAfterPrepareDataHandling()
        {
        }

        public void HandleScanData(object data)
        {
            Scans.Add((Dictionary<string, object>)data);
        }
    }

    public class DriverRulesTests
    {
        /// <summary>
        /// Reader on the scripted port after a minimal init for an instrument named "SU" with
        /// serial "1234".
        /// </summary>
        private static SunriseMini CreateReader(ScriptedPort port)
        {
            SunriseMini reader = new SunriseMini("", port);
            DeviceOnPort device = new DeviceOnPort();
            device.m_sInstrumentName = "SU";
            device.m_sInstrumentSerial = "1234";
            reader.InitInstrument(device, InitInstrumentType.Minimal);
            return reader;
        }

        /// <summary>
        /// Header frame that comes before each data block: bHeaderSize is 20, matching the
        /// "20,BIN:" text sent before it, and the data size and largest block size are both set to
        /// the block's length.
        /// </summary>
        private static byte[] Header(uint dataSize, ushort dataType)
        {
            BinaryDataHeader header = new BinaryDataHeader();
            header.wID = 256;
            header.bHeaderSize = 20;
            header.dwDataSize = dataSize;
            header.dwMaxBlockSize = dataSize;
            header.wDataType = dataType;
            header.dwTimeout = 1000;
            return header.ToBinary();
        }

        /// <summary>
        /// Each value is cast to a 16-bit word and byte-swapped with Endian.Reverse, because
        /// BinaryWriter itself writes little-endian; the cast wraps values outside 0..65535, so
        /// 65535 is the largest count that can be written.
        /// </summary>
        private static void WriteBE(BinaryWriter writer, params int[] values)
        {
            foreach (int value in values)
            {
                writer.Write(Endian.Reverse((ushort)value));
            }
        }

        [Theory]
        [InlineData("BY#T2500", true, 2500)]
        [InlineData("+BY%40", true, 0)]
        [InlineData("ST", false, 0)]
        [InlineData("ERR012: Timeout", false, 0)]
        public void BusyAnswerGivesTheTimeToWait(string sAnswer, bool bBusy, int iTimeout)
        {
            SunriseMini reader = new SunriseMini();
            int iParsed = -1;
            // iParsed starts at -1 and is checked only for busy answers; "+BY%40" counts as busy
            // but gives 0, while "ST" and an error answer are not busy.
            Assert.Equal(bBusy, reader.ParseInstrumentBusyTimeout(sAnswer, ref iParsed));
            if (bBusy)
            {
                Assert.Equal(iTimeout, iParsed);
            }
        }

        /// <summary>
        /// INIT answers busy, a progress message, then an error: the driver waits through the busy
        /// time, passes the message on, and fails with the device error after ending the init.
        /// </summary>
        [Fact]
        public void InitWaitsWhileBusyAndFailsOnDeviceError()
        {
            ScriptedPort port = new ScriptedPort();
            // The single INIT write queues three answers in order: busy with 2000 to wait, a
            // progress message, then the device error.
            port.Answers.Add("INIT", new[] { port.Text("BY#T2000"), port.Text("MSG004: Filter check"), port.Text("ERR042: Motor blocked") });
            SunriseMini reader = CreateReader(port);
            List<MessageEventArgs> messages = new List<MessageEventArgs>();
            reader.MessageArrived = (sender, args) => messages.Add(args);

            InstrumentException ex = Assert.Throws<InstrumentException>(() => reader.Init("FORCE"));

            Assert.Contains("INIT FORCE", ex.Message);
            // The error text must be fully formatted, naming both the command sent and the device
            // error code.
            Assert.DoesNotContain("{0}", ex.Message);
            Assert.Contains("ERR042", ex.Message);
            // Only one command goes out, so waiting through the busy time does not resend INIT.
            Assert.Equal(new[] { "INIT FORCE" }, port.Commands);
            // The progress message is raised between start and end of init, and the end is raised
            // even though init fails.
            Assert.Equal(new[] { InstrumentMessageType.StartInitializeInstrument, InstrumentMessageType.Message, InstrumentMessageType.EndInitializeInstrument },
                messages.ConvertAll(m => m.MessageType).ToArray());
            Assert.Equal("MSG004: Filter check", messages[1].Message);
        }

        /// <summary>
        /// A reference prepare and a scan of one position, decoded from the binary blocks: the OD of
        /// each channel comes from its counts and the dark / bright counts of the reference.
        /// </summary>
        [Fact]
        public void ScanGivesOpticalDensityFromReferenceAndCounts()
        {
            ScriptedPort port = new ScriptedPort();

            MemoryStream prepare = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(prepare);
            // Reference record: two header words, a 32-bit zero and the word 625, then per channel
            // eight gains, eight dark counts of 1000 and eight bright counts of 41000.
            WriteBE(writer, 1, 4050);
            writer.Write(Endian.Reverse((uint)0));
            WriteBE(writer, 625);
            WriteBE(writer, 52, 52, 52, 52, 52, 52, 52, 52);                    // gain
            WriteBE(writer, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000);    // dark
            WriteBE(writer, 41000, 41000, 41000, 41000, 41000, 41000, 41000, 41000); // bright
            byte[] prepareRecord = prepare.ToArray();
            // Each block is announced by a text frame holding its byte count and ",BIN:": first
            // the 20-byte header, then the record, and "ST" closes the exchange. The key "PREPARE
            // REF" matches the "PREPARE REF CHECK" the driver sends.
            port.Answers.Add("PREPARE REF", new[] { port.Text("20,BIN:"), port.Binary(Header((uint)prepareRecord.Length, 0x400)),
                port.Text(prepareRecord.Length + ",BIN:"), port.Binary(prepareRecord), port.Text("ST") });

            MemoryStream scan = new MemoryStream();
            writer = new BinaryWriter(scan);
            WriteBE(writer, 1, 4050, 1);
            writer.Write(Endian.Reverse((uint)0));
            WriteBE(writer, 1250);
            // Counts of the eight channels at the single position, each checked below against dark
            // 1000 and bright 41000.
            WriteBE(writer, 21000, 5000, 65535, 1000, 41000, 41000, 41000, 41000);
            byte[] scanBlock = scan.ToArray();
            port.Answers.Add("SCANX", new[] { port.Text("20,BIN:"), port.Binary(Header((uint)scanBlock.Length, 0x411)),
                port.Text(scanBlock.Length + ",BIN:"), port.Binary(scanBlock), port.Text("ST") });

            SunriseMini reader = CreateReader(port);
            RecordingHandler handler = new RecordingHandler();
            reader.SetMeasurementMode("ABS", "");
            reader.Scan("X", 100, 100, 1, handler);

            // The reference prepare is sent first, then Scan("X", 100, 100, 1) as "SCANX
            // 100,100,1".
            Assert.Equal(new[] { "PREPARE REF CHECK", "SCANX 100,100,1" }, port.Commands);
            Assert.Single(handler.Prepares);
            Dictionary<string, object> data = Assert.Single(handler.Scans);
            // Arrays are indexed by position, then channel, then read, and the raw 65535 count is
            // kept as delivered.
            Assert.Equal(65535, ((int[][][])data["ABS.SCAN.SIGNAL.MEAS.COUNTS"])[0][2][0]);
            Assert.Equal(2, ((int[][][])data["ABS.SCAN.SIGNAL.TICKER"])[0][0][0]);

            double[] od = ((double[][])data["ABS.SCAN.SIGNAL.OD.VALUE"])[0];
            string[] validation = ((string[][])data["ABS.SCAN.SIGNAL.VALIDATION"])[0];
            string[][] details = ((string[][][])data["ABS.SCAN.SIGNAL.VALIDATION.DETAILS"])[0];
            // Transmission is (counts - dark) / (bright - dark). Channel 0 gives 20000 / 40000 =
            // 0.5, channel 1 gives 4000 / 40000 = 0.1, so OD 1.0, and channel 4 gives 1, so OD 0.
            Assert.Equal(-Math.Log10(0.5), od[0], 6);
            Assert.Equal(1.0, od[1], 6);
            Assert.Equal(0.0, od[4], 6);
            Assert.Equal("VALID", validation[0]);
            // Channel 2 at 65535 is INVALID with a signal-over detail, while channel 3, whose
            // counts equal the dark counts, is OVER with a range-over detail.
            Assert.Equal("INVALID", validation[2]);
            Assert.Contains("SIGNAL OVER", details[2]);
            Assert.Equal("OVER", validation[3]);
            Assert.Contains("RANGE OVER", details[3]);
            // The largest OD from this reference is expected to be log10(bright - dark) =
            // log10(40000), about 4.6.
            Assert.Equal(Math.Log10(40000), ((double[][])data["ABS.SCAN.SIGNAL.CALC.ODMAX"])[0][0], 6);
        }
    }

    /// <summary>
    /// What the driver keeps of the instrument's answers and of the settings set on it.
    /// </summary>
    public class DriverCacheTests
    {
        private static SunriseMini CreateReader(ScriptedPort port)
        {
            SunriseMini reader = new SunriseMini("", port);
            reader.InitInstrument(new DeviceOnPort(), InitInstrumentType.Minimal);
            return reader;
        }

        /// <summary>
        /// An error answer is not kept as the alias or serial number: the next query asks the
        /// instrument again.
        /// </summary>
        [Fact]
        public void ErrorAnswerIsNotKeptAsAliasOrSerial()
        {
            ScriptedPort port = new ScriptedPort();
            port.Answers.Add("?ALIAS", new[] { port.Text("ERR012: Timeout") });
            port.Answers.Add("?SERIAL", new[] { port.Text("ERR012: Timeout") });
            SunriseMini reader = CreateReader(port);
            // Both queries throw on the error answer. The answers are then replaced through the
            // indexer, and the second queries must reach the port again and return the new values.
            Assert.Throws<InstrumentException>(() => reader.GetInstrumentAlias());
            Assert.Throws<InstrumentException>(() => reader.GetInstrumentSerial());

            port.Answers["?ALIAS"] = new[] { port.Text("Lab2") };
            port.Answers["?SERIAL"] = new[] { port.Text("1304005") };
            Assert.Equal("Lab2", reader.GetInstrumentAlias());
            Assert.Equal("1304005", reader.GetInstrumentSerial());
        }

        [Fact]
        public void FilterMoveAnsweredWithStandbySucceeds()
        {
            ScriptedPort port = new ScriptedPort();
            port.Answers.Add("ABSOLUTE", new[] { port.Text("ST") });
            SunriseMini reader = CreateReader(port);

            reader.MoveFilterToPosition("fil1", "slave");

            // Filter and slot names are sent upper-cased and comma-separated, and a plain "ST"
            // answer counts as success.
            Assert.Equal(new[] { "ABSOLUTE FIL1,SLAVE" }, port.Commands);
        }

        /// <summary>
        /// Times and reads not set yet are 0, one per index asked for; reads are cleared with
        /// the reads, not with the times.
        /// </summary>
        [Fact]
        public void TimesAndReadsAreKeptApart()
        {
            SunriseMini reader = CreateReader(new ScriptedPort());
            // The index range 0 to 2 is inclusive, giving three zeros for values never set.
            Assert.Equal(new[] { 0, 0, 0 }, reader.GetMeasurementTimes(0, 2, "LAG"));
            Assert.Equal(new[] { 0, 0, 0 }, reader.GetMeasurementReads(0, 2, "NUMBER"));

            reader.SetMeasurementRead("NUMBER", 5);
            // ClearTimes leaves the read of 5 in place; only ClearReads resets it to 0.
            reader.ClearTimes();
            Assert.Equal(5, reader.GetMeasurementRead("NUMBER"));
            reader.ClearReads();
            Assert.Equal(0, reader.GetMeasurementRead("NUMBER"));
        }

        [Fact]
        public void DriverAssemblyIsLoadedOnce()
        {
            InstrumentDriverList drivers = new InstrumentDriverList();
            // The driver is looked up by the file name of the assembly that holds SunriseMini, not
            // by its full path.
            string sPath = System.IO.Path.GetFileName(typeof(SunriseMini).Assembly.Location);

            Assert.NotNull(drivers.GetInstrumentDriver(sPath));
            // Repeated lookups must return one instance and leave a single entry in the list.
            Assert.Same(drivers.GetInstrumentDriver(sPath), drivers.GetInstrumentDriver(sPath));
            Assert.Single(drivers);
        }
    }
}
