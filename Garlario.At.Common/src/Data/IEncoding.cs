namespace Garlario.At.Common.Data
{
	/// <summary>
	/// Interface defining encoding
	/// </summary>
	public interface IEncoding
	{
		/// <summary>
		///  Custom name of encoding
		/// </summary>
		string EncodingName { get; }

		/// <summary>
		/// Encode string to byte array
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		byte[] GetBytes(string s);

		/// <summary>
		/// Encode char array to byte array
		/// </summary>
		/// <param name="chars"></param>
		/// <returns></returns>
		byte[] GetBytes(char[] chars);

		/// <summary>
		/// Encode byte array to encoded byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		byte[] GetBytes(byte[] bytes);

		/// <summary>
		/// Encode char array to byte array
		/// </summary>
		/// <param name="chars"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		byte[] GetBytes(char[] chars, int index, int count);

		/// <summary>
		/// Encode byte array to encoded byte array
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		byte[] GetBytes(byte[] bytes, int index, int count);

		/// <summary>
		/// count resulting number of bytes after encoding
		/// </summary>
		/// <param name="chars"></param>
		/// <returns></returns>
		int GetByteCount(char[] chars);

		/// <summary>
		/// count resulting number of bytes after encoding
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		int GetByteCount(byte[] bytes);

		/// <summary>
		/// count resulting number of bytes after encoding
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		int GetByteCount(string s);

		/// <summary>
		/// Encode char array to encoded byte array
		/// </summary>
		/// <param name="chars">array of chars to encode</param>
		/// <param name="charIndex">first char to encode</param>
		/// <param name="charCount">number of chars to encode</param>
		/// <param name="outbytes">encoded byte array</param>
		/// <param name="outbyteIndex"></param>
		/// <returns></returns>
		int GetBytes(char[] chars, int charIndex, int charCount, out byte[] outbytes, int outbyteIndex);

		/// <summary>
		/// Encode byte array to encoded byte array
		/// </summary>
		/// <param name="bytes">array of byte values to encode</param>
		/// <param name="byteIndex">first byte of array to encode</param>
		/// <param name="byteCount">number of bytes to encode</param>
		/// <param name="outbytes">encoded array</param>
		/// <param name="outbyteIndex"></param>
		/// <returns></returns>
		int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, int outbyteIndex);

		/// <summary>
		/// count resulting number of bytes after encoding
		/// </summary>
		/// <param name="chars"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		int GetByteCount(char[] chars, int index, int count);

		/// <summary>
		/// count resulting number of bytes after encoding
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		int GetByteCount(byte[] bytes, int index, int count);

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
	/// Same as IEncoding, but each call also writes a sequence number byte into the encoded output.
	/// </summary>
	public interface IEncodingSeq : IEncoding
	{
		/// <summary>
		/// Encode string to byte array and a sequence number
		/// </summary>
		/// <param name="s"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		byte[] GetBytes(string s, byte seq);

		/// <summary>
		/// Encode char array to byte array and a sequence number
		/// </summary>
		/// <param name="chars"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		byte[] GetBytes(char[] chars, byte seq);

		/// <summary>
		/// Encode byte array to encoded byte array and a sequence number
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		byte[] GetBytes(byte[] bytes, byte seq);

		/// <summary>
		/// Encode char array to byte array and a sequence number
		/// </summary>
		/// <param name="chars"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		byte[] GetBytes(char[] chars, int index, int count, byte seq);

		/// <summary>
		/// Encode byte array to encoded byte array and a sequence number
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		byte[] GetBytes(byte[] bytes, int index, int count, byte seq);

		/// <summary>
		/// Encode char array to encoded byte array and a sequence number
		/// </summary>
		/// <param name="chars">array of chars to encode</param>
		/// <param name="charIndex">first char to encode</param>
		/// <param name="charCount">number of chars to encode</param>
		/// <param name="outbytes">encoded byte array</param>
		/// <param name="outbyteIndex"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		int GetBytes(char[] chars, int charIndex, int charCount, out byte[] outbytes, int outbyteIndex, byte seq);

		/// <summary>
		/// Encode byte array to encoded byte array and a sequence number
		/// </summary>
		/// <param name="bytes">array of byte values to encode</param>
		/// <param name="byteIndex">first byte of array to encode</param>
		/// <param name="byteCount">number of bytes to encode</param>
		/// <param name="outbytes">encoded array</param>
		/// <param name="outbyteIndex"></param>
		/// <param name="seq"></param>
		/// <returns></returns>
		int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, int outbyteIndex, byte seq);
	}
}
