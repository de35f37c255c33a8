/*
 * A dialog that shows and edits the wavelengths of eight filter positions on a reader. The
 * constructor builds the controls, loads each position's wavelength from the reader's excitation
 * range and ticks a position's check box when its loaded value is above zero. Check box and value
 * edits mark the status as changed. OK writes all eight values to the reader's "FIL" configuration
 * and reloads them. Closing with unsaved changes asks whether to save. While m_bInitializing is
 * true, programmatic value and check box updates leave the status unchanged.
 */
using System;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Reader.Properties;
using System.Resources;

namespace Garlario.At.Instrument.Reader
{
    /// <summary>
    /// Dialog for filter configuration
    /// </summary>
    public class FormFilterDialog : Form
    {
        /// <summary>
        /// Number of filter positions. Array index i maps to check box, control and label i+1, and
        /// to config section "EX.(i+1)".
        /// </summary>
        private readonly int m_iNrOfFilter = 8;
        /// <summary>
        /// Wavelength limits applied to every control in InitializeControls. They replace the 1 to
        /// 100 range set in InitializeComponent.
        /// </summary>
        private readonly int m_iAbs_WL_Min = 400;
        private readonly int m_iAbs_WL_Max = 750;
        /// <summary>
        /// Filled in position order by InitializeControls. LoadSettings and StoreSettings index it
        /// directly, so it must exist before either runs.
        /// </summary>
        private GarlarioNumericUpDown[] m_oWavelengthControls;

        private IReader m_oInstrument;
        /// <summary>
        /// Starts as NoChange. It decides the status text and whether FormClosing prompts to save.
        /// </summary>
        private FilterStatus m_oFilterStatus;
        /// <summary>
        /// True during construction and during the reload after OK. Handlers then skip setting
        /// Change, and ActivateFilterControl derives check boxes from the loaded values.
        /// </summary>
        private bool m_bInitializing;

        private System.ComponentModel.IContainer components;
        private FooterPanel footerPanel;
        private Label labelUnit1;
        private Label labelUnit2;
        private Label labelUnit3;
        private Label labelUnit4;
        private Label labelUnit5;
        private Label labelUnit6;
        private Label labelUnit7;
        private Label labelUnit8;
        private GarlarioNumericUpDown numericUpDownWL1;
        private ErrorProvider errorProvider;
        private GarlarioNumericUpDown numericUpDownWL5;
        private GarlarioNumericUpDown numericUpDownWL6;
        private GarlarioNumericUpDown numericUpDownWL7;
        private GarlarioNumericUpDown numericUpDownWL8;
        private GarlarioNumericUpDown numericUpDownWL4;
        private GarlarioNumericUpDown numericUpDownWL3;
        private GarlarioNumericUpDown numericUpDownWL2;
        private GarlarioCheckBox checkBoxPosition8;
        private GarlarioCheckBox checkBoxPosition7;
        private GarlarioCheckBox checkBoxPosition6;
        private GarlarioCheckBox checkBoxPosition5;
        private GarlarioCheckBox checkBoxPosition4;
        private GarlarioCheckBox checkBoxPosition3;
        private GarlarioCheckBox checkBoxPosition2;
        private GarlarioCheckBox checkBoxPosition1;
        private GroupBox groupBoxWLSettings;
        private Button buttonFilterSwitch;
        private Label labelStatusContent;
        private Label labelStatus;

        public enum FilterStatus
        {
            NoChange = 0,
            Change = 1,
            Saved = 2,
            Error = 3
        };

        #region Initialize

        /// <summary>
        /// Standard constructor
        /// </summary>
        public FormFilterDialog()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor with an IReader instance as parameter
        /// </summary>
        public FormFilterDialog(IReader oInstrument)
        {
            //Initialization running
            m_bInitializing = true;

            // Order matters: the designer controls must exist before InitializeControls, and the
            // array and m_oInstrument must be set before LoadSettings.
            InitializeComponent();
            InitializeControls();

            m_oInstrument = oInstrument;

            LoadSettings();

            //Set controls to proper state (enable / disable)
            HandlePositionsCheckedChanged();

            //Initialization finished!
            m_bInitializing = false;
        }

