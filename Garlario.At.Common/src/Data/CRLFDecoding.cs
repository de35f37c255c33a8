/*
 * Decodes frames that end in a CR LF pair by dropping those last two bytes or characters, and
 * tracks an incoming frame byte by byte with a small state machine. The conversion methods do not
 * check that the last two elements really are CR and LF; they only subtract the fixed two-element
 * overhead. For streaming, call StreamBytesStart, feed each byte to StreamStringByte until it
 * returns Ready, then read StreamBytesLength for the frame size.
 */
using System;
using System.Text;

namespace Garlario.At.Common.Data
{
    public class CRLFDecoding : Decoding, IDecoding
    {

        public CRLFDecoding()
            :
            base("Null Decoding")
        {
        }


        /// <summary>
        /// Decodes the bytes as ASCII without the trailing pair: for 'O','K',CR,LF with byteCount
        /// 4, the two characters "OK" are returned. A byteCount below 2 makes the count negative,
        /// which the ASCII encoder rejects with ArgumentOutOfRangeException.
        /// </summary>
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, out char[] chars)
        {            
            ASCIIEncoding decoding = new ASCIIEncoding();
            int count = GetCharCount(bytes, byteIndex, byteCount);
            chars = new char[count];
            return decoding.GetChars(bytes, byteIndex, byteCount - (sizeofCR + sizeofLF), chars, 0);

        }
       
        public override int GetChars(char[] chars, int charIndex, int charCount, out char[] outchars)
        {
            int count = GetCharCount(chars, charIndex, charCount);

            outchars = new char[count];

            // Copies starting at charIndex, so the result holds the first charCount - 2 characters
            // of the slice.
            Array.Copy(chars, charIndex, outchars, 0, count);

            return count;
        }

        public override int GetCharCount(char[] chars, int index, int count)
        {
            int stringCount = count;

            return stringCount - (sizeofCR + sizeofLF);
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            ASCIIEncoding decoding = new ASCIIEncoding();

            return decoding.GetCharCount(bytes,index, count-(sizeofCR + sizeofLF));
        }
       
        public override int GetByteCount(byte[] bytes, int index, int count)
        {
            // The CR and LF that CRLFEncoding appends to binary data are dropped.
            return count - SizeOfBinaryOverhead;
        }
       
        public override int GetBytes(byte[] bytes, int byteIndex, int byteCount, out byte[] outbytes)
        {
            int count = GetByteCount(bytes, byteIndex, byteCount);
            outbytes = new byte[count];

            int offset = byteIndex;
            int cnt = byteCount - SizeOfBinaryOverhead;
            System.Buffer.BlockCopy(bytes, offset, outbytes, 0, cnt);
            return count;
        }

        /// <summary>
        /// Writes into the caller's array at outbyteIndex without allocating one, so the caller
        /// must leave room for byteCount - 2 bytes.
        /// </summary>
        public override int GetBytes(byte[] bytes, int byteIndex, int byteCount, ref byte[] outbytes, int outbyteIndex)
        {
            int count = GetByteCount(bytes, byteIndex, byteCount);
            int offset = byteIndex;
            int cnt = byteCount - SizeOfBinaryOverhead;
            System.Buffer.BlockCopy(bytes, offset, outbytes, outbyteIndex, cnt);
            return count;
        }
       
        private int sizeofCR
        {
            get
            {
                return 1;
            }
        }
        private int sizeofLF
        {
            get
            {
                return 1;
            }
        }

        public const byte CR=13;
        public const byte LF=10;
        /// <summary>
        /// Must be called before each new frame; the length stays -1 until the first byte arrives.
        /// </summary>
        public void StreamBytesStart()
        {
            m_eStreamState = DecodingStreamState.None;
            m_iStreamLength = -1;
        }
        /// <summary>
        /// Trace for 'O','K',CR,LF: the state goes None to Data with length 1, stays Data with 2,
        /// moves to CR with 3, then Ready with 4. The first byte always enters Data, even when it
        /// is CR.
        /// </summary>
        public DecodingStreamState StreamStringByte( byte byteIn)
        {
            switch(m_eStreamState)
            {
                case DecodingStreamState.None:
                    m_eStreamState=DecodingStreamState.Data;
                    m_iStreamLength=1;
                    break;
                case DecodingStreamState.Data:
                    if(byteIn==CR)
                    {
                        m_eStreamState =DecodingStreamState.CR;
                    }
                    m_iStreamLength+=1;
                    break;
                case DecodingStreamState.CR:
                    // A byte other than LF after CR keeps the state at CR while still counting it,
                    // so the frame completes at the next LF.
                    if(byteIn==LF)
                    {
                        m_eStreamState =DecodingStreamState.Ready;
                    }
                    m_iStreamLength+=1;
                    break;

                // Any byte after Ready turns the state to Error without being counted, and Error
                // persists until StreamBytesStart is called.
                case DecodingStreamState.Ready:
                    m_eStreamState =DecodingStreamState.Error;
                    break;
                case DecodingStreamState.Error:
                default:
                    m_eStreamState =DecodingStreamState.Error;
                    break;
            }
            return m_eStreamState;
        }

        public Data.DecodingStreamState StreamBytesState
        {
            get
            {
                return m_eStreamState;
            }
        }

        public int StreamBytesLength
        {
            get
            {
                return m_iStreamLength;
            }
        }

        private DecodingStreamState m_eStreamState=DecodingStreamState.None;
        private int m_iStreamLength=0;


        public override int SizeOfStringOverhead
        {
            get
            {
                return sizeofCR + sizeofLF;
            }
        }
        public override int SizeOfBinaryOverhead
        {
            get
            {
                return sizeofCR + sizeofLF;
            }
        }
    }


}
