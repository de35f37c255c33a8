using System;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.Core 
{
	/// <summary>
	/// Helper class to access well data
	/// </summary>
	public class WellDataPresentationFlu : WellDataPresentationBase
	{
		// data keys for Fluo scan data
		protected const string m_sTagSCAN_SIGNAL_MEAS_COUNTS = "SCAN.SIGNAL.MEAS.COUNTS";
		protected const string m_sTagSCAN_SIGNAL_REF_COUNTS = "SCAN.SIGNAL.REF.COUNTS";
		protected const string m_sTagSCAN_SIGNAL_CALIBRATION_VALUE = "SCAN.SIGNAL.CALIBRATION.VALUE";
		protected const string m_sTagSCAN_SIGNAL_VALUE_RAW = "SCAN.SIGNAL.VALUE.RAW";
		protected const string m_sTagSCAN_SIGNAL_VALUE_MEAN = "SCAN.SIGNAL.VALUE.MEAN";
		protected const string m_sTagSCAN_SIGNAL_VALUE_STD = "SCAN.SIGNAL.VALUE.STD";
		protected const string m_sTagPREPARE_MEASGAIN_COUNTS = "PREPARE.MEASGAIN.VALUE";
		protected const string m_sTagFLUO_PREPARE_REF = "FLUO.PREPARE.REF";

		/// <summary>
		/// Registers the same common and scan keys, in the same order and with the same names, as
		/// WellDataPresentationFP, but none of the polarization keys.
		/// </summary>
		public WellDataPresentationFlu()
		{
			// default number formatter
			m_sNumberFormatSpecifier = "0";
			// declare well data keys and the property of the data item
			m_oWellDataStrings.Add("SCAN.SIGNAL.COUNTS" ,new WellDataPresentationBase.DataItem("Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.TICKER" ,new WellDataPresentationBase.DataItem("Ticker", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALUE" ,new WellDataPresentationBase.DataItem("RFU Values", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION" ,new WellDataPresentationBase.DataItem("Validation", Type.GetType("String")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION.DETAILS" ,new WellDataPresentationBase.DataItem("Validation Details", Type.GetType("String[]")));
			// Fluo scan data
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_MEAS_COUNTS, new DataItem("Measurement Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_REF_COUNTS, new DataItem("Reference Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_CALIBRATION_VALUE, new DataItem("Calibration Value", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_RAW, new DataItem("Raw Value", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_MEAN, new DataItem("RFU Mean", Type.GetType("Double")));
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_STD, new DataItem("RFU Standard Deviation", Type.GetType("Double")));
		}

		#region public API

		/// <summary>
		/// get well mean value key
		/// </summary>
		/// <returns></returns>
		public override string GetMeanValueKey()
		{
			// This returns the same key text as the FP class, so mean values are looked up the
			// same way for both scan types.
			return m_sTagSCAN_SIGNAL_VALUE_MEAN;
		}

		/// <summary>
		/// get Measurement Mode count
		/// </summary>
		public string GetMeasGainKey()
		{
			// The returned key text is "PREPARE.MEASGAIN.VALUE", even though the constant's name
			// ends in COUNTS.
			return m_sTagPREPARE_MEASGAIN_COUNTS;
		}

		/// <summary>
		/// get whether reference counts are measured during the read
		/// </summary>
		public string GetPrepareDataKey()
		{
			return m_sTagFLUO_PREPARE_REF;
		}

		#endregion
	}
}
