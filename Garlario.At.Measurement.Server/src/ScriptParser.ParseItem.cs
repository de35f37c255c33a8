/*
 * Turns one script item into its action. The item's exact runtime type picks an action class, and
 * the factory creates an instance of it. The action then parses the item with the parse state and
 * both parents, and is appended to the action list. Absorbance is the one item whose action also
 * depends on its ancestors. The validation messages from parsing go back to the caller.
 */
namespace Garlario.At.Measurement.Server
{
	using System;
	using Garlario.At.DocumentManagement;
	using Garlario.At.DocumentManagement.Reader;
	using Garlario.At.Measurement.Common;
	using Garlario.At.Measurement.Server.Actions;

	public partial class ScriptParser
	{
		/// <summary>
		/// Creates the action of a script item, chosen by the exact type of the item, parses the item
		/// into it and adds it to actions. Items that only their measurement reads (G-factor, blanks,
		/// reading time) are skipped here; any other item gives an error message.
		/// </summary>
		public ValidationMessages ParseItem(
			IParseState oParseState,
			IAction oParsingParent,
			IAction oParent,
			Object oAction,
			IFactory classFactory,
			IActionList actions)
		{
			// Short aliases keep each branch on one line, and the lambdas below capture them. A
			// null oAction throws a NullReferenceException at GetType before any branch runs.
			IParseState s = oParseState;
			IAction pp = oParsingParent;
			IAction p = oParent;
			IFactory f = classFactory;
			Type t = oAction.GetType();

			// Types are compared with ==, not with is, so a class derived from one of these item
			// types matches no branch and ends in the unknown-item error below.
			if (t == typeof(CyclePlate))
				return Add<PlateAction>(f, actions, a => a.Parse(s, pp, p, f, (CycleSampleCase)oAction));
			if (t == typeof(CycleCuvette))
				return Add<CuvetteAction>(f, actions, a => a.Parse(s, pp, p, f, (CycleSampleCase)oAction));
			if (t == typeof(PlateRange))
				return Add<PlateRangeAction>(f, actions, a => a.Parse(s, pp, p, f, (SampleCaseRange)oAction));
			if (t == typeof(CuvetteRange))
				return Add<CuvetteRangeAction>(f, actions, a => a.Parse(s, pp, p, f, (SampleCaseRange)oAction));
			if (t == typeof(MeasurementAbsorbance))
			{
				// absorbance in a cuvette is read by the cuvette measurement
				if (IsInCuvette(p))
					return Add<AbsorbanceCuvetteMeasurementAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementAbsorbance)oAction));
				// Outside any cuvette or cuvette range action, including when p is null, the plate
				// absorbance action is used.
				return Add<AbsorbanceMeasurementAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementAbsorbance)oAction));
			}
			if (t == typeof(MeasurementFluoInt))
				return Add<FluorescenceMeasurementAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementFluoInt)oAction));
			if (t == typeof(MeasurementFluoPol))
				return Add<FluorescencePolarizationMeasurementAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementFluoPol)oAction));
			if (t == typeof(MeasurementLuminescence))
				return Add<LuminescenceMeasurementAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementLuminescence)oAction));
			if (t == typeof(MeasurementManualCycle))
				return Add<ManualPlateCycleAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementManualCycle)oAction));
			if (t == typeof(MeasurementCuvetteManualCycle))
				return Add<ManualCuvetteCycleAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementCuvetteManualCycle)oAction));
			if (t == typeof(MeasurementStackerCycle))
				return Add<StackerPlateCycleAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementStackerCycle)oAction));
			if (t == typeof(MeasurementKinetic))
				return Add<RangeKineticCycleAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementKinetic)oAction));
			if (t == typeof(MeasurementWellKinetic))
				return Add<WellKineticCycleAction>(f, actions, a => a.Parse(s, pp, p, f, (MeasurementWellKinetic)oAction));
			if (t == typeof(Loop))
				return Add<LoopAction>(f, actions, a => a.Parse(s, pp, p, f, (Loop)oAction));
			if (t == typeof(Well))
				return Add<WellwiseAction>(f, actions, a => a.Parse(s, pp, p, f, (Well)oAction));
			if (t == typeof(Condition))
				return Add<ConditionAction>(f, actions, a => a.Parse(s, pp, p, f, (Condition)oAction));
			if (t == typeof(Injection))
				return Add<InjectionAction>(f, actions, a => a.Parse(s, pp, p, f, (Injection)oAction));
			if (t == typeof(InjectionReading))
				return Add<InjectionReadingAction>(f, actions, a => a.Parse(s, pp, p, f, (InjectionReading)oAction));
			if (t == typeof(Shaking))
				return Add<ShakingAction>(f, actions, a => a.Parse(s, pp, p, f, (Shaking)oAction));
			if (t == typeof(Temperature))
				return Add<TemperatureAction>(f, actions, a => a.Parse(s, pp, p, f, (Temperature)oAction));
			if (t == typeof(WaitTemperature))
				return Add<WaitTemperatureAction>(f, actions, a => a.Parse(s, pp, p, f, (WaitTemperature)oAction));
			if (t == typeof(WaitTime))
				return Add<WaitTimeAction>(f, actions, a => a.Parse(s, pp, p, f, (WaitTime)oAction));
			if (t == typeof(RemainingWaitTime))
				return Add<RemainingWaitTimeAction>(f, actions, a => a.Parse(s, pp, p, f, (RemainingWaitTime)oAction));
			if (t == typeof(Incubation))
				return Add<IncubationAction>(f, actions, a => a.Parse(s, pp, p, f, (Incubation)oAction));
			if (t == typeof(Movements))
				return Add<MovementAction>(f, actions, a => a.Parse(s, pp, p, f, (Movements)oAction));
			if (t == typeof(Barcode))
				return Add<BarcodeAction>(f, actions, a => a.Parse(s, pp, p, f, (Barcode)oAction));
			if (t == typeof(CustomAction))
				return Add<ExternalAction>(f, actions, a => a.Parse(s, pp, p, f, (CustomAction)oAction));

			// Reached only for types that no branch matched. The three exempt types return an
			// empty message list, and nothing is added to actions for them.
			ValidationMessages oMessages = new ValidationMessages();
			if (t != typeof(FluoPolGFactor) && t != typeof(FluoPolBlanks) && t != typeof(ReadingTime))
			{
				Base oItem = oAction as Base;
				// Items not derived from Base are reported with ID 0, and the type name is
				// appended in parentheses after the localized text.
				oMessages.Add(new ValidationMessage(ValidationMessageType.Error, oItem != null ? oItem.ID : 0,
					MeasurementException.ResourceManager.GetString("ERR_UNKNOWN_ACTION_ITEM") + " (" + t.Name + ")"));
			}
			return oMessages;
		}

		/// <summary>
		/// Shared tail of every branch. The parse delegate decides which Parse overload and which
		/// cast of the item are used, while Add keeps creation and list order the same for all.
		/// </summary>
		private static ValidationMessages Add<T>(IFactory classFactory, IActionList actions, Func<T, ValidationMessages> parse) where T : Actions.Action
		{
			// The factory is asked for typeof(T) and its result is cast, so a factory that returns
			// another type throws InvalidCastException here.
			T action = (T)classFactory.NewInstance(typeof(T));
			ValidationMessages oMessages = parse(action);
			// The action is appended after Parse returns, whatever the messages say, so error
			// messages do not keep it out of the list. If Parse throws, nothing is appended.
			actions.Add(action);
			return oMessages;
		}

		private static bool IsInCuvette(IAction oParent)
		{
			// Walks from the given action up through Parent until null. For example, if p is a
			// LoopAction whose Parent is a CuvetteRangeAction, the second step returns true.
			// Derived cuvette action classes count too, because is is used.
			for (IAction o = oParent; o != null; o = o.Parent)
			{
				if (o is CuvetteAction || o is CuvetteRangeAction)
				{
					return true;
				}
			}
			return false;
		}
	}
}
