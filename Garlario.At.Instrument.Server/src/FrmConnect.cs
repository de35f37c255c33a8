using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.At.Instrument
{
    /// <summary>
    /// Modal dialog whose properties mostly forward to the embedded user control. Only Instrument
    /// and AdditionalInstrument are held here, as a snapshot taken when the choice is confirmed.
    /// </summary>
    class FrmConnect : Form
    {
        #region Special
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmConnect));
            this.PortName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.InstrumentName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.footerPanel1 = new Garlario.At.Common.Controls.FooterPanel();
            this.m_userControlConnect = new Garlario.At.Instrument.UserControlConnect();
            this.SuspendLayout();
            // 
            // PortName
            // 
            resources.ApplyResources(this.PortName, "PortName");
            this.PortName.Name = "PortName";
            this.PortName.ReadOnly = true;
            // 
            // InstrumentName
            // 
            resources.ApplyResources(this.InstrumentName, "InstrumentName");
            this.InstrumentName.Name = "InstrumentName";
            this.InstrumentName.ReadOnly = true;
            // 
            // footerPanel1
            // 
            this.footerPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.footerPanel1, "footerPanel1");
            this.footerPanel1.Name = "footerPanel1";
            this.footerPanel1.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.buttonOK_Click);
            // 
            // m_userControlConnect
            // 
            resources.ApplyResources(this.m_userControlConnect, "m_userControlConnect");
            this.m_userControlConnect.MinimalConnect = false;
            this.m_userControlConnect.Name = "m_userControlConnect";
            this.m_userControlConnect.ProductNameTranslation = null;
            this.m_userControlConnect.Reconnect = false;
            // 
            // FrmConnect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_userControlConnect);
            this.Controls.Add(this.footerPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConnect";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
        #endregion


        #region Members

        private UserControlConnect m_userControlConnect;
        private DataGridViewTextBoxColumn PortName;
        private DataGridViewTextBoxColumn InstrumentName;
        private Garlario.At.Common.Controls.FooterPanel footerPanel1;
        /// <summary>
        /// Both stay null until connectToInstrument succeeds.
        /// </summary>
        private List<InstrumentOnPort> m_instrument;
        private List<InstrumentOnPort> m_AdditionalInstrument;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FrmConnect"/> class.
        /// </summary>
        public FrmConnect()
        {
            InitializeComponent();
            // Cancel closes the dialog by itself. OK has no DialogResult, so only buttonOK_Click
            // decides whether the dialog ends with OK.
            footerPanel1.buttonCancel.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmConnect"/> class.
        /// </summary>
        /// <param name="allInstruments">All instruments.</param>
        /// <param name="sFilter">The instrument type.</param>
        public FrmConnect(ref List<InstrumentOnPort> allInstruments, string sFilter)
            : this(ref allInstruments, sFilter, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmConnect"/> class.
        /// </summary>
        /// <param name="allInstruments">All instruments.</param>
        /// <param name="sFilter">The instrument type.</param>
        /// <param name="dictProductNameTranslation">The translated instrument names.</param>
        public FrmConnect(ref List<InstrumentOnPort> allInstruments, string sFilter, Dictionary<string, String> dictProductNameTranslation)
            : this()
        {
            // The chained constructor has already run InitializeComponent, which creates the
            // control.
            if (m_userControlConnect == null)
            {
                m_userControlConnect = new UserControlConnect();
            }
            // Translation is assigned before init so it is already in place while the control
            // initializes.
            m_userControlConnect.ProductNameTranslation = dictProductNameTranslation;
            m_userControlConnect.initUserControlConnect(ref allInstruments, sFilter, this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the product name translation.
        /// </summary>
        /// <value>The product name translation.</value>
        public Dictionary<string, string> ProductNameTranslation
        {
            get { return m_userControlConnect.ProductNameTranslation; }
            set { m_userControlConnect.ProductNameTranslation = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [minimal connect].
        /// </summary>
        /// <value><c>true</c> if [minimal connect]; otherwise, <c>false</c>.</value>
        public bool MinimalConnect
        {
            get { return m_userControlConnect.MinimalConnect; }
            set { m_userControlConnect.MinimalConnect = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [show simulators].
        /// </summary>
        /// <value><c>true</c> if [show simulators]; otherwise, <c>false</c>.</value>
        public bool ShowSimulators
        {
            get { return m_userControlConnect.ShowSimulators; }
        }

        /// <summary>
        /// Gets a value indicating whether [show garlario instruments].
        /// </summary>
        /// <value><c>true</c> if [show garlario instruments]; otherwise, <c>false</c>.</value>
        public bool ShowGarlarioInstruments
        {
            get { return m_userControlConnect.ShowGarlarioInstruments; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is simulated device.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is simulated device; otherwise, <c>false</c>.
        /// </value>
        public bool isSimulatedDevice
        {
            // Reads the control's live selection, not the confirmed Instrument list. It needs at
            // least one entry: a null list throws NullReferenceException and an empty one throws
            // ArgumentOutOfRangeException.
            get { return m_userControlConnect.isSimulatedDevices(m_userControlConnect.Instrument[0]); }
        }

        /// <summary>
        /// Gets the simulation model.
        /// </summary>
        /// <value>The simulation model.</value>
        public String SimulationModel
        {
            get
            {
                // An empty string, not null, means no simulation model is selected.
                if (m_userControlConnect.SelectedSimulationModel == null)
                {
                    return string.Empty;
                }

                return m_userControlConnect.SelectedSimulationModel.ToString();
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether [reconnect].
        /// </summary>
        /// <value><c>true</c> if [reconnect]; otherwise, <c>false</c>.</value>
        public bool Reconnect
        {
            get { return m_userControlConnect.Reconnect; }
            set { m_userControlConnect.Reconnect = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [reconnect visible].
        /// </summary>
        /// <value><c>true</c> if [reconnect visible]; otherwise, <c>false</c>.</value>
        public bool ReconnectVisible
        {
            get { return m_userControlConnect.ReconnectVisible; }
            set { m_userControlConnect.ReconnectVisible = value; }
        }

        /// <summary>
        /// Gets the instrument.
        /// </summary>
        public List<InstrumentOnPort> Instrument
        {
            get { return m_instrument; }
        }

        /// <summary>
        /// Gets the instrument.
        /// </summary>
        public List<InstrumentOnPort> AdditionalInstrument
        {
            get { return m_AdditionalInstrument; }
        }
        #endregion

        // connects to the first instrument selected by the client
        // this is used in the optional MinimalConnect mode only when
        // no instrument is present and we still need to return an 
        // instrument object to the client to let him enter the settings
        // mode.
        // This method bypasses the normal mechanism that requires the
        // user to click on OK for the new connection settings to take effect
        public void connectToSelectedInstrument()
        {
            // Unlike OK, this path always closes, even when nothing is selected. In that case
            // DialogResult is never set to OK, so the caller does not get an OK result.
            bool result = this.connectToInstrument();
            if (result)
            {
                this.DialogResult = DialogResult.OK;
            }
            Close();
        } //connectToSelectedInstrument

        private void buttonOK_Click(object sender, EventArgs e)
        {
           // Setting DialogResult on a modal form closes it, so the dialog closes only after a
           // successful copy. Otherwise it stays open behind the message box.
           bool result = this.connectToInstrument();
            if (result)
            {
                this.DialogResult = DialogResult.OK;
            }    
        }

        /// <summary>
        /// Toggles only OK, so Cancel stays available.
        /// </summary>
        public void handleOKButton(bool bEnable)
        {
            this.footerPanel1.buttonOk.Enabled = bEnable;
        }

        /// <summary>
        /// Only a null selection is rejected, and an empty list passes as a choice. On rejection
        /// the user gets a message, false is returned and the previously confirmed lists are kept.
        /// AdditionalInstrument is copied without a null check.
        /// </summary>
        private bool connectToInstrument()
        {
            if (m_userControlConnect.Instrument == null)
            {
                MessageBox.Show(ResourceInstrumentServer.PleaseSelectAnInstrument, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            m_instrument = m_userControlConnect.Instrument;
            m_AdditionalInstrument = m_userControlConnect.AdditionalInstrument;
            return true;
        }
    }
}
