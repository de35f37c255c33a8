/*
 * Turns a script's fluorescence ratio reading labels into label objects with validation messages,
 * and at run time sends each label's optical, timing, gain, read, mirror and Z settings to the
 * reader. Parse runs the base parsing first and then ParseLabel on each script label, adding every
 * result with AddLabel, so Labels follows script order. SendParameters later sends the label count
 * and then label i to reader slot i. In stacker kinetic runs past cycle 0, gain, mirror and Z
 * values come from the current plate's stored prepare settings instead of the label. The helper
 * predicates check the instrument module list for "FIL" and "MEX".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;

using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
    [ChemistryModuleActionAttribute(typeof(MeasurementReading), "FluorescenceRatioReading")]
    public class FluorescenceRatioReadingAction : RatioReadingActionBase, IFluorescenceRatioReadingAction
    {

        /// <summary>
        /// Hides the base Parse for this signature. The base call and a five-argument Parse
        /// overload both feed one message list before any label is parsed.
        /// </summary>
        public new ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementReading oScriptBase, object defaultWavelength, object defaultBandwidth, ReadingTime defaultTiming)
        {
            ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            oMessages.AddRange(Parse(oParseState, oParsingParent, oParent, classFactory, oScriptBase));

            // Every script label is added, even one whose messages include Fatal entries, because
            // ParseLabel always assigns outLabel.
            foreach (ReadingLabel oReadingLabelBase in oScriptBase.ReadingLabels)
            {
                RatioReadingLabelBase outLabel;
                oMessages.AddRange(ParseLabel(oReadingLabelBase, out outLabel));
                AddLabel(outLabel);
            }

            // ScanDirection ends as "UP" whether or not IsScan is set, and SendParameters sends it
            // unchanged.
            if (!IsScan)
            {
                this.ScanDirection = "UP";
            }
            else
            {
                this.ScanDirection = "UP";
            }
            return oMessages;
        }


        #region Parsing

        /// <summary>
        /// Always returns a new label through outLabel and reports problems only as messages, so
        /// the caller decides how to react. An empty name is Fatal. Filter usage and missing
        /// sub-settings are Warnings, and several can pile up for one label.
        /// </summary>
        public ValidationMessages ParseLabel(ReadingLabel readingLabel, out RatioReadingLabelBase outLabel)
        {
            ValidationMessages valMess = new ValidationMessages();

            FluorescenceRatioLabel label = new FluorescenceRatioLabel(readingLabel);
            outLabel = label;
            if (readingLabel.Name.Length > 0)
            {
                label.Name = readingLabel.Name;
            }
            else
            {
                // The fallback name is built from NumberOfLabels when this label is parsed. For
                // example, a value of 2 gives "Label2", and a Fatal message records the
                // substitution.
                label.Name = string.Format("Label{0}", NumberOfLabels);
                valMess.Add(new ValidationMessage(ValidationMessageType.Fatal, readingLabel.ID, "Missing label name in fluorescence ratio label; using default label name " + label.Name));
            }

            // Excitation filter

            if (readingLabel.ExFilter == null)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Fatal, readingLabel.ID, "Missing excitation filter settings in fluorescence ratio label " + label.Name));
            }
            else
            {
                // Usage passes when it equals "FI" or "ABS", or when its first two characters are
                // "FP". Any other value adds a Warning, not a Fatal message.
                if (label.ExFilter.Usage.CompareTo("FI") != 0 && label.ExFilter.Usage.CompareTo("ABS") != 0 &&
                    label.ExFilter.Usage.Substring(0, 2).CompareTo("FP") != 0)
                {
                    valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Illegal excitation filter type defined in fluorescence label "
                        + readingLabel.Name));
                }
            }

            // Emission filter
            if (readingLabel.EmFilter == null)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Fatal, readingLabel.ID, "Missing emission filter settings in fluorescence ratio label " + label.Name));
            }
            else
            {
                if (label.EmFilter.Usage.CompareTo("FI") != 0 && label.EmFilter.Usage.CompareTo("ABS") != 0 &&
                    label.EmFilter.Usage.Substring(0, 2).CompareTo("FP") != 0)
                {
                    valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Illegal emission filter type defined in fluorescence label "
                        + readingLabel.Name));
                }
            }

            // The following Is*Valid checks only add Warnings. The send methods skip each group
            // whose flag is false instead of failing.
            if (!label.IsExFilterValid)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Missing excitation filter definition for fluorescence label " + readingLabel.Name));
            }

            if (!label.IsEmFilterValid)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Missing emission filter definition for fluorescence label " + readingLabel.Name));
            }
			
            if (!label.IsTimingValid)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Missing timing definition for fluorescence label " + readingLabel.Name));
            }
            if (!label.IsGainValid)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Missing gain definition for fluorescence label " + readingLabel.Name));
            }
            if (!label.IsSettingsValid)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Missing reading settings definition for fluorescence label " + readingLabel.Name));
            }
            if (!label.IsScanTypeValid)
            {
                valMess.Add(new ValidationMessage(ValidationMessageType.Warning, readingLabel.ID, "Missing reading scan type for fluorescence label " + readingLabel.Name));
            }
            return valMess;
        }

        #endregion

        /// <summary>
        /// Counts as filter based only when a "FIL" module is present and no "MEX" module is. An
        /// instrument with both is therefore treated as monochromator based.
        /// </summary>
        public bool IsFilterBasedExScan(IRunState oState, IRatioReadingAction readingAction)
        {
            IInformation information = oState.Reader.Information;
            ModuleList aModuleList = information.GetInstrumentModuleList();
            return aModuleList.IsAvailable("FIL")
                && !aModuleList.IsAvailable("MEX");
        }
        /// <summary>
        /// Same test as the run-state overload, but takes the reader directly instead of through
        /// the run state.
        /// </summary>
        public bool IsFilterBasedExScan(Garlario.At.Instrument.Common.Reader.IReader reader, IRatioReadingAction readingAction)
        {
            IInformation information = reader.Information;
            ModuleList aModuleList = information.GetInstrumentModuleList();
            return aModuleList.IsAvailable("FIL")
                && !aModuleList.IsAvailable("MEX");
        }

        /// <summary>
        /// The only test is whether a "MEX" module is present; "FIL" plays no part.
        /// </summary>
        public bool IsMonochromatorBasedExScan(IRunState oState, IRatioReadingAction readingAction)
        {
            IInformation information = oState.Reader.Information;
            ModuleList aModuleList = information.GetInstrumentModuleList();
            return aModuleList.IsAvailable("MEX");
        }
        public bool IsMonochromatorBasedExScan(Garlario.At.Instrument.Common.Reader.IReader reader, IRatioReadingAction readingAction)
        {
            IInformation information = reader.Information;
            ModuleList aModuleList = information.GetInstrumentModuleList();
            return aModuleList.IsAvailable("MEX");
        }

        /// <summary>
        /// Same "MEX" test as IsMonochromatorBasedExScan, without a reading action argument.
        /// </summary>
        public bool IsMonochromatorBased(Garlario.At.Instrument.Common.Reader.IReader reader)
        {
            IInformation information = reader.Information;
            ModuleList aModuleList = information.GetInstrumentModuleList();
            return aModuleList.IsAvailable("MEX");
        }

        #region Running

        [ChemistryActionRunDesignAttribute(true, true, ActionRunOrder.PreRun)]
        public override void SendParameters(IRunState oState)
        {
            // Called before any label settings are read, so whatever it changes on this action is
            // in place for the loop below.
            FluorescenceOptimalGainMeasurement.DereferenceReadingAction(oState, this);

            IMeasurement oMeasurement = oState.Reader.Measurement;
            IBeam beam = oState.Reader.Beam;
            IPolarization polarization = oState.Reader.Polarization;
            int numberOfLabels = NumberOfLabels;
            // In "FP" measurement mode, when the polarization module reports it supports one label
            // only, the count is cut to 1. Two parsed labels then send only Labels[0] and report
            // one label. When polarization is null, the full count is kept.
            if (oMeasurement.GetMeasurementMode() == "FP"
                && polarization != null && polarization.SupportsOneLabelOnly)
            {
                numberOfLabels = 1;
            }
            // Scan direction and label count go out before any per-label parameters.
            oMeasurement.SetScanDirection(ScanDirection);
            oMeasurement.SetNumberOfLabels(numberOfLabels);
            // A BeamDiameter of 0 or less, or a missing beam module, means no beam setting is
            // sent.
            if (BeamDiameter > 0 && beam != null)
            {
                beam.SetBeam("DIAMETER", BeamDiameter);
            }
            for (int i = 0; i < numberOfLabels; i++)
            {
                // Loop index i is both the position in Labels and the reader's label slot.
                SendMeasurementParameters(oState, i, (IFluorescenceRatioLabel)Labels[i]);
            }
        }

        /// <summary>
        /// Send fluorescence prepare parameters
        /// </summary>
        [ChemistryActionRunDesignAttribute(true, true, ActionRunOrder.PreRun)]
        public static void SendPrepareParameters(IRunState oState, IFluorescenceRatioLabel label)
        {
            // Sends the same groups as SendMeasurementParameters, but through the Prepare setters
            // without a label index and with no scan-type step. Stacker lookups here are keyed by
            // label.ScriptBase.Name, whereas the measurement path uses label.Name.
            IEmission emission = oState.Reader.Emission;
            IExcitation excitation = oState.Reader.Excitation;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;
            IGain gain = oState.Reader.Gain;
            IPosition position = oState.Reader.Position;
            ICalibration calibration = oState.Reader.Calibration;
            IMirror mirror = oState.Reader.Mirror;

            // Excitation and emission are sent without a validity check, unlike the groups below.
            // label.ExFilter and label.EmFilter must therefore be set before this runs.
            excitation.SetPrepareExcitation(new NumRange(label.ExFilter.Wavelength),
                System.Convert.ToInt32(label.ExFilter.Bandwidth), System.Convert.ToInt32(label.ExFilter.Attenuation), label.ExFilter.Usage);
            emission.SetPrepareEmission(new NumRange(label.EmFilter.Wavelength), Convert.ToInt32(label.EmFilter.Bandwidth), Convert.ToInt32(label.EmFilter.Attenuation), label.EmFilter.Usage);

            // Integration, lag and read delay are sent as a group, only when the label's timing is
            // valid.
            if (label.IsTimingValid)
            {
                timing.SetPrepareTime("INTEGRATION", label.Timing.IntegrationTime);
                timing.SetPrepareTime("LAG", label.Timing.LagTime);
                timing.SetPrepareTime("READDELAY", label.Timing.ReadDelay);
            }
            if (label.IsGainValid)
            {
                // Cycle 0, or any non-stacker kinetic run, uses the label's own gain. From cycle 1
                // on in a stacker kinetic, the gain is looked up from the current plate's prepare
                // settings by this label's script name.
                if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                {
                    gain.SetPrepareGain("VALUE", oState.KineticState.CurrentPlateSettings.PrepareSettings.GetGainAt(label.ScriptBase.Name));
                }
                else
                {
                    gain.SetPrepareGain("VALUE", label.Gain.Gain);
                }
            }
            if (label.IsSettingsValid)
            {
                reading.SetPrepareRead("NUMBER", label.Settings.Number);
                reading.SetPrepareRead("SPEED", label.Settings.Rate);
            }
            // Both the label's mirror flag and a present mirror module are needed. Otherwise no
            // mirror type is sent.
            if (label.IsMirrorValid && mirror != null)
            {
                if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                {
                    // Same cycle rule as gain: stored per-plate mirror type after cycle 0 in
                    // stacker kinetics.
                    mirror.SetPrepareMirror("TYPE", oState.KineticState.CurrentPlateSettings.PrepareSettings.GetMirrorAt(label.ScriptBase.Name));
                }
                else
                {
                    mirror.SetPrepareMirror("TYPE", label.Mirror.MirrorType);
                }
            }
            // Z is sent only when the label's Z setting is valid, a Z value is present, and the
            // "FIL" position list includes "Z". Missing any one of these, nothing is sent.
            if (label.IsZPositionValid)
            {
                if (label.ZPosition.ZPosition != null)
                {
                    StringRange positions = position.GetPositions("FIL");
                    if (positions.Exists("Z"))
                    {
                        if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                        {
                            string zName = label.ScriptBase.Name;
                            // In RefAbsolute mode the stored Z is looked up under the referenced
                            // label's name instead of this label's.
                            if (label.ZPosition.Mode == ZPositionMode.RefAbsolute)
                            {
                                zName = label.ZPosition.RefName;
                            }
                            position.SetPreparePosition("Z", oState.KineticState.CurrentPlateSettings.PrepareSettings.GetZPositionAt(zName));
                        }
                        else
                        {
                            // Unwraps the nullable Z; the null check above guarantees Value is
                            // present.
                            position.SetPreparePosition("Z", label.ZPosition.ZPosition.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Send label parameters
        /// </summary>
        [ChemistryActionRunDesignAttribute(true, true, ActionRunOrder.PreRun)]
        public static void SendMeasurementParameters(IRunState oState, int iLabel, IFluorescenceRatioLabel label)
        {
            // Sends one label's settings into reader slot iLabel. Each group is gated by the
            // label's validity flags, except excitation and emission, which are always sent and
            // need non-null filters.
            IEmission emission = oState.Reader.Emission;
            IExcitation excitation = oState.Reader.Excitation;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;
            IGain gain = oState.Reader.Gain;
            IPosition position = oState.Reader.Position;
            ICalibration calibration = oState.Reader.Calibration;
            IMirror mirror = oState.Reader.Mirror;

            excitation.SetMeasurementExcitation(iLabel, new NumRange(label.ExFilter.Wavelength),
                System.Convert.ToInt32(label.ExFilter.Bandwidth), Convert.ToInt32(label.ExFilter.Attenuation), label.ExFilter.Usage);
            emission.SetMeasurementEmission(iLabel, new NumRange(label.EmFilter.Wavelength), Convert.ToInt32(label.EmFilter.Bandwidth), Convert.ToInt32(label.EmFilter.Attenuation), label.EmFilter.Usage);
            if (label.IsScanTypeValid)
            {
                // ExScan maps to "EXSCAN", EmScan to "EMSCAN" and EmExScan to "3DSCAN". Any other
                // scan mode sends "NONE". When the scan type is invalid, no calibration type is
                // sent for this slot.
                switch (label.ScanType)
                {
                    case ScanMode.ExScan:
                        calibration.SetMeasurementCalibrationType(iLabel, "EXSCAN");
                        break;
                    case ScanMode.EmScan:
                        calibration.SetMeasurementCalibrationType(iLabel, "EMSCAN");
                        break;
                    case ScanMode.EmExScan:
                        calibration.SetMeasurementCalibrationType(iLabel, "3DSCAN");
                        break;
                    default:
                        calibration.SetMeasurementCalibrationType(iLabel, "NONE");
                        break;
                }
            }
            // Timing goes to this slot only, so each label can carry its own integration, lag and
            // read delay.
            if (label.IsTimingValid)
            {
                timing.SetMeasurementTime(iLabel, "INTEGRATION", label.Timing.IntegrationTime);
                timing.SetMeasurementTime(iLabel, "LAG", label.Timing.LagTime);
                timing.SetMeasurementTime(iLabel, "READDELAY", label.Timing.ReadDelay);
            }
            if (label.IsGainValid)
            {
                // From cycle 1 on in a stacker kinetic, the gain comes from the plate's prepare
                // settings keyed by label.Name. Otherwise the label's own gain is used.
                if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                {
                    gain.SetMeasurementGain(iLabel, "VALUE", oState.KineticState.CurrentPlateSettings.PrepareSettings.GetGainAt(label.Name));
                }
                else
                {
                    gain.SetMeasurementGain(iLabel, "VALUE", label.Gain.Gain);
                }
            }
            if (label.IsSettingsValid)
            {
                reading.SetMeasurementRead(iLabel, "NUMBER", label.Settings.Number);
                reading.SetMeasurementRead(iLabel, "SPEED", label.Settings.Rate);
            }
            // As in the prepare path, a missing mirror module skips the mirror even for a valid
            // label.
            if (label.IsMirrorValid && mirror != null)
            {
                if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                {
                    // Stored mirror type for this label name after cycle 0 in stacker kinetics.
                    mirror.SetMeasurementMirror(iLabel, "TYPE", oState.KineticState.CurrentPlateSettings.PrepareSettings.GetMirrorAt(label.Name));
                }
                else
                {
                    mirror.SetMeasurementMirror(iLabel, "TYPE", label.Mirror.MirrorType);
                }
            }
            if (label.IsZPositionValid)
            {
                if (label.ZPosition.ZPosition != null)
                {
                    // Z is applied only if the reader lists a "Z" position for "FIL". On other
                    // instruments the label's Z is ignored without a message.
                    StringRange positions = position.GetPositions("FIL");
                    if (positions.Exists("Z"))
                    {
                        if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
                        {
                            // Starts from this label's name; RefAbsolute swaps in RefName so the
                            // label reuses another label's stored Z.
                            string zName = label.Name;
                            if (label.ZPosition.Mode == ZPositionMode.RefAbsolute)
                            {
                                zName = label.ZPosition.RefName;
                            }
                            position.SetMeasurementPosition(iLabel, "Z", oState.KineticState.CurrentPlateSettings.PrepareSettings.GetZPositionAt(zName));
                        }
                        else
                        {
                            // Uses the label's own Z in cycle 0 and outside stacker kinetics.
                            position.SetMeasurementPosition(iLabel, "Z", label.ZPosition.ZPosition.Value);
                        }
                    }
                }
            }

        }

        #endregion

    }
}