        /// <summary>
        /// Setup of Controls that are not already set up in the visual editor
        /// </summary>
        private void InitializeControls()
        {
            m_oWavelengthControls = new GarlarioNumericUpDown[m_iNrOfFilter];
            //Controls position 1
            numericUpDownWL1.ErrReference = labelUnit1;
            m_oWavelengthControls[0] = numericUpDownWL1;

            //Controls position 2
            numericUpDownWL2.ErrReference = labelUnit2;
            m_oWavelengthControls[1] = numericUpDownWL2;

            //Controls position 3
            numericUpDownWL3.ErrReference = labelUnit3;
            m_oWavelengthControls[2] = numericUpDownWL3;

            //Controls position 4
            numericUpDownWL4.ErrReference = labelUnit4;
            m_oWavelengthControls[3] = numericUpDownWL4;

            //Controls position 5
            numericUpDownWL5.ErrReference = labelUnit5;
            m_oWavelengthControls[4] = numericUpDownWL5;

            //Controls position 6
            numericUpDownWL6.ErrReference = labelUnit6;
            m_oWavelengthControls[5] = numericUpDownWL6;

            //Controls position 7
            numericUpDownWL7.ErrReference = labelUnit7;
            m_oWavelengthControls[6] = numericUpDownWL7;

            //Controls position 8
            numericUpDownWL8.ErrReference = labelUnit8;
            m_oWavelengthControls[7] = numericUpDownWL8;

            foreach (GarlarioNumericUpDown oWLControl in m_oWavelengthControls)
            {
                oWLControl.MinValue = m_iAbs_WL_Min;
                oWLControl.MaxValue = m_iAbs_WL_Max;
                oWLControl.Increment = 1;
                oWLControl.ErrProvider = errorProvider;
                //Register changed event handler
                oWLControl.ValueChanged += numericUpDown_ValueChanged;
            }
        }

        #endregion

        /// <summary>
        /// Adds or removes one trailing colon and leaves the text alone if it is already in the
        /// wanted state. For example, "Pos 1" becomes "Pos 1:" when bAdd is true, and "Pos 1:"
        /// becomes "Pos 1" when it is false.
        /// </summary>
        private void SetControlColon(Control objControl, Boolean bAdd)
        {
            if (bAdd)
            {
                if (!objControl.Text.EndsWith(":"))
                {
                    objControl.Text = objControl.Text + ":";
                }
            }
            else
            {
                if (objControl.Text.EndsWith(":"))
                {
                    objControl.Text = objControl.Text.Substring(0, objControl.Text.Length - 1);
                }
            }
        }

        private void ActivateFilterControl(GarlarioCheckBox oCheckBox, GarlarioNumericUpDown oNumUpDown, Label oLabel)
        {
            if (m_bInitializing)
            {
                // During initialization a position counts as in use when its loaded value is above
                // zero. Assigning Checked can raise CheckedChanged, which re-runs all eight
                // positions while the flag is still set.
                oCheckBox.Checked = (Decimal)oNumUpDown.TValue > 0;
            }

            SetControlColon(oCheckBox, oCheckBox.Checked);

            oNumUpDown.Enabled = oCheckBox.Checked;
            // A checked position with 450 keeps TValue 450, which StoreSettings writes as "4500".
            // An unchecked position, or one whose Value is not above zero, gets TValue 0 and is
            // stored as "0".
            if (oCheckBox.Checked && oNumUpDown.Value > 0)
            {
                oNumUpDown.TValue = oNumUpDown.Value;
            }
            else
            {
                oNumUpDown.TValue = 0;
            }
            oLabel.Enabled = oCheckBox.Checked;
        }

