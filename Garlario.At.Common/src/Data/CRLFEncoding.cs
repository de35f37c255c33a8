#region using

using System;
using System.Text;

#endregion


namespace Garlario.At.Common.Data
{
	/// <summary>
	/// Enocding class. Simply append/detach CR and LF.
	/// </summary>
	public class CRLFEncoding : Encoding, IEncoding
	{
		public const byte CR = 13;
		public const byte LF = 10;

		private int sizeofCR
		{
			get { return 1; }
		}
		private int sizeofLF
		{
			get { return 1; }
		}


		/// <summary>
		/// Constructor of the CRLFEncoding class.
		/// </summary>
		public CRLFEncoding() : base("Null Encoding")
		{
		}


		/// <summary>
		/// Gets the bytes for a specified string.
		/// </summary>
		/// <param name="chars">Char array with the to encode string data.</param>
		/// <param name="charIndex">The index in chars where the string encoding starts.</param>
		/// <param name="charCount">Number if chars going to encode.</param>
		/// <param name="bytes">Output byte array.</param>
		/// <param name="byteIndex">The index in bytes where the encoded string starts.</param>
		/// <returns>Size of bytes got by encoding string.</returns>
		public override int GetBytes(char[] chars, int charIndex, int charCount, out byte[] bytes, int byteIndex)
		{
			// Text goes through ASCII, so characters outside ASCII are turned into its replacement
			// byte.
			ASCIIEncoding _wrapperEncoding = new ASCIIEncoding();

			// calculate necessary size of encoded bytes
			int byteCount = GetByteCount(chars, charIndex, charCount);
			// create new binary array
			bytes = new byte[byteIndex + byteCount];

			// get encoded data from wrapped encoding
			int endOfStringIndex = byteIndex + _wrapperEncoding.GetBytes(chars, charIndex, charCount, bytes, byteIndex);

			// add CR
			bytes[endOfStringIndex] = CR;
			// add LF
			bytes[endOfStringIndex + sizeofCR] = LF;
			// return size of encoded data
			return byteCount;
		}


		/// <summary>
		/// Gets the bytes for specified binary data.
		/// </summary>
		/// <param name="bytes">Input byte array.</param>
		/// <param name="byteIndex">The index in bytes where the encoding starts.</param>
		/// <param name="byteCount">Number if byte going to encode.</param>
		/// <param name="outbytes">Output byte array.</param>
		/// <param name="outbyteIndex">Index in outbytes at wich the encoded data starts.</param>
		/// <returns>Size of binary data after encoding.</returns>
		public override int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, int outbyteIndex)
		{
			// calculate size of encoded data
			int size = GetByteCount(bytes, byteIndex, byteCount);
			// create new array
			outbytes = new byte[size];
			// simple copy
			System.Buffer.BlockCopy(bytes, byteIndex, outbytes, 0, byteCount);

			// CR goes right after the copied bytes, so byteCount plus two is the returned size.
			int endOfStringIndex = byteCount;
			// add CR
			outbytes[endOfStringIndex] = CR;
			// add LF
			outbytes[endOfStringIndex + sizeofCR] = LF;

			return size;
		}


		/// <summary>
		/// Gets the number of bytes needed to encode characters.
		/// </summary>
		/// <param name="chars">Char array.</param>
		/// <param name="index">The index at chars where encoding starts.</param>
		/// <param name="count">Number of characters to encode.</param>
		/// <returns>Number of bytes.</returns>
		public override int GetByteCount(char[] chars, int index, int count)
		{
			ASCIIEncoding _wrapperEncoding = new ASCIIEncoding();
			// simply get byte number of wrapped encoding
			int numberOfStringBytes = _wrapperEncoding.GetByteCount(chars, index, count);
			// add bytes for CR and LF
			return numberOfStringBytes + sizeofCR + sizeofLF;
		}


		/// <summary>
		/// Gets the number of bytes needed to encode binary data.
		/// </summary>
		/// <param name="bytes">Input binary byte array.</param>
		/// <param name="index">Index where encoding starts.</param>
		/// <param name="count">Number of byte to encode</param>
		/// <returns>Byte number of encoded data</returns>
		public override int GetByteCount(byte[] bytes, int index, int count)
		{
			int numberOfStringBytes = count;
			// add bytes for CR and LF
			return numberOfStringBytes + sizeofCR + sizeofLF;
		}


		/// <summary>
		/// Gets the number of bytes added to a encoded string.
		/// </summary>
		public override int SizeOfStringOverhead
		{
			get { return sizeofCR + sizeofLF; }
		}

		/// <summary>
		/// Gets the number of bytes added to encoded binary data.
		/// </summary>
		public override int SizeOfBinaryOverhead
		{
			// GetBytes on bytes appends CR and
			// LF.
			get { return sizeofCR + sizeofLF; }
		}
	}
}
