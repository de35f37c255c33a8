/*
 * Prepares and runs an injection-and-reading block of a measurement script. LinkItem first turns
 * off the parent measurement's on-the-fly scan, then InitializeReaderSpeedUp adjusts injection
 * settings from the actions around them, then InitializeScanT pairs each injection, or condition
 * ending in an injection, with a ratio reading placed directly after it. Run walks those pairs in
 * list order: the actions between pairs go through the parent measurement's grid-position runner,
 * and each pair becomes a primed injection followed by a combined scan. Positions stored in pairs
 * and lists all index m_Actions, so its order must not change between linking and running.
 */
using System;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.FileManagement;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server;
using Garlario.At.Instrument.Server;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.Common.Results;

namespace Garlario.At.Measurement.Server.Actions
{
	internal class InjectionReadingAction : Action, ISubActionable
	{
		public const int INJECTION_SAFTYTIME_MS = 1000;
		#region data
		private string m_sName;
		/// <summary>
		/// Set only by InitializeScanT (true when at least one pair was found) and narrowed again
		/// by Run against the injector's capability.
		/// </summary>
		private bool m_bScanTIsAllowed = false;
		/// <summary>
		/// Must be set before LinkItem, which dereferences it without a null check; Run uses it to
		/// execute action ranges.
		/// </summary>
		private MeasurementCommon m_oParentMeasurement = null;
		/// <summary>
		/// Filled by InitializeReaderSpeedUp and never cleared here, so a second link in the
		/// non-InjectorType5 case finds it non-empty and skips the wait analysis.
		/// </summary>
		private List<InjectionAction> m_Injections = new List<InjectionAction>();
		/// <summary>
		/// Wait actions whose RefTimeID equals the ID of the most recent injection before them in
		/// the list.
		/// </summary>
		private List<WaitTimeAction> m_ReferencedWaits = new List<WaitTimeAction>();
		/// <summary>
		/// Indices into m_Injections, not into m_Actions, so for n injections it holds 0..n-1.
		/// </summary>
		private List<int> m_Positions = new List<int>();
		/// <summary>
		/// Built by InitializeScanT in list order; Run relies on that order to advance its start
		/// index monotonically.
		/// </summary>
		private List<CombinatedScanTAction> m_oCombinatedScanTActions = new List<CombinatedScanTAction>();
		protected ActionList m_Actions = new ActionList();
		#endregion


		#region properties
		/// <summary>
		/// Null when the base script object is not an InjectionReading, which would make LinkItem
		/// pass null to both initializers.
		/// </summary>
		private InjectionReading ScriptBase { get { return base.ScriptBase as InjectionReading; } }

		public MeasurementCommon ParentMeasurement
		{
			get { return m_oParentMeasurement; }
			set { m_oParentMeasurement = value; }
		}

		public string Name { get { return m_sName; } set { m_sName = value; } }

		public bool ScanTIsAllowed { get { return m_bScanTIsAllowed; } }

		public IActionList Actions { get { return m_Actions; } }
		#endregion


