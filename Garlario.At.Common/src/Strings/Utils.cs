using System;
using System.Text;

namespace Garlario.At.Common.Strings
{
    /// <summary>
    /// Static helpers only; the private constructor prevents instances.
    /// </summary>
    public sealed class Utils
    {
        private Utils()
        {
        }

        /// <summary>
        /// Splits source string into left and right part at the right most Nth occurance of delimiter.
        /// </summary>
        /// <param name="source">String to split.</param>
        /// <param name="delimiter">Character to split.</param>
        /// <param name="count">Select the Nth ocurance of delimiter.</param>
        /// <param name="left">Found left part of the string.</param>
        /// <param name="right">Found right part of the string.</param>
        public static void SplitRight(string source, char delimiter, int count, ref string left, ref string right)
        {
            if (null != source)
            {
                // The loop stops before index 0, so a delimiter in the first character is never
                // matched.
                for (int index = source.Length - 1; index > 0; index--)
                {
                    if (source[index] == delimiter)
                    {
                        // count is decreased on each match; "a.b.c" with '.' and count 2 gives
                        // left "a" and right "b.c".
                        if (count-- == 1)
                        {
                            left = source.Substring(0, index);
                            right = source.Substring(index + 1);

                            return;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("source");
            }

            // Also thrown when count is 0 or negative or exceeds the number of delimiters.
            throw new ArgumentOutOfRangeException("count");
        }

        /// <summary>
        /// Splits source string into left and right part at the left most Nth occurance of delimiter.
        /// </summary>
        /// <param name="source">String to split.</param>
        /// <param name="delimiter">Character to split.</param>
        /// <param name="count">Select the Nth ocurance of delimiter.</param>
        /// <param name="left">Found left part of the string.</param>
        /// <param name="right">Found right part of the string.</param>
        public static void SplitLeft(string source, char delimiter, int count, ref string left, ref string right)
        {
            if (null != source)
            {
                for (int index = 0; index < source.Length; index ++)
                {
                    if (source[index] == delimiter)
                    {
                        // "a.b.c" with '.' and count 2 gives left "a.b" and right "c"; a delimiter
                        // at index 0 matches here, unlike in SplitRight.
                        if (count-- == 1) {
                            left = source.Substring(0, index);
                            right = source.Substring(index + 1);

                            return;
                        }
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("source");
            }

            throw new ArgumentOutOfRangeException("count");
        }


        /// <summary>
        /// Concatenates the elements of a specified <see cref="System.String">String</see> array into a single String.
        /// </summary>
        /// <param name="source">The array to concated.</param>
        /// <param name="start">The index of the first element in the array to concatenate.</param>
        /// <param name="count">The number of member to be used in source</param>
        /// <param name="delimiter">The string to use as a separator.</param>
        /// <returns>String that consists of the elements of source delimited by the delimiter string.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown if start src Length.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown if start + count > src Length.</exception>
        public static string ArrayToString(string[] source, int start, int count, string delimiter)
        {
            // A null source throws NullReferenceException here; start may equal Length as long as
            // count is 0.
            if (start < 0 || start > source.Length)
            {
                throw new ArgumentOutOfRangeException("start");
            }

            // A negative count passes this check; the loops then do nothing and the result is "".
            if (start + count > source.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            int len = 0;

            for (int n = start; n < start + count; n++)
            {
                len += source[n].Length;
            }

            // When every selected element is empty the result is "", with no delimiters even if
            // count is above 1.
            if (len == 0)
            {
                return "";
            }

            StringBuilder buffer = new StringBuilder(len + (count - 1) * delimiter.Length);

            for (int n = start; n < start + count; n++)
            {
                // Delimiters are added only once the buffer has text, so leading empty elements
                // leave no delimiter: {"", "a", "b"} with "," gives "a,b".
                if (buffer.Length > 0)
                {
                    buffer.Append(delimiter);
                }

                buffer.Append(source[n]);
            }

            return buffer.ToString();
        }
    }
}
