using System;
using System.Collections.Generic;
using System.Globalization;
using Garlario.At.Measurement.Grid;
using Garlario.At.DocumentManagement;
using Garlario.At.Common.Results;
using Garlario.At.Common;


namespace Garlario.At.XFluor.Connect
{
    public class Label : IDisposable
    {
        // members -----------------------------------------------------------

        /// <summary>Variable to save Details about LabelName</summary>
        private String m_sName = null;

        /// <summary>Variable to save Details about WellDataPresentation</summary>
        private WellDataPresentationBase m_oWellDataPresentation;

        /// <summary>Variable to save Details about Range Ex</summary>
        private NumRange m_oNumRangeExFilter;

        /// <summary>Variable to save Details about Range Em</summary>
        private NumRange m_oNumRangeEmFilter;

        /// <summary>Variable to save Details about Measurement Mode</summary>
        private String m_sMeasMode;

        /// <summary>Variable to save Details about ScanType</summary>
        private ScanMode m_eScanType;

        /// <summary>Variable to save actually measurement ex wavelengths in a sorted array</summary>
        private int[] m_oArrWavelengthsEx = null;

        /// <summary>Variable to save actually measurement em wavelengths in a sorted array</summary>
        private int[] m_oArrWavelengthsEm = null;

        /// <summary>
        /// Variable to save details about the number of measurements done per well.
        /// 0 (zero): MRW is not used
        /// -1: value needs to be determined user GridIterator
        /// otherwise: already determinded value is used e.g. from DataCollectionList
        /// </summary>
        private int m_nMultipleReadsPerWellPoints = -1;

        /// <summary>Variable to hold information about Multiple Reads Grid Pattern.</summary>
        private MultipleReadsGridPattern m_eMultipleReadsGridPattern = MultipleReadsGridPattern.Square;

        /// <summary>Variable to hold information about plate well Top shape.</summary>
        private PlateWellTopShape m_ePlateWellTopShape = PlateWellTopShape.Round;

        /// <summary>Variable to save Details about AbsorbanzWithReference</summary>
        private Boolean m_bAbsRef;

        /// <summary>Variable to save MultiColorLabelNr</summary>
        private int m_nMultiColorLabelNr;

        /// <summary>Variable to save MultiColorCounter</summary>
        private int m_nMultiColorCounter;

        /// <summary>Variable to save actual time to reset intensity in TickStart</summary>
        private int m_nTickStart;

        /// <summary>Variable to save Beam Diameter</summary>
        private int m_nBeamDiameter;

        /// <summary>Variable to save Edge Distance</summary>
        private int m_nEdgeDistance;

        /// <summary>Variable to save well dimension in X direction.</summary>
        private int m_nWellBaseDimensionX;

        /// <summary>Variable to save well dimension in Y direction.</summary>
        private int m_nWellBaseDimensionY;

        /// <summary>Variable to save beam size form of MRW</summary>
        private int m_nBeamGridSize;

        /// <summary>Variable to save LabelId</summary>
        private int m_nLabelId;

        /// <summary>Variable to Data Type Info of dynamic well data.</summary>
        private DataTypeInfo m_eTypeInfo = DataTypeInfo.None;

        private Dictionary<int, MRWPoint> m_oMRWPointDict = new Dictionary<int, MRWPoint>();

        /// <summary>Data Container</summary>
        private Dictionary<string, List<WellProxy>> m_oWellDataList =
            new Dictionary<string, List<WellProxy>>(10);

        /// <summary>
        /// Data Container to also store the first well, to make retrieval for xml simpler
        /// </summary>
        private List<WellProxy> m_oWellDataListFirstWell = new List<WellProxy>(10);

        private int m_iOffsetForMRWXLine = 0;
        private int m_iOffsetForMRWYLine = 0;
        private int m_nHighestYCoordinate = 0;

        /// <summary>Variable to save Details about nrOfReads</summary>
        private Int32 m_nNrOfReads = 1;

        private Profiler m_oProfileSearch = new Profiler("Label: Search");

        private int m_nCycles = 0;

        private Boolean m_bCuvette = false;
        private double m_fTime = 0;

        // construction/destruction ------------------------------------------

        public Label(int NoOfCycles)
        {

        }

        public Label(String sName, WellDataPresentationBase oWellDataPresentation, int NoOfCycles)
        {
            m_sName = sName;
            m_oWellDataPresentation = oWellDataPresentation;
            m_nCycles = NoOfCycles;
        }
        
        /// <summary>
        /// The finalizer and Dispose both go through dispose, which releases nothing here. Dispose
        /// only adds SuppressFinalize.
        /// </summary>
        ~Label()
        {
            dispose(false);
        }

        // methodes ----------------------------------------------------------

        #region IDisposable Members

