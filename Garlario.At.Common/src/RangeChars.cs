using System;

namespace Garlario.At.Common
{
	/// <summary>
	/// Fixed characters used in the number_range or list. 
	/// E.g. 1:0.25:3 | 1:4:16 | 1:3:9 | (1:3:9|1:4:16) | 1.2 | 1.3 | 1.4 | 1.1
	/// </summary>
	public enum RangeChars
	{
		/// <summary>
		/// used for Number~Number, results in 1 2 3 4 5 6
		/// </summary>
		FromToDelimiter = (Int32)'~',
		/// <summary>
		/// used for Number:Number:Number, results in 1 1.25 1.50 1.75 2 2.25 2.5 2.75 3
		/// </summary>
		StepDelimiter = (Int32)':',
		/// <summary>
		/// used for Number|Number, results in 1 2
		/// </summary>
		ListDelimiter = (Int32)'|',
		/// <summary>
		/// (
		/// </summary>
		GroupBegin = (Int32)'(',
		/// <summary>
		/// )
		/// </summary>
		GroupEnd = (Int32)')'
	}
}
