/*
 * Tracks one state channel per device, turns each channel's parsed messages into typed events, and
 * forwards those events to the publishers subscribed for that device. A constructor picks the
 * channel source: a USB port, a simulator that exposes state channels, or nothing. Start or
 * OnNewDeviceFound then calls GetChannels and registers new channels in m_oDict, hooking Parse to
 * each. Parse raises an event per message kind, and the handlers added in PublisherSupport relay
 * it to publishers. A Detached watcher status removes the device, and Dispose stops reading,
 * notifies publishers with OnStopped and empties both dictionaries.
 */
using System;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Communication.Port;

namespace Garlario.At.Communication
{
    public class StateChannelManager :
        IStateChannelWatcher,
        IStateChannelManager,
        IDisposable,
        IStateChannelPublisherSupport
    {
        #region private members

        /// <summary>
        /// Dictionary containing publishers connected to devices
        /// </summary>
        private Dictionary<DeviceIdent, List<IPublisher>> m_oDevicePublishers = new Dictionary<DeviceIdent, List<IPublisher>>();

        /// <summary>
        /// Dictionary containing one state channel per device
        /// </summary>
        private Dictionary<DeviceIdent, IStateChannel> m_oDict = new Dictionary<DeviceIdent, IStateChannel>();

        /// <summary>
        /// Port to scan
        /// </summary>
        private USB m_oConnectedPort = null;

        /// <summary>
        /// Logger that receives this manager's debug and info lines, each LOG message from a
        /// device, and exceptions caught in Parse.
        /// </summary>
        private CommunicationLogging m_oLogging = new CommunicationLogging("StateChannel");

        /// <summary>
        /// Set only when the constructor's port is a SimulatorDevice whose SimulatorInterface
        /// supports state channels; GetChannels uses it when there is no USB port, or as a fallback
        /// while scanning.
        /// </summary>
        private ISimulatorWithStateChannel m_oConnectedSimulator = null;

        /// <summary>
        /// Scan port flag
        /// </summary>
        private bool m_bScanPorts = false;

        /// <summary>
        /// Last Status of Manager used for "Promoted" Event
        /// </summary>
        private ChannelStatus m_eLastStatus = ChannelStatus.Detached;
        #endregion

        #region handlers

        /// <summary>
        /// Publisher handler for an IDENT message
        /// </summary>
        public event DeviceIdentityHandler OnDeviceIdentityEvent;

        /// <summary>
        /// Publisher handler for an INFO message
        /// </summary>
        public event StateInfoHandler OnInfoEvent;

        /// <summary>
        /// Publisher handler for a LOG message
        /// </summary>
        public event StateLogHandler OnLogEvent;

        /// <summary>
        /// Publisher handler for a MSG message
        /// </summary>
        public event StateMessageHandler OnMessageEvent;

        /// <summary>
        /// Publisher handler for a VAL message
        /// </summary>
        public event StateValueHandler OnValueEvent;

        /// <summary>
        /// Publisher handler for a OnWatcherStatus
        /// </summary>
        public event WatcherStatusHandler OnWatcherStatus;

        /// <summary>
        /// Occurs when a device was added or removed from device list
        /// </summary>
        public event EventHandler OnDeviceListChange;
        #endregion

        #region public Properties

        /// <summary>
        /// Count of devices connected via state channel
        /// </summary>
        /// <value>
        /// Int containing the device count
        /// </value>
        public int Count
        {
            get
            {
                // Counts registered channels, not publisher entries; a device removed on Detached
                // stops being counted even though its publisher list remains.
                return m_oDict.Count;
            }
        }

        /// <summary>
        /// Gets a list of all connected devices
        /// </summary>
        /// <value>
        /// List of DeviceIdent
        /// </value>
        public List<DeviceIdent> DeviceList
        {
            get
            {
                // Returns a fresh copy of the keys, so callers can change the list without
                // touching the dictionary.
                List<DeviceIdent> oList = new List<DeviceIdent>(m_oDict.Keys);

                return oList;
            }
        }

        /// <summary>
        /// Indexer to access a state channel by a DeviceIdent
        /// </summary>
        /// <value>
        /// State channel
        /// </value>
        public ChannelStatus this[DeviceIdent oDevice]
        {
            get
            {
                // An unknown device reads as Detached rather than throwing, so callers can poll
                // any DeviceIdent.
                if (m_oDict.ContainsKey(oDevice))
                {
                    return m_oDict[oDevice].ChannelState;
                }

                return ChannelStatus.Detached;
            }
        }

        public IStateChannel GetChannel(DeviceIdent oDevice)
        {
            // Returns null for an unknown device instead of throwing like the dictionary indexer
            // would.
            if (m_oDict.ContainsKey(oDevice))
                return m_oDict[oDevice];

            return null;
        }
        #endregion

        #region logging methods

        /// <summary>
        /// Default Constructor
        /// </summary>
        public StateChannelManager()
        {
            // With no port or simulator set and scanning off, GetChannels returns an empty array,
            // so Start registers no device through this constructor.
            m_oLogging.Debug("StateChannelManager instantiated.");

            //create publisher support
            PublisherSupport();

            m_oLogging.Info("StateChannelManager starts logging.");

            // Added after PublisherSupport, so each LOG message reaches the publishers first and
            // is written to the log afterwards.
            OnLogEvent += delegate(DeviceIdent id, StateLogEventArgs args)
            {
                m_oLogging.Info(String.Format("{0}: {1}", id, args.LogEntry));
            };

            // Has the same effect as +=. The handler that removes detached devices runs after the
            // publisher handler added in PublisherSupport, so publishers are notified before the
            // device leaves m_oDict.
            WatcherStatusHandler wh = OnWatcherStatus;
            wh += new WatcherStatusHandler(StateChannelManager_OnWatcherStatus);
            OnWatcherStatus = wh;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateChannelManager"/> class.
        /// </summary>
        /// <param name="ConnectedPort">The connected port.</param>
        public StateChannelManager(IPortCom ConnectedPort)
        {
            m_oLogging.Debug("StateChannelManager instantiated.");

            // A port that is neither USB nor SimulatorDevice leaves both fields null, and
            // GetChannels then returns no channels unless scanning is on.
            m_oConnectedPort = ConnectedPort as USB;
            SimulatorDevice oSD = ConnectedPort as SimulatorDevice;
            if (oSD != null)
            {
                // A simulator without ISimulatorWithStateChannel also leaves this null.
                m_oConnectedSimulator = oSD.SimulatorInterface as ISimulatorWithStateChannel;
            }
            m_bScanPorts = false;

            //create publisher support
            PublisherSupport();

            m_oLogging.Info("StateChannelManager starts logging.");

            OnLogEvent += delegate(DeviceIdent id, StateLogEventArgs args)
            {
                m_oLogging.Info(String.Format("{0}: {1}", id, args.LogEntry));
            };

            WatcherStatusHandler wh = OnWatcherStatus;
            wh += new WatcherStatusHandler(StateChannelManager_OnWatcherStatus);
            OnWatcherStatus = wh;
        }

        #endregion

        #region public methods
        /// <summary>
        /// Start the start channel watcher
        /// </summary>
        public void Start()
        {
            // Runs one discovery pass; later passes need explicit calls to OnNewDeviceFound.
            OnNewDeviceFound();
        }

        /// <summary>
        /// Try to connect to targetted device
        /// </summary>
        /// <param name="oDevice">Device used to connect</param>
        public void Promote(DeviceIdent oDevice)
        {
            // The indexer throws KeyNotFoundException for an unregistered device; channels that
            // are not USBStateChannel are silently ignored.
            USBStateChannel oSC = m_oDict[oDevice] as USBStateChannel;
            if (oSC != null)
            {
                oSC.Promote();
            }
        }

        /// <summary>
        /// Demotes the specified device.
        /// </summary>
        /// <param name="oDevice">The device.</param>
        public void Demote(DeviceIdent oDevice)
        {
            // Same lookup rules as Promote: unknown devices throw, non-USB channels are skipped.
            USBStateChannel oSC = m_oDict[oDevice] as USBStateChannel;
            if (oSC != null)
            {
                oSC.Demote();
            }
        }

        /// <summary>
        /// Chooses channels by mode. Without scanning, a USB port takes precedence and counts only
        /// if it supports state channels; otherwise the simulator's channels are used. With
        /// scanning, all USB state channels are listed and the simulator is consulted only when
        /// none were found.
        /// </summary>
        private IStateChannel[] GetChannels()
        {
            List<IStateChannel> oList = new List<IStateChannel>();
            if (m_bScanPorts == false)
            {
                if (m_oConnectedPort != null)
                {
                    if (m_oConnectedPort.SupportsStateChannel)
                    {
                        oList.Add(m_oConnectedPort);
                    }
                }
                else if (m_oConnectedSimulator != null)
                {
                    IStateChannel[] oStateChannels = m_oConnectedSimulator.GetChannels();
                    foreach (IStateChannel oCh in oStateChannels)
                    {
                        oList.Add(oCh);
                    }
                }
            }
            else
            {
                IStateChannel[] oCh = USBStateChannel.GetChannels();
                foreach (IStateChannel oStateChannel in oCh)
                {
                    oList.Add(oStateChannel);
                }
                // Example: scanning finds two USB channels, so the simulator is skipped; scanning
                // finds none, so every simulator channel is returned.
                if ((oList.Count == 0) && (m_oConnectedSimulator != null))
                {
                    IStateChannel[] oStateChannels = m_oConnectedSimulator.GetChannels();
                    foreach (IStateChannel oChannel in oStateChannels)
                    {
                        oList.Add(oChannel);
                    }
                }
            }
            return oList.ToArray();
        }

        public void OnNewDeviceFound()
        {
            // Filled for each new device but not used afterwards; listeners only learn that the
            // list changed.
            List<DeviceIdent> oAddedDevices = new List<DeviceIdent>();
            bool bListChange = false;
            IStateChannel[] oChannels = GetChannels();
            foreach (IStateChannel oStateChannel in oChannels)
            {
                // Creates the publisher list before the channel can deliver messages, because the
                // forwarding handlers index m_oDevicePublishers without checking the key.
                if (!m_oDevicePublishers.ContainsKey(oStateChannel.DeviceIdentity))
                {
                    m_oDevicePublishers.Add(oStateChannel.DeviceIdentity, new List<IPublisher>());
                }

                if (!m_oDict.ContainsKey(oStateChannel.DeviceIdentity))
                {
                    oAddedDevices.Add(oStateChannel.DeviceIdentity);

                    // Parse is hooked before StartReading so that no message read from the new
                    // channel is missed.
                    m_oDict.Add(oStateChannel.DeviceIdentity, oStateChannel);
                    oStateChannel.OnParser += new ParserDelegate(Parse);
                    oStateChannel.StartReading();
                    bListChange = true;
                }
                else if (m_oDict[oStateChannel.DeviceIdentity].ChannelState != ChannelStatus.Connected)
                {
                    // A known device that is not Connected gets the newly returned channel object,
                    // and the change is reported; a Connected device keeps its existing channel.
                    m_oDict[oStateChannel.DeviceIdentity] = oStateChannel;
                    bListChange = true;
                }

            }

            // Raised at most once per pass. Example: three channels, one new and two already
            // Connected, raise the event once; all three already Connected raise nothing.
            if (bListChange && (OnDeviceListChange != null))
            {
                OnDeviceListChange(this, new EventArgs());
            }
        }

        /// <summary>
        /// Dispatches on the first field: sStateMsgFlag gives a watcher status parsed from the
        /// second field as an integer and cast to ChannelStatus, and "0", "2", "3", "4" and "5"
        /// give identity, info, value, message and log events. Other kinds are dropped.
        /// </summary>
        private void Parse(DeviceIdent oDevice, string[] sMsgParams)
        {
            try
            {
                if (sMsgParams[0] == sStateMsgFlag)
                {
                    if (OnWatcherStatus != null)
                    {
                        // A non-numeric or missing second field throws here; the catch below logs
                        // it and the status event is not raised.
                        int i = Int32.Parse(sMsgParams[1]);
                        OnWatcherStatus(oDevice, new WatcherEventArgs((ChannelStatus)i));
                    }
                }
                // The checks are independent ifs, but since the keys differ at most one of them
                // matches each message.
                if (sMsgParams[0] == "0")
                {
                    if (OnDeviceIdentityEvent != null)
                    {
                        OnDeviceIdentityEvent(oDevice, new DeviceIdentityEventArgs(sMsgParams));
                    }
                }
                if (sMsgParams[0] == "2")
                {
                    if (OnInfoEvent != null)
                    {
                        OnInfoEvent(oDevice, new StateInfoEventArgs(sMsgParams));
                    }
                }
                if (sMsgParams[0] == "3")
                {
                    if (OnValueEvent != null)
                    {
                        OnValueEvent(oDevice, new StateValueEventArgs(sMsgParams));
                    }
                }
                if (sMsgParams[0] == "4")
                {
                    if (OnMessageEvent != null)
                    {
                        OnMessageEvent(oDevice, new StateMessageEventArgs(sMsgParams));
                    }
                }
                if (sMsgParams[0] == "5")
                {
                    if (OnLogEvent != null)
                    {
                        OnLogEvent(oDevice, new StateLogEventArgs(sMsgParams));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an empty array, a handler exception or a missing
                // publisher entry, is logged and not rethrown, so one bad message does not reach
                // the channel's reader.
                m_oLogging.Error("Exception caught in Parse: ", ex);
            }
        }

        /// <summary>
        /// Reacts only to Detached; other statuses are handled by the publisher handler from
        /// PublisherSupport.
        /// </summary>
        void StateChannelManager_OnWatcherStatus(DeviceIdent id, WatcherEventArgs args)
        {
            if (args.WatcherStatus == ChannelStatus.Detached)
            {
                RemoveDeviceFromDict(id);



                // Delegate.Target is the target of the last subscriber only, so marshalling is
                // decided by that one handler.
                if (OnDeviceListChange != null)
                {
                    //if the handler belongs to a control, invoke it on the control's thread
                    if (OnDeviceListChange.Target is System.Windows.Forms.Control)
                    {
                        System.Windows.Forms.Control oC = OnDeviceListChange.Target as System.Windows.Forms.Control;
                        // Invoke blocks until the control's thread has run every handler in the
                        // list.
                        oC.Invoke(OnDeviceListChange, new object[] { this, new EventArgs() });
                    }
                    else
                    {
                        OnDeviceListChange(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary Cleanup
        /// </summary>
        /// <param name="device"></param>
        private void RemoveDeviceFromDict(DeviceIdent device)
        {
            // Absent devices are ignored, so repeated Detached messages or a later Dispose do no
            // harm.
            if (m_oDict.ContainsKey(device))
            {
                if (m_bScanPorts == true)
                {
                    //dispose to demote sets the channel state to Promote
                    //for the connected port we must not do this
                    m_oDict[device].Dispose();
                }
                // Only the channel entry is removed; the device's publisher list stays, so
                // subscriptions survive until Dispose.
                m_oDict.Remove(device);
            }
        }

        /// <summary>
        /// Subscribes the specified publisher for the device.
        /// </summary>
        /// <param name="oDevice">The device.</param>
        /// <param name="oPublisher">The publisher.</param>
        /// <exception cref="KeyNotFoundException">"Subscribing for unknown device."</exception>
        public void Subscribe(DeviceIdent oDevice, IPublisher oPublisher)
        {
            // A device becomes known in OnNewDeviceFound; subscribing earlier throws.
            if (!m_oDevicePublishers.ContainsKey(oDevice))
            {
                throw new KeyNotFoundException("Subscribing for unknown device.");
            }

            // Duplicates are not checked; a publisher added twice receives every event twice.
            m_oDevicePublishers[oDevice].Add(oPublisher);
        }

        /// <summary>
        /// Unsubscribes the specified publisher from device
        /// </summary>
        /// <param name="oDevice">The device.</param>
        /// <param name="oPublisher">The publisher.</param>
        public void Unsubscribe(DeviceIdent oDevice, IPublisher oPublisher)
        {
            // Unknown devices and publishers that are not subscribed are ignored; List.Remove
            // drops only the first occurrence of a duplicate.
            if (m_oDevicePublishers.ContainsKey(oDevice))
            {
                if (m_oDevicePublishers[oDevice].Contains(oPublisher))
                {
                    m_oDevicePublishers[oDevice].Remove(oPublisher);
                }
            }
        }

        /// <summary>
        /// Called from both constructors, where m_oDevicePublishers is still empty, so the
        /// OnStarted loop has nothing to call there; the lasting effect is the handlers that
        /// forward each event kind to the device's publishers.
        /// </summary>
        private void PublisherSupport()
        {
            if (m_oDevicePublishers.Count > 0)
            {
                //call each publisher that it is started
                List<IPublisher> oAllPublishers = new List<IPublisher>();
                foreach (DeviceIdent oDev in m_oDevicePublishers.Keys)
                {
                    oAllPublishers.AddRange(m_oDevicePublishers[oDev]);
                }
                foreach (IPublisher oPubl in oAllPublishers)
                {
                    oPubl.OnStarted();
                }
            }
           

            OnDeviceIdentityEvent += delegate(DeviceIdent oDevice, DeviceIdentityEventArgs id)
            {
                // Indexes without ContainsKey; a missing entry throws inside Parse and is logged
                // there.
                if (m_oDevicePublishers[oDevice].Count > 0)
                {
                    foreach (IPublisher oPublisher in m_oDevicePublishers[oDevice])
                    {
                        //publish message
                        oPublisher.OnIdent(id.DeviceIdent);
                    }
                }
            };

            OnInfoEvent += delegate(DeviceIdent oDevice, StateInfoEventArgs inf)
            {
                if (m_oDevicePublishers[oDevice].Count > 0)
                {
                    //call states for listeners
                    foreach (IPublisher oPublisher in m_oDevicePublishers[oDevice])
                    {
                        // Info and value messages both reach publishers through OnChanged,
                        // carrying State or Value respectively.
                        oPublisher.OnChanged(inf.MID, inf.MIX, inf.State);
                    }
                }
            };

            OnValueEvent += delegate(DeviceIdent oDevice, StateValueEventArgs val)
            {
                if (m_oDevicePublishers[oDevice].Count > 0)
                {
                    foreach (IPublisher oPublisher in m_oDevicePublishers[oDevice])
                    {
                        oPublisher.OnChanged(val.MID, val.MIX, val.Value);
                    }
                }
            };

            OnLogEvent += delegate(DeviceIdent oDevice, StateLogEventArgs log)
            {
                if (m_oDevicePublishers[oDevice].Count > 0)
                {
                    foreach (IPublisher oPublisher in m_oDevicePublishers[oDevice])
                    {
                        oPublisher.OnLogging(log.LogEntry);
                    }
                }
            };

            OnMessageEvent += delegate(DeviceIdent oDevice, StateMessageEventArgs msg)
            {
                if (m_oDevicePublishers[oDevice].Count > 0)
                {
                    foreach (IPublisher oPublisher in m_oDevicePublishers[oDevice])
                    {
                        oPublisher.OnMessage(msg.Message);
                    }
                }
            };

            // This handler reads m_eLastStatus before overwriting it, so Detached is judged
            // against the previous status.
            OnWatcherStatus += delegate(DeviceIdent oDevice, WatcherEventArgs we)
            {
                // Unlike the other handlers, this one checks the key because Detached can arrive
                // for a device whose entry is missing.
                if ((m_oDevicePublishers.ContainsKey(oDevice)) &&
                    (m_oDevicePublishers[oDevice].Count > 0))
                {
                    foreach (IPublisher oPublisher in m_oDevicePublishers[oDevice])
                    {
                        switch (we.WatcherStatus)
                        {
                            case ChannelStatus.Detached:
                                // Detached right after Promote reports a failed connect; after
                                // Connected or Connecting it reports a disconnect; after Detached
                                // nothing is sent.
                                if (m_eLastStatus == ChannelStatus.Promote)
                                {
                                    oPublisher.OnConnected(false);
                                }
                                else if ((m_eLastStatus == ChannelStatus.Connected) ||
                                            (m_eLastStatus == ChannelStatus.Connecting))
                                {
                                    oPublisher.OnDisconnected();
                                }
                                break;

                            case ChannelStatus.Connected:
                                oPublisher.OnConnected(true);
                                break;

                            case ChannelStatus.Connecting:
                                // Connecting sends nothing but is still recorded as the last
                                // status, so a later Detached raises OnDisconnected.
                                break;

                            case ChannelStatus.Promote:
                                oPublisher.OnTryConnect();
                                break;
                        }
                    }
                }
                // A single status shared by all devices and updated even when the device has no
                // publishers, so one device's status affects how another device's Detached is
                // reported.
                m_eLastStatus = we.WatcherStatus;
            };
        }

        #endregion

        /// <summary>
        /// Value of the first field that marks a watcher status message in Parse.
        /// </summary>
        public const string sStateMsgFlag = "state";

        #region IDisposable Members

        /// <summary>
        /// Disposes the StateChannelManager
        /// </summary>
        public void Dispose()
        {
            // Keys are copied first because RemoveDeviceFromDict changes m_oDict, which would
            // break a foreach over its live key collection.
            DeviceIdent[] DeviceIdents = new DeviceIdent[m_oDict.Count];
            m_oDict.Keys.CopyTo(DeviceIdents, 0);
            foreach (DeviceIdent oId in DeviceIdents)
            {
                if (m_oDict.ContainsKey(oId))
                {
                    // Reading is stopped only on Connected channels; others are removed as they
                    // are.
                    if (m_oDict[oId].ChannelState == ChannelStatus.Connected)
                    {
                        m_oDict[oId].StopReading();
                    }
                }
                // Removes the channel entry; in scanning mode it also disposes the channel.
                RemoveDeviceFromDict(oId);
            }

            // Notify all subscribed publishers that the manager has stopped.
            List<IPublisher> oAllPublishers = new List<IPublisher>();
            // Publishers are gathered into one list before OnStopped is called, so a publisher
            // subscribed to several devices is called once per subscription.
            foreach (DeviceIdent oDev in m_oDevicePublishers.Keys)
            {
                oAllPublishers.AddRange(m_oDevicePublishers[oDev]);
            }
            foreach (IPublisher oPubl in oAllPublishers)
            {
                oPubl.OnStopped();
            }
            oAllPublishers.Clear();

            // Clearing the lists does not change the dictionary's keys, so iterating Keys here is
            // allowed.
            foreach (DeviceIdent oDev in m_oDevicePublishers.Keys)
            {
                m_oDevicePublishers[oDev].Clear();
            }

            m_oDevicePublishers.Clear();

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
