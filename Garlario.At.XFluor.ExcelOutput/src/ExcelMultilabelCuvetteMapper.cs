/*
 * Maps multilabel cuvette results onto a small worksheet grid. It uses one row per label, plus one
 * more when the well mean extended value is on, and one or three columns depending on cuvette
 * blanks. ToVirtualPoint places each point by its content type: row 0 holds the subsection header,
 * row 1 the table header and column headers, column 0 the label row headers, and label data starts
 * at row 2. GetRowCount and GetColCount report the matching grid size.
 */
using System;

using Common = Garlario.At.Common;
using Garlario.At.Common.Results;


namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelMultilabelCuvetteMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// When set, this doubles the row count and the row positions. It starts false and Init
        /// leaves it unchanged.
        /// </summary>
        private bool m_bTimePerWell = false;

        public override void Init()
        {

        }

        public override int GetRowCount()
        {
            // Example: three labels with the well mean setting give 4 rows, or 8 when
            // m_bTimePerWell is set.
            int iNumCells = Section.GetNumberOfLabels();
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
            // Cuvette blanks widen the grid from one column to three.
            if (Section.HasCuvetteBlanks)
            {
                return 3;
            }
            else
            {
                return 1;
            }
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

        public override String GetRowHeader(int index)
        {
            return Section.GetLabelName(index);
        }

        public override String GetColHeader(int index)
        {
            return Section.GetCellHeader(index);
        }

        public override String GetSubSectionHeader(int index)
        {
            return "";
        }

        public override String GetTabelHeader(int index)
        {
            // Always the name of well (0, 0), whatever index is passed.
            return Section.GetWellName(0, 0);
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint newPoint = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.CuvetteData:
                    newPoint = new ExcelPoint(point);
                    // The scan is shifted by one so column 0 stays free for the row headers.
                    newPoint.Col = point.Scan + 1;
                    newPoint.Row = point.Label + 1;
                    if (m_bTimePerWell)
                    {
                        newPoint.Row = newPoint.Row * 2;
                    }
                    // Example: label 0 goes to row 2 (0 + 1, then + 1). That is the row where
                    // RowHeader index 0 is placed, below the column headers in row 1.
                    newPoint.Row = newPoint.Row + 1;
                    break;
                case ExcelPoint.ContentTypes.CuvetteTime:
                    // Time points are dropped unless each well has its own time row.
                    if (!m_bTimePerWell)
                    {
                        return null;
                    }
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = point.Scan + 1;
                    // Unlike data rows, this uses the flattened cell index. Example: index 1 lands
                    // on row 1 * 2 + 2 = 4.
                    newPoint.Row = ToIndex( point.Col, point.Row);
                    newPoint.Row *= 2;
                    newPoint.Row += 2;
                    break;
                case ExcelPoint.ContentTypes.ColHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = Convert.ToInt32(point.Col) + 1;
                    newPoint.Row = 1;
                    break;
                case ExcelPoint.ContentTypes.RowHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    // Offset by two so that header index i sits on the same row as label i's data.
                    newPoint.Row = point.Row + 2;
                    break;
                case ExcelPoint.ContentTypes.TableHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    newPoint.Row = 1;
                    break;
                case ExcelPoint.ContentTypes.SubSectionHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    // Row 0 is reserved for the subsection header, above the table header row.
                    newPoint.Row = 0;
                    break;
                default:
                    return null;
            }
            if (newPoint != null)
            {
                // Any point that maps to a negative column or row is discarded as null.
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
