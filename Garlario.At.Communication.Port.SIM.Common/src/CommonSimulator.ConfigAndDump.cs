/*
 * Handles the simulator's text commands for configuration, logging and module pass-through, and
 * builds or restores a binary image of the runtime settings. Configuration commands check a
 * "key=value" parameter and overwrite entries in m_ConfigSettings, m_MirrorLimits or m_Filters,
 * then send the standard status poll. An upload spans several calls. A dump command records the
 * memory name in m_sDumpMemory, allocates m_arrRuntimeDumpMemory and sets m_eReceiveMode to
 * DUMP_STREAM. A valid block header then switches the command mode to Binary, and
 * HandleBinaryCommand routes the data block by receive mode. Outgoing dumps come from
 * GetRuntimeDump and are sent in chunks of at most 128 bytes, each behind a "size,BIN:" header.
 */
using log4net;
using System;
using System.IO.Ports;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.FileManagement;
using Garlario.At.Communication.Port.SIM.Common.Properties;
using Microsoft.VisualBasic;
using Garlario.At.DocumentManagement;

namespace Garlario.At.Communication.Port.SIM.Common
{
    public abstract partial class CommonSimulator : ISimulator
    {
        #region methods

        /// <summary>
        /// Processes the CONFIG command.
        /// </summary>
        protected virtual void ProcessCommandConfig(object param)
        {
            // Parses the CONFIG parameters. The first parameter names the settings group and picks
            // the branch below, and most branches read a "key=value" pair from the second. Keys in
            // m_ConfigSettings join the group and the left-hand side with '-': OFFSET with "X=5"
            // writes "5" to "OFFSET-X". Only keys that already exist can be written, so the
            // dictionary's starting contents decide what is configurable. Branches that end in
            // break reach the final standby call, and every return skips it.
            string[] strParams;
            GetParams(param, out strParams);
            // Between one and six parameters are accepted overall. Individual branches narrow this
            // further: INJECTOR needs exactly two, and the MI wavelength form needs five.
            if (strParams.Length < 1 || strParams.Length > 6)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong number of parameters.");
                return;
            }

            // Group names are matched exactly and case-sensitively, so "config" or "Offset" fall
            // to the default error.
            switch (strParams[0])
            {
                // polling for configuration completed
                case "CHECK":
                    // CHECK changes no setting and only answers the poll. The poll, repeated by
                    // every successful branch, sets a busy time of 100, answers the status,
                    // switches to standby and answers the status again. The caller therefore
                    // receives two status answers per command.
                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    break;

                case "FUNCTIONS":
                    //setfunctions lines on complete
                    if (strParams[1].CompareTo("CLEAR") == 0)
                    {
                        // Walks FUNCTIONS-0, FUNCTIONS-1 and so on, stopping at the first index
                        // with no key. With keys 0 to 2 present, it blanks three entries and stops
                        // at FUNCTIONS-3. The keys are kept, with empty values, so later writes
                        // and GetFunctions still find them.
                        int i = 0;
                        string strKey = string.Format("{0}-{1}", strParams[0], i);
                        while (m_ConfigSettings.ContainsKey(strKey))
                        {
                            m_ConfigSettings[strKey] = "";
                            i++;
                            strKey = string.Format("{0}-{1}", strParams[0], i);
                        }
                    }
                    else //check format and keys + store new configuration setting
                    {
                        // Splitting on '=' must give exactly two parts. "2=ABC" is accepted, while
                        // "2" or "2=A=B" is rejected as a missing right-hand value.
                        string[] keyVal = strParams[1].Split('=');
                        if (keyVal.Length != 2)
                        {
                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                            return;
                        }
                        // The target key must already exist. "2=ABC" writes to FUNCTIONS-2 only if
                        // that entry was set up beforehand; otherwise the command fails and
                        // nothing changes.
                        if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keyVal[0]))
                        {
                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                            return;
                        }
                        m_ConfigSettings[strParams[0] + "-" + keyVal[0]] = keyVal[1];

                    }
                    #region Polling
                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion

