using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Measurement.Server;
using Xunit;

namespace Garlario.At.Measurement.Tests
{
    /// <summary>
    /// A Sunrise Mini kinetic whose absorbance reads a second wavelength only in the cycles that
    /// meet a script condition, run on the simulated reader.
    /// </summary>
    public class ConditionRunTests
    {
        private static Well ReadingWell(int iID, string sWavelength, string sLabel)
        {
            ReadingLabel oLabel = new ReadingLabel();
            oLabel.ID = iID + 2;
            oLabel.Name = sLabel;
            oLabel.ScanType = ScanMode.None;
            oLabel.Settings = new ReadingSettings();
            oLabel.Settings.Number = 1;
            oLabel.Timing = new ReadingTime();
            oLabel.ExFilter = new ReadingFilter();
            oLabel.ExFilter.ID = iID + 3;
            oLabel.ExFilter.Wavelength = sWavelength;
            oLabel.ExFilter.Bandwidth = "0";
            oLabel.ExFilter.Attenuation = "0";
            oLabel.ExFilter.Usage = "ABS";

            MeasurementReading oReading = new MeasurementReading();
            oReading.ID = iID + 1;
            oReading.RefID = 5;
            oReading.RefName = "KINETIC.RUN.CYCLE";
            oReading.Actions.Add(oLabel);

            Well oWell = new Well();
            oWell.ID = iID;
            oWell.Auto = true;
            oWell.Actions.Add(oReading);
            return oWell;
        }

        /// <summary>
        /// Plate, range A1:A2, a kinetic cycle (ID 5) of 3 with an absorbance at one wavelength and,
        /// under the condition, at a second one.
        /// </summary>
        private static GarlarioFile Script(string sMeasurement, string sSecond, string sExpression)
        {
            Condition oCondition = new Condition();
            oCondition.ID = 20;
            oCondition.Expression = sExpression;
            oCondition.Actions.Add(ReadingWell(11, sSecond, "Label2"));

            MeasurementAbsorbance oAbsorbance = new MeasurementAbsorbance();
            oAbsorbance.ID = 6;
            oAbsorbance.Name = "ABS";
            oAbsorbance.Description = "";
            oAbsorbance.Actions.Add(ReadingWell(7, sMeasurement, "Label1"));
            oAbsorbance.Actions.Add(oCondition);

            MeasurementKinetic oKinetic = new MeasurementKinetic();
            oKinetic.ID = 5;
            oKinetic.NrOfLoops = 3;
            oKinetic.Actions.Add(oAbsorbance);

            PlateRange oRange = new PlateRange();
            oRange.ID = 3;
            oRange.Range = "A1:A2";
            oRange.Actions.Add(oKinetic);

            CyclePlate oPlate = new CyclePlate();
            oPlate.ID = 2;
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

        /// <summary>
        /// Runs the script and returns the cycles in which the second wavelength was read.
        /// </summary>
        private static List<string> CyclesReadingSecondWavelength(string sExpression)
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
                List<int> oWavelengths = new List<int>();
                foreach (NumRange oFilter in oServer.ConnectedReader.Excitation.GetExcitationWavelengthRange())
                {
                    if (oFilter.First > 0)
                    {
                        oWavelengths.Add(oFilter.First);
                    }
                }

                oServer.ActionsAsObjects = Script(oWavelengths[0].ToString(), oWavelengths[1].ToString(), sExpression);
                Assert.True(oServer.IsValid(ValidationLevel.Error), string.Join("\n", oServer.Validate(ValidationLevel.Error)));
                oServer.Run(Guid.NewGuid());

                List<string> oAll = new List<string>();
                for (int i = 0; i < 300 && !oAll.Any(m => m.Contains("Plate_Measurement_End_Cycle")); i++)
                {
                    Thread.Sleep(50);
                    lock (oMessages)
                    {
                        oAll = new List<string>(oMessages);
                    }
                }
                Assert.Contains(oAll, m => m.Contains("Plate_Measurement_End_Cycle"));

                return oAll.Where(m => m.StartsWith("<WellData")).Select(WellData.ParseXml)
                    .Where(d => d.DataDictionary.ContainsKey("SCAN.SIGNAL.VALUE.OD")
                                && d.DataDictionary["SCAN.HEADER.EXFILTER"].ToString() == oWavelengths[1].ToString())
                    .Select(d => d.CycleInfo).Distinct().OrderBy(c => c).ToList();
            }
            finally
            {
                oServer.Disconnect(false);
                oMcs.Dispose();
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
