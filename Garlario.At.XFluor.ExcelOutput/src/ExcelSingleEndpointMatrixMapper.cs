/*
 * Maps single-endpoint results as a plate matrix. Row 0 holds column headers with well column
 * names, column 0 holds row headers with well row names, and each mean value goes at its reduced
 * column and row shifted by one. The grid size and the translation from reduced index to plate row
 * or column both come from DataReducedMapper. ToVirtualPoint places points by content type and
 * returns null for any type it does not handle.
 */
using System;

using Common = Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelSingleEndpointMatrixMapper : ExcelViewModeMapper
    {
        public override int GetRowCount()
        {
            return DataReducedMapper.GetRowCount();
        }

        public override int GetColCount()
        {
            return DataReducedMapper.GetColCount();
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
            // Single Endpoint has no sub section
            return 0;
        }

        public override bool HasSubSection()
        {
            return false;
        }

        public override String GetRowHeader(int index)
        {
            // A negative result from the mapper yields an empty header instead of a well name.
            int iRow = DataReducedMapper.ToDataRow(index);

            if (iRow < 0)
            {
                return "";
            }
            return Section.GetRowWellName((uint)iRow);
        }

        public override String GetColHeader(int index)
        {
            // Same rule as the row headers: a negative reduced column gives an empty header.
            int iCol = DataReducedMapper.ToDataCol(index);

            if (iCol < 0)
            {
                return "";
            }
            return Section.GetColumnWellName((uint)iCol);
        }

        public override String GetSubSectionHeader(int index)
        {
            // Returns the label name for the index even though HasSubSection reports false.
            return Section.GetLabelName(index);
        }

        public override String GetTabelHeader(int index)
        {
            return "TABELHEADER_MATRIX";
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint newPoint = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    // Mean data with column -1 is dropped.
                    if (point.Col == -1)
                    {
                        return null;
                    }
                    newPoint = new ExcelPoint(point);
                    // Example: a mean value at column 2, row 0 goes to cell (3, 1), past header
                    // column 0 and header row 0.
                    newPoint.Col = Convert.ToInt32(point.Col) + 1;
                    newPoint.Row = point.Row + 1;
                    break;
                case ExcelPoint.ContentTypes.ColHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = Convert.ToInt32(point.Col) + 1;
                    newPoint.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.RowHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    newPoint.Row = point.Row + 1;
                    break;
                case ExcelPoint.ContentTypes.TableHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    newPoint.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.SubSectionHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    // Row -1 places the subsection header above row 0. This method keeps negative
                    // positions rather than discarding them.
                    newPoint.Row = -1;
                    break;
                case ExcelPoint.ContentTypes.Temperature:
                    newPoint = new ExcelPoint(point);
                    // Temperatures share row -1, one column past the point's column.
                    newPoint.Col = Convert.ToInt32(point.Col) + 1;
                    newPoint.Row = -1;
                    break;
            } 
            
            // Unhandled content types leave newPoint null and are returned as null.
            if ( newPoint != null )
            {
                newPoint.FixRow = 0;
            }

            return newPoint;
        }
    }
}
