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
    /// A Sunrise Mini script run on the simulated reader through the measurement server; the
    /// results are taken off the message bus as the result output takes them.
    /// </summary>
    public class MeasurementRunTests
    {
        /// <summary>
        /// Plate, range A1:B3, a kinetic cycle of 2 with a shaking, an incubation of 6 s (the plate
        /// goes to the heating position) and an absorbance at one wavelength with a reference
        /// wavelength, built as the Sunrise Mini steps build it.
        /// </summary>
        private static GarlarioFile Script(string sMeasurement, string sReference, string sShakingMode, int iAmplitude)
        {
            Shaking oShaking = new Shaking();
            oShaking.ID = 4;
            oShaking.Mode = (ShakingMode)Enum.Parse(typeof(ShakingMode), sShakingMode, true);
            oShaking.Time = TimeSpan.FromSeconds(1);
            oShaking.Amplitude = iAmplitude;

            MeasurementAbsorbance oAbsorbance = new MeasurementAbsorbance();
            oAbsorbance.ID = 6;
            oAbsorbance.Name = "ABS";
            oAbsorbance.Description = "";
            oAbsorbance.Actions.Add(SimulatedReaderRun.ReadingWell(7, 5, sMeasurement, 0, "Label1"));
            oAbsorbance.Actions.Add(SimulatedReaderRun.ReadingWell(11, 5, sReference, 1, "Label1"));

            Incubation oIncubation = new Incubation();
            oIncubation.ID = 15;
            oIncubation.TimeSpan = TimeSpan.FromSeconds(6);
            oIncubation.MinTimeSpan = TimeSpan.FromSeconds(5);
            RemainingWaitTime oRemaining = new RemainingWaitTime();
            oRemaining.ID = 16;
            oIncubation.Actions.Add(oRemaining);

            MeasurementKinetic oKinetic = new MeasurementKinetic();
            oKinetic.ID = 5;
            oKinetic.NrOfLoops = 2;
            oKinetic.Actions.Add(oShaking);
            oKinetic.Actions.Add(oIncubation);
            oKinetic.Actions.Add(oAbsorbance);

            return SimulatedReaderRun.Script("A1:B3", oKinetic);
        }

        [Fact]
        public void SunriseMiniScriptRunsOnTheSimulatedReader()
        {
            using (SimulatedReaderRun oSimulated = new SimulatedReaderRun())
            {
                // the first two filters of the reader: measurement and reference wavelength
                List<int> oWavelengths = oSimulated.Wavelengths();
                string sMode = oSimulated.Server.ConnectedReader.Shaking.GetShakingModeRange().First;
                int iAmplitude = oSimulated.Server.ConnectedReader.Shaking.GetShakingAmplitudeRange(sMode).First;

                oSimulated.Load(Script(oWavelengths[0].ToString(), oWavelengths[1].ToString(), sMode, iAmplitude));
                Guid oRun = Guid.NewGuid();
                oSimulated.Server.Run(oRun);

                // the kinetic cycle's end is the last message of the run
                List<string> oAll = oSimulated.WaitFor(m => m.Contains("Plate_Measurement_End_Cycle"));

                // the run header comes first: the result output starts on it and takes the device
                // name before the '/' as the instrument type
                Assert.StartsWith("<MeasurementResult ", oAll[0]);
                MeasurementResults oHeader = MeasurementResults.ParseXml(oAll[0]);
                Assert.Equal(oRun, oHeader.Guid);
                Assert.Equal("SU", oHeader.Device.Split('/')[0]);

                // the start record and the end notice of the absorbance measurement
                List<MeasurementData> oStarts = oAll.Where(m => m.StartsWith("<MeasurementData")).Select(MeasurementData.ParseXml).ToList();
                Assert.Single(oStarts);
                Assert.Equal(6, oStarts[0].ID);
                Assert.Equal(oRun, oStarts[0].Guid);
                ActivityNotification oEnd = oAll.Where(m => m.Contains("Measurement_Finished")).Select(ActivityNotification.ParseXml).Single();
                Assert.Equal(6, oEnd.ID);
                Assert.Equal(oRun, oEnd.Guid);

                // per cycle and wavelength each well once, with its optical density from the transmission
                Dictionary<string, int> oReads = new Dictionary<string, int>();
                foreach (WellData oData in oAll.Where(m => m.StartsWith("<WellData")).Select(WellData.ParseXml))
                {
                    Assert.Equal(oRun, oData.Guid);
                    if (!oData.DataDictionary.ContainsKey("SCAN.SIGNAL.VALUE.OD"))
                    {
                        continue;
                    }
                    double[] adOD = (double[])oData.DataDictionary["SCAN.SIGNAL.VALUE.OD"];
                    double[][] adTransmission = (double[][])oData.DataDictionary["SCAN.SIGNAL.VALUE.TRANSMISSION"];
                    for (int i = 0; i < oData.WellIdentifiers.Length; i++)
                    {
                        if (oData.WellIdentifiers[i].EndsWith("_NOT_SELECTED"))
                        {
                            continue;
                        }
                        Assert.InRange(adTransmission[i][0], 0.01, 1.0);
                        Assert.Equal(-Math.Log10(adTransmission[i][0]), adOD[i], 9);
                        string sKey = oData.CycleInfo + "|" + oData.DataDictionary["SCAN.HEADER.EXFILTER"] + "|" + oData.WellIdentifiers[i];
                        oReads[sKey] = oReads.ContainsKey(sKey) ? oReads[sKey] + 1 : 1;
                    }
                }
                List<string> oExpected = new List<string>();
                foreach (string sCycle in new[] { "5=1:2", "5=2:2" })
                {
                    foreach (int iWavelength in new[] { oWavelengths[0], oWavelengths[1] })
                    {
                        foreach (string sWell in new[] { "A1", "A2", "A3", "B1", "B2", "B3" })
                        {
                            oExpected.Add(sCycle + "|" + iWavelength + "|" + sWell);
                        }
                    }
                }
                Assert.Equal(oExpected.OrderBy(k => k), oReads.Keys.OrderBy(k => k));
                Assert.All(oReads.Values, n => Assert.Equal(1, n));
            }
        }
    }
}
