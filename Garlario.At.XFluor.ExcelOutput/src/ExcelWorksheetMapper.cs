/*
 * Lays out the subsections of one section on a worksheet whose column and row limits come from the
 * constructor. A subsection with more columns than fit beside the info columns is wrapped into
 * blocks, which are stacked below each other rowCount + InterIntelliSpace rows apart. Each block
 * repeats the info columns. ToWorksheetPoints first wraps a point with ToIntelliColPoints and then
 * shifts it with ToExcelPoints by subsection stacking, DataPos and one column. ToIntelliColPoints
 * can enlarge the block counts and the info column count, which changes what GetIntelliColCount,
 * GetIntelliRowCount and GetHeight return afterwards.
 */
using System;
using System.Linq;

namespace Garlario.At.XFluor.ExcelOutput
{
    /// <summary>
    /// Provides all necessary functionlaty to inserting one sub section of the excel workbook
    /// </summary>
    public class ExcelWorksheetMapper
    {
        int m_nDataPos;
        ExcelRotationMapper m_oRotationMapper;
        /// <summary>
        /// These defaults are always replaced by the constructor arguments.
        /// </summary>
        private int m_iNrOfExcelRows = 65535;
        private int m_iNrOfExcelCols = 256;
        

        #region Constructor

        public ExcelWorksheetMapper(int datapos, ExcelRotationMapper rotationmapper, int iExcelColumnCount, int iExcelRowCount)
        {
            m_iNrOfExcelCols = iExcelColumnCount;
            m_iNrOfExcelRows = iExcelRowCount;

            DataPos = datapos;
            RotationMapper = rotationmapper;
            
            // m_nInfoColCount has to be set before the loop, because GetIntelliColCount subtracts
            // it from MaxExcelColCount.
            m_nIntelliSectionCount = new int[RotationMapper.GetSubSetionCount()];
            m_bIntelliSectionCountWasNull = new bool[RotationMapper.GetSubSetionCount()];

            m_nInfoColCount = RotationMapper.GetInfoColCount();
            for (int i = 0; i < m_nIntelliSectionCount.Length; i++)
            {
                if (RotationMapper.GetColCount(i) > GetIntelliColCount())
                {
                    // The block count is (cols - infoCols) / usable + 1. With 256 columns and 1
                    // info column, usable is 255, and 600 columns give 599 / 255 + 1 = 3 blocks.
                    m_nIntelliSectionCount[i] = (RotationMapper.GetColCount(i) - m_nInfoColCount) / GetIntelliColCount() + 1;
                    m_bIntelliSectionCountWasNull[i] = false;
                }
                else
                { 
                    // A subsection that fits keeps a count of 0, meaning it is not wrapped. It is
                    // flagged so that ToIntelliColPoints may still grow its count later.
                    m_nIntelliSectionCount[i] = 0;
                    m_bIntelliSectionCountWasNull[i] = true;
                }
            }
        }

        #endregion
        #region Properties

        private int[] m_nIntelliSectionCount;
        private int m_nInfoColCount;
        private bool[] m_bIntelliSectionCountWasNull;
        public int[] IntelliSectionCount
        {
            get { return m_nIntelliSectionCount; }
        }       

        /// <summary>
        /// Two rows follow the whole section; GetHeight adds them.
        /// </summary>
        public int InterSectionSpace
        {
            get { return 2; }
        }

        /// <summary>
        /// Two rows separate consecutive wrapped blocks of one subsection.
        /// </summary>
        public int InterIntelliSpace
        {
            get { return 2; }
        }        

        public int InterSubSectionSpace
        {
            // Three rows separate consecutive subsections.
            get { return 3; }
        }

        public int MaxExcelColCount
        {
            get { return m_iNrOfExcelCols; }
            set { m_iNrOfExcelCols = value; }
        }

        public int MaxExcelRowCount
        {
            get { return m_iNrOfExcelRows; }
            set { m_iNrOfExcelRows = value; }
        }
        
        public int DataPos
        {
            get { return m_nDataPos; }
            set { m_nDataPos = value; }
        }

        public ExcelRotationMapper RotationMapper
        {
            get { return m_oRotationMapper; }
            set { m_oRotationMapper = value; }
        }
        #endregion

        #region Public members
        /// <summary>
        /// With equal heights, subsection 0's block count is used for every subsection. For
        /// example, 10 rows, no wrapping and 4 subsections give (10 + 3) * 4 + 2 = 54. Otherwise
        /// each subsection adds its own wrapped height, the spacing and its additional rows.
        /// </summary>
        public int GetHeight()
        {
            if (RotationMapper.ViewModeMapper.HaveAllSubSectionsSameHeight())
            {
                return (GetIntelliRowCount() + InterSubSectionSpace) * RotationMapper.GetSubSetionCount() + InterSectionSpace;
            }
            else
            {
                
                int height = 0;
                for (int i = 0; i < RotationMapper.GetSubSetionCount(); i++)
                {
                    height += GetIntelliRowCount(i) + InterSubSectionSpace;
                    height += RotationMapper.ViewModeMapper.GetAdditionalRowCount(i);
                }
                height += InterSectionSpace;
                return height;
            }
        }

        /// <summary>
        /// Unwrapped, this is the plain row count. Wrapped, each block adds 2 spacing rows, so 10
        /// rows in 3 blocks give (10 + 2) * 3 = 36.
        /// </summary>
        public int GetIntelliRowCount()
        {
            if (m_nIntelliSectionCount[0] == 0)
                return RotationMapper.GetRowCount();
            return (RotationMapper.GetRowCount() + InterIntelliSpace) * m_nIntelliSectionCount[0];
        }
        public int GetIntelliRowCount(int iSubSectionIndex)
        {
            if (m_nIntelliSectionCount[iSubSectionIndex] == 0)
                return RotationMapper.GetRowCount(iSubSectionIndex);
            return (RotationMapper.GetRowCount(iSubSectionIndex) + InterIntelliSpace) * m_nIntelliSectionCount[iSubSectionIndex];
        }

