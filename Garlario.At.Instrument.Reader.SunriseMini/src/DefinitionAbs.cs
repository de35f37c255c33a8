/*
 * Builds the absorbance measurement definitions that a reader instrument reports. GetDefinition
 * asks the instrument's function list for ABS options and adds one entry, "ABS.FIXED", when the
 * FIXED option is present. If definitions are requested, the entry's value is built by first
 * switching the reader into ABS mode. The excitation, timing and reading interfaces are then
 * queried for ranges, which are stored as strings in filter, time and settings definition objects.
 */
using System;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Instrument.Reader
{
    public class DefinitionAbs : DefinitionBase
    {
        /// <summary>
        /// Reader through which every capability query goes; the constructor sets it and rejects
        /// null, so later calls can use it without checks.
        /// </summary>
        private IReader m_oReader;

        /// <exception cref="T:System.ArgumentNullException">if <paramref name="reader"/> is <see langword="null"/></exception>
        public DefinitionAbs( IReader reader ) 
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
          
            m_oReader = reader;
        }

        public MeasurementDefCollection GetDefinition( bool bGetDefinitions )
        {
            MeasurementDefCollection colMeasDefs = new MeasurementDefCollection();

            FunctionList functions = m_oReader.Information.GetInstrumentFunctionList();
            OptionList analyzersFunctions = functions.GetOptions("ABS", int.MaxValue, true); // enumerates available analyser options on instrument

            // Measurement definition, fixed defined
            MeasurementAbsorbanceDef measDef = null;
            // When false, measDef stays null and null is stored under the key, so callers can
            // still see that FIXED exists without paying for the range queries.
            if (bGetDefinitions)
            {
                measDef = BuildDefObject();
            }

            // mode fixed option
            if (analyzersFunctions.IsAvailable("FIXED"))
            {
                // If FIXED is not offered, the returned collection is empty.
                colMeasDefs.DefCollection.Add("ABS.FIXED", measDef);
            }

            return colMeasDefs;
        }

        private MeasurementAbsorbanceDef BuildDefObject()
        {
            // The range queries in GetFilterDef, GetTimeDef and GetSettingsDef run after this
            // call, so it must stay first.
            m_oReader.Measurement.SetMeasurementMode("ABS", ""); // that method is necessary to query valid ranges

            MeasurementAbsorbanceDef measDef = new MeasurementAbsorbanceDef();

            //Absorbanz
            measDef.FilterDef = GetFilterDef();
            measDef.TimeDef = GetTimeDef();
            measDef.SettingsDef = GetSettingsDef();

            return measDef;
        }

        private ReadingFilterDef GetFilterDef()
        {
            ReadingFilterDef readingFilterDef = new ReadingFilterDef();

            IExcitation excitation = m_oReader.Excitation;
            NumRangeCollection colExcitationWaveLengthRange = excitation.GetExcitationWavelengthRange();
            // Usage and name arrays hold eight slots and are matched by index to the instrument's
            // wavelength ranges.
            StringRange colExcitationWaveLengthUsage = new StringRange(new string[] { "ABS", "ABS", "ABS", "ABS", "ABS", "ABS", "ABS", "ABS" }, RangeSortMode.Maintain);
            StringRange colExcitationWaveLengthName = new StringRange(new string[] { "EX1", "EX2", "EX3", "EX4", "EX5", "EX6", "EX7", "EX8" }, RangeSortMode.Maintain); // EX-WL Labels
            // Bandwidth and attenuation get eight zero entries, one per slot.
            NumRangeCollection colBandwidthHint = new NumRangeCollection("0|0|0|0|0|0|0|0");
            NumRangeCollection colAttentuationRange = new NumRangeCollection("0|0|0|0|0|0|0|0");

            for ( int i = 0; i < colExcitationWaveLengthRange.Count; i++ )
            {
                // A slot whose range starts at 0 or below is marked EMPTY; for example, ranges
                // "340-340|0-0" give usage "ABS" for EX1 and "EMPTY" for EX2, while unreported
                // slots stay "ABS".
                if ( colExcitationWaveLengthRange[i].First <= 0 )
                {
                    colExcitationWaveLengthUsage[i] = "EMPTY";
                }
            }

            // LastFilter Definition
            readingFilterDef.WavelengthRange.Add("EX", colExcitationWaveLengthRange.ToString());
            // Every filter property is stored under the same "EX" key as a serialized string, so
            // all of them describe the same eight slots.
            readingFilterDef.WavelengthUsage.Add("EX", colExcitationWaveLengthUsage.ToString());
            readingFilterDef.WavelengthName.Add("EX", colExcitationWaveLengthName.ToString());
            readingFilterDef.BandwidthRange.Add("EX", colBandwidthHint.ToString());
            readingFilterDef.AttenuationRange.Add("EX", colAttentuationRange.ToString());
            readingFilterDef.SlideDescriptionRange.Add("EX", ""); // leave empty, no slides for abs

            return readingFilterDef;
        }

        private ReadingTimeDef GetTimeDef()
        {
            ReadingTimeDef readingTimeDef = new ReadingTimeDef();
          
            ITiming iTiming = m_oReader.Timing;
            // Only the READDELAY timing range is taken from the instrument.
            NumRange readDelayRange = iTiming.GetMeasurementTimeRange("READDELAY");

            readingTimeDef.Ranges.Add("READDELAY", readDelayRange.ToString());

            return readingTimeDef;
        }

        private ReadingSettingsDef GetSettingsDef()
        {
            ReadingSettingsDef readingSettingsDef = new ReadingSettingsDef();
          
            IReading iReading = m_oReader.Reading;
            // SPEED becomes the rate range and NUMBER the reads-per-well range.
            NumRange readingRateRange = iReading.GetMeasurementReadRange("SPEED");
            NumRange readsPerWellRange = iReading.GetMeasurementReadRange("NUMBER");

            readingSettingsDef.RateRange = readingRateRange.ToString();
            readingSettingsDef.ReadsPerWellRange = readsPerWellRange.ToString();

            return readingSettingsDef;
        }

        /// <summary>
        /// Queries the beam DIAMETER range and stores it as a string under the "DIAMETER" key.
        /// </summary>
        private ReadingBeamDef GetBeamDef()
        {
            ReadingBeamDef readingBeamDef = new ReadingBeamDef();
          
            IBeam iBeam = m_oReader.Beam;
            NumRange diameterRange = iBeam.GetBeamRange("DIAMETER");

            readingBeamDef.Ranges.Add("DIAMETER", diameterRange.ToString());

            return readingBeamDef;
        }
    }
}
