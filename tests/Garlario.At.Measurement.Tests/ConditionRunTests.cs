using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Xunit;

namespace Garlario.At.Measurement.Tests
{
    /// <summary>
    /// A Sunrise Mini kinetic whose absorbance reads a second wavelength only in the cycles that
    /// meet a script condition, run on the simulated reader.
    /// </summary>
    public class ConditionRunTests
    {
        /// <summary>
        /// Plate, range A1:A2, a kinetic cycle (ID 5) of 3 with an absorbance at one wavelength and,
        /// under the condition, at a second one.
        /// </summary>
        private static GarlarioFile Script(string sMeasurement, string sSecond, string sExpression)
        {
            Condition oCondition = new Condition();
            oCondition.ID = 20;
            oCondition.Expression = sExpression;
            oCondition.Actions.Add(SimulatedReaderRun.ReadingWell(11, 5, sSecond, 0, "Label2"));

            MeasurementAbsorbance oAbsorbance = new MeasurementAbsorbance();
            oAbsorbance.ID = 6;
            oAbsorbance.Name = "ABS";
            oAbsorbance.Description = "";
            oAbsorbance.Actions.Add(SimulatedReaderRun.ReadingWell(7, 5, sMeasurement, 0, "Label1"));
            oAbsorbance.Actions.Add(oCondition);

            MeasurementKinetic oKinetic = new MeasurementKinetic();
            oKinetic.ID = 5;
            oKinetic.NrOfLoops = 3;
            oKinetic.Actions.Add(oAbsorbance);

            return SimulatedReaderRun.Script("A1:A2", oKinetic);
        }

        /// <summary>
        /// Runs the script and returns the cycles in which the second wavelength was read.
        /// </summary>
        private static List<string> CyclesReadingSecondWavelength(string sExpression)
        {
            using (SimulatedReaderRun oSimulated = new SimulatedReaderRun())
            {
                List<int> oWavelengths = oSimulated.Wavelengths();
                oSimulated.Load(Script(oWavelengths[0].ToString(), oWavelengths[1].ToString(), sExpression));
                oSimulated.Server.Run(Guid.NewGuid());

                List<string> oAll = oSimulated.WaitFor(m => m.Contains("Plate_Measurement_End_Cycle"));
                Assert.Contains(oAll, m => m.Contains("Plate_Measurement_End_Cycle"));

                return oAll.Where(m => m.StartsWith("<WellData")).Select(WellData.ParseXml)
                    .Where(d => d.DataDictionary.ContainsKey("SCAN.SIGNAL.VALUE.OD")
                                && d.DataDictionary["SCAN.HEADER.EXFILTER"].ToString() == oWavelengths[1].ToString())
                    .Select(d => d.CycleInfo).Distinct().OrderBy(c => c).ToList();
            }
        }

        [Fact]
        public void NotEqualConditionSkipsThatCycle()
        {
            Assert.Equal(new[] { "5=1:3", "5=3:3" }, CyclesReadingSecondWavelength("CYCLE.CURRENT.5!=2"));
        }

        [Fact]
        public void OrderingConditionReadsFromThatCycleOn()
        {
            Assert.Equal(new[] { "5=2:3", "5=3:3" }, CyclesReadingSecondWavelength("CYCLE.CURRENT.5>=2"));
        }
    }
}
