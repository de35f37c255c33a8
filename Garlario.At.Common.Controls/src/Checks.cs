using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// List of steps (e.g. the initialisation of an instrument), one row per Item: a symbol for the
    /// state of the step, its name, its status text and (with EnableMessage) a message. Change the
    /// items, then call RefreshAll.
    /// </summary>
    public class Checks : UserControl
    {
        public enum ActionStatus
        {
            /// <summary>Not started.</summary>
            ActionStop,
            ActionSuccess,
            ActionFail,
            /// <summary>Running.</summary>
            Action
        }

        public class ChecksItem
        {
            internal readonly string m_sKey;
            internal readonly string m_sMessage;

            public ChecksItem(ActionStatus symbol, string key, string status, string message)
            {
                ActionSymbol = symbol;
                m_sKey = key;
                Status = status;
                m_sMessage = message;
            }

            public string Status { get; set; }

            public ActionStatus ActionSymbol { get; set; }
        }

        private readonly Dictionary<string, ChecksItem> m_oItem = new Dictionary<string, ChecksItem>();
        private readonly DataGridView m_oGrid = new DataGridView();
        private readonly DataGridViewImageColumn m_oColumnSymbol = new DataGridViewImageColumn();
        private readonly DataGridViewTextBoxColumn m_oColumnAction = new DataGridViewTextBoxColumn();
        private readonly DataGridViewTextBoxColumn m_oColumnStatus = new DataGridViewTextBoxColumn();
        private readonly DataGridViewTextBoxColumn m_oColumnMessage = new DataGridViewTextBoxColumn();
        /// <summary>
        /// One symbol per ActionStatus, in the order of the enum.
        /// </summary>
        private readonly Bitmap[] m_aSymbols;

        public Checks()
        {
            m_aSymbols = new Bitmap[] { MakeSymbol(Color.Gray), MakeSymbol(Color.ForestGreen), MakeSymbol(Color.Firebrick), MakeSymbol(Color.Orange) };

            m_oColumnSymbol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            m_oColumnSymbol.Width = 24;
            m_oColumnAction.HeaderText = "Action";
            m_oColumnStatus.HeaderText = "Status";
            m_oColumnMessage.HeaderText = "Message";
            m_oGrid.Columns.AddRange(new DataGridViewColumn[] { m_oColumnSymbol, m_oColumnAction, m_oColumnStatus, m_oColumnMessage });
            m_oGrid.Dock = DockStyle.Fill;
            m_oGrid.ReadOnly = true;
            m_oGrid.RowHeadersVisible = false;
            m_oGrid.AllowUserToAddRows = false;
            m_oGrid.AllowUserToDeleteRows = false;
            m_oGrid.AllowUserToResizeRows = false;
            m_oGrid.MultiSelect = false;
            m_oGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_oGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_oGrid.BackgroundColor = SystemColors.Window;
            // A list to look at: the current row is not highlighted.
            m_oGrid.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
            m_oGrid.DefaultCellStyle.SelectionForeColor = SystemColors.WindowText;
            Controls.Add(m_oGrid);
        }

        /// <summary>
        /// The steps by key, shown in the order they were added.
        /// </summary>
        public Dictionary<string, ChecksItem> Item
        {
            get { return m_oItem; }
        }

        /// <summary>
        /// Relative widths of the columns.
        /// </summary>
        public float ActionHeaderWidth
        {
            get { return m_oColumnAction.FillWeight; }
            set { m_oColumnAction.FillWeight = value; }
        }

        public float StatusHeaderWidth
        {
            get { return m_oColumnStatus.FillWeight; }
            set { m_oColumnStatus.FillWeight = value; }
        }

        public float MessageHeaderWidth
        {
            get { return m_oColumnMessage.FillWeight; }
            set { m_oColumnMessage.FillWeight = value; }
        }

        public bool AllowUserToResizeColumns
        {
            get { return m_oGrid.AllowUserToResizeColumns; }
            set { m_oGrid.AllowUserToResizeColumns = value; }
        }

        /// <summary>
        /// Shows the message column.
        /// </summary>
        public bool EnableMessage
        {
            get { return m_oColumnMessage.Visible; }
            set { m_oColumnMessage.Visible = value; }
        }

        /// <summary>
        /// Header of the status column.
        /// </summary>
        public string SummaryHeaderText
        {
            get { return m_oColumnStatus.HeaderText; }
            set { m_oColumnStatus.HeaderText = value; }
        }

        /// <summary>
        /// Shows the items as they are now; may be called from any thread.
        /// </summary>
        public void RefreshAll()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(RefreshAll));
                return;
            }
            m_oGrid.Rows.Clear();
            foreach (ChecksItem oItem in m_oItem.Values)
            {
                m_oGrid.Rows.Add(m_aSymbols[(int)oItem.ActionSymbol], oItem.m_sKey, oItem.Status, oItem.m_sMessage);
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            RefreshAll();
        }

        private static Bitmap MakeSymbol(Color oColor)
        {
            Bitmap oBitmap = new Bitmap(14, 14);
            using (Graphics oGraphics = Graphics.FromImage(oBitmap))
            using (SolidBrush oBrush = new SolidBrush(oColor))
            {
                oGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                oGraphics.FillEllipse(oBrush, 1, 1, 12, 12);
            }
            return oBitmap;
        }
    }
}
