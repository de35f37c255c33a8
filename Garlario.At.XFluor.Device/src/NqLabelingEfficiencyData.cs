/*
 * Extends the nucleic-acid quantification stripe with two dye markers. Marker choices are limited
 * to the entries in XFluorSettings.NqMarkerConfigs whose 260, 280 and 230 wavelengths match those
 * of the current sample. Setting the sample or either marker calls UndoHandler, stores the value,
 * and rewrites XFluorSettings.ApplConfig.Configs as the array sample, marker 1, marker 2 before
 * calling StripeChanged. FillMyNqConfigs maps returned configs back onto the markers by type and
 * position. ValidateStripe turns unset markers into a warning and missing dye filters into errors,
 * using wavelengths from IntegerWavelength, where int.MinValue means no wavelength is known.
 */
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;
namespace Garlario.At.XFluor.Device
{
    public class NqLabelingEfficiencyData : NqQuantifyNucleicAcidData
    {
        /// <summary>
        /// Backing field for Marker1. InitDefaultData seeds it with the "Cy3" entry of MarkerList,
        /// or with an empty Unknown config. IntegerWavelength reads it directly, so it bypasses the
        /// getter's reset check.
        /// </summary>
        private NqConfig m_oMarker1;
        private NqConfig m_oMarker2;
        /// <summary>
        /// Assigned to StripeKey in the constructor.
        /// </summary>
        public const string DefStripeKey = "idLabelingEfficiency";

        /// <summary>
        /// Predicates for List.Find in InitDefaultData; they use an exact, case-sensitive name
        /// comparison.
        /// </summary>
        private bool DefaultMarker1(NqConfig config)
        {
            return config.Name.Equals("Cy3");
        }

        private bool DefaultMarker2(NqConfig config)
        {
            return config.Name.Equals("Cy5");
        }

        /// <summary>
        ///     Property to change current sample.  - Always overload this method if the sample had to be changed within
        ///     the stripe.  It is important that StripeChanged() is called.
        /// </summary>
        protected internal override NqConfig CurrentSample
        {
            set
            {
                UndoHandler();
                m_oCurrentSample = value;
                // The array order sample, marker 1, marker 2 matches the indices 1 and 2 that
                // FillMyNqConfigs uses for plain Marker configs. Reading Marker1 and Marker2 here
                // can itself reset them, because the marker list now depends on the new sample.
                XFluorSettings.ApplConfig.Configs = new[]
                                                    {
                                                        value, Marker1, Marker2
                                                    };
                StripeChanged();
            }
        }

        internal NqConfig Marker1
        {
            get
            {
                // The marker is reset only if it is missing from the freshly filtered list and is
                // not already the empty placeholder (empty name, Unknown type). Without the second
                // test, the placeholder would be replaced on every read and add an undo step each
                // time. The reset happens inside a getter, so reading Marker1 can record undo
                // state and fire StripeChanged.
                if (!MarkerList.Contains(m_oMarker1)
                    && (m_oMarker1 == null || m_oMarker1.Type != NqConfigType.Unknown || m_oMarker1.Name != string.Empty))
                {
                    UndoHandler();
                    m_oMarker1 = new NqConfig(string.Empty, NqConfigType.Unknown);
                    StripeChanged();
                }
                return m_oMarker1;
            }
            set
            {
                UndoHandler();
                m_oMarker1 = value;
                XFluorSettings.ApplConfig.Configs = new[]
                                                    {
                                                        CurrentSample, value, Marker2
                                                    };
                StripeChanged();
            }
        }

        internal NqConfig Marker2
        {
            get
            {
                // Unlike Marker1, a config named m_sMarkerNone is also kept. That name marks an
                // explicit choice of no second marker, and it must survive even though it is never
                // in MarkerList.
                if (!MarkerList.Contains(m_oMarker2)
                    && m_oMarker2.Name != m_sMarkerNone
                    && (m_oMarker2.Type != NqConfigType.Unknown || m_oMarker2.Name != string.Empty))
                {
                    UndoHandler();
                    m_oMarker2 = new NqConfig(string.Empty, NqConfigType.Unknown);
                    StripeChanged();
                }
                return m_oMarker2;
            }
            set
            {
                UndoHandler();
                m_oMarker2 = value;
                XFluorSettings.ApplConfig.Configs = new[]
                                                    {
                                                        CurrentSample, Marker1, value
                                                    };
                StripeChanged();
            }
        }

