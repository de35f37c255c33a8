using System;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Grid;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Luminescence ratio reading action.
	/// </summary>
	[CLSCompliant(false)]
	public interface ILuminescenceRatioReadingAction : IRatioReadingAction
	{
		/// <summary>
		/// Parse sub tag information.
		/// </summary>
		/// <param name="oParseState">The parse state.</param>
		/// <param name="oParsingParent">Parsing parent.</param>
		/// <param name="oParent">Parent.</param>
		/// <param name="classFactory">A class factory.</param>
		/// <param name="oScriptBase"><see cref="MeasurementReading"/> script base.</param>
		ValidationMessages Parse (IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementReading oScriptBase);

		/// <summary>
		/// Parse a label.
		/// </summary>
		/// <param name="readingLabel">Reading label.</param>
    /// <param name="label">Parsed label.</param>
		/// <returns>Validation messages, or null if no errors occurred.</returns>
    ValidationMessages ParseLabel(ReadingLabel readingLabel, out RatioReadingLabelBase label);

		/// <summary>
		/// Sends action parameters.
		/// </summary> 
		void SendParameters (IRunState oState);
	}
}
