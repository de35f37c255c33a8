/*
 * Drives automatic gain optimisation for fluorescence ratio readings by measuring real wells and
 * adjusting the detector gain until the signal lands in a target window. RunOptimalGainMeasurement
 * walks the action tree. For each label in an optimal mode it first sweeps a plate range to find
 * the brightest position, then fine-tunes the gain there and stores the result in a run variable
 * named GAIN.{labelId}. Manual and Link labels only have their gains copied into those variables.
 * ScanOverGridPosition queues one expected well-data entry per measured wavelength and starts the
 * reading; the reader calls HandleScanData back, which matches packets to queued entries in FIFO
 * order and fills m_dataArray, where GetScanData picks the brightest entry. m_currentGain, the
 * gain bracket and PreferredLabel are shared across these calls, so each scan starts from the gain
 * the previous one left behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Common.MathLib.Statistic;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions.Data;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Implements IHandleMeasurementData so that the scan reader, which receives this instance as
	/// its handler in ScanOverGridPosition, delivers its result packets to HandleScanData.
	/// </summary>
	public class FluorescenceOptimalGainMeasurement : MeasurementCommon, IHandleMeasurementData
	{
		/// <summary>
		/// The sample case range is kept only as a fallback: RunOptimalGainMeasurement clones it
		/// into a label's gain ranges when that label has none. A null range leaves such labels
		/// with no range, so their gain is not optimised.
		/// </summary>
		public FluorescenceOptimalGainMeasurement(SampleCaseRange oSampleCaseRange)
			: base("FLUORESCENCE OPTIMAL GAIN")
		{
			m_oSampleCaseRange = oSampleCaseRange;
		}

		#region Members and Property Accessors

	    /// <summary>
	    /// May be null; see the constructor.
	    /// </summary>
	    private SampleCaseRange m_oSampleCaseRange;
        /// <summary>
        /// Built once by PrepareMultipleReadsPerWell from the first reading action that uses
        /// multiple reads per well, then reused by every later multi-read scan.
        /// ScanOverGridPosition also overwrites the position names inside it on each scan.
        /// </summary>
        private GridPathItemList m_multipleGridPathItems;
        /// <summary>
        /// Position count of the cached multi-read path, recorded when that path is built.
        /// </summary>
        private int m_iGridPathPositions;
        /// <summary>
        /// Decides whether ScanOverGridPosition queues one entry per read point or a single entry
        /// per wavelength. PrepareMultipleReadsPerWell sets it, and
        /// RunOptimalGainActionListOverGridPosition forces it to false when no multi-read
        /// optimisation is requested.
        /// </summary>
        private bool m_bIsMultiplReadPerWell;
        /// <summary>
        /// Set to true only when a label uses OnlyOptimizeInSelectedMeasrPos; no code in this class
        /// sets it back to false.
        /// </summary>
        private bool m_bGainOnlyMode;        

        /// <summary>
        /// Substituted by DereferenceReadingAction for an optimal-mode label whose stored gain is
        /// 0.
        /// </summary>
        private static int m_iDefaultGain = 50;        

        /// <summary>
        /// Lower edge of the usable signal window: a mean below it counts as too weak, and reaching
        /// it ends the position sweep.
        /// </summary>
        private int m_minMeasValue = 8000;
        /// <summary>
        /// A mean at or above this value is treated as saturated and makes the gain be halved.
        /// </summary>
        private int m_maxMeasValue = 65535;
        /// <summary>
        /// Target mean that CalculateOptimalGain aims for, before scaling by the label's
        /// OptimalGainPercentage.
        /// </summary>
        private int m_destMeasValue = 48000;

        /// <summary>
        /// Hard gain limits that every narrowed search bound is clamped into.
        /// </summary>
        private int m_minGainLimit = 1;
        private int m_maxGainLimit = 255;

        /// <summary>
        /// Starting search bracket for each position. The scans copy these into locals and narrow
        /// only the copies, so these fields change only in ResetOptimalGainSettings.
        /// </summary>
        private int m_minGain = 1;
        private int m_maxGain = 255;
        /// <summary>
        /// Gain that is programmed into the reader. It is carried from one scan to the next, so a
        /// fine-tune starts from whatever the position sweep ended with.
        /// </summary>
        private int m_currentGain = 50;

        /// <summary>
        /// The value ResetOptimalGainSettings restores m_currentGain to. After each optimised range
        /// it is set to the gain just found.
        /// </summary>
        private int m_startGain = 50; 

        /// <summary>
        /// Reads per measurement during optimisation. RunOptimalGainMeasurement caps it at 3 from
        /// the label's own read count.
        /// </summary>
        private int m_numberOfReads = 3;

        /// <summary>
        /// When set, the scans program and queue only this label (except in one-label FP mode), and
        /// its settings drive the reader.
        /// </summary>
        private FluorescenceRatioLabel m_PreferredLabel;

        /// <summary>
        /// dictionary for well data from optimal gain,
        /// keyed by excitation filter, emission filter and well measurement number
        /// </summary>
        private Dictionary<string, OptimalGainWellData> m_dataArray = new Dictionary<string, OptimalGainWellData>();

        /// <summary>
        /// Base target; the effective target is this value times OptimalGainPercentage/100. For
        /// example 48000 at 75 percent gives 36000.
        /// </summary>
        public int DestMeasValue
        {
            get { return m_destMeasValue; }
            set { m_destMeasValue = value; }
        }

        public int MinMeasValue
        {
            get { return m_minMeasValue; }
            set { m_minMeasValue = value; }
        }

        public int MaxMeasValue
        {
            get { return m_maxMeasValue; }
            set { m_maxMeasValue = value; }
        }

        /// <summary>
        /// Default gain used when no gain is set.
        /// </summary>
        public static int DefaultGain
        {
            // Static, so it is shared by every instance and by the static
            // DereferenceReadingAction.
            get { return m_iDefaultGain; }
        }

        /// <summary>
        /// StartGain the gain that was set when the point for optimal gain was calculated 
        /// or if  neither optimal gain is used a default value as the instrument set it.
        /// </summary>
        public int StartGain
        {
            // Read by ResetOptimalGainSettings.
            get { return m_startGain; }
            set { m_startGain = value; }
        }

        /// <summary>
        /// CurrentGain is the current gain that was used or is going to be used to set the optimal gain.
        /// Initial this value is DefaultGain
        /// </summary>
        public int CurrentGain
        {
            // Read-only from outside; only the scan loops move it.
            get { return m_currentGain; }
        }

        /// <summary>
        /// Clamps a gain into [iMinLimit, iMaxLimit]. For example 300 with limits 1..255 gives 255,
        /// and 0 gives 1. The lower limit is tested first, so if iMinLimit exceeds iMaxLimit a low
        /// gain is returned as iMinLimit.
        /// </summary>
        private int LimitGain(int iGain, int iMinLimit, int iMaxLimit)
        {
            int iRet;

            if (iGain < iMinLimit)
            {
                iRet = iMinLimit;
            }
            else if (iGain > iMaxLimit)
            {
                iRet = iMaxLimit;
            }
            else
            {
                iRet = iGain;
            }

            return iRet;
        }

        /// <summary>
        /// Number of reads per well used while optimizing the gain.
        /// </summary>
        public int NumberOfReads
        {
            // Overwritten by RunOptimalGainMeasurement, so a value set here only holds until the
            // next optimised label.
            get { return m_numberOfReads; }
            set { m_numberOfReads = value; }
        }

        /// <summary>
        /// Builds the run-variable key for a label's gain, for example refID 3 gives "GAIN.3". The
        /// optimal, Manual and Link paths all use this one key, which is how a linked label finds
        /// its reference label's gain.
        /// </summary>
        public static string GetGainVarName(int refID)
        {
            return string.Format("GAIN.{0}", refID);
        }

        /// <summary>
        /// Reopens the bracket to the hard limits 1..255 and restarts from StartGain.
        /// RunOptimalGainMeasurementOverRange calls it first; RunOptimalGainMeasurement does not,
        /// so that path keeps the gain from the previous label.
        /// </summary>
        protected void ResetOptimalGainSettings()
        {
            m_minGain = m_minGainLimit;
            m_maxGain = m_maxGainLimit;
            m_currentGain = m_startGain;
        }

        public bool GainOnlyMode
        {
            // Read-only; set only inside RunOptimalGainMeasurement.
            get { return m_bGainOnlyMode; }
        }

        public FluorescenceRatioLabel PreferredLabel
        {
            // Set from the label of the brightest entry found by the position sweep, and read by
            // both scan methods and by ScanOverGridPosition.
            get { return m_PreferredLabel; }
            set { m_PreferredLabel = value; }
        }

        #endregion Members

        #region virtual functions
        /// <summary>
        /// Prepare data carries nothing this measurement needs, so it is ignored.
        /// </summary>
        public override void HandlePrepareData(object data)
        {
            // no actions to do here
        }

        /// <remarks>
        /// We should not have something in the queue when the Prepare finished.
        /// In the case of the Optimal Gain we may measure more then one plate in a row
        /// stacker kinetic. 
        /// When one measurement ended there may not be rests of data in the queue, 
        /// that would mix up the measurement of the next plate.
        /// </remarks>
        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            // Any caller that asks this measurement to clean up the prepare queue gets an
            // exception.
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescenceOptimalGain.");
        }

        /// <summary>
        /// Entry point for a scan result packet from the reader. It reads the optional FP and
        /// multi-packet flags, then the label and filter header, then hands the counts to one of
        /// the two signal handlers. A null packet is ignored.
        /// </summary>
        public override void HandleScanData(object data)		
		{
			if (data == null)
			{
				return;
			}

			Dictionary<string, object> dataArray = data as Dictionary<string, object>;
			object dataItem;
			bool bMultiPacketData = false;
			int iMultiPackets = 0;
			bool bOneLabelFpPackets = false;

			// Flag for one-label FP, where one packet carries two counts arrays under the _X and
			// _Y suffixes.
			if (dataArray.TryGetValue("FLUO.SCAN.HEADER.ONELABELFP", out dataItem))
			{
				bOneLabelFpPackets = (bool)dataItem;
			}
            
			// The presence of this key alone marks the counts as a jagged array holding
			// iMultiPackets arrays, one per queued well entry.
			if (dataArray.TryGetValue("FLUO.SCAN.HEADER.MULTIPACKETS", out dataItem))
			{
				iMultiPackets = (int)dataItem;
				bMultiPacketData = true;
			}

			int intLabel;
			int exFilter;
			int emFilter;
			// Throws if the label or either filter is missing, so no queued entry is consumed for
			// an incomplete packet.
			HandleScanHeaderData(dataArray, ref dataItem, out intLabel, out exFilter, out emFilter);

			if (!bOneLabelFpPackets)
			{
				HandleScanSignalMeasData(dataArray, bMultiPacketData, iMultiPackets, intLabel, exFilter, emFilter);
			}
			else  // One Label FP -> two packets: FP395 and FP485
			{
				// FP395
				string sXY = "_X";
				// The _X counts are stored under the header label.
				HandleScanSignalMeasDataOneLabelFP(dataArray, bMultiPacketData, iMultiPackets, intLabel, exFilter, emFilter, sXY);

				// FP485 = FP395 +1
				sXY = "_Y";
				// The _Y counts are stored under the next label number. For example header label 1
				// stores _X as label 1 and _Y as label 2, so the reading action must have a label
				// at that following index.
				intLabel++;
				HandleScanSignalMeasDataOneLabelFP(dataArray, bMultiPacketData, iMultiPackets, intLabel, exFilter, emFilter, sXY);
			}
		}

			/// <summary>
			/// Same handling as HandleScanSignalMeasData, except that the counts key carries the
			/// _X/_Y suffix. Each array consumes the next queued well entry, so the queue must hold
			/// one entry per array in the order the reader sends them, which ScanOverGridPosition
			/// arranges.
			/// </summary>
			private void HandleScanSignalMeasDataOneLabelFP(Dictionary<string, object> dataArray, bool bMultiPacketData, int iMultiPackets, int intLabel, int exFilter, int emFilter, string sXY)
			{
				object dataItem;
				// A missing counts array aborts the scan with an exception instead of leaving a
				// queued entry unfilled.
				if (!dataArray.TryGetValue("FLUO.SCAN.SIGNAL.MEAS" + sXY + ".COUNTS", out dataItem))
				{
					throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.MEAS" + sXY + ".COUNTS");
				}

				if (!bMultiPacketData)
				{
					// Takes the oldest queued entry; NewWellData makes each queued entry an
					// OptimalGainWellData.
					OptimalGainWellData oWellData = DequeueWellData() as OptimalGainWellData;

					// Header label numbers are 1-based, so label 1 maps to ReadingAction[0].
					oWellData.DataName = oWellData.ReadingAction[intLabel - 1].Name;
					oWellData.LabelId = intLabel;

					oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", intLabel);
					oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", exFilter);
					oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", emFilter);

					//Einfacher Schlüssel
					string sKey = string.Format("Ex={0}/Em={1}/WellMeasurement={2}", exFilter, emFilter, oWellData.MeasurementNumber);

					int[] intArray = dataItem as int[];
					oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intArray);

					// The key combines both filters and the entry's measurement number, for
					// example "Ex=2/Em=3/WellMeasurement=1". Dictionary.Add throws on a repeated
					// key, so within one scan each filter pair and measurement number can arrive
					// only once; ScanOverGridPosition clears the dictionary before each scan.
					m_dataArray.Add(sKey, oWellData);

					string sDumpHeader = string.Format("Optimal Gain Scan Signal Measurement Counts for {0}", oWellData.WellIdentifier);
					// Dumps the raw counts to the info log for diagnosis.
					Logging.InfoDump(sDumpHeader, intArray, 0, intArray.Length, DumpType.Format, 12);

					// These statistics are only logged; the gain decisions use GetScanData's own
					// mean.
					double[] dblArray = Statistic.ToDouble(intArray);
					string sMessage = string.Format(
						"Signal Min={0}  Max={1}  Mean={2}",
						Statistic.Min(dblArray),
						Statistic.Max(dblArray),
						Statistic.Mean(dblArray));
					Logging.Info(sMessage);
				}
				else
				{
					// Packet i's counts are nMultiArray[i] and go to the i-th dequeued entry, so
					// packet order and queue order must agree.
					int[][] nMultiArray = dataItem as int[][];

					for (int i = 0; i < iMultiPackets; i++)
					{
						OptimalGainWellData oWellData = DequeueWellData() as OptimalGainWellData;

						oWellData.DataName = oWellData.ReadingAction[intLabel - 1].Name;
						oWellData.LabelId = intLabel;

						oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", intLabel);
						oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", exFilter);
						oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", emFilter);

						//Einfacher Schlüssel
						string sKey = string.Format("Ex={0}/Em={1}/WellMeasurement={2}", exFilter, emFilter, oWellData.MeasurementNumber);

						int[] intArray = nMultiArray[i];
						oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intArray);

						m_dataArray.Add(sKey, oWellData);

						string sDumpHeader = string.Format("Optimal Gain Scan Signal Measurement Counts for {0}", oWellData.WellIdentifier);
						Logging.InfoDump(sDumpHeader, intArray, 0, intArray.Length, DumpType.Format, 12);

						double[] dblArray = Statistic.ToDouble(intArray);
						string sMessage = string.Format(
							"Signal Min={0}  Max={1}  Mean={2}",
							Statistic.Min(dblArray),
							Statistic.Max(dblArray),
							Statistic.Mean(dblArray));
						Logging.Info(sMessage);
					}
				}
			}

			/// <summary>
			/// Attaches one normal (not one-label FP) counts packet to its queued well entries and
			/// stores them in m_dataArray for GetScanData. Single-packet data fills one entry;
			/// multi-packet data fills iMultiPackets entries in order.
			/// </summary>
			private void HandleScanSignalMeasData(Dictionary<string, object> dataArray, bool bMultiPacketData, int iMultiPackets, int intLabel, int exFilter, int emFilter)
			{
				object dataItem;
				// Counts are mandatory; without them the scan is aborted.
				if (!dataArray.TryGetValue("FLUO.SCAN.SIGNAL.MEAS.COUNTS", out dataItem))
				{
					throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.MEAS.COUNTS");
				}

				if (!bMultiPacketData)
				{
					OptimalGainWellData oWellData = DequeueWellData() as OptimalGainWellData;

					oWellData.DataName = oWellData.ReadingAction[intLabel - 1].Name;
					oWellData.LabelId = intLabel;

					oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", intLabel);
					oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", exFilter);
					oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", emFilter);

					//Einfacher Schlüssel
					string sKey = string.Format("Ex={0}/Em={1}/WellMeasurement={2}", exFilter, emFilter, oWellData.MeasurementNumber);

					int[] intArray = dataItem as int[];
					oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intArray);

					m_dataArray.Add(sKey, oWellData);

					string sDumpHeader = string.Format("Optimal Gain Scan Signal Measurement Counts for {0}", oWellData.WellIdentifier);
					Logging.InfoDump(sDumpHeader, intArray, 0, intArray.Length, DumpType.Format, 12);

					double[] dblArray = Statistic.ToDouble(intArray);
					string sMessage = string.Format(
						"Signal Min={0}  Max={1}  Mean={2}",
						Statistic.Min(dblArray),
						Statistic.Max(dblArray),
						Statistic.Mean(dblArray));
					Logging.Info(sMessage);
				}
				else
				{
					// One counts array per packet; see the matching branch for one-label FP.
					int[][] nMultiArray = dataItem as int[][];

					for (int i = 0; i < iMultiPackets; i++)
					{
						OptimalGainWellData oWellData = DequeueWellData() as OptimalGainWellData;

						oWellData.DataName = oWellData.ReadingAction[intLabel - 1].Name;
						oWellData.LabelId = intLabel;

						oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", intLabel);
						oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", exFilter);
						oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", emFilter);

						//Einfacher Schlüssel
						string sKey = string.Format("Ex={0}/Em={1}/WellMeasurement={2}", exFilter, emFilter, oWellData.MeasurementNumber);

						int[] intArray = nMultiArray[i];
						oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intArray);

						m_dataArray.Add(sKey, oWellData);

						string sDumpHeader = string.Format("Optimal Gain Scan Signal Measurement Counts for {0}", oWellData.WellIdentifier);
						Logging.InfoDump(sDumpHeader, intArray, 0, intArray.Length, DumpType.Format, 12);

						double[] dblArray = Statistic.ToDouble(intArray);
						string sMessage = string.Format(
							"Signal Min={0}  Max={1}  Mean={2}",
							Statistic.Min(dblArray),
							Statistic.Max(dblArray),
							Statistic.Mean(dblArray));
						Logging.Info(sMessage);
					}
				}
			}

			/// <summary>
			/// Reads the three mandatory header values and throws MissingMeasurementResult naming
			/// the first absent key. Each value is unboxed directly to int, so the reader must
			/// supply boxed ints.
			/// </summary>
			private static void HandleScanHeaderData(Dictionary<string, object> dataArray, ref object dataItem, out int intLabel, out int exFilter, out int emFilter)
			{
				if (dataArray.TryGetValue("FLUO.SCAN.HEADER.LABEL", out dataItem))
				{
					intLabel = (int)dataItem;
				}
				else
				{
					throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.LABEL");
				}

				if (dataArray.TryGetValue("FLUO.SCAN.HEADER.EXFILTER", out dataItem))
				{
					exFilter = (int)dataItem;
				}
				else
				{
					throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EXFILTER");
				}

				if (dataArray.TryGetValue("FLUO.SCAN.HEADER.EMFILTER", out dataItem))
				{
					emFilter = (int)dataItem;
				}
				else
				{
					throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EMFILTER");
				}
			}

		/// <summary>
		/// Factory used when entries are queued. Returning OptimalGainWellData is what makes the
		/// "as OptimalGainWellData" casts in the signal handlers yield a usable object.
		/// </summary>
		public override MeasurementWellData NewWellData()
        {
            return new OptimalGainWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(Guid uid)
        {
            return new OptimalGainWellData(uid);
        }

        /// <summary>
        /// Does nothing here, although ScanForOptimalGainOverGridPosition calls it before each
        /// fine-tune.
        /// </summary>
        public override void PrepareGlobalSettings(IRunState oState)
        {
        }

        public override void PrepareMeasurementMode(IRunState oState)
        {
        }

        public override void RunPrepare(IRunState oState, RatioReadingActionBase reading)
        {
        }


        /// <summary>
        /// Writes every label's gain into its run variable without measuring. After the first cycle
        /// of a stacker kinetic, each label is switched to Manual so later plates reuse the stored
        /// gain. An optimal-mode label with gain 0 gets DefaultGain, which is also written back to
        /// the label. A Link label copies the variable of its reference label, so that label's
        /// variable must already be set, either earlier in this loop or by an earlier call.
        /// </summary>
        public static void DereferenceReadingAction(IRunState oState, FluorescenceRatioReadingAction readingAction)
        {
            foreach (FluorescenceRatioLabel label in readingAction)
            {
                if (label.Gain != null)
                {
                    // Changes the label's mode permanently, not just for this pass.
                    if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                    {
                        label.Gain.Mode = GainMode.Manual;
                    }

                    switch (label.Gain.Mode)
                    {
                        case GainMode.OptimalOverRange:
                        case GainMode.OptimalOverBorder:
                        case GainMode.OptimalOverPosition:
                        case GainMode.OnlyOptimizeInSelectedMeasrPos:
                            {
                                int iGain = label.Gain.Gain;
                                // Gain 0 counts as unset, for example when the gain has not yet
                                // been optimised, so 50 is used instead.
                                if (iGain == 0)
                                {
                                    label.Gain.Gain = m_iDefaultGain;
                                    iGain = m_iDefaultGain;
                                }
                                string sGainVarName = GetGainVarName(label.ID);
                                oState.RunVariables.Set(sGainVarName, iGain);
                                break;
                            }
                        case GainMode.Manual:
                            {
                                int manualGain = label.Gain.Gain;
                                string gainVarName = GetGainVarName(label.ID);
                                oState.RunVariables.Set(gainVarName, manualGain);
                                break;
                            }
                        case GainMode.Link:
                            {
                                // assign linked label gain
                                string refGainVarName = GetGainVarName(label.ID);
                                // The key comes from the script base's reference ID. The (int)
                                // unbox below requires that variable to hold a boxed int.
                                string gainVarName = GetGainVarName(label.ScriptBase.Gain.RefID);
                                int linkedRefGain = (int)oState.RunVariables.Get(gainVarName);
                                label.Gain.Gain = linkedRefGain;
                                oState.RunVariables.Set(refGainVarName, linkedRefGain);
                                break;
                            }
                        default:
                            // Any other mode stops the run.
                            throw MeasurementException.ParameterOutOfRange("GainMode");
                    }
                }
            }
        }

       /// <summary>
        /// On the fly scanning over a range is not allowed for the optimal gain measurement.
        /// </summary>
        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            // The optimal gain scans drive their own stepwise movement, so this measurement never
            // scans on the fly over a range.
            return false;
        }

        /// <summary>
        /// This method iterate through the runstate and search for a reading action
        /// </summary>
        /// <param name="oState"></param>
        /// <param name="actionList">action list</param>
        public void RunOptimalGainMeasurement(IRunState oState, System.Collections.IList actionList)
        {
            ISubActionable subActionList;
            FluorescenceRatioReadingAction RatioReadingAction;

            // Searches the action tree depth first. GetType is compared exactly, so a class
            // derived from FluorescenceRatioReadingAction is not handled here and is only searched
            // further if it implements ISubActionable.
            foreach (Action action in actionList)
            {
                subActionList = action as ISubActionable;

                if (action.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    RatioReadingAction = (FluorescenceRatioReadingAction)action;

                    RunOptimalGainMeasurement(oState, RatioReadingAction);
                }
                else if (subActionList != null)
                {
                    RunOptimalGainMeasurement(oState, subActionList.Actions);
                }
            }
        }
        /// <summary>
        /// Handles each label of one reading action according to its gain mode; the stacker-kinetic
        /// rule matches DereferenceReadingAction. For an optimal mode it loops over the label's
        /// ranges: it sweeps the range for the brightest position and sets PreferredLabel to that
        /// position's label. It then fine-tunes the gain there and stores the result on the label,
        /// in its run variable and, for stacker kinetics, in the plate settings. Start and end
        /// notifications bracket the optimisation.
        /// </summary>
        public void RunOptimalGainMeasurement(IRunState oState, FluorescenceRatioReadingAction readingAction)
        {
            ActivityNotification msg;

            foreach (FluorescenceRatioLabel label in readingAction)
            {
                if (label.Gain != null)
                {
                    if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                    {
                        label.Gain.Mode = GainMode.Manual;
                    }

                    switch (label.Gain.Mode)
                    {
                        case GainMode.OptimalOverRange:
                        case GainMode.OptimalOverBorder:
                        case GainMode.OptimalOverPosition:
                        case GainMode.OnlyOptimizeInSelectedMeasrPos:
                            {
                                // The start and end notifications carry the label ID so a listener
                                // can match the two.
                                msg = new ActivityNotification(oState.RunGuid);
                                msg.ID = label.ID;
                                msg.TimeStamp = DateTime.Now;
                                msg.ActivityDictionary.Add("GainOptimizing_Start", "");
                                McsManager.GetMcs().SendMessage(msg);
                                if (label.Gain.Mode == GainMode.OnlyOptimizeInSelectedMeasrPos)
                                {
                                    m_bGainOnlyMode = true;
                                }
                                // For example a label with 10 reads optimises with 3, and one with
                                // 2 reads uses 2. The value stays in the shared field for every
                                // later scan.
                                m_numberOfReads = Math.Min(3, label.Settings.Number);
                                // The fallback range is added to the label itself, so the label
                                // keeps it after this call. With no label ranges and no fallback
                                // range, the loop below does nothing and only the notifications
                                // are sent.
                                if (label.Gain.Ranges.Count == 0 && m_oSampleCaseRange != null)
                                {
                                    label.Gain.Ranges.Add(m_oSampleCaseRange.Clone());

                                }

                                // Each range overwrites the label's gain and run variable, so with
                                // several ranges the last range's result is the one that remains.
                                foreach (var range in label.Gain.Ranges)
                                {
                                    // Converts the range to the range string that the
                                    // multi-selection iterator consumes.
                                    string sRange = GetMultiRange(oState, range);

                                    // Must run before the sweep so that m_bIsMultiplReadPerWell
                                    // and the cached read-point path match this reading action.
                                    this.PrepareMultipleReadsPerWell(oState, readingAction);


                                    // x-scan over range
                                    OptimalGainWellData p = ScanForOptimalGainPositionOverRange(oState, sRange, readingAction);

                                    //PREFERRED_LABEL
                                    this.PreferredLabel = readingAction[p.Label - 1] as FluorescenceRatioLabel;
                                    // goto position
                                    int iGain = RunOptimalGainActionListOverGridPosition(oState,
                                        p.GridPos,
                                        readingAction,
                                        false);
                                    // The fine-tune is called with false, so it reads once per
                                    // wavelength at p.GridPos; the sweep has already shifted that
                                    // position to the best read point when multiple reads were
                                    // used. In a stacker kinetic the gain is also stored per label
                                    // name in the current plate's prepare settings.
                                    if (oState.KineticState.RunKineticAsStackerKinetic)
                                    {
                                        oState.KineticState.CurrentPlateSettings.PrepareSettings.SetGainAt(label.Name, iGain);
                                    }
                                    // Writing the gain onto the label lets later manual cycles
                                    // reuse it.
                                    label.Gain.Gain = iGain;
                                    string message = string.Format("Optimized Gain for label={0} and range={1}: Gain={2}",
                                        label.ID, range.Range, iGain);
                                    Logging.Info(message);

                                    string gainVarName = GetGainVarName(label.ID);
                                    oState.RunVariables.Set(gainVarName, iGain);
                                    message = string.Format("Optimized Gain for label={0} saved in internal variable: {1}={2}",
                                        label.ID, gainVarName, iGain);
                                    Logging.Info(message);
                                    // Makes a later ResetOptimalGainSettings restart from the gain
                                    // just found rather than from the original start value.
                                    StartGain = CurrentGain;
                                }
                                // Sent after the range loop, so it is sent even when no range was
                                // optimised.
                                msg = new ActivityNotification(oState.RunGuid);
                                msg.ID = label.ID;
                                msg.TimeStamp = DateTime.Now;
                                msg.ActivityDictionary.Add("GainOptimizing_End", "");
                                McsManager.GetMcs().SendMessage(msg);
                                break;
                            }
                        // The label's configured gain is published unchanged.
                        case GainMode.Manual: // set manual gain
                            {
                                string gainVarName = GetGainVarName(label.ID);
                                int manualGain = label.Gain.Gain;
                                oState.RunVariables.Set(gainVarName, manualGain);
                                string message = string.Format("Manual Gain for label={0} saved in internal variable: {1}={2}",
                                    label.ID, gainVarName, manualGain);
                                Logging.Info(message);
                                break;
                            }
                        // Same linking rule as in DereferenceReadingAction, but logged.
                        case GainMode.Link:
                            {
                                // assign linked label gain

                                string refGainVarName = GetGainVarName(label.ID);
                                string gainVarName = GetGainVarName(label.ScriptBase.Gain.RefID);
                                int linkedRefGain = (int)oState.RunVariables.Get(gainVarName);
                                label.Gain.Gain = linkedRefGain;
                                oState.RunVariables.Set(refGainVarName, linkedRefGain);
                                string message = string.Format("Get Gain for label={0} from internal variable: {1}={2}",
                                    label.ID, gainVarName, linkedRefGain);
                                Logging.Info(message);
                                message = string.Format("Gain for label={0} saved internal variable: {1}={2}",
                                    label.ID, refGainVarName, linkedRefGain);
                                Logging.Info(message);
                                break;
                            }
                        default:
                            throw MeasurementException.ParameterOutOfRange("GainMode");
                    }
                }
            }
        }

        /// <summary>
        /// Scans over the range and searches for very bright wells
        /// to find the position for the optimal gain calculation.
        /// </summary>
        protected int RunOptimalGainMeasurementOverRange(IRunState oState,
            int iStartRow,
            int iStartColumn,
            int iEndRow,
            int iEndColumn,
            IList actionList
            )
        {
            // Starts this search from StartGain and the full 1..255 bracket.
            ResetOptimalGainSettings();

            ISubActionable subActionable;
            FluorescenceRatioReadingAction readingAction;

            foreach (Action action in actionList)
            {
                subActionable = action as ISubActionable;

                // Only the first directly matched reading action is processed, after which the
                // method returns. A match inside a nested list returns only from the recursive
                // call, so the outer loop goes on to later siblings.
                if (action.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    readingAction = (FluorescenceRatioReadingAction)action;

                    // Must precede the sweep; see RunOptimalGainMeasurement.
                    PrepareMultipleReadsPerWell(oState, readingAction);

                    // step 1: x-scan over range
                    OptimalGainWellData pos = ScanForOptimalGainPositionOverRange(oState, iStartRow, iStartColumn,
                                                                                  iEndRow, iEndColumn, readingAction);

                    //PREFERRED_LABEL
                    this.PreferredLabel = readingAction[pos.Label - 1] as FluorescenceRatioLabel;

                    // step 2: goto position
                    RunOptimalGainActionListOverGridPosition(oState, pos.GridPos,
                                                              actionList, false);
                    // The result is always 0; the optimised gain is left in CurrentGain.
                    return 0;
                }

                if (subActionable != null)
                {
                    RunOptimalGainMeasurementOverRange(oState, iStartRow, iStartColumn,
                        iEndRow, iEndColumn, subActionable.Actions);
                }
            }
            return 0;
        }

        /// <summary>
        /// Sequentially runs the reading and optimizes the gain for all ratio reading actions in the actionlist.
        /// </summary>
        /// <returns>the optimal gain value</returns>
        protected int RunOptimalGainActionListOverGridPosition(IRunState oState,
            GridPosition pos,
            FluorescenceRatioReadingAction readingAction,
            bool bMultipleReadsPerWellOptimization)
        {
            // Requires the exact type; a derived reading action is rejected with an exception.
            if (readingAction.GetType() != typeof(FluorescenceRatioReadingAction))
            {
                throw MeasurementException.UnknownVariable("");
            }
            if (Logging.Log.IsInfoEnabled)
            {
                string message = string.Format("Move to position : x={0} y={1}", pos.CoordinateX, pos.CoordinateY);
                Logging.Info(message);
            }
            // goto position
            IMovementReader movementReader = oState.Reader.Movement;
            // Moves to the position first, so the fine-tune begins at the target.
            movementReader.MoveToAbsolute("MTP", "X", pos.CoordinateX, "Y", pos.CoordinateY);

            // perform optimal gain measurement
            if (bMultipleReadsPerWellOptimization)
            {
                // With multi-read optimisation the cached read-point path is used; otherwise the
                // flag is cleared and only single reads are queued.
                PrepareMultipleReadsPerWell(oState, readingAction);
            }
            else
            {
                m_bIsMultiplReadPerWell = false;
            }

            // Sends the action's normal parameters. The fine-tune then overrides the gain, read
            // count and read delay on top of them.
            readingAction.SendParameters(oState);

            // perform a sequential reading and optimize the gain automatically
            int gain = ScanForOptimalGainOverGridPosition(oState, pos, readingAction, m_bIsMultiplReadPerWell);

            // A zero or negative result counts as a failed optimisation.
            if (gain <= 0)
            {
                throw MeasurementException.CannotCalculateGain();
            }

            return gain;
        }

        /// <summary>
        /// Runs the reading and optimizes the gain for all ratio reading actions in the action list,
        /// including the actions of sub-action lists.
        /// </summary>
        /// <param name="oState"></param>
        /// <param name="pos"></param>
        /// <param name="actionList"></param>
        protected void RunOptimalGainActionListOverGridPosition(IRunState oState,
            GridPosition pos,
            System.Collections.IList actionList,
            bool bMultipleReadsPerWellOptimization)
        {
            // Depth-first walk; exact type matching as elsewhere. Each reading action found is
            // fine-tuned at the same position, and the individual results are discarded.
            foreach (object o in actionList)
            {
                ISubActionable subActionList = o as ISubActionable;
                if (o.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    FluorescenceRatioReadingAction ratioReadingAction = o as FluorescenceRatioReadingAction;
                    // perform the action only for the specified grid position
                    RunOptimalGainActionListOverGridPosition(oState, pos, ratioReadingAction, bMultipleReadsPerWellOptimization);
                }
                else if (subActionList != null)
                {
                    RunOptimalGainActionListOverGridPosition(oState,
                        pos, subActionList.Actions, bMultipleReadsPerWellOptimization);
                }
            }
        }

        /// <summary>
        /// Calculates the optimal gain value for a given measurement result.
        /// </summary>
        /// <param name="currentGain">gain that has been applied for the measurement</param>
        /// <param name="currValue">average signal measurement value</param>
        /// <param name="destValue">target signal measurement value</param>
        /// <returns></returns>
        protected virtual int CalculateOptimalGain(int currentGain, int currValue, int destValue)
        {
            // calculate and restrict the optimized gain to 100 times
            // the previous gain value to avoid extreme values
            double factor = Math.Pow((double)destValue / currValue, 2.5 / 17);
            // The factor is (dest/curr)^(2.5/17), about (dest/curr)^0.147. For gain 50 with mean
            // 12000 and target 48000 the ratio is 4, the factor about 1.226 and the result 61.
            // Mean 60000 gives a factor of about 0.968 and a result of 48. A mean of 0 makes the
            // ratio positive infinity, so the cap applies and the gain is multiplied by 100 before
            // the callers clamp it. The cast truncates toward zero.
            factor = Math.Min(factor, 100);
            return (int)(currentGain * factor);
        }

        /// <summary>
        /// Retrieves the maximum value of the optimal gain reading actions measured at different grid positions.
        /// </summary>
        /// <returns></returns>
        protected virtual OptimalGainWellData GetScanData(ref double dataMean, ref double dataMin, ref double dataMax)
        {
            // Incoming values are overwritten. Only an entry whose mean exceeds 0 and every
            // earlier one can win. With no such entry the method returns null, with mean 0, min
            // double.MaxValue and max double.MinValue.
            dataMean = 0.0;
            dataMin = double.MaxValue;
            dataMax = double.MinValue;
            OptimalGainWellData oRet = null;
            foreach (KeyValuePair<string, OptimalGainWellData> pair in m_dataArray)
            {
                OptimalGainWellData oWellData = pair.Value;
                double[] values = Statistic.ToDouble(oWellData.MeasCountsData);
                double currentDataMean = Statistic.Mean(values);
                double currentDataMax = Statistic.Max(values);
                double currentDataMin = Statistic.Min(values);

                // The comparison is strict, so on equal means the entry enumerated first is kept.
                // The returned min and max belong to that entry.
                if (currentDataMean > dataMean)
                {
                    dataMean = currentDataMean;
                    dataMin = currentDataMin;
                    dataMax = currentDataMax;
                    oRet = pair.Value;
                }
            }
            return oRet;
        }

        /// <summary>
        /// For a scanning label it reprograms channel 0 to step through the scan wavelength range
        /// in at most 100 steps; an excitation scan takes precedence over an emission scan. The end
        /// is cut to a whole multiple of the step width. For example 400..700 gives 100 steps
        /// ending at 700, 400..650 gives a width of 2 and an end of 600, and 400..450 gives 50
        /// steps ending at 450.
        /// </summary>
        protected virtual void OptimizeScanWavelengths(IRunState oState, FluorescenceRatioLabel label)
        {
            if (label.IsExScan)
            {

                NumRange range = new NumRange(label.ExFilter.Wavelength);
                int numOfExScanSteps = 100;
                if ((range.Min + numOfExScanSteps) > range.Max)
                {
                    numOfExScanSteps = range.Max - range.Min;
                }
                NumRange newRange = new NumRange(range.Min,
                                                 range.Min + numOfExScanSteps*((range.Max - range.Min)/numOfExScanSteps),
                                                 numOfExScanSteps);

                IExcitation excitationReader = oState.Reader.Excitation;
                excitationReader.SetMeasurementExcitation(0,
                    newRange,
                    Convert.ToInt32(label.ExFilter.Bandwidth),
                    Convert.ToInt32(label.ExFilter.Attenuation),
                    label.ExFilter.Usage);
            }
            else if (label.IsEmScan)
            {

                // Same step rule as the excitation branch, applied to the emission wavelengths.
                NumRange range = new NumRange(label.EmFilter.Wavelength);
                int numOfEmScanSteps = 100;
                if ((range.Min + numOfEmScanSteps) > range.Max)
                {
                    numOfEmScanSteps = range.Max - range.Min;
                }
                NumRange newRange = new NumRange(range.Min,
                                                 range.Min + numOfEmScanSteps*((range.Max - range.Min)/numOfEmScanSteps),
                                                 numOfEmScanSteps);
                IEmission emissionReader = oState.Reader.Emission;
                emissionReader.SetMeasurementEmission(0,
                    newRange,
                    Convert.ToInt32(label.EmFilter.Bandwidth),
                    Convert.ToInt32(label.EmFilter.Attenuation),
                    label.EmFilter.Usage);
            }
        }

        /// <summary>
        /// Scan over range with an exclusive search for maximum distances
        /// </summary>
        protected virtual OptimalGainWellData ScanForOptimalGainPositionOverRange(IRunState oState,
            string sRanges,
            FluorescenceRatioReadingAction readingAction)
        {
            // The iterator starts at the upper-right well, moves along Y first and zigzags on X.
            // Because bSelectWholeColumns is fixed at false, stepping is always well by well.
            MultiSelectionGridIterator it = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
            bool bSelectWholeColumns = false;

            GridPathItem item = it.First((IterationStart)ScanStart.WellFromUpperRightCorner,
                (IterationDirection)ScanDirection.WellYFirst,
                (IterationStepping)(bSelectWholeColumns ? ScanStepping.PathItemUsingSmallStepXY : ScanStepping.WellUsingSmallStepXY),
                (IterationOptimization)ScanOptimization.GridPosZigZagAxisX,
                sRanges);
            return ScanForOptimalGainPositionOverRange(oState, readingAction, it, ref item);
        }

        /// <summary>
        /// Scan over range with an exclusive search for maximum distances
        /// </summary>
        protected virtual OptimalGainWellData ScanForOptimalGainPositionOverRange(IRunState oState,
            int iStartRow,
            int iStartColumn,
            int iEndRow,
            int iEndColumn,
            FluorescenceRatioReadingAction readingAction)
        {
            // Same traversal as the string overload, but limited to a rectangle given by start and
            // end row and column.
            RectangularGridIterator it =
                new RectangularGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
            bool bSelectWholeColumns = false;

            GridPathItem item = it.First((IterationStart)ScanStart.WellFromUpperRightCorner,
                                               (IterationDirection)ScanDirection.WellYFirst,
                                               (IterationStepping)(bSelectWholeColumns ? ScanStepping.PathItemUsingSmallStepXY : ScanStepping.WellUsingSmallStepXY),
                                               (IterationOptimization)ScanOptimization.GridPosZigZagAxisX,
                                               iStartRow,
                                               iStartColumn,
                                               iEndRow,
                                               iEndColumn);

            return ScanForOptimalGainPositionOverRange(oState, readingAction, it, ref item);
        }

        /// <summary>
        /// Scan over range with an exclusive search for maximum distances
        /// </summary>
        protected virtual OptimalGainWellData ScanForOptimalGainPositionOverRange(IRunState oState,
            FluorescenceRatioReadingAction readingAction,
            IIterator iterator, ref GridPathItem item
            )
        {
            // The sentinel differs from every real gain, so the first position always programs the
            // gain and prepares the reader.
            const int gainNotSetted = -1;
            int currentlySettedGain = gainNotSetted;

            IMovementReader movementReader = oState.Reader.Movement;
            IMeasurement oMeasurementReader = oState.Reader.Measurement;
            IReading readingReader = oState.Reader.Reading;
            ITiming timingReader = oState.Reader.Timing;
            IGain gainReader = oState.Reader.Gain;
            IFlash pFlashReader = oState.Reader.Flash;
            IPolarization polarizationReader = oState.Reader.Polarization;

            int iDestMeasValue;
            // Only the first label's percentage sets the target; 75 gives 36000, and 0 or a
            // negative value keeps 48000.
            double dValue = ((IFluorescenceRatioLabel)readingAction[0]).Gain.OptimalGainPercentage / 100.0;
            if (dValue <= 0)
            {
                iDestMeasValue = DestMeasValue;
            }
            else
            {
                iDestMeasValue = (int)(DestMeasValue * dValue);
            }

            int labels = readingAction.Labels.Count;
            // When the reader supports only one FP label, only one gain channel is programmed.
            if (oMeasurementReader.GetMeasurementMode() == "FP" && polarizationReader != null && polarizationReader.SupportsOneLabelOnly)
            {
                labels = 1;
            }

            int iFlashFreq = 0;
            // With a preferred label, a clone is configured so that the read count and zero delay
            // do not alter the real label.
            if (PreferredLabel != null)
            {
                iFlashFreq = PreferredLabel.Settings.Rate;

                oMeasurementReader.SetNumberOfLabels(1);

                FluorescenceRatioLabel ratioLabel = (FluorescenceRatioLabel) PreferredLabel.Clone();
                ratioLabel.Settings.Number = m_numberOfReads;
                ratioLabel.Timing.ReadDelay = 0;

                FluorescenceRatioReadingAction.SendPrepareParameters(oState, ratioLabel);
                FluorescenceRatioReadingAction.SendMeasurementParameters(oState, 0, ratioLabel);                
            }
            else
            {
                // Without a preferred label, every label channel gets the optimisation read count
                // and zero delay. The first label's flash rate is kept for restoring the flash.
                readingReader.SetPrepareRead(0, "NUMBER", m_numberOfReads);

                for (int labelid = 0; labelid < labels; labelid++)
                {
                    readingReader.SetMeasurementRead(labelid, "NUMBER", m_numberOfReads);
                    timingReader.SetMeasurementTime(labelid, "READDELAY", 0);
                    if (labelid == 0)
                    {
                        iFlashFreq = readingAction.Labels[labelid].ScriptBase.Settings.Rate;
                    }
                }
            }

            // set AUTO ENERGY Flash to fix level
            bool bIsSetFlashEnergyPower = false;
            // When the energy setting's first comma-separated token reads AUTO, the second token
            // is written back on its own. This fixes the flash energy for the sweep; it is
            // switched back to AUTO at the end.
            if (pFlashReader != null)
            {
                string sEnergy = pFlashReader.GetFlash("ENERGY");
                string[] split = sEnergy.Split(new Char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                if (split[0].ToUpper() == "AUTO")
                {
                    bIsSetFlashEnergyPower = true;
                    pFlashReader.SetFlash("ENERGY", split[1]);
                }
            }

            // set slow measurement mode 
            if (m_bIsMultiplReadPerWell && readingAction.MultipleReadsMinimalDistance < 2000)
            {
                // Slow mode is enabled only for multi-read scans whose minimum read distance is
                // under 2000, and it is switched off after the sweep.
                SetSlowMeasurementMode(oState, true);
            }

            // Brightest mean seen so far across all positions at acceptable gains, together with
            // the entry that produced it.
            double dataMeanMax = 0.0;
            // Placeholder returned if no position ever beats dataMeanMax.
            OptimalGainWellData foundWellData = new OptimalGainWellData(Guid.Empty);

            // in case of multiple reads per well: 
            // first item is handled extra in order to move exactly to the first grid position
            // sub-items are moved by the specified well distance

            ClearWellDataQueue();
            // No real Y equals int.MinValue, so the first item always triggers a move.
            int currentY = int.MinValue;
            while (item != null)
            {
                // The item stays on the run state's stack while its positions are measured and is
                // popped before the iterator advances.
                oState.GridPathItems.Push(item);

                // moving to a new grid line
                if (item.From.CoordinateY != currentY)
                {
                    if (Logging.Log.IsInfoEnabled)
                    {
                        string message = string.Format("Move to position well={0} : x={1} y={2}", oState.ActiveWellName,
                                                        item.From.CoordinateX, item.From.CoordinateY);
                        Logging.Info(message);
                    }

                    // A move happens only when the row changes; within a row the reader moves
                    // between positions itself.
                    movementReader.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                    currentY = item.From.CoordinateY;
                }

                // iterate over all points within the path item
                foreach (GridPosition pos in item.GridPositions)
                {
                    double dataMean = 0.0;
                    double dataMin = double.MaxValue;
                    double dataMax = double.MinValue;
                    // Each position gets a fresh local bracket, but m_currentGain carries over, so
                    // the next position starts from the last gain used.
                    int minGain = m_minGain;
                    int maxGain = m_maxGain;

                    // iterate until calculated gains is stable over several runs
                    while (true)
                    {
                        // The gain is reprogrammed and the reader re-prepared only when the gain
                        // actually changed. Afterwards the head moves back to the item's start
                        // position.
                        if (m_currentGain != currentlySettedGain)
                        {
                            // set gain
                            for (int labelid = 0; labelid < labels; labelid++)
                            {
                                // Every label channel gets the same gain.
                                gainReader.SetMeasurementGain(labelid, "VALUE", m_currentGain);
                            }

                            // prepare reader
                            oMeasurementReader.Prepare("NOREF", this);
                            // Remembering the programmed gain avoids a needless re-prepare on the
                            // next pass.
                            currentlySettedGain = m_currentGain;

                            //goto grid from the first point. Which is always true goto 
                            movementReader.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                        }

                        // scan over grid position
                        ScanOverGridPosition(oState, pos, readingAction, m_bIsMultiplReadPerWell);

                        // extract maximum value
                        OptimalGainWellData wellData = GetScanData(ref dataMean, ref dataMin, ref dataMax);
                        // Clears queued entries so that the next scan cannot dequeue stale ones.
                        ClearWellDataQueue();

                        // recalculate new gain value
                        int gainNew = m_currentGain;
                        // Saturation: the gain is halved but not below the bracket minimum, for
                        // example 120 becomes 60. The best-so-far mean is cleared, so any later
                        // unsaturated reading replaces foundWellData.
                        if (dataMean >= m_maxMeasValue)
                        {
                            gainNew = Math.Max(m_currentGain / 2, minGain);
                            dataMeanMax = 0;
                        }
                        else
                        {
                            // Tracks the brightest unsaturated entry across all positions, not
                            // just this one.
                            if (dataMean > dataMeanMax)
                            {
                                foundWellData = wellData;
                                dataMeanMax = dataMean;
                            }
                            // signal is high enough
                            if (dataMeanMax >= m_minMeasValue)
                            {
                                // The test uses the best mean overall. Once any position has
                                // reached 8000, every later position is read once and left unless
                                // it saturates.
                                break;
                            }
                            gainNew = CalculateOptimalGain(m_currentGain, (int)dataMeanMax, iDestMeasValue);
                        }

                        // The bracket narrows in the direction of the step. Rising from 50 to 61
                        // sets the lower bound to 51, and falling from 50 sets the upper bound to
                        // 49, both clamped into 1..255.
                        gainNew = LimitGain(gainNew, minGain, maxGain);
                        if (gainNew > m_currentGain)
                        {
                            minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                        }
                        else if (gainNew < m_currentGain)
                        {
                            maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                        }
                        // gain does not change anymore
                        if (gainNew == m_currentGain)
                        {
                            // A gain that no longer changes ends the iteration at this position.
                            break;
                        }
                        m_currentGain = gainNew;
                    }
                }

                oState.GridPathItems.Pop();
                // A null item ends the sweep.
                item = iterator.Next();
            }

            // Now correct the read point position information with the offset
            if (m_bIsMultiplReadPerWell)
            {
                // For multiple reads, the read point is appended to the name and the offsets are
                // added, so the caller fine-tunes exactly at the best read point. The position
                // object inside foundWellData is changed in place.
                foundWellData.GridPos.GridPosName += "[" + foundWellData.MultipleReadPoint + "]";
                foundWellData.GridPos.CoordinateX += foundWellData.MultipleReadOffsetX;
                foundWellData.GridPos.CoordinateY += foundWellData.MultipleReadOffsetY;
            }

            // Undoes the slow mode switched on before the sweep.
            if (IsSlowMeasurementModeActive)
            {
                SetSlowMeasurementMode(oState, false);
            }

            // set AUTO ENERGY back
            if (pFlashReader != null)
            {
                if (bIsSetFlashEnergyPower)
                {
                    // The flash rate is restored from the preferred or first label before energy
                    // goes back to AUTO.
                    pFlashReader.ReadingSpeed = iFlashFreq;
                    pFlashReader.SetFlash("ENERGY", "AUTO");
                }
            }

            string message2 = "Recommended optimal gain position over well={0} : x={1} y={2} used gain={3}";
            message2 = string.Format(message2,
                                     foundWellData.GridPos.GridPosName,
                                     foundWellData.GridPos.CoordinateX,
                                     foundWellData.GridPos.CoordinateY,
                                     m_currentGain);
            Logging.Info(message2);

            // The caller uses this entry's 1-based Label to choose PreferredLabel and its GridPos
            // to fine-tune.
            return foundWellData;
        }

        /// <summary>
        /// Moves to the position with the current gain,
        /// adjusts the gain until the measurement results move in the target range
        /// and fixes the measurement on the position with the highest mean value.
        /// </summary>
        protected virtual int ScanForOptimalGainOverGridPosition(IRunState oState,
            GridPosition pos,
            FluorescenceRatioReadingAction readingAction,
            bool bStartWithMultipleReadsPerWell)
        {
            // Refines the gain at one position until it stops changing. After the first reading
            // that falls in the signal window, it jumps once to the brightest entry's position and
            // wavelengths and continues from there. readingActionCopy refers to the same object as
            // readingAction.
            FluorescenceRatioReadingAction readingActionCopy = readingAction;
            // The first label supplies the parameters when no preferred label is set.
            FluorescenceRatioLabel label = readingAction[0] as FluorescenceRatioLabel;

            // Does nothing in this class.
            PrepareGlobalSettings(oState);

            IMeasurement oMeasurementReader = oState.Reader.Measurement;
            ITiming timingReader = oState.Reader.Timing;
            IReading readingReader = oState.Reader.Reading;
            IGain gainReader = oState.Reader.Gain;
            IMovementReader movementReader = oState.Reader.Movement;
            IFlash pFlashReader = oState.Reader.Flash;

            int iDestMeasValue;
            // Same target rule as the sweep: the first label's percentage scales 48000.
            double dValue = ((IFluorescenceRatioLabel)readingAction[0]).Gain.OptimalGainPercentage / 100.0;
            if (dValue <= 0)
            {
                iDestMeasValue = DestMeasValue;
            }
            else
            {
                iDestMeasValue = (int)(DestMeasValue * dValue);
            }

            int minGain = m_minGain;
            int maxGain = m_maxGain;
            int iFlashFreq = 0;

            bool bStartingWithMultipleReadsPerWell = bStartWithMultipleReadsPerWell;
            // A clone, so moving currentPoint to the fixed peak does not change the caller's
            // position.
            GridPosition currentPoint = (GridPosition)pos.Clone();

            // set measurement wavelengths
            if (PreferredLabel != null)
            {
                // The preferred label's stored gain is set to the current gain before its
                // parameters are sent, so the sent parameters carry that gain.
                iFlashFreq = PreferredLabel.Settings.Rate;

                PreferredLabel.Gain.Gain = m_currentGain;

                oMeasurementReader.SetNumberOfLabels(1);
                readingReader.SetPrepareRead(0, "NUMBER", m_numberOfReads);
                FluorescenceRatioReadingAction.SendMeasurementParameters(oState, 0, PreferredLabel);
                readingReader.SetMeasurementRead(0, "NUMBER", m_numberOfReads);
                timingReader.SetMeasurementTime(0, "READDELAY", 0);

                OptimizeScanWavelengths(oState, PreferredLabel);
            }
            else
            {
                // Only channel 0 gets the first label's parameters, while every channel gets the
                // read count and zero delay.
                iFlashFreq = label.Settings.Rate;

                label.Gain.Gain = m_currentGain;

                FluorescenceRatioReadingAction.SendMeasurementParameters(oState, 0, label);
                readingReader.SetPrepareRead(0, "NUMBER", m_numberOfReads);

                for (int i = 0; i < readingAction.Labels.Count; i++)
                {
                    readingReader.SetMeasurementRead(i, "NUMBER", m_numberOfReads);
                    timingReader.SetMeasurementTime(i, "READDELAY", 0);
                }

                // Wavelength scan labels are narrowed to a stepped range on channel 0.
                OptimizeScanWavelengths(oState, label);
            }

            // set AUTO ENERGY Flash to fix level
            bool bIsSetFlashEnergyPower = false;
            // Same flash energy pinning and restoring as in the sweep.
            if (pFlashReader != null)
            {
                string sEnergy = pFlashReader.GetFlash("ENERGY");
                string[] split = sEnergy.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (split[0].ToUpper() == "AUTO")
                {
                    bIsSetFlashEnergyPower = true;
                    pFlashReader.SetFlash("ENERGY", split[1]);
                }
            }

            // set slow measurement mode 
            if (bStartingWithMultipleReadsPerWell && readingActionCopy.MultipleReadsMinimalDistance < 2000)
            {
                // Slow mode depends on the multi-read flag passed in, not on the field.
                SetSlowMeasurementMode(oState, true);
            }

            // bFixOptimalGain: when TRUE, try to measure with the optimal gain on the found position
            bool bFixOptimalGain = false;

            // run till gain does not change anymore
            string message = string.Format("Optimal gain calculation over the specified range on position name={0} over x={1}/y={2}", currentPoint.GridPosName, currentPoint.CoordinateX, currentPoint.CoordinateY);
            Logging.Info(message);
            ClearWellDataQueue();

            // Counts scans for the final log line.
            int iIteration = 0;
            while (true)
            {
                if (Logging.Log.IsInfoEnabled)
                {
                    message = String.Format("SCAN with gain={0} ({1}<={2}<={3}) ", m_currentGain, minGain, m_currentGain,
                                            maxGain);
                    Logging.Info(message);
                }

                // set gain and prepare measurement

                gainReader.SetMeasurementGain(0, "VALUE", m_currentGain);
                // Only channel 0 is programmed here, and the reader is re-prepared on every pass,
                // unlike in the sweep.
                oMeasurementReader.Prepare("NOREF", this);

                // moving to a defined grid position
                movementReader.MoveToAbsolute("MTP", "X", currentPoint.CoordinateX, "Y", currentPoint.CoordinateY);

                // perform the measurement
                ScanOverGridPosition(oState, currentPoint, readingActionCopy, bStartingWithMultipleReadsPerWell);
                // Every pass measures at currentPoint, which may have been moved by the fix step
                // below.
                iIteration++;

                // extract maximum value
                double dataMin = 0.0, dataMax = double.MinValue, dataMean = double.MaxValue;
                OptimalGainWellData wellData = GetScanData(ref dataMean, ref dataMin, ref dataMax);

                ClearWellDataQueue();

                int gainNew;

                // If mean measured value reaches the maximum the measurement is in nonlinear range, then reduce gainMaxLimit and half the gain
                if (dataMean >= m_maxMeasValue)
                {
                    // Saturation caps the bracket just below the current gain and halves it, for
                    // example 200 gives maxGain 199 and a new gain of 100.
                    maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                    gainNew = m_currentGain / 2;
                }
                else if (dataMean <= m_minMeasValue)
                {
                    // increase gainMinLimit
                    minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                    // Too weak: gains at or below the current one are excluded. For example gain
                    // 50 with mean 4000 and target 48000 gives a ratio of 12, a factor of about
                    // 1.44 and a new gain of 72.
                    gainNew = CalculateOptimalGain(m_currentGain, (int)dataMean, iDestMeasValue);
                }
                else
                {
                    // gain calculation
                    gainNew = CalculateOptimalGain(m_currentGain, (int)dataMean, iDestMeasValue);
                }

                // The bracket then narrows just as in the sweep.
                gainNew = LimitGain(gainNew, minGain, maxGain);

                if (gainNew > m_currentGain)
                {
                    minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                }
                else if (gainNew < m_currentGain)
                {
                    maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                }
                // Convergence: the clamped gain equals the gain just used.
                if (gainNew == m_currentGain)
                {
                    break;
                }
                m_currentGain = gainNew;

                // Runs after the gain update, so the next pass already uses the new gain at the
                // fixed point. It happens only once per call, after the first reading whose mean
                // reaches 8000 while the highest count stays below 65535.
                if (dataMean >= m_minMeasValue && dataMax < m_maxMeasValue && bFixOptimalGain == false)
                {
                    // Without a preferred label, the winning entry's label (1-based) supplies
                    // filter settings, and its measured wavelengths are programmed on channel 0.
                    if (this.PreferredLabel == null)
                    {
                        label = readingAction[wellData.Label - 1] as FluorescenceRatioLabel;
                        IExcitation excitationReader = oState.Reader.Excitation;
                        IEmission emissionReader = oState.Reader.Emission;
                        excitationReader.SetMeasurementExcitation(0, wellData.ExWavelength,
                                                                  Convert.ToInt32(label.ExFilter.Bandwidth),
                                                                  Convert.ToInt32(label.ExFilter.Attenuation),
                                                                  label.ExFilter.Usage);
                        emissionReader.SetMeasurementEmission(0, wellData.EmWavelength,
                                                              Convert.ToInt32(label.EmFilter.Bandwidth),
                                                              Convert.ToInt32(label.EmFilter.Attenuation),
                                                              label.EmFilter.Usage);
                    }

                    message = string.Format("Fix the optimal gain now on the peak EX={0} / EM={1} on Position={2}",
                                            wellData.ExWavelength, wellData.EmWavelength, wellData.GridPos.GridPosName);
                    Logging.Info(message);

                    bFixOptimalGain = true;

                    // Later passes measure at the winning entry's position, shifted to its read
                    // point when multiple reads were used.
                    currentPoint = (GridPosition)wellData.GridPos.Clone();
                    if (bStartingWithMultipleReadsPerWell)
                    {
                        currentPoint.GridPosName += "[" + wellData.MultipleReadPoint + "]";
                        currentPoint.CoordinateX += wellData.MultipleReadOffsetX;
                        currentPoint.CoordinateY += wellData.MultipleReadOffsetY;
                    }
                    // After the fix, only single reads are taken at that point.
                    bStartingWithMultipleReadsPerWell = false;
                }
            }

            // Undoes slow mode and the flash pinning in the same way as the sweep.
            if (IsSlowMeasurementModeActive)
            {
                SetSlowMeasurementMode(oState, false);
            }

            // set AUTO ENERGY back
            if (pFlashReader != null)
            {
                if (bIsSetFlashEnergyPower)
                {
                    pFlashReader.ReadingSpeed = iFlashFreq;
                    pFlashReader.SetFlash("ENERGY", "AUTO");
                }
            }

            message = string.Format("Optimal gain calculated after {0} scans with gain={1}", iIteration, m_currentGain);
            Logging.Info(message);

            // The same value stays in CurrentGain for the next scan.
            return m_currentGain;
        }

        /// <summary>
        /// Performs one reading at one position and leaves the results in m_dataArray. It clears
        /// the previous results, queues one expected entry per wavelength of each selected label,
        /// for every read point when multi-reading, and starts the reading with this instance as
        /// handler. The reader's packets come back through HandleScanData, which dequeues these
        /// entries in order, so the enqueue order must match the order the reader sends data.
        /// </summary>
        private void ScanOverGridPosition(IRunState oState,
            GridPosition pos,
            FluorescenceRatioReadingAction reading,
            bool bMultiplReadPerWell)
        {
            IMeasurement oMeasurementReader = oState.Reader.Measurement;
            IPolarization polarizationReader = oState.Reader.Polarization;

            m_dataArray.Clear();
            // This single-position path is the base for both the single-read and the multi-read
            // scan.
            GridPathItem item = new GridPathItem();
            item.AddGridPosition(pos);

            bool bIsOneLabelFp = false;
            if (oMeasurementReader.GetMeasurementMode() == "FP" && polarizationReader != null && polarizationReader.SupportsOneLabelOnly)
            {
                bIsOneLabelFp = true;
            }

            // In the single-read branch, the label number passed is readLabel + 1 and counts only
            // selected labels. With a preferred label, that label is therefore numbered 1 wherever
            // it sits in the action.
            if (!bMultiplReadPerWell)
            {
                // enqueue all well datas in the oWellDataQueue
                int readLabel = 0;

                foreach (FluorescenceRatioLabel label in reading)
                {
                    // Selects all labels when none is preferred or in one-label FP mode; otherwise
                    // only the preferred label.
                    if (PreferredLabel == null || PreferredLabel == label || bIsOneLabelFp)
                    {
                        for (int wavelengthId = 0; wavelengthId < label.NumberOfWavelengths; wavelengthId++)
                        {
                            Dictionary<string, object> flags = new Dictionary<string, object>();
                            flags.Add("SCAN.SINGLEREAD", true);
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("SCAN.GRIDPOSITION", pos);
                            EnqueueWellData(oState, reading, "", pos.GridPosName,
                                            pos.GridY, pos.GridX,
                                            readLabel + 1, Convert.ToString(oState.Cycles),
                                            flags,
                                            dic);
                        }
                        readLabel++;
                    }
                }

                // A fresh reading action is used only to run the scan; results go to this handler.
                FluorescenceRatioReadingAction readAction = new FluorescenceRatioReadingAction();
                readAction.ScanXSingleRatioReading(oState,
                    item, this, Logging);
            }
            else
            {
                int readLabel = 0;
                // In the multi-read branch, readLabel grows by one per queued entry and is passed
                // without adding 1.
                int numberOfGridPosition = m_multipleGridPathItems.CountPositions;

                foreach (GridPathItem item2 in m_multipleGridPathItems)
                {
                    foreach (GridPosition pos2 in item2.GridPositions)
                    {
                        foreach (FluorescenceRatioLabel label in reading)
                        {
                            if (PreferredLabel == null || PreferredLabel == label || bIsOneLabelFp)
                            {
                                for (int i = 0; i < label.NumberOfWavelengths; i++)
                                {
                                    // The read point is identified as "GridX/GridY", for example
                                    // "2/1".
                                    string readPointId = string.Format("{0}/{1}", pos2.GridX, pos2.GridY);
                                    int scriptId = 0;
                                    if (ScriptBase != null)
                                    {
                                        scriptId = ID;
                                    }
                                    // For example, with ScriptBase null, readLabel 0 and 4 read
                                    // positions, the id is "0=1:4[2/1]".
                                    string id = string.Format("{0}={1}:{2}[{3}]", scriptId, readLabel + 1,
                                                              numberOfGridPosition, readPointId);

                                    string posName = string.Format("{0}[{1}]", pos.GridPosName, readPointId);

                                    // Renames the entry inside the cached multi-read path, so the
                                    // cache carries the name from the most recent scan.
                                    pos2.GridPosName = posName;


                                    // write flags for calculating the read point positions
                                    Dictionary<string, object> flags = new Dictionary<string, object>();
                                    flags.Add("SCAN.MULTIPLEREADS", id);
                                    flags.Add("SCAN.MULTIPLEREADS.READPOINT", readPointId);
                                    flags.Add("SCAN.MULTIPLEREADS.GRID.X", pos2.GridX);
                                    flags.Add("SCAN.MULTIPLEREADS.GRID.Y", pos2.GridY);
                                    // The read point's coordinates are passed as offsets from the
                                    // base position.
                                    flags.Add("SCAN.MULTIPLEREADS.OFFSET.X", pos2.CoordinateX);
                                    flags.Add("SCAN.MULTIPLEREADS.OFFSET.Y", pos2.CoordinateY);
                                    
                                    Dictionary<string, object> dic = new Dictionary<string, object>();
                                    // Each entry gets its own copy of the base position.
                                    dic.Add("SCAN.GRIDPOSITION", pos.Clone());
                                    EnqueueWellData(oState, reading, "", posName,
                                                    pos.GridY, pos.GridX,
                                                    readLabel, Convert.ToString(oState.Cycles),
                                                    flags,
                                                    dic);

                                    readLabel++;
                                }
                            }
                        }
                    }
                }

                FluorescenceRatioReadingAction readAction = new FluorescenceRatioReadingAction();
                // The multi-read scan receives both the base path and the read-point path.
                readAction.ScanXMultipleRatioReading(oState,
                    item, m_multipleGridPathItems, this, Logging);
            }
        }

        /// <summary>
        /// Sets the multi-read flag from the reading action and, the first time it is true, builds
        /// and caches the read-point path. Later calls reuse that cache even for a different
        /// reading action. Returns the flag.
        /// </summary>
        private bool PrepareMultipleReadsPerWell(IRunState oState, FluorescenceRatioReadingAction readingAction)
        {
            m_bIsMultiplReadPerWell = readingAction.IsMultipleReadsPerWell(oState);
            if (m_bIsMultiplReadPerWell && m_multipleGridPathItems == null)
            {
                m_multipleGridPathItems = readingAction.MultipleReadsGridPathItems(oState);
                m_iGridPathPositions = m_multipleGridPathItems.CountPositions;
            }

            return m_bIsMultiplReadPerWell;
        }
        #endregion virtual functions
    }
}
