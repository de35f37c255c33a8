/*
 * Maps a full grid of totalrows by totalcols cells onto a reduced grid that keeps only the rows
 * and columns touched by a range text such as "(c,r)-(c,r),(c,r)". The constructor first parses
 * the text into rectangles and a list of covered cells, and only then builds the lookup arrays,
 * because those arrays are sized from counts the parse computes. The lookups translate full and
 * reduced coordinates in both directions, and give each cell a row-wise and a column-wise ordinal.
 * When showall is set, most methods skip the reduction and work on the whole grid. GetPosition
 * re-sorts the shared cell list whenever the requested order changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{  
    public class ExcelDataReducedMapper
    {
        // Inner Class Range
        private class RangePart
        {
            /// <summary>
            /// One rectangle of the range, with corners kept in written order, so Row2 or Col2 may
            /// be smaller than Row1 or Col1.
            /// </summary>
            private int nRow1;
            private int nCol1;
            private int nRow2;
            private int nCol2;

            /// <summary>
            /// Takes the row before the column, while the range text gives the column first, so
            /// ParseRange swaps the parsed values when it builds a part.
            /// </summary>
            public RangePart(int r1, int c1, int r2, int c2)
            {
                nRow1 = r1;
                nCol1 = c1;
                nRow2 = r2;
                nCol2 = c2;
            }
            public int Row1
            {
                get { return nRow1; }
                set { nRow1 = value; }
            }
            public int Row2
            {
                get { return nRow2; }
                set { nRow2 = value; }
            }

            public int Col1
            {
                get { return nCol1; }
                set { nCol1 = value; }
            }

            public int Col2
            {
                get { return nCol2; }
                set { nCol2 = value; }
            }
        }
        // End of InnerClass

        private List<RangePart> m_oRangeList;
        /// <summary>
        /// One Point per covered cell, with X as the column and Y as the row; overlapping
        /// rectangles add the same cell once per rectangle.
        /// </summary>
        private List<Point> m_oWellList = new List<Point>();
        /// <summary>
        /// Indexed by row * totalcols + col. X holds the cell's 1-based row-wise ordinal and Y its
        /// column-wise ordinal, and 0 marks a cell outside the range.
        /// </summary>
        private Point[] m_oWellArray;
        
        /// <summary>
        /// Tracks the order m_oWellList currently has. CreateArrays leaves the list sorted
        /// column-wise, which matches the initial false.
        /// </summary>
        private bool m_bSortedRowwise = false;
        private int m_nMinRow = 999999;
        private int m_nMinCol = 999999;
        private int m_nMaxRow = 0;
        private int m_nMaxCol = 0;
        /// <summary>
        /// Counts of distinct row numbers and column numbers touched by any rectangle; the cell
        /// count includes repeats.
        /// </summary>
        private int m_nNrOfRows = 0;
        private int m_nNrOfCols = 0;
        private int m_nNrOfCells = 0;
        private int m_nTotalRows = 0;
        private int m_nTotalCols = 0;
        private bool m_bShowAll = false;

        private string m_sRange = "";

        /// <summary>
        /// Full column index to reduced column index, or -1 where the column is not covered;
        /// m_nReducedColArray holds the reverse mapping.
        /// </summary>
        private int[] m_nColArr;
        private int[] m_nReducedColArray;

        /// <summary>
        /// Same pair of mappings for rows: full to reduced with -1 for uncovered rows, and reduced
        /// back to full.
        /// </summary>
        private int[] m_nRowArr;
        private int[] m_nReducedRowArray;

        // constructor. initializes array from string
        public ExcelDataReducedMapper(string range, int totalrows, int totalcols, bool showall)
        {
            m_sRange = range;
            m_nTotalRows = totalrows;
            m_nTotalCols = totalcols;
            m_bShowAll = showall;

            m_nColArr = new int[totalcols];
            m_nRowArr = new int[totalrows];
            m_oWellArray = new Point[totalcols * totalrows];

            m_oRangeList = new List<RangePart>();
            // ParseRange throws MeasuremetDataOutputException on malformed text, so construction
            // fails rather than leaving a half-built mapper.
            ParseRange(range);
            CreateArrays();
        }

        public int GetRowCount()
        {
            int nRes;

            if (m_bShowAll)
                nRes = m_nTotalRows;
            else
                nRes = m_nNrOfRows;

            return nRes;
        }

        public int GetColCount()
        {
            if (m_bShowAll)
                return m_nTotalCols;
            return m_nNrOfCols;
        }

        /// <summary>
        /// Outside showall this is the length of the cell list, so a cell covered by two rectangles
        /// counts twice.
        /// </summary>
        public int GetCellCount()
        {
            if (m_bShowAll)
            {
                return m_nTotalCols * m_nTotalRows;
            }

            return m_nNrOfCells;
        }

        /// <summary>
        /// Returns the cell at ordinal iIndex in row-wise or column-wise order, with X as the
        /// column and Y as the row.
        /// </summary>
        public Point GetPosition(bool bRowwise, int iIndex)
        {
            if (m_bShowAll)
            {
                int iInRow;
                int iInCol;
                if (bRowwise)
                {
                    // Row-wise over 5 columns, index 7 gives X = 7 % 5 = 2 and Y = 7 / 5 = 1.
                    iInRow = iIndex % GetColCount();
                    iInCol = iIndex / GetColCount();
                }
                else
                {
                    iInCol = iIndex % GetRowCount();
                    iInRow = iIndex / GetRowCount();
                }
                return new Point(iInRow, iInCol);
            }

            // Sorting reorders m_oWellList in place, so the same index gives a different cell
            // depending on the last ordering requested.
            if (bRowwise != m_bSortedRowwise)
            {
                //SortOnly
                m_bSortedRowwise = bRowwise;
                m_oWellList.Sort(new PointComparer(bRowwise));
            }

            return m_oWellList[iIndex];
        }

        /// <summary>
        /// Inverse of GetPosition: turns a full-grid row and column into a 0-based ordinal in the
        /// chosen order.
        /// </summary>
        public int GetIndex(bool bRowwise, int iRow, int iCol)
        {
            if (m_bShowAll)
            {
                if (bRowwise)
                {
                    return (iRow * GetColCount() + iCol);
                }
                else
                {
                    return (iCol * GetRowCount() + iRow);
                }
            }
            // The stored ordinals are 1-based, so a cell outside the range, whose entry is still
            // (0,0), yields -1 here.
            int iPos = iRow * m_nTotalCols + iCol;
            if (bRowwise)
            {
                return m_oWellArray[iPos].X - 1;
            }
            else
            {
                return m_oWellArray[iPos].Y - 1;
            }
        }

        // Conversion (used while Reduction)
        public ExcelPoint ToReducedPoint(ExcelPoint point)
        {
            // A column of -1 passes through unchanged, in showall mode as well.
            if(point.Col == -1)
                return new ExcelPoint(point);

            if(m_bShowAll)
            {
                if (point.Row >= m_nRowArr.Length || point.Col >= m_nColArr.Length || point.Row < 0 || point.Col < 0)
                    return null;

                return new ExcelPoint(point);
            }

            // Example: if only rows 2 and 5 of 8 are covered, m_nRowArr is
            // [-1,-1,0,-1,-1,1,-1,-1], so full row 5 becomes reduced row 1 and full row 4 gives
            // null.
            if (point.Row >= m_nRowArr.Length || point.Col >= m_nColArr.Length ||
                point.Row < 0 || point.Col < 0 ||
                m_nRowArr[point.Row] == -1 || m_nColArr[point.Col] == -1)
            {
                return null;
            }
            ExcelPoint reducedPoint = new ExcelPoint(point);
            reducedPoint.Col = m_nColArr[point.Col];
            reducedPoint.Row = m_nRowArr[point.Row];


            return reducedPoint;
        }

        /// <summary>
        /// Reverses ToReducedPoint by scanning the forward arrays for the reduced value; a value
        /// that maps to no full index gives null.
        /// </summary>
        public ExcelPoint ToDataPoint(ExcelPoint point)
        {
            if(m_bShowAll || point.Col == -1)
            {
                return new ExcelPoint(point);
            }

            int nRow = -1;
            int nCol = -1;
            for (int i = 0; i < m_nColArr.Length; i++)
            {
                if (m_nColArr[i] == point.Col)
                {
                    nCol = i;
                    break;
                }
            }

            if (nCol == -1)
                return null;

            for (int i = 0; i < m_nRowArr.Length; i++)
            {
                if (m_nRowArr[i] == point.Row)
                {
                    nRow = i;
                    break;
                }
            }

            if (nRow == -1)
                return null;

            // Unlike ToReducedPoint, the result is a fresh point that carries only Row and Col,
            // not the other fields of the input.
            ExcelPoint dataPoint = new ExcelPoint();
            dataPoint.Col = nCol;
            dataPoint.Row = nRow;
            return dataPoint;
        }

        /// <summary>
        /// Uses no bounds check, so any value other than -1 that lies outside 0..row count-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int ToDataRow(int reducedrow)
        {
            if (m_bShowAll || reducedrow==-1)
            {
                return reducedrow;
            }
            return m_nReducedRowArray[reducedrow];
        }

        public int ToDataCol(int reducedcol)
        {
            if (m_bShowAll || reducedcol == -1)
            {
                return reducedcol;
            }
            return m_nReducedColArray[reducedcol];
        }

        /// <summary>
        /// Compares against the corners in their stored order and treats the first corner as the
        /// lower bound.
        /// </summary>
        public bool IsInRange(ExcelPoint datapoint)
        {
            foreach( RangePart range in m_oRangeList)
            {
                if(range.Row1 <= datapoint.Row && range.Col1 <= datapoint.Col && range.Row2 >= datapoint.Row && range.Col2 >= datapoint.Col)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cuts the next top-level part off the front of range, splitting only on commas at
        /// parenthesis depth 0. Example: "(1,2)-(3,4),(5,6)" returns "(1,2)-(3,4)" and leaves
        /// "(5,6)"; the next call returns "(5,6)" and leaves "".
        /// </summary>
        private string GetRangePart(ref string range)
        {
            string str = "";
            int i = 0;
            for (int j = 0; j < range.Length; j++)
            {
                if (range[j] == '(')
                    i++;
                if (range[j] == ')')
                    i--;
                if (range[j] == ',' && i == 0)
                {
                    range = range.Substring(j+1);
                    return str;
                }
                str += range[j];
            }
            range = "";
            return str;
        }

        // thows exception
        private void ParseRangeTupple(String s, ref int col, ref int row)
        {
            // Expects "(col,row)" with at least 5 characters after trimming. The first number is
            // the column and the second the row, so "(3,12)" gives col 3 and row 12.
            s = s.Trim();
            if(s == null || s.Length < 5 || s[0] != '(' || s[s.Length-1] != ')')
                throw new MeasuremetDataOutputException();

            s = s.Substring(1);
            s = s.Substring(0,s.Length-1);
            int nIndex = s.IndexOf(',');
            if(nIndex == -1)
                throw new MeasuremetDataOutputException();

            // Int32.Parse throws on text that is not a number; ParseRange converts that into
            // MeasuremetDataOutputException.
            col = Int32.Parse(s.Substring(0,nIndex));
            row = Int32.Parse(s.Substring(nIndex+1));
        }

        // thows exception
        private void ParseRange(String range)
        {
            int row1 = 0;
            int col1 = 0;
            int row2 = 0;
            int col2 = 0;
            // Any exception thrown inside this block, including parse errors from
            // ParseRangeTupple, is rethrown as MeasuremetDataOutputException.
            try
            {
            m_oRangeList.Clear();
            m_oWellList.Clear();

            while(true)
            {
                string s = GetRangePart(ref range);

                // An empty part ends parsing, so text such as ",(1,1)" stops at the leading comma
                // and adds no rectangle.
                if(s == "")
                    break;

                // A part containing '-' is split at the first '-' into two corners; a part without
                // one becomes a one-cell rectangle.
                int i = s.IndexOf('-');

                if (i == -1)
                {
                    ParseRangeTupple(s, ref col1, ref row1);
                    m_oRangeList.Add(new RangePart(row1, col1, row1, col1));
                }
                else
                {
                    string s1 = s.Substring(0, i);
                    string s2 = s.Substring(i + 1);

                    ParseRangeTupple(s1, ref col1, ref row1);
                    ParseRangeTupple(s2, ref col2, ref row2);

                    m_oRangeList.Add(new RangePart(row1, col1, row2, col2));
                }
                if (range == "") 
                    break;
            }

            // LR and LC collect distinct row and column numbers through linear Contains checks.
            // Example: "(0,0)-(1,1)" adds cells (0,0),(1,0),(0,1),(1,1) and gives 2 rows and 2
            // columns.
            List<int> LR = new List<int>();
            List<int> LC = new List<int>();
            m_nNrOfCells = 0;

            foreach(RangePart r in m_oRangeList)
            {
                if(m_nMinRow > r.Row1) m_nMinRow = r.Row1;
                if(m_nMinRow > r.Row2) m_nMinRow = r.Row2;
                if(m_nMinCol > r.Col1) m_nMinCol = r.Col1;
                if(m_nMinCol > r.Col2) m_nMinCol = r.Col2;
                if(m_nMaxRow < r.Row1) m_nMaxRow = r.Row1;
                if(m_nMaxRow < r.Row2) m_nMaxRow = r.Row2;
                if(m_nMaxCol < r.Col1) m_nMaxCol = r.Col1;
                if(m_nMaxCol < r.Col2) m_nMaxCol = r.Col2;
                // Min and Max let reversed corners expand to the same cells as corners given in
                // normal order.
                for(int i=System.Math.Min(r.Row1,r.Row2); i<=System.Math.Max(r.Row1,r.Row2); i++)
                {
                    if(! LR.Contains(i)) LR.Add(i);
                    for(int j=System.Math.Min(r.Col1,r.Col2); j<=System.Math.Max(r.Col1,r.Col2); j++)
                    {
                        m_oWellList.Add(new Point(j,i));
                    }
                }
                for(int i=System.Math.Min(r.Col1,r.Col2); i<=System.Math.Max(r.Col1,r.Col2); i++)
                {
                    if(!LC.Contains(i)) LC.Add(i);
                }
            }
            m_nNrOfCells = m_oWellList.Count;
            m_nNrOfRows = LR.Count;
            m_nNrOfCols = LC.Count;
            }
            catch (Exception)
            {
                throw new MeasuremetDataOutputException();
            }
        }

        /// <summary>
        /// Used by CreateArrays to decide which full columns get a reduced index.
        /// </summary>
        private bool IsColInRange(int col)
        {
            foreach(RangePart part in m_oRangeList)
            {
                // Ranges match in either corner order, like the Min/Max expansion in
                // ParseRange.
                if (System.Math.Min(part.Col1, part.Col2) <= col && System.Math.Max(part.Col1, part.Col2) >= col)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Row counterpart of IsColInRange; it also accepts corners in either order.
        /// </summary>
        private bool IsRowInRange(int row)
        {
            foreach (RangePart part in m_oRangeList)
            {
                if (System.Math.Min(part.Row1, part.Row2) <= row && System.Math.Max(part.Row1, part.Row2) >= row)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reduced indices are handed out in ascending full-index order, and range values are read
        /// as 0-based indices into the full grid.
        /// </summary>
        private void CreateArrays()
        {
            m_nReducedRowArray = new int[m_nNrOfRows];

            int i = 0;
            int index;
            // Example: with rows 1 and 3 covered out of 4, m_nRowArr becomes [-1,0,-1,1] and
            // m_nReducedRowArray becomes [1,3].
            for (index = 0; index < m_nTotalRows; index++)
            {
                if (IsRowInRange(index))
                {
                    m_nRowArr[index] = i;
                    m_nReducedRowArray[i] = index;
                    i++;
                }
                else
                    m_nRowArr[index] = -1;
            }

            m_nReducedColArray = new int[m_nNrOfCols];

            index = 0;
            for(int j=0; j<m_nTotalCols; j++)
            {
                if(IsColInRange(j))
                {
                    m_nColArr[j] = index;
                    m_nReducedColArray[index] = j;
                    index++;
                }
                else
                    m_nColArr[j] = -1;
            }

            // Two passes fill m_oWellArray. Example on a 2x2 range: the cell at row 0, column 1 is
            // 2nd row-wise and 3rd column-wise, so GetIndex returns 1 and 2.
            m_oWellList.Sort(new PointComparer(true));

            for(int i2=0 ; i2<m_oWellList.Count; i2++)
            {
                Point point = m_oWellList[i2];
                int i3 = point.Y * m_nTotalCols + point.X;
                if(m_oWellArray.Length <= i3)
                {
                    // Grows the table when a range cell lies beyond the totals, so that indexing
                    // past its end cannot throw here.
                    Array.Resize(ref m_oWellArray, i3+1);
                }
                // A new Point is stored here, which also resets Y; the second pass then sets Y.
                m_oWellArray[i3] = new Point(i2 + 1, 0);
            }
            m_oWellList.Sort(new PointComparer(false));
            for(int i2=0; i2<m_oWellList.Count; i2++)
            {
                Point point = m_oWellList[i2];
                int i3 = point.Y * m_nTotalCols + point.X;
                if(m_oWellArray.Length <= i3)
                {
                    Array.Resize(ref m_oWellArray, i3+1);
                }
                // Point is a struct, so assigning Y through the array element changes the stored
                // entry in place.
                m_oWellArray[i3].Y = i2 + 1;
            }
        }

        // Inner Class Comparer
        private class PointComparer : System.Collections.Generic.IComparer<Point>
        {
            private bool m_bRowFirst = true;
            public PointComparer(bool bRowFirst)
            {
                m_bRowFirst = bRowFirst;
            }

            /// <summary>
            /// Compares row first, then column, when m_bRowFirst is set, and column first, then
            /// row, otherwise.
            /// </summary>
            public int Compare(Point x, Point y)
            {
                int nRes = 0;

                if(m_bRowFirst)
                {
                    nRes = x.Y - y.Y;
                    if(nRes == 0)
                    {
                        nRes = x.X - y.X;
                    }
                }
                else
                {
                    nRes = x.X - y.X;
                    if(nRes == 0)
                    {
                        nRes = x.Y - y.Y;
                    }
                }

                return nRes;
            }
        }
        // End of Inner Class
    }

}
