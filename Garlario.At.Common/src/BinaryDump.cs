using System.Text;

namespace Garlario.At.Common
{
	/// <summary>
	/// Dumps binary and numeric data as text.
	/// </summary>
	public class BinaryDump
	{
		/// <summary>
		/// Constructor for BinaryDump.
		/// </summary>
		public BinaryDump()
		{
		}

		/// <summary>
		/// Gives the width in hex digits of one group. An unknown type returns 0, and Dump then
		/// divides by zero when sizing its buffer.
		/// </summary>
		public static int TypeLength(BinaryDumpType type)
		{
			switch(type)
			{
				case BinaryDumpType.HexByte:
					return 2;
				case BinaryDumpType.HexInt16:
					return 4;
				case BinaryDumpType.HexInt32:
					return 8;
				case BinaryDumpType.HexInt64:
					return 16;
				default:
					break;
			}
			return 0;
		}

		/// <summary>
		/// Dump data as string. Data are shown along with ascii representation
		/// Example : AA BB 01 FF FF 1F 00 00 1F 00 04 0A 00 00 00 00   ..ÿÿ.........
		/// </summary>
		/// <param name="arrBytes">Array containing data.</param>
		/// <param name="offset">Start offset in array.</param>
		/// <param name="count">Number of bytes to dump.</param>
		/// <param name="dumpType">Format to use to dump. When setting dumptype to 32 bits data, will be shown AABB 01FF FF1F 0000 1F00 0400 A000 0000 for example.</param>
		/// <param name="columns">Number of columns displayed per line.</param>
		/// <param name="spacer">Text to use to space each data group.</param>
		/// <returns>Data as string.</returns>
		public static string Dump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns, string spacer)
		{
			return Dump(arrBytes, offset, count, dumpType, columns, spacer, false);
		}

