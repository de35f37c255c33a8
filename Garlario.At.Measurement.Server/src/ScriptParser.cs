/*
 * Turns a list of raw script items into actions and collects the validation messages from every
 * item, so all problems are reported together.
 */
namespace Garlario.At.Measurement.Server
{
	using System.Collections;
	using System.Collections.Generic;
	using Garlario.At.Common;
	using Garlario.At.Measurement.Server.Actions;

	public partial class ScriptParser : IScriptParser
	{
		public ValidationMessages ParseActions(
			IParseState oParseState,
			IAction oParsingParent,
			IAction oParent,
			IFactory classFactory,
			IList actionList,
			IActionList actions)
		{
			ValidationMessages oValidationMessages = new ValidationMessages();

			foreach (var item in actionList)
			{
				// When there is a parsing parent, that parent decides how each item is parsed, so
				// nested containers can apply their own rules; at top level the parser's own
				// ParseItem is used.
				if (oParsingParent != null)
				{
					oValidationMessages.AddRange(oParsingParent.ParseItem(oParseState, oParsingParent, oParent, item, classFactory, actions));
				}
				else
				{
					oValidationMessages.AddRange(ParseItem(oParseState, oParsingParent, oParent, item, classFactory, actions));
				}
			}

			return oValidationMessages;
		}
		/// <summary>
		/// One logger shared by all parser instances.
		/// </summary>
		public static MeasurementLogging Logging
		{
			get { return m_oLogging; }
		}

		#region FIELDS

		private readonly static MeasurementLogging m_oLogging = new MeasurementLogging();
		#endregion
	}
}
