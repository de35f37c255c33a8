/*
 * Holds the settings for one injection with flash measurement: two measurement timings, a time
 * after injection, a flash count and an injector channel string. It is a plain mutable holder, and
 * Clone copies every field into a new instance.
 */
using System;

namespace Garlario.At.Measurement.Server.Actions
{
    public class InjectionAndFlashParameters : ICloneable
    {
        #region Attributes
        private int m_iTimeStartMeasurement;
        private int m_iTimeBetweenMeasurment;
        /// <summary>
        /// FlashCounter defaults to 1. All the timing fields default to 0 and InjectorChannels
        /// defaults to null.
        /// </summary>
        private int m_iCount = 1;
        private int m_iTimeAfterInjection;
        private String m_sInjectorChannels;
       #endregion

        #region Properities
        public String InjectorChannels
        {
            get
            {
                return m_sInjectorChannels;
            }
            set
            {
                m_sInjectorChannels = value;
            }
        }
        
        public int FlashCounter
        {
            get
            {
                return m_iCount;
            }
            set
            {
                m_iCount = value;
            }
        }

        public int TimeBetweenMeasurment
        {
            get
            {
                return m_iTimeBetweenMeasurment;
            }
            set
            {
                m_iTimeBetweenMeasurment = value;
            }
        }

        public int TimeStartMeasurment
        {
            get
            {
                return m_iTimeStartMeasurement;
            }
            set
            {
                m_iTimeStartMeasurement = value;
            }
        }

        public int TimeAfterInjection
        {
            get
            {
                return m_iTimeAfterInjection;
            }
            set
            {
                m_iTimeAfterInjection = value;
            }
        }
        #endregion
        #region ICloneable Members

        /// <summary>
        /// Copies the fields one by one. The channel string reference is shared, which is harmless
        /// because strings are immutable. Changing the clone never affects the original.
        /// </summary>
        public object Clone()
        {
            InjectionAndFlashParameters oParameter = new InjectionAndFlashParameters();
            oParameter.m_iTimeStartMeasurement = m_iTimeStartMeasurement;
            oParameter.m_iTimeBetweenMeasurment = m_iTimeBetweenMeasurment;
            oParameter.m_iCount = m_iCount;
            oParameter.m_sInjectorChannels = m_sInjectorChannels;
            oParameter.m_iTimeAfterInjection = m_iTimeAfterInjection;
            return oParameter;
        }
        #endregion
    }
}
