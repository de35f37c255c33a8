/*
 * Sets up a nucleic-acid quantification tab that picks absorbance filters for two sample
 * wavelengths plus a reference wavelength, turns them into a measurement cycle document and tracks
 * whether a valid blanking exists. InitDefaultData reads the instrument's fixed-absorbance
 * definition into a list of available filters, then FillFilterDict maps each of the three NqValue
 * keys to the best matching filter for the wavelength IntegerWavelength gives. GetFileData turns
 * that filter map into a nested cycle, plate, range, measurement, well and reading tree, and
 * GetNqBlankingResult wraps it in a blanking result. That result reports back through
 * SetFinishedBlanking, which updates the shared blanking list and state. State is shared through
 * m_oFilterDict, m_oCurrentSample, m_oBlankingList and the static XFluorSettings.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;

#endregion

namespace Garlario.At.XFluor.Device
{
    public class NqQuantifyNucleicAcidData : BaseMeasurementData, IApplicationTabStripe
    {
        #region Constructor

        /// <summary>
        /// Seeds the filter map with exactly the keys Abs1, Abs2 and Blank, all null until
        /// FillFilterDict runs; later loops read only these keys, so they decide which filters are
        /// measured.
        /// </summary>
        public NqQuantifyNucleicAcidData()
        {
            StripeTitle = Resources.StripNameNQQuantify;

            StripeKey = DefStripeKey;
            StripeGroup = DefGroupKey;

            StripeImage = Resources.iconNanoQuantQuantify.ToBitmap();

            m_oFilterDict.Add(NqValue.Abs1, null);
            m_oFilterDict.Add(NqValue.Abs2, null);
            m_oFilterDict.Add(NqValue.Blank, null);

            m_eType = NqType.Single;
        }

        #endregion

        #region Public fields and properties

        /// <summary>
        /// Raised by SetFinishedBlanking after every blanking update, through Control.Invoke when
        /// its target is a Control.
        /// </summary>
        internal event BlankingFinishedHandler OnFinishedBlanking;

        /// <summary>
        /// Values may be null where no filter matched a wavelength; MissingFilters relies on that
        /// to report gaps.
        /// </summary>
        public Dictionary<NqValue, XFluorFilterEntry> FilterDict
        {
            get
            {
                return m_oFilterDict;
            }
            set
            {
                m_oFilterDict = value;
            }
        }

        #endregion

        #region Base implementation

        /// <summary>
        /// Returns the assigned filter's name for the three known keys, or an empty string while no
        /// filter is assigned; any other value throws.
        /// </summary>
        protected internal virtual string LongName(NqValue val)
        {
            switch (val)
            {
                case NqValue.Abs1:
                case NqValue.Abs2:
                case NqValue.Blank:
                    if (m_oFilterDict[val] != null)
                        return m_oFilterDict[val].Name;

                    return string.Empty;
                default:
                    throw new ApplicationException("No LongName implemented for " + val);
            }
        }

        /// <summary>
        /// For Abs1 and Abs2 returns the filter wavelength divided by 10 with no decimals, so 2600
        /// becomes "260"; Blank and any other value throw.
        /// </summary>
        internal string ShortName(NqValue val)
        {
            switch (val)
            {
                case NqValue.Abs1:
                case NqValue.Abs2:
                    if (m_oFilterDict[val] == null)
                        return string.Empty;
                    
                    return (m_oFilterDict[val].Wavelength / 10.0f).ToString("F0", System.Globalization.NumberFormatInfo.CurrentInfo);
                case NqValue.Blank:
                    throw new ApplicationException("No ShortName implemented for " + val);
                default:
                    throw new ApplicationException("No ShortName implemented for " + val);
            }
        }

        /// <summary>
        /// Reads the field m_oCurrentSample rather than the CurrentSample property, so it has no
        /// undo or stripe-change side effects. Without a known sample it falls back to 2600 and
        /// 2800, and Blank always uses the reference wavelength chosen in InitDefaultData.
        /// </summary>
        protected virtual int IntegerWavelength(NqValue val)
        {
            switch (val)
            {
                case NqValue.Abs1: if (m_oCurrentSample != null && m_oCurrentSample.Type != NqConfigType.Unknown) return m_oCurrentSample[val].Wavelength; return 2600;
                case NqValue.Abs2: if (m_oCurrentSample != null && m_oCurrentSample.Type != NqConfigType.Unknown) return m_oCurrentSample[val].Wavelength; return 2800;
                case NqValue.Blank: return m_iRefWavelength;
                default:
                    throw new ApplicationException("No IntegerWavelength for " + val);					
            }
        }

        /// <summary>
        /// Rebuilt on every read from XFluorSettings.NqSampleConfigs, keeping only configs whose
        /// Blank wavelength equals this instrument's reference wavelength. The same list instance
        /// is returned each time and cleared on the next read, so a caller holding it sees it
        /// change.
        /// </summary>
        internal List<NqConfig> SampleList
        {
            get
            {
                m_oSampleList.Clear();
                foreach (NqConfig oNqConfig in XFluorSettings.NqSampleConfigs)
                {
                    if (oNqConfig[NqValue.Blank].Wavelength == m_iRefWavelength)
                        m_oSampleList.Add(oNqConfig);
                }
                return m_oSampleList;
            }
        }

        /// <summary>
        /// Replaces the current sample with an empty Unknown config when it is null, or when it is
        /// a non-Unknown config no longer in SampleList; an Unknown config is kept as is. A reset
        /// calls UndoHandler and StripeChanged, so even a read can notify the stripe.
        /// </summary>
        protected internal virtual NqConfig CurrentSample
        {
            get
            {
                if ((m_oCurrentSample == null || m_oCurrentSample.Type != NqConfigType.Unknown) && !this.SampleList.Contains(m_oCurrentSample))
                {
                    UndoHandler();
                    m_oCurrentSample = new NqConfig(string.Empty, NqConfigType.Unknown);
                    StripeChanged();
                }

                return m_oCurrentSample;
            }
            set
            {
                // Calls UndoHandler before the value changes. It then stores the sample as the
                // only entry in XFluorSettings.ApplConfig.Configs, which must not be null, as it
                // is between InitDefaultData and CleanStripeData.
                UndoHandler();
                this.m_oCurrentSample = value;
                XFluorSettings.ApplConfig.Configs = new NqConfig[] { value };
                StripeChanged();
            }
        }

        /// <summary>
        /// Builds a three-row, two-column table: the Abs1 wavelength with the extinction unit, a
        /// ratio header row, and the reference wavelength with the factor "=1". With no known
        /// sample the first cell reads "=2600".
        /// </summary>
        internal string[,] EditSampleSetting
        {
            get
            {
                string sShort1 = "=" + this.IntegerWavelength(NqValue.Abs1);
                string sShort2 = "=" + this.IntegerWavelength(NqValue.Blank);
                string sData2 = "=1";
                string sData3 = "ε [mg cm Lˉ¹]";
                string sShort3 = "|NqSampleRefChoice|" + Resources.NqConfEditHeadRatio + " [" + Resources.Unit_nm + "]";

                string[,] sSampleSettings = new[,] {	
					{  sShort1, sData3  }, 
					{  sShort3 , ""  }, 
					{  sShort2 , sData2  }
				};
                return sSampleSettings;
            }
        }

        public void Restore(ApplicationConfig applConf)
        {
            // Reads Configs[0], so the array must hold at least one entry; configs saved for a
            // different reference wavelength are ignored rather than merged.
            if (applConf.Configs[0][NqValue.Blank].Wavelength != m_iRefWavelength) return;
            FillMyNqConfigs(applConf.Configs);
        }

        internal delegate void BlankingFinishedHandler();
        
        protected internal enum NqMeasurementState { Blanking = 0, Measuring = 1 };

        #endregion

        #region Internal properties

        /// <summary>
        /// Starts as Blanking, the enum's zero value, and changes only in ResetBlanking,
        /// SetFinishedBlanking and SetMyState.
        /// </summary>
        internal NqMeasurementState State
        {
            get { return m_eState; }
        }

        internal SimplePlate SimplePlate
        {
            get
            {
                return m_oSimplePlate;
            }
            set
            {
                m_oSimplePlate = value;
            }
        }

        #endregion

        #region Protected implementation

        /// <summary>
        /// Overrides the default stripe into a NQ specific stripe.
        /// </summary>
        /// <returns>NqQuantifyNucleicAcidStripe instance</returns>
        protected override StripesBar MakeNewStripe()
        {
            return new NqQuantifyNucleicAcidStripe();
        }

        /// <summary>
        /// Called for initializing and/or resetting the tab when 
        /// default data is to be overloaded by a restore assync call
        /// </summary>
        /// <param name="bDefault">late default tab data arrived</param>
        protected override void InitFinished(bool bDefault)
        {
            base.InitFinished(bDefault);
            // Passes true here, while FireOnNqBlanking raises the same event with false.
            Device.TriggerEvent(XFluorDeviceEvent.OnNqBlanking, this, true);
        } 

        protected override void InitStripeDefs()
        {
            base.InitStripeDefs();
            // Reloads the instrument defaults each time stripe definitions are initialised.
            InitDefaultData();
        }

        public override void InitDefaultData()
        {
            base.InitDefaultData();

            // Everything inside this block depends on the "ABS.FIXED" entry; without an absorbance
            // collection, the filter list and reference wavelength keep their earlier values.
            GarlarioReaderDefinition oDefinition = (GarlarioReaderDefinition)Device.Definitions;
            if (oDefinition.MeasurementAbsorbanceDefCol != null)
            {
                MeasurementAbsorbanceDef oAbsDef = (MeasurementAbsorbanceDef)((Dictionary<string, object>)oDefinition.MeasurementAbsorbanceDefCol.DefCollection)["ABS.FIXED"];
                if (oAbsDef != null)
                {
                    string sDiameter;
                    // The beam diameter stays 0 when the definition has no DIAMETER range;
                    // GetFileData writes it into the reading as is.
                    if (oAbsDef.BeamDef.Ranges.TryGetValue("DIAMETER", out sDiameter))
                        m_iBeamDiameter = int.Parse(sDiameter);

                    // GetFileData reads element 0 of this range as the scan rate.
                    if (oAbsDef.SettingsDef.RateRange != null)
                        m_objRateRange = new NumRange(oAbsDef.SettingsDef.RateRange);

                    // Cleared first so repeated calls rebuild rather than append the filter list.
                    m_oAvailableFiters.Clear();

                    if (!((XFluorDeviceReaderBase)Device).IsMonochromator)
                    {
                        // filter based instrument
                        m_iRefWavelength = m_iRefFilterF;

                        string[] sNames = oAbsDef.FilterDef.GetWavelengthName("EX").ToArray();
                        string[] sUsages = oAbsDef.FilterDef.GetWavelengthUsage("EX").ToArray();
                        int[] iWavelengths = oAbsDef.FilterDef.GetWavelengthRange("EX").ToArray();
                        int[] iBandwidths = oAbsDef.FilterDef.GetBandwidthRange("EX").ToArray();
                        int[] iAttenuations = oAbsDef.FilterDef.GetAttenuation("EX").ToArray();

                        for (int i = 0; i < sNames.Length; i++)
                        {
                            // Only "ABS" filters are kept. Names show wavelength and bandwidth
                            // divided by 10 with integer division, so 2600 and 95 become 260 and
                            // 9.
                            if (sUsages[i] == "ABS")
                            {
                                string sFilterName = string.Format(Resources.MaskWavelengthBandwidth, iWavelengths[i] / 10, iBandwidths[i] / 10);
                                m_oAvailableFiters.Add(new XFluorFilterEntry(sFilterName, sUsages[i], iWavelengths[i], iBandwidths[i], iAttenuations[i]));
                            }
                        }
                    }
                    else
                    {
                        // monochromator based instrument
                        m_iRefWavelength = m_iRefFilterM;

                        string[] sUsages = oAbsDef.FilterDef.GetWavelengthUsage("EX").ToArray();
                        int[] iIndices = DetermineMeasurementIndices(sUsages, "ABS");

                        string sWavelengthRanges = DetermineMeasurementRanges(iIndices, oAbsDef.FilterDef.WavelengthRange["EX"]);
                        NumRangeCollection oWavelengthRanges = new NumRangeCollection(sWavelengthRanges);
                        string sBandwidthRanges = DetermineMeasurementRanges(iIndices, oAbsDef.FilterDef.BandwidthRange["EX"]);
                        NumRangeCollection oBandwidthRanges = new NumRangeCollection(sBandwidthRanges);

                        // When the counts differ no filter is added, so every non-zero wavelength
                        // later maps to null and shows up in MissingFilters.
                        if (oWavelengthRanges.Count == oBandwidthRanges.Count)
                        {
                            for (int i = 0; i < oWavelengthRanges.Count; i++)
                            {
                                int iBandwidth = oBandwidthRanges[i].Min;
                                int[] iWavelengths = oWavelengthRanges[i].ToArray();
                                for (int j = 0; j < iWavelengths.Length; j++)
                                {
                                    string sFilterName = string.Format(Resources.MaskWavelengthBandwidth, iWavelengths[j] / 10, iBandwidth / 10);
                                    m_oAvailableFiters.Add(new XFluorFilterEntry(sFilterName, "ABS", iWavelengths[j], iBandwidth));
                                }
                            }
                        }
                    }
                }
            }

            // Filters are assigned before the default sample is picked, so IntegerWavelength here
            // still uses the previous sample or the 2600/2800 defaults.
            FillFilterDict();
            // Find returns null when no "dsDNA" config matches the reference wavelength; the
            // CurrentSample getter then substitutes an Unknown config.
            m_oCurrentSample = SampleList.Find(DefaultSample);

            if (XFluorSettings.NqPlate != null)
                m_oSimplePlate = new SimplePlate(XFluorSettings.NqPlate);

            // ApplConfig is created here if needed because the CurrentSample setter writes into
            // it.
            if (XFluorSettings.ApplConfig == null)
                XFluorSettings.ApplConfig = new ApplicationConfig();
            XFluorSettings.ApplConfig.Type = m_eType;
        }

        public override void CleanStripeData()
        {
            base.CleanStripeData();
            // InitDefaultData recreates this object the next time defaults load.
            XFluorSettings.ApplConfig = null;
        }

        /// <summary>
        /// Returns the object that defines the current measurement cycle.
        /// </summary>
        /// <returns>An ObjectDescriptor instance.</returns>
        protected override ObjectDescriptor GetFileData()
        {
            // UID counter for objects within this tab
            int iUidCnt = 2;
            
            // create root object (cycle)
            MeasurementManualCycle oCycle = new MeasurementManualCycle();
            oCycle.ID = iUidCnt++;
            oCycle.Number = 1;
            oCycle.CycleType = CycleType.Measurement;

            // create intermediate plate object
            CyclePlate oPlate = new CyclePlate();
            // Reads SimplePlate without a check, so a plate must have been set from
            // XFluorSettings.NqPlate or the property.
            oPlate.PlateName = SimplePlate.ShortName;
            oPlate.ID = iUidCnt++;
            oPlate.PlateWithCover = true;

            // create well selection object 
            PlateRange oWellSelection = new PlateRange();
            oWellSelection.ID = iUidCnt++;
            // Converts the selection's range separator, so "A1:A4" becomes "A1~A4".
            oWellSelection.Range = SimplePlate.SelectedRange.Replace(':', '~');
          
            // create plate absorbance measurement object
            MeasurementAbsorbance oMeasurement = new MeasurementAbsorbance();
            oMeasurement.ID = iUidCnt++;
            oMeasurement.Mode = MeasurementMode.Scan;
            oMeasurement.Type = "";
            oMeasurement.Name = "ABS";
            oMeasurement.Longname = "";
            oMeasurement.Description = "";

            // create absorbance well object
            Well oWell = new Well();
            oWell.ID = iUidCnt++;
            oWell.Auto = false;

            // create absorbance measurement object
            MeasurementReading oReading = new MeasurementReading();
            oReading.ID = iUidCnt++;
            oReading.RefName = "";
            oReading.BeamDiameter = m_iBeamDiameter;
            oReading.BeamGridType = BeamGridType.Single;
            oReading.BeamGridSize = 1;
            oReading.BeamEdgeDistance = "auto";

            // measurement reading actions: filters
            foreach (NqValue eValue in this.m_oFilterDict.Keys)
            {
                // Skips keys holding the placeholder FindFilter returns for wavelength 0, so a
                // sample without a second wavelength gets no reading for it.
                if (!(this.m_oFilterDict[eValue].Name == Resources.NqFilterNameNone))
                {
                    ReadingLabel oFilter = new ReadingLabel();
                    oFilter.ID = iUidCnt++;
                    oFilter.Name = eValue.ToString();
                    oFilter.ScanType = ScanMode.Single;
                    oFilter.RefID = 0;

                    // filter reading settings
                    ReadingSettings oSettings = new ReadingSettings();
                    oSettings.Number = 25;
                    oSettings.Rate = m_objRateRange[0]; // lower scan rate

                    // filter reading timing
                    ReadingTime oTime = new ReadingTime();
                    oTime.IntegrationTime = 0;
                    oTime.LagTime = 0;
                    oTime.ReadDelay = 0;
                    oTime.Flash = 0;
                    oTime.Dark = 0;

                    // filter reading setup
                    ReadingFilter oFilterData = new ReadingFilter();
                    oFilterData.ID = 0;
                    oFilterData.Type = m_oFilterDict[eValue].Type;
                    oFilterData.Wavelength = m_oFilterDict[eValue].Wavelength.ToString();
                    oFilterData.Bandwidth = m_oFilterDict[eValue].Bandwidth.ToString();
                    oFilterData.Attenuation = m_oFilterDict[eValue].Attenuation.ToString();
                    oFilterData.Usage = m_oFilterDict[eValue].Usage;

                    oFilter.Settings = oSettings;
                    oFilter.Timing = oTime;
                    oFilter.ExFilter = oFilterData;

                    oReading.Actions.Add(oFilter);
                }

            }

            // add the composite actions
            oWell.Actions.Add(oReading);
            oMeasurement.Actions.Add(oWell);
            oWellSelection.Actions.Add(oMeasurement);
            oPlate.Actions.Add(oWellSelection);
            oCycle.Actions.Add(oPlate);

            return new ObjectDescriptor(oCycle);
        }

        protected virtual void FillMyNqConfigs(NqConfig[] myList)
        {
            // Standard configs and all other non-Sample types are skipped. Each Sample config is
            // merged into the settings list and made current, so the last one wins and each
            // assignment rewrites ApplConfig and fires StripeChanged.
            foreach (NqConfig currConf in myList)
            {
                if (currConf.Type == NqConfigType.Standard)
                    continue;
                if (currConf.Type == NqConfigType.Sample)
                {
                    MergeWithExistingConfigs(currConf, XFluorSettings.NqSampleConfigs);
                    CurrentSample = currConf;
                }
            }
        }

        protected void MergeWithExistingConfigs(NqConfig conf, List<NqConfig> list)
        {
            // Matching uses NqConfig's own equality. When the stored and incoming configs differ
            // in any part's Absorbtion or Wavelength, the incoming config is renamed by appending
            // "_" and the user name and added as a separate entry with a warning. Identical
            // configs add nothing.
            if (list.Contains(conf))
            {
                int myindex = list.IndexOf(conf);
                bool bIsEqual = true;
                foreach (NqValue part in list[myindex].Keys)
                {
                    if (list[myindex][part].Absorbtion == conf[part].Absorbtion &&
                        list[myindex][part].Wavelength == conf[part].Wavelength)
                        continue;
                    bIsEqual = false;
                    break;
                }
                if (!bIsEqual)
                {
                    // The rename changes the caller's object, so FillMyNqConfigs makes the renamed
                    // config current.
                    string stemp = conf.Name;
                    conf.Name = conf.Name + "_" + System.Environment.UserName;
                    list.Add(conf);
                    string msg = string.Format(Resources.NqMsgBxConfMergeInfo, stemp, conf.Name);

                    MessageBox.Show(msg, Resources.MsgBoxCaptionWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                // A config not yet known is announced, then appended to the shared settings list.
                string msg = string.Format(Resources.NqMsgBxConfAddedInfo, conf.Name);

                MessageBox.Show(msg, Resources.MsgBoxCaptionInfo, MessageBoxButtons.OK, MessageBoxIcon.Information);
                list.Add(conf);
            }
        }

        protected internal virtual void FillFilterDict()
        {
            // Keys are copied to an array first because writing values through the indexer while
            // enumerating Keys can invalidate the enumerator.
            NqValue[] keys = new NqValue[m_oFilterDict.Count];
            m_oFilterDict.Keys.CopyTo(keys, 0);
            foreach (NqValue myNqVal in keys)
                m_oFilterDict[myNqVal] = FindFilter(IntegerWavelength(myNqVal));
        }

        /// <summary>
        /// Wavelength 0 yields a "None" placeholder entry; otherwise it returns the
        /// exact-wavelength match with the smallest bandwidth, the first one on ties, or null.
        /// Given 2600/90 and 2600/50 it returns the 50 entry.
        /// </summary>
        protected XFluorFilterEntry FindFilter(int iWavelength)
        {
            if (iWavelength == 0)
                return new XFluorFilterEntry(Resources.NqFilterNameNone);

            XFluorFilterEntry oEntry = null;
            foreach (XFluorFilterEntry oIt in m_oAvailableFiters)
            {
                if (oIt.Wavelength == iWavelength)
                {
                    if (oEntry == null || oEntry.Bandwidth > oIt.Bandwidth)
                        oEntry = oIt;
                }
            }

            return oEntry;
        }

        protected override void ValidateStripe()
        {
            // Each check adds its own error or warning, so several can apply at once.
            if (State == NqMeasurementState.Blanking)
                base.SetStripeError(new StripeError(StripesState.Warning, Resources.ACT_NqStripeNoBlank));

            if (XFluorSettings.ResultPresentationSettings.GeneralDestination == ResultPresentationSettings.ResultDestination.XLSWithTemplate)
                base.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_NqStripeXlsTemplate));

            if (CurrentSample.Type == NqConfigType.Unknown)
                base.SetStripeError(new StripeError(StripesState.Warning, Resources.WNG_NqNoSampleConfig));

            // MissingFilters also refreshes the filter map, so validation always checks the
            // current sample's wavelengths. Missing filters are reported only for a known sample,
            // for example 2800/10 = 280 in the message for Abs2.
            NqValue[] nqValues = MissingFilters();
            string sMessage = string.Empty;
            if (CurrentSample.Type != NqConfigType.Unknown)
            {
                foreach (NqValue thisValue in nqValues)
                {
                    switch (thisValue)
                    {
                        case NqValue.Abs1:
                            sMessage = string.Format(Resources.ERR_NqStripeFilterMissing4,
                            Resources.NqValueAbs1,
                                IntegerWavelength(NqValue.Abs1) / 10);
                            break;
                        case NqValue.Abs2:
                            sMessage = string.Format(Resources.ERR_NqStripeFilterMissing4,
                                Resources.NqValueAbs2,
                                IntegerWavelength(NqValue.Abs2) / 10);
                            break;
                        case NqValue.Blank:
                            sMessage = string.Format(Resources.ERR_NqStripeFilterMissingRef, IntegerWavelength(NqValue.Blank) / 10);
                            break;
                        default:
                            break;
                    }
                    if(sMessage!=string.Empty)
                        base.SetStripeError(new StripeError(StripesState.Error, sMessage));
                    sMessage=string.Empty;
                }
            }
        }

        #endregion

        #region Private/internal implementation

        internal NqValue[] MissingFilters()
        {
            List<NqValue> missing = new List<NqValue>();
            // Refills the map first so the result reflects the current sample and the available
            // filters.
            FillFilterDict();
            foreach (NqValue key in m_oFilterDict.Keys)
            {
                if (m_oFilterDict[key] == null)
                    missing.Add(key);
            }
            return missing.ToArray();
        }

        /// <summary>
        /// Reads Wavelength from every map entry, so it expects no missing filters. It snapshots
        /// the wavelengths, builds the cycle document and subscribes SetFinishedBlanking so the
        /// result reports back to this tab.
        /// </summary>
        public NqBlankingResult GetNqBlankingResult()
        {
            Dictionary<NqValue, int> wavelengths = new Dictionary<NqValue, int>();

            foreach (NqValue eValue in this.m_oFilterDict.Keys)
                wavelengths.Add(eValue, m_oFilterDict[eValue].Wavelength);

            ObjectDescriptor data = GetFileData();
            NqBlankingResult NqBlankingResult = new NqBlankingResult(SimplePlate, wavelengths, (Garlario.At.DocumentManagement.Reader.MeasurementManualCycle)data.Root);
            NqBlankingResult.OnFinishedBlanking += SetFinishedBlanking;

            return NqBlankingResult;
        }

        /// <summary>
        /// Removes the result that XFluorSettings.CurrentBlanking selects from the list adopted
        /// through BlankingListWasKnown, then forces Blanking state and refreshes the stripe.
        /// </summary>
        internal void ResetBlanking()
        {
            NqBlankingResult oNqBlankingResult = m_oBlankingList.Find(XFluorSettings.CurrentBlanking);
            if (oNqBlankingResult != null)
            {
                m_oBlankingList.Remove(oNqBlankingResult);
            }
            m_eState = NqMeasurementState.Blanking;
            base.Stripe.UpdateData();
        }

        /// <summary>
        /// Adopts the caller's list on the first call only and returns false; later calls keep the
        /// existing list and return true. The list is shared by reference, so changes here show in
        /// the caller's list.
        /// </summary>
        public bool BlankingListWasKnown(List<NqBlankingResult> NqBlankingResults)
        {
            if (m_oBlankingList == null)
            {
                m_oBlankingList = NqBlankingResults;
                return false;
            }
            return true;
        }

        public void SetFinishedBlanking(NqBlankingResult nqBlankingResult)
        {
            // An unfinished result only resets the state. A finished one replaces any equal entry
            // and is moved to the list end, and the state becomes Measuring only when the current
            // blanking result is Ok.
            if (!nqBlankingResult.Finished)
                m_eState = NqMeasurementState.Blanking;
            else
            {
                int iCurr = m_oBlankingList.IndexOf(nqBlankingResult);
                if (iCurr != -1)
                    m_oBlankingList.RemoveAt(iCurr);
                m_oBlankingList.Add(nqBlankingResult);
                m_eState = IsBlankingValid() ? NqMeasurementState.Measuring : NqMeasurementState.Blanking;
            }
            if (OnFinishedBlanking.Target is Control)
            {
                Control oTargetControl = OnFinishedBlanking.Target as Control;
                // Invoke runs the handler on the control's UI thread; any exception it throws is
                // swallowed.
                try
                {
                    oTargetControl.Invoke(OnFinishedBlanking);
                }
                catch (Exception) { }
            }
            else
                OnFinishedBlanking();
        }

        /// <summary>
        /// False when no blanking list exists yet or no entry matches
        /// XFluorSettings.CurrentBlanking.
        /// </summary>
        protected bool IsBlankingValid()
        {
            if (this.CurrentBlankingResult == null)
                return false;
            return this.CurrentBlankingResult.Ok;
        }

        /// <summary>
        /// Recomputes the state from the current blanking result without changing the list.
        /// </summary>
        protected internal void SetMyState()
        {
            m_eState = IsBlankingValid() ? NqMeasurementState.Measuring : NqMeasurementState.Blanking;
        }

        protected internal void FireOnNqBlanking()
        {
            Device.TriggerEvent(XFluorDeviceEvent.OnNqBlanking, this, false);
        }

        private bool DefaultSample(NqConfig config)
        {
            // Exact, case-sensitive match used as the Find predicate in InitDefaultData.
            return config.Name.Equals("dsDNA");
        }

        internal void CheckBlankingResultsForNewDefinitions(NqConfig[] changeList)
        {
            if (m_oBlankingList == null || m_oBlankingList.Count < 1)
                return;

            // Iterates over a copy because results are removed from m_oBlankingList inside the
            // loop.
            List<NqBlankingResult> removelist = new List<NqBlankingResult>(m_oBlankingList);

            foreach (NqBlankingResult result in removelist)
            {
                foreach (NqConfig candidate in changeList)
                {
                    int index = Array.IndexOf(result.NqKey.Configs, candidate);
                    if (index != -1)
                    {
                        // The first part whose Absorbtion or Wavelength differs from the changed
                        // config drops the result, so blanking made with outdated definitions has
                        // to be repeated.
                        foreach (NqValue part in result.NqKey.Configs[index].Keys)
                        {
                            if (candidate[part].Absorbtion == result.NqKey.Configs[index][part].Absorbtion &&
                                candidate[part].Wavelength == result.NqKey.Configs[index][part].Wavelength)
                                continue;

                            if (m_oBlankingList.Contains(result))
                            {
                                m_oBlankingList.Remove(result);
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Private/internal Data

        /// <summary>
        /// Used as the stripe key and group in the constructor.
        /// </summary>
        public const String DefGroupKey = "grpNanoQnt";
        public const String DefStripeKey = "idQuantifyNucleicAcid";

        private List<NqConfig> m_oSampleList = new List<NqConfig>();
        /// <summary>
        /// Rebuilt by InitDefaultData and searched by FindFilter.
        /// </summary>
        protected List<XFluorFilterEntry> m_oAvailableFiters = new List<XFluorFilterEntry>();

        private Dictionary<NqValue, XFluorFilterEntry> m_oFilterDict = new Dictionary<NqValue, XFluorFilterEntry>();
        protected NqConfig m_oCurrentSample;

        /// <summary>
        /// Null until BlankingListWasKnown adopts the caller's list.
        /// </summary>
        private List<NqBlankingResult> m_oBlankingList;
        private NqMeasurementState m_eState;

        private SimplePlate m_oSimplePlate = null;

        private int m_iBeamDiameter;

        /// <summary>
        /// Reference wavelengths for filter-based and monochromator-based instruments;
        /// InitDefaultData copies one into m_iRefWavelength.
        /// </summary>
        protected int m_iRefFilterF = XFluorSettings.NqRefFilterF;
        protected int m_iRefFilterM = XFluorSettings.NqRefFilterM;
        /// <summary>
        /// Filters SampleList, guards Restore and supplies the Blank wavelength.
        /// </summary>
        protected int m_iRefWavelength;

        protected NqType m_eType;

        private NumRange m_objRateRange;

        /// <summary>
        /// Null before a list is adopted or when no entry matches XFluorSettings.CurrentBlanking.
        /// </summary>
        internal NqBlankingResult CurrentBlankingResult
        {
            get
            {
                if (m_oBlankingList != null)
                    return m_oBlankingList.Find(XFluorSettings.CurrentBlanking);
                
                return null;
            }
        }

        protected internal string m_sMarkerNone = NqBlankingResult.sMarkerNone;

        #endregion

        
    }
}
