/*
 * Moves simulator configuration both ways between a SimulatorModel and in-memory state, and
 * answers configuration query commands from that state. The Read methods fill the prefixed key
 * dictionary m_ConfigSettings (keys such as "CHECK-name"), the beam and mirror limit maps, the
 * simulator settings and module memory from the model. The Write methods clear the model's lists
 * and rebuild them from that state, so a Read followed by a Write round-trips entries through the
 * "PREFIX-name" key scheme. ProcessCommandConfigRequest validates a category and name, looks the
 * key up in m_ConfigSettings or the filter map, and sets the answer. The lookups find entries only
 * after ReadConfigSettings has filled m_ConfigSettings.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using log4net;
using Garlario.At.Common;
using Garlario.At.Communication.Common;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common;
using Microsoft.Win32;
using Garlario.At.FileManagement;
using Garlario.At.Communication.Port.SIM.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    public abstract partial class CommonSimulator : ISimulator
    {
        #region section read write settings

        /// <summary>
        /// Write Simulator Config Settings to SIM Config
        /// </summary>
        /// <param name="oModel"></param>
        private void WriteConfigSettings(SimulatorModel oModel)
        {
            // Every list is emptied first so that writing more than once does not duplicate
            // entries; the model ends up holding only what the current state contains.
            oModel.Modules.Clear();
            oModel.Offsets.Clear();
            oModel.Checks.Clear();
            oModel.Beams.Clear();
            oModel.Mirrors.Clear();
            oModel.Filters.Clear();
            oModel.Functions.Clear();
            oModel.Globals.Clear();
            oModel.Consts.Clear();
            oModel.Injectors.Clear();
            oModel.Sensors.Clear();

            // Each key is sorted into a model list by its prefix, and the prefix plus dash is
            // stripped to form the item name, so "MODULE-3" becomes a Module named "3". A key that
            // matches none of the prefixes is not written to the model.
            foreach (KeyValuePair<string, string> keyvaluepair in m_ConfigSettings)
            {
                if (keyvaluepair.Key.StartsWith("MODULE"))
                {
                    oModel.Modules.Add(new SimulatorModel.Module(keyvaluepair.Key.Replace("MODULE-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("OFFSET"))
                {
                    oModel.Offsets.Add(new SimulatorModel.Offset(keyvaluepair.Key.Replace("OFFSET-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("CHECK"))
                {
                    oModel.Checks.Add(new SimulatorModel.Check(keyvaluepair.Key.Replace("CHECK-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("BEAM"))
                {
                    oModel.Beams.Add(new SimulatorModel.Beam(keyvaluepair.Key.Replace("BEAM-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("MIRROR"))
                {
                    oModel.Mirrors.Add(new SimulatorModel.Mirror(keyvaluepair.Key.Replace("MIRROR-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("FILTER"))
                {
                    oModel.Filters.Add(new SimulatorModel.Filter(keyvaluepair.Key.Replace("FILTER-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("FUNCTIONS"))
                {
                    // Functions keep only their values; the synthetic index that
                    // ReadConfigSettings put into the key ("FUNCTIONS-0") is dropped, so the list
                    // order follows the enumeration order of m_ConfigSettings.
                    oModel.Functions.Add(keyvaluepair.Value);
                }
                else if (keyvaluepair.Key.StartsWith("GLOBALS"))
                {
                    oModel.Globals.Add(new SimulatorModel.Global(keyvaluepair.Key.Replace("GLOBALS-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("CONST"))
                {
                    oModel.Consts.Add(new SimulatorModel.Const(keyvaluepair.Key.Replace("CONST-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("INJECTOR"))
                {
                    oModel.Injectors.Add(new SimulatorModel.Injector(keyvaluepair.Key.Replace("INJECTOR-", ""), keyvaluepair.Value, ""));
                }
                else if (keyvaluepair.Key.StartsWith("VERSION"))
                {
                    // VERSION is a single value on the model rather than a list entry.
                    oModel.Version = keyvaluepair.Value;
                }
                else if (keyvaluepair.Key.StartsWith("SENSOR"))
                {
                    oModel.Sensors.Add(new SimulatorModel.Sensor(keyvaluepair.Key.Replace("SENSOR-", ""), keyvaluepair.Value, ""));
                }
            }

            // The beams just built from the BEAM- keys are discarded and rebuilt from
            // m_BeamLimits, so each beam's written value is the limit's Range rendered as a string
            // rather than the raw config string.
            oModel.Beams.Clear();
            foreach (KeyValuePair<string, NumValue> keyvaluepair in m_BeamLimits)
            {
                oModel.Beams.Add(new SimulatorModel.Beam(keyvaluepair.Key, keyvaluepair.Value.Range.ToString(), ""));
            }

            // Mirrors are replaced the same way from m_MirrorLimits, using each StringValue's
            // Range as the written value.
            oModel.Mirrors.Clear();
            foreach (KeyValuePair<string, StringValue> keyvaluepair in m_MirrorLimits)
            {
                oModel.Mirrors.Add(new SimulatorModel.Mirror(keyvaluepair.Key, keyvaluepair.Value.Range.ToString(), ""));
            }
            
        }
        /// <summary>
        /// Write Simulator Simulator Settingss to SIM Config
        /// </summary>
        /// <param name="oModel"></param>
        private void WriteSimulatorSettings(SimulatorModel oModel)
        {
            // The model's settings are cleared and refilled in full from m_SimulationSettings, so
            // a setting removed from the dictionary also disappears from the model.
            oModel.SimulatorSettings.Clear();
            this.ReadOnly = false;
            foreach (KeyValuePair<string, string> keyvaluepair in m_SimulationSettings)
            {
                oModel.SimulatorSettings.Add(new SimulatorModel.SimSettings(keyvaluepair.Key, keyvaluepair.Value, ""));
            }
        }

        private void WriteFilterSettings(SimulatorModel oModel)
        {
            // The copy runs only when the definition is a separate list instance: if both
            // references were the same object, clearing the model's list would also empty the
            // source, and the loop would then add nothing.
            if (m_oFilterDefinition != null && !ReferenceEquals(m_oFilterDefinition, oModel.FilterDefinition))
            {
                oModel.FilterDefinition.Clear();
                foreach (FilterItemDef oItem in m_oFilterDefinition)
                {
                    oModel.FilterDefinition.Add(oItem);
                }
            }
            else if (m_oFilterDefinition == null)  //set default
            {   // remove cell ex/em
                // With no definition yet, the default excitation and emission filters are rebuilt
                // and saved into the model. The model's list is then adopted as
                // m_oFilterDefinition, so later calls see the same instance and skip the copy.
                RemoveExEmFilterFromFilterArray();
                WriteDefaultExEmFilterSettings();
                SaveFilterToModel(oModel);
                m_oFilterDefinition = oModel.FilterDefinition;
            }
        }
        
        /// <summary>
        /// Read Filter Settings from SIM Config
        /// </summary>
        private void ReadFilterSettings(SimulatorModel oModel)
        {
        }

        /// <summary>
        /// Read memory from Simulator Configuration
        /// </summary>
        /// <param name="oModel"></param>
        private void ReadModuleMemory(SimulatorModel oModel)
        {
            //Module from SIM-Config
            foreach (SimulatorModel.Memory oItem in oModel.Memorys)
            {
                //check if the module is simulated
                int iIndex = int.Parse(oItem.Name.Replace("Module ", ""));
                // The module index comes from the memory entry's name, for example "Module 2"
                // gives 2; int.Parse throws if the rest of the name is not an integer. Entries for
                // modules whose slot is null are skipped.
                if (m_Moduls[iIndex] != null)
                {
                    // The module's memory is overwritten with the stored value from the
                    // configuration.
                    m_Moduls[iIndex].Memory.SetMemory(oItem.Value);
                    //Show memory if debug is enabled
                    if (m_oLogging.Log.IsDebugEnabled)
                    {
                        // Logging happens only at debug level; the dump covers the whole module
                        // memory, from offset 0 to its full length.
                        string strMessage = string.Format("ConfigurationFile.cs - ReadModuleMemory() - Module: {0}", oItem.Description);
                        // ShowAscii is set on the shared logging object and stays set after this
                        // dump.
                        m_oLogging.ShowAscii = true;
                        m_oLogging.DebugDump(strMessage, m_Moduls[iIndex].Memory, 0, m_Moduls[iIndex].Memory.Length, BinaryDumpType.Dump, 48);
                    }
                }
            }
        }
        
        /// <summary>
        /// Read Config Settings from Simulator Configuration
        /// </summary>
        /// <param name="oModel">Simulator configuration model</param>
        private void ReadConfigSettings(SimulatorModel oModel)
        {
            //Config Settings from SIM-Config
            m_ConfigSettings.Clear();

            // VERSION is added first, right after the clear; each category below is mapped back
            // with the same "PREFIX-name" form that WriteConfigSettings strips, so a Check named
            // "X" becomes "CHECK-X".
            m_ConfigSettings.Add("VERSION", oModel.Version);

            foreach (SimulatorModel.Check oItem in oModel.Checks)
            {
                m_ConfigSettings.Add("CHECK-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Beam oItem in oModel.Beams)
            {
                m_ConfigSettings.Add("BEAM-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Mirror oItem in oModel.Mirrors)
            {
                m_ConfigSettings.Add("MIRROR-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Const oItem in oModel.Consts)
            {
                m_ConfigSettings.Add("CONST-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Filter oItem in oModel.Filters)
            {
                m_ConfigSettings.Add("FILTER-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Global oItem in oModel.Globals)
            {
                m_ConfigSettings.Add("GLOBALS-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Module oItem in oModel.Modules)
            {
                m_ConfigSettings.Add("MODULE-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Offset oItem in oModel.Offsets)
            {
                m_ConfigSettings.Add("OFFSET-" + oItem.Name, oItem.Value);
            }
            foreach (SimulatorModel.Injector oItem in oModel.Injectors)
            {
                m_ConfigSettings.Add("INJECTOR-" + oItem.Name, oItem.Value);
            }
            {
                // Functions are plain strings without names, so they are keyed by position: the
                // first becomes "FUNCTIONS-0", the second "FUNCTIONS-1", and so on. The extra
                // braces only limit the scope of the counter.
                int iFunctionIndex = 0;
                foreach (string Item in oModel.Functions)
                {
                    m_ConfigSettings.Add("FUNCTIONS-" + iFunctionIndex, Item);
                    iFunctionIndex++;
                }
            }
            foreach (SimulatorModel.Sensor oItem in oModel.Sensors)
            {
                m_ConfigSettings.Add("SENSOR-" + oItem.Name, oItem.Value);
            }

            //Beam Limits
            m_BeamLimits.Clear();
            // The beam value string is parsed as a NumRange. Each limit is built from that range's
            // Min together with the raw string, and WriteConfigSettings later reads it back
            // through Range.ToString().
            foreach (SimulatorModel.Beam oItem in oModel.Beams)
            {
                m_BeamLimits.Add(oItem.Name, new NumValue(new NumRange(oItem.Value).Min, oItem.Value));
            }
            //Mirror Limits
            m_MirrorLimits.Clear();
            foreach (SimulatorModel.Mirror oItem in oModel.Mirrors)
            {
                // Mirror limits follow the same pattern with StringRange and StringValue, so BEAM-
                // and MIRROR- keys and their limit maps start from the same model values.
                m_MirrorLimits.Add(oItem.Name, new StringValue(new StringRange(oItem.Value).Min, oItem.Value));
            }
        }

        /// <summary>
        /// Read Simulator Settings from Simulator Configuration
        /// </summary>
        /// <param name="oModel">Simulator configuration model</param>
        private void ReadSimulatorSettings(SimulatorModel oModel)
        {
            // initialize with default and overwrite with SIM-Config settings
            InitializeSimulatorSettings();

            // Defaults are loaded first; a model setting with a known name overwrites its default,
            // and an unknown name is added. Defaults the model does not mention keep their initial
            // values.
            foreach (SimulatorModel.SimSettings oItem in oModel.SimulatorSettings)
            {
                if (m_SimulationSettings.ContainsKey(oItem.Name))
                {
                    m_SimulationSettings[oItem.Name] = oItem.Value;
                }
                else
                {
                    m_SimulationSettings.Add(oItem.Name, oItem.Value);
                }
            }

            // This is the only place in this code that sets the loaded flag, so
            // IsConfigurationLoaded turns true once simulator settings have been read, not when
            // config settings are read.
            m_bConfigurationLoaded = true;
        }
        /// <summary>
        /// status configuartion file
        /// </summary>
        public bool IsConfigurationLoaded
        {
            get { return m_bConfigurationLoaded;}
        }

        #endregion section read write settings
        /// <summary>
        /// Returns the fully qualified name of the master configuration file.
        /// </summary>
        /// <returns>Path of the master configuration file.</returns>
        private string GetMasterFileFQN()
        {
            // The file name is the runtime type name, so a derived class named FooSim gives
            // "FooSim.xml" inside the master file path, not the name of this base class.
            string strPath = GetMasterFilePath();
            string strExtension = ".xml";
            string strFileName = GetType().Name;

            return Path.Combine(strPath, strFileName + strExtension);
         }

        private void InitializeConfig()
        {
            m_ConfigSettings.Clear();
        }

        private void ProcessCommandConfigRange(object param)
        {
            // This command is not served; every call gets a BAD_PARAM error and the status returns
            // to StandyBy.
            SetErrorAnswer(CErrors.BAD_PARAM, "Command not implemented yet.");
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        protected virtual void ProcessCommandConfigRequest(object param)
        {
            // Requests take two or three parameters: a category such as OFFSET or FILTER, a name,
            // and an optional third value that none of the lookups below read.
            string[] ps;
            GetParams(param, out ps);

            // check number of parameters
            if (ps.Length < 2 || ps.Length > 3)
            {
                // A count outside 2..3 returns before the status update at the end is reached.
                SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                return;
            }
            // check paramters and return value
            string[] sTokenInjectionType = null;
            string[] sTokenFilterLValue;
            string strSplitFilter;
            Filter oFilter;
            switch (ps[0])
            {
                case "INJECTOR":
                    // check injection type
                    string s = ps[1];
                    // Empty tokens are dropped, so "A..1" gives ["A", "1"], and a name made only
                    // of dots gives no tokens and an error. The first token later selects the
                    // injection type.
                    sTokenInjectionType = s.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sTokenInjectionType.Length == 0)
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    //check number of parameters
                    if (ps.Length != 2)
                    {
                        // Unlike the other categories, INJECTOR accepts exactly two parameters;
                        // three are rejected here.
                        SetErrorAnswer(CErrors.BAD_PARAM, "Wrong number of parameters.");
                        return;
                    }
                    break;
                #region offset
                case "OFFSET":
                    // For the simple categories the key is the category, a dash and the name, for
                    // example OFFSET with "Z" looks up "OFFSET-Z". Only existence is checked here;
                    // the answer is set after the switch.
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion
                #region module
                case "MODULE":
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion
                #region globals
                case "GLOBALS":
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion global

                #region filter
                case "FILTER":
                    strSplitFilter = ps[1];
                    // This split keeps empty tokens, so "A..B" counts as three. Two tokens read a
                    // raw config entry and three tokens read a field of a Filter object.
                    sTokenFilterLValue = strSplitFilter.Split(new char[] { '.' });
                    if (sTokenFilterLValue.Length != 3)
                    {
                        if (sTokenFilterLValue.Length != 2)
                        {
                            SetErrorAnswer(CErrors.BAD_PARAM, "Missing lvalue token.");
                            return;
                        }
                        // check wheter attribute exists or not
                        string s1;
                        // Two tokens map to a config key by joining them with dashes, for example
                        // "CELL.EX" looks up "FILTER-CELL-EX".
                        if (!(m_ConfigSettings.TryGetValue(ps[0] + "-" + sTokenFilterLValue[0] + "-" + sTokenFilterLValue[1], out s1)))
                        {
                            SetErrorAnswer(CErrors.BAD_PARAM, "Wrong lvalue in parameter 1.");
                            return;
                        }

                        SetAnswer(s1);
                        // This path returns right after answering, so the StandyBy status update
                        // at the end of the method is not reached.
                        return;
                    }
                    else
                    {
                        // get filter
                        string strIdentifier = sTokenFilterLValue[0] + "." + sTokenFilterLValue[1];
                        // The first two tokens, joined with a dot again, identify the filter in
                        // m_Filters; the third token selects the field.
                        if (!m_Filters.TryGetValue(strIdentifier, out oFilter))
                        {
                            SetErrorAnswer(0, "Filter " + strIdentifier + " not found");
                            return;
                        }

                        // get filter attribute
                        switch (sTokenFilterLValue[2])
                        {
                            case "NAME":
                                SetAnswer(oFilter.Name);
                                break;
                            case "WAVELENGTH":
                                SetAnswer(oFilter.Wavelength.ToString());
                                break;
                            case "BANDWIDTH":
                                SetAnswer(oFilter.Bandwidth.ToString());
                                break;
                            case "ATTENUATION":
                                SetAnswer(oFilter.Attenuation.ToString());
                                break;
                            case "MAXREADS":
                                SetAnswer(oFilter.MaxReads.Value.ToString());
                                break;
                            case "MAXDATE":
                                SetAnswer(oFilter.MaxDate.Value.ToString());
                                break;
                            case "USAGE":
                                SetAnswer(oFilter.Usage.Value);
                                break;
                            case "ORDERNUMBER":
                                SetAnswer(oFilter.OrderNumber);
                                break;
                            case "BATCHNUMBER":
                                SetAnswer(oFilter.BatchNumber);
                                break;
                             default:
                                // An unknown field sets an error but only breaks, so control still
                                // reaches the status update at the end.
                                SetErrorAnswer(0, "Unknown field name.");
                                break;
                        }
                    }
                    // The three-token filter path matches none of the answer branches below, so
                    // after its answer only the status update runs.
                    break;
                #endregion filter
                #region CONST
                case "CONST":
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion
                #region Sensor
                case "SENSOR":
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion
                #region CHECK
                case "CHECK":
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion
                #region BEAM
                case "BEAM":
                    if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                    {
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        return;
                    }
                    break;
                #endregion
                default:
                    // An unknown category returns without changing the status.
                    SetErrorAnswer(0, "Wrong parameter 1.");
                    return;
            }
            // Injector requests are handled in two passes on the type token split out in the
            // switch: the first switch checks that the required keys exist, and the second builds
            // the answer.
            if (ps[0] == "INJECTOR")
            {
                switch (sTokenInjectionType[0])
                {
                    case CommonSimulator.SUPPORTED_INJECTIONTYPE_RINSE:
                    case CommonSimulator.SUPPORTED_INJECTIONTYPE_PRIME:
                        // Rinse and prime types need three sub-keys appended to the full name: for
                        // ps[1] "T.1" these are "INJECTOR-T.1.VOLUME", "INJECTOR-T.1.SPEED" and
                        // "INJECTOR-T.1.REFILLSPEED".
                        if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1] + ".VOLUME") && m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1] + ".SPEED") && m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1] + ".REFILLSPEED")))
                        {
                            SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                            return;
                        }
                        break;
                    case "SYRINGEVOL":
                    case "PUMPEDVOL":
                        // Syringe and pumped volume read a single key built directly from the
                        // name, such as "INJECTOR-SYRINGEVOL".
                        if (!(m_ConfigSettings.ContainsKey(ps[0] + "-" + ps[1])))
                        {
                            SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                            return;
                        }
                        break;
                }
                switch (sTokenInjectionType[0])
                {
                    case CommonSimulator.SUPPORTED_INJECTIONTYPE_RINSE:
                    case CommonSimulator.SUPPORTED_INJECTIONTYPE_PRIME:
                        // The three values are returned comma-joined in the order volume, speed,
                        // refill speed, for example "100,20,30".
                        SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1] + ".VOLUME"] + "," + m_ConfigSettings[ps[0] + "-" + ps[1] + ".SPEED"] + "," + m_ConfigSettings[ps[0] + "-" + ps[1] + ".REFILLSPEED"]);
                        break;
                    case "SYRINGEVOL":
                    case "PUMPEDVOL":
                        SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
                        break;
                    default:
                        // A type token not listed above passes the first switch with no check and
                        // ends here; the method does not return, so the status is still set.
                        SetErrorAnswer(CErrors.BAD_PARAM, "Unknown config name");
                        break;
                }
            }
            if (ps[0] == "OFFSET")
            {
                // These indexer lookups rely on the ContainsKey checks in the switch, which return
                // early when a key is missing, so each branch here reads a key known to exist.
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            else if (ps[0] == "MODULE")
            {
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            else if (ps[0] == "GLOBALS")
            {
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            else if (ps[0] == "CONST")
            {
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            else if (ps[0] == "SENSOR")
            {
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            else if (ps[0] == "CHECK")
            {
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            else if (ps[0] == "BEAM")
            {
                SetAnswer(m_ConfigSettings[ps[0] + "-" + ps[1]]);
            }
            // Reached by every request that got past validation, including injector and filter
            // field errors that only break; early returns skip it.
            SetStatus(InstrumentStatus.Status.StandyBy);
        }
    }
}
