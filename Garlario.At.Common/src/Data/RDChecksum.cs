/*
 * Computes a one-element XOR checksum over a range of a byte or character array, after validating
 * the range.
 */
using System;

namespace Garlario.At.Common.Data
{
    public class RDChecksum
    {
        public static byte CalcCS(byte[] buffer, int index, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // The range is checked by subtraction: an index equal to the length with count 0
            // passes and yields 0, while any range past the end throws ArgumentException.
            if (buffer.Length - index < count)
            {
                throw new ArgumentException();
            }
            byte checksum = 0;
            int end = index + count;
            for (int i = index; i < end; i++)
            {
                // Example: 0x01, 0x02, 0x03 gives 0x01 ^ 0x02 = 0x03, then 0x03 ^ 0x03 = 0x00.
                checksum = (byte)(checksum ^ buffer[i]);
            }
            return checksum;
        }

        public static char CalcCS(char[] buffer, int index, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (buffer.Length - index < count)
            {
                throw new ArgumentException();
            }
            char ch = '\0';
            for (int i = 0; i < count; i++)
            {
                // Characters are XORed as 16-bit values, so the result can exceed the byte range.
                ch = (char)(ch ^ buffer[index + i]);
            }
            return ch;
        }
    }


}
