using System;
using System.Collections.Generic;
using System.Diagnostics;

using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Common;


namespace Garlario.At.Measurement.Server.Actions
{
  /// <summary>
  /// Sub action running its contained actions in a single manual plate cycle
  /// </summary>
  public class ManualPlateCycleAction : CycleAction, IManualPlateCycleAction
  {
    /// <summary>
    /// Standard constructor for <see cref="T:Garlario.At.Measurement.Server.Actions.ManualPlateCycleAction"/> object.
    /// </summary>
    /// <remarks>
    /// Internally the class calls the constructor of the <see cref="T:Garlario.At.Measurement.Server.Actions.CycleAction"/> base class.
    /// </remarks>
    public ManualPlateCycleAction()
      : base()
      {
      }


    /// <summary>
    /// Access to the script data stored by now in the base object.
    /// </summary>
    /// <value>
    /// <see cref="P:Garlario.At.Measurement.Server.Actions.ManualPlateCycleAction.ScriptBase"/> returns the script object converted to the expected script type.
    /// </value>
    /// <remarks>
    /// For an object of ManualPlateCycleAction this script type is an instance of the <see cref="T:Garlario.At.DocumentManagement.Reader.MeasurementManualCycle"/> class.
    /// This class instance is the result of a full parse processing by the Measurement Server.
    /// </remarks>
    private MeasurementManualCycle ScriptBase
      {
        get { return base.ScriptBase as MeasurementManualCycle; }
      }


    /// <summary>
    /// Parse the <see cref="T:Garlario.At.Measurement.Server.Actions.ManualPlateCycleAction"/> objects data to a combined
    /// Based on the information in a <see cref="MeasurementManualCycle"/> and
    /// the <see cref="IParseState"/> object of the <see cref="Parser"/> the parsing mode of the
    /// object the currently following object contained.
    /// </summary>
    /// <param name="oParseState">
    /// <see cref="ParseState"/> object used to query the total parsing information.
    /// </param>
    /// <param name="oParsingParent">
    /// IAction object refering to the parent item, which calls this Parse function.
    /// </param>
    /// <param name="oParent">
    /// IAction object refering to the immediate elder of the current object.
    /// </param>
    /// <param name="classFactory">
    /// Class factory for getting easy construction of different subclasses, which might be
    /// used as replacement objects.
    /// </param>
    /// <param name="oScriptBase">
    /// The complete base script data which is input for the ManualPlateCycleAction.
    /// </param>
    /// <returns>
    /// Returns an instance of a ValidationMessages object.
    /// </returns>
    /// <remarks>
    /// The Parsing mechanism should lead to a full data fill of the current ManualPlateCycleAction object.
    /// The other important outcomes are the diagnostic messages. These might cause different actions, e.g.
    /// for validation purposes of a workflow or as an input to a graphical user interface.
    /// </remarks>
    public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementManualCycle oScriptBase)
      {
        ValidationMessages oMessages;
        oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
        oMessages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, oScriptBase.Actions, m_Actions));
        return oMessages;
      }


    /// <summary>
    /// Parse the <see cref="T:Garlario.At.Measurement.Server.Actions.ManualPlateCycleAction"/> objects data to a combined
    /// Based on the information in a <see cref="MeasurementManualCycle"/> and
    /// the <see cref="IParseState"/> object of the <see cref="Parser"/> the parsing mode of the
    /// object the currently following object contained.
    /// </summary>
    /// <param name="oParseState">
    /// <see cref="ParseState"/> object used to query the total parsing information.
    /// </param>
    /// <param name="oParent">
    /// IAction object refering to the immediate elder of the current object.
    /// </param>
    /// <param name="oParsingParent">
    /// IAction object refering to the parent item, which calls this Parse function.
    /// </param>
    /// <param name="classFactory">
    /// Class factory for getting easy construction of different subclasses, which might be
    /// used as replacement objects.
    /// </param>
    /// <param name="oScriptBase">
    /// The complete base script data which is input for the ManualPlateCycleAction.
    /// </param>
    /// <returns>
    /// Returns an instance of a ValidationMessages object.
    /// </returns>
    /// <remarks>
    /// The Parsing mechanism should lead to a full data fill of the current ManualPlateCycleAction object.
    /// The other important outcomes are the diagnostic messages. These might cause different actions, e.g.
    /// for validation purposes of a workflow or as an input to a graphical user interface.
    /// </remarks>
    public override ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, object oScriptBase, IFactory classFactory)
      {
        ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
        oMessages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, ScriptBase.Actions, m_Actions));
        return oMessages;
      }
    /// <summary>
    /// Max. loops to handle:<BR />
    /// always 1 for manual plate movement cycle
    /// </summary>
    public int MaxLoops
      {
        get
          {
            return 1;
          }
      }
    /// <summary>
    /// Current loop:<BR />
    /// always 0 for manual plate movement cycle
    /// </summary>
    public int CurrentLoop
      {
        get
          {
            return (0);
          }
      }
    /// <summary>
    /// Use as preparation for loop:<BR />
    /// always true for manual plate movement cycle
    /// </summary>
    public bool First()
    {
      return (true);
    }
    /// <summary>
    /// Use as check for end of loop processing:<BR />
    /// always false for manual plate movement cycle
    /// </summary>
    public bool Next()
    {
      return (false);
    }
    /// <summary>
    /// Run the plate movement cylce of a measurement proceudre
    /// </summary>
    /// <param name="oState">
    /// Run state of the script processing
    /// </param>
    public override int Run(IRunState oState)
    {
      int     iLoop = 0;

      for (bool bLooping = First(); bLooping; bLooping = Next())
      {
        string sInfo = string.Format("Manual Plate Loop Action {0}", iLoop);
        Trace.WriteLine(sInfo);

        foreach (Action oAction in Actions)
          {
            oAction.Run(oState);
          }
      }
      return 0;
    }
  }
}
