namespace Garlario.At.Common.Data
{
	/// <summary>
	/// ENUM representing the status in the decoding/parsing state machine
	/// </summary>
	public enum DecodingStreamState	{ None = 0, Prefix, STX, Data, ETX, ERR, Length1, Length2, CS, CR, Ready, Error, LF,
		// Spellings other parts use for "frame complete".
		END_OF_MESSAGE = Ready, EofWithData = Ready, ExtensionCompleted = Ready }

	/// <summary>
	/// Interface defining decoding
	/// </summary>
	public interface IDecoding
	{
		/// <summary>
		///  Custom name of encoding
		/// </summary>
		string DecodingName { get; }

		/// <summary>
		/// returns a string from given byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		string GetString(byte[] bytes);

		/// <summary>
		/// returns a string from segment of given byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		string GetString(byte[] bytes, int index, int count);

		/// <summary>
		/// returns a char array from a byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		char[] GetChars(byte[] bytes);

		/// <summary>
		/// returns a char array from a segment of a byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		char[] GetChars(byte[] bytes, int index, int count);

		/// <summary>
		/// Decode by removing overhead
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns>decoded byte array</returns>
		byte[] GetBytes(byte[] bytes);

		/// <summary>
		/// Decode by removing overhead
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns>decoded portion of the byte array</returns>
		byte[] GetBytes(byte[] bytes, int index, int count);

		/// <summary>
		/// count chars after removing overhead
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns>number of chars</returns>
		int GetCharCount(byte[] bytes);

		/// <summary>
		/// count chars after removing overhead
		/// </summary>
		/// <param name="chars"></param>
		/// <returns>number of chars</returns>
		int GetCharCount(char[] chars);

		/// <summary>
		/// Decode byte array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="bytes">array of byte values to decode</param>
		/// <param name="byteIndex">first byte of array to decode</param>
		/// <param name="byteCount">number of bytes to decode</param>
		/// <param name="outchars">decoded array</param>
		/// <returns>number of characters</returns>
		int GetChars(byte[] bytes, int byteIndex, int byteCount, out char[] outchars);

		/// <summary>
		/// Decode char array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="chars">array of byte values to decode</param>
		/// <param name="charIndex">first char of array to decode</param>
		/// <param name="charCount">number of bytes to decode</param>
		/// <param name="outchars">decoded array</param>
		/// <returns>number of characters</returns>
        int GetChars(char[] chars, int charIndex, int charCount, out char[] outchars);

		/// <summary>
		/// count chars after removing overhead
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns>number of chars</returns>
		int GetCharCount(byte[] bytes, int index, int count);

		/// <summary>
		/// count chars after removing overhead
		/// </summary>
		/// <param name="chars"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns>number of chars</returns>
		int GetCharCount(char[] chars, int index, int count);

		/// <summary>
		/// Decode byte array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="bytes">array of byte values to decode</param>
		/// <param name="byteIndex">first byte of array to decode</param>
		/// <param name="byteCount">number of bytes to decode</param>
		/// <param name="outbytes">decoded array</param>
		/// <returns></returns>
		int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes);

		/// <summary>
		/// Decode byte array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="bytes">array of byte values to decode</param>
		/// <param name="byteIndex">first byte of array to decode</param>
		/// <param name="byteCount">number of bytes to decode</param>
		/// <param name="outbytes">decoded array</param>
		/// <param name="outbyteIndex">index</param>
		/// <returns></returns>
		int GetBytes(byte[] bytes, int byteIndex, int byteCount, ref byte[] outbytes, int outbyteIndex);

		/// <summary>
		/// count chars after removing overhead 
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns>number of bytes</returns>
		int GetByteCount(byte[] bytes, int index, int count);

		/// <summary>
		///  start to decode a stream of bytes (char)
		/// </summary>
		void StreamBytesStart();

		/// <summary>
		/// Each time a new character of the stream arrives, it is given to this method to decode it.
		/// An internal state machine handle the decoding in
		/// </summary>
		/// <param name="byteIn">stream</param>
		DecodingStreamState StreamStringByte(byte byteIn);

		/// <summary>
		///  state of decoding 
		/// </summary>
		DecodingStreamState StreamBytesState { get; }

		/// <summary>
		/// length of decoded message
		/// </summary>
		int StreamBytesLength { get; }

		/// <summary>
		///  size of header and stop overhead bytes
		/// </summary>
		int SizeOfStringOverhead { get; }

		/// <summary>
		/// size of binary header and stop overhead bytes
		/// </summary>
		int SizeOfBinaryOverhead { get; }
	}

	/// <summary>
	/// Interface defining decoding and uses a decoding sequence.
	/// </summary>
	public interface IDecodingSeq : IDecoding
	{
		/// <summary>
		/// returns a string from given byte array and sequence number
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		string GetString(byte[] bytes, out byte seq);

		/// <summary>
		/// returns a string from segment of given byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		string GetString(byte[] bytes, int index, int count, out byte seq);

		/// <summary>
		/// returns a char array from a byte array and thte sequence number
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		char[] GetChars(byte[] bytes, out byte seq);

		/// <summary>
		/// returns a char array from a segment of a byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		char[] GetChars(byte[] bytes, int index, int count, out byte seq);

		/// <summary>
		/// Decode by removing overhead
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="seq"></param>
		/// <returns>decoded byte array</returns>
		byte[] GetBytes(byte[] bytes, out byte seq);

		/// <summary>
		/// Decode by removing overhead
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <param name="seq"></param>
		/// <returns>decoded portion of the byte array</returns>
		byte[] GetBytes(byte[] bytes, int index, int count, out byte seq);

		/// <summary>
		/// Decode byte array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="bytes">array of byte values to decode</param>
		/// <param name="byteIndex">first byte of array to decode</param>
		/// <param name="byteCount">number of bytes to decode</param>
		/// <param name="outchars">decoded array</param>
		/// <param name="seq"></param>
		/// <returns></returns>
		int GetChars(byte[] bytes, int byteIndex, int byteCount, out char[] outchars, out byte seq);

		/// <summary>
		/// Decode byte array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="bytes">array of byte values to decode</param>
		/// <param name="byteIndex">first byte of array to decode</param>
		/// <param name="byteCount">number of bytes to decode</param>
		/// <param name="outbytes">decoded array</param>
		/// <param name="seq"></param>
		/// <returns></returns>
		int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, out byte seq);

		/// <summary>
		/// Decode byte array. Remove overhead in place. This minimizes heap fragmentation
		/// </summary>
		/// <param name="bytes">array of byte values to decode</param>
		/// <param name="byteIndex">first byte of array to decode</param>
		/// <param name="byteCount">number of bytes to decode</param>
		/// <param name="outbytes">decoded array</param>
		/// <param name="outbyteIndex">index</param>
		/// <param name="seq"></param>
		/// <returns></returns>
		int GetBytes(byte[] bytes, int byteIndex, int byteCount, ref byte[] outbytes, int outbyteIndex, out byte seq);
	}
}
