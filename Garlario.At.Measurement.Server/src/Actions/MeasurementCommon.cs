/*
 * Runs one plate-reader measurement: it turns the child elements of a parsed measurement script
 * into runtime actions, then plays them over the plate's grid positions. Before each scan it
 * queues one well-data record for every reading it expects. Run fixes the order of the steps: the
 * before hook, preparation with a start header sent over MCS, reference preparation, the action
 * list, reader termination and an end notification. Range traversal picks one of three grid
 * iterators and records the choice in m_bMultiChannel, so PrepareScan can lay out queued records
 * to match. The cycle, kinetic, well-kinetic and multilabel callbacks re-enter these same run
 * methods and share the reading actions, the queue, the slow-mode flag and a saved reader state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Server;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions.Data;
using Garlario.At.Common.MathLib;
using Garlario.At.Common.Results;
using Garlario.At.Common.Xml;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Subclasses supply the well-data type, the measurement mode and the handlers for incoming
	/// prepare and scan data. The callback interfaces let cycle, kinetic, condition and injection
	/// actions call back into this object while they run.
	/// </summary>
	public abstract class MeasurementCommon : Action, IAction, ISubActionable, Garlario.At.Instrument.Common.Reader.IHandleMeasurementData, ICycleable, IWellKineticable, IKineticable, IMultilabelKineticable, IConditionable
	{
		/// <summary>
		/// Set by the constructor; this class uses it only in log text.
		/// </summary>
		private string m_MeasurementType;
		/// <summary>
		/// Set through ReferenceReadingAction; Run and the first multilabel cycle pass it to
		/// RunPrepare, which reads its labels.
		/// </summary>
		private RatioReadingActionBase m_ReferenceRatioReadingAction;
		/// <summary>
		/// Starts as a fresh Guid per instance and is replaced each time NewMCSGuid is read.
		/// </summary>
		private System.Guid m_MCSGuid = System.Guid.NewGuid();
		/// <summary>
		/// The reading whose parameters were last sent to the reader; PrepareReadingAction compares
		/// against it to avoid resending.
		/// </summary>
		private RatioReadingActionBase m_ActiveRatioReadingAction;
		/// <summary>
		/// FIFO of expected readings: EnqueueWellData adds them in the order the scan should
		/// deliver them, PrepareMeasurement clears it, and DequeueWellData/PeekWellData read it
		/// back.
		/// </summary>
		protected readonly Queue<MeasurementWellData> m_queueWellData = new Queue<MeasurementWellData>();
		protected ActionList m_Actions = new ActionList();
		/// <summary>
		/// True only when RunMeasurementOverRange picked the FourChannelGridIterator; PrepareScan
		/// uses it to choose the per-channel record layout.
		/// </summary>
		protected bool m_bMultiChannel;
		/// <summary>
		/// PrepareScan sets this to true; nothing in this class sets it back to false.
		/// </summary>
		protected bool	m_bIsScanInitialized = false;
		/// <summary>
		/// Defaults to true; LinkItem clears it when a reading refers to a reference injection.
		/// </summary>
		protected bool	m_bIsOnTheFlyScanAllowed = true;
		/// <summary>
		/// Reset to 1 at the start of every range; only the dedicated-channel branch replaces it
		/// with the reader's preferred channel.
		/// </summary>
		protected int m_nPreferredChannel = 1;
		/// <summary>
		/// Reader state captured after multilabel cycle 0 (except in LUM mode), restored in later
		/// cycles, and set to null by TerminateMultilabelKinetic.
		/// </summary>
		protected byte[]    m_MeasurementState = null;
		/// <summary>
		/// Mirrors the last slow-mode state that SetSlowMeasurementMode actually applied to the
		/// reader.
		/// </summary>
		protected bool m_bIsSlowMeasurementModeActive = false;

		public MeasurementCommon(string measType)
		{
			m_MeasurementType = measType;
		}

		public abstract MeasurementWellData NewWellData();

		/// <summary>
		/// EnqueueWellData uses this overload and passes the run's Guid, so each record is tied to
		/// the current run.
		/// </summary>
		public abstract MeasurementWellData NewWellData(System.Guid uid);

		public abstract void PrepareGlobalSettings(IRunState oState);

		/// <summary>
		/// Called as the last step of PrepareMeasurement, and again in each later multilabel cycle
		/// before the saved reader state is restored.
		/// </summary>
		public abstract void PrepareMeasurementMode(IRunState oState);

		/// <summary>
		/// Its result selects OnTheFlyLoop or WellLoop stepping for every iterator, and decides
		/// whether row changes move only Y or both X and Y.
		/// </summary>
		public abstract bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList);

		public abstract void HandlePrepareData(object data);

		public abstract void CleanUpQueueAfterPrepareDataHandling();

		public abstract void HandleScanData(object data);

		/// <summary>
		/// Hides the base ScriptBase with an as-cast, so it is null when the parsed element is not
		/// a RangeMeasurement; PrepareMeasurement and TerminateMeasurement dereference it.
		/// </summary>
		private RangeMeasurement ScriptBase { get { return ( base.ScriptBase as RangeMeasurement ); } }

		/// <summary>
		/// The measurement's top-level action list; LinkItem walks it and Run and the multilabel
		/// cycles execute it.
		/// </summary>
		public IActionList Actions
		{
			get
			{
				return m_Actions;
			}
		}

		public String MeasurementType
		{
			get
			{
				return m_MeasurementType;
			}

			set
			{
				m_MeasurementType = value;
			}
		}


		public bool IsOnTheFlyScanAllowed
		{
			get
			{
				return m_bIsOnTheFlyScanAllowed;
			}
			set
			{
				m_bIsOnTheFlyScanAllowed	= value;
			}
		}

		public System.Guid MCSGuid
		{
			get
			{
				return m_MCSGuid;
			}
		}

		/// <summary>
		/// Reading this property has a side effect: it replaces the stored Guid, so MCSGuid returns
		/// the new value from then on.
		/// </summary>
		protected System.Guid NewMCSGuid
		{
			get
			{
				m_MCSGuid = System.Guid.NewGuid();
				return m_MCSGuid;
			}
		}


		protected bool IsSlowMeasurementModeActive
		{
			get
			{
				return m_bIsSlowMeasurementModeActive;
			}
		}

		protected void AdjustLogLevel(RatioReadingActionBase oReading)
		{
			// Only acts when the server allows log-level changes. Each label whose settings Number
			// is 3 or less lowers the level to WARN; with two such labels the call simply repeats,
			// and with none nothing changes.
			if (MeasurementServer.AllowLogLevelAdjustment)
			{
				for (int i = 0; i < oReading.Labels.Count; i++)
				{
					RatioReadingLabelBase oLabel = oReading.Labels[i];

					if (oLabel.ScriptBase.Settings != null && oLabel.ScriptBase.Settings.Number <= 3)
					{
						Logging.Info("Setting log-level to WARN to avoid flooding of logfiles");
						Logging.AdjustLogLevel("WARN");
					}
				}
			}
		}

		protected void AdjustLogLevel(RatioReadingActionBase oReading, IReader iReader)
		{
			// Same rule as the overload above, but it also lowers the reader's own logger when the
			// reader exposes one.
			if (MeasurementServer.AllowLogLevelAdjustment)
			{
				for (int i = 0; i < oReading.Labels.Count; i++)
				{
					RatioReadingLabelBase oLabel = oReading.Labels[i];

					if (oLabel.ScriptBase.Settings != null && oLabel.ScriptBase.Settings.Number <= 3)
					{
						Logging.Info("Setting log-level to WARN to avoid flooding of logfiles");
						Logging.AdjustLogLevel("WARN");

						ILogging iLoggable = iReader.Logger;
						if (iLoggable != null)
						{
							iLoggable.Logging.Info("Setting log-level to WARN to avoid flooding of logfiles");
							iLoggable.Logging.AdjustLogLevel("WARN");
						}
					}
				}
			}
		}

		protected void ResetLogLevel()
		{
			// Restores whatever level was saved before the WARN adjustment; it runs even if no
			// label triggered one.
			Logging.ResetLogLevel();
			Logging.Info("Reset log-level to previous state: " + Logging.LogLevel);
		}

		protected void ResetLogLevel(IReader iReader)
		{
			Logging.ResetLogLevel();
			Logging.Info("Reset log-level to previous state: " + Logging.LogLevel);

			// The reader's logger is reset only when it exists, matching the conditional
			// adjustment above.
			ILogging iLoggable = iReader.Logger;
			if (iLoggable != null)
			{
				iLoggable.Logging.ResetLogLevel();
				iLoggable.Logging.Info("Reset log-level to previous state: " + iLoggable.Logging.LogLevel);
			}
		}

		protected bool SetSlowMeasurementMode(IRunState oState, bool bSlow)
		{
			// Requesting the state already in effect returns at once, without touching the reader.
			if (bSlow == m_bIsSlowMeasurementModeActive)
				return m_bIsSlowMeasurementModeActive;

			ISlowMode iSlowMode = oState.Reader.SlowMode;
			// When the reader has no slow-mode option the method returns false and the flag keeps
			// its old value, so a request to disable an active mode also returns false.
			if (iSlowMode == null || !iSlowMode.HasSlowModeOption())
				return false;
			iSlowMode.SetSlowMode(bSlow);

			// The flag is updated only after the reader call, so it tracks the applied state.
			m_bIsSlowMeasurementModeActive = bSlow;

			return m_bIsSlowMeasurementModeActive;
		}

		protected void EnqueueWellData(MeasurementWellData obj)
		{
			// Refuses null so that every queue entry can be dereferenced by whoever dequeues it.
			if (null == obj)
			{
				throw MeasurementException.MeasurementServerRuntimeError("No null reference is allowed to enqueue as a new MeasurementWellData.");
			}
			m_queueWellData.Enqueue(obj);
		}

		protected MeasurementWellData DequeueWellData()
		{
			// Queue<T>.Dequeue throws InvalidOperationException when the queue is empty, so
			// callers need a matching enqueue first.
			return m_queueWellData.Dequeue();
		}

		protected MeasurementWellData PeekWellData()
		{
			// Like Dequeue, Peek throws on an empty queue but leaves the record in place.
			return m_queueWellData.Peek();
		}

		protected void ClearWellDataQueue()
		{
			m_queueWellData.Clear();
		}

		protected RatioReadingActionBase ActiveReadingAction
		{
			get
			{
				return m_ActiveRatioReadingAction;
			}
			set
			{
				m_ActiveRatioReadingAction = value;
			}
		}

		/// <summary>
		/// Reference equality: a different instance with the same settings counts as not active and
		/// will have its parameters resent.
		/// </summary>
		protected bool IsActiveReadingAction(RatioReadingActionBase ratioReadingAction)
		{
			return (m_ActiveRatioReadingAction == ratioReadingAction);
		}

		protected bool HasActiveReadingAction
		{
			get
			{
				return (null != m_ActiveRatioReadingAction);
			}
		}

		protected void ClearActiveReadingAction()
		{
			m_ActiveRatioReadingAction = null;
		}

		protected RatioReadingActionBase ReferenceReadingAction
		{
			get
			{
				return m_ReferenceRatioReadingAction;
			}
			set
			{
				m_ReferenceRatioReadingAction = value;
			}
		}

		protected bool IsReferenceReadingAction(RatioReadingActionBase ratioReadingAction)
		{
			return (m_ReferenceRatioReadingAction == ratioReadingAction);
		}

		protected bool HasReferenceReadingAction
		{
			get
			{
				return (null != m_ReferenceRatioReadingAction);
			}
		}

		protected void ClearReferenceReadingAction()
		{
			m_ReferenceRatioReadingAction = null;
		}

		public override ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, Object oAction, IFactory classFactory, IActionList actions)
		{
			// Matches on the exact runtime type (GetType() == typeof), so a subclass of one of the
			// listed document elements falls through to base.ParseItem. Each branch creates the
			// action through the class factory, parses it with this measurement as the parsing
			// parent, and appends it to the given list.
			ValidationMessages oValidationMessages = new ValidationMessages();

			if (oAction.GetType() == typeof(MeasurementKinetic))
			{
				Object        u       = classFactory.NewInstance(typeof(MeasurementKineticCycleAction));
				MeasurementKineticCycleAction action = u as MeasurementKineticCycleAction;

				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as MeasurementKinetic));
				actions.Add(action);
			}
			else if (oAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.MeasurementWellKinetic))
			{
				Object        u       = classFactory.NewInstance(typeof(WellKineticCycleAction));
				WellKineticCycleAction action = u as WellKineticCycleAction;

				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as MeasurementWellKinetic));
				actions.Add(action);
			}
			else if (oAction.GetType() == typeof(Loop))
			{
				Object        u       = classFactory.NewInstance(typeof(LoopAction));
				LoopAction action = u as LoopAction;

				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as Loop));
				actions.Add(action);
			}
			else if (oAction.GetType() == typeof(Well))
			{
				Object        u       = classFactory.NewInstance(typeof(WellwiseAction));
				WellwiseAction action = u as WellwiseAction ;

				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as Well));
				actions.Add(action);
			}
			else if (oAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.InjectionReading))
			{
				Object        u       = classFactory.NewInstance(typeof(InjectionReadingAction));
				InjectionReadingAction action = u as InjectionReadingAction ;

				// The back-reference is assigned before Parse runs, so the injection reading
				// already has its parent measurement while it parses.
				action.ParentMeasurement	= this;
				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as InjectionReading));
				actions.Add(action);
			}
			else if (oAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.Injection))
			{
				Object        u       = classFactory.NewInstance(typeof(InjectionAction));
				InjectionAction action = u as InjectionAction ;

				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as Injection));
				actions.Add(action);
			}
			else if (oAction.GetType() == typeof(Condition))
			{
				Object        u       = classFactory.NewInstance(typeof(ConditionAction));
				ConditionAction action = u as ConditionAction ;

				oValidationMessages.AddRange(action.Parse(oParseState, this, oParent, classFactory, oAction as Condition));
				actions.Add(action);
			}
			else
			{
				// Unknown element types are left to the base action parser, which adds to the same
				// list.
				oValidationMessages.AddRange(base.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions));
			}

			return oValidationMessages;
		}

		public override ValidationMessages LinkItem(IParseState oParseState)
		{
			ValidationMessages oValidationMessages				= new ValidationMessages();
			// Zero means no reference injection has been seen yet in the walk.
			int					iReferenceMeasurementCommonID	= 0;

			// Order matters: a reading is matched only against a reference injection that comes
			// before it in the list. Example: a Reference injection with ID 5, followed by a
			// reading whose RefID is 5, turns off on-the-fly scanning for the whole measurement.
			foreach (Action oAction in Actions)
			{
				ISubActionable oSub  = oAction as ISubActionable;

				if (oAction.GetType() == typeof(InjectionAction))
				{
					InjectionAction iaReference = oAction as InjectionAction;

					if ((iaReference != null) && (iaReference.InjectionType == InjectionType.Reference))
					{
						// A later reference injection replaces the earlier ID, so readings are
						// matched against the most recent one.
						iReferenceMeasurementCommonID = iaReference.ID;
					}
				}
				else if (iReferenceMeasurementCommonID != 0 && Garlario.At.Common.Tools.IsInheritedFrom(oAction.GetType(), typeof(RatioReadingActionBase)))
				{
					RatioReadingActionBase oReading			= oAction as RatioReadingActionBase ;
					// RefID ties the reading's script element to the injection it belongs to.
					int                   iInjectionPointID = oReading.ScriptBase.RefID;
					if (iReferenceMeasurementCommonID == iInjectionPointID)
					{
						IsOnTheFlyScanAllowed = false;
					}
				}
				else if (oSub != null)
				{
					// Only actions that reach this branch have their child lists linked;
					// injections, and readings matched while a reference ID is set, do not.
					oSub.Actions.Link(oParseState);
				}
			}
			// No messages are added here, so the returned collection is empty.
			return oValidationMessages;
		}

		public override int Run(IRunState oState)
		{
			Logging.Info(" Run " + MeasurementType + " Measurement -----");

			// When the before hook returns false, preparation and the action list are skipped, but
			// the end notification and the after hook below still run.
			if ( RunBeforeMeasurement(oState) )
			{
				PrepareMeasurement(oState);
				
				// Raises the log level for the reference reading and lets the innermost cycle
				// react before any action runs.
				RunPrepare(oState, ReferenceReadingAction);
				
				// The default implementation resets the log level that RunPrepare raised.
				RunAfterPrepareMeasurement(oState, m_Actions);
				RunActionListMeasurement(oState, m_Actions);

				RunBeforeMeasurementTerminate(oState, m_Actions);
				// Terminates every measurement mode on the reader before the end notification goes
				// out.
				RunTerminate(oState);
			}
			TerminateMeasurement(oState);
			RunAfterMeasurement(oState);

			// The result is 0 in every path.
			return 0;
		}

		protected virtual bool RunBeforeMeasurement(IRunState oState)
		{
			return true;
		}
		protected virtual void RunAfterMeasurement(IRunState oState)
		{
		}
		protected virtual bool RunBeforeRangeMeasurement(IRunState oState, IActionList actionList)
		{
			// Pulls the plate in only when the reader cannot move it on its own and it is
			// currently out. The default always returns true; an override returning false skips
			// the grid iteration, but slow-mode reset and RunAfterRangeMeasurement still run.
			IMovementReader movementInterface = oState.Reader.Movement;

			if (!movementInterface.SupportsAutoMove && movementInterface.IsPlateOut())
			{
				movementInterface.PlateIn();
			}

            return true;
		}
		protected virtual void RunAfterRangeMeasurement(IRunState oState, IActionList actionList)
		{
		}
		protected virtual void RunAfterPrepareMeasurement(IRunState oState, IActionList actionList)
		{
			ResetLogLevel(oState.Reader);
		}
		protected virtual void RunBeforeMeasurementTerminate(IRunState oState, IActionList actionList)
		{
		}

		protected virtual void PrepareAction(Object oAction, IRunState oState, IActionList actionList)
		{
			// Only a kinetic cycle action with exactly this type has its children prepared; every
			// other action type is left untouched.
			if (oAction.GetType() == typeof(MeasurementKineticCycleAction))
			{
				MeasurementKineticCycleAction action = oAction as MeasurementKineticCycleAction;
				PrepareActionList(oState, action.Actions);
			}
		}

		protected virtual void PrepareActionList(IRunState oState, IActionList actionList)
		{
			foreach (Object oAction in actionList)
			{
		        PrepareAction(oAction, oState, actionList);
			}
		}

		protected virtual void RunActionMeasurement(Object oAction, IRunState oState, IActionList actionList)
		{
			// Dispatches on the exact runtime type. Cycles and kinetic cycles drive their own
			// children, a reading of exactly type RatioReadingActionBase or a wellwise action
			// starts a grid iteration, and anything else is run as a plain IAction.
			if (oAction.GetType() == typeof(CycleAction))
			{
				CycleAction action = oAction as CycleAction;
				action.Run(oState, null, this, action.Actions);
			}
			else if (oAction.GetType() == typeof(RatioReadingActionBase))
			{
		        // The whole containing list, not just this reading, is passed on, so every action
		        // in it runs at each grid position.
		        RunMeasurementOverRange(oState, actionList);
			}
			else if (oAction.GetType() == typeof(WellwiseAction))
			{
				WellwiseAction action = oAction as WellwiseAction;
		        RunMeasurementOverRange(oState, action.Actions);
			}
			else if (oAction.GetType() == typeof(MeasurementKineticCycleAction))
			{
				MeasurementKineticCycleAction action = oAction as MeasurementKineticCycleAction;
				action.Run(oState, this, action.Actions);
			}
			else if (oAction.GetType() == typeof(ConditionAction))
			{
				ConditionAction action = oAction as ConditionAction;
				action.Run(oState, this);
			}
			else
			{
				IAction action = oAction as IAction ;
				action.Run(oState);
			}
		}

		/// <summary>
		/// ConditionAction calls this to run the branch it selected with the same dispatch as the
		/// top-level list.
		/// </summary>
		public virtual void RunCondition(IRunState oState, IActionList actionList)
		{
			RunActionListMeasurement(oState, actionList);
		}

		protected virtual void RunActionListMeasurement(IRunState oState, IActionList actionList)
		{
			foreach (Object oAction in actionList)
			{
				RunActionMeasurement(oAction, oState, actionList);
			}
		}

		protected virtual bool IsWellPositionExcluded(IRunState oState, GridPathItem pathItem)
		{
			// The check costs nothing when there are no exclusions, and multi-position path items
			// are allowed in that case.
			if (oState.ExcludedWells.Count > 0)
			{
				// With exclusions present only single-position items are supported, since only the
				// From position is compared; a multi-channel item throws here.
				if (pathItem.GridPositions.Count > 1)
				{
					throw MeasurementException.MeasurementServerRuntimeError("GridPositions.Count");
				}
				// Matching is by grid position name, such as a well name in the excluded set.
				if (oState.ExcludedWells.Contains(pathItem.From.GridPosName))
				{
					return true;
				}	
			}
			return false;
		}

		/// <summary>
		/// All three helpers move the plate carrier ("MTP") to absolute coordinates through the
		/// reader's movement interface.
		/// </summary>
		protected virtual void MoveToXPosition(IRunState oState, int iX)
		{
			IMovementReader movementInterface = oState.Reader.Movement;

			movementInterface.MoveToAbsolute("MTP", "X", iX);
		}

		protected virtual void MoveToYPosition(IRunState oState, int iY)
		{
			IMovementReader movementInterface = oState.Reader.Movement;

			movementInterface.MoveToAbsolute("MTP", "Y", iY);
		}

		protected virtual void MoveToXYPosition(IRunState oState, int iX, int iY)
		{
			IMovementReader movementInterface = oState.Reader.Movement;

			movementInterface.MoveToAbsolute("MTP", "X", iX, "Y", iY);
		}

		///
		/// Prepare all data necessary for range measurement (e.g. filter and optic selection)
		///
		public virtual void PrepareMeasurement(IRunState oState)
		{
			Logging.Info("PREPARE Measurement");

			// Publishes this measurement's action list on the run state before anything else reads
			// it.
			oState.MeasurementActions = this.Actions;
			// The header embeds the script element's XML, so the receiver gets the full
			// measurement definition.
			MeasurementData xmlData = GetMeasurementStartData(oState, ScriptBase.ID, ScriptBase);

			if (Logging.Log.IsDebugEnabled)
			{
				Logging.Debug("MCS Sending Measurement Data Header for " + ScriptBase.Name);
			}
			McsManager.GetMcs().SendMessage(xmlData);

			// Records left over from an earlier run are dropped before the new run queues any.
			ClearWellDataQueue();

			IVariables		vars=oState.Reader.Variables;
			// Reader variables are initialised only when the reader exposes them.
			if (vars!=null) vars.InitVariables();
			// Subclass mode setup runs last, after the header is sent and the queue is empty.
			PrepareMeasurementMode(oState);
		}

		public virtual void TerminateMeasurement(IRunState oState)
		{
			Logging.Info("TERMINATE Measurement");


			// Mark measurement as finished
			RangeMeasurement rangeMeas = ScriptBase;
			// The end notification carries the "Measurement_Finished" tag with the script name;
			// Run sends it even when the measurement body was skipped.
			ActivityNotification actNtf = GetMeasurementEndData(oState, rangeMeas.ID);

			if (Logging.Log.IsDebugEnabled)
			{
				Logging.Debug("MCS Sending Measurement Data Footer for "+rangeMeas.Name);
			}
			McsManager.GetMcs().SendMessage(actNtf);
		}

		///
		/// Measurement over range over gridpositions (iterating over plate).
		///
		public virtual void RunMeasurementOverRange(IRunState oState, IActionList actionList) 
		{
			// Reset first so that a range using the default or four-channel iterator does not keep
			// a channel chosen in an earlier range.
			m_nPreferredChannel = 1;

			if (RunBeforeRangeMeasurement(oState, actionList))
			{
				// Default iterator used if not changed on reading condition

				IIterator iterator = null;

				// create start positions
				int  numReadingChannels = oState.Reader.Reading.GetNumberOfReadingChannels();
				// Decided once per range; the same stepping mode is passed to whichever iterator
				// is chosen.
				bool bIsOnTheFlyScanOverRangeAllowed = IsOnTheFlyScanOverRangeAllowed(oState, actionList);

				GridPathItem pathItem = null;

				// Iterator choice: with more than one channel, the dedicated-channel iterator wins
				// if the plate needs it, otherwise the four-channel iterator if the geometry
				// allows it. A single-channel reader, or a multi-channel one that fits neither
				// case, gets the default iterator below.
				if (numReadingChannels > 1)
				{
					// The channel spacing feeds both the dedicated and the four-channel decision.
					int distanceBetweenChannels = oState.Reader.Reading.GetDistanceBetweenChannels();

					// Check if dedicated channel iterator is necessary
					if (DedicatedChannelIterator.IsDedicatedChannelNecessary(oState.ActivePlateDefinition,
						oState.Reader.Reading.GetMaxYPosForFirstChannel(),
						IterationStart.TopLeft,
						IterationDirection.XFastest,
						bIsOnTheFlyScanOverRangeAllowed ? IterationStepping.OnTheFlyLoop : IterationStepping.WellLoop,
						IterationOptimization.ToBottom,
						GetMultiRange(oState, oState.ActiveSampleCaseRange),
						IsMultipleReadsPerWell(oState, actionList)))
					{
						// The dedicated iterator walks the plate with one preferred channel, so
						// readings are handled as single-channel.
						DedicatedChannelIterator dediChIterator = new DedicatedChannelIterator(oState.ActivePlateDefinition.RectangleBaseDimensions,
							distanceBetweenChannels,
							oState.Reader.Reading.GetPreferredChannel());
						pathItem = dediChIterator.First(IterationStart.TopLeft,
							IterationDirection.XFastest,
							bIsOnTheFlyScanOverRangeAllowed ? IterationStepping.OnTheFlyLoop : IterationStepping.WellLoop,
							IterationOptimization.ToBottom,
							GetMultiRange(oState, oState.ActiveSampleCaseRange));

                        // Single-channel layout for PrepareScan, with the preferred channel
                        // remembered for this range.
                        m_bMultiChannel = false;
                        m_nPreferredChannel = oState.Reader.Reading.GetPreferredChannel();

						iterator = dediChIterator;
					}
					else
					{
						// Check if fast iteration possible
						if (FourChannelGridIterator.IsFourChannelIterationPossible(distanceBetweenChannels,
							oState.ActivePlateDefinition.RectangleBaseDimensions.NROfRows,
							oState.ActivePlateDefinition.RectangleBaseDimensions.FirstRowDistanceY,
							oState.ActivePlateDefinition.RectangleBaseDimensions.LastRowDistanceY))
						{
							FourChannelGridIterator multiChannelIterator = new FourChannelGridIterator(numReadingChannels,
								distanceBetweenChannels,
								oState.ActivePlateDefinition.RectangleBaseDimensions.NROfRows,
								oState.ActivePlateDefinition.RectangleBaseDimensions.NROfColumns,
								oState.ActivePlateDefinition.RectangleBaseDimensions.FirstColumnDistanceX,
								oState.ActivePlateDefinition.RectangleBaseDimensions.FirstRowDistanceY,
								oState.ActivePlateDefinition.RectangleBaseDimensions.LastColumnDistanceX,
								oState.ActivePlateDefinition.RectangleBaseDimensions.LastRowDistanceY,
								GetMultiRange(oState, oState.ActiveSampleCaseRange),
								bIsOnTheFlyScanOverRangeAllowed);

							// Reading direction and Y-movement capability come from the reader, so
							// the iterator plans paths the hardware can follow.
							multiChannelIterator.InverseDirection = oState.Reader.Reading.InverseReadingDirection;
							multiChannelIterator.CanMoveY = oState.Reader.Movement.SupportsMoveY;

							iterator = multiChannelIterator;
							// Unlike the other two iterators, this one yields its first path item
							// from Next() rather than First().
							pathItem = iterator.Next();

							// Tells PrepareScan to lay out records for several positions per path
							// item.
							m_bMultiChannel = true;
						}
					}
				}
					
				// use default iterator, the state two channel iterator has not been used or failed
				if (null == iterator)
				{
					// Fallback whenever the branches above left the iterator null, including every
					// single-channel reader.
					MultiSelectionGridIterator multiSelectionGridIterator = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
					pathItem = multiSelectionGridIterator.First(IterationStart.TopLeft,
						IterationDirection.XFastest,
						bIsOnTheFlyScanOverRangeAllowed ? IterationStepping.OnTheFlyLoop : IterationStepping.WellLoop,
						IterationOptimization.ToBottom,
						GetMultiRange(oState, oState.ActiveSampleCaseRange));

					iterator = multiSelectionGridIterator;

                    m_bMultiChannel = false;
				}

				// Iterate over plate positions
				int iLastActionArcPosY = int.MinValue;

				// The loop stops when the iterator returns null; a range with no positions runs no
				// actions.
				while (null != pathItem)
				{
					// Check for excluded wells
					if (IsWellPositionExcluded(oState, pathItem))
					{
                        // Excluded items advance the iterator before continue, otherwise the loop
                        // would repeat the same item; they are never pushed on the stack.
                        pathItem = iterator.Next();
						continue;
					}

                    // Pushed before the actions run and popped after them, so nested actions find
                    // the current path item on top of GridPathItems.
                    oState.GridPathItems.Push(pathItem);

					string txtDbg;
					// With X-fastest traversal the starting value int.MinValue makes the first
					// item always move. Later items move only when the row's Y changes, so items
					// that share a Y get no move here.
					if (iterator.Direction == IterationDirection.XFastest)
					{
                        if (pathItem.From.CoordinateY != iLastActionArcPosY)
						{
						    txtDbg = string.Format("Move to position well={0} : x={1} y={2}", oState.ActiveWellName, pathItem.From.CoordinateX, pathItem.From.CoordinateY);
						    Logging.Debug(txtDbg);

						    // On-the-fly scans only position Y at a row change; in well-by-well
						    // stepping the carrier goes to the item's X and Y.
						    if (bIsOnTheFlyScanOverRangeAllowed)
						    {
							    MoveToYPosition(oState, pathItem.From.CoordinateY);
						    }
						    else
						    {
                                MoveToXYPosition(oState, pathItem.From.CoordinateX, pathItem.From.CoordinateY);
						    }

						    iLastActionArcPosY = pathItem.From.CoordinateY;
						}
					}
					else
					{
						// Other traversal directions move to the item's X and Y on every item.
						if (Logging.Log.IsDebugEnabled)
						{
							txtDbg = string.Format("Move to position well={0} : x={1} y={2}", oState.ActiveWellName, pathItem.From.CoordinateX, pathItem.From.CoordinateY);
							Logging.Debug(txtDbg);
						}
						MoveToXYPosition(oState, pathItem.From.CoordinateX, pathItem.From.CoordinateY);
                        iLastActionArcPosY = pathItem.From.CoordinateX;
					}

					if (Logging.Log.IsDebugEnabled)
					{
						txtDbg = string.Format("Run actions over position well={0} : x={1} y={2}", oState.ActiveWellName, pathItem.From.CoordinateX, pathItem.From.CoordinateY);
						Logging.Debug(txtDbg);
					}
					// Runs the whole list at this path item; a reading here reaches RunScan, which
					// queues records and scans.
					RunActionListOverGridPosition(oState, pathItem, actionList);
					oState.GridPathItems.Pop();
					pathItem = iterator.Next();
				} //while

			} //if (RunBeforeRangeMeasurement

			// Slow mode that RunScan switched on is switched off once the range ends, even when
			// iteration was skipped.
			if (IsSlowMeasurementModeActive)
			{
				SetSlowMeasurementMode(oState, false);
			}
            RunAfterRangeMeasurement(oState, actionList);
	}

        /// <summary>
        /// True only when the list holds exactly one action, its type is exactly
        /// RatioReadingActionBase, and that reading reports multiple reads per well; the
        /// dedicated-channel test uses it.
        /// </summary>
        private bool IsMultipleReadsPerWell(IRunState oState, IActionList actionList)
        {
            return (actionList.Count == 1
                && actionList[0].GetType() == typeof(RatioReadingActionBase)
                && ((RatioReadingActionBase)actionList[0]).IsMultipleReadsPerWell(oState));
        }

		/// <summary>
		/// The log level stays raised until RunAfterPrepareMeasurement resets it. Only the
		/// innermost cycle, at the top of the Cycles stack, is notified, and only when one is
		/// active.
		/// </summary>
		public virtual void RunPrepare(IRunState oState, RatioReadingActionBase reading)
		{
			AdjustLogLevel(reading, oState.Reader);
			if ( oState.Cycles.Count > 0 )
			{
				ICycleAction action	  = oState.Cycles.Peek();
				action.OnPrepareRatioReading(oState, reading);
			}
		}

		/// <summary>
		/// Queues, before the scan, one record per reading the scan will deliver for this path
		/// item, in delivery order. gridPathPositions is the number of read points per well when
		/// multiple reads are on and 0 otherwise.
		/// </summary>
		public virtual void PrepareScan(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem)
		{
            bool bIsMultiplReadPerWell = reading.IsMultipleReadsPerWell(oState);
            GridPathItemList multipleGridPathItems = null;
			int gridPathPositions = 0;

            if (bIsMultiplReadPerWell)
            {
                multipleGridPathItems = reading.MultipleReadsGridPathItems(oState);
				gridPathPositions = multipleGridPathItems.CountPositions;
            }

			// m_bMultiChannel was set when RunMeasurementOverRange chose the iterator, so the
			// record layout matches how positions were grouped.
			if(!m_bMultiChannel)
            {
				EnqueueWellDataForGridPositions(oState, reading, pathItem, bIsMultiplReadPerWell, multipleGridPathItems, gridPathPositions);
            }
            else
            {
				int iNrOfReadingChannels = oState.Reader.Reading.GetNumberOfReadingChannels();
                EnqueueWellDataForGridPositions(oState, reading, pathItem, bIsMultiplReadPerWell, multipleGridPathItems, gridPathPositions, iNrOfReadingChannels);
            }

			// Marks that at least one scan has had its records queued.
			m_bIsScanInitialized = true;
		}

        private void EnqueueWellDataForGridPositions(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem, bool bIsMultiplReadPerWell, GridPathItemList multipleGridPathItems, int iGridPathPositions)
        {
		    // Order is position, then label, then wavelength, then read point. measNum is the
		    // 1-based label index, shared by all of a label's wavelengths. Example: labels with 2
		    // and 1 wavelengths and no multiple reads give three records per position, with
		    // measNum 1, 1, 2.
		    foreach (GridPosition gp in pathItem.GridPositions)
		    {
			    int labelCounter = 0;
			    foreach (RatioReadingLabelBase labelConfig in reading)
			    {
				    for (int i = 0; i < labelConfig.NumberOfWavelengths; i++)
				    {
                        // Without multiple reads, each wavelength adds exactly one record for the
                        // position.
                        if (!bIsMultiplReadPerWell)
                        {
							EnqueueWellData(oState, reading, "MEAS", gp.GridPosName, gp.GridY, gp.GridX, (labelCounter + 1), oState.Cycles.ToString(), MeasurementWellData.NoAddDictionary, MeasurementWellData.NoAddInfo);
                        }
                        else
                        {
                            // The read index restarts for every wavelength; with 4 read points
                            // each wavelength gets indexes 1 to 4.
                            int iRndRIndex = 0;
                            foreach (GridPathItem gpItem in multipleGridPathItems)
                            {
                                foreach (GridPosition gpRnd in gpItem.GridPositions)
                                {
                                    string strReadPointValue = string.Format("{0}/{1}", gpRnd.GridX, gpRnd.GridY);
                                    // Example: reading ID 7, second of 4 points at grid 1/0, gives
                                    // "7=2:4[1,0]".
                                    string strReadPointMultipleReads = string.Format("{0}={1}:{2}[{3},{4}]", ID, (iRndRIndex + 1), iGridPathPositions, gpRnd.GridX, gpRnd.GridY);
                                    string strDataName = string.Format("{0}[{1}]", gp.GridPosName, strReadPointValue);
                                    // This dictionary is passed in the addDictList position, so
                                    // its entries end up in the record's DataDictionary, not in
                                    // AddInfoDictionary.
                                    Dictionary<string, object> addInfoList = new Dictionary<string, object>();
                                    addInfoList.Add("SCAN.MULTIPLEREADS", strReadPointMultipleReads);
                                    addInfoList.Add("SCAN.MULTIPLEREADS.READPOINT", strReadPointValue);
                                    addInfoList.Add("SCAN.MULTIPLEREADS.GRID.X", gpRnd.GridX);
                                    addInfoList.Add("SCAN.MULTIPLEREADS.GRID.Y", gpRnd.GridY);
                                    addInfoList.Add("SCAN.MULTIPLEREADS.OFFSET.X", gpRnd.CoordinateX);
                                    addInfoList.Add("SCAN.MULTIPLEREADS.OFFSET.Y", gpRnd.CoordinateY);

                                    EnqueueWellData(oState, reading, "MEAS", gp.GridPosName, gp.GridY, gp.GridX, (labelCounter + 1), oState.Cycles.ToString(), addInfoList, MeasurementWellData.NoAddInfo);
                                    iRndRIndex++;
                                }
                            }
                        }
				    } // for
				    labelCounter++;
			    } // foreach (RatioReadingLabelBase
		    } // foreach (GridPosition
        }

        private void EnqueueWellDataForGridPositions(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem, bool bIsMultiplReadPerWell, GridPathItemList multipleGridPathItems, int iGridPathPositions, int iNrOfReadingChannels)
        {
            // Multiple reads on a multi-channel reader use the point-major layout; every other
            // multi-channel case is grouped by channel.
            if (iNrOfReadingChannels > 1 && bIsMultiplReadPerWell)
            {
                EnqueueWellDataForGridPositionsMultiple(oState, reading, pathItem, bIsMultiplReadPerWell, multipleGridPathItems, iGridPathPositions, iNrOfReadingChannels);
            }
            else
            {
                EnqueueWellDataForGridPostitionsSingle(oState, reading, pathItem, bIsMultiplReadPerWell, multipleGridPathItems, iGridPathPositions, iNrOfReadingChannels);
            }
        }

        private void EnqueueWellDataForGridPositionsMultiple(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem, bool bIsMultiplReadPerWell, GridPathItemList multipleGridPathItems, int iGridPathPositions, int iNrOfReadingChannels)
        {
			// This counter is not reset per label, wavelength or point, so it numbers records.
			// Example: 2 positions and 3 points give indexes 1 to 6, while the total in the string
			// stays 3.
			int iReadCount = 0;
			int labelCounter = 0;
            // Order is label, then wavelength, then read point, then position, so each read point
            // is queued for every position of the path item in a row.
            foreach (RatioReadingLabelBase labelConfig in reading)
            {
                for (int i = 0; i < labelConfig.NumberOfWavelengths; i++)
                {
                    foreach (GridPathItem gpItem in multipleGridPathItems)
                    {
                        foreach (GridPosition gpRnd in gpItem.GridPositions)
                        {
							for(int j=0; j<pathItem.GridPositions.Count;j++)
							{
								GridPosition gp = pathItem.GridPositions[j];
                                string strReadPointValue = string.Format("{0}/{1}", gpRnd.GridX, gpRnd.GridY);
                                string strReadPointMultipleReads = string.Format("{0}={1}:{2}[{3},{4}]", ID, (iReadCount + 1), iGridPathPositions, gpRnd.GridX, gpRnd.GridY);
                                string strDataName = string.Format("{0}[{1}]", gp.GridPosName, strReadPointValue);
                                Dictionary<string, object> addInfoList = new Dictionary<string, object>();
                                addInfoList.Add("SCAN.MULTIPLEREADS", strReadPointMultipleReads);
                                addInfoList.Add("SCAN.MULTIPLEREADS.READPOINT", strReadPointValue);
                                addInfoList.Add("SCAN.MULTIPLEREADS.GRID.X", gpRnd.GridX);
                                addInfoList.Add("SCAN.MULTIPLEREADS.GRID.Y", gpRnd.GridY);
                                addInfoList.Add("SCAN.MULTIPLEREADS.OFFSET.X", gpRnd.CoordinateX);
                                addInfoList.Add("SCAN.MULTIPLEREADS.OFFSET.Y", gpRnd.CoordinateY);

								EnqueueWellData(oState, reading, "MEAS", gp.GridPosName, gp.GridY, gp.GridX, (labelCounter + 1), oState.Cycles.ToString(), addInfoList, MeasurementWellData.NoAddInfo);
								iReadCount++;
							}
                        }
                    }
                }
                labelCounter++;
            }
        }

        private void EnqueueWellDataForGridPostitionsSingle(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem, bool bIsMultiplReadPerWell, GridPathItemList multipleGridPathItems, int iGridPathPositions, int iNrOfReadingChannels)
        {
			int iPosCounter = 0;
			// Positions are handled in groups of channel-count consecutive entries. Each group
			// reads entries from iPosCounter up to iPosCounter plus channels minus 1, so the list
			// must hold whole groups.
			for(int iPosIdx=0; iPosIdx < pathItem.GridPositions.Count;iPosIdx++)
            {
				int labelCounter = 0;

                foreach (RatioReadingLabelBase labelConfig in reading)
			    {
				    for (int i = 0; i < labelConfig.NumberOfWavelengths; i++)
				    {
                        // Within a group the order is label, then wavelength, then channel, so all
                        // channels' records for one wavelength are next to each other.
                        for (int ich = 0; ich < iNrOfReadingChannels; ich++)
                        {
                            // Overwrites the outer loop index. After a group it holds the group's
                            // last index, and the loop's ++ moves it to the next group. Example: 8
                            // positions on 4 channels gives groups 0 to 3 and 4 to 7, after which
                            // the index reaches 8 and the loop ends.
                            iPosIdx = iPosCounter + ich;
				            GridPosition gp = pathItem.GridPositions[iPosIdx];

                            if (!bIsMultiplReadPerWell)
                            {
                                EnqueueWellData(oState, reading, "MEAS", gp.GridPosName, gp.GridY, gp.GridX, (labelCounter + 1), oState.Cycles.ToString(), MeasurementWellData.NoAddDictionary, MeasurementWellData.NoAddInfo);
                            }
                            else
                            {
                                int iRndRIndex = 0;
                                foreach (GridPathItem gpItem in multipleGridPathItems)
                                {
                                    foreach (GridPosition gpRnd in gpItem.GridPositions)
                                    {
                                        string strReadPointValue = string.Format("{0}/{1}", gpRnd.GridX, gpRnd.GridY);
                                        string strReadPointMultipleReads = string.Format("{0}={1}:{2}[{3},{4}]", ID, (iRndRIndex + 1), iGridPathPositions, gpRnd.GridX, gpRnd.GridY);
                                        string strDataName = string.Format("{0}[{1}]", gp.GridPosName, strReadPointValue);
                                        Dictionary<string, object> addInfoList = new Dictionary<string, object>();
                                        addInfoList.Add("SCAN.MULTIPLEREADS", strReadPointMultipleReads);
                                        addInfoList.Add("SCAN.MULTIPLEREADS.READPOINT", strReadPointValue);
                                        addInfoList.Add("SCAN.MULTIPLEREADS.GRID.X", gpRnd.GridX);
                                        addInfoList.Add("SCAN.MULTIPLEREADS.GRID.Y", gpRnd.GridY);
                                        addInfoList.Add("SCAN.MULTIPLEREADS.OFFSET.X", gpRnd.CoordinateX);
                                        addInfoList.Add("SCAN.MULTIPLEREADS.OFFSET.Y", gpRnd.CoordinateY);

                                        EnqueueWellData(oState, reading, "MEAS", gp.GridPosName, gp.GridY, gp.GridX, (labelCounter + 1), oState.Cycles.ToString(), addInfoList, MeasurementWellData.NoAddInfo);
                                        iRndRIndex++;
                                    }
                                }
                            }
                        } // for
				    } // for (int i = 0; i < labelConfig.NumberOfWavelengths; i++)
				    labelCounter++;
			    } // foreach (RatioReadingLabelBase
                // Moves the group start past the channels just handled.
                iPosCounter += iNrOfReadingChannels;
		    }
        }


		public virtual void RunScan(IRunState oState, RatioReadingActionBase reading, GridPathItem pathItem)
		{
            bool bIsMultiplReadPerWell = reading.IsMultipleReadsPerWell(oState);
		    if (bIsMultiplReadPerWell)
		    {
                // Multiple reads whose points are closer than 2000 switch the reader to slow mode,
                // if it has one; the range loop turns it off again.
                if (reading.MultipleReadsMinimalDistance < 2000)
				{
					SetSlowMeasurementMode(oState, true);
				}
		    }

			// Records are queued before the cycle hook and the scan, so data that arrives during
			// the scan finds its records waiting.
			PrepareScan(oState, reading, pathItem);

			// The innermost active cycle may adjust the scan before it starts.
			if ( oState.Cycles.Count > 0 )
			{
				ICycleAction action	  = oState.Cycles.Peek();
                action.OnRunScanRatioReading(oState, pathItem, reading);
			}
			// The log level stays lowered only for the duration of the scan itself.
			AdjustLogLevel(reading, oState.Reader);
			reading.ScanRatioReading(oState, pathItem, this);
			ResetLogLevel(oState.Reader);
		}

		/// <summary>
		/// Parameters go to the reader only when this reading is not the active one; the result
		/// tells the caller whether they were sent. Clearing the active reading forces the next
		/// call to resend.
		/// </summary>
		public virtual bool PrepareReadingAction(IRunState oState, RatioReadingActionBase reading)
		{
			if (IsActiveReadingAction(reading) == false)
			{
                reading.SendParameters(oState);
				ActiveReadingAction = reading;
				return true;
			}
			return false;
		}

		public virtual void RunActionOverGridPosition(IRunState oState, Object oAction, GridPathItem item, IActionList actionList)
		{
			// Dispatches on the exact type at a single path item. A kinetic cycle runs its
			// children at this same position, the other cycle kinds run their own loops, and
			// unlisted types fall back to RunActionMeasurement.
			if (oAction.GetType() == typeof(MeasurementKineticCycleAction))
			{
				MeasurementKineticCycleAction action = oAction as MeasurementKineticCycleAction;
				RunActionListOverGridPosition(oState, item, action.Actions);
			}
			else if (oAction.GetType() == typeof(WellKineticCycleAction))
			{
				WellKineticCycleAction action = oAction as WellKineticCycleAction;
				action.Run(oState, item, this, action.Actions);
			}
			else if (oAction.GetType() == typeof(CycleAction))
			{
				CycleAction action = oAction as CycleAction;
				action.Run(oState, item, this, action.Actions);
			}
			else if (oAction.GetType() == typeof(LoopAction))
			{
				LoopAction la     = oAction as LoopAction;
				la.Run(oState, item, this, la.Actions);
			}
			else if (oAction.GetType() == typeof(InjectionReadingAction))
			{
				InjectionReadingAction ira = oAction as InjectionReadingAction;
				ira.Run(oState, item, ira);
				// The injection reading's child actions run at this position only when T scanning
				// is not allowed.
				if (!ira.ScanTIsAllowed)
				{
					RunActionListOverGridPosition(oState, item, ira.Actions);
				}

			}
			else if (oAction.GetType() == typeof(InjectionAction))
			{
				InjectionAction ia     = oAction as InjectionAction;
				ia.Run(oState);
			}
			else
			{
				// Falling back here means a wellwise action or a plain reading starts its own
				// range iteration.
				RunActionMeasurement(oAction, oState, actionList);
			}
		}

		public virtual void RunActionListOverGridPosition(IRunState oState, GridPathItem item, IActionList actionList)
		{
			foreach (Object oAction in actionList)
			{
				RunActionOverGridPosition(oState, oAction, item, actionList);
			}
		}

		public virtual void RunTerminate(IRunState oState)
		{
			Logging.Info("TERMINATING " + MeasurementType + " Measurement");

			// Terminate all measurement modes
			IMeasurement iMeas = oState.Reader.Measurement;
			// Ends every measurement mode on the reader; Run calls this once, and multilabel
			// kinetics call it after each cycle.
			iMeas.Terminate();
		}

		public virtual void EnqueueWellData(IRunState oState, IRatioReadingAction readingAction, string dataName, string wellID, int row, int col, int measNum, string cycleInfo, Dictionary<string, object> addDictList, Dictionary<string, object> addInfoList)
		{
			// Each record is stamped with the run's Guid and keeps a reference to the run state.
			MeasurementWellData oWellData = NewWellData(oState.RunGuid);

			oWellData.ReadingAction = readingAction;
			oWellData.DataName = dataName;
			oWellData.WellIdentifier = wellID;
			// Callers pass the grid Y as the row and the grid X as the column; both are cast to
			// uint.
			oWellData.Row = (uint)row;
			oWellData.Col = (uint)col;
			oWellData.MeasurementNumber = (uint)measNum;
			oWellData.CycleInfo = cycleInfo;
			oWellData.RunState = oState;

			// Extra entries are copied one by one into the record's own dictionaries; a null
			// argument adds nothing.
			if (addDictList != null)
			{
				foreach (KeyValuePair<string, object> pair in addDictList)
				{
					oWellData.DataDictionary.Add(pair.Key, pair.Value);
				}
			}
			if (addInfoList != null)
			{
				foreach (KeyValuePair<string, object> pair in addInfoList)
				{
					oWellData.AddInfoDictionary.Add(pair.Key, pair.Value);
				}
			}
			EnqueueWellData(oWellData);
		}

		public virtual MeasurementData GetMeasurementStartData(IRunState oState, int id, IXmlSupport xmlSupport)
		{
			MeasurementData xmlData = new MeasurementData(oState.RunGuid);

			// A fresh Document serves only as the owner for serializing the script element's XML
			// node.
			Document myDoc = new Document();
			string _measurementDefinition = xmlSupport.GetXmlNode(myDoc).OuterXml;
			xmlData.MeasParams.ParamList.Add(new MeasurementParam("Measurement Description", _measurementDefinition, "XML"));
			xmlData.StartTime = System.DateTime.Now;
			xmlData.ID = id;

			// Plate temperature is recorded only when the reader exposes a temperature interface.
			ITemperature iTemperature = oState.Reader.Temperature;
			if (iTemperature != null)
			{
				xmlData.Temperature = iTemperature.GetTemperatureCurrent("PLATE");
			}

			return xmlData;
		}

		public virtual ActivityNotification GetMeasurementEndData(IRunState oState, int id)
		{
			return GetMeasurementActivityData(oState, id, "Measurement_Finished", ScriptBase.Name);
		}

		/// <summary>
		/// Builds a notification with the run's Guid, the given id, the current local time and a
		/// single tag/value entry.
		/// </summary>
		public virtual ActivityNotification GetMeasurementActivityData(IRunState oState, int id, string tag, object obj)
		{
			ActivityNotification actNtf = new ActivityNotification(oState.RunGuid);
			actNtf.ID = id;
			actNtf.TimeStamp = System.DateTime.Now;
			actNtf.ActivityDictionary.Add(tag, obj);
			return actNtf;
		}

		/// <summary>
		/// An empty range string or "*" means the whole active sample-case range.
		/// </summary>
		public virtual bool IsRangeOverFullMeasurement(SampleCaseRange range)
		{
			string strTest = range.Range;
			
			return (((strTest.Length == 0) || (strTest.CompareTo("*") == 0)));
		}

		/// <summary>
		/// More than one element in the parsed range means part of the plate; exactly one, in the
		/// method below, means a single position.
		/// </summary>
		public virtual bool IsRangeOverPartOfPlate(SampleCaseRange range)
		{
			StringRange rangeTest = new StringRange(range.Range);
			
			return ((rangeTest.Count > 1));
		}

		public virtual bool IsRangeOverPositionOfPlate(SampleCaseRange range)
		{
			StringRange rangeTest = new StringRange(range.Range);
			
			return ((rangeTest.Count == 1));
		}

		public virtual void GetRectangularRange(IRunState oState, SampleCaseRange sourceRange, out int iStartRow, out int iStartColumn, out int iEndRow, out int iEndColumn)
		{
			// All outputs are zeroed first, so they have defined values even when the method
			// throws.
			iStartRow = 0;
			iStartColumn = 0;
			iEndRow = 0;
			iEndColumn = 0;
            
			// The checks run in this order, so "*" is treated as the full range before any
			// parsing. A range that parses to no elements matches none of them and throws below.
			if (IsRangeOverFullMeasurement(sourceRange))
			{
				// The full case uses the active sample-case range, not the source range, for its
				// corners.
				StringRange fullPlateRange = new StringRange(oState.ActiveSampleCaseRange.Range);

				GridPositionName.AlphaNumericStringToNumerics(fullPlateRange.First, GridBasedTo.One, ref iStartRow, ref iStartColumn);
				GridPositionName.AlphaNumericStringToNumerics(fullPlateRange.Last, GridBasedTo.One, ref iEndRow, ref iEndColumn);

				return;
			}

			if (IsRangeOverPartOfPlate(sourceRange))
			{
				StringRange rangeInFull = new StringRange(sourceRange.Range);

				GridPositionName.AlphaNumericStringToNumerics(rangeInFull.First, GridBasedTo.One, ref iStartRow, ref iStartColumn);
				GridPositionName.AlphaNumericStringToNumerics(rangeInFull.Last, GridBasedTo.One, ref iEndRow, ref iEndColumn);

				return;
			}

			// For one well, the first and last entries are the same, so the start and end row and
			// column are equal.
			if (IsRangeOverPositionOfPlate(sourceRange))
			{
				StringRange oneWell = new StringRange(sourceRange.Range);

                GridPositionName.AlphaNumericStringToNumerics(oneWell.First, GridBasedTo.One, ref iStartRow, ref iStartColumn);
                GridPositionName.AlphaNumericStringToNumerics(oneWell.Last, GridBasedTo.One, ref iEndRow, ref iEndColumn);

				return;
			}

			throw new MeasurementException("ERR_ILLEGAL_MEASUREMENT_PARAMETER", new System.ArgumentOutOfRangeException("PlateRange.Plate"));
		}
		
		/// <summary>
		/// Full ranges resolve to the active sample-case range string; part and single-position
		/// ranges come back unchanged. Anything else throws, so this also validates the range.
		/// </summary>
		public virtual string GetMultiRange(IRunState oState, SampleCaseRange sourceRange)
		{
			if (IsRangeOverFullMeasurement(sourceRange))
			{
				return oState.ActiveSampleCaseRange.Range;
			}
			
		    if (IsRangeOverPartOfPlate(sourceRange))
		    {
		        return sourceRange.Range;
		    }
		    
		    if (IsRangeOverPositionOfPlate(sourceRange))
		    {
		        return sourceRange.Range;
		    }

		    throw new MeasurementException("ERR_ILLEGAL_MEASUREMENT_PARAMETER", new System.ArgumentOutOfRangeException("PlateRange.Plate"));
		}

		// IHandelMeasurementData members
		#region IHandelMeasurementData

		public virtual void PrepareCycle(IRunState oState, IActionList actionList)
		{
			// The cycle callbacks here only log, except RunCycleLoop.
			Logging.Info(" START " + MeasurementType + " Measurement Cycle");
		}

		public virtual void PrepareCycleLoop(int iCycle, GridPathItem item, IRunState oState, IActionList actionList)
		{
			Logging.Info("    RUN " + MeasurementType + " Cycle = " + iCycle.ToString());
		}
		public virtual void RunCycleLoop(int iCycle, GridPathItem item, IRunState oState, IActionList actionList)
		{
			Logging.Info(" RUN " + MeasurementType + " Cycle Actions" + iCycle.ToString());

			// A cycle without a path item runs the list at measurement level, which can start
			// range iterations; with an item it runs at that position.
			if (item == null)
			{
				RunActionListMeasurement(oState, actionList);
			}
			else
			{
				RunActionListOverGridPosition(oState, item, actionList);
			}
		}

		public virtual void TerminateCycleLoop(int iCycle, GridPathItem item, IRunState oState, IActionList actionList)
		{
			Logging.Info("    FINISHED " + MeasurementType + " Cycle = " + iCycle.ToString());
		}

		public virtual void TerminateCycle(IRunState oState, IActionList actionList)
		{
			Logging.Info(" FINISHED " + MeasurementType + " Measurement Cycle");

		}

		/// <summary>
		/// Empty hooks run around plate-out and plate-in; subclasses override them as needed.
		/// </summary>
		public virtual void PrepareForPlateOut(IRunState oState)
		{
		}
		
		public virtual void PrepareAfterPlateIn(IRunState oState)
		{
		}

		#endregion

		// IHandelMeasurementData members WellKinetic
		#region IHandelMeasurementData WellKinetic

		public virtual void PrepareWellKinetic(IRunState oState, IActionList actionList)
		{
			Logging.Info(" START " + MeasurementType + " WellKinetic Measurement");

			// Takes the first reading in the kinetic list and prepares the reader with "NOREF"
			// only when that reading's parameters had to be sent.
			RatioReadingActionBase oReadingAction = actionList.SearchType(typeof(RatioReadingActionBase), ActionListSearchType.First) as RatioReadingActionBase;
			if ((oReadingAction != ActiveReadingAction) && (PrepareReadingAction(oState, oReadingAction)))
			{
				IMeasurement iMeas = oState.Reader.Measurement;
				iMeas.Prepare("NOREF", this);
			}
		}

		public virtual void PrepareWellKineticCycle(int iCycle, GridPathItem item, IRunState oState, IActionList actionList)
		{
			Logging.Info("    RUN " + MeasurementType + " WellKinetic Cycle = " + iCycle.ToString());

			if (Logging.Log.IsDebugEnabled)
			{
				string txtDbg = string.Format("Move to well kinetic cycle position well={0} : x={1} y={2}", oState.ActiveWellName, item.From.CoordinateX, item.From.CoordinateY);
				Logging.Debug(txtDbg);
			}
			// Moves back to the same well's From position at the start of every cycle, so each
			// cycle reads the same well.
			MoveToXYPosition(oState, item.From.CoordinateX, item.From.CoordinateY);

		}
		public virtual void RunWellKineticCycle(int iCycle, GridPathItem item, IRunState oState, IActionList actionList)
		{
			Logging.Info(" RUN " + MeasurementType + " WellKinetic Cycle Actions" + iCycle.ToString());
			RunActionListOverGridPosition(oState, item, actionList);
		}

		public virtual void TerminateWellKineticCycle(int iCycle, GridPathItem item, IRunState oState, IActionList actionList)
		{
			Logging.Info("    FINISHED " + MeasurementType + " WellKinetic Cycle = " + iCycle.ToString());
		}

		public virtual void TerminateWellKinetic(IRunState oState, IActionList actionList)
		{
			Logging.Info(" FINISHED " + MeasurementType + " WellKineticMeasurement");
		}

		#endregion

		// IHandelMeasurementData members Kinetic
		#region IHandelMeasurementData Kinetic

		public virtual void PrepareKinetic(IRunState oState, IActionList actionList)
		{
			Logging.Info(" START " + MeasurementType + " Kinetik Measurement");
		}

		/// <summary>
		/// Homes the carrier to X 0, Y 0 at the start of each kinetic cycle.
		/// </summary>
		public virtual void PrepareKineticCycleStartPosition(IRunState oState)
		{
			IMovementReader movementInterface = oState.Reader.Movement;

			movementInterface.MoveToAbsolute("MTP", "X", 0, "Y", 0);
		}
        
		public virtual void PrepareKineticCycle(int iCycle, IRunState oState, IActionList actionList)
		{
			Logging.Info("    RUN " + MeasurementType + " Kinetik Cycle = " + iCycle.ToString());
            // Nested kinetic cycle lists are prepared first, then the carrier is homed.
            PrepareActionList(oState, actionList);

            PrepareKineticCycleStartPosition(oState);
        }

		public virtual void RunKineticCycle(int iCycle, IRunState oState, IActionList actionList)
		{
			Logging.Info(" RUN " + MeasurementType + " Kinetik Cycle Actions" + iCycle.ToString());
			RunActionListMeasurement(oState, actionList);
		}

		public virtual void TerminateKineticCycle(int iCycle, IRunState oState, IActionList actionList)
		{
			Logging.Info("    FINISHED " + MeasurementType + " Kinetik Cycle = " + iCycle.ToString());
		}

		public virtual void TerminateKinetic(IRunState oState, IActionList actionList)
		{
			Logging.Info(" FINISHED " + MeasurementType + " Kinetik Measurement");
		}

		#endregion

		// IHandelMeasurementData members MultilabelKinetic
		#region IHandelMeasurementData MultilabelKinetic

		public virtual void PrepareMultilabelKinetic(IRunState oState)
		{
			Logging.Info(" START " + MeasurementType + " Luminescence Measurement");

			// The before hook's result is not checked here.
			RunBeforeMeasurement(oState);
		}

		public virtual void PrepareMultilabelKineticCycle(int iCycle, IRunState oState)
		{
			// Cycle 0, or any cycle without a saved state, runs the full preparation. In LUM mode
			// no state is saved, so every cycle sends a new start header.
			if (iCycle == 0 || m_MeasurementState==null)
			{
				PrepareMeasurement(oState);
				
				RunPrepare(oState, ReferenceReadingAction);
			}
			else if (iCycle > 0 && m_MeasurementState != null)
			{
				IMeasurement iMeas = oState.Reader.Measurement;
				// Clearing the active reading forces its parameters to be resent after the
				// restore.
				ClearActiveReadingAction();

				PrepareMeasurementMode(oState);

				// Restores the reader state captured after cycle 0 instead of repeating the full
				// preparation.
				iMeas.RestoreState(m_MeasurementState);

				RunAfterRestoreStateBeforePrepareNoRefInMultiLabelKinetic(oState);
				// prepare measurement of NOREFERENCE plate
				iMeas.Prepare("NOREF", this);
			}

			IMovementReader movementInterface = oState.Reader.Movement;

			// Each cycle starts from the carrier's X 0, Y 0 position, whichever branch ran above.
			movementInterface.MoveToAbsolute("MTP", "X", 0, "Y", 0);
		}

		public virtual void RunAfterRestoreStateBeforePrepareNoRefInMultiLabelKinetic(IRunState oState)
		{
		}

		public virtual void RunMultilabelKineticCycle(int iCycle, IRunState oState)
		{
			Logging.Info(" RUN " + MeasurementType + " Multilabel Measurement Cycle " + iCycle.ToString());
			// Every multilabel cycle runs the full top-level action list.
			RunActionListMeasurement(oState, m_Actions);
		}

		public virtual void TerminateMultilabelKineticCycle(int iCycle, IRunState oState)
		{
			IMeasurement iMeas = oState.Reader.Measurement;
			
			// State is captured only after cycle 0 and only when the reader's mode is not LUM;
			// later cycles restore it.
			if ((iCycle == 0) && (iMeas.GetMeasurementMode() != "LUM"))
			{
				m_MeasurementState = iMeas.ReceiveState();
			}
			
			// Reader modes are ended after every cycle, not just the last.
			RunTerminate(oState);
		}

		public virtual void TerminateMultilabelKinetic(IRunState oState)
		{
			// The end notification is sent once, when the whole multilabel kinetic finishes.
			TerminateMeasurement(oState);

            RunAfterMeasurement(oState);
            
			// Dropping the saved state makes the next multilabel run start with a full
			// preparation.
			m_MeasurementState = null;

			Logging.Info(" TERMINATE " + MeasurementType + " Measurement");
		}

		#endregion
	}
}
