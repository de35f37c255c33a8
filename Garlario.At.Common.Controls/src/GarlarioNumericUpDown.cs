using System;
using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// NumericUpDown with an allowed range (MinValue .. MaxValue) that is checked, not enforced: the
    /// base Minimum / Maximum stay wide so that a value outside the range can be typed, and the error
    /// is shown through ErrProvider beside ErrReference (or the control itself) and read from ErrorText.
    /// TValue is the value that counts: it follows every change of the text and may be set on its own.
    /// </summary>
    public class GarlarioNumericUpDown : NumericUpDown
    {
        #region Members
        private decimal m_dMinValue = 0;
        private decimal m_dMaxValue = 100;
        private GarlarioDecimal m_oTValue;
        private int m_iMaxChars;
        private ErrorProvider m_oErrProvider;
        private Control m_oErrReference;
        private string m_sErrorText = "";
        #endregion

        #region Events
        /// <summary>
        /// Raised on every change of the text (typed or from a new Value), after TValue and ErrorText
        /// have been updated.
        /// </summary>
        public event EventHandler GarlarioTextChanged;

        /// <summary>
        /// Raised after the up button (or the up key) was used.
        /// </summary>
        public event EventHandler ButtonUpClicked;

        /// <summary>
        /// Raised after the down button (or the down key) was used.
        /// </summary>
        public event EventHandler ButtonDownClicked;
        #endregion

        public GarlarioNumericUpDown()
        {
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
            m_oTValue = new GarlarioDecimal(Value);
        }

        #region Properties
        /// <summary>
        /// Smallest allowed value.
        /// </summary>
        public decimal MinValue
        {
            get { return m_dMinValue; }
            set
            {
                m_dMinValue = value;
                if (value < Minimum) Minimum = value;
                CheckValue();
            }
        }

        /// <summary>
        /// Largest allowed value.
        /// </summary>
        public decimal MaxValue
        {
            get { return m_dMaxValue; }
            set
            {
                m_dMaxValue = value;
                if (value > Maximum) Maximum = value;
                CheckValue();
            }
        }

        /// <summary>
        /// The current value (invalid when the text is no number). Setting it does not change the
        /// displayed text.
        /// </summary>
        public GarlarioDecimal TValue
        {
            get { return m_oTValue; }
            set { m_oTValue = value; }
        }

        public int GarlarioIntValue
        {
            get { return (int)Value; }
            set { Value = value; }
        }

        /// <summary>
        /// Maximum number of characters the user can type (0: no limit).
        /// </summary>
        public int MaxChars
        {
            get { return m_iMaxChars; }
            set
            {
                m_iMaxChars = value;
                foreach (Control oControl in Controls)
                {
                    TextBox oTextBox = oControl as TextBox;
                    if (oTextBox != null)
                    {
                        oTextBox.MaxLength = value > 0 ? value : 32767;
                    }
                }
            }
        }

        public string GarlarioText
        {
            get { return Text; }
        }

        /// <summary>
        /// Why the current text is not accepted; "" when it is a number within MinValue .. MaxValue.
        /// </summary>
        public string ErrorText
        {
            get { return m_sErrorText; }
        }

        /// <summary>
        /// true while the text is not accepted (see ErrorText).
        /// </summary>
        public bool OutOfRange
        {
            get { return m_sErrorText.Length > 0; }
        }

        public ErrorProvider ErrProvider
        {
            get { return m_oErrProvider; }
            set { m_oErrProvider = value; CheckValue(); }
        }

        /// <summary>
        /// Control the error is shown beside (null: this control).
        /// </summary>
        public Control ErrReference
        {
            get { return m_oErrReference; }
            set { m_oErrReference = value; CheckValue(); }
        }
        #endregion

        #region Overrides
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            m_oTValue = new GarlarioDecimal(Text);
            CheckValue();
            if (GarlarioTextChanged != null)
            {
                GarlarioTextChanged(this, e);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            CheckValue();
        }

        public override void UpButton()
        {
            base.UpButton();
            if (ButtonUpClicked != null)
            {
                ButtonUpClicked(this, EventArgs.Empty);
            }
        }

        public override void DownButton()
        {
            base.DownButton();
            if (ButtonDownClicked != null)
            {
                ButtonDownClicked(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Checks the text against MinValue .. MaxValue and shows the result; a disabled control shows
        /// no error.
        /// </summary>
        private void CheckValue()
        {
            GarlarioDecimal oValue = new GarlarioDecimal(Text);
            if (!oValue.IsValid)
            {
                m_sErrorText = "Invalid value";
            }
            else if (oValue.Value < m_dMinValue || oValue.Value > m_dMaxValue)
            {
                m_sErrorText = string.Format("Value out of range ({0} - {1})", m_dMinValue, m_dMaxValue);
            }
            else
            {
                m_sErrorText = "";
            }
            if (m_oErrProvider != null)
            {
                m_oErrProvider.SetError(m_oErrReference ?? this, Enabled ? m_sErrorText : "");
            }
        }
    }
}
