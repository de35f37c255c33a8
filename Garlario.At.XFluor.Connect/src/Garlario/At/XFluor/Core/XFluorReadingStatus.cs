using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// Represents the status of an running Read session.
    /// </summary>
    public class XFluorReadingStatus : XFluorStatus
    {
        /// <summary>
        /// The current measurement reading.
        /// </summary>
        private MeasurementReading m_objMeasurementReading;

        /// <summary>
        /// Gets or sets the measurement reading.
        /// </summary>
        /// <value>The measurement reading.</value>
        public MeasurementReading MeasurementReading
        {
            // Returns null until a reading has been assigned; nothing here sets a default.
            get { return m_objMeasurementReading; }
            // Any value is stored as given, including null, with no validation or change
            // notification.
            set { m_objMeasurementReading = value; }
        }
    }
}
