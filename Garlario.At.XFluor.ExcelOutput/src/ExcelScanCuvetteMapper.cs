using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.ExcelOutput
{
    /// <summary>
    /// Lays out one sub-section per cell from DataReducedMapper, with cycles down the rows and
    /// scans across the columns, plus blank and difference rows when the section has cuvette
    /// blanks.
    /// </summary>
    public class ExcelScanCuvetteMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Init leaves this false, so every time-per-well branch in this class is skipped.
        /// </summary>
        private bool m_bTimePerWell = false;

        public override void Init()
        {
        }

        public override int GetRowCount()
        {
            // Three rows are data, blank and difference, which matches the index 1 and 2 cases in
            // GetRowHeader and GetTabelHeader.
            if (Section.HasCuvetteBlanks)
                return 3;
            return 1;
        }

        public override int GetColCount()
        {
            int iCount;

            iCount = Section.GetCellHeaderCount(); //number of columns = number of scans

            // Each scan gets a data column and a time column, plus one leading column. For
            // example, 4 scans give 2 * 4 + 1 = 9 columns.
            if (m_bTimePerWell)
                iCount = (2 * iCount + 1);

            return iCount;
        }

        public override int GetInfoColCount()
        {
            return 1;
        }

        public override int GetInfoRowCount()
        {
            if (m_bTimePerWell)
                return 2;
            return 3;
        }

        public override int GetSubSectionCount()
        {
            int iCount = DataReducedMapper.GetCellCount();

            return iCount;
        }

        public override bool HasSubSection()
        {
            return true;
        }

        public override string GetTabelHeader(int index)
        {
            int iVirtIndex = 0;

            iVirtIndex = index;
            
            int iRow = 0;
            int iCol = 0;

            ToRedColRow(iVirtIndex, ref iCol, ref iRow);

            //get well name for current choice of direction
            int iRedRow = iRow;
            int iRedCol = iCol;

            // Only indices below -1 are rejected, so -1 still reaches the uint casts below.
            if (iRedRow < -1 || iRedCol < -1)
                return "";

            if (index == 0)
            {
                return Section.GetWellName((uint)iRedRow, (uint)iRedCol);
            }
            if (index == 1)
            {
                return ExcelOutputLocalization.MAPPER_Blank;
            }
            if (index == 2)
            {
                return ExcelOutputLocalization.MAPPER_Diff;
            }

            return Section.GetWellName((uint)iRedRow, (uint)iRedCol);
        }

        public override string GetRowHeader(int index)
        {
            if (index == 0)
            {
                return Section.GetLabelName(index);
            }
            if (index == 1)
            {
                return ExcelOutputLocalization.MAPPER_Blank;
            }
            if (index == 2)
            {
                return ExcelOutputLocalization.MAPPER_Diff;
            }

            return (index + 1).ToString();
        }

        public override string GetColHeader(int index)
        {
            int iVirtIndex = 0;
            if (m_bTimePerWell)
            {
                // first column with col headers is temperatur
                if (index == 0)
                    return DataProvider.GetText("Temp");

                // mod 2 == 0 is the pairwise TimePerWell column
                // just write text in header and continue with the next column of sample number
                if (index % 2 == 0)
                    return DataProvider.GetText("TimePerWell");

                iVirtIndex = index / 2;
            }
            else
            {
                iVirtIndex = index;
            }

            int iRow = 0;
            int iCol = 0;

            ToRedColRow(iVirtIndex, ref iCol, ref iRow);

            // The header uses iVirtIndex directly; the row and column from ToRedColRow are not
            // used here.
            string strQH = Section.GetCellHeader(iVirtIndex);

            return strQH;
        }

        public override string GetSubSectionHeader(int index)
        {
            return DataProvider.GetText("Wavelength/Well");
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            // point is always a virtual point of this mapper and has to be translated to a world point aftwerwards however
            // it is possible, that ToVirtualPoint is also used by other mappers, so it has to return null if say MeanData
            // is added to the RawPoints...
            ExcelPoint vp = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    return null; // not supported for Scan
                    
                case ExcelPoint.ContentTypes.MeanTime:
                    return null; // not supported for Scan

                case ExcelPoint.ContentTypes.CuvetteData:
                    vp = new ExcelPoint(point);

                    // Row 0 is the sub-section header and row 1 holds the column headers, so cycle
                    // 1 lands on row 2.
                    vp.Row = CycleToColumn(point.Cycle);

                    //we skip the region for temperatures aso
                    vp.Row += 2;

                    //calculate the col by evaluation the mode
                    if (m_bTimePerWell == false)
                    {
                        // Column 0 holds row headers, so scan n sits in column n + 1.
                        vp.Col = point.Scan + 1;
                    }
                    else
                    {
                        // if time per well the data is paired - data and time
                        // the first col is for the cycle and unit
                        vp.Col = point.Scan;
                        // Data takes the even columns from 2 onward (scan 0 -> 2, scan 1 -> 4),
                        // and the matching time sits one to the right.
                        vp.Col *= 2;
                        vp.Col += 2;
                    }
                        
                    //make it an absolute address first
                    int iIndex = ToIndex(point.Col, point.Row);
                    // The sub-section is the well index, so each well gets its own block.
                    vp.SubSection = iIndex;
                    break;

                case ExcelPoint.ContentTypes.CuvetteTime:
                    if (m_bTimePerWell == false)
                    {
                        return null;
                    }
                    vp = new ExcelPoint(point);

                    vp.Row = CycleToColumn(point.Cycle);

                    //we skip the region for temperatures aso
                    vp.Row += 2;

                    // we skip 2 cols for cycle and wavelength
                    // calculate the col by evaluation the mode
                    vp.Col = point.Scan;
                    vp.Col *= 2;
                    // This is one column right of the CuvetteData cell for the same scan (scan 0
                    // -> 3).
                    vp.Col += 3;

                    //make it an absolute address first
                    int iIndex1 = ToIndex(point.Col, point.Row);
                    vp.SubSection = iIndex1;
                    break;

                case ExcelPoint.ContentTypes.CycleTime:
                    if (m_bTimePerWell == true)
                        return null;
                    
                    vp = new ExcelPoint(point);
                    vp.Col = 1;

                    vp.Row = CycleToColumn(point.Cycle);

                    //we skip the region for temperatures aso
                    vp.Row += 2;

                    //make it an absolute address first
                    int iIndex3 = ToIndex(point.Col, point.Row);
                    // This adds to the copied SubSection rather than assigning it, so the result
                    // depends on the value the caller set.
                    vp.SubSection += iIndex3;
                    break;

                case ExcelPoint.ContentTypes.CycleTemp:
                    vp = new ExcelPoint(point);
                    //we skip 1 col for cycle
                    if (m_bTimePerWell == true)
                        vp.Col = 1;
                    else
                        vp.Col = 2;

                    vp.Row = CycleToColumn(point.Cycle);

                    //make it an absolute address first
                    int iIndex4 = ToIndex(point.Col, point.Row);
                    // Here the well index is added before the row offset, unlike the other cases,
                    // where the offset comes first.
                    vp.SubSection += iIndex4;

                    //we skip the region for temperatures aso
                    vp.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    vp = new ExcelPoint(point);
                    //we skip a column
                    vp.Col = point.Col + 1;

                    //col header are in the lowest amount of rows
                    vp.Row = 1;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    vp = new ExcelPoint(point);
                    //no column is skipped
                    vp.Col = 0;
                    //we skip the region for cycles and col aso
                    vp.Row = point.Row + 2;
                    break;

                case ExcelPoint.ContentTypes.SubSectionHeader:
                    vp = new ExcelPoint(point);
                    //no column is skipped
                    vp.Col = 0;
                    vp.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    vp = new ExcelPoint(point);
                    //no column is skipped
                    vp.Col = 0;
                    vp.Row = 1;
                    break;

                default:
                    //no one else is supported by this mapper
                    return null;
            }
            if (vp != null)
            {
                // Invalid chosen Points, do not translat the (xxxData/xxxTime)
                if (vp.Col < 0 || vp.Row < 0)
                    return null;

                // Every point produced by this mapper is marked with FixRow 1.
                vp.FixRow = 1;

                return vp;
            }
            return null;
        }

        private int CycleOffset(int cycle)
        {
            // This offset depends on the cycle-range settings, while CycleToColumn ignores them.
            if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
            {
                return cycle - 1;
            }
            return cycle - Section.GetSettings().FromCycle;
        }
        private int CycleToColumn(int cycle)
        {
            // Cycle numbers start at 1, so cycle 1 maps to index 0.
            return cycle - 1;
        }
    }
}
