using System;
using System.IO;

namespace Garlario.At.Common.Data
{
	/// <summary>
	/// Decodes RDNet frames (layout at the top of RDNetEncoding.cs): text frames to their payload
	/// text, binary blocks to their payload bytes, and a byte stream to the end of a text frame.
	/// A frame that is cut short or has a wrong checksum throws InvalidDataException.
	/// </summary>
	public class RDNetDecoding : Decoding, IDecoding
	{
		public RDNetDecoding()
			: base("RDNet Decoding")
		{
		}

		public override int GetChars(byte[] bytes, int byteIndex, int byteCount, out char[] outchars)
		{
			byte seq;
			return DecodeText(bytes, byteIndex, byteCount, out outchars, out seq);
		}

		public override int GetChars(char[] chars, int charIndex, int charCount, out char[] outchars)
		{
			return GetChars(ToBytes(chars, charIndex, charCount), 0, charCount, out outchars);
		}

		public override int GetCharCount(byte[] bytes, int index, int count)
		{
			int start;
			int length;
			byte seq;
			ParseText(bytes, index, count, out start, out length, out seq);
			return length;
		}

		public override int GetCharCount(char[] chars, int index, int count)
		{
			return GetCharCount(ToBytes(chars, index, count), 0, count);
		}

		public override int GetByteCount(byte[] bytes, int index, int count)
		{
			return count - SizeOfBinaryOverhead;
		}

		public override int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes)
		{
			outbytes = new byte[GetByteCount(bytes, byteIndex, byteCount)];
			return GetBytes(bytes, byteIndex, byteCount, ref outbytes, 0);
		}

		/// <summary>
		/// Copies the payload of a binary block; the checksum must fit.
		/// </summary>
		public override int GetBytes(byte[] bytes, int byteIndex, int byteCount, ref byte[] outbytes, int outbyteIndex)
		{
			int count = GetByteCount(bytes, byteIndex, byteCount);
			if (count < 0) {
				throw new InvalidDataException("RDNet binary block too short.");
			}
			if (RDChecksum.CalcCS(bytes, byteIndex, count) != bytes[byteIndex + byteCount - 1]) {
				throw new InvalidDataException("RDNet binary block checksum error.");
			}
			System.Buffer.BlockCopy(bytes, byteIndex, outbytes, outbyteIndex, count);
			return count;
		}

		public override int SizeOfStringOverhead
		{
			get { return RDNetEncoding.STRING_HEADER + RDNetEncoding.STRING_TRAILER; }
		}

		public override int SizeOfBinaryOverhead
		{
			get { return RDNetEncoding.BINARY_TRAILER; }
		}

		#region stream decoding

		/// <summary>
		/// Call this before each new frame.
		/// </summary>
		public void StreamBytesStart()
		{
			m_eStreamState = DecodingStreamState.None;
			m_iStreamLength = 0;
			m_iPayloadLength = 0;
			m_iPayloadRead = 0;
			m_bChecksum = 0;
		}

		/// <summary>
		/// Feeds one byte; returns Ready when a whole text frame has been fed. Bytes in front of
		/// the STX are counted but skipped.
		/// </summary>
		public DecodingStreamState StreamStringByte(byte byteIn)
		{
			m_iStreamLength++;
			switch (m_eStreamState) {
				case DecodingStreamState.None:
					if (byteIn == RDNetEncoding.STX) {
						m_eStreamState = DecodingStreamState.STX;
					}
					break;
				case DecodingStreamState.STX:
					m_iPayloadLength = byteIn << 8;
					m_bChecksum = byteIn;
					m_eStreamState = DecodingStreamState.Length1;
					break;
				case DecodingStreamState.Length1:
					m_iPayloadLength |= byteIn;
					m_bChecksum ^= byteIn;
					m_eStreamState = DecodingStreamState.Length2;
					break;
				case DecodingStreamState.Length2:
					// sequence number
					m_bChecksum ^= byteIn;
					m_eStreamState = DecodingStreamState.Prefix;
					break;
				case DecodingStreamState.Prefix:
				case DecodingStreamState.Data:
					if (m_iPayloadRead < m_iPayloadLength) {
						m_iPayloadRead++;
						m_bChecksum ^= byteIn;
						m_eStreamState = DecodingStreamState.Data;
					} else if (byteIn == m_bChecksum) {
						m_eStreamState = DecodingStreamState.CS;
					} else {
						m_eStreamState = DecodingStreamState.Error;
					}
					break;
				case DecodingStreamState.CS:
					m_eStreamState = (byteIn == RDNetEncoding.CR) ? DecodingStreamState.CR : DecodingStreamState.Error;
					break;
				case DecodingStreamState.CR:
					m_eStreamState = (byteIn == RDNetEncoding.LF) ? DecodingStreamState.Ready : DecodingStreamState.Error;
					break;
				default:
					// Bytes after Ready or Error leave the stream in Error until StreamBytesStart.
					m_iStreamLength--;
					m_eStreamState = DecodingStreamState.Error;
					break;
			}
			return m_eStreamState;
		}

