using System;
using System.Collections.Generic;
using Garlario.At.Measurement.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.Common.Results;
using Garlario.At.Common;
using Garlario.At.Communication.Common;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Luminescence label
	/// </summary>
	public class LuminescenceRatioLabel : RatioReadingLabelBase, ILuminescenceRatioLabel
	{

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public LuminescenceRatioLabel(ReadingLabel sourceLabel)
			: base(sourceLabel)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Set/Get emission filter
		/// </summary>
		public ReadingFilter EmFilter
		{
			// Stored on the wrapped ReadingLabel, so the label and its script base always agree.
			set { ScriptBase.EmFilter = value; }
			get { return ScriptBase.EmFilter; }
		}

		/// <summary>
		/// Set/Get ReadingTimes
		/// </summary>
		public ReadingTime Timing
		{
			set { ScriptBase.Timing = value; }
			get { return ScriptBase.Timing; }
		}

		/// <summary>
		/// Is EmFilter valid ?
		/// </summary>
		public bool IsEmFilterValid
		{
			// Null when the label has no emission filter.
			get { return (EmFilter != null); }
		}

		/// <summary>
		/// Is timing valid ?
		/// </summary>
		public bool IsTimingValid
		{
			get { return (Timing != null); }
		}

		/// <summary>
		/// Number Of Excitation wavelength
		/// </summary>
		public override int NumberOfExWavelengths
		{
			// Luminescence uses no excitation wavelength.
			get { return 0; }
		}

		/// <summary>
		/// Number Of Emission wavelengths
		/// </summary>
		public override int NumberOfEmWavelengths
		{
			get
			{
				// Throws when EmFilter is null; call only on a label that passed IsEmFilterValid.
				NumRange emRange = new NumRange(this.EmFilter.Wavelength);
				return emRange.Count;
			}
		}

		#endregion //Properties

		#region method Clone

		/// <summary>
		/// Clone this object
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Clones the wrapped ReadingLabel, so the copy does not share script state with this
			// label.
			return new LuminescenceRatioLabel(ScriptBase.Clone());
		}
		#endregion
	}

	/// <summary>
	/// Luminescence ratio
	/// </summary>
	public class LuminescenceRatioReadingAction : RatioReadingActionBase, ILuminescenceRatioReadingAction
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public LuminescenceRatioReadingAction()
		{
		}

		#endregion //Constructor

		#region Public properties

		/// <summary>
		/// Reference time span
		/// </summary>
		public TimeSpan RefTimeSpan
		{
			get { return ScriptBase.RefTimeSpan; }
			set { ScriptBase.RefTimeSpan = value; }
		}

		/// <summary>
		/// Maximum deviation compared to reference time
		/// </summary>
		public TimeSpan RefTimeMaxDeviation
		{
			get { return ScriptBase.RefTimeMaxDeviation; }
			set { ScriptBase.RefTimeMaxDeviation = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Parse
		/// </summary>
		/// <param name="oParseState"></param>
		/// <param name="oParsingParent"></param>
		/// <param name="oParent"></param>
		/// <param name="classFactory"></param>
		/// <param name="oScriptBase"></param>
		/// <returns></returns>
		public new ValidationMessages Parse(IParseState oParseState,
											IAction oParsingParent,
											IAction oParent,
											IFactory classFactory,
											MeasurementReading oScriptBase)
		{
			// Both base Parse overloads run, in this order, and their messages are combined.
			ValidationMessages oValidationMessages =
				base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

			oValidationMessages.AddRange(
				base.Parse(oParseState, oParsingParent, oParent, classFactory, oScriptBase));

			RatioReadingLabelBase tempLabel;
			// Every label is added even when it has errors; callers must check the returned
			// messages.
			foreach (ReadingLabel label in oScriptBase.ReadingLabels)
			{
				oValidationMessages.AddRange(this.ParseLabel(label, out tempLabel));
				AddLabel(tempLabel);
			}

			// Ratio readings always scan upward, whatever the script sets.
			this.ScanDirection = "UP";
			return oValidationMessages;
		}

		/// <summary>
		/// Parse Label
		/// </summary>
		/// <param name="readingLabel"></param>
		/// <returns></returns>
		public ValidationMessages ParseLabel(ReadingLabel readingLabel,
											 out RatioReadingLabelBase outLabel)

		{
			ValidationMessages oValidationMessages = new ValidationMessages();
			LuminescenceRatioLabel myLabel = new LuminescenceRatioLabel(readingLabel);
			outLabel = myLabel;

			// having label name?
			if (readingLabel.Name.Length > 0)
			{
				myLabel.Name = readingLabel.Name;
			}
			else
			{
				// A default name uses the current label count, so the first unnamed label gets
				// "Label0" if none were added before.
				myLabel.Name = string.Format("Label{0}", this.NumberOfLabels);
				oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Warning,
															  readingLabel.ID,
															  "Missing label name in luminescence ratio label; using default label name " + myLabel.Name));
			}

			// having emission filter?
			if (readingLabel.EmFilter == null)
			{
				oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Warning,
															  readingLabel.ID,
															  "Missing emission filter settings in luminescence ratio label " + myLabel.Name));
			}
			// change EmFilter check avoid MP script errors in case Filter: usage is not OD|BRET
			else
			{
				// Only the usages OD, BRET and EMPTY are accepted; CompareTo is culture-sensitive
				// and matches case exactly.
				if ((myLabel.EmFilter.Usage.CompareTo("OD") != 0) &&
					(myLabel.EmFilter.Usage.CompareTo("BRET") != 0) &&
		         (myLabel.EmFilter.Usage.CompareTo("EMPTY") != 0))
		         {
		         oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Error,
		         readingLabel.ID,
		         "Illegal filter type defined in luminescence label " + readingLabel.Name));
		}
			}

			// A missing filter gives a warning above and an error here, so it always yields two
			// messages.
			if (!myLabel.IsEmFilterValid)
			{
				oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Error,
															  readingLabel.ID,
															  "Missing emission filter definition for luminescence label " + readingLabel.Name));
			}
			else
			{
				// Wavelength, bandwidth and usage are checked separately, so one label can report
				// up to three errors.
				if (myLabel.EmFilter.Wavelength.Length == 0)
				{
					oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Error,
																  readingLabel.ID,
																  "Missing wavelength definition for luminescence label " + readingLabel.Name));
				}
				if (myLabel.EmFilter.Bandwidth.Length == 0)
				{
					oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Error,
																  readingLabel.ID,
																  "Missing bandwidth definition for luminescence label " + readingLabel.Name));
				}
				if (myLabel.EmFilter.Usage.Length == 0)
				{
					oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Error,
																  readingLabel.ID,
																  "Missing usage definition for luminescence label " + readingLabel.Name));
				}
			}

			// Timing is optional for sending but required for parsing without error.
			if (!myLabel.IsTimingValid)
			{
				oValidationMessages.Add(new ValidationMessage(ValidationMessageType.Error,
															  readingLabel.ID,
															  "Missing timing defintion for luminescence label " + readingLabel.Name));
			}

			return oValidationMessages;
		}

		/// <summary>
		/// Max TimeOut for MeasurementAction
		/// </summary>
		/// <param name="maxIntegrationTime"></param>
		/// <param name="maxDarkTime"></param>
		public void GetMaxTiming(ref int maxIntegrationTime, ref int maxDarkTime)
		{
			// Both outputs are reset first; labels without timing add nothing, so with no timed
			// labels both stay 0.
			maxDarkTime = 0;
			maxIntegrationTime = 0;
			// The cast throws if Labels holds a label that is not a LuminescenceRatioLabel.
			foreach (LuminescenceRatioLabel label in this.Labels)
			{
				if (label.IsTimingValid)
				{
					maxDarkTime = Math.Max(label.Timing.Dark, maxDarkTime);
					maxIntegrationTime = Math.Max(label.Timing.IntegrationTime, maxIntegrationTime);
				}
			}
		}

		/// <summary>
		/// Send only beam parameter to measurement instrument
		/// </summary>
		/// <param name="oState"></param>
		public void SendBeamParameters(IRunState oState)
		{
			IBeam oBeam = oState.Reader.Beam;

			// set beam parameter
			if (BeamDiameter > 0 && (oBeam != null))
			{
				// Beam settings are skipped when the diameter is zero or negative or the reader
				// has no beam unit.
				oBeam.SetBeam("DIAMETER", BeamDiameter);
			}
		}

		/// <summary>
		/// Send parameters to measurement instrument
		/// </summary>
		/// <param name="oState"></param>
		public override void SendParameters(IRunState oState)
		{
			// Scan direction and label count go out before the per-label settings, which are
			// indexed against that count.
			IMeasurement oMeasurement = oState.Reader.Measurement;
			IBeam oBeam = oState.Reader.Beam;

			// Set scan direction
			oMeasurement.SetScanDirection(this.ScanDirection);

			// Set number of labels
			oMeasurement.SetNumberOfLabels(this.NumberOfLabels);

			// set beam parameter
			if (BeamDiameter > 0 && (oBeam != null))
			{
				oBeam.SetBeam("DIAMETER", BeamDiameter);
			}

			// Set settings for labels
			int iLabel = 0;
			// The label index follows the order in which labels were added, starting at 0.
			foreach (ILuminescenceRatioLabel label in this.Labels)
			{
				SendMeasurementParameters(oState, iLabel, label);
				iLabel++;
			}
		}

		/// <summary>
		/// Sends one label's prepare settings without a label index.
		/// </summary>
		public static void SendPrepareParameters(IRunState oState, ILuminescenceRatioLabel label)
		  {
			  IEmission oEmission = oState.Reader.Emission;
			  ITiming oTiming = oState.Reader.Timing;

			  // send only prepare parameter
			  oEmission.SetPrepareEmission(Convert.ToInt32(label.EmFilter.Wavelength),
				  Convert.ToInt32(label.EmFilter.Bandwidth),
				  Convert.ToInt32(label.EmFilter.Attenuation),
				  label.EmFilter.Usage);

			  // send timing parameters for measurement
			  if (label.IsTimingValid)
			  {
				  // Dark time is never sent here; only integration time and read delay are sent.
				  oTiming.SetPrepareTime("INTEGRATION", label.Timing.IntegrationTime);
				  oTiming.SetPrepareTime("READDELAY", label.Timing.ReadDelay);
			  }
		  }

		  /// <summary>
		  /// Send settings for a specific luminescence label to measurement instrument
		  /// </summary>
		  /// <param name="oState"></param>
		  /// <param name="iLabel"></param>
		  /// <param name="label"></param>
		  public static void SendMeasurementParameters(IRunState oState,
												 int iLabel,
												 ILuminescenceRatioLabel label)
		  {
			  // EmFilter must be non-null; a label with no filter throws here.
			  IEmission oEmission = oState.Reader.Emission;
			  ITiming oTiming = oState.Reader.Timing;

			  // send emission parameters
			  oEmission.SetMeasurementEmission(iLabel,
				Convert.ToInt32(label.EmFilter.Wavelength),
				Convert.ToInt32(label.EmFilter.Bandwidth),
				Convert.ToInt32(label.EmFilter.Attenuation),
				label.EmFilter.Usage);


			// send timing parameters for measurement
			if (label.IsTimingValid)
			{
				oTiming.SetMeasurementTime(iLabel,
					"INTEGRATION",
					label.Timing.IntegrationTime);
				oTiming.SetMeasurementTime(iLabel,
					"READDELAY",
					label.Timing.ReadDelay);
			}
		}

		#endregion
	}
}
