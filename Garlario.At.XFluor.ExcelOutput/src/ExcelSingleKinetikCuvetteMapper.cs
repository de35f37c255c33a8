/*
 * Lays out kinetic cuvette results for a single well as one table with cycles as rows, a time
 * column and value, blank and difference columns. The row of every point depends on the section's
 * rotation setting. With Rot90, CycleToColumn and RowOfMode both move rows one up compared with
 * the unrotated layout, so headers and data shift together. AddAdditionalHeader counts extra
 * header rows in a one-element array, and GetRowCount adds that count to the number of cycles.
 * ToVirtualPoint picks each point's cell by content type and drops types this layout does not
 * show.
 */
using Garlario.At.Common.Results;
using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelSingleKinetikCuvetteMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Chooses between per-value cuvette times and per-cycle times in ToVirtualPoint.
        /// </summary>
        private bool m_bTimePerWell;

        /// <summary>
        /// Holds one counter, for subsection 0 only; AddAdditionalHeader with any other index
        /// throws IndexOutOfRangeException.
        /// </summary>
        private int[] m_iAdditionalHeader = new int[1];

        /// <summary>
        /// Nothing to prepare here. The header counter is created with the object, so it is not
        /// reset by repeated Init calls.
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// returns how many colums before data </summary>
        public override int GetFixHeaderCount(int iSubSectionIndex)
        {
            // The fixed header spans the data columns and shows their headers, via the subsection
            // overloads of GetColCount and GetColHeader.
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
            // Cycles plus the counted additional header rows, e.g. 20 cycles and one additional
            // header give 21 rows.
            int rows = Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
            return rows;
        }

        public override int GetColCount()
        {
            // Columns are time, value, blank and difference with cuvette blanks; otherwise time
            // and value only.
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
            return 1;
        }

        public override int GetSubSectionCount()
        {
            return 0;
        }

        public override bool HasSubSection()
        {
            return false;
        }

        public override string GetRowHeader(int index)
        {
            // Row headers are one-based cycle numbers, so index 0 shows "1".
            return "" + (index + 1);
        }

        public override string GetColHeader(int index)
        {
            int iCol = 0;

            // Index 0 is the time column. Indexes 1, 2 and 3 give value, blank and difference, and
            // any later index gives an empty string.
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
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        public override string GetSubSectionHeader(int index)
        {
            return "";
        }

        public override string GetTabelHeader(int index)
        {
            // The table header is the name of the well at row 0, column 0.
            return Section.GetWellName(0, 0);
        }

        /// <summary>
        /// puts an excelpoint from the enumeration in the given cells */
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint ret = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.CuvetteData:
                    ret = new ExcelPoint(point);
                    // Values go to column Scan + 2, past the row-header and time columns. Cycle 1
                    // lands on row 2 without rotation and on row 1 with Rot90.
                    ret.Col = point.Scan + 2;
                    // + 1 for the header
                    ret.Row = CycleToColumn(point.Cycle);
                    ret.Row += 1;
                    break;
                case ExcelPoint.ContentTypes.CuvetteTime:
                    // Cuvette times appear only with time per well, in the value's column at row
                    // CycleToColumn * 2 + 2, e.g. cycle 1 without rotation gives row 4.
                    if (false == m_bTimePerWell)
                        return null;
                    ret = new ExcelPoint(point);
                    ret.Col = point.Scan + 2;
                    // two rows per cycle
                    // + 2 for the header
                    ret.Row = CycleToColumn(point.Cycle);
                    ret.Row *= 2;
                    ret.Row += 2;
                    break;
                case ExcelPoint.ContentTypes.CycleTime:
                    if (true == m_bTimePerWell)
                        return null;
                    ret = new ExcelPoint(point);
                    // In the per-cycle layout each cycle's time fills column 1 on that cycle's
                    // row, e.g. cycle 3 unrotated lands on row 4.
                    ret.Col = 1;
                    // + 1 for the header
                    ret.Row = CycleToColumn(point.Cycle);
                    ret.Row += 1;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = point.Col + 1;
                    // Header rows go through RowOfMode so they move with the data under Rot90.
                    // Column and table headers sit on row 1, or on row 0 when rotated.
                    ret.Row = RowOfMode(0x1);
                    break;

                case ExcelPoint.ContentTypes.AdditionalHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    // Additional headers stay in column 0 at row Cycle + 1, shifted like the other
                    // headers, e.g. cycle 1 gives row 2 unrotated and row 1 rotated.
                    ret.Row = RowOfMode(point.Cycle + 1);
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    // Row header index 0 lands on row 2 unrotated, beside the data of cycle 1.
                    ret.Row = RowOfMode(point.Row + 2);
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    ret.Row = RowOfMode(0x1);
                    break;
                case ExcelPoint.ContentTypes.SubSectionHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    // The subsection header stays at row 0 whatever the rotation.
                    ret.Row = 0;
                    break;

                default:
                    return null;
            }

            if (null != ret)
            {
                // Every mapped point gets FixRow 0.
                ret.FixRow = 0;
            }

            return ret;
        }

        private int CycleToColumn(int cycle)
        {
            //if  we turn the table (rotate) we must add an extraline for additionalheaders
            if (MeasurementSectionSettings.Rotations.Rot90 == Section.GetSettings().Rotation)
            {
                // Cycle numbers become row offsets one less than the cycle under Rot90 and
                // unchanged otherwise, e.g. cycle 3 gives 2 or 3.
                return cycle - 1;
            }
            else
            {
                return cycle;
            }
        }

        /// <summary>
        /// Applies the same one-row shift to header rows under Rot90, so headers stay aligned with
        /// the cycle rows.
        /// </summary>
        private int RowOfMode(int nRow)
        {
            //if  we turn the table (rotate) we must add an extraline for additionalheaders
            if (MeasurementSectionSettings.Rotations.Rot90 == Section.GetSettings().Rotation)
                return nRow - 1;

            return nRow;
        }
    }
}
