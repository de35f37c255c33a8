/*
 * Answers read-only questions about a measurement script held in a GarlarioFile: its first plate
 * definition, barcode tag, plate range, wavelength count and kinetic settings, and whether it
 * holds cuvette, injection, plate-cover or kinetic actions. Each public static entry first checks
 * that DocumentContent is a GarlarioMeasurement and otherwise returns null, false or zero. The
 * "first" lookups then walk the action tree depth-first in document order, recursing into any
 * entry that is an IItemList. The presence checks hand the root's Actions list to
 * GarlarioFileHelper.CountType instead. The public constructor stores one file for the two
 * instance shortcuts.
 */
using System;
using System.Collections;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;

namespace Garlario.At.Measurement
{
    /// <summary>
    /// Read-only queries over a measurement script; the static forms take the file directly and
    /// return null, false or zero when its content is not an GarlarioMeasurement.
    /// </summary>
    public class ReaderDocumentInfo
    {
        private ReaderDocumentInfo() {
        }

        /// <summary>
        /// Stores the file that the instance forms of GetFirstPlateDefinition and
        /// GetFirstBarcodeReadingTag read; every other query is static only.
        /// </summary>
        public ReaderDocumentInfo(GarlarioFile oGarlarioFile) {
            m_oGarlarioFile = oGarlarioFile;
        }

        public GarlarioPlateDefinition GetFirstPlateDefinition() {
            return GetFirstPlateDefinition(m_oGarlarioFile);
        }

        /// <summary>
        /// oGarlarioFile must not be null, because DocumentContent is read before any check;
        /// content of another type gives null. The root measurement is itself an IItemList and is
        /// passed straight to the tree walk.
        /// </summary>
        static public GarlarioPlateDefinition GetFirstPlateDefinition(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return FindPlateDef(oRoot);
            }
            return null;
        }

