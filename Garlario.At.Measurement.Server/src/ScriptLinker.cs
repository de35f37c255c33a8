/*
 * Links parsed actions: LinkActions calls each action's own LinkItem and merges their messages
 * into one collection, while LinkItem here returns an empty collection. One static
 * MeasurementLogging instance is shared by all linkers through Logging.
 */
using System;
using Garlario.At.Common;
using Garlario.At.Measurement.Server.Actions;

namespace Garlario.At.Measurement.Server
{
    public class ScriptLinker : IScriptLinker
    {
        #region Static Members
        private static MeasurementLogging m_oLogging = new MeasurementLogging();

        public static MeasurementLogging Logging
        {
            get
            {
                return m_oLogging;
            }
        }
        #endregion
        #region IScriptLinker Members

        public ValidationMessages LinkItem(IParseState oParseState, Garlario.At.Measurement.Server.Actions.Action oAction)
        {
            ValidationMessages oMessages = new ValidationMessages();

            return oMessages;
        }

        /// <summary>
        /// Links each action and gathers the messages of their LinkItem.
        /// </summary>
        public ValidationMessages LinkActions(IParseState oParseState, IActionList actions)
        {
            ValidationMessages oMessages = new ValidationMessages();
            // Messages are appended in the list's enumeration order, so each action's messages
            // stay grouped together.
            foreach (Actions.Action o in actions)
            {
                oMessages.AddRange(o.LinkItem(oParseState));
            }
            return oMessages;
        }

        #endregion
    }
}
