using System;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using Garlario.At.Instrument.Common;
using System.Collections.Generic;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
    [Serializable]
    public class XFluorStripeData : StripeData
    {
        protected bool IsPlateIn
        {
            get
            {
                // A plate step is only counted as out when the last earlier move step moved it to
                // "PLATE.OUT"; with no plate or no move found it is taken as in.
                PlateData objPlate = (PlateData)List.FindParentStripe(this, "idPlate");
                MovePlateData objMove = (MovePlateData)List.FindPrevStripe(this, "idMovePlate");

                if (objPlate != null && objMove != null && objMove.Movement == "PLATE.OUT")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public XFluorDeviceBase DeviceXFluor
        {
            get { return base.Device; }
        }

        /// <summary>
        /// Get Injection Node ID of XFlour active Injection 
        /// </summary>
        /// <returns> InjectionNode ID </returns>
        public int GetInjectionID()
        {
            int nInjectionID = 0;
            // Returns 0 when no injection step lies before this one in the parent tree.
            StripeData objInjection = List.FindPrevStripeInParentTree(this, "idInjection");

            if (objInjection != null)
            {
                nInjectionID = objInjection.NodeID;
            }

            return nInjectionID;
        }

        #region final checks before run startup

        public virtual void FinalChecksBeforeStackerStart(IConnectServerCommon objServer, List<FinalCheckError> finalCheckErrors)
        {
        }
        #endregion
        #region Check functions

        #region Value checks
        /// <summary>
        /// Format values with unit
        /// </summary>
        /// <param name="nValue">Value to format</param>
        /// <param name="strUnit">Unit to be used</param>
        /// <returns></returns>
        protected string FormatValue(int nValue, string strUnit)
        {
            string strText;
            if (strUnit != null)
            {
                strText = String.Format("{0} {1}", nValue.ToString(), strUnit);
            }
            else
            {
                strText = nValue.ToString();
            }
            return strText;
        }

        /// <summary>
        /// Format values with unit
        /// </summary>
        /// <param name="nValue">Value to format</param>
        /// <param name="strUnit">Unit to be used</param>
        /// <returns></returns>
        protected string FormatValue(decimal nValue, string strUnit)
        {
            return FormatValue(nValue, "#0.0", strUnit);
        }

        /// <summary>
        /// The mask "#0.0" always shows one decimal, e.g. 4.25 prints as "4.3".
        /// </summary>
        private string FormatValue(decimal nValue, string strMask, string strUnit)
        {
            string strText;
            if (strUnit != null)
            {
                strText = String.Format("{0} {1}", nValue.ToString(strMask), strUnit);
            }
            else
            {
                strText = nValue.ToString(strMask);
            }
            return strText;
        }

        /// <summary>
        /// Date time with ms, but without days
        /// </summary>
        /// <param name="objTime">Time to format</param>
        /// <returns>TimeSpan formatted as hh:mm:ss.fff</returns>
        private string FormatTime(TimeSpan objTime)
        {
            string strText;
            // Milliseconds are only shown when not zero, so 90 s prints "00:01:30" and 1.5 s
            // "00:00:01.500"; days are never shown, so 25 h prints "01:00:00".
            if (objTime.Milliseconds > 0)
            {
                strText = String.Format("{0}:{1}:{2}.{3}", objTime.Hours.ToString("d2"), objTime.Minutes.ToString("d2"),
                                        objTime.Seconds.ToString("d2"), objTime.Milliseconds.ToString("d3"));
            }
            else
            {
                strText = String.Format("{0}:{1}:{2}", objTime.Hours.ToString("d2"), objTime.Minutes.ToString("d2"),
                                        objTime.Seconds.ToString("d2"));
            }
            return strText;
        }

        /// <summary>
        /// Check, if value is valid and within given range. Error is set, if not valid (value will be added)
        /// </summary>
        /// <param name="oValue">Value</param>
        /// <param name="objRange">min/max values</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True, if valid</returns>
        protected bool CheckRange(GarlarioDecimal oValue, NumRange objRange, string strItem)
        {
            return CheckRange(oValue, objRange, strItem, null);
        }

        /// <summary>
        /// Check, if value is valid and within given range. Error is set, if not valid (value and unit will be added)
        /// </summary>
        /// <param name="oValue">Value</param>
        /// <param name="objRange">min/max values</param>
        /// <param name="strUnit">unit of item (may be null)</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True, if valid</returns>
        protected bool CheckRange(GarlarioDecimal oValue, NumRange objRange, string strItem, string strUnit)
        {
            bool bValid = false;
            // A null range sets no error yet still returns false, so the caller sees "not valid"
            // without a message.
            if (objRange != null)
            {
                // Bounds are checked first; only a value inside Min..Max is tested for membership,
                // so one error message is set at most.
                bValid = CheckRange(oValue, objRange.Min, objRange.Max, strItem, strUnit);
                if (bValid)
                {
                    // Membership uses the integer part, so a fractional value inside the bounds is
                    // judged by IntValue alone.
                    bValid = objRange.Exists(oValue.IntValue);

                    if (!bValid)
                    {
                        SetStripeError(new StripeError(StripesState.Invalid, String.Format(Properties.Resources.MaskInvalidValue, strItem, FormatValue(oValue.IntValue, strUnit))));
                    }
                }
            }
            return bValid;
        }

        /// <summary>
        /// Check, if value is valid and within given range. Error is set, if not valid (value will be added).
        /// </summary>
        /// <param name="oValue">Value</param>
        /// <param name="nMin">Min value</param>
        /// <param name="nMax">Max value</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True, if valid</returns>
        protected bool CheckRange(GarlarioDecimal oValue, int nMin, int nMax, string strItem)
        {
            return CheckRange(oValue, nMin, nMax, strItem, null);
        }
        /// <summary>
        /// Check, if value is valid and within given range. Error is set, if not valid (value and unit will be added)
        /// </summary>
        /// <param name="oValue">Value</param>
        /// <param name="nMin">Min value</param>
        /// <param name="nMax">Max value</param>
        /// <param name="strUnit">unit of item (may be null)</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True, if valid</returns>
        protected bool CheckRange(GarlarioDecimal oValue, int nMin, int nMax, string strItem, string strUnit)
        {
            string strError = null;

            // The order matters: an invalid value is reported before the range itself is checked,
            // and a min above max is reported before any comparison with it.
            if (!oValue.IsValid)
            {
                strError = String.Format(Properties.Resources.ERR_MaskValueNotValid, strItem, FormatValue((decimal)oValue, strUnit), FormatValue(nMin, strUnit), FormatValue(nMax, strUnit));
            }
            else if (nMin > nMax)
            {
                strError = String.Format(Properties.Resources.ERR_MaskMinLargerMax, strItem, FormatValue(nMin, strUnit), FormatValue(nMax, strUnit));
            }
            else if ((decimal)oValue < nMin)
            {
                strError = String.Format(Properties.Resources.ERR_MaskValueTooSmall, strItem, FormatValue((decimal)oValue, strUnit), FormatValue(nMin, strUnit), FormatValue(nMax, strUnit));
            }
            else if ((decimal)oValue > nMax)
            {
                strError = String.Format(Properties.Resources.ERR_MaskValueTooLarge, strItem, FormatValue((decimal)oValue, strUnit), FormatValue(nMin, strUnit), FormatValue(nMax, strUnit));
            }
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            // Only one error is set per call, the first that matches.
            return string.IsNullOrEmpty(strError);
        }

        /// <summary>
        /// Check if minimum value is smaller or equal to maximum value
        /// </summary>
        /// <param name="nMin">Minimum to check</param>
        /// <param name="nMax">Maximum to check</param>
        /// <param name="strItem">Item name to display</param>
        /// <param name="strUnit">Unit to be displayed</param>
        /// <returns>true, if <b>nMin</b> &lt;= <b>nMax</b></returns>
        protected bool CheckMinMax(int nMin, int nMax, string strItem, string strUnit)
        {
            string strError = null;
            if (nMin > nMax)
            {
                strError = String.Format(Properties.Resources.ERR_MaskMinLargerMax, strItem, FormatValue(nMin, strUnit), FormatValue(nMax, strUnit));
            }
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            return string.IsNullOrEmpty(strError);
        }

        /// <summary>
        /// Check, if Time is valid and within given range. Error is set, if not valid (value and unit will be added)
        /// </summary>
        /// <param name="objTime">TimeSpan</param>
        /// <param name="objMin">min values</param>
        /// <param name="objMax">max value</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True, if valid</returns>
        protected bool CheckTime(TimeSpan objTime, TimeSpan objMin, TimeSpan objMax, string strItem)
        {
            string strError = null;

            if (objTime < objMin)
            {
                strError = String.Format(Properties.Resources.ERR_MaskValueTooSmall, strItem, FormatTime(objTime), FormatTime(objMin), FormatTime(objMax));
            }
            else if (objTime > objMax)
            {
                strError = String.Format(Properties.Resources.ERR_MaskValueTooLarge, strItem, FormatTime(objTime), FormatTime(objMin), FormatTime(objMax));
            }
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            return string.IsNullOrEmpty(strError);
        }

        /// <summary>
        /// Check, if temperature in mode is valid and within instrument min/max range
        /// </summary>
        /// <param name="dValue">Temperture value (actual value must be divided by 10 to compare with instrument.)</param>
        /// <param name="dMin">Minimum instrument temperature</param>
        /// <param name="dMax">Maximum instrument temperature</param>
        /// <param name="strItem">Name of value to check</param>
        /// <returns>true if valid</returns>
        protected bool CheckTemperature(decimal dValue, decimal dMin, decimal dMax, string strItem)
        {
            string strError = null;
            if (dValue < dMin)
            {
                strError = String.Format(Properties.Resources.ERR_MaskTempTooSmall, strItem, FormatValue(dValue / 10, Properties.Resources.Unit_Celisus), FormatValue(dMin / 10, Properties.Resources.Unit_Celisus), FormatValue(dMax / 10, Properties.Resources.Unit_Celisus));
            }
            else if (dValue > dMax)
            {
                strError = String.Format(Properties.Resources.ERR_MaskTempTooLarge, strItem, FormatValue(dValue / 10, Properties.Resources.Unit_Celisus), FormatValue(dMin / 10, Properties.Resources.Unit_Celisus), FormatValue(dMax / 10, Properties.Resources.Unit_Celisus));
            }
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            return string.IsNullOrEmpty(strError);
        }
        #endregion

        #region Wavelength checks
        /// <summary>
        /// Check wavelength values for consistency
        /// </summary>
        /// <param name="objEntry">wavelength to check</param>
        /// <param name="objFilters">Wavelength entries of all filters (if no filters exist, no global resource check  can be performed)</param>
        /// <param name="bMonochromator">monochromator or filter instrument</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True if not valid (error message set)</returns>
        protected bool CheckWavelength(XFluorFilterEntry objEntry, XFluorFilterSet objFilters, bool bMonochromator, string strItem)
        {
            string strError = null;
            // With an empty filter set no resource check is possible, so any wavelength passes;
            // the check only fails when filters exist and none of them matches the entry.
            if ((objFilters.Items.Count > 0) &&
                (objFilters.HasFilter(objEntry) == false))
            {
                if (bMonochromator)
                {
                    // Wavelengths are stored in tenths of a nanometre and divided by the integer
                    // 10, so a stored 4855 prints as "485.0 nm" with the remainder dropped.
                    strError = String.Format(Properties.Resources.ERR_WavelengthOutOfRange, strItem, FormatValue(objEntry.Wavelength / 10, Properties.Resources.Unit_nm),
                                             FormatValue(objEntry.Bandwidth / 10m, Properties.Resources.Unit_nm));
                }
                else
                {
                    strError = String.Format(Properties.Resources.ERR_FilterNotPartOfSlideName, strItem, FormatValue(objEntry.Wavelength / 10, Properties.Resources.Unit_nm),
                                             FormatValue(objEntry.Bandwidth / 10, Properties.Resources.Unit_nm));
                }
            }
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            if (String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check wavelength values for consistency of mifluor PMT filter
        /// </summary>
        /// <param name="objFilter">wavelength to check</param>
        /// <param name="objPMTRange">Range of instrument PMT filter (may be null)</param>
        /// <param name="strItem">Item to insert in error message</param>
        /// <returns>True if not valid (error message set)</returns>
        protected bool CheckWavelengthPMT(XFluorFilterEntry objFilter, NumRange objPMTRange, string strItem)
        {
            string strError = null;
            // A null or empty filter, or a null PMT range, skips the check and counts as valid
            // (false).
            if (!XFluorFilterEntry.IsNullOrEmpty(objFilter) &&
                (objPMTRange != null))
            {
                // Compares raw stored values, tenths of a nanometre on both sides; only the
                // message divides by 10.
                if (objFilter.Wavelength < objPMTRange.Min)
                {
                    strError = String.Format(Properties.Resources.ERR_InstrumentWavelengthTooSmall, strItem, FormatValue(objFilter.Wavelength / 10, Properties.Resources.Unit_nm),
                                             FormatValue(objPMTRange.Min / 10, Properties.Resources.Unit_nm), FormatValue(objPMTRange.Max / 10, Properties.Resources.Unit_nm));
                }
                else if (objFilter.Wavelength > objPMTRange.Max)
                {
                    strError = String.Format(Properties.Resources.ERR_InstrumentWavelengthTooLarge, strItem, FormatValue(objFilter.Wavelength / 10, Properties.Resources.Unit_nm),
                                             FormatValue(objPMTRange.Min / 10, Properties.Resources.Unit_nm), FormatValue(objPMTRange.Max / 10, Properties.Resources.Unit_nm));
                }
                if (strError != null)
                {
                    SetStripeError(new StripeError(StripesState.Invalid, strError));
                }
            }
            if (String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Returns Max. the greatest/biggest Row number present in the selected ASCII range.
        /// Returns Max. the greatest/biggest Column number present in the selected ASCII range
        /// </summary>
        /// <param name="grid">ASCII range</param>
        /// <param name="iMaxRow">Ref to MaxRow</param>
        /// <param name="iMaxCol">Ref to MaxCol</param>
        void GetMaxRowColFromGrid(String grid, ref Int32 iMaxRow, ref Int32 iMaxCol)
        {
            // Empty parts from doubled or trailing '|' are dropped; each remaining part
            // contributes both of its corners to the running maximum.
            String[] subGrids = grid.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            Int32 iDeviceCurentRow = 0;
            Int32 iDeviceCurentCol = 0;
            foreach (String subGrid in subGrids)
            {
                String[] subgrid = subGrid.Split(':', '~');
                if(subgrid.Length >= 2)
                {
                    iDeviceCurentRow = 0;
                    iDeviceCurentCol = 0;
                    GridPositionName.AlphaNumericStringToNumerics(subgrid[0], GridBasedTo.TopLeftBottomRight, ref iDeviceCurentRow, ref iDeviceCurentCol);
                    if (iDeviceCurentRow > iMaxRow)
                    {
                        iMaxRow = iDeviceCurentRow;
                    }

                    if (iDeviceCurentCol > iMaxCol)
                    {
                        iMaxCol = iDeviceCurentCol;
                    }
                    iDeviceCurentRow = 0;
                    iDeviceCurentCol = 0;
                    GridPositionName.AlphaNumericStringToNumerics(subgrid[1], GridBasedTo.TopLeftBottomRight, ref iDeviceCurentRow, ref iDeviceCurentCol);
                    if (iDeviceCurentRow > iMaxRow)
                    {
                        iMaxRow = iDeviceCurentRow;
                    }

                    if (iDeviceCurentCol > iMaxCol)
                    {
                        iMaxCol = iDeviceCurentCol;
                    }
                }
            }
        }

        /// <summary>
        /// Check if a grid range (check) is inside of other grid range (plate)
        /// </summary>
        /// <param name="strPlate">The Plate range (strPlate) (e.g. A1:H12)</param>
        /// <param name="strCheck">The range to be checked (strCheck) (e.g. A1:A2 or A1)</param>
        /// <param name="strItem">Strin to be enclosed in the message box</param>
        /// <returns>error message or null</returns>
        public virtual String IsInPartOfPlate(String strPlate, String strCheck, String strItem)
        {
            String strError = null;
            String[] strArrGridElements = null;
            try
            {
                if (!String.IsNullOrEmpty(strPlate) && !String.IsNullOrEmpty(strCheck))
                {
                    // A single well such as "B3" is widened to "B3:B3", so a single cell and a
                    // range go through the same two-corner parsing below.
                    string strOKCheck = (strCheck.Contains(":") || strCheck.Contains("~")) ? strCheck : String.Format("{0}:{1}", strCheck, strCheck);
                    Int32 iMaxRowDevice = 0;
                    Int32 iMaxColDevice = 0;

                    // The plate's largest row and column set the size of both masks; index 0 stays
                    // unused unless the conversion yields 0-based values.
                    GetMaxRowColFromGrid(strPlate, ref iMaxRowDevice, ref iMaxColDevice);
                    // grid marks the wells covered by the plate sub-ranges, strokeGrid marks the
                    // wells of the checked range; both have the same size so they can be compared
                    // cell by cell.
                    Boolean[,] grid = new Boolean[iMaxRowDevice + 1, iMaxColDevice + 1];
                    Boolean[,] strokeGrid = new Boolean[iMaxRowDevice + 1, iMaxColDevice + 1];
                    // Plate ranges may be joined with '|', e.g. "A1:D12|E1:H6", and each part is
                    // marked in turn; parts with fewer than two corners are ignored.
                    foreach (string subGrid in strPlate.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        strArrGridElements = subGrid.Split(':','~');
                        if(strArrGridElements.Length >= 2)
                        {
                            Int32 startX = 0, startY = 0, endX = 0, endY = 0;
                            GridPositionName.AlphaNumericStringToNumerics(strArrGridElements[0], GridBasedTo.TopLeftBottomRight, ref startX, ref startY);
                            GridPositionName.AlphaNumericStringToNumerics(strArrGridElements[1], GridBasedTo.TopLeftBottomRight, ref endX, ref endY);
                            // Filling runs from the first corner to the second, so a range written
                            // bottom-right first, e.g. "H12:A1", marks nothing.
                            for (int rows = startX; rows <= endX; rows++)
                            {
                                for (int cols = startY; cols <= endY; cols++)
                                {
                                    grid[rows, cols] = true;
                                }
                            }
                        }
                    }

                     // Only the first two corners of the checked range are used; a second '|' part
                     // in strCheck is not split off here.
                     strArrGridElements = strOKCheck.Split(':','~');
                   if (strArrGridElements.Length >= 2)
                   {
                       Int32 startX = 0, startY = 0, endX = 0, endY = 0;
                       GridPositionName.AlphaNumericStringToNumerics(strArrGridElements[0], GridBasedTo.TopLeftBottomRight, ref startX, ref startY);
                       GridPositionName.AlphaNumericStringToNumerics(strArrGridElements[1], GridBasedTo.TopLeftBottomRight, ref endX, ref endY);
                       // A checked range ending past the plate's largest row or column is rejected
                       // here, before it can index beyond the masks.
                       if (endX + 1 > grid.GetLength(0) || endY + 1 > grid.GetLength(1))
                       {
                           String strPlateRange = strPlate;
                           String strTempStirpe = strCheck;
                           strError = String.Format(Properties.Resources.ERR_RangeNotPartOfPlate, strItem, strTempStirpe, strPlateRange);
                           return strError;
                       }
                        for (int rows = startX; rows <= endX; rows++)
                        {
                            for (int cols = startY; cols <= endY; cols++)
                            {
                                strokeGrid[rows, cols] = true;
                            }
                        }
                    }

                    // The range lies on the plate only if every marked checked well is also a
                    // plate well; a gap between plate sub-ranges makes it fail even when it stays
                    // within the bounds.
                    Boolean bAllOverlapping = true;
                    for (int rows = 0; rows < grid.GetLength(0); rows++)
                    {
                        for (int cols = 0; cols < grid.GetLength(1); cols++)
                        {
                            if (strokeGrid[rows, cols] == true)
                            {
                                bAllOverlapping &= grid[rows, cols];
                            }
                        }
                    }
                    if (bAllOverlapping == false)
                    {
                        String strPlateRange = strPlate;
                        String strTempStirpe = strCheck;
                        strError = String.Format(Properties.Resources.ERR_RangeNotPartOfPlate, strItem, strTempStirpe, strPlateRange);
                    }
                }
            }
            catch(Exception )
            {
            }

            return strError;
        }

        /// <summary>
        /// Check if a grid range is inside of other grid range
        /// </summary>
        /// <param name="strPlate">The Plate range</param>
        /// <param name="strCheck">The range to be checked</param>
        /// <param name="strItem">Strin to be enclosed in the message box</param>
        protected bool CheckInPartOfPlate(String strPlate, String strCheck, String strItem)
        {
            String strError = IsInPartOfPlate(strPlate, strCheck, strItem);
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            if (String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check if 2 ranges overlap
        /// </summary>
        /// <param name="strRange1">Range 1</param>
        /// <param name="strRange2">Range 2</param>
        /// <param name="strItem1">Name of Range 1</param>
        /// <param name="strItem2">Name of Range 2</param>
        /// <param name="bIndenticalAllowed">Is range 1 = range 2 allowed</param>
        /// <returns>error message or null</returns>
        public String IsOverlappingRanges(String strRange1, String strRange2, String strItem1, String strItem2, Boolean bIndenticalAllowed)
        {
            String strError = null;
            if (strRange1 != null &&
                strRange2 != null &&
                (bIndenticalAllowed == false || strRange1 != strRange2))
            {
                String[] arrRange1 = strRange1.Split(':', '~');
                String[] arrRange2 = strRange2.Split(':', '~');
                // A single cell without ':' or '~' has one element and is never tested for
                // overlap, unlike IsInPartOfPlate, which widens it.
                if (arrRange1.Length >= 2 && arrRange2.Length >= 2)
                {
                    int R1Row1 = 0, R1Col1 = 0, R1Row2 = 0, R1Col2 = 0;
                    int R2Row1 = 0, R2Col1 = 0, R2Row2 = 0, R2Col2 = 0;
                    GridPositionName.AlphaNumericStringToNumerics(arrRange1[0], GridBasedTo.TopLeftBottomRight, ref R1Row1, ref R1Col1);
                    GridPositionName.AlphaNumericStringToNumerics(arrRange1[1], GridBasedTo.TopLeftBottomRight, ref R1Row2, ref R1Col2);
                    GridPositionName.AlphaNumericStringToNumerics(arrRange2[0], GridBasedTo.TopLeftBottomRight, ref R2Row1, ref R2Col1);
                    GridPositionName.AlphaNumericStringToNumerics(arrRange2[1], GridBasedTo.TopLeftBottomRight, ref R2Row2, ref R2Col2);

                    // Two rectangles overlap when they intersect on both axes; touching edges
                    // count, e.g. "A1:A4" and "A4:A8" share A4 and overlap.
                    if ((R2Row2 >= R1Row1) && (R2Row1 <= R1Row2) &&
                        (R2Col2 >= R1Col1) && (R2Col1 <= R1Col2))
                    {
                        // The message rebuilds each range with ':' even when the input used '~'.
                        String strR1 = string.Format("{0}:{1}", arrRange1[0], arrRange1[1]);
                        String strR2 = string.Format("{0}:{1}", arrRange2[0], arrRange2[1]);
                        strError = String.Format(Properties.Resources.ERR_RangesOverlap, strItem1, strR1, strItem2, strR2);
                    }
                }
            }
            return strError;
        }
        /// <summary>
        /// Check if 2 ranges overlap but dont allow overlaps
        /// </summary>
        /// <param name="strRange1">Range 1</param>
        /// <param name="strRange2">Range 2</param>
        /// <param name="strItem1">Name of Range 1</param>
        /// <param name="strItem2">Name of Range 2</param>
        /// <param name="bIndenticalAllowed">Is range 1 = range 2 allowed</param>
        /// <returns>error message or null</returns>
        public String IsOverlappingRangesNotAllowed(String strRange1, String strRange2, String strItem1, String strItem2, Boolean bIndenticalAllowed)
        {
            String strError = null;
            if (strRange1 != null &&
                strRange2 != null &&
                (bIndenticalAllowed == false || strRange1 != strRange2))
            {
                String[] arrRange1 = strRange1.Split(':', '~');
                String[] arrRange2 = strRange2.Split(':', '~');
                if (arrRange1.Length >= 2 && arrRange2.Length >= 2)
                {
                    int R1Row1 = 0, R1Col1 = 0, R1Row2 = 0, R1Col2 = 0;
                    int R2Row1 = 0, R2Col1 = 0, R2Row2 = 0, R2Col2 = 0;
                    GridPositionName.AlphaNumericStringToNumerics(arrRange1[0], GridBasedTo.TopLeftBottomRight, ref R1Row1, ref R1Col1);
                    GridPositionName.AlphaNumericStringToNumerics(arrRange1[1], GridBasedTo.TopLeftBottomRight, ref R1Row2, ref R1Col2);
                    GridPositionName.AlphaNumericStringToNumerics(arrRange2[0], GridBasedTo.TopLeftBottomRight, ref R2Row1, ref R2Col1);
                    GridPositionName.AlphaNumericStringToNumerics(arrRange2[1], GridBasedTo.TopLeftBottomRight, ref R2Row2, ref R2Col2);

                    if ((R2Row2 >= R1Row1) && (R2Row1 <= R1Row2) &&
                        (R2Col2 >= R1Col1) && (R2Col1 <= R1Col2))
                    {
                        String strR1 = string.Format("{0}:{1}", arrRange1[0], arrRange1[1]);
                        String strR2 = string.Format("{0}:{1}", arrRange2[0], arrRange2[1]);
                        strError = String.Format(Properties.Resources.ERR_RangesAreNotAllowedToOverlap, strItem1, strR1, strItem2, strR2);
                    }
                }
            }
            return strError;
        }
        /// <summary>
        /// Check if 2 ranges overlap
        /// </summary>
        /// <param name="strRange1">Range 1</param>
        /// <param name="strRange2">Range 2</param>
        /// <param name="strItem1">Name of Range 1</param>
        /// <param name="strItem2">Name of Range 2</param>
        /// <param name="bIndenticalAllowed">Is range 1 = range 2 allowed</param>
        /// <returns>True if ranges overlap</returns>
        protected bool CheckOverlappingRanges(String strRange1, String strRange2, String strItem1, String strItem2, Boolean bIndenticalAllowed)
        {
            String strError = IsOverlappingRanges(strRange1, strRange2, strItem1, strItem2, bIndenticalAllowed);
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            if (String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check if 2 ranges overlap
        /// </summary>
        /// <param name="strRange1">Range 1</param>
        /// <param name="strRange2">Range 2</param>
        /// <param name="strItem1">Name of Range 1</param>
        /// <param name="strItem2">Name of Range 2</param>
        /// <param name="bIndenticalAllowed">Is range 1 = range 2 allowed</param>
        /// <returns>True if ranges overlap</returns>
        protected bool CheckOverlappingRangesNotAllowed(String strRange1, String strRange2, String strItem1, String strItem2, Boolean bIndenticalAllowed)
        {
            String strError = IsOverlappingRangesNotAllowed(strRange1, strRange2, strItem1, strItem2, bIndenticalAllowed);
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            if (String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Is range filled and valid (two times value)
        /// </summary>
        /// <param name="strRange">The Range</param>
        /// <param name="strItem">Nema of the range for the errormessage</param>
        /// <returns>error message or null</returns>
        public String IsEmptyRange(String strRange, String strItem)
        {
            String strError = null;
            if ( string.IsNullOrEmpty(strRange))
            {
                strError = String.Format(Properties.Resources.ERR_SelectRangeFor, strItem);
            }
            return strError;
        }
        /// <summary>
        /// Check, if range has a valid value
        /// </summary>
        /// <param name="strRange">The range to check</param>
        /// <param name="strItem">The name of the checked range</param>
        /// <returns>True, if range is empty</returns>
        protected bool CheckEmptyRange(String strRange, String strItem)
        {
            String strError = IsEmptyRange(strRange, strItem);
            if (strError != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid, strError));
            }
            if (String.IsNullOrEmpty(strError))
            {
                return false;
            }
            return true;
        }
        #endregion

        #endregion
        #region final checks before run startup

        public virtual void FinalChecksBeforeStart(IConnectServerCommon objServer, List<FinalCheckError> finalCheckErrors)
        {
        }
        #endregion

    }

}
