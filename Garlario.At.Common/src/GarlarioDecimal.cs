using System;

namespace Garlario.At.Common
{
    /// <summary>
    /// A decimal paired with a validity flag; parsing failures keep the value at 0 and clear the
    /// flag rather than throwing.
    /// </summary>
    public class GarlarioDecimal : ICloneable
    {
        #region Private member variables

        private decimal m_oValue;

        #endregion
        #region Public properties

        /// <summary>
        /// Unlike IntValue and DoubleValue, setting this does not set IsValid back to true.
        /// </summary>
        public decimal Value
        {
            get { return m_oValue; }
            set { m_oValue = value; }
        }

        public int IntValue
        {
            // Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4; values outside
            // the int range throw OverflowException.
            get { return Convert.ToInt32(m_oValue); }
            set
            {
                m_oValue = Convert.ToDecimal(value);
                m_bIsValid = true;
            }
        }

        public double DoubleValue
        {
            get { return Convert.ToDouble(m_oValue); }
            set
            {
                // Convert.ToDecimal(double) throws OverflowException for NaN, infinity or
                // magnitudes beyond the decimal range, and keeps at most 15 significant digits.
                m_oValue = Convert.ToDecimal(value);
                m_bIsValid = true;
            }
        }

        /// <summary>
        /// Get or set if contained value is valid.
        /// </summary>
        public bool IsValid
        {
            get { return m_bIsValid; }
            set { m_bIsValid = value; }
        }

        #endregion

        private bool m_bIsValid = true;

        public GarlarioDecimal(string strValue)
        {
            if (String.IsNullOrEmpty(strValue))
            {
                m_bIsValid = false;
                m_oValue = 0;
            }
            else
            {
                decimal val = 0;
                // TryParse uses the current culture, so "1,5" parses as 1.5 only where the comma
                // is the decimal separator.
                if (Decimal.TryParse(strValue, out val))
                {
                    m_bIsValid = true;
                    m_oValue = val;
                }
                else
                {
                    m_bIsValid = false;
                    m_oValue = 0;
                }
            }
        }

        public GarlarioDecimal()
        {
            m_oValue = 0;
            m_bIsValid = true;
        }

        /// <summary>
        /// Create GarlarioDecimal instance from an existing decimal.
        /// Set the value of this instance to the decimal and set the validity to true.
        /// </summary>
        /// <param name="value">The decimal value.</param>
        public GarlarioDecimal(decimal value)
        {
            m_oValue = value;
            m_bIsValid = true;
        }

        /// <summary>
        /// Create a GarlarioDecimal instance from an integer.
        /// </summary>
        /// <param name="value">Integer value to initialize instance to.</param>
        public GarlarioDecimal(int value)
        {
            m_oValue = Convert.ToDecimal(value);
            m_bIsValid = true;
        }

        /// <summary>
        /// Create a GarlarioDecimal instance from an double.
        /// </summary>
        /// <param name="value">Double value to initialize instance to.</param>
        public GarlarioDecimal(double value)
        {
            m_oValue = Convert.ToDecimal(value);
            m_bIsValid = true;
        }

        /// <summary>
        /// Returns deep copy of this instance.
        /// </summary>
        /// <returns>New instance of GarlarioDecimal initialized in the same way than this instance.</returns>
        public object Clone()
        {
            // Both fields are value types, so this copy shares nothing with the source.
            return new GarlarioDecimal() { m_bIsValid = this.m_bIsValid, m_oValue = this.m_oValue };
        }

        /// <summary>
        /// Create a new instance GarlarioDecimal from an decimal to do an implicit cast.
        /// </summary>
        /// <param name="value">decimal value to create the GarlarioDecimal from.</param>
        /// <returns>New instance of GarlarioDecimal with value set to value</returns>
        public static implicit operator GarlarioDecimal(decimal value)
        {
            return new GarlarioDecimal(value);
        }

        /// <summary>
        /// Create a new decimal instance from a GarlarioDecimal to do an implicit cast.
        /// </summary>
        /// <param name="value">GarlarioDecimal to create the decimal from.</param>
        /// <returns>New decimal value with the value of GarlarioDecimal.Value</returns>
        public static implicit operator decimal(GarlarioDecimal value)
        {
            // A null GarlarioDecimal throws here, and an invalid instance converts to its stored
            // value, normally 0, without any error.
            return value.Value;
        }

        /// <summary>
        /// Convert the value of the GarlarioDecimal instance to a string.
        /// </summary>
        /// <returns>"value invalid" if IsValid is false, otherwise the string from the contained value.</returns>
        public override string ToString()
        {
            if (!IsValid)
                return "value invalid";
            else
                return Value.ToString();
        }
    }
}
