/*
 * Writes NanoQuant results into a worksheet built from an external template. DrawGlobalHeader
 * reads the sample and marker configurations, then PrepareWellMask copies the template range for
 * the quantify or labeling type, fills titles and per-cell captions, and moves the insert position
 * past the mask. StartSection writes the end-time label and the blanking results, UpdateCell
 * writes each incoming cell's absorbance-derived values into the mask, EndSection fills in the end
 * time, and SpecificStopOutput can rename the sheet. UpdateCell needs the mask offsets in
 * m_oMaskParams, the mask's top row and the result set chosen in PrepareWellMask, so the header
 * must be drawn before cells arrive. Section and drawing steps take m_oLockObjcect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using System.Threading;
using System.Windows.Forms;

using Common = Garlario.At.Common;
using Garlario.At.Common.Results;
using MDRR = Garlario.At.DocumentManagement.Reader;
using Core = Garlario.At.XFluor.Core;
using Garlario.At.XFluor.ExcelOutput.Configuration;
using Garlario.At.FileManagement;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class NqExcelOutput : ExcelOutput, IMeasurementDataOutput
    {
        #region ExcelMask Dictionary key constants
        /// <summary>
        /// Key names for the template dictionary, plus template file and sheet names. Each
        /// dictionary value is read as a column, row pair at [0] and [1].
        /// </summary>
        private class ExcelMask
        {
            public const String sFilePrefix = "ResultTemplates";
            public const String sFileSuffix = ".xls";

            public const String sSheetQuantify = "Quantify";
            public const String sSheetLabeling = "Labeling";

            public const String sMaskSize = "MaskSize";
            public const String sCellLeftTop = "CellLeftTop";
            public const String sCellStep = "CellStep";
            public const String sCellExtent = "CellExtent";

            public const String sTitlePos = "TitlePos";
            public const String sDyeInfo = "DyeInfo";
        }
        #endregion ExcelMask Dictionary key constants

        /// <summary>
        /// Custom style name registered in DrawGlobalHeader and applied to the blanking title row.
        /// </summary>
        private String m_sNanoQuantStyle = "Garlario.At.Excel.NanoQuant";
        /// <summary>
        /// A leading apostrophe makes Excel store the time string that follows as text.
        /// </summary>
        private const String cExcelMaskNumber = "'";
        private const String cColon = ":";

        protected Color m_oColorNanoQuant = Color.LightBlue;

        private Common.NqConfig m_oSample;
        private Common.NqConfig m_oMarker1;
        private Common.NqConfig m_oMarker2;
        /// <summary>
        /// Filled by CopyExternalRange in PrepareWellMask; its positions are offsets added to
        /// m_iNqDataPosition.
        /// </summary>
        private Dictionary<string, Int32[]> m_oMaskParams;

        /// <summary>
        /// Top entry of the blanking result's measurement stack. UpdateCell stores absorbances into
        /// it and reads the derived values back.
        /// </summary>
        private Core.NqQuantifyResultSet m_oResult;

        private Core.NqBlankingResult m_oBlankingResult;

        /// <summary>
        /// Top row of the copied mask; every mask position is added to it.
        /// </summary>
        private int m_iNqDataPosition;

        public NqExcelOutput() :
            base()
        {

        }

        public NqExcelOutput(IWin32Window wndParent) : 
            base(wndParent)
        {

        }

        /// <summary>
        /// Only this constructor sets m_oBlankingResult, which WriteBlankingResults,
        /// PrepareWellMask and SpecificStopOutput read.
        /// </summary>
        public NqExcelOutput(IWin32Window wndParent, Core.NqBlankingResult blankingResult) :
            base(wndParent)
        {
            m_oBlankingResult = blankingResult;
        }

        #region drawing

        protected override void DrawGlobalHeader()
        {
            lock (m_oLockObjcect)
            {
                c.AddCustomStyle(m_sNanoQuantStyle, m_oColorBlack, m_oColorNanoQuant);

                // Config 0 is the sample. Labeling also uses configs 1 and 2 as the two markers,
                // which stay unset for quantify.
                m_oSample = Core.XFluorSettings.ApplConfig.Configs[0];

                if (Core.XFluorSettings.ApplConfig.Type == Common.NqType.Labeling)
                {
                    m_oMarker1 = Core.XFluorSettings.ApplConfig.Configs[1];
                    m_oMarker2 = Core.XFluorSettings.ApplConfig.Configs[2];
                }                                
            }

            // The mask goes in first, and m_nInsertPos is moved past it before the base header is
            // drawn.
            m_nInsertPos = PrepareWellMask(m_nInsertPos);

            base.DrawGlobalHeader();
        }

        private int WriteBlankingResults(int rowPos)
        {
            // Writes rows for the styled title, time, range and then the values, and returns the
            // row after the last one written.
            SetPositionWithColor(1, rowPos++, Resources.NqBlanking, m_sNanoQuantStyle);
            SetPosition(1, rowPos, Resources.NqTime);
            SetPosition(2, rowPos++, cExcelMaskNumber + m_oBlankingResult.Time.ToLongTimeString() );
            SetPosition(1, rowPos, Resources.NqRange);
            SetPosition(2, rowPos++, m_oBlankingResult.Range);

            if (Core.XFluorSettings.NQIndividualBlanking)
            {
                // output the blanking results column wise
                foreach (Common.NqValue nqBlankingValue in m_oBlankingResult.MeasurementKeys)
                {
                    // Rows are grouped by measurement value, then by well. Example: two values and
                    // three wells write six rows.
                    foreach (Core.SimpleWell key in m_oBlankingResult.m_oBlankingResults.Keys)
                    {
                        /* blanking value rows output 
                         * [A1 well] [Wavelength] [OD]
                         * [B2 well] [Wavelength] [OD] 
                         * ...
                         */
                        Int32 nColPos = 1;
                        SetPosition(nColPos++, rowPos, key.ToString());
                        SetPosition(nColPos++, rowPos, m_oBlankingResult.GetWavelength(nqBlankingValue));
                        SetPosition(nColPos++, rowPos, m_oBlankingResult.m_oBlankingResults[key][nqBlankingValue]);
                        SetPosition(nColPos++, rowPos++, Resources.NqOdUnit);
                    }
                }
            }
            else
            {
                Int32 nColPos = 1;
                // Each measurement value gets one row with its average, unit, CV and percent sign.
                foreach (Common.NqValue nqBlankingValue in m_oBlankingResult.MeasurementKeys)
                {
                    nColPos = 1;
                    SetPosition(nColPos++, rowPos, Resources.NqAverageAt);
                    SetPosition(nColPos++, rowPos, m_oBlankingResult.GetWavelength(nqBlankingValue));
                    SetPosition(nColPos++, rowPos, m_oBlankingResult[nqBlankingValue]);
                    SetPosition(nColPos++, rowPos, Resources.NqOdUnit);
                    SetPosition(nColPos++, rowPos, Resources.NqCv);
                    SetPosition(nColPos++, rowPos, m_oBlankingResult.CV(nqBlankingValue));
                    SetPosition(nColPos++, rowPos++, Resources.NqPercentUnit);
                }
                // A last row gives the combined average and CV for NanoQAbsorbance1 and
                // NanoQAbsorbance3, labelled with both wavelengths joined by a dash.
                nColPos = 1;
                SetPosition(nColPos++, rowPos, Resources.NqAverageAt);
                SetPosition(nColPos++, rowPos, m_oBlankingResult.GetWavelength(Common.NqValue.NanoQAbsorbance1) + "-" + m_oBlankingResult.GetWavelength(Common.NqValue.NanoQAbsorbance3));
                SetPosition(nColPos++, rowPos, m_oBlankingResult[Common.NqValue.NanoQAbsorbance1, Common.NqValue.NanoQAbsorbance3]);
                SetPosition(nColPos++, rowPos, Resources.NqOdUnit);
                SetPosition(nColPos++, rowPos, Resources.NqCv);
                SetPosition(nColPos++, rowPos, m_oBlankingResult.CV(Common.NqValue.NanoQAbsorbance1, Common.NqValue.NanoQAbsorbance3));
                SetPosition(nColPos++, rowPos++, Resources.NqPercentUnit);
            }

            return rowPos;
        }

        protected override void StartAction(IMeasurementSection section)
        {
           
        }

        protected override void StartSection(IMeasurementSection section)
        {
            lock (m_oLockObjcect)
            {
                if (m_oCurrentSection != null)
                {
                    // Only one section may be open at a time; EndSection clears it again.
                    throw new MeasuremetDataOutputException();
                }
                m_oCurrentSection = section;

                // Warnings and errors share the insert row. The end time goes one row below and
                // the data three rows below.
                m_nWarningPos = m_nInsertPos;
                m_nErrorPos = m_nInsertPos;
                m_nEndtimePos = m_nInsertPos + 1;
                m_nDataPos = m_nInsertPos + 3;

                m_nWarningCount = 0;
                m_nErrorCount = 0;

                SetPosition(1, m_nEndtimePos, ExcelOutputLocalization.TIME_END);

                // The blanking results start at the data row.
                WriteBlankingResults(m_nInsertPos + 3);
            }
        }

        protected override void EndSection()
        {
            lock (m_oLockObjcect)
            {
                if (m_oCurrentSection == null)
                {
                    return;
                }
                // The end time goes in column 2, beside the label written at section start.
                SetPosition(2, m_nEndtimePos, cExcelMaskNumber + m_oCurrentSection.GetEndTime().ToLongTimeString());

                // Clearing the section lets the next StartSection proceed and makes later
                // UpdateCell calls return early.
                m_oCurrentSection = null;
            }
        }

        protected override void UpdateCycleTime(Int32 nCycle, Int32 nSubSection)
        {
           
        }

        protected override void UpdateCycleTemperature(Int32 nCycle, Int32 nSubSection)
        {
           
        }
        #endregion drawing

        #region NQ methods

        /// <summary>
        /// Returns the first free row after the mask. Example: start row 10 and mask height 20 give
        /// 11 + 20 = 31, returned as 32, or as 33 when the measurement name row is written at 31.
        /// </summary>
        Int32 PrepareWellMask(Int32 iStartRow)
        {
            m_iNqDataPosition = iStartRow;
            Int32 iRowPos = iStartRow + 1;
            lock (m_oLockObjcect)
            {
                try
                {
                    FileHandling fileHandler = new FileHandling();
                    // The template path is the shared application folder plus ResultTemplates and
                    // the plate setting, then an underscore and the UI language when it is not
                    // English, then .xls. A German UI adds _de.
                    String fileName = System.IO.Path.Combine(fileHandler.CommonAppGarlarioFolder, ExcelMask.sFilePrefix + Core.XFluorSettings.NqPlate);

                    String sCurrentCultureLang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    if (sCurrentCultureLang != "en")
                    {
                        fileName = fileName + "_" + sCurrentCultureLang;
                    }

                    fileName += ExcelMask.sFileSuffix;

                    Common.NqType nqType = Core.XFluorSettings.ApplConfig.Type;
                    // Peek leaves the stack unchanged; the result set on top receives this
                    // measurement's values.
                    m_oResult = m_oBlankingResult.MeasurementStack.Peek();
                    switch (nqType)
                    {
                        case Common.NqType.Labeling:
                            {
                                // The template is pasted one row below the mask's top row, and the
                                // returned dictionary holds the offsets used below.
                                m_oMaskParams = c.CopyExternalRange(fileName, ExcelMask.sSheetLabeling, m_iNqDataPosition + 1);
                                // The stored wavelength is divided by 10 before nm is appended.
                                String lambda1 = (m_oMarker1[Common.NqValue.ShortWaveLength].Wavelength / 10).ToString(NumberFormatInfo.CurrentInfo) + " nm";
                                String marker1 = m_oMarker1.Name + cColon;
                                String lambda2 = String.Empty;
                                String marker2 = String.Empty;
                                // With no second marker, empty strings go into the second dye row.
                                if (m_oMarker2.Name != Core.NqBlankingResult.sMarkerNone)
                                {
                                    lambda2 = (m_oMarker2[Common.NqValue.ShortWaveLength].Wavelength / 10).ToString(NumberFormatInfo.CurrentInfo) + " nm";
                                    marker2 = m_oMarker2.Name + cColon;
                                }

                                // Marker names go in the DyeInfo column on two consecutive rows,
                                // with their wavelengths one column to the right.
                                SetPosition(m_oMaskParams[ExcelMask.sDyeInfo][0], m_iNqDataPosition + m_oMaskParams[ExcelMask.sDyeInfo][1], marker1);
                                SetPosition(m_oMaskParams[ExcelMask.sDyeInfo][0], 1 + m_iNqDataPosition + m_oMaskParams[ExcelMask.sDyeInfo][1], marker2);

                                SetPosition(m_oMaskParams[ExcelMask.sDyeInfo][0] + 1, m_iNqDataPosition + m_oMaskParams[ExcelMask.sDyeInfo][1], lambda1);
                                SetPosition(m_oMaskParams[ExcelMask.sDyeInfo][0] + 1, 1 + m_iNqDataPosition + m_oMaskParams[ExcelMask.sDyeInfo][1], lambda2);
                            }
                            break;

                        case Common.NqType.Quantify:
                            {
                                m_oMaskParams = c.CopyExternalRange(fileName, ExcelMask.sSheetQuantify, m_iNqDataPosition + 1);
                                break;
                            }
                    }

                    SetPosition(m_oMaskParams[ExcelMask.sTitlePos][0], m_iNqDataPosition + m_oMaskParams[ExcelMask.sTitlePos][1], m_oSample.ToString());

                    fillCellCaption(nqType);

                    // MaskSize [1] is the number of rows the mask takes.
                    iRowPos += m_oMaskParams[ExcelMask.sMaskSize][1];

                    // handling Result Names if measurement document will be saved under separate name
                    if( Core.XFluorSettings.ResultPresentationSettings.GeneralDestination == MDRR.ResultPresentationSettings.ResultDestination.FileWithName)
                    {
                        SetPosition(1, iRowPos, Resources.NqMeasurement);
                        // The name is the result name root, an underscore and the stack depth.
                        // Example: three stacked measurements give the suffix _3.
                        SetPosition(2, iRowPos++, m_oBlankingResult.ResultNameRoot + "_" + m_oBlankingResult.MeasurementStack.Count);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }            
            // Adds one more row before returning.
            return iRowPos += 1;
        }

        /// <summary>
        /// Writes a caption beside each result cell of the CellExtent grid: CellExtent [0] columns
        /// by CellExtent [1] rows.
        /// </summary>
        void fillCellCaption(Common.NqType nqType)
        {
            Int32 xPos, yPos;

            for (int column = 0; column < m_oMaskParams[ExcelMask.sCellExtent][0]; column++)
            {
                for (int row = 0; row < m_oMaskParams[ExcelMask.sCellExtent][1]; row++)
                {
                    // Captions sit one column left of and one row below the value positions that
                    // UpdateCell uses. Example: LeftTop (3, 4), Step (4, 5), top row 10, grid
                    // column 1 and row 2 give the caption at (6, 25), while values start at (7,
                    // 24).
                    xPos = m_oMaskParams[ExcelMask.sCellLeftTop][0] - 1 + column * m_oMaskParams[ExcelMask.sCellStep][0];
                    yPos = m_iNqDataPosition + m_oMaskParams[ExcelMask.sCellLeftTop][1] + 1 + row * m_oMaskParams[ExcelMask.sCellStep][1];

                    SetPosition(xPos, yPos, (m_oSample[Common.NqValue.LongWaveLength].Wavelength / 10).ToString(NumberFormatInfo.CurrentInfo));

                    if (nqType == Common.NqType.Labeling)
                    {
                        // Labeling adds the two marker names on the next two rows.
                        SetPosition(xPos, yPos + 1, m_oMarker1.Name);
                        SetPosition(xPos, yPos + 2, m_oMarker2.Name);
                    }
                }
            }
        }

        protected override void UpdateCell(IMeasurementCell cell)
        {
            lock (m_oLockObjcect)
            {
                // Blocks until m_oDrawMRWChartEvent is signalled; the lock is held meanwhile.
                m_oDrawMRWChartEvent.WaitOne();
                if (m_oCurrentSection == null)
                {
                    return;
                }

                // Only cells valid at index 0 are written.
                if (cell.IsValid(0))
                {
                    Double data = cell.GetMeanValue();

                    // Example: LeftTop (3, 4), Step (4, 5), top row 10, cell row 2 and column 1
                    // give x = 3 + 4 = 7 and y = 10 + 4 + 10 = 24.
                    Int32 xPos = m_oMaskParams[ExcelMask.sCellLeftTop][0] + cell.GetCol() * m_oMaskParams[ExcelMask.sCellStep][0];
                    Int32 yPos = m_iNqDataPosition + m_oMaskParams[ExcelMask.sCellLeftTop][1] + cell.GetRow() * m_oMaskParams[ExcelMask.sCellStep][1];

                    // The cell's data name must match an NqValue member, or Enum.Parse throws
                    // ArgumentException.
                    Common.NqValue nqValue = (Common.NqValue)Enum.Parse(typeof(Common.NqValue), cell.GetDataName());

                    // Storing the absorbance first lets the getters below return values recomputed
                    // with it.
                    m_oResult.SetAbs(cell.GetRow(), cell.GetCol(), nqValue, data);

                    switch (nqValue)
                    {
                        case Common.NqValue.LongWaveLength:
                        case Common.NqValue.NanoQAbsorbance1:
                        case Common.NqValue.NanoQAbsorbance3:
                            // Layout from (x, y): the netto absorbances go in column x on rows y
                            // and y+1, with concentration and ratio two columns right. Labeling
                            // result sets add the third and fourth concentrations on rows y+2 and
                            // y+3.
                            SetPosition(xPos, yPos, m_oResult.GetAbs1Netto(cell.GetRow(), cell.GetCol()));
                            SetPosition(xPos, yPos + 1, m_oResult.GetAbs2Netto(cell.GetRow(), cell.GetCol()));
                            SetPosition(xPos + 2, yPos, m_oResult.GetConc(cell.GetRow(), cell.GetCol()));
                            SetPosition(xPos + 2, yPos + 1, m_oResult.GetRatio(cell.GetRow(), cell.GetCol()));
                            Core.NqLabelingResultSet resultSet = m_oResult as Core.NqLabelingResultSet;
                            if (resultSet != null)
                            {
                                SetPosition(xPos + 2, yPos + 2, resultSet.GetConc3(cell.GetRow(), cell.GetCol()));
                                SetPosition(xPos + 2, yPos + 3, resultSet.GetConc4(cell.GetRow(), cell.GetCol()));
                            }
                            break;

                        case Common.NqValue.ShortWaveLength:
                            {
                                // This branch requires m_oResult to be a labeling result set.
                                Core.NqLabelingResultSet matrix = m_oResult as Core.NqLabelingResultSet;
                                SetPosition(xPos, yPos + 2, matrix.GetAbs3Netto(cell.GetRow(), cell.GetCol()));
                                SetPosition(xPos + 2, yPos + 2, matrix.GetConc3(cell.GetRow(), cell.GetCol()));

                                SetPosition(xPos + 2, yPos, m_oResult.GetConc(cell.GetRow(), cell.GetCol()));
                                SetPosition(xPos + 2, yPos + 1, m_oResult.GetRatio(cell.GetRow(), cell.GetCol()));
                                break;
                            }
                        case Common.NqValue.NanoQAbsorbance4:
                            {
                                SetPosition(xPos, yPos, m_oResult.GetAbs1Netto(cell.GetRow(), cell.GetCol()));
                                SetPosition(xPos, yPos + 1, m_oResult.GetAbs2Netto(cell.GetRow(), cell.GetCol()));

                                Core.NqLabelingResultSet matrix = m_oResult as Core.NqLabelingResultSet;

                                // The fourth netto absorbance and concentration go on row y+3.
                                SetPosition(xPos, yPos + 3, matrix.GetAbs4Netto(cell.GetRow(), cell.GetCol()));
                                SetPosition(xPos + 2, yPos + 3, matrix.GetConc4(cell.GetRow(), cell.GetCol()));

                                SetPosition(xPos + 2, yPos, m_oResult.GetConc(cell.GetRow(), cell.GetCol()));
                                SetPosition(xPos + 2, yPos + 1, m_oResult.GetRatio(cell.GetRow(), cell.GetCol()));
                                break;
                            }
                        default:
                            // Any other value aborts with an ApplicationException.
                            throw new ApplicationException("Unknown type of NqValue.");
                    }
                }
            }
        }

        protected override void SpecificStopOutput()
        {
            // handling Result Names if measurement document will be saved under separate name
            if (Core.XFluorSettings.ResultPresentationSettings.GeneralDestination != MDRR.ResultPresentationSettings.ResultDestination.FileWithName)
            {
                // rename the excel worksheet with the result name
                c.RenameSheet(m_oBlankingResult.ResultNameRoot + "_" + m_oBlankingResult.MeasurementStack.Count, false);
            }

            base.SpecificStopOutput();
        }

        #endregion NQ methods

        #region IMeasurementDataOutput Members

        public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
        {
            // does nothing for nano quant
        }

        public void GetOutputSettings(ref PlateSettings oPlateSettings)
        {
            // does nothing for nano quant
        }

        #endregion
    }
}
