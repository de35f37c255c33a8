/*
 * Carries one worksheet cell between the mappers. It holds the kind of content, its column and
 * row, the scan, cycle and label it came from, its subsection, a FixRow value, the cell value, and
 * its fore and back colours. Mappers build translated points with the copy constructor and then
 * overwrite the position, so any field they do not reassign keeps the incoming value.
 */
using System;
using System.Drawing;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelPoint
    {
        /// <summary>
        /// The mappers switch on these values to decide where a point goes, or whether it is placed
        /// at all; values start at 0 in declaration order.
        /// </summary>
        public enum ContentTypes
        {
            MeanData = 0,
            MeanTime,
            ScanData,
            ScanTime,
            CycleTime,
            CycleTemp,
            RowHeader,
            ColHeader,
            AdditionalHeader,
            SubSectionHeader,
            TableHeader,
            WellTemperature,
            MultipleReadsPerWell,
            MultipleReadsPerWellTime,
            SubSectionHeaderMRW,
            CuvetteData,
            CuvetteTime,
            Temperature,
            CellStartTime

        };

        /// <summary>
        /// A new point defaults to MeanData at column 0, row 0, with no value and black text on
        /// white.
        /// </summary>
        private ContentTypes m_oContentType = ContentTypes.MeanData;
        private int m_nCol = 0;
        private int m_nRow = 0;

        private int m_nScan = 0;
        private int m_nCycle = 0;
        private int m_nLabel = 0;

        private int m_nSubSection = 0;

        private int m_nFixRow = 0;

        private Object m_oValue = null;

        private Color m_oForeColor = Color.Black;
        private Color m_oBackColor = Color.White;

        public ExcelPoint()
        {
        
        }

        /// <summary>
        /// Copies every property; Value is an object reference, so the copy refers to the same
        /// value object rather than a clone.
        /// </summary>
        public ExcelPoint(ExcelPoint other)
        {
            Col = other.Col;
            Row = other.Row;
            
            Scan = other.Scan;
            Label = other.Label;
            Cycle = other.Cycle;

            SubSection = other.SubSection;

            ContentType = other.ContentType;

            FixRow = other.FixRow;

            Value = other.Value;
            ForeColor = other.ForeColor;
            BackColor = other.BackColor;
        }
        public ContentTypes ContentType
        {
            get { return m_oContentType; }
            set { m_oContentType = value; }
        }

        public int Col
        {
            get { return m_nCol; }
            set { m_nCol = value; }
        }

        public int Row
        {
            get { return m_nRow; }
            set { m_nRow = value; }
        }

        public int Scan
        {
            get { return m_nScan; }
            set { m_nScan = value; }
        }

        public int Cycle
        {
            get { return m_nCycle; }
            set { m_nCycle = value; }
        }

        public int Label
        {
            get { return m_nLabel; }
            set { m_nLabel = value; }
        }

        public int SubSection
        {
            get { return m_nSubSection; }
            set { m_nSubSection = value; }
        }

        public int FixRow
        {
            get { return m_nFixRow; }
            set { m_nFixRow = value; }
        }

        public Object Value
        {
            get { return m_oValue; }
            set { m_oValue = value; }
        }

        public Color ForeColor
        {
            get { return m_oForeColor; }
            set { m_oForeColor = value; }
        }

        public Color BackColor
        {
            get { return m_oBackColor; }
            set { m_oBackColor = value; }
        }

        
    }
}