        /// <summary>
        /// Unlike the plate and barcode lookups, the presence checks pass the root's Actions list
        /// to GarlarioFileHelper.CountType rather than walking the tree here.
        /// </summary>
        static public Boolean HasCuvetteMeasurement(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return hasCuvetteMeasurement(oRoot.Actions);
            }
            return false;
        }

        static public Boolean HasInjectionAction(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return hasInjectionAction(oRoot.Actions);
            }
            return false;
        }

        static public Boolean HasPlateCover(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return hasPlateCover(oRoot.Actions);
            }
            return false;
        }

        /// <summary>
        /// No content check is needed here, because GetFirstPlateDefinition already returns null
        /// for non-measurement content, and that null becomes false.
        /// </summary>
        static public Boolean HasPlateCorrectDimension(GarlarioFile oGarlarioFile, NumRange rangeMueM) {
            return hasPlateCorrectDimension(oGarlarioFile, rangeMueM);
        }

        /// <summary>
        /// Depth-first search; the first CyclePlate found, directly or in a sub-node, ends the loop.
        /// </summary>
        static private GarlarioPlateDefinition FindPlateDef(IItemList iActions) {
            GarlarioPlateDefinition oPlateDef = null;
            foreach(Object oEntry in iActions.Actions) {
                // The comparison is on the exact runtime type, so a subclass of CyclePlate is not
                // matched here. It is only searched if it is an IItemList.
                if(oEntry.GetType().Equals(typeof(DocumentManagement.CyclePlate))) {
                    CyclePlate oCyclePlate = (CyclePlate)oEntry;
                    //Is there new style PlateDefinition section?
                    if(oCyclePlate.PlateDefinition != null) {
                        //Clone it
                        GarlarioFile oGarlarioFile = new GarlarioFile();
                        // An embedded PlateDefinition is copied by saving it as XML and loading
                        // the saved path back, so the caller gets the reloaded object rather than
                        // the one held by the CyclePlate.
                        oGarlarioFile.DocumentContent = oCyclePlate.PlateDefinition;
                        String sFilepath = FileHandling.SaveXml(oGarlarioFile);
                        oGarlarioFile.DocumentContent = null;
                        // If the reloaded content is not a GarlarioPlateDefinition, the as-cast
                        // yields null.
                        oGarlarioFile = (GarlarioFile)FileHandling.LoadXml(sFilepath);
                        oPlateDef = oGarlarioFile.DocumentContent as GarlarioPlateDefinition;
                    }
                    else {
                        FileHandling oFileHandling = new FileHandling();
                        String sPlateName = oCyclePlate.PlateName;
                        // Without an embedded section, the definition is looked up by name: a
                        // PlateName of P resolves to P.pdfx inside the plate-definition folder.
                        String sPlateDef = System.IO.Path.Combine(oFileHandling.PlateDefinitionFolder, sPlateName + ".pdfx");
                        oPlateDef = FileHandling.LoadPlateDefinition(sPlateDef);
                    }
                    // The first CyclePlate ends this level's loop even when its definition came
                    // back null. A recursive caller then carries on with its own later siblings.
                    break;
                }
                //Logical node?
                else {
                    IItemList iSubNode = oEntry as IItemList;
                    if(iSubNode != null) {
                        // A sub-node's result stops the search only when it is non-null; otherwise
                        // the loop moves on to the next entry.
                        oPlateDef = FindPlateDef(iSubNode);
                        if(oPlateDef != null) {
                            break;
                        }
                    }
                }
            }
            return oPlateDef;
        }

        static private Boolean hasCuvetteMeasurement(IList iActions) {
            ArrayList arrSearch1stLevelOnly = new ArrayList();
            // The searched type is taken from a fresh instance. Only the count is used afterwards;
            // the list passed by ref is not read.
            int nCount = GarlarioFileHelper.CountType(new CycleCuvette().GetType(), iActions, ref arrSearch1stLevelOnly);
            return (nCount > 0);
        }

        static private Boolean hasInjectionAction(IList iActions) {
            ArrayList arrSearch1stLevelOnly = new ArrayList();
            int nCount = GarlarioFileHelper.CountType(new Injection().GetType(), iActions, ref arrSearch1stLevelOnly);
            return (nCount > 0);
        }

        static private Boolean hasPlateCover(IList iActions) {
            ArrayList arrSearch1stLevelOnly = new ArrayList();
            int nCount = GarlarioFileHelper.CountType(new CyclePlate().GetType(), iActions, ref arrSearch1stLevelOnly);
            if(nCount > 0) {
                // When the count is positive, the list passed to CountType is expected to hold the
                // found CyclePlate first. Its PlateWithCover flag decides the result, and a first
                // entry of any other type gives false.
                CyclePlate oCyclePlate = arrSearch1stLevelOnly[0] as CyclePlate;
                if(oCyclePlate != null) {
                    return oCyclePlate.PlateWithCover;
                }
            }
            return false;
        }

        static private Boolean hasPlateCorrectDimension(GarlarioFile oGarlarioFile, NumRange rangeMueM) {
            // A missing plate definition gives false, whether the content is not a measurement or
            // no CyclePlate was found.
            GarlarioPlateDefinition def = GetFirstPlateDefinition(oGarlarioFile);
            if (def != null)
            {
                // Only the base rectangle's Height is compared, and the range is inclusive at both
                // ends: with Min 10000 and Max 15000, a height of 15000 passes and 15001 fails.
                if (def.RectangleBaseDimensions.Height < rangeMueM.Min)
                    return false;
                if (def.RectangleBaseDimensions.Height > rangeMueM.Max)
                    return false;
                return true;
            }
            return false;
        }

        public String GetFirstBarcodeReadingTag() {
            return GetFirstBarcodeReadingTag(m_oGarlarioFile);
        }
        static public String GetFirstBarcodeReadingTag(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return GetFirstBarcodeReadingTag(oRoot);
            }
            return null;
        }

        /// <summary>
        /// Searches sub-nodes in order and returns the first Barcode found, including barcodes in
        /// later siblings.
        /// </summary>
        static private String GetFirstBarcodeReadingTag(IItemList iActions) {
            foreach(Object oEntry in iActions.Actions) {
                if(oEntry.GetType().Equals(typeof(DocumentManagement.Barcode))) {
                    Barcode oBarcode = (Barcode)oEntry;
                    // Returns at once, even when ReadingFrom is null. A recursive caller treats
                    // that null as not found and resumes with its later siblings.
                    return oBarcode.ReadingFrom;
                }
                //Logical node?
                else {
                    IItemList iSubNode = oEntry as Garlario.At.DocumentManagement.IItemList;
                    if(iSubNode != null) {
                        String sTag = GetFirstBarcodeReadingTag(iSubNode); //Search in subnodes
                        if(sTag != null) {
                            return sTag;
                        }
                    }
                }
            }
            return null;
        }

        static public Boolean IsKinetic(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return IsKinetic(oRoot.Actions);
            }
            return false;
        }

        static private Boolean IsKinetic(IList iActions) {
            ArrayList arrSearch1stLevelOnly = new ArrayList();
            // Both counts reuse one list. The result is true when either kinetic type is counted
            // at least once.
            int nCount = GarlarioFileHelper.CountType(new DocumentManagement.Reader.MeasurementKinetic().GetType(), iActions, ref arrSearch1stLevelOnly);
            int nCount2 = GarlarioFileHelper.CountType(new DocumentManagement.Reader.MeasurementWellKinetic().GetType(), iActions, ref arrSearch1stLevelOnly);
            return nCount > 0 || nCount2 > 0;
        }

        /// <summary>
        /// Returns only the number of loops and discards the interval and duration outputs. A
        /// kinetic set to use a duration reports 0 here.
        /// </summary>
        static public Int32 GetFirstKineticRuns(GarlarioFile oGarlarioFile)
        {
            if (oGarlarioFile.DocumentContent is GarlarioMeasurement)
            {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                int nNumberOfRuns = 0;
                TimeSpan oTimeSpan = new TimeSpan();
                TimeSpan oDuration = new TimeSpan();
                GetFirstKineticRuns(oRoot, out nNumberOfRuns, out oTimeSpan, out oDuration);
                return nNumberOfRuns;
            }
            return 0;
        }

        static public void GetFirstKineticParams(GarlarioFile oGarlarioFile, out Int32 nNumberOfRuns, out TimeSpan oTimeSpan, out TimeSpan oDuration)
        {
            // Outputs are zeroed first, so a non-measurement file gives 0 runs and zero spans.
            nNumberOfRuns = 0;
            oTimeSpan = new TimeSpan();
            oDuration = new TimeSpan();
            if (oGarlarioFile.DocumentContent is GarlarioMeasurement)
            {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                GetFirstKineticRuns(oRoot, out nNumberOfRuns, out oTimeSpan, out oDuration);
            }
        }

        static private void GetFirstKineticRuns(IItemList iActions, out Int32 nNumberOfRuns, out TimeSpan oTimeSpan, out TimeSpan oDuration)
        {
            nNumberOfRuns = 0;
            oTimeSpan = new TimeSpan();
            oDuration = new TimeSpan();
            foreach (Object oEntry in iActions.Actions)
            {
                // Either kinetic type matches by exact type. The MeasurementKinetic cast is tried
                // first, and the entry is read as MeasurementWellKinetic only if that cast fails.
                if ((oEntry.GetType().Equals(typeof(DocumentManagement.Reader.MeasurementKinetic))) || (oEntry.GetType().Equals(typeof(DocumentManagement.Reader.MeasurementWellKinetic))))
                {
                    {
                        DocumentManagement.Reader.MeasurementKinetic oKinechLuminescence = oEntry as DocumentManagement.Reader.MeasurementKinetic;
                        if (oKinechLuminescence != null)
                        {
                            nNumberOfRuns = oKinechLuminescence.NrOfLoops;
                            // UseDuration replaces the loop count with the duration. NrOfLoops 10
                            // with UseDuration set yields 0 runs plus the Duration; without it,
                            // the result is 10 runs and a zero duration. TimeSpan is copied in
                            // both cases.
                            if (oKinechLuminescence.UseDuration)
                            {
                                nNumberOfRuns = 0;
                                oDuration = oKinechLuminescence.Duration;
                            }
                            oTimeSpan = oKinechLuminescence.TimeSpan;
                            return;
                        }
                    }
                    DocumentManagement.Reader.MeasurementWellKinetic oKinetic = oEntry as DocumentManagement.Reader.MeasurementWellKinetic;
                    if (oKinetic != null)
                    {
                        nNumberOfRuns = oKinetic.NrOfLoops;
                        if (oKinetic.UseDuration)
                        {
                            nNumberOfRuns = 0;
                            oDuration = oKinetic.Duration;
                        }
                        oTimeSpan = oKinetic.TimeSpan;
                        return;
                    }
                }
                else
                {
                    //Logical node?
                    IItemList iSubNode = oEntry as Garlario.At.DocumentManagement.IItemList;
                    if (iSubNode != null)
                    {
                        // The recursion resets the outputs; a result found in the sub-node ends the search.
                        GetFirstKineticRuns(iSubNode, out nNumberOfRuns, out oTimeSpan, out oDuration);
                        // A found kinetic whose runs, interval and duration are all zero looks the
                        // same as no find, so the loop continues with the next sibling.
                        if (nNumberOfRuns != 0 || oTimeSpan != TimeSpan.Zero || oDuration != TimeSpan.Zero)
                        {
                            return;
                        }
                    }
                }
            }
        }

        static public String GetFirstPlateRanges(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return GetFirstPlateRanges(oRoot);
            }
            return null;
        }

        /// <summary>
        /// Like the barcode search, this returns the first PlateRange found, including ones in
        /// later siblings.
        /// </summary>
        static private String GetFirstPlateRanges(IItemList iActions) {
            foreach(Object oEntry in iActions.Actions) {
                if(oEntry.GetType().Equals(typeof(DocumentManagement.PlateRange))) {
                    PlateRange oWellRange = oEntry as PlateRange;
                    // The exact-type match means the as-cast is never null here. A null Range is
                    // returned as is, and a recursive caller counts it as not found.
                    return oWellRange.Range;
                }
                //Logical node?
                else {
                    IItemList iSubNode = oEntry as Garlario.At.DocumentManagement.IItemList;
                    if(iSubNode != null) {
                        String sRange = GetFirstPlateRanges(iSubNode); //Search in subnodes
                        if(sRange != null) {
                            return sRange;
                        }
                    }
                }
            }
            return null;
        }

        static public Int32 GetFirstNumberOfWavelengths(GarlarioFile oGarlarioFile) {
            if(oGarlarioFile.DocumentContent is GarlarioMeasurement) {
                GarlarioMeasurement oRoot = (GarlarioMeasurement)oGarlarioFile.DocumentContent;
                return GetFirstNumberOfWavelengths(oRoot);
            }
            return 0;
        }

        static private Int32 GetFirstNumberOfWavelengths(IItemList iActions) {
            foreach(Object oEntry in iActions.Actions) {
                if(oEntry.GetType().Equals(typeof(DocumentManagement.Reader.ReadingLabel))) {
                    ReadingLabel oReadingLabel = oEntry as ReadingLabel;
                    ReadingFilter oExFilter = oReadingLabel.EmFilter;
                    ReadingFilter oEmFilter = oReadingLabel.ExFilter;
                    
                    // Each filter present adds the Count of a NumRange built from its Wavelength:
                    // counts of 2 and 1 give 3, and a missing filter adds nothing.
                    int nWavelengths = 0;
                    if (oExFilter != null) 
                    {
                        NumRange rangeExcitation = new NumRange(oExFilter.Wavelength);
                        nWavelengths += rangeExcitation.Count;
                    }
                    if (oEmFilter != null)
                    {
                        NumRange rangeEmission = new NumRange(oEmFilter.Wavelength);
                        nWavelengths += rangeEmission.Count;
                    }
                    // The first ReadingLabel ends this level even with a result of 0. A recursive
                    // caller stops only on a positive count, so a 0 lets it continue with later
                    // siblings.
                    return nWavelengths;
                }
                //Logical node?
                else {
                    IItemList iSubNode = oEntry as Garlario.At.DocumentManagement.IItemList;
                    if(iSubNode != null) {
                        Int32 nSubWavelengths = GetFirstNumberOfWavelengths(iSubNode); //Search in subnodes
                        if(nSubWavelengths > 0) {
                            return nSubWavelengths;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Set only by the public constructor; the static methods take their file as an argument
        /// instead.
        /// </summary>
        private GarlarioFile m_oGarlarioFile;
    }
}
