/*
 * Resolves script variables by name during a run. Values stored with Set live in the dictionary
 * itself and are looked up first. Only names not stored are upper-cased, split on dots and routed
 * to a computed resolver for "CYCLE" or "POSITION", which reads live data from the owning run
 * state. Cycle values come from the run state's Cycles collection, and position values come from
 * the active grid path item and well name. An unknown root name gives null, while a missing or
 * unknown sub-path under either computed root throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Grid;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Common;

namespace Garlario.At.Measurement.Server
{
	/// <summary>
	/// A name/value collection of the values inside the runstate that are
	/// only known at runtime (e.g. dynamic variable like "POSITION ID")
	/// </summary>
	public class RunStateVariables : Dictionary<string, object>, IRunStateVariables
	{
		/// <summary>
		/// Hold the parent run state.
		/// </summary>
		private IRunState m_RunState;

		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="oState"></param>
		public RunStateVariables (IRunState oState)
		{
			// The run state is kept rather than copied from, so computed variables reflect its
			// contents at the moment of each Get.
			m_RunState = oState;
		}

		/// <summary>
		/// Reassembles the original dot-separated path from an array of path tokens.
		/// </summary>
		/// <param name="sVarPath"></param>
		/// <returns></returns>
		private string VariablePathAsString (string[] sVarPath)
		{
			StringBuilder builder = new StringBuilder ();
			if (sVarPath.Length > 0)
			{
				int count = 0;
				for (int i = 0; i < sVarPath.Length; i++)
					count += sVarPath[i].Length + 1;
				// Capacity is the sum of the token lengths plus one separator per token; for
				// example ["CYCLE","COUNT"] gives 5+1+5+1 = 12.
				builder.EnsureCapacity (count);
				for (int i = 0; i < sVarPath.Length; i++)
				{
					builder.Append (sVarPath[i]);
					builder.Append ('.');
				}
				// Drops the dot appended after the last token, so ["CYCLE","COUNT"] becomes
				// "CYCLE.COUNT". The length guard above keeps this from running on an empty
				// builder.
				builder.Remove (builder.Length - 1, 1);
			}
			return builder.ToString ();
		}

		/// <summary>
		/// Get the variables for "CYCLE"
		/// </summary>
		/// <param name="sVarPath"></param>
		/// <returns></returns>
		private object GetVar_CYCLE (string[] sVarPath)
		{
			if (sVarPath.Length == 0)
			{
				throw MeasurementException.ParameterOutOfRange (
					"RunState VariableName");
			}

			// Get routes only "CYCLE" paths here, so the ParameterOutOfRange branch at the end is
			// reached only by other callers.
			if (sVarPath[0].CompareTo ("CYCLE") == 0)
			{
				if (sVarPath.Length <= 1)
				{
					throw MeasurementException.UnknownVariable (
						VariablePathAsString (sVarPath));
				}

				if (sVarPath[1].CompareTo ("CURRENT") == 0)
				{
					ICycleAction cycleCurrent = null;
					// With a third token, the cycle is chosen by ID: the first cycle in
					// enumeration order whose ID as a decimal string equals that token. For
					// example, "CYCLE.CURRENT.7" picks the cycle with ID 7. If no cycle matches,
					// the variable is reported as unknown below.
					if (sVarPath.Length >= 3)
					{
						foreach (ICycleAction cycle in m_RunState.Cycles)
						{
							int nID = cycle.ID;
							if (nID.ToString ().CompareTo (sVarPath[2]) == 0)
							{
								cycleCurrent = cycle;
								break;
							}
						}
					}
					else
					{
						// Without an ID token, the cycle on top of Cycles is used.
						cycleCurrent = m_RunState.Cycles.Peek ();
					}

					if (cycleCurrent != null)
					{
						// CurrentLoop counts from zero, so one is added to give a one-based cycle
						// number; a CurrentLoop of 0 is reported as 1.
						return cycleCurrent.CurrentLoop + 1;
					}
					else
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}
				}
				else if (sVarPath[1].CompareTo ("COUNT") == 0)
				{
					ICycleAction cycleCount = null;
					if (sVarPath.Length >= 3)
					{
						foreach (ICycleAction cycle in m_RunState.Cycles)
						{
							int nID = cycle.ID;
							if (nID.ToString ().CompareTo (sVarPath[2]) == 0)
							{
								cycleCount = cycle;
								break;
							}
						}
					}
					else
					{
						cycleCount = m_RunState.Cycles.Peek ();
					}

					// MaxLoops is returned unchanged, with no offset, unlike CURRENT.
					if (cycleCount != null)
						return cycleCount.MaxLoops;
					else
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}
				}
				else if (sVarPath[1].CompareTo ("ISFIRST") == 0)
				{
					ICycleAction cycleFirst = null;
					if (sVarPath.Length >= 3)
					{
						foreach (ICycleAction cycle in m_RunState.Cycles)
						{
							int nID = cycle.ID;
							if (nID.ToString ().CompareTo (sVarPath[2]) == 0)
							{
								cycleFirst = cycle;
								break;
							}
						}
					}
					else
					{
						cycleFirst = m_RunState.Cycles.Peek ();
					}
					
					if (cycleFirst != null)
					{
						// The flag is returned as the string "TRUE" or "FALSE", not as a bool.
						// ISLAST below follows the same rule.
						if (!cycleFirst.IsFirstLoop)
							return "FALSE";
						return "TRUE";
					}
					else
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}
				}
				else if (sVarPath[1].CompareTo ("ISLAST") == 0)
				{
					ICycleAction cycleLast = null;
					if (sVarPath.Length >= 3)
					{
						foreach (ICycleAction cycle in m_RunState.Cycles)
						{
							if (cycle.ID.ToString ().CompareTo (sVarPath[2]) == 0)
							{
								cycleLast = cycle;
								break;
							}
						}
					}
					else
					{
						cycleLast = m_RunState.Cycles.Peek ();
					}
					
					if (cycleLast != null)
					{
						if (!cycleLast.IsLastLoop)
							return "FALSE";
						return "TRUE";
					}
					else
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}
				}
				else
				{
					throw MeasurementException.UnknownVariable (
						VariablePathAsString (sVarPath));
				}
			}
			else
			{
				throw MeasurementException.ParameterOutOfRange (
					"RunState VariableName");
			}
		}

		/// <summary>
		/// Get the variables for "POSITION"
		/// </summary>
		/// <param name="sVarPath"></param>
		/// <returns></returns>
		private object GetVar_POSITION (string[] sVarPath)
		{
			if (sVarPath.Length == 0)
			{
				throw MeasurementException.ParameterOutOfRange (
					"RunState VariableName");
			}

			switch (sVarPath[0])
			{
				case "POSITION":
					if (sVarPath.Length <= 1)
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}

					// Every position sub-variable needs an active grid path item, including ID,
					// even though ID reads ActiveWellName instead.
					if (m_RunState.ActiveGridPathItem == null)
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}

					#region ID
					if (sVarPath[1].CompareTo ("ID") == 0)
					{
						return m_RunState.ActiveWellName;
					}
					#endregion ID
					#region X
					else if (sVarPath[1].CompareTo ("X") == 0)
					{
						if (m_RunState.ActiveGridPathItem != null)
						{
							return m_RunState.ActiveGridPathItem.From.CoordinateX;
						}
						else
						{
							throw MeasurementException.UnknownVariable (
								VariablePathAsString (sVarPath));
						}
					}
					#endregion X
					#region Y
					else if (sVarPath[1].CompareTo ("Y") == 0)
					{
						if (m_RunState.ActiveGridPathItem != null)
						{
							return m_RunState.ActiveGridPathItem.From.CoordinateY;
						}
						else
						{
							throw MeasurementException.UnknownVariable (
								VariablePathAsString (sVarPath));
						}
					}
					#endregion Y
					#region ROW
					else if (sVarPath[1].CompareTo ("ROW") == 0)
					{
						if (m_RunState.ActiveGridPathItem != null)
						{
							// "POSITION.ROW" returns the one-based GridY as an int. Any further
							// token, such as "POSITION.ROW.X", returns the row in the alphabetic
							// form produced by NumericToAlphaString.
							if (sVarPath.Length <= 2)
							{
								return m_RunState.ActiveGridPathItem.From.GridY + 1;
							}
							else
							{
								return GridPositionName.NumericToAlphaString (m_RunState.ActiveGridPathItem.From.GridY, GridBasedTo.GridBasedWellPosition1);
							}
						}
						else
						{
							throw MeasurementException.UnknownVariable (
									VariablePathAsString (sVarPath));
						}
					}
					#endregion ROW
					#region COLUMN
					else if (sVarPath[1].CompareTo ("COLUMN") == 0)
					{
						if (m_RunState.ActiveGridPathItem != null)
						{
							// "POSITION.COLUMN" returns GridX + 1 as an int, and any further token
							// returns the same number as a string; for example, GridX 2 gives 3 or
							// "3".
							if (sVarPath.Length <= 2)
							{
								return m_RunState.ActiveGridPathItem.From.GridX + 1;
							}
							else
							{
								return (m_RunState.ActiveGridPathItem.From.GridX + 1).ToString ();
							}
						}
						else
						{
							throw MeasurementException.UnknownVariable (
								VariablePathAsString (sVarPath));
						}
					}
					#endregion COLUMN
					#region default
					else
					{
						throw MeasurementException.UnknownVariable (
							VariablePathAsString (sVarPath));
					}
					#endregion default
				// Get sends only "POSITION" paths here, so this branch is reached only by other
				// callers.
				default:
					{
						throw MeasurementException.ParameterOutOfRange (
							"RunState VariableName");
					}
			}
		}

		/// <summary>
		/// Returns the variable for a given name, or a null reference
		/// </summary>
		/// <param name="sVarName"></param>
		/// <returns></returns>
		public object Get (string sVarName)
		{
			// A null name fails on Length before this check is made.
			if (sVarName.Length == 0)
			{
				throw MeasurementException.ParameterOutOfRange (
					"Empty RunState VariableName");
			}

			object oVariable;
			// Stored names are matched exactly as passed, before upper-casing. A stored
			// "CYCLE.CURRENT" therefore shadows the computed variable of the same spelling.
			if (TryGetValue (sVarName, out oVariable))
				return oVariable;

			// Only the computed lookup is case-insensitive, because the name is upper-cased before
			// its tokens are compared.
			string[] varPath = sVarName.ToUpper ().Split ('.');
			if (varPath[0].CompareTo ("CYCLE") == 0)
			{
				// runtime variables for cycles
				return GetVar_CYCLE (varPath);
			}
			else if (varPath[0].CompareTo ("POSITION") == 0)
			{
				// runtime variables for position
				return GetVar_POSITION (varPath);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Set the value for a variable with a given name
		/// </summary>
		/// <param name="sVarName"></param>
		/// <param name="oVariable"></param>
		public void Set (string sVarName, object oVariable)
		{
			if (sVarName.Length == 0)
			{
				throw MeasurementException.ParameterOutOfRange (
					"Empty RunState VariableName");
			}
			// Adds the name or overwrites its value. Storing a name such as "POSITION.ID" makes
			// Get return the stored value instead of computing it.
			if (this.ContainsKey (sVarName))
				this[sVarName] = oVariable;
			else
				this.Add (sVarName, oVariable);
		}

		/// <summary>
		/// Clears a variable from the system (so it isn't found later)
		/// </summary>
		/// <param name="sVarName"></param>
		public void Clear (string sVarName)
		{
			if (sVarName.Length == 0)
			{
				throw MeasurementException.ParameterOutOfRange (
					"Empty RunState VariableName");
			}
			// Removing a name that is not stored does nothing. Removing a stored name lets Get
			// fall back to the computed variable, if one exists for that name.
			if (this.ContainsKey (sVarName))
				this.Remove (sVarName);
		}
	}
}
