/*
 * Registers five scan signal keys with display names and array element types in the inherited
 * table, uses a whole-number format (12.6 shows as "13"), and names the value key as the mean
 * value source.
 */
using System;

using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.Core
{
	public class WellDataPresentationLum : WellDataPresentationBase
	{
		public WellDataPresentationLum()
		{
			// Overwrite numberFormatSpecifier
			m_sNumberFormatSpecifier = "0";

			m_oWellDataStrings.Add("SCAN.SIGNAL.COUNTS", new WellDataPresentationBase.DataItem("Counts", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.TICKER", new WellDataPresentationBase.DataItem("Ticker", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALUE", new WellDataPresentationBase.DataItem("Value", Type.GetType("Int32[]")));
			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION", new WellDataPresentationBase.DataItem("Validation", Type.GetType("String[]")));

			m_oWellDataStrings.Add("SCAN.SIGNAL.VALIDATION.DETAILS", new WellDataPresentationBase.DataItem("Validation Details", Type.GetType("String[]")));
		}

		public override string GetMeanValueKey()
		{
			// This key is one registered in the constructor, so the mean is taken from the integer
			// value array.
			return "SCAN.SIGNAL.VALUE";
		}
	}
}
