using System;

using Garlario.At.Measurement.Server;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// A ValidateState represents the state of the running script regarding validation
    /// </summary>
    public class ValidateState : IValidateState
    {
        /// <summary>
        /// A unique ID for each validate session
        /// </summary>
        private Guid m_ValidateGuid = Guid.NewGuid();
        /// <summary>
        /// Validation runs at Medium level unless a caller sets another level.
        /// </summary>
        private ValidationLevel m_ValidationLevel = ValidationLevel.Medium;
        private Garlario.At.Instrument.Common.Reader.IReader m_Reader = null;
        private Garlario.At.Instrument.Common.Stacker.IStacker m_Stacker = null;
        private IScriptValidator m_ScriptValidator = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ValidateState()
        {
            // This repeats the field initializer, so each default-constructed state still gets one
            // fresh GUID.
            m_ValidateGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Some external applications, like KDE, might want to set the id
        /// of the validation state run by them
        /// to provide better tracking of calls and responses
        /// </summary>
        /// <param name="newGuid"></param>
        public ValidateState(Guid newGuid)
        {
            m_ValidateGuid = newGuid;
        }

        /// <summary>
        /// A unique ID for each validate session
        /// </summary>
        /// <value>The validate GUID.</value>
        public Guid ValidateGuid
        {
            get { return m_ValidateGuid; }
        }

        public ValidationLevel ValidationLevel
        {
            get { return m_ValidationLevel; }
            set { m_ValidationLevel = value; }
        }

        /// <summary>
        /// Reader that is to be used for a validate session
        /// </summary>
        /// <value>The reader.</value>
        public Garlario.At.Instrument.Common.Reader.IReader Reader
        {
            get { return m_Reader; }
            set { m_Reader = value; }
        }

        /// <summary>
        /// Stacker that is to be used for a validate session
        /// </summary>
        /// <value>The stacker.</value>
        public Garlario.At.Instrument.Common.Stacker.IStacker Stacker
        {
            get { return m_Stacker; }
            set { m_Stacker = value; }
        }

        /// <summary>
        /// Script validator that is to be used for a validate session
        /// </summary>
        /// <value>The script validator.</value>
        public IScriptValidator ScriptValidator
        {
            get { return m_ScriptValidator; }
            set { m_ScriptValidator = value; }
        }

        public GarlarioReaderDefinition ReaderDefinition
        {
            get
            {
                // Needs a Reader to have been assigned first; the definition is null when the
                // document content is not an GarlarioReaderDefinition.
                return m_Reader.Information.GetInstrumentDefinitions().DocumentContent 
                    as GarlarioReaderDefinition;
            }
        }
    }
}
