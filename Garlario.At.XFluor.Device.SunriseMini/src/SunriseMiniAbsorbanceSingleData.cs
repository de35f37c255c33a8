/*
 * Holds the settings of one fixed-wavelength absorbance step in a reader script: a measurement
 * filter, an optional reference filter, a read count and a delay between reads. It also turns
 * these settings into the XML reading tree and reads them back. InitStripeDefs fills Filters from
 * the device's absorbance definition, and InitDefaultData then selects the first filter for both
 * wavelengths. Property setters record undo state before a change and report it afterwards, while
 * the binary and XML restore paths write the fields directly. The delay is stored multiplied by
 * 1000 relative to the value the property exposes, and the XML reading time carries that stored
 * value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Resources;
using System.Runtime.Serialization;
using System.ComponentModel;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.XFluor.Device.SunriseMini
{
    /// <summary>
    /// Binary serialisation uses the ISerializable pair below. The streaming constructor and
    /// GetObjectData both defer to the Garlario overrides, which chain to the base class before
    /// handling this class's own fields.
    /// </summary>
    [Serializable]
    public class SunriseMiniAbsorbanceSingleData : SunriseMiniBaseMeasurementData, ISerializable
    {
        #region Constants
        /// <summary>
        /// Key under which this stripe kind is found in the stripe list. The validation and the XML
        /// export search neighbouring stripes by this key to reach other absorbance steps in the
        /// same parent.
        /// </summary>
        public const string DefStripeKey = "idAbsorbanceSingle";
        public const string DefGroupKey = "grpMeasure";
        #endregion

        #region Public members
        #region Data members
        /// <summary>
        /// Each of these setters calls UndoHandler before the change and StripeChanged after it, so
        /// a value assigned through a property can be undone. The direct field writes in the
        /// restore paths skip both calls.
        /// </summary>
        public XFluorFilterEntry MeasurementWavelength 
        { 
            get { return m_objMeasurementWavelength;  }
            set
            {
                UndoHandler();
                m_objMeasurementWavelength = value; 
                StripeChanged(); 
            }
        }

        public XFluorFilterEntry ReferenceWavelength 
        { 
            get { return m_objReferenceWavelength;  }
            set
            {
                UndoHandler();
                m_objReferenceWavelength = value; 
                StripeChanged(); 
            }
        }

        /// <summary>
        /// When true, the reference filter is exported as a second well, listed in GetStripeInfo
        /// and checked in ValidateStripe. In that case CheckAbsDWInMultilabel rejects the step if
        /// another absorbance step sits before or after it.
        /// </summary>
        public bool UseReference 
        { 
            get { return m_bUseReference;  }
            set 
            {
                UndoHandler();
                m_bUseReference = value;
                StripeChanged(); 
            }
        }

        public GarlarioDecimal NumberOfReads
        { 
            get { return m_oNumberOfReads; }
            set
            {
                UndoHandler();
                m_oNumberOfReads = value;
                StripeChanged();
            }
        }


        /// <summary>
        /// The getter divides the stored delay by 1000 and the setter multiplies by 1000. For
        /// example, setting 5 stores 5000, and reading the property back gives 5.
        /// </summary>
        public GarlarioDecimal TimeBetweenReads 
        { 
            get { return (GarlarioDecimal)((decimal)m_oTimeBetweenReads / 1000); }
            set 
            {
                UndoHandler();
                // An invalid value leaves the stored number untouched and only copies the invalid
                // flag, so the last valid delay remains underneath.
                if (value.IsValid)
                {
                    m_oTimeBetweenReads.IntValue = value.IntValue * 1000;
                }
                else
                {
                    m_oTimeBetweenReads.IsValid = value.IsValid;
                }
                StripeChanged(); 
            }
        }


        private XFluorFilterEntry m_objMeasurementWavelength = new XFluorFilterEntry();
        private XFluorFilterEntry m_objReferenceWavelength = new XFluorFilterEntry();
        /// <summary>
        /// Both fields start from the SunriseMiniDefaults absorbance values. The delay default goes
        /// into the stored field, so it is read in the scaled unit, not in the unit the property
        /// exposes.
        /// </summary>
        private GarlarioDecimal      m_oNumberOfReads           = new GarlarioDecimal(SunriseMiniDefaults.Abs.NumbersOfReads);
        private GarlarioDecimal      m_oTimeBetweenReads        = new GarlarioDecimal(SunriseMiniDefaults.Abs.TimeBetweenReads);



        public string Label
        {
            get { return m_strLabel; }
            set 
            {
                UndoHandler();
                m_strLabel = value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Builds a new one-item list holding the current label on every read, so changing the
        /// returned list does not change the stripe.
        /// </summary>
        public override List<string> Labels
        {
            get
            {
                List<string> objList = new List<string>();
                objList.Add(m_strLabel);
                return objList;
            }
        }

        private string m_strLabel = "";


        /// <summary>
        /// Empty until InitStripeDefs loads the ABS filters from the device definition.
        /// ValidateStripe reports an error if the list is still empty.
        /// </summary>
        public XFluorFilterSet Filters
        {
            get { return m_objFilters;  }
        }

        private string m_strLabelRef = "";
        private XFluorFilterSet m_objFilters = new XFluorFilterSet();
        #endregion

        /// <summary>
        /// Both ranges stay null until InitStripeDefs finds the matching entries in the device
        /// definition.
        /// </summary>
        public NumRange NumberOfReadsRange
        {
            get { return m_objNumberOfReadsRange; }
        }

        public NumRange TimeBetweenReadsRange
        {
            get { return m_objTimeBetweenReadsRange; }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Sets the fixed metadata for this stripe kind and marks it both as an action stripe and
        /// as a ratio stripe.
        /// </summary>
        public SunriseMiniAbsorbanceSingleData()
        {
            StripeTitle = Properties.Resources.StripNameAbsFixed;
            StripeKey = DefStripeKey;
            StripeGroup = DefGroupKey;
            StripeImage = Properties.Resources.iconStripeAbsorbanceSingle.ToBitmap();
            StripeClass = "ABS";
            IsActionStripe = true;
            IsRatioStripe = true;
        }

        /// <summary>
        /// Deserialisierungskonstruktor.
        /// </summary>
        public SunriseMiniAbsorbanceSingleData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Unlike the default constructor, this one sets no title, key or image itself. This
            // class's state comes from the stream through GarlarioSetObjectData.
            GarlarioSetObjectData(objInfo, objContext);
        }

        public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            GarlarioGetObjectData(objInfo, objContext);
        }

        /// <summary>
        /// Each filter entry is flattened into five values: name, usage, wavelength, bandwidth and
        /// attenuation. Both decimals are written as plain decimal.
        /// </summary>
        protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Write XFluorStripe object data
            base.GarlarioGetObjectData(objInfo, objContext);

            // These key names must match the reads in GarlarioSetObjectData, or stored scripts will
            // fail to load.
            objInfo.AddValue("MeasurementName"      , m_objMeasurementWavelength.Name);
            objInfo.AddValue("MeasurementUsage"     , m_objMeasurementWavelength.Usage);
            objInfo.AddValue("MeasurementWavelength", m_objMeasurementWavelength.Wavelength);
            objInfo.AddValue("MeasurementBandwidth" , m_objMeasurementWavelength.Bandwidth);
            objInfo.AddValue("MeasurementAttenuation", m_objMeasurementWavelength.Attenuation);

            objInfo.AddValue("ReferenceName"      , m_objReferenceWavelength.Name);
            objInfo.AddValue("ReferenceUsage"     , m_objReferenceWavelength.Usage);
            objInfo.AddValue("ReferenceWavelength", m_objReferenceWavelength.Wavelength);
            objInfo.AddValue("ReferenceBandwidth" , m_objReferenceWavelength.Bandwidth);
            objInfo.AddValue("ReferenceAttenuation", m_objReferenceWavelength.Attenuation);

            objInfo.AddValue("UseReference", m_bUseReference);
            objInfo.AddValue("NumberOfReads", (decimal)m_oNumberOfReads);
            // The delay goes out in its stored, scaled form, not as the value the TimeBetweenReads
            // property returns.
            objInfo.AddValue("TimeBetweenReads", (decimal)m_oTimeBetweenReads);
            objInfo.AddValue("Label"            , m_strLabel);
            // The counter is incremented before it is written, so each serialisation of this
            // object stores a number one higher than the one before. CloneData appends the
            // source's counter to the copied label.
            ++m_iCopyCounter;
            objInfo.AddValue("CopyCounter", m_iCopyCounter);
        }

        /// <summary>
        /// Reads back the keys that GarlarioGetObjectData writes, after the base class has restored
        /// its own part. A missing key makes the SerializationInfo getter throw, so the two methods
        /// must change together.
        /// </summary>
        protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Read XFluorStripe object data
            base.GarlarioSetObjectData(objInfo, objContext);

            string strMeasurementName = objInfo.GetString("MeasurementName");
            string strMeasurementUsage = objInfo.GetString("MeasurementUsage");
            int iMeasurementWavelength = objInfo.GetInt32("MeasurementWavelength");
            int iMeasurementBandwidth = objInfo.GetInt32("MeasurementBandwidth");
            int iMeasurementAttenuation = objInfo.GetInt32("MeasurementAttenuation");

            string strRefernceName = objInfo.GetString("ReferenceName");
            string strRefernceUsage = objInfo.GetString("ReferenceUsage");
            int iRefernceWavelength = objInfo.GetInt32("ReferenceWavelength");
            int iRefernceBandwidth = objInfo.GetInt32("ReferenceBandwidth");
            int iRefernceAttenuation = objInfo.GetInt32("ReferenceAttenuation");

            // Restored entries are rebuilt from name, usage, wavelength, bandwidth and attenuation
            // only, because those are the only filter fields written to the stream.
            m_objMeasurementWavelength = new XFluorFilterEntry(strMeasurementName, strMeasurementUsage, iMeasurementWavelength, iMeasurementBandwidth, iMeasurementAttenuation);
            m_objReferenceWavelength =   new XFluorFilterEntry(strRefernceName   , strRefernceUsage,    iRefernceWavelength   , iRefernceBandwidth   , iRefernceAttenuation);

            m_bUseReference             = objInfo.GetBoolean("UseReference");
            m_oNumberOfReads = (GarlarioDecimal)objInfo.GetDecimal("NumberOfReads");
            // The delay is restored in the same scaled form in which it was written, without
            // passing through the property.
            m_oTimeBetweenReads = (GarlarioDecimal)objInfo.GetDecimal("TimeBetweenReads");
            m_strLabel                  = objInfo.GetString("Label");

            m_iCopyCounter = objInfo.GetInt16("CopyCounter");
        }


        /// <summary>
        /// Initialisierung der Stripe Parametern
        /// </summary>
        protected override void InitStripeData()
        {
            // A null or empty label is replaced by the default label. A label that is already set,
            // such as one restored from a stream, is kept.
            if (string.IsNullOrEmpty(m_strLabel))
            {
                m_strLabel = GetDefaultLabel();
            }

            UpdatePlateDependetValues();
        }

        public override void CleanStripeData()
        {

        }

        protected void UpdatePlateDependetValues()
        {
            // Looks up the idPlate stripe with argument 1; if no plate is found, nothing is
            // refreshed. Only a view of the concrete absorbance stripe type has its control state
            // updated.
            PlateData objPlate = (PlateData)List.GetStripe("idPlate", 1);
            if (objPlate != null)
            {
                SunriseMiniAbsorbanceSingleStripe objStripe = Stripe as SunriseMiniAbsorbanceSingleStripe;
                if (objStripe != null)
                {
                    objStripe.UpdateControlState();
                }
            }
        }

        protected override void StripeNotification(StripeAction eAction, StripeData objData)
        {
            // Base measurement handling runs first. A change to the plate then refreshes the
            // plate-dependent values, and any attached view refreshes its controls.
            MeasurementNotification(eAction, objData);

            if (objData.StripeKey == "idPlate")
            {
                PlateData objPlateData = (PlateData)objData;
                UpdatePlateDependetValues();
            }

            if (Stripe != null)
            {
                Stripe.UpdateControlState();
            }

            // A call that arrives while the flag is set skips the copy. This way, the property
            // setters below cannot start a second round of synchronisation from inside this one.
            if (m_bInSyncMode == false)
            {
                m_bInSyncMode = true;
                // Inside a well, when GroupAppearance is above 1, the read count and the delay are
                // taken from the first matching step in the same parent. The delay passes through
                // the property on both sides, so it is divided by 1000 and multiplied back: a
                // stored 5000 becomes 5 and then 5000 again.
                if (WithinWell && (GroupAppearance > 1))
                {
                    SunriseMiniAbsorbanceSingleData objData1 = (SunriseMiniAbsorbanceSingleData)List.FirstAppearanceInParent(this);
                    if (objData1 != null)
                    {
                        NumberOfReads = objData1.NumberOfReads;
                        TimeBetweenReads = objData1.TimeBetweenReads;
                        if (Stripe != null)
                        {
                            Stripe.UpdateData();
                        }
                    }
                }
                m_bInSyncMode = false;
            }
        }

        /// <summary>
        /// Diese Methode wird nach der Initialisierung der Daten von einem gesamten Skript aufgerufen.
        /// </summary>
        /// <param name="bDefault">Default-Initialisierung wird verwendet, wenn kein korrektes Datenpaket gefunden wurde, oder bei Neuerstellung eines Stripes.</param>
        protected override void InitFinished(bool bDefault)
        {
        }
        #endregion

        #region Private members
        private bool m_bUseReference;
        private NumRange m_objTimeBetweenReadsRange;
        private NumRange m_objNumberOfReadsRange;
        /// <summary>
        /// Only the first entry of this range is used, as the fixed rate that
        /// GetFileReadingSettings writes.
        /// </summary>
        private NumRange m_objRateRange;
        private bool m_bInSyncMode = false;

        /// <summary>
        /// Ini Datei-Auswertung
        /// </summary>
        protected override void InitStripeDefs()
        {
            // init filters
            m_objFilters.Items.Clear();
            // The filter list is cleared just above, so calling this again rebuilds it instead of
            // appending to it. Only the ABS.FIXED entry of the absorbance definitions is
            // consulted.
            GarlarioReaderDefinition objDef = (GarlarioReaderDefinition)Device.Definitions;
            if (objDef.MeasurementAbsorbanceDefCol != null)
            {
                MeasurementAbsorbanceDef objMef =(MeasurementAbsorbanceDef)objDef.MeasurementAbsorbanceDefCol.DefCollection["ABS.FIXED"];
                if (objMef != null)
                {
                    // Range für Time between reads (hier in different format wie im ini)
                    String strRange;
                    if (objMef.TimeDef.Ranges.TryGetValue("READDELAY", out strRange)) {
                        NumRange objRangeInitial = new NumRange(strRange);
                        // The READDELAY range in the definition uses the scaled unit, so its min,
                        // max and step are divided by 1000 to match the property. For example, 0
                        // to 10000 with step 1000 becomes 0 to 10 with step 1. Without a READDELAY
                        // entry, the range keeps its previous value.
                        m_objTimeBetweenReadsRange = new NumRange(objRangeInitial.Min/1000, objRangeInitial.Max/1000, objRangeInitial.Step/1000);
                    }

                    // set the reads range
                    if (objMef.SettingsDef.ReadsPerWellRange != null)
                    {
                        m_objNumberOfReadsRange = new NumRange(objMef.SettingsDef.ReadsPerWellRange);
                    }

                    // set the rate range
                    if (objMef.SettingsDef.RateRange != null)
                    {
                        m_objRateRange = new NumRange(objMef.SettingsDef.RateRange);
                    }

                    // The four EX lists are read as parallel arrays: position i in each describes
                    // one filter. The loop indexes the other three arrays by the position in the
                    // usage list.
                    string[] objWLUsages = ((Range<string>)objMef.FilterDef.GetWavelengthUsage("EX")).ToArray();
                    int[] objWLs = ((Range<int>)objMef.FilterDef.GetWavelengthRange("EX")).ToArray();
                    int[] objBWs = ((Range<int>)objMef.FilterDef.GetBandwidthRange("EX")).ToArray();
                    int[] objAtt = ((Range<int>)objMef.FilterDef.GetAttenuation("EX")).ToArray();

                    for (int i = 0; i < objWLUsages.Length; i++)
                    {
                        // in der Liste sollen alle Filter (in absorbefixen) aufgenommen werden
                        if (objWLUsages[i] == "ABS")
                        {
                            // Only entries whose usage is ABS become selectable filters.
                            // Wavelength and bandwidth are held in tenths of a nanometre, so 4500
                            // and 100 appear as 450 and 10 in the filter name, while the entry
                            // keeps the raw values.
                            string strFilterName = string.Format(Properties.Resources.MaskWavelengthBandwidth,
                                objWLs[i] / 10, objBWs[i] / 10);

                            m_objFilters.Items.Add(new XFluorFilterEntry(strFilterName,
                                objWLUsages[i], objWLs[i], objBWs[i], objAtt[i]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When at least one filter is loaded, the measurement and reference entries are both built
        /// from the first filter. When no filter is loaded, the current entries are left as they
        /// are.
        /// </summary>
        public override void InitDefaultData()
        {
            // Default-Filter wählen
            if (Filters.Items.Count > 0)
            {
                m_objMeasurementWavelength = new XFluorFilterEntry(Filters.Items[0]);
                m_objReferenceWavelength = new XFluorFilterEntry(Filters.Items[0]);
            }
        }

        /// <summary>
        /// Daten des referenzierten Objektes nach this kopieren.
        /// Copying of data from referenced object. 
        /// </summary>
        public override void CloneData(StripeData objReference)
        {
            // Copies through the properties, so each assignment is recorded for undo and reported
            // as a change. The new label is the source label, an underscore, the localised copy
            // text and the source's copy counter; a label A with counter 3 becomes A_, then the
            // copy text, then 3.
            SunriseMiniAbsorbanceSingleData objData = (SunriseMiniAbsorbanceSingleData)objReference;
            MeasurementWavelength = objData.MeasurementWavelength;
            ReferenceWavelength = objData.ReferenceWavelength;
            UseReference = objData.UseReference;
            NumberOfReads = objData.NumberOfReads;
            TimeBetweenReads = objData.TimeBetweenReads;
            Label = objData.Label + "_" + Properties.Resources.Copy + objData.m_iCopyCounter.ToString();
        }

        /// <summary>
        /// Create new view panel for this stripe
        /// </summary>
        /// <returns></returns>
        protected override StripesBar MakeNewStripe()
        {
            return new SunriseMiniAbsorbanceSingleStripe();
        }

        public override List<StripeInfo> GetStripeInfo()
        {
            List<StripeInfo> objList = new List<StripeInfo>();

            // Suitable display of the wavelength/bandwidth. Wavelenghts are discribing in tenth nanometers.
            int iWavelengthShow = m_objMeasurementWavelength.Wavelength / 10;
            // Integer division drops the last digit, so a stored 4055 is shown as 405 nm. The
            // reference row is added only when UseReference is set.
            StripeInfo objInfo = new StripeInfo(Properties.Resources.MeasurementWavelength, iWavelengthShow.ToString(), "nm");
            objList.Add(objInfo);

            if (m_bUseReference == true)
            {
                iWavelengthShow = m_objReferenceWavelength.Wavelength / 10;
                objInfo = new StripeInfo(Properties.Resources.ReferenceWavelength, iWavelengthShow.ToString(), "nm");
                objList.Add(objInfo);
            }

            objInfo = new StripeInfo(Properties.Resources.Label, m_strLabel);
            objList.Add(objInfo);

            return objList;
        }
        #endregion

        #region Validation

        protected override void ValidateMinMaxIndent()
        {
            // need of plate
            PlateData objPlate = (PlateData)List.FindPrevStripe(this, "idPlate");
            if (objPlate != null)
            {
                // The step must be indented at least one level deeper than the nearest plate
                // before it. If no plate is found, MinIndent is left unchanged.
                this.MinIndent = objPlate.Indent + 1;
            }
        }

        /// <summary>
        /// Returns false when this step uses a reference and a stripe of exactly this type is found
        /// before or after it by key. Without a reference, the result is always true.
        /// </summary>
        public bool CheckAbsDWInMultilabel()
        {
            bool AbsDW_OK = true;
            StripeData objNext = List.FindNextStripe(this, DefStripeKey);
            if (objNext != null && objNext.GetType() == typeof(SunriseMiniAbsorbanceSingleData) 
                && this.UseReference == true)
            {
                AbsDW_OK = false;
            }
            StripeData objPrev = List.FindPrevStripe(this, DefStripeKey);
            if (objPrev != null && objPrev.GetType() == typeof(SunriseMiniAbsorbanceSingleData) 
                && this.UseReference == true)
            {
                AbsDW_OK = false;
            }
            return AbsDW_OK;
        }

        /// <summary>
        /// Querprüfung der Stripes.
        /// </summary>
        protected override void ValidateStripe()
        {
            // Time between reads range (in ini in different format)
            GarlarioDecimal objInvers = (GarlarioDecimal)(m_oTimeBetweenReads.IntValue / 1000);
            // The stored delay is divided by 1000 into a new value just above, so its validity
            // flag has to be copied by hand. The range check then compares it with
            // TimeBetweenReadsRange, which InitStripeDefs scaled the same way.
            objInvers.IsValid = m_oTimeBetweenReads.IsValid;
            CheckRange(objInvers, m_objTimeBetweenReadsRange,Properties.Resources.SettleTime, Properties.Resources.Unit_ms);

            // reads per well
            CheckRange(m_oNumberOfReads, m_objNumberOfReadsRange, Properties.Resources.NumberOfReads);

            // The reference filter is checked only while it is in use.
            CheckWavelength(m_objMeasurementWavelength, m_objFilters, Monochromator, Properties.Resources.MeasurementWavelength);

            if (m_bUseReference == true)
            {
                CheckWavelength(m_objReferenceWavelength, m_objFilters, Monochromator, Properties.Resources.ReferenceWavelength);
            }

            // Every rule below is checked in turn and none of them returns early, so each failing
            // rule makes its own call to SetStripeError.
            if (List.FindParentStripe(this, "idPlate") == null)
            {
                SetStripeError(new StripeError(StripesState.StripeError, Properties.Resources.ERR_AbsFixedWithoutPlate));
            }

            if (List.FindParentStripe(this, "idKineticCondition") != null)
            {
                SetStripeError(new StripeError(StripesState.StripeError, Properties.Resources.ERR_MeasurementInKineticCondition));
            }

            if (List.ParentHasOtherRatioStripe(this, "idWell"))
            {
                SetStripeError(new StripeError(StripesState.StripeError, Properties.Resources.ERR_AbsFixedOnlyOneMeasMode));
            }

            if (Filters.Items.Count == 0)
            {
                SetStripeError(new StripeError(StripesState.StripeError, Properties.Resources.ERR_AbsFixedNoFiltersFound));
            }

            // Check maximum number of ratio or multilabel stripes per well
            if (WithinWell)
            {
                // Inside a well, the limit depends on the optics: monochromator devices use
                // MaxRatioStripesMono and filter devices use MaxRatioStripesFilter. Outside a
                // well, the multilabel limit applies instead. An error is raised only when the
                // count exceeds the limit, so a count equal to it passes.
                int iMaxNumber = Monochromator ? XFluorSettings.MaxRatioStripesMono : XFluorSettings.MaxRatioStripesFilter;

                if (List.LabelNumberInParent(this) > iMaxNumber)
                {
                    SetStripeError(new StripeError(StripesState.StripeError, string.Format(Properties.Resources.ERR_TooManyRatioStrips, iMaxNumber)));
                }
            }
            else
            {
                if (List.LabelNumberInParent(this) > XFluorSettings.MaxMultilabelStripes )
                {
                    SetStripeError(new StripeError(StripesState.StripeError, string.Format(Properties.Resources.ERR_TooManyLabels, XFluorSettings.MaxMultilabelStripes)));
                }
            }

            // Check wether ratio and kinetic measurements are in the same loop 
            if (WithinWell)
            {
                // The first ratio stripe in the well and this step must either both lie inside a
                // kinetic cycle or both lie outside one; a mismatch is an error. The check is
                // skipped when there is no well parent or no ratio stripe.
                StripeData objWellStripe = List.FindParentStripe(this, "idWell");
                if (objWellStripe != null)
                {
                    StripeData objRatioStrip = List.FindRatioStripe(objWellStripe);
                    if (objRatioStrip != null)
                    {
                        bool bWithKinetic1 = List.FindParentStripe(objRatioStrip, "idKineticCycle") != null;
                        bool bWithKinetic2 = List.FindParentStripe(this, "idKineticCycle") != null;
                        if (bWithKinetic1 != bWithKinetic2)
                        {
                            SetStripeError(new StripeError(StripesState.StripeError, string.Format(Properties.Resources.ERR_RatioMeasAndKinetic)));
                        }
                    }
                }
            }

            if (IsPlateIn == false)
            {
                SetStripeError(new StripeError(StripesState.StripeError, Properties.Resources.ERR_PlateMovedOut));
            }

            // Single label mode
            if (Device.Capabilities.SingleLabelMode)
            {
                // A duplicate label is an error only on devices that run in single label mode.
                if (LabelUsedInOtherStrip(m_strLabel))
                {
                    SetStripeError(new StripeError(StripesState.StripeError, string.Format(Properties.Resources.ERR_LabelAlreadyUsed, m_strLabel)));
                }
            }

            if (CheckAbsDWInMultilabel() == false)
            {
                SetStripeError(new StripeError(StripesState.StripeError, Properties.Resources.ERR_AbsDW_NotAllowedInMultilabel));
            }

        }
        #endregion Validation

        #region XML-Interface
        /// <summary>
        /// Returns the reference number carried by a reading label: 0 for the measurement and 1 for
        /// the reference, as written by GetFileReadingLabel.
        /// </summary>
        public int RefNumber(ReadingLabel objAction)
        {
            return objAction.RefID;
        }

        /// <summary>
        /// Geneate and return the list of Nodes related with this active strip for Xml-Document.
        /// </summary>
        /// <returns>List of Reading Operation (all Actions)</returns>
        protected override ObjectDescriptor GetFileData()
        {
            // Outside a well, this step writes a full MeasurementAbsorbance node with its own
            // wells and readings. Inside a well, only the first absorbance step in the parent
            // writes a MeasurementReading. Later steps return a descriptor with a null root,
            // because the first step's reading picks up their labels.
            object objList = null;
            object oRoot = null;

            // If it is not within the well -> MeasurementAbsorbance needed
            if (WithinWell == false)
            {
                oRoot = GetFileMeasurementAbsorbance(true, true, out objList);
            }
            // within the well
            else
            {
                // check if we are according to the first ratio in the well
                SunriseMiniAbsorbanceSingleData objPrev = (SunriseMiniAbsorbanceSingleData)List.GetPrevStripeInParent(this, DefStripeKey);
                if (objPrev == null)
                {

                    oRoot = GetFileMeasurementReading(m_objMeasurementWavelength, 0);
                }
            }

            return new ObjectDescriptor(oRoot, objList);
        }

        public override ObjectDescriptor GetFileDataRatioRoot(bool bAutoWell)
        {
            object objList = null;
            // Used when this step is the ratio root. Its wells are written without reading
            // children, and objList returns the last well for the caller to fill.
            object oRoot = GetFileMeasurementAbsorbance(bAutoWell, false, out objList);
            return new ObjectDescriptor(oRoot, objList);
        }

        /// <summary>
        /// Returns only the measurement label for a ratio reading; the reference filter is not
        /// included.
        /// </summary>
        public override ReadingLabel GetFileRatioReadingLabel()
        {
            return GetFileReadingLabel(m_objMeasurementWavelength, 0);
        }

        protected MeasurementAbsorbance GetFileMeasurementAbsorbance(bool bAutoWell, bool bChilds, out object objList)
        {
            // When the reference is in use, a second well with reference number 1 follows the
            // measurement well. Each GetFileWell call overwrites objList, so objList ends up
            // holding that second well.
            MeasurementAbsorbance objMeasureAbs = new MeasurementAbsorbance();
            objMeasureAbs.Name = "ABS";
            objMeasureAbs.Description = "";
            objMeasureAbs.ID = GetNextNodeID(true);

            objMeasureAbs.Actions.Add(GetFileWell(bAutoWell, bChilds, out objList, m_objMeasurementWavelength, 0));
            if (m_bUseReference)
            {
                objMeasureAbs.Actions.Add(GetFileWell(bAutoWell, bChilds, out objList, m_objReferenceWavelength, 1));
            }

            return objMeasureAbs;
        }

        protected Well GetFileWell(bool bAutoWell, bool bChilds, out object objList, XFluorFilterEntry objFilterEntry, int nRefNumber)
        {
            Well objWell = new Well();
            objWell.ID = GetNextNodeID(false);
            // bChilds decides whether the well carries its reading. When it is false, the caller
            // receives the empty well through objList.
            objWell.Auto = bAutoWell;
            if (bChilds)
            {
                objWell.Actions.Add(GetFileMeasurementReading(objFilterEntry, nRefNumber));
            }
            objList = objWell;

            return objWell;
        }

        protected MeasurementReading GetFileMeasurementReading(XFluorFilterEntry objFilterEntry, int nRefNumber)
        {
            MeasurementReading objReading = new MeasurementReading();
            objReading.ID = GetNextNodeID(false);

            // Additional information for kinetic reference measurement
            UpdateKineticReferenceData(objReading);

            // This step's own label comes first. Inside a well, every later absorbance step in the
            // same parent then adds its ratio label to this reading, in list order.
            objReading.Actions.Add(GetFileReadingLabel(objFilterEntry, nRefNumber));

            // Add ratio measurements (reference first) after me
            if (WithinWell)
            {
                SunriseMiniAbsorbanceSingleData objAbs = (SunriseMiniAbsorbanceSingleData)List.GetNextStripeInParent(this, DefStripeKey);
                // The walk ends when GetNextStripeInParent returns null. Each stripe found is cast
                // to this class, so a stripe of another type would make the cast throw.
                while (objAbs != null)
                {
                    objReading.Actions.Add(objAbs.GetFileRatioReadingLabel());
                    objAbs = (SunriseMiniAbsorbanceSingleData)List.GetNextStripeInParent(objAbs, DefStripeKey);
                }
            }

            return objReading;
        }

        protected ReadingLabel GetFileReadingLabel(XFluorFilterEntry objFilterEntry, int nRefNumber)
        {
            ReadingLabel objRreadingLabel = new ReadingLabel();
            // The measurement label draws its ID from the label counter, and the reference label
            // draws from the node counter. A reference label gets a Ref prefix with its number, so
            // label OD with reference number 1 is named Ref1_OD.
            objRreadingLabel.ID = nRefNumber == 0 ? GetNextLabelID(false) : GetNextNodeID(false);
            objRreadingLabel.ScanType = ScanMode.None;
            objRreadingLabel.RefID = nRefNumber;

            if (nRefNumber == 0)
            {
                objRreadingLabel.Name = m_strLabel;
            }
            else
            {
                objRreadingLabel.Name = "Ref" + nRefNumber.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "_" + m_strLabel;
            }

            objRreadingLabel.Settings = GetFileReadingSettings();
            objRreadingLabel.Timing = GetFileReadingTime();
            objRreadingLabel.ExFilter = GetFileReadingFilter(objFilterEntry);

            return objRreadingLabel;
        }

        protected ReadingSettings GetFileReadingSettings()
        {
            ReadingSettings objReadingSettings = new ReadingSettings();
            // Number is the IntValue of the read count. The rate is always the first entry of the
            // rate range from the device definition.
            objReadingSettings.Number = m_oNumberOfReads.IntValue;
            objReadingSettings.Rate = m_objRateRange[0]; // fixed rate
            return objReadingSettings;
        }

        protected ReadingTime GetFileReadingTime()
        {
            ReadingTime objReadingTime = new ReadingTime();
            // The stored, scaled delay is exported as is, so a property value of 5 is written as
            // 5000. SetFileReadingTime reads it back in the same form.
            objReadingTime.ReadDelay = m_oTimeBetweenReads.IntValue;
            return objReadingTime;
        }

        protected ReadingFilter GetFileReadingFilter(XFluorFilterEntry objFilterEntry)
        {
            ReadingFilter objReadingFilter = new ReadingFilter();
            objReadingFilter.ID = GetNextNodeID(false);
            // Wavelength and bandwidth are written in the stored tenths-of-nanometre unit.
            // Monochromator devices always get attenuation 0; on other devices the filter's
            // attenuation is formatted with the invariant culture.
            objReadingFilter.Wavelength = objFilterEntry.Wavelength.ToString();
            objReadingFilter.Bandwidth = objFilterEntry.Bandwidth.ToString();
            objReadingFilter.Usage = objFilterEntry.Usage;

            if (!Monochromator)
            {
                objReadingFilter.Attenuation = objFilterEntry.Attenuation.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            else
            {
                objReadingFilter.Attenuation = "0";
            }

            return objReadingFilter;
        }

        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            // Dispatches on the exact runtime type of the root. A MeasurementReading or
            // ReadingLabel root is treated as well block 1, so it fills the measurement filter,
            // and any other type throws.
            if (objNode.Root.GetType() == typeof(MeasurementAbsorbance))
            {
                SetFileMeasurementAbsorbance((MeasurementAbsorbance)objNode.Root, (XFluorReadingStatus)objStatus);
            }
            else if (objNode.Root.GetType() == typeof(MeasurementReading))
            {
                SetFileMeasurementReading((MeasurementReading)objNode.Root, 1, (XFluorReadingStatus)objStatus);
            }
            else if (objNode.Root.GetType() == typeof(ReadingLabel))
            {
                SetFileReadingLabel((ReadingLabel)objNode.Root, 1, (XFluorReadingStatus)objStatus);
            }
            else
            {
                throw new Exception("Unexpected object in XML-Tree");
            }
        }
        protected void SetFileMeasurementAbsorbance(MeasurementAbsorbance objAbs, XFluorReadingStatus objStatus)
        {
            // Wells are numbered from 1 in file order: the first fills the measurement filter and
            // the second fills the reference filter. Any further well passes a number that
            // SetFileReadingFilter ignores, and an action that is not a Well throws.
            int nNumWellBlock = 1;

            foreach (object objActionNode in objAbs.Actions)
            {
                if (objActionNode.GetType() == typeof(Well))
                {
                    SetFileWell((Well)objActionNode, nNumWellBlock, objStatus);
                    nNumWellBlock++;
                }
                else
                {
                    throw new Exception("Unexpected object in XML-Tree");
                }
            }
        }

        protected void SetFileWell(Well objWell, int nNumWellBlock, XFluorReadingStatus objStatus)
        {
            // Actions other than MeasurementReading are skipped here without error, whereas the
            // other levels throw.
            foreach (object objActionNode in objWell.Actions)
            {
                if (objActionNode.GetType() == typeof(MeasurementReading))
                {
                    SetFileMeasurementReading((MeasurementReading)objActionNode, nNumWellBlock, objStatus);
                }
            }
        }
        protected void SetFileMeasurementReading(MeasurementReading objReading, int nNumWellBlock, XFluorReadingStatus objStatus)
        {
            // Only ReadingTime and ReadingLabel children are accepted, and anything else throws.
            // The well block number is passed down so that the label's filter lands in the right
            // entry.
            foreach (object objActionNode in objReading.Actions)
            {
                if (objActionNode.GetType() == typeof(ReadingTime))
                {
                    SetFileReadingTime((ReadingTime)objActionNode);
                }
                else if (objActionNode.GetType() == typeof(ReadingLabel))
                {
                    SetFileReadingLabel((ReadingLabel)objActionNode, nNumWellBlock, objStatus);
                }
                else
                {
                    throw new Exception("Unexpected object in XML-Tree");
                }
            }
        }
        protected void SetFileReadingLabel(ReadingLabel objReadingLabel, int nNumWellBlock, XFluorReadingStatus objStatus)
        {
            // RefID 0 sets the main label, and any other value goes to the reference label field.
            // Filter, timing and settings are each applied only when present, so a label without
            // them leaves those values as they were.
            if (objReadingLabel.RefID == 0)
            {
                m_strLabel = objReadingLabel.Name;
            }
            else
            {
                m_strLabelRef = objReadingLabel.Name;
            }

            if (objReadingLabel.ExFilter != null)
            {
                SetFileReadingFilter(objReadingLabel.ExFilter, nNumWellBlock);
            }
            
            if (objReadingLabel.Timing != null)
            {
                SetFileReadingTime(objReadingLabel.Timing);
            }

            if (objReadingLabel.Settings != null)
            {
                SetFileReadingSettings(objReadingLabel.Settings);
            }
        }

        /// <summary>
        /// Set reference label
        /// </summary>
        /// <param name="objReadingLabel"></param>
        public override void SetReferenceLabel(ReadingLabel objReadingLabel)
        {
            // The reference number is shifted by one to form a block number. RefID 1 therefore
            // maps to block 2 and fills the reference filter, while RefID 0 would overwrite the
            // measurement filter.
            m_strLabelRef = objReadingLabel.Name;
            if (objReadingLabel.ExFilter != null)
            {
                SetFileReadingFilter(objReadingLabel.ExFilter, objReadingLabel.RefID + 1);
            }
        }

        protected void SetFileReadingFilter(ReadingFilter objFilter, int nNumWellBlock)
        {
            // Blocks 1 and 2 build a new entry from the parsed strings, and int.Parse throws on
            // text that is not a number. Any other block number is ignored.
            switch (nNumWellBlock)
            {
                case 1:
                    m_objMeasurementWavelength = new XFluorFilterEntry();
                    m_objMeasurementWavelength.Wavelength = int.Parse(objFilter.Wavelength);
                    m_objMeasurementWavelength.Bandwidth = int.Parse(objFilter.Bandwidth);
                    m_objMeasurementWavelength.Attenuation = int.Parse(objFilter.Attenuation);
                    m_objMeasurementWavelength.Usage = objFilter.Usage;
                    m_objMeasurementWavelength.Name = ""; // Read later from Filters list
                    break;

                case 2:
                    m_objReferenceWavelength = new XFluorFilterEntry();
                    m_objReferenceWavelength.Wavelength = int.Parse(objFilter.Wavelength);
                    m_objReferenceWavelength.Bandwidth = int.Parse(objFilter.Bandwidth);
                    m_objReferenceWavelength.Attenuation = int.Parse(objFilter.Attenuation);
                    m_objReferenceWavelength.Usage = objFilter.Usage;
                    m_objReferenceWavelength.Name = ""; // Read later from Filters list
                    // Reading a second block switches the reference on through the property, so
                    // this line runs UndoHandler and StripeChanged, unlike the field writes around
                    // it. Block 1 leaves UseReference untouched.
                    UseReference = true;
                    break;
            }
        }

        protected void SetFileReadingTime(ReadingTime objReadingTime)
        {
            // Writes the stored value directly, without the multiply-by-1000 step of the property,
            // because the file holds the scaled delay. No undo entry is recorded.
            m_oTimeBetweenReads.IntValue = objReadingTime.ReadDelay;
        }

        protected void SetFileReadingSettings(ReadingSettings objSettings)
        {
            // Replaces the read count directly, bypassing undo and change notification.
            m_oNumberOfReads = (GarlarioDecimal)(decimal)objSettings.Number;
        }
        #endregion
    }
}
