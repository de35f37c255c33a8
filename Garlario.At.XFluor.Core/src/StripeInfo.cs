/*
 * Holds one named value with its data text, an optional unit and an optional flag, and formats it
 * as one line of text; all fields can be set after construction.
 */
using System;

namespace Garlario.At.XFluor.Core
{
    public class StripeInfo
    {
        private string m_strName;
        private string m_strData;
        private string m_strUnit;
        private bool m_bOptional;

        public string Name
        {
            get { return m_strName;  }
            set { m_strName = value; }
        }

        public string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }

        public string Unit
        {
            get { return m_strUnit; }
            set { m_strUnit = value; }
        }

        public bool Optional
        {
            get { return m_bOptional; }
            set { m_bOptional = value; }
        }

        /// <summary>
        /// True only when the unit is neither null nor empty; the constructors without a unit
        /// argument leave it null, so they give false.
        /// </summary>
        public bool HasUnit
        {
            get
            {
                if ((string.IsNullOrEmpty(m_strUnit) == false))
                {
                    return true;
                }
                return false;
            }
        }

        public StripeInfo()
        {
        }

        public StripeInfo(string strName, string strData)
        {
            m_strName = strName;
            m_strData = strData;
        }

        public StripeInfo(string strName, string strData, string strUnit)
        {
            m_strName = strName;
            m_strData = strData;
            m_strUnit = strUnit;
        }

        public StripeInfo(string strName, string strData, bool bOptional)
        {
            m_strName = strName;
            m_strData = strData;
            m_bOptional = bOptional;
        }

        public StripeInfo(string strName, string strData, string strUnit, bool bOptional)
        {
            m_strName = strName;
            m_strData = strData;
            m_strUnit = strUnit;
            m_bOptional = bOptional;
        }

        /// <summary>
        /// Example: Name Gain, Data 12, Unit dB gives "Gain: 12dB", with no space before the unit.
        /// Without a unit it gives "Gain: 12", and a null name or data shows as empty text.
        /// Optional does not appear in the output.
        /// </summary>
        public override string ToString()
        {
            string strDescr = String.Format("{0}: {1}", m_strName, m_strData);
            if (HasUnit == true)
            {
                strDescr += m_strUnit;
            }
            return strDescr;
        }
    }
}
