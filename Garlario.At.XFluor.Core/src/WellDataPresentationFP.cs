using System;
using Garlario.At.Common.Results;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Core 
{
	/// <summary>
	/// Helper class to access well data
	/// </summary>
	public class WellDataPresentationFP : WellDataPresentationBase
	{
		// data keys for FP scan data
		protected const string m_sTagSCAN_SIGNAL_MEAS_COUNTS = "SCAN.SIGNAL.MEAS.COUNTS";
		/// <summary>
		/// These key texts are shared with WellDataPresentationFlu and are matched exactly as
		/// written, so a spelling change in one class separates it from the other and from data
		/// already stored under the old key.
		/// </summary>
		protected const string m_sTagSCAN_SIGNAL_REF_COUNTS = "SCAN.SIGNAL.REF.COUNTS";
		protected const string m_sTagSCAN_SIGNAL_CALIBRATION_VALUE = "SCAN.SIGNAL.CALIBRATION.VALUE";
		protected const string m_sTagSCAN_SIGNAL_VALUE_RAW = "SCAN.SIGNAL.VALUE.RAW";
		protected const string m_sTagSCAN_SIGNAL_VALUE_MEAN = "SCAN.SIGNAL.VALUE.MEAN";
		protected const string m_sTagSCAN_SIGNAL_VALUE_STD = "SCAN.SIGNAL.VALUE.STD";
		protected const string m_sTagPREPARE_MEASGAIN_COUNTS = "PREPARE.MEASGAIN.VALUE";
		protected const string m_sTagFLUO_PREPARE_REF = "FLUO.PREPARE.REF";
		// FP polarization data
		protected const string m_sTagSCAN_POLARIZATION_GFACTOR = "SCAN.POLARIZATION.GFACTOR";
		protected const string m_sTagSCAN_POLARIZATION_BLANK_PARALLEL = "SCAN.POLARIZATION.BLANK.PARALLEL";
		protected const string m_sTagSCAN_POLARIZATION_BLANK_PERPENDICULAR = "SCAN.POLARIZATION.BLANK.PERPENDICULAR";
		protected const string m_sTagSCAN_POLARIZATION_INTESITY_PARALLEL = "SCAN.POLARIZATION.INTESITY.PARALLEL";
		protected const string m_sTagSCAN_POLARIZATION_INTESITY_PERPENDICULAR = "SCAN.POLARIZATION.INTESITY.PERPENDICULAR";
		protected const string m_sTagSCAN_POLARIZATION_INTESITY_TOTAL = "SCAN.POLARIZATION.INTESITY.TOTAL";
		protected const string m_sTagSCAN_POLARIZATION_ANISOTROPY_VALUE = "SCAN.POLARIZATION.ANISOTROPY.VALUE";
		protected const string m_sTagSCAN_POLARIZATION_VALUE = "SCAN.POLARIZATION.VALUE";
		protected const string m_sTagSCAN_POLARIZATION_MEAN = "SCAN.POLARIZATION.MEAN";
		protected const string m_sTagSCAN_POALRIZATION_STD = "SCAN.POALRIZATION.STD";
		protected const string m_sTagSCAN_POLARIZATION_VALIDATION = "SCAN.POLARIZATION.VALIDATION";
		protected const string m_sTagSCAN_POLARIZATION_VALIDATION_DETAILS = "SCAN.POLARIZATION.VALIDATION.DETAILS";

		/// <summary>
		/// Registers the common signal keys first, then the scan keys, then the polarization keys.
		/// The first two groups match WellDataPresentationFlu, so both classes present shared data
		/// under the same display names.
		/// </summary>
		public WellDataPresentationFP()
		{
			// default number formatter
			m_sNumberFormatSpecifier = "0";
			// declare well data keys and the property of the data item
			m_oWellDataStrings.Add("SCAN.SIGNAL.COUNTS" ,new WellDataPresentationBase.DataItem("Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.TICKER" ,new WellDataPresentationBase.DataItem("Ticker", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALUE" ,new WellDataPresentationBase.DataItem("RFU Values", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION" ,new WellDataPresentationBase.DataItem("Validation", Type.GetType("String")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION.DETAILS" ,new WellDataPresentationBase.DataItem("Validation Details", Type.GetType("String[]")));
			// FP scan data
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_MEAS_COUNTS, new DataItem("Measurement Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_REF_COUNTS, new DataItem("Reference Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_CALIBRATION_VALUE, new DataItem("Calibration Value", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_RAW, new DataItem("Raw Value", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_MEAN, new DataItem("RFU Mean", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_STD, new DataItem("RFU Standard Deviation", Type.GetType("Double")));
			// FP polarization data
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_GFACTOR, new DataItem("Polarization G-Factor", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_BLANK_PARALLEL, new DataItem("Polarization Blank Parallel", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_BLANK_PERPENDICULAR, new DataItem("Polarization Blank Perpendicular", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_INTESITY_PARALLEL, new DataItem("Polarization Instensity Parallel", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_INTESITY_PERPENDICULAR, new DataItem("Polarization Instensity Perpendicular", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_INTESITY_TOTAL, new DataItem("Polarization Instensity Total", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_ANISOTROPY_VALUE, new DataItem("Polarization Anisotropy", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_VALUE, new DataItem("Polarization Value", Type.GetType("Double[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_MEAN, new DataItem("Polarization Mean Value", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POALRIZATION_STD, new DataItem("Polarization Standard Deviation", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_VALIDATION, new DataItem("Polarization Validation", Type.GetType("String")));
			m_oWellDataStrings.Add(m_sTagSCAN_POLARIZATION_VALIDATION_DETAILS, new DataItem("Polarization Validation Details", Type.GetType("String")));
		}

		/// <summary>
		/// get the letter of the number format rule for Anisotropy values
		/// </summary>
		public string NumberFormatSpecifierAnisotropy
		{
			// Anisotropy uses the general format so fractional values keep their digits, for example
			// 0.27 is shown as 0.27.
			get
			{
				return "G";
			}
		}

		/// <summary>
		/// get well mean value key
		/// </summary>
		/// <returns></returns>
		public override string GetMeanValueKey()
		{
			// The mean key is the same text in both presentation classes, so callers that use the
			// base type read the same stored item for either scan type.
			return m_sTagSCAN_SIGNAL_VALUE_MEAN;
		}

		/// <summary>
		/// get Measurement Mode count
		/// </summary>
		public string GetMeasGainKey()
		{
			return m_sTagPREPARE_MEASGAIN_COUNTS;
		}

		/// <summary>
		/// get whether reference counts are measured during the read
		/// </summary>
		public string GetPrepareDataKey()
		{
			return m_sTagFLUO_PREPARE_REF;
		}

		/// <summary>
		/// get the G-factor for polarization values
		/// </summary>
		public string GetGFactorKey()
		{
			return m_sTagSCAN_POLARIZATION_GFACTOR;
		}

		/// <summary>
		/// get key for obtaining the value for polarization intensity parallel
		/// </summary>
		public string GetPolarizationIntensityParallelKey()
		{
			return m_sTagSCAN_POLARIZATION_INTESITY_PARALLEL;
		}

		/// <summary>
		/// get key for obtaining the value for polarization intensity perpendicular
		/// </summary>
		public string GetPolarizationIntensityPerpendicularKey()
		{
			return m_sTagSCAN_POLARIZATION_INTESITY_PERPENDICULAR;
		}

		/// <summary>
		/// get key for obtaining the value for polarization intensity total
		/// </summary>
		public string GetPolarizationIntensityTotalKey()
		{
			return m_sTagSCAN_POLARIZATION_INTESITY_TOTAL;
		}

		/// <summary>
		/// get key for obtaining the value for polarization anisotropy
		/// </summary>
		public string GetPolarizationAnisotropyKey()
		{
			return m_sTagSCAN_POLARIZATION_ANISOTROPY_VALUE;
		}

		/// <summary>
		/// get the key for accessing the polarization mean value
		/// </summary>
		public string GetPolarizationMeanValueKey()
		{
			return m_sTagSCAN_POLARIZATION_MEAN;
		}

		/// <summary>
		/// get the key for accessing the polarization value
		/// </summary>
		public string GetPolarizationValueKey()
		{
			return m_sTagSCAN_POLARIZATION_VALUE;
		}

		/// <summary>
		/// get the key for accessing the polarization validation
		/// </summary>
		public string GetPolarizationValidationKey()
		{
			return m_sTagSCAN_POLARIZATION_VALIDATION;
		}

		/// <summary>
		/// get the key for accessing the polarization validation details
		/// </summary>
		public string GetPolarizationValidationDetailsKey()
		{
			return m_sTagSCAN_POLARIZATION_VALIDATION_DETAILS;
		}

		/// <summary>
		/// get the key for accessing the polarization blank parallel
		/// </summary>
		public string GetPolarizationBlankParallelKey()
		{
			return m_sTagSCAN_POLARIZATION_BLANK_PARALLEL;
		}

		/// <summary>
		/// get the key for accessing the polarization blank perpendicular
		/// </summary>
		public string GetPolarizationBlankPerpendicularKey()
		{
			return m_sTagSCAN_POLARIZATION_BLANK_PERPENDICULAR;
		}
	}
}
