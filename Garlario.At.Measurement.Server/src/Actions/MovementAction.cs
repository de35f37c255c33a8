/*
 * Runs one scripted movement step on the reader's movement interface. Parse only passes its
 * arguments to the base parser. Run upper-cases the stored command, reports it through the MCS
 * message channel, then dispatches on it. For plate-in and plate-out, the parent of the first
 * kinetic cycle action also gets to prepare: after the plate goes in, and before it comes out.
 */
using Garlario.At.Measurement.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common.Results;

namespace Garlario.At.Measurement.Server.Actions
{
	public class MovementAction : Action, IAction
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public MovementAction()
		{
		}

		/// <summary>
		/// Get the script base as movement.
		/// </summary>
		Movements ScriptBase
		{
			get
			{
				// The cast yields null when the base script is not a Movements object.
				return base.ScriptBase as Movements;
			}
		}

		/// <summary>
		/// Parse
		/// </summary>
		/// <param name="oParseState"></param>
		/// <param name="oParsingParent"></param>
		/// <param name="oParent"></param>
		/// <param name="classFactory"></param>
		/// <param name="oScriptBase"></param>
		/// <returns></returns>
		public new ValidationMessages Parse(IParseState oParseState,
											IAction oParsingParent,
											IAction oParent,
											IFactory classFactory,
											Movements oScriptBase)
		{
			ValidationMessages oValidationMessages =
				base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

			return oValidationMessages;
		}

		/// <summary>
		/// Run the measurement action
		/// </summary>
		/// <param name="oState"></param>
		/// <returns>int</returns>
		public override int Run(IRunState oState)
		{
			IMovementReader oMovementReader = oState.Reader.Movement;

			// Upper-casing makes matching case-insensitive: "plate.home" and "Plate.Home" both
			// reach the PLATE.HOME case.
			string movement = ScriptBase.Command.ToUpper();

			// The activity notice is sent before the switch, so even an unknown command is
			// reported before it throws.
			ActivityNotification message = new ActivityNotification(oState.RunGuid);

			message.ID = ScriptBase.ID;
			message.TimeStamp = System.DateTime.Now;
			message.ActivityDictionary.Add("Movement", movement);
			Garlario.At.Measurement.Server.McsManager.GetMcs().SendMessage(message);

			switch (movement)
			{
				case "PLATE.HOME":
					oMovementReader.HomePosition("MTP");
					break;

				case "PLATE.HEATING":
					oMovementReader.HeatingPosition("MTP");
					break;

				case "PLATE.SHAKING":
					oMovementReader.ShakingPosition("MTP");
					break;

				case "PLATE.IN":
					oMovementReader.PlateIn();
					// Preparation is skipped unless the first measurement action is a kinetic
					// cycle action whose parent is a MeasurementCommon.
					if (oState.MeasurementActions != null &&
						oState.MeasurementActions.Count > 0)
					{
						MeasurementKineticCycleAction firstMCA = oState.MeasurementActions[0] as MeasurementKineticCycleAction;
						if (firstMCA != null)
						{
							MeasurementCommon parentAction = firstMCA.Parent as MeasurementCommon;
							if (parentAction != null)
								parentAction.PrepareAfterPlateIn(oState);
						}
					}
					break;

				case "PLATE.OUT":
					// Preparation runs before PlateOut, the reverse of the PLATE.IN order, so the
					// parent acts while the plate is still inside.
					if (oState.MeasurementActions != null && oState.MeasurementActions.Count > 0)
					{
						MeasurementKineticCycleAction firstMCA = oState.MeasurementActions[0] as MeasurementKineticCycleAction;
						if (firstMCA != null)
						{
							MeasurementCommon parentAction = firstMCA.Parent as MeasurementCommon;
							if (parentAction != null)
								parentAction.PrepareForPlateOut(oState);
						}
					}
					oMovementReader.PlateOut();
					break;

				case "CUVETTE.IN":
					oMovementReader.CuvetteIn();
					break;

				case "CUVETTE.OUT":
					oMovementReader.CuvetteOut();
					break;

				case "EXSLIDE.IN":
					oMovementReader.ExSlideIn();
					break;

				case "EXSLIDE.OUT":
					oMovementReader.ExSlideOut();
					break;

				case "EMSLIDE.IN":
					oMovementReader.EmSlideIn();
					break;

				case "EMSLIDE.OUT":
					oMovementReader.EmSlideOut();
					break;

				default:
					// The exception carries the upper-cased command text.
					throw MeasurementException.ParameterOutOfRange(movement);
			}

			// Every path that does not throw returns 0.
			return 0;
		}
	}
}
