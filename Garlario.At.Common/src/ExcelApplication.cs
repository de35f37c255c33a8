using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

using Microsoft.Office.Interop.Excel;

namespace Garlario.At.Common
{
	/// <summary>
	/// The program's wrapper of the Excel object model: one workbook and its current sheet, written and read
	/// cell by cell with 1-based columns and rows.
	/// </summary>
	public class ExcelApplication : IDisposable
	{
		#region members
		/// <summary>
		/// The Excel instance the process shares (the one the user works in); created by the first wrapper
		/// that asks for it, dropped when a wrapper quits it.
		/// </summary>
		private static Application s_oRunningApp;
		private static readonly object s_oLock = new object();

		private Application m_oApp;
		private Workbook m_oBook;
		private Worksheet m_oSheet;
		private bool m_bShared;
		private bool m_bCloseOnDispose = false;
		private string m_sFileName = "";
		#endregion

		#region constructors
		/// <param name="bUseRunningInstance">true: work in the Excel instance the process shares, created if
		/// there is none yet; false: start an instance of its own</param>
		/// <param name="bHidden">true: the instance stays invisible and shows no alerts</param>
		public ExcelApplication(bool bUseRunningInstance, bool bHidden)
		{
			if (bUseRunningInstance)
			{
				lock (s_oLock)
				{
					if (s_oRunningApp == null)
					{
						s_oRunningApp = new Application();
					}
					m_oApp = s_oRunningApp;
				}
				m_bShared = true;
			}
			else
			{
				m_oApp = new Application();
			}
			m_oApp.Visible = !bHidden;
			m_oApp.DisplayAlerts = !bHidden;
		}
		#endregion

		#region properties
		/// <summary>
		/// Dispose quits the Excel instance when set.
		/// </summary>
		public bool CloseOnDispose
		{
			get { return m_bCloseOnDispose; }
			set { m_bCloseOnDispose = value; }
		}

		/// <summary>
		/// The file of the workbook; empty for a new workbook never saved.
		/// </summary>
		public string FileName
		{
			get { return m_sFileName; }
		}

