using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Xml.Serialization;
using System.Xml.Schema;

using Garlario.At.Common;
using Garlario.At.Measurement.Common;
using Garlario.At.Common.Results;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.ExcelOutput
{
    /// <summary>
    /// Replays a measurement through the ExcelOutput layout logic without writing to Excel. Each
    /// position the base class would write is recorded with an XPath into the results XML, and
    /// Compare later reads the real sheet at those positions and checks both values.
    /// </summary>
    public class CompareOutput : ExcelOutput
    {
        #region Private member variables

		/// <summary>
		///  Flag for the cell changed message information (nessesary becaues of the two function (cell and queueout))
		///  It have to be made!
		/// </summary>
		private bool m_bValue = false;		
		///  Flag tell whether output should be initialized
		private bool m_bInitialized = false;
        /// <summary>
		///  Pointer to the actual cell
		///  Declare pointer here because it is marshaled platform independent
		/// </summary>
		private IMeasurementCell m_oCell;

        /// <summary>
        /// Contains numbers of invalid cells
        /// </summary>
        private List<string> m_oInvalidCells = new List<string>();

        /// <summary>
        /// Location in the Excel sheet and xpath
        /// </summary>
        private Dictionary<Point, string> m_oDataPoints = new Dictionary<Point, string>();

        /// <summary>
        /// ExcelApplication object
        /// </summary>
        private ExcelApplication m_oExcelApp;

        /// <summary>
        /// XmlDocument to load the xml file
        /// </summary>
        private XmlDocument m_oXmlDoc;
       
        /// <summary>
        /// Parameter to store the validation results
        /// </summary>
        private string m_sValidationResult = "";
        #endregion

        /// <summary>
        /// Public constructor for the CompareOutput
        /// </summary>
        public CompareOutput()
        {
        }

        /// <summary>
        /// Compare the Excel output with the xml output.
        /// 
        /// Generate a xpath for every datapoint because not all data points have to
        /// be exported to Excel.
        /// Store the xpath and the position in a dictionary with the position corresponding
        /// to the Excel cell as key.
        /// After the parsing is completed the dictionary is iterated and the Excel data is compared with 
        /// the Xml data.
        /// Invalid cell positions are stored in a list an can be requested after the completion of the comparison 
        /// process.
        /// </summary>
        /// <param name="sExcelFilename">Excel file path</param>
        /// <param name="sExcelWorksheet">Excel worksheet name</param>
        /// <param name="sXmlFilename">Xml file path</param>
        /// <param name="sResultFilename">Path to the result file</param>
        /// <returns></returns>
        public bool Compare(string sExcelFilename, string sExcelWorksheet, string sXmlFilename, string sResultFilename)
        {
            // Stays true when there are no data points, for example when SetPosition never ran
            // with m_bValue and m_bInitialized both set, so an empty comparison passes.
            bool bResult = true;
            try
            {
                if (!InitExcelApplication(sExcelFilename, sExcelWorksheet))
                {
                    throw (new Exception("Failed to initialize Excel"));
                }

                if (!InitXmlDocument(sXmlFilename))
                {
                    throw (new Exception("Failed to initialize the Xml document"));
                }

                // Keys are the positions recorded during output, moved down by InsertRow for each
                // row inserted above them after they were recorded.
                foreach (KeyValuePair<Point,string> kvpDataPoint in m_oDataPoints)
                {
                    if (!CompareData(GetExcelData(kvpDataPoint.Key.X, kvpDataPoint.Key.Y), GetXmlData(kvpDataPoint.Value)))
                    {
                        string sColumn = "";
						// The result file shows the cell that was read.
						ExcelApplication.ConvertToStringPosition(kvpDataPoint.Key.X, kvpDataPoint.Key.Y, ref sColumn);
                        // Each result line is the cell position, a tab, then the XPath whose value
                        // did not match.
                        m_oInvalidCells.Add(sColumn + "\t" + kvpDataPoint.Value);
                    }
                }

                if (m_oInvalidCells.Count > 0)
                {
                    bResult = false;
                }
            }
            finally
            {
                //Write the result to the result file
                try
                {
                    // Excel is closed before the result file is written, and this also runs when
                    // initialization or comparison threw. If the write fails, that exception
                    // replaces any earlier one.
                    if (m_oExcelApp != null)
                    {
                        m_oExcelApp.CloseWorkbook();
                        m_oExcelApp.CloseOnDispose = true;
                        m_oExcelApp.Dispose();
                    }
                    // Written on every call, and with no lines when nothing failed. The list is
                    // cleared only in SpecificInit, so a second Compare without a new init also
                    // writes the earlier failures.
                    File.WriteAllLines(sResultFilename, m_oInvalidCells.ToArray());
                }
                catch (Exception e)
                {
                    throw(new Exception("Failed to save the result file.", e));
                }
            }

            return bResult;
        }


        /// <summary>
        /// Generates a xpath that is used to query the result data 
        /// from the xml file at run time
        /// </summary>
        /// <returns>xpath</returns>
        private string GetXPath()
        {
            string sMode = "";
            string sView = string.Empty;

            string sWell = m_oCell.GetWellIdentifier();
            string sCycle = m_oCell.GetCycle().ToString();
            // Label ids are shifted by one, so id 0 is queried as LabelId '1'.
            string sLabel = ((int)(m_oCell.GetLabelId() + 1)).ToString();
            string sSectionName = m_oCurrentSection.GetName();
            string sMRWPosition = "";
            string sScanPoint = "";
            string sLoop = m_oCell.CuvetteLoop.ToString();

            bool bWell = false;

            // Kinetic
            string[] sSectionInfo = sSectionName.Split(':');
            // For a name such as "Kinetic: Abs", only the text after the first colon is used,
            // giving "Abs". Text after a second colon is dropped.
            if (sSectionInfo.Length > 1)
            {
                sSectionName = sSectionInfo[1].Trim();
            }

            StringBuilder sbXPath = new StringBuilder();
            sbXPath.Append("/MeasurementResultData/Section[@Name='");
            sbXPath.Append(sSectionName);
            sbXPath.Append("']/Data[@Cycle='");
            sbXPath.Append(sCycle);
            sbXPath.Append("']/");

            // Only the Cuvette view omits the @Pos filter. All other views, SlowMultiple included,
            // query by well position.
            if (m_oCurrentSection.GetSettings().View == MeasurementSectionSettings.Views.Cuvette)
            {
                sView = "Cuvette";
            }
            else
            {
                sView = "Well";
                bWell = true;
            }

            sbXPath.Append(sView);
            sbXPath.Append("[");

            if (bWell)
            {
                sbXPath.AppendFormat("@Pos='{0}' and ", sWell);
            }

            // Scan mode is checked first, so a WLScan section is queried as Scan even when its
            // view is SlowMultiple.
            if (m_oCurrentSection.GetSettings().Mode == MeasurementSectionSettings.Modes.WLScan)
            {
                sMode = "Scan";
                int nIndex = m_oCell.GetDataIndex();
                sScanPoint = m_oCurrentSection.GetCellHeader(nIndex);

            } 
            else if (m_oCurrentSection.GetSettings().View == MeasurementSectionSettings.Views.SlowMultiple)
            {
                sMode = "Multiple";
                int nIndex = m_oCell.GetDataIndex();

                //Don't know why the index behaves so strange
                if (nIndex == -1)
                {
                    nIndex = 0;
                }
                else if (nIndex == -2)
                {
                    nIndex = 1;
                }
                else
                {
                    nIndex = nIndex + 2;
                }
                sMRWPosition = m_oCurrentSection.GetCellHeader(nIndex, m_oCell.GetLabelId());
            }
            else
            {
                sMode = "Single";
            }

            // The type string is used both as the @Type value and as the child element name, for
            // example Well[@Pos='A1' and @Type='Single']/Single[@LabelId='1'].
            sbXPath.AppendFormat("@Type='{0}']/{0}[@LabelId='{1}'", sMode, sLabel);
            
            if (sMode == "Scan")
            {
                sbXPath.AppendFormat(" and @WL='{0}'", sScanPoint);
            }
            
            if (sMode == "Multiple")
            {
                sbXPath.AppendFormat(" and @MRW_Position='{0}'", sMRWPosition);
            }

            // Cuvette entries are told apart by loop instead of well position.
            if (!bWell)
            {
                sbXPath.AppendFormat(" and @Loop='{0}'", sLoop);
            }

            sbXPath.Append("]");

            return sbXPath.ToString();
        }

        /// <summary>
        /// Compares the data by allowing the double values to deviate 10%.
        /// It is possible that a didn't export the correct locations in the Excel output. 
        /// For this situation all data are compared for null values which will lead to comparisons to
        /// fail.
        /// </summary>
        /// <param name="dExcelData"></param>
        /// <param name="dXmlData"></param>
        /// <returns>True if values are equal otherwise false</returns>
        private bool CompareData(double dExcelData, double dXmlData)
        {
            // A NaN on either side means the value could not be read or parsed, which counts as a
            // mismatch.
            if (double.IsNaN(dExcelData))
            {
                return false;
            }

            if (double.IsNaN(dXmlData))
            {
                return false;
            }

            // Both values read as "OVER". Without this check, infinity multiplied by 0.9 compared
            // to infinity would mark the pair as a mismatch, and only one side being infinite is
            // still a mismatch.
            if (double.IsPositiveInfinity(dExcelData) && double.IsPositiveInfinity(dXmlData))
            {
                return true;
            }

            // The tolerance is taken from the Excel value. With Excel at 100, an XML value from 90
            // to 110 passes; with Excel at -100, one from -110 to -90. Zero matches only zero.
            if ((Math.Min(dExcelData * 0.9, dExcelData * 1.1) > dXmlData) ||
                (Math.Max(dExcelData * 0.9, dExcelData * 1.1) < dXmlData))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get data from the specified Excel position and converts it
        /// to a double because the output in the worksheet is formatted
        /// to two decimal places
        /// </summary>
        /// <param name="column">The column</param>
        /// <param name="row">The row</param>
        /// <returns>Excel data as double</returns>
        private double GetExcelData(int column, int row)
        {
            object oCurrentData = m_oExcelApp.GetPosition(column, row);
            string sCurrentData = "";

            if (oCurrentData != null)
            {
                sCurrentData = oCurrentData.ToString();
            }

            double dResult;
            // The sheet value is parsed with the current culture, unlike the XML value, which is
            // parsed with the invariant culture.
            if (double.TryParse(sCurrentData, out dResult))
            {
                return dResult;
            }
            else
            {
                // The text "OVER", in any letter case, maps to positive infinity so that
                // CompareData can match it against an "OVER" in the XML.
                if (sCurrentData.ToUpper() == "OVER")
                {
                    return double.PositiveInfinity;
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// Get data using the xpath from the xml file and convert it to a double
        /// which is formatted like ( "3.999E+002" )
        /// </summary>
        /// <param name="sXPath">The xpath</param>
        /// <returns>Xml data as double</returns>
        private double GetXmlData(string sXPath)
        {
            string sCurrentData;
            try
            {
                // A missing node makes SelectSingleNode return null, and the resulting exception
                // is turned into NaN. An invalid XPath ends the same way.
                sCurrentData = m_oXmlDoc.SelectSingleNode(sXPath).InnerText;
            }
            catch (Exception)
            {
                return double.NaN;
            }

            if (string.IsNullOrEmpty(sCurrentData))
            {
                return double.NaN;
            }

            double dResult;
            // Uses the invariant culture, so exponent text such as "3.999E+002" parses as 399.9 on
            // any system locale.
            if (double.TryParse(sCurrentData, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out dResult))
            {
                return dResult;
            }
            else
            {                
                if (sCurrentData.ToUpper() == "OVER")
                {
                    return double.PositiveInfinity;
                }
            }

            return double.NaN;
        }

        #region Initialize Methods

        /// <summary>
        /// Initialize the m_oExcelApp object. 
        /// After the initialization the Excel file will be loaded and the bahavior of this class will 
        /// be similar to the behavior of the ExcelOutput class.
        /// </summary>
        /// <param name="sExcelFilename">Excel file name</param>
        /// <param name="sExcelWorksheet">Excel worksheet name</param>
        /// <returns>True if successful</returns>
        private bool InitExcelApplication(string sExcelFilename, string sExcelWorksheet)
        {
            bool bInitialized = false;

            // A missing file returns false without an exception, and Compare then throws "Failed
            // to initialize Excel".
            if (File.Exists(sExcelFilename))
            {
                try
                {
                    m_oExcelApp = new ExcelApplication(false, true);
                    if (m_oExcelApp.OpenWorkbook(sExcelFilename, false, false))
                    {
                        if (m_oExcelApp.SetActiveSheet(sExcelWorksheet))
                        {
                            bInitialized = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    throw (new Exception("Failed to load the Excel file", e));
                }
            }
            return bInitialized;
        }

        /// <summary>
        /// Attempts to load the xml document and validate the document against the OutputXmlSchema
        /// </summary>
        /// <param name="sXmlFilename">Xml file name</param>
        /// <returns>True if successful</returns>
        private bool InitXmlDocument(string sXmlFilename)
        {
            m_sValidationResult = "";
            bool bInitialized = false;
            // A missing file returns false, which Compare reports as an initialization failure.
            if (File.Exists(sXmlFilename))
            {
                try
                {
                    m_oXmlDoc = new XmlDocument();
                    // No resolver is set, so external entities and DTDs referenced by the file are
                    // not fetched while loading.
                    m_oXmlDoc.XmlResolver = null;
                    m_oXmlDoc.Load(sXmlFilename);
                    m_oXmlDoc.Schemas.Add(null,
                                      XmlReader.Create(new StringReader(ExcelOutputLocalization.XMLOutputSchema)));

                    // Each schema message is gathered through ValidationListener, so the exception
                    // below can list all of them.
                    m_oXmlDoc.Validate(ValidationListener);

                    if (m_oXmlDoc.SchemaInfo.Validity == XmlSchemaValidity.Valid)
                    {
                        bInitialized = true;
                    }
                    else
                    {
                        // This throw is caught below and wrapped again, so the schema messages
                        // appear in the inner exception.
                        throw (new Exception("Xml file is invalid: " + Environment.NewLine + m_sValidationResult));
                    }
                }
                catch (Exception e)
                {
                    throw(new Exception("Failed to load the Xml file", e));
                }
            }
            return bInitialized;
        }
        #endregion

        /// <summary>
        /// Event handler for the schema validation
        /// </summary>
        private void ValidationListener(object obj, ValidationEventArgs e)
        {
            // Joins messages with new lines, one "Severity<TAB>Message" entry per line.
            if (!string.IsNullOrEmpty(m_sValidationResult))
            {
                m_sValidationResult += Environment.NewLine;
            }
            m_sValidationResult += e.Severity + "\t" + e.Message;
        }

        #region Methods override in base class
   
        /// <summary>
        /// Implement the action to do when an normal data value is been set.
        /// If no data is set anything should be done like for example in initialize phase;
        /// Store the xpath and position in the m_oDataPoints dictionary because the position
        /// coresponds to the position in the Excel file with the specified excel offset.
        /// </summary>
        /// <param name="column">The column</param>
        /// <param name="row">The row</param>
        /// <param name="oText">The output value</param>
        protected override void SetPosition(int column, int row, Object oText)
        {
            // Only positions written during CellChanged are recorded. Headers and other text the
            // base class writes are ignored. The value itself is not stored, because the sheet is
            // read later instead.
            if (m_bValue && m_bInitialized)
            {
                //oText is measured data and the cell parameter give the file and position
                string sXPath = GetXPath();

                // Dictionary.Add throws if the same position is reported twice between inits.
                m_oDataPoints.Add(new Point(column, row), sXPath);

                return;
            }
        }

        /// <summary>
		/// Set the value and calls the method in the base class
		/// </summary>
		/// <param name="cell">The cell</param>
		/// <returns>Validation result</returns>
		public override int CellChanged(IMeasurementCell cell)
		{
			// The flag is set only for the duration of the base call, so only positions written
			// synchronously inside it are recorded. If the base call throws, the flag stays true.
			m_bValue = true;
			m_oCell = cell;
			int nRet = base.CellChanged(cell);
			m_bValue = false;
			return nRet;
		}


        /// <summary>
		/// Specific init. 
		/// Clear the data points and invalid cells lists
		/// </summary>
		protected override void SpecificInit()
		{
            // Both lists are cleared on each init, before the base init runs.
            m_oDataPoints.Clear();
            m_oInvalidCells.Clear();
            m_bInitialized = true;
			base.SpecificInit();
		}

        /// <summary>
		/// Specific stop output. 
		/// </summary>
		protected override void SpecificStopOutput()
		{
			base.SpecificStopOutput();
		}

        /// <summary>
		/// Specific close. 
		/// </summary>
		protected override void SpecificClose()
		{
            //Same as destructor
			if (excelapp != null)
			{				
                //If Excel is opened by this application
                //the following would cause it to close
                excelapp.CloseWorkbook();                
                excelapp.CloseOnDispose = true;
                excelapp.Dispose();
                excelapp = null;
			}
		}

        /// <summary>
        /// Override the SetColor method
        /// Do nothing just to have the dummy
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="foreground"></param>
        /// <param name="background"></param>
        protected override void SetColor(int col, int row, Color foreground, Color background)
        {
        }

        /// <summary>
        /// Override the SetBackgroundColor
        /// Do nothing just to have the dummy
        /// </summary>
        /// <param name="fromColumn"></param>
        /// <param name="fromRow"></param>
        /// <param name="toColumn"></param>
        /// <param name="toRow"></param>
        /// <param name="background"></param>
        protected override void SetBackgroundColor(int fromColumn, int fromRow, int toColumn, int toRow, Color background)
        {
        }

        /// <summary>
        /// Override the Setrange method.
        /// Don't do anything else.
        /// </summary>
        /// <param name="nRowFrom"></param>
        /// <param name="nColumnFrom"></param>
        /// <param name="nRowTo"></param>
        /// <param name="nColumnTo"></param>
        /// <param name="oValues"></param>
        /// <param name="oColorForeground"></param>
        /// <param name="oColorBackground"></param>
        protected override void SetRange(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, Object[] oValues,
            Color oColorForeground, Color oColorBackground)
        {
            // oValues is laid out row-major. In a 3-column range, row 1 column 2 relative to the
            // start is index 1 * 3 + 2 = 5.
            int iColumnCount = nColumnTo - nColumnFrom + 1;

            for (int iRow = nRowFrom; iRow <= nRowTo; iRow++)
            {
                for (int iCol = nColumnFrom; iCol <= nColumnTo; iCol++)
                {
                    SetPosition(iCol,iRow, oValues[(iRow - nRowFrom) * iColumnCount + (iCol - nColumnFrom)]);
                }
            }
        }

        /// <summary>
        /// Override the SetRangeWithSpecColor method from the base class
        /// </summary>
        /// <param name="nRowFrom">row from</param>
        /// <param name="nColumnFrom">column from</param>
        /// <param name="nRowTo">row to</param>
        /// <param name="nColumnTo">column to</param>
        /// <param name="oValues">all the values as object</param>
        /// <param name="oColorForeground">foreground color of the cell</param>
        /// <param name="oColorBackground">background color of the cell</param>
        protected override void SetRangeWithSpecColor(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, Object[] oValues,
            System.Drawing.Color[] oColorForeground, System.Drawing.Color[] oColorBackground)
        {
			// Directly set the range without colors
			this.SetRange(nRowFrom, nColumnFrom, nRowTo, nColumnTo, oValues, Color.Black, Color.Black);
        }
        #endregion

        #region Unused methods from the base class

        /// <summary>
        /// Do nothing for the set comment method
        /// </summary>
        /// <param name="iColumn"></param>
        /// <param name="iRow"></param>
        /// <param name="oValue"></param>
        protected override void SetComment(int iColumn, int iRow, object oValue)
        {
        }

        /// <summary>
        /// Implement the dummy draw mrw chart method
        /// </summary>
        /// <param name="section">The measurement section.</param>
        /// <param name="nRow">Row on which begins this section.</param>
        /// <param name="nLabelId">The label id.</param>
        /// <returns></returns>
        protected override int DrawMRWChart(IMeasurementSection section, int nRow, int nLabelId)
		{
            return 0;
		}

        /// <summary>
        /// Implement the dummy draw wavelength scan chart method
        /// </summary> 
        /// <param name="XPos">Position of the chart</param>
        /// <param name="YPos">Position of the chart</param>
        /// <param name="iWidth">The width of the chart</param>
        /// <param name="iHeight">The height of the chart</param>
        /// <param name="sTitel">The title of the chart</param>
        /// <param name="sXValues">THe x chart.</param>
        /// <param name="sYValues">The y chart.</param>
		protected override void DrawWaveLengthScanChart(int XPos, int YPos, int iWidth, int iHeight, 
													  string sTitel, string sXValues, string sYValues)
		{
			return;
        }

        /// <summary>
		/// Called when it is attempted to write Excel data by just returning false tell the callee
		/// it is ok to write the data.
		/// </summary>
		/// <returns>false</returns>
		protected override bool ExcelBlockedMsg()
		{
			// Returning false means output is never treated as blocked.
			return false;
		}

        #endregion

        #region Not implemented methods from the base class

        /// <summary>
		/// Set the cell data, foregnound and backgroundcolor.
		/// Treated equally in the implementation
		/// </summary>
		/// <param name="col">column index</param>
		/// <param name="row">row index</param>
		/// <param name="oValue">value for the cell to be set</param>
		/// <param name="oColorForeground">foreground color</param>
		/// <param name="oColorBackground">background color</param>
		protected override void SpecificSetPositionWithColor(int col, int row, Object oValue,
													object oColorForeground,
													object oColorBackground)
		{
			SetPosition(col, row, oValue);
            return;
        }

        /// <summary>
		/// Moves and initializes the measurement information to an appropriate position.
		/// This mehtod is called to insert extra rows between data and cycle/cuvetette headers.
		/// The recorded positions from the row on move down by one, as the rows of the sheet do.
		/// </summary>
		/// <param name="iRow">index</param>
		protected override void InsertRow(int iRow)
		{
            Dictionary<Point, string> oDataPoints = new Dictionary<Point, string>();
            foreach (KeyValuePair<Point, string> kvpDataPoint in m_oDataPoints)
            {
                oDataPoints.Add(kvpDataPoint.Key.Y >= iRow ? new Point(kvpDataPoint.Key.X, kvpDataPoint.Key.Y + 1) : kvpDataPoint.Key, kvpDataPoint.Value);
            }
            m_oDataPoints = oDataPoints;
			return;
		}

		/// <summary>
		/// Generates the wavelength scan diagrams for scanresults and slow 
		/// multiple kinetic measurements.
		/// Don't do anything
		/// </summary>
		/// <param name="iInsertPos">Position to insert the charts.</param>
		/// <returns></returns>
		protected override int GenerateWavelengthScanCharts(int iInsertPos)
		{
			return 0;
		}

        /// <summary>
		/// Get the maximum number of rows in Excel
		/// </summary>
		/// <returns>65536</returns>
		protected override int GetMaxNumberOfRows()
		{
			// These limits appear to be the older .xls sheet limits, and the base layout keeps
			// within them.
			return 65536;
		}
		
		/// <summary>
		/// Get the maximum number of columns in excel
		/// </summary>
		/// <returns>256</returns>
		protected override int GetMaxNumberOfColumns()
		{
			return 256;
		}

        /// <summary>
		/// Generates the 3D scan charts in Excel.
		/// Don't do anything
		/// </summary>
		/// <param name="iInsertPos">position of the first 3D scan chart</param>
		/// <returns>Next free position</returns>
		protected override int Generate3DScanCharts(int iInsertPos)
		{
			return 0;
		}

		/// <summary>
		/// Draw 3D scan chart
		/// don't do anything
		/// </summary>
		protected override void Draw3DScanChart(int iXPos, int iYPos, int iWidth, int iHeight, string sTitle, List<ExcelDataSeries> oDataSeries)
		{
		}

		#endregion
    }
}
