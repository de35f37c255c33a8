/*
 * Holds one shaking step's settings (mode, duration in whole seconds, and an integer
 * amplitude/frequency pair) and checks them against ranges taken from the device's shaking
 * definition. InitStripeDefs loads the linear time, amplitude, frequency, mode and name ranges,
 * and InitDefaultData then picks the first entry of each. The three linear ranges are
 * index-aligned: entry i of the amplitude and frequency ranges together form the intensity named
 * by entry i of the names range. Only the amplitude/frequency pair is written to and read from the
 * Shaking file node. The intensity name is recomputed from that pair whenever it is asked for, and
 * ValidateStripe raises an error when no name matches. Binary serialization goes through the base
 * class's float fields, converting to and from the integer fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.Serialization;

using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device;
using Garlario.At.XFluor.Device.SunriseMini.Properties;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.XFluor.Device.SunriseMini
{
    /// <summary>
    /// Class SunriseMiniShakingData
    /// </summary>
    [Serializable]
    internal class SunriseMiniShakingData : ShakingData, ISerializable
    {
        #region Private Fields

        /// <summary>
        /// Intensity names, index-aligned with the base class's linear amplitude and frequency
        /// ranges.
        /// </summary>
        private StringRange m_objNamesRangeLinear;
        /// <summary>
        /// Last intensity name found by GetShakingIntensity, or empty after a failed match; it is
        /// never read from file data or cloned.
        /// </summary>
        private String m_sIntensity;
        /// <summary>
        /// Amplitude as the device value; display code divides it by 1000 to get millimetres, so
        /// 2500 is shown as 2.5 mm.
        /// </summary>
        private int m_iAmplitude;
        /// <summary>
        /// Frequency as the device value; display code divides it by 10 to get hertz, so 125 is
        /// shown as 12.5 Hz.
        /// </summary>
        private int m_iFrequency;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the names range of the Linear Shaking Mode.
        /// </summary>
        /// <value>The names range of the Linear Shaking Mode.</value>
        public StringRange NamesRangeLinear
        {
            get { return m_objNamesRangeLinear; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="SunriseMiniShakingData"/> class.
        /// </summary>
        public SunriseMiniShakingData() : base() { }

        /// <summary>
        /// Makes a new stripe.
        /// </summary>
        /// <returns>the new stripe object</returns>
        protected override StripesBar MakeNewStripe()
        {
            return new SunriseMiniShakingStripe();
        }

        /// <summary>
        /// Inits the stripe defs.
        /// </summary>
        protected override void InitStripeDefs()
        {
            // The cast throws InvalidCastException if the device definitions are of another type.
            GarlarioReaderDefinition objReaderDef = (GarlarioReaderDefinition)this.Device.Definitions;
            if (objReaderDef.ShakingDef != null)
            {
                ShakingDef objDef = objReaderDef.ShakingDef;
                if (objReaderDef.ShakingDef != null)
                {
                    const String LINEAR_NAME = "LINEAR";
                    NumRange objOldTimeRangeLinear = objDef.GetTimeRange(LINEAR_NAME);
                    // The time range keeps its minimum and step but has its maximum raised by one,
                    // so a defined maximum of 600 becomes 601.
                    m_objTimeRangeLinear = new NumRange(objOldTimeRangeLinear.Min, objOldTimeRangeLinear.Max + 1, objOldTimeRangeLinear.Step);
                    m_objAmplitudeRangeLinear = objDef.GetAmplitudeRange(LINEAR_NAME);
                    m_objFrequencyRangeLinear = objDef.GetFrequencyRange(LINEAR_NAME);
                    m_objModeRange = objDef.GetModeRange();
                    m_objNamesRangeLinear = objDef.GetNamesRange(LINEAR_NAME);
                }
            }
        }


       /// <summary>
        /// Initializes the default data.
        /// </summary>
        public override void InitDefaultData()
        {
            // Only the amplitude range is checked, because InitStripeDefs sets the frequency and
            // names ranges in the same step.
            if (m_objAmplitudeRangeLinear != null)
            {
                int[] LinearAmplitudeRange = m_objAmplitudeRangeLinear.ToArray();
                // Index 0 assumes each range has at least one entry; an empty array would throw
                // here.
                m_iAmplitude = LinearAmplitudeRange[0];
                int[] LinearFrequencyRange = m_objFrequencyRangeLinear.ToArray();
                m_iFrequency = LinearFrequencyRange[0];
                m_eShakeMode = ShakingMode.LINEAR;
                m_oDuration = new GarlarioDecimal(1);

                String[] LinearNameRange = m_objNamesRangeLinear.ToArray();
                m_sIntensity = LinearNameRange[0];
            }
        }

        /// <summary>
        /// Gets the stripe info.
        /// </summary>
        /// <returns>a list of stripe info</returns>
        public override List<StripeInfo> GetStripeInfo()
        {
            List<StripeInfo> objResultInfos = new List<StripeInfo>();
            // Any mode other than LINEAR is shown with the orbital label.
            String sMode = m_eShakeMode == ShakingMode.LINEAR ? Resources.ShakingModeLinear : Resources.ShakingModeOrbital;
            // Gives, for example, "N (Amplitude: 2.5 mm, Frequency: 12.5 Hz)". The first
            // GetShakingIntensity call may update the cached name and fire StripeChanged.
            String sIntensity = GetShakingIntensity().ToString() + " (" + Resources.ShakingAmplitude + ": " + GetAmplitudeFromIntensity(GetShakingIntensity()) + ", " + Resources.ShakingFrequency + ": " + GetFrequencyFromIntensity(GetShakingIntensity()) + ")";

            // The duration is shown truncated to whole seconds through IntValue.
            objResultInfos.Add(new StripeInfo(Resources.ShakingDuration, m_oDuration.IntValue.ToString(), Resources.Unit_sec));
            objResultInfos.Add(new StripeInfo(Resources.ShakingMode, sMode));
            objResultInfos.Add(new StripeInfo(Resources.ShakingIntensity, sIntensity));

            return objResultInfos;
        }

        /// <summary>
        /// Gets the file data.
        /// </summary>
        /// <returns>the filedata</returns>
        protected override ObjectDescriptor GetFileData()
        {
            object objReference = null;
            object objTestedPart = null;

            Shaking objShaking = new Shaking();
            // Passing true to GetNextNodeID gives this step's node its ID; the descriptor's
            // reference part stays null.
            objShaking.ID = GetNextNodeID(true);
            objShaking.Mode = m_eShakeMode;
            objShaking.Time = new TimeSpan(0, 0, 0, m_oDuration.IntValue);
            objShaking.Amplitude = m_iAmplitude;
            // No intensity name is stored, because GetShakingIntensity can rebuild it from this
            // amplitude/frequency pair after loading.
            objShaking.Frequency = m_iFrequency;

            objTestedPart = objShaking;

            return new ObjectDescriptor(objTestedPart, objReference);
        }

        /// <summary>
        /// Sets the file data.
        /// </summary>
        /// <param name="objNode">the file data</param>
        /// <param name="objStatus">the xflow status</param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            // Assumes the node root is a Shaking object, as written by GetFileData; any other type
            // throws on the cast.
            Shaking objShaking = (Shaking)objNode.Root;

            m_eShakeMode = objShaking.Mode;
            // Fractional seconds are dropped, so a stored 90.7 s becomes a duration of 90.
            m_oDuration = new GarlarioDecimal((decimal)(int)objShaking.Time.TotalSeconds);
            m_iAmplitude = objShaking.Amplitude;
            m_iFrequency = objShaking.Frequency;
        }


        /// <summary>
        /// Gets the shaking intensity.
        /// </summary>
        /// <value>The shaking intensity name, or an empty string if no intensity matches.</value>
        public String GetShakingIntensity()
        {
            // The loop has no end condition of its own. It stops at the first index past the end
            // of either the amplitude or the frequency range.
            for (int i = 0; ; i++)
            {
                int iAmplitude = -1;
                if (i < m_objAmplitudeRangeLinear.Count)
                {
                    iAmplitude = m_objAmplitudeRangeLinear[i];
                }
                

                int iFrequency = -1;
                if (i < m_objFrequencyRangeLinear.Count)
                {
                    iFrequency = m_objFrequencyRangeLinear[i];
                    
                }

                // -1 marks an index outside a range, so the search covers only indices present in
                // both ranges.
                if (iAmplitude == -1 || iFrequency == -1)
                {
                   break;
                }

                // With amplitudes [1000, 2500], frequencies [100, 125] and a current pair of
                // 2500/125, the match is at i = 1 and the name at index 1 is returned.
                if (iAmplitude == m_iAmplitude && iFrequency == m_iFrequency)
                {
                    // StripeChanged fires only when the matched name differs from the cached one,
                    // so repeated calls with an unchanged pair raise no further notifications.
                    if (m_sIntensity != m_objNamesRangeLinear[i])
                    {
                        m_sIntensity = m_objNamesRangeLinear[i];
                        StripeChanged();
                    }
                    return m_sIntensity;
                }
            }
            // If no index matches, the cache is cleared and the empty string is returned;
            // ValidateStripe treats that as an error.
            m_sIntensity = String.Empty;
            return m_sIntensity;
        }

        /// <summary>
        /// Sets the shaking intensity.
        /// </summary>
        /// <value>The shaking intensity.</value>
        public void SetShakingIntensity(String sIntensity)
        {
            // Every index is checked, so if a name appears twice the last match wins; an unknown
            // name leaves amplitude and frequency unchanged.
            for (int i = 0; i < m_objNamesRangeLinear.Count; i++)
            {
                if (m_objNamesRangeLinear[i] == sIntensity)
                {
                    m_iAmplitude = m_objAmplitudeRangeLinear[i];
                    m_iFrequency = m_objFrequencyRangeLinear[i];
                }
            }
        }

        /// <summary>
        /// Gets the String-representation of the amplitude in mm
        /// for the given intensity.
        /// </summary>
        public String GetAmplitudeFromIntensity(String sIntensity)
        {
            double iAmplitude = 0;

            for (int i = 0; i < m_objNamesRangeLinear.Count; i++)
            {
                if (m_objNamesRangeLinear[i] == sIntensity)
                {
                    // 2500 becomes 2.5; an unknown name leaves 0.
                    iAmplitude = (double)m_objAmplitudeRangeLinear[i] / 1000;
                }
            }

            // Uses the current culture, so the decimal separator can be a comma; an unknown name
            // gives "0.0 mm".
            return iAmplitude.ToString("0.0") + " mm";
        }

        /// <summary>
        /// Gets the String-representation of the frequency in Hz
        /// for the given intensity.
        /// </summary>
        public String GetFrequencyFromIntensity(String sIntensity)
        {
            double iFrequency = 0;

            for (int i = 0; i < m_objNamesRangeLinear.Count; i++)
            {
                if (m_objNamesRangeLinear[i] == sIntensity)
                {
                    // 125 becomes 12.5; an unknown name leaves 0, which gives "0 Hz".
                    iFrequency = (double)m_objFrequencyRangeLinear[i] / 10;
                }
            }

            return iFrequency.ToString() + " Hz";
        }

        #endregion Public Methods

        #region ISerializable Members

        public SunriseMiniShakingData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Restores state through the same override used for ordinary deserialization, so the
            // integer fields are rebuilt from the base float fields.
            GarlarioSetObjectData(objInfo, objContext);
        }

        public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            GarlarioGetObjectData(objInfo, objContext);
        }

        #endregion ISerializable Members

        #region StripeData Members

        public override void CloneData(StripeData objReference)
        {
            // The cast throws if the reference is another stripe type. Ranges are not copied, so
            // this instance must already have its definitions loaded.
            SunriseMiniShakingData objClonedShaking = (SunriseMiniShakingData)objReference;

            m_iAmplitude = objClonedShaking.m_iAmplitude;
            // A new GarlarioDecimal is built from the source's decimal value.
            m_oDuration = new GarlarioDecimal((decimal)objClonedShaking.m_oDuration);
            m_iFrequency = objClonedShaking.m_iFrequency;
            // LINEAR is kept and every other mode becomes ROTATIONAL. The intensity name is not
            // copied and is rebuilt on the next lookup.
            m_eShakeMode = objClonedShaking.m_eShakeMode == ShakingMode.LINEAR ? ShakingMode.LINEAR : ShakingMode.ROTATIONAL;
        }

        /// <summary>
        /// Tecans the get object data.
        /// </summary>
        /// <param name="objInfo">The obj info.</param>
        /// <param name="objContext">The obj context.</param>
        protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // The base class serializes the float fields, so the integer values must be copied
            // into them before base.GarlarioGetObjectData runs.
            m_fAmplitude = m_iAmplitude;
            m_fFrequency = m_iFrequency;

            base.GarlarioGetObjectData(objInfo, objContext);
        }

        /// <summary>
        /// Tecans the set object data.
        /// </summary>
        /// <param name="objInfo">The obj info.</param>
        /// <param name="objContext">The obj context.</param>
        protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // The base call must run first so the float fields hold the deserialized values before
            // they are converted.
            base.GarlarioSetObjectData(objInfo, objContext);

            // The cast truncates toward zero, so a stored 2.9 would become 2.
            m_iAmplitude = (int)m_fAmplitude;
            m_iFrequency = (int)m_fFrequency;
        }

        /// <summary>
        /// Validates the stripe.
        /// </summary>
        protected override void ValidateStripe()
        {
            base.ValidateStripe();

            // GetShakingIntensity also clears the cached name when the current pair matches no
            // defined intensity.
            if (String.IsNullOrEmpty(GetShakingIntensity()))
            {
                // Uses the same scaling as the display methods. For example, 1500 and 125 give 1.5
                // and 12.5, formatted with the invariant culture so the message always uses a dot.
                float fAmplitude = m_iAmplitude / 1000.0f;
                float fFrequency = m_iFrequency / 10.0f;
                string sInvIntensity = String.Format(Resources.ERR_Shaking_Intensity, fAmplitude.ToString(NumberFormatInfo.InvariantInfo), fFrequency.ToString(NumberFormatInfo.InvariantInfo));
                SetStripeError(new StripeError(StripesState.ERROR, sInvIntensity));
            }
        }
        #endregion StripeData Members
    }

    /// <summary>
    /// Class SunriseMiniBaseMeasurementData
    /// </summary>
    [Serializable]
    public class SunriseMiniBaseMeasurementData : BaseMeasurementData
    {
        /// <summary>
        /// Initializes a new instance of the see <see cref="SunriseMiniBaseMeasurementData"/> class.
        /// </summary>
        public SunriseMiniBaseMeasurementData() : base() { }
    }
}
