/*
 * Two string holders that check assignments against a parsed StringRange through the Value setter.
 * The setter throws ArgumentOutOfRangeException for values the range does not contain.
 */
using Garlario.At.Common.Strings;

namespace Garlario.At.Common
{
    public class StringValue
    {
        public StringValue(string sValue, string sRange)
        {
            // The constructor value is stored directly, so it is not checked against the range;
            // only later assignments through Value are checked.
            m_Value = sValue;

            m_Range.Parse(sRange);
        }

        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (!m_Range.Exists(value))
                {
                    throw new System.ArgumentOutOfRangeException("Value");
                }

                m_Value = value;
            }
        }

        public StringRange Range
        {
            get
            {
                return m_Range;
            }
        }


        private string m_Value;
        private StringRange m_Range = new StringRange();
    }

    public class StringRangeValue
    {
        public StringRangeValue(string value, string range)
        {
            // The range is parsed first so that assigning Value, which goes through the setter,
            // checks the initial value against it; swapping these steps would test against the
            // unparsed range.
            this.Range.Parse(range);

            Value = value;
        }

        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (!m_Range.Exists(value))
                {
                    throw new System.ArgumentOutOfRangeException("Value");
                }

                m_Value = value;
            }
        }

        public StringRange Range
        {
            get
            {
                return m_Range;
            }
        }

        private string m_Value = "";
        private StringRange m_Range = new StringRange();
    }
}
