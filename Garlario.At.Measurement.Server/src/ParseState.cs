/*
 * Carries the state shared while a script is parsed. It holds a GUID that identifies the parse,
 * plus the reader, stacker, script parser and script linker set by the caller. Actions reach
 * ScriptParser through it to parse their children, so ScriptParser must be assigned before parsing
 * starts.
 */
using System;
using Garlario.At.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Measurement.Server;

namespace Garlario.At.Measurement.Server
{
    public class ParseState : IParseState
    {
        #region Attributes
        /// <summary>
        /// The default constructor overwrites this initializer with another new GUID, and the GUID
        /// constructor replaces it with the value it is given.
        /// </summary>
        private Guid m_ParseGuid = Guid.NewGuid();
        private IReader m_Reader;
        private IStacker m_Stacker;
        
        private IScriptParser m_ScriptParser;
        private IScriptLinker m_ScriptLinker;
        
        #endregion
        #region Constructors
        public ParseState()
        {
            m_ParseGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Lets a caller reuse a known GUID, for example to tie a parse to an existing run.
        /// </summary>
        public ParseState(Guid parseGuid)
        {
            m_ParseGuid = parseGuid;
        }

        #endregion

        #region Properties
        public Guid ParseGuid
        {
            get
            {
                return m_ParseGuid;
            }
        }

        /// <summary>
        /// Reading this getter changes state: each read replaces ParseGuid with a fresh GUID and
        /// returns it.
        /// </summary>
        protected Guid NewParseGuid
        {
            get
            {
                m_ParseGuid = Guid.NewGuid();
                return m_ParseGuid;
            }
        }

        public IReader Reader
        {
            get
            {
                return m_Reader;
            }
            set
            {
                m_Reader = value;
            }
        }

        public IStacker Stacker
        {
            get
            {
                return m_Stacker;
            }
            set
            {
                m_Stacker = value;
            }
        }
        
        public IScriptParser ScriptParser
        {
            get
            {
                return m_ScriptParser;
            }
            set
            {
                m_ScriptParser = value;
            }
        }
        
        public IScriptLinker ScriptLinker
        {
            get
            {
                return m_ScriptLinker;
            }
            set
            {
                m_ScriptLinker = value;
            }
        }
        

        
        #endregion
    }
}
