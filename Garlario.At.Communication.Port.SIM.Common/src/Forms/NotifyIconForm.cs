using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    /// Hidden host form of the simulator's tray icon. The icon's menu opens the about dialog and,
    /// where the simulator offers it, the injector configuration.
    /// </summary>
    public class NotifyIconForm : Form
    {
        private CommonSimulator m_oSimulator;
        private NotifyIcon m_oNotifyIcon;
        private ContextMenuStrip m_oContextMenu;
        private ToolStripMenuItem m_oAboutSimulatorToolStripMenuItem;
        private ToolStripMenuItem m_oInjectorToolStripMenuItem;
        private Timer m_oDelayTimer;

        public NotifyIconForm(CommonSimulator sim)
        {
            m_oSimulator = sim;

            m_oAboutSimulatorToolStripMenuItem = new ToolStripMenuItem("About Simulator...");
            m_oAboutSimulatorToolStripMenuItem.Click += delegate { m_oSimulator.ShowAboutDialog(); };
            m_oContextMenu = new ContextMenuStrip();
            if (sim.ProvideInjectorSim())
            {
                m_oInjectorToolStripMenuItem = new ToolStripMenuItem("Injector configuration...");
                m_oInjectorToolStripMenuItem.Click += delegate { m_oSimulator.ShowSimulatedInjectorConfiguration(); };
                m_oContextMenu.Items.Add(m_oInjectorToolStripMenuItem);
            }
            m_oContextMenu.Items.Add(m_oAboutSimulatorToolStripMenuItem);

            m_oNotifyIcon = new NotifyIcon();
            m_oNotifyIcon.Icon = SystemIcons.Application;
            m_oNotifyIcon.ContextMenuStrip = m_oContextMenu;

            // The icon is shown some time after the port was opened, when the form's thread runs
            // its message loop.
            m_oDelayTimer = new Timer();
            m_oDelayTimer.Interval = 1000;
            m_oDelayTimer.Tick += delegate
            {
                m_oDelayTimer.Stop();
                m_oNotifyIcon.Text = Text.Length > 63 ? Text.Substring(0, 63) : Text;
                m_oNotifyIcon.BalloonTipText = Text;
                m_oNotifyIcon.Visible = true;
            };

            ShowInTaskbar = false;
        }

        public NotifyIcon NotifyIcon
        {
            get { return m_oNotifyIcon; }
        }

        public ToolStripMenuItem AboutSimulatorToolStripMenuItem
        {
            get { return m_oAboutSimulatorToolStripMenuItem; }
        }

        public bool NotifyIconVisible
        {
            set
            {
                m_oDelayTimer.Stop();
                m_oNotifyIcon.Visible = value;
            }
        }

        public bool NotifyIconVisibleDelayed
        {
            set
            {
                if (value)
                {
                    m_oDelayTimer.Start();
                }
                else
                {
                    m_oDelayTimer.Stop();
                }
            }
        }

        protected override void SetVisibleCore(bool value)
        {
            // The host form itself never appears (and gets no window), only its tray icon does; so
            // it can be closed from any thread.
            base.SetVisibleCore(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_oDelayTimer.Dispose();
                m_oNotifyIcon.Dispose();
                m_oContextMenu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
