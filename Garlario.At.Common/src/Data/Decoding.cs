/*
 * Abstract base for decoders that turn raw bytes into characters or bytes, optionally removing
 * framing overhead. Derived classes supply the ranged conversions and count methods. The public
 * convenience overloads here check for null, widen to the whole array and call the ranged
 * versions. Those size a result from the matching count method and then let the abstract out
 * overload produce the data.
 */
using System;

namespace Garlario.At.Common.Data
{
    public abstract class Decoding
    {
        public Decoding(string sDecodingName)
        {
            m_sDecodingName = sDecodingName;
        }

        public virtual string DecodingName
        {
            get
            {
                return m_sDecodingName;
            }
        }

        // Derived classes must implement these functions
        public abstract int GetChars(char[] chars, int charIndex, int charCount, out char[] outchars);

        public abstract int GetChars(byte[] bytes, int byteIndex, int byteCount, out char[] outchars);

        public abstract int GetCharCount(char[] chars, int index, int count);


        public abstract int GetCharCount(byte[] bytes, int index, int count);

        public abstract int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes);

        public abstract int GetBytes(byte[] bytes, int byteIndex, int byteCount, ref byte[] outbytes, int outbyteIndex);


        public abstract int GetByteCount(byte[] bytes, int index, int count);
        
        /// <summary>
        /// Both GetString overloads build the string from whatever character array the ranged
        /// GetChars returns.
        /// </summary>
        public string GetString(byte[] bytes)
        {
            return new string(GetChars(bytes));
        }
        
        public string GetString(byte[] bytes, int index, int count)
        {
            return new string(GetChars(bytes, index, count));
        }
        /// <summary>
        /// A null array throws ArgumentNullException here, before any derived code runs.
        /// </summary>
        public virtual char[] GetChars(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "ArgumentNull_Array");
            return GetChars(bytes, 0, bytes.Length);
        }

        public virtual char[] GetChars(char[] chars)
        {
            if (chars == null)
                throw new ArgumentNullException("chars", "ArgumentNull_Array");
            return GetChars(chars, 0, chars.Length);
        }

        public virtual byte[] GetBytes(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "ArgumentNull_Array");
            return GetBytes(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The array returned is the one the abstract overload assigns to its out parameter, so its
        /// length is decided by the derived class, not only by GetCharCount.
        /// </summary>
        public virtual char[] GetChars(byte[] bytes, int index, int count)
        {
            char[] outchars = new char[GetCharCount(bytes, index, count)];
            GetChars(bytes, index, count, out outchars);
            return outchars;
        }
        public virtual char[] GetChars(char[] chars, int index, int count)
        {
            char[] outchars = new char[GetCharCount(chars, index, count)];
            GetChars(chars, index, count, out outchars);
            return outchars;
        }

        /// <summary>
        /// Same pattern for bytes: GetByteCount sizes the array, and the derived out overload
        /// supplies the array that is returned.
        /// </summary>
        public virtual byte[] GetBytes(byte[] bytes, int index, int count)
        {
            byte[] outbytes = new byte[GetByteCount(bytes, index, count)];
            GetBytes(bytes, index, count, out outbytes);
            return outbytes;
        }

        public virtual int GetCharCount(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "ArgumentNull_Array");
            return GetCharCount(bytes, 0, bytes.Length);
        }

        public virtual int GetCharCount(char[] chars)
        {
            if (chars == null)
                throw new ArgumentNullException("chars", "ArgumentNull_Array");
            return GetCharCount(chars, 0, chars.Length);
        }

        private string m_sDecodingName="";

        /// <summary>
        /// Number of framing elements removed from a string or binary frame; CRLFDecoding reports 2
        /// for both.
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
