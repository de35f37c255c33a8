/*
 * Passes an external runtime state to every registered listener in list order, and the first
 * listener that returns false aborts the run with an exception carrying the state's return object.
 * The overload that also takes the run state then records that return object in the run variables
 * under keys built from the action ID.
 */
namespace Garlario.At.Measurement.Server.Actions
{
	using System.Collections.Generic;

    using Garlario.At.Common;
    using Garlario.At.Measurement;
    using Garlario.At.Measurement.Common;
    using Garlario.At.Measurement.Server.Actions;

	public class ExternalActionListeners : List<ExternalActionListener>
	{
		/// <summary>
		/// Send external state to all external action listeners
		/// </summary>
		/// <param name="state">
		/// External runtime state.
		/// </param>
		public void NotifyAll(IExternalRuntimeState state)
		{
			foreach(ExternalActionListener listener in this)
			{
				// Throwing here skips the remaining listeners.
				if (listener(state) == false)
                {
                    throw MeasurementException.ExternalActionAbort(state.ReturnObject);
                }
			}
		}

        /// <summary>
        /// Wrapper for custom action.
        /// </summary>
        /// <param name="oState">
        /// Runtime state.
        /// </param>
        /// <param name="state">
        /// External runtime state.
        /// </param>
        public bool NotifyAll(IRunState oState, IExternalRuntimeState state)
        {
            bool blContinue = true;

            foreach(ExternalActionListener listener in this)
            {
                if (listener(state) == false)
                {
                    throw MeasurementException.ExternalActionAbort(state.ReturnObject);
                }
            }

            // With a null return object, no run variable is written.
            if(state.ReturnObject != null)
            {
                string key = string.Format("CUSTOM.ACTION.RETURNOBJECT.{0}", state.ActionID);
                string resultkey = string.Format("CUSTOM.ACTION.RESULT.{0}", state.ActionID);
                oState.RunVariables.Set(key, state.ReturnObject);
                // Example: ActionID 7 with an empty-string return object stores "" under
                // CUSTOM.ACTION.RETURNOBJECT.7 and true under CUSTOM.ACTION.RESULT.7.
                if(state.ReturnObject.ToString().Length > 0)
                {
                    oState.RunVariables.Set(resultkey, state.ReturnObject);
                }
                else
                {
                    oState.RunVariables.Set(resultkey, blContinue);
                }
            }
            // No listener aborted, because an abort throws above.
            return blContinue;
        }
	}
}
