using System;
using System.Diagnostics;
using System.Linq;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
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
            Well oWell = SimulatedReaderRun.ReadingWell(7, 5, sWavelength, 0, "Label1");
            ((MeasurementReading)oWell.Actions[0]).RefTimeSpan = oRefTimeSpan;

            MeasurementAbsorbance oAbsorbance = new MeasurementAbsorbance();
            oAbsorbance.ID = 6;
            oAbsorbance.Name = "ABS";
            oAbsorbance.Description = "";
            oAbsorbance.Actions.Add(oWell);

            MeasurementKinetic oKinetic = new MeasurementKinetic();
            oKinetic.ID = 5;
            oKinetic.NrOfLoops = 1;
            oKinetic.Actions.Add(oAbsorbance);

            return SimulatedReaderRun.Script("A1:A1", oKinetic);
        }

        [Fact]
        public void ReadingWaitsForItsReferenceTimeSpan()
        {
            using (SimulatedReaderRun oSimulated = new SimulatedReaderRun())
            {
                oSimulated.Load(Script(oSimulated.Wavelengths()[0].ToString(), TimeSpan.FromSeconds(4)));

                Stopwatch oWatch = Stopwatch.StartNew();
                oSimulated.Server.Run(Guid.NewGuid());
                bool bRead = oSimulated.WaitFor(m => m.StartsWith("<WellData")).Any(m => m.StartsWith("<WellData"));

                // the well is read, and not before the span from the cycle's start has passed
                Assert.True(bRead);
                Assert.True(oWatch.Elapsed >= TimeSpan.FromSeconds(4), oWatch.Elapsed.ToString());
            }
        }
    }
}
