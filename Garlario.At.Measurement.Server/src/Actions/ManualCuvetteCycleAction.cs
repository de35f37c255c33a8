/*
 * Runs a cuvette loop whose body is a list of child actions. The loop repeats either under the
 * base class's counting or under while and do-while expressions from the script. Parse must run
 * first: it stores the script's Number as the loop limit and parses the child actions into
 * m_Actions. Run pushes the action onto the run state's cycle stack, sends start, per-pass and end
 * activity notifications through McsManager, and drives the loop through First and Next. First and
 * Next fall back to the base class only when no expression is set.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Measurement.Server;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.Common;

namespace Garlario.At.Measurement.Server.Actions
{
    public class ManualCuvetteCycleAction : CycleAction, ISubActionable
    {

        //-----------------------------
        public ManualCuvetteCycleAction()
        {
        }


        //-----------------------------

        private MeasurementCuvetteManualCycle ScriptBase
        {
            get
            {
                // The as cast yields null when the stored script is of another type, and First,
                // Next and Run dereference the result without checking.
                return base.ScriptBase as MeasurementCuvetteManualCycle;
            }
        }

        //-----------------------------
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent,
            IFactory classFactory, MeasurementCuvetteManualCycle oScriptBase)
        {
            ValidationMessages vm = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            this.m_iMaxLoops = oScriptBase.Number;

            // Children are parsed with this action as both parsing parent and parent, and their
            // messages are appended to those from base.Parse.
            vm.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, oScriptBase.Actions, this.m_Actions));
            return (vm);
        }

        //-----------------------------
        public bool First(IRunState oState)
        {
            bool bRes; // for compiler
            bool bSpecialCaseWhileOnly = false;
            // With a while expression, that condition alone decides whether the first pass
            // happens, and base.First() is never called; a do-while expression is not checked
            // here.
            if (this.ScriptBase.WhileExpression != null && this.ScriptBase.WhileExpression.Length > 0)
            {
                bRes = ConditionAction.CheckCondition(oState, this.ScriptBase.WhileExpression);
                bSpecialCaseWhileOnly = true;
            }
            else
            {
                bRes = true;
            }

            if (bSpecialCaseWhileOnly)
            {
                return bRes;
            }
            else
            {
                // all normal cases
                return base.First();
            }

        }

        //-----------------------------
        public bool Next(IRunState oState)
        {
            bool bResWhile;
            bool bResDoWhile;
            bool bSpecialCases = false;

            // check both loop conditions
            if (this.ScriptBase.WhileExpression != null && this.ScriptBase.WhileExpression.Length > 0)
            {
                bResWhile = ConditionAction.CheckCondition(oState, this.ScriptBase.WhileExpression);
                bSpecialCases = true;
            }
            else
            {
                bResWhile = true;   // no while condition is same as true
            }
            if (this.ScriptBase.DowhileExpression != null && this.ScriptBase.DowhileExpression.Length > 0)
            {
                bResDoWhile = ConditionAction.CheckCondition(oState, this.ScriptBase.DowhileExpression);
                bSpecialCases = true;
            }
            else
            {
                bResDoWhile = true;  // no dowhile condition is same as true
            }

            // When either expression is set, the loop count no longer applies: both conditions are
            // evaluated and must be true, e.g. while true and do-while false gives false and the
            // loop ends.
            if (bSpecialCases)
            {
                if (bResWhile)
                    return bResDoWhile;
                else
                    return false;
            }
            else
            {
                // all normal cases
                return base.Next();
            }

        }

        //-----------------------------------
        public override int Run(IRunState oState)
        {
            // Popped again after the end notification, so the cycle stack is back to its previous
            // depth once Run returns.
            oState.Cycles.Push(this);  // Cycle action is like a subscript and must be like a new branch

            // Tell UI Model that cuvette loop starts
            ActivityNotification notification = new ActivityNotification(oState.RunGuid);
            notification.ID = this.ScriptBase.ID;
            notification.TimeStamp = DateTime.Now;
            // Reports CurrentLoop plus one, so a CurrentLoop of 0 is sent as 1.
            notification.ActivityDictionary.Add("Cuvette_Start", this.CurrentLoop + 1);
            McsManager.GetMcs().SendMessage(notification);

            // First decides the first pass; Next is evaluated after each pass to decide whether
            // another one follows.
            for (bool cont = First(oState) ; cont; cont = Next(oState))
            {
                // Tell UI Model that cuvette loop
                notification = new ActivityNotification(oState.RunGuid);
                notification.ID = this.ScriptBase.ID;
                notification.TimeStamp = DateTime.Now;
                notification.ActivityDictionary.Add("Cuvette_Run", this.CurrentLoop + 1);
                McsManager.GetMcs().SendMessage(notification);


                // The trace line uses CurrentLoop without the plus one used in the notifications.
                string s = string.Format("Manual Cuvette Loop Action {0}", this.CurrentLoop);
                System.Diagnostics.Trace.WriteLine(s);
                // Children run in parse order, and their return codes are ignored.
                foreach (Action a in this.Actions)
                {
                    a.Run(oState);
                }
            }

            // Tell UI Model that cuvette loop finished
            notification = new ActivityNotification(oState.RunGuid);
            // The end notification is also sent when First returned false and the body never ran.
            notification.ID = this.ScriptBase.ID;
            notification.TimeStamp = DateTime.Now;
            notification.ActivityDictionary.Add("Cuvette_End", this.CurrentLoop + 1);
            McsManager.GetMcs().SendMessage(notification);

            oState.Cycles.Pop();
            return 0;
        }

    }

}
