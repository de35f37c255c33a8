/*
 * Handles the simulator's excitation-filter commands and its module motor query and move commands.
 * Each handler reads its parameters through GetParams and replies through SetAnswer,
 * SetErrorAnswer or SetOkAnswer together with a status change. Excitation handlers read and
 * rebuild the shared m_ExcitationSettings slots, read m_Filters, and refuse most requests in LUM
 * read mode. Move handlers resolve a module into the shared m_iModulMotorNumber, check targets
 * against motor ranges, set a busy time and answer with the status, then start a worker thread.
 * The worker waits out the travel, then writes the new motor positions and returns the status to
 * StandyBy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using log4net;
using Garlario.At.Common;
using Garlario.At.Instrument.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    /// Common base class for all MCFII simulators.
    /// </summary>
    public abstract partial class CommonSimulator : ISimulator
    {
        #region class Ranges

        /// <summary>
        /// Container for PMTV2 ranges.
        /// </summary>
        private class Ranges : Dictionary<String, Range> {}

        #endregion

        #region class PMTRange

        /// <summary>
        /// Container for PMT settings ranges.
        /// </summary>
        private class PMTRange : Dictionary<String, NumRange> {}

        #endregion

        #region class Range

        /// <summary>
        /// PMT settings range.
        /// </summary>
        private class Range
        {
            /// <summary>
            /// The PMT ranges.
            /// </summary>
            private PMTRange m_PMTRange;

            /// <summary>
            /// Initializes a new instance of the <see cref="Range"/> class.
            /// </summary>
            public Range()
            {
                // Starts every Range with its own empty PMTRange, so callers can add keyed
                // NumRange entries straight away instead of meeting a null dictionary.
                PMTRange = new PMTRange();
            }

            /// <summary>
            /// Gets or sets the PMT ranges.
            /// </summary>
            /// <value>The PMT ranges.</value>
            public PMTRange PMTRange
            {
                get
                {
                    // Returns the stored dictionary itself, so entries added through this getter
                    // change this Range's contents directly.
                    return m_PMTRange;
                }
                set
                {
                    // Replaces the whole dictionary reference as given, with no check, so a null
                    // assigned here is what later reads return.
                    m_PMTRange = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Max supported filter settings. FI mode requests multiple filter sets for ex and em.
        /// </summary>
        protected static readonly int m_iMaxReadingSettings = 10;

        /// <summary>
        /// counter for unit dump data simulation
        /// </summary>
        protected static int m_iBootTime = Environment.TickCount;

        /// <summary>
        /// ID to identify the XFluor unit-level dump simulation picture for Luminescence included in the XFluor assembly.
        /// </summary>
        private static readonly string LUMI_RUNTIMEDUMPID = "LR01";

        /// <summary>
        /// ID to identify the XFluor unit-level dump simulation picture for Fluorescence included in the XFluor assembly.
        /// </summary>
        private static readonly string FLUO_RUNTIMEDUMPID = "FR01";

        /// <summary>
        /// ID to identify the XFluor unit-level dump simulation picture for Absorbance included in the XFluor assembly.
        /// </summary>
        private static readonly string ABS_RUNTIMEDUMPID = "AR01";

        /// <summary>
        /// Processes the command excitation.
        /// </summary>
        /// <param name="param">The parameters.</param>
        protected virtual void ProcessCommandExcitationRange(Object param)
        {
            // Answers a query about the excitation filters and needs exactly one parameter.
            // DESCRIPTION and the supported-type query answer in any read mode, while MAXINDEX and
            // the attribute names need a non-LUM mode. For an attribute name, the matching value
            // of each configured filter under keys such as "EX.0" and "EX.1" is joined with '|'
            // into one answer.
            String[] arrParam;
            String sAnswerData = null;

            // GetParams fills arrParam from the raw command object, and every check below works on
            // that string array.
            GetParams(param, out arrParam);

            // Zero or several parameters are rejected before any mode check, so even DESCRIPTION
            // fails when it comes with an extra argument.
            if (arrParam.Length != 1)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }

            // String.Equals here is ordinal and case-sensitive, so only the exact upper-case word
            // matches, and "description" falls through to the attribute path.
            if (arrParam[0].Equals("DESCRIPTION"))
            {
                // The slide description comes from the shared m_sExcitationFilterSlideDescription
                // field, whatever the read mode.
                sAnswerData = m_sExcitationFilterSlideDescription;

                SetAnswer(sAnswerData);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            else if (arrParam[0].Equals(SUPPORTED_PARAMETER_TYPE))
            {
                // The supported-type query answers "EX" for this excitation command, independent
                // of the current read mode.
                sAnswerData = "EX";

                SetAnswer(sAnswerData);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            else
            {
                // The LUM check sits before MAXINDEX, so in LUM mode even a MAXINDEX query gets
                // BAD_PARAM.
                if (m_eReadMode == READMODE.LUM)
                {
                    SetErrorAnswer(CErrors.BAD_PARAM, "No excitation filter settings available in LUM mode.");
                    return;
                }

                if (arrParam[0].CompareTo("MAXINDEX") == 0)
                {
                    // MAXINDEX reports the last valid slot index, e.g. 9 for a ten-slot array such
                    // as the one SCAN creates. This path returns without calling SetStatus, so the
                    // status stays whatever it was.
                    SetAnswer((m_ExcitationSettings.Length - 1).ToString());
                    return;
                }

                String sType;

                // The read mode picks the key prefix used to find filters in m_Filters. FI, FP and
                // ABS all share the "EX" prefix, and an unlisted mode ends with a GENERAL error.
                switch (m_eReadMode)
                {
                    case READMODE.LUM:
                        sType = "LUM";
                        break;

                    case READMODE.FI:
                    case READMODE.FP:
                    case READMODE.ABS:
                        sType = "EX";
                        break;
                    default:
                        SetErrorAnswer(CErrors.GENERAL, "Unknown ranges for the current measurement mode.");
                        return;
                }

                Filter filter;
                String key;
                String value;
                Int32 i;

                // m_Filters.Count only caps the loop, since the dictionary may hold keys with
                // other prefixes. The loop really stops at the first missing index. Example: keys
                // "EX.0", "EX.1" and "EM.0" give Count 3; indexes 0 and 1 are found, "EX.2" is
                // missing, and the loop breaks.
                for (i = 0; i < m_Filters.Count; i++)
                {
                    // Builds the lookup key from prefix and index, e.g. "EX" and 2 give "EX.2".
                    key = String.Format("{0}.{1}", sType, i);
                    if (m_Filters.TryGetValue(key, out filter))
                    {
                        value = String.Empty;

                        // The attribute switch runs once per found filter. So an unknown attribute
                        // name is only reported when at least one filter exists; with no "EX.0"
                        // the loop breaks first and the answer is an empty string.
                        switch (arrParam[0])
                        {
                            case "WAVELENGTH":
                                value = filter.Wavelength.ToString();
                                break;

                            case "BANDWIDTH":
                                value = filter.Bandwidth.ToString();
                                break;

                            case "ATTENUATION":
                                value = filter.Attenuation.ToString();
                                break;

                            case "USAGE":
                                // Usage.Value is assigned directly because it is already a string.
                                value = filter.Usage.Value;
                                break;

                            case "NAME":
                                value = filter.Name;
                                break;

                            case "MAXDATE":
                                {
                                    // MaxDate holds its number as an Int32 Value, which is sent as
                                    // plain decimal text.
                                    Int32 iDate = filter.MaxDate.Value;
                                    value = iDate.ToString();
                                    break;
                                }

                            case "MAXREADS":
                                // MaxReads is likewise sent as the decimal text of its Value.
                                value = filter.MaxReads.Value.ToString();
                                break;

                            case "ORDERNUMBER":
                                value = filter.OrderNumber;
                                break;

                            case "BATCHNUMBER":
                                value = filter.BatchNumber;
                                break;

                            // The requested attribute is the same for every filter, so an unknown
                            // name fails at the first found filter, before anything is joined.
                            default:
                                SetErrorAnswer(CErrors.GENERAL, "Unknown data type requested.");
                                return;
                        }

                        // The first value starts the answer and each later one is prefixed with
                        // '|', e.g. wavelengths 485 and 535 give "485|535".
                        if (sAnswerData == null)
                        {
                            sAnswerData = value;
                        }
                        else
                        {
                            sAnswerData = sAnswerData + "|" + value;
                        }
                    }
                    else
                    {
                        // Stops at the first gap in the numbering: with "EX.0" and "EX.2" but no
                        // "EX.1", only the first filter is reported.
                        break;
                    }
                }

                // When no filter matched, the answer is sent as an empty string rather than null.
                if (sAnswerData == null)
                {
                    sAnswerData = "";
                }

                SetAnswer(sAnswerData);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Processes the command excitation request.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandExcitationRequest(Object param)
        {
            // Reports stored excitation settings: slot 0 when there is no parameter, that slot for
            // a numeric parameter, and every slot of m_ExcitationSettings for ALL. Each reported
            // slot is formatted in constant or scan form, depending on its wavelength step.
            String[] arrParam;

            GetParams(param, out arrParam);

            // parameter '0' means no indexes, only check for any parameter and
            // throw Bad Parameter error

            if (arrParam.Length >= 1)
            {
                // The first parameter must pass the Visual Basic IsNumeric test or be exactly
                // "ALL". Any other word is rejected before the parameter count is checked.
                if (!Information.IsNumeric(arrParam[0]) && arrParam[0] != "ALL")
                {
                    SetErrorAnswer(CErrors.BAD_PARAM, "Parameter is not supported.");
                    return;
                }

                // A valid first parameter followed by anything else is still refused, so at most
                // one parameter gets through.
                if (arrParam.Length > 1)
                {
                    SetErrorAnswer(CErrors.BAD_PARAM, "Parameters are supported.");
                    return;
                }
            }

            // This is reached only with no parameters, a numeric first parameter or ALL, since
            // anything else returned above, so in LUM mode every request but ALL is rejected.
            if ((m_eReadMode == READMODE.LUM) && ((arrParam.Length == 0) || ((arrParam.Length >= 1) && (Information.IsNumeric(arrParam[0])))))
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "No excitation filter settings available in LUM mode.");
                return;
            }

            // Both bounds default to 0, which the no-parameter case uses, so that case reports
            // slot 0 only.
            Int32 iStartIndex = 0;
            Int32 iEndIndex = 0;
            String sAnswerData = "";

            if (arrParam.Length == 1)
            {
                try
                {
                    switch (arrParam[0])
                    {
                        // ALL walks from 0 to the last slot, e.g. 0 through 9 for ten slots,
                        // including empty ones.
                        case "ALL":
                            iStartIndex = 0;
                            iEndIndex = m_ExcitationSettings.Length - 1;
                            break;

                        default:
                            // IsNumeric also accepts forms such as "1.5" that Convert.ToInt32
                            // cannot parse, and these throw FormatException. Values beyond Int32
                            // throw OverflowException. Both land in the catch below as an index
                            // format error.
                            iStartIndex = Convert.ToInt32(arrParam[0]);
                            // A single index must lie inside the array and name a filled slot. For
                            // example, asking for 3 when slot 3 is null gives "Index out of range"
                            // rather than "(null)"; only ALL or the no-parameter form can produce
                            // "(null)".
                            if (iStartIndex < 0 || iStartIndex > m_ExcitationSettings.Length - 1 || m_ExcitationSettings[iStartIndex] == null)
                            {
                                SetErrorAnswer(CErrors.GENERAL, "Index out of range");
                                return;
                            }
                            iEndIndex = iStartIndex;
                            break;
                    }
                }
                catch (Exception)
                {
                    // Only parse failures reach here; the out-of-range case above has already
                    // returned with its own message.
                    SetErrorAnswer(CErrors.GENERAL, "Index format error");
                    return;
                }
            }
            else
            {
                iStartIndex = 0;     // must be = 0 to avoid counting error
                iEndIndex = 0;
            }

            // SetAnswer is called once for each slot in the range, so ALL on a ten-slot array
            // makes ten calls, one per slot.
            for (Int32 i = iStartIndex; i <= iEndIndex; i++)
            {
                if (m_ExcitationSettings[i] != null)
                {
                    FilterSettings filterSettings = m_ExcitationSettings[i];
                    // A wavelength step of zero marks a constant setting, sent as usage, minimum
                    // wavelength, bandwidth and attenuation. Any other step is a scan, sent as the
                    // whole wavelength range text followed by the bandwidth only.
                    if (filterSettings.Wavelength.Step == 0)
                    {
                        // constant mode
                        sAnswerData = String.Format("{0},{1},{2},{3}", filterSettings.Usage,
                                                           filterSettings.Wavelength.Min,
                                                           filterSettings.Bandwidth, filterSettings.Attenuation);
                    }
                    else
                    {
                        // scan mode
                        sAnswerData = String.Format("{0},{1}", filterSettings.Wavelength.ToString(),
                                                    filterSettings.Bandwidth);
                    }

                    SetAnswer(sAnswerData);
                }
                else
                {
                    // An empty slot is reported as the literal text "(null)", e.g. when no
                    // parameter is given and slot 0 is unset.
                    SetAnswer("(null)");
                }
            }

            // Status returns to StandyBy only after all slots in the range were answered.
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the command excitation.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandExcitation(Object param)
        {
            // Changes the excitation settings: CLEAR resets them, and SCAN replaces them with one
            // scan setting in slot 0. Any other first parameter is read as a slot index range for
            // a fixed filter setting. Success ends in SetOkAnswer and StandyBy; each failure
            // returns early with an error answer and leaves the status as it was.
            String[] arrParam;

            GetParams(param, out arrParam);

            // At least one parameter is needed, since its first word selects the sub-command.
            if (arrParam.Length == 0)
            {
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }

            switch (arrParam[0])
            {
                // CLEAR takes no further arguments; the reset itself is done by
                // InitializeExcitation.
                case "CLEAR":
                    if (arrParam.Length != 1)
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for CLEAR.");
                        return;
                    }
                    InitializeExcitation();
                    break;

                case "SCAN":
                    // SCAN is refused in LUM mode before its parameter count is checked.
                    if (m_eReadMode == READMODE.LUM)
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "No excitation filter settings available in LUM mode.");
                        return;
                    }
                    {
                        // SCAN expects exactly the word itself, a wavelength range and a
                        // bandwidth.
                        if (arrParam.Length != 3)
                        {
                            SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for SCAN.");
                            return;
                        }

                        // Usage and attenuation are not taken from the command: a scan stores
                        // usage "UNDEF" and attenuation 0.
                        String sScanUsage = "UNDEF";
                        NumRange rangeWavelength;
                        Int32 iBandwidth;
                        Int32 iAttenuation = 0;

                        try
                        {
                            // The NumRange constructor parses the wavelength text, and any
                            // exception it throws is turned into a format error answer.
                            rangeWavelength = new NumRange(arrParam[1]);
                        }
                        catch (Exception)
                        {
                            SetErrorAnswer(CErrors.GENERAL, "Wavelength format error");
                            return;
                        }

                        try
                        {
                            // Convert.ToInt32 throws on non-integer text such as "20.5", which
                            // becomes a bandwidth format error.
                            iBandwidth = Convert.ToInt32(arrParam[2]);
                        }
                        catch (Exception)
                        {
                            SetErrorAnswer(CErrors.GENERAL, "Bandwidth format error");
                            return;
                        }

                        // SCAN discards every previous slot by allocating a new ten-slot array,
                        // then fills only slot 0. When its range step is non-zero, later requests
                        // show it in scan form.
                        m_ExcitationSettings = new FilterSettings[m_iMaxReadingSettings];
                        m_ExcitationSettings[0] = new FilterSettings(rangeWavelength.Min, rangeWavelength.Max,
                                                                     rangeWavelength.Step, iBandwidth,
                                                                     iAttenuation, sScanUsage);
                    }
                    break;

                // Any other first word is treated as the slot index range of a fixed filter
                // setting.
                default:
                    // fixed config
                    if (m_eReadMode == READMODE.LUM)
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "No excitation filter settings available in LUM mode.");
                        return;
                    }

                    // The fixed form needs exactly five parameters: index range, usage,
                    // wavelength, bandwidth and attenuation.
                    if (arrParam.Length != 5)
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters for FIXED.");
                        return;
                    }

                    NumRange rangeIndex;

                    try
                    {
                        // The index range is checked against the current array length, so with ten
                        // slots a range reaching 10 or starting below 0 is refused. The early
                        // return inside the try is not an exception, so it keeps its own message.
                        rangeIndex = new NumRange(arrParam[0]);
                        if (rangeIndex.Min < 0 || rangeIndex.Max > m_ExcitationSettings.Length - 1)
                        {
                            SetErrorAnswer(CErrors.GENERAL, "Index out of range");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(CErrors.GENERAL, "Index format error");
                        return;
                    }

                    String sUsage;
                    NumRange rangeWlIndex;
                    Int32 iBw;
                    Int32 iAtt;

                    try
                    {
                        // Usage is stored as the given text without parsing.
                        sUsage = arrParam[1];
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(CErrors.GENERAL, "Usage format error");
                        return;
                    }

                    try
                    {
                        // The wavelength is parsed into a NumRange and later stored through its
                        // ToString form, so the stored text follows NumRange's own formatting.
                        rangeWlIndex = new NumRange(arrParam[2]);
                    }
                    catch (Exception)
                    {
                        SetErrorAnswer(CErrors.GENERAL, "Wavelength format error");
                        return;
                    }

                    // Int32.TryParse reports bad bandwidth text without throwing.
                    if (!Int32.TryParse(arrParam[3], out iBw))
                    {
                        SetErrorAnswer(CErrors.GENERAL, "Bandwidth format error");
                        return;
                    }

                    iAtt = 0;
                    // The count check guarantees five parameters, so attenuation is always parsed
                    // from the fifth one.
                    if ((arrParam.Length >= 5) && (!Int32.TryParse(arrParam[4], out iAtt)))
                    {
                        SetErrorAnswer(CErrors.GENERAL, "Attenuation format error");
                        return;
                    }

                    // Every slot from Min to Max inclusive gets its own FilterSettings with
                    // identical values. For example, a range from 2 to 4 fills slots 2, 3 and 4
                    // and leaves the rest untouched. GetFilterIndex is asked for each slot with an
                    // empty first argument and the same filter values.
                    for (Int32 i = rangeIndex.Min; i <= rangeIndex.Max; i++)
                    {
                        var filterIndex = GetFilterIndex(String.Empty, rangeWlIndex.ToString(), iBw, iAtt, sUsage);
                        m_ExcitationSettings[i] = new FilterSettings(filterIndex, rangeWlIndex.ToString(), iBw, iAtt, sUsage);
                    }
                    break;
            }

            // Reached only by a successful CLEAR, SCAN or fixed setting; every error path returned
            // earlier.
            SetOkAnswer();
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the command move absolute range.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandMoveAbsoluteRange(Object param)
        {
            // Reports motor ranges of one module. With a motor name it answers that motor's
            // position range; without one, the list GetMotors returns. The module is given either
            // as its index in m_Moduls or as a name resolved by FindModuleID.
            String[] arrParam;

            GetParams(param, out arrParam);

            // One or two parameters only: the module, and optionally a motor name.
            if (arrParam.Length < 1 || arrParam.Length > 2)
            {
                SetErrorAnswer(CErrors.GENERAL, "Missing or wrong parameters");
                return;
            }

            // Busy is set before the module check, and the error returns that follow reset it
            // to StandyBy.
            SetStatus(InstrumentStatus.Status.Busy);

            Int32 iModulParam = -1;

            // A numeric first parameter is used as an index and bounds-checked against m_Moduls;
            // any other text goes to FindModuleID.
            if (Information.IsNumeric(arrParam[0]))
            {
                // It takes a number
                iModulParam = Convert.ToInt32(arrParam[0]);
                // An index equal to the module count is already outside, e.g. 3 with three
                // modules.
                if (iModulParam < 0 || iModulParam >= m_Moduls.Length)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }
            }
            else
            {
                iModulParam = FindModuleID(Convert.ToString(arrParam[0]));
                // FindModuleID signals an unknown name with a negative result.
                if (iModulParam < 0)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }
            }


            if (arrParam.Length > 1)
            {
                // Module motor position
                String sModulMotorName = arrParam[1].ToUpper();
                // The motor name is upper-cased before lookup, so "x" and "X" find the same motor.
                SetAnswer(m_Moduls[iModulParam].GetMotor(sModulMotorName).Position.Range.ToString());
            }
            else
            {
                // Without a motor name, the answer is whatever GetMotors returns for the module.
                SetAnswer(m_Moduls[iModulParam].GetMotors());
            }

            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the command move absolute request.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandMoveAbsoluteRequest(Object param)
        {
            // Reports current positions for one module as a comma-separated list. Each later
            // parameter is either POS, for a logical position, or a motor name, for that motor's
            // step position.
            String[] arrParam;

            GetParams(param, out arrParam);

            // At least a module and one item to report are required.
            if (arrParam.Length < 2)
            {
                SetErrorAnswer(CErrors.GENERAL, "Missing or wrong parameters");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);

            Int32 iModulParam = -1;

            if (Information.IsNumeric(arrParam[0]))
            {
                // It takes a number
                iModulParam = Convert.ToInt32(arrParam[0]);
                if (iModulParam < 0 || iModulParam >= m_Moduls.Length)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                    return;
                }
            }
            else
            {
                // It takes a module ID
                iModulParam = FindModuleID(Convert.ToString(arrParam[0]));
                if (iModulParam < 0)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                    return;
                }
            }

            // Items are joined with commas in parameter order, e.g. motors X and Y at 100 and 250
            // give "100,250".
            String sAnswer = "";
            for (Int32 i = 1; i < arrParam.Length; i++)
            {
                if (sAnswer.Length > 0)
                {
                    sAnswer += ",";
                }

                // POS is matched case-insensitively. When a third parameter exists, it names the
                // logical position to read and is consumed by the extra increment; e.g. "FIL POS
                // EX" reads the EX position and ends the loop. With only the module and POS, the
                // module-wide LogicalPosition is reported.
                if ((arrParam[i].ToUpper() == "POS"))
                {
                    if (arrParam.Length >= 3)
                    {
                        sAnswer += m_Moduls[iModulParam].GetLogicalPosition(arrParam[2].ToUpper());
                    }
                    else
                    {
                        // Module logical position
                        sAnswer += m_Moduls[iModulParam].LogicalPosition;
                    }
                    i++;
                }
                else
                {
                    // Module motor position
                    String sModulMotorName = arrParam[i].ToUpper();

                    // An unknown motor name sets an error answer but does not leave the loop, so
                    // later items are still processed and the final SetAnswer below still runs.
                    if (!m_Moduls[iModulParam].GetMotors().Contains(sModulMotorName))
                    {
                        SetErrorAnswer(CErrors.GENERAL, "Specified motor name not valid.");
                    }
                    else
                    {
                        sAnswer += m_Moduls[iModulParam].GetMotor(sModulMotorName).Position.Value;
                    }
                }
            }

            SetAnswer(sAnswer);

            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the command request move absolute steps.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandRequestMoveAbsoluteSteps(Object param)
        {
            // Reports the step position of one motor. It stores the module index and motor name in
            // the shared m_iModulMotorNumber and m_sModulMotorName fields, which the move handlers
            // and the move worker also use.
            String[] arrParam;

            GetParams(param, out arrParam);

            // Needs a module and a motor name; further parameters are ignored.
            if (arrParam.Length < 2)
            {
                SetErrorAnswer(CErrors.GENERAL, "Wrong or missing parameter.");
                return;
            }

            if (Information.IsNumeric(arrParam[0]))
            {
                // It takes a number
                m_iModulMotorNumber = Convert.ToInt32(arrParam[0]);
                if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                    return;
                }
            }
            else
            {
                // It takes a module ID
                m_iModulMotorNumber = FindModuleID(Convert.ToString(arrParam[0]));
                if (m_iModulMotorNumber < 0)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                    return;
                }
            }

            // Checked again after either branch, so a name lookup result past the end of m_Moduls
            // is also refused.
            if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
            {
                SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                return;
            }

            // Module motor position
            m_sModulMotorName = arrParam[1].ToUpper();
            // The answer is the motor's current Position.Value as decimal text. During a running
            // move this is still the old position, because the worker writes new values only at
            // its end.
            Int32 iPosition = m_Moduls[m_iModulMotorNumber].GetMotor(m_sModulMotorName).Position.Value;
            SetAnswer(iPosition.ToString());

            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Processes the command move absolute.
        /// </summary>
        /// <param name="param">The parameters.</param>
        protected virtual void ProcessCommandMoveAbsolute(Object param)
        {
            // Moves motors of one module to absolute targets or named positions. Each later
            // parameter is either NAME=value or a bare position word. Named positions update
            // logical positions and add fixed X and Y targets, while numeric values are
            // range-checked. The largest travel sets the busy time, the status is answered at
            // once, and a worker thread applies the targets afterwards.
            String[] arrParam;

            GetParams(param, out arrParam);

            // there must be at least one parameter
            if (arrParam.Length < 2)
            {
                // Needs a module plus at least one position parameter.
                SetErrorAnswer(CErrors.GENERAL, "Wrong or missing parameter.");
                return;
            }

            // test this syntax " INJ=(1&2) (X|Y)[..] "
            // test this syntax " INJ=1 X[OUT] "

            if ((arrParam.Length == 3))
            {
                // With exactly three parameters, the injector module names INA and INB are
                // refused; they are reached only through the four-parameter INJ form rewritten
                // below.
                switch (arrParam[0].ToUpper())
                {
                    case "INA":
                    case "INB":
                        SetErrorAnswer(CErrors.GENERAL, "Syntax for injectors has changed.");
                        return;
                }
            }

            // A numeric first parameter selects the module by index and skips the INJ rewrite
            // below.
            if (Information.IsNumeric(arrParam[0]))
            {
                // It takes a number
                m_iModulMotorNumber = Convert.ToInt32(arrParam[0]);
                if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                    return;
                }

            }
            else if (arrParam.Length == 4)
            {
                // The four-parameter INJ form is rewritten into a three-parameter command on
                // module INA or INB. sParam takes the chosen module name plus the last two
                // original parameters.
                String[] sParam = new String[3];
                switch (arrParam[0].ToUpper())
                {
                    case "INJ":
                        // The channel selection is the text after '=' in the second parameter;
                        // text without exactly one '=' is refused.
                        String[] sInjChannels = arrParam[1].Split(new char[] { '=' });

                        if (sInjChannels.Length == 2)
                        {
                            if (Information.IsNumeric(sInjChannels[1]))
                            {
                                // A single numeric channel maps 1 and 3 to INA and 2 to INB; other
                                // numbers are refused.
                                switch (Convert.ToInt32(sInjChannels[1]))
                                {
                                    case 1:
                                    case 3:
                                        sParam[0] = "INA";
                                        break;
                                    case 2:
                                        sParam[0] = "INB";
                                        break;
                                    default:
                                        SetErrorAnswer(CErrors.GENERAL, "Specified channel is not valid.");
                                        return;
                                }
                                sParam[1] = arrParam[2];
                                sParam[2] = arrParam[3];
                            }
                            else
                            {
                                // INJ=(1&2)
                                String[] sInjected = sInjChannels[1].Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                                // For several channels joined by '&', any 1 or 3 selects INA, and
                                // 2 gives INB only if nothing was chosen yet. So "1&2" and "2&1"
                                // both end on INA, and "2&2" ends on INB.
                                if (sInjected.Length > 1)
                                {
                                    foreach (String sInjSyringe in sInjected)
                                    {
                                        switch (sInjSyringe)
                                        {
                                            case "1":
                                            case "3":
                                                sParam[0] = "INA";
                                                break;
                                            case "2":
                                                if (String.IsNullOrEmpty(sParam[0]))
                                                    sParam[0] = "INB";
                                                break;
                                            default:
                                                SetErrorAnswer(CErrors.GENERAL, "Specified channels are not valid.");
                                                return;
                                        }
                                    }
                                    sParam[1] = arrParam[2];
                                    sParam[2] = arrParam[3];
                                }
                            }
                        }
                        else
                        {
                            SetErrorAnswer(CErrors.GENERAL, "Specified channels are not valid.");
                            return;
                        }
                        break;

                    default:
                        SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                        return;
                }
                // From here on, the rewritten three-element array is processed like a direct INA
                // or INB command.
                arrParam = (sParam);
            }

            // It takes a module name
            if (!Information.IsNumeric(arrParam[0]))
            {
                // Only a non-numeric first parameter is looked up by name; a numeric one keeps the
                // index set above.
                m_iModulMotorNumber = FindModuleID(Convert.ToString(arrParam[0]));
            }
            if (m_iModulMotorNumber < 0)
            {
                SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                return;
            }

            // This bounds check also covers a name lookup result past the end of m_Moduls.
            if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
            {
                SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                return;
            }

            // Busy is set only once the module is known, so the errors above leave the status
            // unchanged.
            SetStatus(InstrumentStatus.Status.Busy);

            // global max step calculation
            Int32 iBusyTime = 0;

            // initialize parameter dictionary for motor thread
            Dictionary<String, Int32> paramDictionary = new Dictionary<String, Int32>();

            // Each parameter after the module either assigns a value with '=' or is a bare
            // position word handled in the else branch.
            for (Int32 i = 1; i < arrParam.Length; i++)
            {
                String[] keyValue = arrParam[i].Split(new char[] { '=' });
                if (keyValue.Length == 2)
                {
                    // The value after '=' is upper-cased so position words match in any case.
                    String sPosValue = keyValue[keyValue.Length - 1].ToUpper();
                    switch (sPosValue)
                    {
                        case "IN":
                            m_Moduls[m_iModulMotorNumber].SetLogicalPosition(keyValue[0].ToUpper(), sPosValue);
                            // Named positions add fixed targets for X and Y; a later parameter
                            // in the same command overrides an earlier target for the same axis.
                            paramDictionary["X"] = 0;
                            paramDictionary["Y"] = 0;
                            break;

                        case "OUT":
                            m_Moduls[m_iModulMotorNumber].SetLogicalPosition(keyValue[0].ToUpper(), sPosValue);
                            // OUT targets 1500 steps on X and Y. On the FIL module, moving EX or
                            // EM out also calls ShowFilterDialog on the command thread, before the
                            // worker starts.
                            paramDictionary["X"] = 1500;
                            paramDictionary["Y"] = 1500;
                            if (m_Moduls[m_iModulMotorNumber].Name == "FIL" && (keyValue[0].ToUpper() == "EX" || keyValue[0].ToUpper() == "EM"))
                            {
                                ShowFilterDialog();
                            }
                            break;
                        // HOME and INIT are treated like IN: the named logical position is set and
                        // X and Y target 0.
                        case "HOME":
                        case "INIT":
                            m_Moduls[m_iModulMotorNumber].SetLogicalPosition(keyValue[0].ToUpper(), sPosValue);
                            paramDictionary["X"] = 0;
                            paramDictionary["Y"] = 0;
                            break;
                        case "HEATING":
                            // HEATING sets the module-wide logical position instead of a named
                            // one, and also targets 0 on X and Y.
                            m_Moduls[m_iModulMotorNumber].LogicalPosition = sPosValue;
                            paramDictionary["X"] = 0;
                            paramDictionary["Y"] = 0;
                            break;
                        default:
                            // Any other value must be an integer step target. Convert.ToInt32
                            // throws on other text, and nothing in this method catches it.
                            Int32 iVal = Convert.ToInt32(keyValue[1]);
                            // A name that is a logical position is marked FLOATING without a range
                            // check. A motor name marks the whole module FLOATING and must fit the
                            // motor's range. Anything else is refused. Both refusals reset the
                            // status to StandyBy, since Busy is already set.
                            if (m_Moduls[m_iModulMotorNumber].HasLogicalPosition(keyValue[0].ToUpper()))
                            {
                                m_Moduls[m_iModulMotorNumber].SetLogicalPosition(keyValue[0].ToUpper(), "FLOATING");
                            }
                            else if (m_Moduls[m_iModulMotorNumber].HasMotor(keyValue[0].ToUpper()))
                            {
                                m_Moduls[m_iModulMotorNumber].LogicalPosition = "FLOATING";
                                m_sModulMotorName = keyValue[0].ToUpper();
                                if (!m_Moduls[m_iModulMotorNumber].GetMotor(m_sModulMotorName).Position.Range
                                         .Exists(iVal))
                                {
                                    SetErrorAnswer(CErrors.GENERAL, "Module motor position out of range");
                                    SetStatus(InstrumentStatus.Status.StandyBy);
                                    return;
                                }
                            }
                            else
                            {
                                SetErrorAnswer(CErrors.GENERAL, "Module motor not defined.");
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                return;
                            }

                            // The indexer overwrites, so a motor named twice keeps its last
                            // target.
                            paramDictionary[keyValue[0].ToUpper()] = iVal;

                            // simulate the duration of the move with a settle down time of 300 ms +
                            // RPS 10000
                            // => max 10000 steps each second
                            // 1 Step = 100 us
                            // 10 Steps = 1 ms
                            // 100 Steps = 10 ms

                            ModuleSim.Motor motor = m_Moduls[m_iModulMotorNumber].GetMotor(keyValue[0].ToUpper());
                            // Travel is the step distance from the current position, and the
                            // largest one over all axes becomes the busy base. Example: X moving
                            // from 200 to 1700 is 1500 steps, giving a busy time of 1500 / 10 +
                            // 300 = 450.
                            Int32 iTemp = Math.Abs(motor.Position.Value - iVal);
                            if (iTemp > iBusyTime)
                            {
                                iBusyTime = iTemp;
                            }
                            break;
                    }
                }
                else
                {
                    // A bare word applies to every logical position of the module through the "*"
                    // name, and the X and Y targets follow the same pattern as the named forms.
                    switch (keyValue[0].ToUpper())
                    {
                        case "IN":
                            // move all syringes of the injector module to IN
                            m_Moduls[m_iModulMotorNumber].SetLogicalPosition("*", keyValue[0].ToUpper());
                            paramDictionary["X"] = 0;
                            paramDictionary["Y"] = 0;
                            break;

                        case "OUT":
                            // move all syringes of the injector module to OUT
                            m_Moduls[m_iModulMotorNumber].SetLogicalPosition("*", keyValue[0].ToUpper());
                            paramDictionary["X"] = 1500;
                            paramDictionary["Y"] = 1500;
                            break;

                        case "HOME":
                        case "HEATING":
                        case "INIT":
                            // move all syringes of the injector module to HOME
                            m_Moduls[m_iModulMotorNumber].SetLogicalPosition("*", keyValue[0].ToUpper());
                            paramDictionary["X"] = 0;
                            paramDictionary["Y"] = 0;
                            break;

                        // CHANGE drops the target dictionary, so the worker receives null, skips
                        // the wait and the position writes, and only resets the status.
                        case "CHANGE":
                            // move injector to specific logical positions, change passed as parameter
                            // no async execution required
                            paramDictionary = null;
                            break;

                        default:
                            SetErrorAnswer(CErrors.GENERAL, "Illegal module motor positioning command");
                            SetStatus(InstrumentStatus.Status.StandyBy);
                            return;
                    }

                    // For bare words, the busy base is the current distance of X and Y from zero,
                    // not from their targets; e.g. X at 1500 and Y at 300 give 1500.
                    ModuleSim.Motor motorX = m_Moduls[m_iModulMotorNumber].GetMotor("X");
                    ModuleSim.Motor motorY = m_Moduls[m_iModulMotorNumber].GetMotor("Y");
                    Int32 iTempX = Math.Abs(motorX.Position.Value);
                    Int32 iTempY = Math.Abs(motorY.Position.Value);
                    Int32 iMax = Math.Max(iTempX, iTempY);
                    if (iMax > iBusyTime)
                    {
                        iBusyTime = iMax;
                    }
                }
            }

            // initiate busy simulation time
            SetBusyTime((iBusyTime / 10) + 300);
            // The caller is answered with the current status right away, while the move is still
            // pending; the worker sends its own answer when it finishes.
            SetAnswer(StatusAsString());

            // start async execution including the simulation of the motor move
            m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandMoveAbsolute));
            m_threadProcessing.Name = "Move Absolute Simulation Thread";
            // The worker copies the calling thread's UI culture, so culture-dependent text it
            // produces matches the command thread.
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            // Start thread with dictionary for the motor axis step counts as parameter
            m_threadProcessing.Start(paramDictionary);
        }

        /// <summary>
        /// Processes the command move absolute steps.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandMoveAbsoluteSteps(Object param)
        {
            // Moves motors of one module to absolute step targets given as NAME=value, with no
            // named positions. A first pass range-checks all targets before any state changes, so
            // one bad axis rejects the whole command. A second pass builds the worker's target
            // dictionary and busy time.
            String[] arrParam;

            GetParams(param, out arrParam);

            // Needs a module and at least one NAME=value pair.
            if (arrParam.Length < 2)
            {
                SetErrorAnswer(CErrors.GENERAL, "Wrong or missing parameter.");
                return;
            }

            if (Information.IsNumeric(arrParam[0]))
            {
                // It takes a number
                m_iModulMotorNumber = Convert.ToInt32(arrParam[0]);
                if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                    return;
                }
            }
            else
            {
                // It takes a module ID
                m_iModulMotorNumber = FindModuleID(Convert.ToString(arrParam[0]));
                if (m_iModulMotorNumber < 0)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                    return;
                }
            }

            // Rechecks the index, so a name lookup result past the end is also refused.
            if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
            {
                SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                return;
            }

            // Busy is set before the range checks, which is why their failures reset the status to
            // StandyBy.
            SetStatus(InstrumentStatus.Status.Busy);

            for (Int32 i = 1; i < arrParam.Length; i++)
            {
                String[] keyValue = arrParam[i].Split(new char[] { '=' });

                // Each parameter must contain '=', and the value after it is parsed as an integer
                // step target.
                Int32 iPosValue = Convert.ToInt32(keyValue[1]);

                // verify the absolute position
                m_sModulMotorName = keyValue[0].ToUpper();
                // Only the range is validated here and nothing is stored yet, so a refusal leaves
                // motors and logical positions unchanged.
                if (!m_Moduls[m_iModulMotorNumber].GetMotor(m_sModulMotorName).Position.Range.Exists(iPosValue))
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module motor position out of range");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }
            }

            // global max step calculation
            Int32 iBusyTime = 0;

            // initialize parameter dictionary for motor thread
            Dictionary<String, Int32> paramDictionary = new Dictionary<String, Int32>();

            for (Int32 i = 1; i < arrParam.Length; i++)
            {
                String[] keyValue = arrParam[i].Split(new char[] { '=' });

                // Entries are added with Add, so each motor may appear only once per command; a
                // repeat makes Add throw ArgumentException.
                Int32 iMotorValue = Convert.ToInt32(keyValue[1]);

                // store position in dictionary
                paramDictionary.Add(keyValue[0].ToUpper(), iMotorValue);

                // simulate the duration of the move with a settle down time of 300 ms +
                // RPS 10000
                // => max 10000 steps each second
                // 1 Step = 100 us
                // 10 Steps = 1 ms
                // 100 Steps = 10 ms
                ModuleSim.Motor motor = m_Moduls[m_iModulMotorNumber].GetMotor(keyValue[0].ToUpper());
                // Every explicit step move sets the module's logical position to FLOATING.
                m_Moduls[m_iModulMotorNumber].LogicalPosition = "FLOATING";
                Int32 ix = Math.Abs(motor.Position.Value - iMotorValue);
                if (ix > iBusyTime)
                {
                    iBusyTime = ix;
                }
            }

            // Busy time is the largest travel divided by 10 plus 300, e.g. 2500 steps give 550.
            // Integer division drops the remainder, so 2509 steps also give 550.
            SetBusyTime((iBusyTime / 10) + 300);
            SetAnswer(StatusAsString());

            // start async execution including the simulation of the motor move
            m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandMoveAbsolute));
            // The worker method is the same one the named-position move uses; only the dictionary
            // content differs.
            m_threadProcessing.Name = "Move Absolute Simulation Thread";
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            // Start thread with dictionary for the motor axis step counts as parameter
            m_threadProcessing.Start(paramDictionary);
        }

        /// <summary>
        /// Processes the command move relative.
        /// </summary>
        /// <param name="param">The parameters.</param>
        private void ProcessCommandMoveRelative(Object param)
        {
            // Moves motors of one module by step offsets given as NAME=delta. Each offset is
            // turned into an absolute target from the current position and range-checked in a
            // first pass. The targets are then handed to the same worker used for absolute moves.
            String[] arrParam;

            GetParams(param, out arrParam);

            // there must be at least one parameter
            if (arrParam.Length < 2)
            {
                SetErrorAnswer(CErrors.GENERAL, "Wrong or missing parameter.");
                return;
            }

            if (Information.IsNumeric(arrParam[0]))
            {
                // It takes a number
                m_iModulMotorNumber = Convert.ToInt32(arrParam[0]);
                if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                    return;
                }
            }
            else
            {
                // It takes a module ID
                m_iModulMotorNumber = FindModuleID(Convert.ToString(arrParam[0]));
                if (m_iModulMotorNumber < 0)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Specified module name not valid.");
                    return;
                }
            }

            if (m_iModulMotorNumber < 0 || m_iModulMotorNumber >= m_Moduls.Length)
            {
                SetErrorAnswer(CErrors.GENERAL, "Module number out of range");
                return;
            }

            SetStatus(InstrumentStatus.Status.Busy);

            for (Int32 i = 1; i < arrParam.Length; i++)
            {
                String[] keyValue = arrParam[i].Split(new char[] { '=' });

                // Bare words such as IN or OUT have no meaning for a relative move and are
                // refused.
                if (keyValue.Length == 1)
                {
                    SetErrorAnswer(CErrors.GENERAL, "Illegal module motor positioning command");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }

                m_sModulMotorName = keyValue[0].ToUpper();
                Int32 iMoveValue = Convert.ToInt32(keyValue[1]);
                // The target is the current position plus the offset, e.g. 1000 and "X=-200" give
                // 800, and this target must lie in the motor's range.
                Int32 iAbsValue = m_Moduls[m_iModulMotorNumber].GetMotor(m_sModulMotorName).Position.Value + iMoveValue;
                if (!m_Moduls[m_iModulMotorNumber].GetMotor(m_sModulMotorName).Position.Range
                         .Exists(iAbsValue))
                {
                    SetErrorAnswer(CErrors.GENERAL, "Module motor position out of range");
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    return;
                }
            }

            // global max step calculation
            Int32 iBusyTime = 0;

            // initialize parameter dictionary for motor thread
            Dictionary<String, Int32> paramDictionary = new Dictionary<String, Int32>();

            // The second pass recomputes the same targets as absolute values, which lets the
            // absolute-move worker apply them unchanged. Add again throws if a motor is named
            // twice.
            for (Int32 i = 1; i < arrParam.Length; i++)
            {
                String[] keyValue = arrParam[i].Split(new char[] { '=' });

                if (keyValue.Length != 1)
                {
                    Int32 iMoveValue = Convert.ToInt32(keyValue[1]);
                    Int32 iValue = m_Moduls[m_iModulMotorNumber].GetMotor(keyValue[0].ToUpper()).Position.Value +
                                   iMoveValue;
                    paramDictionary.Add(keyValue[0].ToUpper(), iValue);

                    // simulate the duration of the move with a settle down time of 300 ms +
                    // RPS 10000
                    // => max 10000 steps each second
                    // 1 Step = 100 us
                    // 10 Steps = 1 ms
                    // 100 Steps = 10 ms
                    ModuleSim.Motor motor = m_Moduls[m_iModulMotorNumber].GetMotor(keyValue[0].ToUpper());
                    // The target was derived from the current position, so this travel equals the
                    // size of the offset, e.g. 200 steps for -200.
                    Int32 ix = Math.Abs(motor.Position.Value - iValue);
                    if (ix > iBusyTime)
                    {
                        iBusyTime = ix;
                    }
                }
            }

            // Unlike the absolute moves, no 300 settle time is added here, so 200 steps give a
            // busy time of 20.
            SetBusyTime(iBusyTime / 10);
            SetAnswer(StatusAsString());

            // start async execution including the simulation of the motor move
            m_threadProcessing = new Thread(new ParameterizedThreadStart(ProcessingCommandMoveAbsolute));
            // Only the thread name differs from the absolute move; the worker method is the same.
            m_threadProcessing.Name = "Move Relative Simulation Thread";
            m_threadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            // Start thread with dictionary for the motor axis step counts as parameter
            m_threadProcessing.Start(paramDictionary);
        }

        /// <summary>
        /// Processing instrument commands asynchroniously.
        /// </summary>
        /// <param name="param">Params as command thread.</param>
        private void ProcessingCommandMoveAbsolute(Object param)
        {
            // Runs on its own thread after a move command has answered. It recomputes the
            // remaining travel for module m_iModulMotorNumber as that field reads at this moment,
            // and spins that many loop steps. It then writes every target into its motor and
            // returns the status to StandyBy with a final status answer. Exceptions become error
            // answers, so the status is still reset.
            try
            {
                Int32 iRemainingBusyTime = 0;

                // A null parameter, as sent for CHANGE, skips both the wait and the position
                // writes.
                if (param != null)
                {
                    // get max remaining busy time
                    Dictionary<String, Int32> paramDictionary = (Dictionary<String, Int32>)param;
                    // The travel is measured again from the motors' positions at the moment the
                    // worker runs, taking the largest distance over all axes.
                    foreach (KeyValuePair<String, Int32> keyValue in paramDictionary)
                    {
                        ModuleSim.Motor motor = m_Moduls[m_iModulMotorNumber].GetMotor(keyValue.Key);
                        Int32 ix = Math.Abs(motor.Position.Value - keyValue.Value);
                        if (ix > iRemainingBusyTime)
                        {
                            iRemainingBusyTime = ix;
                        }
                    }

                    // simulate busy time
                    while (iRemainingBusyTime > 0)
                    {
                        // The wait is a counted loop, not a timed sleep: one iteration per step,
                        // yielding with Thread.Sleep(0) whenever the counter hits a multiple of
                        // 300. Example: 1500 steps yield at 1200, 900, 600, 300 and 0.
                        iRemainingBusyTime--;
                        if (iRemainingBusyTime % 300 == 0)
                            Thread.Sleep(0);
                    }
                    // One more yield after the loop, so even a zero-travel move gives up its time
                    // slice once.
                    Thread.Sleep(0);

                    // simulate asynchroniously set new motor axis position
                    foreach (KeyValuePair<string, int> keyValue in paramDictionary)
                    {
                        // Targets are written only after the wait, so position queries return the
                        // old values until then.
                        Int32 iMotorParam = keyValue.Value;
                        ModuleSim.Motor motor = m_Moduls[m_iModulMotorNumber].GetMotor(keyValue.Key);
                        motor.Position.Value = iMotorParam;
                    }
                }

                // Status is set to StandyBy before the final status answer, so that answer reports
                // the finished state.
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetAnswer(StatusAsString());
            }
            catch (ThreadInterruptedException e)
            {
                // Raised if the thread is interrupted while blocked, for example in Thread.Sleep;
                // the message names the method taken from TargetSite.
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + e.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException e)
            {
                // An abort is reported and the status reset, but the runtime rethrows
                // ThreadAbortException when this catch block ends.
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + e.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception e)
            {
                // Any other failure is reported with the method named in TargetSite, and the
                // status still returns to StandyBy.
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + e.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        #region class TimingSetting

        /// <summary>
        /// Reader timing settings.
        /// </summary>
        private class TimingSetting
        {
            /// <summary>
            /// Integration time of measurement photomultiplier
            /// </summary>
            private NumValue m_MeasIntegrationTime;
            /// <summary>
            /// Lag time between "Flash" pulse and switching to photomultipliers.
            /// </summary>
            private NumValue m_LagTime;

            /// <summary>
            /// Time delay between switching to photomultipliers and readout.
            /// </summary>
            private NumValue m_ReadDelayTime;

            /// <summary>
            /// Time duration of xenon flash lamp flash.
            /// </summary>
            private NumValue m_FlashTime;

            /// <summary>
            /// Integration time of dark photomultiplier
            /// </summary>
            private NumValue m_DarkIntegrationTime;

            /// <summary>
            /// Integration time of measurement photomultiplier.
            /// </summary>
            /// <value>Integration time of measurement photomultiplier.</value>
            public NumValue MeasIntegrationTime
            {
                get
                {
                    // No constructor assigns these fields, so every property returns its type's
                    // default value until it is set.
                    return m_MeasIntegrationTime;
                }
                set
                {
                    // Stores the value as given, with no range check.
                    m_MeasIntegrationTime = value;
                }
            }

            /// <summary>
            /// Lag time between "Flash" pulse and switching to photomultipliers.
            /// </summary>
            /// <value>Lag time between "Flash" pulse and switching to photomultipliers.</value>
            public NumValue LagTime
            {
                get
                {
                    return m_LagTime;
                }
                set
                {
                    m_LagTime = value;
                }
            }

            /// <summary>
            /// Time delay between switching to photomultipliers and readout.
            /// </summary>
            /// <value>Time delay between switching to photomultipliers and readout.</value>
            public NumValue ReadDelayTime
            {
                get
                {
                    return m_ReadDelayTime;
                }
                set
                {
                    m_ReadDelayTime = value;
                }
            }

            /// <summary>
            /// Time duration of xenon flash lamp flash.
            /// </summary>
            /// <value>Time duration of xenon flash lamp flash.</value>
            public NumValue FlashTime
            {
                get
                {
                    return m_FlashTime;
                }
                set
                {
                    m_FlashTime = value;
                }
            }

            /// <summary>
            /// Integration time of dark photomultiplier.
            /// </summary>
            /// <value>Integration time of dark photomultiplier.</value>
            public NumValue DarkIntegrationTime
            {
                get
                {
                    return m_DarkIntegrationTime;
                }
                set
                {
                    m_DarkIntegrationTime = value;
                }
            }
        }

        #endregion
    }
}
