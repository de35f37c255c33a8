namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// Holds the state of the last measurement as plain settable fields; nothing here validates or
    /// synchronises access, so callers decide when values are reset.
    /// </summary>
    public class XFluorStatus
    {
        /// <summary>
        /// Active measurement in the XFluor application
        /// </summary>
        protected object m_objActiveMeasurement;
        /// <summary>
        /// Currently measured number of labels
        /// </summary>
        protected int m_nNumberOfLabels;
        /// <summary>
        /// Available measurement data of last measurement in the XFluor application
        /// </summary>
        protected object m_objMeasurementData;
		/// <summary>
		/// First ratio strip of last measuremnt in the XFluor application
		/// </summary>
		protected StripeData m_objFirstRatioStrip;

        /// <summary>
        /// Active measurement in the XFluor application
        /// </summary>
        public object ActiveMeasurement
        {
            // Typed as object, so consumers must cast to whatever type the setter stored; a null
            // means no active measurement was assigned.
            get { return m_objActiveMeasurement; }
            set { m_objActiveMeasurement = value; }
        }

        /// <summary>
        /// Currently measured number of labels
        /// </summary>
        public int NumberOfLabels
        {
            // Not checked against the content of MeasurementData; callers keep the two consistent.
            get { return m_nNumberOfLabels; }
            set { m_nNumberOfLabels = value; }
        }

        /// <summary>
        /// Available measurement data of last measurement in the XFluor application
        /// </summary>
        public object MeasurementData
        {
            get { return m_objMeasurementData; }
            set { m_objMeasurementData = value; }
        }

		/// <summary>
		/// First ratio strip of last measuremnt in the XFluor application
		/// </summary>
		public StripeData FirstRatioStrip
		{
			// May stay null until a ratio strip has been assigned after a measurement.
			get { return m_objFirstRatioStrip; }
			set { m_objFirstRatioStrip = value; }
		}
    }
}
