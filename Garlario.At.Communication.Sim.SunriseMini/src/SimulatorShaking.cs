/*
 * Simulates an instrument's shaking module: it takes decoded text commands, answers queries about
 * supported ranges and current settings, stores new settings, and runs a timed shake.
 * HandleCommand filters by the shared simulator's state, splits the text into a command name and
 * tokens, and passes the tokens to one of three processors. Each processor sets the simulator
 * status to Busy, writes an answer or error, then sets it back to Ok. For "SHAKING ON", the Ok
 * status is left to a background thread running ProcessingCommandShaking, which counts down the
 * shaking time. Initialize has to run before any command reaches a processor, since the ranges and
 * values it creates are null until then.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Communication.Port.SIM.Common;


namespace Garlario.At.Communication.Port.SIM.SunriseMini
{
    #region SimulatorShaking class definition

    /// <summary>
    /// Keeps the shaking settings changed by commands and sends every answer and status change
    /// through the CommonSimulator it was given.
    /// </summary>
    public class SimulatorShaking : ISimulatorModule
    {
        #region members

        /// <summary>
        /// currently set shaking amplitude
        /// </summary>
        private int m_iShakingAmplitude;

        /// <summary>
        /// currently set shaking frequency
        /// </summary>
        private int m_iShakingFrequency;

        /// <summary>
        /// supported shaking amplitudes
        /// </summary>
        private NumRange m_ShakingAmplitudes;

        /// <summary>
        /// supported shaking frequencies
        /// </summary>
        private NumRange m_ShakingFrequencies;

        /// <summary>
        /// supported shaking modes
        /// </summary>
        private StringValue m_ShakingMode;

        /// <summary>
        /// currently set shaking time in seconds
        /// </summary>
        private NumValue m_ShakingTime;

        /// <summary>
        /// hardwired shaking parameter as a dictionary
        /// </summary>
        private Dictionary<string, string> m_ShakingConsts;

        /// <summary>
        /// shaking parameters as a language dependent dictionary
        /// </summary>
        private StringRange m_ShakingNames;


        /// <summary>
        /// reference to common simulator object
        /// </summary>
        private CommonSimulator m_oSimulator;

        #endregion

        #region constructors

        /// <summary>
        /// Only stores the simulator reference; all ranges and values stay null until Initialize is
        /// called.
        /// </summary>
        public SimulatorShaking(CommonSimulator oSimulator)
        {
            m_oSimulator = oSimulator;
        }

        #endregion

        #region ISimulatorModule implementation

        public void Initialize()
        {
            // ranges
            m_ShakingAmplitudes = new NumRange("4375|4375|2800|14200");
            // The current amplitude and frequency start at the First entry of their ranges as
            // NumRange parses these strings.
            m_ShakingFrequencies = new NumRange("78|92|123|20");
            m_ShakingMode = new StringValue("LINEAR", "LINEAR");
            // currently set values
            m_iShakingAmplitude = m_ShakingAmplitudes.First;
            m_iShakingFrequency = m_ShakingFrequencies.First;

            // "SHAKING ON" reads this value as seconds and multiplies it by 1000 to get
            // milliseconds for the busy time and the countdown.
            m_ShakingTime = new NumValue(30, "1~999:1");  // 30s, min, max, increment
            // predefined parameter values
            m_ShakingConsts = new Dictionary<String, String>();
            // "#SHAKING CONST.LINEAR" answers with this entry's value; LINEAR is the only key, so
            // any other constant name gets no answer.
            m_ShakingConsts.Add("LINEAR", "0|0");
            // names + constant
            m_ShakingNames = new StringRange("Low|Normal|High|Wide");

        }


        /// <summary>
        /// Returns false, with no answer set, while the simulator is busy or in a power-down or
        /// power-up phase, and for unknown command names. True means one of the processors ran.
        /// </summary>
        public bool HandleCommand(string sDecodedCmd)
        {
            // check, if current sitation means Error or ...
            if (m_oSimulator.IsBusy())
            {
                return false;
            }
            if (m_oSimulator.IsPowerDown() || m_oSimulator.IsPowerUp())
            {
                return false;
            }

            string sCmd, sParam;
            string[] params_;

            // divide to command name and parameters
            string[] parts = sDecodedCmd.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // The split count of 2 keeps everything after the first space as one string, e.g.
            // "SHAKING amplitude=4375" gives sCmd "SHAKING" and sParam "amplitude=4375".
            sCmd = parts[0].ToUpper();
            sParam = (parts.Length == 2) ? parts[1] : "";
            // Tokens split on spaces and commas, so "SHAKING AMPLITUDE = 4375" becomes three
            // tokens and fails the one-token check in the processors.
            params_ = sParam.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Names are compared in upper case: '#' asks for supported ranges, '?' asks for
            // current values, and the bare name sets a value or starts shaking.
            switch (sCmd)
            {
                case "#SHAKING": // to check supported ranges
                    ProcessCommandShakingRange(params_);
                    break;

                case "?SHAKING":  // to query recently set parameters
                    ProcessCommandShakingRequest(params_);
                    break;

                case "SHAKING":  // to execute shaking
                    ProcessCommandShaking(params_);
                    break;

                default:
                    return false;
            }

            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Answers the supported range of one named parameter. The wrong-count error is set before
        /// Busy, so status is not touched in that case.
        /// </summary>
        private void ProcessCommandShakingRange(object param)
        {
            string[] params_;
            m_oSimulator.GetParams(param, out params_);

            if (params_.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(InstrumentError.CmdSyntaxError, "Wrong number of parameters.");
                return;
            }

            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            string[] sShakingConstants;
            string sShakingParamSet;
            switch (params_[0].ToUpper())
            {
                case "AMPLITUDE":
                    m_oSimulator.SetAnswer(m_ShakingAmplitudes.ToString());
                    break;

                case "FREQUENCY":
                    m_oSimulator.SetAnswer(m_ShakingFrequencies.ToString());
                    break;

                case "MODE":
                    m_oSimulator.SetAnswer(m_ShakingMode.Range.ToString());
                    break;

                case "TIME":
                   m_oSimulator.SetAnswer(m_ShakingTime.Range.ToString());
                    break;

                case "NAME":
                    m_oSimulator.SetAnswer(m_ShakingNames.ToString());
                    break;

                default:
                    // Any other argument is split on dots, e.g. "const.linear" becomes ["CONST",
                    // "LINEAR"] and answers "0|0".
                    sShakingConstants = params_[0].ToUpper().Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    switch (sShakingConstants[0])
                    {
                        case "CONST":
                            // An unknown constant name produces no answer at all. An argument such
                            // as "CONST" without a dot-separated name is a wrong parameter.
                            if (sShakingConstants.Length < 2)
                            {
                                m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                            }
                            else if (m_ShakingConsts.TryGetValue(sShakingConstants[1].ToUpper(), out sShakingParamSet))
                            {
                                m_oSimulator.SetAnswer(sShakingParamSet);
                            }
                            break;
                        default:
                            m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                            break;
                    }
                    break;
            }

            m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
        }


        /// <summary>
        /// Answers the current value of AMPLITUDE, FREQUENCY, MODE or TIME. NAME is accepted only
        /// by the range query, so it gets "Wrong parameter." here.
        /// </summary>
        private void ProcessCommandShakingRequest(object param)
        {
            string[] params_;
            m_oSimulator.GetParams(param, out params_);

            if (params_.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(InstrumentError.CmdSyntaxError, "Wrong number of parameters.");
                return;
            }

            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            switch (params_[0].ToUpper())
            {
                case "AMPLITUDE":
                    m_oSimulator.SetAnswer(m_iShakingAmplitude.ToString());
                    break;

                case "FREQUENCY":
                    m_oSimulator.SetAnswer(m_iShakingFrequency.ToString());
                    break;

                case "MODE":
                    m_oSimulator.SetAnswer(m_ShakingMode.Value.ToString());
                    break;

                case "TIME":
                    m_oSimulator.SetAnswer(m_ShakingTime.Value.ToString());
                    break;

                default:
                    m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                    break;
            }

            m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
        }


        /// <summary>
        /// Handles "SHAKING key=value" to change one setting, or "SHAKING ON" to start the timed
        /// shake. Every path except ON sets status back to Ok before it returns.
        /// </summary>
        private void ProcessCommandShaking(object param)
        {
            string[] params_;
            m_oSimulator.GetParams(param, out params_);

            if (params_.Length != 1)
            {
                m_oSimulator.SetErrorAnswer(InstrumentError.CmdSyntaxError, "Wrong number of parameters.");
                return;
            }

            m_oSimulator.SetStatus(InstrumentStatus.Status.Busy);
            string paramStr = params_[0];
            // Splits on '=', e.g. "TIME=60" gives ["TIME", "60"], while "ON" gives ["ON"].
            string[] wordPair = paramStr.Split('=');
            switch (wordPair[0].ToUpper())
            {
                case "AMPLITUDE":
                case "FREQUENCY":
                case "MODE":
                case "TIME":
                    // The four setting keys need exactly one '='. "TIME=1=2" has three parts and
                    // gets a syntax error. "TIME=" has two parts, passes this check, and then
                    // fails conversion with "Wrong parameter." Status is reset here because Busy
                    // was already set.
                    if (wordPair.Length != 2)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdSyntaxError, "Wrong number of parameters.");
                        m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
                        return;
                    }
                    break;

                default:
                    break;
            }

            switch (wordPair[0].ToUpper())
            {
                case "AMPLITUDE":
                    try
                    {
                        // Convert.ToInt32 throws FormatException for non-numeric text and
                        // OverflowException beyond the int range; both are caught below. The value
                        // is stored only if Exists accepts it, and the error text quotes the range
                        // string.
                        int iAmplitude = Convert.ToInt32(wordPair[1]);
                        if (m_ShakingAmplitudes.Exists(iAmplitude))
                        {
                            m_iShakingAmplitude = iAmplitude;
                            m_oSimulator.SetOkAnswer();
                        }
                        else
                        {
                            m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range (" + m_ShakingAmplitudes.ToString() + ")");
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    catch (FormatException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                    }
                    catch (OverflowException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    break;

                case "FREQUENCY":
                    try
                    {
                        // Same checks as amplitude, but against the frequency range and the
                        // current frequency.
                        int iFrequency = Convert.ToInt32(wordPair[1]);
                        if (m_ShakingFrequencies.Exists(iFrequency))
                        {
                            m_iShakingFrequency = iFrequency;
                            m_oSimulator.SetOkAnswer();
                        }
                        else
                        {
                            m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range (" + m_ShakingFrequencies.ToString() + ")");
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    catch (FormatException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                    }
                    catch (OverflowException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    break;

                case "MODE":
                    try
                    {
                        // The mode text is passed on exactly as given, with no upper-casing. Only
                        // an ArgumentOutOfRangeException from the setter becomes an error answer.
                        m_ShakingMode.Value = wordPair[1];
                        m_oSimulator.SetOkAnswer();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    break;

                case "TIME":
                    try
                    {
                        // Range checking is left to the NumValue setter; any
                        // ArgumentOutOfRangeException it throws is reported as "Argument out of
                        // Range."
                        m_ShakingTime.Value = Convert.ToInt32(wordPair[1]);
                        m_oSimulator.SetOkAnswer();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    catch (FormatException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                    }
                    catch (OverflowException)
                    {
                        m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Argument out of Range.");
                    }
                    break;
                    
                // Only the four setting keys get the '=' check, so "ON=1" also reaches this case.
                // The busy time is one second longer than the shake, e.g. 30 s gives 30 * 1000 +
                // 1000 = 31000 ms.
                case "ON":
                    // to set busy time
                    m_oSimulator.SetBusyTime((1000 * m_ShakingTime.Value) + 1000);
                    // Called before the thread starts, while status is still the Busy set above.
                    m_oSimulator.ProcessCommandStatus(param);
                    // start async form Thread with animation
                    m_oSimulator.ThreadProcessing = new System.Threading.Thread(this.ProcessingCommandShaking);
                    m_oSimulator.ThreadProcessing.Name = "Shaking Simulation Thread";
                    // The worker thread gets the caller's UI culture, so culture-dependent text it
                    // produces matches the calling thread.
                    m_oSimulator.ThreadProcessing.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    m_oSimulator.ThreadProcessing.Priority = ThreadPriority.Normal;
                    m_oSimulator.ThreadProcessing.Start(params_);
                    // Status stays Busy here; the worker sets it to Ok when the countdown ends or
                    // fails.
                    return; // Don't execute the code below.  The status will be set in ProcessingCommandShaking once the action has been completed.

                default:
                    m_oSimulator.SetErrorAnswer(InstrumentError.CmdValueWrong, "Wrong parameter.");
                    break;
            }

            // Reached by every path except ON and the early error returns, so the Busy status set
            // above never stays in place.
            m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
        }

        /// <summary>
        /// Runs on the worker thread started by "SHAKING ON". It counts down the shaking time,
        /// refreshing the simulator's remaining busy time, and finally reports Ok.
        /// </summary>
        private void ProcessingCommandShaking(object param)
        {
            try
            {
                // The countdown length in ms comes from the current shaking time, e.g. 30 s gives
                // 30000.
                TimeoutTicker timeoutTicker = new TimeoutTicker(1000 * m_ShakingTime.Value);

                timeoutTicker.Start();
                // The loop ends on timeout or when the simulator reports a cancel. A cancel still
                // ends with status Ok and a normal status answer.
                while (!timeoutTicker.IsTimeout() && (!m_oSimulator.IsCanceled()))
                {
                    // to update busy time
                    m_oSimulator.SetBusyTime((int)timeoutTicker.RemainingTicks);
                    // Without real-time simulation, the loop breaks after one busy-time update, so
                    // the shake completes at once. Otherwise it polls every 300 ms.
                    if (m_oSimulator.IsRealtimeSimulation == false)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(300);
                    }
                }

                // Ok is set before the answer is built, so StatusAsString reflects the finished
                // state.
                m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
                m_oSimulator.SetAnswer(m_oSimulator.StatusAsString());
            }
            catch (ThreadInterruptedException tie)
            {
                // Each catch sets an error answer naming the method that threw and still returns
                // status to Ok, so the simulator does not stay Busy after a failed shake.
                m_oSimulator.SetErrorAnswer(InstrumentError.AsyncThreadInterrupted
                    , "Instrument function interrupted externaly from " + tie.TargetSite);
                m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
            }
            catch (ThreadAbortException tae)
            {
                m_oSimulator.SetErrorAnswer(InstrumentError.AsyncThreadAborted
                    ,"Instrument function aborted externaly from " + tae.TargetSite);
                m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
            }
            catch (Exception ex)
            {
                m_oSimulator.SetErrorAnswer(InstrumentError.AsyncThreadUnknownException,
                    "Unknown exception thrown from " + ex.TargetSite);
                m_oSimulator.SetStatus(InstrumentStatus.Status.Ok);
            }
        }

        #endregion
    }

    #endregion
}
