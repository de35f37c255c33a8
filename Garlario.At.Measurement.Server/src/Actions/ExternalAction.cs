/*
 * Runs a custom script action by first sending an activity notification with the action's
 * description to the MCS. Then, if external action listeners are registered, it fills the shared
 * external runtime state with the current action, well, reader, stacker and cycle info and
 * notifies them all. Parse only forwards to the base parse.
 */
using System;

using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Common.Results;


namespace Garlario.At.Measurement.Server.Actions
{
  /// <summary>
  /// Sub action for a custom script action, reported to external action listeners
  /// </summary>
  public class ExternalAction : Action, IAction
  {
    public ExternalAction()
      : base()
      {
      }


    /// <summary>
    /// The cast yields null for any other script type, and Run reads ID and Description from it, so
    /// the script must be a CustomAction.
    /// </summary>
    private new CustomAction ScriptBase
    {
      get { return base.ScriptBase as CustomAction; }
    }


    public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, CustomAction oScriptBase)
      {
        ValidationMessages oMessages;

        // The base overload takes the script before the factory, so the arguments swap order here.
        oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
        return oMessages;
      }


    /// <summary>
    /// Run the action item
    /// </summary>
    /// <param name="oState">
    /// Run State
    /// </param>
    public override int Run(IRunState oState)
      {
        System.Diagnostics.Trace.WriteLine("Run External Action (ID=" + ScriptBase.ID + ") : " + ScriptBase.Description);

        ActivityNotification oCurrent = new ActivityNotification(oState.RunGuid);
        oCurrent.ID = ScriptBase.ID;
        oCurrent.TimeStamp = DateTime.Now;
        oCurrent.ActivityDictionary.Add("Custom Action", ScriptBase.Description);

        McsManager.GetMcs().SendMessage(oCurrent);

        // Without listeners, only the MCS notification above is sent.
        if ((oState.ExtActionListeners != null) && (oState.ExtActionListeners.Count > 0))
          {
            // The cast assumes ExternalState holds an ExternalRuntimeState; its fields are
            // overwritten on every run before listeners read them.
            ExternalRuntimeState ext = (ExternalRuntimeState)oState.ExternalState;
            ext.Action = ScriptBase;
            ext.ActiveWellName = oState.ActiveWellName;
            ext.Reader = oState.Reader;
            ext.Stacker = oState.Stacker;
            ext.CyclesInfo = oState.Cycles.ToString();
            oState.ExtActionListeners.NotifyAll(oState, ext);
          }

        return 0;
      }
  }
}
