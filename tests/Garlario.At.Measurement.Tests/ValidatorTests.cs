/*
 * Runs ActionList.Validate over shaking actions against a reader definition whose shaking part
 * allows only some modes, amplitudes and times. A small IValidateState supplies only the
 * definition and the validation level, which together decide which messages come back and whether
 * they are errors or warnings. Each action is built from a Shaking document item through
 * ShakingAction.Parse, as a script would produce it. The expected error codes are compared in
 * order, so one action can contribute more than one message.
 */
using System;
using System.Linq;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;
using Xunit;

namespace Garlario.At.Measurement.Tests
{
    /// <summary>
    /// The script validator's shaking rules against the reader's shaking definition.
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// Validation state with no reader or stacker; only ReaderDefinition and ValidationLevel
        /// carry test data, and ScriptValidator returns a new validator on each access.
        /// </summary>
        private class DefinitionState : IValidateState
        {
            private readonly GarlarioReaderDefinition m_oDefinition;

            public DefinitionState(GarlarioReaderDefinition oDefinition, ValidationLevel eLevel)
            {
                m_oDefinition = oDefinition;
                ValidationLevel = eLevel;
            }

            public Guid ValidateGuid { get { return Guid.Empty; } }
            public ValidationLevel ValidationLevel { get; set; }
            public IReader Reader { get { return null; } }
            public IStacker Stacker { get { return null; } }
            public IScriptValidator ScriptValidator { get { return new ScriptValidator(); } }
            public GarlarioReaderDefinition ReaderDefinition { get { return m_oDefinition; } }
        }

        /// <summary>
        /// Builds the document item first and parses it into the action, so validation sees the
        /// values through the same path as a loaded script.
        /// </summary>
        private static ShakingAction Shake(int iID, ShakingMode eMode, int iAmplitude, int iSeconds)
        {
            Shaking oShaking = new Shaking();
            oShaking.ID = iID;
            oShaking.Mode = eMode;
            oShaking.Amplitude = iAmplitude;
            oShaking.Time = TimeSpan.FromSeconds(iSeconds);
            ShakingAction oAction = new ShakingAction();
            // Only the factory and the shaking item are passed; the first three arguments stay
            // null.
            oAction.Parse(null, null, null, new DefaultFactory(), oShaking);
            return oAction;
        }

        [Fact]
        public void ShakingOutsideTheReadersRangeIsReported()
        {
            // Only linear mode is offered, linear amplitudes are the listed values 1, 2 and 3, and
            // a time range exists only for orbital mode.
            GarlarioReaderDefinition oDefinition = new GarlarioReaderDefinition();
            oDefinition.ShakingDef = new ShakingDef();
            oDefinition.ShakingDef.ModeRange = "LINEAR";
            oDefinition.ShakingDef.AmplitudeRange.Add("LINEAR", "1|2|3");
            oDefinition.ShakingDef.TimeRange.Add("ORBITAL", "1~3600:1");

            ActionList oActions = new ActionList();
            oActions.Add(Shake(1, ShakingMode.Linear, 2, 10));     // fits
            oActions.Add(Shake(2, ShakingMode.Linear, 5, 10));     // amplitude not offered
            oActions.Add(Shake(3, ShakingMode.Orbital, 0, 0));     // mode not offered

            // Three actions give four codes here, so the order of messages, not their count per
            // action, is what the assertion fixes.
            ValidationMessages oMessages = oActions.Validate(new DefinitionState(oDefinition, ValidationLevel.Error));

            // times are only defined for orbital shaking
            Assert.Equal(new[] { 132, 111, 132, 101 }, oMessages.Select(m => m.ErrorCode).ToArray());
            Assert.All(oMessages, m => Assert.Equal(ValidationMessageType.Error, m.Type));
            // The amplitude message names the rejected value 5.
            Assert.Contains("5", oMessages[1].ErrorText);

            // the level asked for decides the message type
            oMessages = oActions.Validate(new DefinitionState(oDefinition, ValidationLevel.Medium));
            // Validating the same actions at Medium turns every message into a warning.
            Assert.All(oMessages, m => Assert.Equal(ValidationMessageType.Warning, m.Type));

            oDefinition.ShakingDef = null;
            oMessages = oActions.Validate(new DefinitionState(oDefinition, ValidationLevel.Error));
            // Without any shaking definition each action yields one message with the same code,
            // whatever its values.
            Assert.Equal(new[] { 100, 100, 100 }, oMessages.Select(m => m.ErrorCode).ToArray());
        }

        [Fact]
        public void ShakingTimeOutsideTheReadersTimeRangeIsReported()
        {
            GarlarioReaderDefinition oDefinition = new GarlarioReaderDefinition();
            oDefinition.ShakingDef = new ShakingDef();
            // Linear mode has a time range but no amplitude range, and amplitude 0 draws no
            // message.
            oDefinition.ShakingDef.ModeRange = "LINEAR";
            // as the Sunrise Mini answers #SHAKING TIME
            oDefinition.ShakingDef.TimeRange.Add("LINEAR", "1~999:1");

            ActionList oActions = new ActionList();
            oActions.Add(Shake(1, ShakingMode.Linear, 0, 999));    // fits
            // The bound is inclusive: 999 seconds passes and 1000 gives the single code below.
            oActions.Add(Shake(2, ShakingMode.Linear, 0, 1000));   // too long

            ValidationMessages oMessages = oActions.Validate(new DefinitionState(oDefinition, ValidationLevel.Error));

            Assert.Equal(new[] { 131 }, oMessages.Select(m => m.ErrorCode).ToArray());
        }
    }
}
