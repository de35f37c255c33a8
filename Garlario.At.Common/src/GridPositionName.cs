using System;
using System.Globalization;
using System.Text;

namespace Garlario.At.Common
{
	/// <summary>
	/// Converts well names like "C4" to row and column numbers and back. The letters name the row
	/// (A..Z, then AA, AB, ...), the digits the column counted from one.
	/// </summary>
	public static class GridPositionName
	{
		/// <summary>
		/// "C4" gives row 2, column 3 zero-based (row 3, column 4 one-based). Throws FormatException
		/// for a name that is not letters followed by digits.
		/// </summary>
		public static void AlphaNumericStringToNumerics(string sName, GridBasedTo basedTo, ref int iRow, ref int iCol)
		{
			string sUpper = sName.Trim().ToUpperInvariant();
			int iLetters = 0;
			int iRowNumber = 0;
			while (iLetters < sUpper.Length && sUpper[iLetters] >= 'A' && sUpper[iLetters] <= 'Z') {
				iRowNumber = iRowNumber * 26 + (sUpper[iLetters] - 'A' + 1);
				iLetters++;
			}
			int iColNumber;
			if (iLetters == 0 || !int.TryParse(sUpper.Substring(iLetters), NumberStyles.None, CultureInfo.InvariantCulture, out iColNumber)) {
				throw new FormatException("Not a well name: '" + sName + "'");
			}
			int iOffset = (basedTo == GridBasedTo.One) ? 0 : 1;
			iRow = iRowNumber - iOffset;
			iCol = iColNumber - iOffset;
		}

		public static string NumericsToAlphaNumericString(int iRow, int iCol, GridBasedTo basedTo)
		{
			int iOffset = (basedTo == GridBasedTo.One) ? 0 : 1;
			return NumericToAlphaString(iRow, basedTo) + (iCol + iOffset).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Zero-based row and column.
		/// </summary>
		public static string NumericsToAlphaNumericString(int iRow, int iCol)
		{
			return NumericsToAlphaNumericString(iRow, iCol, GridBasedTo.Zero);
		}

		/// <summary>
		/// The letters of a row: zero-based 0 gives "A", 25 "Z", 26 "AA".
		/// </summary>
		public static string NumericToAlphaString(int iRow, GridBasedTo basedTo)
		{
			int iNumber = iRow + ((basedTo == GridBasedTo.One) ? 0 : 1);
			if (iNumber < 1) {
				throw new ArgumentOutOfRangeException("iRow");
			}
			StringBuilder sb = new StringBuilder();
			while (iNumber > 0) {
				iNumber--;
				sb.Insert(0, (char)('A' + iNumber % 26));
				iNumber /= 26;
			}
			return sb.ToString();
		}
	}
}