        /// <summary>
        /// A single list is reused: MarkerList clears and refills it on every read, so a list
        /// obtained earlier changes contents on the next read.
        /// </summary>
        private readonly List<NqConfig> m_oMarkerConfigList = new List<NqConfig>();
        internal List<NqConfig> MarkerList
        {
            get
            {
                m_oMarkerConfigList.Clear();
                // With no current sample, the result is an empty list, so both marker getters will
                // reset any real marker to the placeholder.
                if (CurrentSample != null)
                {
                    // Only return those marker configuration pairs who's 
                    // Measurement wavelength corresponds to the CurrentSample
                    // after User selection done in 'Annotation'.
                    foreach (
                        NqConfig nqCfg in XFluorSettings.NqMarkerConfigs)
                    {
                        // A marker config qualifies only when all three of its reference
                        // wavelengths equal the integer wavelengths this stripe reports for C260,
                        // C280 and C230.
                        if (nqCfg[NqValue.C260].Wavelength == IntegerWavelength(NqValue.C260) &&
                             nqCfg[NqValue.C280].Wavelength == IntegerWavelength(NqValue.C280) &&
                             nqCfg[NqValue.C230].Wavelength == IntegerWavelength(NqValue.C230))
                        {
                            m_oMarkerConfigList.Add(nqCfg);
                        }
                    }
                }
                return m_oMarkerConfigList;
            }
        }

        /// <summary>
        /// Builds a 4x2 editing table: a header row, then one row each for 260, 280 and 230. The
        /// left column holds "=" followed by the current integer wavelength. The right column holds
        /// a correction-factor description, except for 230, whose right column is the literal "=1".
        /// </summary>
        internal string[,] EditMarkerSettings
        {
            get
            {
                string strDeftWavelt260 = "=" + IntegerWavelength(NqValue.C260);
                string strDeftWavelt280 = "=" + IntegerWavelength(NqValue.C280);
                string strDeftWavelt230 = "=" + IntegerWavelength(NqValue.C230);
                string strDeftCorrFact = "=1";

                string str260CFDesc = string.Format(Garlario.At.XFluor.Device.Properties.Resources.NqConfEditCorrFact, ShortName(NqValue.C260));
                string str280CFDesc = string.Format(Garlario.At.XFluor.Device.Properties.Resources.NqConfEditCorrFact, ShortName(NqValue.C280));

                string[,] markerData =
                    new string[4,2]
                        {
                            {Properties.Resources.NqConfEditHeadWavelength + " [" + Properties.Resources.Unit_nm + "]","ε [L molˉ¹ cmˉ¹]"},
                            {strDeftWavelt260, str260CFDesc},
                            {strDeftWavelt280, str280CFDesc},
                            {strDeftWavelt230, strDeftCorrFact}
                        };
                return markerData;
            }
        }

        /// <summary>
        /// The two dye entries start in FilterDict with a null filter, so LongName returns an empty
        /// string for them until a filter is assigned.
        /// </summary>
        public NqLabelingEfficiencyData()
        {
            StripeTitle = Resources.StripNameNQLabeling;
            StripeKey = DefStripeKey;
            StripeGroup = DefGroupKey;
            StripeImage = Resources.iconNanoQuantLabeling.ToBitmap();
            FilterDict.Add(NqValue.MeasurementDye1, null);
            FilterDict.Add(NqValue.MeasurementDye2, null);
            
            m_eType = NqType.sscDNA;
        }

        /// <summary>
        ///     initialize default OD filter values
        /// </summary>
        public override void InitDefaultData()
        {
            // Runs the base initialization first. MarkerList depends on CurrentSample, so which
            // defaults can be found depends on the state left by the base call.
            base.InitDefaultData();

            // Assigns the fields directly instead of going through the Marker1 and Marker2
            // setters. This avoids an undo entry, an ApplConfig rewrite and a StripeChanged during
            // initialization.
            m_oMarker1 = MarkerList.Find(DefaultMarker1);
            if (m_oMarker1 == null)
            {
                m_oMarker1 = new NqConfig(string.Empty, NqConfigType.Unknown);
            }
            m_oMarker2 = MarkerList.Find(DefaultMarker2);
            if (m_oMarker2 == null)
            {
                m_oMarker2 = new NqConfig(string.Empty, NqConfigType.Unknown);
            }
        }

        protected internal override string LongName(NqValue val)
        {
            switch (val)
            {
                case NqValue.MeasurementDye1:
                case NqValue.MeasurementDye2:
                    // Returns the assigned filter's name, or an empty string while no filter is
                    // set.
                    if (FilterDict[val] != null)
                    {
                        return FilterDict[val].Name;
                    }
                    return string.Empty;
                default:
                    return base.LongName(val);
            }
        }

        protected override StripesBar MakeNewStripe()
        {
            StripesBar bar = new NqLabelingEfficiencyStripe();
            return bar;
        }

