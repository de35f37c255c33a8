/*
 * RDNet frame layout (used by RDNetEncoding, RDNetEncodingSeq, RDNetDecoding, RDNetDecodingSeq; the driver, the
 * simulators and the USB port all frame through these classes):
 *
 *   text frame:   STX(0x02) LEN1 LEN2 SEQ payload CS CR(0x0D) LF(0x0A)
 *                 LEN1/LEN2 = payload length in bytes, high byte first (0..65535); SEQ = sequence number
 *                 (0 from the plain encoder, the caller's number from the Seq encoder; the plain decoder skips
 *                 it); payload = the ASCII text; CS = XOR of LEN1, LEN2, SEQ and the payload bytes.
 *                 Overhead 7 bytes (SizeOfStringOverhead).
 *   binary block: payload ERR(0x00) CR LF CS
 *                 ERR = error code (0 = no error); CS = XOR of the payload bytes only. Overhead 4 bytes
 *                 (SizeOfBinaryOverhead). A binary block follows a text frame "<n>,BIN:" that announces n.
 *
 * Stream decoding (StreamBytesStart / StreamStringByte) counts every byte fed, bytes before the STX included, and
 * returns DecodingStreamState.Ready (= END_OF_MESSAGE = EofWithData = ExtensionCompleted) at the LF of a complete
 * text frame with a correct checksum; StreamBytesLength is then the number of bytes fed for the frame, which the
 * caller reads and hands to GetString. A wrong checksum or a missing CR/LF gives DecodingStreamState.Error.
 */
using System;

namespace Garlario.At.Common.Data
{
	/// <summary>
	/// Encodes text commands and binary blocks into RDNet frames (layout at the top of this file).
	/// The text frames carry the sequence number 0.
	/// </summary>
	public class RDNetEncoding : Encoding, IEncoding
	{
		public const byte STX = 0x02;
		public const byte CR = 13;
		public const byte LF = 10;
		public const byte NO_ERROR = 0;
		/// <summary>
		/// STX, LEN1, LEN2, SEQ in front of the payload; CS, CR, LF behind it.
		/// </summary>
		public const int STRING_HEADER = 4;
		public const int STRING_TRAILER = 3;
		/// <summary>
		/// ERR, CR, LF, CS behind the payload of a binary block.
		/// </summary>
		public const int BINARY_TRAILER = 4;
		public const int MAX_PAYLOAD = 0xFFFF;

		public RDNetEncoding()
			: base("RDNet Encoding")
		{
		}

		public override int GetBytes(char[] chars, int charIndex, int charCount, out byte[] outbytes, int outbyteIndex)
		{
			return EncodeText(chars, charIndex, charCount, 0, out outbytes, outbyteIndex);
		}

		public override int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, int outbyteIndex)
		{
			int count = GetByteCount(bytes, byteIndex, byteCount);
			outbytes = new byte[outbyteIndex + count];
			System.Buffer.BlockCopy(bytes, byteIndex, outbytes, outbyteIndex, byteCount);
			int pos = outbyteIndex + byteCount;
			outbytes[pos] = NO_ERROR;
			outbytes[pos + 1] = CR;
			outbytes[pos + 2] = LF;
			outbytes[pos + 3] = RDChecksum.CalcCS(bytes, byteIndex, byteCount);
			return count;
		}

		public override int GetByteCount(char[] chars, int index, int count)
		{
			return System.Text.Encoding.ASCII.GetByteCount(chars, index, count) + SizeOfStringOverhead;
		}

		public override int GetByteCount(byte[] bytes, int index, int count)
		{
			return count + SizeOfBinaryOverhead;
		}

		public override int SizeOfStringOverhead
		{
			get { return STRING_HEADER + STRING_TRAILER; }
		}

		public override int SizeOfBinaryOverhead
		{
			get { return BINARY_TRAILER; }
		}

		/// <summary>
		/// Builds a text frame with the given sequence number at outbyteIndex of a new array.
		/// </summary>
		protected int EncodeText(char[] chars, int charIndex, int charCount, byte seq, out byte[] outbytes, int outbyteIndex)
		{
			byte[] payload = System.Text.Encoding.ASCII.GetBytes(chars, charIndex, charCount);
			if (payload.Length > MAX_PAYLOAD) {
				throw new ArgumentOutOfRangeException("charCount", "RDNet frame payload exceeds 65535 bytes.");
			}
			int count = payload.Length + SizeOfStringOverhead;
			outbytes = new byte[outbyteIndex + count];
			int pos = outbyteIndex;
			outbytes[pos++] = STX;
			outbytes[pos++] = (byte)(payload.Length >> 8);
			outbytes[pos++] = (byte)(payload.Length & 0xFF);
			outbytes[pos++] = seq;
			System.Buffer.BlockCopy(payload, 0, outbytes, pos, payload.Length);
			pos += payload.Length;
			// The checksum covers the length, the sequence number and the payload.
			outbytes[pos++] = RDChecksum.CalcCS(outbytes, outbyteIndex + 1, payload.Length + 3);
			outbytes[pos++] = CR;
			outbytes[pos] = LF;
			return count;
		}
	}

	/// <summary>
	/// RDNet encoding whose text frames carry a sequence number (answers echo the number of the
	/// command). Binary blocks carry none.
	/// </summary>
	public class RDNetEncodingSeq : RDNetEncoding, IEncodingSeq
	{
		public byte[] GetBytes(string s, byte seq)
		{
			if (s == null)
				throw new ArgumentNullException("s", "ArgumentNull_String");
			return GetBytes(s.ToCharArray(), seq);
		}

		public byte[] GetBytes(char[] chars, byte seq)
		{
			if (chars == null)
				throw new ArgumentNullException("chars", "ArgumentNull_Array");
			return GetBytes(chars, 0, chars.Length, seq);
		}

		public byte[] GetBytes(byte[] bytes, byte seq)
		{
			return GetBytes(bytes);
		}

		public byte[] GetBytes(char[] chars, int index, int count, byte seq)
		{
			byte[] outbytes;
			EncodeText(chars, index, count, seq, out outbytes, 0);
			return outbytes;
		}

		public byte[] GetBytes(byte[] bytes, int index, int count, byte seq)
		{
			return GetBytes(bytes, index, count);
		}

		public int GetBytes(char[] chars, int charIndex, int charCount, out byte[] outbytes, int outbyteIndex, byte seq)
		{
			return EncodeText(chars, charIndex, charCount, seq, out outbytes, outbyteIndex);
		}

		public int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, int outbyteIndex, byte seq)
		{
			return GetBytes(bytes, byteIndex, byteCount, out outbytes, outbyteIndex);
		}
	}
}