        /// <summary>
        /// Handles checkbox position
        /// </summary>
        private void HandlePositionsCheckedChanged(object sender, EventArgs e)
        {
            // All eight positions are re-evaluated, whichever check box raised the event.
            HandlePositionsCheckedChanged();
            
            if (!m_bInitializing)
            {
                m_oFilterStatus = FilterStatus.Change;
            }

            UpdateStatusInfo();
        } 

        /// <summary>
        /// Disables the wavelength settings for filters not in use
        /// </summary>
        private void HandlePositionsCheckedChanged()
        {
            //Position 1
            ActivateFilterControl(checkBoxPosition1, numericUpDownWL1, labelUnit1);
            //Position 2
            ActivateFilterControl(checkBoxPosition2, numericUpDownWL2, labelUnit2);
            //Position 3
            ActivateFilterControl(checkBoxPosition3, numericUpDownWL3, labelUnit3);
            //Position 4
            ActivateFilterControl(checkBoxPosition4, numericUpDownWL4, labelUnit4);
            //Position 5
            ActivateFilterControl(checkBoxPosition5, numericUpDownWL5, labelUnit5);
            //Position 6
            ActivateFilterControl(checkBoxPosition6, numericUpDownWL6, labelUnit6);
            //Position 7
            ActivateFilterControl(checkBoxPosition7, numericUpDownWL7, labelUnit7);
            //Position 8
            ActivateFilterControl(checkBoxPosition8, numericUpDownWL8, labelUnit8);
        }

        /// <summary>
        /// Handle numeric updown box value changed event (status)
        /// </summary>
        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Programmatic loads leave the status alone; only user edits mark it as Change.
            if (!m_bInitializing)
            {
                m_oFilterStatus = FilterStatus.Change;
            }

            UpdateStatusInfo();
        }

        /// <summary>
        /// Update info to status bar
        /// </summary>
        private void UpdateStatusInfo()
        {
            // Maps the status to its localized text. An unknown value falls back to the NoChange
            // text.
            switch (m_oFilterStatus)
            {
                case FilterStatus.NoChange:
                    {
                        labelStatusContent.Text = InstrumentReaderSunriseMiniLocalization.Filter_Status_Text_NoChange;
                        break;
                    }
                case FilterStatus.Change:
                    {
                        labelStatusContent.Text = InstrumentReaderSunriseMiniLocalization.Filter_Status_Text_Changed;
                        break;
                    }
                case FilterStatus.Saved:
                    {
                        labelStatusContent.Text = InstrumentReaderSunriseMiniLocalization.Filter_Status_Text_Saved;
                        break;
                    }
                case FilterStatus.Error:
                    {
                        labelStatusContent.Text = InstrumentReaderSunriseMiniLocalization.Filter_Status_Text_Error;
                        break;
                    }
                default:
                    {
                        labelStatusContent.Text = InstrumentReaderSunriseMiniLocalization.Filter_Status_Text_NoChange;
                        break;
                    }
            }
        }

        /// <summary>
        /// OK button was clicked
        /// </summary>
        private void footerPanel_OKButton(object sender, EventArgs e)
        {
            // Disabling the form blocks input while the configuration is written and reloaded.
            Enabled = false;
            StoreSettings();
            // Force reload of the filters
            m_bInitializing = true;
            SunriseMini oSunriseMiniReader = m_oInstrument as SunriseMini;
            oSunriseMiniReader.ResetFilterCache();
            // Reload after ResetFilterCache so the controls show the reader's values following the
            // store.
            LoadSettings();
            m_bInitializing = false;
            Enabled = true;
        }

        /// <summary>
        /// Cancel button was clicked
        /// </summary>
        private void footerPanel_CancelButton(object sender, EventArgs e)
        {
            // Close raises FormClosing, which prompts only when there are unsaved changes.
            Close();
        }

