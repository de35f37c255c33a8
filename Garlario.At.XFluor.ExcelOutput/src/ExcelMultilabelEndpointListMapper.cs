/*
 * Lays out endpoint results of a multi-label measurement as one flat table: each reduced cell gets
 * a row, each label gets a column, and a header row and a header column frame them. Init reads the
 * display-time setting once into m_bTimePerWell. GetRowCount, GetRowHeader and ToVirtualPoint all
 * read that flag, so Init must run before them. When the flag is set each cell takes two rows, a
 * value row followed by a time row. ToVirtualPoint turns each incoming point into its table cell
 * by content type and returns null for types this layout does not show.
 */
using System.Globalization;
using System;

using Garlario.At.Common.Controls;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelMultilabelEndpointListMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// Set only by Init; true when the section shows a time per well, which gives every cell a
        /// second row beneath its value row.
        /// </summary>
        private bool m_bTimePerWell;

        /// <summary>
        /// Must be called before the count, header and mapping methods, since they all branch on
        /// the flag set here.
        /// </summary>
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
            // Starts from the reduced cell count, adds one row for extended values, then doubles
            // for time per well, e.g. 96 cells with extended values and time per well give (96 +
            // 1) * 2 = 194 rows.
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
            // One data column per label; the row-header column is counted separately by
            // GetInfoColCount.
            return Section.GetNumberOfLabels();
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


        public override string GetTabelHeader(int index)
        {
            return "<>";
        }


        public override string GetRowHeader(int index)
        {
            int zindex = 0;

            // In time-per-well layout odd rows are time rows and get a fixed text, while even rows
            // are halved back to the cell index, e.g. row 6 maps to cell 3 and row 7 is the time
            // row under it.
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
            // ToRedColRow fills col and row for the cell index; GetWellName then takes them row
            // first, column second.
            ToRedColRow(zindex, ref col, ref row);

            int iRow = row;
            int iCol = col;

            // Negative values are rejected before the uint cast.
            if ((iRow < 0) || (iCol < 0))
            {
                return "";
            }

            return Section.GetWellName((uint)iRow, (uint)iCol);
        }


        public override string GetColHeader(int index)
        {

            // Headers are chosen by the label token's suffix. A reference suffix is compared
            // ignoring case and picks a fixed header by position: index 0 the first label's name,
            // 1 the reference text, 2 the difference text, and any other index an empty string.
            // The remaining suffixes use the default case-sensitive EndsWith.
            String strToken = Section.GetLabelToken(index);
            //check if the label is a reference
            if (strToken.EndsWith(".REF", true, CultureInfo.InvariantCulture))
            {
                String ret = "";
                //get the parent-name
                if (0 == index)
                {
                    ret = Section.GetLabelName(0);
                }
                else if (1 == index)
                {
                    ret = ExcelOutputLocalization.MAPPER_Reference;
                }
                else if (2 == index)
                {
                    ret = ExcelOutputLocalization.MAPPER_Difference;
                }
                return ret;
            }

            else if (strToken.EndsWith(".RAW_PARALLEL"))
            {
                return ExcelOutputLocalization.MAPPER_RawData_Parallel;

            }
            else if (strToken.EndsWith(".RAW_PERPENDICULAR"))
            {
                return ExcelOutputLocalization.MAPPER_RawData_Perp;

            }
            else if (strToken.EndsWith(".EDR-HighGain"))
            {
                // The gain variants insert the label's own name into a localized format string.
                return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_HIGH_GAIN, Section.GetLabelName(index));
            }
            else if (strToken.EndsWith(".EDR-LowGain"))
            {
                return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_LOW_GAIN, Section.GetLabelName(index));
            }
            else if (strToken.EndsWith(".EDR-ExtendedGain"))
            {
                return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_EXTENDED_GAIN, Section.GetLabelName(index));
            }
            else
            {
                // Any other token shows the label name unchanged.
                string sLabelName = Section.GetLabelName(index);

                return sLabelName;
            }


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
                // Means go to column Label + 1, past the row-header column. Their row is the cell
                // index from ToIndex(Col, Row), doubled first in time-per-well layout, then moved
                // one down past the header row, so cell 3 lands on row 4, or row 7 with times.
                case ExcelPoint.ContentTypes.MeanData:
                    ret = new ExcelPoint(point);
                    ret.Col = point.Label + 1;
                    // + 1 for the header
                    ret.Row = ToIndex(point.Col, point.Row);
                    if (m_bTimePerWell)
                    {
                        ret.Row *= 2;
                    }
                    ret.Row += 1;
                    break;
                case ExcelPoint.ContentTypes.MeanTime:
                    // Times exist only in time-per-well layout; otherwise null tells the caller to
                    // skip them. Each time sits one row below its value, e.g. cell 3 gives 3 * 2 +
                    // 2 = 8, which matches the odd row GetRowHeader labels as a time row.
                    if (false == m_bTimePerWell)
                        return null;
                    ret = new ExcelPoint(point);
                    ret.Col = point.Label + 1;
                    ret.Row = ToIndex(point.Col, point.Row);
                    // two rows per cycle
                    // + 2 for the header
                    ret.Row *= 2;
                    ret.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    // Column headers fill row 0 shifted right past the row-header column. Row
                    // headers fill column 0 shifted down past the header row, so header index 6
                    // sits on row 7 beside the value of cell 3.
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

                case ExcelPoint.ContentTypes.Temperature:
                    // Temperature is placed in column 1 at row -1, which lies before the header
                    // row at 0.
                    ret = new ExcelPoint(point);
                    ret.Col = 1;
                    ret.Row = -1;
                    break;
                default:
                    return null;
            }

            if (null != ret)
            {
                // Every mapped point gets FixRow 0, while the multi-label kinetic cuvette mapper
                // uses 1.
                ret.FixRow = 0;
            }

            return ret;
        }
    }
}
