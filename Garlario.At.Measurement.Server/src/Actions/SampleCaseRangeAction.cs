/*
 * Scopes child actions to a sample case range. Parsing builds the child action list from the
 * script node and turns exact MeasurementKinetic items into range-aware kinetic cycle actions. Run
 * stores the range in the run state before executing the children. Two properties classify the
 * range text as covering the whole sample case or a part of it, and PlateRangeAction reuses all of
 * this unchanged.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    #region using

    using System;
    using System.Diagnostics;

    using Garlario.At.Common;
    using Garlario.At.Measurement.Common;
    using Garlario.At.DocumentManagement;
    using Garlario.At.DocumentManagement.Reader;

    #endregion

    public class SampleCaseRangeAction : Action, ISubActionable
    {
        #region fields
        /// <summary>
        /// Child actions built during Parse and executed in order by Run.
        /// </summary>
        private ActionList m_Actions = new ActionList();
        #endregion

        #region  Conctructors

        public SampleCaseRangeAction()
        {
        }
        #endregion

        #region Propeties

        /// <summary>
        /// Typed view of the script node; the as-cast yields null for any node that is not a
        /// SampleCaseRange.
        /// </summary>
        private new SampleCaseRange ScriptBase
        {
            get { return base.ScriptBase as SampleCaseRange; }
        }

        public IActionList Actions
        {
            get { return m_Actions; }
        }

        #endregion

        public ValidationMessages Parse(IParseState oParseState,
                                        IAction oParsingParent,
                                        IAction oParent,
                                        IFactory classFactory,
                                        SampleCaseRange oScriptBase)
        {
            ValidationMessages oValidation = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            // The cast to object selects the override below, which adds child-action parsing,
            // instead of calling this overload again.
            oValidation.AddRange(this.Parse(oParseState, oParsingParent, oParent, (object)oScriptBase, classFactory));
            return oValidation;
        }

        #region publics
        // // // // // // // // // // // // // 
        // Action Node Methods
        // // // // // // // // // // // // // 

        /// <summary>
        /// Generic Parse for SampleCaseRangeActions like PlateRange and HotelGroupRange
        /// </summary>
        public override ValidationMessages Parse(IParseState oParseState,
                                                 IAction oParsingParent,
                                                 IAction oParent,
                                                 object oScriptBase,
                                                 IFactory classFactory)
        {
            ValidationMessages oValidation = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

            // This action is passed as both parsing parent and parent, so children, including
            // items routed through ParseItem, are parsed in this range's context.
            ValidationMessages oValidateSubActions = oParseState.ScriptParser.ParseActions(oParseState,
                                                                       this,
                                                                       this,
                                                                       classFactory,
                                                                       ScriptBase.Actions,
                                                                       m_Actions);
            oValidation.AddRange(oValidateSubActions);
            return oValidation;
        }


        /// <summary>
        /// Generic Parse for SampleCaseRange Actions
        /// </summary>
        public override ValidationMessages ParseItem(IParseState oParseState,
                                                     IAction oParsingParent,
                                                     IAction oParent,
                                                     object oAction,
                                                     IFactory classFactory,
                                                     IActionList actions)
        {
            ValidationMessages oValidation = new ValidationMessages();

            // The exact type test sends subclasses of MeasurementKinetic down the default path
            // below.
            if (oAction.GetType() == typeof(MeasurementKinetic))
            {
                // Created through the factory, parsed here with this range action as parsing
                // parent, then added to the list being built.
                object oNewAction = classFactory.NewInstance(typeof(RangeKineticCycleAction));
                RangeKineticCycleAction oKineticAction = oNewAction as RangeKineticCycleAction;

                // DANGER special handling, because sub action parse cannot be done during Preparse
                // when ( Ranges with defined positions has to be handled or ranges with HotelGrouptypes
                oValidation.AddRange(oKineticAction.Parse(oParseState, this, oParent , classFactory, oAction as MeasurementKinetic));  
                actions.Add(oKineticAction);
            }
            else
            {
                // Every other item type is handled by the base parsing.
                oValidation.AddRange(base.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions));
            }

            return oValidation;
        }
        

        public override int Run(IRunState oState)
        {
            // Set before the children run so that they can read the active range from the run
            // state; it is not reset afterwards.
            oState.ActiveSampleCaseRange = ScriptBase;

            Trace.WriteLine(string.Format("SampleCaseRange = {0}", ScriptBase.Range));
            m_Actions.Run(oState);
            return 0;
        }

        public virtual bool IsRangeOverFullSampleCase
        {
            get
            {
                // Если range не определен, то это должно быть воспринято как * (все позиции)
                return ScriptBase.Range.Length == 0 || (ScriptBase.Range.CompareTo("*") == 0);
            }
        }

        public virtual bool IsRangeOverPartOfSampleCase
        {
            get
            {
                // Counts the entries parsed from the range text; any entry makes this true.
                StringRange Range = new StringRange(ScriptBase.Range);
                return Range.Count > 0;
            }
        }
        #endregion
    }

    /// <summary>
    /// Plate range with no behaviour of its own; parsing and running come from
    /// SampleCaseRangeAction.
    /// </summary>
    public class PlateRangeAction : SampleCaseRangeAction
    {
        #region  Conctructors
        public PlateRangeAction()
        {
        }
        #endregion
    }
}
