using System;
using System.Collections;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// Base of every action a script item is parsed into. Parse keeps the script item and the
    /// parent; link, validate and run do nothing here but hand on to the script linker / validator
    /// and the sub actions.
    /// </summary>
    public abstract class Action : IAction
    {
        private static readonly MeasurementLogging m_oLogging = new MeasurementLogging();

        protected object m_oScriptBase;
        private IAction m_oParent;
        private readonly ActionRunDataDictionary m_oActionRunData = new ActionRunDataDictionary();

        public Action()
        {
        }

        /// <summary>
        /// ID of the script item, 0 before parsing.
        /// </summary>
        public int ID
        {
            get
            {
                Base oBase = ScriptBase;
                return oBase != null ? oBase.ID : 0;
            }
        }

        public IAction Parent
        {
            get { return m_oParent; }
        }

        public Base ScriptBase
        {
            get { return m_oScriptBase as Base; }
            set { m_oScriptBase = value; }
        }

        public ActionRunDataDictionary ActionRunData
        {
            get { return m_oActionRunData; }
        }

        public MeasurementLogging Logging
        {
            get { return m_oLogging; }
        }

        /// <summary>
        /// Keeps the script item and the parent. Called more than once for one action by the typed
        /// Parse methods of the subclasses, so it only assigns.
        /// </summary>
        public virtual ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, object oScriptBase, IFactory classFactory)
        {
            m_oScriptBase = oScriptBase;
            m_oParent = oParent;
            return new ValidationMessages();
        }

        /// <summary>
        /// Parse of a container item: its children are parsed by the same parsing parent into
        /// the sub actions of this action, which becomes their parent.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, object oScriptBase, IList children, IFactory classFactory)
        {
            ValidationMessages oMessages = Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            ISubActionable oSub = this as ISubActionable;
            if (oSub != null && children != null)
            {
                oMessages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, oParsingParent, this, classFactory, children, oSub.Actions));
            }
            return oMessages;
        }

        /// <summary>
        /// Items an action does not handle itself are parsed by the script parser.
        /// </summary>
        public virtual ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, Object oAction, IFactory classFactory, IActionList actions)
        {
            return oParseState.ScriptParser.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions);
        }

        public virtual ValidationMessages LinkItem(IParseState oParseState)
        {
            ValidationMessages oMessages = oParseState.ScriptLinker.LinkItem(oParseState, this);
            ISubActionable oSub = this as ISubActionable;
            if (oSub != null)
            {
                oMessages.AddRange(oSub.Actions.Link(oParseState));
            }
            return oMessages;
        }

        public virtual ValidationMessages ValidateItem(IValidateState oValidateState)
        {
            ValidationMessages oMessages = oValidateState.ScriptValidator.ValidateItem(oValidateState, this);
            ISubActionable oSub = this as ISubActionable;
            if (oSub != null)
            {
                oMessages.AddRange(oSub.Actions.Validate(oValidateState));
            }
            return oMessages;
        }

        public virtual int Run(IRunState oRunState)
        {
            return 0;
        }

        /// <summary>
        /// Writes this action and its sub actions to the debug log, indented by depth.
        /// </summary>
        public virtual void TraceChildren(int iDepth)
        {
            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug(new string(' ', iDepth * 2) + GetType().Name + " ID=" + ID);
            }
            ISubActionable oSub = this as ISubActionable;
            if (oSub != null)
            {
                foreach (Action oAction in oSub.Actions)
                {
                    oAction.TraceChildren(iDepth + 1);
                }
            }
        }

        /// <summary>
        /// First ancestor of the given type (or derived from it), null if none.
        /// </summary>
        public Action SearchParentType(Type parentType)
        {
            for (IAction oParent = m_oParent; oParent != null; oParent = oParent.Parent)
            {
                if (parentType.IsAssignableFrom(oParent.GetType()))
                {
                    return oParent as Action;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Measurement actions (absorbance, fluorescence, luminescence).
    /// </summary>
    public interface IMeasurementAction : IAction, ISubActionable
    {
    }
}
