using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Core = Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.ExcelOutput
{
    /// <summary>
    /// Writes the measurement results into an Excel worksheet while the measurement runs. Every message is written
    /// at once on the calling thread. The sheet holds the global header, then per action its parameters and per
    /// measurement section its header (name, parameters, start time, warnings and errors, end time) followed by the
    /// data table. The table layout comes from the mappers: a cell's plate position is reduced to the selected
    /// wells (ExcelDataReducedMapper), placed by the view mode of the section (ExcelViewModeMapper: matrix / list,
    /// endpoint / kinetic / scan / multiple reads per well / cuvette), rotated (ExcelRotationMapper) and put onto
    /// the worksheet (ExcelWorksheetMapper). All writing goes through the protected hooks, which subclasses
    /// replace to send the same layout elsewhere.
    /// </summary>
    public class ExcelOutput : IMeasurementDataOutput
    {
        #region Protected member variables

        /// <summary>
        /// The Excel wrapper the output writes into.
        /// </summary>
        protected ExcelApplication excelapp;

        /// <summary>
        /// The same wrapper as excelapp.
        /// </summary>
        protected ExcelApplication c;

        /// <summary>
        /// The section being written; null between sections.
        /// </summary>
        protected IMeasurementSection m_oCurrentSection;

        protected object m_oLockObjcect = new object();

        /// <summary>
        /// Next free row of the sheet.
        /// </summary>
        protected int m_nInsertPos = 1;
        protected int m_nWarningPos;
        protected int m_nErrorPos;
        protected int m_nEndtimePos;
        protected int m_nDataPos;
        protected int m_nWarningCount;
        protected int m_nErrorCount;

        protected Color m_oColorBlack = Color.Black;

        /// <summary>
        /// Charts are drawn on the calling thread, so no chart is ever being drawn while a cell is written: the
        /// event stays set.
        /// </summary>
        protected WaitHandle m_oDrawMRWChartEvent = new ManualResetEvent(true);

        #endregion

        #region Private member variables

        /// <summary>
        /// Default row height of a sheet in points, to place charts on rows.
        /// </summary>
        private const double c_dRowHeight = 12.75;

        /// <summary>
        /// Rows a chart covers.
        /// </summary>
        private const int c_nChartRows = 16;

        private IWin32Window m_oParentWindow;
        private IMeasurementDataProvider m_oProvider;
        private bool m_bOutputBlocked;
        private bool m_bRowwise;
        private bool m_bIsMonochromator;
        private int m_nStarttimePos;

        /// <summary>
        /// Column index of the first single read of a well; the calculated values of multiple reads (data index
        /// -1, -2) take the columns before it.
        /// </summary>
        private int m_nMRWLowestIndex = 2;

        private ExcelDataReducedMapper m_oDataReducedMapper;
        private ExcelViewModeMapper m_oViewModeMapper;
        private ExcelRotationMapper m_oRotationMapper;
        private ExcelWorksheetMapper m_oWorksheetMapper;

        /// <summary>
        /// Rows of the section parameters the gain, g-factor, z-position and mirror messages update, by label.
        /// </summary>
        private Dictionary<int, int> m_oGainPositions = new Dictionary<int, int>();
        private Dictionary<int, int> m_oGFactorPositions = new Dictionary<int, int>();
        private Dictionary<int, int> m_oZPositionPositions = new Dictionary<int, int>();
        private Dictionary<int, int> m_oMirrorPositions = new Dictionary<int, int>();

        /// <summary>
        /// The cells held back while Rowwise is set: worksheet position, value and colours.
        /// </summary>
        private List<object> m_oCellPoints = new List<object>();
        private List<object> m_oCellValues = new List<object>();
        private List<Color> m_oCellForeColors = new List<Color>();
        private List<Color> m_oCellBackColors = new List<Color>();

        /// <summary>
        /// The scan values of the run, drawn as charts when the output stops.
        /// </summary>
        private List<ScanChartData> m_oScanCharts = new List<ScanChartData>();
        private ScanChartData m_oCurrentScanChart;

        /// <summary>
        /// Scan values of one section: per well the wavelength headers and values in the order they came.
        /// </summary>
        private class ScanChartData
        {
            public string Title;
            public bool Is3D;
            public SortedDictionary<string, List<KeyValuePair<string, object>>> Wells = new SortedDictionary<string, List<KeyValuePair<string, object>>>();
        }

        #endregion

        #region Constructors

        public ExcelOutput()
        {
        }

        /// <param name="wndParent">Owner of the messages the output shows</param>
        public ExcelOutput(IWin32Window wndParent)
        {
            m_oParentWindow = wndParent;
        }

        #endregion

        #region Properties

        public bool OutputBlocked
        {
            get { return m_bOutputBlocked; }
            set { m_bOutputBlocked = value; }
        }

        /// <summary>
        /// While set, the cells are held back and written row by row once it is reset (or the section ends).
        /// </summary>
        public bool Rowwise
        {
            get { return m_bRowwise; }
            set
            {
                lock (m_oLockObjcect)
                {
                    m_bRowwise = value;
                    if (!value)
                    {
                        WriteHeldBackCells();
                    }
                }
            }
        }

        public bool IsMonochromator
        {
            get { return m_bIsMonochromator; }
            set { m_bIsMonochromator = value; }
        }

        #endregion

        #region IMeasurementDataOutput

        public IMeasurementDataProvider GetProvider()
        {
            return m_oProvider;
        }

        public void SetProvider(IMeasurementDataProvider provider)
        {
            m_oProvider = provider;
        }

        /// <summary>
        /// Opens the workbook and sheet the provider's settings ask for; the output starts in the row "output_row"
        /// names (test mode), else in row 1.
        /// </summary>
        public void Init(IMeasurementDataProvider provider)
        {
            lock (m_oLockObjcect)
            {
                m_oProvider = provider;
                int nRow;
                m_nInsertPos = int.TryParse(GetSetting("output_row"), NumberStyles.Integer, CultureInfo.InvariantCulture, out nRow) && nRow > 0 ? nRow : 1;
                m_oCurrentSection = null;
                m_oScanCharts.Clear();
                SpecificInit();
            }
        }

        public void StartOutput()
        {
            lock (m_oLockObjcect)
            {
                if (!ExcelBlockedMsg())
                {
                    DrawGlobalHeader();
                }
            }
        }

        /// <summary>
        /// Draws the charts of the scans below the results.
        /// </summary>
        public void StopOutput()
        {
            lock (m_oLockObjcect)
            {
                EndSection();
                m_nInsertPos = GenerateWavelengthScanCharts(m_nInsertPos);
                m_nInsertPos = Generate3DScanCharts(m_nInsertPos);
                SpecificStopOutput();
            }
        }

        public void Close()
        {
            lock (m_oLockObjcect)
            {
                SpecificClose();
                m_oCurrentSection = null;
            }
        }

        public int SectionStart(IMeasurementSection section)
        {
            lock (m_oLockObjcect)
            {
                if (!ExcelBlockedMsg())
                {
                    StartSection(section);
                }
            }
            return 0;
        }

        public int SectionCuvetteStart(IMeasurementSection section)
        {
            return SectionStart(section);
        }

        public int SectionEnd()
        {
            lock (m_oLockObjcect)
            {
                EndSection();
            }
            return 0;
        }

        public int SectionCuvetteEnd()
        {
            return SectionEnd();
        }

        /// <summary>
        /// The next cuvette loop goes on in the table of the section.
        /// </summary>
        public int SectionCuvetteContinue()
        {
            return 0;
        }

        public int ActionStart(IMeasurementSection section)
        {
            lock (m_oLockObjcect)
            {
                StartAction(section);
            }
            return 0;
        }

        public int ActionEnd()
        {
            return 0;
        }

        public int CycleStart(uint cyclenr)
        {
            lock (m_oLockObjcect)
            {
                StartCycle((int)cyclenr);
            }
            return 0;
        }

        public int CycleTemperatureChanged(uint cyclenr, int nSubSection)
        {
            lock (m_oLockObjcect)
            {
                UpdateCycleTemperature((int)cyclenr, nSubSection);
            }
            return 0;
        }

        public int CycleStartTimeChanged(uint cyclenr, int nSubSection)
        {
            lock (m_oLockObjcect)
            {
                UpdateCycleTime((int)cyclenr, nSubSection);
            }
            return 0;
        }

        /// <summary>
        /// Writes the cell before it returns.
        /// </summary>
        public virtual int CellChanged(IMeasurementCell cell)
        {
            lock (m_oLockObjcect)
            {
                if (!ExcelBlockedMsg())
                {
                    UpdateCell(cell);
                }
            }
            return 0;
        }

        public int CellStartTimeChanged(uint row, uint col, DateTime oTime)
        {
            lock (m_oLockObjcect)
            {
                ExcelPoint oPoint = new ExcelPoint();
                oPoint.Row = (int)row;
                oPoint.Col = (int)col;
                oPoint.ContentType = ExcelPoint.ContentTypes.CellStartTime;
                oPoint.Value = oTime.ToLongTimeString();
                WriteDataPoint(oPoint);
            }
            return 0;
        }

        /// <summary>
        /// The temperature of a well (tenths of a degree in the cell's mean value).
        /// </summary>
        public int WellTemperatureChanged(IMeasurementCell cell)
        {
            lock (m_oLockObjcect)
            {
                ExcelPoint oPoint = CellPoint(cell);
                oPoint.ContentType = ExcelPoint.ContentTypes.WellTemperature;
                oPoint.Value = (int)cell.GetMeanValue() / 10.0;
                WriteDataPoint(oPoint);
            }
            return 0;
        }

        public int Error(int errindex)
        {
            lock (m_oLockObjcect)
            {
                if (m_oCurrentSection != null)
                {
                    InsertError(m_oCurrentSection.GetError(errindex));
                }
            }
            return 0;
        }

        public void AddError(string sError)
        {
            lock (m_oLockObjcect)
            {
                InsertError(sError);
            }
        }

        public int Warning(int warningindex)
        {
            lock (m_oLockObjcect)
            {
                if (m_oCurrentSection != null)
                {
                    InsertWarning(ExcelOutputLocalization.WARNING, m_oCurrentSection.GetWarning(warningindex));
                }
            }
            return 0;
        }

        public void AddWarning(string sWarning)
        {
            lock (m_oLockObjcect)
            {
                InsertWarning(ExcelOutputLocalization.WARNING, sWarning);
            }
        }

        /// <summary>
        /// An info is one of the section's warnings, written without the warning caption.
        /// </summary>
        public int Info(int infoindex)
        {
            lock (m_oLockObjcect)
            {
                if (m_oCurrentSection != null)
                {
                    InsertWarning("", m_oCurrentSection.GetWarning(infoindex));
                }
            }
            return 0;
        }

        public void AddInfo(string sInfo)
        {
            lock (m_oLockObjcect)
            {
                InsertWarning("", sInfo);
            }
        }

        public int SetGainValue(int nGain, int nLabel)
        {
            return UpdateParameter(m_oGainPositions, nLabel, nGain);
        }

        public int SetGFactorValue(double fGFactor, int nLabel)
        {
            return UpdateParameter(m_oGFactorPositions, nLabel, fGFactor);
        }

        public int SetZPositionValue(int nZPosition, int nLabel)
        {
            return UpdateParameter(m_oZPositionPositions, nLabel, nZPosition);
        }

        public int SetMirrorValue(string sMirrorValue, int nLabel)
        {
            return UpdateParameter(m_oMirrorPositions, nLabel, sMirrorValue);
        }

        /// <summary>
        /// Writes the plate's barcode in a row of its own; an empty barcode gives a warning.
        /// </summary>
        public int SetBarcode(string sBarcode, string sFrom)
        {
            lock (m_oLockObjcect)
            {
                if (string.IsNullOrEmpty(sBarcode))
                {
                    InsertWarning(ExcelOutputLocalization.WARNING, ExcelOutputLocalization.WARNING_BARCODE_EMPTY);
                }
                else
                {
                    SetPosition(1, m_nInsertPos, ExcelOutputLocalization.STACKER_Plate_ID);
                    SetPosition(2, m_nInsertPos++, sBarcode);
                }
            }
            return 0;
        }

        /// <summary>
        /// Nothing is held in a queue: every message is written when it comes.
        /// </summary>
        public int GetQueueLength()
        {
            return 0;
        }

        public int ZOptimizationStart(int nLabel, string strWell)
        {
            return 0;
        }

        public int ZOptimizationScanStart(int nLabel, int nFromZPos, int nToZPos, int nSteps)
        {
            return 0;
        }

        public int ZOptimizationScanEnd(int nLabel)
        {
            return 0;
        }

        /// <summary>
        /// Takes up the place of the plate kept in the plate settings (a plate of a stacker run going on).
        /// </summary>
        public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
        {
            ExcelValues oValues = oPlateSettings.ExcelValues;
            m_nInsertPos = oValues.InsertPos;
            m_nStarttimePos = oValues.StarttimePos;
            m_nWarningPos = oValues.WarningPos;
            m_nErrorPos = oValues.ErrorPos;
            m_nDataPos = oValues.DataPos;
            m_nEndtimePos = oValues.EndtimePos;
            m_nWarningCount = oValues.WarningCount;
            m_nErrorCount = oValues.ErrorCount;
            m_nMRWLowestIndex = oValues.MRWLowestIndex;
            m_bRowwise = oValues.Rowwise;
            m_oCurrentSection = oValues.CurrentExcelSection ?? oSection;
            m_oGainPositions = oValues.GainPositions;
            m_oGFactorPositions = oValues.GFactorPositions;
            m_oZPositionPositions = oValues.ZPositionPositions;
            m_oMirrorPositions = oValues.MirrorPositions;
            m_oCellPoints = oValues.CellPoints;
            m_oCellValues = oValues.CellValues;
            m_oCellForeColors = oValues.CellForeColors;
            m_oCellBackColors = oValues.CellBackColors;
            m_oDataReducedMapper = (ExcelDataReducedMapper)oValues.ExcelDataReducedMapper;
            m_oViewModeMapper = (ExcelViewModeMapper)oValues.ExcelViewModeMapper;
            m_oRotationMapper = (ExcelRotationMapper)oValues.ExcelRotationMapper;
            m_oWorksheetMapper = (ExcelWorksheetMapper)oValues.ExcelWorksheetMapper;
        }

        /// <summary>
        /// Keeps the place of the current plate in the plate settings.
        /// </summary>
        public void GetOutputSettings(ref PlateSettings oPlateSettings)
        {
            ExcelValues oValues = oPlateSettings.ExcelValues;
            oValues.InsertPos = m_nInsertPos;
            oValues.StarttimePos = m_nStarttimePos;
            oValues.WarningPos = m_nWarningPos;
            oValues.ErrorPos = m_nErrorPos;
            oValues.DataPos = m_nDataPos;
            oValues.EndtimePos = m_nEndtimePos;
            oValues.WarningCount = m_nWarningCount;
            oValues.ErrorCount = m_nErrorCount;
            oValues.MRWLowestIndex = m_nMRWLowestIndex;
            oValues.Rowwise = m_bRowwise;
            oValues.CurrentExcelSection = m_oCurrentSection;
            oValues.GainPositions = m_oGainPositions;
            oValues.GFactorPositions = m_oGFactorPositions;
            oValues.ZPositionPositions = m_oZPositionPositions;
            oValues.MirrorPositions = m_oMirrorPositions;
            oValues.CellPoints = m_oCellPoints;
            oValues.CellValues = m_oCellValues;
            oValues.CellForeColors = m_oCellForeColors;
            oValues.CellBackColors = m_oCellBackColors;
            oValues.ExcelDataReducedMapper = m_oDataReducedMapper;
            oValues.ExcelViewModeMapper = m_oViewModeMapper;
            oValues.ExcelRotationMapper = m_oRotationMapper;
            oValues.ExcelWorksheetMapper = m_oWorksheetMapper;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Application, instrument, versions, global parameters, date and time of the measurement.
        /// </summary>
        protected virtual void DrawGlobalHeader()
        {
            SetPosition(1, m_nInsertPos++, m_oProvider.GetApplicationInfo());
            SetPosition(1, m_nInsertPos++, m_oProvider.GetInstrumentInfo());
            SetPosition(1, m_nInsertPos++, m_oProvider.GetInstrumentSNR());
            foreach (string[] sVersions in new string[][] { m_oProvider.GetSWVersionInfo(), m_oProvider.GetHWVersionInfo() })
            {
                if (sVersions != null && sVersions.Length > 0 && !string.IsNullOrEmpty(sVersions[0]))
                {
                    SetPosition(1, m_nInsertPos++, sVersions[0]);
                }
            }
            m_nInsertPos++;
            for (int i = 0; i < m_oProvider.GetGlobalParameterCount(); i++)
            {
                WriteParameter(m_oProvider.GetGlobalParameterName(i), m_oProvider.GetGlobalParameterValue(i), m_oProvider.GetGlobalParameterUnit(i));
            }
            DateTime oTime = m_oProvider.GetTime();
            WriteParameter(ExcelOutputLocalization.DATE, oTime.ToShortDateString(), "");
            WriteParameter(ExcelOutputLocalization.TIME, oTime.ToLongTimeString(), "");
            m_nInsertPos++;
        }

        /// <summary>
        /// The parameters of an action (shaking, waiting, moving the plate, ...), one a row.
        /// </summary>
        protected virtual void StartAction(IMeasurementSection section)
        {
            bool bAny = false;
            foreach (MeasurementParam oParam in section.MeasurementParamList)
            {
                WriteParameter(oParam.Name, oParam.Value, oParam.Unit);
                bAny = true;
            }
            if (bAny)
            {
                m_nInsertPos++;
            }
        }

        /// <summary>
        /// Writes the section header and the empty table of the section.
        /// </summary>
        protected virtual void StartSection(IMeasurementSection section)
        {
            if (m_oCurrentSection != null)
            {
                throw new MeasuremetDataOutputException();
            }
            m_oCurrentSection = section;

            SetPosition(1, m_nInsertPos++, section.GetName());
            m_oGainPositions.Clear();
            m_oGFactorPositions.Clear();
            m_oZPositionPositions.Clear();
            m_oMirrorPositions.Clear();
            for (int i = 0; i < section.GetParameterCount(); i++)
            {
                RememberParameterPosition(section.GetParameterKey(i), m_nInsertPos);
                WriteParameter(section.GetParameterName(i), section.GetParameterValue(i), section.GetParameterUnit(i));
            }
            m_nStarttimePos = m_nInsertPos;
            WriteParameter(ExcelOutputLocalization.TIME_START, section.GetStartTime().ToString("G", CultureInfo.CurrentCulture), "");

            // Warnings and errors are inserted above the end time.
            m_nWarningPos = m_nInsertPos;
            m_nErrorPos = m_nInsertPos;
            m_nWarningCount = 0;
            m_nErrorCount = 0;
            m_nEndtimePos = m_nInsertPos;
            SetPosition(1, m_nInsertPos++, ExcelOutputLocalization.TIME_END);
            m_nDataPos = ++m_nInsertPos;

            MeasurementSectionSettings oSettings = section.GetSettings();
            m_oDataReducedMapper = new ExcelDataReducedMapper(section.GetRange(), section.GetRowCount(), section.GetColCount(), oSettings.Show == MeasurementSectionSettings.Shows.All);
            m_oViewModeMapper = ExcelViewModeMapper.CreateViewModeMapper(section, m_oDataReducedMapper, m_oProvider, IsMonochromator);
            m_oRotationMapper = new ExcelRotationMapper(section, m_oViewModeMapper);
            m_oWorksheetMapper = new ExcelWorksheetMapper(m_nDataPos, m_oRotationMapper, GetMaxNumberOfColumns(), GetMaxNumberOfRows());

            m_oCurrentScanChart = null;
            if (oSettings.Mode == MeasurementSectionSettings.Modes.Scan || oSettings.Mode == MeasurementSectionSettings.Modes.Scan3D)
            {
                m_oCurrentScanChart = new ScanChartData();
                m_oCurrentScanChart.Title = section.GetName();
                m_oCurrentScanChart.Is3D = oSettings.Mode == MeasurementSectionSettings.Modes.Scan3D;
                m_oScanCharts.Add(m_oCurrentScanChart);
            }

            DrawTableHeaders(section);
            m_nInsertPos = m_nDataPos + m_oWorksheetMapper.GetHeight();
            if (m_nInsertPos > GetMaxNumberOfRows())
            {
                InsertError(ExcelOutputLocalization.ExcelOverflow);
            }
        }

        /// <summary>
        /// Writes the end time of the section and the cells held back.
        /// </summary>
        protected virtual void EndSection()
        {
            if (m_oCurrentSection == null)
            {
                return;
            }
            WriteHeldBackCells();
            SetPosition(2, m_nEndtimePos, m_oCurrentSection.GetEndTime().ToString("G", CultureInfo.CurrentCulture));
            // Cycles beyond the planned ones made the table longer.
            m_nInsertPos = Math.Max(m_nInsertPos, m_nDataPos + m_oWorksheetMapper.GetHeight());
            // The charts of the labels' multiple reads come below the table.
            if (m_oCurrentSection.GetSettings().View == MeasurementSectionSettings.Views.MultipleReadsPerWell)
            {
                for (int nLabel = 0; nLabel < m_oCurrentSection.GetNumberOfLabels(); nLabel++)
                {
                    m_nInsertPos += DrawMRWChart(m_oCurrentSection, m_nInsertPos, nLabel);
                }
            }
            m_oCurrentSection = null;
            m_oCurrentScanChart = null;
        }

        /// <summary>
        /// A cycle beyond the planned ones (a kinetic ending on a condition) gets its column (row) header.
        /// </summary>
        protected virtual void StartCycle(int nCycle)
        {
            if (m_oCurrentSection == null || nCycle <= m_oCurrentSection.GetNumberOfCycles())
            {
                return;
            }
            for (int nSub = 0; nSub < m_oRotationMapper.GetSubSetionCount(); nSub++)
            {
                for (int i = m_oViewModeMapper.GetAdditionalHeaderCount(nSub, nCycle); i > 0; i--)
                {
                    m_oViewModeMapper.AddAdditionalHeader(nSub);
                    ExcelPoint oPoint = new ExcelPoint();
                    oPoint.ContentType = ExcelPoint.ContentTypes.AdditionalHeader;
                    oPoint.Cycle = nCycle;
                    oPoint.SubSection = nSub;
                    oPoint.Value = m_oViewModeMapper.GetAdditionalHeader(nCycle);
                    WritePoint(oPoint, true);
                }
            }
        }

        /// <summary>
        /// The time of the cycle in seconds.
        /// </summary>
        protected virtual void UpdateCycleTime(int nCycle, int nSubSection)
        {
            if (m_oCurrentSection == null || nCycle <= 0)
            {
                return;
            }
            ExcelPoint oPoint = new ExcelPoint();
            oPoint.ContentType = ExcelPoint.ContentTypes.CycleTime;
            oPoint.Cycle = nCycle;
            oPoint.SubSection = nSubSection;
            oPoint.Value = m_oCurrentSection.GetTime((uint)nCycle, (uint)nSubSection) / 1000.0;
            WritePoint(oPoint, false);
        }

        /// <summary>
        /// The temperature of the cycle in degrees.
        /// </summary>
        protected virtual void UpdateCycleTemperature(int nCycle, int nSubSection)
        {
            if (m_oCurrentSection == null || nCycle <= 0)
            {
                return;
            }
            ExcelPoint oPoint = new ExcelPoint();
            oPoint.ContentType = ExcelPoint.ContentTypes.CycleTemp;
            oPoint.Cycle = nCycle;
            oPoint.SubSection = nSubSection;
            oPoint.Value = ToNumber(m_oCurrentSection.GetTemperature((uint)nCycle, (uint)nSubSection));
            WritePoint(oPoint, false);
        }

        /// <summary>
        /// Writes the value of a cell (an invalid value as its tag, e.g. "OVER") and its time where the view shows
        /// them: the mean value, a scan point, one of the multiple reads of a well or a cuvette value.
        /// </summary>
        protected virtual void UpdateCell(IMeasurementCell cell)
        {
            if (m_oCurrentSection == null || cell.DataMeaning == DataTypeMeaning.DATAMEANING_AFTERCORRECTIONTERMINATOR)
            {
                return;
            }
            int nIndex = cell.GetDataIndex();
            object oMean = cell.IsValid(0) ? (object)cell.GetMeanValue() : cell.InvalidTag(0);
            object oIndexed = oMean;
            if (nIndex >= 0 && nIndex < cell.GetDataLength())
            {
                oIndexed = cell.IsValid(nIndex) ? (object)cell.GetDataValue(nIndex) : cell.InvalidTag(nIndex);
            }
            // The calculated values of multiple reads (-1, -2) come before the single reads.
            int nRead = nIndex < 0 ? -nIndex - 1 : nIndex + m_nMRWLowestIndex;

            WriteCellPoint(cell, ExcelPoint.ContentTypes.MeanData, 0, oMean);
            WriteCellPoint(cell, ExcelPoint.ContentTypes.MeanTime, 0, cell.GetMeanTime());
            WriteCellPoint(cell, ExcelPoint.ContentTypes.ScanData, nIndex, oIndexed);
            WriteCellPoint(cell, ExcelPoint.ContentTypes.ScanTime, nIndex, nIndex >= 0 && nIndex < cell.GetDataLength() ? cell.GetDataTime(nIndex) : cell.GetMeanTime());
            WriteCellPoint(cell, ExcelPoint.ContentTypes.MultipleReadsPerWell, nRead, oMean);
            WriteCellPoint(cell, ExcelPoint.ContentTypes.MultipleReadsPerWellTime, nRead, cell.GetMeanTime());
            WriteCellPoint(cell, ExcelPoint.ContentTypes.CuvetteData, nIndex, oMean);
            WriteCellPoint(cell, ExcelPoint.ContentTypes.CuvetteTime, nIndex, cell.GetMeanTime());

            if (m_oCurrentScanChart != null && nIndex >= 0)
            {
                string sWell = cell.GetWellIdentifier();
                if (!m_oCurrentScanChart.Wells.ContainsKey(sWell))
                {
                    m_oCurrentScanChart.Wells[sWell] = new List<KeyValuePair<string, object>>();
                }
                m_oCurrentScanChart.Wells[sWell].Add(new KeyValuePair<string, object>(m_oCurrentSection.GetCellHeader(nIndex), oIndexed));
            }
        }

        /// <summary>
        /// Sub-section headers, table headers, the section temperature and the row and column headers of every
        /// sub-section of the table.
        /// </summary>
        private void DrawTableHeaders(IMeasurementSection section)
        {
            for (int nSub = 0; nSub < m_oRotationMapper.GetSubSetionCount(); nSub++)
            {
                m_oViewModeMapper.SetSubSectionLevel(nSub);
                WriteHeader(ExcelPoint.ContentTypes.SubSectionHeader, nSub, 0, m_oViewModeMapper.GetSubSectionHeader(nSub));
                WriteHeader(ExcelPoint.ContentTypes.TableHeader, nSub, 0, m_oViewModeMapper.GetTabelHeader(nSub));
                WriteHeader(ExcelPoint.ContentTypes.Temperature, nSub, 0, ExcelOutputLocalization.TEMPERATURE + " " + section.GetTemperature());
                for (int i = 0; i < m_oViewModeMapper.GetColCount(nSub); i++)
                {
                    WriteHeader(ExcelPoint.ContentTypes.ColHeader, nSub, i, m_oViewModeMapper.GetColHeader(nSub, i));
                }
                for (int i = 0; i < m_oViewModeMapper.GetRowCount(nSub); i++)
                {
                    WriteHeader(ExcelPoint.ContentTypes.RowHeader, nSub, i, m_oViewModeMapper.GetRowHeader(nSub, i));
                }
            }
            m_oViewModeMapper.SetSubSectionLevel(0);
        }

        private void WriteHeader(ExcelPoint.ContentTypes eType, int nSub, int nIndex, string sText)
        {
            ExcelPoint oPoint = new ExcelPoint();
            oPoint.ContentType = eType;
            oPoint.SubSection = nSub;
            oPoint.Row = nIndex;
            oPoint.Col = nIndex;
            oPoint.Value = sText;
            WritePoint(oPoint, true);
        }

        private ExcelPoint CellPoint(IMeasurementCell cell)
        {
            ExcelPoint oPoint = new ExcelPoint();
            oPoint.Row = cell.GetRow();
            oPoint.Col = cell.GetCol();
            oPoint.Cycle = (int)cell.GetCycle();
            oPoint.Label = cell.GetLabelId();
            return oPoint;
        }

        private void WriteCellPoint(IMeasurementCell cell, ExcelPoint.ContentTypes eType, int nScan, object oValue)
        {
            ExcelPoint oPoint = CellPoint(cell);
            oPoint.ContentType = eType;
            oPoint.Scan = nScan;
            oPoint.Value = oValue;
            WriteDataPoint(oPoint);
        }

        /// <summary>
        /// A point at a plate position: reduced to the selected wells first.
        /// </summary>
        private void WriteDataPoint(ExcelPoint oPoint)
        {
            if (m_oCurrentSection == null)
            {
                return;
            }
            ExcelPoint oReduced = m_oDataReducedMapper.ToReducedPoint(oPoint);
            if (oReduced != null)
            {
                WritePoint(oReduced, false);
            }
        }

        /// <summary>
        /// Places the point through the view mode, rotation and worksheet mappers and writes it (nothing if the
        /// view does not show that content); headers get the point's colours.
        /// </summary>
        private void WritePoint(ExcelPoint oPoint, bool bHeader)
        {
            ExcelPoint oVirtual = m_oRotationMapper.ToRotationPoint(m_oViewModeMapper.ToVirtualPoint(oPoint));
            if (oVirtual == null || oVirtual.SubSection < 0 || oVirtual.SubSection >= m_oRotationMapper.GetSubSetionCount())
            {
                return;
            }
            foreach (ExcelPoint oCell in m_oWorksheetMapper.ToWorksheetPoints(oVirtual))
            {
                if (oCell.Row < 1 || oCell.Col < 1 || oCell.Row > GetMaxNumberOfRows() || oCell.Col > GetMaxNumberOfColumns())
                {
                    continue;
                }
                if (bHeader)
                {
                    SetPositionWithColor(oCell.Col, oCell.Row, oCell.Value, oCell.ForeColor, oCell.BackColor);
                }
                else if (m_bRowwise)
                {
                    m_oCellPoints.Add(new Point(oCell.Col, oCell.Row));
                    m_oCellValues.Add(oCell.Value);
                    m_oCellForeColors.Add(oCell.ForeColor);
                    m_oCellBackColors.Add(oCell.BackColor);
                }
                else
                {
                    SetPosition(oCell.Col, oCell.Row, oCell.Value);
                }
            }
        }

        /// <summary>
        /// Writes the cells held back, each row as one range from its first to its last cell.
        /// </summary>
        private void WriteHeldBackCells()
        {
            SortedDictionary<int, SortedDictionary<int, int>> oRows = new SortedDictionary<int, SortedDictionary<int, int>>();
            for (int i = 0; i < m_oCellPoints.Count; i++)
            {
                Point oPoint = (Point)m_oCellPoints[i];
                if (!oRows.ContainsKey(oPoint.Y))
                {
                    oRows[oPoint.Y] = new SortedDictionary<int, int>();
                }
                oRows[oPoint.Y][oPoint.X] = i;
            }
            foreach (KeyValuePair<int, SortedDictionary<int, int>> oRow in oRows)
            {
                int nFirst = int.MaxValue;
                int nLast = 0;
                foreach (int nCol in oRow.Value.Keys)
                {
                    nFirst = Math.Min(nFirst, nCol);
                    nLast = Math.Max(nLast, nCol);
                }
                object[] oValues = new object[nLast - nFirst + 1];
                Color[] oFore = new Color[oValues.Length];
                Color[] oBack = new Color[oValues.Length];
                foreach (KeyValuePair<int, int> oCell in oRow.Value)
                {
                    oValues[oCell.Key - nFirst] = m_oCellValues[oCell.Value];
                    oFore[oCell.Key - nFirst] = m_oCellForeColors[oCell.Value];
                    oBack[oCell.Key - nFirst] = m_oCellBackColors[oCell.Value];
                }
                SetRangeWithSpecColor(oRow.Key, nFirst, oRow.Key, nLast, oValues, oFore, oBack);
            }
            m_oCellPoints.Clear();
            m_oCellValues.Clear();
            m_oCellForeColors.Clear();
            m_oCellBackColors.Clear();
        }

        /// <summary>
        /// Name, value and unit in a new row.
        /// </summary>
        private void WriteParameter(string sName, string sValue, string sUnit)
        {
            SetPosition(1, m_nInsertPos, sName);
            SetPosition(2, m_nInsertPos, sValue);
            if (!string.IsNullOrEmpty(sUnit))
            {
                SetPosition(3, m_nInsertPos, sUnit);
            }
            m_nInsertPos++;
        }

        /// <summary>
        /// Notes the row of a gain, g-factor, z-position or mirror parameter under the next label number.
        /// </summary>
        private void RememberParameterPosition(string sKey, int nRow)
        {
            Dictionary<int, int> oPositions = sKey == "Gain" ? m_oGainPositions : sKey == "GFactor" ? m_oGFactorPositions : sKey == "ZPos" ? m_oZPositionPositions : sKey == "Mirror" ? m_oMirrorPositions : null;
            if (oPositions != null)
            {
                oPositions[oPositions.Count] = nRow;
            }
        }

        private int UpdateParameter(Dictionary<int, int> oPositions, int nLabel, object oValue)
        {
            lock (m_oLockObjcect)
            {
                int nRow;
                if (m_oCurrentSection != null && oPositions.TryGetValue(nLabel, out nRow))
                {
                    SetPosition(2, nRow, oValue);
                }
            }
            return 0;
        }

        /// <summary>
        /// Inserts a row for the warning above the end time of the section (in the next free row outside one).
        /// </summary>
        private void InsertWarning(string sCaption, string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return;
            }
            int nRow = InsertMessageRow(m_nWarningPos + m_nWarningCount + m_nErrorCount);
            m_nWarningCount++;
            SetPositionWithColor(1, nRow, sCaption, m_oColorBlack, Color.Yellow);
            SetPosition(2, nRow, sText);
        }

        private void InsertError(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return;
            }
            int nRow = InsertMessageRow(m_nErrorPos + m_nWarningCount + m_nErrorCount);
            m_nErrorCount++;
            SetPositionWithColor(1, nRow, ExcelOutputLocalization.ERROR, m_oColorBlack, Color.Red);
            SetPosition(2, nRow, sText);
        }

        /// <summary>
        /// In a section: inserts a row there and moves everything below down; else takes the next free row.
        /// </summary>
        private int InsertMessageRow(int nRow)
        {
            if (m_oCurrentSection == null)
            {
                return m_nInsertPos++;
            }
            InsertRow(nRow);
            m_nEndtimePos++;
            m_nDataPos++;
            m_nInsertPos++;
            m_oWorksheetMapper.DataPos++;
            return nRow;
        }

        private static object ToNumber(string sValue)
        {
            double dValue;
            if (double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
            {
                return dValue;
            }
            return sValue;
        }

        private string GetSetting(string sSetting)
        {
            return m_oProvider == null ? null : m_oProvider.GetSetting(sSetting) as string;
        }

        #endregion

        #region Charts

        /// <summary>
        /// Draws the chart of the multiple reads of one label from row nRow on: one series a well, referring to the
        /// cells its reads are written to. Returns the rows the chart takes.
        /// </summary>
        protected virtual int DrawMRWChart(IMeasurementSection section, int nRow, int nLabelId)
        {
            int nReads = Math.Max(1, section.GetNumberOfMRWPoints(nLabelId));
            List<ExcelDataSeries> oSeries = new List<ExcelDataSeries>();
            bool bRowwise = section.GetSettings().Sorting == MeasurementSectionSettings.Sortings.Rowwise;
            for (int i = 0; i < m_oDataReducedMapper.GetCellCount(); i++)
            {
                Point oWell = m_oDataReducedMapper.GetPosition(bRowwise, i);
                string sFirst = ReadCellName(oWell, nLabelId, m_nMRWLowestIndex);
                string sLast = ReadCellName(oWell, nLabelId, m_nMRWLowestIndex + nReads - 1);
                if (sFirst != null && sLast != null)
                {
                    ExcelDataSeries oData = new ExcelDataSeries();
                    oData.Name = section.GetWellName((uint)oWell.Y, (uint)oWell.X);
                    oData.Values = "='" + GetActiveSheet() + "'!" + sFirst + ":" + sLast;
                    oSeries.Add(oData);
                }
            }
            AddChart(nRow, ExcelOutputLocalization.MRW_CHART_TITLE + " " + section.GetLabelName(nLabelId), ExcelChartType.LineMarkers, oSeries);
            return c_nChartRows;
        }

        /// <summary>
        /// Name of the cell the read nRead of the well goes to ("$B$12"), null if it is not shown.
        /// </summary>
        private string ReadCellName(Point oWell, int nLabel, int nRead)
        {
            ExcelPoint oPoint = new ExcelPoint();
            oPoint.Row = oWell.Y;
            oPoint.Col = oWell.X;
            oPoint.Label = nLabel;
            oPoint.Scan = nRead;
            oPoint.ContentType = ExcelPoint.ContentTypes.MultipleReadsPerWell;
            ExcelPoint oReduced = m_oDataReducedMapper.ToReducedPoint(oPoint);
            ExcelPoint oVirtual = oReduced == null ? null : m_oRotationMapper.ToRotationPoint(m_oViewModeMapper.ToVirtualPoint(oReduced));
            if (oVirtual == null || oVirtual.SubSection < 0 || oVirtual.SubSection >= m_oRotationMapper.GetSubSetionCount())
            {
                return null;
            }
            ExcelPoint oCell = m_oWorksheetMapper.ToWorksheetPoints(oVirtual)[0];
            string sCell = "";
            ExcelApplication.ConvertToStringPosition(oCell.Col, oCell.Row, ref sCell);
            int nDigits = sCell.IndexOfAny("0123456789".ToCharArray());
            return "$" + sCell.Substring(0, nDigits) + "$" + sCell.Substring(nDigits);
        }

        /// <summary>
        /// One chart a well of every wavelength scan of the run, from row iInsertPos on. Returns the next free
        /// row.
        /// </summary>
        protected virtual int GenerateWavelengthScanCharts(int iInsertPos)
        {
            foreach (ScanChartData oScan in m_oScanCharts)
            {
                if (oScan.Is3D)
                {
                    continue;
                }
                foreach (KeyValuePair<string, List<KeyValuePair<string, object>>> oWell in oScan.Wells)
                {
                    DrawWaveLengthScanChart(0, (int)((iInsertPos - 1) * c_dRowHeight), 480, (int)(c_nChartRows * c_dRowHeight), oScan.Title + " " + oWell.Key, ArrayConstant(oWell.Value, true), ArrayConstant(oWell.Value, false));
                    iInsertPos += c_nChartRows + 1;
                }
            }
            return iInsertPos;
        }

        /// <summary>
        /// One chart of every 3D scan of the run (a series a well), from row iInsertPos on. Returns the next
        /// free row.
        /// </summary>
        protected virtual int Generate3DScanCharts(int iInsertPos)
        {
            foreach (ScanChartData oScan in m_oScanCharts)
            {
                if (!oScan.Is3D)
                {
                    continue;
                }
                List<ExcelDataSeries> oSeries = new List<ExcelDataSeries>();
                foreach (KeyValuePair<string, List<KeyValuePair<string, object>>> oWell in oScan.Wells)
                {
                    ExcelDataSeries oData = new ExcelDataSeries();
                    oData.Name = oWell.Key;
                    oData.XValues = ArrayConstant(oWell.Value, true);
                    oData.Values = ArrayConstant(oWell.Value, false);
                    oSeries.Add(oData);
                }
                Draw3DScanChart(0, (int)((iInsertPos - 1) * c_dRowHeight), 480, (int)(c_nChartRows * c_dRowHeight), oScan.Title, oSeries);
                iInsertPos += c_nChartRows + 1;
            }
            return iInsertPos;
        }

        protected virtual void DrawWaveLengthScanChart(int XPos, int YPos, int iWidth, int iHeight, string sTitel, string sXValues, string sYValues)
        {
            ExcelDataSeries oData = new ExcelDataSeries();
            oData.Name = sTitel;
            oData.XValues = sXValues;
            oData.Values = sYValues;
            excelapp.AddChart(Chart(XPos, YPos, iWidth, iHeight, sTitel, ExcelChartType.XYScatterLines), new List<ExcelDataSeries>(new ExcelDataSeries[] { oData }));
        }

        protected virtual void Draw3DScanChart(int iXPos, int iYPos, int iWidth, int iHeight, string sTitle, List<ExcelDataSeries> oDataSeries)
        {
            excelapp.AddChart(Chart(iXPos, iYPos, iWidth, iHeight, sTitle, ExcelChartType.Surface), oDataSeries);
        }

        private void AddChart(int nRow, string sTitle, ExcelChartType eType, List<ExcelDataSeries> oSeries)
        {
            excelapp.AddChart(Chart(0, (int)((nRow - 1) * c_dRowHeight), 480, (int)((c_nChartRows - 1) * c_dRowHeight), sTitle, eType), oSeries);
        }

        private static ExcelChart Chart(int nLeft, int nTop, int nWidth, int nHeight, string sTitle, ExcelChartType eType)
        {
            ExcelChart oChart = new ExcelChart();
            oChart.left = nLeft;
            oChart.top = nTop;
            oChart.width = nWidth;
            oChart.height = nHeight;
            oChart.title = sTitle;
            oChart.chartType = eType;
            return oChart;
        }

        /// <summary>
        /// The headers (bHeaders) or the values as an array constant, e.g. "={450,620}"; values that are no
        /// numbers count as 0.
        /// </summary>
        private static string ArrayConstant(List<KeyValuePair<string, object>> oPoints, bool bHeaders)
        {
            List<string> oItems = new List<string>();
            foreach (KeyValuePair<string, object> oPoint in oPoints)
            {
                object oItem = ToNumber(bHeaders ? oPoint.Key : Convert.ToString(oPoint.Value, CultureInfo.InvariantCulture));
                oItems.Add(oItem is double ? ((double)oItem).ToString(CultureInfo.InvariantCulture) : "0");
            }
            return "={" + string.Join(",", oItems.ToArray()) + "}";
        }

        #endregion

        #region Hooks writing to Excel

        /// <summary>
        /// Opens the workbook the provider's setting "open" asks for in the Excel the user works in: a new
        /// workbook, a new sheet of the active workbook, the sheet used before ("worksheet") or the template
        /// ("workbook", "worksheet").
        /// </summary>
        protected virtual void SpecificInit()
        {
            excelapp = new ExcelApplication(true, false);
            c = excelapp;
            string sWorkbook = GetSetting("workbook");
            string sWorksheet = GetSetting("worksheet");
            switch (GetSetting("open"))
            {
                case "new worksheet":
                case "previous worksheet":
                    excelapp.OpenActiveWorkbook();
                    excelapp.AddSheet(sWorksheet);
                    break;
                case "use template":
                    excelapp.OpenWorkbook(sWorkbook, true, true);
                    if (!string.IsNullOrEmpty(sWorksheet))
                    {
                        excelapp.AddSheet(sWorksheet);
                    }
                    break;
                default:
                    excelapp.OpenWorkbook("", true, true);
                    break;
            }
            if (GetExcelVersion() < 4)
            {
                throw new ApplicationException(ExcelOutputLocalization.ERR_EXCEL_NOT_OPERABLE);
            }
        }

        /// <summary>
        /// Remembers the sheet for "previous worksheet".
        /// </summary>
        protected virtual void SpecificStopOutput()
        {
            Core.XFluorSettings.ResultPresentationSettings.GeneralLastUsedWorksheet = GetActiveSheet();
        }

        /// <summary>
        /// A new workbook is saved to the file the setting "workbook" names, if any; the workbook stays open in
        /// Excel.
        /// </summary>
        protected virtual void SpecificClose()
        {
            string sWorkbook = GetSetting("workbook");
            if (GetSetting("open") == "new workbook" && !string.IsNullOrEmpty(sWorkbook))
            {
                excelapp.SaveWorkbook(sWorkbook);
            }
        }

        protected virtual void SetPosition(int col, int row, object value)
        {
            excelapp.SetPosition(col, row, value);
        }

        protected virtual void SetPositionWithColor(int col, int row, object value, Color oColorForeground, Color oColorBackground)
        {
            SpecificSetPositionWithColor(col, row, value, oColorForeground, oColorBackground);
        }

        /// <summary>
        /// Writes the value in a style added to the workbook.
        /// </summary>
        protected void SetPositionWithColor(int col, int row, object value, string styleName)
        {
            excelapp.SetPositionWithStyle(col, row, value, styleName);
        }

        protected virtual void SpecificSetPositionWithColor(int col, int row, object value, object oColorForeground, object oColorBackground)
        {
            SetPosition(col, row, value);
            SetColor(col, row, (Color)oColorForeground, (Color)oColorBackground);
        }

        protected virtual void SetColor(int col, int row, Color foreground, Color background)
        {
            excelapp.SetFrontColor(col, row, col, row, foreground);
            excelapp.SetBackgroundColor(col, row, col, row, background);
        }

        protected virtual void SetBackgroundColor(int fromColumn, int fromRow, int toColumn, int toRow, Color background)
        {
            excelapp.SetBackgroundColor(fromColumn, fromRow, toColumn, toRow, background);
        }

        protected virtual void SetRange(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues, Color oColorForeground, Color oColorBackground)
        {
            excelapp.SetRange(nRowFrom, nColumnFrom, nRowTo, nColumnTo, oValues, oColorForeground, oColorBackground);
        }

        /// <summary>
        /// The values row by row, every cell with its own colours.
        /// </summary>
        protected virtual void SetRangeWithSpecColor(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues, Color[] oColorForeground, Color[] oColorBackground)
        {
            excelapp.SetRange(nRowFrom, nColumnFrom, nRowTo, nColumnTo, oValues);
            int nWidth = nColumnTo - nColumnFrom + 1;
            for (int i = 0; i < oValues.Length; i++)
            {
                SetColor(nColumnFrom + i % nWidth, nRowFrom + i / nWidth, oColorForeground[i], oColorBackground[i]);
            }
        }

        protected virtual void SetComment(int iColumn, int iRow, object oValue)
        {
            excelapp.SetComment(iColumn, iRow, oValue);
        }

        protected virtual void InsertRow(int iRow)
        {
            excelapp.InsertRow(iRow);
        }

        protected virtual string[] GetExcelSheets()
        {
            return excelapp.GetSheets();
        }

        protected virtual string GetActiveSheet()
        {
            return excelapp.ActiveSheetName;
        }

        protected virtual int GetExcelVersion()
        {
            return excelapp.Version;
        }

        /// <summary>
        /// Sheets of Excel up to version 11 have 256 columns, later ones 16384.
        /// </summary>
        protected virtual int GetMaxNumberOfColumns()
        {
            return GetExcelVersion() <= 11 ? 256 : 16384;
        }

        /// <summary>
        /// Sheets of Excel up to version 11 have 65536 rows, later ones 1048576.
        /// </summary>
        protected virtual int GetMaxNumberOfRows()
        {
            return GetExcelVersion() <= 11 ? 65536 : 1048576;
        }

        /// <summary>
        /// True when Excel takes no data now (it waits for the user): the user is asked to finish there and try
        /// again; true stays only if the user gives up. The output counts as blocked meanwhile.
        /// </summary>
        protected virtual bool ExcelBlockedMsg()
        {
            while (excelapp.IsBusy)
            {
                m_bOutputBlocked = true;
                DialogResult eResult = MessageBox.Show(m_oParentWindow, ExcelOutputLocalization.EXCEL_BLOCKED_MSG.Replace("<br>", Environment.NewLine), ExcelOutputLocalization.EXCEL_BLOCKED_MSG_LABEL, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                m_bOutputBlocked = false;
                if (eResult != DialogResult.Retry)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
