namespace Garlario.At.XFluor.Device
{
    using System;
    using Garlario.At.Common.Results;

    /// <summary>
    /// Class implementing one mirror entry
    /// </summary>
    public class XFluorMirrorEntry : ICloneable
    {
        private string m_strType;
        private string m_strBeam;

        /// <summary>
        /// Create empty mirror entry
        /// </summary>
        public XFluorMirrorEntry()
        {
            // Type starts as an empty string but Beam stays null, so callers reading Beam must
            // allow for null.
            m_strType = "";
        }

        /// <summary>
        /// Create referenced mirror entry
        /// </summary>
        public XFluorMirrorEntry(string strType, string strBeam)
        {
            m_strType = strType;
            m_strBeam = strBeam;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public XFluorMirrorEntry(XFluorMirrorEntry objRef)
        {
            m_strType = objRef.m_strType;
            m_strBeam = objRef.m_strBeam;
        }

        /// <summary>
        /// Mirror type property
        /// </summary>
        public string Type
        {
            set
            {
                m_strType = value;
            }

            get
            {
                return m_strType;
            }
        }

        /// <summary>
        /// Mirror beam property
        /// </summary>
        public string Beam
        {
            set
            {
                m_strBeam = value;
            }

            get
            {
                return m_strBeam;
            }
        }

        /// <summary>
        /// ToString implementation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows the friendly name for the type; the beam is not part of the displayed text.
            return MeasurementParam.GetMirrorFriendlyName(m_strType);
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of the mirror entry
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Same result as the copy constructor; both fields are copied as they stand.
            return new XFluorMirrorEntry(m_strType, m_strBeam);
        }

        #endregion
    }
}
