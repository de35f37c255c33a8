/*
 * Drives the simulated reader over the SIM port with text commands and checks its framed text and
 * binary replies. Command raises the sequence number, encodes and writes a frame, and returns the
 * next text reply. NextText and NextBinary read from one receive buffer: Fill tops it up from the
 * port, and Take removes bytes from its front. Replies must therefore be read in the order the
 * simulator sends them, such as a busy answer, its binary blocks and then "ST". Any bytes beyond
 * one frame stay for the next read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Communication;
using Garlario.At.Communication.Port;
using Garlario.At.Communication.Port.SIM.Common;
using Xunit;

namespace Garlario.At.Communication.Sim.Tests
{
    /// <summary>
    /// The simulated Sunrise Mini on the SIM port, opened through CommServer as the program does, spoken to in
    /// RDNet frames.
    /// </summary>
    public class SunriseMiniSimTests : IDisposable
    {
        private readonly IPortCom m_oPort;
        /// <summary>
        /// Bytes read from the port but not yet taken; its front is always the start of the next
        /// unread frame.
        /// </summary>
        private readonly List<byte> m_oReceived = new List<byte>();
        /// <summary>
        /// Each command gets the next number, and a byte wraps from 255 to 0; every reply frame
        /// must carry the current value.
        /// </summary>
        private byte m_nSeq;

        public SunriseMiniSimTests()
        {
            CommServer oServer = new CommServer();
            Assert.Contains("SUSIM:", oServer.GetPort("SIM").PortNames);
            m_oPort = oServer.CreatePort("SIM", "SUSIM:", "mode=realtime@sim=true");
        }

        public void Dispose()
        {
            m_oPort.Close();
        }

        [Fact]
        public void InitialiseAndAbsorbanceScanAreAnsweredFramed()
        {
            Assert.Equal("SU/Simulator", Command("!"));
            // A busy answer comes with a time, and the "ST" that ends it arrives as a separate
            // frame with no new command sent.
            Assert.Equal("BY#T20000", Command("INIT"));
            Assert.Equal("ST", NextText());
            // the filter slide of the shipped simulator definition
            Assert.StartsWith("4050|4500|", Command("#EXCITATION WAVELENGTH"));
            Assert.Equal("+", Command("EXCITATION 1,ABS,4050,100,0"));

            // Each binary block is announced by a text frame giving its byte count, so that count
            // sizes the following NextBinary call.
            Assert.Equal("20,BIN:", Command("PREPARE REF"));
            Assert.Equal(0x400, BigEndian16(NextBinary(20), 14));
            Assert.Equal("58,BIN:", NextText());
            byte[] prepare = NextBinary(58);
            Assert.Equal(1, BigEndian16(prepare, 0));
            Assert.Equal(4050, BigEndian16(prepare, 2));
            // Integer division gives 4050 / 10 = 405, so the expected word is 1905.
            Assert.Equal(1500 + 4050 / 10, BigEndian16(prepare, 26));      // first reference word
            Assert.Equal("ST", NextText());

            Assert.Equal("20,BIN:", Command("SCANX 1000,9000,3"));
            Assert.Equal(0x411, BigEndian16(NextBinary(20), 14));
            Assert.Equal("72,BIN:", NextText());
            byte[] scan = NextBinary(72);
            Assert.Equal(4050, BigEndian16(scan, 2));
            Assert.Equal(3, BigEndian16(scan, 4));
            // The word at offset 12 is expected to be 35000 + 4050 = 39050, which still fits in 16
            // bits.
            Assert.Equal(35000 + 4050, BigEndian16(scan, 6 + 6));           // first count of the first step
            Assert.Equal("ST", NextText());
        }

        [Fact]
        public void PlateMovementShakingAndFilterSetUpAreAnswered()
        {
            Assert.Equal("SU/Simulator", Command("!"));
            Assert.StartsWith("BY#T", Command("ABSOLUTE MTP,OUT"));
            Assert.Equal("ST", NextText());
            Assert.Equal("OUT", Command("?ABSOLUTE MTP,POS"));

            Assert.Equal("+", Command("SHAKING AMPLITUDE=2800"));
            Assert.Equal("+", Command("SHAKING TIME=2"));
            // Here the busy time reads as the shaking time plus one second: 2 s gives 3000, and
            // the busy test's 5 s gives 6000.
            Assert.Equal("BY#T3000", Command("SHAKING ON"));
            Assert.Equal("ST", NextText());

            Assert.Equal("BY#T100", Command("CONFIG FIL,EX.2.WAVELENGTH=4100"));
            Assert.Equal("ST", NextText());
            // After the CONFIG command, the second filter reports 4100 where the first test read
            // 4500.
            Assert.StartsWith("4050|4100|4920|", Command("#EXCITATION WAVELENGTH"));
        }

        [Fact]
        public void CommandsOutsideTheRulesAreRejected()
        {
            // These tests send no "!" first, so the simulator is still fresh from power-up; even
            // so, an unknown command gets the error answer.
            Assert.Equal("ERR000: Unknown command string '#RANGES PMT,EMISSION'; use $HELP command help.", Command("#RANGES PMT,EMISSION"));
            // after power-up the first command is answered with the power-up status only
            Assert.Equal("PU", Command("INIT"));
            Assert.Equal("ST", Command("QQ"));
            Assert.Equal("ERR000: Wrong parameter; use $HELP command help.", Command("INIT NORMAL"));
            // an empty usage leaves four parameters
            Assert.Equal("ERR003: Wrong number of parameters for FIXED.; use $HELP command help.", Command("EXCITATION 1,,4050,100,0"));
            // A scan is refused until PREPARE has been sent, which is the order the first test
            // follows.
            Assert.Equal("ERR000: Send PREPARE measurement before scan.; use $HELP command help.", Command("SCANX 1000,9000,3"));
            // The value 1234 is out of range, while 2800 is accepted in the shaking test.
            Assert.StartsWith("ERR000: Argument out of Range", Command("SHAKING AMPLITUDE=1234"));
        }

        [Fact]
        public void PlateIsMovedByItsModuleNumber()
        {
            Assert.Equal("SU/Simulator", Command("!"));
            // The port is cast down to its simulator to look up the plate module's number, which
            // then stands in for "MTP" in the command.
            int iPlate = ((CommonSimulator)((SimulatorDevice)m_oPort).SimulatorInterface).FindModuleID("MTP");
            Assert.StartsWith("BY#T", Command("ABSOLUTE " + iPlate + ",OUT"));
            Assert.Equal("ST", NextText());
            Assert.Equal("OUT", Command("?ABSOLUTE MTP,POS"));
        }

        [Fact]
        public void ShakingValuesThatAreNoNumbersAndConstWithoutANameAreWrongParameters()
        {
            Assert.Equal("SU/Simulator", Command("!"));
            Assert.Equal("ERR000: Wrong parameter.; use $HELP command help.", Command("#SHAKING CONST"));
            Assert.Equal("ERR000: Wrong parameter.; use $HELP command help.", Command("SHAKING AMPLITUDE=HIGH"));
            Assert.Equal("ERR000: Wrong parameter.; use $HELP command help.", Command("SHAKING TIME=LONG"));
            // After the refused values, a numeric time is still accepted, so the refusals left no
            // bad state behind.
            Assert.Equal("+", Command("SHAKING TIME=2"));
        }

        [Fact]
        public void WhileBusyOnlyStatusAndAbortAreServed()
        {
            Assert.Equal("SU/Simulator", Command("!"));
            ((CommonSimulator)((SimulatorDevice)m_oPort).SimulatorInterface).RealtimeMode = true;
            Assert.Equal("+", Command("SHAKING TIME=5"));
            Assert.Equal("BY#T6000", Command("SHAKING ON"));

            // While busy, other commands get only a busy answer, and TT aborts with its own time
            // before the closing "ST".
            Assert.StartsWith("BY#T", Command("?VERSION"));
            Assert.StartsWith("BY#T", Command("QQ"));
            Assert.Equal("TT#T80000", Command("TT"));
            Assert.Equal("ST", NextText());
            Assert.Equal("ST", Command("QQ"));
        }

        #region RDNet frames
        private string Command(string sCommand)
        {
            m_nSeq++;
            byte[] frame = new RDNetEncodingSeq().GetBytes(sCommand, m_nSeq);
            m_oPort.Write(frame, 0, frame.Length);
            return NextText();
        }

        private string NextText()
        {
            Fill(4);
            // Bytes 1 and 2 hold the payload length in big-endian order, plus 7 bytes of frame
            // around it; a length of 2 gives 9 bytes. Fill(4) first makes sure the length bytes
            // are present.
            int iLength = 7 + (m_oReceived[1] << 8 | m_oReceived[2]);
            Fill(iLength);
            byte nSeq;
            // Matching the decoded sequence number ties each reply, including a late "ST", to the
            // last command sent.
            string sText = new RDNetDecodingSeq().GetString(Take(iLength), 0, iLength, out nSeq);
            Assert.Equal(m_nSeq, nSeq);
            return sText;
        }

        private byte[] NextBinary(int iCount)
        {
            // The frame's size is the announced byte count plus the decoder's binary overhead.
            int iLength = iCount + new RDNetDecoding().SizeOfBinaryOverhead;
            Fill(iLength);
            return new RDNetDecoding().GetBytes(Take(iLength), 0, iLength);
        }

        private void Fill(int iCount)
        {
            // The test fails through the assertion if the simulator does not deliver enough bytes
            // within 10 s.
            DateTime end = DateTime.Now.AddSeconds(10);
            byte[] buffer = new byte[4096];
            while (m_oReceived.Count < iCount)
            {
                Assert.True(DateTime.Now < end, "no answer from the simulator");
                int n = m_oPort.Read(ref buffer, 0, buffer.Length);
                for (int i = 0; i < n; i++)
                {
                    m_oReceived.Add(buffer[i]);
                }
                // A read that returns nothing waits 5 ms, so the loop does not spin on the port.
                if (n == 0)
                {
                    Thread.Sleep(5);
                }
            }
        }

        private byte[] Take(int iCount)
        {
            byte[] result = m_oReceived.GetRange(0, iCount).ToArray();
            m_oReceived.RemoveRange(0, iCount);
            return result;
        }

        private static int BigEndian16(byte[] data, int index)
        {
            // The two bytes form one big-endian word; 0x0F, 0xD2 gives 3840 + 210 = 4050.
            return data[index] << 8 | data[index + 1];
        }
        #endregion
    }
}
