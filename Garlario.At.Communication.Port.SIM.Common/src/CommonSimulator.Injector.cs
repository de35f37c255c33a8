/*
 * Simulates an instrument's injector, its INIT and boot start, its level query and its module
 * memory reads, as part of a simulator class. Each command handler turns its argument into a
 * string array with GetParams. It checks that array against the lookup arrays filled by
 * InitInjectorArrays and against m_InjectorConfiguration, then replies through SetAnswer or
 * SetErrorAnswer, and changes status with SetStatus and SetBusyTime. Long operations run on
 * m_threadProcessing, whose worker counts down the busy time and then usually sets the status back
 * to StandyBy. InitializeInjectors must run before any injector command, because the lookup arrays
 * and the configuration used by these handlers are created there.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Garlario.At.Common;
using Garlario.At.Common.Data;





namespace Garlario.At.Communication.Port.SIM.Common
{
    //***************************************************************************
    /// <summary>
    /// The Class for a Simulator Entity
    /// </summary>
    /// <remarks>
    /// </remarks>
    public abstract partial class CommonSimulator : ISimulator
    {
        /// <summary>
        /// Answers injector queries, chosen by the number of parameters: one parameter reads MODE
        /// or WASTE, two report primed state for a channel list, and three check a parameter
        /// request for a channel set and an injection type. Each rejection sets an error answer and
        /// returns at once, so only one answer path runs per call. Counts outside one to three are
        /// refused with error 0 before anything else is parsed.
        /// </summary>
        private void ProcessCommandInjectorRequest(System.Object param)
        {
            //event 0 get parameters
            string[] sParams;
            GetParams(param, out sParams);
            if (sParams.Length < 1 || sParams.Length > 3)
            {
                SetErrorAnswer(0, "Wrong number of parameters.");
                return;
            }
            // Now available sParams[0].ToString and or sParams[1].ToString
            // see COMMAND_SPEC.TXT for details

            //Request for range of commands (MODE, WASTE)
            if (sParams.Length == 1)
            {
                //select command to perform
                if (!IsRangeCommandSupported(sParams[0]))
                {
                    SetErrorAnswer(1, "Not supported parameter: " + sParams[0]);
                    return;
                }
                // IsRangeCommandSupported accepts six names, but only MODE and WASTE have a
                // current value to read back. SPEED, VOL, PRIMED and the piston-volume command
                // therefore pass the first check and are still refused here with error 1.
                if (!sParams[0].Equals("MODE") && !sParams[0].Equals(SUPPORTED_RANGECOMMAND_WASTE))
                {
                    SetErrorAnswer(1, "Command not supported without parameters");
                    return;
                }

                //Select command
                switch (sParams[0])
                {
                    case "MODE":
                        //<LF><CHANNEL="InjectorMode"><CR>
                        SetAnswer(m_InjectorConfiguration.InjectorMode);
                        break;
                    case SUPPORTED_RANGECOMMAND_WASTE:
                        SetAnswer(m_InjectorConfiguration.CurrentWasteValues);
                        break;
                    default:
                        //Nothing to do
                        break;
                }
                return;
            }

            //Request for possible injection settings
            if (sParams.Length == 2)
            {
                // The first parameter must be exactly one key=value pair, and its value lists
                // channels separated by '|'. Example: "key=1|3" splits into ["key","1|3"] and then
                // into channels ["1","3"]; "key=1=3" splits into three parts and is rejected with
                // error 0.
                string[] sa1 = sParams[0].Split(new char[] { '=' });
                if (sa1.Length != 2)
                {
                    SetErrorAnswer(0, "Wrong parameter format");
                    return;
                }
                string[] sch1 = sa1[1].Split(new char[] { '|' });

                // Only the key of the second parameter is used, and it is checked against the
                // general parameter list. String.Split always returns at least one element, so
                // sa2[0] exists even when the text has no '='.
                string[] sa2 = sParams[1].Split(new char[] { '=' });
                // Now available sa1[0].ToString, sa1[1].ToString, sa2[0].ToString and sa2[1].ToString
                // see COMMAND_SPEC.TXT for details


                if (!IsInjectionParameterSupported(sa2[0]))
                {
                    SetErrorAnswer(2, "Injection type not supported:" + sa2[0]);
                    return;
                }
                if (!m_InjectorConfiguration.AreChannelsSupported(sch1))
                {
                    SetErrorAnswer(2, "Not all selected channels are supported: " + sParams[0]);
                    return;
                }

                // In this code, a channel's IsPrimed flag is changed only by the PRIME, BACKFLUSH
                // and RINSE branches of ProcessCommandInjector.
                SetAnswer(m_InjectorConfiguration.ChannelsPrimed(sch1));
                return;
            }

            //Request for possible injection settings
            if (sParams.Length == 3)
            {
                // In the three-parameter form, the first parameter holds the channels as key=value
                // with '|' separators, the second is key=injection type, and the third is a bare
                // request name. Unlike the two-parameter form, here the value of the second pair
                // is checked, and it is checked against the injection types.
                string[] sa1 = sParams[0].Split(new char[] { '=' });
                if (sa1.Length != 2)
                {
                    SetErrorAnswer(0, "Wrong parameter format");
                    return;
                }
                string[] sch1 = sa1[1].Split(new char[] { '|' });

                string[] sa2 = sParams[1].Split(new char[] { '=' });
                if (sa2.Length != 2)
                {
                    SetErrorAnswer(0, "Wrong parameter format");
                    return;
                }
                if (!IsInjectionTypeSupported(sa2[1]))
                {
                    SetErrorAnswer(2, "Injection type not supported:" + sa2[1]);
                    return;
                }
                string scType1 = sa2[1];
                if (!m_InjectorConfiguration.AreChannelsSupported(sch1))
                {
                    SetErrorAnswer(2, "Not all selected channels are supported: " + sParams[0]);
                    return;
                }
                // The request name is matched against m_sArSupportedRequests (VOL, SPEED, MODE,
                // PRIMED). Status is set to Busy only after every check has passed, so the early
                // returns above leave the status unchanged.
                if (!IsInjectionParameterRequestSupported(sParams[2]))
                {
                    SetErrorAnswer(CErrors.BAD_PARAM, "Not supported parameter request: " + sParams[2]);
                    return;
                }

                // Now available sa1[0].ToString, sa1[1].ToString, sa2[0].ToString and sa2[1].ToString
                // see COMMAND_SPEC.TXT for details
                SetStatus(InstrumentStatus.Status.Busy);

                //select parameter request to perform
                switch (sParams[2])
                {
                    // SPEED always ends in error 99. VOL first checks the injection type against
                    // the volume-request list and gives BAD_PARAM for a type outside it, and
                    // otherwise also ends in error 99. MODE and PRIMED pass the request check but
                    // match no case, so this switch sets no answer for them.
                    case "SPEED":
                        SetErrorAnswer(99, "Not supported by Firmare now: comment in in Simulator");
                        break;

                    case "VOL":
                        if (!IsInjectionParameterVolumeRequestSupported(scType1))
                        {
                            SetErrorAnswer(CErrors.BAD_PARAM, "Not supported parameter request: " + scType1);
                            break;
                        }
                        SetErrorAnswer(99, "Not supported by Firmare now: comment in in Simulator");
                        break;
                }
                // After the switch, the status goes back to StandyBy for every three-parameter
                // request that got past validation, whatever answer was set.
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            
        }

        //************************************************************************
        // Simulate Command ? INJECTOR
        //************************************************************************
        //Please refer to Spec.Revision.1.2\Command_Spec_FlexDrop_v1.5.txt
        //for details about command and return value of the command
        private void ProcessCommandInjector(System.Object param)
        {
            // Runs injector commands, chosen by parameter count and content. One parameter either
            // sets the injector mode (name=mode) or empties the waste. Three set a speed or
            // volume. Two start an injection run on a worker thread, and five start
            // inject-and-flush. Most successful paths answer with StatusAsString.
            string[] sParams;
            GetParams(param, out sParams);
            // Because && binds more tightly than ||, this rejects counts below one and counts
            // above three other than five. So 1, 2, 3 and 5 parameters pass, and 4 or 6 fail.
            if (sParams.Length < 1 || sParams.Length > 3  && sParams.Length != 5)
            {
                SetErrorAnswer(0, "Wrong parameter.");
                return;
            }

            // Now available sParams[0].ToString and or sParams[1].ToString
            // see COMMAND_SPEC.TXT for details

            //Command with one parameter: just a range command
            //Command with two parameters: <param1=value|param2=true> or <param2=true> if only INJECTOR and TYPE=REFILL
            //Command with three parameters: <param1=value|param2=value|param3=value>

            //Range commands
            if (sParams.Length == 1 && !sParams[0].Equals(SUPPORTED_RANGECOMMAND_WASTE))
            {
                // A lone parameter other than WASTE must be "name=mode". Split yields at least one
                // element, so the name check can run before the format check. A bare name such as
                // "MODE" then fails with error 0 because it has no value. Example: "MODE=X" gives
                // name "MODE" and value "X", and IsInjectorModeSupported must accept "X" before it
                // becomes the injector mode.
                string[] saRange = sParams[0].Split(new char[] { '=' });
                if (!IsRangeCommandSupported(saRange[0]))
                {
                    SetErrorAnswer(1, "Not supported parameter: " + saRange[0]);
                    return;
                }
                if (saRange.Length != 2)
                {
                    SetErrorAnswer(0, "Wrong parameter format");
                    return;
                }
                if (!m_InjectorConfiguration.IsInjectorModeSupported(saRange[1]))
                {
                    SetErrorAnswer(1, "Not supported Mode: " + saRange[1]);
                    return;
                }
                m_InjectorConfiguration.InjectorMode = saRange[1];
                SetAnswer(StatusAsString());
                return;
            }

            // WASTE has no parameter
            if (sParams[0].Equals(SUPPORTED_RANGECOMMAND_WASTE))
            {
                if (!sParams[0].Equals(SUPPORTED_RANGECOMMAND_WASTE))
                {
                    SetErrorAnswer(0, "Wrong parameter format");
                    return;
                }
                // Only the first parameter is compared, so WASTE empties the waste tube and
                // answers the status even when more parameters follow it.
                m_InjectorConfiguration.EmptyWasteTube();
                SetAnswer(StatusAsString());
                return;
            }

            //calculate busy-time
            string[] sa1 = sParams[0].Split(new char[] { '=' });
            // For all remaining forms, the first parameter carries the channels, here separated by
            // '&' rather than '|'. Example: "key=1&3" gives ["1","3"]. The channels are validated
            // before the five-parameter form branches off, so inject-and-flush also requires
            // supported channels.
            if (sa1.Length != 2)
            {
                SetErrorAnswer(0, "Wrong parameter format");
                return;
            }
            string[] sChannels = sa1[1].Split(new char[] { '&' });
            if (!m_InjectorConfiguration.AreChannelsSupported(sChannels))
            {
                SetErrorAnswer(0, "Not supported channels: " + sa1[1]);
                return;
            }
            int iSelectedChannels = sChannels.Length;

            if (sParams.Length == 5)
            {
                ProcessCommandInjectorForInjectAndFlush(sParams);
                return;
            }

            //Get injection type
            sa1 = sParams[1].Split(new char[] { '=' });
            // The second parameter must be key=type. Only the value is checked against the
            // injection types, and the key is ignored.
            if (sa1.Length != 2)
            {
                SetErrorAnswer(0, "Wrong parameter format");
                return;
            }
            if (!IsInjectionTypeSupported(sa1[1]))
            {
                SetErrorAnswer(2, "Injection parameter not supported:" + sa1[1]);
                return;
            }
            string sInjectionType = sa1[1];

            if (sParams.Length == 3)
            {
                //Get Parameter
                string[] sa2 = sParams[2].Split(new char[] { '=' });
                // In the setting form, the third parameter is key=value, where the key must be in
                // the parameter list and the value must be single. Example: "VOL=120" gives
                // ["VOL","120"] and one value ["120"], while "VOL=120|130" gives two values and is
                // refused with BAD_PARAM.
                if (sa2.Length != 2)
                {
                    SetErrorAnswer(0, "Wrong parameter format");
                    return;
                }
                if (!IsInjectionParameterSupported(sa2[0]))
                {
                    SetErrorAnswer(2, "Injection parameter not supported:" + sa2[0]);
                    return;
                }

                //Get Values
                string[] sch2 = sa2[1].Split(new char[] { '|' });
                if (sch2.Length != 1)
                {
                    SetErrorAnswer(CErrors.BAD_PARAM, "Only one value supporte for Parameter: " + sa2[0]);
                    return;
                }

                // SPEED and VOL pass the channel list, the injection type and the single value to
                // the configuration setters. A false result gives error 4 and returns before any
                // status answer. Other accepted keys match no case and go straight to the status
                // answer.
                switch (sa2[0])
                {
                    case "SPEED":
                        if (!m_InjectorConfiguration.SetSpeeds(sChannels, sInjectionType, sch2))
                        {
                            SetErrorAnswer(4, "Value for " + sInjectionType + " is out of range");
                            return;
                        }
                        break;

                    case "VOL":
                        if (!m_InjectorConfiguration.SetVolumes(sChannels, sInjectionType, sch2))
                        {
                            SetErrorAnswer(4, "Value for " + sInjectionType + " is out of range");
                            return;
                        }
                        break;
                }
                // After this answer, control skips the two-parameter block and reaches the final
                // SetStatus(StandyBy).
                SetAnswer(StatusAsString());
            }

            //start operation
            if (sParams.Length == 2)
            {
                // This is the default busy duration. It stays in use for injection types that
                // reach the default branch below, such as REFILL.
                int iTime = 1000;

                //Create Waste (has to be done just before the start of the dispense but needs to be calcualted first)
                if (sInjectionType.Equals(SUPPORTED_INJECTIONTYPE_DISPENSE))
                {
                    m_InjectorConfiguration.CreateWaste();
                    int iBusyTime = 0;
                    //Split the channel parameter to get the selected channels
                    sa1 = sParams[0].Split(new char[] { '=' });
                    // The channel list is rebuilt from the first parameter: the text before the
                    // first '|' is split by '&', so "key=1&3" again gives ["1","3"].
                    string[] sParameters = sa1[1].Split(Convert.ToChar("|"));
                    string[] scArSelectedChannels = sParameters[0].Split(Convert.ToChar("&"));
                    foreach (string sChannel in scArSelectedChannels)
                    {
                            var ic = m_InjectorConfiguration.getInjectorChannel(Convert.ToInt32(sChannel));
                            if (ic.DispenseSetting.Speed.Value > 0)
                            {
                                // The busy time follows the slowest channel: integer volume
                                // divided by speed, plus one, taking the maximum over all selected
                                // channels. Channels with a speed of zero or less are skipped,
                                // which also avoids dividing by zero. Example: volume 50 at speed
                                // 150 gives 50/150 = 0, plus 1 = 1, so iTime = 1000*1 + 100 =
                                // 1100; volume 800 at speed 100 gives 9, so 9100.
                                iBusyTime = Math.Max(iBusyTime, 1 + ic.DispenseSetting.Volume.Value / ic.DispenseSetting.Speed.Value);
                            }
                    }
                    iTime = 1000 * iBusyTime + 100;
                }

          
                //start 4 thread
                if (m_threadProcessing == null || (m_threadProcessing != null && !m_threadProcessing.IsAlive))
                {
                    // A new run starts only when there is no worker thread or the last one has
                    // finished. Otherwise the else branch answers like a status command, and no
                    // busy time or primed flag changes.
                    switch (sInjectionType)
                    {
                        case SUPPORTED_INJECTIONTYPE_PRIME:

                            //Mark the selected channels as primed and emulate the prime busy time
                            sa1 = sParams[0].Split(new char[] { '=' });
                            string[] scChannels = sa1[1].Split(Convert.ToChar("|"));
                            // Empty entries are dropped, so "1&&3" gives ["1","3"]. A null channel
                            // from the lookup is skipped. The busy time is a fixed 60000 whatever
                            // the prime volume is.
                            string[] scParams = scChannels[0].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string s in scParams)
                            {
                                var ic = m_InjectorConfiguration.getInjectorChannel(Convert.ToInt32(s));
                                if (ic != null)
                                {
                                    ic.IsPrimed = true;
                                }
                            }
                            SetBusyTime(60000);
                            break;

                        case SUPPORTED_INJECTIONTYPE_BACKFLUSH:
                        case SUPPORTED_INJECTIONTYPE_RINSE:

                            //Mark the selected channels as not primed and emulate the busy time
                            sa1 = sParams[0].Split(new char[] { '=' });
                            // BACKFLUSH and RINSE share this branch. They clear IsPrimed on the
                            // selected channels and use the same fixed busy time as PRIME.
                            scChannels = sa1[1].Split(Convert.ToChar("|"));
                            scParams = scChannels[0].Split(Convert.ToChar("&"));
                            foreach (string s in scParams)
                            {
                                var ic = m_InjectorConfiguration.getInjectorChannel(Convert.ToInt32(s));
                                if (ic != null)
                                {
                                    ic.IsPrimed = false;
                                }
                            }
                            SetBusyTime(60000);
                            break;

                        default:
                            // DISPENSE arrives here with the busy time computed above. Other types
                            // that reach this branch keep the default of 1000.
                            SetBusyTime(iTime);
                            break;
                    }

                    // The status answer is set before the thread starts, so the caller sees the
                    // busy state. The worker receives the whole parameter array and, with two
                    // parameters, adds the six-byte ticker answer itself.
                    SetAnswer(StatusAsString());

                    m_threadProcessing = new System.Threading.Thread(ProcessingCommandInjector);
                    m_threadProcessing.Name = "Injector Simulation Thread";
                    // The calling thread's UI culture is copied so that culture-dependent
                    // formatting on the worker matches the thread that received the command.
                    m_threadProcessing.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    m_threadProcessing.Priority = ThreadPriority.Normal;
                    m_threadProcessing.Start(sParams);
                    return;
                }
                else
                {
                    // The original untouched param object is passed on, so the status handler
                    // parses it in its own way.
                    ProcessCommandStatus(param);
                }
            }
            // Only the three-parameter form and a busy two-parameter request reach this line; a
            // two-parameter request that starts a run has already returned.
            SetStatus(InstrumentStatus.Status.StandyBy);

        }

        /// <summary>
        /// Handles inject-and-flush for five parameters whose channels are already validated. It
        /// sets a fixed busy time of 85000, answers the status, and then sends a binary answer with
        /// the life ticker and char ticker from SimulatorTicker. The worker is started last with
        /// the same array. Because the worker sees five parameters, it neither repeats the ticker
        /// answer nor sets StandyBy.
        /// </summary>
        private void ProcessCommandInjectorForInjectAndFlush(string[] sParams)
        {
           
             m_threadProcessing = new System.Threading.Thread(ProcessingCommandInjector);
            m_threadProcessing.Name = "Injector Simulation Thread (Inject and Flush)";
            m_threadProcessing.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            SetBusyTime(85000);
            SetAnswer(StatusAsString());

            //Answer with life ticker and char ticker
            List<byte> bsRet = new List<byte>(6);
            uint Tick;
            ushort CharTick;

            CommonSimulator.SimulatorTicker.GetTicker(out Tick, out CharTick);

            // Endian.Reverse is applied to each value before BitConverter turns it into bytes. A
            // uint gives 4 bytes and a ushort gives 2, so the announced count is "6,BIN:" followed
            // by 6 bytes.
            bsRet.AddRange(BitConverter.GetBytes(Endian.Reverse(Tick)));
            bsRet.AddRange(BitConverter.GetBytes(Endian.Reverse(CharTick)));

            SetAnswer(bsRet.Count.ToString() +",BIN:");
            SetAnswer(bsRet.ToArray());

            m_threadProcessing.Priority = ThreadPriority.Normal;

            m_threadProcessing.Start(sParams);
        }

        //Do the processing of the instrument command
        //Settle all status and answer issues
        //------------------------------------------------------------------------
        private void ProcessingCommandInjector(System.Object param)
        {
            // Worker for injector runs. It sends the ticker answer where needed, waits out a
            // simulated busy period when realtime simulation is on, and then returns to StandyBy.
            // Any exception is turned into an error answer with StandyBy, so the worker never ends
            // with an unhandled exception of these kinds.
            try
            {
                string[] sParams;
                GetParams(param, out sParams);

                // With five parameters the ticker was already answered by
                // ProcessCommandInjectorForInjectAndFlush, so it is sent only for the other forms.
                if (sParams.Length != 5)
                {
                    //Return the correct 6 Byte Answer Format with Life Ticker and Char Ticker
                    List<byte> bsRet = new List<byte>(6);
                    uint Tick;
                    ushort CharTick;

                    CommonSimulator.SimulatorTicker.GetTicker(out Tick, out CharTick);

                    bsRet.AddRange(BitConverter.GetBytes(Endian.Reverse(Tick)));
                    bsRet.AddRange(BitConverter.GetBytes(Endian.Reverse(CharTick)));

                    SetAnswer(bsRet.Count.ToString() + ",BIN:");
                    SetAnswer(bsRet.ToArray());
                }
                if (IsRealtimeSimulation)
                {
                    // The wait length is a fixed 1000, independent of the busy time set earlier.
                    // Every 300 ms the busy time is updated to RemainingTicks/1000 in integer
                    // division, so 700 remaining gives 0. IsCanceled ends the loop early. Without
                    // realtime simulation there is no wait at all.
                    TimeoutTicker t = new TimeoutTicker(1000);
                    t.Start();

                    while (!t.IsTimeout() && !IsCanceled())
                    {
                        SetBusyTime((int)(t.RemainingTicks / 1000));
                        Thread.Sleep(300);
                    }
                }
                // The five-parameter path skips this, so this worker leaves its status unchanged.
                if (sParams.Length != 5)
                {
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    SetAnswer(StatusAsString());
                }
            }
            //Exception for thread is interrupted
            catch (ThreadInterruptedException iEx)
            {
                // Thread.Sleep throws ThreadInterruptedException when another thread calls
                // Interrupt on this worker.
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + iEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            //Exception for thread is aborted
            catch (ThreadAbortException aEx)
            {
                // On .NET Framework a ThreadAbortException is raised again when the catch block
                // ends, but the error answer and StandyBy are set before that.
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + aEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            //Exception while processing the command
            catch (Exception ex)
            {
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }


        protected void InitInjectorArrays()
        {
            // These arrays are the tables for the Is...Supported lookups. Those lookups iterate
            // them directly, so they must be filled before any injector command is processed, or
            // the foreach would hit a null array.
            m_sArSupportedRangeCommands = new string[] { "SPEED", "VOL", "MODE", "PRIMED", SUPPORTED_RANGECOMMAND_WASTE, SUPPORTED_RANGECOMMAND_PISTONVOLUME };
            m_sArSupportedInjectionTypes = new string[] { SUPPORTED_INJECTIONTYPE_DISPENSE, SUPPORTED_INJECTIONTYPE_PRIME, SUPPORTED_INJECTIONTYPE_RINSE, SUPPORTED_INJECTIONTYPE_REFILL, SUPPORTED_INJECTIONTYPE_BACKFLUSH };
            m_sArSupportedVolumeRequests = new string[] { SUPPORTED_INJECTIONTYPE_DISPENSE, SUPPORTED_INJECTIONTYPE_PRIME, SUPPORTED_INJECTIONTYPE_RINSE, SUPPORTED_INJECTIONTYPE_BACKFLUSH, SUPPORTED_INJECTIONTYPE_REFILL };
            m_sArSupportedParameters = new string[] { SUPPORTED_PARAMETER_CHANNEL, SUPPORTED_PARAMETER_TYPE, "VOL", "SPEED", "MODE", "PRIMED" };
            m_sArSupportedRequests = new string[] { "VOL", "SPEED", "MODE", "PRIMED" };
        }
        /// <summary>
        /// Builds the simulated injector hardware. The lookup arrays come first, then the speed and
        /// volume settings, then two injectors with their channels, and finally the well-diameter
        /// rules. It is virtual, so a derived simulator can replace this whole configuration.
        /// </summary>
        protected virtual void InitializeInjectors()
        {
            //Initalize all dependant members
            this.InitInjectorArrays();

            //Initialize parameters
            var inj_dispense_speed = new NumValue(150, "100~300:10");
            var inj_dispense_volume = new NumValue(50, "5~800:1");
            var inj_prime_speed = new NumValue(150, "100~300:10");
            var inj_prime_volume = new NumValue(300, "1~60000:1");
            var inj_refill_speed = new NumValue(150, "100~300:10");
            var inj_refill_volume = new NumValue(300, "5~1000:1");
            var inj_refill_volume_disposable = new NumValue(500, "1~2500:1");
            var inj_backflush_speed = new NumValue(150, "100~300:10");
            var inj_backflush_volume = new NumValue(300, "1000~60000:1000");
            var inj_rinse_speed = new NumValue(150, "100~300:10");
            var inj_rinse_volume = new NumValue(400, "1000~60000:1000");

            // The same speed and volume objects are passed to every channel, except that channel 2
            // uses a separate refill-volume object. Injector A has volume 1000 and carries
            // channels 1 and 3; injector B has volume 500 and carries channel 2.
            CommonSimulator.InjectorValues oInjector1 = new CommonSimulator.InjectorValues();
            oInjector1.Volume = 1000;
            oInjector1.Name = "A";
            int iCnt = 0;
            iCnt++;
            CommonSimulator.InjectorChannel oChannel11 = new CommonSimulator.InjectorChannel();
            oChannel11.ChannelNumber = 1;
            oChannel11.JoinedInjectorName = oInjector1.Name;
            oChannel11.DispenseSetting.Speed = inj_dispense_speed;
            oChannel11.DispenseSetting.Volume = inj_dispense_volume;
            oChannel11.PrimeSetting.Speed = inj_prime_speed;
            oChannel11.PrimeSetting.Volume = inj_prime_volume;
            oChannel11.RefillSetting.Speed = inj_refill_speed;
            oChannel11.RefillSetting.Volume = inj_refill_volume;
            oChannel11.RinseSetting.Speed = inj_rinse_speed;
            oChannel11.RinseSetting.Volume = inj_rinse_volume;
            oChannel11.BackflushSetting.Speed = inj_backflush_speed;
            oChannel11.BackflushSetting.Volume = inj_backflush_volume;

            CommonSimulator.InjectorChannel oChannel12 = new CommonSimulator.InjectorChannel();
            iCnt++;
            oChannel12.ChannelNumber = 3;
            oChannel12.JoinedInjectorName = oInjector1.Name;
            oChannel12.DispenseSetting.Speed = inj_dispense_speed;
            oChannel12.DispenseSetting.Volume = inj_dispense_volume;
            oChannel12.PrimeSetting.Speed = inj_prime_speed;
            oChannel12.PrimeSetting.Volume = inj_prime_volume;
            oChannel12.RefillSetting.Speed = inj_refill_speed;
            oChannel12.RefillSetting.Volume = inj_refill_volume;
            oChannel12.RinseSetting.Speed = inj_rinse_speed;
            oChannel12.RinseSetting.Volume = inj_rinse_volume;
            oChannel12.BackflushSetting.Speed = inj_backflush_speed;
            oChannel12.BackflushSetting.Volume = inj_backflush_volume;

            CommonSimulator.InjectorValues oInjector2 = new CommonSimulator.InjectorValues();
            oInjector2.Volume = 500;
            oInjector2.Name = "B";
            CommonSimulator.InjectorChannel oChannel21 = new CommonSimulator.InjectorChannel();
            iCnt++;
            oChannel21.ChannelNumber = 2;
            oChannel21.JoinedInjectorName = oInjector2.Name;
            oChannel21.DispenseSetting.Speed = inj_dispense_speed;
            oChannel21.DispenseSetting.Volume = inj_dispense_volume;
            oChannel21.PrimeSetting.Speed = inj_prime_speed;
            oChannel21.PrimeSetting.Volume = inj_prime_volume;
            oChannel21.RefillSetting.Speed = inj_refill_speed;
            oChannel21.RefillSetting.Volume = inj_refill_volume_disposable;
            oChannel21.RinseSetting.Speed = inj_rinse_speed;
            oChannel21.RinseSetting.Volume = inj_rinse_volume;
            oChannel21.BackflushSetting.Speed = inj_backflush_speed;
            oChannel21.BackflushSetting.Volume = inj_backflush_volume;

            // A new configuration object replaces any earlier one, so previous mode, speeds,
            // volumes and primed flags are discarded. The supported channel count of 3 is set
            // before anything is added, and each injector is added before its channels.
            m_InjectorConfiguration = new CommonSimulator.InjectorConfiguration();
            m_InjectorConfiguration.initInjectorSupportedChannels(3);
            m_InjectorConfiguration.addInjectorValue(oInjector1);
            m_InjectorConfiguration.addInjectorChannel(oChannel11);
            m_InjectorConfiguration.addInjectorChannel(oChannel12);
            m_InjectorConfiguration.addInjectorValue(oInjector2);
            m_InjectorConfiguration.addInjectorChannel(oChannel21);

            //Add all known channel combinations for Well Diameter
            NumRange nSlotDiameter1 = new NumRange(6000, 6000);
            // Two diameter rules are registered. A well diameter of exactly 6000 gets the
            // combinable-channel expression "(1&2)|(3)", and the range 3500 to 6000 gets the
            // exclusive-channel expression "(1)|(2)|(3)".
            CommonSimulator.ChannelDiameterCombination oCombination1 = new CommonSimulator.ChannelDiameterCombination();
            oCombination1.WellDiameter = nSlotDiameter1;
            oCombination1.CombinableChannels = "(1&2)|(3)";
            m_InjectorConfiguration.AddChannelDiameterCombination(oCombination1);
            nSlotDiameter1 = new NumRange(3500, 6000);
            CommonSimulator.ChannelDiameterCombination oCombination2 = oCombination1 = new CommonSimulator.ChannelDiameterCombination();
            oCombination2.WellDiameter = nSlotDiameter1;
            oCombination2.ExclusiveUsableChannels = "(1)|(2)|(3)";
            m_InjectorConfiguration.AddChannelDiameterCombination(oCombination2);
        }
        /// <summary>
        /// Returns false when no configuration exists. Otherwise it splits supportedInjectors at
        /// '|' and looks for an exact, case-sensitive match. Example: "A|B" with "B" gives true,
        /// and with "b" gives false.
        /// </summary>
        private bool IsInjectorNameSupported(String sCheckName)
        {
            bool bOK = false;
            bOK = this.m_InjectorConfiguration != null;
            if (bOK)
            {
                string s = m_InjectorConfiguration.supportedInjectors;
                string[] ssup;
                char[] sSplitter = "|".ToCharArray();
                ssup = s.Split(sSplitter);
                foreach (string supp in ssup)
                {
                    bOK = supp.Equals(sCheckName);
                    if (bOK) break;    
                }
                
            }
            return bOK;
        }
        /// <summary>
        /// Case-sensitive linear search of the range-command table. A null argument simply finds no
        /// match.
        /// </summary>
        private bool IsRangeCommandSupported(String sCheckCommand)
        {
            foreach (string sCommand in m_sArSupportedRangeCommands)
            {
                if (sCommand.Equals(sCheckCommand))
                {
                    return true;
                }
            }
			return false;
        }
        /// <summary>
        /// Same search over the injection types: DISPENSE, PRIME, RINSE, REFILL and BACKFLUSH.
        /// </summary>
        private bool IsInjectionTypeSupported(String sCheckType)
        {
            foreach (string sType in m_sArSupportedInjectionTypes)
            {
                if (sType.Equals(sCheckType))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same search over the parameter names, including the channel and type keys, so key names
        /// such as those of the first two parameters also count as supported parameters.
        /// </summary>
        private bool IsInjectionParameterSupported(String sCheckType)
        {
            foreach (string sType in m_sArSupportedParameters)
            {
                if (sType.Equals(sCheckType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search over the request names used by the third parameter of
        /// ProcessCommandInjectorRequest.
        /// </summary>
        private bool IsInjectionParameterRequestSupported(String sCheckType)
        {
            foreach (string sType in m_sArSupportedRequests)
            {
                if (sType.Equals(sCheckType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search over the injection types allowed for a VOL request. This table holds the
        /// same five types as the injection-type table, in a different order.
        /// </summary>
        private bool IsInjectionParameterVolumeRequestSupported(String sCheckType)
        {
            foreach (string sType in m_sArSupportedVolumeRequests)
            {
                if (sType.Equals(sCheckType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The only refused combination is VOL with REFILL; every other pair returns true.
        /// </summary>
        private bool IsInjectionParameterCombinationSupported(String sP1, string sP2)
        {
            if (sP1 == "VOL" && sP2 == SUPPORTED_INJECTIONTYPE_REFILL)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the configuration form modally with this simulator attached and returns the form's
        /// DialogResult after it closes.
        /// </summary>
        public DialogResult ShowSimulatedInjectorConfiguration()
        {
            DialogResult dlgResult = default(DialogResult);
            FormSimulatedInjectorConfiguration frm = new FormSimulatedInjectorConfiguration();
            frm.Simulator = this;
            frm.ShowDialog();
            dlgResult = frm.DialogResult;
            return dlgResult;
        }

        /// <summary>
        /// Handles the level query. It accepts only the single argument DISPENSER. The answer is
        /// "0" when the function string contains "INJ" anywhere, as a substring, and "1" otherwise,
        /// and then the status is set to StandyBy.
        /// </summary>
        private void ProcessCommandLevelRequest(System.Object param)
        {
            //event 0 get parameters
            string[] sParams;
            GetParams(param, out sParams);
            if (sParams.Length != 1)
            {
                SetErrorAnswer(0, "Wrong number of parameters.");
                return;
            }

            switch (sParams[0])
            {
                case "DISPENSER":
                    // the "0" return value tell, that the cover cannot pass in principle
                    int iRetCode = 1;
                    string sExt = this.GetFunctions();
                    if (sExt.Contains("INJ") == true)
                        iRetCode = 0;
                    SetAnswer(iRetCode.ToString());
                    SetStatus(InstrumentStatus.Status.StandyBy);
                    break;

                default:
                    SetErrorAnswer(0, "'?LEVEL' Request supports only one argument 'DISPENSER'.");
                    break;
            }

            return;
        }
        //Simulate the INIT command ("reset" that instrument according its emulated HW configug)
        //-Normal: Answers "OK"
        //-Error:  Answers "ERR"
        //-Error:  Answers "BUSY:<value>" if still busy, simulated by TimeoutTicker
        // Error case if parameter is "FORCE"
        //------------------------------------------------------------------------
        private void ProcessCommandInit(System.Object param)
        {
            string[] sParams;
            GetParams(param, out sParams);
            if (sParams.Length > 1)
            {
                SetErrorAnswer(0, "Wrong parameters");
                return;
            }


            if (sParams.Length == 1)
            {
                // ToUpper makes the parameter case-insensitive. BREAK and FORCE clear
                // m_bInitialized so that a full init runs again. _ERR sets a flag that
                // ProcessingCommandInit consumes, so only the next init that actually runs fails,
                // and the flag is then reset.
                switch (sParams[0].ToUpper())
                {
                    case "BREAK":
                    case "FORCE":
                        m_bInitialized = false;// emulation for software bug: simulate just one ever succeeded init command / proceed while busy without new init
                        break;

                    case "_ERR":
                        m_bSimulateInitError = true;// simulation for software bug: simulate each init command fails
                        break;

                    default:
                        SetErrorAnswer(0, "Wrong parameter");
                        return;
                }

            }


            // An instrument that is already initialized gets an immediate status answer, with no
            // thread and no delay. An _ERR given in this state stays pending until a later init
            // really runs.
            if (m_bInitialized)
            {
                SetStatus(InstrumentStatus.Status.StandyBy);
                SetAnswer(StatusAsString());
                return;
            };
            // Errors are cleared first, so the LastError entries set by a failing run belong to
            // this run only.
            ClearLastErrors();

            //Set the StatusAsString() to busy and the busytime
            //This is necessary to allow the Status command to display
            //the correct busy response!
            SetBusyTime(this.m_iInitDuration);
            SetAnswer(StatusAsString());

            //Activate the thread
            m_threadProcessing = new System.Threading.Thread(ProcessingCommandInit);
            m_threadProcessing.Name = "Init Simulation Thread";
            m_threadProcessing.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(sParams);
            //Returns immediately to answer with the appropriate status-as-string
        }
        //Do the processing of the instrument command
        //Settle all status and answer issues
        //------------------------------------------------------------------------
        private void ProcessingCommandInit(System.Object param)
        {
            // Worker for INIT. It waits out the init duration when realtime simulation is on, then
            // sets StandyBy and either marks the instrument initialized or reports the simulated
            // failure.
            try
            {
                //This may add some virtual time depending on the instrument ID
                int iDuration = this.m_iInitDuration;
                // The wait runs only when the duration is positive and realtime simulation is on.
                // It sleeps in 100 ms steps and passes RemainingTicks to SetBusyTime unscaled,
                // unlike the injector worker, which divides by 1000.
                if (iDuration > 0 && IsRealtimeSimulation)
                {
                    TimeoutTicker t = new TimeoutTicker(iDuration);
                    t.Start();
                    while (!t.IsTimeout() && !IsCanceled())
                    {
                        Thread.Sleep(100);
                        SetBusyTime((int)t.RemainingTicks);
                    }
                };

                //Now we still have to do the logic
                //Either we set the answer to GOOD or ERROR or? BUSY
                //The latter is not possible since it is done by the GetXXX-Thread, this doesnt happen here! (or here?)
                SetStatus(InstrumentStatus.Status.StandyBy);

                //This is the main test for init correctly done
                if (!m_bSimulateInitError)
                {
                    // On success the status is set to StandyBy before m_bInitialized becomes true,
                    // and the status answer is set last.
                    m_bInitialized = true;
                    SetAnswer(StatusAsString());
                }
                else
                {
                    // Both flags are reset, so the simulated failure happens once and the next
                    // INIT gets past the m_bInitialized check and runs again.
                    m_bInitialized = false;
                    m_bSimulateInitError = false;
                    //Everything is dead!
                    //Set the LastErrors
                    LastError = "ERR: module ABC init error";
                    LastError = "ERR: module XYZ init error";
                    SetErrorAnswer(0, "Init error in 1 module. Use LASTERROR to get more information.");
                }
            }
            //Exception for thread is interrupted
            catch (ThreadInterruptedException iEx)
            {
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + iEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            //Exception for thread is aborted
            catch (ThreadAbortException aEx)
            {
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + aEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            //Exception while processing the command
            catch (Exception ex)
            {
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        /// <summary>
        /// Starts the simulated start-up init without a command. It clears errors, sets the busy
        /// time and starts a worker with a null parameter. Unlike ProcessCommandInit, it sets no
        /// answer.
        /// </summary>
        private void ProcessBootInit()
        {
            ClearLastErrors();

            //Set the StatusAsString() to busy and the busytime
            //This is necessary to allow the Status command to display
            //the correct busy response!
            SetBusyTime(this.m_iInitDuration);

            //Activate the thread
            m_threadProcessing = new System.Threading.Thread(ProcessingBootInit);
            m_threadProcessing.Name = "Init Instrument Simulation Thread";
            m_threadProcessing.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            m_threadProcessing.Priority = ThreadPriority.Normal;
            m_threadProcessing.Start(null);
            //Returns immediately to answer with the appropriate status-as-string
        }
        //Do the processing of the instrument command
        //Settle all status and answer issues
        //------------------------------------------------------------------------
        private void ProcessingBootInit(System.Object param)
        {
            // Worker for the start-up init. It uses the same realtime wait as the INIT worker, but
            // on success it only sets StandyBy and m_bInitialized, ignores m_bSimulateInitError
            // and sets no answer.
            try
            {
                //This may add some virtual time depending on the instrument ID
                int iDuration = this.m_iInitDuration;
                if (iDuration > 0 && IsRealtimeSimulation)
                {
                    TimeoutTicker t = new TimeoutTicker(iDuration);
                    t.Start();
                    while (!t.IsTimeout() && !IsCanceled())
                    {
                        Thread.Sleep(100);
                        SetBusyTime((int)t.RemainingTicks);
                    }
                };

                //Now we still have to do the logic
                //Either we set the answer to GOOD or ERROR or? BUSY
                //The latter is not possible since it is done by the GetXXX-Thread, this doesnt happen here! (or here?)
                SetStatus(InstrumentStatus.Status.StandyBy);
                m_bInitialized = true;
            }
            //Exception for thread is interrupted
            catch (ThreadInterruptedException iEx)
            {
                SetErrorAnswer(CErrors.INTERRUPTED, "Instrument function interrupted externaly from " + iEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            //Exception for thread is aborted
            catch (ThreadAbortException aEx)
            {
                SetErrorAnswer(CErrors.ABORTED, "Instrument function aborted externaly from " + aEx.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
            //Exception while processing the command
            catch (Exception ex)
            {
                SetErrorAnswer(CErrors.EXCEPTION, "Unknown exception thrown from " + ex.TargetSite);
                SetStatus(InstrumentStatus.Status.StandyBy);
            }
        }

        //Device memory handling
        private void ProcessCommandMemoryRange(System.Object param)
        {
            //event 0 get parameters
            string[] sParams;
            // Answers the memory size and the maximum block size of one module. The module is
            // given either as an index or as a name.
            GetParams(param, out sParams);
            if (sParams.Length != 1)
            {
                SetErrorAnswer(0, "Missing or wrong parameters");
                return;
            }

            //--------------------------------------
            //get instrument parameters
            //--------------------------------------
            SetStatus(InstrumentStatus.Status.Busy);
            //Resolve module id/name
            int iModuleId = 0;
            // Numeric text is taken as an array index and must lie within 0 to m_Moduls.Length -
            // 1. Other text goes to FindModuleID, where a negative result means no such name.
            if (Information.IsNumeric(sParams[0]))
            {
                iModuleId = Convert.ToInt32(sParams[0]);
                if (iModuleId < 0 || iModuleId >= m_Moduls.Length)
                {
                    SetErrorAnswer(0, "Module number out of range");
                    return;
                }
            }
            else
            {
                iModuleId = FindModuleID(sParams[0]);
                if (iModuleId < 0)
                {
                    SetErrorAnswer(0, "Specified module name not valid.");
                    return;
                }
            }
            // An index can be valid while the slot holds no module, so the slot is checked for
            // null separately.
            if (m_Moduls[iModuleId] == null)
            {
                SetErrorAnswer(0, "Specified module not available.");
                return;
            }

            //--------------------------------------
            //Set the answer
            //--------------------------------------
            SetAnswer(m_Moduls[iModuleId].Memory.Length.ToString() + "," + m_Moduls[iModuleId].MemoryMaxBlockSize.ToString());
            // The answer is "memoryLength,maxBlockSize", for example "256,64".
            SetStatus(InstrumentStatus.Status.StandyBy);
        }
        // Read out memory of instrument
        private void ProcessCommandMemoryRequest(System.Object param)
        {
            //event 0 get parameters
            string[] sParams;
            // Reads a byte range from a module's memory. The parameters are the module, the start
            // address and the length; more than three are accepted and the extras are ignored.
            GetParams(param, out sParams);
            if (sParams.Length < 3)
            {
                SetErrorAnswer(0, "Missing parameters");
                return;
            }

            //--------------------------------------
            //get instrument parameters
            //--------------------------------------
            //Resolve module id/name
            int iModuleId = 0;
            if (Information.IsNumeric(sParams[0]))
            {
                iModuleId = Convert.ToInt32(sParams[0]);
                if (iModuleId < 0 || iModuleId >= m_Moduls.Length)
                {
                    SetErrorAnswer(0, "Module number out of range");
                    return;
                }
            }
            else
            {
                iModuleId = FindModuleID(sParams[0]);
                if (iModuleId < 0)
                {
                    SetErrorAnswer(0, "Specified module name not valid.");
                    return;
                }
            }
            if (m_Moduls[iModuleId] == null)
            {
                SetErrorAnswer(0, "Specified module not available.");
                return;
            }
            //Get adress and length
            int iAdress = Convert.ToInt32(sParams[1]);
            int iLength = Convert.ToInt32(sParams[2]);
            // The range must end within the memory. Example: for a memory of 256 bytes, address
            // 250 with length 10 reaches 260 > 256 and is refused, while address 246 with length
            // 10 ends exactly at 256 and is allowed.
            if (iAdress < 0 || (iAdress + iLength) > m_Moduls[iModuleId].Memory.Length)
            {
                SetErrorAnswer(0, "Illegal module memory reading address or data length.");
                return;
            }

            //--------------------------------------
            //Read memory content and set the answer
            //--------------------------------------
            SetStatus(InstrumentStatus.Status.Busy);
            // The answer is set in three steps: the "length,BIN:" header, then the copied bytes,
            // then the status string after StandyBy, in the same header-then-bytes order used by
            // the ticker answers.
            SetAnswer(iLength.ToString() + ",BIN:");
            byte[] bRet = new byte[iLength];
            System.Buffer.BlockCopy((byte[])m_Moduls[iModuleId].Memory, iAdress, bRet, 0, iLength);
            SetAnswer(bRet);
            SetStatus(InstrumentStatus.Status.StandyBy);
            SetAnswer(StatusAsString());
        }

    }
    //***************************************************************************
}//End of namespace
