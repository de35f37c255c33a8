/*
 * Lays out a multi-label kinetic measurement with one subsection per label. Within a subsection,
 * rows list the wells, with either a time row per well or one cycle-time row, and columns list the
 * cycles after a temperature column. Init reads the display settings and sizes the per-label
 * arrays, so it has to run before the count, header and translation methods. ToVirtualPoint turns
 * each incoming data or header point into a sheet position within its label's block, using the
 * same row and column offsets the header methods assume. Additional header columns are counted
 * separately for each label.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    class ExcelMultilabelWellKineticListMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// m_bTimePerWell gives every well two rows (data, then time); otherwise a single
        /// cycle-time row sits above all wells.
        /// </summary>
        private bool m_bTimePerWell = false;
        private bool m_bAllCycles;
        /// <summary>
        /// m_iAdditionalHeader counts extra header columns added per label. m_iLastCycles holds the
        /// highest cycle seen per label and starts at -1.
        /// </summary>
        private int[] m_iAdditionalHeader;
        private int[] m_iLastCycles;

        public override void Init()
        {
            if (this.Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.PerWell)
                m_bTimePerWell = true;
            else
                m_bTimePerWell = false;

            if (this.Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.All)
                m_bAllCycles = true;
            else
                m_bAllCycles = false;

            // Both arrays get one entry per label, and the label index from the caller is used
            // directly as the position.
            m_iAdditionalHeader = new int[this.Section.GetNumberOfLabels()];
            m_iLastCycles = new int[this.Section.GetNumberOfLabels()];

            for (int i = 0; i < m_iAdditionalHeader.Length; i++)
            { 
                m_iAdditionalHeader[i] = 0;
                m_iLastCycles[i] = -1; // invalid
            }
        }

        /// <summary>
        /// Fixed headers here are the row headers, one per row of the label block.
        /// </summary>
        public override int GetFixHeaderCount(int iSubSectionIndex)
        {
            // test done
            return GetRowCount(iSubSectionIndex);
        }

        public override string GetFixHeader(int iSubSectionIndex, int iIndex)
        {
            // test done         
            return GetRowHeader(iSubSectionIndex, iIndex);         
        }

        public override ExcelPoint.ContentTypes GetFixHeaderTag()
        {
            // test done
            return ExcelPoint.ContentTypes.RowHeader;
        }

        /// <summary>
        /// Example: 96 cells without extended value give 96 * 2 = 192 rows per well, or 96 + 1 = 97
        /// rows with a single cycle-time row.
        /// </summary>
        public override int GetRowCount()
        {
            // test done
            int iRes = DataReducedMapper.GetCellCount();

            if(this.Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.Yes)
                iRes++;

            if (m_bTimePerWell)
            {
                iRes *= 2;
            }
            else
            {
                iRes++;
            }
            
            return iRes;
        }

        public override int GetInfoColCount()
        {
            // test done
            return 1;
        }

        /// <summary>
        /// Per-cycle mode adds the cycle-time row to the column-header row.
        /// </summary>
        public override int GetInfoRowCount()
        {
            // test done
            // depends on specific mapper
            if (m_bTimePerWell)
                return 1;
            else
                return 2;
        }

        /// <summary>
        /// The count includes the temperature column. Example: FromCycle 3 and ToCycle 7 give 7 - 3
        /// + 2 = 6, which is five cycles plus temperature; in all-cycles mode only label 0's
        /// additional headers are added.
        /// </summary>
        public override int GetColCount()
        {
            // test done
            if(m_bAllCycles)
                return this.Section.GetNumberOfCycles()+1 + m_iAdditionalHeader[0];
            else
                return this.Section.GetSettings().ToCycle - this.Section.GetSettings().FromCycle + 2;            
        }

        /// <summary>
        /// A negative index falls back to the overall count; otherwise the label's own cycle count
        /// and additional headers are used.
        /// </summary>
        public override int GetColCount(int nIndex)
        {
            if (nIndex < 0)
                return GetColCount();
            else
            {
                return this.Section.GetNumberOfLabelCycles(nIndex)+1 + m_iAdditionalHeader[nIndex];
            }
        }

        public override int GetSubSectionCount()
        {
            // test done
            return this.Section.GetNumberOfLabels();
        }

        public override bool HasSubSection()
        {
            return true;
        }        

        public override string GetTabelHeader(int index)
        {
            // test done
            return DataProvider.GetText("CycleNo");
        }

        /// <summary>
        /// Header index i is placed on sheet row i + 1 (see the RowHeader case of ToVirtualPoint).
        /// </summary>
        public override string GetRowHeader(int index)
        {
            // test done
            // assuming index as row index  
            int nIndex = 0;
            if (m_bTimePerWell == true)
            {
                // Per well, odd indices are time rows and index / 2 is the well ordinal; for
                // example index 4 names the third well.
                if (index % 2 != 0)
                    return DataProvider.GetText("TimePerWell");

                nIndex = index / 2;
            }
            else
            {
                if (index == 0)
                    return DataProvider.GetText("TimePerCycle");

                nIndex = index - 1;
            }

            int col = 0;
            int row = 0;
            // ToRedColRow converts the well ordinal into a reduced column and row; a negative
            // value from it gives an empty header.
            this.ToRedColRow(nIndex, ref col, ref row);
            // --> matrix result format coli, rowi
            int iIndex2 = col;
            int iIndex1 = row;

            // ERROR
            if (iIndex1 < 0 || iIndex2 < 0)
                return "";

            return this.Section.GetWellName((uint)iIndex1, (uint)iIndex2);
        }

        /// <summary>
        /// Header index i is placed on sheet column i + 1, so index 0 (temperature) lands on column
        /// 1. Example: with FromCycle 3, index 1 reads "3", matching CycleToColumn(3) = 1.
        /// </summary>
        public override string GetColHeader(int index)
        {
            // test done
            // assuming index as col index
            if (index == 0)
                return DataProvider.GetText("Temp");

            if (m_bAllCycles == true)
            {
                return "" + index;
            }
            else
            {
                return "" + (index + this.Section.GetSettings().FromCycle - 1);
            }
        }

        /// <summary>
        /// Returns 1 and records the cycle when it is at least the last cycle seen for this label;
        /// otherwise returns 0. Example: cycles 2, 2, 1 give 1, 1, 0.
        /// </summary>
        public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
        {
            if (m_iLastCycles[iSubSection] <= iCycleNumber)
            {
                m_iLastCycles[iSubSection] = iCycleNumber;
                return 1;
            }
            return 0;
        }

        public override string GetAdditionalHeader(int i)
        {
            return i.ToString();
        }

        public override void AddAdditionalHeader(int iSubSectionIndex)
        {
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        /// <summary>
        /// Label tokens with a raw-polarization or extended-dynamic-range suffix get a localized
        /// title; the dynamic-range titles include the label name.
        /// </summary>
        public override string GetSubSectionHeader(int index)
        {
            // test done
            string sLabelName = this.Section.GetLabelToken(index);
            if(sLabelName.EndsWith(".RAW_PARALLEL"))
            {
                return ExcelOutputLocalization.MAPPER_RawData_Parallel;
            }
            if (sLabelName.EndsWith(".RAW_PERPENDICULAR"))
            {
                return ExcelOutputLocalization.MAPPER_RawData_Perp;
            }
            if (sLabelName.EndsWith(".EDR-HighGain"))
            {
                return String.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_HIGH_GAIN, this.Section.GetLabelName(index));
            }
            if (sLabelName.EndsWith(".EDR-LowGain"))
            {
                return String.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_LOW_GAIN, this.Section.GetLabelName(index));
            }

            if (sLabelName.EndsWith(".EDR-ExtendedGain"))
            {
                return String.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_EXTENDED_GAIN, this.Section.GetLabelName(index));
            }
            return this.Section.GetLabelName(index);
        }

        /// <summary>
        /// Column 0 holds row headers, column 1 temperature and column c + 1 the c-th displayed
        /// cycle. Per well, well k's data sits on row 2k + 1 and its time on row 2k + 2; per cycle,
        /// row 1 holds cycle times and well k sits on row k + 2.
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            // Test done
            ExcelPoint virtualPoint = null;

            switch(point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.SubSection = point.Label;

                    // rows/columns offset
                    // CEMultiLabel_CyclesAllSingle
                    if (CycleToColumn(point.Cycle) < 0)
                        return null;
                    // CycleToColumn returns -1 for a cycle outside FromCycle..ToCycle, and that
                    // case has already returned null above.
                    virtualPoint.Col = CycleToColumn(point.Cycle) + 1;

                    // ToIndex turns the point's column and row into a well ordinal. Example:
                    // ordinal 3 lands on row 7 per well, or on row 5 per cycle.
                    virtualPoint.Row = ToIndex(point.Col, point.Row);
                    if (m_bTimePerWell)
                    {
                        virtualPoint.Row *= 2;
                        virtualPoint.Row += 1;
                    }
                    else
                    {
                        virtualPoint.Row += 2;
                    }
                    break;

                case ExcelPoint.ContentTypes.MeanTime:
                    // additional condition here, because this value is already covered by timeperwell conditions
                    if (!m_bTimePerWell)
                        return null;

                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.SubSection = point.Label;
                    // rows/columns offset
                    if (CycleToColumn(point.Cycle) < 0)
                        return null;
                    virtualPoint.Col = CycleToColumn(point.Cycle) + 1;

                    virtualPoint.Row = ToIndex(point.Col, point.Row);
                    // Puts the time directly below the well's data row; ordinal 3 gives row 8.
                    virtualPoint.Row *= 2;  
                    virtualPoint.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.CycleTime:
                    // only supported in one mode
                    if (m_bTimePerWell)
                        return null;

                    virtualPoint = new ExcelPoint(point);
                    // rows/columns offset
                    if (CycleToColumn(point.Cycle) < 0)
                        return null;
                    virtualPoint.Col = CycleToColumn(point.Cycle )+ 1;
                    // Row 1 is the cycle-time row that GetRowHeader labels at index 0 in per-cycle
                    // mode.
                    virtualPoint.Row = 1;

                    break;

                case ExcelPoint.ContentTypes.CycleTemp:
                    virtualPoint = new ExcelPoint(point);

                    // Unlike MeanData, the row comes straight from the point without ToIndex, with
                    // the same per-mode offsets.
                    virtualPoint.Row = point.Row;
                    virtualPoint.Col = 1; // offset by one
                    if (m_bTimePerWell)
                    {
                        // time per well based: header, cycle time header, amount of time header * amount of wells
                        virtualPoint.Row *= 2;
                        virtualPoint.Row += 1;
                    }
                    else
                    {
                        // cycle time based: header, cycle time header, amount of wells
                        virtualPoint.Row += 2;
                    }
                    break;

                case ExcelPoint.ContentTypes.WellTemperature:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.SubSection = point.Label;

                    virtualPoint.Col = 1;   // offsets

                    virtualPoint.Row = ToIndex(point.Col, point.Row);
                    if (m_bTimePerWell)
                    {
                        virtualPoint.Row *= 2;
                        virtualPoint.Row += 1;
                    }
                    else
                    {
                        virtualPoint.Row += 2;
                    }
                    break;

                case ExcelPoint.ContentTypes.AdditionalHeader:

                    virtualPoint = new ExcelPoint(point);
                    // Additional headers go on the column-header row, at the same column as data
                    // for that cycle in all-cycles mode.
                    virtualPoint.Col = point.Cycle + 1;
                    virtualPoint.Row = 0;                    
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    virtualPoint = new ExcelPoint(point);

                    virtualPoint.Col = point.Col + 1; 
                    virtualPoint.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    virtualPoint = new ExcelPoint(point);

                    virtualPoint.Col = 0; 
                    // Row + 1 matches the data layout: per well, header index 0 sits on row 1 with
                    // well 0's data and index 1 on row 2 with its time.
                    virtualPoint.Row = point.Row + 1;
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.Col = 0;
                    virtualPoint.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.SubSectionHeader:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.Col = 0;
                    // Row -1 puts the label title above the block's column-header row.
                    virtualPoint.Row = -1;
                    break;

                default:
                    return null;
            }

            // FixRow 0 goes on every translated point.
            if (virtualPoint != null)
                virtualPoint.FixRow = 0;

            return virtualPoint;
        }      

        /// <summary>
        /// Gives a 0-based offset from the first displayed cycle; for example FromCycle 3 and cycle
        /// 5 give 2.
        /// </summary>
        private int CycleOffset(int cycle)
        {
            // depends on specific mapper
            if (this.Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.All)
            {
                return cycle - 1;
            }
            else
            {
                return cycle - this.Section.GetSettings().FromCycle;  
            }
        }

        /// <summary>
        /// In all-cycles mode the cycle number is used as is, so cycle 1 lands in sheet column 2
        /// after the +1 in ToVirtualPoint.
        /// </summary>
        private int CycleToColumn(int cycle)
        {
            // Test done
            if(m_bAllCycles)
            {
                return cycle;
            }
            else
            {
                // Cycles outside FromCycle..ToCycle map to -1, and ToVirtualPoint drops their
                // points.
                if (cycle >= this.Section.GetSettings().FromCycle && cycle <= this.Section.GetSettings().ToCycle)
                {
                    return cycle - this.Section.GetSettings().FromCycle + 1;
                }
                else
                    return -1;
            }
        }
    }
}
