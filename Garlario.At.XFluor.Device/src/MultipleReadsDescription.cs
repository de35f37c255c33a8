/*
 * Wraps one MultipleReadsGridPattern value and turns it into display text. ToString maps each
 * pattern handled by its switch to a localized resource string, and Name returns the same text.
 * The parameterless constructor starts at Single, and the Grid property can change the pattern at
 * any time.
 */
using System;
using Garlario.At.Measurement.Grid;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
    #region MultipleReadsDescription
    /// <summary>
    /// Class defines different "multiple reads types"
    /// </summary>
    public class MultipleReadsDescription
    {
        private MultipleReadsGridPattern m_eGrid;

        /// <summary>
        /// Property
        /// </summary>
        public MultipleReadsGridPattern Grid
        {
            get { return m_eGrid; }
            // Any value is stored as given, including an undefined numeric enum value, and
            // ToString then renders it as that number.
            set { m_eGrid = value; }
        }

        /// <summary>
        /// Property
        /// </summary>
        public string Name
        { get { return ToString(); } }

        /// <summary>
        /// Constructor
        /// </summary>
        public MultipleReadsDescription()
        {
            // Single is the default, so a description created without arguments reads as a
            // single-read pattern.
            m_eGrid = MultipleReadsGridPattern.Single;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eGrid">The grid pattern</param>
        public MultipleReadsDescription(MultipleReadsGridPattern eGrid)
        {
            m_eGrid = eGrid;
        }

        /// <summary>
        /// Enum to string
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // Seeding with the enum's own name makes any pattern with no case below fall back to
            // its identifier text instead of an empty string.
            String strRet = m_eGrid.ToString();
            switch (m_eGrid)
            {
                case MultipleReadsGridPattern.Circle:
                    strRet = Resources.MultipleReadsCircle;
                    break;

                case MultipleReadsGridPattern.CircleFilled:
                    strRet = Resources.MultipleReadsCircleFilled;
                    break;

                case MultipleReadsGridPattern.SquareFilled:
                    strRet = Resources.MultipleReadsSquareFilled;
                    break;

                case MultipleReadsGridPattern.Single:
                    strRet = Resources.MultipleReadsSingle;
                    break;

                case MultipleReadsGridPattern.Square:
                    strRet = Resources.MultipleReadsSquare;
                    break;

                case MultipleReadsGridPattern.LineX:
                    strRet = Resources.MultipleReadsLineX;
                    break;

                case MultipleReadsGridPattern.LineXY:
                    strRet = Resources.MultipleReadsLineXY;
                    break;

                case MultipleReadsGridPattern.LineY:
                    strRet = Resources.MultipleReadsLineY;
                    break;
            }

            // Returns either the resource text from a matched case or the enum-name fallback.
            return strRet;
        }
    }
    #endregion
}
