/*
 * Simulates an instrument's temperature, preparation and fluorescence-scan commands, and manages
 * the hidden form that carries the simulator's tray icon. Command handlers check their parameters,
 * set the status to Busy, update shared per-part or per-label state and send answers. The
 * fluorescence prepare and scan handlers send a binary header straight away and then start a
 * worker thread on m_threadProcessing, passing a dictionary of arguments. That worker builds the
 * binary data blocks, sends them, and finally returns the status to StandyBy. The scan helpers
 * turn the 1-based emission and excitation settings arrays into a flat list of wavelength items
 * that both the header size calculation and the worker rely on.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Common;
using Garlario.At.Instrument.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    /// Basisklasse für Komponentensimulationen.
    /// Es werden bereits alle Basisfunktionen der Komponentensimulation
    /// dargestellt, einschliesslich Einrichtung des Simulationsthreads und
    /// SimulationNotifyIcon Icon (TrayIcon).
    /// Von dieser Klasse wird die Komponentensimulation abgeleitet.
    /// Die Abgeleitete Komponente muss dann die
    /// jedes Kommando bearbeitenden Funktionen der Komponente simulieren. 
    /// </summary>
    public abstract partial class CommonSimulator : ISimulator
    {
        /// <summary>
        /// Lets TerminateNotifyIcon call itself through form.Invoke, so the form is closed on the
        /// thread that owns it.
        /// </summary>
        delegate void TerminateNotifyIconDelegate();

        #region Methoden zur Behandlung der Temperatur

        /// <summary>
        /// Reports the temperature of PLATE or CUVETTE. Before answering, it recomputes
        /// m_CurrentTemperature from the stored start point, which means reading the temperature
        /// also updates the shared current value that ProcessCommandTemperature later takes as a
        /// new start temperature.
        /// </summary>
        private void ProcessCommandTemperatureRequest(object param)
        {
            string[] aParams;
            GetParams(param, out aParams);
            // Accepts the part name alone or the part name plus a selector. Both error returns
            // happen before Busy is set, so the status stays as it was.
            if (aParams.Length < 1 || aParams.Length > 2)
            {
                SetErrorAnswer(0, "Wrong parameters.");
                return;
            }
            //get current temperature
            string sPart = aParams[0].ToUpper();
            if (sPart != "PLATE" && sPart != "CUVETTE")
            {
                SetErrorAnswer(0, "Wrong parameter.");
                return;
            }
            // Busy is set only after the part has been validated, and every path from here on
            // reaches the StandyBy reset at the end.
            SetStatus(InstrumentStatus.Status.Busy);
            if (m_Heating[sPart].Value.ToUpper() == "ON")
            {
                // Heating: the value approaches the target with an 8 second time constant. For
                // example, start 25, target 37 and 8000 ms elapsed give diff 12, and 12*e^-1 =
                // 4.41 truncates to 4, so the current value is 33. The int cast truncates toward
                // zero, which can hold the value one degree short of the target until the
                // remaining difference drops below 1.
                int iDiff = m_Temperature[sPart].Value - m_StartTemperature[sPart];
                m_CurrentTemperature[sPart] = m_Temperature[sPart].Value - (int)(iDiff * Math.Exp(-(Environment.TickCount - m_StartTemperatureTime[sPart]) / 1000d / 8d));
            }
            else
            {
                // Not heating: the value decays from the start temperature toward the environment
                // temperature with the same 8 second curve. For example, start 37, environment 22
                // and 16000 ms elapsed give 15*e^-2 = 2.03, which truncates to 2, so the current
                // value is 24.
                int iDiff = m_StartTemperature[sPart] - m_EnvironmentTemperature[sPart];
                m_CurrentTemperature[sPart] = m_EnvironmentTemperature[sPart] + (int)(iDiff * Math.Exp(-(Environment.TickCount - m_StartTemperatureTime[sPart]) / 1000d / 8d));
            }

            if (aParams.Length > 1)
            {
                // The selector is case-insensitive. CURRENT, TARGET and STATUS each return a
                // single value.
                switch (aParams[1].ToUpper())
                {
                    case "CURRENT":
                        SetAnswer(m_CurrentTemperature[sPart].ToString());
                        break;
                    case "TARGET":
                        SetAnswer(m_Temperature[sPart].Value.ToString());
                        break;
                    case "STATUS":
                        SetAnswer(m_Heating[sPart].Value);
                        break;
                    // Any other selector, and a missing selector, returns
                    // "current,target,heating", for example "33,37,ON".
                    default:
                        SetAnswer(m_CurrentTemperature[sPart] + "," + m_Temperature[sPart].Value + "," + m_Heating[sPart].Value);
                        break;
                }
            }
            else
            {
                SetAnswer(m_CurrentTemperature[sPart] + "," + m_Temperature[sPart].Value + "," + m_Heating[sPart].Value);
            }
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        /// <summary>
        /// Sets the heating status or target temperature of PLATE or CUVETTE from a "KEY=VALUE"
        /// argument. Before the change it recomputes the current temperature, so that a heating
        /// switch can start its new curve from where the old curve had reached.
        /// </summary>
        protected virtual void ProcessCommandTemperature(object param)
        {
            string[] aParams;
            GetParams(param, out aParams);
            // Exactly two parameters are required: the part name and the KEY=VALUE pair.
            if (aParams.Length != 2)
            {
                SetErrorAnswer(0, "Wrong parameter.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);
            // The second parameter is expected as "KEY=VALUE". Without '=' aParts has one element,
            // and reading aParts[1] then throws IndexOutOfRangeException, which the catch below
            // answers as a wrong parameter.
            string[] aParts = aParams[1].Split('=');
            // An unknown part is answered with "Wrong parameter" before the dictionaries are
            // indexed.
            string sPart = aParams[0].ToUpper();
            if (sPart != "PLATE" && sPart != "CUVETTE")
            {
                SetErrorAnswer(0, "Wrong parameter");
                // Busy was already set above, so this early return has to restore StandyBy itself.
                SetStatus(InstrumentStatus.Status.StandyBy);
                return;
            }
            if (m_Heating[sPart].Value.ToUpper() == "ON")
            {
                //current temp is target temp minus difference between start and target temp, taken in count exponential approximation with tempging time
                int iDiff = m_Temperature[sPart].Value - m_StartTemperature[sPart];
                // This handler uses a 300 second time constant, while the request handler uses 8
                // seconds, so the two can compute different current values for the same moment.
                // For example, diff 12 after 300000 ms gives 12*e^-1 = 4.41, which truncates to 4.
                m_CurrentTemperature[sPart] = m_Temperature[sPart].Value - (int)(iDiff * Math.Exp(-(Environment.TickCount - m_StartTemperatureTime[sPart]) / 1000d / 300d));
            }
            else
            {
                //current temp is starting temp minus difference between starting temp and environment temperature, taken in count exponential approximation with tempging time
                int iDiff = m_StartTemperature[sPart] - m_EnvironmentTemperature[sPart];
                // Cooling example with the 300 second constant: start 37, environment 22 and
                // 600000 ms elapsed give 15*e^-2 = 2.03, which truncates to 2, so the current
                // value is 24.
                m_CurrentTemperature[sPart] = m_EnvironmentTemperature[sPart] + (int)(iDiff * Math.Exp(-(Environment.TickCount - m_StartTemperatureTime[sPart]) / 1000d / 300d));
            }

            switch (sPart)
            {
                case "PLATE":
                case "CUVETTE":
                    try
                    {
                        switch (aParts[0].ToUpper())
                        {
                            case "STATUS":
                                // The heating value is stored in upper case, and the ON
                                // comparisons in both handlers upper-case it again. The start
                                // temperature and start time are reset to the value just computed
                                // and to now, so the new curve continues from the current reading
                                // instead of jumping.
                                m_Heating[sPart].Value = aParts[1].ToUpper();
                                m_StartTemperature[sPart] = m_CurrentTemperature[sPart];
                                m_StartTemperatureTime[sPart] = Environment.TickCount;
                                break;
                            case "TARGET":
                                // Convert.ToInt32 throws FormatException on non-numeric text, and
                                // that exception is answered by the catch below.
                                m_Temperature[sPart].Value = System.Convert.ToInt32(aParts[1]);
                                break;
                            default:
                                // Any key other than STATUS, including an empty one, is treated
                                // like TARGET and sets the target from the value text.
                                m_Temperature[sPart].Value = System.Convert.ToInt32(aParts[1]);
                                break;
                        }
                        // OK is sent only if the assignment completed. A failed conversion or a
                        // missing value jumps to one of the catch blocks instead.
                        SetOkAnswer();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        SetErrorAnswer(0, "Argument out of Range");
                    }
                    catch (IndexOutOfRangeException)
                    {
                        SetErrorAnswer(0, "Wrong parameter");
                    }
                    catch (FormatException)
                    {
                        SetErrorAnswer(0, "Wrong parameter");
                    }
                    break;
                default:
                    SetErrorAnswer(0, "Wrong parameter");
                    break;
            }
            // Reached after both the OK and the error answers, so the part's status always returns
            // to StandyBy when this method returns normally.
            SetStatus(InstrumentStatus.Status.StandyBy);
        }

        #endregion

        #region Methoden zum Vorbereiten der Messungen

        /// <summary>
        /// Dispatches PREPARE to the handler for the current read mode. The single parameter is
        /// passed on as the SUPPORTED_PARAMETER_TYPE entry of a string dictionary, for example REF
        /// or NOREF for fluorescence.
        /// </summary>
        private void ProcessCommandPrepare(object param)
        {
            string[] aParams;
            GetParams(param, out aParams);
            // Anything other than exactly one parameter is rejected before the status changes.
            if (aParams.Length != 1)
            {
                SetErrorAnswer(0, "Wrong or missing parameter.");
                return;
            }
            SetStatus(InstrumentStatus.Status.Busy);
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add(SUPPORTED_PARAMETER_TYPE, aParams[0]);

                // Only LUM, FI, ABS and FP have a prepare handler. Any other read mode is answered
                // with an error while the status is still Busy, and the finally block then resets
                // it.
                switch (m_eReadMode)
                {
                    case READMODE.LUM:
                        ProcessCommandPrepareForLumi(dict);
                        break;
                    case READMODE.FI:
                        ProcessCommandPrepareForFluorescence(dict);
                        break;
                    case READMODE.ABS:
                        ProcessCommandPrepareForAbsorbance(dict);
                        break;
                    case READMODE.FP:
                        ProcessCommandPrepareForPolarization(dict);
                        break;
                    default:
                        SetErrorAnswer(0, "No prepare implemented for the selected measurement mode.");
                        break;
                }
            }
            finally
            {
                // Runs whenever the dispatched handler returns or throws. For fluorescence that is
                // right after its worker thread has been started, not after the worker has sent
                // its data.
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        #endregion

        #region Methoden zum Behandeln des TrayIcon


        /// <summary>
        /// Creates the tray icon form only once and keeps it in m_notifyIconForm. Later calls only
        /// set NotifyIconVisibleDelayed again.
        /// </summary>
        private void InitializeNotifyIcon()
        {
            if (m_notifyIconForm == null)
            {
                m_notifyIconForm = new NotifyIconForm(this);
                m_notifyIconForm.NotifyIcon.BalloonTipTitle = m_sNotifyIconBalloonTip;
                m_notifyIconForm.Text = m_sNotifyIconCaption;
                m_notifyIconForm.AboutSimulatorToolStripMenuItem.Text = "About " + m_sNotifyIconCaption + "...";
                // Both the icon and the form start hidden. Show is then called on the
                // still-invisible form so that a live window exists for the tray icon and for
                // later Invoke calls.
                m_notifyIconForm.NotifyIconVisible = false;
                m_notifyIconForm.Visible = false;
                m_notifyIconForm.Show();                
            }
            // Set on every call, including when the form already exists, so repeated
            // initialisation requests the icon again.
            m_notifyIconForm.NotifyIconVisibleDelayed = true;            
        }

        /// <summary>
        /// Hides, closes and disposes the tray icon form, then clears m_notifyIconForm, so a later
        /// InitializeNotifyIcon builds a new form.
        /// </summary>
        private void TerminateNotifyIcon()
        {
            if (m_notifyIconForm != null)
            {
                // The local copy keeps the InvokeRequired check and the Close and Dispose calls on
                // the same instance, even if the field is cleared in the meantime.
                NotifyIconForm form = m_notifyIconForm;

                if (form.InvokeRequired)
                {
                    // From a foreign thread the method re-enters itself on the form's thread
                    // through Invoke. Invoke waits for that call to finish, and the re-entrant
                    // call takes the else branch.
                    form.Invoke(new TerminateNotifyIconDelegate(this.TerminateNotifyIcon));
                }
                else
                {
                    // The icon is hidden before Close and Dispose so it is not left behind in the
                    // tray. The field is cleared last, after the form has been disposed.
                    form.NotifyIconVisible = false;
                    form.Close();
                    form.Dispose();
                    form = null;
                    m_notifyIconForm = null;
                }
            }
        }
        #endregion

        #region Exponential scan values
        /// <summary>
        /// Used to specify, if the scan values shall increase exponentially
        /// for test purposes
        /// </summary>
        public bool IncreaseValues
        {
            // Read by the scan worker for every read value and again at the end of each completed
            // scan.
            get { return m_bIncreaseValues; }
            set { m_bIncreaseValues = value; }
        }
        /// <summary>
        /// The current exponent value used to calculate the exponential increase
        /// </summary>
        public int CurrentExponent
        {
            // Used as the power of 1.5 that scan samples are multiplied by. The scan worker raises
            // it by one per scan and caps it at 15.
            get { return m_iCurrentExponent; }
            set { m_iCurrentExponent = value; }
        }
        #endregion

        #region Methoden zum Vorbereiten der Messungen für Fluoreszens

        /// <summary>
        /// Handles PREPARE in fluorescence mode. It sends the binary header on the calling thread,
        /// then leaves the data and the status answer to a worker thread that re-reads the same
        /// dictionary.
        /// </summary>
        private void ProcessCommandPrepareForFluorescence(object param)
        {
            List<FluorescenceScanItem> scanItems = this.GetFluorescenceScanItems();
            // A null list means GetFluorescenceScanItems has already sent an error answer, so the
            // method returns without answering again. The list is fetched here only to check that
            // the settings are valid.
            if (scanItems == null)
            {
                return;
            }
            Dictionary<string, string> dict = (Dictionary<string, string>)param;
            string type;
            if (!dict.TryGetValue(SUPPORTED_PARAMETER_TYPE, out type))
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "Wrong preparation type.");
                return;
            }
            // Set before the type is checked, so an unknown type still marks the measurement as
            // prepared.
            m_bMeasurementPrepared = true;
            switch (type)
            {
                case "REF":
                    {
                        // A reference gain of 100 makes the term Math.Abs(100 - m_iRefGain) zero
                        // in the scan worker's ref2 formula, so scans after REF report 46000 plus
                        // the excitation wavelength before noise.
                        m_iRefGain = 100;

                        m_BinaryDataHeader = new BinaryDataHeader();
                        m_BinaryDataHeader.wID = 0x100;
                        m_BinaryDataHeader.wFlags = 0x0;
                        m_BinaryDataHeader.bHeaderSize = m_iMaxErrors;
                        m_BinaryDataHeader.bFiller = 0;
                        // 18 bytes equals the worker's REF record: filter 2 + counter 4 +
                        // timestamp 2 + five UInt16 gain and reference values 10. If the record
                        // changes, these sizes have to change with it.
                        m_BinaryDataHeader.dwDataSize = 18;
                        m_BinaryDataHeader.dwMaxBlockSize = 18;
                        m_BinaryDataHeader.wDataType = 0x200;
                        m_BinaryDataHeader.dwTimeout = 4000;
                        byte[] arReference = m_BinaryDataHeader.ToBinary();
                        // A binary answer is always sent in two parts: first the text
                        // "<length>,BIN:", then the bytes themselves.
                        SetAnswer(arReference.Length + ",BIN:");
                        SetAnswer(arReference);
                    }
                    break;
                case "NOREF":
                    {
                        // NOREF sends no header. It reports a busy time and the current status,
                        // and the worker then sets StandyBy and sends the status again.
                        SetBusyTime(200);
                        SetAnswer(this.StatusAsString());
                    }
                    break;
                default:
                    SetErrorAnswer(0, "Wrong parameter.");
                    break;
            }
            // The worker thread is kept in the shared m_threadProcessing field. The same
            // dictionary object is handed to it, so the worker sees the type that was just
            // checked.
            m_threadProcessing = new
                 Thread(new ParameterizedThreadStart(this.ProcessingCommandPrepareForFluorescence));
            m_threadProcessing.Name = "Prepare Simulation Thread";
            // The caller's UI culture is copied to the worker thread for any culture-dependent
            // text the worker produces.
            m_threadProcessing.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(dict);
        }

        /// <summary>
        /// Worker for the fluorescence prepare. For REF it builds the 18-byte reference record
        /// announced in the header and sends it, then sets StandyBy and sends the status. Every
        /// exception is turned into an error answer followed by StandyBy, so the status does not
        /// stay Busy.
        /// </summary>
        private void ProcessingCommandPrepareForFluorescence(object param)
        {
            try
            {
                // With a null argument the worker does nothing and sends no answer.
                if (param != null)
                {
                    Dictionary<string, string> dict = (Dictionary<string, string>)param;
                    string type;
                    if (!dict.TryGetValue(SUPPORTED_PARAMETER_TYPE, out type))
                    {
                        SetStatus(InstrumentStatus.Status.StandyBy);
                        SetErrorAnswer(0, "Wrong preparation type.");
                        return;
                    }
                    switch (type)
                    {
                        // first value for scanning 
                        case "REF":
                            {
                                // The capacity of 8 is only an initial size. The list grows to the
                                // 18 bytes that are added.
                                List<byte> list = new List<byte>(8);
                                UInt32 u32EmptyCounter;
                                UInt16 u16TimeStamp;
                                SimulatorTicker.GetTicker(out u32EmptyCounter, out u16TimeStamp);
                                Random random = new Random();

                                // Index 0 of the excitation and gain arrays is used here, while
                                // the scan code uses indexes 1 and up for labels.
                                FilterSettings Excitation = m_ExcitationSettings[0];
                                UInt16 filter = (UInt16)Excitation.Wavelength.Min;
                                UInt16 Gain = m_iGain[0];
                                UInt16 RefGain = 1500;
                                UInt16 Ref = m_iRefGain;
                                UInt16 RefGain_1 = 1000;
                                UInt16 Ref_1 = 45000;
                                // With noise on, Next(n) adds 0 to n-1, for example 0 to 69 on
                                // Ref_1, so the reference values vary from one prepare to the
                                // next.
                                if (DataNoising)
                                {
                                    Gain += (UInt16)random.Next(5);
                                    RefGain += (UInt16)random.Next(m_iMaxErrors);
                                    Ref += (UInt16)random.Next(5);
                                    RefGain_1 += (UInt16)random.Next(m_iMaxErrors);
                                    Ref_1 += (UInt16)random.Next(70);
                                }

                                // The field order and widths have to match the 18-byte header.
                                // Each value goes through Endian.Reverse before BitConverter turns
                                // it into bytes.
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(filter)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(u32EmptyCounter)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(u16TimeStamp)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(Gain)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(RefGain)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(Ref)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(RefGain_1)));
                                list.AddRange(BitConverter.GetBytes(Endian.Reverse(Ref_1)));

                                // The delay is applied only in realtime simulation, and it happens
                                // before the data is sent.
                                if (this.IsRealtimeSimulation)
                                {
                                    System.Threading.Thread.Sleep(200);
                                }
                                SetAnswer(list.Count + ",BIN:");
                                SetAnswer(list.ToArray());
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                SetAnswer(this.StatusAsString());
                            }
                            break;
                        case "NOREF":
                            {
                                // For NOREF the status is answered first and the realtime delay
                                // comes afterwards.
                                SetStatus(InstrumentStatus.Status.StandyBy);
                                SetAnswer(this.StatusAsString());
                                if (this.IsRealtimeSimulation)
                                {
                                    System.Threading.Thread.Sleep(50);
                                }
                            }
                            break;
                        default:
                            SetErrorAnswer(0, "Wrong parameter.");
                            break;
                    }
                }
            }
            catch (ThreadInterruptedException ex)
            {
                // An interrupt, an abort or any other exception is reported with its own CErrors
                // code and the throwing method, and the status is then reset to StandyBy.
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException ex)
            {
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception ex)
            {
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }
        #endregion

        #region Methode zum Durchführen von Fluoreszensmessungen
        /// <summary>
        /// Starts a fluorescence scan. It checks that emission colors exist, sends a binary header
        /// whose sizes must match what ProcessingCommandScanForFluorescence will produce, then
        /// starts that worker with the scan arguments.
        /// </summary>
        protected virtual void ProcessCommandScanForFluorescence(string type, int iStart, int iEnd, int iSteps)
        {
            int emColorCount = this.GetNumberOfEmissionColors();
            // Without any emission color there is nothing to scan, so the status is reset and an
            // error is sent.
            if (emColorCount <= 0)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "No colors defined for the measurement.");
                return;
            }
            int iNumberOfMeasurements = 0;
            iNumberOfMeasurements = GetNumberOfReads();
            int iMaxNumberOfReads = GetMaxNumberOfLabelReads();
            int iNumberOfWavelengths = GetNumberOfWavelengths();
            GetMaxNumberOfLabelWavelengths();
            // On-the-fly mode is used only when the instrument reports it and exactly one
            // wavelength is configured across all labels. The worker evaluates the same condition,
            // and the two must agree.
            bool onTheFlyMode = this.IsOnTheFlyMeasurement() && this.GetNumberOfWavelengths() == 1;

            m_BinaryDataHeader = new BinaryDataHeader();
            m_BinaryDataHeader.wID = 0x100;
            m_BinaryDataHeader.wFlags = 0x0;
            m_BinaryDataHeader.bHeaderSize = m_iMaxErrors;
            m_BinaryDataHeader.bFiller = 0;
            if (!onTheFlyMode || iSteps == 1)
            {
                // Block mode: 6 header bytes per wavelength plus 10 bytes per read, repeated for
                // each step. For example, 2 wavelengths, 3 reads and 4 steps give (12 + 30) * 4 =
                // 168. The largest block is one 6-byte header plus the reads of the label with the
                // most reads.
                m_BinaryDataHeader.dwDataSize = (uint)((6 * iNumberOfWavelengths + 10 * iNumberOfMeasurements) * iSteps);
                m_BinaryDataHeader.dwMaxBlockSize = (uint)(6 + 10 * iMaxNumberOfReads);
                m_BinaryDataHeader.wDataType = 0x210;
            }
            else
            {
                // On-the-fly with several steps: a single 8-byte header plus 10 bytes per read per
                // step, sent as one block. For example, 5 reads and 20 steps give 8 + 10*5*20 =
                // 1008, which is why the maximum block size equals the data size.
                m_BinaryDataHeader.dwDataSize = (uint)(8 + 10 * iNumberOfMeasurements * iSteps);
                m_BinaryDataHeader.dwMaxBlockSize = m_BinaryDataHeader.dwDataSize;
                m_BinaryDataHeader.wDataType = 0x211;
            }
            m_BinaryDataHeader.dwTimeout = 4000;
            byte[] arReference = m_BinaryDataHeader.ToBinary();
            SetAnswer(arReference.Length + ",BIN:");
            SetAnswer(arReference);

            // The values are boxed into an object dictionary, and the worker unboxes them with the
            // same types and keys.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Start", iStart);
            dict.Add("End", iEnd);
            dict.Add("Steps", iSteps);
            dict.Add("Type", type);
            m_threadProcessing = new
                 Thread(new ParameterizedThreadStart(this.ProcessingCommandScanForFluorescence));
            m_threadProcessing.Name = "Scan Simulation Thread";
            m_threadProcessing.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(dict);
        }

        /// <summary>
        /// The fluorescene scan is called while calculating in a thread
        /// </summary>      
        /// <param name="param"></param>
        protected virtual void ProcessingCommandScanForFluorescence(object param)
        {
            // Any exception in the worker, including a failed cast or index, ends in the catch
            // blocks with an error answer and StandyBy.
            try
            {
                if (param != null)
                {
                    // The scan item list is rebuilt from the current settings, so the settings are
                    // expected to be the same as when the header was sized.
                    List<FluorescenceScanItem> scanItems = this.GetFluorescenceScanItems();

                    Dictionary<string, object> dict = (Dictionary<string, object>)param;
                    object oStart = null;
                    object oEnd = null;
                    object oSteps = null;
                    object oType = null;
                    if (!dict.TryGetValue("Start", out oStart) || !dict.TryGetValue("End", out oEnd) || !dict.TryGetValue("Steps", out oSteps) || !dict.TryGetValue("Type", out oType))
                    {
                        this.SetErrorAnswer(0, "Scan cancelled because internal simulation error.");
                        this.SetStatus(InstrumentStatus.Status.StandyBy);
                    }
                    // Unboxing requires the exact types the starter stored: int for Start, End and
                    // Steps, and string for Type.
                    int iStart = (int)oStart;
                    int iEnd = (int)oEnd;
                    int iSteps = (int)oSteps;
                    string type = (string)oType;

                    Random rnd = new Random();

                    bool onTheFlyMode = this.IsOnTheFlyMeasurement() && this.GetNumberOfWavelengths() == 1;
                    List<byte> lstBytes = new List<byte>();
                    // On-the-fly: one 8-byte header for the whole scan, made of a constant 1, the
                    // excitation and emission wavelengths of the first item, and the step count.
                    if (onTheFlyMode && iSteps > 1)
                    {
                        //add mini-header for converter
                        lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)1)));
                        lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)scanItems[0].iExWavelength)));
                        lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)scanItems[0].iEmWavelength)));
                        lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)iSteps)));
                    }
                    // The outer loop repeats the whole item list once per step. Within a step
                    // every item writes its reads in turn.
                    for (int i = 0; i < iSteps; i++)
                    {
                        foreach (FluorescenceScanItem item in scanItems)
                        {
                            // In block mode each item starts its block with the 1-based label and
                            // its two wavelengths, which is the 6-byte header counted in the size.
                            if (!onTheFlyMode || iSteps == 1)
                            {
                                //add mini-header for converter
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)(item.iLabel + 1))));
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)item.iExWavelength)));
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse((UInt16)item.iEmWavelength)));
                            }
                            // Labels are 0-based in the items but 1-based in the per-label arrays,
                            // so the read count, gain and header label all use iLabel + 1.
                            for (int iReads = 0; iReads < m_iNumberOfReads[item.iLabel + 1]; iReads++)
                            {
                                UInt32 u32Time;
                                UInt16 u16TimeStamp;
                                SimulatorTicker.GetTicker(out u32Time, out u16TimeStamp);
                                //calculate
                                double dblWave = Math.Abs(485 - (item.iExWavelength + item.iEmWavelength) / 10 / 2);
                                double dblCos = 1 + Math.Cos(Math.PI / 180 * dblWave / 3);
                                // Continuing the example: 1 + cos(6°) = 1.9945. With gain 50,
                                // (5)^6.8 ≈ 56,600, and 56,600 * 1.9945 / 300 ≈ 376, so the sample
                                // is about 1876. Large gains push the sample far above
                                // UInt16.MaxValue, where it is clamped further down.
                                double sample = 1500 + Math.Pow((m_iGain[item.iLabel + 1] / 10d), 6.8) * dblCos / 300;
                                //iSteps optional to calculate the sample
                                if (type == "Z")
                                {
                                    // For a Z scan each step moves the focus evenly from iStart
                                    // toward iEnd. The step size is truncated by integer division,
                                    // so the last focus can fall short of iEnd.
                                    int iStep = (iEnd - iStart) / iSteps;
                                    int iFocus = iStart + i * iStep;
                                    int iLimit = 18000;
                                    int iZDatum = iLimit - iFocus;

                                    double dblAngle;
                                    // The damping is sin(angle), which peaks at 1 when the focus
                                    // is 18000. With focus 9000 the angle is π and the sample
                                    // drops to about 0. With focus 27000 the angle is π/4 and the
                                    // sample is multiplied by 0.707.
                                    if (iZDatum < 0)
                                    {
                                        dblAngle = Math.Abs((Math.PI / 2) + (Math.PI / 2) / iLimit * iZDatum);
                                    }
                                    else if (iZDatum > 0)
                                    {
                                        dblAngle = Math.Abs((Math.PI / 2) + Math.PI / iLimit * iZDatum);
                                    }
                                    else
                                    {
                                        dblAngle = Math.Abs((Math.PI / 2));
                                    }

                                    double damp = Math.Sin(dblAngle);
                                    sample *= damp;
                                }

                                //calculate ref for check
                                UInt16 ref2 = (UInt16)(45000 + item.iExWavelength - Math.Abs(100 - m_iRefGain) * 100 + 1000); //ref

                                // Noise adds 0 to 399 counts to the sample and 0 to m_iMaxErrors-1
                                // to the reference, both before clamping.
                                if (DataNoising)
                                {
                                    sample += rnd.Next(400);
                                    ref2 += (UInt16)rnd.Next(m_iMaxErrors);
                                }
                                if (m_bIncreaseValues)
                                {
                                    // With m_iCurrentExponent at 15 this multiplies the sample by
                                    // about 438, so most samples then hit the clamp below.
                                    sample *= Math.Pow(1.5, m_iCurrentExponent);
                                }

                                UInt16 sampl;
                                // Values at or above 65535 are clamped to UInt16.MaxValue, so they
                                // do not wrap around.
                                if (sample < UInt16.MaxValue)
                                    sampl = (UInt16)sample;
                                else
                                    sampl = UInt16.MaxValue;

                                // Each read is 10 bytes: a 4-byte time, a 2-byte timestamp, the
                                // sample and the reference. This is the 10 per read used in the
                                // header sizes.
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse(u32Time)));
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse(u16TimeStamp)));
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse(sampl)));
                                lstBytes.AddRange(BitConverter.GetBytes(Endian.Reverse(ref2)));

                                if (this.IsRealtimeSimulation)
                                {
                                    // The realtime delay per read is the integration time divided
                                    // by 1000, minus 10, and never negative. For example, 40000
                                    // gives 30 ms.
                                    System.Threading.Thread.Sleep(Math.Max((item.iIntegrationTime / 1000) - 10, 0));
                                }
                            }
                            // In block mode each item's bytes are sent and cleared on their own,
                            // which keeps each block within dwMaxBlockSize.
                            if (!onTheFlyMode)
                            {
                                SetAnswer(lstBytes.Count + ",BIN:");

                                SetAnswer(lstBytes.ToArray());
                                lstBytes.Clear();
                            }
                            if (this.IsRealtimeSimulation)
                            {
                                // A short pause between items, proportional to the label's read
                                // count, is added in realtime simulation.
                                System.Threading.Thread.Sleep(this.m_iNumberOfReads[item.iLabel + 1] / 3);
                            }
                        }
                    }
                    // On-the-fly data is collected over all steps and sent as one block, matching
                    // the single-block header.
                    if (onTheFlyMode)
                    {
                        SetAnswer(lstBytes.Count + ",BIN:");
                        SetAnswer(lstBytes.ToArray());
                        lstBytes.Clear();
                    }

                    // The counter is raised only when a scan finishes, not when it fails with an
                    // exception.
                    this.m_iScanCounter++;

                    this.SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(this.StatusAsString());

                    // The exponent rises by one per completed scan, so successive scans grow by a
                    // factor of 1.5 until the cap of 15.
                    if (m_bIncreaseValues)
                    {
                        m_iCurrentExponent++;

                        // avoid too high numbers
                        m_iCurrentExponent = Math.Min(15, m_iCurrentExponent);
                    }
                }
            }
            catch (ThreadInterruptedException ex)
            {
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (ThreadAbortException ex)
            {
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            catch (Exception ex)
            {
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }
        #endregion

        #region Helper methods for scanning
        /// <summary>
        /// Gets the list of wavelength combinations needed to perform a measurement.
        /// For each combination there is an entry in the returned list.
        /// If the returned list is null the caller must assume that something went wrong.
        /// </summary>
        /// <returns>the list of wavelength combinations needed to perform a measurement</returns>
        protected virtual List<FluorescenceScanItem> GetFluorescenceScanItems()
        {
            // The excitation and emission color counts must be equal and positive. Otherwise the
            // status is reset, an error is sent and null is returned.
            int emColorCount = this.GetNumberOfExcitationColors();
            int exColorCount = this.GetNumberOfEmissionColors();
            if (emColorCount <= 0 || exColorCount != emColorCount)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetErrorAnswer(0, "No or less colors defined for the measurement.");
                return null;
            }
            List<FluorescenceScanItem> items = new List<FluorescenceScanItem>();
            // Labels are taken from 0 up to m_iLabels.Value - 1 and read from settings index a +
            // 1. A null setting for one label aborts the whole list with an error.
            for (int label = m_iLabels.Value, a = 0; a < label; a++)
            {
                FilterSettings excitation = m_ExcitationSettings[a + 1];
                FilterSettings emission = m_EmissionSettings[a + 1];
                if (emission == null)
                {
                    SetErrorAnswer(0, "Missing emission setting for label " + a);
                    return null;
                }

                if (excitation == null)
                {
                    SetErrorAnswer(0, "Missing excitation setting for label " + a);
                    return null;
                }
                int x, xEm, iSteps, iStepsEm;
                int emission_sync;
                SCANTYPE scan;
                // If both ranges span more than one wavelength, they are stepped together as a
                // synchronous scan, and the item count comes from the excitation range.
                if (emission.Wavelength.Min != emission.Wavelength.Max && excitation.Wavelength.Min != excitation.Wavelength.Max)
                {
                    scan = SCANTYPE.SYNCSCAN;
                    iSteps = (excitation.Wavelength.Step != 0) ? excitation.Wavelength.Step : 1;
                    iStepsEm = (emission.Wavelength.Step != 0) ? emission.Wavelength.Step : 1;
                    x = excitation.Wavelength.Min;
                    xEm = emission.Wavelength.Min;
                    emission_sync = excitation.Wavelength.Count;
                }
                else if (excitation.Wavelength.Min != excitation.Wavelength.Max)
                {
                    scan = SCANTYPE.EXSCAN;
                    iSteps = (excitation.Wavelength.Step != 0) ? excitation.Wavelength.Step : 1;
                    iStepsEm = 0;
                    x = excitation.Wavelength.Min;
                    xEm = emission.Wavelength.Min;
                    emission_sync = excitation.Wavelength.Count;
                }
                else
                {
                    scan = SCANTYPE.EMSCAN;
                    iStepsEm = (emission.Wavelength.Step != 0) ? emission.Wavelength.Step : 1;
                    iSteps = 0;
                    x = excitation.Wavelength.Min;
                    xEm = emission.Wavelength.Min;
                    emission_sync = emission.Wavelength.Count;
                }
                for (int i = 0; i < emission_sync; i++)
                {
                    FluorescenceScanItem item = new FluorescenceScanItem();
                    switch (scan)
                    {
                        case SCANTYPE.EXSCAN:
                            // Each wavelength is computed from the minimum plus i steps. For
                            // example, minimum 4000 with step 100 gives 4000, 4100, 4200.
                            x = excitation.Wavelength.Min + i * iSteps;
                            break;
                        case SCANTYPE.EMSCAN:
                            xEm = emission.Wavelength.Min + i * iStepsEm;
                            break;
                        case SCANTYPE.SYNCSCAN:
                            x = excitation.Wavelength.Min + i * iSteps;
                            xEm = emission.Wavelength.Min + i * iStepsEm;
                            break;
                    }
                    // Each item carries its 0-based label and its step index within the label,
                    // along with the label's read count and integration time from the 1-based
                    // arrays.
                    item.iLabel = a;
                    item.iLabelStep = i;
                    item.iExWavelength = x;
                    item.iExBandwidth = excitation.Bandwidth;
                    item.sExFilterUsage = excitation.Usage;
                    item.iEmWavelength = xEm;
                    item.iEmBandwidth = emission.Bandwidth;
                    item.sEmFilterUsage = emission.Usage;
                    item.iNumberOfReads = this.m_iNumberOfReads[a + 1];
                    item.iIntegrationTime = this.m_iIntegrationTime[a + 1];
                    items.Add(item);
                    switch (scan)
                    {
                        case SCANTYPE.EXSCAN:
                            x += (ushort)iSteps;
                            break;
                        case SCANTYPE.EMSCAN:
                            xEm += (ushort)iStepsEm;
                            break;
                        case SCANTYPE.SYNCSCAN:
                            x += (ushort)iSteps;
                            xEm += (ushort)iStepsEm;
                            break;
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Sucht einen entsprechenden Filter aufgrund der Angaben. 
        /// Alle Angaben müssen zutreffen.
        /// </summary>
        /// <param name="sType">Art des Filters: z.B. EM, EX</param>
        /// <param name="Wavelength">Wellenlängenbereich des Filters als Text</param>
        /// <param name="iBandwidth">Gewünschte Bandbreite</param>
        /// <param name="iAttenuation">Gewünschte Abschwächung</param>
        /// <param name="sUsage">Gewünschter Usage</param>
        /// <param name="foundFilter">Der Key des gefundenen Filters oder leer</param>
        /// <returns>true wenn ein Filter gefunden wurde</returns>
        private bool FindFilter(string sType, string Wavelength, int iBandwidth, int iAttenuation, string sUsage, out string foundFilter)
        {
            // Returns the first filter, in dictionary order, whose key contains sType and that
            // matches every criterion. foundFilter stays empty when nothing matches.
            foundFilter = string.Empty;
            foreach (KeyValuePair<string, Filter> entry in m_Filters)
            {
                if (entry.Key.Contains(sType))
                {
                    bool passWavelength = false;
                    foreach (NumRange nr in entry.Value.Wavelength)
                    {
                        // Wavelength ranges are compared by their text form, so the argument must
                        // use exactly the format that NumRange.ToString produces.
                        if (nr.ToString() == Wavelength)
                        {
                            passWavelength = true;
                            break;
                        }
                    }

                    if (passWavelength)
                    {
                        bool passBandwidth = false;
                        foreach (NumRange nr in entry.Value.Bandwidth)
                        {
                            if (nr.Exists(iBandwidth))
                            {
                                passBandwidth = true;
                                break;
                            }
                        }
                        if (passBandwidth)
                        {
                            // The attenuation must match exactly. The usage is compared as a
                            // case-sensitive string.
                            if (entry.Value.Attenuation == iAttenuation)
                            {
                                if (entry.Value.Usage.Value == sUsage)
                                {
                                    foundFilter = entry.Key;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the number after the last dot of the matching filter's key, for example 3 for a
        /// key ending in ".3", or -1 when no filter matches. A key whose last part is not numeric
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private int GetFilterIndex(string sType, string Wavelength, int iBandwidth, int iAttenuation, string sUsage)
        {
            string foundFilter;
            if (this.FindFilter(sType, Wavelength, iBandwidth, iAttenuation, sUsage, out foundFilter))
            {
                // Empty segments are dropped, so a trailing dot does not make the last element
                // empty.
                string[] arr = foundFilter.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                int nIndex = Convert.ToInt32(arr[arr.Length - 1]);
                return nIndex;
            }
            return -1;
        }
        /// <summary>
        /// Counts the emission colors in the current emission settings.
        /// </summary>
        /// <returns>the number of emission colors in the current settings. If the entry is null the count is stopped</returns>
        protected int GetNumberOfEmissionColors()
        {
            int count = 0;
            // Counting starts at index 1 and stops at the first null. For example, settings A, B,
            // null, C at indexes 1 to 4 count as 2.
            for (int i = 1; i < m_EmissionSettings.Length; i++)
            {
                if (m_EmissionSettings[i] == null)
                {
                    break;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Counts the number of excitation colors in the current settings.
        /// </summary>
        /// <returns>the count of excitation colors in the current settings. If the settings is null the count is stopped.</returns>
        protected int GetNumberOfExcitationColors()
        {
            int count = 0;
            // The same contiguous count from index 1, applied to the excitation settings.
            for (int i = 1; i < m_ExcitationSettings.Length; i++)
            {
                if (m_ExcitationSettings[i] == null)
                {
                    break;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Gets the number of wavelengths the instrument does scan to acquire the results for a given label.
        /// </summary>
        /// <param name="labelNumber">the number of the label to read</param>
        /// <returns>the number of wavelengths the instrument does scan to acquire the results; 0 if the instrument
        /// will not scan to acquire the data.</returns>
        protected virtual int GetNumberOfWavelengths(int labelNumber)
        {
            // A label number above the configured label count has no wavelengths, so 0 is
            // returned.
            if (labelNumber > this.m_iLabels.Value)
            {
                return 0;
            }
            FilterSettings setting = null;
            // A spanning emission range takes precedence over a spanning excitation range. After
            // that, a fixed emission setting is used, then a fixed excitation setting.
            if (this.m_EmissionSettings[labelNumber] != null && this.m_EmissionSettings[labelNumber].Wavelength.Min < this.m_EmissionSettings[labelNumber].Wavelength.Max)
            {
                setting = this.m_EmissionSettings[labelNumber];
            }
            else if (this.m_ExcitationSettings[labelNumber] != null && this.m_ExcitationSettings[labelNumber].Wavelength.Min < this.m_ExcitationSettings[labelNumber].Wavelength.Max)
            {
                setting = this.m_ExcitationSettings[labelNumber];
            }
            else if (this.m_EmissionSettings[labelNumber] != null)
            {
                setting = this.m_EmissionSettings[labelNumber];
            }
            else if (this.m_ExcitationSettings[labelNumber] != null)
            {
                setting = this.m_ExcitationSettings[labelNumber];
            }
            if (setting == null)
            {
                return 0;
            }
            return setting.Wavelength.Count;
        }

        /// <summary>
        /// Gets the number of wavelengths the instrument does scan to acquire the results for all labels.
        /// </summary>
        /// <returns>the number of wavelengths the instrument does scan to acquire the results for all labels</returns>
        protected int GetNumberOfWavelengths()
        {
            int sum = 0;
            // Labels are 1-based here, matching the settings array indexes, and the counts of all
            // labels from 1 to m_iLabels.Value are summed.
            for (int k = 1; k <= this.m_iLabels.Value; k++)
            {
                sum += this.GetNumberOfWavelengths(k);
            }
            return sum;
        }

        /// <summary>
        /// Gets the first emission wavelength.
        /// </summary>
        /// <returns>the first emission wavelenngth</returns>
        private int GetFirstEmissionWavelength()
        {
            // Reads label 1's emission minimum, or 0 when that setting is missing.
            FilterSettings setting = this.m_EmissionSettings[1];
            if (setting != null)
            {
                return setting.Wavelength.Min;
            }
            return 0;
        }

        /// <summary>
        /// Gets the last emission wavelength.
        /// </summary>
        /// <returns>the last emission wavelenngth</returns>
        private int GetLastEmissionWavelength()
        {
            // Uses the last emission setting in the contiguous run from index 1 and returns its
            // maximum, or 0 when there is no emission color.
            int count = this.GetNumberOfEmissionColors();
            if (count <= 0)
            {
                return 0;
            }
            FilterSettings setting = this.m_EmissionSettings[count];
            if (setting != null)
            {
                return setting.Wavelength.Max;
            }
            return 0;
        }
        #endregion //Private Methods
    }
}
