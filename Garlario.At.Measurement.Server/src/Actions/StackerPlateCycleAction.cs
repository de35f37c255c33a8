/*
 * Runs its child plate actions once, as a single-pass stacker cycle. Parsing builds the child list
 * from the stacker cycle node into the action list inherited from CycleAction. The loop members
 * are fixed to a single loop, so the for loop in Run executes its body once.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    #region using

    using System;
    using System.Diagnostics;

    using Garlario.At.Common;
    using Garlario.At.Measurement.Common;
    using Garlario.At.DocumentManagement.Reader;
    using Garlario.At.Instrument.Server;
    using Garlario.At.Common.Results;

    #endregion

    public class StackerPlateCycleAction : CycleAction, ISubActionable
    {
        #region  Conctructors
        public StackerPlateCycleAction()
        {
        }
        #endregion

        #region Propeties
        /// <summary>
        /// Typed view of the script node; null when the node is not a MeasurementStackerCycle.
        /// </summary>
        private new MeasurementStackerCycle ScriptBase
        {
            get { return base.ScriptBase as MeasurementStackerCycle; }
        }
        #endregion

        public ValidationMessages Parse(IParseState oParseState,
                                        IAction oParsingParent,
                                        IAction oParent,
                                        IFactory classFactory,
                                        MeasurementStackerCycle oScriptBase)
        {
            ValidationMessages oValidation = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            // The cast to object selects the override below rather than recursing into this
            // overload.
            oValidation.AddRange(this.Parse(oParseState, oParsingParent, oParent, (object)oScriptBase, classFactory));

            return oValidation;
        }

        public override ValidationMessages Parse(IParseState oParseState,
                                                 IAction oParsingParent,
                                                 IAction oParent,
                                                 object oScriptBase,
                                                 IFactory classFactory)
        {
            ValidationMessages oValidation = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

            // Children are parsed with the caller's parsing parent and this action as parent, into
            // the m_Actions list inherited from CycleAction.
            oValidation.AddRange(oParseState.ScriptParser.ParseActions(oParseState,
                                                                    oParsingParent,
                                                                    this,
                                                                    classFactory,
                                                                    this.ScriptBase.Actions,
                                                                    m_Actions));
            return oValidation;
        }
        #region publics
        // // // // // // // // // // // // // 
        // Action Node Methods
        // // // // // // // // // // // // // 

        public int MaxLoops
        {
            // These loop members are declared without override, so they hide CycleAction's virtual
            // members, and callers holding a CycleAction reference reach the base versions.
            get { return 1; }
        }

        public int CurrentLoop
        {
            get { return 0; }
        }

        public bool First()
        {
            return true;
        }

        public bool Next()
        {
            return false;
        }

        public override int Run(IRunState oState)
        {
            int iLoop = 0;

            // First returns true and Next returns false, so the body runs once; iLoop never
            // changes, so the trace always reads loop 0.
            for (bool goNext = First(); goNext; goNext = Next())
            {
                string sLog = string.Format("Stacker Loop Action {0}", iLoop);
                Trace.WriteLine(sLog);

                // The foreach casts each child to PlateAction. Unlike CycleAction's Run, nothing
                // is pushed onto oState.Cycles.
                foreach (PlateAction oAction in m_Actions)
                {
                    oAction.Run(oState);
                }
            }

            return 0;
        }
        #endregion
    }


}