        public void Dispose()
        {
            dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        public void dispose(bool bDispose)
        {
        }

        // properties --------------------------------------------------------

        public String Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public WellDataPresentationBase WellDataPresentation
        {
            get { return m_oWellDataPresentation; }
            set { m_oWellDataPresentation = value; }
        }

        public NumRange RangeExFilter
        {
            get { return m_oNumRangeExFilter; }
            set 
            {
                m_oNumRangeExFilter = value; 
                // The sorted wavelength array is rebuilt on every set. Assigning null throws here.
                m_oArrWavelengthsEx = m_oNumRangeExFilter.ToArray();
            }
        }

        public NumRange RangeEmFilter
        {
            get { return m_oNumRangeEmFilter; }
            set 
            { 
                m_oNumRangeEmFilter = value; 
                // The sorted wavelength array is rebuilt on every set. Assigning null throws here.
                m_oArrWavelengthsEm = m_oNumRangeEmFilter.ToArray();
            }
        }

        public String MeasMode
        {
            get { return m_sMeasMode; }
            set { m_sMeasMode = value; }
        }

        public ScanMode ScanType
        {
            get { return m_eScanType; }
            set { m_eScanType = value; }
        }

        public int ScanPointsEm
        {
            get
            {
                Int32 iScanPoints = 0;                             
                if (m_oNumRangeEmFilter != null)                       
                {
                   iScanPoints = DetermineNrOfMeasurements(m_oNumRangeEmFilter);                        
                }
                return iScanPoints;
            }
        }

        public int ScanPointsEx
        {
            get
            {
                Int32 iScanPoints = 0;
                if (m_oNumRangeExFilter != null)
                {
                  iScanPoints =  DetermineNrOfMeasurements(m_oNumRangeExFilter);
                }
                return iScanPoints;
            }
        }

        public int ScanPoints
        {
            get
            {
                Int32 nPointsEx = ScanPointsEx;
                Int32 nPointsEm = ScanPointsEm;
                
                // When only one filter range is set, its point count is returned. When both are
                // set, the count is the product, e.g. 3 excitation by 5 emission points gives 15.
                if (nPointsEm == 0 || nPointsEx == 0)
                {
                    return nPointsEm + nPointsEx;
                }
                else
                {
                    return nPointsEx * nPointsEm;
                } 
            }
        }

        public bool AbsWithReference
        {
            get { return m_bAbsRef; }
            set { m_bAbsRef = value; }
        }

        public int MultiColorLabelNr
        {
            get { return m_nMultiColorLabelNr; }
            set { m_nMultiColorLabelNr = value; }
        }

        public int MultiColorCounter
        {
            get { return m_nMultiColorCounter; }
            set { m_nMultiColorCounter = value; }
        }

        public int TickStart
        {
            get { return m_nTickStart; }
            set { m_nTickStart = value; }
        }

        /// <summary>
        /// Specifies the number of MultiReadsPerWellPoints.
        /// </summary>
        /// <value>Number of multiple reads points</value>
        public int MultipleReadsPerWellPoints
        {
            get
            {
                // A negative value means "not yet determined". The grid calculation runs on the
                // first read and its result is cached. Setting 0 skips it. The calculation also
                // adds to m_oMRWPointDict, which is never cleared, so running it a second time
                // would hit existing keys and make Add throw.
                if (m_nMultipleReadsPerWellPoints < 0)
                    m_nMultipleReadsPerWellPoints = DetermineNrOfMultipleReadsPerWellPoints();

                return m_nMultipleReadsPerWellPoints;
            }
            set
            {
                m_nMultipleReadsPerWellPoints = value;
            }
        }

       
        public int BeamDiameter
        {
            get { return m_nBeamDiameter; }
            set { m_nBeamDiameter = value; }
        }

        /// <summary>Property to get and set the edge distance.</summary>
        public int EdgeDistance
        {
            get { return m_nEdgeDistance; }
            set { m_nEdgeDistance = value; }
        }

        /// <summary>Property to set the used Grid Pattern for MRW scans</summary>
        public MultipleReadsGridPattern MultipleReadsPattern
        {
            get { return m_eMultipleReadsGridPattern; }
            set { m_eMultipleReadsGridPattern = value; }
        }

        /// <summary>Property to set the used well top shape.</summary>
        public PlateWellTopShape WellTopShape
        {
            get { return m_ePlateWellTopShape; }
            set { m_ePlateWellTopShape = value; }
        }

        /// <summary>Property to get and set well dimension in X direction.</summary>
        public int WellBaseDimensionX
        {
            get { return m_nWellBaseDimensionX; }
            set { m_nWellBaseDimensionX = value;  }
        }

        /// <summary>Property to get and set well dimension in Y direction.</summary>
        public int WellBaseDimensionY
        {
            get { return m_nWellBaseDimensionY; }
            set { m_nWellBaseDimensionY = value; }
        }

        /// <summary>
        /// Property to specifies the number of well points in the beam grid.
        /// It can be used for MRW optimization.
        /// </summary>
        /// <value>
        /// Number of well point in the beam grids.
        /// </value>
        public int BeamGridSize
        {
            get { return m_nBeamGridSize; }
            set { m_nBeamGridSize = value; }
        }

       
        public int LabelId
        {
            get { return m_nLabelId;  }
            set { m_nLabelId = value; }
        }

        /// <summary>Property that holds the number of elements and specification of the double values of the structure.</summary>
		/// <value>number of double elements in the structure used.</value>
        public DataTypeInfo TypeInfo
        {
            set
            {
                m_eTypeInfo = value;
            }

            get
            {
                return m_eTypeInfo;
            }
        }

        public Boolean Cuvette
        {
            get { return m_bCuvette; }
            set { m_bCuvette = value; }
        }

        public int NrOfReads
        {
            get { return m_nNrOfReads; }
            set { m_nNrOfReads = value; }
        }

        public int NrOfCycles
        {
            get { return m_nCycles; }
        }

        public void ClearWellList()
        {
            m_oWellDataList.Clear();
            m_oWellDataListFirstWell.Clear();
        }

        public string WavelengthExAtIndex(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_oArrWavelengthsEx.Length)
            {
                // Integer division drops the last digit, e.g. 4855 gives "485". Out-of-range
                // indices give an empty string.
                return (m_oArrWavelengthsEx[nIndex] / 10).ToString(NumberFormatInfo.InvariantInfo);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns 0 when the wavelength is not present, which cannot be told apart from index 0.
        /// RangeExFilter must have been set, or the array is null.
        /// </summary>
        public int IndexAtWavelengthEx(int nWavelength)
        {
            for (int i = 0; i < m_oArrWavelengthsEx.Length; i++)
            {
                if (m_oArrWavelengthsEx[i] == nWavelength)
                {
                    return i;
                }
            }
            return 0;
        }
        
        public string WavelengthEmAtIndex(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_oArrWavelengthsEm.Length)
            {
                return (m_oArrWavelengthsEm[nIndex] / 10).ToString(NumberFormatInfo.InvariantInfo);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns 0 when the wavelength is not present, which is the same as index 0.
        /// RangeEmFilter must have been set first.
        /// </summary>
        public int IndexAtWavelengthEm(int nWavelength)
        {
            for (int i = 0; i < m_oArrWavelengthsEm.Length; i++)
            {
                if (m_oArrWavelengthsEm[i] == nWavelength)
                {
                    return i;
                }
            }
            return 0;
        }

        public MRWPoint MRWPointAtIndex(int nIndex)
        {
            return m_oMRWPointDict[nIndex];
        }

        /// <summary>
        /// Applies the same offset and flip that were applied when the points were stored, then
        /// searches for the point. When nothing matches it returns 0, which is the same as the
        /// first point's key.
        /// </summary>
        public int IndexAtMRWPoint(int nRow, int nCol)
        {
            int i = 0;

            int iCol = nCol;
            // Must run after MultipleReadsPerWellPoints has been computed. Before that, the
            // offsets and highest Y are still 0 and the dictionary is empty.
            if (m_eMultipleReadsGridPattern == MultipleReadsGridPattern.VerticalZigZag)
            {
                // use calculated offset to get the correct position
                iCol += m_iOffsetForMRWXLine;
            }
            else if (m_eMultipleReadsGridPattern == MultipleReadsGridPattern.HorizontalZigZag)
            {
                // use calculated offset to get the correct position
                nRow += m_iOffsetForMRWYLine;
                iCol = this.TransformY(nCol, m_nHighestYCoordinate);
            }
            else
            {
                // necessary because hashtable uses turned y coordinates
                iCol = this.TransformY(nCol, m_nHighestYCoordinate);
            }
                        
            foreach (int k in m_oMRWPointDict.Keys)
            {
                MRWPoint oPoint = m_oMRWPointDict[k];
                if (oPoint.X == nRow && oPoint.Y == iCol)
                {
                    i = k;
                    break;
                }
            }
            return i;
        }
        
        private int DetermineNrOfMeasurements(NumRange oRange)
        {
            Int32 iMax = Math.Max(oRange.Min, oRange.Max);
            Int32 iMin = Math.Min(oRange.Min, oRange.Max);
            Int32 iStep = Math.Max(1, oRange.Step);
            // Step values below 1 are treated as 1. For example, Min 400, Max 500 and Step 10 give
            // (100 / 10) + 1 = 11 points.
            Int32 iScanPoints = ((iMax - iMin) / iStep) + 1;
            return iScanPoints; 
        }

        /// <summary>
        /// Counts the multiple-read positions per well and fills m_oMRWPointDict with one point per
        /// grid item. Nothing is computed and 0 is returned when BeamGridSize is not greater than
        /// zero.
        /// </summary>
        private int DetermineNrOfMultipleReadsPerWellPoints()
        {
            int nCounter = 0;

            // this will only be done when m_nBeamSize is greater than zero
            // eg. when meas with mrw is used.
            if (m_nBeamGridSize > 0)
            {
                MultipleReadsWell oWellShape = MultipleReadsWell.Round;
                switch (m_ePlateWellTopShape)
                {
                    case PlateWellTopShape.Round:
                        oWellShape = MultipleReadsWell.Round;
                        break;
                    case PlateWellTopShape.Rectangle:
                    case PlateWellTopShape.ROMP:
                        oWellShape = MultipleReadsWell.Rectangle;
                        break;
                    default:
                        // Any well top shape outside Round, Rectangle and ROMP stops the
                        // calculation with an exception.
                        throw new System.ApplicationException("Unknown Well Top Shape");
                }
                MultipleReadsPerWellGridIterator oGridIterator =
                    new MultipleReadsPerWellGridIterator(
                    oWellShape,
                    m_nWellBaseDimensionX, m_nWellBaseDimensionY,
                    m_nBeamDiameter, m_nEdgeDistance,
                    MultipleReadsGridOverlapping.NoOverlap);

                GridPathItem oMRWItem = oGridIterator.First(IterationStart.Undefined,
                    IterationDirection.Undefined,
                    IterationStepping.Undefined,
                    IterationOptimization.Free,
                    0, 0,
                    m_eMultipleReadsGridPattern, m_nBeamGridSize);


                List<MRWPoint> oList = new List<MRWPoint>();
                // calculate the number of multiple reads to be done.
                while (oMRWItem != null)
                {                    
                    // The total counts every grid position. The point list gets only one entry per
                    // item that has positions, so the two counts can differ.
                    nCounter += oMRWItem.GridPositions.Count;

                    // add a MRWPoint to List after first multiple read was taken.
                    if(oMRWItem.GridPositions.Count > 0)
                        oList.Add(new MRWPoint(oMRWItem.From.GridX, oMRWItem.From.GridY));

                    oMRWItem = oGridIterator.Next();
                }

                // Y is flipped here before the highest coordinates are taken, so the highest Y
                // below is in flipped coordinates.
                this.TransformY(oList);

                // determines highest X coordinate
                int iHighestXCoordinate = DetermineHighestXCoordinate(oList);

                // determine highest Y coordinate
                int iHighestYCoordinate = DetermineHighestYCoordinate(oList);

                // saves the highest Y coordinate
                m_nHighestYCoordinate = iHighestYCoordinate;

                if(m_eMultipleReadsGridPattern == MultipleReadsGridPattern.VerticalZigZag)
                {
                    foreach (MRWPoint oPoint in oList)
                    {
                        // calculates m_iOffsetForMRWXLine
                        m_iOffsetForMRWXLine = iHighestXCoordinate / 2;

                        // calculates the new Y coordinate for MRW
                        oPoint.Y += m_iOffsetForMRWXLine;
                    }
                }
                else if (m_eMultipleReadsGridPattern == MultipleReadsGridPattern.HorizontalZigZag)
                {
                    foreach (MRWPoint oPoint in oList)
                    {
                        // calculate m_iOffsetForMRWYLine 
                        m_iOffsetForMRWYLine = iHighestYCoordinate / 2;

                        // calculates offsets points relative to the new y - 0 position
                        oPoint.X += m_iOffsetForMRWYLine;
                    }
                }
                // Keys are 0..n-1 in grid iteration order. MRWPointAtIndex relies on this, and an
                // index outside that range throws KeyNotFoundException.
                for(int i = 0; i < oList.Count; i++)
                {
                    m_oMRWPointDict.Add(i, new MRWPoint(oList[i].X, oList[i].Y));
                }
            }

            return nCounter;
        }

        /// <summary>
        /// This method transforms the y-coordinates into y-coordinates
        /// with only positive values and no gabs in the row. This is 
        /// necessary because of the coordinates in the MRW Grid can be negative
        /// and because of MRW optimization a gab in the rows can be there.
        /// </summary>
        /// <param name="oList">A list with the GridIterartor points to transform.</param>
        private void TransformY(List<MRWPoint> oList)
        {
            // Flips every Y as y' = highest - y. For example, with highest 2, the values 2, 0 and
            // -1 become 0, 2 and 3. The maximum starts at 0, so when all Y values are negative the
            // highest used is 0.
            int iHighestValue = this.DetermineHighestYCoordinate(oList);

            // transform y-coordinate to a more logic coordinate since it is shifted by value * -1
            for (int i = 0; i < oList.Count; i++)
                oList[i].Y = -(oList[i].Y - iHighestValue);            
        }

        /// <summary>
        /// This method transforms the y-coordinates into y-coordinates
        /// with only positive values and no gabs in the row. This is 
        /// necessary because of the coordinates in the MRW Grid can be negative
        /// and because of MRW optimization a gab in the rows can be there.
        /// </summary>
        /// <param name="nCol">Value to be tranformed.</param>
        /// <param name="nHighest">Highest value in list.</param>
        /// <returns>Transformed value.</returns>
        private int TransformY(int nCol, int nHighest)
        {
            // Same flip for a single value, e.g. nCol 1 with nHighest 3 gives 2.
            int nTransformed = -(nCol - nHighest);
            return nTransformed;
        }

        private int DetermineHighestXCoordinate(List<MRWPoint> oList)
        {
            // Starting at 0 means an empty list, or one with only negative values, yields 0.
            int nMaxX = 0;
            foreach (MRWPoint oPoint in oList)
                nMaxX = Math.Max(nMaxX, oPoint.X);

            return nMaxX;
        }

        private int DetermineHighestYCoordinate(List<MRWPoint> oList)
        {
            int nMaxY = 0;
            foreach (MRWPoint oPoint in oList)
                nMaxY = Math.Max(nMaxY, oPoint.Y);

            return nMaxY;
        }

        public void AddWell(WellData oWellData)
        {
            StartTimer();
            // put in first well list increment a counter
            if (m_oWellDataListFirstWell.Count > 0 && oWellData.WellIdentifier == m_oWellDataListFirstWell[0].WellIdentifier)
            {
                WellProxy oProxy = MakeProxy(oWellData);
                m_oWellDataListFirstWell.Add(oProxy);
            }
            // Only true on the first call, before any well is stored. This seeds the first-well
            // list with that reading.
            if (m_oWellDataList.Count == 0)
            {
                WellProxy oProxy = MakeProxy(oWellData);
                m_oWellDataListFirstWell.Add(oProxy);
            }

            // try to find that Well from MRW reading
            WellProxy oExistingProxy = FindWellProxy(oWellData.LabelId,
                oWellData.Row, oWellData.Col,
                oWellData.WellIdentifier, ExtractMRWCoordinate(oWellData));
                      

            if (oExistingProxy != null)
            {               
                // use the most recent cycle info string from the cycle counting
                oExistingProxy.CycleInfo = oWellData.CycleInfo;
                // Cycle numbers are taken as 1-based and turned into a zero-based index into
                // CycleArray, so cycle 1 counts in slot 0.
                int iCycle = (int)DetermineCycle(oWellData.CycleInfo, m_bCuvette) - 1;

                // expand Cycle array if current cycle is out of bounds
                if (iCycle >= oExistingProxy.CycleArray.Length)
                {
                    // Array.Resize keeps the existing counts and fills the new slots with zero.
                    // The slot is set to 0 explicitly before the increment below.
                    oExistingProxy.ExpandCycleArray(iCycle + 1);
                    // new arrayelemts are always set to zero so certain cycle needs to be incremented
                    oExistingProxy.CycleArray[iCycle] = 0;
                }
                // incremente certain element in WellProxyArray
                oExistingProxy.CycleArray[iCycle]++;

                // use the most recent value
                double dValue = this.ExtractValue(oWellData);

                // Value and Validation always hold the latest reading for that point. Only the
                // per-cycle counts accumulate.
                oExistingProxy.Value = dValue;

                // same with validation
                String sValidation = this.ExtractValidation(oWellData);

                oExistingProxy.Validation = sValidation;
            }
            else
            {                                

                // add this WellProxy to the data container
                WellProxy oDisplayProxy = MakeProxy(oWellData);

                int iCycle = (int)DetermineCycle(oWellData.CycleInfo, m_bCuvette) - 1;
                            
                // expand array if index is to big and add the count
                if (iCycle < oDisplayProxy.CycleArray.Length)
                {
                    oDisplayProxy.CycleArray[iCycle]++;
                }
                else
                {
                    oDisplayProxy.ExpandCycleArray(iCycle + 1);
                    oDisplayProxy.CycleArray[iCycle] = 1;
                }

                // Proxies are grouped by WellIdentifier. One list holds every MRW point and cycle
                // entry for that well.
                if (m_oWellDataList.TryGetValue(oDisplayProxy.WellIdentifier, out List<WellProxy> oList))
                {
                    oList.Add(oDisplayProxy);
                }
                else
                {
                    m_oWellDataList.Add(oDisplayProxy.WellIdentifier, new List<WellProxy>() { oDisplayProxy } );
                }                     
            }
            StopTimer();
        }

        private WellProxy MakeProxy(WellData oWellData)
        {
            WellProxy oProxy = new WellProxy(oWellData.LabelId,
                 oWellData.Row, oWellData.Col,
                 oWellData.CycleInfo, oWellData.WellIdentifier, m_nCycles);

            // not only saves the double but also creates new proxies for MRW RawData structure
            Double dValue = ExtractValue(oWellData);

            // Validation
            String sValidation = ExtractValidation(oWellData);

            // MRW info
            string sMRWCoordinate = ExtractMRWCoordinate(oWellData);

            oProxy.Value = dValue;
            oProxy.Validation = sValidation;
            oProxy.MRWCoordinate = sMRWCoordinate;

            return oProxy;
        }

        /// <summary>
        /// Returns a wellProxy with the specified properties.
        /// If no WellProxy exists with these parameters, null is returned.
        /// </summary>
        /// <param name="nLabelId"></param>
        /// <param name="nRow"></param>
        /// <param name="nCol"></param>
        /// <param name="sWellIdentifier"></param>
        /// <param name="sMRWCoordinate"></param>
        /// <returns></returns>
        private WellProxy FindWellProxy(int nLabelId, uint nRow, uint nCol, string sWellIdentifier,
            string sMRWCoordinate)
        {
            // Row and column do not take part in the match. Label id and MRW coordinate decide it,
            // and a null coordinate (no MRW data) matches another null.
            if (!m_oWellDataList.TryGetValue(sWellIdentifier, out List<WellProxy> oList))
                return null;

            foreach (WellProxy oExistingMRW in oList)
            {
                if (oExistingMRW.LabelId == nLabelId && oExistingMRW.MRWCoordinate == sMRWCoordinate)
                    return oExistingMRW;
            }

            return null;
        }

        private void StartTimer()
        {
            m_oProfileSearch.start();
        }

        private void StopTimer()
        {
            m_oProfileSearch.stop();
            // The duration is accumulated over all timed calls into m_fTime.
            m_fTime += m_oProfileSearch.duration;
        }

        public Int32 WellExistsNumber()
        {
            Int32 nCounter = 0;

            if (m_oWellDataList.Values != null)
            {
                System.Collections.ICollection c = m_oWellDataList.Values;

                foreach (object o in c)
                {
                    List<WellProxy> oList = (List<WellProxy>)o;
                    nCounter += oList.Count;
                }
            }
            
            return nCounter;
       }

        public Int32 WellExistsNumber(int nLabelId, string sCycleInfo)
        {            
            Int32 nCounter = 0;
            StartTimer();            
            
            if (m_oWellDataList.Values != null)
            {
                System.Collections.ICollection c = m_oWellDataList.Values;

                foreach (List<WellProxy> oList in c)
                {
                    foreach (WellProxy oWellProxy in oList)
                    {
                        if ((oWellProxy.LabelId == nLabelId) && (oWellProxy.CycleInfo == sCycleInfo))
                        {
                            // The cycle is parsed from the requested string, which equals the
                            // proxy's string at this point.
                            int nCycle = (int)DetermineCycle(sCycleInfo, m_bCuvette) - 1;

                            //If nCycle not exists in Well i.e. SCC Result
                            if (nCycle < oWellProxy.CycleArray.Length)
                            {
                                // Adds up the reads counted for that cycle. When the cycle lies
                                // beyond the proxy's array, the proxy counts as a single read.
                                nCounter += oWellProxy.CycleArray[nCycle];
                            }
                            else
                                nCounter++;
                        }
                    }
                }
            }
            StopTimer();
            return nCounter;
        }

        public Int32 WellExistsNumber(WellData oWellData)
        {
            int nCounter = 0;
            StartTimer();

            // use hashtable entry directly (quick way to check for existance)
            if (!m_oWellDataList.TryGetValue(oWellData.WellIdentifier, out List<WellProxy> oList))
                return nCounter;


            foreach (WellProxy oWellProxy in oList)
            {
                // Matches on cycle info and MRW coordinate within the well's list, so each point
                // contributes its own counts.
                if (oWellData.CycleInfo == oWellProxy.CycleInfo &&
                    ExtractMRWCoordinate(oWellData) == oWellProxy.MRWCoordinate)
                {
                    int iCycle = (int)DetermineCycle(oWellData.CycleInfo, m_bCuvette) - 1;

                    //if iCycle not exists in Well i.e. SCC Results
                    if (iCycle < oWellProxy.CycleArray.Length)
                    {
                        // When the cycle lies beyond the proxy's array, the proxy counts as one
                        // read.
                        nCounter += oWellProxy.CycleArray[iCycle];
                    }
                    else
                    {
                        nCounter++;
                    }
                }
            }
            
            StopTimer();
            return nCounter;
        }

        public int GetNrOfEntriesForOneWell(int nLabelId, int nCycle)
        {
            int iCounter = 0;
            foreach (WellProxy oWellProxy in m_oWellDataListFirstWell)
            {
                if (oWellProxy.LabelId == nLabelId)
                {
                    // Compares parsed cycle numbers, not whole strings, so entries whose other
                    // cycle info differs still count.
                    if (DetermineCycle(oWellProxy.CycleInfo, m_bCuvette) == nCycle)
                    {
                        iCounter++;
                    }
                }
            }
            return iCounter;
        }

        public Boolean IsWellFinished(uint nRow, uint nCol, string sCycleInfo)
        {
            int nReads = MultipleReadsPerWellPoints;
            // Without multiple reads (0 or 1 points), a well is reported finished at once.
            if (nReads > 1)
            {
                // The zero-based key must equal the WellIdentifier used in AddWell, or the lookup
                // never finds the well.
                string sKey = GridPositionName.NumericsToAlphaNumericString((int)nRow, (int)nCol, GridBasedTo.Zero);
            
                //if key does not exist then break up here
                if (!m_oWellDataList.TryGetValue(sKey, out List<WellProxy> oList))
                {
                    return false;
                }

                int nMrwCounter = 0;
                StartTimer();
                foreach (WellProxy oWellProxy in oList)
                {
                    if (sCycleInfo == oWellProxy.CycleInfo)
                    {
                        nMrwCounter++;
                    }
                }

                // Finished once the entries for this cycle reach the number of MRW points. Extra
                // entries still count as finished.
                if (nMrwCounter >= nReads)
                {
                    StopTimer();
                    return true;
                }
                else
                {
                    StopTimer();
                    return false;
                }

            }
            else
            {
                    StopTimer();
                    return true;
            }

        }

        public double[] GetValues(uint nRow, uint nCol, String sCycleInfo)
        {
            int nSize = 0;
            StartTimer();
            String sKey = GridPositionName.NumericsToAlphaNumericString((int)nRow, (int)nCol, GridBasedTo.Zero);
            double[] dValues = new double[nSize];

            // First pass sizes the array, second pass fills it in list order. A well that is not
            // present gives an empty array.
            if (m_oWellDataList.TryGetValue(sKey, out List<WellProxy> oListProxy))
            {
                // count the entries to first determine the size of the array
                foreach (WellProxy oWellData in oListProxy)
                {
                    if (sCycleInfo == oWellData.CycleInfo)
                    {
                        nSize++;
                    }
                }

                // now create appropriate array
                dValues = new double[nSize];

                // and fill it with the cycle specific values
                int nPos = 0;
                int nIdx;
                for (nIdx = 0; nIdx < oListProxy.Count; nIdx++)
                {
                    WellProxy oWellData = oListProxy[nIdx] as WellProxy;
                    if (sCycleInfo == oWellData.CycleInfo && nPos < nSize)
                    {
                        dValues[nPos++] = oWellData.Value;
                    }
                }
            }

            StopTimer();
            return dValues;
        }

        public Boolean AllValid(uint nRow, uint nCol, String sCycleInfo)
        {
            String sKey = GridPositionName.NumericsToAlphaNumericString((int)nRow, (int)nCol, GridBasedTo.Zero);
           
            // A missing well returns false. An existing well with no entry for the cycle returns
            // true.
            if (!m_oWellDataList.TryGetValue(sKey, out List<WellProxy> oListProxies))
                return false;

            StartTimer();

            bool bValue = true;
            foreach (WellProxy oWellData in oListProxies)
            {
                if (sCycleInfo == oWellData.CycleInfo)
                {
                    if (!IsValid(oWellData))
                    {
                        StopTimer();
                        return false;
                    }
                }
            }

            StopTimer();

            // if we reach this position all Wells are valid
            return bValue;
        }

        private Boolean IsValid(WellProxy oWellData)
        {
            bool bValue = false;
            string sValue = oWellData.Validation;
            // Both plain VALID and NO_VALIDATION count as valid. Every other text, including null,
            // counts as invalid.
            if (sValue == "VALID" || sValue == "NO_VALIDATION")
            {
                bValue = true;
            }
            return bValue;
        }

        public Boolean AllOver(uint nRow, uint nCol, String sCycleInfo)
        {
            String sKey = GridPositionName.NumericsToAlphaNumericString((int)nRow, (int)nCol, GridBasedTo.Zero);

            // A missing well returns false. An existing well with no entry for the cycle returns
            // true.
            if (!m_oWellDataList.TryGetValue(sKey, out List<WellProxy> oListProxies))
                return false;

            StartTimer();
            bool bValue = true;
            foreach (WellProxy oWellData in oListProxies)
            {
                if (sCycleInfo == oWellData.CycleInfo)
                {
                    if (!IsOver(oWellData))
                    {
                        StopTimer();
                        return false;                        
                    } //if
                } //if
            } //foreach

            StopTimer();

            // if we reach this position all Wells are over range
            return bValue;
        }

        private Boolean IsOver(WellProxy oWellData)
        {
            bool bValue = false;

            string sValue = oWellData.Validation;
            // Only the exact text "SIGNAL OVER" counts as over range.
            if (sValue == "SIGNAL OVER")
            {
                bValue = true;
            }

            return bValue;
        }

        /// <summary>
        /// Reads the mean value under the presentation's key. A double or int is used as is. For a
        /// double or int array, the first element is used. A missing key, an empty array or any
        /// other type gives 0.0.
        /// </summary>
        private double ExtractValue(WellData oWellData)
        {
            double dValue = 0.0;

            string sKey = WellDataPresentation.GetMeanValueKey();

            if (oWellData.DataDictionary.TryGetValue(sKey, out object oDouble))
            {
                if (oDouble.GetType() == typeof(double))
                {
                    dValue = (double)oDouble;
                }

                else if (oDouble.GetType() == typeof(int))
                {
                    dValue = (int)oDouble;
                }

                else if (oDouble.GetType() == typeof(double[]))
                {
                    double[] arr = oDouble as double[];
                    if (arr.Length > 0)
                        dValue = arr[0];
                }

                else if (oDouble.GetType() == typeof(int[]))
                {
                    int[] arr = oDouble as int[];
                    if (arr.Length > 0)
                        dValue = arr[0];
                }
            }
            return dValue;
        }

        private string ExtractMRWCoordinate(WellData oWellData)
        {
            string sCoordinate = null;

            if (oWellData.DataDictionary.TryGetValue("SCAN.MULTIPLEREADS", out object oMRWCoordinate))
            {
                // The cast throws when the stored object is not a string. A missing entry gives
                // null, which marks a reading without multiple reads.
                sCoordinate = (string)oMRWCoordinate;
            }

            return sCoordinate;
        }

        private string ExtractValidation(WellData oWellData)
        {
            // A missing or empty validation tag is treated as VALID.
            string sValidationText = "VALID";
            string sValidationKey = WellDataPresentation.GetValidationKey();
            
            if (oWellData.DataDictionary.TryGetValue(sValidationKey, out object oValidation))
            {
                string sValidation = oValidation as string;
                if (!string.IsNullOrEmpty(sValidation))
                {
                    sValidationText = ValidationText(sValidation, oWellData);
                }
            }
            return sValidationText;
        }

        private string ValidationText(String sTag, WellData oWellData)
        {
            string validationText = "VALID";

            // Only non-VALID tags look at the details entry, so WellDataPresentation must provide
            // a details key.
            if (sTag != "VALID")
            {
                string sKey = WellDataPresentation.GetValidationDetailsKey();
                validationText = CheckDetails(sKey, oWellData);
            }

            return validationText;
        }

        /// <summary>
        /// Missing details give INVALID. Each detail string is split on '|' and its first non-VALID
        /// part is taken. In the first pass, LAMP DROP OUT, INVALID, LAMP OVER or LOW stops at once
        /// and wins. Otherwise the first non-empty, non-VALID detail is used, and if there is none,
        /// the last detail's result is kept, which is an empty string when it was all VALID. The
        /// details value must be a string array, or the loop throws.
        /// </summary>
        private string CheckDetails(String sKey, WellData oWellData)
        {
            string sValidation = "INVALID";
            object oValue;
            if (oWellData.DataDictionary.TryGetValue(sKey, out oValue))
            {
                string[] sArrValues = oValue as string[];
                bool bCheckOtherValidations = false;

                foreach (string sValues in sArrValues)
                {
                    String[] sArrVal = sValues.Split(new Char[] {'|'});
                    string sTempVal = DetermineValidationDetail(sArrVal);

                    sValidation = sTempVal;

                    // take this validation directly into result validations
                    if (sTempVal == "LAMP DROP OUT")
                    {
                        bCheckOtherValidations = true;
                        break;
                    }

                    if (sTempVal == "INVALID")
                    {
                        bCheckOtherValidations = true;
                        break;
                    }

                    if (sTempVal == "LAMP OVER")
                    {
                        bCheckOtherValidations = true;
                        break;
                    }

                    if (sTempVal == "LOW")
                    {
                        bCheckOtherValidations = true;
                        break;
                    }
                }

                if (!bCheckOtherValidations)
                {
                    foreach (string sValues in sArrValues)
                    {
                        String[] sArrVal = sValues.Split(new Char[] {'|'});
                        string sTempVal = DetermineValidationDetail(sArrVal);

                        if (!string.IsNullOrEmpty(sTempVal))
                        {
                            if (sTempVal != "VALID")
                            {
                                sValidation = sTempVal;
                                break;
                            }
                        }                       
                    }
                }
            }
            else
            {
                sValidation = "INVALID";
            }

            return sValidation;
        }

        /// <summary>
        /// Returns an empty string when every part is VALID or the array is empty.
        /// </summary>
        private string DetermineValidationDetail(String[] sArrVal)
        {
            string sValidation = "";
            foreach (string s in sArrVal)
            {
                if (s != "VALID")
                {
                    sValidation = s;
                    break;
                }
            }
            return sValidation;
        }

        /// <summary>
        /// Parses the cycle number out of a cycle info string. The string is split on '|', the
        /// chosen sector on '=', and the text after '=' on ':'. The number before ':' is returned.
        /// For example, "A=3:10|B=2:5" gives 3, or 2 when bCuvette is true. Null or empty input
        /// returns 1. A sector without '=' throws IndexOutOfRangeException, and a non-numeric part
        /// throws FormatException.
        /// </summary>
        public static UInt32 DetermineCycle(string sCycle, bool bCuvette)
        {
            if (!string.IsNullOrEmpty(sCycle))
            {
                // extract right number
                string[] sArrSectors = sCycle.Split(new Char[] {'|'});

                // The cuvette form reads the second sector, but only when one exists. Otherwise it
                // falls back to the first sector, like the plate form.
                if (bCuvette && sArrSectors.Length > 1)
                {
                    string[] sCyclePart = sArrSectors[1].Split(new Char[] {'='});
                    string[] sCycleString = sCyclePart[1].Split(new Char[] {':'});
                    return Convert.ToUInt32(sCycleString[0]);
                }
                else
                {
                    string[] sCyclePart = sArrSectors[0].Split(new Char[] { '=' });
                    string[] sCycleString = sCyclePart[1].Split(new Char[] { ':' });
                    return Convert.ToUInt32(sCycleString[0]);
                }
            }
            return 1;
        }

        /// <summary>
        /// Grid position of one multiple read after the Y flip and zig-zag offset. X and Y are
        /// mutable and get shifted in place during the calculation.
        /// </summary>
        public class MRWPoint
        {
            private int m_nX;

            public int X
            {
                get { return m_nX;  }
                set { m_nX = value; }
            }

            private int m_nY;

            public int Y
            {
                get { return m_nY; }
                set { m_nY = value; }
            }

            public MRWPoint(int x, int y)
            {
                m_nX = x;
                m_nY = y;
            }
        }

        /// <summary>
        /// One stored reading point of a well: its latest value and validation, its MRW coordinate,
        /// and how many reads each cycle received.
        /// </summary>
        public class WellProxy
        {
            // members -----------------------------------------------------------

            /// <summary>Variable to save the LabelId</summary>
            private Int32 m_nLabelId = 0;

            /// <summary>Variable to save the well row</summary>
            private UInt32 m_nRow = 0;

            /// <summary>Variable to save well column</summary>
            private UInt32 m_nCol = 0;

            /// <summary>Variable to save the cycle info string (e.g. the complete string with Mirror info and Cycle Number and Number of Cycles)</summary>
            private String m_sCycleInfo;

            /// <summary>Variable to save the well identifier</summary>
            private String m_sWellIdentifier;

            /// <summary>Variable to save the measured value</summary>
            private Double m_fValue;

            /// <summary>Variable to save the validation string</summary>
            private String m_sValidation = null;

            /// <summary>Variable to save the MRW coordinates</summary>
            private String m_sMRWCoordinate = null;

            /// <summary>Variable to save count of values within the cycle for calculating Mean values</summary>
            private int[] m_oArrCycle = null;

            public WellProxy() { }

            public WellProxy(Int32 nLabelId, 
                             UInt32 nRow, UInt32 nCol, 
                             String sCycleInfo, 
                             String sWellIdentifier,
                             int nCycles)
            {
                m_nLabelId = nLabelId;
                m_nRow = nRow;
                m_nCol = nCol;
                m_sCycleInfo = sCycleInfo;
                m_sWellIdentifier = sWellIdentifier;
                // One count slot per configured cycle. With 0 cycles the array is empty and
                // AddWell grows it on demand.
                m_oArrCycle = new int[nCycles];
            }

            public Int32 LabelId
            {
                get { return m_nLabelId; }
                set { m_nLabelId = value; }
            }

            public UInt32 Row
            {
                get { return m_nRow; }
                set { m_nRow = value; }
            }

            public UInt32 Col
            {
                get { return m_nCol; }
                set { m_nCol = value; }
            }
            
            public String CycleInfo
            {
                get { return m_sCycleInfo; }
                set { m_sCycleInfo = value; }
            }

            public String WellIdentifier
            {
                get { return m_sWellIdentifier; }
                set { m_sWellIdentifier = value; }
            }

            public Double Value
            {
                get { return m_fValue; }
                set { m_fValue = value; }
            }

            public String Validation
            {
                get { return m_sValidation; }
                set { m_sValidation = value; }
            }

            public string MRWCoordinate
            {
                get { return m_sMRWCoordinate; }
                set { m_sMRWCoordinate = value; }
            }

            public int[] CycleArray
            {
                get { return m_oArrCycle; }
            }

            /// <summary>
            /// Existing counts are kept, and new slots start at 0.
            /// </summary>
            public void ExpandCycleArray(int iNewLength)
            {
                Array.Resize(ref m_oArrCycle, iNewLength);
            }
        }
    }
}
