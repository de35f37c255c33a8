/*
 * Parses a Loop script element through the base cycle action's parsing of its child actions, then
 * stores the element's loop count as the loop maximum.
 */
using Garlario.At.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;

namespace Garlario.At.Measurement.Server.Actions
{
    public class LoopAction : CycleAction
    {
        public LoopAction()
        {
        }

        /// <summary>
        /// Hides the base property; null when the base script element is not a Loop.
        /// </summary>
        private DocumentManagement.Loop ScriptBase
        {
            get { return base.ScriptBase as DocumentManagement.Loop; }
        }

        public virtual ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, DocumentManagement.Loop oScriptBase)
        {
            var oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, oScriptBase.Actions, classFactory);
            m_iMaxLoops = oScriptBase.NrOfLoops;
            return oMessages;
        }
    }
}
