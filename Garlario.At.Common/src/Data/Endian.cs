namespace Garlario.At.Common.Data
{
	/// <summary>
	/// Byte order swaps between the instrument's (big-endian) words and the host's.
	/// </summary>
	public static class Endian
	{
		public static ushort Reverse(ushort value)
		{
			return (ushort)((value >> 8) | (value << 8));
		}

		public static uint Reverse(uint value)
		{
			return (value >> 24) | ((value >> 8) & 0x0000FF00u) | ((value << 8) & 0x00FF0000u) | (value << 24);
		}

		public static int Reverse(int value)
		{
			return (int)Reverse((uint)value);
		}
	}
}