		/// <summary>
		/// Runs in three stages: a pass that marks back-to-back injections, then either a
		/// volume/speed check when any injection uses InjectorType5, or a reference-time
		/// computation for waits tied to injections.
		/// </summary>
		private void InitializeReaderSpeedUp(InjectionReading injectionReading)
		{
			m_sName = injectionReading.Name;
			bool bScanInIsAllowed = false;
			TimeSpan ts = new TimeSpan(0, 0, 0); //default TimeSpan
			TimeSpan tsSum = new TimeSpan(0, 0, 0);
			int iPreviousInjectionPosition = -1;
			int iInjectionCounter = 0;
			int iInjectionPosition = -1;
			int iNextInjectionPosition = -1;
			int iActionCounter = 0;
			InjectionAction oInject = null;
			// Tracks runs of consecutive top-level injections; any other action, conditions
			// included, ends a run by resetting both positions to -1.
			foreach (Action oAction in Actions)
			{
				if (oAction.GetType() == typeof(InjectionAction))
				{
					InjectionAction oInjection = (InjectionAction)oAction;
					// Becomes true if any top-level injection, or the first child of a condition,
					// uses InjectorType5.
					bScanInIsAllowed = bScanInIsAllowed || oInjection.InjectionType == InjectionType.InjectorType5;
					iNextInjectionPosition = iActionCounter;
					if (iInjectionPosition == -1 || iInjectionPosition == iNextInjectionPosition)
					{
						iInjectionPosition = iActionCounter;
					}
				}
				else if (oAction.GetType() == typeof(ConditionAction))
				{
					iInjectionPosition = -1;
					iNextInjectionPosition = -1;
					ConditionAction oCondition = (ConditionAction)oAction;
					// Only the first child is examined; the loop breaks after it whether or not it
					// is an injection.
					foreach (Action oChildAction in oCondition.Actions)
					{
						if (oChildAction.GetType() != typeof(InjectionAction))
						{
							break;
						}
						InjectionAction oInjection = (InjectionAction)oChildAction;
						bScanInIsAllowed = bScanInIsAllowed || oInjection.InjectionType == InjectionType.InjectorType5;
						break;
					}
				}
				else
				{
					iInjectionPosition = -1;
					iNextInjectionPosition = -1;
				}

				// Example: for [Inject, Inject, Inject, Wait], index 1 clears
				// MoveBackToLastGridPosition on m_Actions[0] and index 2 clears it on
				// m_Actions[1]; the wait then resets tracking, so only the last injection of the
				// run keeps its setting.
				if (iNextInjectionPosition > iInjectionPosition)
				{
					InjectionAction oInject_old = m_Actions[iInjectionPosition] as InjectionAction;
					if (oInject_old != null)
					{
						oInject_old.MoveBackToLastGridPosition = false;
						iInjectionPosition = iNextInjectionPosition;
					}
				}

				++iActionCounter;
			}

			// This branch also collects injections nested in conditions, in list order, into
			// m_Injections.
			if (bScanInIsAllowed)
			{
				double dRatio = 1;

				for (int x = 0; x < m_Actions.Count; ++x)
				{
					Action oAction = m_Actions[x];
					if (oAction.GetType() == typeof(ConditionAction))
					{
						ConditionAction oCondition = (ConditionAction)oAction;
						foreach (Action oChildAction in oCondition.Actions)
						{
							if (oChildAction.GetType() == typeof(InjectionAction))
							{
								InjectionAction injectionAction = oChildAction as InjectionAction;
								m_Injections.Add(injectionAction);

								// The ratio starts at 1 and sums volume/speed over every injection
								// collected so far, so later injections re-read all earlier ones.
								dRatio = 1;
								foreach (InjectionAction inject in m_Injections)
								{
									string sVolumes = inject.Volumes;
									string sSpeeds = inject.Speeds;
									// Each speed entry is paired with the volume at the same
									// index, so the volume list needs at least as many entries as
									// the speed list.
									string[] sV = sVolumes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
									string[] sS = sSpeeds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

									double dTmpRatio = 0.0;
									for (int i = 0; i < sS.Length; i++)
									{
										double dS = Convert.ToDouble(sS[i]);
										// A zero or negative speed aborts linking with a
										// MeasurementException before any division happens.
										if (dS <= 0)
										{
											MeasurementException exc = new MeasurementException("Division by zero");
											throw exc;
										}
										dTmpRatio = Convert.ToDouble(sV[i]) / dS;
										dRatio = dRatio + dTmpRatio;
									}
								}
							}
						}

					}
					else if (oAction.GetType() == typeof(InjectionAction))
					{
						oInject = oAction as InjectionAction;
						m_Injections.Add(oInject);

						dRatio = 1;
						foreach (InjectionAction inject in m_Injections)
						{
							string sVolumes = inject.Volumes;
							string sSpeeds = inject.Speeds;
							string[] sV = sVolumes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
							string[] sS = sSpeeds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

							double dTmpRatio = 0.0;
							for (int i = 0; i < sS.Length; i++)
							{
								double dS = Convert.ToDouble(sS[i]);
								if (dS <= 0)
								{
									MeasurementException exc = new MeasurementException("Division by zero");
									throw exc;
								}
								dTmpRatio = Convert.ToDouble(sV[i]) / dS;
								dRatio = dRatio + dTmpRatio;
							}
						}
					}
				}
			}
			else
			{
				// Only top-level actions are scanned here; injections inside conditions are
				// ignored.
				if (m_Injections.Count == 0)
				{
					foreach (Action action in m_Actions) //Update Hierarchy
					{
						if (action.GetType() == typeof(InjectionAction))
						{
							InjectionAction inject = action as InjectionAction;
							m_Injections.Add(inject);
							// Keeps the m_Injections index of the latest injection, so a following
							// wait is compared against that one only.
							iPreviousInjectionPosition = iInjectionCounter;
							m_Positions.Add(iInjectionCounter);
							++iInjectionCounter;
						}
						else if (action.GetType() == typeof(WaitTimeAction))
						{
							WaitTimeAction wait = action as WaitTimeAction;
							// A wait seen before any injection has nothing to reference and is
							// skipped.
							if (iPreviousInjectionPosition >= 0
							 && wait.RefTimeID == m_Injections[iPreviousInjectionPosition].ID)
							{
								m_ReferencedWaits.Add(wait);
							}
						}
					}



					// Each referenced wait's time becomes the injection's own time span, minus the
					// unreferenced waits and shakes between them. Example: a wait of 10 s
					// referencing an injection, with a plain 2 s wait and a 3 s shake plus 1 s
					// settle in between, gives the injection 4 s.
					if (m_ReferencedWaits.Count > 0)
					{
						bool bRefCountIsSet = false;
						ulong ulRefTime = 0;
						// Referenced waits are handled last to first; for each, the whole action
						// list is scanned backwards from its end.
						for (int i = m_ReferencedWaits.Count - 1; i >= 0; --i)
						{
							for (int y = m_Actions.Count - 1; y >= 0; --y)
							{
								if (bRefCountIsSet)
								{
									if (m_Actions[y].GetType() == typeof(InjectionAction))
									{
										InjectionAction inject = m_Actions[y] as InjectionAction;
										if (inject.ID == m_ReferencedWaits[i].RefTimeID)
										{
											bRefCountIsSet = false;
											// Ticks are 100 ns units, so the remaining tick count
											// converts straight into a TimeSpan.
											inject.TimeSpan = new System.TimeSpan((long)ulRefTime);
											// With one referenced wait the time is handed to the
											// injection directly; with several, the injection is
											// limited to packets of size 1.
											if (m_ReferencedWaits.Count == 1)
											{
												inject.SetInjectionTimeSpan(ulRefTime, 0);
											}
											else
											{
												inject.MaxPacketSize = 1;
											}
										}
									}
									else if (m_Actions[y].GetType() == typeof(WaitTimeAction))
									{
										WaitTimeAction wait = m_Actions[y] as WaitTimeAction;
										// Only unreferenced waits (RefTimeID 0) are deducted;
										// other referenced waits in between do not shorten the
										// time.
										if (wait.RefTimeID == 0)
										{
											ulRefTime -= (ulong)wait.TimeSpan.Ticks;
										}
									}
									else if (m_Actions[y].GetType() == typeof(ShakingAction))
									{
										ShakingAction oShake = m_Actions[y] as ShakingAction;
										// Both the shaking and its settle time are deducted.
										ulRefTime -= (ulong)(oShake.TimeSpan.Ticks + oShake.SettleTimeSpan.Ticks);
									}
								}
								else if (m_Actions[y].GetType() == typeof(WaitTimeAction))
								{
									WaitTimeAction wait = m_Actions[y] as WaitTimeAction;
									// Matching on the shared RefTimeID starts the backward
									// deduction from this wait's position with its full time.
									if (wait.RefTimeID == m_ReferencedWaits[i].RefTimeID)
									{
										bRefCountIsSet = true;
										ulRefTime = (ulong)m_ReferencedWaits[i].TimeSpan.Ticks;
									}
								}
							}// for y ...
						}// for i ...			
					}// if m_ReferencedWaits.Count >0 ...
				}


			}
		}

