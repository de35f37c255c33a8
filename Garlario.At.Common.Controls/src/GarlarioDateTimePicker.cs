using System;
using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// DateTimePicker with an allowed range (MinValue .. MaxValue) that is checked, not enforced: a
    /// value outside it is shown as an error through ErrProvider beside ErrReference (or the picker).
    /// MinDate / MaxDate stay as they are, since the callers keep durations as offsets from MinDate.
    /// </summary>
    public class GarlarioDateTimePicker : DateTimePicker
    {
        private DateTime m_oMinValue = DateTime.MinValue;
        private DateTime m_oMaxValue = DateTime.MaxValue;
        private ErrorProvider m_oErrProvider;
        private Control m_oErrReference;

        /// <summary>
        /// Smallest allowed value.
        /// </summary>
        public DateTime MinValue
        {
            get { return m_oMinValue; }
            set { m_oMinValue = value; CheckValue(); }
        }

        /// <summary>
        /// Largest allowed value.
        /// </summary>
        public DateTime MaxValue
        {
            get { return m_oMaxValue; }
            set { m_oMaxValue = value; CheckValue(); }
        }

        /// <summary>
        /// The value; a value the picker cannot hold is set to MinDate / MaxDate.
        /// </summary>
        public DateTime GarlarioValue
        {
            get { return Value; }
            set { Value = value < MinDate ? MinDate : (value > MaxDate ? MaxDate : value); }
        }

        public ErrorProvider ErrProvider
        {
            get { return m_oErrProvider; }
            set { m_oErrProvider = value; CheckValue(); }
        }

        /// <summary>
        /// Control the error is shown beside (null: this picker).
        /// </summary>
        public Control ErrReference
        {
            get { return m_oErrReference; }
            set { m_oErrReference = value; CheckValue(); }
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
            CheckValue();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            CheckValue();
        }

        /// <summary>
        /// Shows (or clears) the range error; a disabled picker shows no error.
        /// </summary>
        private void CheckValue()
        {
            if (m_oErrProvider == null)
            {
                return;
            }
            string sError = "";
            if (Enabled && (Value < m_oMinValue || Value > m_oMaxValue))
            {
                string sFormat = (Format == DateTimePickerFormat.Custom && !string.IsNullOrEmpty(CustomFormat)) ? CustomFormat : "G";
                sError = string.Format("Value out of range ({0} - {1})", m_oMinValue.ToString(sFormat), m_oMaxValue.ToString(sFormat));
            }
            m_oErrProvider.SetError(m_oErrReference ?? this, sError);
        }
    }
}
