/*
 * Fills the base class's m_oWellDataStrings table with scan tag keys, display labels and type
 * names, and sets the number format used for well values. The base class is pointed at the OD
 * value tag as its mean value key. Two extra accessors hand out the cuvette blank tags. All work
 * happens in the constructor; the accessors only return constant strings.
 */
using System;
using Garlario.At.Common.Results;
using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// The WellDataPresentationAbs class defines the default key filter for readers.
	/// </summary>
	public class WellDataPresentationAbs : WellDataPresentationBase
	{
		/// <summary>
		/// These tags are protected constants so that subclasses and the accessors below use
		/// exactly the same key strings as the table entries.
		/// </summary>
		protected const string m_sTagSCAN_SIGNAL_MEAS_COUNTS = "SCAN.SIGNAL.MEAS.COUNTS";
		protected const string m_sTagSCAN_SIGNAL_REF_COUNTS = "SCAN.SIGNAL.REF.COUNTS";
		protected const string m_sTagSCAN_SIGNAL_CALC_FCORR = "SCAN.SIGNAL.CALC.FCORR";
		protected const string m_sTagSCAN_SIGNAL_CALC_ODMAX = "SCAN.SIGNAL.CALC.ODMAX";
		protected const string m_sTagSCAN_SIGNAL_CALC_CORRTRANSMISSION = "SCAN.SIGNAL.CALC.CORRTRANSMISSION";
		protected const string m_sTagSCAN_SIGNAL_VALUE_TRANSMISSION = "SCAN.SIGNAL.VALUE.TRANSMISSION";
		protected const string m_sTagSCAN_SIGNAL_TRANSMISSION_MEAN = "SCAN.SIGNAL.TRANSMISSION.MEAN";
		protected const string m_sTagSCAN_SIGNAL_TRANSMISSION_STD = "SCAN.SIGNAL.TRANSMISSION.STD";
		protected const string m_sTagSCAN_SIGNAL_VALUE_OD = "SCAN.SIGNAL.VALUE.OD";
		protected const string m_sTagSCAN_BLANK_VALUE_OD = "SCAN.BLANK.VALUE.OD"; 
		/// <summary>
		/// Unlike the other tag constants, this one gets no table entry in the constructor and is
		/// only exposed through GetCuvetteBlankTimestamp.
		/// </summary>
		protected const string m_sTagSCAN_BLANK_TIME = "SCAN.BLANK.TIME"; 
		public WellDataPresentationAbs()
		{
			// The custom format "0.####" keeps at most four decimals and drops trailing zeros, so
			// 1.23456 shows as "1.2346" and 2.50 as "2.5".
			m_sNumberFormatSpecifier = "0.####";			
			// The well string table must include any additional keys
			m_oWellDataStrings.Add("SCAN.SIGNAL.COUNTS", 
				new WellDataPresentationBase.DataItem("Counts", Type.GetType("Int32[]")));			
			m_oWellDataStrings.Add("SCAN.SIGNAL.TICKER", 
				new WellDataPresentationBase.DataItem("Ticker", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION", 
				new WellDataPresentationBase.DataItem("Validation", Type.GetType("String")));	
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION.DETAILS", 
				new WellDataPresentationBase.DataItem("Validation Details", Type.GetType("String[]")));	
			// From here on, the keys come from the constants above rather than literals, so that
			// GetMeanValueKey and the blank accessors line up with the table keys.
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_MEAS_COUNTS, 
				new WellDataPresentationBase.DataItem("Measurement Counts", Type.GetType("Int32[]")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_REF_COUNTS, 
				new WellDataPresentationBase.DataItem("Reference Counts", Type.GetType("Int32[]")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_CALC_FCORR, 
				new WellDataPresentationBase.DataItem("F Corrected", Type.GetType("Double")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_CALC_ODMAX, 
				new WellDataPresentationBase.DataItem("OD Max", Type.GetType("Double")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_CALC_CORRTRANSMISSION, 
				new WellDataPresentationBase.DataItem("Trans. Corrected", Type.GetType("Double")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_TRANSMISSION, 
				new WellDataPresentationBase.DataItem("Transmission", Type.GetType("Double[]")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_TRANSMISSION_MEAN, 
				new WellDataPresentationBase.DataItem("Transmission Mean", Type.GetType("Double")));	
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_TRANSMISSION_STD, 
				new WellDataPresentationBase.DataItem("Transmission STD", Type.GetType("Double")));	
			// This OD value entry is the one GetMeanValueKey names.
			m_oWellDataStrings.Add(m_sTagSCAN_SIGNAL_VALUE_OD, 
				new WellDataPresentationBase.DataItem("OD Values", Type.GetType("Double")));	
			m_oWellDataStrings.Add(m_sTagSCAN_BLANK_VALUE_OD, 
				new WellDataPresentationBase.DataItem("Blank OD Values", Type.GetType("Double")));	
		}

		
		/// <summary>
		/// Points the base class at the OD value tag, not at the transmission mean tag, as the mean
		/// value for a well.
		/// </summary>
		public override string GetMeanValueKey()
		{
			return m_sTagSCAN_SIGNAL_VALUE_OD;
		}

		/// <summary>
		/// Both accessors return tag keys, not measured values; callers use the keys to look up the
		/// blank OD and its timestamp.
		/// </summary>
		public string GetCuvetteBlankValueKey() { return m_sTagSCAN_BLANK_VALUE_OD; }
		public string GetCuvetteBlankTimestamp() { return m_sTagSCAN_BLANK_TIME; }
	}
}
