/*
 * Lets the user switch the plate heating on or off at a chosen temperature and sends that choice
 * to the measurement server as a one-action measurement document. The caller sets Device, which
 * narrows the temperature box to the instrument's "PLATE" limits, and Server, which receives the
 * document. Both must be set before OK is pressed: the OK handler validates the box, builds a
 * GarlarioFile holding a single Temperature action, hands it to the server and starts a run.
 * Temperatures are shown in degrees with one decimal and exchanged with the definitions and the
 * action in tenths.
 */
using Garlario.At.XFluor.Device.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// Dialog to switch heating on/off
    /// </summary>
    public class FormHeating : Form
    {
        /// <summary>
        /// Source of the temperature limits; used only inside the Device setter.
        /// </summary>
        private Garlario.At.XFluor.Core.XFluorDeviceBase m_objDevice;
        /// <summary>
        /// Receives and runs the heating action; a null here makes the OK handler throw before the
        /// dialog closes.
        /// </summary>
        private MeasurementServer m_oMeasServer;

        private System.ComponentModel.IContainer components;
        private GarlarioGroupBox groupBoxOptions;
        private GarlarioRadioButton radioButtonTempOff;
        private GarlarioRadioButton radioButtonTempOn;
        private GarlarioLabel labelTemperatureUnit;
        private GarlarioNumericUpDown numericUpDownTemperature;
        private GarlarioLabel labelTemperatureText;
        private FooterPanel footerPanel1;
        private ErrorProvider errorProvider;

        public FormHeating()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Property of the Measurement server
        /// </summary>
        public MeasurementServer Server
        {
            get
            {
                return m_oMeasServer;
            }
            set
            {
                m_oMeasServer = value;
            }
        }

        /// <summary>
        /// Property of the Device
        /// </summary>
        public Garlario.At.XFluor.Core.XFluorDeviceBase Device
        {
            get
            {
                return m_objDevice;
            }
            set
            {
                m_objDevice = value;

                // The cast goes through object, so a Definitions that is not an
                // GarlarioReaderDefinition fails here at run time with InvalidCastException. Device
                // must be set before the dialog is shown, because only this setter applies the
                // instrument limits.
                var objDef = (GarlarioReaderDefinition)(object)m_objDevice.Definitions;
                if (objDef.TemperatureDef != null)
                {
                    System.String sTemperatureIntervalString;
                    // Without a "PLATE" entry the designer defaults of 1 to 100 in steps of 0.1
                    // stay in force.
                    if (objDef.TemperatureDef.TemperatureTargetDef.TryGetValue("PLATE", out sTemperatureIntervalString))
                    {
                        var oTempRange = new NumRange(sTemperatureIntervalString);
                        // The interval is in tenths, so dividing by ten gives the displayed value:
                        // a Min of 200 shows as 20.0.
                        numericUpDownTemperature.MinValue = (decimal)oTempRange.Min / 10.0M;
                        numericUpDownTemperature.MaxValue = (decimal)oTempRange.Max / 10.0M;
                        numericUpDownTemperature.Increment = (decimal)oTempRange.Step / 10.0M;
                        numericUpDownTemperature.ErrReference = labelTemperatureUnit;
                        numericUpDownTemperature.ErrProvider = errorProvider;
                        // Starts at 24.0, or at the minimum if that is higher: a minimum of 30.0
                        // gives 30.0. The maximum is not checked here.
                        numericUpDownTemperature.Value = Math.Max(numericUpDownTemperature.MinValue, 24.0M);
                    }
                }
            }
        }

        private void footerPanel1_OKButton(Object sender, EventArgs e)
        {
            // Returning without setting DialogResult keeps the dialog open so the user can correct
            // the value.
            if (numericUpDownTemperature.OutOfRange)
            {
                MessageBox.Show(this, Resources.ERR_InvalidTemperatureSettings, Resources.Heating, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // create action
            GarlarioFile objGarlarioFile = new GarlarioFile()
            {
                FileFormat = "Garlario.At.Measurement",
                FileVersion = "1.0.0",
                GarlarioFileInfo = new Garlario.At.DocumentManagement.FileInfo()
                {
                    InfoCreatedFrom = Environment.UserName,
                    InfoCreatedAt = DateTime.Now,
                    InfoCreatedWith = this.Name,
                    InfoDescription = "Start/Stopp heating",
                    InfoType = "Garlario.Measurement",
                    InfoVersion = "1.0.0"
                }
            };

            GarlarioMeasurement oGarlarioMeasurement = new GarlarioMeasurement()
            {
                MeasurementClass = "",
                MeasurementInfo = new MeasurementInfo() { Description = "" }
            };

            Temperature objTempData = new Temperature();
            objTempData.Module = "PLATE";
            // Converts back to tenths for the action; the cast truncates, so 37.5 becomes 375.
            objTempData.Value = (int)(numericUpDownTemperature.Value * 10.0M);
            // The temperature value is sent even when heating is switched off.
            if (radioButtonTempOn.Checked)
            {
                objTempData.Switch = "ON";
            }
            else
            {
                objTempData.Switch = "OFF";
            }
            oGarlarioMeasurement.Actions.Add(objTempData);
            objGarlarioFile.DocumentContent = oGarlarioMeasurement;

            // The document must be assigned before Run, which runs with a fresh Guid on every OK.
            m_oMeasServer.ActionsAsObjects = objGarlarioFile;
            m_oMeasServer.Run(Guid.NewGuid());

            // Setting DialogResult closes the dialog when it was shown modally.
            DialogResult = DialogResult.OK;
        }

        private void footerPanel1_CancelButton(Object sender, EventArgs e)
        {
            // Cancel sends nothing to the server.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that owns the ErrorProvider created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer defaults: range 1 to 100, increment 0.1, "on" preselected. The Device setter
        /// overrides the range when the definitions supply plate limits.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormHeating));
            Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
            this.footerPanel1 = new Garlario.At.Common.Controls.FooterPanel();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxOptions = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.radioButtonTempOff = new Garlario.At.Common.Controls.GarlarioRadioButton();
            this.radioButtonTempOn = new Garlario.At.Common.Controls.GarlarioRadioButton();
            this.labelTemperatureUnit = new Garlario.At.Common.Controls.GarlarioLabel();
            this.numericUpDownTemperature = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.labelTemperatureText = new Garlario.At.Common.Controls.GarlarioLabel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.groupBoxOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTemperature)).BeginInit();
            this.SuspendLayout();
            // 
            // footerPanel1
            // 
            this.footerPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.footerPanel1, "footerPanel1");
            this.footerPanel1.Name = "footerPanel1";
            this.footerPanel1.SizeCancelButton = new System.Drawing.Size(75, 23);
            this.footerPanel1.SizeOKButton = new System.Drawing.Size(75, 23);
            this.footerPanel1.Tag = "";
            this.footerPanel1.CancelButton += new Garlario.At.Common.Controls.CancelButtonEventHandler(this.footerPanel1_CancelButton);
            this.footerPanel1.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.footerPanel1_OKButton);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxOptions.Controls.Add(this.radioButtonTempOff);
            this.groupBoxOptions.Controls.Add(this.radioButtonTempOn);
            this.groupBoxOptions.Controls.Add(this.labelTemperatureUnit);
            this.groupBoxOptions.Controls.Add(this.numericUpDownTemperature);
            this.groupBoxOptions.Controls.Add(this.labelTemperatureText);
            resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.TabStop = false;
            // 
            // radioButtonTempOff
            // 
            resources.ApplyResources(this.radioButtonTempOff, "radioButtonTempOff");
            this.radioButtonTempOff.Name = "radioButtonTempOff";
            this.radioButtonTempOff.Tag = "";
            // 
            // radioButtonTempOn
            // 
            resources.ApplyResources(this.radioButtonTempOn, "radioButtonTempOn");
            this.radioButtonTempOn.Checked = true;
            this.radioButtonTempOn.Name = "radioButtonTempOn";
            this.radioButtonTempOn.TabStop = true;
            this.radioButtonTempOn.Tag = "";
            // 
            // labelTemperatureUnit
            // 
            resources.ApplyResources(this.labelTemperatureUnit, "labelTemperatureUnit");
            this.labelTemperatureUnit.Name = "labelTemperatureUnit";
            // 
            // numericUpDownTemperature
            // 
            this.numericUpDownTemperature.DecimalPlaces = 1;
            this.numericUpDownTemperature.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.numericUpDownTemperature, "numericUpDownTemperature");
            this.numericUpDownTemperature.MaxChars = 7;
            this.numericUpDownTemperature.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownTemperature.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownTemperature.Name = "numericUpDownTemperature";
            this.numericUpDownTemperature.Tag = "";
            this.numericUpDownTemperature.GarlarioIntValue = 0;
            garlarioDecimal1.DoubleValue = 0D;
            garlarioDecimal1.IntValue = 0;
            garlarioDecimal1.IsValid = true;
            garlarioDecimal1.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.numericUpDownTemperature.TValue = garlarioDecimal1;
            // 
            // labelTemperatureText
            // 
            resources.ApplyResources(this.labelTemperatureText, "labelTemperatureText");
            this.labelTemperatureText.Name = "labelTemperatureText";
            // 
            // FormHeating
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.footerPanel1);
            this.Controls.Add(this.groupBoxOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHeating";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTemperature)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