		/// <summary>
		/// Pairs an injection, or a condition whose last child is an injection, with a ratio
		/// reading at the very next index, then attaches the parent measurement to each paired
		/// injection.
		/// </summary>
		private void InitializeScanT(InjectionReading injectionReading)
		{
			InjectionAction oInjectionAction = null;
			InjectionAndFlashParameters oScanTParameters = new InjectionAndFlashParameters();
			WaitTimeAction oWaitAction = null;
			ConditionAction oConditionAction = null;
			
			m_oCombinatedScanTActions = new List<CombinatedScanTAction>();

			m_bScanTIsAllowed = true;
			oInjectionAction = null;
			int iPreviousInjectionPosition = -1;
			oWaitAction = null;
			bool bStopAction = false;
			RatioReadingActionBase oRatioReadingAction = null;
			int iRatioReadingPosition = -1;
			int iRatioCounter = 0;
			int iConditionPosition = -1;
			InjectionAction currentInjection = null;
			int x = 0;
			// Each action sets at most one position: injection, wait, ratio reading or condition,
			// checked in that order through bStopAction.
			foreach (Action oAction in Actions)
			{
				oInjectionAction = oAction as InjectionAction;
				if (oInjectionAction != null && !bStopAction) //Injection
				{
					iPreviousInjectionPosition = x;
					bStopAction = true;
				}
				oWaitAction = oAction as WaitTimeAction;
				if (oWaitAction != null && !bStopAction) //WaitTime
				{
					bStopAction = true;
				}
				oRatioReadingAction = oAction as RatioReadingActionBase;
				if (oRatioReadingAction != null && !bStopAction) //RatioReading
				{
					iRatioReadingPosition = x;
					++iRatioCounter;
					bStopAction = true;
				}
				oConditionAction = oAction as ConditionAction;
				if (oConditionAction != null && !bStopAction && oConditionAction.Actions.Count > 0) //ConditionAction
				{
					// Only a condition whose last child is an injection can pair; the earlier
					// children run separately in Run.
					oInjectionAction = oConditionAction.Actions[oConditionAction.Actions.Count - 1] as InjectionAction;
					if (oInjectionAction != null)
					{
						iConditionPosition = x;
						bStopAction = true;
						currentInjection = oInjectionAction;
					}
				}
				++x;
				bStopAction = false;

				// Example: [Inject, Read, Wait, Condition, Read] yields two pairs, (injection 0,
				// reading 1) and (condition 3, reading 4); a wait between a condition and its
				// reading prevents pairing.
				if (iConditionPosition >= 0 && iRatioReadingPosition == (iConditionPosition + 1))
				{
					CombinatedScanTAction scanAction = new CombinatedScanTAction();
					scanAction.CombinatedInjection = currentInjection;
					scanAction.CombinatedRatioReading = Actions[iRatioReadingPosition] as RatioReadingActionBase;
					scanAction.CombinatedRatioReadingPosition = iRatioReadingPosition;
					scanAction.CombinatedCondition = Actions[iConditionPosition] as ConditionAction;
					scanAction.CombinatedConditionPosition = iConditionPosition;
					m_oCombinatedScanTActions.Add(scanAction);
					iRatioReadingPosition = -1;
					iConditionPosition = -1;
					iPreviousInjectionPosition = -1;
				}
				else if (iPreviousInjectionPosition >= 0 && iRatioReadingPosition == (iPreviousInjectionPosition + 1))
				{
					CombinatedScanTAction scanAction = new CombinatedScanTAction();
					scanAction.CombinatedInjection = Actions[iPreviousInjectionPosition] as InjectionAction;
					scanAction.CombinatedInjectionPosition = iPreviousInjectionPosition;
					scanAction.CombinatedRatioReading = Actions[iRatioReadingPosition] as RatioReadingActionBase;
					scanAction.CombinatedRatioReadingPosition = iRatioReadingPosition;
					m_oCombinatedScanTActions.Add(scanAction);
					iRatioReadingPosition = -1;
					iPreviousInjectionPosition = -1;
				}
			}


			if (m_bScanTIsAllowed && m_oCombinatedScanTActions.Count > 0)
			{
				foreach (CombinatedScanTAction scanTAction in m_oCombinatedScanTActions)
				{
					// Each paired injection gets fresh scan parameters on every link.
					scanTAction.CombinatedInjection.ScanTParameters = new InjectionAndFlashParameters();
					if (ParentMeasurement != null
					 && Tools.IsInheritedFrom(ParentMeasurement.GetType(), typeof(MeasurementCommon)))
					{
						MeasurementCommon oMCom = ParentMeasurement;
						scanTAction.CombinatedInjection.ActiveMeasurement = oMCom;
						// iRatioCounter counts every ratio reading in the list, paired or not, so
						// all paired injections receive the same total.
						scanTAction.CombinatedInjection.ReadingActions = iRatioCounter;
					}
				}
			}
			// Stays true only if at least one pair was found.
			m_bScanTIsAllowed = (m_bScanTIsAllowed && m_oCombinatedScanTActions.Count > 0);
		}

