/*
 * Places the values of a 3D scan section on a virtual sheet grid by turning each logical
 * ExcelPoint into a row and column. Each well (cell) is its own subsection, and each well gets a
 * block of emission wavelengths across and excitation wavelengths down. Blocks are stacked
 * vertically, rowCount + 3 rows apart. Header, temperature and start-time points are placed
 * relative to that block. Row numbers may be negative, and every placed point has FixRow reset to
 * 0.
 */
using System.Collections.Generic;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class Excel3DScanMapper : ExcelViewModeMapper
    {
        private bool m_bTimePerWell;

        #region overridden members
        /// <summary>
        /// Both the subsection count and the level count come from DataReducedMapper's cell count,
        /// so there is one subsection per well.
        /// </summary>
        public override int GetSubSectionCount()
        {
            return DataReducedMapper.GetCellCount();
        }

        public override bool HasSubSection()
        {
            return true;
        }

        public override int GetSubSectionLevels()
        {
            return DataReducedMapper.GetCellCount();
        }

        public override string  GetSubSectionHeader(int index)
        {
            return "Ex/Em";
        }

        public override string GetTabelHeader(int index)
        {
            int Row = 0, Col = 0;
            ToRedColRow(index, ref Col, ref Row);
            if (Row < 0 || Col < 0)
                return "";
            // Row and Col come back from ToRedColRow by reference; any negative value, -1 included,
            // gives an empty header.
            return Section.GetWellName((uint)Row, (uint)Col);  
        }

        public override int GetColCount()
        {
            return Section.GetNumberOfEmWavelengths(0);
        }

        public override int GetRowCount()
        {
            return Section.GetNumberOfExWavelengths(0);
        }

        public override string GetColHeader(int index)
        {
            return Section.GetCellHeader(index);            
        }

        public override string GetRowHeader(int index)
        {
            // Row headers use negative indices into GetCellHeader, so index 0 becomes -1 and index
            // 2 becomes -3, while column headers use the index unchanged.
            int nIndex = -index;
            nIndex--;
            return Section.GetCellHeader(nIndex);                       
        }

        /// <summary>
        /// Mean values, content types not listed here and scan times with m_bTimePerWell false all
        /// give null, so nothing is placed for them.
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {                         
            ExcelPoint retval = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    return null;
                case ExcelPoint.ContentTypes.MeanTime:
                    return null;
                case ExcelPoint.ContentTypes.SubSectionHeader:
                    retval = new ExcelPoint(point);
                    // The subsection header sits at row -1, one row above the column-header row 0.
                    retval.Row = -1;
                    retval.Col = 0;                    
                    break;
                case ExcelPoint.ContentTypes.ScanData:
                    retval = new ExcelPoint(point);                                         
                    // The flat scan number is split over the wavelength grid, offset by 1 for the
                    // header column and header row. With 5 columns and scan 7, Col = 7 % 5 + 1 = 3
                    // and Row = 7 / 5 + 1 = 2.
                    retval.Col = point.Scan % this.GetColCount() + 1;
                    retval.Row = point.Scan / this.GetColCount() + 1;
                    int nSortingType = (int)this.Section.GetSettings().Sorting;
                    int nMergedRow = ToIndex(point.Col, point.Row);                                       
                    // Each well's block is rowCount + 3 rows high. With rowCount 4 and merged
                    // index 2, Row 2 becomes 2 + 2 * 7 = 16.
                    retval.Row += nMergedRow * (this.GetRowCount() + 3);
                    break;
                case ExcelPoint.ContentTypes.ScanTime:
                    if (!m_bTimePerWell)
                        return null;
                    retval = new ExcelPoint(point);
                    // Scan n goes to column n + 1, and well index k goes to row 2k + 2, so well 1
                    // lands on row 4.
                    retval.Col = point.Scan + 1;
                    retval.Row = ToIndex(point.Col, point.Row);
                    retval.Row *= 2;
                    retval.Row += 2;
                    break;

                    
                case ExcelPoint.ContentTypes.ColHeader:
                    retval = new ExcelPoint(point);                    
                    retval.Col = point.Col + 1;
                    retval.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.RowHeader:
                    retval = new ExcelPoint(point);
                    retval.Col = 0;
                    retval.Row = point.Row + 1;
                    break;
                case ExcelPoint.ContentTypes.TableHeader:
                    retval = new ExcelPoint(point);                    
                    retval.Col = 0;
                    retval.Row = 0;                    
                    break;                
                case ExcelPoint.ContentTypes.Temperature:
                    retval = new ExcelPoint(point);
                    retval.Col = 3;
                    retval.Row = -1;                    
                    break;
                case ExcelPoint.ContentTypes.CellStartTime:
                    retval = new ExcelPoint(point);
                    retval.Col = 0;
                    retval.Row = -1;
                    // The start time sits at index * (rowCount + 3) - 1. With rowCount 4 and index
                    // 2 that is row 13, two rows above that block's first data row at 15.
                    retval.Row += ToIndex(point.Col, point.Row) * (this.GetRowCount() + 3);                    
                    break;
                default:
                    return null;                    
            }
            if(retval != null)
                retval.FixRow = 0;
            return retval;        
        }
              
        public override int GetInfoColCount()
        {
            return 1;
        }

        public override int GetInfoRowCount()
        {
            return 1;
        }
        #endregion
        #region private members

        private List<int> m_oArrRowPos = new List<int>();
        #endregion
    }
}
