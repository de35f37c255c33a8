/*
 * Maps single cuvette results onto a worksheet grid. Row 0 holds the table header and column
 * headers, column 0 the numbered cuvette row headers, and each cuvette's data fills its own row
 * with one column per scan. The row count comes from DataReducedMapper's cell count, plus one for
 * the well mean setting, and is doubled when m_bTimePerWell gives every cuvette an extra time row.
 * ToVirtualPoint turns each incoming point into its grid cell and returns null for mean values and
 * for points that would land at a negative position.
 */
using System;

using Common = Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelSingleCuvetteMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Starts false and Init leaves it unchanged; when true, data rows and time rows
        /// interleave.
        /// </summary>
        private bool m_bTimePerWell = false;

        public override void Init()
        {
        }

        public override int GetRowCount()
        {
            // Example: 5 cells with the well mean setting give 6 rows, or 12 with m_bTimePerWell.
            int iNumCells = DataReducedMapper.GetCellCount();
            if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.Wellmean)
            {
                iNumCells++;
            }

            if (m_bTimePerWell)
            {
                iNumCells *= 2;
            }

            return iNumCells;
        }

        public override int GetColCount()
        {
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
            // Single Cuvette has no sub section
            return 0;
        }

        public override bool HasSubSection()
        {
            return false;
        }

        public override String GetTabelHeader(int nIndex)
        {
            return this.DataProvider.GetText("TABELHEADER_CLASSIC_MULTI");
        }

        public override String GetRowHeader(int index)
        {
            // Row headers are numbered from 1, so index 0 becomes cuvette 1.
            return String.Format(ExcelOutputLocalization.CUVETTE, index + 1);
        }

        public override String GetColHeader(int index)
        {
            return Section.GetCellHeader(index);
        }

        public override String GetSubSectionHeader(int index)
        {
            return "";
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint newPoint = null;
            switch (point.ContentType)
            {
                // Mean values have no place in this layout and are dropped.
                case ExcelPoint.ContentTypes.MeanData:
                    return null;
                case ExcelPoint.ContentTypes.MeanTime:
                    return null;
                case ExcelPoint.ContentTypes.CuvetteData:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = point.Scan + 1;
                    // ToIndex flattens the cell's column and row into one position. Example: index
                    // 2 lands on row 3, or on row 5 with m_bTimePerWell.
                    newPoint.Row = ToIndex( point.Col, point.Row);
                    if ( m_bTimePerWell )
                    {
                        newPoint.Row = newPoint.Row * 2;
                    }
                    newPoint.Row = newPoint.Row + 1;
                    break;
                case ExcelPoint.ContentTypes.CuvetteTime:
                    if (!m_bTimePerWell)
                    {
                        return null;
                    }
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = point.Scan + 1;
                    newPoint.Row = ToIndex( point.Col, point.Row);
                    // The time row sits directly below its data row: index 2 gives row 6, one past
                    // data row 5.
                    newPoint.Row *= 2;
                    newPoint.Row += 2;
                    break;
                case ExcelPoint.ContentTypes.ColHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = Convert.ToInt32(point.Col) + 1;
                    newPoint.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.RowHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    // Shifted by one to line up with the data rows, which start below header row
                    // 0.
                    newPoint.Row = point.Row+1;
                    break;
                case ExcelPoint.ContentTypes.TableHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    newPoint.Row = 0;
                    break;
                default:
                    return null;
            }
            if (newPoint != null)
            {
                // Negative positions are discarded as null.
                if (newPoint.Col < 0 || newPoint.Row < 0)
                {
                    return null;
                }

                newPoint.FixRow = 0;
            }
            return newPoint;
        }
    }
}
