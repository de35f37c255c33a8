/*
 * Holds a read grid as X and Y counts and gives their product as the number of reads. FromString
 * parses text such as "3x4" into a new instance, and ToString formats both sizes through a
 * resource mask.
 */
using System;

namespace Garlario.At.XFluor.Core
{
    public class MultipleReadSize
    {
        //
        // VARIABLES
        //
        private int m_nSizeX;
        private int m_nSizeY;


        //
        // PROPERTIES
        //
        public int SizeX
        {
            get { return m_nSizeX; }
            set { m_nSizeX = value; }
        }

        public int SizeY
        {
            get { return m_nSizeY; }
            set { m_nSizeY = value; }
        }

        public int NumberOfReads
        {
            // Product of the two sizes: 3 by 4 gives 12, and a zero in either size, as after the
            // default constructor, gives 0.
            get { return m_nSizeX * m_nSizeY; }
        }


        //
        // CONSTRUCTORS
        //
        public MultipleReadSize()
        {
            m_nSizeX = 0;
            m_nSizeY = 0;
        }

        public MultipleReadSize(int nSizeX, int nSizeY)
        {
            m_nSizeX = nSizeX;
            m_nSizeY = nSizeY;
        }


        //
        // METHODS
        //
        public static MultipleReadSize FromString(string strValue)
        {
            MultipleReadSize tmpMultipleReadSize = null;

            // try to parse value
            char[] chSeparator = { ' ', 'x', '*' };
            // Spaces, 'x' and '*' all split, and empty pieces are dropped, so "3 x 4", "3x4" and
            // "3*4" each yield the two parts "3" and "4".
            string[] strParsedValue = strValue.Split(chSeparator, StringSplitOptions.RemoveEmptyEntries);

            if (strParsedValue.Length == 2)
            {
                // Int32.Parse throws a FormatException on a non-numeric part: "a3x4" splits into
                // "a3" and "4" and fails here.
                int nSizeX = Int32.Parse(strParsedValue[0]);
                int nSizeY = Int32.Parse(strParsedValue[1]);
                tmpMultipleReadSize = new MultipleReadSize(nSizeX, nSizeY);
            }
            else
            {
                throw new ArgumentException("Parameter doesn't contain a read size.");
            }

            return tmpMultipleReadSize;
        }

        public override string ToString()
        {
            return string.Format(Properties.Resources.MaskMultipleReadsSize,
                                 m_nSizeX, m_nSizeY);
        }
    }
}
