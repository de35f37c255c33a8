/*
 * Simulates several instrument command groups for a simulated instrument: movement limits,
 * shaking, flash energy and alias, plus a status holder and a FIL module. All of them share one
 * CommonSimulator. Each ISimulatorModule class receives a decoded command string in HandleCommand
 * and refuses it while the simulator is busy or powering up or down. Otherwise it splits the
 * command into an upper-cased tag and parameters separated by spaces or commas, then dispatches on
 * the tag: a leading # asks for the allowed values, a leading ? asks for the current value, and
 * the bare word sets a value. Answers are not returned but written into the shared simulator
 * through SetAnswer, SetOkAnswer or SetErrorAnswer, and returning false from HandleCommand leaves
 * the command to another module. Initialize must run before the first command in the movement,
 * shaking and flash modules, because it builds the tables the handlers read.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Net.Sockets;
using Garlario.At.Common;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;
using Microsoft.VisualBasic;

#region Simulator-specific Definitions/Entities

namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    // Base for GarlarioSAPIMovementSimulator, used to
    // simulate Movement Speed and Accelleration Specifications for Fluidics Easy
    // Instruments
    /// </summary>
    public class SimulatorMovement : ISimulatorModule
    {

    #region private members

        // for module specific settings at the simulator
        private CommonSimulator m_oSimulator = null;

        /// <summary>
        /// Current and allowed speed per module name: each StringValue holds a current value and
        /// its allowed set, and Initialize fills it only for MTP. Lookups use the name from
        /// GetModuleNameFromIndex, so a module the simulator knows but this table lacks gets the
        /// "No movement limits" error.
        /// </summary>
        private Dictionary<string, StringValue> m_SpeedLimits = new Dictionary<string, StringValue>();
        /// <summary>
        /// Acceleration counterpart of the speed table, with the same MTP-only content and the same
        /// key rule.
        /// </summary>
        private Dictionary<string, StringValue> m_AccelerationLimits = new Dictionary<string, StringValue>();
        /// <summary>
        /// Holds ranges only, with no current value: the OPTIMAL query of #MOVEMENT answers this
        /// StringRange as text, and no set command writes to it.
        /// </summary>
        private Dictionary<string, StringRange> m_OptimalLimits = new Dictionary<string, StringRange>();
    #endregion private members

    #region constructors

        /// <summary>
        /// The simulator reference is the only state shared with the rest of the program; every
        /// answer, status check and module lookup goes through it.
        /// </summary>
        public SimulatorMovement(CommonSimulator oSimulator) : base()
        {
            m_oSimulator = oSimulator;
        }

    #endregion constructors

    #region public methods

        /// <summary>
        /// Clears before adding, so a repeated call resets the current values to NORMAL instead of
        /// throwing on a duplicate key from Dictionary.Add.
        /// </summary>
        public void Initialize()
        {
            m_SpeedLimits.Clear();
            m_AccelerationLimits.Clear();
            m_OptimalLimits.Clear();

            // MTP starts at NORMAL; a later MOVEMENT command may switch it only to a value that
            // Range.Exists accepts from SLOW|NORMAL.
            m_SpeedLimits.Add("MTP", new StringValue("NORMAL", "SLOW|NORMAL"));

            m_AccelerationLimits.Add("MTP", new StringValue("NORMAL", "LOW|NORMAL"));

            m_OptimalLimits.Add("MTP", new StringRange("0~2000|2001~9999999"));
        } // SimulatorMovement.Initialize

        /// <summary>
        /// Answers #MOVEMENT. With MODULES it gives the module list; otherwise it gives the allowed
        /// SPEED, ACCELERATION or OPTIMAL values of one module chosen by number or name. Parameters
        /// are matched case-sensitively, since HandleCommand upper-cases only the tag. For example
        /// "#MOVEMENT MTP SPEED" resolves MTP through FindModuleID and, if the resolved name is
        /// MTP, answers the text of the SLOW|NORMAL range.
        /// </summary>
        protected void ProcessCommandMovementRange(object param)
        {
            string[] sParam;

            // GetParams unpacks the parameter object handed over by HandleCommand into the string
            // array used below.
            m_oSimulator.GetParams(param, out sParam);

            // recognized: "*MOVEMENT" "MOVEMENT MODULES|<name> [SPEED|ACCELERATION]"

            // handle each MODULE num
            if (sParam.Length > 2 || sParam.Length < 1)
            {
                // No parameters, or more than two, are refused before anything is looked up.
                m_oSimulator.SetErrorAnswer(0, "Missing or wrong parameters");
                return;
            }			// handle Module num
            // MODULES is checked before any module lookup, so a module with that exact name could
            // be queried only by its number.
            switch (sParam[0])
            {
                case "MODULES":
                    {
                        // get full module-list
                        // Initialize movement items
                                            m_oSimulator.SetAnswer("MTP");
                        break;
                    }
                default:
                    {
                        // handle name or Module number
                        // parse name
                        int imoduleindex = -1;
                        // IsNumeric chooses between a module number and a module name. A number
                        // must lie from 0 to GetNumberOfModules() - 1, so with three modules 2 is
                        // accepted and 3 is refused.
                        if (Information.IsNumeric(sParam[0]))
                        {
                            imoduleindex = Convert.ToInt32(sParam[0]);
                            // check 'n' range
                            if ((imoduleindex < 0) || (imoduleindex >= m_oSimulator.GetNumberOfModules()))
                            {
                                m_oSimulator.SetErrorAnswer(0, "Module number out of range");
                                break;
                            }
                        }
                        else
                        {
                            // text string
                            imoduleindex = m_oSimulator.FindModuleID(sParam[0]);                        
                            // FindModuleID reports an unknown name with a negative index.
                            if (imoduleindex < 0)
                            {
                                m_oSimulator.SetErrorAnswer(0, "Specified module name not valid.");
                                break;
                            }
                        }
                        // Both paths end with a valid index, which is turned back into the name
                        // that keys the limit tables.
                        string modulename = m_oSimulator.GetModuleNameFromIndex(imoduleindex);
                        // The length check above allows one or two parameters, but a module
                        // query needs both.
                        if (sParam.Length < 2)
                        {
                            m_oSimulator.SetErrorAnswer(0, "Missing or wrong parameters");
                            break;
                        }
                        // The second parameter picks the table; OPTIMAL is available only here,
                        // not in ?MOVEMENT or MOVEMENT.
                        switch (sParam[1])
                        {
                            case "SPEED":
                                {

                                    // The limits are keyed by module name, and only MTP is added
                                    // in Initialize. Any other valid module name is answered with
                                    // an error.
                                    if (!m_SpeedLimits.ContainsKey(modulename))
                                        m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                                    else
                                        m_oSimulator.SetAnswer(m_SpeedLimits[modulename].Range.ToString());
                                    break;
                                }
                            case "ACCELERATION":
                                {
                                    if (!m_AccelerationLimits.ContainsKey(modulename))
                                        m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                                    else
                                        m_oSimulator.SetAnswer(m_AccelerationLimits[modulename].Range.ToString());
                                    break;
                                }
                            case "OPTIMAL":
                                {
                                    if (!m_OptimalLimits.ContainsKey(modulename))
                                        m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                                    else
                                        m_oSimulator.SetAnswer(m_OptimalLimits[modulename].ToString());
                                    break;
                                }
                            default:
                                {
                                    // Any other second word ends here, including a lower-case
                                    // speed, because this switch does not upper-case its input.
                                    m_oSimulator.SetErrorAnswer(0, "Specified parameter " + sParam[1] + " not valid.");
                                    break;
                                }
                        }
                        break;
                    }
            }
        } // SimulatorMovement.ProcessCommandMovementRange

        /// <summary>
        /// Answers ?MOVEMENT &lt;module&gt; SPEED|ACCELERATION with the current value rather than
        /// the range; for MTP right after Initialize both answers are NORMAL. Parameters beyond the
        /// second are ignored here, while #MOVEMENT refuses more than two.
        /// </summary>
        protected void ProcessCommandMovementRequest(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);

            // recognized: "?MOVEMENT <name> SPEED|ACCELERATION"

            if (sParam.Length < 2)
            {
                m_oSimulator.SetErrorAnswer(0, "Wrong or missing parameter.");
                return;
            }
            // parse name
            int imoduleindex = -1;
            // Resolves the module the same way as the range query: a number must be in range, and
            // a name must be known to FindModuleID.
            if (Information.IsNumeric(sParam[0]))
            {
                imoduleindex = Convert.ToInt32(sParam[0]);
                // check 'n' range
                if ((imoduleindex < 0) || (imoduleindex >= m_oSimulator.GetNumberOfModules()))
                {
                    m_oSimulator.SetErrorAnswer(0, "Module number out of range");
                    return;
                }
            }
            else
            {
                // text string
                // look for module
                imoduleindex = m_oSimulator.FindModuleID(sParam[0]);
                if (imoduleindex < 0)
                {
                    m_oSimulator.SetErrorAnswer(0, "Specified module name not valid.");
                    return;
                }
            }
            string modulename = m_oSimulator.GetModuleNameFromIndex(imoduleindex);
            // The key is matched case-sensitively, and OPTIMAL is not offered here because the
            // optimal table holds no current value.
            switch (sParam[1])
            {
                case "SPEED":
                    {
                        if (!m_SpeedLimits.ContainsKey(modulename))
                            m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                        else
                            m_oSimulator.SetAnswer(m_SpeedLimits[modulename].Value);
                        break;
                    }
                case "ACCELERATION":
                    {
                        if (!m_AccelerationLimits.ContainsKey(modulename))
                            m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                        else
                            m_oSimulator.SetAnswer(m_AccelerationLimits[modulename].Value);
                        break;
                    }
                default:
                    {
                        m_oSimulator.SetErrorAnswer(0, "Specified parameter " + sParam[1] + " not valid.");
                        break;
                    }
            }
        } // SimulatorMovement.ProcessCommandMovementRequest

        /// <summary>
        /// Sets a value through MOVEMENT or MOVEMENTS &lt;module&gt; SPEED=&lt;v&gt; or
        /// ACCELERATION=&lt;v&gt;. The second parameter is split at '=' into key and value, and the
        /// value is stored only if the module's Range.Exists accepts it. On success the answer is
        /// the simulator's status text rather than an OK answer; every error path returns before
        /// that point.
        /// </summary>
        protected void ProcessCommandMovement(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);

            // recognized: "*MOVEMENT" "MOVEMENT MODULES|<name> [SPEED|ACCELERATION]"

            // handle each MODULE num
            if (sParam.Length < 2)
            {
                // At least the module and one key=value token are required; any further parameters
                // are ignored.
                m_oSimulator.SetErrorAnswer(0, "Wrong or missing parameter.");
                return;
            }
            // parse name
            int imoduleindex = -1;
            if (Information.IsNumeric(sParam[0]))
            {
                imoduleindex = Convert.ToInt32(sParam[0]);
                // check 'n' range
                if ((imoduleindex < 0) || (imoduleindex >= m_oSimulator.GetNumberOfModules()))
                {
                    m_oSimulator.SetErrorAnswer(0, "Module number out of range");
                    return;
                }
            }
            else
            {
                // text string
                // look for module
                imoduleindex = m_oSimulator.FindModuleID(sParam[0]);                
                if (imoduleindex < 0)
                {
                    m_oSimulator.SetErrorAnswer(0, "Specified module name not valid.");
                    return;
                }
            }
            string modulename = m_oSimulator.GetModuleNameFromIndex(imoduleindex);
            string[] valuestr;
            // For example SPEED=SLOW gives valuestr {"SPEED", "SLOW"}; the key in valuestr[0] is
            // then compared case-sensitively.
            valuestr = sParam[1].Split("=".ToCharArray());
            switch (valuestr[0])
            {
                case "SPEED":
                    {
                        if (!m_SpeedLimits.ContainsKey(modulename))
                        {
                            m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                            return;
                        }
                        // A value outside the allowed set, such as FAST against SLOW|NORMAL, is
                        // refused and the stored value stays as it was.
                        if (m_SpeedLimits[modulename].Range.Exists(valuestr[1]) == false)
                        {
                            m_oSimulator.SetErrorAnswer(0, "Specified parameter " + valuestr[1] + " out of range.");
                            return;
                        }
                        else
                        {
                            // The dictionary holds StringValue objects, so writing Value through
                            // the indexer changes the entry itself and the next ?MOVEMENT answer
                            // shows the new value.
                            m_SpeedLimits[modulename].Value = valuestr[1];
                        }
                        break;
                    }
                case "ACCELERATION":
                    {
                        if (!m_AccelerationLimits.ContainsKey(modulename))
                        {
                            m_oSimulator.SetErrorAnswer(0, "No movement limits for module " + modulename + ".");
                            return;
                        }
                        if (m_AccelerationLimits[modulename].Range.Exists(valuestr[1]) == false)
                        {
                            m_oSimulator.SetErrorAnswer(0, "Specified parameter " + valuestr[1] + " out of range.");
                            return;
                        }
                        else
                        {
                            m_AccelerationLimits[modulename].Value = valuestr[1];
                        }
                        break;
                    }
                default:
                    {
                        m_oSimulator.SetErrorAnswer(0, "Specified parameter " + valuestr[0] + " not valid.");
                        return;
                    }
            }
            // Reached only after a successful SPEED or ACCELERATION change.
            m_oSimulator.SetAnswer(m_oSimulator.StatusAsString());
        } // SimulatorMovement.ProcessCommandMovement

    #endregion public methods

        #region ISimulatorModule implementation

        /// <summary>
        /// Returns false while the simulator is busy or in power-down or power-up, the same result
        /// as for an unknown tag, so callers cannot tell these cases apart from the return value
        /// alone.
        /// </summary>
        public bool HandleCommand(string sDecodedCmd)
        {
            // allow only if instrument not busy, not powering down or in power-up
            if (m_oSimulator.IsBusy()) return false;
            if (m_oSimulator.IsPowerDown() || m_oSimulator.IsPowerUp()) return false;

            string[] sCmd;
            // parse command
            sCmd = sDecodedCmd.Split(" ".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
            // Splitting with a limit of 2 keeps the whole remainder in one piece, so "?MOVEMENT
            // MTP SPEED" gives the tag ?MOVEMENT and the remainder "MTP SPEED"; only the tag is
            // upper-cased.
            string sTag = sCmd[0].ToUpper();
            // A command without parameters gets an empty remainder, which splits into an empty
            // array for the handler to reject.
            string sPar = sCmd.Length == 2 ? sCmd[1] : "";
            // parse multiple parameters
            string[] sParam = sPar.Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            switch (sTag)
            {
                // A # tag asks for the allowed values, a ? tag for the current value, and the bare
                // word or its plural sets a value.
                case "#MOVEMENT":
                    {
                        ProcessCommandMovementRange(sParam);
                        break;
                    }
                case "?MOVEMENT":
                    {
                        ProcessCommandMovementRequest(sParam);
                        break;
                    }
                case "MOVEMENT":
                case "MOVEMENTS":
                    {
                        ProcessCommandMovement(sParam);
                        break;
                    }
                default:
                    {
                        // not handled here
                        return false;
                    }
            }
            // we handled command
            return true;
        } // SimulatorMovement.ISimulatorModule implementation

        #endregion
    } // class SimulatorMovement

    /// <summary>
    /// Base for GarlarioSAPISimulatorShaking, used to
    /// simulate Shaking for which the controller has a different message structure than
    /// standard epMotion instruments
    /// </summary>
    public class SimulatorShaking : ISimulatorModule
    {
        #region private members

        // private members
        private int m_iShakingAmplitude;
        /// <summary>
        /// Current amplitude and frequency are kept as plain ints, and each is checked against the
        /// current mode's range entry only when it is set.
        /// </summary>
        private int m_iShakingFrequency;
        /// <summary>
        /// Each collection holds one range per shaking mode, in the order of the mode list, so the
        /// mode's index picks the entry that applies.
        /// </summary>
        private NumRangeCollection m_ShakingAmplitudes;
        private NumRangeCollection m_ShakingFrequencies;
        /// <summary>
        /// Current mode with its allowed set LINEAR|ORBITAL; the mode's index in that set selects
        /// the amplitude and frequency range.
        /// </summary>
        private StringValue m_ShakingMode;
        /// <summary>
        /// Shaking time, multiplied by 1000 by SHAKING ON for the busy time and for the simulated
        /// duration.
        /// </summary>
        private NumValue m_ShakingTime;
        /// <summary>
        /// Constant pairs per mode, answered exactly as stored by #SHAKING CONST.&lt;mode&gt;.
        /// </summary>
        private Dictionary<string, string> m_ShakingConsts;

        // for module specific settings at the simulator
        private CommonSimulator m_oSimulator = null;

        #endregion private members

        #region constructors
        /// <summary>
        /// Only stores the simulator. Initialize must run before any command, because every shaking
        /// field stays null until then.
        /// </summary>
        public SimulatorShaking(CommonSimulator oSimulator)
            : base()
        {
            m_oSimulator = oSimulator;
        }

        #endregion constructors

        #region ISimulatorModule implementation
        /// <summary>
        /// Is more standard SimulatorShaking Class, command SHAKING module specific, uses new function in CommonSimulator
        /// </summary>
        public void Initialize()
        {
            // Initialize Shaking items
            m_ShakingAmplitudes = new NumRangeCollection("2000~6000:500|500~6000:500");
            // Amplitude and frequency use the same range text; the first entry belongs to LINEAR
            // and the second to ORBITAL, matching the order of the mode list.
            m_ShakingFrequencies = new NumRangeCollection("2000~6000:500|500~6000:500");
            // The default mode is LINEAR.
            m_ShakingMode = new StringValue("LINEAR", "LINEAR|ORBITAL");
            // Initialize defaults
            int i = m_ShakingMode.Range.IndexOf(m_ShakingMode.Value);
            // The default LINEAR, listed first in the mode set, selects the first range entry, and
            // that entry's First value becomes the starting amplitude; the frequency starts the
            // same way.
            m_iShakingAmplitude = m_ShakingAmplitudes[i].First;
            m_iShakingFrequency = m_ShakingFrequencies[i].First;
            // time separated
            m_ShakingTime = new NumValue(30, "1~600:1");

            // A new dictionary is created on each call, so calling Initialize again replaces the
            // constants instead of failing on duplicate keys.
            m_ShakingConsts = new Dictionary<string,string>();
            m_ShakingConsts.Add("LINEAR", "17391000|-613400");
            m_ShakingConsts.Add("ORBITAL", "8762000|-621200");
        }

        /// <summary>
        /// Same gate and parsing as the movement module; it claims #SHAKING, ?SHAKING and SHAKING,
        /// and any other tag returns false.
        /// </summary>
        public bool HandleCommand(string sDecodedCmd)
        {
            // allow only if instrument not busy, not powering down or in power-up
            if (m_oSimulator.IsBusy()) return false;
            if (m_oSimulator.IsPowerDown() || m_oSimulator.IsPowerUp()) return false;

            string[] sCmd;
            // parse command
            sCmd = sDecodedCmd.Split(" ".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
            string sTag = sCmd[0].ToUpper();
            string sPar = sCmd.Length == 2 ? sCmd[1] : "";
            // parse multiple parameters
            string[] sParam = sPar.Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            switch (sTag)
            {
                case "#SHAKING":
                    {
                        ProcessCommandShakingRange(sParam);
                        break;
                    }
                case "?SHAKING":
                    {
                        ProcessCommandShakingRequest(sParam);
                        break;
                    }
                case "SHAKING":
                    {
                        ProcessCommandShaking(sParam);
                        break;
                    }
                default:
                    {
                        // not handled here
                        return false;
                    }
            }
            // we handled command
            return true;
        }
        #endregion ISimulatorModule implementation

        /// <summary>
        /// Answers #SHAKING with the allowed values of one item. The AMPLITUDE and FREQUENCY text
        /// lists the entries for both modes, not just the current one. Exactly one parameter is
        /// allowed, and it is upper-cased before matching, so "#SHAKING amplitude" also works.
        /// </summary>
        private void ProcessCommandShakingRange(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);
            // allowed: #SHAKING AMPLITUDE|FREQUENCY|TIME|MODE|CONST.LINEAR|CONST.ORBITAL
            if (sParam.Length != 1)
            {
                // The count error is raised before Busy is set, so the status is left untouched on
                // this path.
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }			
            // Busy covers the answer and is reset to StandyBy at the end; every branch of the
            // switch below falls through to that reset.
            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            switch (sParam[0].ToUpper())
            {
                case "AMPLITUDE":
                    {
                        m_oSimulator.SetAnswer(m_ShakingAmplitudes.ToString());
                        break;
                    }
                case "FREQUENCY":
                    {
                        m_oSimulator.SetAnswer(m_ShakingFrequencies.ToString());
                        break;
                    }
                case "MODE":
                    {
                        m_oSimulator.SetAnswer(m_ShakingMode.Range.ToString());
                        break;
                    }
                case "TIME":
                    {
                        m_oSimulator.SetAnswer(m_ShakingTime.Range.ToString());
                        break;
                    }
                default:
                    {
                        string[] kompos;
                        // Any other item is split at '.', so CONST.ORBITAL gives {"CONST",
                        // "ORBITAL"}; empty pieces are dropped, which makes "CONST." a one-element
                        // array.
                        kompos = sParam[0].ToUpper().Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        switch (kompos[0])
                        {
                            case "CONST":
                                string constantvalue;
                                // The part after the dot selects the mode's constant pair, for
                                // example CONST.LINEAR. An unknown mode falls through with no
                                // answer set, and CONST with nothing after the dot is a wrong
                                // parameter.
                                if (kompos.Length < 2)
                                {
                                    m_oSimulator.SetErrorAnswer(0, "Wrong parameter.");
                                }
                                else if (m_ShakingConsts.TryGetValue(kompos[1].ToUpper(), out constantvalue))
                                {
                                    m_oSimulator.SetAnswer(constantvalue);
                                }
                                break;

                            default:
                                // not handled here
                                m_oSimulator.SetErrorAnswer(0, "Wrong parameter.");
                                break;
                        }
                        break;
                    }
            }
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Answers ?SHAKING with the stored amplitude, frequency, mode or time; right after
        /// Initialize the mode answer is LINEAR and the time answer is 30.
        /// </summary>
        private void ProcessCommandShakingRequest(object param)
        {
            string[] sParam;
            m_oSimulator.GetParams(param, out sParam);
            // allowed: ?SHAKING AMPLITUDE|FREQUENCY|TIME|MODE
            if (sParam.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }
            // As in the range query, Busy covers the answer and every case falls through to the
            // StandyBy reset.
            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            switch (sParam[0].ToUpper())
            {
                case "AMPLITUDE":
                    {
                        m_oSimulator.SetAnswer(m_iShakingAmplitude.ToString());
                        break;
                    }
                case "FREQUENCY":
                    {
                        m_oSimulator.SetAnswer(m_iShakingFrequency.ToString());
                        break;
                    }
                case "MODE":
                    {
                        m_oSimulator.SetAnswer(m_ShakingMode.Value.ToString());
                        break;
                    }
                case "TIME":
                    {
                        m_oSimulator.SetAnswer(m_ShakingTime.Value.ToString());
                        break;
                    }
                default:
                    {
                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter.");
                        break;
                    }
            }
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Handles SHAKING with exactly one token: AMPLITUDE=n, FREQUENCY=n, MODE=m or TIME=n
        /// stores a setting, and ON starts a simulated run. Because parameters are split at spaces
        /// and commas, "AMPLITUDE = 2500" becomes three tokens and is refused.
        /// </summary>
        private void ProcessCommandShaking(object param)
        {
            string[] sParam;
            m_oSimulator.GetParams(param, out sParam);
            // allowed: SHAKING AMPLITUDE=n|FREQUENCY=n|TIME=n|MODE=m|ON
            if (sParam.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }
            // Busy from here on. Every path except ON resets the status to StandyBy, while ON
            // leaves it Busy for the background thread to clear.
            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            string[] paramstr;
            // A token without '=' gives one element and extra '=' signs give more than two; both
            // are refused for the setting keys.
            paramstr = sParam[0].Split("=".ToCharArray());
            switch (paramstr[0].ToUpper())
            {
                case "AMPLITUDE":
                case "FREQUENCY":
                case "MODE":
                case "TIME":
                    {
                        if (paramstr.Length != 2)                        
                        {
                            m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
                            return;
                        }
                        // The key is matched again to pick which setting to change, now that the
                        // key=value shape is known to be valid.
                        switch (paramstr[0].ToUpper())
                        {
                            case "AMPLITUDE":
                                {
                                    try
                                    {
                                        // The amplitude is checked against the range entry of the
                                        // mode in effect now.
                                        int i = m_ShakingMode.Range.IndexOf(m_ShakingMode.Value);
                                        NumRange ran = m_ShakingAmplitudes[i];
                                        // A value that is not an integer makes Convert.ToInt32
                                        // throw a FormatException, which is answered with an
                                        // error.
                                        int dValue = Convert.ToInt32(paramstr[1]);
                                        // A refused value leaves the stored amplitude unchanged,
                                        // and the error text includes the allowed range.
                                        if (ran.Exists(dValue))
                                        {
                                            m_iShakingAmplitude = dValue;
                                            m_oSimulator.SetOkAnswer();
                                        }
                                        else
                                        {
                                            m_oSimulator.SetErrorAnswer(0, "Argument out of Range (" + ran.ToString() + ")");
                                        }
                                    }
                                    catch (ArgumentOutOfRangeException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    catch (FormatException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter format.");
                                    }
                                    catch (OverflowException)
                                    {
                                        // A number beyond the int range makes Convert.ToInt32
                                        // throw OverflowException, which is answered like an
                                        // out-of-range value.
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    break;
                                }
                            case "FREQUENCY":
                                {
                                    try
                                    {
                                        // Same steps as for the amplitude, checked against the
                                        // frequency entry of the current mode.
                                        int i = m_ShakingMode.Range.IndexOf(m_ShakingMode.Value);
                                        NumRange ran = m_ShakingFrequencies[i];
                                        int dValue = Convert.ToInt32(paramstr[1]);
                                        if (ran.Exists(dValue))
                                        {
                                            m_iShakingFrequency = dValue;
                                            m_oSimulator.SetOkAnswer();
                                        }
                                        else
                                        {
                                            m_oSimulator.SetErrorAnswer(0, "Argument out of Range (" + ran.ToString() + ")");
                                        }
                                    }
                                    catch (ArgumentOutOfRangeException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    catch (FormatException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter format.");
                                    }
                                    catch (OverflowException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    break;
                                }
                            case "MODE":
                                {
                                    try
                                    {
                                        // Changing the mode leaves the stored amplitude and
                                        // frequency as they are; they are checked against the new
                                        // mode's ranges only when they are next set.
                                        m_ShakingMode.Value = paramstr[1];
                                        m_oSimulator.SetOkAnswer();
                                    }
                                    catch (ArgumentOutOfRangeException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    break;
                                }
                            case "TIME":
                                {
                                    try
                                    {
                                        // A non-integer or oversized number is caught below, as is
                                        // an ArgumentOutOfRangeException raised by the assignment.
                                        m_ShakingTime.Value = Convert.ToInt32(paramstr[1]);
                                        m_oSimulator.SetOkAnswer();
                                    }
                                    catch (FormatException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter format.");
                                    }
                                    catch (OverflowException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    catch (ArgumentOutOfRangeException)
                                    {
                                        m_oSimulator.SetErrorAnswer(0, "Argument out of Range.");
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                case "ON":
                    {
                        // Busy time is the shaking time times 1000 plus 1000, so the default 30
                        // gives 30 * 1000 + 1000 = 31000.
                        m_oSimulator.SetBusyTime(m_ShakingTime.Value * 1000 + 1000);                        
                        // execute shaking asynchroneously
                        m_oSimulator.ProcessCommandStatus(param);
                        // The run goes to a separate thread kept in the simulator's
                        // ThreadProcessing, so this call returns right after ProcessCommandStatus;
                        // the thread later sets the answer and clears Busy.
                        m_oSimulator.ThreadProcessing = new Thread(ProcessingCommandShaking);
                        m_oSimulator.ThreadProcessing.Name = "Shaking Simulation Thread";
                        // The worker takes over the caller's UI culture, so any culture-dependent
                        // text it produces matches the calling thread.
                        m_oSimulator.ThreadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        m_oSimulator.ThreadProcessing.Priority = ThreadPriority.Normal;
                        // sParam is passed as the thread argument, although the worker reads only
                        // the shared fields.
                        m_oSimulator.ThreadProcessing.Start(sParam);
                        // Returning here skips the StandyBy reset at the end, so the status stays
                        // Busy until the worker finishes.
                        return;
                    }
                default:
                    {
                        // An unknown key, or ON with an '=' part, ends here.
                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter.");
                        break;
                    }

            }
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Uses the Function needed for SAPICommunication - only called if specific Method selected
        /// </summary>
        /// <param name="param"></param>
        private void ProcessingCommandShaking(object param)
        {
            // Worker body for SHAKING ON: it counts the shaking time down with a TimeoutTicker and
            // stops early when the simulator reports a cancel. However it ends, including by an
            // exception, the status goes back to StandyBy, so the Busy set by
            // ProcessCommandShaking does not remain.
            try
            {
                // simulate robot movement
                TimeoutTicker ticker = new TimeoutTicker(m_ShakingTime.Value * 1000);
                ticker.Start();
                // In realtime simulation the loop refreshes the busy time from the remaining ticks
                // about every 300 ms; otherwise it breaks after the first refresh, and the run
                // ends almost at once.
                while ((!ticker.IsTimeout()) && (!m_oSimulator.IsCanceled()))
                {
                    m_oSimulator.SetBusyTime((int)ticker.RemainingTicks);
                    // don't eat up too much time.
                    if (!m_oSimulator.IsRealtimeSimulation)
                        break;
                    Thread.Sleep(300);
                }
                // After a timeout or a cancel, the answer becomes the status text.
                m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
                m_oSimulator.SetAnswer(m_oSimulator.StatusAsString());
            }
            catch (ThreadInterruptedException x)
            {
                // Codes 501, 502 and 500 tell interruption, abort and any other exception apart;
                // TargetSite names the method that threw.
                m_oSimulator.SetErrorAnswer(501, "Instrument function interrupted externaly from " + x.TargetSite);
                m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException x)
            {
                m_oSimulator.SetErrorAnswer(502, "Instrument function aborted externaly from " + x.TargetSite);
                m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception x)
            {
                m_oSimulator.SetErrorAnswer(500, "Unknown exception thrown from " + x.TargetSite);
                m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }
    } // class SimulatorShaking    

    /// <summary>
    // Base for GarlarioSAPIFlashSimulator, used to same SAPIFlash command
    /// </summary>
    public class SimulatorFlash : ISimulatorModule
    {
        #region private members

        // for module specific settings at the simulator
        private CommonSimulator m_oSimulator = null;

        //Hashtabelle für die möglichen Flash-Energien je Detektor
        private Dictionary<string, StringValue> m_FlashLimits = new Dictionary<string, StringValue>();

        // Member-Variable für aktuelle Flash-Energie-Einstellung (wird für Readssimulation benötigt im Flashsimulator)
        private string m_sEnergy = "AUTO";
        #endregion private members

        #region constructors

        /// <summary>
        /// Keeps the simulator reference; its ReadMode and ReadModeOptions decide which flash table
        /// entry a command uses.
        /// </summary>
        public SimulatorFlash(CommonSimulator oSimulator)
            : base()
        {
            m_oSimulator = oSimulator;
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Builds one entry per read-mode key in the form &lt;mode&gt;[.&lt;options&gt;].ENERGY,
        /// each starting at AUTO with LOW|NORMAL|AUTO allowed. Clearing first lets a second call
        /// reset the entries without duplicate keys.
        /// </summary>
        public void Initialize()
        {
            m_FlashLimits.Clear();
            m_FlashLimits.Add("FI.TOP.ENERGY", new StringValue("AUTO", "LOW|NORMAL|AUTO"));
            m_FlashLimits.Add("FI.BOTTOM.ENERGY", new StringValue("AUTO", "LOW|NORMAL|AUTO"));
            m_FlashLimits.Add("FP.TOP.ENERGY", new StringValue("AUTO", "LOW|NORMAL|AUTO"));
            // This key has no options part, matching a read mode used without ReadModeOptions.
            m_FlashLimits.Add("ABS.ENERGY", new StringValue("AUTO", "LOW|NORMAL|AUTO"));
        }

        #endregion public methods

        #region ISimulatorModule implementation

        /// <summary>
        /// Same busy and power gate and the same tag and parameter split as the other modules; it
        /// claims only #FLASH, ?FLASH and FLASH.
        /// </summary>
        public bool HandleCommand(string sDecodedCmd)
        {
            // allow only if instrument not busy, not powering down or in power-up
            if (m_oSimulator.IsBusy()) return false;
            if (m_oSimulator.IsPowerDown() || m_oSimulator.IsPowerUp()) return false;

            string[] sCmd;
            // parse command
            sCmd = sDecodedCmd.Split(" ".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
            string sTag = sCmd[0].ToUpper();
            string sPar = sCmd.Length == 2 ? sCmd[1] : "";
            // parse multiple parameters
            string[] sParam = sPar.Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            switch (sTag)
            {
                case "#FLASH":
                    {
                        ProcessCommandFlashRange(sParam);
                        break;
                    }
                case "?FLASH":
                    {
                        ProcessCommandFlashRequest(sParam);
                        break;
                    }
                case "FLASH":
                    {
                        ProcessCommandFlash(sParam);
                        break;
                    }
                default:
                    {
                        // not handled here
                        return false;
                    }
            }
            // we handled command
            return true;
        } // SimulatorFlash.ISimulatorModule implementation

        #endregion
        
        #region private methods

        /// <summary>
        /// Answers #FLASH ENERGY with the allowed values for the current read mode. The key comes
        /// from GetFlashTypeKey, and a read mode with no entry in the table is refused as not
        /// allowed in that mode.
        /// </summary>
        private void ProcessCommandFlashRange(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);
            // allowed: #FLASH ENERGY 
            if (sParam.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }

            // range starts empty and no case fills it, so the table lookup below always runs.
            string range = "";
            string flashTypeKey;
            // Matched case-sensitively; ENERGY is the only known item.
            switch (sParam[0])
            {
                case "ENERGY":
                    {
                        flashTypeKey = GetFlashTypeKey(sParam[0]);
                        // GetFlashTypeKey returns an empty string only for unknown types, and
                        // ENERGY always yields a key ending in .ENERGY, so this check does not
                        // fail for the ENERGY case.
                        if (flashTypeKey.Length == 0)
                        {
                            m_oSimulator.SetErrorAnswer(0, "Wrong parameter name");
                            return;
                        }
                        break;
                    }
                default:
                    {
                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter name");
                        return;
                    }
            }
            if (range.Length == 0)
            {
                StringValue limits;
                // If ReadMode prints as FP and ReadModeOptions is TOP, the key FP.TOP.ENERGY is
                // found; a mode and option pair with no entry is refused.
                if (false == m_FlashLimits.TryGetValue(flashTypeKey, out limits))
                {
                    m_oSimulator.SetErrorAnswer(0, "Not allowed in the used measurement mode.");
                    return;
                }
                range = limits.Range.ToString();
            }
            
            m_oSimulator.SetAnswer(range);
            // StandyBy is set here even though this handler never sets Busy.
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Answers ?FLASH ENERGY from m_sEnergy, a single value shared by all read modes, not from
        /// the table entry of the current key.
        /// </summary>
        private void ProcessCommandFlashRequest(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);
            // allowed: ?FLASH ENERGY
            if (sParam.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }
            string requestanswer = "";
            switch (sParam[0])
            {
                case "ENERGY":
                    {
                        // AUTO is reported together with NORMAL, giving AUTO,NORMAL; any other
                        // setting is answered as stored.
                        if (m_sEnergy == "AUTO")
                        {
                           requestanswer = m_sEnergy.ToString() + ",NORMAL";
                        }
                        else
                        {
                           requestanswer = m_sEnergy.ToString();
                        }
                        break;
                    }
                default:
                    {
                        m_oSimulator.SetErrorAnswer(0, "Wrong parameter name");
                        return;
                    }
            }
            m_oSimulator.SetAnswer(requestanswer);
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Handles FLASH ENERGY=&lt;value&gt;: the value is written to the table entry for the
        /// current read-mode key and also to m_sEnergy, which ?FLASH reports.
        /// </summary>
        private void ProcessCommandFlash(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);
            // allowed: flash ENERGY=AUTO
            if (sParam.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }
            // A bare ENERGY without '=' has no second element, so reading keyvalue[1] throws and
            // is answered as a format error.
            string[] keyvalue = sParam[0].Split("=".ToCharArray());
            string value;
            try
            {
                value = keyvalue[1];
            }
            catch (Exception)
            {
                m_oSimulator.SetErrorAnswer(0, "Flash value format error");
                return;
            }
            try
            {
                // Only ENERGY yields a key; any other name is refused here, before the table is
                // touched.
                string flashTypeKey = GetFlashTypeKey(keyvalue[0]);
                if (flashTypeKey.Length == 0)
                {
                    m_oSimulator.SetErrorAnswer(0, "Wrong parameter");
                    return;
                }

                StringValue limits;
                if (false == m_FlashLimits.TryGetValue(flashTypeKey, out limits))
                {
                    m_oSimulator.SetErrorAnswer(0, "Value not allowed in the used measurement mode.");
                    return;
                }
                // If this assignment throws, the catch below answers an illegal value and
                // m_sEnergy keeps its old value, because it is written only afterwards.
                limits.Value = value;
                // Only ENERGY reaches this switch, because every other name fails the key check
                // above.
                switch (keyvalue[0])
                {
                    case "ENERGY":
                        {
                            m_sEnergy = value;
                            break;
                        }
                    default:
                        {
                            m_oSimulator.SetErrorAnswer(0, "Parameter allowed in the used measurement mode.");
                            return;
                        }
                }
            }
            catch (Exception)
            {
                m_oSimulator.SetErrorAnswer(0, "Illegal rvalue for the specified value name.");
                return;
            }
            // Reached only after both the table entry and m_sEnergy hold the new value.
            m_oSimulator.SetOkAnswer();
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Provides the key of the attenuator settings dependent on the current read mode.
        /// "flashType" could be currently "ENERGY".
        /// </summary>
        /// <param name="flashType"></param>
        /// <returns></returns>
        private string GetFlashTypeKey(string flashType)
        {
            // Builds the table key from the simulator's read mode: the mode text, then a dot and
            // ReadModeOptions when that is not empty, then .ENERGY. A read mode printing as ABS
            // with no options gives ABS.ENERGY, and FI with TOP gives FI.TOP.ENERGY. Any flashType
            // other than ENERGY gives an empty string.
            string returnKey = "";

            switch (flashType)
            {
                case "ENERGY":
                    {
                        returnKey = m_oSimulator.ReadMode.ToString();
                        if (m_oSimulator.ReadModeOptions.Length > 0)
                        {
                            returnKey += "." + m_oSimulator.ReadModeOptions;
                        }
                        returnKey += ".ENERGY";
                        break;
                    }                
            }
            return returnKey;
        }

        #endregion private methods
 
    } // SimulatorFlash

    /// <summary>
    /// Instrument status definition for simulation
    /// </summary>
    public class InstrumentStatus
    {
        #region public nested types
        /// <summary>
        /// Kinds of progress detail that can go with a status: none, a counter, a time, a
        /// percentage or text.
        /// </summary>
        public enum ProgressInfoType { None, Counter, Time, Percentage, Text };
        /// <summary>
        /// Unnumbered members continue from StandyBy = 0, so PowerDown is 1, PowerUp 2, Parked 3,
        /// Busy 4 and BusyInBackground 5, with Message fixed at 6. eIdle and Ok are aliases of
        /// StandyBy, and eAbsorbanceMeasurement is an alias of Busy. Comparisons and switches
        /// cannot tell aliases apart, and ToString may show either name for such a value.
        /// </summary>
        public enum Status { Undefined = -65535, Cancel = -2, Error = -1, StandyBy = 0, PowerDown, PowerUp, Parked, Busy, BusyInBackground, Message = 6, eIdle = StandyBy, Ok = StandyBy, eAbsorbanceMeasurement = Busy };
        #endregion public nested types

        #region private members
        /// <summary>
        /// A new instance reports Undefined until a Set call changes it.
        /// </summary>
        private Status m_eStatus = Status.Undefined;
        private ProgressInfoType m_eInfoType;
        /// <summary>
        /// -1 stands for no progress number set.
        /// </summary>
        private int m_iInfoNum = -1;
        private string m_sInfoText;
        #endregion private members

        #region public properties

        public InstrumentStatus.Status Value
        {
            get { return m_eStatus; }
            set { m_eStatus = value; }
        }
        public InstrumentStatus.ProgressInfoType InfoType
        {
            get { return m_eInfoType; }
            set { m_eInfoType = value; }
        }
        public int InfoNum
        {
            get { return m_iInfoNum; }
            set { m_iInfoNum = value; }
        }
        public string InfoText
        {
            get { return m_sInfoText; }
            set { m_sInfoText = value; }
        }
        #endregion public properties

        #region constructors

        public InstrumentStatus()
        {
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Changes only the status; the info type, number and text keep their previous values.
        /// </summary>
        public void Set(InstrumentStatus.Status eStatus)
        {
            m_eStatus = eStatus;
        }

        /// <summary>
        /// Sets a numeric progress detail along with the status; InfoText is left as it was.
        /// </summary>
        public void Set(Status status, ProgressInfoType type, int infoNum)
        {
            m_eStatus = status;
            m_eInfoType = type;
            m_iInfoNum = infoNum;
        }

        /// <summary>
        /// Marks the detail as Text and stores the text; InfoNum keeps its old value.
        /// </summary>
        public void SetText(Status eStatus, string sInfoText)
        {
            m_eStatus = eStatus;
            m_eInfoType = ProgressInfoType.Text;
            m_sInfoText = sInfoText;
        }
        #endregion public methods
    } // class InstrumentStatus

    /// <summary>
    /// Base for GarlarioSAPIAliasSimulator, used to show full alias when
    /// instrument simulator is used
    /// </summary>
    public class SimulatorAlias : ISimulatorModule
    {
        #region private members

        // for module specific settings at the simulator
        private CommonSimulator m_oSimulator = null;

        #endregion private members

        #region constructors

        /// <summary>
        /// Holds no state of its own; the alias lives in the simulator's Alias property.
        /// </summary>
        public SimulatorAlias(CommonSimulator oSimulator)
            : base()
        {
            m_oSimulator = oSimulator;
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Nothing to prepare, since the alias is read from and written to the simulator directly.
        /// </summary>
        public void Initialize()
        {
        }

        #region ISimulatorModule implementation

        /// <summary>
        /// Same busy and power gate and the same split as the other modules; it claims only ?ALIAS
        /// and ALIAS.
        /// </summary>
        public bool HandleCommand(string sDecodedCmd)
        {
            // allow only if instrument not busy, not powering down or in power-up
            if (m_oSimulator.IsBusy()) return false;
            if (m_oSimulator.IsPowerDown() || m_oSimulator.IsPowerUp()) return false;

            string[] sCmd;
            // parse command
            sCmd = sDecodedCmd.Split(" ".ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);
            string sTag = sCmd[0].ToUpper();
            string sPar = sCmd.Length == 2 ? sCmd[1] : "";
            // parse multiple parameters
            string[] sParam = sPar.Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            switch (sTag)
            {
                case "?ALIAS":
                    {
                        ProcessCommandAliasRequest(sParam);
                        break;
                    }
                case "ALIAS":
                     {
                         ProcessCommandAliasSetting(sParam);
                        break;
                    }
                default:
                    {
                        // not handled here
                        return false;
                    }
            }
            // we handled command
            return true;
        } // SimulatorAlias.ISimulatorModule implementation

        #endregion ISimulatorModule implementation

        #endregion public methods

        #region private methods


        /// <summary>
        /// ?ALIAS takes no parameters, and any extra token is refused. The answer is the
        /// simulator's Alias as it stands, with Busy set only around that answer.
        /// </summary>
        private void ProcessCommandAliasRequest(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);

            // Check for valid parameter count
            if (sParam.Length != 0)
            {
                m_oSimulator.SetErrorAnswer(0, "Wrong parameters");
                return;
            }
  
            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            /* Now get Alias string */
            m_oSimulator.SetAnswer(m_oSimulator.Alias);
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        } // SimulatorAlias.ProcessCommandAliasRequest 

        private void ProcessCommandAliasSetting(object param)
        {
            string[] sParam;

            m_oSimulator.GetParams(param, out sParam);

            // recognized: "*ALIAS" "ALIAS [alias]"

            // Check for valid parameter count
            if (sParam.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(3, "Wrong number of parameters.");
                return;
            }

            /* Set new Alias */
            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);

            m_oSimulator.Alias = sParam[0];
            m_oSimulator.SetOkAnswer();
            m_oSimulator.SetStatus(InstrumentStatus.Status.StandyBy);
        } // SimulatorAlias.ProcessCommandAliasSetting:
        #endregion private methods
    } // class SimulatorAlias  

    /// <summary>
    /// Class to simulate additional/individual logic for a specific device within Complex Applications
    /// (subclass of ModuleSim). For more complex application, create specific class for this
    /// </summary>
    public class ModuleSimFIL : ModuleSim 
    {
        /// <summary>
        /// Passes the identity and memory sizes to ModuleSim unchanged. It then adds three logical
        /// positions, EX, EM and MIRROR, to the m_LogicalPosition table inherited from the base;
        /// each starts at IN and allows IN, OUT and INIT.
        /// </summary>
        public ModuleSimFIL(string sName
                      , string sFullname
                      , string sVersionInfo
                      , string sHardwareVersionInfo
                      , int memsize
                      , int flashsize
                      , int eepromsize) :
          base(sName, sFullname, sVersionInfo, sHardwareVersionInfo, memsize, flashsize, eepromsize)
        {
            m_LogicalPosition.Add("EX", new StringValue("IN", "IN|OUT|INIT"));
            m_LogicalPosition.Add("EM", new StringValue("IN", "IN|OUT|INIT"));
            m_LogicalPosition.Add("MIRROR", new StringValue("IN", "IN|OUT|INIT"));
        }
        /// <summary>
        /// SimulatorFIL specific Command processing - call with ProcessCommand(string[] sParams) after overriding this member.
        /// </summary>
        /// <param name="sParams"></param>
        /// <returns></returns>
        public override string ProcessCommand(string[] sParams)
        {
            // Returns the answer text instead of writing it to the simulator. Only the FIL module
            // name, in any case, is handled here, with the second parameter as the subcommand:
            // read commands get a random number, set commands get +, other Q commands get ST, and
            // everything else gets an ERR000 text. Any other module name is passed to
            // ModuleSim.ProcessCommand.
            string answer = "-";
            switch (sParams[0].ToUpper())
            {
                case "FIL":
                    {
                        switch ( sParams[1].ToUpper() )
                        {
                            case "GES":
                            case "RMO":
                            case "RCP":
                            case "RMP":
                            case "RTO":
                            {
                                    // Random.Next excludes its upper bound, so the answer lies
                                    // from -50 to 49; a new Random is created on every call.
                                    System.Random rnd = new System.Random();
                                    answer = rnd.Next(-50, 50).ToString();
                                    break;
                            }
                            case "MMH":
                            case "MMA":
                            case "MMR":
                            case "SFP":
                            case "SMO":
                            case "SPM":
                            case "SWF":
                            case "STE":
                            {
                                    // These subcommands are answered with + and change no state.
                                    answer = "+";
                                    break;
                            }
                            default:
                            {
                                // The first letter is compared after upper-casing, so qxx and QXX
                                // both get ST.
                                if (sParams[1].ToUpper()[0] == 'Q')
                                {
                                    answer = "ST";
                                }
                                else
                                {
                                    // {0:000} pads the code to three digits, giving ERR000,
                                    // followed by the module and subcommand as they were sent.
                                    answer = String.Format("ERR{0:000}: Command handling not implemented for the specified module {1} - {2}.",
                                            0,
                                            sParams[0],
                                            sParams[1]);
                                }
                                break;
                            }
                        }
                        break;
                    }
                default:
                    {
                        return base.ProcessCommand(sParams);
                    }
            }
            return answer;
        }
        
    }    // class ModuleSimFil
} // namespace Garlario.At.Communication.Port.SIM.Common

#endregion
