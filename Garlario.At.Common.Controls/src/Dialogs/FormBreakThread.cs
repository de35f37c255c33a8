using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Garlario.At.Common.Dialogs
{
    /// <summary>
    /// "Please wait" dialog: ShowDialog runs the work with Param on a worker thread, shows WindowText
    /// and Message while it runs and returns when the work has returned. An exception of the work is
    /// thrown again by ShowDialog.
    /// Without ShowDialogWhileRunning no window is shown; the work then runs on the calling thread if
    /// WaitWithoutThread is set, else on a worker thread the caller waits for.
    /// </summary>
    public class FormBreakThread : Form
    {
        private readonly ParameterizedThreadStart m_oWork;
        private object m_oParam;
        private bool m_bWaitWithoutThread;
        private bool m_bShowDialogWhileRunning = true;
        private Control m_oParentControl;
        private Thread m_oThread;
        private Exception m_oException;
        private readonly Label m_oLabelMessage = new Label();
        private readonly System.Windows.Forms.Timer m_oTimer = new System.Windows.Forms.Timer();

        /// <param name="work">The work; it gets Param.</param>
        /// <param name="param">Initial Param.</param>
        public FormBreakThread(ParameterizedThreadStart work, object param)
        {
            m_oWork = work;
            m_oParam = param;

            ProgressBar oProgressBar = new ProgressBar();
            oProgressBar.Style = ProgressBarStyle.Marquee;
            oProgressBar.Bounds = new Rectangle(12, 52, 296, 18);
            m_oLabelMessage.Bounds = new Rectangle(12, 12, 296, 34);
            Controls.Add(m_oLabelMessage);
            Controls.Add(oProgressBar);
            ClientSize = new Size(320, 82);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            m_oTimer.Interval = 100;
            m_oTimer.Tick += m_oTimer_Tick;
        }

        public bool WaitWithoutThread
        {
            set { m_bWaitWithoutThread = value; }
        }

        public object Param
        {
            set { m_oParam = value; }
        }

        public string WindowText
        {
            set { Text = value; }
        }

        public string Message
        {
            set { m_oLabelMessage.Text = value; }
        }

        public bool ShowDialogWhileRunning
        {
            set { m_bShowDialogWhileRunning = value; }
        }

        /// <summary>
        /// The dialog is centred on this control (a top level window).
        /// </summary>
        public Control ParentControl
        {
            set { m_oParentControl = value; }
        }

        public new DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public new DialogResult ShowDialog(IWin32Window owner)
        {
            if (!m_bShowDialogWhileRunning && m_bWaitWithoutThread)
            {
                m_oWork(m_oParam);
                return DialogResult.OK;
            }
            m_oThread = new Thread(RunWork);
            m_oThread.IsBackground = true;
            m_oThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            m_oThread.Start();
            if (m_bShowDialogWhileRunning)
            {
                if (m_oParentControl != null)
                {
                    Rectangle oParent = m_oParentControl.Bounds;
                    StartPosition = FormStartPosition.Manual;
                    Location = new Point(oParent.Left + (oParent.Width - Width) / 2, oParent.Top + (oParent.Height - Height) / 2);
                }
                m_oTimer.Start();
                base.ShowDialog(owner);
            }
            m_oThread.Join();
            if (m_oException != null)
            {
                ExceptionDispatchInfo.Capture(m_oException).Throw();
            }
            return DialogResult.OK;
        }

        private void RunWork()
        {
            try
            {
                m_oWork(m_oParam);
            }
            catch (Exception ex)
            {
                m_oException = ex;
            }
        }

        private void m_oTimer_Tick(object sender, EventArgs e)
        {
            if (!m_oThread.IsAlive)
            {
                m_oTimer.Stop();
                Close();
            }
        }

        /// <summary>
        /// The dialog cannot be closed while the work runs.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (m_oThread != null && m_oThread.IsAlive)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
