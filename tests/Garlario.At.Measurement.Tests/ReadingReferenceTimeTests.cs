using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Measurement.Server;
using Xunit;

namespace Garlario.At.Measurement.Tests
{
    /// <summary>
    /// A reading timed from a reference ticker, run on the simulated reader.
    /// </summary>
    public class ReadingReferenceTimeTests
    {
        /// <summary>
        /// Plate, well A1, one kinetic cycle with an absorbance whose reading is timed from the
        /// cycle's start by the given span.
        /// </summary>
        private static GarlarioFile Script(string sWavelength, TimeSpan oRefTimeSpan)
        {
            ReadingLabel oLabel = new ReadingLabel();
            oLabel.ID = 5;
            oLabel.Name = "Label1";
            oLabel.Settings = new ReadingSettings();
            oLabel.Settings.Number = 1;
            oLabel.Timing = new ReadingTime();
            oLabel.ExFilter = new ReadingFilter();
            oLabel.ExFilter.ID = 6;
            oLabel.ExFilter.Wavelength = sWavelength;
            oLabel.ExFilter.Bandwidth = "0";
            oLabel.ExFilter.Attenuation = "0";
            oLabel.ExFilter.Usage = "ABS";

            MeasurementReading oReading = new MeasurementReading();
            oReading.ID = 4;
            oReading.RefID = 2;
            oReading.RefName = "KINETIC.RUN.CYCLE";
            oReading.RefTimeSpan = oRefTimeSpan;
            oReading.Actions.Add(oLabel);

            Well oWell = new Well();
            oWell.ID = 9;
            oWell.Auto = true;
            oWell.Actions.Add(oReading);

            MeasurementAbsorbance oAbsorbance = new MeasurementAbsorbance();
            oAbsorbance.ID = 3;
            oAbsorbance.Name = "ABS";
            oAbsorbance.Description = "";
            oAbsorbance.Actions.Add(oWell);

            MeasurementKinetic oKinetic = new MeasurementKinetic();
            oKinetic.ID = 2;
            oKinetic.NrOfLoops = 1;
            oKinetic.Actions.Add(oAbsorbance);

            PlateRange oRange = new PlateRange();
            oRange.ID = 7;
            oRange.Range = "A1:A1";
            oRange.Actions.Add(oKinetic);

            CyclePlate oPlate = new CyclePlate();
            oPlate.ID = 8;
            oPlate.PlateName = "Standard96ft";
            oPlate.Actions.Add(oRange);

            MeasurementManualCycle oCycle = new MeasurementManualCycle();
            oCycle.ID = 1;
            oCycle.CycleType = CycleType.Manual;
            oCycle.Number = 1;
            oCycle.Actions.Add(oPlate);

            GarlarioMeasurement oMeasurement = new GarlarioMeasurement();
            oMeasurement.Actions.Add(oCycle);
            GarlarioFile oFile = new GarlarioFile();
            oFile.DocumentContent = oMeasurement;
            return oFile;
        }

        [Fact]
        public void ReadingWaitsForItsReferenceTimeSpan()
        {
            List<string> oMessages = new List<string>();
            MCS oMcs = new MCS();
            oMcs.LogOn("Garlario.At.Measurement.Tests_" + Guid.NewGuid());
            oMcs.Subscribe("ReaderData", "", "", "", "", "", 0);
            oMcs.MessageReceivedEvent += (sender, e) => { lock (oMessages) oMessages.Add(e.MsgValue); };

            MeasurementServer oServer = new MeasurementServer();
            Assert.True(oServer.Connect(InstrumentConnectionMethod.SearchAndConnect, "PORTTYPE=SIM, NAME=SU"));
            try
            {
                int iWavelength = oServer.ConnectedReader.Excitation.GetExcitationWavelengthRange().First(r => r.First > 0).First;
                oServer.ActionsAsObjects = Script(iWavelength.ToString(), TimeSpan.FromSeconds(4));
                Assert.True(oServer.IsValid(ValidationLevel.Error), string.Join("\n", oServer.Validate(ValidationLevel.Error)));

                Stopwatch oWatch = Stopwatch.StartNew();
                oServer.Run(Guid.NewGuid());
                bool bRead = false;
                for (int i = 0; i < 300 && !bRead; i++)
                {
                    Thread.Sleep(50);
                    lock (oMessages)
                    {
                        bRead = oMessages.Any(m => m.StartsWith("<WellData"));
                    }
                }

                // the well is read, and not before the span from the cycle's start has passed
                Assert.True(bRead);
                Assert.True(oWatch.Elapsed >= TimeSpan.FromSeconds(4), oWatch.Elapsed.ToString());
            }
            finally
            {
                oServer.Disconnect(false);
                oMcs.Dispose();
            }
        }
    }
}
