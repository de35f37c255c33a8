/*
 * Re-places the two buttons on every layout pass, Cancel against the right edge and OK to its
 * left, each centred vertically. Clicks are passed on as the panel's own events with the panel as
 * sender, and a size change through the size properties moves the buttons at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    public delegate void OKButtonEventHandler(object sender, EventArgs e);

    public delegate void CancelButtonEventHandler(object sender, EventArgs e);

    /// <summary>
    /// The OK / Cancel footer of the dialogs: a panel docked at the bottom with both buttons on its
    /// right. A click raises OKButton / CancelButton; the buttons set no DialogResult of their own.
    /// </summary>
    public class FooterPanel : Panel
    {
        /// <summary>
        /// cMargin is the gap between Cancel and the right edge; cSpacing is the gap between OK and
        /// Cancel.
        /// </summary>
        private const int cMargin = 10;
        private const int cSpacing = 6;

        public Button buttonOk;
        public Button buttonCancel;

        public event OKButtonEventHandler OKButton;
        public event CancelButtonEventHandler CancelButton;

        public FooterPanel()
        {
            buttonOk = new Button();
            buttonOk.Name = "buttonOk";
            buttonOk.Text = "OK";
            buttonOk.Size = new Size(75, 23);
            buttonOk.Click += buttonOk_Click;

            buttonCancel = new Button();
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Click += buttonCancel_Click;

            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            Dock = DockStyle.Bottom;
            Height = 43;
        }

        public Size SizeOKButton
        {
            get { return buttonOk.Size; }
            // PerformLayout runs OnLayout again, so the buttons are moved to fit the new size
            // straight away.
            set { buttonOk.Size = value; PerformLayout(); }
        }

        public Size SizeCancelButton
        {
            get { return buttonCancel.Size; }
            set { buttonCancel.Size = value; PerformLayout(); }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Example: with a client area of 400 x 43 and buttons of 75 x 23, Cancel goes to (315,
            // 10) and OK to (315 - 6 - 75 = 234, 10).
            buttonCancel.Location = new Point(ClientSize.Width - cMargin - buttonCancel.Width, (ClientSize.Height - buttonCancel.Height) / 2);
            buttonOk.Location = new Point(buttonCancel.Left - cSpacing - buttonOk.Width, (ClientSize.Height - buttonOk.Height) / 2);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The event is null while no handler is attached; the sender passed on is the panel,
            // not the button.
            if (OKButton != null)
            {
                OKButton(this, e);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (CancelButton != null)
            {
                CancelButton(this, e);
            }
        }
    }
}
