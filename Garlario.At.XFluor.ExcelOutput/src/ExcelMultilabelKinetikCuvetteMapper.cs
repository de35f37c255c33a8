/*
 * Lays out kinetic cuvette results with one subsection per label. Each subsection is a table with
 * cycles as rows and a time column, followed by either a value column alone or value, blank and
 * difference columns. Init sizes m_iAdditionalHeader to the label count; AddAdditionalHeader then
 * counts extra header rows per label, and GetRowCount adds label 0's count to the number of
 * cycles. ToVirtualPoint routes each point to its cell by content type, tags cuvette data with its
 * label as subsection, and drops any point that would land at a negative row or column.
 */
using Garlario.At.Common.Results;
using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelMultilabelKinetikCuvetteMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Branches in GetInfoRowCount and ToVirtualPoint read this flag to choose between the
        /// per-value time layout and the per-cycle time layout.
        /// </summary>
        private bool m_bTimePerWell;
        private int m_nSubSection;
        /// <summary>
        /// One counter per label of header rows added through AddAdditionalHeader. Init creates it,
        /// so Init must run before AddAdditionalHeader or GetRowCount.
        /// </summary>
        private int[] m_iAdditionalHeader;

        public override void Init()
        {
            m_iAdditionalHeader = new int[Section.GetNumberOfLabels()];
            for (int iIndex = 0; iIndex < m_iAdditionalHeader.Length; iIndex++)
            {
                m_iAdditionalHeader[iIndex] = 0;
            }
        }

        /// <summary>
        /// returns how many colums before data </summary>
        public override int GetFixHeaderCount(int iSubSectionIndex)
        {
            // The fixed header spans as many columns as the data table and shows the column
            // headers, so both come from the subsection overloads of GetColCount and GetColHeader.
            return GetColCount(iSubSectionIndex);
        }

        /// <summary>
        /// return fix header Text </summary>
        public override string GetFixHeader(int iSubSectionIndex, int iIndex)
        {
            return GetColHeader(iSubSectionIndex, iIndex);
        }

        /// <summary>
        /// returns ContenType of FixHeader</summary>
        public override ExcelPoint.ContentTypes GetFixHeaderTag()
        {
            return ExcelPoint.ContentTypes.ColHeader;
        }

        public override int GetRowCount()
        {
            // Rows are the cycles plus the additional header rows counted for label 0 only, e.g.
            // 10 cycles with one additional header give 11 rows.
            int rows = Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
            return rows;
        }

        public override int GetColCount()
        {
            // With cuvette blanks the columns are time, value, blank and difference; without them
            // only time and value.
            if (Section.HasCuvetteBlanks)
            {
                // two colums for measurement, two for blanks 
                return 4;
            }

            return 2;
        }

        public override int GetInfoColCount()
        {
            return 1;
        }

        public override int GetInfoRowCount()
        {
            // Three info rows in the per-cycle time layout, two when times are shown per well.
            if (m_bTimePerWell)
                return 2;
            return 3;
        }

        public override int GetSubSectionCount()
        {
            // Each label becomes its own subsection, headed by the label name from
            // GetSubSectionHeader.
            int iSubSections = Section.GetNumberOfLabels();
            return iSubSections;
        }

        public override bool HasSubSection()
        {
            return true;
        }

        public override string GetTabelHeader(int index)
        {
            return "";
        }

        public override void SetSubSectionLevel(int nSub)
        {
            m_nSubSection = nSub;
        }

        public override string GetRowHeader(int index)
        {
            // Row headers are one-based cycle numbers, so index 0 shows "1".
            return "" + (index + 1);
        }

        public override string GetColHeader(int index)
        {
            int iCol = 0;

            // Index 0 is the time column. The rest shift down by one, so 1, 2 and 3 give value,
            // blank and difference, and any later index gives an empty string.
            iCol = index - 1;

            //----------------------time---------------------------------
            if (index == 0)
            {
                return DataProvider.GetText("TimePerCycle");
            }

            //----------------------MEAN VALUES-----------------------------
            if ((iCol == 0))
            {
                return ExcelOutputLocalization.MAPPER_Value;
            }
            else if ((iCol == 1))
            {
                return ExcelOutputLocalization.MAPPER_Blank;
            }
            else if ((iCol == 2))
            {
                return ExcelOutputLocalization.MAPPER_Diff;
            }

            return "";
        }

        public override string GetSubSectionHeader(int index)
        {
            string strName = Section.GetLabelName(index);
            return strName;
        }

        public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
        {
            return 1;
        }

        public override string GetAdditionalHeader(int i)
        {
            // The additional header text is just the number passed in.
            return "" + i;
        }

        public override void AddAdditionalHeader(int iSubSectionIndex)
        {
            // Counts one more header row for the given label; an index outside the label range
            // throws IndexOutOfRangeException.
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        /// <summary>
        /// puts an excelpoint from the enumeration in the given cells */
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint ret = null;
            switch (point.ContentType)
            {
                // Well-based means and their times are not shown in this cuvette layout and are
                // dropped.
                case ExcelPoint.ContentTypes.MeanData:
                    return null;
                case ExcelPoint.ContentTypes.MeanTime:
                    return null;

                case ExcelPoint.ContentTypes.CuvetteData:
                    ret = new ExcelPoint(point);
                    // Cycles are one-based, so CycleToColumn gives cycle - 1, and rows 0 and 1
                    // hold the subsection and column headers; cycle 1 lands on row 2. The column
                    // is Scan + 2, past the row-header and time columns, e.g. scan 0 goes to
                    // column 2 under the value header. With times per well it is Scan * 2 + 2,
                    // leaving room for each value's time in the next column.
                    ret.Row = CycleToColumn(point.Cycle);
                    // + 2 for the header
                    ret.Row += 2;
                    if (false == m_bTimePerWell)
                    {
                        ret.Col = point.Scan + 2; ;
                    }
                    else
                    {
                        ret.Col = point.Scan;
                        ret.Col *= 2;
                        ret.Col += 2;
                    }
                    int iSubSection = point.Label;
                    ret.SubSection = iSubSection;
                    break;
                case ExcelPoint.ContentTypes.CuvetteTime:
                    if (false == m_bTimePerWell)
                        return null;
                    ret = new ExcelPoint(point);
                    // Each cuvette time sits one column right of its value when times are per
                    // well, e.g. scan 1 has its value at column 4 and its time at column 5.
                    ret.Row = CycleToColumn(point.Cycle);
                    // + 2 for the header
                    ret.Row += 2;
                    ret.Col = point.Scan; // 0 is col
                    // two colums per value
                    ret.Col *= 2;
                    // +3 for the header, two cols per data, 0 is col
                    ret.Col += 3;
                    int iSub = point.Label;
                    ret.SubSection = iSub;
                    break;
                case ExcelPoint.ContentTypes.CycleTime:
                    if (true == m_bTimePerWell)
                        return null;
                    ret = new ExcelPoint(point);
                    // In the per-cycle layout each cycle's time fills column 1, under the time
                    // header, on that cycle's row.
                    ret.Col = 1;
                    ret.Row = CycleToColumn(point.Cycle);
                    ret.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = point.Col + 1;
                    ret.Row = 1;
                    break;

                case ExcelPoint.ContentTypes.AdditionalHeader:
                    ret = new ExcelPoint(point);
                    // Additional headers are turned into row headers in column 0 at row Cycle + 1.
                    ret.Row = point.Cycle + 1;
                    ret.Col = 0;
                    ret.ContentType = ExcelPoint.ContentTypes.RowHeader;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    // Row header index 0 ("1") lands on row 2, beside the data of cycle 1.
                    ret.Row = point.Row + 2;
                    break;

                case ExcelPoint.ContentTypes.SubSectionHeader:
                    // The label name takes the top-left cell of its subsection; the column and
                    // table headers take the row beneath it.
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    ret.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.TableHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    ret.Row = 1;
                    break;
                default:
                    return null;
            }

            if (null != ret)
            {
                // A point with a negative coordinate, e.g. a negative Scan, is dropped. The rest
                // get FixRow 1, where the endpoint list mappers use 0.
                if (ret.Col < 0 || ret.Row < 0)
                    return null;
                ret.FixRow = 1;
            }

            return ret;
        }


        /// <summary>
        /// Offsets a cycle by the first displayed cycle: 1 when the display-cycle setting is First,
        /// FromCycle otherwise, e.g. cycle 7 with FromCycle 5 gives 2.
        /// </summary>
        private int CycleOffset(int cycle)
        {
            if (MeasurementSectionSettings.DisplayCycles.First == Section.GetSettings().DisplayCycle)
                return (cycle - 1);
            else
                return ((cycle) - Section.GetSettings().FromCycle);
        }

        /// <summary>
        /// Maps a one-based cycle number to a zero-based row offset regardless of the display-cycle
        /// setting.
        /// </summary>
        private int CycleToColumn(int cycle)
        {
            return (cycle - 1);
        }
    }
}
