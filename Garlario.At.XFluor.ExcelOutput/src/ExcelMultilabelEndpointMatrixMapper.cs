/*
 * Lays out a multilabel endpoint section in Excel as one well matrix per label. Row and column
 * counts, and the mapping from sheet indices to data indices, come from DataReducedMapper, while
 * well and label names come from Section. Each label is a subsection whose header text depends on
 * the suffix of its label token. Dual-wavelength reference labels choose measure, reference or
 * difference text by position and by IsMonochromator. ToVirtualPoint turns a logical point into a
 * cell inside its subsection's grid: row 0 holds the subsection header, row 1 the column headers,
 * column 0 the row headers, and data starts at row 2, column 1.
 */
namespace Garlario.At.XFluor.ExcelOutput
{
    using System;
    using System.Globalization;
    using System.Resources;

    public class ExcelMultilabelEndpointMatrixMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// This property is used to decide which label has monochromator/filter 
        /// </summary>
        private bool m_bIsMonochromator;

        /// <summary>
        /// Gets or sets a value indicating whether the current label 
        /// is a monochromator based.
        /// </summary>
        /// <value>true if the label is monochromator based.</value>
        public bool IsMonochromator
        {

            get
            {
                return (this.m_bIsMonochromator);
            }

            set
            {
                this.m_bIsMonochromator = value;
            }

        }
        public override int GetRowCount()
        {
            // The grid is sized by the reduced mapper, so it has exactly the rows and columns that
            // the mapper keeps.
            return (this.DataReducedMapper.GetRowCount());
        }

        public override int GetColCount()
        {
            return (this.DataReducedMapper.GetColCount());
        }

        public override int GetInfoColCount()
        {
            // This is the single row-header column, which is why ToVirtualPoint shifts data one
            // column to the right.
            return (1);
        }

        public override int GetInfoRowCount()
        {
            // This is the single column-header row, which sits at row 1, under the subsection
            // header.
            return (1);
        }

        public override int GetSubSectionCount()
        {
            // Each label becomes one subsection. The label count is cast from the section's
            // unsigned value to int.
            return (int)this.Section.GetNumberOfLabels();
        }

        public override bool HasSubSection()
        {
            return (true);
        }

        public override string GetRowHeader(int index)
        {
            // A negative result means the sheet row has no data row, so the header is left empty
            // instead of asking Section for a well name.
            int dataRow = this.DataReducedMapper.ToDataRow(index);

            if (dataRow < 0)
            {
                return (string.Empty);
            }

            return this.Section.GetRowWellName((uint)dataRow);
        }

        public override string GetColHeader(int index)
        {
            // This works like GetRowHeader: a negative data column gives an empty header.
            int dataCol = this.DataReducedMapper.ToDataCol(index);

            if (dataCol < 0)
            {
                return (string.Empty);
            }

            return (this.Section.GetColumnWellName((uint)dataCol));
        }

