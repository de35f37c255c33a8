/*
 * Connects a simulated reader once through ConnectReader and runs a two-cycle absorbance kinetic
 * over A1:B3 with a reference label. The fixture connects in its constructor and disconnects on
 * dispose, and the test class shares that one connection. While the script runs, a second
 * subscriber on the "ReaderData" topic records each OD value sent, keyed by label, well and cycle.
 * After the stopped handler fires, the test compares the calls and cells the RecordingOutput got
 * with those sent values. It also checks that the added "Diff" label equals the first label minus
 * the reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Connect.Reader;
using Xunit;

namespace Garlario.At.XFluor.Tests
{
	/// <summary>
	/// The simulated Sunrise Mini connected once through ConnectReader, as the front end connects it.
	/// </summary>
	public class ConnectedReaderFixture : IDisposable
	{
		public readonly ConnectReader Reader = new ConnectReader();
		public readonly bool Connected;

		public ConnectedReaderFixture()
		{
			// The result is stored rather than asserted here, so a failed connect shows up as a
			// failed test instead of a fixture error.
			Connected = Reader.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.SearchAndConnect, null);
		}

		public void Dispose()
		{
			// Runs once after all tests of the class that share the fixture.
			Reader.Disconnect();
		}
	}

	public class ConnectReaderTests : IClassFixture<ConnectedReaderFixture>
	{
		private readonly ConnectedReaderFixture m_oFixture;
		/// <summary>
		/// xUnit builds a new test class instance for each test, so IDs start again at 1 in each
		/// test.
		/// </summary>
		private int m_nID;

		public ConnectReaderTests(ConnectedReaderFixture oFixture)
		{
			m_oFixture = oFixture;
		}

		private T Item<T>(T oItem) where T : Base
		{
			// Pre-increment: the first item gets ID 1, and every item built in one test gets its
			// own ID.
			oItem.ID = ++m_nID;
			return oItem;
		}

		/// <summary>
		/// A well of an absorbance step as the Sunrise Mini stripe writes it (reference well RefID 1).
		/// </summary>
		private Well AbsorbanceWell(string sLabel, int nWavelength, int nRefID)
		{
			ReadingLabel oLabel = Item(new ReadingLabel());
			oLabel.Name = sLabel;
			oLabel.ScanType = ScanMode.None;
			// Script passes 0 for the measured label and 1 for the reference label.
			oLabel.RefID = nRefID;
			oLabel.ExFilter = Item(new ReadingFilter());
			oLabel.ExFilter.Wavelength = nWavelength.ToString();
			oLabel.ExFilter.Bandwidth = "0";
			oLabel.ExFilter.Attenuation = "0";
			oLabel.ExFilter.Usage = "ABS";
			oLabel.Settings = new ReadingSettings();
			oLabel.Settings.Number = 1;
			oLabel.Timing = new ReadingTime();
			MeasurementReading oReading = Item(new MeasurementReading());
			oReading.Actions.Add(oLabel);
			Well oWell = Item(new Well());
			oWell.Auto = true;
			oWell.Actions.Add(oReading);
			return oWell;
		}

		/// <summary>
		/// Plate, range A1:B3, a kinetic of 2 cycles with an absorbance at 405 nm against 620 nm.
		/// </summary>
		private GarlarioFile Script()
		{
			MeasurementAbsorbance oAbsorbance = Item(new MeasurementAbsorbance());
			oAbsorbance.Name = "ABS";
			// Same step, two labels: the measured one and its reference at another wavelength.
			oAbsorbance.Actions.Add(AbsorbanceWell("OD405", 4050, 0));
			oAbsorbance.Actions.Add(AbsorbanceWell("Ref1_OD405", 6200, 1));
			MeasurementKinetic oKinetic = Item(new MeasurementKinetic());
			// Two loops; the test expects CycleStart 1 and CycleStart 2 from this.
			oKinetic.NrOfLoops = 2;
			oKinetic.Actions.Add(oAbsorbance);
			PlateRange oRange = Item(new PlateRange());
			// A1 to B3 covers six wells: A1, A2, A3, B1, B2, B3.
			oRange.Range = "A1~B3";
			oRange.Actions.Add(oKinetic);
			CyclePlate oPlate = Item(new CyclePlate());
			oPlate.PlateName = "Standard96ft";
			oPlate.Actions.Add(oRange);
			MeasurementManualCycle oCycle = Item(new MeasurementManualCycle());
			oCycle.Actions.Add(oPlate);
			GarlarioMeasurement oMeasurement = Item(new GarlarioMeasurement());
			oMeasurement.Actions.Add(oCycle);
			GarlarioFile oFile = new GarlarioFile();
			oFile.FileFormat = "Garlario.At.Measurement";
			oFile.FileVersion = "1.0";
			oFile.DocumentContent = oMeasurement;
			return oFile;
		}

		[Fact]
		public void StartScript_OnTheSimulatedReader_GivesTheOutputSectionLabelsAndMeasuredValues()
		{
			// A reader that was never connected has no definitions and returns null.
			Assert.Null(new ConnectReader().GetInstrumentDefinitions());      // nothing connected: no definitions
			Assert.True(m_oFixture.Connected);
			ConnectReader oReader = m_oFixture.Reader;
			// The name is taken from NAME=SU in the connection string.
			Assert.Equal("SU", oReader.InstrumentName);
			Assert.IsType<GarlarioReaderDefinition>(oReader.GetInstrumentDefinitions());

			// the values the measurement server sends, as a second subscriber of the message server sees them
			Dictionary<string, double> oSent = new Dictionary<string, double>();
			MCS oBus = new MCS();
			// A fresh name for each run, so this subscriber doesn't collide with another one
			// logged on to the same bus.
			oBus.LogOn("XFluorTest_" + Guid.NewGuid());
			// Subscribing before StartScript means no value sent by the run is missed.
			oBus.Subscribe("ReaderData", "", "", "", "", "", 0);
			oBus.MessageReceivedEvent += delegate(object sender, MessageReceivedEventArgs e)
			{
				// The topic also carries messages that are not well data, and those are ignored.
				if (!e.MsgValue.StartsWith("<WellData"))
				{
					return;
				}
				WellData oWell = WellData.ParseXml(e.MsgValue);
				object oOD;
				if (oWell.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.OD", out oOD))
				{
					// A packet may carry an array with one OD per channel, and a single value
					// becomes an array of one. Index i pairs each value with WellIdentifiers[i].
					double[] dODs = oOD as double[] ?? new double[] { Convert.ToDouble(oOD) };   // one value per channel of a packet
					// The handler runs on the bus's thread, so writes to the shared dictionary are
					// locked.
					lock (oSent)
					{
						for (int i = 0; i < dODs.Length; i++)
						{
							// Keys look like "OD405/A1/1", in the same form the assertions below
							// build.
							oSent[oWell.DataName + "/" + oWell.WellIdentifiers[i] + "/" + Connect.Label.DetermineCycle(oWell.CycleInfo, false)] = dODs[i];
						}
					}
				}
			};

			RecordingOutput oOutput = new RecordingOutput();
			ManualResetEvent oStopped = new ManualResetEvent(false);
			List<string> oHandlers = new List<string>();
			List<Exception> oErrors = new List<Exception>();
			oReader.SetScriptStartedHandler(delegate(string sName) { oHandlers.Add("started " + sName); });
			oReader.SetScriptStoppedHandler(delegate(string sName) { oHandlers.Add("stopped " + sName); oStopped.Set(); });
			oReader.SetOutputExceptionListener(delegate(object sender, Exception e) { oErrors.Add(e); });

			// "test" is the script name that both handlers receive.
			oReader.StartScript(Script(), "test", new DeviceCapabilities(), null, oOutput);
			// Waits up to 180000 ms for the stopped handler. If it times out, the assertion fails
			// rather than the test hanging.
			Assert.True(oStopped.WaitOne(180000));
			oBus.Dispose();

						Assert.Empty(oErrors);
			Assert.Equal(new[] { "started test", "stopped test" }, oHandlers);
			// a kinetic: the section starts with cycle 1 (an output may get a SectionEnd before, with nothing open)
			Assert.Equal(new[] { "SectionStart", "CycleStart 1", "CycleStart 2", "SectionEnd", "StopOutput", "Close" },
				oOutput.Calls.SkipWhile(c => c != "SectionStart").ToArray());
			IMeasurementSection oSection = oOutput.Sections[0];
			Assert.Equal(new[] { "OD405", "Ref1_OD405", "Diff" },
				Enumerable.Range(0, oSection.GetNumberOfLabels()).Select(i => oSection.GetLabelName(i)).ToArray());

			// every well of A1:B3 with each label in each cycle, the measured values unchanged
			string[] sWells = { "A1", "A2", "A3", "B1", "B2", "B3" };
			foreach (uint nCycle in new uint[] { 1, 2 })
			{
				foreach (string sWell in sWells)
				{
					// Ordering by label id puts the measured label, the reference and Diff at
					// indexes 0, 1 and 2, as the next line checks.
					RecordingOutput.CellRecord[] oCells = oOutput.Cells.Where(c => c.Cycle == nCycle && c.Well == sWell).OrderBy(c => c.Label).ToArray();
					Assert.Equal(new[] { "OD405", "Ref1_OD405", "Diff" }, oCells.Select(c => c.LabelName).ToArray());
					Assert.All(oCells, c => Assert.True(c.Valid));
					Assert.Equal(oSent["OD405/" + sWell + "/" + nCycle], oCells[0].Value);
					Assert.Equal(oSent["Ref1_OD405/" + sWell + "/" + nCycle], oCells[1].Value);
					// Diff is compared to the difference to 9 decimal places, not for exact
					// equality.
					Assert.Equal(oCells[0].Value - oCells[1].Value, oCells[2].Value, 9);
				}
			}
			// 6 wells × 3 labels × 2 cycles = 36, so the output got no other cells.
			Assert.Equal(36, oOutput.Cells.Count);
		}
	}
}
