using System;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// Builds the capability document of the reader (a GarlarioFile whose content is a
    /// GarlarioReaderDefinition) from what the connected reader reports: function and module
    /// lists, the absorbance definition and the shaking ranges.
    /// </summary>
    public class Definition
    {
        private SunriseMini m_oReader;
        private GarlarioFile m_oDefinitions;

        public Definition(SunriseMini reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            m_oReader = reader;
        }

        /// <summary>
        /// Asks the reader for everything the definitions hold.
        /// </summary>
        public void Initialize()
        {
            GarlarioReaderDefinition readerDefinition = new GarlarioReaderDefinition();

            readerDefinition.CommonDef = new CommonDef();
            readerDefinition.CommonDef.Functions = m_oReader.GetInstrumentFunctionList().ToString();
            readerDefinition.CommonDef.Modules = m_oReader.GetInstrumentModuleList().ToString();

            // A reader without an absorbance mode keeps no absorbance collection.
            MeasurementDefCollection absorbanceDefinitions = new DefinitionAbs(m_oReader).GetDefinition(true);
            if (absorbanceDefinitions.DefCollection.Count > 0)
            {
                readerDefinition.MeasurementAbsorbanceDefCol = absorbanceDefinitions;
            }

            IShaking shaking = m_oReader.Shaking;
            if (shaking != null)
            {
                ShakingDef shakingDefinition = new ShakingDef();
                readerDefinition.ShakingDef = shakingDefinition;
                StringRange modes = shaking.GetShakingModeRange();
                shakingDefinition.ModeRange = modes.ToString();
                foreach (string mode in modes)
                {
                    shakingDefinition.TimeRange.Add(mode, shaking.GetShakingTimeRange(mode).ToString());
                    shakingDefinition.AmplitudeRange.Add(mode, shaking.GetShakingAmplitudeRange(mode).ToString());
                    shakingDefinition.FrequencyRange.Add(mode, shaking.GetShakingFrequencyRange(mode).ToString());
                    shakingDefinition.NamesRange.Add(mode, shaking.GetShakingNamesRange(mode).ToString());
                }
            }

            m_oDefinitions = new GarlarioFile();
            m_oDefinitions.DocumentContent = readerDefinition;
        }

        public GarlarioFile GetInstrumentDefinitions()
        {
            return m_oDefinitions;
        }
    }
}
