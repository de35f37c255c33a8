/*
 * Places the results of a single-label kinetic measurement on a worksheet grid, with cycles across
 * the columns and wells down the rows, optionally interleaved with per-well times. Init must run
 * first to set the time-per-well and all-cycles flags from the section settings, and every count,
 * header and placement method reads them. There is no subsection, so the layout starts one row
 * higher than in the multi-label mapper. Row 0 holds the table and column headers, and header
 * index i sits on virtual row i + 1. ToVirtualPoint returns null when the content type or cycle
 * does not belong in this layout.
 */
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelSingleKineticListMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Set by Init; when true each well takes a value row and a time row, and there is no
        /// per-cycle time row.
        /// </summary>
        private bool m_bTimePerWell = false;
        /// <summary>
        /// Set by Init; when true the columns cover every cycle numbered from 1, otherwise only
        /// FromCycle through ToCycle.
        /// </summary>
        private bool m_bAllCycles = false;
        /// <summary>
        /// A single counter for the one label; only index 0 is valid for AddAdditionalHeader.
        /// </summary>
        private int[] m_iAdditionalHeader = new int[1]{0};
        
        public override void Init()
        {
            if (Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.TimePerWell)
            {
                m_bTimePerWell = true;
            }
            else // no time display has the same mapping as TimePerWell
            {
                m_bTimePerWell = false;
            }

            if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
            {
                m_bAllCycles = true;
            }
            else // from to cycle
            {
                m_bAllCycles = false;
            }
            
        }
        
        /// <summary>
        /// The fixed headers are the row headers, tagged RowHeader by GetFixHeaderTag.
        /// </summary>
        public override int GetFixHeaderCount(int iSubSectionIndex)
        {
            return GetRowCount(iSubSectionIndex);
        }
        public override string GetFixHeader(int iSubSectionIndex, int iIndex)
        {
            return GetRowHeader(iSubSectionIndex, iIndex);
        }

        public override ExcelPoint.ContentTypes GetFixHeaderTag()
        {
            return ExcelPoint.ContentTypes.RowHeader;
        }

        /// <summary>
        /// For example, 96 wells give 96 * 2 + 1 = 193 rows with time per well and 96 + 2 = 98
        /// otherwise; the extended-value row is added before doubling, so with time per well it
        /// costs two rows.
        /// </summary>
        public override int GetRowCount()
        {
            int iCount = DataReducedMapper.GetCellCount();
            if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.Yes)
                iCount++; // smaller or equal sign in front of OD value...
                
            if (m_bTimePerWell)
            {
                iCount *= 2;
                iCount++; //RowHeader (temp)
            }
            else
            {
                iCount+=2; //CycleHeader, RowHeader (temp)
            }

            return iCount;
        }

        public override int GetInfoColCount()
        {
            return 1;
        }

        /// <summary>
        /// Time per well drops the per-cycle time row, leaving two info rows instead of three.
        /// </summary>
        public override int GetInfoRowCount()
        {
            if (m_bTimePerWell)
                return 2;
            return 3;
        }

        /// <summary>
        /// With all cycles there is one column per cycle plus the additional-header counter;
        /// otherwise the range is inclusive, e.g. FromCycle 5 to ToCycle 10 gives 6 columns.
        /// </summary>
        public override int GetColCount()
        {
            if (m_bAllCycles)
                return Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
            
            return Section.GetSettings().ToCycle - Section.GetSettings().FromCycle + 1;
        }

        public override int GetSubSectionCount()
        {
            return 0;
        }

        public override bool HasSubSection()
        {
            return false;
        }

        public override string GetTabelHeader(int index)
        {
            return DataProvider.GetText("CycleNo");
        }

        /// <summary>
        /// With time per well, index 0 is the temperature, even indices are time rows and odd ones
        /// are wells, e.g. index 5 maps to well (5 - 1) / 2 = 2. Otherwise indices 0 and 1 are
        /// cycle time and temperature, and index i is well i - 2.
        /// </summary>
        public override string GetRowHeader(int index)
        {
            int iVirtIndex = 0;
            if (m_bTimePerWell)
            {
                if (index == 0)
                    return DataProvider.GetText("Temp");
                if (index % 2 == 0)
                    return DataProvider.GetText("TimePerWell");

                iVirtIndex = (index - 1) / 2;
            }
            else 
            {
                if (index == 0)
                    return DataProvider.GetText("TimePerCycle");

                if (index == 1)
                    return DataProvider.GetText("Temp");
                
                iVirtIndex = index - 2;
            }

            int iRow = 0;
            int iCol = 0;

            
            // ToRedColRow returns the reduced column and row through the ref arguments; a negative
            // result gives an empty caption.
            ToRedColRow(iVirtIndex, ref iCol, ref iRow);

            //get well name for current choice of direction
            int iRedRow = iRow;
            int iRedCol = iCol;

            if (iRedRow < 0 || iRedCol < 0)
                return "";

            return Section.GetWellName((uint)iRedRow, (uint)iRedCol);
        }

        /// <summary>
        /// Column captions are cycle numbers: index + 1 for all cycles, or index + FromCycle for a
        /// range, e.g. FromCycle 5 and index 0 give 5.
        /// </summary>
        public override string GetColHeader(int index)
        {
            if(m_bAllCycles)
                return "" + (index + 1);
           
            return "" + (index + Section.GetSettings().FromCycle);
        }

        public override string GetSubSectionHeader(int index)
        {
            return "";
        }

        /// <summary>
        /// Every cycle gets exactly one additional header cell.
        /// </summary>
        public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
        {
            return 1; //1->only one content to fill
        }
        
        public override string GetAdditionalHeader(int i)
        {            
            return i.ToString();
        }

        /// <summary>
        /// Throws IndexOutOfRangeException for any index other than 0.
        /// </summary>
        public override void AddAdditionalHeader(int iSubSectionIndex)
        {
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        /// <summary>
        /// Overwrites the counter with the last cycle, replacing any increments made by
        /// AddAdditionalHeader.
        /// </summary>
        public override void UpdateAdditionalHeader(int iLastCycle)
        {
            for (int iSubSection = 0; iSubSection < m_iAdditionalHeader.Length; iSubSection++)
            {
                m_iAdditionalHeader[iSubSection] = iLastCycle;
            }
        }
        
        /// <summary>
        /// Maps a point to a virtual column from its cycle and a virtual row from its well, both
        /// matching the header layout. With time per well, well index 0 lands on row 0 * 2 + 2 = 2
        /// (header index 1) and its time on row 3 (header index 2). Without it, the well lands on
        /// row 0 + 3 = 3, which is header index 2.
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            // point is always a virtual point of this mapper and has to be translated to a world point aftwerwards however
            // it is possible, that ToVirtualPoint is also used by other mappers, so it has to return null if say MeanData
            // is added to the RawPoints...
            ExcelPoint vp = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    //set your column and row
                    vp = new ExcelPoint(point);
                    // CycleToColumn returns -1 for a cycle outside the chosen range, and the final
                    // check turns that into null.
                    vp.Col = CycleToColumn(point.Cycle);

                    vp.Row = ToIndex(point.Col, point.Row);
                    
                    if (m_bTimePerWell)
                    {
                        vp.Row *= 2;
                        vp.Row += 2;
                    }
                    else
                    {
                        vp.Row += 3;
                    }                 
                    break;

                case ExcelPoint.ContentTypes.MeanTime:
                    // Per-well times exist only with time per well, and the per-cycle time row
                    // only without it.
                    if (m_bTimePerWell == false)
                    {
                        return null;
                    }
                    //set your column and row
                    vp = new ExcelPoint(point);
                    vp.Col = CycleToColumn(point.Cycle);

                    vp.Row = ToIndex(point.Col, point.Row);
                    vp.Row *= 2;
                    vp.Row += 3;
                    break;

                case ExcelPoint.ContentTypes.CycleTime:
                    if (m_bTimePerWell == true)
                    {
                        return null;
                    }
                    vp = new ExcelPoint(point);
                    //set your column and row
                    vp.Col = CycleToColumn(point.Cycle);

                    // Row 1 is header index 0, the cycle time caption.
                    vp.Row = 1;
                    break; 

                case ExcelPoint.ContentTypes.CycleTemp:
                    vp = new ExcelPoint(point);
                    //set your column and row
                    vp.Col = CycleToColumn(point.Cycle);

                    // Follows the temperature caption: header index 0 with time per well, 1
                    // otherwise.
                    if (m_bTimePerWell)
                    {
                        vp.Row = 1;
                    }
                    else
                    {
                        vp.Row = 2;                        
                    }
                    break;

                // Placed on the column-header row at the column given by its cycle number and
                // re-tagged as ColHeader, so later steps treat it as an ordinary column caption.
                case ExcelPoint.ContentTypes.AdditionalHeader:
                    vp = new ExcelPoint(point);
                    vp.Col = point.Cycle;
                    vp.Row = 0;
                    vp.ContentType = ExcelPoint.ContentTypes.ColHeader;
                    break;
                

                case ExcelPoint.ContentTypes.ColHeader:
                    // Column header index i lands on column i + 1, the same column CycleToColumn
                    // gives its cycle.
                    vp = new ExcelPoint(point);
                    //we skip a column
                    vp.Col = point.Col + 1;

                    //col header are in the lowest amount of rows
                    vp.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    vp = new ExcelPoint(point);
                    //no column is skipped
                    vp.Col = 0;
                    //we skip the region for cycles and col aso
                    vp.Row = point.Row + 1;
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    vp = new ExcelPoint(point);
                    //no column is skipped
                    vp.Col = 0;
                    vp.Row = 0;
                    break;

                default:
                    //no one else is supported by this mapper
                    return null;
            }
            if (vp != null)
            {
                // invalid chose point, e.g. out of roi
                if (vp.Col < 0 || vp.Row < 0)
                    return null;

                // Every point this mapper returns carries FixRow 0, where the multi-label mapper
                // uses 1.
                vp.FixRow = 0;
            
                return vp;
            }
            return null;
        }

        // for ROI 
        private int CycleToColumn(int cycle)
        {
            // With all cycles, cycle n maps to column n, next to the header column. For a range,
            // FromCycle 5 maps cycle 5 to column 1, and cycles outside 5 to ToCycle map to -1.
            if (m_bAllCycles)
                return cycle;
            if (cycle >= Section.GetSettings().FromCycle && cycle <= Section.GetSettings().ToCycle)
                return cycle - Section.GetSettings().FromCycle + 1;
            return -1;
        }

    }
}
