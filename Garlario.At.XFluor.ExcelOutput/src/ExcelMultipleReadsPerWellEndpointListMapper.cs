/*
 * Lays out multiple-reads-per-well endpoint results as one flat table: each reduced cell gets a
 * row and each read position gets a column, with column headers taken from the section's cell
 * headers. Init caches the time-per-well setting. GetRowCount, GetRowHeader and ToVirtualPoint
 * read it to give each cell a value row followed by a time row. ToVirtualPoint places reads and
 * their times by scan and cell index, and drops well means and any point at a negative coordinate.
 */
using Garlario.At.Common.Results;
using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelMultipleReadsPerWellEndpointListMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Set only by Init; when true, every cell takes two rows instead of one.
        /// </summary>
        private bool m_bTimePerWell;

        public override void Init()
        {
            if (MeasurementSectionSettings.DisplayTimes.TimePerWell == Section.GetSettings().DisplayTime)
            {
                m_bTimePerWell = true;
            }
            else
            {
                m_bTimePerWell = false;
            }
        }

        public override int GetRowCount()
        {
            // Cell count, plus one with extended values, doubled for time per well, e.g. 24 cells
            // without extended values but with time per well give 48 rows.
            int row = DataReducedMapper.GetCellCount();
            if (MeasurementSectionSettings.ExtendedValues.YES == Section.GetSettings().ExtendedValue)
            {
                row++;
            }
            if (m_bTimePerWell)
            {
                row *= 2;
            }
            return row;

        }

        public override int GetColCount()
        {
            // One column per cell header; the well-name column is extra and is counted by
            // GetInfoColCount.
            return Section.GetCellHeaderCount();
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


        public override string GetTabelHeader(int nIndex)
        {
            // The corner cell above the well-name column holds the localized "Well" text.
            return DataProvider.GetText("Well");
        }


        public override string GetRowHeader(int index)
        {
            int zindex = 0;

            // In time-per-well layout odd rows are time rows, and even rows are halved back to the
            // cell index, e.g. row 8 is cell 4.
            if (m_bTimePerWell)
            {
                if (0 != (index) % 2)
                {
                    return DataProvider.GetText("TimePerWell");
                }
                zindex = index / 2;
            }
            else
            {
                zindex = index;
            }

            int row = 0;
            int col = 0;
            ToRedColRow(zindex, ref col, ref row);

            int iRow = row;
            int iCol = col;

            // A negative plate position gives an empty header instead of being cast to uint.
            if ((iRow < 0) || (iCol < 0))
            {
                return "";
            }

            return Section.GetWellName((uint)iRow, (uint)iCol);
        }

        public override string GetColHeader(int index)
        {
            return Section.GetCellHeader(index);
        }

        public override string GetSubSectionHeader(int index)
        {
            return "";
        }

        /// <summary>
        /// puts an excelpoint from the enumeration in the given cells */
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint ret = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    return null;
                case ExcelPoint.ContentTypes.MeanTime:
                    return null;
                case ExcelPoint.ContentTypes.MultipleReadsPerWell:
                    ret = new ExcelPoint(point);
                    // Each read goes to column Scan + 1, past the well-name column. Its row is the
                    // cell index plus one, with the index doubled first in time-per-well layout,
                    // e.g. scan 2 of cell 4 lands at column 3, row 5, or row 9 with times.
                    ret.Col = point.Scan + 1;
                    // + 1 for the header
                    ret.Row = ToIndex(point.Col, point.Row);
                    if (m_bTimePerWell)
                    {
                        ret.Row *= 2;
                    }
                    ret.Row += 1;
                    break;
                case ExcelPoint.ContentTypes.MultipleReadsPerWellTime:
                    // Read times appear only with time per well, in the row beneath their value,
                    // e.g. cell 4 gives row 10.
                    if (false == m_bTimePerWell)
                        return null;
                    ret = new ExcelPoint(point);
                    ret.Col = point.Scan + 1;
                    ret.Row = ToIndex(point.Col, point.Row);
                    // two rows per cycle
                    // + 2 for the header
                    ret.Row *= 2;
                    ret.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = point.Col + 1;
                    ret.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    ret.Row = point.Row + 1;
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    ret = new ExcelPoint(point);
                    ret.Col = 0;
                    ret.Row = 0;
                    break;
                default:
                    return null;
            }

            if (null != ret)
            {
                // Points with a negative coordinate are dropped; the rest get FixRow 0.
                if (ret.Col < 0 || ret.Row < 0)
                    return null;
                ret.FixRow = 0;
            }

            return ret;
        }
    }
}