		/// <summary>
		/// Delegates to the base parser with the script's own action list as the children to parse;
		/// messages are returned unchanged.
		/// </summary>
		public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, InjectionReading oScriptBase)
		{
			ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, oScriptBase.Actions, classFactory);

			return oMessages;
		}

		/// <summary>
		/// One injection-plus-reading pair found by InitializeScanT, optionally wrapped in a
		/// condition; positions index the parent's m_Actions.
		/// </summary>
		public class CombinatedScanTAction
		{
			private InjectionAction m_oInjectionAction = null;
			private RatioReadingActionBase m_oRatioReadingAction = null;
			private WaitTimeAction m_oWaitTimeAction = null;
			private ConditionAction m_oConditionAction = null;

			#region properties
			public InjectionAction CombinatedInjection
			{
				get { return m_oInjectionAction; }
				set { m_oInjectionAction = value; }
			}

			public int CombinatedInjectionPosition
			{
				get { return m_iInjectionActionPosition; }
				set { m_iInjectionActionPosition = value; }
			}

			public RatioReadingActionBase CombinatedRatioReading
			{
				get { return m_oRatioReadingAction; }
				set { m_oRatioReadingAction = value; }
			}

			public int CombinatedRatioReadingPosition
			{
				get { return m_iRatioReadingActionPosition; }
				set { m_iRatioReadingActionPosition = value; }
			}

			public int RatioReadingCounter
			{
				get { return m_iRatioReadingCounter; }
				set { m_iRatioReadingCounter = value; }
			}
			
			public WaitTimeAction CombinatedWaitTime
			{
				get { return m_oWaitTimeAction; }
				set { m_oWaitTimeAction = value; }
			}

			public int CombinatedWaitTimePosition
			{
				get { return m_iWaitTimeActionPosition; }
				set { m_iWaitTimeActionPosition = value; }
			}
			public ConditionAction CombinatedCondition
			{
				get { return m_oConditionAction; }
				set { m_oConditionAction = value; }
			}
			public int CombinatedConditionPosition
			{
				get { return m_iConditionActionPosition; }
				set { m_iConditionActionPosition = value; }
			}
			#endregion
			#region data
			/// <summary>
			/// -1 marks a position as not set; for condition pairs the injection position stays -1
			/// and only the condition position is used.
			/// </summary>
			private int m_iInjectionActionPosition = -1;
			private int m_iRatioReadingActionPosition = -1;
			private int m_iRatioReadingCounter = -1;
			private int m_iWaitTimeActionPosition = -1;
			private int m_iConditionActionPosition = -1;
			#endregion

		}

		/// <summary>
		/// The order matters: speed-up setup runs before ScanT pairing, and both read m_Actions
		/// through ScriptBase.
		/// </summary>
		public override ValidationMessages LinkItem(IParseState oParseState)
		{
			ValidationMessages oMessages = new ValidationMessages();
			// Turned off for every injection reading, before any pairing is known.
			ParentMeasurement.IsOnTheFlyScanAllowed = false;
			InitializeReaderSpeedUp(ScriptBase);
			InitializeScanT(ScriptBase);
			return oMessages;
		}

		/// <summary>
		/// Only when ScanT is allowed and pairs exist are any actions executed; otherwise it
		/// returns 0 without running anything. iFirstID is the index of the first action not yet
		/// run.
		/// </summary>
		public int Run(IRunState oState, GridPathItem item, InjectionReadingAction injectionReadingAction)
		{
			System.Diagnostics.Trace.WriteLine("Injection Reading started.");
			int iFirstID = 0;
			bool bScanTIsCalled = false;
			// The field is overwritten, so once the injector disallows ScanT it stays off for this
			// instance until LinkItem recomputes it.
			m_bScanTIsAllowed = (m_bScanTIsAllowed && oState.Reader.Injector.IsScanTAllowed);
			if (m_bScanTIsAllowed && m_oCombinatedScanTActions.Count > 0)
			{				
				foreach (CombinatedScanTAction combinatedScanTAction in m_oCombinatedScanTActions)
				{
					// Runs the plain actions between the previous pair and this injection; nothing
					// runs when the injection sits exactly at iFirstID.
					if (combinatedScanTAction.CombinatedCondition == null && combinatedScanTAction.CombinatedInjectionPosition > iFirstID)
					{
						ActionList actionList = new ActionList();
						for (int largeACounter = iFirstID; largeACounter < combinatedScanTAction.CombinatedInjectionPosition; largeACounter++)
						{
							actionList.Add(m_Actions[largeACounter]);
						}
						m_oParentMeasurement.RunActionListOverGridPosition(oState, item, actionList);
					}

					if (combinatedScanTAction.CombinatedCondition != null)
					{
						if (combinatedScanTAction.CombinatedConditionPosition > iFirstID)
						{
							ActionList actionList = new ActionList();
							for (int largeACounter = iFirstID; largeACounter < combinatedScanTAction.CombinatedConditionPosition; largeACounter++)
							{
								actionList.Add(m_Actions[largeACounter]);
							}
							m_oParentMeasurement.RunActionListOverGridPosition(oState, item, actionList);
						}

						// The condition is evaluated at run time against the current state, while
						// the pairing itself was fixed at link time.
						ConditionAction condition = Actions[combinatedScanTAction.CombinatedConditionPosition] as ConditionAction;
						if (condition != null)
						{
							if (ConditionAction.CheckCondition(oState, condition.Expression))
							{
								// All children but the last run normally; the last one is the
								// injection that initScanT and runScanT handle.
								if (condition.Actions.Count > 1)
								{
									ActionList actionList = new ActionList();
									for (int i = 0; i < condition.Actions.Count - 1; i++)
									{
										actionList.Add((Action)condition.Actions[i]);
									}
									m_oParentMeasurement.RunActionListOverGridPosition(oState, item, actionList);
								}
								Logging.Debug("ScanT is started");
								initScanT(oState, item, combinatedScanTAction);
								runScanT(oState, item, combinatedScanTAction);
								bScanTIsCalled = true;
								// Skips past the paired reading, which the combined scan already
								// covered.
								iFirstID = (combinatedScanTAction.CombinatedRatioReadingPosition + 1);
							}
							else
							{
								// When the condition fails, the start index moves past the
								// condition, so the condition's paired reading is picked up by a
								// later range run.
								iFirstID = (combinatedScanTAction.CombinatedConditionPosition + 1);
							}
						}
					}
					else
					{
						Logging.Debug("ScanT is started");
						initScanT(oState, item, combinatedScanTAction);
						runScanT(oState, item, combinatedScanTAction);
						iFirstID = (combinatedScanTAction.CombinatedRatioReadingPosition + 1);
					}
				}

				// The trailing actions after the last pair run after the combined scans.
				if (iFirstID < Actions.Count)
				{
					// Example: for [Shake, Inject, Read, Wait] the shake runs first, the pair runs
					// as a scan, iFirstID becomes 3, and this range runs the wait.
					ActionList actionList = new ActionList();
					for (int largeACounter = iFirstID; largeACounter < Actions.Count; largeACounter++)
					{
						actionList.Add(m_Actions[largeACounter]);
					}
					m_oParentMeasurement.RunActionListOverGridPosition(oState, item, actionList);
				}
			}
			// The result is always 0, whatever the scans did.
			return 0;
		}


		/// <summary>
		/// Primes the paired injection by running it once under InjectorType6, then restores its
		/// previous type; returns -1 only for a null pair.
		/// </summary>
		private int initScanT(IRunState oState, GridPathItem item, CombinatedScanTAction oCombinatedScanTAction)
		{
			if (oCombinatedScanTAction == null)
			{
				return -1;
			}
			// This default is overwritten before use whenever an injection is found.
			InjectionType currentInjectionType = InjectionType.InjectorType5;
			if (oCombinatedScanTAction.CombinatedInjection != null)
			{
				if (oCombinatedScanTAction.CombinatedCondition == null)
				{
					currentInjectionType = oCombinatedScanTAction.CombinatedInjection.CurrentInjectionType;
					oCombinatedScanTAction.CombinatedInjection.CurrentInjectionType = InjectionType.InjectorType6;
					// The original type is restored after Run, so later non-ScanT runs of the same
					// action use the configured type.
					oCombinatedScanTAction.CombinatedInjection.Run(oState);
					oCombinatedScanTAction.CombinatedInjection.CurrentInjectionType = currentInjectionType;
				}
				else if (oCombinatedScanTAction.CombinatedCondition.Actions.Count > 0)
				{
					InjectionAction conditionInjectionAction = null;
					// For condition pairs the condition's last child is used, which is the same
					// object InitializeScanT stored as CombinatedInjection.
					conditionInjectionAction = oCombinatedScanTAction.CombinatedCondition.Actions[oCombinatedScanTAction.CombinatedCondition.Actions.Count - 1] as InjectionAction;
					if (conditionInjectionAction != null)
					{
						currentInjectionType = conditionInjectionAction.CurrentInjectionType;
						conditionInjectionAction.CurrentInjectionType = InjectionType.InjectorType6;
						conditionInjectionAction.Run(oState);
						conditionInjectionAction.CurrentInjectionType = currentInjectionType;
					}
				}
			}			
			return 0;
		}

		/// <summary>
		/// Performs the combined scan with the injection switched to InjectorType7, passing the
		/// paired reading and grid item; a pair missing either part is skipped.
		/// </summary>
		private int runScanT(IRunState oState, GridPathItem item, CombinatedScanTAction oCombinatedScanTAction)
		{
			if (oCombinatedScanTAction.CombinatedInjection != null && oCombinatedScanTAction.CombinatedRatioReading != null)
			{
				InjectionType currentInjectionType = oCombinatedScanTAction.CombinatedInjection.CurrentInjectionType;
				oCombinatedScanTAction.CombinatedInjection.CurrentInjectionType = InjectionType.InjectorType7;
				// The type is restored afterwards, just as initScanT does for InjectorType6.
				oCombinatedScanTAction.CombinatedInjection.RunScan(oState, oCombinatedScanTAction.CombinatedRatioReading, item);
				oCombinatedScanTAction.CombinatedInjection.CurrentInjectionType = currentInjectionType;
			}
			return 0;
		}
	}
}