        /// <summary>
        /// Closing the dialog, check if settings has been changed
        /// </summary>
        private void FormFilterDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only Change prompts; NoChange, Saved and Error close without asking. The close is
            // never cancelled: Yes stores first, No discards the edits.
            if (m_oFilterStatus.Equals(FilterStatus.Change))
            {
                //Ask the user to confirm Cancel
                DialogResult yesno = MessageBox.Show(
                    this, 
                    Resources.FILTER_DIALOG_SAVE,
                    Resources.TITLE_FILTER_DEFINITION, 
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Question);
                if (yesno == DialogResult.Yes)
                {
                    StoreSettings();
                }
            }
        }

        #region Load and store settings
        /// <summary>
        /// Loads the settings to the dialogs filter wavelength settings currently 
        /// used by the reader
        /// </summary>
        private void LoadSettings()
        {
            // The range holds wavelengths times ten, so 4500 loads as 450. Entry i fills control
            // i. Setting Value raises ValueChanged, which is why callers set m_bInitializing
            // first.
            NumRangeCollection wavelengthRange = m_oInstrument.Excitation.GetExcitationWavelengthRange();

            for (int i = 0; i < wavelengthRange.Count; i++)
            {
                //Convert from wavelength*10 to wavelength 
                m_oWavelengthControls[i].TValue = wavelengthRange[i].First / 10;
                m_oWavelengthControls[i].Value = wavelengthRange[i].First / 10;
            }
        }

        /// <summary>
        /// Store set filter wavelengths from the controls to the reader settings and save it 
        /// </summary>
        private void StoreSettings()
        {
            try
            {
                //Store filter wavelengths
                for (int i = 0; i < m_oWavelengthControls.Length; i++)
                {
                    // Sections run "EX.1" to "EX.8", matching positions 1 to 8.
                    string sSection = "EX." + (i + 1);
                    
                    // Each control's TValue is multiplied by ten before writing, reversing the
                    // division in LoadSettings. For example, 451 becomes "4510". Every position is
                    // written, including unchecked ones as "0".
                    m_oInstrument.Service.SetConfig(
                        "FIL", 
                        sSection,
                        "WAVELENGTH", 
                        ((Decimal)m_oWavelengthControls[i].TValue * 10).ToString());
                }

                // InitializeFilters runs only when the reader is a SunriseMini; for other readers
                // only the config values are written.
                SunriseMini oInstrument = m_oInstrument as SunriseMini;
                if (oInstrument != null)
                {
                    //Initialize filters
                    oInstrument.InitializeFilters();
                }

                // The status becomes Saved only after all eight writes and the filter
                // initialization complete without an exception.
                m_oFilterStatus = FilterStatus.Saved;
                UpdateStatusInfo();

            }
            catch (Exception ex)
            {
                // Any exception from the writes or initialization ends the loop and lands here, so
                // later positions may be left unwritten.
                m_oFilterStatus = FilterStatus.Error;

                // Shows the inner exception's message when there is one, otherwise the exception's
                // own, titled with the reader's product name.
                MessageBox.Show(
                    (ex.InnerException != null) ? ex.InnerException.Message : ex.Message,
                    m_oInstrument.Information.GetProductName(),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);

                //Reset status bar
                UpdateStatusInfo();

                // After the error is shown, the reader service is re-initialized with "FORCE".
                m_oInstrument.Service.Init("FORCE");
            }
        }

        #endregion

        private void Filterswitching_Click(object sender, EventArgs e)
        {
            // Opens the filter wheel switch dialog modally on the same reader; this dialog waits
            // until it closes.
            FormFilterWheelSwitch oFormFilterWheelSwitch = new FormFilterWheelSwitch(m_oInstrument);
            oFormFilterWheelSwitch.ShowDialog();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer-created components such as errorProvider only on an explicit
            // Dispose, not from the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-generated layout. The 1 to 100 range and zero TValue set here are overridden by
        /// InitializeControls and LoadSettings. All eight check boxes share one CheckedChanged
        /// handler, and FormClosing is wired to the save prompt.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.PictureBox pictureBox1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFilterDialog));
            Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal2 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal3 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal4 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal5 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal6 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal7 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal8 = new Garlario.At.Common.GarlarioDecimal();
            this.groupBoxWLSettings = new System.Windows.Forms.GroupBox();
            this.checkBoxPosition8 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition7 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition6 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition5 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition4 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition3 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition2 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxPosition1 = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.numericUpDownWL5 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL6 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL7 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL8 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL4 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL3 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL2 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.numericUpDownWL1 = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.labelUnit2 = new System.Windows.Forms.Label();
            this.labelUnit3 = new System.Windows.Forms.Label();
            this.labelUnit4 = new System.Windows.Forms.Label();
            this.labelUnit5 = new System.Windows.Forms.Label();
            this.labelUnit6 = new System.Windows.Forms.Label();
            this.labelUnit7 = new System.Windows.Forms.Label();
            this.labelUnit8 = new System.Windows.Forms.Label();
            this.labelUnit1 = new System.Windows.Forms.Label();
            this.footerPanel = new Garlario.At.Common.Controls.FooterPanel();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.buttonFilterSwitch = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelStatusContent = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            this.groupBoxWLSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Resources.Filterwheel;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // groupBoxWLSettings
            // 
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition8);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition7);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition6);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition5);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition4);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition3);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition2);
            this.groupBoxWLSettings.Controls.Add(this.checkBoxPosition1);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL5);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL6);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL7);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL8);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL4);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL3);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL2);
            this.groupBoxWLSettings.Controls.Add(this.numericUpDownWL1);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit2);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit3);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit4);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit5);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit6);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit7);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit8);
            this.groupBoxWLSettings.Controls.Add(this.labelUnit1);
            resources.ApplyResources(this.groupBoxWLSettings, "groupBoxWLSettings");
            this.groupBoxWLSettings.Name = "groupBoxWLSettings";
            this.groupBoxWLSettings.TabStop = false;
            // 
            // checkBoxPosition8
            // 
            resources.ApplyResources(this.checkBoxPosition8, "checkBoxPosition8");
            this.checkBoxPosition8.Name = "checkBoxPosition8";
            this.checkBoxPosition8.UseVisualStyleBackColor = true;
            this.checkBoxPosition8.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition7
            // 
            resources.ApplyResources(this.checkBoxPosition7, "checkBoxPosition7");
            this.checkBoxPosition7.Name = "checkBoxPosition7";
            this.checkBoxPosition7.UseVisualStyleBackColor = true;
            this.checkBoxPosition7.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition6
            // 
            resources.ApplyResources(this.checkBoxPosition6, "checkBoxPosition6");
            this.checkBoxPosition6.Name = "checkBoxPosition6";
            this.checkBoxPosition6.UseVisualStyleBackColor = true;
            this.checkBoxPosition6.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition5
            // 
            resources.ApplyResources(this.checkBoxPosition5, "checkBoxPosition5");
            this.checkBoxPosition5.Name = "checkBoxPosition5";
            this.checkBoxPosition5.UseVisualStyleBackColor = true;
            this.checkBoxPosition5.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition4
            // 
            resources.ApplyResources(this.checkBoxPosition4, "checkBoxPosition4");
            this.checkBoxPosition4.Name = "checkBoxPosition4";
            this.checkBoxPosition4.UseVisualStyleBackColor = true;
            this.checkBoxPosition4.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition3
            // 
            resources.ApplyResources(this.checkBoxPosition3, "checkBoxPosition3");
            this.checkBoxPosition3.Name = "checkBoxPosition3";
            this.checkBoxPosition3.UseVisualStyleBackColor = true;
            this.checkBoxPosition3.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition2
            // 
            resources.ApplyResources(this.checkBoxPosition2, "checkBoxPosition2");
            this.checkBoxPosition2.Name = "checkBoxPosition2";
            this.checkBoxPosition2.UseVisualStyleBackColor = true;
            this.checkBoxPosition2.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // checkBoxPosition1
            // 
            resources.ApplyResources(this.checkBoxPosition1, "checkBoxPosition1");
            this.checkBoxPosition1.Name = "checkBoxPosition1";
            this.checkBoxPosition1.UseVisualStyleBackColor = true;
            this.checkBoxPosition1.CheckedChanged += new System.EventHandler(this.HandlePositionsCheckedChanged);
            // 
            // numericUpDownWL5
            // 
            resources.ApplyResources(this.numericUpDownWL5, "numericUpDownWL5");
            this.numericUpDownWL5.MaxChars = 5;
            this.numericUpDownWL5.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL5.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL5.Name = "numericUpDownWL5";
            this.numericUpDownWL5.GarlarioIntValue = 0;
            garlarioDecimal1.DoubleValue = 0D;
            garlarioDecimal1.IntValue = 0;
            garlarioDecimal1.IsValid = true;
            garlarioDecimal1.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL5.TValue = garlarioDecimal1;
            // 
            // numericUpDownWL6
            // 
            resources.ApplyResources(this.numericUpDownWL6, "numericUpDownWL6");
            this.numericUpDownWL6.MaxChars = 5;
            this.numericUpDownWL6.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL6.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL6.Name = "numericUpDownWL6";
            this.numericUpDownWL6.GarlarioIntValue = 0;
            garlarioDecimal2.DoubleValue = 0D;
            garlarioDecimal2.IntValue = 0;
            garlarioDecimal2.IsValid = true;
            garlarioDecimal2.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL6.TValue = garlarioDecimal2;
            // 
            // numericUpDownWL7
            // 
            resources.ApplyResources(this.numericUpDownWL7, "numericUpDownWL7");
            this.numericUpDownWL7.MaxChars = 5;
            this.numericUpDownWL7.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL7.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL7.Name = "numericUpDownWL7";
            this.numericUpDownWL7.GarlarioIntValue = 0;
            garlarioDecimal3.DoubleValue = 0D;
            garlarioDecimal3.IntValue = 0;
            garlarioDecimal3.IsValid = true;
            garlarioDecimal3.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL7.TValue = garlarioDecimal3;
            // 
            // numericUpDownWL8
            // 
            resources.ApplyResources(this.numericUpDownWL8, "numericUpDownWL8");
            this.numericUpDownWL8.MaxChars = 5;
            this.numericUpDownWL8.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL8.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL8.Name = "numericUpDownWL8";
            this.numericUpDownWL8.GarlarioIntValue = 0;
            garlarioDecimal4.DoubleValue = 0D;
            garlarioDecimal4.IntValue = 0;
            garlarioDecimal4.IsValid = true;
            garlarioDecimal4.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL8.TValue = garlarioDecimal4;
            // 
            // numericUpDownWL4
            // 
            resources.ApplyResources(this.numericUpDownWL4, "numericUpDownWL4");
            this.numericUpDownWL4.MaxChars = 5;
            this.numericUpDownWL4.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL4.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL4.Name = "numericUpDownWL4";
            this.numericUpDownWL4.GarlarioIntValue = 0;
            garlarioDecimal5.DoubleValue = 0D;
            garlarioDecimal5.IntValue = 0;
            garlarioDecimal5.IsValid = true;
            garlarioDecimal5.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL4.TValue = garlarioDecimal5;
            // 
            // numericUpDownWL3
            // 
            resources.ApplyResources(this.numericUpDownWL3, "numericUpDownWL3");
            this.numericUpDownWL3.MaxChars = 5;
            this.numericUpDownWL3.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL3.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL3.Name = "numericUpDownWL3";
            this.numericUpDownWL3.GarlarioIntValue = 0;
            garlarioDecimal6.DoubleValue = 0D;
            garlarioDecimal6.IntValue = 0;
            garlarioDecimal6.IsValid = true;
            garlarioDecimal6.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL3.TValue = garlarioDecimal6;
            // 
            // numericUpDownWL2
            // 
            resources.ApplyResources(this.numericUpDownWL2, "numericUpDownWL2");
            this.numericUpDownWL2.MaxChars = 5;
            this.numericUpDownWL2.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL2.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL2.Name = "numericUpDownWL2";
            this.numericUpDownWL2.GarlarioIntValue = 0;
            garlarioDecimal7.DoubleValue = 0D;
            garlarioDecimal7.IntValue = 0;
            garlarioDecimal7.IsValid = true;
            garlarioDecimal7.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL2.TValue = garlarioDecimal7;
            // 
            // numericUpDownWL1
            // 
            resources.ApplyResources(this.numericUpDownWL1, "numericUpDownWL1");
            this.numericUpDownWL1.MaxChars = 5;
            this.numericUpDownWL1.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownWL1.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownWL1.Name = "numericUpDownWL1";
            this.numericUpDownWL1.GarlarioIntValue = 0;
            garlarioDecimal8.DoubleValue = 0D;
            garlarioDecimal8.IntValue = 0;
            garlarioDecimal8.IsValid = true;
            garlarioDecimal8.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownWL1.TValue = garlarioDecimal8;
            // 
            // labelUnit2
            // 
            resources.ApplyResources(this.labelUnit2, "labelUnit2");
            this.labelUnit2.Name = "labelUnit2";
            // 
            // labelUnit3
            // 
            resources.ApplyResources(this.labelUnit3, "labelUnit3");
            this.labelUnit3.Name = "labelUnit3";
            // 
            // labelUnit4
            // 
            resources.ApplyResources(this.labelUnit4, "labelUnit4");
            this.labelUnit4.Name = "labelUnit4";
            // 
            // labelUnit5
            // 
            resources.ApplyResources(this.labelUnit5, "labelUnit5");
            this.labelUnit5.Name = "labelUnit5";
            // 
            // labelUnit6
            // 
            resources.ApplyResources(this.labelUnit6, "labelUnit6");
            this.labelUnit6.Name = "labelUnit6";
            // 
            // labelUnit7
            // 
            resources.ApplyResources(this.labelUnit7, "labelUnit7");
            this.labelUnit7.Name = "labelUnit7";
            // 
            // labelUnit8
            // 
            resources.ApplyResources(this.labelUnit8, "labelUnit8");
            this.labelUnit8.Name = "labelUnit8";
            // 
            // labelUnit1
            // 
            resources.ApplyResources(this.labelUnit1, "labelUnit1");
            this.labelUnit1.Name = "labelUnit1";
            // 
            // footerPanel
            // 
            this.footerPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.footerPanel, "footerPanel");
            this.footerPanel.Name = "footerPanel";
            this.footerPanel.SizeCancelButton = new System.Drawing.Size(75, 23);
            this.footerPanel.SizeOKButton = new System.Drawing.Size(75, 23);
            this.footerPanel.CancelButton += new Garlario.At.Common.Controls.CancelButtonEventHandler(this.footerPanel_CancelButton);
            this.footerPanel.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.footerPanel_OKButton);
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // buttonFilterSwitch
            // 
            resources.ApplyResources(this.buttonFilterSwitch, "buttonFilterSwitch");
            this.buttonFilterSwitch.Name = "buttonFilterSwitch";
            this.buttonFilterSwitch.UseVisualStyleBackColor = true;
            this.buttonFilterSwitch.Click += new System.EventHandler(this.Filterswitching_Click);
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // labelStatusContent
            // 
            resources.ApplyResources(this.labelStatusContent, "labelStatusContent");
            this.labelStatusContent.Name = "labelStatusContent";
            // 
            // FormFilterDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelStatusContent);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonFilterSwitch);
            this.Controls.Add(this.groupBoxWLSettings);
            this.Controls.Add(pictureBox1);
            this.Controls.Add(this.footerPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFilterDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormFilterDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.groupBoxWLSettings.ResumeLayout(false);
            this.groupBoxWLSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWL1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
