/*
 * Shows a modal dialog whose OK button turns the reader's excitation filter list into measurement
 * colours and then prepares the filters, while Cancel closes with DialogResult.Cancel without
 * calling the reader. The reader calls run synchronously on the UI thread, in the order reset,
 * define colours, prepare, so the dialog does not respond until the reader answers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// After filters were exchanged in the filter wheel: defines the filters in use as the colours
    /// of a measurement, as the reader needs them for a prepare, then runs the filter check of the
    /// reader (PREPARE FIL) and reports the result.
    /// </summary>
    public class FormFilterWheelSwitch : Form
    {
        /// <summary>
        /// The reader is used as IReader for the colour setup, but the prepare step casts it to
        /// SunriseMini, so it must be one.
        /// </summary>
        private IReader m_oReader;

        public FormFilterWheelSwitch(IReader reader)
        {
            m_oReader = reader;

            Text = InstrumentReaderSunriseMiniLocalization.FILTER_DEFINITION;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 110);

            Label labelInfo = new Label();
            labelInfo.Text = InstrumentReaderSunriseMiniLocalization.FILTER_SWITCHING_INFO;
            labelInfo.Location = new Point(12, 12);
            labelInfo.Size = new Size(336, 50);

            Button buttonSwitch = new Button();
            buttonSwitch.Text = "OK";
            buttonSwitch.Location = new Point(182, 75);
            buttonSwitch.Size = new Size(80, 25);
            buttonSwitch.Click += buttonSwitch_Click;

            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.Location = new Point(268, 75);
            buttonCancel.Size = new Size(80, 25);
            buttonCancel.DialogResult = DialogResult.Cancel;

            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { labelInfo, buttonSwitch, buttonCancel });
        }

        /// <summary>
        /// Success sets DialogResult to OK, which closes the modal form. Any exception, including a
        /// failed cast, leaves the form open, and a retry starts again with the reset.
        /// </summary>
        private void buttonSwitch_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                m_oReader.Measurement.ResetScanSettings();
                int iColor = 0;
                // Filters whose First is 0 or less get no colour, and the index only grows for
                // defined ones, so colours are numbered without gaps: filters 405, 0 and 620
                // become colour 0 at 405 and colour 1 at 620.
                foreach (NumRange oFilter in m_oReader.Excitation.GetExcitationWavelengthRange())
                {
                    if (oFilter.First > 0)
                    {
                        m_oReader.Excitation.SetMeasurementExcitation(iColor++, oFilter.First, 0, 0, "ABS");
                    }
                }
                ((SunriseMini)m_oReader).PrepareFilter();
                // The cursor is restored before the message box opens, so the box is not shown
                // under the wait cursor.
                Cursor = Cursors.Default;
                MessageBox.Show(this, InstrumentReaderSunriseMiniLocalization.FILTER_SWITCH_DONE, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(this, InstrumentReaderSunriseMiniLocalization.ERR_FILTER_SWITCH + "\n" + ex.Message, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