		/// <summary>
		/// Major version of Excel, e.g. 11.
		/// </summary>
		public int Version
		{
			get { return (int)double.Parse(m_oApp.Version, CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// True while Excel takes no calls (the user edits a cell or has a dialog open).
		/// </summary>
		public bool IsBusy
		{
			get { return !m_oApp.Ready; }
		}

		public string ActiveSheetName
		{
			get { return m_oSheet == null ? "" : m_oSheet.Name; }
		}
		#endregion

		#region workbooks and sheets
		/// <summary>
		/// Opens the file, or (createIfNotExist) adds a new workbook when there is no such file. False when
		/// nothing was opened.
		/// </summary>
		public bool OpenWorkbook(string fileName, bool createIfNotExist, bool openVisible)
		{
			m_sFileName = fileName;
			if (File.Exists(fileName))
			{
				m_oBook = m_oApp.Workbooks.Open(fileName);
			}
			else if (createIfNotExist)
			{
				m_oBook = m_oApp.Workbooks.Add(Type.Missing);
				m_sFileName = "";
			}
			else
			{
				return false;
			}
			if (openVisible)
			{
				m_oApp.Visible = true;
			}
			m_oSheet = (Worksheet)m_oBook.ActiveSheet;
			return true;
		}

		/// <summary>
		/// Takes the workbook active in Excel (a new one if none is open) and its active sheet.
		/// </summary>
		public bool OpenActiveWorkbook()
		{
			m_oBook = m_oApp.ActiveWorkbook;
			if (m_oBook == null)
			{
				m_oBook = m_oApp.Workbooks.Add(Type.Missing);
			}
			m_sFileName = File.Exists(m_oBook.FullName) ? m_oBook.FullName : "";
			m_oSheet = (Worksheet)m_oBook.ActiveSheet;
			return m_oSheet != null;
		}

		/// <summary>
		/// Adds a sheet after the last one and makes it the current sheet; a sheet of that name that exists
		/// already is made current instead. An empty name keeps the name Excel gives.
		/// </summary>
		public bool AddSheet(string sheetName)
		{
			if (!string.IsNullOrEmpty(sheetName) && SetActiveSheet(sheetName))
			{
				return true;
			}
			Sheets oSheets = m_oBook.Worksheets;
			m_oSheet = (Worksheet)oSheets.Add(Type.Missing, oSheets[oSheets.Count]);
			if (!string.IsNullOrEmpty(sheetName))
			{
				m_oSheet.Name = sheetName;
			}
			m_oSheet.Activate();
			return true;
		}

		/// <summary>
		/// Makes the sheet of that name current; false if the workbook has none.
		/// </summary>
		public bool SetActiveSheet(string sheetName)
		{
			foreach (string sName in GetSheets())
			{
				if (string.Equals(sName, sheetName, StringComparison.OrdinalIgnoreCase))
				{
					m_oSheet = (Worksheet)m_oBook.Worksheets[sName];
					m_oSheet.Activate();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Renames the current sheet; with bMakeUnique a name another sheet has gets "_2", "_3", ... appended.
		/// </summary>
		public void RenameSheet(string sheetName, bool bMakeUnique)
		{
			string sName = sheetName;
			for (int i = 2; bMakeUnique && Array.IndexOf(GetSheets(), sName) >= 0 && sName != m_oSheet.Name; i++)
			{
				sName = sheetName + "_" + i;
			}
			m_oSheet.Name = sName;
		}

		public string[] GetSheets()
		{
			Sheets oSheets = m_oBook.Worksheets;
			string[] sheets = new string[oSheets.Count];
			for (int i = 0; i < sheets.Length; i++)
			{
				sheets[i] = ((Worksheet)oSheets[i + 1]).Name;
			}
			return sheets;
		}

		/// <summary>
		/// Saves the workbook to the file (which it keeps as its file).
		/// </summary>
		public void SaveWorkbook(string fileName)
		{
			m_oBook.SaveAs(fileName);
			m_sFileName = fileName;
		}

		/// <summary>
		/// Closes the workbook without saving it.
		/// </summary>
		public void CloseWorkbook()
		{
			if (m_oBook != null)
			{
				m_oBook.Close(false);
			}
			m_oBook = null;
			m_oSheet = null;
		}

		public void Dispose()
		{
			if (m_bCloseOnDispose && m_oApp != null)
			{
				m_oApp.Quit();
				lock (s_oLock)
				{
					if (m_bShared && s_oRunningApp == m_oApp)
					{
						s_oRunningApp = null;
					}
				}
			}
			m_oSheet = null;
			m_oBook = null;
			m_oApp = null;
		}
		#endregion

		#region cells
		public object GetPosition(int column, int row)
		{
			return Cell(column, row).Value2;
		}

		public void SetPosition(int column, int row, object value)
		{
			Cell(column, row).Value2 = value;
		}

		/// <summary>
		/// Writes the value and gives the cell a style added by AddCustomStyle.
		/// </summary>
		public void SetPositionWithStyle(int column, int row, object value, string styleName)
		{
			Range oCell = Cell(column, row);
			oCell.Value2 = value;
			oCell.Style = styleName;
		}

		public void SetFrontColor(int fromColumn, int fromRow, int toColumn, int toRow, Color color)
		{
			Area(fromRow, fromColumn, toRow, toColumn).Font.Color = ColorTranslator.ToOle(color);
		}

		public void SetBackgroundColor(int fromColumn, int fromRow, int toColumn, int toRow, Color color)
		{
			Area(fromRow, fromColumn, toRow, toColumn).Interior.Color = ColorTranslator.ToOle(color);
		}

		public void SetRange(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues, Color oColorForeground, Color oColorBackground)
		{
			SetRange(nRowFrom, nColumnFrom, nRowTo, nColumnTo, oValues);
			SetFrontColor(nColumnFrom, nRowFrom, nColumnTo, nRowTo, oColorForeground);
			SetBackgroundColor(nColumnFrom, nRowFrom, nColumnTo, nRowTo, oColorBackground);
		}

		/// <summary>
		/// Writes the values row by row into the rectangle (row-major: the index is row offset * width +
		/// column offset).
		/// </summary>
		public void SetRange(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues)
		{
			int nWidth = nColumnTo - nColumnFrom + 1;
			object[,] oArea = new object[nRowTo - nRowFrom + 1, nWidth];
			for (int i = 0; i < oValues.Length && i < oArea.Length; i++)
			{
				oArea[i / nWidth, i % nWidth] = oValues[i];
			}
			Area(nRowFrom, nColumnFrom, nRowTo, nColumnTo).Value2 = oArea;
		}

		/// <summary>
		/// Replaces the comment of the cell; null removes it.
		/// </summary>
		public void SetComment(int column, int row, object value)
		{
			Range oCell = Cell(column, row);
			oCell.ClearComments();
			if (value != null)
			{
				oCell.AddComment(value.ToString());
			}
		}

		/// <summary>
		/// Inserts an empty row before the row; the rows from there on move down by one.
		/// </summary>
		public void InsertRow(int row)
		{
			((Range)m_oSheet.Rows[row]).Insert(XlInsertShiftDirection.xlShiftDown);
		}

		public void AddCustomStyle(string styleName, Color foreground, Color background)
		{
			Style oStyle = m_oBook.Styles.Add(styleName, Type.Missing);
			oStyle.Font.Color = ColorTranslator.ToOle(foreground);
			oStyle.Interior.Color = ColorTranslator.ToOle(background);
		}

		/// <summary>
		/// Copies the used area of the template's sheet into the current sheet from row destRow on and returns
		/// the mask parameters of the template, each {column, row}: "MaskSize" is the size of the copied area;
		/// the others are the rows of the template's sheet "&lt;sheet&gt;Parameters" (name, column, row).
		/// </summary>
		public Dictionary<string, int[]> CopyExternalRange(string templateFile, string sheetName, int destRow)
		{
			Dictionary<string, int[]> oParams = new Dictionary<string, int[]>();
			Workbook oTemplate = m_oApp.Workbooks.Open(templateFile);
			try
			{
				Range oMask = ((Worksheet)oTemplate.Worksheets[sheetName]).UsedRange;
				oMask.Copy(m_oSheet.Cells[destRow, 1]);
				oParams["MaskSize"] = new int[] { oMask.Columns.Count, oMask.Rows.Count };

				object[,] oRows = (object[,])((Worksheet)oTemplate.Worksheets[sheetName + "Parameters"]).UsedRange.Value2;
				int nCol = oRows.GetLowerBound(1);
				for (int i = oRows.GetLowerBound(0); i <= oRows.GetUpperBound(0); i++)
				{
					oParams[Convert.ToString(oRows[i, nCol])] = new int[] { Convert.ToInt32(oRows[i, nCol + 1]), Convert.ToInt32(oRows[i, nCol + 2]) };
				}
			}
			finally
			{
				oTemplate.Close(false);
				m_oBook.Activate();
			}
			return oParams;
		}

		/// <summary>
		/// Adds a chart to the current sheet with the series (values and x values as range references).
		/// </summary>
		public void AddChart(ExcelChart oChart, List<ExcelDataSeries> oDataSeries)
		{
			Chart oExcelChart = ((ChartObjects)m_oSheet.ChartObjects(Type.Missing)).Add(oChart.left, oChart.top, oChart.width, oChart.height).Chart;
			oExcelChart.ChartWizard(Type.Missing, (int)oChart.galleryType, Type.Missing, (int)oChart.plotBy, Type.Missing, Type.Missing, oChart.hasLegend, oChart.title);
			oExcelChart.ChartType = (XlChartType)(int)oChart.chartType;
			SeriesCollection oCollection = (SeriesCollection)oExcelChart.SeriesCollection(Type.Missing);
			foreach (ExcelDataSeries oSeries in oDataSeries)
			{
				Series oExcelSeries = oCollection.NewSeries();
				oExcelSeries.Name = oSeries.Name;
				oExcelSeries.Values = oSeries.Values;
				oExcelSeries.XValues = oSeries.XValues;
			}
		}

		/// <summary>
		/// Column and row to the cell name: column 28, row 5 gives "AB5".
		/// </summary>
		public static void ConvertToStringPosition(int column, int row, ref string cell)
		{
			if (column < 1 || column > 256 || row < 1 || row > 65536)
			{
				throw new ArgumentOutOfRangeException("column", "Cell outside A1:IV65536");
			}
			string sColumn = "";
			// No zero digit: 26 is "Z", 27 "AA".
			for (int n = column; n > 0; n = (n - 1) / 26)
			{
				sColumn = (char)('A' + (n - 1) % 26) + sColumn;
			}
			cell = sColumn + row.ToString(CultureInfo.InvariantCulture);
		}

		private Range Cell(int column, int row)
		{
			return (Range)m_oSheet.Cells[row, column];
		}

		private Range Area(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo)
		{
			return m_oSheet.get_Range(m_oSheet.Cells[nRowFrom, nColumnFrom], m_oSheet.Cells[nRowTo, nColumnTo]);
		}
		#endregion
	}
}
