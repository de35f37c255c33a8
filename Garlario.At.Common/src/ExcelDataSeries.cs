/*
 * Holds one chart series as four strings (name, values, x values and bubble sizes), each behind a
 * property that stores and returns its string unchanged.
 */
namespace Garlario.At.Common
{
    public class ExcelDataSeries
    {
        /// <summary>
        /// These fields have no initializers, so each property returns null until it is set, and
        /// the setters keep null or empty strings as given.
        /// </summary>
        string sName, sValues, sXValues, sBubbleSizes;

        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                sName = value;
            }
        }

        public string Values
        {
            get
            {
                return sValues;
            }
            set
            {
                sValues = value;
            }
        }

        public string XValues
        {
            get
            {
                return sXValues;
            }
            set
            {
                sXValues = value;
            }
        }

        public string BubbleSizes
        {
            get
            {
                return sBubbleSizes;
            }
            set
            {
                sBubbleSizes = value;
            }
        }
    }
}