		public DecodingStreamState StreamBytesState
		{
			get { return m_eStreamState; }
		}

		public int StreamBytesLength
		{
			get { return m_iStreamLength; }
		}

		private DecodingStreamState m_eStreamState = DecodingStreamState.None;
		private int m_iStreamLength = 0;
		private int m_iPayloadLength = 0;
		private int m_iPayloadRead = 0;
		private byte m_bChecksum = 0;

		#endregion

		/// <summary>
		/// Decodes the first text frame found from index on.
		/// </summary>
		protected int DecodeText(byte[] bytes, int index, int count, out char[] outchars, out byte seq)
		{
			int start;
			int length;
			ParseText(bytes, index, count, out start, out length, out seq);
			outchars = System.Text.Encoding.ASCII.GetChars(bytes, start, length);
			return length;
		}

		/// <summary>
		/// Finds the STX, checks length, checksum and CR LF; gives the payload position, its length
		/// and the sequence number.
		/// </summary>
		protected static void ParseText(byte[] bytes, int index, int count, out int start, out int length, out byte seq)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes", "ArgumentNull_Array");
			int end = index + count;
			int stx = Array.IndexOf(bytes, RDNetEncoding.STX, index, count);
			if (stx < 0 || stx + RDNetEncoding.STRING_HEADER > end) {
				throw new InvalidDataException("RDNet frame header missing.");
			}
			length = (bytes[stx + 1] << 8) | bytes[stx + 2];
			seq = bytes[stx + 3];
			start = stx + RDNetEncoding.STRING_HEADER;
			int cs = start + length;
			if (cs + RDNetEncoding.STRING_TRAILER > end) {
				throw new InvalidDataException("RDNet frame incomplete.");
			}
			if (RDChecksum.CalcCS(bytes, stx + 1, length + 3) != bytes[cs]) {
				throw new InvalidDataException("RDNet frame checksum error.");
			}
			if (bytes[cs + 1] != RDNetEncoding.CR || bytes[cs + 2] != RDNetEncoding.LF) {
				throw new InvalidDataException("RDNet frame end missing.");
			}
		}

		private static byte[] ToBytes(char[] chars, int index, int count)
		{
			byte[] bytes = new byte[count];
			for (int i = 0; i < count; i++) {
				bytes[i] = (byte)chars[index + i];
			}
			return bytes;
		}
	}

	/// <summary>
	/// RDNet decoding that also gives the sequence number of a text frame (binary blocks carry
	/// none: 0).
	/// </summary>
	public class RDNetDecodingSeq : RDNetDecoding, IDecodingSeq
	{
		public string GetString(byte[] bytes, out byte seq)
		{
			return new string(GetChars(bytes, out seq));
		}

		public string GetString(byte[] bytes, int index, int count, out byte seq)
		{
			return new string(GetChars(bytes, index, count, out seq));
		}

		public char[] GetChars(byte[] bytes, out byte seq)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes", "ArgumentNull_Array");
			return GetChars(bytes, 0, bytes.Length, out seq);
		}

		public char[] GetChars(byte[] bytes, int index, int count, out byte seq)
		{
			char[] outchars;
			DecodeText(bytes, index, count, out outchars, out seq);
			return outchars;
		}

		public byte[] GetBytes(byte[] bytes, out byte seq)
		{
			seq = 0;
			return GetBytes(bytes);
		}

		public byte[] GetBytes(byte[] bytes, int index, int count, out byte seq)
		{
			seq = 0;
			return GetBytes(bytes, index, count);
		}

		public int GetChars(byte[] bytes, int byteIndex, int byteCount, out char[] outchars, out byte seq)
		{
			return DecodeText(bytes, byteIndex, byteCount, out outchars, out seq);
		}

		public int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, out byte seq)
		{
			seq = 0;
			return GetBytes(bytes, byteIndex, byteCount, out outbytes);
		}

		public int GetBytes(byte[] bytes, int byteIndex, int byteCount, ref byte[] outbytes, int outbyteIndex, out byte seq)
		{
			seq = 0;
			return GetBytes(bytes, byteIndex, byteCount, ref outbytes, outbyteIndex);
		}
	}
}
