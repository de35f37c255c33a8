using System;
using System.Collections.Generic;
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
    /// The measurement server connected to the simulated Sunrise Mini, with the reader data messages
    /// it sends taken off the message bus as the result output takes them; and the script parts that
    /// the Sunrise Mini steps build.
    /// </summary>
    internal sealed class SimulatedReaderRun : IDisposable
    {
        private readonly List<string> m_oMessages = new List<string>();
        private readonly MCS m_oMcs = new MCS();
        public readonly MeasurementServer Server = new MeasurementServer();

        public SimulatedReaderRun()
        {
            m_oMcs.LogOn("Garlario.At.Measurement.Tests_" + Guid.NewGuid());
            m_oMcs.Subscribe("ReaderData", "", "", "", "", "", 0);
            m_oMcs.MessageReceivedEvent += (sender, e) => { lock (m_oMessages) m_oMessages.Add(e.MsgValue); };
            Assert.True(Server.Connect(InstrumentConnectionMethod.SearchAndConnect, "PORTTYPE=SIM, NAME=SU"));
        }

        /// <summary>The wavelengths of the reader's filters, in filter order.</summary>
        public List<int> Wavelengths()
        {
            List<int> oWavelengths = new List<int>();
            foreach (NumRange oFilter in Server.ConnectedReader.Excitation.GetExcitationWavelengthRange())
            {
                if (oFilter.First > 0)
                {
                    oWavelengths.Add(oFilter.First);
                }
            }
            return oWavelengths;
        }

        /// <summary>Gives the script to the server, which must find it valid.</summary>
        public void Load(GarlarioFile oScript)
        {
            Server.ActionsAsObjects = oScript;
            Assert.True(Server.IsValid(ValidationLevel.Error), string.Join("\n", Server.Validate(ValidationLevel.Error)));
        }

        /// <summary>The messages received until one meets the condition, or 15 s have passed.</summary>
        public List<string> WaitFor(Func<string, bool> oUntil)
        {
            List<string> oAll = new List<string>();
            for (int i = 0; i < 300 && !oAll.Any(oUntil); i++)
            {
                Thread.Sleep(50);
                lock (m_oMessages)
                {
                    oAll = new List<string>(m_oMessages);
                }
            }
            return oAll;
        }

        public void Dispose()
        {
            Server.Disconnect(false);
            m_oMcs.Dispose();
        }

        /// <summary>
        /// A well reading one absorbance label at the wavelength, timed from the kinetic cycle
        /// iKineticID; a reference reading (iRefNumber above 0) has the "Ref1_" label.
        /// </summary>
        public static Well ReadingWell(int iID, int iKineticID, string sWavelength, int iRefNumber, string sLabel)
        {
            ReadingLabel oLabel = new ReadingLabel();
            oLabel.ID = iID + 2;
            oLabel.Name = iRefNumber == 0 ? sLabel : "Ref1_" + sLabel;
            oLabel.ScanType = ScanMode.None;
            oLabel.RefID = iRefNumber;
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
            oReading.RefID = iKineticID;
            oReading.RefName = "KINETIC.RUN.CYCLE";
            // one read per well; the steps leave it to the document default, which must not be
            // 'none' (the reading's parse refuses that as fatal)
            oReading.Actions.Add(oLabel);

            Well oWell = new Well();
            oWell.ID = iID;
            oWell.Auto = true;
            oWell.Actions.Add(oReading);
            return oWell;
        }

        /// <summary>
        /// The script of one manual cycle (ID 1) over the plate Standard96ft (ID 2) with the range
        /// (ID 3) and the kinetic cycle in it.
        /// </summary>
        public static GarlarioFile Script(string sRange, MeasurementKinetic oKinetic)
        {
            PlateRange oRange = new PlateRange();
            oRange.ID = 3;
            oRange.Range = sRange;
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
    }
}
