/*
 * Routes scan data for one well between an injection action and a measurement. The first scan that
 * arrives goes to the injection action. Later scans go to the measurement only when the injection
 * type is CyclingMultWithFlash. Both ActiveInjection and ActiveMeasurement must be set first, or
 * scans are ignored. Prepare-data handling and the queue cleanup do nothing.
 */
using System;
using Garlario.At.Instrument.Common.Reader;


namespace Garlario.At.Measurement.Server.Actions.Data
{
    public class InjectionWellData : MeasurementWellData , IHandleMeasurementData
    {
        private MeasurementCommon m_oMeasurement = null;
        private InjectionAction m_oInjection = null;
        /// <summary>
        /// Starts true and is cleared after the first forwarded scan. Nothing shown sets it back,
        /// so each instance hands exactly one scan to the injection action.
        /// </summary>
        private bool m_bFirstData = true;
        public MeasurementCommon ActiveMeasurement
        {
            get { return m_oMeasurement;}
            set { m_oMeasurement = value; }
        }
        public InjectionAction ActiveInjection
        {
            get { return m_oInjection;}
            set { m_oInjection = value; }
        }

        public InjectionWellData(Guid guid)
            : base(guid)
        {
        }
        #region IHandleMeasurementData Members

        public void HandlePrepareData(object data)
        {
        }

        public void CleanUpQueueAfterPrepareDataHandling()
        {
        }

        public void HandleScanData(object data)
        {
            if (m_oInjection != null && m_oMeasurement != null)
            {
                if (m_bFirstData)
                {
                    m_oInjection.HandleInjectionData(data);
                    m_bFirstData = false;
                }
                else
                {
                    // Scans after the first are passed on only for this injection type. For any
                    // other type they are discarded.
                    if (m_oInjection.InjectionType == DocumentManagement.InjectionType.CyclingMultWithFlash)
                    {
                        if(m_oMeasurement != null)
                            m_oMeasurement.HandleScanData(data);
                    }
                }
            }
        }
        #endregion
    }
}