        public int GetIntelliColCount()
        {
            int result = MaxExcelColCount  - m_nInfoColCount;
            return result;
        }

        public ExcelPoint[] ToIntelliColPoints(ExcelPoint point)
        {                        
            // Only subsections that fitted at construction are grown here, from the columns
            // actually seen. Either branch also forces one info column.
            if (m_bIntelliSectionCountWasNull[point.SubSection])
            { 
                if (point.Col >= MaxExcelColCount)
                {
                    m_nIntelliSectionCount[point.SubSection] = Math.Max(m_nIntelliSectionCount[point.SubSection], 1);
                    m_nInfoColCount = 1;
                }
                // The count grows when the column lies past the current blocks. With 255 usable
                // columns, column 300 gives 300 / 255 + 1 = 2.
                if (m_nIntelliSectionCount[point.SubSection] > 0 && point.Col > GetIntelliColCount() + (m_nIntelliSectionCount[point.SubSection] - 1) * GetIntelliColCount())
                {
                    m_nIntelliSectionCount[point.SubSection] = point.Col / GetIntelliColCount() + 1;
                    m_nInfoColCount = 1;
                }            
            }
            // Unwrapped points keep their position as a single copy.
            if (m_nIntelliSectionCount[point.SubSection] == 0)
            {
                ExcelPoint[] aa = new ExcelPoint[1];
                ExcelPoint a = new ExcelPoint(point);
                aa[0] = a;
                return aa;            
            }
            // Info-column points, except subsection headers, are copied into every block. With 3
            // blocks and 10 rows they are shifted by 0, 12 and 24 rows.
            if (point.Col < m_nInfoColCount && point.ContentType != ExcelPoint.ContentTypes.SubSectionHeader)
            {                
                ExcelPoint[] ret = new ExcelPoint[m_nIntelliSectionCount[point.SubSection]];
                for (int i = 0; i < m_nIntelliSectionCount[point.SubSection]; i++)
                {
                    ExcelPoint retpoint = new ExcelPoint(point);
                    retpoint.Row += i * (this.RotationMapper.GetRowCount(point.SubSection) + this.InterIntelliSpace);
                    ret[i] = retpoint;
                }
                return ret;
            }
            else
            {
                ExcelPoint[] ret = new ExcelPoint[1];
                ExcelPoint retpoint = new ExcelPoint(point);                                
                // With 1 info column and 255 usable columns, column 300 gives block 299 / 255 = 1
                // and offset 44. It therefore moves to column 45, one block (rowCount + 2 rows)
                // lower.
                int nIntelli = (point.Col - m_nInfoColCount) / GetIntelliColCount();
                int nIntelliPos = (point.Col - m_nInfoColCount) % GetIntelliColCount();
                retpoint.Row += nIntelli * (this.RotationMapper.GetRowCount(point.SubSection) + this.InterIntelliSpace);
                retpoint.Col = m_nInfoColCount + nIntelliPos;
                ret[0] = retpoint;
                return ret;
            }
        }

        /// <summary>
        /// The points are shifted in place. Row moves below DataPos and below all preceding
        /// subsections, and Col moves right by 1.
        /// </summary>
        public void ToExcelPoints(ExcelPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {                
                if(m_oRotationMapper.ViewModeMapper.HaveAllSubSectionsSameHeight())
                { 
                    // With subsection 2, 12 intelli rows and DataPos 5, Row grows by 2 * (12 + 3)
                    // + 5 + 1 = 36.
                    points[i].Row += points[i].SubSection * (GetIntelliRowCount() + InterSubSectionSpace);
                    points[i].Row += m_nDataPos + 1; 
                    points[i].Col += 1;
                }
                else
                {
                    points[i].Row += m_nDataPos + 1;
                    // For unequal heights, the heights, spacing and additional rows of each
                    // preceding subsection are summed. The point's own additional rows are then
                    // added as well.
                    for (int j = 0; j < points[i].SubSection; j++)
                    {
                        points[i].Row += GetIntelliRowCount(j) + InterSubSectionSpace;
                        points[i].Row += RotationMapper.ViewModeMapper.GetAdditionalRowCount(j);
                    }
                    points[i].Row += RotationMapper.ViewModeMapper.GetAdditionalRowCount(points[i].SubSection);
                    points[i].Col += 1;
                }
            }
        }

        /// <summary>
        /// A null point gives null; otherwise the result can hold several points when info columns
        /// are replicated.
        /// </summary>
        public ExcelPoint[] ToWorksheetPoints(ExcelPoint point)
        {
            if (point == null)
                return null;
            ExcelPoint[] points = ToIntelliColPoints(point);
            ToExcelPoints(points);
            return points;
        }
        #endregion
    }
  
    /// <summary>
    /// Z-position scan event signatures carry a label id and well name, plus a Z position and
    /// double value, or nForm, nTo and nStep when a scan starts.
    /// </summary>
    public delegate void ZPosCellChangedType(int nLabelID, string strWell, int nZPos, double dValue);
    public delegate void ZPosScanStartedType(int nLabelID, string strWell, int nForm, int nTo, int nStep);
    public delegate void ZPosScanStoppedType(int nLabelID, string strWell);
    public delegate void ZPosOutputStartedType();
    public delegate void ZPosOutputStoppedType();
}
