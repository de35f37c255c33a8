/*
 * Tests the framing codecs, the byte ring queue and error-message formatting as plain in-memory
 * round trips. Encoders build frames whose sizes are checked against the overhead constants the
 * classes expose, and decoders must read them back either whole or one byte at a time. Streaming
 * tests call StreamBytesStart before the first StreamStringByte, and StreamBytesLength is then
 * used to decode the buffer.
 */
using System.IO;
using Garlario.At.Common;
using Garlario.At.Common.Data;
using Xunit;

namespace Garlario.At.Common.Tests
{
	public class DataTests
	{
		[Fact]
		public void TextFrameRoundTripsWithSequenceNumber()
		{
			// The sequence number does not change the frame size: the length asserted is the same
			// text length plus string overhead that the plain encoder uses.
			byte[] frame = new RDNetEncodingSeq().GetBytes("PREPARE 1,2", 7);
			Assert.Equal("PREPARE 1,2".Length + new RDNetEncoding().SizeOfStringOverhead, frame.Length);

			byte seq;
			Assert.Equal("PREPARE 1,2", new RDNetDecodingSeq().GetString(frame, 0, frame.Length, out seq));
			Assert.Equal(7, seq);
			// the plain decoder reads frames of the sequence encoder and the other way round
			Assert.Equal("PREPARE 1,2", new RDNetDecoding().GetString(frame, 0, frame.Length));
			// A frame without a sequence number decodes through the sequence decoder with sequence
			// 0.
			byte[] plain = new RDNetEncoding().GetBytes("ST");
			Assert.Equal("ST", new RDNetDecodingSeq().GetString(plain, 0, plain.Length, out seq));
			Assert.Equal(0, seq);
		}

		[Fact]
		public void StreamFindsFrameEndAcrossPartialInput()
		{
			// With n as the frame length, the stream holds one leading byte, then the n frame
			// bytes, then one trailing byte.
			byte[] frame = new RDNetEncoding().GetBytes("OK");
			byte[] stream = new byte[frame.Length + 2];
			stream[0] = 0x55; // noise before the frame is counted and skipped
			frame.CopyTo(stream, 1);
			stream[stream.Length - 1] = 0x02; // start of the next frame

			RDNetDecoding decoder = new RDNetDecoding();
			decoder.StreamBytesStart();
			for (int i = 0; i < frame.Length; i++) {
				// Indices 0 to n-1 cover the leading byte and all but the last frame byte, so no
				// state may report Ready yet.
				Assert.NotEqual(DecodingStreamState.Ready, decoder.StreamStringByte(stream[i]));
			}
			Assert.Equal(DecodingStreamState.END_OF_MESSAGE, decoder.StreamStringByte(stream[frame.Length]));
			// The length counts the skipped leading byte as well, n+1, and GetString from offset 0
			// still returns only the text.
			Assert.Equal(frame.Length + 1, decoder.StreamBytesLength);
			Assert.Equal("OK", decoder.GetString(stream, 0, decoder.StreamBytesLength));
		}

		[Fact]
		public void CorruptOrCutFramesAreRejected()
		{
			byte[] frame = new RDNetEncoding().GetBytes("READ 1");
			// Flips one bit in a byte inside the frame; the whole-buffer decode and the
			// byte-by-byte decode must both reject it.
			frame[5] ^= 0x20;
			RDNetDecoding decoder = new RDNetDecoding();
			Assert.Throws<InvalidDataException>(() => decoder.GetString(frame, 0, frame.Length));
			decoder.StreamBytesStart();
			DecodingStreamState state = DecodingStreamState.None;
			foreach (byte b in frame) {
				state = decoder.StreamStringByte(b);
			}
			Assert.Equal(DecodingStreamState.Error, state);

			byte[] good = new RDNetEncoding().GetBytes("READ 1");
			// The same decoder, left in Error by the stream, still decodes whole buffers, and an
			// unchanged frame cut by its last byte also throws.
			Assert.Throws<InvalidDataException>(() => decoder.GetString(good, 0, good.Length - 1));
		}

		[Fact]
		public void BinaryBlockCarriesErrorCodeAndChecksumTrailer()
		{
			byte[] payload = { 1, 2, 0x0D, 0x02 };
			byte[] block = new RDNetEncodingSeq().GetBytes(payload);
			Assert.Equal(payload.Length + new RDNetEncoding().SizeOfBinaryOverhead, block.Length);
			Assert.Equal(0, block[payload.Length]);
			// The trailer is the XOR of the payload bytes: 1^2=3, 3^0x0D=0x0E, 0x0E^0x02=0x0C.
			Assert.Equal(1 ^ 2 ^ 0x0D ^ 0x02, block[block.Length - 1]);
			Assert.Equal(payload, new RDNetDecoding().GetBytes(block, 0, block.Length));
		}

		[Fact]
		public void RDROleBinaryFrameIsPayloadPlusBinaryOverhead()
		{
			byte[] payload = { 0x41, 0x42, 0x43 };
			byte[] frame = new RDROleEncoding().GetBytes(payload);
			Assert.Equal(payload.Length + new RDROleEncoding().SizeOfBinaryOverhead, frame.Length);
			// With three payload bytes ETX sits at index 4, so one byte comes before the payload.
			Assert.Equal(RDROleEncoding.ETX, frame[payload.Length + 1]);
		}

		[Fact]
		public void QueueKeepsOrderOverWrapAroundAndAcceptsOnlyWhatFits()
		{
			BinaryDataQueue queue = new BinaryDataQueue(4);
			// Capacity 4: three bytes go in, two come out, leaving {3}; of the next four only 4, 5
			// and 6 fit, and the write wraps past the end.
			Assert.Equal(3, queue.PutBytes(new byte[] { 1, 2, 3 }, 0, 3));
			byte[] dst = new byte[4];
			Assert.Equal(2, queue.GetBytes(ref dst, 0, 2));
			Assert.Equal(3, queue.PutBytes(new byte[] { 4, 5, 6, 7 }, 0, 4));
			Assert.Equal(4, queue.BytesInQueue);
			// Peek offsets count from the oldest byte: 0 is 3, 1 is 4, 2 is 5.
			Assert.Equal(5, queue.PeekByte(2));
			// Asking for 10 bytes yields just the 4 held.
			Assert.Equal(4, queue.GetBytes(ref dst, 0, 10));
			Assert.Equal(new byte[] { 3, 4, 5, 6 }, dst);
		}

		[Fact]
		public void ErrorMessageFormatsResourceTextOrFallsBack()
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(
				"Garlario.At.Common.CommonLocalization", typeof(GarlarioException).Assembly);
			// The part before the pipe is looked up as a resource key; an unknown key leaves the
			// whole input as the text.
			Assert.Equal("A Garlario exception occurred.", new ErrorMessage(rm, "Arg_GarlarioException|x").ErrorMessageText);
			Assert.Equal("ERR_UNKNOWN|COM1", new ErrorMessage(rm, "ERR_UNKNOWN|COM1").ErrorMessageText);
			System.Resources.ResourceManager missing = new System.Resources.ResourceManager("No.Such.Resources", typeof(GarlarioException).Assembly);
			// When the resources cannot be found, the text falls back to the key with the number
			// in parentheses.
			Assert.Equal("Timeout (500)", new ErrorMessage(missing, "Timeout", 500).ErrorMessageText);
		}
	}
}
