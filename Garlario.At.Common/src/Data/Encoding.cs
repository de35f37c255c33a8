/*
 * Abstract base for encoders that turn strings, characters or bytes into byte frames. Derived
 * classes implement the ranged GetBytes and GetByteCount overloads. The wrappers here reject null
 * input, convert a string to a character array and forward the whole array with index 0.
 */
using System;
using System.Text;

namespace Garlario.At.Common.Data
{
    public abstract class Encoding
    {
        public Encoding(string sEncodingName)
        {
            m_sEncodingName = sEncodingName;
        }

        public virtual string EncodingName
        {
            get
            {
                return m_sEncodingName;
            }
        }

        /// <summary>
        /// A null string throws ArgumentNullException; an empty string forwards a zero-length range
        /// to the derived class.
        /// </summary>
        public virtual byte[] GetBytes(string s)
        {
            if (s == null)
                throw new ArgumentNullException("s", "ArgumentNull_String");
            char[] chars = s.ToCharArray();
            return GetBytes(chars, 0, chars.Length);
        }

        public virtual byte[] GetBytes(char[] chars)
        {
            if (chars == null)
                throw new ArgumentNullException("chars", "ArgumentNull_Array");
            return GetBytes(chars, 0, chars.Length);
        }

        public virtual byte[] GetBytes(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "ArgumentNull_Array");
            return GetBytes(bytes, 0, bytes.Length);
        }
        
        /// <summary>
        /// GetByteCount sizes the result. The abstract overload then writes from output index 0 and
        /// assigns the array through its out parameter, and that array is what gets returned.
        /// </summary>
        public virtual byte[] GetBytes(char[] chars, int index, int count)
        {
            byte[] bytes = new byte[GetByteCount(chars, index, count)];
            GetBytes(chars, index, count, out bytes, 0);
            return bytes;
        }
        
        public virtual byte[] GetBytes(byte[] bytes, int index, int count)
        {
            byte[] outbytes = new byte[GetByteCount(bytes, index, count)];
            GetBytes(bytes, index, count, out outbytes, 0);
            return outbytes; 
        }
        public virtual int GetByteCount(char[] chars)
        {
            if (chars == null)
                throw new ArgumentNullException("chars", "ArgumentNull_Array");
            return GetByteCount(chars, 0, chars.Length);
        }

        public virtual int GetByteCount(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "ArgumentNull_Array");
            return GetByteCount(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Counting a string goes through the same character-array path as GetBytes(string), so
        /// both see the same characters.
        /// </summary>
        public virtual int GetByteCount(string s)
        {
            if (s == null)
                throw new ArgumentNullException("s", "ArgumentNull_String");
            char[] chars = s.ToCharArray();
            return GetByteCount(chars, 0, chars.Length);
        }

        // Cross-Decodings for charcters and bytes
        public abstract int GetBytes(char[] chars, int charIndex, int charCount, out byte[] outbytes, int outbyteIndex);

        public abstract int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes, int outbyteIndex);

        public abstract int GetByteCount(char[] chars, int index, int count);


        public abstract int GetByteCount(byte[] bytes, int index, int count);
       

        private string m_sEncodingName = "";

        /// <summary>
        /// Size of the framing an encoder adds to string or binary data; the decoding side reads
        /// its matching overhead to strip it again.
        /// </summary>
        public abstract int SizeOfStringOverhead
        {
            get;
        }
        public abstract int SizeOfBinaryOverhead
        {
            get;
        }
    }

}
