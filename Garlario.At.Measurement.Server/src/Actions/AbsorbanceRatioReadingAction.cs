/*
 * Turns an absorbance ratio reading from the script into per-label settings, and later sends those
 * settings to the reader. Parse runs the base parsers first. It then converts each ReadingLabel
 * into an AbsorbanceRatioLabel through ParseLabel, collecting warnings and errors as messages
 * rather than throwing, and finally picks a scan direction. SendParameters walks Labels in order.
 * For each label it sends prepare settings when needed, then measurement settings under the
 * label's index, including a Z position computed by DetermineZHeight. So the order in which Parse
 * adds labels fixes the index the reader sees for each one.
 */
using System;
using System.Collections.Generic;

using Garlario.At.Measurement.Server;
using Garlario.At.Common;
using Garlario.At.Common.MathLib;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Grid;


namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// A AbsorbanceRatioReadingAction represents one or more absorbance readings with ratio results
    /// </summary>
    public class AbsorbanceRatioReadingAction : RatioReadingActionBase, IAbsorbanceRatioReadingAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AbsorbanceRatioReadingAction()
            : base()
        {

        }

        /// <summary>
        /// Parse a MeasurementReading and place it in this action object
        /// assuming the MeasurementReading was converted from XML
        /// with UpdateParameters
        /// </summary>
        public new ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory,
            MeasurementReading oScriptBase, object defaultWavelength, object defaultBandwidth, ReadingTime defaultTiming)
        {
            //stage1: (parse) value extraction
            ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            // A further Parse overload for the same script base runs here, and its messages are
            // appended so the caller gets one combined list.
            oMessages.AddRange(Parse(oParseState, oParsingParent, oParent, classFactory, oScriptBase));

            // Every label is added even when ParseLabel reported errors for it, so problems are
            // carried in the messages, not by leaving labels out.
            foreach (Garlario.At.DocumentManagement.Reader.ReadingLabel readingLabel in this.ScriptBase.ReadingLabels)
            {
                RatioReadingLabelBase outLabel;
                oMessages.AddRange(this.ParseLabel(readingLabel, out outLabel));
                this.AddLabel(outLabel);
            }

            //Setup optimization scan direction
            if(!this.IsScan)
            {//Alternating scan direciton
                // ScanDirection is only stored here; SendParameters later passes it to the reader
                // before any label settings.
                base.ScanDirection = "ALTUP";
            }
            else
            {
                base.ScanDirection = "UP";
            }

            return oMessages;
        }

        /// <summary>
        /// Parse a ReadingLabel and place it in this action object
        /// assuming the ReadingLabel was converted from XML
        /// with UpdateParameters
        /// </summary>
        public ValidationMessages ParseLabel(ReadingLabel readingLabel,out RatioReadingLabelBase outLabel )
        {
            //stage1: (parse) value extraction
            ValidationMessages oMessages = new ValidationMessages();

            AbsorbanceRatioLabel absorbanceRatioLabel = new AbsorbanceRatioLabel(readingLabel);
            outLabel = absorbanceRatioLabel;

            #region Label Name

            // An empty name is only a warning. The default is built from NumberOfLabels before
            // AddLabel runs for this label, e.g. Label2 when two labels are already held.
            if (readingLabel.Name.Length > 0)
            {
                absorbanceRatioLabel.Name = readingLabel.Name;
            }
            else
            {
                absorbanceRatioLabel.Name = String.Format("Label{0}", NumberOfLabels);
                oMessages.Add(new ValidationMessage(ValidationMessageType.Warning,
                    readingLabel.ID, "Missing label name in Absorbance ratio label; using default label name " + absorbanceRatioLabel.Name));
            }
            #endregion

            #region Excitation Filter

            // A missing filter is only a warning here, but the separate IsExFilterValid check
            // below can still add an error for the same label.
            if (readingLabel.ExFilter == null)
            {//No Excitation filter
                oMessages.Add(new ValidationMessage(ValidationMessageType.Warning,
                    readingLabel.ID, "Missing excitation filter settings in Absorbance ratio label " + absorbanceRatioLabel.Name));
            }
            else
            {
                // Only the usage strings FI and ABS are accepted, and CompareTo is case-sensitive,
                // so a lower-case value is reported as illegal.
                if ((absorbanceRatioLabel.ExFilter.Usage.CompareTo("FI") != 0) &&
                    (absorbanceRatioLabel.ExFilter.Usage.CompareTo("ABS") != 0))
                {
                    oMessages.Add(new ValidationMessage(ValidationMessageType.Error,
                                        readingLabel.ID, "Illegal excitation filter type defined in Absorbance label " + readingLabel.Name));
                }
            }

            //Excitation filter has been defined,... is valid?
            if (!absorbanceRatioLabel.IsExFilterValid)
            {
                oMessages.Add(new ValidationMessage(ValidationMessageType.Error,
                    readingLabel.ID, "Missing excitation filter definition for Absorbance label " + readingLabel.Name));
            }
            #endregion

            #region Timing
            // Missing timing and missing reading settings are each errors, unlike a missing name.
            if (!absorbanceRatioLabel.IsTimingValid)
            {//No Timing defined
                oMessages.Add(new ValidationMessage(ValidationMessageType.Error,
                            readingLabel.ID, "Missing timing definition for Absorbance label " + readingLabel.Name));
            }
            #endregion

            #region Reading Settings
            if (!absorbanceRatioLabel.IsSettingsValid)
            {//No Reading settings defined
                oMessages.Add(new ValidationMessage(ValidationMessageType.Error,
                            readingLabel.ID, "Missing reading settings definition for Absorbance label " + readingLabel.Name));
            }
            #endregion

            // outLabel is assigned before any check, so the caller always receives a label,
            // whatever the messages say.
            return oMessages;
        }

        /// <summary>
        /// Sends Measurement Parameters to the reader
        /// </summary>
        public override void SendParameters(IRunState oState)
        {
            IMeasurement measurement = oState.Reader.Measurement;
            IBeam beam = oState.Reader.Beam;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;
            IExcitation excitation = oState.Reader.Excitation;

            // Direction and label count are sent before any per-label settings.
            measurement.SetScanDirection(ScanDirection);
            measurement.SetNumberOfLabels(NumberOfLabels);

            // The beam diameter is sent only when it is positive and the reader exposes a beam
            // interface.
            if(this.BeamDiameter > 0 && beam != null)
            {
                beam.SetBeam("DIAMETER", this.BeamDiameter);
            }

            for (int iLabel = 0; iLabel < Labels.Count; iLabel++)
            {
                IAbsorbanceRatioLabel label = Labels[iLabel] as IAbsorbanceRatioLabel;

                // Per-label prepare settings are sent only for multi-measurements on readers that
                // cannot share a single prepare wavelength. Otherwise only measurement settings go
                // out.
                if (this.IsMultiMeasurement && !measurement.SupportsAbsorbanceMultiMeasurementsWithSinglePrepareWavelength)
                {
                    SendPrepareParameters(oState, label);
                }

                // iLabel is the label's position in Labels, and the reader uses it to keep each
                // label's settings apart.
                SendMeasurementParameters(oState, iLabel, label);
            }
        }

        /// <summary>
        /// Send Prepare Parameters for Label
        /// </summary>
        /// <param name="oState">Run State</param>
        /// <param name="label">Label</param>
        public static void SendPrepareParameters(IRunState oState, IAbsorbanceRatioLabel label)
        {
            IExcitation excitation = oState.Reader.Excitation;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;

            // The same excitation values are sent as the prepare excitation; bandwidth and
            // attenuation pass through Convert.ToInt32 before sending.
            excitation.SetPrepareExcitation(new NumRange(label.ExFilter.Wavelength), Convert.ToInt32(label.ExFilter.Bandwidth),
                Convert.ToInt32(label.ExFilter.Attenuation), label.ExFilter.Usage);

            // Timing and reading settings are sent only when valid, so a label with invalid timing
            // still sends its excitation.
            if (label.IsTimingValid)
            {
                timing.SetPrepareTime("READDELAY", label.Timing.ReadDelay);
            }

            if (label.IsSettingsValid)
            {
                reading.SetPrepareRead("NUMBER", label.Settings.Number);
                reading.SetPrepareRead("SPEED", label.Settings.Rate);
            }
        }

        /// <summary>
        /// Send Measurement Parameters for Label
        /// </summary>
        /// <param name="oState">Run State</param>
        /// <param name="iLabel">Label Index</param>
        /// <param name="label">Label</param>
        public static void SendMeasurementParameters(IRunState oState, int iLabel, IAbsorbanceRatioLabel label)
        {
            IExcitation excitation = oState.Reader.Excitation;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;
            IPosition position = oState.Reader.Position;

            // The measurement excitation is tied to the label index, while the prepare call above
            // carries no index.
            excitation.SetMeasurementExcitation(iLabel, new NumRange(label.ExFilter.Wavelength), Convert.ToInt32(label.ExFilter.Bandwidth),
                Convert.ToInt32(label.ExFilter.Attenuation), label.ExFilter.Usage);

            if (label.IsTimingValid)
            {
                timing.SetMeasurementTime(iLabel, "READDELAY", label.Timing.ReadDelay);
            }

            if (label.IsSettingsValid)
            {
                reading.SetMeasurementRead(iLabel, "NUMBER", label.Settings.Number);
                reading.SetMeasurementRead(iLabel, "SPEED", label.Settings.Rate);
            }

            if (position != null)
            {
                // Z is set only when the reader has a position interface and reports an ABS Z
                // range; otherwise no Z is sent for this label.
                NumRange zRange = position.GetPositionRange("ABS","Z");
                if (zRange != null)
                {
                    int zHeight = DetermineZHeight(oState, zRange);
                    position.SetMeasurementPosition(iLabel, "Z", zHeight);
                }
            }            
        }

        /// <summary>
        /// Determine Z Height for the current run state
        /// </summary>
        public static int DetermineZHeight(IRunState oState, NumRange oRange)
        {
            // The height is usable height plus a fixed 6000, minus 30% of the well depth, floored
            // to the range step and capped at its maximum. For example, usable height 10000 and
            // well depth 11000 give 16000 − 3300 = 12700. A step of 250 floors this to 12500, and
            // a Max of 12000 caps it at 12000.
            int nUsableHeight = 0;
            int nDepthToZero = 6000;
            double nWellDepthCorrectionFactor = 0.3;
            int nCompensatedUsableHeight = 0;
            int nZAdd = 0;

            nUsableHeight = SampleCaseAction.GetUsableHeight(oState.ActiveSampleCase);
            nCompensatedUsableHeight = (nUsableHeight + nDepthToZero);
            // The cast truncates the fractional part of depth × 0.3.
            nZAdd = (int)(SampleCaseAction.GetWellDepth(oState.ActiveSampleCase) * nWellDepthCorrectionFactor);
            int nHeight = nCompensatedUsableHeight - nZAdd;
            // Integer division floors positive heights to a multiple of Step and moves negative
            // ones toward zero. A Step of 0 throws DivideByZeroException.
            nHeight = (nHeight / oRange.Step) * oRange.Step;

            // Only the upper bound of the range is applied; the result is not raised to the range
            // minimum.
            return System.Math.Min(nHeight, oRange.Max);            
        }
    }
}
