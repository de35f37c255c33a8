/*
 * Checks script actions against the limits the instrument reports in the reader definition, and
 * collects every finding into a ValidationMessages list rather than stopping at the first one.
 * ValidateItem chooses its checks by the action's full runtime type name. Shaking actions are
 * matched against allowed modes and per-mode amplitude, frequency and time lists. Injection
 * actions are matched against a channel and its speed and volume ranges, and incubation actions
 * against the timing of their child actions. ValidateActions runs each action's own validation
 * over a list and merges the results, and every message text comes from ValidationValues by key,
 * action ID and level, then filled in with string.Format.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Server;
using Garlario.At.Instrument.Server;

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// Holds no per-call state; each ValidateItem or ValidateActions call builds and returns its
    /// own new message list, so one instance can validate any number of actions in turn.
    /// </summary>
    public class ScriptValidator : IScriptValidator
    {
        /// <summary>
        /// A single static logging object, created once and shared by every instance of the class.
        /// </summary>
        private static MeasurementLogging m_oLogging = new MeasurementLogging();

        /// <summary>
        /// Exposes the shared static logging object, so every caller gets the same instance.
        /// </summary>
        public static MeasurementLogging Logging
        {
            get { return m_oLogging; }
        }
        #region Members of IScriptValidator
        /// <summary>
        /// Returns a new list with every problem found for one action; an empty list means either
        /// that every check passed or that no check applies to this type. The reader definition
        /// supplies the instrument limits, and the validation level is passed into every message
        /// lookup and also decides whether an unknown type is reported.
        /// </summary>
        public ValidationMessages ValidateItem(IValidateState oValidateState, Garlario.At.Measurement.Server.Actions.Action oAction)
        {
            // The reader definition is the only source of instrument capabilities used below:
            // shaking and injection definitions come from it.
            GarlarioReaderDefinition oDocument = oValidateState.ReaderDefinition;
            ValidationLevel eValidationLevel = oValidateState.ValidationLevel;

            ValidationMessages oValidationMessages = new ValidationMessages();

            // The dispatch compares the full runtime type name as a string. A subclass of a listed
            // action therefore has a different name and falls to default, and renaming a listed
            // class or its namespace moves it to default as well.
            switch (oAction.GetType().ToString())
            {
                // Shaking is checked in four independent parts (mode, amplitude, frequency, time),
                // so one shaking action can gather several messages in a single call.
                case "Garlario.At.Measurement.Server.Actions.ShakingAction":
                    {
                        ShakingAction oShakingAction = oAction as ShakingAction;
                        if (oShakingAction != null)
                        {
                            // Without a shaking definition none of the four parts runs, and a
                            // single message says that no shaking definitions were loaded.
                            ShakingDef oShakingDef = oDocument.ShakingDef;

                            if (oShakingDef != null)
                            {
                                #region check scriptmode
                                bool bModeFound = false;
                                // ModeRange is a pipe-separated list of mode names; the split
                                // below drops empty entries, so "LINEAR||ORBITAL" yields two
                                // names.
                                string sModeString = oShakingDef.ModeRange;
                                // The mode is upper-cased, but the list entries are compared with
                                // ordinal, case-sensitive Equals, so the list must hold upper-case
                                // names. For example, a mode Orbital becomes "ORBITAL", which
                                // matches "LINEAR|ORBITAL" but not "Linear|Orbital".
                                string sScriptMode = oShakingAction.Mode.ToString().ToUpper();

                                if (!string.IsNullOrEmpty(sModeString))
                                {
                                    string[] stringSeparators = new string[] { "|" };
                                    string[] arrModeSplits = sModeString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string sModeAvailable in arrModeSplits)
                                    {
                                        if (sModeAvailable.Equals(sScriptMode))
                                        {
                                            bModeFound = true;
                                            break;
                                        }
                                    }

                                    // The not-supported message is filled with the mode as set on
                                    // the action, not with the upper-cased string used for
                                    // matching.
                                    if (!bModeFound)
                                    {
                                        ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingModeNotSupported", oShakingAction.ID, eValidationLevel);
                                        oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Mode)));
                                    }
                                }
                                else
                                {
                                    // A null or empty mode list is reported as modes not loaded
                                    // from the instrument, in place of a not-supported message.
                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingModeCouldNotBeLoadedFromInstrument", oShakingAction.ID, eValidationLevel);
                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Mode)));
                                }
                                #endregion

                                #region check amplitude
                                // The flag is used twice below: first it marks that a value list
                                // was read for the mode, then it marks that the amplitude matched
                                // an entry.
                                bool bAmplitudeFound = false;

                                // A zero or negative amplitude skips the whole amplitude check, so
                                // no message comes from this part.
                                if (oShakingAction.Amplitude > 0)
                                {
                                    // AmplitudeRange maps an upper-cased mode name to a
                                    // pipe-separated list of whole-number amplitudes, for example
                                    // "ORBITAL" to "1|2|3".
                                    Dictionary<string, string> dicAmplitude = oShakingDef.AmplitudeRange;
                                    // A null or empty dictionary means no amplitude definitions at
                                    // all, which is reported with the requested amplitude.
                                    if (dicAmplitude == null || dicAmplitude.Count < 1)
                                    {
                                        ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageNoShakingAmplitudeDefinitionsLoaded", oShakingAction.ID, eValidationLevel);
                                        oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Amplitude)));
                                    }
                                    else
                                    {
                                        // The one-slot placeholder is replaced by the split
                                        // whenever the mode has an entry, and it is only looped
                                        // over when the flag was set after that split.
                                        string[] arrSplitAmplitude = new string[1];
                                        string sDictAmplitude;
                                        // The lookup key is the upper-cased mode, so dictionary
                                        // keys must be upper case as well.
                                        if (dicAmplitude.TryGetValue(oShakingAction.Mode.ToString().ToUpper(), out sDictAmplitude))
                                        {
                                            string[] stringSeparators = new string[] { "|" };
                                            arrSplitAmplitude = sDictAmplitude.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            if (sDictAmplitude.Length > 1)
                                            {
                                                bAmplitudeFound = true;
                                            }
                                            else
                                            {
                                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingModeCouldNotBeLoadedFromInstrument", oShakingAction.ID, eValidationLevel);
                                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText)));
                                            }
                                        }
                                        else
                                        {
                                            // The mode has no amplitude list. This message names
                                            // both the amplitude and the upper-cased mode; because
                                            // the flag stays false, the else branch below then
                                            // adds a plain not-supported message as well, giving
                                            // two messages.
                                            ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingAmplitudeNotSupportedForSelectedMode", oShakingAction.ID, eValidationLevel);
                                            oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Amplitude, oShakingAction.Mode.ToString().ToUpper())));
                                        }

                                        // The flag is reset before the loop, so after it the flag
                                        // means only that the amplitude equals one of the listed
                                        // values.
                                        if (bAmplitudeFound)
                                        {
                                            bAmplitudeFound = false;
                                            foreach (string sValue in arrSplitAmplitude)
                                            {
                                                // Each entry is parsed with Convert.ToInt32, and a
                                                // non-numeric entry throws FormatException out of
                                                // ValidateItem. For example, amplitude 2 against
                                                // "1|2|3" fails on "1", matches "2" and stops.
                                                if (Convert.ToInt32(sValue) == oShakingAction.Amplitude)
                                                {
                                                    bAmplitudeFound = true;
                                                    break;
                                                }
                                            }

                                            if (!bAmplitudeFound)
                                            {
                                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingAmplitudeNotSupported", oShakingAction.ID, eValidationLevel);
                                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Amplitude)));
                                            }
                                        }
                                        else
                                        {
                                            ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingAmplitudeNotSupported", oShakingAction.ID, eValidationLevel);
                                            oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Amplitude)));
                                        }
                                    }
                                }
                                #endregion
                                #region check frequency
                                // Frequency uses the same steps as amplitude, but with
                                // FrequencyRange; only a positive frequency is checked.
                                bool bFrequencyFound = false;
                                if (oShakingAction.Frequency > 0)
                                {
                                    Dictionary<string, string> dicFrequency = oShakingDef.FrequencyRange;
                                    // A null or empty frequency dictionary is reported with the
                                    // requested frequency.
                                    if (dicFrequency == null || dicFrequency.Count < 1)
                                    {
                                        ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageNoShakingFrequencyDefinitionsLoaded", oShakingAction.ID, eValidationLevel);
                                        oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Frequency)));
                                    }
                                    else
                                    {
                                        string[] arrSplitFrequency = new string[1];
                                        string sDictFrequency;
                                        // The key is again the upper-cased mode, as for amplitude.
                                        if (dicFrequency.TryGetValue(oShakingAction.Mode.ToString().ToUpper(), out sDictFrequency))
                                        {
                                            string[] stringSeparators = new string[] { "|" };
                                            arrSplitFrequency = sDictFrequency.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            if (sDictFrequency.Length > 1)
                                            {
                                                bFrequencyFound = true;
                                            }
                                            else
                                            {
                                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingModeCouldNotBeLoadedFromInstrument", oShakingAction.ID, eValidationLevel);
                                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText)));
                                            }
                                        }
                                        else
                                        {
                                            // Unlike amplitude, there is no branch after the
                                            // matching loop for the unread case, so a mode without
                                            // a frequency list yields only this one message.
                                            ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingFrequencyNotSupportedForSelectedMode", oShakingAction.ID, eValidationLevel);
                                            oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Frequency, oShakingAction.Mode.ToString().ToUpper())));
                                        }

                                        if (bFrequencyFound)
                                        {
                                            bFrequencyFound = false;
                                            foreach (string sValue in arrSplitFrequency)
                                            {
                                                // Entries must parse as Int32 just like amplitudes;
                                                // the first equal entry ends the search.
                                                if (Convert.ToInt32(sValue) == oShakingAction.Frequency)
                                                {
                                                    bFrequencyFound = true;
                                                    break;
                                                }
                                            }

                                            if (!bFrequencyFound)
                                            {
                                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingFrequencyNotSupported", oShakingAction.ID, eValidationLevel);
                                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Frequency)));
                                            }
                                        }
                                    }
                                }
                                #endregion
                                #region check time
                                // Time is checked through ranges rather than exact values, as
                                // described at the loop below.
                                bool bTimeFound = false;
                                // Only a positive time is checked; a zero TimeSpan skips this
                                // part.
                                if (oShakingAction.Time.Ticks > 0)
                                {
                                    Dictionary<string, string> dicTime = oShakingDef.TimeRange;
                                    // A null or empty time dictionary is reported with the
                                    // requested time.
                                    if (dicTime == null || dicTime.Count < 1)
                                    {
                                        ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageNoShakingTimeDefinitionsLoaded", oShakingAction.ID, eValidationLevel);
                                        oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Time)));
                                    }
                                    else
                                    {
                                        string[] arrSplitTime = new string[1];
                                        string sDictTime;
                                        // The key is the upper-cased mode, as in the parts above.
                                        if (dicTime.TryGetValue(oShakingAction.Mode.ToString().ToUpper(), out sDictTime))
                                        {
                                            string[] stringSeparators = new string[] { "|" };
                                            arrSplitTime = sDictTime.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            if (sDictTime.Length > 1)
                                            {
                                                bTimeFound = true;
                                            }
                                            else
                                            {
                                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingModeCouldNotBeLoadedFromInstrument", oShakingAction.ID, eValidationLevel);
                                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText)));
                                            }
                                        }
                                        else
                                        {
                                            // A mode without a time list yields only this message,
                                            // because no branch follows the loop for that case.
                                            ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingTimeNotSupportedForSelectedMode", oShakingAction.ID, eValidationLevel);
                                            oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Time, oShakingAction.Mode.ToString().ToUpper())));
                                        }

                                        if (bTimeFound)
                                        {
                                            bTimeFound = false;
                                            // The seconds value comes from integer division, which
                                            // drops the fraction. For example, 905,000,000 ticks
                                            // divided by 10,000,000 ticks per second gives 90, so
                                            // 90.5 seconds is tested as 90.
                                            foreach (string sValue in arrSplitTime)
                                            {
                                                // Each entry is a value or a range such as
                                                // "1~999:1", and the time in whole seconds, as the
                                                // shaking action sends it, must lie in one of them.
                                                if (new NumRange(sValue).Exists((int)(oShakingAction.Time.Ticks / TimeSpan.TicksPerSecond)))
                                                {
                                                    bTimeFound = true;
                                                    break;
                                                }
                                            }

                                            if (!bTimeFound)
                                            {
                                                // Added only when no listed range contains the time;
                                                // the message carries the full TimeSpan, not the
                                                // truncated seconds.
                                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageShakingTimeNotSupported", oShakingAction.ID, eValidationLevel);
                                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oShakingAction.Time)));
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // A missing shaking definition gives this one message, and none of
                                // the mode, amplitude, frequency or time parts run.
                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageNoShakingDefinitionsLoaded", oShakingAction.ID, eValidationLevel);
                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText)));
                            }
                        }
                        break;
                    }
                // Cases that hold only a break add no messages and, unlike default, never reach
                // the validation-level check.
                case "Garlario.At.Measurement.Server.Actions.TemperatureAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.MeasurementKineticCycleAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.LuminescenceMeasurementAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.LuminescenceRatioReadingAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.FluorescenceRatioReadingAction":
                    {
                        // The typed action is fetched, but this case adds no message whatever the
                        // reader definition holds.
                        FluorescenceRatioReadingAction oFluorescenceRatioReadingAction = oAction as FluorescenceRatioReadingAction;
                        if (oFluorescenceRatioReadingAction != null)
                        {
                            if (oDocument.MeasurementFluoIntDefCol != null)
                            {
                            }
                        }
                        break;
                    }
                case "Garlario.At.Measurement.Server.Actions.AbsorbanceRatioReadingAction":
                    {
                        // As with the fluorescence ratio case, no message is added for this type.
                        AbsorbanceRatioReadingAction oAbsorbanceRatioReadingAction = oAction as AbsorbanceRatioReadingAction;
                        if (oAbsorbanceRatioReadingAction != null)
                        {
                        }
                        break;
                    }
                case "Garlario.At.Measurement.Server.Actions.AbsorbanceMeasurementAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.FluorescencePolarizationMeasurementAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.FluorescenceMeasurementAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.InjectionReadingAction":
                    break;
                // Injection checks first find one usable channel, then test every requested refill
                // speed, speed and volume against that channel's ranges.
                case "Garlario.At.Measurement.Server.Actions.InjectionAction":
                    {
                        InjectionAction oInjectionAction = oAction as InjectionAction;
                        if (oInjectionAction != null)
                        {
                            // Without an injection definition, a single message says no injection
                            // definitions were loaded.
                            InjectionDef oInjectionDef = oDocument.InjectionDef;
                            if (oInjectionDef != null)
                            {

                                InjectionDef.AvailableChannel aavailable = null;
                                int iIndex = -1;
                                // InjectionChannels is a comma-separated list; the same comma
                                // separator is reused later for refill speeds, speeds and volumes.
                                string sChannels = oInjectionAction.ScriptBase.InjectionChannels;
                                string[] stringSeparators = new string[] { "," };
                                string[] arrSplittedChannels = sChannels.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                // For each injector name, its channels are fetched separately
                                // inside the loop below.
                                string[] arrAvailableInjectorNames = oInjectionDef.GetAvailableInjectorNames();

                                // The search ends at the first requested channel that equals any
                                // available channel of any injector, so later requested channels
                                // are not looked up.
                                bool bFound = false;

                                // Check GetAvailableChannels
                                if (arrSplittedChannels.Length > 0 && arrAvailableInjectorNames.Length > 0 && oInjectionDef != null)
                                {
                                    foreach (string sSplittedChannel in arrSplittedChannels)
                                    {
                                        foreach (string sAvailableInjectorName in arrAvailableInjectorNames)
                                        {
                                            string[] arrAvailableChannels = oInjectionDef.GetAvailableChannels(sAvailableInjectorName);
                                            foreach (string sAvailableChannel in arrAvailableChannels)
                                            {
                                                // iIndex starts at -1, so the first comparison makes
                                                // it 0. It counts every comparison made across all
                                                // three loops, and its value at the match is used as
                                                // the position in AvailableChannels.
                                                iIndex++;
                                                if (sAvailableChannel.Equals(sSplittedChannel))
                                                {
                                                    // Matching is ordinal and case-sensitive, so channel
                                                    // names must be written exactly as the definition
                                                    // lists them.
                                                    bFound = true;
                                                }
                                                if (bFound) { break; }
                                            }
                                            if (bFound) { break; }
                                        }
                                        if (bFound) { break; }
                                    }

                                    if (!bFound)
                                    {
                                        // No requested channel matched, so none of the speed or
                                        // volume lists are checked; this message is built straight
                                        // from the looked-up value, with no format arguments.
                                        ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageChannelNotSupported", oInjectionAction.ID, eValidationLevel);
                                        oValidationMessages.Add(new ServerValidationMessage(vv));
                                    }
                                    else
                                    {
                                        // The entry at the counted position supplies all three
                                        // ranges used below; if it is null, no range check runs.
                                        aavailable = oInjectionDef.AvailableChannels[iIndex];
                                        if (aavailable != null)
                                        {
                                            // Each list is checked on its own, and each entry can
                                            // produce up to two messages: for example, one that is
                                            // both below Min and off the step.
                                            string[] arrSplittedRefillSpeeds = oInjectionAction.ScriptBase.InjectionRefillSpeeds.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            string[] arrSplittedSpeeds = oInjectionAction.ScriptBase.InjectionSpeeds.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                                            string[] arrSplittedVolumes = oInjectionAction.ScriptBase.InjectionVolumes.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                                            //RefillSpeed
                                            foreach (string sRefillSpeed in arrSplittedRefillSpeeds)
                                            {
                                                // Each entry must parse as Int32; otherwise
                                                // Convert.ToInt32 throws FormatException out of
                                                // ValidateItem.
                                                int iRefillSpeed = Convert.ToInt32(sRefillSpeed);
                                                // Min and Max checks are separate ifs, so a value is
                                                // compared against both bounds.
                                                if (iRefillSpeed < aavailable.RefillSpeedRange.Min)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageRefillSpeedToLow", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iRefillSpeed)));
                                                }
                                                if (iRefillSpeed > aavailable.RefillSpeedRange.Max)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageRefillSpeedToHigh", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iRefillSpeed)));
                                                }
                                                // The step test counts from zero, not from Min. With
                                                // Min 50 and Step 100, a value of 150 gives 150 %
                                                // 100 = 50 and is reported, while 200 passes; a Step
                                                // of 0 throws DivideByZeroException.
                                                if (iRefillSpeed % aavailable.RefillSpeedRange.Step != 0)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageRefillSpeedDoesNotFitRange", oInjectionAction.ID, eValidationLevel);
                                                    // The range's own ToString text goes into the
                                                    // message beside the offending value.
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iRefillSpeed, aavailable.RefillSpeedRange.ToString())));
                                                }
                                            }
                                            //Speed
                                            foreach (string sSpeed in arrSplittedSpeeds)
                                            {
                                                // Dispense speeds follow the same three tests
                                                // against DispenseSpeedRange.
                                                int iSpeed = Convert.ToInt32(sSpeed);
                                                if (iSpeed < aavailable.DispenseSpeedRange.Min)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageInjectionSpeedToLow", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iSpeed)));
                                                }
                                                if (iSpeed > aavailable.DispenseSpeedRange.Max)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageInjectionSpeedToHigh", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iSpeed)));
                                                }
                                                // As for refill speed, the step is tested from zero:
                                                // Step 10 accepts 30 and reports 35.
                                                if (iSpeed % aavailable.DispenseSpeedRange.Step != 0)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageInjectionSpeedDoesNotFitRange", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iSpeed, aavailable.DispenseSpeedRange.ToString())));
                                                }
                                            }
                                            //Volume
                                            foreach (string sVolume in arrSplittedVolumes)
                                            {
                                                // Volumes follow the same three tests against
                                                // DispenseVolumeRange; a non-numeric entry throws
                                                // FormatException.
                                                int iVolume = Convert.ToInt32(sVolume);
                                                if (iVolume < aavailable.DispenseVolumeRange.Min)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageInjectionVolumeToLow", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iVolume)));
                                                }
                                                if (iVolume > aavailable.DispenseVolumeRange.Max)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageInjectionVolumeToHigh", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iVolume)));
                                                }
                                                // For example, with Step 5 a volume of 12 gives 12 %
                                                // 5 = 2 and is reported with the range text.
                                                if (iVolume % aavailable.DispenseVolumeRange.Step != 0)
                                                {
                                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageInjectionVolumeDoesNotFitRange", oInjectionAction.ID, eValidationLevel);
                                                    oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iVolume, aavailable.DispenseVolumeRange.ToString())));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This message has no format arguments.
                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageNoInjectionDefinitionsLoaded", oInjectionAction.ID, eValidationLevel);
                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText)));
                            }
                        }
                        break;
                    }
                case "Garlario.At.Measurement.Server.Actions.ExternalAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.CycleAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.MovementAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.WaitTimeAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.RemainingWaitTimeAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.WaitTemperatureAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.IncubationAction":
                    {
                        // Incubation checks compare the action's total span with the fixed time
                        // used by its children and with its single remaining-wait child.
                        IncubationAction oIncubatioAction = oAction as IncubationAction;
                        // The too-small message gives the span in ticks, where one second is
                        // 10,000,000 ticks.
                        if (oIncubatioAction.TimeSpan.Ticks < oIncubatioAction.MinTimeSpan.Ticks)
                        {
                            ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageIncubationTimeToSmall", oIncubatioAction.ID, eValidationLevel);
                            oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oIncubatioAction.TimeSpan.Ticks)));
                        }
                        // lWaitTicks sums the spans of child wait and shaking actions; the counter
                        // and last span track remaining-wait children.
                        long lWaitTicks = 0;
                        int iWatiActionFound = 0;
                        TimeSpan tsWatiAction = new TimeSpan();
                        if (oIncubatioAction.Actions != null && oIncubatioAction.Actions.Count > 0)
                        {
                            // Each cast is tested independently, and a child of any other type
                            // adds nothing to the sum or the count.
                            foreach (Garlario.At.Measurement.Server.Actions.Action aactionDependents in oIncubatioAction.Actions)
                            {
                                WaitTimeAction wtaction = aactionDependents as WaitTimeAction;
                                if (wtaction != null) { lWaitTicks = lWaitTicks + wtaction.TimeSpan.Ticks; }

                                ShakingAction sdaction = aactionDependents as ShakingAction;
                                if (sdaction != null) { lWaitTicks = lWaitTicks + sdaction.TimeSpan.Ticks; }

                                RemainingWaitTimeAction rwtaction = aactionDependents as RemainingWaitTimeAction;
                                // With several remaining-wait children, the span of the last one
                                // is the one compared below.
                                if (rwtaction != null) { iWatiActionFound++; tsWatiAction = rwtaction.TimeSpan; }
                            }
                        }

                        // Exactly one remaining-wait child is required: none gives a missing
                        // message, and more than one gives a count message carrying the number
                        // found.
                        if (iWatiActionFound != 1)
                        {
                            if (iWatiActionFound == 0)
                            {
                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageIncubationRemaingWaitTimeMissing", oIncubatioAction.ID, eValidationLevel);
                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText)));
                            }
                            else
                            {
                                ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageIncubationRemaingWaitCountToHigh", oIncubatioAction.ID, eValidationLevel);
                                oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, iWatiActionFound)));
                            }
                        }

                        // For example, an incubation of 10 minutes with a 3-minute wait and a
                        // 2-minute shaking child leaves 5 minutes, so a 6-minute remaining wait is
                        // reported with both tick values. With no remaining-wait child the span is
                        // zero, so this check fires only when the children's fixed time exceeds
                        // the incubation span; it runs even when the count check has already
                        // failed.
                        if ((oIncubatioAction.TimeSpan.Ticks - lWaitTicks) < tsWatiAction.Ticks)
                        {
                            ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageIncubationRemaingWaitTimeIsToSmall", oIncubatioAction.ID, eValidationLevel);
                            oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, (oIncubatioAction.TimeSpan.Ticks - lWaitTicks), tsWatiAction.Ticks)));
                        }

                        break;
                    }
                case "Garlario.At.Measurement.Server.Actions.ConditionAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.PlateAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.PlateRangeAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.BarcodeAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.CuvetteRangeAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.AbsorbanceCuvetteRatioReadingAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.WellwiseAction":
                    break;
                case "Garlario.At.Measurement.Server.Actions.ManualPlateCycleAction":
                    break;
                // Reached only for type names not listed above; whether this is reported depends
                // on the validation level.
                default:
                    {
                        // At svlBeginRun and at any level not listed, an unknown type passes
                        // without a message; the four listed levels report it.
                        switch (eValidationLevel)
                        {
                            case ValidationLevel.svlBeginRun:
                                break;
                            case ValidationLevel.svlStartRun:
                            case ValidationLevel.svlStopRun:
                            case ValidationLevel.svlEndRun:
                            case ValidationLevel.svlNone:
                                {
                                    ValidationValue vv = ValidationValues.GetValidationValue("ValidationMessageUnknownAction", 1, eValidationLevel);

                                    if (oAction == null)
                                    {
                                        oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, "null")));
                                    }
                                    else
                                    {
                                        // The full runtime type name fills the message, so it
                                        // shows the exact class that matched no case.
                                        oValidationMessages.Add(new ValidationMessage(vv.ValidationMessageType, vv.ErrorCode, string.Format(vv.ValidationText, oAction.GetType().ToString())));
                                    }

                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                        break;
                    }
            }
            // The list holds all messages added along the chosen path, in the order the checks
            // ran.
            return oValidationMessages;
        }

        /// <summary>
        /// Calls each action's own ValidateItem with the shared state and gathers the messages each
        /// returns into the list returned.
        /// </summary>
        public ValidationMessages ValidateActions(IValidateState oValidateState, IActionList actions)
        {
            // An empty action list returns an empty message list.
            ValidationMessages oValidationMessages = new ValidationMessages();
            // Iterate over all actions in a collection
            foreach (Garlario.At.Measurement.Server.Actions.Action oAction in actions)
            {
                // Messages are appended in list order, and each action's own ValidateItem decides
                // which checks apply to it.
                oValidationMessages.AddRange(oAction.ValidateItem(oValidateState));
            }
            return oValidationMessages;
        }

        #endregion
    }
}