        /// <summary>
        /// Reads the marker fields directly, so it has none of the getters' reset side effects.
        /// Returns int.MinValue when the marker is null or Unknown. For the second dye, the
        /// m_sMarkerNone choice yields 0 instead.
        /// </summary>
        protected override int IntegerWavelength(NqValue val)
        {
            switch (val)
            {
                case NqValue.MeasurementDye1:
                    if (m_oMarker1 != null && m_oMarker1.Type != NqConfigType.Unknown)
                    {
                        return m_oMarker1[NqValue.MeasurementDye1].Wavelength;
                    }
                    return int.MinValue;
                case NqValue.MeasurementDye2:
                    if (m_oMarker2 != null && m_oMarker2.Type != NqConfigType.Unknown)
                    {
                        return m_oMarker2[NqValue.MeasurementDye1].Wavelength;
                    }
                    if (m_oMarker2 != null && m_oMarker2.Name == m_sMarkerNone)
                    {
                        return 0;
                    }
                    return int.MinValue;
                default:
                    return base.IntegerWavelength(val);
            }
        }

        protected override void FillMyNqConfigs(NqConfig[] myList)
        {
            // Scroll thru the returned configs and apply them to their 
            // corresponding source variables
            base.FillMyNqConfigs(myList);
            // Each assignment goes through a setter, so every matched config adds an undo step and
            // rewrites ApplConfig. Each config is merged into XFluorSettings.NqMarkerConfigs
            // before it is assigned. Dissoc_Marker always feeds Marker1 and Quench_Marker always
            // feeds Marker2. A plain Marker is placed by its index: index 1 goes to Marker1 and
            // index 2 to Marker2; any other index is ignored.
            for (int i = 0; i < myList.Length; i++)
            {
                switch (myList[i].Type)
                {
                    case NqConfigType.Dissoc_Marker:
                        MergeWithExistingConfigs(myList[i], XFluorSettings.NqMarkerConfigs);
                        Marker1 = myList[i];
                        continue;
                    case NqConfigType.Quench_Marker:
                        MergeWithExistingConfigs(myList[i], XFluorSettings.NqMarkerConfigs);
                        Marker2 = myList[i];
                        continue;
                    case NqConfigType.Marker:
                        MergeWithExistingConfigs(myList[i], XFluorSettings.NqMarkerConfigs);
                        if (i == 1)
                        {
                            Marker1 = myList[i];
                        }
                        else if (i == 2)
                        {
                            Marker2 = myList[i];
                        }
                        continue;
                    // Only Unknown configs break out to the check below; every other type
                    // continues to the next element.
                    case NqConfigType.Unknown:
                        break;
                    default:
                        continue;
                }
                // Example: for [sample, cfgA of type Marker, {m_sMarkerNone, Unknown}], cfgA
                // becomes Marker1 and a fresh "none" config becomes Marker2. The same name at
                // index 1 is left unhandled.
                if (i == 2 && myList[i].Name == m_sMarkerNone)
                {
                    // Special case where no marker has been wanted for the QuenchMarker.
                    Marker2 = new NqConfig(m_sMarkerNone, NqConfigType.Unknown);
                }
            }
        }

        protected override void ValidateStripe()
        {
            base.ValidateStripe();

            // Raises a warning when Marker1 is unset, or when Marker2 is unset without the
            // explicit "none" choice.
            if (Marker1.Type == NqConfigType.Unknown
                || (Marker2.Type == NqConfigType.Unknown && 
                    Marker2.Name != NqBlankingResult.sMarkerNone))
            {
                SetStripeError(new StripeError(StripesState.Warning, Properties.Resources.WNG_NqNoConfig));
            }
            
            // A missing dye filter is reported only when its marker is set; with no marker, there
            // is no wavelength to name. The wavelength is integer-divided by 10 for the message,
            // so 5505 is shown as 550.
            NqValue[] missingFilters = MissingFilters();
            string errorMessage = string.Empty;
            foreach (NqValue mf in missingFilters)
            {
                switch (mf)
                {
                    case NqValue.MeasurementDye1:
                        if (Marker1.Type != NqConfigType.Unknown)
                        {
                            errorMessage = string.Format(Garlario.At.XFluor.Device.Properties.Resources.ERR_NqStripeFilterMissing4, 
                                                         Properties.Resources.NqValueDye1, 
                                                         IntegerWavelength(NqValue.MeasurementDye1) / 10);
                        }
                        break;
                    case NqValue.MeasurementDye2:
                        if (Marker2.Type != NqConfigType.Unknown)
                        {
                            errorMessage = string.Format(Garlario.At.XFluor.Device.Properties.Resources.ERR_NqStripeFilterMissing4, 
                                                         Resources.NqValueDye2, 
                                                         IntegerWavelength(NqValue.MeasurementDye2) / 10);
                        }
                        break;
                }
                if (errorMessage != string.Empty)
                {
                    SetStripeError(new StripeError(StripesState.Error, errorMessage));
                    // Cleared so that a later missing filter whose marker is unset does not
                    // re-report this message.
                    errorMessage = string.Empty;
                }
            }
        }
    }
}
