/*
 * Builds the reader's settings dialog in code, with one check box and OK and Cancel buttons. The
 * box starts from the reader's current validation mode. Only OK writes the choice back to the
 * reader; Cancel leaves it untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// User settings of the reader: whether measured signals are validated.
    /// </summary>
    public class FormUserSettings : Form
    {
        private SunriseMini m_oReader;
        private CheckBox checkBoxValidation;

        public FormUserSettings(SunriseMini reader)
        {
            m_oReader = reader;

            Text = "User Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 85);

            checkBoxValidation = new CheckBox();
            checkBoxValidation.Text = "Validate measured signals";
            checkBoxValidation.Location = new Point(12, 12);
            checkBoxValidation.Size = new Size(276, 24);
            // Checked only when the reader's mode string equals the FullValidation name; any other
            // string shows the box unchecked.
            checkBoxValidation.Checked = m_oReader.GetValidationMode() == VALIDATIONMODE.FullValidation.ToString();

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.Location = new Point(122, 50);
            buttonOK.Size = new Size(80, 25);
            buttonOK.Click += delegate
            {
                // The mode goes back as the enum name string, the same form that is compared when
                // the box is filled.
                m_oReader.SetValidationMode((checkBoxValidation.Checked ? VALIDATIONMODE.FullValidation : VALIDATIONMODE.NoValidation).ToString());
                // Setting DialogResult on a modal form closes it.
                DialogResult = DialogResult.OK;
            };

            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.Location = new Point(208, 50);
            buttonCancel.Size = new Size(80, 25);
            // Cancel closes through its DialogResult alone, without a handler, so the reader is
            // not touched.
            buttonCancel.DialogResult = DialogResult.Cancel;

            // Enter clicks OK and Esc clicks Cancel.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { checkBoxValidation, buttonOK, buttonCancel });
        }
    }
}