		/// <summary>
		/// Dump data as string.
		/// </summary>
		/// <param name="arrBytes">Array containing data.</param>
		/// <param name="offset">Start offset in array.</param>
		/// <param name="count">Number of bytes to dump.</param>
		/// <param name="dumpType">Format to use to dump. When setting dumptype to 32 bits data, will be shown AABB 01FF FF1F 0000 1F00 0400 A000 0000 for example.</param>
		/// <param name="columns">Number of columns displayed per line.</param>
		/// <param name="spacer">Text to use to space each data group.</param>
		/// <param name="showAscii">If set to <c>true</c> [show ascii].</param>
		/// <returns>Data as string.</returns>
		public static string Dump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns, string spacer, bool showAscii)
		{
			// Initial capacity is only an estimate. It is based on the whole array, not on count.
			StringBuilder sb = new StringBuilder(arrBytes.Length*3 + spacer.Length * arrBytes.Length*3/TypeLength(dumpType) + 3);
			StringBuilder sbHex = new StringBuilder(100);
			StringBuilder sbAscii = new StringBuilder(100);

			int length = TypeLength(dumpType);
			int currentLength=0;
			int currentColumn=0;
			// No bounds check is made. offset+count beyond the array length throws
			// IndexOutOfRangeException.
			for(int i =offset,ic=offset+count;i<ic;i++)
			{
				if (showAscii)
				{
					sbHex.AppendFormat("{0:X2}",arrBytes[i]);
					// Bytes of 32 and above are shown through Convert.ToChar, so 0x7F and above
					// appear as Latin-1 characters and not as dots.
					if (arrBytes[i]>=32)
						sbAscii.Append(System.Convert.ToChar(arrBytes[i]));
					else 
						sbAscii.Append('.');
				}
				else
				{
					sb.AppendFormat("{0:X2}",arrBytes[i]);
				}
				currentLength+= 2;
				// One group is complete when its hex digits reach the type width. For HexInt32
				// that is 4 bytes, or 8 digits.
				if (currentLength==length)
				{
					currentLength = 0;
					currentColumn++;
					if (currentColumn == columns)
					{
						if (showAscii)
						{
							sb.Append(sbHex.ToString());
							sb.Append("   ");
							sb.Append(sbAscii.ToString());
							sbHex.Remove(0,sbHex.Length);
							sbAscii.Remove(0,sbAscii.Length);
						}
						sb.AppendLine();
						currentColumn = 0;
					}
					else
					{
						if (showAscii)
						{
							sbHex.Append(spacer);
							// An extra spacer is added after every fourth group so that columns
							// are visually grouped in fours.
							if (currentColumn % 4 == 0)
							{
								sbHex.Append(spacer);
							}
						}
						else
						{
							sb.Append(spacer);
							if (currentColumn % 4 == 0)
							{
								sb.Append(spacer);
							}
						}
					}
				}
			}

			if (showAscii)
			{
				if (sbHex.Length > 0)
				{
					sb.Append(sbHex.ToString());
					// Pads the last partial line so the ASCII column lines up. With 16 columns, 3
					// filled and spacer " ", 13 remain: 26 + 12 + 3 = 41 spaces.
					int length2 = columns - currentColumn;
					length2 = (length2 * 2) + (spacer.Length * (length2 - 1)) + ((length2 - 1) / 4 * spacer.Length);
					sb.Append(' ', length2);
					sb.Append("   ");
					sb.Append(sbAscii.ToString());
				}
			}
			// A final line break is always appended, even when the last line was already ended.
			sb.AppendLine();
			return sb.ToString();
		}

		public static string TypeFormat(DumpType type)
		{
			switch(type)
			{
				case DumpType.HexByte:
					return "{0:X2}";
				case DumpType.HexInt16:
					return "{0:X4}";
				case DumpType.HexInt32:
					return "{0:X8}";
				case DumpType.HexInt64:
					return "{0:X16}";
				case DumpType.DecByte:
					return "{0,4:D}";
				case DumpType.DecInt16:
					return "{0,6:D}";
				case DumpType.DecInt32:
					return "{0,11:D}";
				case DumpType.DecInt64:
					return "{0,19:D}";
				case DumpType.DecSingle:
					return "{0:R}";
				case DumpType.DecDouble:
					return "{0:R}";
				default:
					return "{0}";
			}
		}

		/// <summary>
		/// Gives the character width used only to estimate the buffer size. An unknown type falls
		/// back to 11.
		/// </summary>
		public static int TypeLength(DumpType type)
		{
			switch(type)
			{
				case DumpType.HexByte:
					return 2;
				case DumpType.HexInt16:
					return 4;
				case DumpType.HexInt32:
					return 8;
				case DumpType.DecByte:
					return 4;
				case DumpType.DecInt16:
					return 6;
				case DumpType.DecInt32:
					return 11;
				case DumpType.DecSingle:
					return 7;
				case DumpType.DecDouble:
					return 15;
				default:
					return 11;
			}
		}

		public static string Dump(int[] arrData, int offset, int count, int columns, DumpType dumpType, string spacer)
		{
				int inTermSpacerSize = 4;
				int column=0;
				int end = offset+count;
				int length = TypeLength(dumpType);
				string format = TypeFormat(dumpType);
				StringBuilder sb = new StringBuilder(arrData.Length*(length+spacer.Length + 2));
				for(int i=offset;i<end;i++)
				{
					// The int overload prints every value through the chosen format. The hex and
					// decimal widths come from TypeFormat.
					sb.AppendFormat(format,arrData[i]);
					column++;
					if (column==columns)
					{
						sb.AppendLine();
						column = 0;
					}
					else						
					{
						sb.Append(spacer);
						if (column % inTermSpacerSize == 0)
						{
							sb.Append(spacer);
						}
					}
				}
				return sb.ToString();
		}

		public static string Dump(double[] arrData, int offset, int count,  int columns, DumpType dumpType, string spacer)
		{
			int inTermSpacerSize = 4;
			int column=0;
			int end=offset+count;
			int length = TypeLength(dumpType);
			string format = TypeFormat(dumpType);
			StringBuilder sb = new StringBuilder(arrData.Length*(length+spacer.Length + 2));
			for(int i=offset;i<end;i++)
			{
				sb.AppendFormat(format,arrData[i]);
				column++;
				if (column==columns)
				{
					sb.AppendLine();
					column = 0;
				}
				else						
				{
					sb.Append(spacer);
					if (column % inTermSpacerSize == 0)
					{
						sb.Append(spacer);
					}
				}
			}
			return sb.ToString();
		}



	}
}
