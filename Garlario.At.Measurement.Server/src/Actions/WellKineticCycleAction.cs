using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;


namespace Garlario.At.Measurement.Server.Actions
{
  /// <remarks>
  /// Provide a container for multiple actions.
  /// Container will be exexuted until stop or stop is condition set.
  /// Special strategy for kinetic
  /// </remarks>
  public class WellKineticCycleAction : CycleAction
  {
    private DateTime   m_firstLoopTime;

    public WellKineticCycleAction()
      : base()
      {
      }


    /// <summary>
    /// Hides the base property with the kinetic script type. It is null if the base script is of
    /// any other type.
    /// </summary>
    private new MeasurementWellKinetic ScriptBase
      {
        get { return base.ScriptBase as MeasurementWellKinetic; }
      }


    /// <summary>
    /// Forces scan direction "UP" on every ratio reading action at any nesting depth. The
    /// sub-actions of a ratio reading action itself are not visited.
    /// </summary>
    private ValidationMessages LinkWellKineticItemRecursively(IActionList actionList)
      {
        var oMessages = new ValidationMessages();
        foreach (Action oAction in actionList)
          {
            var oSubActionable = oAction as ISubActionable;
            if (Tools.IsInheritedFrom(oAction.GetType(), typeof(RatioReadingActionBase)))
              {
                RatioReadingActionBase pAction = oAction as RatioReadingActionBase;
                pAction.ScanDirection = "UP";
              }
            else if (oSubActionable != null)
              {
                oMessages.AddRange(LinkWellKineticItemRecursively(oSubActionable.Actions));
              }
          }
        return oMessages;
      }


    /// <summary>
    /// Parse the parameters of the action, which will be adopted from the job file.
    /// Central task for a WellKinetic action constructed out of it's corresponding script data container.
    /// </summary>
    /// <param name="oParseState">
    /// Parse State
    /// </param>
    /// <param name="oParsingParent">
    /// Parsing Parent
    /// </param>
    /// <param name="oParent">
    /// Elder
    /// </param>
    /// <param name="classFactory">
    /// Factory for constructing directly instaces of MCS classes
    /// </param>
    /// <param name="oScriptBase">
    /// Script
    /// </param>
    /// <returns>
    /// Validation Messages
    /// </returns>
    public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementWellKinetic oScriptBase)
      {
        ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, oScriptBase.Actions, classFactory);

        // These loop limits are taken after base parsing, from the kinetic script.
        m_iMaxLoops = oScriptBase.NrOfLoops;
        m_oDuration = oScriptBase.Duration;
        m_bUseDuration = oScriptBase.UseDuration;

        return oMessages;
      }


    public override ValidationMessages LinkItem(IParseState oParseState)
      {
        var oMessages = new ValidationMessages();

        oMessages.AddRange(LinkWellKineticItemRecursively(Actions));

        return oMessages;
      }
    /// <summary>
    /// Run the repetitive category part of a measurement proceudre
    /// </summary>
    /// <param name="oState">
    /// Run state of the script processing
    /// </param>
    public int Run(IRunState oState, GridPathItem item, IWellKineticable wellKineticProc, IActionList actionList)
      {
        // prepare timer
        m_oEndTime = DateTime.Now.Add(m_oDuration);

        // The cycle stays on the run state's cycle stack while its loop runs, and is popped again
        // just before Run returns.
        oState.Cycles.Push(this);

        ActionRunData.Clear();
        // MinValue marks that no cycle has started yet.
        m_firstLoopTime = DateTime.MinValue;

        // prepare measurement
        oState.RunTickers.SetTicker(ID, "KINETIC.PREPARE", RunTickerBase.TickCount);
        wellKineticProc.PrepareWellKinetic(oState, actionList);

        for (bool b = First(); b; b = Next())
          {
            ActivityNotification oCurrent = new ActivityNotification(oState.RunGuid);
            oCurrent.ID = ScriptBase.ID;
            oCurrent.TimeStamp = DateTime.Now;
            // The cycle number sent is one above CurrentLoop, so 0 is sent as 1.
            oCurrent.ActivityDictionary.Add("Cycle_Start", CurrentLoop + 1);

            ITemperature oTemperature = oState.Reader.Temperature;

            if (oTemperature != null)
              {
                oCurrent.ActivityDictionary.Add("Temperature", oTemperature.GetTemperatureCurrent("PLATE"));
              }

            McsManager.GetMcs().SendMessage(oCurrent);

            // Prepare all Measurementcommands for this cycle
            wellKineticProc.PrepareWellKineticCycle(CurrentLoop, item, oState, actionList);
            if (IsFirstLoop)
              {
                // The reference time is set only once. Every later cycle passes that same
                // first-cycle start time to IntervalWait, not the start of the previous cycle.
                if (m_firstLoopTime == DateTime.MinValue)
                  {
                    m_firstLoopTime = DateTime.Now;
                  }
              }
            else
              {
                // A zero or negative interval skips the wait, so cycles follow each other without
                // delay.
                if (ScriptBase.TimeSpan.Ticks > 0)
                  {
                    IntervalWait(ScriptBase.ID, oState, m_firstLoopTime, ScriptBase.TimeSpan, ScriptBase.MaxDeviation);
                  }
              }

            oState.RunTickers.SetTicker(ID, "KINETIC.PREPARE.CYCLE", RunTickerBase.TickCount);
            Logging.Info("Run Kinetic cycle " + CurrentLoop);

            oState.RunTickers.SetTicker(ID, "KINETIC.RUN.CYCLE", RunTickerBase.TickCount);
            // Actually run all measurement commands for this cycle
            wellKineticProc.RunWellKineticCycle(CurrentLoop, item, oState, actionList);

            oState.RunTickers.SetTicker(ID, "KINETIC.TERMINATE.CYCLE", RunTickerBase.TickCount);
            wellKineticProc.TerminateWellKineticCycle(CurrentLoop, item, oState, actionList);
          }

        oState.RunTickers.SetTicker(ID, "KINETIC.TERMINATE", RunTickerBase.TickCount);
        wellKineticProc.TerminateWellKinetic(oState, actionList);

        // Run data is cleared both before and after the loop, so no entries leak into the next
        // kinetic run.
        ActionRunData.Clear();

        oState.Cycles.Pop();

        return 0;
      }
  }
}
