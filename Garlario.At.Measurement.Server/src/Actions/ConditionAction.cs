#region Usings

using System;
using System.Globalization;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Common;
using Garlario.At.Common;

#endregion

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// An action for executing conditions.
	/// </summary>
	class ConditionAction : Action, IAction, ISubActionable
	{
		/// <summary>
		/// Member.
		/// </summary>
		protected ActionList m_Actions = new ActionList();


		#region constructor
		
		/// <summary>
		/// Constructs a <see cref="ConditionAction"/>.
		/// </summary>
		public ConditionAction()
		{
		}

		#endregion


		/// <summary>
		/// Returns the script base as <see cref="Condition"/>.
		/// </summary>
		private new DocumentManagement.Condition ScriptBase
		{
			// Null when the script base is not a Condition, in which case Expression and Run throw
			// NullReferenceException.
			get { return base.ScriptBase as DocumentManagement.Condition; }
		}


		/// <summary>
		/// Returns the condition.
		/// </summary>
		public string Expression
		{
			get { return ScriptBase.Expression; }
		}


		/// <summary>
		/// Parses a condition.
		/// </summary>
		/// <param name="oParseState">The <c>IParseState</c> parse state.</param>
		/// <param name="oParsingParent">The parsing parent.</param>
		/// <param name="oParent">The parent.</param>
		/// <param name="classFactory">The class factory.</param>
		/// <param name="oScriptBase">The script base.</param>
		/// <returns>The validation messages.</returns>
		public new ValidationMessages Parse(
			IParseState oParseState, IAction oParsingParent, IAction oParent,
			IFactory classFactory,
			DocumentManagement.Condition oScriptBase)
		{
			// Hands the condition's own Actions to the base parse, which is how the nested steps
			// reach m_Actions.
			ValidationMessages oValidationMessages = base.Parse(oParseState, oParsingParent,
				oParent, oScriptBase, oScriptBase.Actions, classFactory);

			return oValidationMessages;
		}


        /// <summary>
        /// Splits on spaces and operator text and keeps only the first two pieces, then applies the
        /// operator found in the expression: "Mode != Fast" yields {"Mode","Fast"} and is true when
        /// Mode differs from "Fast". An expression with fewer than two pieces throws IndexOutOfRangeException.
        /// </summary>
        public static bool CheckCondition(IRunState oState, string sExpression)
        {
            // Check the condition.

            string[] sCondition = sExpression.Split(
                new string[] { " ", "=", "==", "!=", "<>", ">=", "<=", ">", "<" }, StringSplitOptions.RemoveEmptyEntries);

            // The first parameter must be in the run variables.
            object oValue = oState.RunVariables.Get(sCondition[0]);
            // A variable that is absent from the run variables, or stored as null, is treated as
            // an error rather than as a false condition.
            if (oValue == null)
            {
                throw MeasurementException.UnknownVariable(sCondition[0]);
            }
            // The second parameter must be a constant.

            // Compare the parameters.
            string sLeft = Convert.ToString(oValue, CultureInfo.InvariantCulture);
            switch (FindOperator(sExpression))
            {
                case "!=":
                case "<>": return oValue.ToString() != sCondition[1];
                case ">=": return CompareValues(sLeft, sCondition[1]) >= 0;
                case "<=": return CompareValues(sLeft, sCondition[1]) <= 0;
                case ">": return CompareValues(sLeft, sCondition[1]) > 0;
                case "<": return CompareValues(sLeft, sCondition[1]) < 0;
                default: return oValue.ToString() == sCondition[1];
            }

        }


        /// <summary>
        /// Returns the first operator contained in the expression, longest operators first.
        /// </summary>
        private static string FindOperator(string sExpression)
        {
            foreach (string sOperator in new string[] { "==", "!=", "<>", ">=", "<=", "=", ">", "<" })
            {
                if (sExpression.Contains(sOperator))
                {
                    return sOperator;
                }
            }
            return "=";
        }


        /// <summary>
        /// Compares two values numerically when both are numbers, otherwise ordinally as text.
        /// </summary>
        private static int CompareValues(string sLeft, string sRight)
        {
            double dLeft, dRight;
            if (double.TryParse(sLeft, NumberStyles.Float, CultureInfo.InvariantCulture, out dLeft)
                && double.TryParse(sRight, NumberStyles.Float, CultureInfo.InvariantCulture, out dRight))
            {
                return dLeft.CompareTo(dRight);
            }
            return string.CompareOrdinal(sLeft, sRight);
        }


		/// <summary>
		/// Checks the condition.
		/// </summary>
		/// <param name="oState">The <c>IRunState</c> run state.</param>
		/// <returns>True, if the condition is true, otherwise false.</returns>
		private bool CheckCondition(IRunState oState)
		{
            return CheckCondition(oState, ScriptBase.Expression);
		}


		/// <summary>
		/// Runs the action.
		/// </summary>
		/// <remarks>
		/// This overload is called by the interpretation implementation of the measurement server.
		/// The run overload with the IConditionable is called if a manager interprets the actions for
		/// its special implementation (e.g. KInetic).
		/// </remarks>
		/// <param name="oState">The <c>IRunState</c> state information.</param>
		/// <returns>The return code.</returns>
		public override int Run(IRunState oState)
		{
			// A false condition skips the nested actions, and the return code is 0 either way.
			if (CheckCondition(oState))
			{
				// The return codes of the nested actions are not passed on.
				m_Actions.Run(oState);
			}
			return 0;
		}


		/// <summary>
		/// Runs the action.
		/// </summary>
		/// <param name="oState">The <c>IRunState</c> state information.</param>
		/// <param name="conditionProc">The <c>IConditionable</c> condition processor.</param>
		/// <returns>The return code.</returns>
		public int Run(IRunState oState, IConditionable conditionProc)
		{
			if (CheckCondition(oState))
			{
				// The processor decides how the nested actions run; this method only gates them on
				// the condition.
				conditionProc.RunCondition(oState, this.Actions);
			}
			return 0;
		}


		/// <summary>
		/// Returns the actions.
		/// </summary>
		public IActionList Actions
		{
			get { return m_Actions; }
		}
	}
}
