/*
 * An action whose run only writes a trace line and returns 0, showing nothing and leaving the run
 * state untouched.
 */
using System;
using System.Diagnostics;


namespace Garlario.At.Measurement.Server.Actions
{
    public class MessageBoxAction : Action, IAction
	{

        public MessageBoxAction()
        {
        }
        //---------------------------------
        public override int Run(IRunState oState)
        {
			Trace.WriteLine("MessageBox (Parameters)");
            return 0;
        }

    }
}
