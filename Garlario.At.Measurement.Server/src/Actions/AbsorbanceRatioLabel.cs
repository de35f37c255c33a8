using System;

using Garlario.At.Common;
using Garlario.At.Measurement.Common;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// Absorbance Ratio Label.
    /// </summary>
    public class AbsorbanceRatioLabel : RatioReadingLabelBase, IAbsorbanceRatioLabel
    {
        /// <summary>
        /// Create new instance of a <see cref="AbsorbanceRatioLabel"/>.
        /// </summary>
        /// <param name="sourceLabel">source script objects.</param>
        public AbsorbanceRatioLabel(ReadingLabel sourceLabel)
            : base(sourceLabel)
        {
        }

        /// <summary>
        /// Gets or sets the excitation filter settings.
        /// </summary>
        /// <value>Filter settings, or <c>null</c>.</value>
        public ReadingFilter ExFilter
        {
            get { return ScriptBase.ExFilter; }
            set { ScriptBase.ExFilter = value; }
        }

        /// <summary>
        /// Gets or sets the timing parameters.
        /// </summary>
        /// <value>Timing parameters, or <c>null</c>.</value>
        public ReadingTime Timing
        {
            get { return ScriptBase.Timing; }
            set { ScriptBase.Timing = value; }
        }

        /// <summary>
        /// Gets or sets the instrument settings.
        /// </summary>
        /// <value>Instrument settings, or <c>null</c>.</value>
        public ReadingSettings Settings
        {
            get { return ScriptBase.Settings; }
            set { ScriptBase.Settings = value; }
        }

        /// <summary>
        /// Gets a value specifying if a exfilter was set in the script.
        /// </summary>
        public bool IsExFilterValid
        {
            get { return ExFilter != null; }
        }

        /// <summary>
        /// Gets a value specifying if a timing parameters was specified in the script.
        /// </summary>
        public bool IsTimingValid
        {
            get { return Timing != null; }
        }

        /// <summary>
        /// Gets a value specifying if instrument settings are defined.
        /// </summary>
        public bool IsSettingsValid
        {
            get { return Settings != null; }
        }

        /// <summary>
        /// Gets the number of excitation wavelengths.
        /// </summary>
        public override int NumberOfExWavelengths
        {
            get
            {
                // Counts the wavelengths given in the excitation filter's range. It needs ExFilter
                // to be set; check IsExFilterValid before reading this.
                NumRange oWl = new NumRange(this.ExFilter.Wavelength);
                return oWl.Count;
            }
        }

        /// <summary>
        /// Gets the number of emission wavelengths.
        /// </summary>
        public override int NumberOfEmWavelengths
        {
            get
            {
                // Absorbance has no emission wavelength, so this is always zero.
                return 0; // we don't have any light...
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Create a copy of a <see cref="AbsorbanceRatioLabel"/> object.
        /// </summary>
        /// <returns>copy.</returns>
        public object Clone()
        {
            // Clones the script object and wraps it, so the copy does not share the label data
            // with this instance.
            return new AbsorbanceRatioLabel(ScriptBase.Clone());
        }

        #endregion
    }
}
