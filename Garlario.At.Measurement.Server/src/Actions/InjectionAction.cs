/*
 * Carries out the injector steps of a measurement script on the reader and picks the step from the
 * script's injection type: inject, dispense, wash, backflush, prime, refill, scan-T setup, and
 * inject-and-flash through RunScan. Well-based steps walk the selected plate range with a
 * MultiSelectionGridIterator. For each well they move the injector head, call the injector
 * interface with this object as handler, read the ticker that HandleInjectionData stored, and send
 * per-well data and activity notifications through McsManager. Refill bookkeeping is static and so
 * shared by every instance: Parse clears the injector list, Refill fills it and decides which
 * channels to refill, and the inject paths add dispensed volume to it. A queue of InjectorItem
 * entries makes later Inject or InjectAndFlash calls return at once for wells already handled in
 * an earlier packet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Common.MathLib;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server.Actions.Data;
using Garlario.At.Measurement.Grid;


namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// Script action for injector operations; it derives from MeasurementCommon so it can run
    /// inside measurement and multilabel-kinetic flows, and it implements IHandleInjectionData so
    /// the injector can report tickers back to it.
    /// </summary>
    public class InjectionAction : MeasurementCommon, IAction, IHandleInjectionData, ICloneable, IMultilabelKineticable
    {
        #region Data
        /// <summary>
        /// Snapshot of one injected well: the tickers read right after injection and the grid path
        /// item that was active; Inject and InjectAndFlash queue these for packet wells after the
        /// first.
        /// </summary>
        private class InjectorItem : ICloneable
        {
            /// <summary>
            /// Filled from the outer action's m_iTickerFromInstrument and
            /// m_iTickerStartFromInstrument at the moment the well is injected.
            /// </summary>
            private int m_iTickerFromInstrument;
            private int m_iInjectionTime;
            private int m_iTickerStartFromInstrument;
            private GridPathItem m_objCurrentItem;

            public int Ticker
            {
                get
                {
                    return m_iTickerFromInstrument;
                }
                set
                {
                    m_iTickerFromInstrument = value;
                }
            }
            public int StartTicker
            {
                get
                {
                    return m_iTickerStartFromInstrument;
                }
                set
                {
                    m_iTickerStartFromInstrument = value;
                }
            }
            public int InjectionTime
            {
                get
                {
                    return m_iInjectionTime;
                }
                set
                {
                    m_iInjectionTime = value;
                }
            }
            public GridPathItem CurrentItem
            {
                get
                {
                    return m_objCurrentItem;
                }
                set
                {
                    m_objCurrentItem = value;
                }
            }

            /// <summary>
            /// Member-by-member copy of the four fields into a new InjectorItem.
            /// </summary>
            public object Clone()
            {
                InjectorItem i = new InjectorItem();
                i.m_iTickerFromInstrument = m_iTickerFromInstrument;
                i.m_iInjectionTime = m_iInjectionTime;
                i.m_iTickerStartFromInstrument = m_iTickerStartFromInstrument;
                i.m_objCurrentItem = m_objCurrentItem;

                return i;
            }
        }

        /// <summary>
        /// Refill record for one joined injector name, as returned by IInjector.JoinedInjector for
        /// a channel; Refill matches channels to records by this name.
        /// </summary>
        public class InjectorRefillCombination
        {
            private string m_sName;
            private int m_iVolumeSinceRefill;
            private bool m_bVolumeInitialized;

            /// <summary>
            /// VolumeInitialized starts false and becomes true only when a later Refill call finds
            /// this record already in the list.
            /// </summary>
            public InjectorRefillCombination()
            {
                m_bVolumeInitialized = false;
            }

            public string Name
            {
                get
                {
                    return m_sName;
                }
                set
                {
                    m_sName = value;
                }
            }
            public int VolumeSinceRefill
            {
                get
                {
                    return m_iVolumeSinceRefill;
                }
                set
                {
                    m_iVolumeSinceRefill = value;
                }
            }
            public bool VolumeInitialized
            {
                get
                {
                    return m_bVolumeInitialized;
                }
                set
                {
                    m_bVolumeInitialized = value;
                }
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Set by HandleInjectionData during the injector call; the inject paths multiply it by
        /// 1000 when storing it as a RunTicker, whose MicroSeconds field Dispense also fills with
        /// that product.
        /// </summary>
        private int m_iTickerFromInstrument;
        /// <summary>
        /// Start value, set only when the instrument reports a two-element INJ.TICKER array; a
        /// one-element report leaves it unchanged.
        /// </summary>
        private int m_iTickerStartFromInstrument;
        /// <summary>
        /// Raw value from SetInjectionTimeSpan; Inject and InjectAndFlash divide it by 10000 to get
        /// the limit for the elapsed timer within one packet, so 50,000,000 becomes 5000, and zero
        /// limits a call to one well.
        /// </summary>
        private ulong m_iTimeSpan;
        private ulong m_iDeviation;
        private int m_iMaxPacketSize;

        /// <summary>
        /// Parse resets this to false; BeforeDispense positions the Z drives only while it is
        /// false.
        /// </summary>
        private bool m_bDispensePrepared;
        /// <summary>
        /// Set by BeforeDispense when the cycle stack is not empty; AfterDispense uses it to decide
        /// whether it runs inside a kinetic cycle.
        /// </summary>
        private bool m_bWithinKinetic;

        /// <summary>
        /// Shared by all instances. Each Refill call increments it, and it is reset to 1 when none
        /// of the current channels' injectors is in the refill list. Inject adds volume to the
        /// records only while it is below 2.
        /// </summary>
        private static int m_iRefillCounter = 0;
        /// <summary>
        /// Shared by all instances and cleared by every Parse, so parsing any injection action
        /// forgets all refill records.
        /// </summary>
        private static List<InjectorRefillCombination> m_oInjectorRefillCombinations = new List<InjectorRefillCombination>();

        /// <summary>
        /// Scan-T settings: a clone stored through ScanTParameters, completed with channels by
        /// initInjectorsForScanT and read by InjectAndFlash when it starts the scan.
        /// </summary>
        private InjectionAndFlashParameters m_oInjectionAndFlashParameters = null;
        /// <summary>
        /// Measurement that InjectAndFlash prepares and attaches to the well data; it has to be set
        /// before a ScanT run, because the code calls PrepareScan on it without a null check.
        /// </summary>
        private MeasurementCommon m_oMeasurement;
        private int m_iReadingActions;
        /// <summary>
        /// When true, Inject moves the plate carrier back to the active grid item after injecting;
        /// InjectAndFlash only logs in that case.
        /// </summary>
        private bool m_bMoveBackToLastGridPosition = true;

        /// <summary>
        /// Holds one item for each extra well injected in a packet; while it is not empty, each
        /// Inject or InjectAndFlash call removes one item and returns without acting.
        /// </summary>
        private Queue<InjectorItem> m_Injections = new Queue<InjectorItem>();
        #endregion

        #region Ctor
        /// <summary>
        /// Passes the action name "INJECTION" to the base class; the ticker and packet fields start
        /// at zero.
        /// </summary>
        public InjectionAction()
            : base("INJECTION")
        {
            m_iTickerFromInstrument = 0;
            m_iMaxPacketSize = 0;
        }

        #endregion

        /// <summary>
        /// The clone gets a cloned script and copies of the timing fields. m_oMeasurement,
        /// m_iReadingActions and the dispense and kinetic flags are not copied and keep their
        /// defaults of null, 0 and false.
        /// </summary>
        public object Clone()
        {
            InjectionAction clone = new InjectionAction();
            clone.ScriptBase = this.ScriptBase.Clone();
            // Assigns the same Queue object, so the clone and the original take packet entries
            // from one shared queue.
            clone.m_Injections = this.m_Injections;
            clone.m_iTickerFromInstrument = this.m_iTickerFromInstrument;
            clone.m_iTickerStartFromInstrument = this.m_iTickerStartFromInstrument;
            clone.m_iTimeSpan = this.m_iTimeSpan;
            clone.m_iDeviation = this.m_iDeviation;
            clone.m_iMaxPacketSize = this.m_iMaxPacketSize;
            clone.m_bMoveBackToLastGridPosition = this.m_bMoveBackToLastGridPosition;
            // Stays null if no scan parameters were set on this instance.
            clone.m_oInjectionAndFlashParameters = this.m_oInjectionAndFlashParameters == null ? null : (InjectionAndFlashParameters)this.m_oInjectionAndFlashParameters.Clone();

            return clone;
        }

        #region Properties
        /// <summary>
        /// Hides the base property with a typed view; because of the "as" cast it returns null if
        /// the base script is not an Injection, and then every property below that reads ScriptBase
        /// throws a NullReferenceException.
        /// </summary>
        new public Injection ScriptBase
        {
            get
            {
                return base.ScriptBase as Injection;
            }
            set
            {
                base.ScriptBase = value;
            }
        }

        public int RefTimeID
        {
            get
            {
                return ScriptBase.RefID;
            }
        }

        /// <summary>
        /// Passes through to the script's RefTimeSpan; it is separate from m_iTimeSpan, which only
        /// SetInjectionTimeSpan sets and which is the value that limits packets.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get
            {
                return ScriptBase.RefTimeSpan;
            }
            set
            {
                ScriptBase.RefTimeSpan = value;
            }
        }

        public TimeSpan MaxDeviation
        {
            get
            {
                return ScriptBase.MaxDeviation;
            }
        }

        /// <summary>
        /// The script value read inside the inject loops: 0 means no packet limit, 1 stops after a
        /// single well, and n stops once n wells have been counted.
        /// </summary>
        public int MaxPacketSize
        {
            get
            {
                return ScriptBase.MaxPacketSize;
            }
            set
            {
                ScriptBase.MaxPacketSize = value;
            }
        }

        /// <summary>
        /// Reads and writes the same script field as CurrentInjectionType; that field selects the
        /// branch in Run and RunScan.
        /// </summary>
        public InjectionType InjectionType
        {
            get
            {
                return ScriptBase.InjetionType;
            }
            set
            {
                ScriptBase.InjetionType = value;
            }
        }

        public InjectionMode InjectionMode
        {
            get
            {
                return ScriptBase.InjectionMode;
            }
            set
            {
                ScriptBase.InjectionMode = value;
            }
        }

        /// <summary>
        /// Comma-separated volume text; Refill accepts it only when it parses as one integer, and
        /// the inject paths add it to refill records only when it holds a single value.
        /// </summary>
        public string Volumes
        {
            get
            {
                return ScriptBase.InjectionVolumes;
            }
        }

        public string Speeds
        {
            get
            {
                return ScriptBase.InjectionSpeeds;
            }
        }

        public bool MoveBackToLastGridPosition
        {
            get
            {
                return m_bMoveBackToLastGridPosition;
            }
            set
            {
                m_bMoveBackToLastGridPosition = value;
            }
        }

        /// <summary>
        /// Alias of InjectionType; both properties go to ScriptBase.InjetionType.
        /// </summary>
        public InjectionType CurrentInjectionType
        {
            get
            {
                return ScriptBase.InjetionType;
            }
            set
            {
                ScriptBase.InjetionType = value;
            }
        }

        public string Channels
        {
            get
            {
                return ScriptBase.InjectionChannels;
            }
        }

        /// <summary>
        /// The setter stores a clone, so later changes to the caller's object do not reach this
        /// action; assigning null throws a NullReferenceException at value.Clone().
        /// </summary>
        public InjectionAndFlashParameters ScanTParameters
        {
            get
            {
                return m_oInjectionAndFlashParameters;
            }
            set
            {
                m_oInjectionAndFlashParameters = (InjectionAndFlashParameters) value.Clone();
            }
        }

        /// <summary>
        /// Used only by the ScanT path, which calls PrepareScan on it and puts it into each well's
        /// data.
        /// </summary>
        public MeasurementCommon ActiveMeasurement
        {
            get
            {
                return m_oMeasurement;
            }
            set
            {
                m_oMeasurement = value;
            }
        }

        public int ReadingActions
        {
            get
            {
                return m_iReadingActions;
            }
            set
            {
                m_iReadingActions = value;
            }
        }
        #endregion

        #region IAction Members
        /// <summary>
        /// Hides the base Parse and passes the script before the class factory, in the order the
        /// base overload expects. It also resets the per-instance dispense flag and empties the
        /// static refill list that all instances share.
        /// </summary>
        new public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Injection oScriptBase)
        {
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

            m_bDispensePrepared = false;

            if (m_oInjectorRefillCombinations.Count > 0)
            {
                // Removes every entry; m_iRefillCounter is not reset here, but the next Refill
                // sets it back to 1 because it then finds no recorded injector.
                m_oInjectorRefillCombinations.RemoveRange(0, m_oInjectorRefillCombinations.Count);
            }

            return messages;
        }
        
        /// <summary>
        /// Runs the step chosen by the script's injection type; ScanT is not handled here but in
        /// RunScan, and unknown types do nothing; the return value is always 0.
        /// </summary>
        public override int Run(IRunState oState)
        {
            switch (ScriptBase.InjetionType)
            {
                case InjectionType.Inject:
                    Inject(oState);
                    break;
                case InjectionType.Dispense:
                    Dispense(oState);
                    break;
                case InjectionType.Backflush:
                    Backflush(oState);
                    break;
                case InjectionType.Wash:
                    Wash(oState);
                    break;
                case InjectionType.Prime:
                    Prime(oState);
                    break;
                case InjectionType.Refill:
                    Refill(oState, false);
                    break;
                case InjectionType.InitScanT:
                    initInjectorsForScanT(oState);
                    break;
                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Entry point for scans driven by a reading action: only a ScanT script does work, and it
        /// hands the reading and path item on to InjectAndFlash.
        /// </summary>
        public override void RunScan(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem)
        {
            switch (ScriptBase.InjetionType)
            {
                case InjectionType.ScanT:
                    InjectAndFlash(oState, reading, pathItem);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region IHandleInjectionData

        /// <summary>
        /// Called with the instrument's reply while this object is the injector's handler. It
        /// expects a Dictionary&lt;string, object&gt; whose "INJ.TICKER" entry is an int[]; if data
        /// is not such a dictionary, the "as" cast gives null and TryGetValue throws a
        /// NullReferenceException.
        /// </summary>
        public void HandleInjectionData(Object data)
        {
            Dictionary<string, object> dictionary = data as Dictionary<string, object>;
            object tickerDummy;
            if (dictionary.TryGetValue("INJ.TICKER", out tickerDummy))
            {
                int[] tickerArray = tickerDummy as int[];

                // One element updates only the current ticker; two elements set the start ticker
                // first and then the current one, so [120, 450] gives start 120 and current 450;
                // any other length, including an empty array, throws.
                if (tickerArray.Length == 1)
                {
                    m_iTickerFromInstrument = tickerArray[0];
                }
                else if (tickerArray.Length == 2)
                {
                    m_iTickerStartFromInstrument = tickerArray[0];
                    m_iTickerFromInstrument = tickerArray[1];
                }
                else
                {
                    string s = String.Format("INJ.TICKER does not support {0}{1}", tickerArray.Length, " Elements");
                    throw MeasurementException.MissingMeasurementResult(s);
                }

                // Logs the first element, which for a two-element reply is the start ticker.
                base.Logging.Info("Injection Ticker = " + tickerArray[0]);
            }
            else
                throw MeasurementException.MissingMeasurementResult("INJ.TICKER");
        }


        #endregion

        /// <summary>
        /// Stores the packet time limit used by Inject and InjectAndFlash and the deviation value
        /// in raw form, with no conversion.
        /// </summary>
        public void SetInjectionTimeSpan(ulong iTimeSpanTicks, ulong iDeviationTicks)
        {
            m_iTimeSpan = iTimeSpanTicks;
            m_iDeviation = iDeviationTicks;
        }

        #region Private Methods

        /// <summary>
        /// Decides whether to refill and which channels to refill, using the static counter and
        /// records. The first call after Parse, or any call whose channels map to no recorded
        /// injector, adds records for the channels and refills all of them. A later call with known
        /// injectors refills only those channels whose remaining capacity is smaller than the
        /// script volume. With bRefillAnyhow set, it refills all script channels and skips the
        /// bookkeeping.
        /// </summary>
        private void Refill(IRunState oState, bool bRefillAnyhow)
        {
            IInjector instrument = oState.Reader.Injector;

            string currentInjectorChannels = "";
            string refillChannels = ScriptBase.InjectionChannels;

            bool refillNeccessary = false;
            // Incremented before the checks, so on the second call in a row with the same
            // injectors it is 2 and the volume check runs.
            m_iRefillCounter++;
            if (bRefillAnyhow)
            {
                refillNeccessary = bRefillAnyhow; // muss refilled werden
            }
            else
            {
                bool currentInjectorCombosInCombinationList = false;
                // Channels are comma-separated here; empty entries such as those from "1,,2" are
                // dropped.
                string[] channels = ScriptBase.InjectionChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string chan in channels)
                {
                    // Channels whose joined-injector name is null or empty are skipped in this
                    // search.
                    string injector = instrument.JoinedInjector(chan);
                    if (!string.IsNullOrEmpty(injector))
                    {
                        foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                        {
                            if (combination.Name.Equals(injector))
                            {
                                currentInjectorCombosInCombinationList = true;
                                break;
                            }
                        }

                        if (currentInjectorCombosInCombinationList)
                        {
                            break;
                        }
                    }
                }

                // An unknown injector set restarts the sequence, and the counter==1 branch then
                // registers it and refills fully.
                if (!currentInjectorCombosInCombinationList)
                {
                    m_iRefillCounter = 1;
                }

                if (m_iRefillCounter > 1)
                {
                    if (currentInjectorCombosInCombinationList)
                    {
                        foreach (string chan in channels)
                        {
                            string injector = instrument.JoinedInjector(chan);
                            if (!string.IsNullOrEmpty(injector))
                            {
                                foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                                {
                                    if (combination.Name.Equals(injector))
                                    {
                                        combination.VolumeInitialized = true;

                                        // Remaining capacity is the maximum volume before a refill
                                        // minus the volume already injected, e.g. 2500 - 2300 =
                                        // 200; with a script volume of "250", 200 < 250, so this
                                        // channel's record is zeroed and the channel is queued for
                                        // refill.
                                        int volumeDiff = instrument.MaxVolumeBeforeRefill(injector) - instrument.InjectedVolume(injector);
                                        int woValue = 0;
                                        // A volume list such as "100,200" fails TryParse, so no
                                        // channel qualifies and no refill takes place on this
                                        // call.
                                        if (int.TryParse(ScriptBase.InjectionVolumes, out woValue) && volumeDiff < woValue)
                                        {
                                            combination.VolumeSinceRefill = 0;
                                            currentInjectorChannels += chan + ",";
                                        }
                                    }
                                }
                            }
                        }
                        // No channel is short of volume, so this call sends nothing to the
                        // instrument.
                        if (string.IsNullOrEmpty(currentInjectorChannels))
                        {
                            refillNeccessary = false;
                        }
                        else
                        {
                            currentInjectorChannels = currentInjectorChannels.TrimEnd(new char[] { ',' });
                            // Narrows the channels to refill to those that need a refill, so the
                            // Refill call below handles only those; ScriptBase keeps its channels.
                            refillChannels = currentInjectorChannels;
                            refillNeccessary = true;
                        }
                    }

                    if (!currentInjectorCombosInCombinationList)
                    {
                        foreach (string chan in channels)
                        {
                            string injector = instrument.JoinedInjector(chan);
                            bool doInsert = false;
                            if (m_oInjectorRefillCombinations.Count == 0)
                            {
                                InjectorRefillCombination combination = new InjectorRefillCombination();
                                combination.Name = injector;
                                m_oInjectorRefillCombinations.Add(combination);
                            }
                            else
                            {
                                foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                                {
                                    if (combination.Name.Equals(injector))
                                    {
                                        doInsert = true;
                                        break;
                                    }
                                }
                                if (!doInsert)
                                {
                                    InjectorRefillCombination combination = new InjectorRefillCombination();
                                    combination.Name = injector;
                                    m_oInjectorRefillCombinations.Add(combination);
                                }
                            }
                        }
                        refillNeccessary = true;
                    }
                }
                else if (m_iRefillCounter == 1)
                {
                    // First call of a sequence: registers every channel's joined injector that is
                    // not yet listed (the doInsert flag means "already present") and always
                    // refills.
                    string[] injections = ScriptBase.InjectionChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string chan in injections)
                    {
                        string injector = instrument.JoinedInjector(chan);
                        bool doInsert = false;
                        if (m_oInjectorRefillCombinations.Count == 0)
                        {
                            InjectorRefillCombination combination = new InjectorRefillCombination();
                            combination.Name = injector;
                            m_oInjectorRefillCombinations.Add(combination);
                        }
                        else
                        {
                            foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                            {
                                if (combination.Name.Equals(injector))
                                {
                                    doInsert = true;
                                    break;
                                }
                            }
                            if (!doInsert)
                            {
                                InjectorRefillCombination combination = new InjectorRefillCombination();
                                combination.Name = injector;
                                m_oInjectorRefillCombinations.Add(combination);
                            }
                        }
                    }
                    refillNeccessary = true;
                }
                else if (m_iRefillCounter == 2)
                {
                    string[] injections = ScriptBase.InjectionChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string chan in injections)
                    {
                        string injector = instrument.JoinedInjector(chan);

                        foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                        {
                            if (combination.Name.Equals(injector))
                            {
                                combination.VolumeInitialized = true;
                            }
                        }
                    }
                }
            }

            // Sends a "Refill" activity notification first, logs the grid path in debug builds,
            // then hands the narrowed or full channel list to the injector with this object as
            // handler.
            if (refillNeccessary)
            {
                ActivityNotification activityNotification = new ActivityNotification(oState.RunGuid);
                activityNotification.ID = ScriptBase.ID;
                activityNotification.TimeStamp = System.DateTime.Now;
                activityNotification.ActivityDictionary.Add("Refill", "");
                McsManager.GetMcs().SendMessage(activityNotification);

                if (base.Logging.Log.IsDebugEnabled)
                {
                    MultiSelectionGridIterator actgi = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
                    string multirange = GetMultiRange(oState, oState.ActiveSampleCaseRange);
                    GridPathItem pi = actgi.First(IterationStart.StartTopLeftCorner, IterationDirection.RightDown, IterationStepping.Product, IterationOptimization.MultiSelect, multirange);
                    string dbgtext = string.Format("START Refill from {0} (x={1}/y={2}) to {3} (x={4}/y={5}) via {6} hops {7}",
                                        pi.From.GridPosName,
                                        pi.From.CoordinateX,
                                        pi.From.CoordinateY,
                                        pi.To.GridPosName,
                                        pi.To.CoordinateX,
                                        pi.To.CoordinateY,
                                        pi.Points,
                                        Environment.NewLine);
                    base.Logging.Debug(dbgtext);
                }
                // Uses the script's refill volumes when they are set, otherwise the injection
                // volumes.
                string refillVolume;
                if (ScriptBase.InjectionRefillVolumes != null)
                {
                    refillVolume = ScriptBase.InjectionRefillVolumes;
                }
                else
                {
                    refillVolume = ScriptBase.InjectionVolumes;
                }
                instrument.Refill(refillChannels, refillVolume, ScriptBase.InjectionSpeeds, this);
            }
        }

        /// <summary>
        /// Walks every well of the selected range from the top-left corner, rightwards and then
        /// down. For a Dispense script it moves the injectors over the well, dispenses, records the
        /// start ticker and sends the well data. BeforeDispense runs once before the loop and
        /// AfterDispense once after it.
        /// </summary>
        private void Dispense(IRunState oState)
        {
            MultiSelectionGridIterator actgi = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
            TimeoutTicker timer = new TimeoutTicker();
            IMovementReader movementInstrument = oState.Reader.Movement;
            IInjector injectionInstrument = oState.Reader.Injector;
            string dispensePosition = "";

            // Sets the Z height of the injector heads before any well is approached.
            BeforeDispense(oState);


            long elapsedTimeForInjection = 0;

            string multirange = GetMultiRange(oState, oState.ActiveSampleCaseRange);
            // The iterator returns null once the range is done, which ends the loop; an empty
            // range sends only the activity notification.
            GridPathItem pi = actgi.First(IterationStart.StartTopLeftCorner, IterationDirection.RightDown, IterationStepping.Product, IterationOptimization.MultiSelect, multirange);

            ActivityNotification activityDispense = new ActivityNotification(oState.RunGuid);
            activityDispense.ID = ScriptBase.ID;
            activityDispense.TimeStamp = System.DateTime.Now;
            activityDispense.ActivityDictionary.Add("Dispense", "");
            McsManager.GetMcs().SendMessage(activityDispense);

            while (pi != null)
            {
                // Each well's path item is pushed for the time it is handled and popped at the end
                // of the loop body, so an exception in between leaves it on the stack.
                oState.GridPathItems.Push(pi);

                if (base.Logging.Log.IsDebugEnabled)
                {
                    string dbgtext = string.Format("START Dispense from {0} (x={1}/y={2}) to {3} (x={4}/y={5}) via {6} hops {7}",
                                        pi.From.GridPosName,
                                        pi.From.CoordinateX,
                                        pi.From.CoordinateY,
                                        pi.To.GridPosName,
                                        pi.To.CoordinateX,
                                        pi.To.CoordinateY,
                                        pi.Points,
                                        Environment.NewLine);
                    base.Logging.Debug(dbgtext);
                }

                if (ScriptBase.InjetionType == InjectionType.Dispense)
                {
                    // A fresh timer starts for each well, so startTime and the elapsed sum measure
                    // only this well's injection.
                    timer = new TimeoutTicker(100000);
                    timer.Start();

                    // Places the injector channels over the well's From coordinates before
                    // dispensing.
                    movementInstrument.MoveToAbsolute("INJ", "CHA", ScriptBase.InjectionChannels,
                                                                    "X", pi.From.CoordinateX,
                                                                    "Y", pi.From.CoordinateY);


                    InjectionWellData oCurrentWellData = new InjectionWellData(oState.RunGuid);

                    RunTicker oTicker = new RunTicker(0);
                    // Passes this object as handler; the ticker fields read below are the ones
                    // HandleInjectionData stored during this call, or the previous values if it
                    // was not called.
                    injectionInstrument.DispenseWell(ScriptBase.InjectionChannels, ScriptBase.InjectionVolumes,
                                                                                   ScriptBase.InjectionSpeeds,
                                                                                   ScriptBase.InjectionRefillSpeeds,
                                                                                   ScriptBase.InjectionRefillVolumes,
                                                                                   ScriptBase.InjectionMode.ToString(),
                                                                                   InjectionType.Dispense,
                                                                                   this);

                    oTicker.MicroSeconds = (ulong)(m_iTickerFromInstrument * 1000);

                    InjectorItem injector = new InjectorItem();

                    dispensePosition = GridPositionName.NumericsToAlphaNumericString(pi.From.GridY, pi.From.GridX, GridBasedTo.One);
                    long startTime = timer.Current;

                    // Copies the ticker and start ticker into an InjectorItem that is not queued
                    // in this method.
                    injector.Ticker = m_iTickerFromInstrument;
                    injector.StartTicker = m_iTickerStartFromInstrument;

                    {
                        // Stores the ticker under the expanded "INJECTION.START." name of the
                        // current well, converted by ×1000 as elsewhere.
                        string tickerName = oState.ExpandReferenceName("INJECTION.START." + @"{$Well}".ToString());
                        oState.RunTickers.SetTicker(ScriptBase.ID, tickerName, new RunTicker((ulong)m_iTickerFromInstrument * 1000));
                    }

                    elapsedTimeForInjection += timer.Current - startTime;

                    if (base.Logging.Log.IsDebugEnabled)
                    {

                        string dbgFinish = string.Format("FINISH Dispense Well: {0} (x={1}/y={2}) to {3} (x={4}/y={5}) via {6}  ([SystemTicker={7}])",
                                            pi.From.GridPosName,
                                            pi.From.CoordinateX,
                                            pi.From.CoordinateY,
                                            pi.To.GridPosName,
                                            pi.To.CoordinateX,
                                            pi.To.CoordinateY,
                                            pi.Points,
                                            Environment.TickCount,
                                            Environment.NewLine);
                        
                        base.Logging.Debug(dbgFinish);
                        Trace.WriteLine(dbgFinish);
                    }

                    // The well data carries the ticker as a one-element array under
                    // DISPENSE.TICKER, along with the script's volumes, speeds and channels.
                    int[] tickers = new int[] { m_iTickerFromInstrument };

                    oCurrentWellData.DataDictionary.Add("DISPENSE.VOLUMES", ScriptBase.InjectionVolumes);
                    oCurrentWellData.DataDictionary.Add("DISPENSE.SPEEDS", ScriptBase.InjectionSpeeds);
                    oCurrentWellData.DataDictionary.Add("DISPENSE.TICKER", tickers);
                    oCurrentWellData.DataDictionary.Add("DISPENSE.CHANNELS", ScriptBase.InjectionChannels);
                    oCurrentWellData.DataName = "DISPENSE";
                    oCurrentWellData.WellIdentifier = dispensePosition;
                    oCurrentWellData.Row = (uint)pi.From.GridY;
                    oCurrentWellData.Col = (uint)pi.From.GridX;

                    if (base.Logging.Log.IsDebugEnabled)
                    {
                        base.Logging.Debug("MCS Sending Inject Well (Dispense Mode) Data for: " + oCurrentWellData.WellIdentifier);
                    }

                    McsManager.GetMcs().SendMessage(oCurrentWellData);

                    if (base.Logging.Log.IsDebugEnabled)
                    {
                        base.Logging.Debug("MCS Sending done. Return to Inject (Dispense Mode)");
                    }
                }
                else if (ScriptBase.InjetionType == InjectionType.Wash)
                {
                    string channels = ScriptBase.InjectionChannels;
                    injectionInstrument.washInjector(channels, ScriptBase.InjectionSpeeds, 
                                                               ScriptBase.InjectionVolumes, 
                                                               ScriptBase.InjectionRefillSpeeds);

                }
                else if (ScriptBase.InjetionType == InjectionType.Backflush)
                {
                    string channels = ScriptBase.InjectionChannels;
                    injectionInstrument.backflushLiquidsFromInjector(channels, ScriptBase.InjectionSpeeds,
                                                                               ScriptBase.InjectionVolumes,
                                                                               ScriptBase.InjectionRefillSpeeds);
                }

                // Matches the Push at the top of the loop body, keeping the path-item stack
                // balanced for each well.
                oState.GridPathItems.Pop();

                pi = actgi.Next();
            }

            // Runs the post-dispense check decision once per call, after all wells.
            AfterDispense(oState);
        }

        /// <summary>
        /// Injects one packet of wells from the active well onwards. If items remain from an
        /// earlier packet, it consumes one and returns. Otherwise it skips wells before
        /// oState.ActiveWellName, injects each well until the time or packet limit is reached, adds
        /// the volume to the refill records and moves back to the active position.
        /// </summary>
        private void Inject(IRunState oState)
        {
            // A packet of three wells leaves two items, so the next two calls each dequeue one and
            // return with no movement or injection.
            if (m_Injections.Count > 0)
            {
                m_Injections.Dequeue();
                return;
            }

            MultiSelectionGridIterator actgi = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
            TimeoutTicker timer = new TimeoutTicker();
            IMovementReader movementInstrument = oState.Reader.Movement;
            IInjector injectionInstrument = oState.Reader.Injector;
            // The limit for elapsed timer units in this packet; zero means inject only the active
            // well.
            long lMaxInjectionTime = (long)(m_iTimeSpan / 10000);

            long elapsedTimeForInjection = 0;

            ActivityNotification activityInject = new ActivityNotification(oState.RunGuid);
            activityInject.ID = ScriptBase.ID;
            activityInject.TimeStamp = System.DateTime.Now;
            activityInject.ActivityDictionary.Add("Inject", "");
            McsManager.GetMcs().SendMessage(activityInject);

            string multirange = GetMultiRange(oState, oState.ActiveSampleCaseRange);
            GridPathItem pi = actgi.First(IterationStart.StartTopLeftCorner,
                                          IterationDirection.RightDown,
                                          IterationStepping.Product,
                                          IterationOptimization.MultiSelect,
                                          multirange);

            // Stays false until the iterator reaches the active well; from then on every later
            // well in the range is a candidate for the packet.
            bool bDoInjection = false;
            int nPacketSize = 0;

            string sActiveWellName = "";
            while (pi != null)
            {
                sActiveWellName = GridPositionName.NumericsToAlphaNumericString(pi.From.GridY, pi.From.GridX, GridBasedTo.One);
                // Well names are compared with CompareTo, so the match depends on the exact text
                // that NumericsToAlphaNumericString produces and on ActiveWellName.
                if (sActiveWellName.CompareTo(oState.ActiveWellName) == 0)
                    bDoInjection = true;

                if (!bDoInjection)
                {
                    pi = actgi.Next();
                    continue;
                }

                // At least one measurement action must exist; otherwise the run stops with a "No
                // well selected!" error.
                if (oState.MeasurementActions.Count >= 1)
                {
                    if (ScriptBase.InjetionType == InjectionType.Inject)
                    {
                        timer = new TimeoutTicker(100000);
                        timer.Start();

                        InjectorItem injector = new InjectorItem();

                        long startTime = timer.Current;

                        // X comes from the current well and Y from the active grid path item, so
                        // every well in one packet is reached at the active item's Y coordinate.
                        movementInstrument.MoveToAbsolute("INJ", "CHA", ScriptBase.InjectionChannels,
                                                                        "X", pi.From.CoordinateX,
                                                                        "Y", oState.ActiveGridPathItem.From.CoordinateY);
                        InjectionWellData oCurrentWellData = new InjectionWellData(oState.RunGuid);

                        // This object is the handler for the injector's reply, so the ticker
                        // fields read next hold the value from this well's injection, or the
                        // previous ones if no reply came.
                        injectionInstrument.DispenseWell(ScriptBase.InjectionChannels, ScriptBase.InjectionVolumes,
                                                                                       ScriptBase.InjectionSpeeds,
                                                                                       ScriptBase.InjectionRefillSpeeds,
                                                                                       ScriptBase.InjectionRefillVolumes,
                                                                                       ScriptBase.InjectionMode.ToString(),
                                                                                       InjectionType.Inject,
       this);

                        injector.Ticker = m_iTickerFromInstrument;
                        injector.StartTicker = m_iTickerStartFromInstrument;
                        elapsedTimeForInjection += timer.Current - startTime;
                        string tickername = oState.ExpandReferenceName("INJECTION.START." + @"{$Well}".ToString());
                        // The run-wide start ticker for the expanded well name is set here,
                        // converted by ×1000.
                        oState.RunTickers.SetTicker(ScriptBase.ID, tickername, new RunTicker((ulong)m_iTickerFromInstrument * 1000));

                        // Records the active grid path item, not pi, as the item's position.
                        injector.CurrentItem = oState.ActiveGridPathItem;

                        int[] tickers = new int[] { m_iTickerFromInstrument };

                        oCurrentWellData.DataDictionary.Add("INJECT.VOLUMES", ScriptBase.InjectionVolumes);
                        oCurrentWellData.DataDictionary.Add("INJECT.SPEEDS", ScriptBase.InjectionSpeeds);
                        oCurrentWellData.DataDictionary.Add("INJECT.TICKER", tickers);
                        oCurrentWellData.DataDictionary.Add("INJECT.CHANNELS", ScriptBase.InjectionChannels);
                        oCurrentWellData.DataName = "INJECT";
                        oCurrentWellData.WellIdentifier = sActiveWellName;
                        oCurrentWellData.Row = (uint)pi.From.GridY;
                        oCurrentWellData.Col = (uint)pi.From.GridX;

                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("MCS Sending Inject Well Data for: " + oCurrentWellData.WellIdentifier);
                        }

                        McsManager.GetMcs().SendMessage(oCurrentWellData);

                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("MCS Sending done. Return to Inject");
                        }

                        // The first well of a packet is never queued, because nPacketSize is still
                        // 0 for it; it is incremented only after the well has been handled.
                        if (nPacketSize > 0)
                            m_Injections.Enqueue(injector);
                    }
                    else
                    {
                        // Reached when an Inject call meets a script of another type.
                        string sError = string.Format("Injection not possible over range. {0} wells selected", oState.MeasurementActions.Count);
                        throw MeasurementException.MissingMeasurementResult(sError);
                    }
                }
                else
                {
                    string sError = string.Format("No well selected!");
                    throw MeasurementException.MissingMeasurementResult(sError);
                }

                // Limit 0 or an elapsed time above the limit ends the packet after the current
                // well. For example, with limit 5000 and about 1000 per well, the time limit does
                // not stop a packet of three wells before the size check does.
                if ((lMaxInjectionTime == 0) || (elapsedTimeForInjection > lMaxInjectionTime))
                    break;
                else
                {
                    // The size check runs after advancing: with MaxPacketSize 3, the counter
                    // reaches 3 after the third well and the loop ends; with MaxPacketSize 0, only
                    // time or the end of the range stops it.
                    pi = actgi.Next();
                    ++nPacketSize;
                    if (ScriptBase.MaxPacketSize == 1)
                        break;
                    else if ((ScriptBase.MaxPacketSize != 0) && (nPacketSize >= ScriptBase.MaxPacketSize))
                        break;
                }
            }

            // Volume is counted only before the second Refill call in a sequence. Each call adds
            // the script volume once to each matching record, whatever the number of wells in the
            // packet, so three calls with "100" give 300.
            if (m_iRefillCounter < 2)
            {
                var channels = ScriptBase.InjectionChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string chan in channels)
                {
                    string injector = injectionInstrument.JoinedInjector(chan);

                    if (!string.IsNullOrEmpty(injector))
                    {
                        foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                        {
                            // Only a single-value volume string is counted; Convert.ToInt32 throws
                            // a FormatException if that single value is not numeric.
                            var dummyVolume = ScriptBase.InjectionVolumes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            if (dummyVolume.Length == 1)
                            {
                                if (combination.Name.Equals(injector))
                                {
                                    combination.VolumeSinceRefill += Convert.ToInt32(dummyVolume[0]);
                                }
                            }
                        }
                    }
                }
            }

            //	Plunger of Injectors and Z Drive of Grid Movement
            //  Move back to original position to have a fresh start for receiving Tecando Data from Instrument
            if (m_bMoveBackToLastGridPosition)
            {
                base.Logging.Info("Injection finished (before move)");
                // Moves the plate carrier back to the active grid path item's From position.
                movementInstrument.MoveToAbsolute("MTP", "X", oState.ActiveGridPathItem.From.CoordinateX, "Y", oState.ActiveGridPathItem.From.CoordinateY);

                string sGridPosition = string.Format("Injection finished Well={0}, Vol={1}, Speed={2}", sActiveWellName, ScriptBase.InjectionVolumes, ScriptBase.InjectionSpeeds);
                base.Logging.Info(sGridPosition);
            }
        }

        /// <summary>
        /// ScanT counterpart of Inject, with the same packet queue, skipping of wells before the
        /// active one and stop rules. For each well it prepares the measurement, sets up the
        /// injectors without a handler and lets the measurement reader run the "T" scan with the
        /// well data, which carries this action and the measurement.
        /// </summary>
        private void InjectAndFlash(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem)
        {
            if (m_Injections.Count > 0)
            {
                m_Injections.Dequeue();
                return;
            }

            MultiSelectionGridIterator actgi = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
            TimeoutTicker timer = new TimeoutTicker();
            IMovementReader movementInstrument = oState.Reader.Movement;
            IInjector injectionInstrument = oState.Reader.Injector;
            long lMaxInjectionTime = (long)(m_iTimeSpan / 10000);

            long elapsedTimeForInjection = 0;

            ActivityNotification activityInject = new ActivityNotification(oState.RunGuid);
            activityInject.ID = ScriptBase.ID;
            activityInject.TimeStamp = System.DateTime.Now;
            activityInject.ActivityDictionary.Add("Inject", "");
            McsManager.GetMcs().SendMessage(activityInject);

            string multirange = GetMultiRange(oState, oState.ActiveSampleCaseRange);
            GridPathItem pi = actgi.First(IterationStart.StartTopLeftCorner,
                                          IterationDirection.RightDown,
                                          IterationStepping.Product,
                                          IterationOptimization.MultiSelect,
                                          multirange);

            bool bDoInjection = false;
            int nPacketSize = 0;

            string sActiveWellName = "";
            while (pi != null)
            {
                sActiveWellName = GridPositionName.NumericsToAlphaNumericString(pi.From.GridY, pi.From.GridX, GridBasedTo.One);
                if (sActiveWellName.CompareTo(oState.ActiveWellName) == 0)
                    bDoInjection = true;

                if (!bDoInjection)
                {
                    pi = actgi.Next();
                    continue;
                }

                if (oState.MeasurementActions.Count >= 1)
                {
                    // Only a ScanT script may run here; any other type throws with the
                    // wells-selected message.
                    if (ScriptBase.InjetionType == InjectionType.ScanT)
                    {
                        timer = new TimeoutTicker(100000);
                        timer.Start();

                        InjectorItem injector = new InjectorItem();

                        long startTime = timer.Current;

                        // As in Inject, Y is taken from the active grid path item rather than from
                        // the current well.
                        movementInstrument.MoveToAbsolute("INJ", "CHA", ScriptBase.InjectionChannels,
                                                                        "X", pi.From.CoordinateX,
                                                                        "Y", oState.ActiveGridPathItem.From.CoordinateY);
                        InjectionWellData oCurrentWellData = new InjectionWellData(oState.RunGuid);
                        // The well data carries this action and the active measurement into the
                        // Scan call below.
                        oCurrentWellData.ActiveInjection = this;
                        oCurrentWellData.ActiveMeasurement = m_oMeasurement;

                        // Requires ActiveMeasurement to be set; it is prepared with the reading
                        // and path item passed to RunScan, not with the iterated well.
                        m_oMeasurement.PrepareScan(oState, reading, pathItem);
                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("Prepare scan  finished for well: " + sActiveWellName);
                        }

                        // Sets up the injectors with the Dispense type and no handler; the
                        // injection itself happens within the Scan call that follows.
                        injectionInstrument.InitDispenseWell(ScriptBase.InjectionChannels, ScriptBase.InjectionVolumes,
                                                                                       ScriptBase.InjectionSpeeds,
                                                                                       ScriptBase.InjectionRefillSpeeds,
                                                                                       ScriptBase.InjectionRefillVolumes,
                                                                                       ScriptBase.InjectionMode.ToString(),
                                                                                       InjectionType.Dispense);
                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("Injectors initialize finished for well: " + sActiveWellName);
                        }

                        // Needs ScanTParameters to be set and InjectorChannels filled by an
                        // InitScanT run; the scan gets the channels, start time, flash count and
                        // the times after injection and between measurements.
                        oState.Reader.Measurement.Scan("T", m_oInjectionAndFlashParameters.InjectorChannels, m_oInjectionAndFlashParameters.TimeStartMeasurment,
                            m_oInjectionAndFlashParameters.FlashCounter, m_oInjectionAndFlashParameters.TimeAfterInjection, m_oInjectionAndFlashParameters.TimeBetweenMeasurment, oCurrentWellData);


                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("Inject and flush (SCANT) finished for Well Data for: " + sActiveWellName);
                        }

                        // No handler was passed in this path, so these ticker fields keep whatever
                        // HandleInjectionData last stored.
                        injector.Ticker = m_iTickerFromInstrument;
                        injector.StartTicker = m_iTickerStartFromInstrument;
                        elapsedTimeForInjection += timer.Current - startTime;

                        string tickername = oState.ExpandReferenceName("INJECTION.START." + @"{$Well}".ToString());
                        oState.RunTickers.SetTicker(ScriptBase.ID, tickername, new RunTicker((ulong)m_iTickerFromInstrument * 1000));


                        injector.CurrentItem = oState.ActiveGridPathItem;

                        int[] tickers = new int[] { m_iTickerFromInstrument };

                        // The same INJECT keys as in Inject except INJECT.CHANNELS, which this
                        // path does not add.
                        oCurrentWellData.DataDictionary.Add("INJECT.VOLUMES", ScriptBase.InjectionVolumes);
                        oCurrentWellData.DataDictionary.Add("INJECT.SPEEDS", ScriptBase.InjectionSpeeds);
                        oCurrentWellData.DataDictionary.Add("INJECT.TICKER", tickers);
                        oCurrentWellData.DataName = "INJECT";
                        oCurrentWellData.WellIdentifier = sActiveWellName;
                        oCurrentWellData.Row = (uint)pi.From.GridY;
                        oCurrentWellData.Col = (uint)pi.From.GridX;

                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("MCS Sending Inject and flush (SCANT) Well Data for: " + oCurrentWellData.WellIdentifier);
                        }

                        McsManager.GetMcs().SendMessage(oCurrentWellData);

                        if (base.Logging.Log.IsDebugEnabled)
                        {
                            base.Logging.Debug("MCS Sending done. Return to Inject");
                        }

                        // As in Inject, only the second and later wells of a packet are queued.
                        if (nPacketSize > 0)
                            m_Injections.Enqueue(injector);
                    }
                    else
                    {
                        string sError = string.Format("Injection not possible over range. {0} wells selected", oState.MeasurementActions.Count);
                        throw MeasurementException.MissingMeasurementResult(sError);
                    }
                }
                else
                {
                    string sError = string.Format("No well selected!");
                    throw MeasurementException.MissingMeasurementResult(sError);
                }

                if ((lMaxInjectionTime == 0) || (elapsedTimeForInjection > lMaxInjectionTime))
                    break;
                else
                {
                    pi = actgi.Next();
                    ++nPacketSize;
                    if (ScriptBase.MaxPacketSize == 1)
                        break;
                    else if ((ScriptBase.MaxPacketSize != 0) && (nPacketSize >= ScriptBase.MaxPacketSize))
                        break;
                }
            }

            // Unlike Inject, this volume bookkeeping does not depend on m_iRefillCounter.
            var channels = ScriptBase.InjectionChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string chan in channels)
            {
                string injector = injectionInstrument.JoinedInjector(chan);

                if (!string.IsNullOrEmpty(injector))
                {
                    foreach (InjectorRefillCombination combination in m_oInjectorRefillCombinations)
                    {
                        var dummyVolume = ScriptBase.InjectionVolumes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (dummyVolume.Length == 1)
                        {
                            if (combination.Name.Equals(injector))
                            {
                                combination.VolumeSinceRefill += Convert.ToInt32(dummyVolume[0]);
                            }
                        }
                    }
                }
            }

            //	Plunger of Injectors and Z Drive of Grid Movement
            //  Move back to original position to have a fresh start for receiving Tecando Data from Instrument
            if (m_bMoveBackToLastGridPosition)
            {
                // In this path the move-back flag only selects a log message; no movement is made.
                if (ScriptBase.InjetionType == InjectionType.ScanT)
                {
                    base.Logging.Info("Injection and flush (SCANT) finished (before move)");
                }
                else 
                {
                    base.Logging.Info("Injection finished (before move)");                
                }                
            }
        }        

        /// <summary>
        /// Sends a "Prime" notification, then makes one injector call with the script's channels,
        /// speeds, volumes and refill settings; no grid movement.
        /// </summary>
        private void Prime(IRunState oState)
        {
            IInjector injectionInstrument = oState.Reader.Injector;

            ActivityNotification activityPrime = new ActivityNotification(oState.RunGuid);
            activityPrime.ID = ScriptBase.ID;
            activityPrime.TimeStamp = System.DateTime.Now;
            activityPrime.ActivityDictionary.Add("Prime", "");
            McsManager.GetMcs().SendMessage(activityPrime);

            // Note the argument order: speeds come before volumes here, as in washInjector and
            // backflushLiquidsFromInjector.
            injectionInstrument.primeInjector(ScriptBase.InjectionChannels, ScriptBase.InjectionSpeeds,
                                                                            ScriptBase.InjectionVolumes,
                                                                            ScriptBase.InjectionRefillSpeeds,
                                                                            ScriptBase.InjectionRefillVolumes);
        }

        /// <summary>
        /// Sends a "Wash" notification and makes one injector call for the script's channels, with
        /// no movement or well data.
        /// </summary>
        private void Wash(IRunState oState)
        {
            IInjector injectionInstrument = oState.Reader.Injector;

            string channels = ScriptBase.InjectionChannels;

            ActivityNotification activityWash = new ActivityNotification(oState.RunGuid);
            activityWash.ID = ScriptBase.ID;
            activityWash.TimeStamp = System.DateTime.Now;
            activityWash.ActivityDictionary.Add("Wash", "");
            McsManager.GetMcs().SendMessage(activityWash);

            injectionInstrument.washInjector(channels, ScriptBase.InjectionSpeeds, ScriptBase.InjectionVolumes, ScriptBase.InjectionRefillSpeeds);
        }

        /// <summary>
        /// Sends a "Backflush" notification and makes one injector call for the script's channels,
        /// with no movement or well data.
        /// </summary>
        private void Backflush(IRunState oState)
        {
            IInjector injectionInstrument = oState.Reader.Injector;

            string channels = ScriptBase.InjectionChannels;

            ActivityNotification activityBackflush = new ActivityNotification(oState.RunGuid);
            activityBackflush.ID = ScriptBase.ID;
            activityBackflush.TimeStamp = System.DateTime.Now;
            activityBackflush.ActivityDictionary.Add("Backflush", "");
            McsManager.GetMcs().SendMessage(activityBackflush);

            injectionInstrument.backflushLiquidsFromInjector(channels, ScriptBase.InjectionSpeeds, 
                                                                       ScriptBase.InjectionVolumes, 
                                                                       ScriptBase.InjectionRefillSpeeds);
        }


        /// <summary>
        /// Z drive needed separately because it is handled by carousel action.
        /// </summary>
        /// <param name="oState"></param>
        private void BeforeDispense(IRunState oState)
        {
            // The Z height is the usable height of the active sample case plus the reader's
            // LumiSecurityHeight.
            if (!m_bDispensePrepared)
            {
                //	if we greater than 0 then we are withing CycleAction => There is a Kinetic singed !
                if (oState.Cycles.Count > 0)
                    m_bWithinKinetic = true;

                IPosition movementReader = oState.Reader.Position;
                IVariables variableReader = oState.Reader.Variables;
                int z = SampleCaseAction.GetUsableHeight(oState.ActiveSampleCase) + variableReader.LumiSecurityHeight;

                string channelsToParse = ScriptBase.InjectionChannels;
                // Channels are split on '&' here, unlike the ',' used elsewhere: "1&2" sets Z on
                // "INJ1" and "INJ2", while "1,2" remains one entry and addresses "INJ1,2".
                string[] channels = channelsToParse.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                if (channels.Length > 0)
                {
                    foreach (string chan in channels)
                    {
                        movementReader.SetPosition("INJ" + chan, "Z", z);
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether this is the last dispense in the current context and, only then and only
        /// for Dispense scripts, runs the plate step-loss check.
        /// </summary>
        private void AfterDispense(IRunState oState)
        {
            bool lastInstance = false;

            //	this circles all stack of possibly nested cycles and decides whether the control has to be given
            //	back to the cyclestack or not
            if (!m_bWithinKinetic)
            {
                // Outside a kinetic cycle, every dispense call counts as the last one.
                lastInstance = true;
            }
            else if (oState.Cycles.Count > 0)
            {
                //	Center condition in so far as it tells us whether we are the last instance of a kinetic cycle
                //	we will look onto the first item in the cycle stack
                MeasurementKineticCycleAction kin = oState.Cycles.Peek() as MeasurementKineticCycleAction;
                // Only the top of the cycle stack is looked at; either a measurement-kinetic or a
                // range-kinetic cycle on its last loop qualifies.
                if (kin != null && kin.IsLastLoop)
                    lastInstance = true;

                if (!lastInstance)
                {
                    RangeKineticCycleAction range = oState.Cycles.Peek() as RangeKineticCycleAction;
                    if (range != null && range.IsLastLoop)
                        lastInstance = true;
                }

                if (lastInstance)
                {
                    //	lets make out whether we are the last injection in the kinetic cycle
                    CycleAction cycItem = oState.Cycles.Peek() as CycleAction;
                    if (cycItem != null)
                    {
                        int injectionNum = 0;

                        IActionList actions = cycItem.Actions;

                        foreach (var item in actions)
                        {
                            // Counts exact InjectionAction types only; derived types are not
                            // counted.
                            if (item.GetType() == typeof(InjectionAction))
                                injectionNum++;

                        }

                        // The check runs only if every action in the cycle is an InjectionAction;
                        // with two injections and one reading, 2 < 3 skips it.
                        if (injectionNum < (actions).Count)
                        {
                            lastInstance = false;
                        }
                    }
                }
            }

            if (lastInstance)
            {
                if (ScriptBase.InjetionType == InjectionType.Dispense)
                {
                    base.Logging.Info("CHECKS after Luminescence Measurement");

                    IChecking checking = oState.Reader.Checking;
                    // Step-loss check on the plate transport, passed an empty argument.
                    checking.Check("MTP.STEPLOSS", "");
                }
            }
        }

        /// <summary>
        /// Run path for an InitScanT script: fails unless scan parameters were set through
        /// ScanTParameters and the script names injector channels, then copies those channels into
        /// the parameters for InjectAndFlash.
        /// </summary>
        private void initInjectorsForScanT(IRunState oState)
        {
            if (m_oInjectionAndFlashParameters == null)
            {
                string sError = string.Format("Measurement couldn't be initialized");
                throw new MeasurementException(sError);
            }
            if (string.IsNullOrEmpty(ScriptBase.InjectionChannels))
            {
                string sError = string.Format("Measurement couldn't be initialized, no injector selected");
                throw new MeasurementException(sError);
            }

            m_oInjectionAndFlashParameters.InjectorChannels = ScriptBase.InjectionChannels;
        }

        #endregion protected methods

        #region MeasurementCommon overrides
        /// <summary>
        /// Always true, so the base class supplies well positions for this action.
        /// </summary>
        protected override bool RunBeforeMeasurement(IRunState oState)
        {
            return true;    //	tell that we need positions to measure on
        }

        protected override void RunAfterMeasurement(IRunState oState)
        {
            //	Only the last one should perform this !!
        }
        #endregion

        #region overrides MeasurementCommon

        /// <summary>
        /// Well data for this action is an InjectionWellData tied to this action's MCSGuid; the
        /// overload below uses the given id.
        /// </summary>
        public override MeasurementWellData NewWellData()
        {
            return new InjectionWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(Guid uid)
        {
            return new InjectionWellData(uid);
        }

        public override void PrepareMeasurementMode(IRunState oState)
        {
        }

        public override void PrepareGlobalSettings(IRunState oState)
        {
        }

        /// <summary>
        /// Scans over a range on the fly are never allowed for injection.
        /// </summary>
        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            return false;
        }

        #endregion

        #region IHandlePrepareData
        /// <summary>
        /// Prepare data is ignored for this action.
        /// </summary>
        public override void HandlePrepareData(object data)
        {
            return;
        }

        /// <summary>
        /// Any call throws, so callers must not use queue clean-up with this action.
        /// </summary>
        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in InjectionAction.");
        }
        #endregion


        /// <summary>
        /// Scan data is accepted and ignored.
        /// </summary>
        public override void HandleScanData(object data)
        {

        }

        #region IMultilabelKineticable Members

        /// <summary>
        /// The multilabel-kinetic preparation and termination hooks are no-ops; only running a
        /// cycle does any work.
        /// </summary>
        public override void PrepareMeasurement(IRunState oState)
        {
            return;
        }

        public override void PrepareMultilabelKinetic(IRunState oState)
        {
            return;
        }

        public override void PrepareMultilabelKineticCycle(int iCycle, IRunState oState)
        {

            return;
        }

        /// <summary>
        /// Each kinetic cycle runs the normal Run dispatch; the cycle index is not used.
        /// </summary>
        public override void RunMultilabelKineticCycle(int iCycle, IRunState state)
        {
            this.Run(state);
        }

        public override void TerminateMultilabelKineticCycle(int iCycle, IRunState oState)
        {

            return;
        }

        public override void TerminateMultilabelKinetic(IRunState oState)
        {

            return;
        }

        #endregion
    }
}