                    break;
                case "OFFSET":
                    #region offset
                    // OFFSET follows the FUNCTIONS pattern without the CLEAR form. It checks the
                    // pair, requires an existing OFFSET- key and overwrites that key's value.
                    string[] keyValOff = strParams[1].Split('=');
                    if (keyValOff.Length != 2)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                        return;
                    }
                    if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keyValOff[0]))
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                        return;
                    }
                    m_ConfigSettings[strParams[0] + "-" + keyValOff[0]] = keyValOff[1];

                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion
                    break;
                case "MODULE":
                    #region module
                    // MODULE adds a value check to the same pattern, and the key must already
                    // exist under the MODULE- prefix.
                    string[] keyMod = strParams[1].Split('=');
                    if (keyMod.Length != 2)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                        return;
                    }
                    if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keyMod[0]))
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                        return;
                    }
                    // The value is compared case-insensitively with ENABLE and DISABLE but stored
                    // exactly as sent, so "X=enable" stores "enable" under MODULE-X.
                    if (keyMod[1].ToUpper().CompareTo("ENABLE") != 0 && keyMod[1].ToUpper().CompareTo("DISABLE") != 0)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong rvalue in parameter 1.");
                        return;
                    }
                    m_ConfigSettings[strParams[0] + "-" + keyMod[0]] = keyMod[1];

                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion
                    break;
                case "GLOBALS":
                    #region global
                    // GLOBALS uses the same check-and-overwrite steps with the GLOBALS- prefix and
                    // accepts any value text.
                    string[] keyValGlob = strParams[1].Split('=');
                    if (keyValGlob.Length != 2)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                        return;
                    }
                    if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keyValGlob[0]))
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                        return;
                    }
                    m_ConfigSettings[strParams[0] + "-" + keyValGlob[0]] = keyValGlob[1];

                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion
                    break;
                case "INJECTOR":
                    #region injector
                    // INJECTOR is the only group here that demands exactly two parameters.
                    if (strParams.Length != 2)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong number of parameters.");
                        return;
                    }
                    // The part before the first '=' forms the key INJECTOR-<name>. The part after
                    // it becomes the stored value.
                    string[] keyValue = strParams[1].Split('=');
                    string fullKey = strParams[0] + "-" + keyValue[0];
                    if (!m_ConfigSettings.ContainsKey(fullKey))
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                        return;
                    }
                    m_ConfigSettings[fullKey] = keyValue[1];
                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion
                    break;
                case "FILTER":
                case "FIL":
                    #region filters
                    // WRITE with LUM, EX or EM as the third parameter is a save request. Any other
                    // second parameter, including WRITE with a different third word, goes to the
                    // field-setting branch below, where a bare "WRITE" fails the '=' check.
                    if (strParams[1] == "WRITE" && (strParams[2] == "LUM" || strParams[2] == "EX" || strParams[2] == "EM"))
                    {
                            #region writing
                            switch (strParams[2])
                            {
                                case "LUM":
                                    // LUM writes nothing; only the poll answers are sent.
                                    SetBusyTime(100);
                                    SetAnswer(StatusAsString());
                                    SetStatus(InstrumentStatus.Status.StandyBy);
                                    SetAnswer(StatusAsString());
                                    return;
                                case "EX":
                                case "EM":
                                    #region filterfile
                                    // EX and EM open a modal save dialog that defaults to .xml
                                    // files in the folder returned by GetConfigFilterFilePath.
                                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                                    saveFileDialog1.AddExtension = true;
                                    saveFileDialog1.CheckPathExists = true;
                                    saveFileDialog1.DefaultExt = ".xml";
                                    saveFileDialog1.Filter = "Filter Files|*.xml";
                                    string strFileName = "NewFilter1.xml";
                                    string strInitPath = GetConfigFilterFilePath();

                                    // Finds the first unused default name by replacing the current
                                    // number with the next one. If NewFilter1.xml exists, the name
                                    // becomes NewFilter2.xml, then NewFilter3.xml, until no file
                                    // of that name is in the folder. After nine, "9" becomes "10",
                                    // and from then on the whole two-digit number is replaced.
                                    int incr = 1;
                                    while (File.Exists(System.IO.Path.Combine(strInitPath, strFileName)))
                                    {
                                        int i = incr;
                                        incr++;
                                        strFileName = strFileName.Replace(i.ToString(), incr.ToString());
                                    }
                                    saveFileDialog1.FileName = strFileName;
                                    saveFileDialog1.InitialDirectory = strInitPath;
                                    saveFileDialog1.OverwritePrompt = true;
                                    saveFileDialog1.RestoreDirectory = true;
                                    // The dialog title is the only thing that differs between EX
                                    // and EM before saving.
                                    if (strParams[2].Equals("EX"))
                                    {
                                        saveFileDialog1.Title = Resources.CaptionExFilterSaveDialog;
                                    }
                                    else
                                    {
                                        saveFileDialog1.Title = Resources.CaptionEmFilterSaveDialog;
                                    }
                                    saveFileDialog1.ValidateNames = true;
                                    // Only a confirmed dialog stores a filter. The chosen path is
                                    // reduced to the file name without ".xml" (a chosen Ex1.xml
                                    // gives Ex1) and kept in m_sFiltername, and then
                                    // SaveFilterToFile is called with the filter type EX or EM. A
                                    // cancelled dialog still sends the poll answers.
                                    if (DialogResult.OK == saveFileDialog1.ShowDialog())
                                    {
                                        m_sFiltername = saveFileDialog1.FileName;
                                        m_sFiltername = Path.GetFileName(m_sFiltername);
                                        m_sFiltername = m_sFiltername.Replace(".xml", "");
                                        SaveFilterToFile(strParams[2]);
                                    }
                                    #endregion
                                    #region polling
                                    SetBusyTime(100);
                                    SetAnswer(StatusAsString());
                                    SetStatus(InstrumentStatus.Status.StandyBy);
                                    SetAnswer(StatusAsString());
                                    #endregion
                                    // Both write forms return, so they do not reach the final
                                    // standby call at the end of the method.
                                    return;
                            }
                            #endregion
                    }
                    else
                    {
                            #region USF parameters
                            // The field-setting form is "key=value", with the key split on '.'.
                            // The token count picks the target: MI.<index>.<name> edits mirror
                            // limits, two tokens address a config entry, and three other tokens
                            // address one field of an entry in m_Filters.
                            string[] keyVal = strParams[1].Split('=');
                            if (keyVal.Length != 2)
                            {
                                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                                return;
                            }
                            string[] keys = keyVal[0].Split('.');
                            if (keys[0].Equals("MI"))
                            {
                                #region User specific MI
                                // MI keys need exactly three tokens, such as MI.1.BEAM.
                                if (keys.Length != 3)
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                                    return;
                                }

                                int iIndex;
                                // The middle token is the limit set index. It must parse as an
                                // integer and may only be 0 or 1.
                                if (!int.TryParse(keys[1], out iIndex))
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter value");
                                    return;
                                }
                                if (iIndex < 0 || iIndex > 1)
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter value");
                                    return;
                                }

                                // The name token is mapped through GetMirrorTypeKey to the key
                                // used in m_MirrorLimits. An empty result rejects the name, and a
                                // missing entry means the current measurement mode has no such
                                // limit.
                                string strMirrorName = GetMirrorTypeKey(keys[2]);
                                if (string.IsNullOrEmpty(strMirrorName))
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter name");
                                    return;
                                }

                                StringValue mirrorValue;
                                if (!m_MirrorLimits.TryGetValue(strMirrorName, out mirrorValue))
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Not allowed in the used measurement mode.");
                                    return;
                                }

                                // The length of the Range list must match the expected layout. The
                                // type entry and BEAM need 9 elements and take one value at index
                                // iIndex + 1: Range[1] for set 0, Range[2] for set 1.
                                switch (keys[2])
                                {
                                    case SUPPORTED_PARAMETER_TYPE:
                                        if (mirrorValue.Range.Count != 9)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Not allowed in the used measurement mode.");
                                            return;
                                        }
                                        else
                                        {
                                            mirrorValue.Range[iIndex + 1] = keyVal[1];
                                        }
                                        break;
                                    case "BEAM":
                                        if (mirrorValue.Range.Count != 9)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Not allowed in the used measurement mode.");
                                            return;
                                        }
                                        else
                                        {
                                            mirrorValue.Range[iIndex + 1] = keyVal[1];
                                        }

                                        break;
                                    // The wavelength entry holds two blocks of four values in 8
                                    // elements. The value from the pair plus parameters 2 to 4
                                    // form one block, which is why five parameters are required in
                                    // total.
                                    case "WAVELENGTH":
                                        if (mirrorValue.Range.Count != 8)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Not allowed in the used measurement mode.");
                                            return;
                                        }
                                        else
                                        {
                                            if (strParams.Length != 5)
                                            {
                                                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong number of parameters.");
                                                return;
                                            }

                                            // Set 0 fills Range[0] to Range[3], and set 1 fills
                                            // Range[4] to Range[7]. For example, MI.1.WAVELENGTH=a
                                            // with parameters b, c and d writes a, b, c and d to
                                            // indices 4, 5, 6 and 7.
                                            string[] values = new string[4] { keyVal[1], strParams[2], strParams[3], strParams[4] };
                                            for (int i = iIndex * 4; i < (iIndex + 1) * 4; i++)
                                            {
                                                mirrorValue.Range[i] = values[i - iIndex * 4];
                                            }
                                        }
                                        break;
                                    default:
                                        // This default is reached only by a name that
                                        // GetMirrorTypeKey maps to an existing limit but that none
                                        // of the three cases handles.
                                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter name");
                                        return;
                                }

                                SetBusyTime(100);
                                SetAnswer(StatusAsString());
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                SetAnswer(StatusAsString());
                                #endregion
                            }
                            else if (keys.Length == 2)
                            {
                                // Two tokens form the key <group>-<first>-<second>, where the
                                // group is the first parameter as sent. FILTER and FIL therefore
                                // address separate keys: "A.B=1" sent under FIL writes FIL-A-B.
                                if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keys[0] + "-" + keys[1]))
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                                    return;
                                }
                                m_ConfigSettings[strParams[0] + "-" + keys[0] + "-" + keys[1]] = keyVal[1];

                                SetBusyTime(100);
                                SetAnswer(StatusAsString());
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                SetAnswer(StatusAsString());
                                return;
                            }
                            else
                            {
                                // Any key that is not MI and does not have two tokens must have
                                // exactly three; one token or four or more are rejected here.
                                if (keys.Length != 3)
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing lvalue token.");
                                    return;
                                }
                                // The first two tokens, rejoined with '.', name the filter in
                                // m_Filters, and the third names the field. For example,
                                // "A.1.NAME=Blue" renames the filter stored under "A.1".
                                string key = keys[0] + "." + keys[1];
                                Filter f;
                                if (!m_Filters.TryGetValue(key, out f))
                                {
                                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Filter " + key + " not found");
                                    return;
                                }

                                switch (keys[2])
                                {
                                    case "NAME":
                                        // Each field assignment sits in its own try block, so a
                                        // conversion or setter exception becomes a parameter-value
                                        // error answer and does not propagate. On success, the
                                        // poll answers are sent. Either way, the case ends in
                                        // break and reaches the final standby call.
                                        try
                                        {
                                            f.Name = keyVal[1];

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Name error.");
                                        }

                                        break;
                                    case "WAVELENGTH":
                                        try
                                        {

                                            // WAVELENGTH and BANDWIDTH replace the list's contents
                                            // with a single NumRange parsed from the value, so
                                            // earlier ranges are dropped. A value NumRange cannot
                                            // parse is answered as out of range.
                                            f.Wavelength.Clear();
                                            f.Wavelength.Add(new NumRange(keyVal[1]));

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wavelength out of range error.");
                                        }
                                        break;
                                    case "BANDWIDTH":
                                        try
                                        {
                                            f.Bandwidth.Clear();
                                            f.Bandwidth.Add(new NumRange(keyVal[1]));

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Bandwidth out of range error.");
                                        }
                                        break;
                                    case "ATTENUATION":
                                        try
                                        {
                                            // Convert.ToInt16 throws on text that is not a number
                                            // or lies outside -32768 to 32767, and the catch turns
                                            // that into the attenuation error.
                                            f.Attenuation = Convert.ToInt16(keyVal[1]);

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Attenuation out of range error.");
                                        }
                                        break;
                                    case "MAXREADS":
                                        try
                                        {
                                            // MAXREADS and MAXDATE are parsed as 32-bit integers
                                            // and stored through their Value properties.
                                            // Non-numeric text or a value outside the Int32 range
                                            // ends in the catch.
                                            f.MaxReads.Value = Convert.ToInt32(keyVal[1]);

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "MaxReads out of range error.");
                                        }
                                        break;
                                    case "MAXDATE":
                                        try
                                        {
                                            f.MaxDate.Value = Convert.ToInt32(keyVal[1]);

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "MaxDate out of range error.");
                                        }
                                        break;
                                    case "USAGE":
                                        try
                                        {
                                            // USAGE, ORDERNUMBER and BATCHNUMBER are stored in
                                            // upper case, so "abc" is kept as "ABC".
                                            f.Usage.Value = keyVal[1].ToUpper();

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Usage out of range error.");
                                        }
                                        break;
                                    case "ORDERNUMBER":
                                        try
                                        {
                                            f.OrderNumber = keyVal[1].ToUpper();

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "OrderNumber out of range error.");
                                        }
                                        break;
                                    case "BATCHNUMBER":
                                        try
                                        {
                                            f.BatchNumber = keyVal[1].ToUpper();

                                            SetBusyTime(100);
                                            SetAnswer(StatusAsString());
                                            SetStatus(InstrumentStatus.Status.StandyBy);
                                            SetAnswer(StatusAsString());
                                        }
                                        catch (Exception)
                                        {
                                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "BatchNumber out of range error.");
                                        }
                                        break;
                                    // DESCRIPTION is accepted without changing the filter or
                                    // sending any answer; only the final standby call follows.
                                    case "DESCRIPTION":
                                        break;
                                    // Unknown field names answer an error but still break, so
                                    // unlike the earlier error paths they reach the final standby
                                    // call.
                                    default:
                                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Unknown field name.");
                                        break;
                                }
                            }
                            #endregion
                    }
                    #endregion
                    break;
                case "CONST":
                    //set of a single or subtree value on complete
                    string[] keyValConst = strParams[1].Split('=');
                    // CONST and SENSOR use the same check-and-overwrite steps as OFFSET, with the
                    // CONST- and SENSOR- prefixes.
                    if (keyValConst.Length != 2)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                        return;
                    }
                    if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keyValConst[0]))
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                        return;
                    }
                    m_ConfigSettings[strParams[0] + "-" + keyValConst[0]] = keyValConst[1];

                    #region polling
                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion
                    break;
                case "SENSOR":
                    string[] keyValSensor = strParams[1].Split('=');
                    if (keyValSensor.Length != 2)
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Missing rvalue in parameter 1.");
                        return;
                    }
                    if (!m_ConfigSettings.ContainsKey(strParams[0] + "-" + keyValSensor[0]))
                    {
                        SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong lvalue in parameter 1.");
                        return;
                    }
                    m_ConfigSettings[strParams[0] + "-" + keyValSensor[0]] = keyValSensor[1];

                    #region polling
                    SetBusyTime(100);
                    SetAnswer(StatusAsString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                    #endregion
                    break;
                case "PROGRAM":
                    // PROGRAM stores nothing. ICONTROL or EXCEL, in any letter case, is
                    // acknowledged with "+", and the method then switches to standby without the
                    // poll answers.
                    switch (strParams[1].ToUpper())
                    {
                        case "ICONTROL":
                        case "EXCEL":
                            SetAnswer("+");
                            break;
                        default:
                            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter 2.");
                            return;
                    }
                    break;
                default:
                    // An unknown group answers an error and returns, so the status is left as it
                    // was.
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter 1.");
                    return;
            }
            // Reached by every branch that ends in break, including the field errors caught above;
            // every branch that returns skips it.
            SetStatus(InstrumentStatus.Status.StandyBy);
        }
        /// <summary>
        /// Accepts exactly one parameter, ON or OFF (case-sensitive), and answers OK for both
        /// without changing any state; anything else is answered as a wrong value.
        /// </summary>
        private void ProcessCommandLogging(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);

            // number of parameters ok
            if (strParams.Length != 1)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong number of parameters.");
                return;
            }

            if (strParams[0] == "ON")
            {
                SetOkAnswer();
                return;
            }
            if (strParams[0] == "OFF")
            {
                SetOkAnswer();
                return;
            }

            SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong value.");
        }

        /// <summary>
        /// Joins the first three function lines in order: "AB", "" and "C" give "ABC". It relies on
        /// FUNCTIONS-0 to FUNCTIONS-2 existing in m_ConfigSettings, which the CLEAR form keeps by
        /// blanking the values rather than removing the keys.
        /// </summary>
        protected string GetFunctions()
        {
            return m_ConfigSettings["FUNCTIONS-0"] + m_ConfigSettings["FUNCTIONS-1"] + m_ConfigSettings["FUNCTIONS-2"];
        }

        /// <summary>
        /// Resolves a configuration folder through a FileHandling built from the application's
        /// product name and version, and returns its ConfigFileFolderUser.
        /// </summary>
        private string GetConfigFilePath()
        {
            string sProductName = Application.ProductName;
            string sProductVersion = Application.ProductVersion;

            // When the product name has more than two dot-separated parts, the first two parts of
            // the name replace the version: "A.B.C" passes "A.B". Names with two parts or fewer
            // keep ProductVersion.
            string[] parts = sProductName.Split('.');
            if (parts.Length > 2)
            {
                sProductVersion = parts[0] + "." + parts[1];
            }

            FileHandling fh = new FileHandling(sProductName, sProductVersion);
            return fh.ConfigFileFolderUser;
        }

        /// <summary>
        /// Applies the same name and version rule as GetConfigFilePath but returns FileHandling's
        /// ConfigFileFolderCommon instead of ConfigFileFolderUser.
        /// </summary>
        private string GetMasterFilePath()
        {
            string sProductName = Application.ProductName;
            string sProductVersion = Application.ProductVersion;
            string[] parts = sProductName.Split('.');
            if (parts.Length > 2)
            {
                sProductVersion = parts[0] + "." + parts[1];
            }
            FileHandling fh = new FileHandling(sProductName, sProductVersion);
            return fh.ConfigFileFolderCommon;
        }

        /// <summary>
        /// Forwards a command to one entry of m_Moduls. The first parameter selects the module
        /// either by number or by a name that FindModuleID resolves, and at least one further
        /// parameter is required.
        /// </summary>
        private void ProcessCommandSibus(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            if (strParams.Length < 2)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_COUNT, "Wrong number of parameters.");
                return;
            }

            int iWho = 0;
            // A numeric selector is used directly as the array index and must lie from 0 to
            // m_Moduls.Length - 1: "1" selects m_Moduls[1]. A non-numeric selector goes through
            // FindModuleID, where a negative result means no match.
            if (Information.IsNumeric(strParams[0]))
            {
                iWho = Convert.ToInt32(strParams[0]);
                if (iWho < 0 || iWho >= m_Moduls.Length)
                {
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Module number out of range");
                    return;
                }
            }
            else
            {
                iWho = FindModuleID(strParams[0]);
                if (iWho < 0)
                {
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Specified module name not valid.");
                    return;
                }
            }

            // An index or name can be valid while its slot holds no module, and that case is
            // reported separately as not available.
            if (m_Moduls[iWho] == null)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Specified module not available.");
                return;
            }

            // The module receives the full parameter array, selector included, and its result
            // string is sent unchanged as the answer. The status is Busy while the call runs and
            // returns to standby after the answer.
            SetStatus(InstrumentStatus.Status.Busy);
            string sResult = m_Moduls[iWho].ProcessCommand(strParams);
            SetAnswer(sResult);
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Process the binary block of data as sent by the binary command
        /// </summary>
        /// <param name="decodedBuffer"></param>        
        protected virtual void HandleBinaryCommand(byte[] decodedBuffer)
        {
            // Routes a decoded binary block to the handler of the transfer started earlier.
            // DUMP_STREAM is set by ProcessCommandRuntimeDump.
            switch (m_eReceiveMode)
            {
                case ReceiveMode.MEMORY_STREAM:
                    ProcessBinaryMemory(decodedBuffer);
                    break;
                case ReceiveMode.DOWNLOAD_STREAM:
                    ProcessBinaryDataDownload(decodedBuffer);
                    break;
                case ReceiveMode.DUMP_STREAM:
                    ProcessBinaryDataDump(decodedBuffer);
                    break;
                default:
                    // In any other receive mode, the block is dropped and the command mode goes
                    // back to Text.
                    m_CommandMode = CommandMode.Text;
                    break;
            }
        }

        /// <summary>
        /// Needs exactly two parameters, a memory name and a query. Only RUNTIME is recognised,
        /// case-insensitively, and the query is passed on alone.
        /// </summary>
        private void ProcessCommandDumpRange(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            if (strParams.Length != 2)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong or missing parameters");
                return;
            }
            switch (strParams[0].ToUpper())
            {
                case "RUNTIME":
                    // Copies every parameter after the memory name into a new array, so RUNTIME,
                    // SIZE becomes just SIZE.
                    string[] strParamsRt = new string[strParams.Length - 1];
                    for (int i = 1; i < strParams.Length; i++)
                    {
                        strParamsRt[i - 1] = strParams[i];
                    }
                    ProcessCommandRuntimeDumpRange(strParamsRt);
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter [1]");
                    break;
            }
        }

        /// <summary>
        /// Needs exactly one parameter, the memory name, so the array built for RUNTIME is always
        /// empty; ProcessCommandRuntimeDumpRequest does not read it anyway.
        /// </summary>
        private void ProcessCommandDumpRequest(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            if (strParams.Length != 1)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong or missing parameters");
                return;
            }
            switch (strParams[0].ToUpper())
            {
                case "RUNTIME":
                    string[] strParamsRt = new string[strParams.Length - 1];
                    for (int i = 1; i < strParams.Length; i++)
                    {
                        strParamsRt[i - 1] = strParams[i];
                    }
                    ProcessCommandRuntimeDumpRequest(strParamsRt);
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter [1]");
                    break;
            }
        }

        /// <summary>
        /// Starts an upload into simulator memory. The first parameter names the memory and the
        /// second gives the byte count, which is passed on alone.
        /// </summary>
        private void ProcessCommandDump(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            if (strParams.Length != 2)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong or missing parameters");
                return;
            }
            switch (strParams[0].ToUpper())
            {
                case "RUNTIME":
                    string[] strParamsRt = new string[strParams.Length - 1];
                    for (int i = 1; i < strParams.Length; i++)
                    {
                        strParamsRt[i - 1] = strParams[i];
                    }
                    // Records the memory name in upper case for the later header and data
                    // handlers, which both switch on m_sDumpMemory and answer "Wrong parameter
                    // [1]" when it does not hold RUNTIME.
                    m_sDumpMemory = strParams[0].ToUpper();
                    ProcessCommandRuntimeDump(strParamsRt);
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter [1]");
                    break;
            }
        }

        /// <summary>
        /// Checks a binary block header against the memory named by the last dump command and hands
        /// it to the RUNTIME header check.
        /// </summary>
        private void ProcessBinaryHeaderDump(object param)
        {
            switch (m_sDumpMemory)
            {
                case "RUNTIME":
                    ProcessBinaryHeaderRuntimeDump(param);
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter [1]");
                    break;
            }
        }

        /// <summary>
        /// Delivers a data block from HandleBinaryCommand to the RUNTIME data handler, chosen by
        /// the same m_sDumpMemory value as the header.
        /// </summary>
        private void ProcessBinaryDataDump(byte[] decodedBuffer)
        {
            switch (m_sDumpMemory)
            {
                case "RUNTIME":
                    ProcessBinaryDataRuntimeDump(decodedBuffer);
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Wrong parameter [1]");
                    break;
            }
        }

        /// <summary>
        /// Answers queries made before a runtime dump transfer. SIZE builds a fresh dump, keeps it
        /// in m_arrRuntimeDumpMemory and answers "length,blocksize": a 40-byte dump with a block
        /// size of 64 answers "40,64". TIMEOUT answers the fixed text 500.
        /// </summary>
        private void ProcessCommandRuntimeDumpRange(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            string answer;
            switch (strParams[0].ToUpper())
            {
                case "SIZE":
                    {
                        // send answer as length, blocksize  
                        m_arrRuntimeDumpMemory = GetRuntimeDump();
                        answer = string.Format("{0},{1}", m_arrRuntimeDumpMemory.Length, m_iRuntimeDumpBlocksize);
                        SetAnswer(answer);
                        break;
                    }
                case "TIMEOUT":
                    SetAnswer("500");
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Illegal command parameter[0].");
                    break;
            }
        }

        /// <summary>
        /// Creates a dump of the runtime settings of the current read mode
        /// </summary>
        /// <returns>Memory Contains the dumped image of the output</returns>
        private byte[] GetRuntimeDump()
        {
            // Serializes the runtime settings for m_eReadMode with a BinaryWriter, starting with a
            // mode-specific identifier string and the emission colour count. SetRuntimeDump reads
            // the same fields in the same order and with the same types, so the two methods must
            // change together. Modes other than LUM, FI, FP and ABS return null.
            int iNoOfEmissionColors;
            MemoryStream ms;
            BinaryWriter w;
            switch (m_eReadMode)
            {
                case READMODE.LUM:
                    iNoOfEmissionColors = GetNumberOfEmissionColors();

                    ms = new MemoryStream();
                    w = new BinaryWriter(ms);

                    // BinaryWriter writes strings with a length prefix, which
                    // BinaryReader.ReadString reads back whole. The identifier lets the reader
                    // reject a dump made in another read mode.
                    w.Write(LUMI_RUNTIMEDUMPID);
                    w.Write(iNoOfEmissionColors);

                    // The loop runs from 0 to the count inclusive, so a count of 2 writes three
                    // entries. The reader uses the same inclusive bound.
                    for (int iColorIndex = 0; iColorIndex <= iNoOfEmissionColors; iColorIndex++)
                    {
                        // An empty slot in m_EmissionSettings is written as a single false flag
                        // with no data. A filled slot writes the wavelength text, bandwidth,
                        // attenuation, usage, integration time and read delay, which the reader
                        // reads as string, Int32, Int32, string, Int32 and Int32.
                        bool bEntry = m_EmissionSettings[iColorIndex] != null;
                        w.Write(bEntry);
                        if (bEntry)
                        {
                            w.Write(m_EmissionSettings[iColorIndex].Wavelength.ToString());
                            w.Write(m_EmissionSettings[iColorIndex].Bandwidth);
                            w.Write(m_EmissionSettings[iColorIndex].Attenuation);
                            w.Write(m_EmissionSettings[iColorIndex].Usage);
                            w.Write(m_iIntegrationTime[iColorIndex]);
                            w.Write(m_iReadDelay[iColorIndex]);
                        }
                    }
                    return ms.ToArray();
                case READMODE.FI:
                case READMODE.FP:
                    iNoOfEmissionColors = GetNumberOfEmissionColors();

                    ms = new MemoryStream();
                    w = new BinaryWriter(ms);

                    // FI and FP share one identifier and, like ABS, write only the identifier and
                    // count, with no per-colour settings.
                    w.Write(FLUO_RUNTIMEDUMPID);
                    w.Write(iNoOfEmissionColors);
                    return ms.ToArray();
                case READMODE.ABS:
                    iNoOfEmissionColors = GetNumberOfEmissionColors();

                    ms = new MemoryStream();
                    w = new BinaryWriter(ms);

                    w.Write(ABS_RUNTIMEDUMPID);
                    w.Write(iNoOfEmissionColors);

                    return ms.ToArray();
                default:
                    return null;
            }

        }

        /// <summary>
        /// Restores the runtime settings of the current read mode from a dump
        /// </summary>
        private bool SetRuntimeDump(byte[] dumpMem)
        {
            // Rebuilds the runtime settings from a dump in the layout GetRuntimeDump writes and
            // returns whether it succeeded. For LUM, the excitation, emission and timing settings
            // are initialised first, so a colour whose flag is false keeps its initialised value.
            // That initialisation also stands when the identifier or count check then returns
            // false.
            MemoryStream ms;
            BinaryReader br;
            int iCntColors;
            bool bEntry;
            switch (m_eReadMode)
            {
                case READMODE.LUM:
                    InitializeExcitation();
                    InitializeEmission();
                    InitializeTiming();
                    ms = new MemoryStream(dumpMem);
                    br = new BinaryReader(ms);
                    //Identification
                    if (br.ReadString().CompareTo(LUMI_RUNTIMEDUMPID) != 0)
                    {
                        return false;
                    }

                    iCntColors = br.ReadInt32();
                    // The loop runs to iCntColors inclusive, so the count must be smaller than the
                    // length of each of the three arrays; arrays of length 4 accept counts 0 to 3.
                    if (iCntColors >= m_EmissionSettings.Length || iCntColors >= m_iIntegrationTime.Length || iCntColors >= m_iReadDelay.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i <= iCntColors; i++)
                    {
                        bEntry = br.ReadBoolean();
                        if (bEntry)
                        {
                            // The wavelength text is parsed back into a NumRange. Its Min, Max and
                            // Step, together with the bandwidth, attenuation and usage, build a
                            // new FilterSettings for slot i.
                            NumRange wavelength = new NumRange(br.ReadString());
                            int bandwidth = br.ReadInt32();
                            int attenuation = br.ReadInt32();
                            string usage = br.ReadString();
                            m_EmissionSettings[i] = new FilterSettings(wavelength.Min, wavelength.Max, wavelength.Step, bandwidth, attenuation, usage);
                            m_iIntegrationTime[i] = br.ReadInt32();
                            m_iReadDelay[i] = br.ReadInt32();
                        }

                    }
                    return true;
                case READMODE.FI:
                case READMODE.FP:
                    ms = new MemoryStream(dumpMem);
                    br = new BinaryReader(ms);
                    //Identification
                    if (br.ReadString().CompareTo(FLUO_RUNTIMEDUMPID) != 0)
                    {
                        return false;
                    }

                    // FI, FP and ABS dumps carry only the identifier and count. The count is read
                    // but not applied, and no settings change.
                    iCntColors = br.ReadInt32();
                    return true;
                case READMODE.ABS:
                    ms = new MemoryStream(dumpMem);
                    br = new BinaryReader(ms);
                    //Identification
                    if (br.ReadString().CompareTo(ABS_RUNTIMEDUMPID) != 0)
                    {
                        return false;
                    }

                    iCntColors = br.ReadInt32();
                    return true;
                default:
                    return false;
            }

        }

        /// <summary>
        /// Sends a freshly built runtime dump in blocks of at most 128 bytes. The first text answer
        /// starts with the total length, and each block is announced by "size,BIN:" and followed by
        /// its bytes. For example, 300 bytes go out as "300,128,BIN:", 128 bytes, "128,BIN:", 128
        /// bytes, "44,BIN:", 44 bytes. A standby status answer ends the transfer.
        /// </summary>
        private void ProcessCommandRuntimeDumpRequest(object param)
        {
            m_arrRuntimeDumpMemory = GetRuntimeDump();
            string strAnswer = string.Format("{0},", m_arrRuntimeDumpMemory.Length);
            int iIncr = 128;
            int iSize = m_arrRuntimeDumpMemory.Length;
            for (int i = 0; i < iSize; i += iIncr)
            {
                // Shrinks the block to the bytes that remain. This happens only on the last pass,
                // since i then reaches iSize.
                if (i + iIncr > iSize)
                {
                    iIncr = iSize - i;
                }
                strAnswer += string.Format("{0},BIN:", iIncr);
                SetAnswer(strAnswer);
                byte[] arrDumpMem = new byte[iIncr];
                Buffer.BlockCopy(m_arrRuntimeDumpMemory, i, arrDumpMem, 0, iIncr);
                SetAnswer(arrDumpMem);
                // Clearing the text means only the first header carries the total length.
                strAnswer = "";
            }

            SetStatus(InstrumentStatus.Status.StandyBy);
            SetAnswer(StatusAsString());
        }

        /// <summary>
        /// Prepares to receive an uploaded dump of the given length. It resets m_iDumpCounter and
        /// allocates m_arrRuntimeDumpMemory of exactly that size. It then marks the simulator Busy
        /// and sets the receive mode to DUMP_STREAM, so later binary blocks reach
        /// ProcessBinaryDataDump. A length of zero is accepted and gives an empty buffer; a
        /// negative length is refused before anything is allocated.
        /// </summary>
        private void ProcessCommandRuntimeDump(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            if (strParams.Length < 1)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Missing parameters");
                return;
            }
            m_iDumpCounter = 0;
            m_iDumpLength = Convert.ToInt32(strParams[0]);
            if (m_iDumpLength < 0)
            {
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Illegal dump data length.");
                return;
            }
            // start receiving of a binary dump object
            m_arrRuntimeDumpMemory = new byte[m_iDumpLength];
            SetStatus(InstrumentStatus.Status.Busy);
            m_eReceiveMode = ReceiveMode.DUMP_STREAM;
            // The busy counter starts at 0, matching the reset m_iDumpCounter; each accepted block
            // header later reports m_iDumpCounter through the same counter.
            SetBusyCounter(0);
            SetAnswer(StatusAsString());
            return;
        }

        /// <summary>
        /// Checks the "length,BIN:" header in front of each uploaded block, for example "64,BIN:".
        /// Too few fields, an oversized length or a wrong marker each send the receive mode back to
        /// NORMAL, the command mode to Text and the simulator to standby, which abandons the
        /// upload.
        /// </summary>
        private void ProcessBinaryHeaderRuntimeDump(object param)
        {
            string[] strParams;
            GetParams(param, out strParams);
            if (strParams.Length < 2)
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Illegal dump data header format");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }
            m_iDumpDataLength = Convert.ToInt32(strParams[0]);
            int iMaxLen = 0;
            switch (m_sDumpMemory)
            {
                case "RUNTIME":
                    // The largest block allowed for RUNTIME is m_iRuntimeDumpBlocksize, the same
                    // value the SIZE query reports.
                    iMaxLen = m_iRuntimeDumpBlocksize;
                    break;
                default:
                    SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Illegal dump name.");
                    return;
            }

            // A length equal to the block size is still accepted; only larger values are refused.
            if (m_iDumpDataLength > iMaxLen)
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Illegal dump data frame length");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }
            // The marker is compared in upper case, so "bin:" is accepted as well.
            if (strParams[1].ToUpper() != "BIN:")
            {
                m_eReceiveMode = ReceiveMode.NORMAL;
                m_CommandMode = CommandMode.Text;
                SetErrorAnswer((int)ERRORCODES.ER_PARAMETER_VALUE, "Illegal dump binary data header (wrong or BIN: missing)");
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }
            // Only a valid header switches the command mode to Binary, so the following input is
            // handled as binary data. The answer then carries the busy counter set to
            // m_iDumpCounter.
            m_CommandMode = CommandMode.Binary;
            SetBusyCounter(m_iDumpCounter);
            SetAnswer(StatusAsString());
        }
        #endregion
    }
}
