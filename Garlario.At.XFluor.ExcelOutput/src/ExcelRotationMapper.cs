/*
 * Maps Excel cell layout for a measurement section, either as given by the view-mode mapper or
 * turned when the section's rotation setting is Rotate90CW. The constructor reads that setting
 * once. Row, column and info counts are then swapped when rotation is on. ToRotationPoint converts
 * single cell positions the same way, so counts and points stay consistent.
 */
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelRotationMapper
    {
        IMeasurementSection m_oSection;
        ExcelViewModeMapper m_oViewModeMapper;
        /// <summary>
        /// Fixed in the constructor; assigning Section afterwards does not recompute it.
        /// </summary>
        bool m_bDoRotation;

        public ExcelRotationMapper(IMeasurementSection section, ExcelViewModeMapper viewmodemapper)
        {
            this.Section = section;
            this.ViewModeMapper = viewmodemapper;
            // Only Rotate90CW turns rotation on; every other setting keeps the layout unrotated.
            if(this.Section.GetSettings().Rotation == MeasurementSectionSettings.Rotations.Rotate90CW)
            {
                m_bDoRotation = true;
            }
            else
            {
                m_bDoRotation = false;
            }
        }

        public IMeasurementSection Section
        {
            get { return m_oSection; }
            set { m_oSection = value; }
        }

        public ExcelViewModeMapper ViewModeMapper
        {
            get { return m_oViewModeMapper; }
            set { m_oViewModeMapper = value; }
        }

        /// <summary>
        /// Under rotation, the mapper's column count becomes the row count, and GetColCount does
        /// the reverse.
        /// </summary>
        public int GetRowCount()
        {
            if(!m_bDoRotation)
            {
                return this.ViewModeMapper.GetRowCount();
            }
            else
            {
                return this.ViewModeMapper.GetColCount();
            }
        }

        public int GetColCount()
        {
            if(!m_bDoRotation)
            {
                return this.ViewModeMapper.GetColCount();
            }
            else
            {
                return this.ViewModeMapper.GetRowCount();
            }
        }

        /// <summary>
        /// Same swap as the parameterless overloads, but for one subsection.
        /// </summary>
        public int GetRowCount(int iSubSectionIndex)
        {
            if (!m_bDoRotation)
            {
                return this.ViewModeMapper.GetRowCount( iSubSectionIndex);
            }
            else
            {
                return this.ViewModeMapper.GetColCount( iSubSectionIndex);
            }
        }

        public int GetColCount(int iSubSectionIndex)
        {
            if (!m_bDoRotation)
            {
                return this.ViewModeMapper.GetColCount( iSubSectionIndex);
            }
            else
            {
                return this.ViewModeMapper.GetRowCount( iSubSectionIndex);
            }
        }

        /// <summary>
        /// A section without subsections counts as one, so callers can treat both cases alike.
        /// </summary>
        public int GetSubSetionCount()
        {
            if(this.ViewModeMapper.HasSubSection())
            {
                return this.ViewModeMapper.GetSubSectionCount();
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Under rotation, info rows take the place of info columns.
        /// </summary>
        public int GetInfoColCount()
        {
            if(!m_bDoRotation)
            {
                return this.ViewModeMapper.GetInfoColCount();
            }
            else
            {
                return this.ViewModeMapper.GetInfoRowCount();
            }
        }

        /// <summary>
        /// Returns a new copy rather than the input; null in gives null out.
        /// </summary>
        public ExcelPoint ToRotationPoint(ExcelPoint point)
        {
            if (point == null)
            {
                return null;
            }
            ExcelPoint point2 = new ExcelPoint(point);
            // Cells above FixRow stay put. For FixRow 2, Row 4 and Col 1, the result is Row 3
            // (2+1) and Col 2 (4-2).
            if ((this.m_bDoRotation) && (point.Row >= point.FixRow))
            {
                point2.Row = point.FixRow + point.Col;
                point2.Col = point.Row - point.FixRow;
            }
            return point2;
        }
    }
}
