/*
 * Shows a modal dialog that moves the plate carrier in or out and displays the position the reader
 * reports. Both movement buttons hand a reader method to MoveCarrier, which runs it synchronously
 * under a wait cursor, shows any exception in a message box and then reads the position again. The
 * position is also read when the form loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// Moves the plate carrier of the reader in and out and shows where it is.
    /// </summary>
    public class FormMovements : Form
    {
        private SunriseMini m_oReader;
        private Label labelPosition;

        public FormMovements(SunriseMini reader)
        {
            m_oReader = reader;

            Text = "Movements";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 110);

            Label labelCaption = new Label();
            labelCaption.Text = "Plate carrier:";
            labelCaption.Location = new Point(12, 15);
            labelCaption.Size = new Size(100, 20);

            labelPosition = new Label();
            labelPosition.Location = new Point(120, 15);
            labelPosition.Size = new Size(168, 20);

            Button buttonIn = new Button();
            buttonIn.Text = "Plate In";
            buttonIn.Location = new Point(12, 45);
            buttonIn.Size = new Size(85, 25);
            // The method group is converted to a MethodInvoker, so PlateIn and PlateOut must take
            // no arguments and return nothing.
            buttonIn.Click += delegate { MoveCarrier(m_oReader.PlateIn); };

            Button buttonOut = new Button();
            buttonOut.Text = "Plate Out";
            buttonOut.Location = new Point(107, 45);
            buttonOut.Size = new Size(85, 25);
            buttonOut.Click += delegate { MoveCarrier(m_oReader.PlateOut); };

            Button buttonClose = new Button();
            buttonClose.Text = "Close";
            buttonClose.Location = new Point(203, 75);
            buttonClose.Size = new Size(85, 25);
            buttonClose.DialogResult = DialogResult.Cancel;
            CancelButton = buttonClose;

            Controls.AddRange(new Control[] { labelCaption, labelPosition, buttonIn, buttonOut, buttonClose });
            // The reader is not asked for the position until the form is first shown.
            Load += delegate { ShowPosition(); };
        }

        private void MoveCarrier(MethodInvoker movement)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                movement();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // This also runs after a failed movement, so the label shows the position the reader
            // reports after the attempt.
            ShowPosition();
        }

        /// <summary>
        /// A failure to read the position is written into the label instead of a message box, so a
        /// refresh after a failed movement raises no second dialog.
        /// </summary>
        private void ShowPosition()
        {
            try
            {
                labelPosition.Text = m_oReader.GetPlatePosition();
            }
            catch (Exception ex)
            {
                labelPosition.Text = ex.Message;
            }
        }
    }
}
