/*
 * Writes output as a tab-separated text file instead of a spreadsheet. SpecificInit creates a grid
 * sorted by row, then column. SetPosition and the range and colour overloads store each value's
 * text in it. SpecificClose turns the grid into lines, writes them to a file named after the
 * current time in the documents folder, and starts that file as a process. Colours, comments and
 * charts are ignored. SpecificInit must run before anything is stored, since the grid is created
 * only there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;

using Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class TextfileOutput : ExcelOutput
    {
        protected override void SetPosition(int column, int row, object oText)
        {
            // A null value stores nothing, so its cell stays absent from the grid.
            if (null == oText)
                return;

            // Incoming coordinates are one-based and are stored zero-based, so row 1, column 1
            // becomes the first field of the first line.
            column--;
            row--;

            MyPoint oKey = new MyPoint(row, column);
            // SortedDictionary finds keys through MyPoint.CompareTo, so a second write to the same
            // row and column replaces the earlier text.
            if (m_oGrid.ContainsKey(oKey))
            {
                m_oGrid[oKey] = oText.ToString();
            }
            else
            {
                m_oGrid.Add(oKey, oText.ToString());
            }
        }

        protected override void SpecificInit()
        {
            m_oGrid = new SortedDictionary<MyPoint, string>();
        }

        protected override void SpecificStopOutput()
        {
        }

        protected override void SpecificClose()
        {
            string strFolder = Garlario.At.Win32.Folder.GetMyDocumentsFolder("", "");
            string strFilename;
            // The name is year_month_day_hour.minute.second.txt from the local clock, with no zero
            // padding.
            strFilename = "" + DateTime.Now.Year + "_";
            strFilename += DateTime.Now.Month + "_";
            strFilename += DateTime.Now.Day + "_";
            strFilename += DateTime.Now.Hour + ".";
            strFilename += DateTime.Now.Minute + ".";
            strFilename += DateTime.Now.Second + ".txt";
            strFolder = Path.Combine(strFolder, strFilename);

            List<string> lstLines = new List<string>();

            // Keys arrive sorted by row, then column. iRow starts at -1, so the first key appends
            // lines up to its row, rows with no cells become empty lines, and tabs are added up to
            // the target column. Example: cells (0,0)=A and (2,1)=B give the lines "A", "" and
            // "\tB". Because iCol is not advanced after a value, (0,0)=A and (0,1)=B give "A\tB".
            int iRow = -1;
            int iCol = 0;
            foreach (KeyValuePair<MyPoint, string> oPair in m_oGrid)
            {
                int iIndexRow = oPair.Key.Row;
                int iIndexCol = oPair.Key.Col;
                while (iRow < iIndexRow)
                {
                    lstLines.Add(""); // new line
                    iRow++;
                    iCol = 0; // no tabs
                }
                while (iCol < iIndexCol)
                {
                    iCol++;
                    lstLines[iRow] += "\t";
                }
                lstLines[iRow] += oPair.Value;
            }

            // Any exception from writing the file or starting the process is caught and ignored,
            // so the caller gets no error.
            try
            {
                // write to file
                File.WriteAllLines(strFolder, lstLines.ToArray());

                // open file for displaying;
                Process oProcess = new Process();
                oProcess.StartInfo.FileName = strFolder;
                oProcess.Start();
            }
            catch (System.Exception)
            {
            }
        }

        protected override void SetColor(int col, int row, Color foreground, Color background)
        {
        }

        protected override void SetBackgroundColor(int fromColumn, int fromRow, int toColumn, int toRow, System.Drawing.Color background)
        {
        }

        protected override void SetRange(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues, Color oColorForeground, Color oColorBackground)
        {
            // oValues is read row by row, with cell (i, j) at (i - nRowFrom) * width + (j -
            // nColumnFrom), e.g. rows 2..3 and columns 5..6 read indices 0 to 3. Note that
            // SetRange takes rows first, while SetPosition takes the column first.
            int width = nColumnTo - nColumnFrom + 1;

            for (int i = nRowFrom; i <= nRowTo; i++)
            {
                for (int j = nColumnFrom; j <= nColumnTo; j++)
                {
                    SetPosition(j, i, oValues[(i - nRowFrom) * width + (j - nColumnFrom)]);
                }
            }
        }

        protected override void SetRangeWithSpecColor(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues, System.Drawing.Color[] oColorForeground, System.Drawing.Color[] oColorBackground)
        {
            // Per-cell colours are dropped; the values are stored through SetRange like any other
            // range.
            SetRange(nRowFrom, nColumnFrom, nRowTo, nColumnTo, oValues, Color.Black, Color.Black);
        }

        protected override void SetComment(int iColumn, int iRow, object oValue)
        {
            return;
        }

        protected override int DrawMRWChart(IMeasurementSection section, int nRow, int nLabelId)
        {
            return 0;
        }

        protected override void DrawWaveLengthScanChart(int XPos, int YPos, int iWidth, int iHeight, string sTitel, string sXValues, string sYValues)
        {
            return;
        }

        protected override bool ExcelBlockedMsg()
        {
            return false;
        }

        protected override void SpecificSetPositionWithColor(int col, int row, object oValue, object oColorForeground, object oColorBackground)
        {
            SetPosition(col, row, oValue);
        }

        protected override void InsertRow(int iRow)
        {
            // Moves each stored cell at row iRow or later one row down by editing its key in
            // place. Every such key moves by the same amount, so the sorted order of keys stays as
            // it was.
            foreach (MyPoint oPoint in m_oGrid.Keys)
            {
                if (oPoint.Row >= iRow)
                    oPoint.Row += 1;
            }
        }

        protected override string[] GetExcelSheets()
        {
            return new string[] { };
        }

        protected override int GetMaxNumberOfColumns()
        {
            return 256;
        }

        protected override int GetMaxNumberOfRows()
        {
            return 65536;
        }

        protected override int GetExcelVersion()
        {
            return 11;
        }

        protected override int GenerateWavelengthScanCharts(int iInsertPos)
        {
            return 0;
        }

        protected override void SetPositionWithColor(int col, int row, object oValue, Color oColorForeground, Color oColorBackground)
        {
            SetPosition(col, row, oValue);
        }

        protected override string GetActiveSheet()
        {
            return "Textfile";
        }

        protected override int Generate3DScanCharts(int iInsertPos)
        {
            return 0;
        }

        protected override void Draw3DScanChart(int iXPos, int iYPos, int iWidth, int iHeight, string sTitle, List<ExcelDataSeries> oDataSeries)
        {
            return;
        }

        /// <summary>
        /// Grid key ordered by row, then column, which is the order SpecificClose needs to emit
        /// lines. Row is settable so InsertRow can shift cells.
        /// </summary>
        private class MyPoint : IComparable<MyPoint>
        {
            private int m_iRow;
            private int m_iCol;

            public MyPoint(int iRow, int iCol)
            {
                m_iRow = iRow;
                m_iCol = iCol;
            }

            public int Row
            {
                get { return m_iRow; }
                set { m_iRow = value; }
            }

            public int Col
            {
                get { return m_iCol; }
                set { m_iCol = value; }
            }

            public override bool Equals(object obj)
            {
                MyPoint p = obj as MyPoint;
                if (null == p)
                    return false;
                    
                return Row == p.Row && Col == p.Col;
            }

            public override int GetHashCode()
            {
                // Equal points give equal hashes; the sorted grid itself uses only CompareTo.
                return (m_iRow + 1) * (m_iCol + 1);
            }
            #region IComparable<MyPoint> Members

            public int CompareTo(MyPoint other)
            {
                // Rows decide first and the column only breaks ties within a row, e.g. (1,9) sorts
                // before (2,0).
                if (Row == other.Row)
                    return Col - other.Col;
                return Row - other.Row;
            }

            #endregion
        }

        /// <summary>
        /// Maps the zero-based row and column of every stored cell to its text; created in
        /// SpecificInit.
        /// </summary>
        private SortedDictionary<MyPoint, string> m_oGrid;
    }
}