        public override string GetSubSectionHeader(int index)
        {
            string labelToken = this.Section.GetLabelToken(index);

            // Only ".REF" is matched ignoring case; the later suffix checks use the default
            // case-sensitive comparison. For a dual-wavelength label the header follows the
            // position: index 0 is the measurement, 1 the reference and 2 the difference. Any
            // other index returns an empty string.
            if (labelToken.EndsWith(".REF", true, CultureInfo.InvariantCulture))
            {
                string resultString = "";
                if (0 == index)
                {
                    if (this.IsMonochromator)
                    {
                        resultString = ExcelOutputLocalization.MAPPER_DualWL_Meas_Mono;
                    }
                    else
                    {
                        resultString = ExcelOutputLocalization.MAPPER_DualWL_Meas_Filter;
                    }
                }
                else if (1 == index)
                {
                    if (this.IsMonochromator)
                    {
                        resultString = ExcelOutputLocalization.MAPPER_DualWL_Ref_Mono;
                    }
                    else
                    {
                        resultString = ExcelOutputLocalization.MAPPER_DualWL_Ref_Filter;
                    }
                }
                else if (2 == index)
                {
                    resultString = ExcelOutputLocalization.MAPPER_DualWL_Diff;
                }
                return resultString;
            }
            else if (labelToken.EndsWith(".RAW_PARALLEL"))
            {
                return (ExcelOutputLocalization.MAPPER_RawData_Parallel);
            }
            else if (labelToken.EndsWith(".RAW_PERPENDICULAR"))
            {
                return (ExcelOutputLocalization.MAPPER_RawData_Perp);
            }
            else if (labelToken.EndsWith(".EDR-HighGain"))
            {
                // For the three extended-dynamic-range suffixes, the label's name is placed into
                // the localized gain text.
                return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_HIGH_GAIN, this.Section.GetLabelName(index));
            }
            else if (labelToken.EndsWith(".EDR-LowGain"))
            {
                return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_LOW_GAIN, this.Section.GetLabelName(index));
            }
            else if (labelToken.EndsWith(".EDR-ExtendedGain"))
            {
                return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_EXTENDED_GAIN, this.Section.GetLabelName(index));
            }
            else
            {
                // Any token without a known suffix is shown by its plain label name.
                return this.Section.GetLabelName(index);
            }
        }

        public override string GetTabelHeader(int index)
        {
            // Every table header is the fixed text "<>", whatever the index.
            return ("<>");
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    {
                        // Mean data with column -1 has no cell in this layout, so the point is
                        // dropped.
                        if (-1 == point.Col)
                        {
                            return (null);
                        }
                        ExcelPoint retPoint = new ExcelPoint(point);
                        // For example, mean data at row 0, column 0 of label 2 maps to subsection
                        // 2, row 2, column 1. That is just past the header row and header column.
                        retPoint.Col = point.Col + 1 + 0;
                        retPoint.Row = point.Row + 2;
                        retPoint.SubSection = point.Label;
                        retPoint.FixRow = 1;

                        return (retPoint);
                    }

                case ExcelPoint.ContentTypes.ColHeader:
                    {
                        ExcelPoint retPoint = new ExcelPoint(point);
                        retPoint.Col = point.Col + 1 + 0;
                        // Column headers always go to row 1, keeping the data column of their
                        // point.
                        retPoint.Row = 0 + 1 + 0;
                        retPoint.FixRow = 1;
                        return (retPoint);
                    }

                case ExcelPoint.ContentTypes.RowHeader:
                    {
                        ExcelPoint retPoint = new ExcelPoint(point);
                        // Row headers take column 0 and use the same +2 row offset as data, so
                        // they line up with their row.
                        retPoint.Col = 0 + 0;
                        retPoint.Row = point.Row + 2;
                        retPoint.FixRow = 1;
                        return (retPoint);
                    }

                case ExcelPoint.ContentTypes.TableHeader:
                    {
                        ExcelPoint retPoint = new ExcelPoint(point);
                        retPoint.Col = 0 + 0;
                        // The table header fills the corner cell at row 1, column 0, where the
                        // header row meets the header column.
                        retPoint.Row = 0 + 1;
                        retPoint.FixRow = 1;
                        return (retPoint);
                    }

                case ExcelPoint.ContentTypes.SubSectionHeader:
                    {
                        ExcelPoint retPoint = new ExcelPoint(point);
                        retPoint.Col = 0 + 0;
                        // The subsection header sits at row 0, column 0, above the grid.
                        retPoint.Row = 0 + 0;
                        retPoint.FixRow = 1;
                        return (retPoint);
                    }
                    
                case ExcelPoint.ContentTypes.Temperature:
                    {
                        ExcelPoint retPoint = new ExcelPoint(point);
                        retPoint.Col = 0 + 1;
                        // The temperature cell goes to row -1, column 1, one row above the
                        // subsection header.
                        retPoint.Row = 0 - 1;
                        retPoint.FixRow = 1;
                        return (retPoint);
                    }
                default:
                    // Any other content type has no place in this layout and maps to null.
                    return (null);
            }
        }
    }
}
